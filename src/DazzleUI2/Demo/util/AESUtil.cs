using System;
using System.Security.Cryptography;
using System.Text;

namespace DazzleUI2.Demo.util
{
    /// <summary>
    /// 服务器下发的凭证用 AES-128（ECB、PKCS7）加密，Base64 传输。
    /// </summary>
    class AESUtil
    {
        public static string AESPW = "YOUR_AES_KEY_128";

        public static string AesDecrypt(string str, string key)
        {
            // Non-Base64 input throws FormatException.
            byte[] cipher = Convert.FromBase64String(str);
            using (RijndaelManaged aes = new RijndaelManaged())
            {
                // The key is the UTF-8 bytes of key and must be 16, 24 or 32 bytes. A wrong key or
                // padding throws CryptographicException.
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
                }
            }
        }
    }
}
