/*
 * HttpGet and HttpPost both go through DoHttp. DoHttp copies the caller's headers and adds the
 * gateway's system headers. It then builds the string to sign from the method, four standard
 * headers, the chosen signed headers and the sorted parameters from BuildResource, and signs it
 * with the app secret. Only after that does it build and send the request. On the wire, BuildQuery
 * URL-encodes the query and form body, while the signed resource uses the raw values, so both must
 * come from the same dictionaries.
 */
using aliyun_api_gateway_sdk.Constant;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace aliyun_api_gateway_sdk.Util
{
    /// <summary>
    /// 阿里云 API 网关的签名客户端：加上 X-Ca-Timestamp、X-Ca-Nonce、X-Ca-Key，按网关文档用 HmacSHA256 签名后发送。
    /// 网关拒绝时 GetResponse 抛出 WebException。
    /// </summary>
    public class HttpUtil
    {
        public static HttpWebResponse HttpGet(String host, String path, String appKey, String appSecret, int timeout, Dictionary<String, String> headers, Dictionary<String, String> querys, List<String> signHeaderPrefixList)
        {
            return DoHttp(host, path, HttpMethod.GET, appKey, appSecret, timeout, headers, querys, null, signHeaderPrefixList);
        }

        public static HttpWebResponse HttpPost(String host, String path, String appKey, String appSecret, int timeout, Dictionary<String, String> headers, Dictionary<String, String> querys, Dictionary<String, String> bodys, List<String> signHeaderPrefixList)
        {
            return DoHttp(host, path, HttpMethod.POST, appKey, appSecret, timeout, headers, querys, bodys, signHeaderPrefixList);
        }

        private static HttpWebResponse DoHttp(String host, String path, String method, String appKey, String appSecret, int timeout, Dictionary<String, String> headers, Dictionary<String, String> querys, Dictionary<String, String> bodys, List<String> signHeaderPrefixList)
        {
            // Copying leaves the caller's dictionary untouched although headers are added below;
            // querys is only read, so it is not copied.
            headers = new Dictionary<String, String>(headers ?? new Dictionary<String, String>());
            querys = querys ?? new Dictionary<String, String>();
            // The timestamp is Unix milliseconds and the nonce a fresh GUID, so two otherwise
            // identical calls are signed differently.
            headers[SystemHeader.X_CA_TIMESTAMP] = DateUtil.ConvertDateTimeInt(DateTime.Now, false);
            headers[SystemHeader.X_CA_NONCE] = Guid.NewGuid().ToString();
            headers[SystemHeader.X_CA_KEY] = appKey;
            if (bodys != null && bodys.Count > 0)
            {
                // Content-Type must be set before signing, because it is one of the four fixed
                // lines in the string to sign.
                headers[HttpHeader.HTTP_HEADER_CONTENT_TYPE] = ContentType.CONTENT_TYPE_FORM;
            }

            // 参与签名的头：X-Ca- 开头的和调用方列出的，按名字排序
            List<String> signHeaders = headers.Keys
                .Where(k => k != SystemHeader.X_CA_SIGNATURE && (k.StartsWith(Constants.CA_HEADER_TO_SIGN_PREFIX_SYSTEM) || (signHeaderPrefixList != null && signHeaderPrefixList.Contains(k))))
                .OrderBy(k => k, StringComparer.Ordinal).ToList();
            StringBuilder sb = new StringBuilder();
            sb.Append(method).Append(Constants.LF);
            // The four standard headers always take one line each, in this fixed order. A missing
            // one leaves an empty line, since TryGetValue leaves value null and Append(null) adds
            // nothing.
            foreach (String name in new[] { HttpHeader.HTTP_HEADER_ACCEPT, HttpHeader.HTTP_HEADER_CONTENT_MD5, HttpHeader.HTTP_HEADER_CONTENT_TYPE, HttpHeader.HTTP_HEADER_DATE })
            {
                String value;
                headers.TryGetValue(name, out value);
                sb.Append(value).Append(Constants.LF);
            }
            foreach (String name in signHeaders)
            {
                sb.Append(name).Append(Constants.SPE2).Append(headers[name]).Append(Constants.LF);
            }
            // The resource line ends the string to sign, with no trailing line feed.
            sb.Append(BuildResource(path, querys, bodys));
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(appSecret)))
            {
                // The signature is added only after signing, and the filter above excludes its
                // name, so it never becomes part of its own input.
                headers[SystemHeader.X_CA_SIGNATURE] = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString())));
            }
            // Lists the signed header names in the same sorted order they took in the string to
            // sign.
            headers[SystemHeader.X_CA_SIGNATURE_HEADERS] = String.Join(Constants.SPE1, signHeaders);

            String url = host + path;
            if (querys.Count > 0)
            {
                url += "?" + BuildQuery(querys);
            }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Timeout = timeout;
            request.UserAgent = Constants.USER_AGENT;
            // Accept and Content-Type are restricted headers on HttpWebRequest; they must be set
            // through their properties because Headers.Add rejects them.
            foreach (KeyValuePair<String, String> header in headers)
            {
                if (header.Key == HttpHeader.HTTP_HEADER_ACCEPT)
                {
                    request.Accept = header.Value;
                }
                else if (header.Key == HttpHeader.HTTP_HEADER_CONTENT_TYPE)
                {
                    request.ContentType = header.Value;
                }
                else
                {
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            if (bodys != null && bodys.Count > 0)
            {
                byte[] data = Encoding.UTF8.GetBytes(BuildQuery(bodys));
                request.ContentLength = data.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            // The caller owns the returned response and must dispose it.
            return (HttpWebResponse)request.GetResponse();
        }

        /// <summary>
        /// 签名串的最后一行：path，加上按键排序的 query 和表单参数（值不编码，空值只写键）。
        /// </summary>
        private static String BuildResource(String path, Dictionary<String, String> querys, Dictionary<String, String> bodys)
        {
            // Ordinal sorting compares character codes, so "B" sorts before "a". A key in both
            // querys and bodys keeps the body's value, because bodys is merged second.
            SortedDictionary<String, String> all = new SortedDictionary<String, String>(StringComparer.Ordinal);
            foreach (Dictionary<String, String> dic in new[] { querys, bodys })
            {
                if (dic == null) continue;
                foreach (KeyValuePair<String, String> kv in dic)
                {
                    all[kv.Key] = kv.Value;
                }
            }
            if (all.Count == 0)
            {
                return path;
            }
            // With path /v1/x, query b=2 and body a="", the result is "/v1/x?a&b=2".
            return path + "?" + String.Join("&", all.Select(kv => String.IsNullOrEmpty(kv.Value) ? kv.Key : kv.Key + "=" + kv.Value));
        }

        private static String BuildQuery(Dictionary<String, String> dic)
        {
            // Keys and values are URL-encoded as UTF-8, with a space becoming "+". A null value is
            // sent as empty, so a=null becomes "a=".
            return String.Join("&", dic.Select(kv => HttpUtility.UrlEncode(kv.Key, Encoding.UTF8) + "=" + HttpUtility.UrlEncode(kv.Value ?? "", Encoding.UTF8)));
        }
    }
}
