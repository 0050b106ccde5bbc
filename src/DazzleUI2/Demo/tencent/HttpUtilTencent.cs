/*
 * Uploads audio to a speech-recognition HTTP endpoint one chunk per POST and parses each JSON
 * reply into a SpeechRecognitionResponse. For each chunk, the shared request is stamped with the
 * chunk's seq and end flag. SpeechRecognitionSignService then builds the request's query URL from
 * it. That URL, the app's register code and the card's credentials are posted through ApiUtil to a
 * sign route. The route answers with SignTencent entries keyed by seq, which are cached in signArr
 * and reused for later chunks. The chosen entry's url and sign become the target and Authorization
 * header of the audio upload.
 */
using DazzleUI2.Demo.alibaba.api;
using DazzleUI2.Demo.tencent.help;
using DazzleUI2.Demo.tencent.model;
using DazzleUI2.Demo.tencent.service;
using DazzleUI2.Demo.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace DazzleUI2.Demo.tencent
{
    class HttpUtilTencent
    {
        AsrConfig asrConfig;

        /// <summary>
        /// The caller owns this object, and HttpPost overwrites its seq and end for every chunk, so
        /// calls on one instance must not overlap.
        /// </summary>
        SpeechRecognitionRequest asrRequest;

        SpeechRecognitionSignService speechRecognitionSignService;

        /// <summary>
        /// Signatures from the sign route, indexed by chunk seq. It stays null until the first
        /// chunk and is replaced whole on every refetch.
        /// </summary>
        Dictionary<int, SignTencent> signArr;

        public HttpUtilTencent(AsrConfig asrConfig, SpeechRecognitionRequest asrRequest)
        {
            this.asrConfig = asrConfig;
            this.asrRequest = asrRequest;
            if (speechRecognitionSignService == null)
            {
                speechRecognitionSignService = new SpeechRecognitionSignService();
            }
        }

        /// <summary>
        /// 块发送
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="seq"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public SpeechRecognitionResponse HttpPost(byte[] bytes, int seq, int end,RechargeCard card)
        {
            // These are set before the URL is built because getRequestParamMap puts seq and end
            // into the query, so each chunk yields a different parameter string.
            asrRequest.seq = seq;
            asrRequest.end = end;

            var sign = speechRecognitionSignService.signWsUrl(asrConfig, asrRequest);

            SignTencent tencent = null;

            // Signatures are fetched in three cases: nothing is cached yet, the cache has no entry
            // for this seq, or this is the final chunk (end == 1). The final chunk always fetches
            // fresh. Example: if the route returned entries for seq 0..4, chunks 1..4 reuse them
            // and chunk 5 triggers a new fetch.
            if (signArr == null)
            {
                var registerCode = Properties.Settings.Default.RegisterCode;
                signArr = GetSign(sign, registerCode, end, seq, card.appId, card.secretKey, asrRequest.timestamp);
            }

            if (!signArr.ContainsKey(seq))
            {
                var registerCode = Properties.Settings.Default.RegisterCode;
                signArr = GetSign(sign, registerCode, end, seq, card.appId, card.secretKey, asrRequest.timestamp);
            }

            if (end == 1)
            {
                var registerCode = Properties.Settings.Default.RegisterCode;
                signArr = GetSign(sign, registerCode, end, seq, card.appId, card.secretKey, asrRequest.timestamp);
            }

            // Picks the route's entry for this chunk's seq; its url and sign drive the actual
            // upload below.
            signArr.TryGetValue(seq, out tencent);



            Console.WriteLine(seq);
            Console.WriteLine(tencent.url);
            return HttpPost(tencent.url, tencent.sign, bytes);
        }


        /// <summary>
        /// 从注册码网站获取腾讯签名
        /// </summary>
        /// <param name="serverUrl"></param>
        /// <returns></returns>
        Dictionary<int, SignTencent> GetSign(string serverUrl, string registerCode, int end, int seq, string projectid, string secretid, long timestamp)
        {
            // Everything is sent as a string map, with numbers as decimal strings. Note that the
            // card's appId travels as "projectid" and the card's secretKey as "secretid".
            var url = "/sign/signTencent";

            Dictionary<string, string> map = new Dictionary<string, string>();
            map.Add("serverUrl", serverUrl);
            map.Add("registerCode", registerCode);

            map.Add("end", end + "");
            map.Add("seq", seq + "");
            map.Add("projectid", projectid);
            map.Add("secretid", secretid);
            map.Add("timestamp", timestamp + "");
            var str = ApiUtil.post(url, map);

            // The reply must be a JSON array of SignTencent. Dictionary.Add throws
            // ArgumentException if two entries share a seq.
            List<SignTencent> signs = JsonConvert.DeserializeObject<List<SignTencent>>(str);
            Dictionary<int, SignTencent> signTencents = new Dictionary<int, SignTencent>();

            foreach (var item in signs)
            {
                signTencents.Add(item.seq, item);
            }

            return signTencents;
        }


        /// <summary>
        /// Sends the raw chunk as application/octet-stream with the route-supplied sign as the
        /// Authorization header and a 33-second timeout. It reads the body as UTF-8 and
        /// deserializes it. Network errors, non-success statuses (raised by GetResponse as
        /// WebException) and JSON errors all propagate to the caller.
        /// </summary>
        private SpeechRecognitionResponse HttpPost(String url, String sign, Byte[] bytes)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.Accept = "application/json";
                request.ContentType = "application/octet-stream";
                request.ContentLength = bytes.Length;
                request.Headers.Add("Authorization", sign);
                request.Timeout = 33*1000;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Flush();
                }
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                String responseContent = String.Empty;

                using (var sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    responseContent = sr.ReadToEnd();
                    return JsonConvert.DeserializeObject<SpeechRecognitionResponse>(responseContent);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
