/*
 * Sends registration codes, task data and log entries to a remote HTTP service and returns each
 * response body as a raw string. Most methods build the same header set, query or form-body
 * dictionaries and header-name list, then pass them to HttpUtil.HttpGet or HttpPost with the
 * shared host, appKey and appSecret and read the whole body as UTF-8. Verification and Register
 * try a gateway path first and fall back to a website request when that yields an empty string.
 * Machine-bound calls get their identifier from getRegisterMachineCode, which creates and stores
 * it in the registry on first use, while sendTask, getTaskResult and getKeyAndSecret read the
 * registration code from application settings. Failure handling differs per method: some return an
 * empty string or false, Recharge returns a fail: message, and the rest let exceptions reach the
 * caller.
 */
using aliyun_api_gateway_sdk.Util;
using DazzleUI2.Demo;
using DazzleUI2.Demo.Properties;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using TagReceiver.Util;
using WPF.DazzleUI2.Helpers;
using elteNia.model;

namespace Util
{
    class OperateHttpWeb
    {
        /// <summary>
        /// Key and secret passed, together with host, to every HttpUtil call in this class; the
        /// website fallbacks and the generic helpers below do not use them.
        /// </summary>
        static String appKey = "YOUR_APP_KEY";
        static String appSecret = "YOUR_APP_SECRET";

        /// <summary>
        /// Base address for all HttpUtil calls; Verification2 and Register2 build full addresses of
        /// their own instead.
        /// </summary>
        static string host = "http://api.vendor.example";


        
        /// <summary>
        /// Asks the gateway first and falls back to the website only when the gateway result is
        /// null or empty. Because Verification1 turns every exception into an empty string, a
        /// network failure also triggers the fallback, but a whitespace-only body does not. If both
        /// stages fail, the empty string is returned.
        /// </summary>
        public static String Verification(string RegisterCode)
        {
            string res = "";
            res = Verification1(RegisterCode);
            if (string.IsNullOrEmpty(res))
            {
                res = Verification2(RegisterCode);
            }
            return res;
        }

        /// <summary>
        /// Same two-stage order as Verification: Register1 through the gateway, then Register2
        /// through the website when the first result is empty.
        /// </summary>
        public static string Register(string RegisterCode)
        {
            string res = "";
            res = Register1(RegisterCode);
            if (string.IsNullOrEmpty(res))
            {
                res = Register2(RegisterCode);
            }
            return res;
        }

        /// <summary> 
        /// 图标授权校验
        /// </summary> 
        private static String Verification1(string RegisterCode)
        {
            try
            {
                // Read from the registry, or created and stored there on first use, so the same
                // machine code is sent on every run.
                var MachineCode = getRegisterMachineCode();

                string path = "/Verification";

                //header
                Dictionary<String, String> headers = new Dictionary<String, String>();
                //根据api服务端要求定义相应的Content-Type，服务端会按照此Content-Type解析Body
                //请勿设置为"application/x-www-form-urlencoded; charset=UTF-8"
                headers.Add("Content-Type", "application/text; charset=utf-8");
                headers.Add("Accept", "application/text; charset=utf-8");

                // Every gateway call in this class sends these two fixed custom headers, each
                // converted with MessageDigestUtil.Utf8ToIso88591.
                headers.Add("b-header2", MessageDigestUtil.Utf8ToIso88591("headervalue1"));
                headers.Add("a-header1", MessageDigestUtil.Utf8ToIso88591("headervalue2处理"));

                //querys
                Dictionary<String, String> querys = new Dictionary<String, String>();
                querys.Add("MachineCode", MachineCode);

                querys.Add("RegisterCode", RegisterCode);
                // Current-culture short time, for example 14:05, so requests made within the same
                // minute carry the same dt value.
                querys.Add("dt", System.DateTime.Now.ToShortTimeString());

                List<string> headerKeyList = new List<string>();
                // Header names handed to HttpUtil along with the headers dictionary; every gateway
                // call in this class passes the same three names.
                headerKeyList.Add("X-Ca-Timestamp");

                headerKeyList.Add("a-header1");
                headerKeyList.Add("b-header2");

                String resStr = string.Empty;
                // Uses the same 30 * 1000 value as every other gateway call; the response is
                // disposed when the using block ends.
                using (HttpWebResponse response = HttpUtil.HttpGet(host, path, appKey, appSecret, 30 * 1000, headers, querys, headerKeyList))
                {

                    Stream stream = response.GetResponseStream();
                    StreamReader streamReader = new StreamReader(stream, Encoding.GetEncoding("utf-8"));
                    // Reads the whole body as UTF-8 and returns it unparsed, so interpreting its
                    // content is left to the caller.
                    resStr = streamReader.ReadToEnd();
                    streamReader.Close();
                    stream.Flush();
                    stream.Close();
                }


                return resStr;
            }
            catch (Exception)
            {
            }

            // Reached only after a caught exception from the registry, the request or the read.
            // The empty string it returns is what makes Verification try the website.
            return string.Empty;
        }

