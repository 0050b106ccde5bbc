/*
 * Posts every request as multipart form data through one shared HttpClient, blocking on .Result
 * until the reply body is read. The body is returned whatever the HTTP status.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace DazzleUI2.Demo.ifly.util
{
    class HttpUtil
    {
        /// <summary>
        /// One client for the whole process, so connections are reused across calls.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        public static string post(string url, Dictionary<string, string> param)
        {
            return postMulti(url, param, null);
        }

        public static string postMulti(string url, Dictionary<string, string> param, byte[] body)
        {
            using (var requestContent = new MultipartFormDataContent())
            {
                foreach (var keyPair in param)
                {
                    // Field names are wrapped in quotes in the Content-Disposition header.
                    requestContent.Add(new StringContent(keyPair.Value), string.Format("\"{0}\"", keyPair.Key));
                }
                if (body != null)
                {
                    // The binary part is named "content" and uses the slice_id value as its file
                    // name, so a body can be sent only when param contains slice_id, or the
                    // indexer throws.
                    requestContent.Add(new ByteArrayContent(body), "\"content\"", "\"" + param["slice_id"] + "\"");
                }
                HttpResponseMessage response = client.PostAsync(
                    url, requestContent).Result;

                return response.Content.ReadAsStringAsync().Result;
            }
        }
    }
}
