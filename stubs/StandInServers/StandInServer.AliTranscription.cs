// Stand-in for Alibaba's file transcription API (POST /transcriptions, GET /transcriptions/ID, any
// host), for tests only. It checks the Dataplus Authorization and reports each task done with parts
// computed from the stored OSS object that oss_link names.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace StandInServers
{
    public partial class StandInServer
    {
        private readonly Dictionary<string, string> transcriptionTasks = new Dictionary<string, string>();

        private Reply Transcription(Call c)
        {
            // stringToSign = METHOD \n Accept \n Content-MD5 (of the body, POST only) \n Content-Type \n Date
            string contentMd5 = c.Method == "POST" ? Md5Base64(c.Body) : "";
            string stringToSign = c.Method + "\n" + (c.Header("Accept") ?? "") + "\n" + contentMd5 + "\n"
                + (c.Header("Content-Type") ?? "") + "\n" + (c.Header("Date") ?? "");
            string expected = "Dataplus " + AliAkId + ":" + HmacSha1Base64(AliAkSecret, stringToSign);
            if (c.Header("Authorization") != expected)
            {
                return new Reply(403, "{\"error_code\":\"InvalidAuthorization\",\"error_message\":\"signature mismatch\"}", "application/json; charset=utf-8");
            }
            if (c.Method == "POST" && c.Path == "/transcriptions")
            {
                JObject request = JObject.Parse(c.Text());
                string id = NextId("trans");
                transcriptionTasks[id] = (string)request["oss_link"];
                return Json(new JObject { { "id", id }, { "status", "RUNNING" } });
            }
            if (c.Method == "GET")
            {
                string id = c.Path.Substring("/transcriptions".Length).Trim('/');
                string link;
                JArray parts = transcriptionTasks.TryGetValue(id, out link) ? PartsOfObject(link) : null;
                if (parts == null)
                {
                    return Json(new JObject { { "id", id }, { "status", "FAILED" } });
                }
                return Json(new JObject { { "id", id }, { "status", "SUCCEED" }, { "result", parts } });
            }
            return new Reply(405, "{\"error_code\":\"MethodNotAllowed\"}", "application/json; charset=utf-8");
        }
    }
}
