/*
 * Hashing helpers: HMAC-SHA1 with a Base64 result, and MD5 with a lowercase hex result. Both
 * encode their text inputs as UTF-8.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace DazzleUI2.Demo.ifly.util
{
    class EncryptUtil
    {
        /// <summary>
        /// 使用 HmacSHA1 加密
        /// </summary>
        /// <param name="encryptText">加密文本</param>
        /// <param name="encryptKey">加密密钥</param>
        /// <returns>加密后的文本</returns>
        public static string HmacSHA1Encrypt(string encryptText, string encryptKey)
        {
            // With a 20-byte SHA-1 digest, the Base64 result is always 28 characters.
            using (HMACSHA1 myHMACSHA1 = new HMACSHA1())
            {
                myHMACSHA1.Key = Encoding.UTF8.GetBytes(encryptKey);

                byte[] byteText = Encoding.UTF8.GetBytes(encryptText);

                return Convert.ToBase64String(myHMACSHA1.ComputeHash(byteText));
            }
        }

        /// <summary>
        /// 计算字符串的MD5值
        /// </summary>
        /// <param name="pstr">原始字符串</param>
        /// <returns>MD5值</returns>
        public static string MD5(string pstr)
        {
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            {
                // Gives 32 lowercase hex characters, built by byteArrayToHexString.
                return byteArrayToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(pstr)));
            }
        }
        /// <summary>
        /// Lowercase digits indexed 0 to 15.
        /// </summary>
        static string[] HexCode = { "0", "1", "2", "3", "4", "5", "6", "7",
            "8", "9", "a", "b", "c", "d", "e", "f" };

        /// <summary>
        /// 转换字节为16进制字符串
        /// </summary>
        /// <param name="b">字节</param>
        /// <returns>16进制字符串</returns>
        public static string byteToHexString(byte b)
        {
            int n = b;
            if (n < 0)
            {
                n = 256 + n;
            }
            // The high and low nibbles index HexCode. Example: 0xAF is 175, giving 10 and 15, so
            // "af".
            int d1 = n / 16;
            int d2 = n % 16;
            return HexCode[d1] + HexCode[d2];
        }

        /// <summary>
        /// 转换字节数组为16进制字符串
        /// </summary>
        /// <param name="b">字节数组</param>
        /// <returns>16进制字符串</returns>
        public static string byteArrayToHexString(byte[] b)
        {
            // Joins the two-character pieces in order, so the result is twice as long as the
            // array.
            string result = "";
            for (int i = 0; i < b.Length; i++)
            {
                result += byteToHexString(b[i]);
            }
            return result;
        }
    }
}
