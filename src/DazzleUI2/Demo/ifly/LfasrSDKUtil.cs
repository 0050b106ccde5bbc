/*
 * Drives the long-audio transcription web API in the order prepare, upload slices, merge, poll
 * progress, then fetch the result. Every one of these calls first gets its app id, timestamp and
 * signature from the program's own backend through getBaseAuthParam. That method reads and updates
 * the static _vfi, so _vfi and _s2tParam must be set before any request is made. The entry points
 * do this. The public SendS2T runs a whole job and blocks until it finishes. The internal SendS2T
 * only uploads and merges, storing the task id on the VoiceFileInfo. GetS2TResult then checks
 * progress once per call and returns either the text or a string that starts with "fail:" or
 * "progressing:".
 */
using DazzleUI2.Demo.alibaba.api;
using DazzleUI2.Demo.ifly.dto;
using DazzleUI2.Demo.ifly.util;
using DazzleUI2.Demo.util;
using DazzleUI2.Demo.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Input;
using UIShell.WpfShellPlugin;

namespace DazzleUI2.Demo.ifly
{
    /// <summary>
    /// 讯飞语音转写调用示例 调用WebAPI文档：https://doc.xfyun.cn/rest_api/%E8%AF%AD%E9%9F%B3%E8%AF%86%E5%88%AB.html 
    /// </summary>
    class LfasrSDKUtil
    {
        /// <summary>  
        /// 语音转写服务地址
        /// </summary>
        public static string LFASR_HOST = "http://raasr.xfyun.cn/api";

        /// <summary>  
        /// 讯飞开放平台应用ID
        /// </summary>
        public static string APPID = "your_app_id";

        /// <summary>  
        /// 讯飞开放平台应用对应的secretKey
        /// </summary>
        public static string SECRET_KEY = "your_secret_key";

        /// <summary>  
        /// 请求的接口名
        /// </summary>
        public static string PREPARE = "/prepare";

        /// <summary>
        /// 请求的接口名
        /// </summary>
        public static string UPLOAD = "/upload";

        /// <summary>
        /// 请求的接口名
        /// </summary>
        public static string MERGE = "/merge";

        /// <summary>
        /// 请求的接口名
        /// </summary>
        public static string GET_RESULT = "/getResult";

        /// <summary>
        /// 请求的接口名
        /// </summary>
        public static string GET_PROGRESS = "/getProgress";

        /// <summary>
        /// 文件分片大小 默认10M
        /// </summary>
        public static int SLICE_SICE = 10485760;

        /// <summary>
        /// File being transcribed, shared by all calls. getBaseAuthParam reads its Len and
        /// secret_key and writes back secret_key and Taskid.
        /// </summary>
        static VoiceFileInfo _vfi;

        /// <summary>
        /// Options read by prepare when it builds the optional request fields.
        /// </summary>
        static S2TParam _s2tParam;

