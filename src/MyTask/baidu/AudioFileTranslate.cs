/*
 * Runs Baidu's asynchronous audio transcription: createTask submits an mp3 at a URL and returns
 * the task id, and getResult polls that task until it stops running and turns the result into
 * DataResult segments. Each call fetches a fresh access token through AccessToken.getAccessToken.
 * createTask passes the register code, so credentials get resolved and cached on the
 * VoiceFileInfo; getResult passes null, so it uses the pair already stored there when present.
 * getResult reads the task id from voiceFileInfo.Taskid, not from createTask's return value.
 */
using DazzleUI2.Demo;
using DazzleUI2.Demo.baidu;
using DazzleUI2.Demo.util;
using DazzleUI2.Demo.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json.Linq;
using aliyun_api_gateway_sdk.Util;
using UIShell.WpfShellPlugin;

namespace MyTask.baidu
{
    class AudioFileTranslate
    {
        public static String createTask(String registerCode, String ossUrl, VoiceFileInfo voiceFileInfo)
        {
            try
            {

                String requestUrl = AccessToken.HOST + "/rpc/2.0/aasr/v1/create?access_token=";
                String access_token = AccessToken.getAccessToken(voiceFileInfo, registerCode);
                // If the token call failed, access_token is null, C# concatenation turns it into
                // an empty string, and the create request is still sent.
                requestUrl = requestUrl + access_token;

                HttpClient client = new HttpClient();
                // Format is always mp3 and rate 16000, and pid is sent as given, whatever the
                // audio at ossUrl is.
                string bodyJson = JsonConvert.SerializeObject(new Body
                {
                    speech_url = ossUrl,
                    format = "mp3",
                    pid = 1537,
                    rate = 16000

                });

                var res = client.PostAsync(requestUrl, new StringContent(bodyJson));
                String conv = res.Result.Content.ReadAsStringAsync().Result;
                Result4Create result4Create = JsonConvert.DeserializeObject<Result4Create>(conv);
                // An error reply has no task_id, so it falls through to return null just like an
                // exception.
                if (!string.IsNullOrWhiteSpace(result4Create.task_id)) { 
                    return result4Create.task_id;
                }
            }
            catch (Exception ex)
            {

                String error = DateUtil.FormatIso8601Date(DateTime.Now) + ":" + ex.Message + "\r\n";
                Console.WriteLine(error);
                OperateSaveFile.saveLog(error);
            }
            return null;
        }

        //查询任务
        internal static List<DataResult> getResult(VoiceFileInfo voiceFileInfo)
        {
            try
            {

                String requestUrl = AccessToken.HOST + "/rpc/2.0/aasr/v1/query?access_token=";
                String access_token = AccessToken.getAccessToken(voiceFileInfo, null);
                requestUrl = requestUrl + access_token;

                HttpClient client = new HttpClient();
                // Only task_ids is set; Json.NET still writes the other Body fields as null or 0.
                Body body = new Body()
                {
                    task_ids = new String[] { voiceFileInfo.Taskid }
                }
                ;
                string bodyJson = JsonConvert.SerializeObject(body);
                List<DataResult> dataresultList = null;
                string result = "Running";
                // result takes each reply's status, so the loop ends once the task is no longer
                // Running (Failure returns null) or on an exception.
                while ("Running".Equals(result))
                {
                    // The sleep comes before each request, so even a finished task waits
                    // POLL_INTERVAL (10 seconds).
                    Thread.Sleep(Aliyun.OSS.Samples.PutObjectSample.POLL_INTERVAL);
                    //直接发送请求
                    var res = client.PostAsync(requestUrl, new StringContent(bodyJson));

                    String conv = res.Result.Content.ReadAsStringAsync().Result;
                    JObject jo = JObject.Parse(conv);
                    JArray ja = jo.GetValue("tasks_info") as JArray;
                    Result4Baidu baidu = null;
                    // Every entry is deserialized but only the last one is kept; with one task id
                    // sent that is the queried task. An empty tasks_info leaves baidu null, so the
                    // next line throws and the catch returns null.
                    for (int i = 0; i < ja.Count(); i++)
                    {
                        var taskJson = (ja.ElementAt(i) as JObject).ToString();
                        baidu = JsonConvert.DeserializeObject<Result4Baidu>(taskJson);
                    }
                    result = baidu.task_status;
                    if ("Success".Equals(baidu.task_status))
                    {
                        dataresultList = new List<DataResult>();
                        // Each detailed_result becomes one DataResult with times copied as given
                        // and its res pieces concatenated, e.g. pieces "ab" and "c" give Onebest
                        // "abc".
                        for (int i1 = 0; i1 < baidu.task_Result.detailed_result.Length; i1++)
                        {
                            Detailed_result detResult = baidu.task_Result.detailed_result[i1];
                            DataResult dataresult = new DataResult();
                            dataresult.Bg = detResult.begin_time;
                            dataresult.Ed = detResult.end_time;

                            string onebest = string.Empty;
                            foreach (var piece in detResult.res)
                            {
                                onebest += piece;
                            }

                            dataresult.Onebest = onebest;
                            dataresultList.Add(dataresult);
                        }
                        // Leaves the loop at once; result already holds Success, so the loop
                        // condition would end it too.
                        break;
                    }
 
                }
                return dataresultList;
            }
            catch (Exception  e)
            {
                // Only the message is logged here, without the timestamp or console output the
                // other methods add.
                OperateSaveFile.saveLog(e.Message);
                return null;
            }
        }
    }
}
