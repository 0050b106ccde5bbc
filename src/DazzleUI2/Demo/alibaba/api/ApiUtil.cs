/*
 * Sends signed GET and POST calls to one fixed host through the aliyun_api_gateway_sdk HttpUtil,
 * and returns the response body read as UTF-8 text. Both methods share the class-level key, secret
 * and host constants and a 30000 timeout argument. Each adds the same two custom headers and names
 * three headers to sign. They differ on failure: get swallows any exception and returns an empty
 * string, while post returns "fail:" plus the exception message, so neither throws to its caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace DazzleUI2.Demo.alibaba.api
{
    public class ApiUtil
    {
        /// <summary>
        /// Key, secret and host are passed unchanged into every SDK call made by both methods.
        /// </summary>
        private const string appKey = "YOUR_APP_KEY";
        private const string appSecret = "YOUR_APP_SECRET";
        private const string host = "http://s2t-service.example";

        /// <summary>
        /// The @ prefix lets the method be named get; querys is handed to HttpGet as given.
        /// </summary>
        public static string @get(string path, Dictionary<string, string> querys)
        {
            try
            {
                
                Dictionary<string, string> headers = new Dictionary<string, string>();
                // These names tell the SDK which headers to cover in the signature; X-Ca-Timestamp
                // is listed here although it is never added to headers in this method.
                List<string> headerKeysToSign = new List<string>();

                headers.Add("Content-Type", "application/text; charset=utf-8");
                headers.Add("Accept", "application/text; charset=utf-8");
                headers.Add("b-header2", aliyun_api_gateway_sdk.Util.MessageDigestUtil.Utf8ToIso88591("headervalue1"));
                headers.Add("a-header1", aliyun_api_gateway_sdk.Util.MessageDigestUtil.Utf8ToIso88591("headervalue2处理"));

                headerKeysToSign.Add("X-Ca-Timestamp");
                headerKeysToSign.Add("a-header1");
                headerKeysToSign.Add("b-header2");

                string result = string.Empty;
                // The fifth argument, 30000, is the timeout passed to the SDK.
                using (HttpWebResponse response = aliyun_api_gateway_sdk.Util.HttpUtil.HttpGet(host, path, appKey, appSecret, 30000, headers, querys, headerKeysToSign))
                {
                    Stream stream = response.GetResponseStream();
                    { StreamReader reader = new StreamReader(stream, Encoding.GetEncoding("utf-8"));
                    result = reader.ReadToEnd();
                    reader.Close();
                    stream.Flush();
                    stream.Close(); }
                }
                return result;
            }
            catch (Exception)
            {
            }
            // Reached only after an exception, so an empty string can mean either a failure or a
            // genuinely empty body.
            return string.Empty;
        }
        public static string post(string path, Dictionary<string, string> bodys)
        {
            try
            {
                Dictionary<string, string> headers = new Dictionary<string, string>();
                // posts is passed empty, so the form fields come only from bodys.
                Dictionary<string, string> posts = new Dictionary<string, string>();
                List<string> headerKeysToSign = new List<string>();
                headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=utf-8");
                headers.Add("Accept", "application/json; charset=utf-8");
                headers.Add("b-header2", aliyun_api_gateway_sdk.Util.MessageDigestUtil.Utf8ToIso88591("headervalue1"));
                headers.Add("a-header1", aliyun_api_gateway_sdk.Util.MessageDigestUtil.Utf8ToIso88591("headervalue2处理"));
                headerKeysToSign.Add("X-Ca-Timestamp");
                headerKeysToSign.Add("a-header1");
                headerKeysToSign.Add("b-header2");

                string result = string.Empty;
                using (HttpWebResponse response = aliyun_api_gateway_sdk.Util.HttpUtil.HttpPost(host, path, appKey, appSecret, 30000, headers, posts, bodys, headerKeysToSign))
                {
                    Stream stream = response.GetResponseStream();
                    {
                        StreamReader reader = new StreamReader(stream, Encoding.GetEncoding("utf-8"));
                        result = reader.ReadToEnd();
                        reader.Close();
                        stream.Flush();
                        stream.Close();
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                // Failure is reported in the returned text, e.g. "fail:" followed by the message,
                // so callers must check the prefix to tell it from a reply.
                return "fail:" + e.Message;
            }
        }

    }
}
