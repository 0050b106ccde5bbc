/*
 * Sends one image file to the general OCR endpoint and returns the raw JSON reply. Each call first
 * tries to get one "ocr_general" credential from the backend and decrypts its app id and key,
 * falling back to the configured values. The request is authenticated by headers. X-Param is
 * Base64 of fixed options (Chinese and English, no location). X-CurTime is Unix seconds.
 * X-CheckSum is the MD5 of key, time and param joined.
 */
using DazzleUI2.Demo.config;
using DazzleUI2.Demo.util;
using DazzleUI2.Demo.ViewModel;
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace DazzleUI2.Demo.ifly.ocr
{
    class OcrGeneralRequest
    {
        /// <summary>
        /// Returns lowercase hex, padding each byte to two digits; for example, byte 0x0a becomes
        /// "0a" rather than "a", so the digest is 32 characters.
        /// </summary>
        public static string Md5(string s)
        {
            MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            bytes = provider.ComputeHash(bytes);
            provider.Clear();
            string ret = "";
            for (int i = 0; i < bytes.Length; i++)
            {
                ret += Convert.ToString(bytes[i], 16).PadLeft(2, '0');
            }
            return ret.PadLeft(32, '0');
        }

        public static string Request(string path)
        {
            string x_appid = ConfigMy.ocr_x_appid;
            string api_key = ConfigMy.ocr_api_key;
            RechargeCard rechargeCard = IFlyOcrUtil.getRechargeCard4Ocr(1, "ocr_general");
            if (rechargeCard != null)
            {
                x_appid = AESUtil.AesDecrypt(rechargeCard.appId, AESUtil.AESPW);
                api_key = AESUtil.AesDecrypt(rechargeCard.secretKey, AESUtil.AESPW);
            }

            string param = "{\"language\":\"cn|en\",\"location\":\"false\"}";
            string xParam = Convert.ToBase64String(Encoding.ASCII.GetBytes(param));
            // Whole seconds since the Unix epoch in UTC, used in both X-CurTime and the checksum,
            // so the two must come from this one value.
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            string curTime = Convert.ToInt64(ts.TotalSeconds).ToString();
            string checkSum = Md5(string.Format("{0}{1}{2}", api_key, curTime, xParam));

            // The whole image is read into memory, Base64-encoded and URL-encoded for the form.
            string base64Image = Convert.ToBase64String(File.ReadAllBytes(path));
            string image = "image=" + System.Web.HttpUtility.UrlEncode(base64Image);

            HttpWebRequest httpRequest = (HttpWebRequest)HttpWebRequest.Create("http://webapi.xfyun.cn/v1/service/v1/ocr/general");
            httpRequest.Method = "POST";
            httpRequest.ContentType = "application/x-www-form-urlencoded";

            httpRequest.Headers["X-Appid"] = x_appid;
            httpRequest.Headers["X-CurTime"] = curTime;
            httpRequest.Headers["X-Param"] = xParam;
            httpRequest.Headers["X-CheckSum"] = checkSum;

            // The length is counted as UTF-8, but the body is written as gb2312. Both give the
            // same byte count because Base64 plus URL encoding leaves only ASCII characters.
            httpRequest.ContentLength = Encoding.UTF8.GetByteCount(image);

            StreamWriter streamWriter = new StreamWriter(httpRequest.GetRequestStream(), Encoding.GetEncoding("gb2312"));
            streamWriter.Write(image);
            streamWriter.Close();
            string returnValue = string.Empty;

            // GetResponse throws a WebException for an error status, so a failed request ends this
            // method with an exception instead of a return value.
            Stream responseStream = ((HttpWebResponse)httpRequest.GetResponse()).GetResponseStream();
            using (StreamReader sr = new StreamReader(responseStream, Encoding.GetEncoding("UTF-8")))
            {
                returnValue = sr.ReadToEnd();
            }
            responseStream.Close();
            Console.WriteLine(returnValue);
            // Waits for a line from standard input before the reply is returned.
            Console.ReadLine();
            return returnValue;
        }
    }
}
