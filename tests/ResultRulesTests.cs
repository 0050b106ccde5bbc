/*
 * Pins two rules that saved results rest on. Unregistered saves keep only results that start
 * before 300,000 ms and add a notice line. saveResult20 cuts subtitles at punctuation and times
 * each piece from word offsets added to the sentence start. Both tests write to fresh folders and
 * compare the saved files exactly.
 */
using DazzleUI2.Demo.ifly.dto;
using DazzleUI2.Demo.util;
using System.IO;
using UIShell.WpfShellPlugin;
using Xunit;

namespace DazzleUI2.Demo.Tests
{
    /// <summary>
    /// The rules the saved results rest on: the trial cut and subtitle lines cut from participles.
    /// </summary>
    public class ResultRulesTests
    {
        [Fact]
        public void Unregistered_results_keep_the_first_five_minutes_and_say_so()
        {
            string path = Path.Combine(StandIn.NewFolder(), "long.wav");
            // The second result starts at 299,000 ms, under the 300,000 ms limit, and is kept even
            // though it ends past it. The third starts exactly at 300,000 and is dropped when
            // unregistered.
            string data = "[{\"bg\":\"0\",\"ed\":\"4000\",\"onebest\":\"开头\",\"speaker\":\"1\"},"
                + "{\"bg\":\"299000\",\"ed\":\"303000\",\"onebest\":\"跨过五分钟\",\"speaker\":\"1\"},"
                + "{\"bg\":\"300000\",\"ed\":\"304000\",\"onebest\":\"五分钟以后\",\"speaker\":\"1\"}]";
            var vfi = new VoiceFileInfo { Path = path, LfasrType = "LFASR_STANDARD_RECORDED_AUDIO" };

            OperateSaveFile.saveResult(data, vfi, false);

            Assert.Equal("1、转写结果\n开头\n跨过五分钟\n-----------未注册版为您试转前5分钟---------", Media.DocText(path + "-文稿-转写结果.doc"));

            // Registered, all three results are kept and no notice line is written.
            OperateSaveFile.saveResult(data, vfi, true);

            Assert.Equal("1、转写结果\n开头\n跨过五分钟\n五分钟以后", Media.DocText(path + "-文稿-转写结果.doc"));
        }

        [Fact]
        public void Subtitles_are_cut_at_punctuation_and_timed_from_the_words()
        {
            string path = Path.Combine(StandIn.NewFolder(), "a.wav");
            // Word offsets are in 10 ms units added to the sentence's bg. The first piece ends at
            // 80, so 1000 + 80 * 10 = 1,800 ms. The second runs from 100 to 250, so 2,000 to 3,500
            // ms.
            string data = "[{\"bg\":\"1000\",\"ed\":\"4000\",\"onebest\":\"嗯今天，下雨。\",\"speaker\":\"1\",\"wordsResultList\":["
                + "{\"wordBg\":\"0\",\"wordEd\":\"20\",\"wordsName\":\"嗯\",\"wc\":\"1.0000\",\"wp\":\"s\"},"
                + "{\"wordBg\":\"20\",\"wordEd\":\"80\",\"wordsName\":\"今天\",\"wc\":\"1.0000\",\"wp\":\"n\"},"
                + "{\"wordBg\":\"80\",\"wordEd\":\"80\",\"wordsName\":\"，\",\"wc\":\"0.0000\",\"wp\":\"p\"},"
                + "{\"wordBg\":\"100\",\"wordEd\":\"250\",\"wordsName\":\"下雨\",\"wc\":\"1.0000\",\"wp\":\"n\"},"
                + "{\"wordBg\":\"250\",\"wordEd\":\"250\",\"wordsName\":\"。\",\"wc\":\"0.0000\",\"wp\":\"p\"}]}]";
            var vfi = new VoiceFileInfo { Path = path, s2TParam = new S2TParam { RetentiveModalWords = true, HasParticiple = true } };

            // RetentiveModalWords is true, so 嗯 stays in the first piece.
            OperateSaveFile.saveResult20(data, vfi);

            // The notice is expected as a third block, with zero length, at 00:05:00,000.
            Assert.Equal("1\r\n00:00:01,000 --> 00:00:01,800\r\n嗯今天，\r\n\r\n"
                + "2\r\n00:00:02,000 --> 00:00:03,500\r\n下雨。\r\n\r\n"
                + "3\r\n00:05:00,000 --> 00:05:00,000\r\n-----------未注册版为您试转前5分钟---------\r\n\r\n",
                File.ReadAllText(path + "-字幕.srt"));
        }
    }
}
