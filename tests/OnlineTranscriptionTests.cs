/*
 * Drives online transcription through LfasrSDKUtil: submit with SendS2T, poll GetS2TResult until
 * the text stops starting with "progressing", then save the result the way JSZXPage chooses. The
 * server's Paid flag decides whether a submit is accepted, and FailTasks decides whether a task
 * fails. One test clears two private static fields by reflection and captures Console.Out to check
 * the overload that does everything in one call.
 */
using DazzleUI2.Demo.ifly;
using DazzleUI2.Demo.ifly.dto;
using DazzleUI2.Demo.util;
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UIShell.WpfShellPlugin;
using Xunit;

namespace DazzleUI2.Demo.Tests
{
    /// <summary>
    /// 在线转写: JSZXPage submits each file with LfasrSDKUtil.SendS2T, polls GetS2TResult and saves
    /// the result with OperateSaveFile.
    /// </summary>
    [Collection("stand-in")]
    public class OnlineTranscriptionTests
    {
        public OnlineTranscriptionTests()
        {
            StandIn.Server.Paid = false;
            // 32,000 bytes is one second of 16 kHz, 16-bit mono audio (16000 * 2), so a tone
            // lasting a few seconds is uploaded in several slices.
            LfasrSDKUtil.SLICE_SICE = 32000;
        }

        private static VoiceFileInfo NewFile(double seconds)
        {
            string wav = Media.Tone(StandIn.NewFolder(), "会议.wav", seconds);
            return new VoiceFileInfo { Path = wav, tempPath = wav, Name = "会议.wav", Len = TimeSpan.FromSeconds(seconds), LfasrType = "LFASR_STANDARD_RECORDED_AUDIO" };
        }