        internal static string Recharge(string registerCode, string rechargeCode)
        {
            try
            {
                string path = "/xfYun/rechargeSelf";

                //header
                Dictionary<String, String> headers = new Dictionary<String, String>();
                headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=utf-8");
                headers.Add("Accept", "application/json; charset=utf-8");

                headers.Add("b-header2", MessageDigestUtil.Utf8ToIso88591("headervalue1"));
                headers.Add("a-header1", MessageDigestUtil.Utf8ToIso88591("headervalue2处理"));

                //querys
                Dictionary<String, String> querys = new Dictionary<String, String>();
                // The query dictionary stays empty; the card number and registration code travel
                // in the form body as cardId and registerCode.
                Dictionary<String, String> bodys = new Dictionary<String, String>();
                bodys.Add("cardId", rechargeCode);
                bodys.Add("registerCode", registerCode);
                List<string> headerKeyList = new List<string>();
                headerKeyList.Add("X-Ca-Timestamp");

                headerKeyList.Add("a-header1");
                headerKeyList.Add("b-header2");

                String resStr = string.Empty;
                using (HttpWebResponse response = HttpUtil.HttpPost(host, path, appKey, appSecret, 30 * 1000, headers, querys, bodys, headerKeyList))
                {
                    Stream stream = response.GetResponseStream();
                    StreamReader streamReader = new StreamReader(stream, Encoding.GetEncoding("utf-8"));
                    resStr = streamReader.ReadToEnd();
                    streamReader.Close();
                    stream.Flush();
                    stream.Close();
                }


                return resStr;
            }
            catch (Exception ex)
            {
                // Unlike the other gateway readers, failure here returns fail: followed by the
                // exception message, so callers must check for that prefix rather than for an
                // empty string.
                return "fail:" + ex.Message;
            }

        }