        /// <summary>
        /// Runs a whole job in one call: prepare, upload every slice, merge, then poll every two
        /// seconds until the progress status is 9, and print the result; a failed task or progress
        /// query ends the run. Errors are printed, not rethrown. Credentials come from
        /// getBaseAuthParam, so appid and secret_key are not used.
        /// </summary>
        public static void SendS2T(string filePath, string appid, string secret_key)
        {
            // Len is set before prepare because getBaseAuthParam sends it as "seconds" on every
            // request; tempPath is set to the same file.
            _vfi = new VoiceFileInfo { Path = filePath, tempPath = filePath, Len = FFmpegUtil.GetVideoDuration(filePath) };
            // A default S2TParam adds no optional fields in prepare, because modal words are kept
            // and every other switch is off.
            _s2tParam = new S2TParam();
            FileStream audio = new FileStream(filePath, FileMode.Open);
            try
            {
                // 预处理
                string taskId = prepare(audio);

                // 分片上传
                int len = 0;
                int perLen = 0;
                // Slices are read into one reused 10 MiB buffer. This is safe to reuse only
                // because uploadSlice blocks until the post completes.
                byte[] slice = new byte[SLICE_SICE];
                SliceIdGenerator sig = new SliceIdGenerator();
                // perLen is the running total of bytes read. Example: a 26214400-byte file reads
                // 10485760, 10485760 and 5242880 bytes, giving three slices, the same count
                // prepare announced.
                while (perLen < audio.Length)
                {
                    len = audio.Read(slice, 0, SLICE_SICE);
                    perLen += len;
                    // A short read is copied into an array of exactly that size, so the stale tail
                    // of the buffer is not uploaded.
                    if (len < SLICE_SICE)
                    {
                        byte[] lastSlice = new byte[len];
                        Array.Copy(slice, lastSlice, len);
                        uploadSlice(taskId, sig.getNextSliceId(), lastSlice);
                    }
                    else
                    {
                        uploadSlice(taskId, sig.getNextSliceId(), slice);
                    }
                }

                // 文件合并
                merge(taskId);

                // 获取任务进度
                while (true)
                {
                    try
                    {
                        // Waits two seconds between polls, so each loop costs one progress request
                        // and one backend credential request.
                        Thread.Sleep(2000);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                    ApiResultDto apiResultDto = getProgress(taskId);
                    // ok == 0 means the request itself succeeded; a non-zero err_no inside it
                    // means the task failed, and the job ends without fetching a result.
                    if (apiResultDto.ok == 0)
                    {
                        int errId = apiResultDto.err_no;
                        String data = apiResultDto.data;
                        if (errId != 0)
                        {
                            Console.WriteLine("任务失败：" + JsonConvert.SerializeObject(apiResultDto));
                            return;
                        }
                        // The data field is a JSON string of its own and is decoded again; only
                        // status 9 ends the polling.
                        if (JsonConvert.DeserializeObject<ProgressStatus>(data).Status == 9)
                        {
                            Console.WriteLine("ddddddd");
                            break;
                        }
                        Console.WriteLine("任务处理中：" + data);
                    }
                    else
                    {
                        Console.WriteLine("获取任务进度失败！");
                        return;
                    }
                }

                // 获取结果
                Console.WriteLine("\r\n\r\n转写结果: " + getResult(taskId));
            }
            catch (FileNotFoundException e)
            {
                Console.WriteLine(e.Message);
            }
            catch (IOException e)
            {
                Console.WriteLine(e.Message);
            }
            catch (Exception e)
            {
                // Exceptions thrown by prepare, uploadSlice and merge end up here, so this method
                // reports failure only on the console.
                Console.WriteLine(e.Message);
            }
            finally
            {
                audio.Close();
            }
        }

        /// <summary>
        /// Makes one non-blocking check per call. The caller tells the outcomes apart by prefix:
        /// "fail:" or "progressing:" followed by detail, or otherwise the data returned by
        /// getResult, which can itself start with "fail:". Exceptions from getProgress are not
        /// caught here.
        /// </summary>
        internal static string GetS2TResult(VoiceFileInfo vfi)
        {
            _vfi = vfi;
            // 获取任务进度
            ApiResultDto apiResultDto = getProgress(_vfi.Taskid);
            if (apiResultDto.ok == 0)
            {
                if (apiResultDto.err_no != 0)
                {
                    return "fail:任务失败：" + JsonConvert.SerializeObject(apiResultDto);
                }
                string data = apiResultDto.data;
                if (JsonConvert.DeserializeObject<ProgressStatus>(data).Status == 9)
                {
                    return getResult(_vfi.Taskid);
                }
                return "progressing:任务处理中：" + data;
            }
            return "fail:获取任务进度失败！";
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="vfi"></param>
        /// <param name="s2tParam"></param>
        /// <returns></returns>
        internal static bool SendS2T(VoiceFileInfo vfi, S2TParam s2tParam)
        {
            _vfi = vfi;
            _s2tParam = s2tParam;
            // Reads from tempPath rather than Path.
            FileStream audio = new FileStream(vfi.tempPath, FileMode.Open);
            try
            {
                // 预处理
                string taskId = prepare(audio);

                // 分片上传
                long len = audio.Length;
                byte[] slice = new byte[SLICE_SICE];
                int perSlice = slice.Length;
                int curPos = 0;
                int n = 0;
                SliceIdGenerator sig = new SliceIdGenerator();
                // len is the number of bytes still to send, and curPos is where the next read
                // starts. Example: with 26214400 bytes, two full reads leave 5242880, so the third
                // pass allocates an array of exactly that size and len reaches 0.
                while (len > 0)
                {
                    audio.Position = curPos;
                    n = 0;
                    if (len < perSlice)
                    {
                        slice = new byte[Convert.ToInt32(len)];
                        n = audio.Read(slice, 0, Convert.ToInt32(len));
                        uploadSlice(taskId, sig.getNextSliceId(), slice);
                    }
                    else
                    {
                        n = audio.Read(slice, 0, perSlice);
                        uploadSlice(taskId, sig.getNextSliceId(), slice);
                    }
                    // A read of zero bytes stops the loop, even though that slice has already been
                    // uploaded.
                    if (n == 0)
                    {
                        break;
                    }
                    curPos += n;
                    len -= n;
                }
                // The file is closed before merge, because merge needs only the task id.
                audio.Close();

                // 文件合并
                merge(taskId);
                vfi.Taskid = taskId;

                // true means the upload and merge succeeded, not that transcription is done; the
                // result is collected later through GetS2TResult.
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                audio.Close();
                return false;
            }
        }

        /// <summary>
        /// Asks the backend for this request's credentials, sending the registration code, the
        /// audio length in seconds, the task id and the previous signa. The returned signa is
        /// stored in _vfi.secret_key, so each call passes on the signature from the call before it.
        /// A null taskId, as sent by prepare, leaves task_id out of the result.
        /// </summary>
        public static Dictionary<string, string> getBaseAuthParam(string taskId)
        {
            // 组装authParam
            string prefixUrl = "/xfYun/getRechargeCardByS2T";
            Dictionary<string, string> postDic = new Dictionary<string, string>();

            string registerCode = Properties.Settings.Default.RegisterCode;
            postDic.Add("registerCode", registerCode);
            postDic.Add("seconds", _vfi.Len.TotalSeconds.ToString());
            postDic.Add("taskId", taskId);
            postDic.Add("signa", _vfi.secret_key);

            string m = ApiUtil.post(prefixUrl, postDic);
            RechargeCard rechargeCard = JsonConvert.DeserializeObject<RechargeCard>(m);

            Dictionary<string, string> resultParam = new Dictionary<string, string>();
            string ts = rechargeCard.ts;
            resultParam.Add("app_id", rechargeCard.appId);
            resultParam.Add("ts", ts);
            resultParam.Add("signa", rechargeCard.signa);
            _vfi.secret_key = rechargeCard.signa;
            if (taskId != null)
            {
                resultParam.Add("task_id", taskId);
                _vfi.Taskid = taskId;
            }
            return resultParam;
        }

        /// <summary>
        /// 预处理
        /// </summary>
        public static string prepare(FileStream audio)
        {
            Dictionary<string, string> param = getBaseAuthParam(null);
            long fileLen = audio.Length;
            param.Add("file_len", "" + fileLen);
            param.Add("file_name", audio.Name);
            // The slice count is the file length divided by SLICE_SICE, rounded up. Example:
            // 26214400 bytes gives 2 remainder 5242880, so 3 slices; exactly 20971520 bytes gives
            // 2.
            param.Add("slice_num", "" + (fileLen / SLICE_SICE + (fileLen % SLICE_SICE == 0 ? 0 : 1)));
            // Filler words are told apart by the words' wp, so leaving them out needs participles too.
            if (_s2tParam.HasParticiple || !_s2tParam.RetentiveModalWords)
            {
                param.Add("has_participle", "true");
            }
            if (_s2tParam.DistinguishSpeaker)
            {
                param.Add("has_seperate", "true");
            }
            // Only "英文" is mapped; any other language sends no language field.
            if (_s2tParam.SelectedLanguage == "英文")
            {
                param.Add("language", "en");
            }
            if (!string.IsNullOrWhiteSpace(_s2tParam.Keywords))
            {
                param.Add("keywords", _s2tParam.Keywords ?? "");
            }

            string result = HttpUtil.post(LFASR_HOST + PREPARE, param);
            if (result == null)
            {
                throw new Exception("预处理接口请求失败！");
            }
            ApiResultDto apiResultDto = JsonConvert.DeserializeObject<ApiResultDto>(result);
            string taskId = apiResultDto.data;
            // On success, data holds the new task id; any other reply throws with the raw response
            // attached.
            if (apiResultDto.ok == 0 && taskId != null)
            {
                Console.WriteLine("预处理成功, taskid：" + taskId);
                return taskId;
            }
            throw new Exception("预处理失败！" + result);
        }

        /// <summary>
        /// 分片上传
        /// </summary>
        public static void uploadSlice(string taskId, string sliceId, byte[] slice)
        {
            // Each slice gets fresh credentials. slice_id is needed both here and by
            // HttpUtil.postMulti, which uses it as the file name of the binary part.
            Dictionary<string, string> param = getBaseAuthParam(taskId);
            param.Add("slice_id", sliceId);

            string result = HttpUtil.postMulti(LFASR_HOST + UPLOAD, param, slice);
            if (result == null)
            {
                throw new Exception("分片上传接口请求失败！");
            }
            ApiResultDto apiResultDto = JsonConvert.DeserializeObject<ApiResultDto>(result);
            if (apiResultDto.ok == 0)
            {
                Console.WriteLine("分片上传成功, sliceId: " + sliceId + ", sliceLen: " + slice.Length);
                return;
            }
            // On failure, the parameters are logged without signa before the exception is thrown.
            Console.WriteLine("params: " + JsonConvert.SerializeObject(param.Where(p => p.Key != "signa").ToDictionary(p => p.Key, p => p.Value)));
            throw new Exception("分片上传失败！" + result + "|" + taskId);
        }

        /// <summary>
        /// 文件合并
        /// </summary>
        public static void merge(string taskId)
        {
            Dictionary<string, string> param = getBaseAuthParam(taskId);
            string result = HttpUtil.post(LFASR_HOST + MERGE, param);
            if (result == null)
            {
                throw new Exception("文件合并接口请求失败！");
            }
            ApiResultDto apiResultDto = JsonConvert.DeserializeObject<ApiResultDto>(result);
            if (apiResultDto.ok == 0)
            {
                Console.WriteLine("文件合并成功, taskId: " + taskId);
                return;
            }
            throw new Exception("文件合并失败！" + result);
        }

        /// <summary>
        /// 获取任务进度
        /// </summary>
        public static ApiResultDto getProgress(string taskId)
        {
            // Returns the response without checking ok; the callers check it. It throws only when
            // no response body comes back.
            Dictionary<string, string> param = getBaseAuthParam(taskId);
            string result = HttpUtil.post(LFASR_HOST + GET_PROGRESS, param);
            if (result == null)
            {
                throw new Exception("获取任务进度接口请求失败！");
            }
            return JsonConvert.DeserializeObject<ApiResultDto>(result);
        }

        /// <summary>
        /// 获取结果
        /// </summary>
        public static string getResult(string taskId)
        {
            // Catches everything and returns a "fail:" string instead, so callers can tell success
            // from failure only by that prefix.
            try
            {
                Dictionary<string, string> param = getBaseAuthParam(taskId);
                string result = HttpUtil.post(LFASR_HOST + GET_RESULT, param);
                if (result == null)
                {
                    return "fail:获取结果接口请求失败！";
                }
                ApiResultDto apiResultDto = JsonConvert.DeserializeObject<ApiResultDto>(result);
                if (apiResultDto.ok == 0)
                {
                    return apiResultDto.data;
                }
                return "fail:获取结果失败！" + result;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return "fail:" + e.Message;
            }
        }
    }
}
