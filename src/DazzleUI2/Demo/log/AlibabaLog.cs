using System;
using System.Net;
using System.Web;

namespace DazzleUI2.Demo.log
{
    /// <summary>
    /// 使用记录发到阿里云日志服务（Web Tracking 接口）。记录失败不能影响转写，所以 PutData 吞掉自己的异常。
    /// </summary>
    class AlibabaLog
    {
        public static string ENDPOINT = "cn-hangzhou.log.aliyuncs.com";
        public static string PROJECT = "your-log-project";

        public const string Zxzx = "zxzx";
        public const string Lyzx = "lyzx";
        public const string Lyzx2 = "lyzx2";
        public const string Person = "person";

        public static void PutData(string logstore, string json, string topic)
        {
            try
            {
                // topic and json are URL-encoded into the query string. PROJECT becomes a
                // subdomain of ENDPOINT.
                string url = string.Format("http://{0}.{1}/logstores/{2}/track?APIVersion=0.6.0&__topic__={3}&content={4}",
                    PROJECT, ENDPOINT, logstore, HttpUtility.UrlEncode(topic), HttpUtility.UrlEncode(json));
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // A 5 s cap on how long a log call can hold its caller. The response is disposed
                // unread.
                request.Timeout = 5000;
                using (request.GetResponse())
                {
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
