// Stand-in for the outside HTTP servers the program calls (the vendor's licence/billing/credential
// server behind an Alibaba API gateway, iFly's long-audio and OCR APIs, Alibaba's file
// transcription and Baidu's), for tests only. One HttpListener on http://*:PORT/ is the HTTP proxy
// the tests name in http_proxy, so every request arrives with an absolute URI and is dispatched on
// its host and path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServers
{
    public partial class StandInServer : IDisposable
    {
        private readonly int port;
        private readonly object gate = new object();
        private HttpListener listener;
        private Thread thread;
        private int counter;

        /// <summary>API gateway credentials the vendor routes check (the program's placeholders).</summary>
        public string AppKey { get; set; } = "YOUR_APP_KEY";
        public string AppSecret { get; set; } = "YOUR_APP_SECRET";

        /// <summary>Key of the AES-128-ECB-PKCS7 encryption of credentials in cards (UTF-8 bytes).</summary>
        public string AesKey { get; set; } = "YOUR_AES_KEY_128";

        /// <summary>Billing state: unpaid until a test sets it; no route changes it.</summary>
        public bool Paid { get; set; }

        /// <summary>iFly long-audio credentials the cards hand out and the long-audio API checks.</summary>
        public string IFlyAppId { get; set; } = "standin-ifly-app";
        public string IFlySecret { get; set; } = "standin-ifly-secret";

        /// <summary>iFly OCR credentials the OCR cards hand out and the OCR API checks.</summary>
        public string OcrAppId { get; set; } = "standin-ocr-app";
        public string OcrApiKey { get; set; } = "standin-ocr-key";

        /// <summary>Alibaba AccessKey the file-transcription cards hand out and /transcriptions checks.</summary>
        public string AliAkId { get; set; } = "standin-ali-ak";
        public string AliAkSecret { get; set; } = "standin-ali-secret";

        /// <summary>Folder of the stubbed OSS (default as OssClient.StorageRoot): object bucket/key is the file OssRoot/bucket/key.</summary>
        public string OssRoot { get; set; } = Path.Combine(Path.GetTempPath(), "oss-standin");

        /// <summary>Documents served at http://www.vendor.example/files/NAME (NAME unescaped).</summary>
        public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>();

        /// <summary>iFly long-audio task ids (or file_name of the prepare) whose getProgress reports a failed task.</summary>
        public HashSet<string> FailTasks { get; } = new HashSet<string>();

        /// <summary>One "METHOD host path" line per request, in arrival order.</summary>
        public List<string> Received { get; } = new List<string>();

        /// <summary>Form fields of the last /sysOther/advice that passed the gateway.</summary>
        public Dictionary<string, string> LastAdviceForm { get; private set; }

        public StandInServer(int port)
        {
            this.port = port;
        }

        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            thread = new Thread(Loop);
            thread.IsBackground = true;
            thread.Name = "StandInServer:" + port;
            thread.Start();
        }

        public void Dispose()
        {
            HttpListener l = listener;
            listener = null;
            if (l != null)
            {
                try { l.Stop(); } catch (Exception) { }
                try { l.Close(); } catch (Exception) { }
            }
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join(5000);
            }
            thread = null;
        }

        /// <summary>Serves one request at a time until the listener is stopped.</summary>
        private void Loop()
        {
            HttpListener l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = l.GetContext();
                }
                catch (Exception)
                {
                    break;
                }
                Handle(context);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                Call call = new Call(context);
                lock (gate)
                {
                    Received.Add(call.Method + " " + call.Host + " " + call.Path);
                    reply = Dispatch(call);
                }
            }
            catch (Exception e)
            {
                reply = new Reply(500, e.ToString(), "text/plain; charset=utf-8");
            }
            try
            {
                HttpListenerResponse response = context.Response;
                response.StatusCode = reply.Status;
                response.ContentType = reply.ContentType;
                foreach (KeyValuePair<string, string> h in reply.Headers)
                {
                    response.Headers[h.Key] = h.Value;
                }
                response.ContentLength64 = reply.Body.Length;
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                response.OutputStream.Close();
            }
            catch (Exception)
            {
                // The client went away; nothing to answer.
            }
        }

        private Reply Dispatch(Call c)
        {
            string host = c.Host;
            if (host == "api.vendor.example" || host == "s2t-service.example")
            {
                return Vendor(c);
            }
            if (host == "www.vendor.example")
            {
                return VendorFile(c);
            }
            if (host == "raasr.xfyun.cn")
            {
                return Lfasr(c);
            }
            if (host == "webapi.xfyun.cn")
            {
                return Ocr(c);
            }
            if (host == "aip.baidubce.com")
            {
                return Baidu(c);
            }
            if (c.Path == "/transcriptions" || c.Path.StartsWith("/transcriptions/", StringComparison.Ordinal))
            {
                return Transcription(c);
            }
            return new Reply(404, "no stand-in for " + host + c.Path, "text/plain; charset=utf-8");
        }

        /// <summary>GET http://www.vendor.example/files/NAME: a result document from Files.</summary>
        private Reply VendorFile(Call c)
        {
            const string prefix = "/files/";
            byte[] bytes;
            if (c.Method == "GET" && c.Path.StartsWith(prefix, StringComparison.Ordinal)
                && Files.TryGetValue(c.Path.Substring(prefix.Length), out bytes))
            {
                return new Reply(200, bytes, "application/octet-stream");
            }
            return new Reply(404, "no such file", "text/plain; charset=utf-8");
        }

        /// <summary>The stored file an OSS host and path name, or null when the host has no bucket.</summary>
        private string OssPath(string host, string path)
        {
            string[] labels = host.Split('.');
            string key = path.TrimStart('/');
            if (labels.Length < 4 || key.Length == 0)
            {
                return null;
            }
            return Path.Combine(OssRoot, labels[0], key);
        }

        /// <summary>The stored file an OSS link (a presigned URI) names, or null.</summary>
        private string OssPathOfLink(string link)
        {
            Uri uri;
            if (string.IsNullOrEmpty(link) || !Uri.TryCreate(link, UriKind.Absolute, out uri))
            {
                return null;
            }
            return OssPath(uri.Host, Uri.UnescapeDataString(uri.AbsolutePath));
        }

        /// <summary>
        /// Transcription parts computed from the stored object: its audio bytes split in two
        /// halves, timed from the WAV header's byte rate (16 kHz 16-bit mono when it has none).
        /// Null when the object is missing.
        /// </summary>
        private JArray PartsOfObject(string link)
        {
            string path = OssPathOfLink(link);
            if (path == null || !File.Exists(path))
            {
                return null;
            }
            byte[] bytes = File.ReadAllBytes(path);
            string key = Uri.UnescapeDataString(new Uri(link).AbsolutePath.TrimStart('/'));
            int byteRate = 32000;
            if (bytes.Length >= 44 && Encoding.ASCII.GetString(bytes, 0, 4) == "RIFF" && Encoding.ASCII.GetString(bytes, 8, 4) == "WAVE")
            {
                int rate = BitConverter.ToInt32(bytes, 28);
                if (rate > 0)
                {
                    byteRate = rate;
                }
            }
            int parts = bytes.Length >= 2 ? 2 : 1;
            JArray result = new JArray();
            long done = 0;
            for (int i = 0; i < parts; i++)
            {
                long size = i == parts - 1 ? bytes.Length - done : bytes.Length / parts;
                result.Add(new JObject
                {
                    { "begin_time", (int)(done * 1000 / byteRate) },
                    { "end_time", (int)((done + size) * 1000 / byteRate) },
                    { "channel_id", 0 },
                    { "text", "对象 " + key + " 共 " + bytes.Length + " 字节 第" + (i + 1) + "段" }
                });
                done += size;
            }
            return result;
        }

        private string NextId(string prefix)
        {
            counter++;
            return prefix + DateTime.UtcNow.ToString("yyyyMMddHHmmss") + counter.ToString("D4");
        }

        private static long UnixSeconds()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        private static Reply Json(JToken json)
        {
            return new Reply(200, json.ToString(Formatting.None), "application/json; charset=utf-8");
        }

        /// <summary>One request, read whole: method, host, unescaped path, decoded query and form.</summary>
        private class Call
        {
            public readonly HttpListenerRequest Request;
            public readonly string Method;
            public readonly string Host;
            public readonly string Path;
            public readonly byte[] Body;
            public readonly List<KeyValuePair<string, string>> Query;
            public readonly List<KeyValuePair<string, string>> Form;

            public Call(HttpListenerContext context)
            {
                Request = context.Request;
                Method = Request.HttpMethod;
                Host = Request.Url.Host;
                Path = Uri.UnescapeDataString(Request.Url.AbsolutePath);
                MemoryStream body = new MemoryStream();
                if (Request.HasEntityBody)
                {
                    Request.InputStream.CopyTo(body);
                }
                Body = body.ToArray();
                string raw = Request.RawUrl ?? "";
                int q = raw.IndexOf('?');
                Query = ParseForm(q < 0 ? "" : raw.Substring(q + 1));
                string type = Request.ContentType ?? "";
                Form = Method == "POST" && type.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase)
                    ? ParseForm(Encoding.UTF8.GetString(Body))
                    : new List<KeyValuePair<string, string>>();
            }

            public string Header(string name)
            {
                return Request.Headers[name];
            }

            public string Text()
            {
                return Encoding.UTF8.GetString(Body);
            }

            /// <summary>A form field, else a query parameter, else null.</summary>
            public string Param(string name)
            {
                foreach (KeyValuePair<string, string> p in Form.Concat(Query))
                {
                    if (p.Key == name)
                    {
                        return p.Value;
                    }
                }
                return null;
            }

            public Dictionary<string, string> Params()
            {
                Dictionary<string, string> all = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> p in Query.Concat(Form))
                {
                    all[p.Key] = p.Value;
                }
                return all;
            }

            /// <summary>"a=1&amp;b&amp;c=%E4%B8%AD" as UTF-8 pairs; "+" is a space; "b" has value "".</summary>
            private static List<KeyValuePair<string, string>> ParseForm(string text)
            {
                List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
                foreach (string item in text.Split('&'))
                {
                    if (item.Length == 0)
                    {
                        continue;
                    }
                    int eq = item.IndexOf('=');
                    string key = eq < 0 ? item : item.Substring(0, eq);
                    string value = eq < 0 ? "" : item.Substring(eq + 1);
                    pairs.Add(new KeyValuePair<string, string>(Decode(key), Decode(value)));
                }
                return pairs;
            }

            private static string Decode(string s)
            {
                return Uri.UnescapeDataString(s.Replace('+', ' '));
            }
        }

        private class Reply
        {
            public readonly int Status;
            public readonly byte[] Body;
            public readonly string ContentType;
            public readonly Dictionary<string, string> Headers = new Dictionary<string, string>();

            public Reply(int status, string body, string contentType)
                : this(status, Encoding.UTF8.GetBytes(body ?? ""), contentType)
            {
            }

            public Reply(int status, byte[] body, string contentType)
            {
                Status = status;
                Body = body;
                ContentType = contentType;
            }
        }
    }
}
