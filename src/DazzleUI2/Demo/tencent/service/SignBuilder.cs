/*
 * Computes a base64 HMAC-SHA1 signature of a request URL keyed by the secret key. The signed text
 * is the URL without its scheme. For http and https it is prefixed by the method; for ws and wss
 * it has no prefix. That text is also stored on the request as strToBeEncoded, and GET and POST
 * are the only methods accepted.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DazzleUI2.Demo.tencent.service
{
    class SignBuilder
    {
        static String SIGN_TYPE = "HmacSHA1";


        //创建HMAC 利用Get请求对按一定顺序排列的所有参数进行HMAC-SHA1算法加密
        internal static string createGetSign(String serverUrl, String secretKey, SpeechRecognitionRequest request)
        {
            return createSign(serverUrl, secretKey, "GET", request);
        }


        private static String createSign(String serverUrl, String secretKey, String requestType, SpeechRecognitionRequest request)
        {
            // Rejects anything other than GET or POST before any work is done, throwing a plain
            // Exception.
            validateRequestType(requestType);
            // Scheme tests use a lower-cased copy, but substrings are taken from the original, so
            // the letter case of host and query is kept.
            String serverUrlL = serverUrl.ToLower();


            int intLength = 0;
            String strToBeEncoded = serverUrl;

            if (serverUrlL.Contains("https://"))
            {
                intLength = "https://".Length;
                strToBeEncoded = requestType + serverUrl.Substring(intLength);
            }
            if (serverUrlL.Contains("http://"))
            {
                intLength = "http://".Length;
                strToBeEncoded = requestType + serverUrl.Substring(intLength);
            }
            if (serverUrlL.Contains("ws://"))
            {
                intLength = "ws://".Length;
                strToBeEncoded = serverUrl.Substring(intLength);
            }
            if (serverUrlL.Contains("wss://"))
            {
                intLength = "wss://".Length;
                strToBeEncoded = serverUrl.Substring(intLength);
            }


            // A null request is allowed; only the strToBeEncoded side effect is skipped.
            if (request != null)
                request.strToBeEncoded = strToBeEncoded;
            return base64_hmac_sha1(strToBeEncoded, secretKey);
        }


        internal static String createPostSign(String url, String secretKey, SpeechRecognitionRequest asrRequest)
        {
            return createSign(url, secretKey, "POST", asrRequest);
        }


        //base64(hmac_sha1(strToBeEncoded, secretKey)
        private static String base64_hmac_sha1(string strToBeEncoded, String secretKey)
        {

            try
            {
                // The key is the UTF-8 bytes of secretKey. Any exception, such as from a null key
                // or text, makes the method return an empty string instead of throwing.
                HMACSHA1 hmacSHA1 = new HMACSHA1();
                hmacSHA1.Key = Encoding.UTF8.GetBytes(secretKey);
                byte[] data = Encoding.UTF8.GetBytes(strToBeEncoded);
                return Convert.ToBase64String(hmacSHA1.ComputeHash(data));
            }
            catch (Exception)
            {
            }
            return "";

        }


        private static void validateRequestType(String requestType)
        {
            if ("GET".Equals(requestType) || "POST".Equals(requestType))
            {
                return;
            }
            throw new Exception("Unsupported request type: " + requestType + ", must be: GET or POST");
        }
    }
}
