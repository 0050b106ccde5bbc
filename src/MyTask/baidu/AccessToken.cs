/*
 * Obtains a Baidu OAuth access token by the client-credentials grant, for the transcription calls
 * in AudioFileTranslate. getAccessToken takes encrypted credentials from the VoiceFileInfo, or,
 * when either is blank, from a recharge card fetched by register code, falling back to the
 * ConfigMy values. It stores the chosen pair back on the VoiceFileInfo so later calls for the same
 * file reuse it, decrypts both with AESUtil and posts them to the token endpoint. Both methods log
 * exceptions with a timestamp and return null instead of throwing.
 */
using DazzleUI2.Demo.alibaba.api;
using DazzleUI2.Demo.util;
using DazzleUI2.Demo.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using aliyun_api_gateway_sdk.Util;
using DazzleUI2.Demo.config;
using MyTask.Model;

using UIShell.WpfShellPlugin;

namespace MyTask.baidu
{
    public static class AccessToken
    {
        public static String TOKEN = "YOUR_ACCESS_TOKEN";

        /// <summary>
        /// Baidu's API host; the token and the transcription addresses are under it.
        /// </summary>
        public static String HOST = "https://aip.baidubce.com";

        /// <summary>
        ///获得access_token
        /// </summary>
        /// <returns></returns>
        public static String getAccessToken(VoiceFileInfo voiceFileInfo, String registerCode)
        {
            try
            {
                var API_KEY = ConfigMy.baidu_clientId;
                var SECRET_KEY = ConfigMy.baidu_clientSecret;
                // Either value blank means the file has no usable credentials, and both are
                // replaced together so appid and secret_key stay a matching pair.
                if (string.IsNullOrWhiteSpace(voiceFileInfo.appid) || string.IsNullOrWhiteSpace(voiceFileInfo.secret_key))
                {
                    RechargeCard rc = getRechargeCard4AudioFile(registerCode);
                    if (rc != null)
                    {
                        API_KEY = rc.appId;
                        SECRET_KEY = rc.secretKey;
                    }
                    // The still-encrypted values are stored, so the AesDecrypt below applies the
                    // same way to stored and freshly fetched ones.
                    voiceFileInfo.appid = API_KEY;
                    voiceFileInfo.secret_key = SECRET_KEY;
                }
                else
                {
                    API_KEY = voiceFileInfo.appid;
                    SECRET_KEY = voiceFileInfo.secret_key;
                }
                // Both branches leave AES-encrypted strings here, decrypted with the shared
                // AESUtil.AESPW.
                API_KEY = AESUtil.AesDecrypt(API_KEY, AESUtil.AESPW);
                SECRET_KEY = AESUtil.AesDecrypt(SECRET_KEY, AESUtil.AESPW); ;
                String url = HOST + "/oauth/2.0/token";
                HttpClient client = new HttpClient();
                //增加post请求选项
                var values = new List<KeyValuePair<string, string>>();
                values.Add(new KeyValuePair<string, string>("grant_type", "client_credentials"));
                values.Add(new KeyValuePair<string, string>("client_id", API_KEY));
                values.Add(new KeyValuePair<string, string>("client_secret", SECRET_KEY));
                var content = new FormUrlEncodedContent(values);
                // Blocking on .Result makes the calling thread wait for the reply; a failed
                // request surfaces as an AggregateException and lands in the catch.
                var response = client.PostAsync(url, content);
                var text = response.Result.Content.ReadAsStringAsync();
                String s=text.Result;
                // An error reply without access_token deserializes with that field null, so the
                // caller gets null just as on an exception.
                Access_token access_token = JsonConvert.DeserializeObject<Access_token>(s);
                return access_token.access_token;
            }
            catch (Exception ex)
            {
                String error = DateUtil.FormatIso8601Date(DateTime.Now) + ":" + ex.Message + "\r\n";
                Console.WriteLine(error);
                OperateSaveFile.saveLog(error);
            }
            return null;
        }

        /// <summary>
        /// Asks the app's own API, through ApiUtil.post with a relative path, for a card of type
        /// baidu_audio_file, sending seconds as 1. A reply containing "fail" anywhere, or an
        /// exception, yields null.
        /// </summary>
        private static RechargeCard getRechargeCard4AudioFile(string registerCode)
        {
            try
            {
                String url = "/getKeyAndSecretPublic";
                Dictionary<String, String> table = new Dictionary<string, string>();
                table.Add("registerCode", registerCode);
                table.Add("seconds", "1");
                table.Add("type", "baidu_audio_file");
                String jsonStr = ApiUtil.post(url, table);
                if (jsonStr.IndexOf("fail") == -1)
                {
                    RechargeCard rechargeCard = JsonConvert.DeserializeObject<RechargeCard>(jsonStr);
                    return rechargeCard;
                }
                
            }
            catch (Exception exception)
            {
                String error = DateUtil.FormatIso8601Date(DateTime.Now) + ":" + exception.Message + "\r\n";
                Console.WriteLine(error);
                OperateSaveFile.saveLog(error);
            }
            return null;
        }
    }
}