        /// <summary> 
        /// 图标授权注册
        /// </summary> 
        private static String Register1(string RegisterCode)
        {
            try
            {
                var MachineCode = getRegisterMachineCode();

                // Same request as Verification1 except for this path. An exception likewise yields
                // an empty string, so Register falls back to Register2.
                string path = "/Register";

                //header
                Dictionary<String, String> headers = new Dictionary<String, String>();
                //根据api服务端要求定义相应的Content-Type，服务端会按照此Content-Type解析Body
                //请勿设置为"application/x-www-form-urlencoded; charset=UTF-8"
                headers.Add("Content-Type", "application/text; charset=utf-8");
                headers.Add("Accept", "application/text; charset=utf-8");

                headers.Add("b-header2", MessageDigestUtil.Utf8ToIso88591("headervalue1"));
                headers.Add("a-header1", MessageDigestUtil.Utf8ToIso88591("headervalue2处理"));

                //querys
                Dictionary<String, String> querys = new Dictionary<String, String>();
                querys.Add("MachineCode", MachineCode);

                querys.Add("RegisterCode", RegisterCode);
                querys.Add("dt", System.DateTime.Now.ToShortTimeString());

                List<string> headerKeyList = new List<string>();
                headerKeyList.Add("X-Ca-Timestamp");

                headerKeyList.Add("a-header1");
                headerKeyList.Add("b-header2");

                String resStr = string.Empty;

                using (HttpWebResponse response = HttpUtil.HttpGet(host, path, appKey, appSecret, 30 * 1000, headers, querys, headerKeyList))
                {
                    Stream stream = response.GetResponseStream();
                    StreamReader streamReader = new StreamReader(stream, Encoding.GetEncoding("utf-8"));
                    resStr = streamReader.ReadToEnd();
                    streamReader.Close();
                    stream.Flush();
                    stream.Close();
                }

                return resStr;
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }


        /// <summary>
        /// Posts a file link, an app key and a seconds count as a form body. There is no try block,
        /// so network and reply errors reach the caller as exceptions.
        /// </summary>
        public static String sendTask(String app_key, String oss_link, int seconds)
        {
            string path = "/task/sendTaskHaoSelbeVex";

            //header
            Dictionary<String, String> headers = new Dictionary<String, String>();
            headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=utf-8");
            headers.Add("Accept", "application/json; charset=utf-8");

            headers.Add("b-header2", MessageDigestUtil.Utf8ToIso88591("headervalue1"));
            headers.Add("a-header1", MessageDigestUtil.Utf8ToIso88591("headervalue2处理"));

            //querys
            Dictionary<String, String> querys = new Dictionary<String, String>();
            Dictionary<String, String> bodys = new Dictionary<String, String>();
            bodys.Add("fileLink", oss_link);
            bodys.Add("appKey", app_key);
            bodys.Add("seconds", seconds.ToString());

            // Taken from application settings rather than a parameter, so a registration code must
            // already be saved there. The form key here is RegisterCode, while Recharge sends
            // registerCode.
            bodys.Add("RegisterCode", Settings.Default.RegisterCode);

            List<string> headerKeyList = new List<string>();
            headerKeyList.Add("X-Ca-Timestamp");

            headerKeyList.Add("a-header1");
            headerKeyList.Add("b-header2");

            String resStr = string.Empty;
            using (HttpWebResponse response = HttpUtil.HttpPost(host, path, appKey, appSecret, 30 * 1000, headers, querys, bodys, headerKeyList))
            {
                Stream stream = response.GetResponseStream();
                StreamReader streamReader = new StreamReader(stream, Encoding.GetEncoding("utf-8"));
                resStr = streamReader.ReadToEnd();
                streamReader.Close();
                stream.Flush();
                stream.Close();
            }

            return resStr;

        }

        public static String getTaskResult(string taskId)
        {
            try
            {
                // Queries by taskId plus the saved registration code. Any exception is swallowed
                // and an empty string returned, so an empty result means either a failure or an
                // empty reply.
                string path = "/task/getTaskResultHaoSelbeVex";

                //header
                Dictionary<String, String> headers = new Dictionary<String, String>();
                //根据api服务端要求定义相应的Content-Type，服务端会按照此Content-Type解析Body
                //请勿设置为"application/x-www-form-urlencoded; charset=UTF-8"
                headers.Add("Content-Type", "application/text; charset=utf-8");
                headers.Add("Accept", "application/text; charset=utf-8");

                headers.Add("b-header2", MessageDigestUtil.Utf8ToIso88591("headervalue1"));
                headers.Add("a-header1", MessageDigestUtil.Utf8ToIso88591("headervalue2处理"));

                //querys
                Dictionary<String, String> querys = new Dictionary<String, String>();
                querys.Add("taskId", taskId);

                querys.Add("RegisterCode", Settings.Default.RegisterCode);
                querys.Add("dt", System.DateTime.Now.ToShortTimeString());

                List<string> headerKeyList = new List<string>();
                headerKeyList.Add("X-Ca-Timestamp");

                headerKeyList.Add("a-header1");
                headerKeyList.Add("b-header2");

                String resStr = string.Empty;
                using (HttpWebResponse response = HttpUtil.HttpGet(host, path, appKey, appSecret, 30 * 1000, headers, querys, headerKeyList))
                {
                    Stream stream = response.GetResponseStream();
                    StreamReader streamReader = new StreamReader(stream, Encoding.GetEncoding("utf-8"));
                    resStr = streamReader.ReadToEnd();
                    streamReader.Close();
                    stream.Flush();
                    stream.Close();
                }

                return resStr;
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Posts registerCode, seconds and type as a form body and returns the raw reply; with no
        /// try block, failures propagate as exceptions.
        /// </summary>
        public static String getRechargeCardByS2T(string RegisterCode, int seconds, String type)
        {
            string path = "/getRechargeCardByTask30";

            //header
            Dictionary<String, String> headers = new Dictionary<String, String>();
            headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=utf-8");
            headers.Add("Accept", "application/json; charset=utf-8");

            headers.Add("b-header2", MessageDigestUtil.Utf8ToIso88591("headervalue1"));
            headers.Add("a-header1", MessageDigestUtil.Utf8ToIso88591("headervalue2处理"));

            //querys
            Dictionary<String, String> querys = new Dictionary<String, String>();
            // Two fixed query pairs sent unchanged on every call; getRechargeCard4Ocr,
            // finishS2TLog and addS2TLog send the same pairs.
            querys.Add("b-query2", "queryvalue2");
            querys.Add("a-query1", "queryvalue1");
            Dictionary<String, String> bodys = new Dictionary<String, String>();
            bodys.Add("registerCode", RegisterCode);
            bodys.Add("seconds", seconds.ToString());
            bodys.Add("type", type);

            List<string> headerKeyList = new List<string>();
            headerKeyList.Add("X-Ca-Timestamp");

            headerKeyList.Add("a-header1");
            headerKeyList.Add("b-header2");

            String resStr = string.Empty;
            using (HttpWebResponse response = HttpUtil.HttpPost(host, path, appKey, appSecret, 30 * 1000, headers, querys, bodys, headerKeyList))
            {
                Stream stream = response.GetResponseStream();
                StreamReader streamReader = new StreamReader(stream, Encoding.GetEncoding("utf-8"));
                resStr = streamReader.ReadToEnd();
                streamReader.Close();
                stream.Flush();
                stream.Close();
            }

            return resStr;

        }

        /// <summary>
        /// Same form body and fixed queries as getRechargeCardByS2T, posted to a different path;
        /// exceptions propagate here as well.
        /// </summary>
        public static String getRechargeCard4Ocr(string RegisterCode, int seconds, String type)
        {
            string path = "/getKeyAndSecretPublic";

            //header
            Dictionary<String, String> headers = new Dictionary<String, String>();
            headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=utf-8");
            headers.Add("Accept", "application/json; charset=utf-8");

            headers.Add("b-header2", MessageDigestUtil.Utf8ToIso88591("headervalue1"));
            headers.Add("a-header1", MessageDigestUtil.Utf8ToIso88591("headervalue2处理"));

            //querys
            Dictionary<String, String> querys = new Dictionary<String, String>();
            querys.Add("b-query2", "queryvalue2");
            querys.Add("a-query1", "queryvalue1");
            Dictionary<String, String> bodys = new Dictionary<String, String>();
            bodys.Add("registerCode", RegisterCode);
            bodys.Add("seconds", seconds.ToString());
            bodys.Add("type", type);

            List<string> headerKeyList = new List<string>();
            headerKeyList.Add("X-Ca-Timestamp");

            headerKeyList.Add("a-header1");
            headerKeyList.Add("b-header2");

            String resStr = string.Empty;
            using (HttpWebResponse response = HttpUtil.HttpPost(host, path, appKey, appSecret, 30 * 1000, headers, querys, bodys, headerKeyList))
            {
                Stream stream = response.GetResponseStream();
                StreamReader streamReader = new StreamReader(stream, Encoding.GetEncoding("utf-8"));
                resStr = streamReader.ReadToEnd();
                streamReader.Close();
                stream.Flush();
                stream.Close();
            }

            return resStr;

        }
        /// <summary>
        /// Posts taskId and result as a form body and returns the raw reply; exceptions propagate.
        /// </summary>
        public static String finishS2TLog(string taskId, string result)
        {
            string path = "/finishS2TLog";

            //header
            Dictionary<String, String> headers = new Dictionary<String, String>();
            headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=utf-8");
            headers.Add("Accept", "application/json; charset=utf-8");

            headers.Add("b-header2", MessageDigestUtil.Utf8ToIso88591("headervalue1"));
            headers.Add("a-header1", MessageDigestUtil.Utf8ToIso88591("headervalue2处理"));

            //querys
            Dictionary<String, String> querys = new Dictionary<String, String>();
            querys.Add("b-query2", "queryvalue2");
            querys.Add("a-query1", "queryvalue1");
            Dictionary<String, String> bodys = new Dictionary<String, String>();
            bodys.Add("taskId", taskId);
            bodys.Add("result", result);

            List<string> headerKeyList = new List<string>();
            headerKeyList.Add("X-Ca-Timestamp");

            headerKeyList.Add("a-header1");
            headerKeyList.Add("b-header2");

            String resStr = string.Empty;
            using (HttpWebResponse response = HttpUtil.HttpPost(host, path, appKey, appSecret, 30 * 1000, headers, querys, bodys, headerKeyList))
            {
                Stream stream = response.GetResponseStream();
                StreamReader streamReader = new StreamReader(stream, Encoding.GetEncoding("utf-8"));
                resStr = streamReader.ReadToEnd();
                streamReader.Close();
                stream.Flush();
                stream.Close();
            }

            return resStr;

        }

        /// <summary>
        /// Posts seven form fields, including app_id and secret_key. The reply is read but not
        /// returned, so success is not reported, while exceptions still reach the caller.
        /// </summary>
        internal static void addS2TLog(string registerCode, string taskId, string app_id, string secret_key, int seconds, string type, string fileName)
        {
            string path = "/addS2TLog";

            //header
            Dictionary<String, String> headers = new Dictionary<String, String>();
            headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=utf-8");
            headers.Add("Accept", "application/json; charset=utf-8");

            headers.Add("b-header2", MessageDigestUtil.Utf8ToIso88591("headervalue1"));
            headers.Add("a-header1", MessageDigestUtil.Utf8ToIso88591("headervalue2处理"));

            //querys
            Dictionary<String, String> querys = new Dictionary<String, String>();
            querys.Add("b-query2", "queryvalue2");
            querys.Add("a-query1", "queryvalue1");
            Dictionary<String, String> bodys = new Dictionary<String, String>();
            bodys.Add("registerCode", registerCode);
            bodys.Add("taskId", taskId);
            bodys.Add("app_id", app_id);
            bodys.Add("secret_key", secret_key);
            bodys.Add("seconds", seconds.ToString());
            bodys.Add("type", type);
            bodys.Add("fileName", fileName);
            List<string> headerKeyList = new List<string>();
            headerKeyList.Add("X-Ca-Timestamp");

            headerKeyList.Add("a-header1");
            headerKeyList.Add("b-header2");

            String resStr = string.Empty;
            using (HttpWebResponse response = HttpUtil.HttpPost(host, path, appKey, appSecret, 30 * 1000, headers, querys, bodys, headerKeyList))
            {
                Stream stream = response.GetResponseStream();
                StreamReader streamReader = new StreamReader(stream, Encoding.GetEncoding("utf-8"));
                resStr = streamReader.ReadToEnd();
                streamReader.Close();
                stream.Flush();
                stream.Close();
            }
        }

        /// <summary>
        /// GET carrying only the saved registration code and dt; exceptions become an empty string.
        /// </summary>
        internal static string getKeyAndSecret()
        {
            try
            {
                string path = "/task/getKeyAndSecret";

                //header
                Dictionary<String, String> headers = new Dictionary<String, String>();
                //根据api服务端要求定义相应的Content-Type，服务端会按照此Content-Type解析Body
                //请勿设置为"application/x-www-form-urlencoded; charset=UTF-8"
                headers.Add("Content-Type", "application/text; charset=utf-8");
                headers.Add("Accept", "application/text; charset=utf-8");

                headers.Add("b-header2", MessageDigestUtil.Utf8ToIso88591("headervalue1"));
                headers.Add("a-header1", MessageDigestUtil.Utf8ToIso88591("headervalue2处理"));

                //querys
                Dictionary<String, String> querys = new Dictionary<String, String>();
                querys.Add("RegisterCode", Settings.Default.RegisterCode);
                querys.Add("dt", System.DateTime.Now.ToShortTimeString());

                List<string> headerKeyList = new List<string>();
                headerKeyList.Add("X-Ca-Timestamp");

                headerKeyList.Add("a-header1");
                headerKeyList.Add("b-header2");

                String resStr = string.Empty;
                using (HttpWebResponse response = HttpUtil.HttpGet(host, path, appKey, appSecret, 30 * 1000, headers, querys, headerKeyList))
                {
                    Stream stream = response.GetResponseStream();
                    StreamReader streamReader = new StreamReader(stream, Encoding.GetEncoding("utf-8"));
                    resStr = streamReader.ReadToEnd();
                    streamReader.Close();
                    stream.Flush();
                    stream.Close();
                }
                return resStr;
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// 官网授权校验
        /// </summary>
        private static String Verification2(string RegisterCode)
        {
            try
            {
                var MachineCode = getRegisterMachineCode();
                // Sends the registration code, the machine code and the current-culture date and
                // time as query values of a website address. GetUrltoHtml already returns an empty
                // string on request failure, so this catch covers failures in
                // getRegisterMachineCode.
                return GetUrltoHtml("https://www.vendor.example/Verification.aspx?RegisterCode=" + RegisterCode + "&MachineCode=" + MachineCode + "&time=" + System.DateTime.Now.ToString(), "utf-8");
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// 官网授权注册
        /// </summary>
        private static String Register2(string RegisterCode)
        {
            try
            {
                var MachineCode = getRegisterMachineCode();
                // Same pattern as Verification2 against the registration page; its result is what
                // Register returns when the gateway gave nothing.
                return GetUrltoHtml("https://www.vendor.example/Register.aspx?RegisterCode=" + RegisterCode + "&MachineCode=" + MachineCode + "&time=" + System.DateTime.Now.ToString(), "utf-8");
            }
            catch (Exception)
            { 
            }
            return string.Empty;
        }

        /// <summary>
        /// Fetches Url with a 30000 ms timeout and decodes the body with the encoding named by
        /// type. Any failure, including an unknown encoding name, yields an empty string.
        /// </summary>
        public static String GetUrltoHtml(string Url, string type)
        {
            try
            {
                System.Net.WebRequest wReq = System.Net.WebRequest.Create(Url);
                wReq.Timeout = 30 * 1000;
                // Get the response instance.
                using (System.IO.StreamReader reader = new System.IO.StreamReader(wReq.GetResponse().GetResponseStream(), Encoding.GetEncoding(type)))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
            }

            // Reached after a caught exception, so callers cannot tell a failure from an empty
            // page.
            return "";
        }




        /// <summary>
        /// Posts strPostdata as a form-encoded body and returns the reply decoded with strEncoding;
        /// no exception is caught here.
        /// </summary>
        public static string OpenReadWithHttps(string URL, string strPostdata, string strEncoding)
        {
            Encoding encoding = Encoding.GetEncoding(strEncoding);
            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(URL);
            request.Method = "post";
            request.Accept = "text/html, application/xhtml+xml, */*";
            request.ContentType = "application/x-www-form-urlencoded";
            // ContentLength must be the encoded byte count, not the character count; for example,
            // two Chinese characters are 6 bytes in UTF-8.
            byte[] buffer = encoding.GetBytes(strPostdata);
            request.ContentLength = buffer.Length;
            // The request stream is closed before GetResponse, so the body is complete when the
            // reply is requested.
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(buffer, 0, buffer.Length);
            }
            using (System.IO.StreamReader reader = new System.IO.StreamReader(((System.Net.HttpWebResponse)request.GetResponse()).GetResponseStream(), Encoding.GetEncoding(strEncoding)))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Downloads url into a temporary file next to path and replaces path only after the whole
        /// body has arrived. An interrupted download therefore leaves any existing file at path in
        /// place. Failures inside the try return false.
        /// </summary>
        public static bool HttpDownload(string url, string path)
        {
            // Example: path C:\data\a.zip gives the folder C:\data\temp and the file
            // C:\data\temp\a.zip.temp. These steps sit outside the try, so their exceptions reach
            // the caller.
            string tempPath = Path.GetDirectoryName(path) + @"\temp";
            Directory.CreateDirectory(tempPath);  //创建临时文件目录
            string tempFile = tempPath + @"\" + Path.GetFileName(path) + ".temp"; //临时文件
            // A leftover temp file is removed because the stream below opens with FileMode.Append,
            // which would otherwise add to the old bytes.
            if (System.IO.File.Exists(tempFile))
            {
                File.Delete(tempFile);    //存在则删除
            }

            try
            {
                using (FileStream fs = new FileStream(tempFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    System.Net.HttpWebRequest webRequest = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
                    using (System.IO.Stream s = (webRequest.GetResponse() as System.Net.HttpWebResponse).GetResponseStream())
                    {
                        byte[] bytes = new byte[1024];
                        // Copies in 1024-byte chunks, writing only the osize bytes each Read
                        // returned, until Read returns 0 at the end of the stream.
                        int osize = s.Read(bytes, 0, bytes.Length); //返回本次实际读取到的字节数
                        while (osize > 0)
                        {
                            fs.Write(bytes, 0, osize);//将字节数据写入一个文件流中
                            osize = s.Read(bytes, 0, bytes.Length); //返回本次实际读取到的字节数    
                        }
                    }
                }
                // Runs after the file stream is closed, so the move can take the file. File.Delete
                // does nothing when the file is missing, and the delete is needed because
                // File.Move fails when the destination exists.
                File.Delete(path); //已存在则覆盖
                System.IO.File.Move(tempFile, path);  //下载完成之后重命名文件

                return true;
            }
            catch (System.Exception)
            {
                // Any exception in the download, delete or move ends here.
                return false;
            }
        }


        /// <summary>
        /// Returns the machine identifier stored under HKEY_LOCAL_MACHINE, generating and saving it
        /// on first use, so later calls and later runs return the same text.
        /// </summary>
        public static String getRegisterMachineCode()
        {
            var regHelper = new RegistryHelper();
            string machineCode = regHelper.GetRegistryData(Registry.LocalMachine, "SOFTWARE\\TagReceiver\\Params\\ixteRa", "ixteRaMachineCode");
            // A missing, empty or whitespace value counts as absent; a new one is generated and
            // overwrites it in the registry.
            if (string.IsNullOrWhiteSpace(machineCode))
            {
                // The text from MachineCode.GetMachineCodeString, prefixed with ixteRa and a
                // hyphen.
                machineCode = "ixteRa" + "-" + MachineCode.GetMachineCodeString();
                // Written back under the same key and value name it was read from, so the next
                // call takes the stored value.
                regHelper.SetRegistryData(Registry.LocalMachine, "SOFTWARE\\TagReceiver\\Params\\ixteRa", "ixteRaMachineCode", machineCode);
            }
            return machineCode;
        }
    }
}
