// Stand-in helpers for the outside servers' checks (gateway HmacSHA256, iFly signa and checksum,
// Alibaba Dataplus HmacSHA1, the vendor's AES card encryption), for tests only.
using System;
using System.Security.Cryptography;
using System.Text;

namespace StandInServers
{
    public partial class StandInServer
    {
        private static string HmacSha256Base64(string key, string data)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key ?? "")))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)));
            }
        }

        private static string HmacSha1Base64(string key, string data)
        {
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key ?? "")))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)));
            }
        }

        private static string Md5Hex(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        private static string Md5Base64(byte[] bytes)
        {
            using (MD5 md5 = MD5.Create())
            {
                return Convert.ToBase64String(md5.ComputeHash(bytes));
            }
        }

        /// <summary>iFly long-audio signa: Base64(HmacSHA1(secret, md5hex(appId + ts))).</summary>
        private static string IFlySigna(string appId, string secret, string ts)
        {
            return HmacSha1Base64(secret, Md5Hex(appId + ts));
        }

        /// <summary>AES-128-ECB-PKCS7 of the UTF-8 text, key the UTF-8 bytes of AesKey, as Base64.</summary>
        public string AesEncrypt(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(AesKey);
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.PKCS7;
                byte[] plain = Encoding.UTF8.GetBytes(text ?? "");
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
                }
            }
        }
    }
}
