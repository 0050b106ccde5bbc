/*
 * Re-encodes text byte for byte: "é" (UTF-8 C3 A9) becomes the two characters "Ã©", and null comes
 * back unchanged.
 */
using System;
using System.Text;

namespace aliyun_api_gateway_sdk.Util
{
    public class MessageDigestUtil
    {
        /// <summary>
        /// UTF-8 字节按 ISO-8859-1 读成字符串，这样才能放进 HTTP 头。
        /// </summary>
        public static String Utf8ToIso88591(String str)
        {
            if (str == null)
            {
                return str;
            }
            return Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.UTF8.GetBytes(str));
        }
    }
}
