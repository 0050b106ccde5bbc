using DazzleUI2.Demo;
using DazzleUI2.Demo.alibaba.response;
using DazzleUI2.Demo.alibaba.utils;
using DazzleUI2.Demo.util;
using DazzleUI2.Demo.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Aliyun.OSS.Samples
{
    /// <summary>
    /// 录音转写2：音频上传到 OSS，再交给阿里云录音文件识别（或经服务器的 DorbeMex 任务）转写。
    /// </summary>
    class PutObjectSample
    {
        public static string ENDPOINT = "http://oss-cn-shanghai.aliyuncs.com";
        public static string ACCESS_KEY_ID = "YOUR_OSS_ACCESS_KEY_ID";
        public static string ACCESS_KEY_SECRET = "YOUR_OSS_ACCESS_KEY_SECRET";
        public static string BUCKET = "your-bucket";

        /// <summary>
        /// 录音文件识别的接口地址
        /// </summary>
        public static string FILE_TRANS_URL = "https://nlsapi.aliyun.com/transcriptions";

        /// <summary>
        /// 两次查询结果之间的等待（毫秒）
        /// </summary>
        public static int POLL_INTERVAL = 10000;

        /// <summary>
        /// Declared after ENDPOINT and the key fields because static initializers run in textual
        /// order. Later changes to those fields do not reach this client.
        /// </summary>
        internal static OssClient client = new OssClient(ENDPOINT, ACCESS_KEY_ID, ACCESS_KEY_SECRET);

        public static string PutObjectWithHeader(string filePath)
        {
            // The key is the GUID as 32 hex digits plus the source extension, e.g. "<32 hex>.mp3",
            // so uploads never need a name check.
            return PutObjectWithHeader(filePath, Guid.NewGuid().ToString("N") + Path.GetExtension(filePath));
        }

        public static string PutObjectWithHeader(string filePath, string key)
        {
            client.PutObject(BUCKET, key, filePath);
            return key;
        }

        public static Uri PresignedUri(string key)
        {
            // The link expires one day after local now. A task started from it must fetch the
            // audio within that time.
            return client.GeneratePresignedUri(BUCKET, key, DateTime.Now.AddDays(1));
        }

        /// <summary>
        /// 提交转写任务，返回任务 id。
        /// </summary>
        public static string sendFile(string appKey, string ossLink)
        {
            // Credentials are fetched from the server on every submit. This throws "服务器繁忙" when
            // the server is unavailable.
            RechargeCard card = getCard();
            RequestBody body = new RequestBody { app_key = appKey, oss_link = ossLink };
            // Null fields are left out of the JSON body. The appId and secretKey are decrypted
            // with AESPW just for this request.
            HttpResponse response = HttpUtil.sendPost(FILE_TRANS_URL, JsonConvert.SerializeObject(body, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }),
                AESUtil.AesDecrypt(card.appId, AESUtil.AESPW), AESUtil.AesDecrypt(card.secretKey, AESUtil.AESPW));
            // A null result means the request failed, and message carries the reason.
            if (response.result == null)
            {
                throw new Exception("提交转写任务失败：" + response.message);
            }
            return JsonConvert.DeserializeObject<ResponseBody>(response.result).id;
        }

        /// <summary>
        /// 等任务完成后取结果；第 segmentIndex 段的时间加上 segmentIndex 小时。
        /// </summary>
        public static List<DataResult> getResult(string taskId, int segmentIndex)
        {
            RechargeCard card = getCard();
            string akId = AESUtil.AesDecrypt(card.appId, AESUtil.AESPW);
            string akSecret = AESUtil.AesDecrypt(card.secretKey, AESUtil.AESPW);
            // The credentials are decrypted once before polling, so every poll reuses the same
            // pair.
            ResponseBody body = waitFor(taskId, () => HttpUtil.sendGet(FILE_TRANS_URL, taskId, akId, akSecret).result);
            // Offset in ms: segment 2 adds 2 * 3600 * 1000 = 7,200,000. The int product overflows
            // once segmentIndex reaches 597.
            return toDataResults(body, segmentIndex * 3600 * 1000);
        }

        public static string sendFileDorbeMex(string appKey, string ossLink, int seconds)
        {
            string result = Util.OperateHttpWeb.sendTask(appKey, ossLink, seconds);
            // An empty reply or any reply containing "fail" counts as a failed submit.
            if (string.IsNullOrEmpty(result) || result.Contains("fail"))
            {
                throw new Exception("提交转写任务失败：" + result);
            }
            return JsonConvert.DeserializeObject<ResponseBody>(result).id;
        }

        public static List<DataResult> getResultDorbeMex(string taskId)
        {
            string result = null;
            ResponseBody body = waitFor(taskId, () =>
            {
                // Kept outside the lambda so the text of the final, successful poll can be logged
                // below.
                result = Util.OperateHttpWeb.getTaskResult(taskId);
                if (result.Contains("fail"))
                {
                    throw new Exception("转写失败：" + result);
                }
                return result;
            });
            // Reached only after SUCCEED, because waitFor throws on FAILED.
            Util.OperateHttpWeb.finishS2TLog(taskId, result);
            return toDataResults(body, 0);
        }

        internal static List<DataResult> getResultBaidu(VoiceFileInfo vfi)
        {
            return MyTask.baidu.AudioFileTranslate.getResult(vfi);
        }

        private static RechargeCard getCard()
        {
            string result = Util.OperateHttpWeb.getKeyAndSecret();
            if (string.IsNullOrEmpty(result) || result.Contains("fail"))
            {
                throw new Exception("服务器繁忙");
            }
            return JsonConvert.DeserializeObject<RechargeCard>(result);
        }

        /// <summary>
        /// Asks until the task has succeeded (throws when it failed); an empty answer is asked again.
        /// </summary>
        private static ResponseBody waitFor(string taskId, Func<string> ask)
        {
            while (true)
            {
                string result = ask();
                // An empty answer is treated as still running. Only SUCCEED returns and only
                // FAILED throws. Any other status waits POLL_INTERVAL (10 s) and asks again, with
                // no limit on attempts.
                ResponseBody body = string.IsNullOrEmpty(result) ? null : JsonConvert.DeserializeObject<ResponseBody>(result);
                if (body != null && "SUCCEED".Equals(body.status))
                {
                    return body;
                }
                if (body != null && "FAILED".Equals(body.status))
                {
                    throw new Exception("转写失败：" + taskId);
                }
                Thread.Sleep(POLL_INTERVAL);
            }
        }

        private static List<DataResult> toDataResults(ResponseBody body, int offset)
        {
            // A null result list yields an empty list. Both ends of each part shift by the same
            // offset.
            return (body.result ?? new List<Part>()).Select(p => new DataResult { Bg = p.begin_time + offset, Ed = p.end_time + offset, Onebest = p.text }).ToList();
        }
    }
}
