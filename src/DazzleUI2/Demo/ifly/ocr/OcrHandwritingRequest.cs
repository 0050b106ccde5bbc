/*
 * Sends one image file to the handwriting OCR endpoint and returns the raw JSON reply. Per call it
 * requests one "ocr_handwriting" credential from the backend. When the backend gives none, it
 * keeps the configured app id and key. The headers are built as in OcrGeneralRequest: Base64
 * options, Unix-second time, and an MD5 checksum over key, time and options.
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
    /// <summary>
    /// OCR识别其他相关
    /// </summary>
    public class OcrHandwritingRequest
    {
        /// <summary>
        /// Lowercase hex, two digits per byte, giving 32 characters for the 16-byte digest.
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
            // One unit of the "ocr_handwriting" type is requested per call; a null card means the
            // configured credentials are used.
            RechargeCard rechargeCard = IFlyOcrUtil.getRechargeCard4Ocr(1, "ocr_handwriting");
            if (rechargeCard != null)
            {
                x_appid = AESUtil.AesDecrypt(rechargeCard.appId, AESUtil.AESPW);
                api_key = AESUtil.AesDecrypt(rechargeCard.secretKey, AESUtil.AESPW);
            }

            string param = "{\"language\":\"cn|en\",\"location\":\"false\"}";
            string xParam = Convert.ToBase64String(Encoding.ASCII.GetBytes(param));
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            string curTime = Convert.ToInt64(ts.TotalSeconds).ToString();
            // The checksum covers the key, the exact curTime string and the exact Base64 param, so
            // any change to one of them must be made to the matching header too.
            string checkSum = Md5(string.Format("{0}{1}{2}", api_key, curTime, xParam));

            string base64Image = Convert.ToBase64String(File.ReadAllBytes(path));
            string image = "image=" + System.Web.HttpUtility.UrlEncode(base64Image);

            HttpWebRequest httpRequest = (HttpWebRequest)HttpWebRequest.Create("http://webapi.xfyun.cn/v1/service/v1/ocr/handwriting");
            httpRequest.Method = "POST";
            httpRequest.ContentType = "application/x-www-form-urlencoded";

            httpRequest.Headers["X-Appid"] = x_appid;
            httpRequest.Headers["X-CurTime"] = curTime;
            httpRequest.Headers["X-Param"] = xParam;
            // HTTP header names are case-insensitive, so "X-Checksum" here is the same header as
            // "X-CheckSum".
            httpRequest.Headers["X-Checksum"] = checkSum;

            // The body is pure ASCII after Base64 and URL encoding, so this UTF-8 count equals the
            // gb2312 bytes written below.
            httpRequest.ContentLength = Encoding.UTF8.GetByteCount(image);

            StreamWriter streamWriter = new StreamWriter(httpRequest.GetRequestStream(), Encoding.GetEncoding("gb2312"));
            streamWriter.Write(image);
            streamWriter.Close();
            string returnValue = string.Empty;

            Stream responseStream = ((HttpWebResponse)httpRequest.GetResponse()).GetResponseStream();
            using (StreamReader sr = new StreamReader(responseStream, Encoding.GetEncoding("UTF-8")))
            {
                returnValue = sr.ReadToEnd();
            }
            responseStream.Close();
            Console.WriteLine(returnValue);
            // Waits for a line from standard input before returning the reply.
            Console.ReadLine();
            return returnValue;
        }
    }
}