        private static string Run(VoiceFileInfo vfi, S2TParam param)
        {
            // The submit must succeed. The failed-task test later reads vfi.Taskid after this
            // call.
            Assert.True(LfasrSDKUtil.SendS2T(vfi, param));
            vfi.s2TParam = param;
            // Up to 20 polls, 100 ms apart (about 2 s), before giving up with a TimeoutException.
            for (int i = 0; i < 20; i++)
            {
                string data = LfasrSDKUtil.GetS2TResult(vfi);
                if (!data.StartsWith("progressing"))
                {
                    return data;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException();
        }

        /// <summary>
        /// JSZXPage.saveResult's choice of saver.
        /// </summary>
        private static void SaveAsThePage(VoiceFileInfo vfi, string data, bool isRegistered)
        {
            // saveResult20 is used when filler words are dropped or participles are wanted.
            // Otherwise saveResult runs with the registration flag. A null s2TParam always goes to
            // saveResult.
            if (vfi.s2TParam != null && (vfi.s2TParam.RetentiveModalWords == false || vfi.s2TParam.HasParticiple == true))
            {
                OperateSaveFile.saveResult20(data, vfi);
            }
            else
            {
                OperateSaveFile.saveResult(data, vfi, isRegistered);
            }
        }

        [Fact]
        public void A_paid_run_saves_the_transcript_and_subtitles_of_every_uploaded_slice()
        {
            StandIn.Server.Paid = true;
            VoiceFileInfo vfi = NewFile(2.5);
            string data = Run(vfi, new S2TParam());
            SaveAsThePage(vfi, data, true);

            string doc = Media.DocText(vfi.Path + "-文稿-转写结果.doc");
            string srt = File.ReadAllText(vfi.Path + "-字幕.srt");
            long size = new FileInfo(vfi.Path).Length;
            // Ceiling division. A 2.5 s tone has 2.5 * 16000 * 2 = 80,000 data bytes plus its
            // header, so (size + 31,999) / 32,000 = 3 slices, and the server's text is expected to
            // name 第3段.
            int slices = (int)((size + LfasrSDKUtil.SLICE_SICE - 1) / LfasrSDKUtil.SLICE_SICE);
            Assert.Contains("第" + slices + "段", doc);
            Assert.Contains("第" + slices + "段", srt);
            // The first subtitle block is expected to run from 0 to one second.
            Assert.StartsWith("1\r\n00:00:00,000 --> 00:00:01,000\r\n", srt);
        }

        [Fact]
        public void An_unpaid_account_cannot_submit_and_the_same_file_goes_through_once_paid()
        {
            VoiceFileInfo vfi = NewFile(1);
            // An unpaid submit returns false rather than throwing. The same VoiceFileInfo must
            // then go through once Paid is set, so the refusal cannot leave state behind that
            // blocks a retry.
            Assert.False(LfasrSDKUtil.SendS2T(vfi, new S2TParam()));

            StandIn.Server.Paid = true;
            Assert.True(LfasrSDKUtil.SendS2T(vfi, new S2TParam()));
        }

        [Fact]
        public void A_failed_task_reports_a_fail_text()
        {
            StandIn.Server.Paid = true;
            VoiceFileInfo vfi = NewFile(1);
            Assert.True(LfasrSDKUtil.SendS2T(vfi, new S2TParam()));
            // The task id is marked as failing only after the submit, so the first poll reports
            // the failure.
            StandIn.Server.FailTasks.Add(vfi.Taskid);

            string data = LfasrSDKUtil.GetS2TResult(vfi);

            // The failure comes back as text that starts with "fail:任务失败：" and carries the code
            // 26601.
            Assert.StartsWith("fail:任务失败：", data);
            Assert.Contains("26601", data);
        }

        [Fact]
        public void The_one_call_run_prints_the_transcript_or_the_task_failure_and_frees_the_file()
        {
            StandIn.Server.Paid = true;
            string done = NewFile(1).Path;
            string failed = NewFile(1).Path;
            // Here the file path is what goes into FailTasks, not a task id.
            StandIn.Server.FailTasks.Add(failed);
            // As at start, before any other job has set the SDK's current file and options.
            typeof(LfasrSDKUtil).GetField("_vfi", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(LfasrSDKUtil).GetField("_s2tParam", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            // The one-call overload prints its outcome, so console output is captured to check
            // both runs.
            Console.SetOut(output);
            try
            {
                foreach (string path in new[] { done, failed })
                {
                    // Each run is on a background thread with a 20 s Join, so a run that never
                    // returns fails the assertion instead of blocking the test.
                    Thread run = new Thread(() => LfasrSDKUtil.SendS2T(path, "appid", "secret")) { IsBackground = true };
                    run.Start();
                    Assert.True(run.Join(20000));
                    // Opening with FileShare.None throws if the run still holds the audio file
                    // open, which checks that the file was released.
                    new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.None).Close();
                }
            }
            finally
            {
                // Console.Out is restored in finally so later tests write to the real console even
                // if a run fails.
                Console.SetOut(console);
            }
            Assert.Contains("转写结果: [{", output.ToString());
            Assert.Contains("任务失败", output.ToString());
            Assert.Contains("26601", output.ToString());
        }

        [Fact]
        public void Without_filler_words_the_saved_text_leaves_them_out()
        {
            StandIn.Server.Paid = true;
            VoiceFileInfo vfi = NewFile(1);
            string data = Run(vfi, new S2TParam { RetentiveModalWords = false });
            // The server's raw reply contains the filler 嗯. Without filler words, the saved
            // document and subtitles must leave it out, and its removal must not leave a line that
            // starts with "，".
            Assert.Contains("嗯", data);

            SaveAsThePage(vfi, data, true);

            string doc = Media.DocText(vfi.Path + "-文稿-转写结果.doc");
            Assert.Contains("第1段", doc);
            Assert.DoesNotContain("嗯", doc);
            Assert.DoesNotContain("\n，", doc);
            Assert.DoesNotContain("\n，", File.ReadAllText(vfi.Path + "-字幕.srt"));
        }
    }
}
