/*
 * Checks the files that other pages read back: the history line that OperateSaveFile.saveLog
 * writes, and the subtitles and document that saveResult writes. LastHistoryLine and
 * ReadAsTheEditor repeat the readers' parsing inside the test, so a change in the written format
 * shows up as a wrong field count, a wrong time or a missing blank line. Results go to fresh
 * folders, but logs//history.log is a shared relative path, so only its last line is checked.
 */
using DazzleUI2.Demo.ifly.dto;
using DazzleUI2.Demo.util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UIShell.WpfShellPlugin;
using Xunit;

namespace DazzleUI2.Demo.Tests
{
    /// <summary>
    /// 转写记录 reads logs//history.log as ZXJLPage.readLog splits it; 编辑 reads the subtitles
    /// as EditWindow.ReadDataResult does.
    /// </summary>
    public class HistoryAndEditTests
    {
        private static string[] LastHistoryLine()
        {
            // The log can hold lines from earlier calls, so only the last line is taken. Splitting
            // with StringSplitOptions.None keeps empty fields, so the field count stays exact.
            return File.ReadAllLines("logs//history.log").Last().Split(new[] { "@#&" }, StringSplitOptions.None);
        }

        [Fact]
        public void History_lines_carry_the_fields_and_flags_the_history_page_reads()
        {
            var vfi = new VoiceFileInfo { Taskid = "t1", Path = @"C:\a.mp3", Len = TimeSpan.FromSeconds(75), type = "在线转写", operateTime = "2026/12/14 12:00", appid = "app", secret_key = "sig", LfasrType = "LFASR_STANDARD_RECORDED_AUDIO" };

            OperateSaveFile.saveLog(vfi, new S2TParam { RetentiveModalWords = false, DistinguishSpeaker = true, HasParticiple = true });
            string[] vals = LastHistoryLine();
            // With an S2TParam the line has 11 fields. The three flags follow LfasrType at index
            // 7, in the order RetentiveModalWords, DistinguishSpeaker, HasParticiple, as the
            // passed false, true, true shows.
            Assert.Equal(11, vals.Length);
            Assert.Equal(new[] { "t1", @"C:\a.mp3" }, vals.Take(2));
            Assert.Equal(TimeSpan.FromSeconds(75), TimeSpan.Parse(vals[2]));
            Assert.Equal("LFASR_STANDARD_RECORDED_AUDIO", vals[7]);
            Assert.False(Boolean.Parse(vals[8]));
            Assert.True(Boolean.Parse(vals[9]));
            Assert.True(Boolean.Parse(vals[10]));

            // Without a parameter object the same file gets an 8-field line with no flags.
            OperateSaveFile.saveLog(vfi);
            Assert.Equal(8, LastHistoryLine().Length);
        }

        /// <summary>
        /// EditWindow.ReadDataResult: four lines a block, times as ParseDataResult parses them.
        /// </summary>
        private static List<DataResult> ReadAsTheEditor(string fileName)
        {
            var li = new List<DataResult>();
            using (var sr = new StreamReader(fileName))
            {
                // A block is an index line, a time line, a text line and a blank line. The loop
                // ends when the index read returns null at end of file, and a block without its
                // blank line fails the Assert.Equal.
                string index = sr.ReadLine();
                while (index != null)
                {
                    string times = sr.ReadLine();
                    string text = sr.ReadLine();
                    Assert.Equal("", sr.ReadLine());
                    // For example, "00:00:09,720 --> 00:00:24,840" splits into its start and end
                    // at the arrow.
                    string[] ends = times.Split(new[] { " --> " }, StringSplitOptions.None);
                    li.Add(new DataResult { Bg = Ms(ends[0]), Ed = Ms(ends[1]), Onebest = text });
                    index = sr.ReadLine();
                }
            }
            return li;
        }

        private static int Ms(string time)
        {
            string[] arr = time.Split(',');
            string[] hms = arr[0].Split(':');
            // For example, "01:02:03,004" gives 4 + (1*3600 + 2*60 + 3) * 1000 = 3,723,004 ms.
            return int.Parse(arr[1]) + (int.Parse(hms[0]) * 3600 + int.Parse(hms[1]) * 60 + int.Parse(hms[2])) * 1000;
        }

        [Fact]
        public void Subtitles_read_back_in_the_editor_without_the_failed_parts()
        {
            string path = Path.Combine(StandIn.NewFolder(), "a.wav");
            // The null entry and the entry with empty text must both be left out of the subtitles,
            // so only two Bg values read back. The two-line text must come back with its line
            // break turned into one space.
            var li = new List<DataResult>
            {
                new DataResult { Bg = 9720, Ed = 24840, Onebest = "第一句" },
                null,
                new DataResult { Bg = 24840, Ed = 30000, Onebest = "" },
                new DataResult { Bg = 3723004, Ed = 3725000, Onebest = "第二句\r\n接着" },
            };

            OperateSaveFile.saveResult(path, li, "LFASR_STANDARD_RECORDED_AUDIO");

            // The first block is checked byte for byte, including the CRLF endings and the
            // millisecond format.
            Assert.StartsWith("1\r\n00:00:09,720 --> 00:00:24,840\r\n", File.ReadAllText(path + "-字幕.srt"));
            List<DataResult> read = ReadAsTheEditor(path + "-字幕.srt");
            Assert.Equal(new[] { 9720, 3723004 }, read.Select(d => d.Bg));
            Assert.Equal(new[] { 24840, 3725000 }, read.Select(d => d.Ed));
            Assert.Equal("第二句 接着", read[1].Onebest);
            // The document text is a heading paragraph followed by one paragraph for each kept
            // result.
            Assert.Equal("1、转写结果\n第一句\n第二句 接着", Media.DocText(path + "-文稿-转写结果.doc"));
        }

        [Fact]
        public void Telephone_transcripts_name_the_speaker()
        {
            string path = Path.Combine(StandIn.NewFolder(), "call.wav");
            var li = new List<DataResult> { new DataResult { Bg = 0, Ed = 1000, Onebest = "喂你好", Speaker = "2" } };

            // For the telephony type the document prefixes each line with the speaker number,
            // while the subtitle file stays free of speaker labels.
            OperateSaveFile.saveResult(path, li, "LFASR_TELEPHONY_RECORDED_AUDIO");

            Assert.Contains("说话人2：喂你好", Media.DocText(path + "-文稿-转写结果.doc"));
            Assert.DoesNotContain("说话人", File.ReadAllText(path + "-字幕.srt"));
        }
    }
}
