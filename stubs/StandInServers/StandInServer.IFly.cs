// Stand-in for iFly's long-audio transcription API (raasr.xfyun.cn/api: prepare, upload, merge,
// getProgress, getResult) and iFly's OCR API (webapi.xfyun.cn/v1/service/v1/ocr/general and
// /handwriting), for tests only. Nothing here recognises speech or text: results are computed from
// what was uploaded (one sentence per slice with its byte count; one OCR word with the image size).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServers
{
    public partial class StandInServer
    {
        private readonly Dictionary<string, LfasrTask> lfasrTasks = new Dictionary<string, LfasrTask>();

        private class LfasrTask
        {
            public int SliceNum;
            public bool HasParticiple;
            public bool Merged;
            public readonly SortedDictionary<string, byte[]> Slices = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
        }

        private class MultipartField
        {
            public string Name;
            public byte[] Data;
        }

        private Reply Lfasr(Call c)
        {
            Dictionary<string, MultipartField> fields = ParseMultipart(c);
            Func<string, string> field = name =>
            {
                MultipartField f;
                return fields.TryGetValue(name, out f) ? Encoding.UTF8.GetString(f.Data) : null;
            };
            string appId = field("app_id");
            string ts = field("ts");
            if (c.Method != "POST" || appId != IFlyAppId || ts == null || field("signa") != IFlySigna(appId, IFlySecret, ts))
            {
                return LfasrFail(26000, "illegal access: app_id/ts/signa");
            }
            string action = c.Path.Substring(c.Path.LastIndexOf('/') + 1);
            if (action == "prepare")
            {
                LfasrTask created = new LfasrTask();
                int.TryParse(field("slice_num"), out created.SliceNum);
                created.HasParticiple = field("has_participle") == "true";
                string id = NextId("lfasr");
                lfasrTasks[id] = created;
                // A task is failed here when its file_name is in FailTasks. The real iFly service
                // judges failure from the audio, not from a test list of names.
                if (FailTasks.Contains(field("file_name")))
                {
                    FailTasks.Add(id);
                }
                return LfasrOk(id);
            }
            LfasrTask task;
            string taskId = field("task_id");
            if (taskId == null || !lfasrTasks.TryGetValue(taskId, out task))
            {
                return LfasrFail(26003, "任务不存在：" + taskId);
            }
            switch (action)
            {
                case "upload":
                    MultipartField content;
                    string sliceId = field("slice_id");
                    if (sliceId == null || !fields.TryGetValue("content", out content) || task.Merged)
                    {
                        return LfasrFail(26004, "分片上传参数错误");
                    }
                    task.Slices[sliceId] = content.Data;
                    return LfasrOk(null);
                case "merge":
                    if (task.Slices.Count != task.SliceNum)
                    {
                        return LfasrFail(26005, "分片数 " + task.Slices.Count + " 与 slice_num " + task.SliceNum + " 不符");
                    }
                    task.Merged = true;
                    return LfasrOk(null);
                case "getProgress":
                    if (FailTasks.Contains(taskId))
                    {
                        return Json(new JObject { { "ok", 0 }, { "err_no", 26601 }, { "failed", "转写失败" }, { "data", null } });
                    }
                    // Right after merge the stub reports status 9, finished. The real iFly service
                    // passes through transcription states first and reports 9 only once results
                    // are ready.
                    JObject status = task.Merged
                        ? new JObject { { "status", 9 }, { "desc", "转写结果上传完成" } }
                        : new JObject { { "status", 2 }, { "desc", "音频上传中" } };
                    return LfasrOk(status.ToString(Formatting.None));
                case "getResult":
                    if (FailTasks.Contains(taskId))
                    {
                        return LfasrFail(26601, "转写失败");
                    }
                    if (!task.Merged)
                    {
                        return LfasrFail(26602, "任务未完成");
                    }
                    return LfasrOk(LfasrSentences(task).ToString(Formatting.None));
            }
            return new Reply(404, "no such long-audio action " + action, "text/plain; charset=utf-8");
        }

        /// <summary>
        /// One sentence per slice in slice-id order: "第N段 B 字节", timed as 16 kHz 16-bit mono
        /// (32 bytes a millisecond). With participles the text starts with the filler "嗯，" and the words
        /// (times in 10 ms frames from the sentence start) are listed.
        /// </summary>
        private static JArray LfasrSentences(LfasrTask task)
        {
            JArray sentences = new JArray();
            long bytesBefore = 0;
            int n = 0;
            foreach (byte[] slice in task.Slices.Values)
            {
                n++;
                long bg = bytesBefore / 32;
                long ed = (bytesBefore + slice.Length) / 32;
                bytesBefore += slice.Length;
                JObject sentence = new JObject
                {
                    { "bg", bg.ToString() },
                    { "ed", ed.ToString() },
                    { "onebest", "第" + n + "段 " + slice.Length + " 字节" },
                    { "speaker", ((n - 1) % 2 + 1).ToString() }
                };
                if (task.HasParticiple)
                {
                    string[,] words =
                    {
                        { "嗯", "s" }, { "，", "p" }, { "第" + n + "段", "n" },
                        { slice.Length.ToString(), "n" }, { "字节", "n" }, { "。", "p" }
                    };
                    long frames = (ed - bg) / 10;
                    long spoken = 4;
                    long at = 0;
                    int spokenDone = 0;
                    JArray list = new JArray();
                    StringBuilder onebest = new StringBuilder();
                    for (int i = 0; i < words.GetLength(0); i++)
                    {
                        long end = at;
                        if (words[i, 1] != "p")
                        {
                            spokenDone++;
                            end = spokenDone == spoken ? frames : at + frames / spoken;
                        }
                        list.Add(new JObject
                        {
                            { "wordBg", at.ToString() },
                            { "wordEd", end.ToString() },
                            { "wordsName", words[i, 0] },
                            { "wc", "1.0000" },
                            { "wp", words[i, 1] }
                        });
                        onebest.Append(words[i, 0]);
                        at = end;
                    }
                    sentence["onebest"] = onebest.ToString();
                    sentence["wordsResultList"] = list;
                }
                sentences.Add(sentence);
            }
            return sentences;
        }

        private static Reply LfasrOk(string data)
        {
            return Json(new JObject { { "ok", 0 }, { "err_no", 0 }, { "failed", null }, { "data", data } });
        }

        private static Reply LfasrFail(int errNo, string failed)
        {
            return Json(new JObject { { "ok", -1 }, { "err_no", errNo }, { "failed", failed }, { "data", null } });
        }

        /// <summary>multipart/form-data fields by name (quotes stripped from the name).</summary>
        private static Dictionary<string, MultipartField> ParseMultipart(Call c)
        {
            Dictionary<string, MultipartField> fields = new Dictionary<string, MultipartField>();
            string type = c.Header("Content-Type") ?? "";
            int at = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (at < 0)
            {
                return fields;
            }
            string boundary = type.Substring(at + "boundary=".Length).Split(';')[0].Trim().Trim('"');
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            byte[] body = c.Body;
            int start = IndexOf(body, delimiter, 0);
            while (start >= 0)
            {
                int partStart = start + delimiter.Length;
                if (partStart + 2 <= body.Length && body[partStart] == '-' && body[partStart + 1] == '-')
                {
                    break;
                }
                partStart += 2; // CRLF after the delimiter
                int next = IndexOf(body, delimiter, partStart);
                if (next < 0)
                {
                    break;
                }
                int partEnd = next - 2; // CRLF before the next delimiter
                int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), partStart);
                if (headerEnd >= 0 && headerEnd < partEnd)
                {
                    MultipartField field = new MultipartField();
                    string headers = Encoding.UTF8.GetString(body, partStart, headerEnd - partStart);
                    foreach (string line in headers.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (!line.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        foreach (string item in line.Split(';').Skip(1))
                        {
                            int eq = item.IndexOf('=');
                            if (eq < 0)
                            {
                                continue;
                            }
                            string key = item.Substring(0, eq).Trim();
                            string value = item.Substring(eq + 1).Trim().Replace("\\\"", "\"").Trim('"');
                            if (key == "name")
                            {
                                field.Name = value;
                            }
                        }
                    }
                    int dataStart = headerEnd + 4;
                    field.Data = new byte[partEnd - dataStart];
                    Array.Copy(body, dataStart, field.Data, 0, field.Data.Length);
                    if (field.Name != null)
                    {
                        fields[field.Name] = field;
                    }
                }
                start = next;
            }
            return fields;
        }

        private static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            for (int i = from; i <= hay.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j])
                {
                    j++;
                }
                if (j == needle.Length)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// iFly OCR: X-Appid must be OcrAppId and X-CheckSum md5hex(OcrApiKey + X-CurTime + X-Param);
        /// the form field image is Base64, form-urlencoded ("+" is a space). The one word is "图像 N 字节".
        /// </summary>
        private Reply Ocr(Call c)
        {
            string sid = NextId("ocr");
            if (c.Method != "POST" || (c.Path != "/v1/service/v1/ocr/general" && c.Path != "/v1/service/v1/ocr/handwriting"))
            {
                return new Reply(404, "no such OCR service " + c.Path, "text/plain; charset=utf-8");
            }
            string curTime = c.Header("X-CurTime") ?? "";
            string param = c.Header("X-Param") ?? "";
            if (c.Header("X-Appid") != OcrAppId || c.Header("X-CheckSum") != Md5Hex(OcrApiKey + curTime + param))
            {
                return Json(new JObject { { "code", "10105" }, { "desc", "illegal access" }, { "data", "" }, { "sid", sid } });
            }
            string image = c.Param("image");
            byte[] bytes;
            try
            {
                bytes = Convert.FromBase64String(image ?? "");
            }
            catch (FormatException)
            {
                bytes = null;
            }
            if (bytes == null || bytes.Length == 0)
            {
                return Json(new JObject { { "code", "10106" }, { "desc", "invalid parameter|image" }, { "data", "" }, { "sid", sid } });
            }
            JObject word = new JObject { { "content", "图像 " + bytes.Length + " 字节" } };
            JObject line = new JObject { { "confidence", 1 }, { "word", new JArray(word) } };
            JObject block = new JObject { { "type", "text" }, { "line", new JArray(line) } };
            return Json(new JObject
            {
                { "code", "0" },
                { "data", new JObject { { "block", new JArray(block) } } },
                { "desc", "success" },
                { "sid", sid }
            });
        }
    }
}
