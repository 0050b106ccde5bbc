// Stand-in for the vendor's licence/billing/credential server behind an Alibaba API gateway
// (api.vendor.example, s2t-service.example), for tests only. The gateway signature of every request
// is checked; licence routes always refuse; billing and credential routes answer unpaid until a test
// sets Paid; DorbeMex tasks are kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace StandInServers
{
    public partial class StandInServer
    {
        private readonly Dictionary<string, string> dorbeMexTasks = new Dictionary<string, string>();

        private Reply Vendor(Call c)
        {
            string stringToSign;
            if (!GatewayAccepts(c, out stringToSign))
            {
                // As the gateway does: 400 with X-Ca-Error-Message; the body shows the server's
                // string to sign ('\n' as '#') to help find a signing difference.
                Reply refused = new Reply(400, "Invalid Signature, Server StringToSign:`" + stringToSign.Replace('\n', '#') + "`", "text/plain; charset=utf-8");
                refused.Headers["X-Ca-Error-Message"] = "Invalid Signature";
                return refused;
            }
            switch (c.Path)
            {
                case "/Verification":
                case "/Register":
                    // The refusal names the registration code and machine code it was asked about.
                    return Json(new JObject { { "code", "fail" }, { "msg", "注册码无效：" + c.Param("RegisterCode") + "，机器码：" + c.Param("MachineCode") }, { "type", "未注册" }, { "endTime", "" } });
                case "/xfYun/getRechargeCardByS2T":
                    return Paid ? Json(LfasrCard()) : Unpaid();
                case "/getKeyAndSecretPublic":
                    if (!Paid)
                    {
                        return Unpaid();
                    }
                    string type = c.Param("type");
                    if (type == "ocr_general" || type == "ocr_handwriting")
                    {
                        return Json(EncryptedCard(OcrAppId, OcrApiKey));
                    }
                    return Fail("不支持的类型：" + type);
                case "/task/getKeyAndSecret":
                    return Paid ? Json(EncryptedCard(AliAkId, AliAkSecret)) : Unpaid();
                case "/task/sendTaskHaoSelbeVex":
                    return Paid ? SendDorbeMexTask(c) : Unpaid();
                case "/task/getTaskResultHaoSelbeVex":
                    return Paid ? DorbeMexResult(c.Param("taskId")) : Unpaid();
                case "/sysOther/advice":
                    LastAdviceForm = c.Params();
                    return Success();
                case "/finishS2TLog":
                    return Success();
            }
            return new Reply(404, "{\"code\":\"fail\",\"msg\":\"no route " + c.Path + "\"}", "application/json; charset=utf-8");
        }

        /// <summary>
        /// The Alibaba API gateway's check: X-Ca-Key is AppKey and X-Ca-Signature is
        /// Base64(HmacSHA256(AppSecret, StringToSign)) over method, Accept, Content-MD5,
        /// Content-Type, Date, the listed X-Ca-Signature-Headers and path plus sorted parameters.
        /// </summary>
        private bool GatewayAccepts(Call c, out string stringToSign)
        {
            string[] required = { "X-Ca-Key", "X-Ca-Timestamp", "X-Ca-Nonce", "X-Ca-Signature-Headers", "X-Ca-Signature" };
            bool complete = !required.Any(h => string.IsNullOrEmpty(c.Header(h))) && c.Header("X-Ca-Key") == AppKey;
            // Header values are compared as HttpListener gives them (one char a byte) and, since
            // Mono's HttpWebRequest writes header text as UTF-8, as that text recovered.
            string asReceived = GatewayStringToSign(c, false);
            stringToSign = GatewayStringToSign(c, true);
            string signature = c.Header("X-Ca-Signature");
            return complete && (signature == HmacSha256Base64(AppSecret, asReceived) || signature == HmacSha256Base64(AppSecret, stringToSign));
        }

        private static string GatewayStringToSign(Call c, bool recoverUtf8)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(c.Method).Append('\n');
            sb.Append(c.Header("Accept") ?? "").Append('\n');
            sb.Append(c.Header("Content-MD5") ?? "").Append('\n');
            sb.Append(c.Header("Content-Type") ?? "").Append('\n');
            sb.Append(c.Header("Date") ?? "").Append('\n');
            foreach (string name in (c.Header("X-Ca-Signature-Headers") ?? "").Split(','))
            {
                if (name.Trim().Length > 0)
                {
                    string value = c.Header(name.Trim());
                    sb.Append(name.Trim()).Append(':').Append((recoverUtf8 ? RecoverUtf8(value) : value) ?? "").Append('\n');
                }
            }
            sb.Append(c.Path);
            List<KeyValuePair<string, string>> parameters = c.Query.Concat(c.Form).OrderBy(p => p.Key, StringComparer.Ordinal).ToList();
            if (parameters.Count > 0)
            {
                sb.Append('?').Append(string.Join("&", parameters.Select(p => p.Value.Length == 0 ? p.Key : p.Key + "=" + p.Value)));
            }
            return sb.ToString();
        }

        /// <summary>The header text whose UTF-8 bytes arrived as these Latin-1 chars, else the value itself.</summary>
        private static string RecoverUtf8(string value)
        {
            if (value == null || value.All(ch => ch < 0x80) || value.Any(ch => ch > 0xFF))
            {
                return value;
            }
            try
            {
                return new UTF8Encoding(false, true).GetString(Encoding.GetEncoding("ISO-8859-1").GetBytes(value));
            }
            catch (ArgumentException)
            {
                return value;
            }
        }

        /// <summary>Card for the long-audio API: plain appId, ts and the iFly signa for them.</summary>
        private JObject LfasrCard()
        {
            string ts = UnixSeconds().ToString();
            return new JObject
            {
                { "id", NextId("card") },
                { "appId", IFlyAppId },
                { "secretKey", "" },
                { "ts", ts },
                { "signa", IFlySigna(IFlyAppId, IFlySecret, ts) }
            };
        }

        /// <summary>Card whose appId and secretKey are AES-encrypted, as the program decrypts them.</summary>
        private JObject EncryptedCard(string appId, string secret)
        {
            return new JObject
            {
                { "id", NextId("card") },
                { "appId", AesEncrypt(appId) },
                { "secretKey", AesEncrypt(secret) },
                { "ts", UnixSeconds().ToString() },
                { "signa", "" }
            };
        }

        private Reply SendDorbeMexTask(Call c)
        {
            string id = NextId("dm");
            dorbeMexTasks[id] = c.Param("fileLink");
            return Json(new JObject { { "id", id }, { "status", "RUNNING" } });
        }

        private Reply DorbeMexResult(string taskId)
        {
            string link;
            JArray parts = taskId != null && dorbeMexTasks.TryGetValue(taskId, out link) ? PartsOfObject(link) : null;
            if (parts == null)
            {
                return Json(new JObject { { "id", taskId }, { "status", "FAILED" } });
            }
            return Json(new JObject { { "id", taskId }, { "status", "SUCCEED" }, { "result", parts } });
        }

        private static Reply Unpaid()
        {
            return Fail("剩余时长不足，请充值");
        }

        private static Reply Fail(string msg)
        {
            return Json(new JObject { { "code", "fail" }, { "msg", msg } });
        }

        private static Reply Success()
        {
            return Json(new JObject { { "code", "success" } });
        }
    }
}
