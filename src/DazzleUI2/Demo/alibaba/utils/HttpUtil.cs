/*
 * Sends POST and GET requests signed with a "Dataplus" Authorization header and wraps the outcome
 * in an HttpResponse. Each builds a newline-joined string of method, Accept, Content-MD5 (empty
 * for GET), Content-Type and the RFC1123 date, then signs it with HMAC-SHA1 keyed by the secret.
 * The same DateTime is put in the Date header, so the server sees the value that was signed.
 * sendPost lets exceptions reach the caller, while sendGet catches them and returns a result left
 * at its defaults.
 */
using DazzleUI2.Demo.alibaba.response;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace DazzleUI2.Demo.alibaba.utils
{
    class HttpUtil
    {

        public static HttpResponse sendPost(string url, string body, string ak_id, string ak_secret)
        {
            HttpResponse result = new HttpResponse();
            /**
           * 设置HTTP头
           */
            string httpMethod = "POST";
            //Accept头的意义是告诉服务器数据编码类型以及格式，这里是返回的数据是JSON格式的，字节是UTF-8
            string accept = "application/json";
            // HTTP头的content-type指定编写类型和编写格式
            string contentType = "application/json";
         


            // HTTP头的date采用 GMT 格式
            DateTime GMT_date = toGMT();
            // Format "r" does not convert time zones; it labels the value GMT as-is, so the value
            // must already be UTC, which toGMT ensures.
            string date = GMT_date.ToString("r"); 


            // 计算HTTP头的Content-MD5
            string contentMd5 = MD5Base64(body);
            // 组织String to signed
            string stringToSigned = httpMethod + "\n" + accept + "\n" + contentMd5 + "\n" + contentType + "\n" + date;
            // 根据以下可知如何计算Content-MD5和Authorization
            // https://github.com/aliyun/api-gateway-demo-sign-java/blob/master/HTTP_Signature_Documents_CN.md

            
            // 使用Hmac sha1加密
            string SignStr = HMACSha1(stringToSigned, ak_secret);
            // 计算HTTP头Authorization
            string signHeader = "Dataplus " + ak_id + ":" + SignStr;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = httpMethod;
            request.Accept = accept;
            request.ContentType = contentType;
            // Using the same GMT_date as the signed string keeps the Date header and the signature
            // in agreement.
            request.Date = GMT_date;
            // 设置Authorization头
            request.Headers.Add("Authorization", signHeader);
            // HttpWebRequest.Timeout is in milliseconds, so requests wait up to 33 seconds.
            request.Timeout = 33000;
            // The body is encoded as UTF-8, matching the encoding MD5Base64 hashed, so Content-MD5
            // covers exactly the bytes sent.
            byte[] data = Encoding.UTF8.GetBytes(body);

            // The body must be written, and its stream closed, before GetResponse.
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
                stream.Flush();
            }

            // HttpWebRequest throws WebException on error statuses such as 4xx and 5xx, so here
            // those reach the caller instead of the status check below.
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            String responseMessage = string.Empty;
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
            {
                // 处理返回消息体
                responseMessage = reader.ReadToEnd();
            }

        
            result.status = (int) response.StatusCode;
            // Only 200 counts as success; any other returned status, e.g. 202, leaves result null
            // and puts the body in message.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                result.result = responseMessage;
                result.message = "OK";
            }
            else
            {
                result.message = responseMessage;
            }
            return result;
        }


        /// <summary>
        /// Key and data are both UTF-8 encoded; the 20-byte SHA-1 digest becomes a 28-character
        /// Base64 string.
        /// </summary>
        private static string HMACSha1(string data, string key)
        {
            System.Security.Cryptography.HMACSHA1 hmac = new System.Security.Cryptography.HMACSHA1();
            hmac.Key = System.Text.Encoding.UTF8.GetBytes(key);

            byte[] body = System.Text.Encoding.UTF8.GetBytes(data);

            return Convert.ToBase64String(hmac.ComputeHash(body));
        }

        /// <summary>
        /// Returns the Base64 of the 16-byte MD5 digest, always 24 characters; an empty body still
        /// yields a digest.
        /// </summary>
        private static String MD5Base64(String body)
        {
            byte[] bodyBytes = Encoding.UTF8.GetBytes(body);
            
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] md5bytes = md5.ComputeHash(bodyBytes);
            return Convert.ToBase64String(md5bytes);
        }

        /// <summary>
        /// Converts local time to UTC, giving the same instant as DateTime.UtcNow.
        /// </summary>
        private static DateTime toGMT()
        {
            DateTime dt1 = DateTime.Now;  //当地时间dt1
            return dt1.ToUniversalTime();
        }

        /// <summary>
        /// Same conversion as toGMT, then formatted with "r" into the RFC1123 header text.
        /// </summary>
        private static String toGMTstring()
        {
            DateTime dt1 = DateTime.Now;  //当地时间dt1

            dt1=dt1.ToUniversalTime();
            return dt1.ToString("r");
        }

        /// <summary>
        /// Same signing scheme as sendPost, but with no body and with the task id appended to the
        /// URL path.
        /// </summary>
        internal static HttpResponse sendGet(string url, string taskId, string ak_id, string ak_secret)
        {

            HttpResponse result = new HttpResponse();

            /**
            * 设置HTTP头
            */
            try
            {

                // For url "base" and taskId "42" the request goes to "base/42"; the id is not
                // escaped.
                url = url + "/" + taskId;
                //Accept头的意义是告诉服务器数据编码类型以及格式，这里是返回的数据是JSON格式的，字节是UTF-8
                // HTTP头的content-type指定编写类型和编写格式
                string contentType = "application/json";
                string httpMethod = "GET";
                string accept = "application/json";

                // HTTP请求的时间为GMT格式
                DateTime GMT_date = toGMT();
                // The Content-MD5 slot in the signed string is left empty, so two newlines appear
                // in a row, because a GET sends no body.
                string date = GMT_date.ToString("r"); ;

                // 组织String to signed
                string stringToSigned = httpMethod + "\n" + accept + "\n" + "\n" + contentType + "\n" + date;
                //根据以下可知如何计算Content-MD5和Authorization
                // https://github.com/aliyun/api-gateway-demo-sign-java/blob/master/HTTP_Signature_Documents_CN.md

                // 使用Hmac sha1加密
                string SignStr =HMACSha1(stringToSigned, ak_secret);

                // 计算HTTP头Authorization
                string signHeader = "Dataplus " + ak_id + ":" + SignStr;

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = httpMethod;
                request.Accept = accept;
                // Content-Type is set even without a body because it is part of the signed string
                // and must match it.
                request.ContentType = contentType;
                request.Date = GMT_date;
                // 设置Authorization头
                request.Headers.Add("Authorization", signHeader);
                request.Timeout = 33000;
                // A WebException here, including one for an error status, is caught below and the
                // default result is returned.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                string responseMessage = string.Empty;
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                {
                    /// 处理返回消息体
                    responseMessage = reader.ReadToEnd();
                }


                result.status = (int)response.StatusCode;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    result.result = responseMessage;
                    result.message = "OK";
                }
                else
                {
                    result.message = responseMessage;
                }
                return result;

            }
            catch (Exception e)
            {
                // On failure the caller receives a result with status 0 and null result and
                // message.
                Console.WriteLine("发送GET请求出现异常！" + e);
            }
            return result;
          
        }
    }
}
