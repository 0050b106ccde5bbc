/*
 * Credentials and endpoints for the speech service. The constructor starts from fixed default
 * credentials and AppId 0, then takes each argument only when it is usable: a positive appid, or a
 * non-blank secretId or secretKey. Example: AsrConfig(0, "", "k") keeps AppId 0 and the default
 * secretId but sets secretKey to "k". signWsUrl builds its URL from httpUrl followed by AppId.
 */
using System;

namespace DazzleUI2.Demo.tencent.service
{
    class AsrConfig
    {
        public string secretId { get; set; }
        public string secretKey { get; set; }
        public long appId { get; set; }
        public string token { get; set; }

        public string WsUrl { get; set; }

        public long AppId { get; set; }
        public string httpUrl { get; set; }


        public AsrConfig(int appid, string secretId, string secretKey)
        {
            AppId = 0;

            this.secretId = "YOUR_SECRET_ID";
            this.secretKey = "YOUR_SECRET_KEY";




            if (appid > 0)
            {
                AppId = appid;
            }

            if (!string.IsNullOrWhiteSpace(secretId))
            {
                this.secretId = secretId;
            }
            if (!String.IsNullOrWhiteSpace(secretKey))
            {
                this.secretKey = secretKey;
            }

            WsUrl = "wss://asr.cloud.tencent.com/asr/v2/";
            httpUrl = "http://asr.cloud.tencent.com/asr/v1/";
        }
    }
}
