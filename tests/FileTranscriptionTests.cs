/*
 * Runs the OSS upload and file transcription path against the local server that StandIn starts: a
 * tone file is uploaded, its presigned link is submitted as a task, and the task is polled for
 * results. The constructor resets the server to unpaid before each test, and tests that need
 * accepted work set Paid themselves. The Baidu test polls on a background thread, so a wait that
 * never ends fails the test instead of hanging the run.
 */
using Aliyun.OSS.Samples;
using DazzleUI2.Demo.util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace DazzleUI2.Demo.Tests
{
    /// <summary>
    /// 录音转写2: LYZXAliPage uploads each segment to OSS, hands its presigned link to Alibaba's
    /// file transcription (or the vendor's DorbeMex task) and collects the results.
    /// </summary>
    [Collection("stand-in")]
    public class FileTranscriptionTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one. It sets the
        /// transcription endpoint, which the proxy set by StandIn sends to loopback, and a 100 ms
        /// poll interval so that polling loops end quickly.
        /// </summary>
        public FileTranscriptionTests()
        {
            StandIn.Server.Paid = false;
            PutObjectSample.FILE_TRANS_URL = "http://nlsapi.aliyun.com/transcriptions";
            PutObjectSample.POLL_INTERVAL = 100;
        }

        [Fact]
        public void Segments_are_uploaded_transcribed_and_placed_at_their_hour()
        {
            StandIn.Server.Paid = true;
            // The segment name starts with 1. The range check below expects every result's Bg to
            // fall between 3,600,000 and 3,601,000 ms, which is one hour plus at most the one
            // second of audio.
            string audio = Media.Tone(StandIn.NewFolder(), "1-0-0.mp3", 1);
            string key = PutObjectSample.PutObjectWithHeader(audio);
            Uri uri = PutObjectSample.PresignedUri(key);

            string taskId = PutObjectSample.sendFile("nls-service-multi-domain", uri.AbsoluteUri);
            List<DataResult> li = PutObjectSample.getResult(taskId, 1);

            Assert.NotEmpty(li);
            Assert.All(li, dr => Assert.InRange(dr.Bg, 3600 * 1000, 3600 * 1000 + 1000));
            // The server's result text is expected to hold the object key and the uploaded file's
            // byte length, which ties the results to this upload.
            Assert.Contains(key, li[0].Onebest);
            Assert.Contains(new FileInfo(audio).Length.ToString(), string.Concat(li.Select(d => d.Onebest)));
        }

        [Fact]
        public void The_vendor_task_path_reports_the_finished_result()
        {
            StandIn.Server.Paid = true;
            string audio = Media.Tone(StandIn.NewFolder(), "a.mp3", 1);
            string key = PutObjectSample.PutObjectWithHeader(audio);

            string taskId = PutObjectSample.sendFileDorbeMex("通用中文识别模型", PutObjectSample.PresignedUri(key).AbsoluteUri, 1);
            List<DataResult> li = PutObjectSample.getResultDorbeMex(taskId);

            Assert.Contains(key, string.Concat(li.Select(d => d.Onebest)));
            // Besides returning the result, the vendor path is expected to report the finished
            // task with a request to /finishS2TLog, which is found in the server's list of
            // received requests.
            Assert.Contains(StandIn.Server.Received, r => r.Contains("/finishS2TLog"));
        }

        [Fact]
        public void A_failed_Baidu_task_ends_the_wait()
        {
            MyTask.baidu.AccessToken.HOST = "http://aip.baidubce.com";
            // The app id and secret key are passed through the server's AesEncrypt before
            // getResultBaidu reads them.
            VoiceFileInfo vfi = new VoiceFileInfo { Taskid = "baidu-task", appid = StandIn.Server.AesEncrypt("id"), secret_key = StandIn.Server.AesEncrypt("secret") };
            List<DataResult> li = new List<DataResult>();
            // li starts out non-null, so the later Assert.Null shows that getResultBaidu returned
            // null. It does not mean the thread never assigned it.
            Thread poll = new Thread(() => li = PutObjectSample.getResultBaidu(vfi)) { IsBackground = true };
            poll.Start();

            // Join returns false if the poll is still running after 10 s.
            Assert.True(poll.Join(10000), "still polling a failed task");
            Assert.Null(li);
        }

        [Fact]
        public void Unpaid_uploads_get_no_transcription()
        {
            string key = PutObjectSample.PutObjectWithHeader(Media.Tone(StandIn.NewFolder(), "b.mp3", 1));
            string link = PutObjectSample.PresignedUri(key).AbsoluteUri;

            // Paid is still false here, so both submit paths must throw: sendFile with exactly
            // 服务器繁忙, and the DorbeMex path with a message that starts with 提交转写任务失败：.
            Assert.Equal("服务器繁忙", Assert.ThrowsAny<Exception>(() => PutObjectSample.sendFile("nls-service-multi-domain", link)).Message);
            Assert.StartsWith("提交转写任务失败：", Assert.ThrowsAny<Exception>(() => PutObjectSample.sendFileDorbeMex("通用中文识别模型", link, 1)).Message);
        }
    }
}
