/*
 * Exercises FFmpegUtil on tone files made by Media: measuring duration, checking the WAV format,
 * converting to 16 kHz 16-bit mono WAV or to MP3, and cutting segments. It then covers the
 * pause-based split points of CommonTools, the parsing of the real-time iFly reply, and the
 * handshake query. None of these tests contact the local server.
 */
using DazzleUI2.Demo.ifly.util;
using DazzleUI2.Demo.util;
using s2t_expert.business;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using WpfSplit;
using Xunit;

namespace DazzleUI2.Demo.Tests
{
    /// <summary>
    /// 录音转写 and 录音转写2: the audio work of FFmpegUtil, and the iFly real-time reply and handshake.
    /// </summary>
    public class RecordingTests
    {
        [Fact]
        public void Audio_is_measured_converted_to_the_recognizer_format_and_cut()
        {
            string dir = StandIn.NewFolder();
            // A 3 s stereo tone at 44.1 kHz, so the format check fails before conversion.
            string wav = Media.Tone(dir, "stereo.wav", 3, 44100, 2);
            Assert.Equal(3, FFmpegUtil.GetVideoDuration(wav).TotalSeconds, 1);
            Assert.False(FFmpegUtil.IsWaveFormat(wav, 16000, 16, 1));

            string temp = Path.Combine(dir, "temp", "stereotemp.wav");
            FFmpegUtil.Convert(wav, temp, 16000, 16, 1, false);
            Assert.True(FFmpegUtil.IsWaveFormat(temp, 16000, 16, 1));
            string mp3 = Path.Combine(dir, "temp", "stereotemp.mp3");
            // With the same false flag, a .mp3 target still comes out as MP3, judged by the ID3
            // tag at the start of the file.
            FFmpegUtil.Convert(wav, mp3, 16000, 16, 1, false);
            Assert.Equal("ID3", Encoding.ASCII.GetString(File.ReadAllBytes(mp3), 0, 3));

            string part = Path.Combine(dir, "temp", "0-0-1.wav");
            // The two times are a start and an end. Cutting from 1 s to 2.5 s gives 1.5 s, while a
            // length of 2.5 s would have given the 2 s left in the file.
            FFmpegUtil.GetSegment(temp, part, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(2.5), false);
            Assert.Equal(1.5, FFmpegUtil.GetVideoDuration(part).TotalSeconds, 1);
            Assert.True(FFmpegUtil.IsWaveFormat(part, 16000, 16, 1));
        }

        [Fact]
        public void Mp3_segments_are_encoded_and_other_files_are_refused()
        {
            string dir = StandIn.NewFolder();
            string wav = Media.Tone(dir, "long.wav", 2);
            string mp3 = Path.Combine(dir, "0-0-0.mp3");

            // The true flag gives an encoded segment rather than a 16 kHz WAV. Its duration is
            // checked in a looser range than the WAV cut.
            FFmpegUtil.GetSegment(wav, mp3, TimeSpan.Zero, TimeSpan.FromSeconds(1), true);

            Assert.False(FFmpegUtil.IsWaveFormat(mp3, 16000, 16, 1));
            Assert.InRange(FFmpegUtil.GetVideoDuration(mp3).TotalSeconds, 0.9, 1.2);
            string text = Path.Combine(dir, "notes.txt");
            File.WriteAllText(text, "not audio");
            // A file that is not audio makes the duration call throw, while IsWaveFormat just
            // returns false.
            Assert.ThrowsAny<Exception>(() => FFmpegUtil.GetVideoDuration(text));
            Assert.False(FFmpegUtil.IsWaveFormat(text, 16000, 16, 1));
        }

        [Fact]
        public void A_long_pause_gives_one_split_point()
        {
            var frames = new List<TimeWave>();
            for (int ms = 100; ms <= 2000; ms += 100)
            {
                // There is a frame every 100 ms, loud up to 500 ms and silent from 600 ms to 2000
                // ms. The expected split points are 0 and 1100 ms.
                frames.Add(new TimeWave { MaxValue = ms <= 500 ? 0.5f : 0, TimeSpan = TimeSpan.FromMilliseconds(ms) });
            }

            Assert.Equal(new[] { TimeSpan.Zero, TimeSpan.FromMilliseconds(1100) }, CommonTools.getSplitPositions(frames));
        }

        [Fact]
        public void A_real_time_reply_gives_its_words_and_times()
        {
            // The data field is itself a JSON string inside the reply, so getContent parses two
            // levels. The text joins the words of each ws entry in order, 你好 then 。, while bg, ed
            // and type come back as strings.
            string reply = "{\"action\":\"result\",\"code\":\"0\",\"data\":\"{\\\"cn\\\":{\\\"st\\\":{\\\"bg\\\":\\\"820\\\",\\\"ed\\\":\\\"2150\\\",\\\"type\\\":\\\"0\\\",\\\"rt\\\":[{\\\"ws\\\":[{\\\"cw\\\":[{\\\"w\\\":\\\"你好\\\"}]},{\\\"cw\\\":[{\\\"w\\\":\\\"。\\\"}]}]}]}},\\\"seg_id\\\":1}\"}";

            var cn = IFlyWebSocketContent.getContent(reply);

            Assert.Equal("你好。", cn.result);
            Assert.Equal("820", cn.st.bg);
            Assert.Equal("2150", cn.st.ed);
            Assert.Equal("0", cn.st.type);
        }

        [Fact]
        public void The_handshake_carries_a_signa_the_service_accepts()
        {
            // The expected signa is Base64 of HMAC-SHA1, keyed with the secret, over the lowercase
            // hex MD5 of the app id followed by ts.
            string query = IFlyAuthorizationUtil.getHandShakeParams("app1", "secret1");

            var values = HttpUtility.ParseQueryString(query.TrimStart('?'));
            Assert.Equal("app1", values["appid"]);
            string md5;
            using (var m = MD5.Create())
            {
                md5 = BitConverter.ToString(m.ComputeHash(Encoding.UTF8.GetBytes("app1" + values["ts"]))).Replace("-", "").ToLower();
            }
            using (var h = new HMACSHA1(Encoding.UTF8.GetBytes("secret1")))
            {
                Assert.Equal(Convert.ToBase64String(h.ComputeHash(Encoding.UTF8.GetBytes(md5))), values["signa"]);
            }
            // ts is Unix time in seconds, expected within 5 s of the clock when the test runs.
            Assert.InRange(long.Parse(values["ts"]), DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 5, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 5);
        }
    }
}
