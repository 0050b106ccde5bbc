/*
 * Writes transcription output and logs to disk. The two string-based saveResult methods parse
 * iFly's JSON sentence array into DataResult items, optionally split them into subtitle lines at
 * punctuation, and cut them to the trial window when unregistered. They then pass the items to the
 * list overload, which writes a .doc transcript through WordUtil and an SRT subtitle file. The
 * saveLog overloads append either a dated log line or a history record. All paths are relative, so
 * the files land under the process's current directory.
 */
using DazzleUI2.Demo;
using DazzleUI2.Demo.ifly.dto;
using DazzleUI2.Demo.util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UIShell.WpfShellPlugin
{
    /// <summary>
    /// 转写结果、识别结果和日志都从这里写出；文件名由读它们的页面决定。
    /// </summary>
    class OperateSaveFile
    {
        /// <summary>
        /// Marker sentence appended after the trial cut; trial gives it Bg = Ed = TRIAL_MS, so its
        /// subtitle reads 00:05:00,000 --&gt; 00:05:00,000.
        /// </summary>
        const string TRIAL_LINE = "-----------未注册版为您试转前5分钟---------";
        /// <summary>
        /// Five minutes in milliseconds, 300000, the same unit as DataResult.Bg.
        /// </summary>
        const int TRIAL_MS = 5 * 60 * 1000;

        /// <summary>
        /// 在 logs 目录下追加一行带时间的日志；从不抛出异常。
        /// </summary>
        public static void saveLog(string msg)
        {
            try
            {
                Directory.CreateDirectory("logs");
                // Writes one file per local date; the doubled slash still resolves as a single
                // separator on Windows.
                File.AppendAllText("logs//" + DateTime.Now.ToString("yyyy-MM-dd") + ".log", DateTime.Now.ToString("HH:mm:ss") + " " + msg + "\r\n", Encoding.UTF8);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 转写记录：logs//history.log 的一行，字段以 @#&amp; 分隔，顺序同 ZXJLPage.readLog。
        /// </summary>
        public static void saveLog(VoiceFileInfo vfi)
        {
            appendHistory(historyFields(vfi));
        }

        public static void saveLog(VoiceFileInfo vfi, S2TParam p)
        {
            // The three S2TParam flags follow the eight base fields, so this record has 11 fields
            // against 8 from the one-argument overload.
            appendHistory(historyFields(vfi).Concat(new object[] { p.RetentiveModalWords, p.DistinguishSpeaker, p.HasParticiple }));
        }

        private static IEnumerable<object> historyFields(VoiceFileInfo vfi)
        {
            return new object[] { vfi.Taskid, vfi.Path, vfi.Len, vfi.type, vfi.operateTime, vfi.appid, vfi.secret_key, vfi.LfasrType };
        }

        private static void appendHistory(IEnumerable<object> fields)
        {
            Directory.CreateDirectory("logs");
            // Here I/O errors reach the caller, unlike the dated saveLog. string.Join writes null
            // fields as empty text, so a record keeps its field count.
            File.AppendAllText("logs//history.log", string.Join("@#&", fields) + "\r\n", Encoding.UTF8);
        }

        /// <summary>
        /// 写出文稿（path-文稿-转写结果.doc）和字幕（path-字幕.srt，EditWindow 按四行一段读取）。
        /// 空的结果（出错的片段）跳过；电话录音时文稿注明说话人。
        /// </summary>
        public static void saveResult(string path, List<DataResult> li, string type)
        {
            // Null and empty results are dropped before numbering, so subtitle indices run 1, 2,
            // 3… with no gaps for skipped segments.
            List<DataResult> results = li.Where(dr => dr != null && !string.IsNullOrEmpty(dr.Onebest)).ToList();
            List<string> lines = new List<string>();
            StringBuilder srt = new StringBuilder();
            int index = 1;
            foreach (DataResult dr in results)
            {
                // Line breaks inside a sentence are flattened, so each subtitle block keeps
                // exactly four lines: index, times, text and a blank line.
                string text = dr.Onebest.Replace("\r", "").Replace("\n", " ");
                // The speaker prefix goes only into the document; the subtitle text stays bare.
                lines.Add("LFASR_TELEPHONY_RECORDED_AUDIO".Equals(type) && !string.IsNullOrEmpty(dr.Speaker) ? "说话人" + dr.Speaker + "：" + text : text);
                srt.Append(index++).Append("\r\n");
                srt.Append(getStrTime(dr.Bg)).Append(" --> ").Append(getStrTime(dr.Ed)).Append("\r\n");
                srt.Append(text).Append("\r\n\r\n");
            }
            WordUtil.WordWrite(path + "-文稿-转写结果.doc", string.Join("\r\n\r\n", lines));
            // UTF8Encoding(true) writes a byte-order mark ahead of the subtitle text.
            File.WriteAllText(path + "-字幕.srt", srt.ToString(), new UTF8Encoding(true));
        }

        /// <summary>
        /// data 是讯飞返回的句子数组（bg、ed 为毫秒）。未注册时只保留前5分钟开始的句子，并加上试用提示。
        /// </summary>
        public static void saveResult(string data, VoiceFileInfo vfi, bool isRegistered)
        {
            // A null S2TParam makes parse ignore any word lists, so every sentence is kept whole.
            saveResult(vfi.Path, trial(parse(data, null), isRegistered), vfi.LfasrType);
        }

        /// <summary>
        /// 带分词的结果：不保留语气词时去掉语气词（wp 为 s）；要字幕时在标点（wp 为 p）处把句子切成字幕行，行不以标点开头，
        /// 时间取自分词（wordBg、wordEd 为相对句子 bg 的 10 毫秒帧）。
        /// </summary>
        public static void saveResult20(string data, VoiceFileInfo vfi)
        {
            // A task with no saved parameters gets a default S2TParam. Registration is read from
            // settings here instead of being passed in.
            saveResult(vfi.Path, trial(parse(data, vfi.s2TParam ?? new S2TParam()), DazzleUI2.Demo.Properties.Settings.Default.isRegistered), vfi.LfasrType);
        }

        private static List<DataResult> parse(string data, S2TParam param)
        {
            List<DataResult> li = new List<DataResult>();
            foreach (JObject sentence in JArray.Parse(data))
            {
                int bg = (int)sentence["bg"];
                List<Participle> words = param == null || sentence["wordsResultList"] == null ? null : sentence["wordsResultList"].ToObject<List<Participle>>();
                if (words == null || words.Count == 0)
                {
                    // This is the whole-sentence path, taken when there are no parameters or the
                    // sentence has no words. bg, ed and onebest are copied as they are, and a
                    // missing speaker field becomes null.
                    li.Add(new DataResult { Bg = bg, Ed = (int)sentence["ed"], Onebest = (string)sentence["onebest"], Speaker = (string)sentence["speaker"] });
                    continue;
                }
                if (!param.RetentiveModalWords)
                {
                    // Removing modal words can empty the list. The loop below then adds nothing
                    // for this sentence.
                    words = words.Where(w => w.wp != "s").ToList();
                }
                List<Participle> line = new List<Participle>();
                for (int i = 0; i < words.Count; i++)
                {
                    // Punctuation may not start a line, so a mark right after a cut, or at the
                    // very start, is dropped instead of being carried to the next line.
                    if (line.Count == 0 && words[i].wp == "p")
                    {
                        continue;
                    }
                    line.Add(words[i]);
                    // A line ends at the last word, or at every punctuation mark when
                    // HasParticiple is set. Without it, the whole sentence becomes one line built
                    // from the remaining words.
                    if (i == words.Count - 1 || (param.HasParticiple && words[i].wp == "p"))
                    {
                        // Word times are 10 ms frames from the sentence start. With bg 9000 and a
                        // line spanning frames 50 to 172, Bg = 9000 + 500 = 9500 and Ed = 9000 +
                        // 1720 = 10720 ms.
                        li.Add(new DataResult
                        {
                            Bg = bg + line[0].wordBg * 10,
                            Ed = bg + line[line.Count - 1].wordEd * 10,
                            Onebest = string.Concat(line.Select(w => w.wordsName)),
                            Speaker = (string)sentence["speaker"],
                            WordsResultList = line
                        });
                        // A fresh list is needed because the finished one is now held by
                        // WordsResultList.
                        line = new List<Participle>();
                    }
                }
            }
            return li;
        }

        private static List<DataResult> trial(List<DataResult> li, bool isRegistered)
        {
            if (isRegistered)
            {
                return li;
            }
            // The cut goes by start time, so a sentence starting at 4:59 is kept whole even if it
            // runs past five minutes. The marker is added even when nothing remains.
            li = li.Where(dr => dr.Bg < TRIAL_MS).ToList();
            li.Add(new DataResult { Bg = TRIAL_MS, Ed = TRIAL_MS, Onebest = TRIAL_LINE });
            return li;
        }

        /// <summary>
        /// OCR 识别结果：path-文稿-识别结果.doc。
        /// </summary>
        public static void save2File(string path, string str)
        {
            WordUtil.WordWrite4Ocr(path + "-文稿-识别结果.doc", str);
        }

        public static void append2File(string path, string str)
        {
            // This uses the same file name as save2File, so it adds to the document that save2File
            // created.
            WordUtil.WordAppend4Ocr(path + "-文稿-识别结果.doc", str);
        }

        /// <summary>
        /// 毫秒写成 "hh:mm:ss,fff"，如 9720 写成 "00:00:09,720"。
        /// </summary>
        public static string getStrTime(int ms)
        {
            TimeSpan ts = TimeSpan.FromMilliseconds(ms);
            // TotalHours is cast rather than wrapped, so 3,723,000 ms gives 01:02:03,000 and times
            // past a day keep counting hours.
            return string.Format("{0:00}:{1:00}:{2:00},{3:000}", (int)ts.TotalHours, ts.Minutes, ts.Seconds, ts.Milliseconds);
        }
    }
}
