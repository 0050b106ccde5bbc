/*
 * Lets the user pick audio files, converts MP3 input to WAV, reduces a WAV file to a coarse
 * loudness envelope, finds cut times in its silent stretches and writes each stretch between cuts
 * as an MP3 file. The outputs feed each other: getAllFrames yields TimeWave points,
 * getSplitPositions turns them into a zero-based list of times, IntelligenceSplit can merge and
 * subdivide that list, and splitFile cuts the source at the resulting times. getAllFrames opens
 * its input with WaveFileReader, so it needs a WAV file such as the one PrepareFormat writes. The
 * silence thresholds come from Settings.Default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NAudio.Wave;
using DazzleUI2.Demo.util;
using DazzleUI2.Demo.Properties;
using System.IO;
using System.Net.Http;
using NAudio.Lame;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Web;

namespace WpfSplit
{
    class CommonTools
    {
        /// <summary>
        /// Returns every selected path, since Multiselect is on, or null when the dialog is
        /// cancelled; a null filter falls back to a list of audio and video extensions.
        /// </summary>
        public static string[] chooseFile(String filter=null)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            if(filter==null)
            {
                openFileDialog.Filter = "Audio files|*.mp3;*.wav;*.wma;*.aiff;*.aac;*.m4a;*.mp4;*.avi;*.mov;*.rmvb;*.rm;*.asf;*.wmv";
            }
            else
            {
                openFileDialog.Filter = filter;
            }
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = true;
            // ShowDialog returns a nullable bool, so comparing with true treats both cancel and a
            // null result as no selection.
            if (openFileDialog.ShowDialog() == true)
            {
                return openFileDialog.FileNames;
            }else
            {
                return null;
            }
        }
        /// <summary>
        /// 将文件转换成wav,如果文件是mp3格式
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns></returns>
        internal static string PrepareFormat(string path)
        {
            if (path.ToLower().EndsWith(".mp3"))
            {
                // Replaces the last four characters, so "song.mp3" becomes "song.wav" in the same
                // folder.
                string output = path.Substring(0, path.Length - 4) + ".wav";
                using (var reader = new NAudio.Wave.MediaFoundationReader(path))
                {
                    // The reader decodes the MP3 and the resampler converts it to the PCM format
                    // built below before it is written.
                    using (var resampler = new MediaFoundationResampler(reader, CreateOutputFormat(reader.WaveFormat)))
                    {
                        WaveFileWriter.CreateWaveFile(output, resampler);
                    }
                }
                return output;
            }
            return path;
        }

        /// <summary>
        /// Builds a PCM format with the input's sample rate, bit depth and channel count, so only
        /// the encoding changes.
        /// </summary>
        private static WaveFormat CreateOutputFormat(WaveFormat inputFormat)
        {
            return new WaveFormat(inputFormat.SampleRate, inputFormat.BitsPerSample, inputFormat.Channels);
        }
        /// <summary>
        /// 读取wav文件，每隔1000个采样帧记录一次第一个声道的采样值及其时间点。
        /// </summary>
        /// <param name="wfi"></param>
        /// <returns></returns>
        internal static List<TimeWave> getAllFrames(VoiceFileInfo wfi)
        {

            List<TimeWave> frames = new List<TimeWave>();
            using (WaveFileReader reader = new WaveFileReader(wfi.Path))
            {
                // Side effect: the caller's object receives the file's total duration.
                wfi.Len = reader.TotalTime;
                int total = (int)reader.SampleCount;
                float nowMaxValue = 0;
                float nowMinValue = 0;
                float[] tempdata = reader.ReadNextSampleFrame();
                int step = 0;
                // Step starts at 0 and is checked before it is incremented, so the 1001st frame is
                // recorded first, then every 1000th frame after it; at 44.1 kHz that is about one
                // point per 22.7 ms.
                while (tempdata != null && tempdata.Length > 0)
                {
                    if (step == 1000)
                    {
                        // Clamping against zero makes Max minus Min equal the absolute sample
                        // value: a sample of -0.3 gives Max 0 and Min -0.3, a range of 0.3.
                        nowMaxValue = Math.Max(0, tempdata[0]);
                        nowMinValue = Math.Min(0, tempdata[0]);
                        TimeWave wave = new TimeWave();
                        wave.MaxValue = nowMaxValue;
                        wave.MinValue = nowMinValue;
                        // CurrentTime is the reader's position after this frame has been read.
                        wave.TimeSpan = reader.CurrentTime;
                        frames.Add(wave);
                        step = 0;
                    }
                    step++;
                    tempdata = reader.ReadNextSampleFrame();
                }
            }
            return frames;
        }
        /// <summary>
        /// 根据 Settings.amplitudes 声音幅度 和 Settings.timeInterval 静音时间获取分割点
        /// </summary>
        /// <param name="_frames"></param>
        /// <returns></returns>
        internal static List<TimeSpan> getSplitPositions(List<TimeWave> _frames)
        {
            // timeInterval is read as milliseconds; int.Parse and Single.Parse throw on text that
            // is not a number.
            int _timeLen = int.Parse(Settings.Default.timeInterval);
            Single _amplitudes = Single.Parse(Settings.Default.amplitudes);
            List<TimeSpan> _splitPositions = new List<TimeSpan>();
            // Despite its name, this holds the time of the latest loud point or latest split.
            TimeSpan lastLowSpan = new TimeSpan(0, 0, 0, 0, 0); //静音开始点
            // The list always starts with zero and ends with the last loud or split time, which is
            // not added twice.
            _splitPositions.Add(lastLowSpan);
            int temptag = 0;
            foreach (var i in _frames)
            {
                // A point counts as quiet when its range is below the amplitude threshold.
                if (i.MaxValue - i.MinValue < _amplitudes)
                {
                    // With a 500 ms interval and the last loud point at 2.0 s, the first quiet
                    // point later than 2.5 s becomes a split; temptag then blocks further splits
                    // until a loud point resets it.
                    if ((i.TimeSpan - lastLowSpan).TotalMilliseconds > _timeLen && temptag == 0)
                    {
                        _splitPositions.Add(i.TimeSpan);
                        lastLowSpan = i.TimeSpan;
                        temptag = 1;
                    }
                }
                else
                {
                    lastLowSpan = i.TimeSpan;
                    temptag = 0;
                }
            }
            if (lastLowSpan != _splitPositions.Last())
            {
                _splitPositions.Add(lastLowSpan);
            }
            return _splitPositions;
        }
        /// <summary>
        /// 根据分割点分割文件
        /// </summary>
        /// <param name="_splitPositions"></param>
        /// <param name="temp"></param>
        internal static void splitFile(List<TimeSpan> _splitPositions,string temp)
        {
            // The output folder is the source path minus its four-character extension.
            String fullPath = temp.Substring(0, temp.Length - 4);
            if (!Directory.Exists(fullPath))
            {
                DirectoryInfo info = new DirectoryInfo(fullPath);
                info.Create();
            }
            // The list starts with zero, so it produces Count pieces: one per gap and a tail from
            // the last position to the end of the source.
            for (int sp = 1; sp < _splitPositions.Count + 1; sp++)
            {
                // The source is reopened for each piece, so every piece starts from a fresh
                // reader.
                using (var reader = new MediaFoundationReader(temp))
                {
                    WaveOffsetStream offsetStream = new WaveOffsetStream(reader);
                    TimeSpan allLen = offsetStream.SourceLength;
                    offsetStream.StartTime = new TimeSpan(0, 0, 0);
                    if (sp > 0)
                    {
                        offsetStream.SourceOffset = _splitPositions.ElementAt(sp - 1);
                    }
                    else
                    {
                        offsetStream.SourceOffset = new TimeSpan(0, 0, 0);
                    }

                    if (sp > 0)
                    {
                        if (sp == _splitPositions.Count)//最后一个
                        {
                            // For positions 0, 3 s and 8 s in a 10 s source, pieces run 0–3 s, 3–8
                            // s and 8–10 s.
                            offsetStream.SourceLength = allLen - _splitPositions.ElementAt(sp - 1);
                        }
                        else
                        {
                            offsetStream.SourceLength = _splitPositions.ElementAt(sp) - _splitPositions.ElementAt(sp - 1);
                        }
                    }
                    else
                    {
                        offsetStream.SourceLength = _splitPositions.ElementAt(0);
                    }
                    // The piece is widened to 32-bit float, passed through a mixer and narrowed to
                    // 16-bit PCM, which the LAME writer takes as input.
                    WaveChannel32 wave32 = new WaveChannel32(offsetStream);
                    WaveMixerStream32 mixerStream = new WaveMixerStream32();
                    mixerStream.AddInputStream(wave32);
                    Wave32To16Stream stream = new Wave32To16Stream(mixerStream);
                    // Pieces are named by their index from 1, such as 1.mp3, 2.mp3, in the folder
                    // made above.
                    using (LameMP3FileWriter convertedFile = new LameMP3FileWriter(temp.Substring(0, temp.Length - 4) + "//" + sp + ".mp3", stream.WaveFormat, LAMEPreset.ABR_32, null))
                    {
                        stream.CopyTo(convertedFile);
                    }
                }
            }
           
        }
        /// <summary>
        /// 智能分割模式
        /// </summary>
        /// <param name="tempLi"></param>
        /// <returns></returns>
        internal static List<TimeSpan> IntelligenceSplit(List<TimeSpan> tempLi)
        {
            List<TimeSpan> _splitPositions = new List<TimeSpan>();
            if (tempLi.Count>0)
            {
                _splitPositions.Add(tempLi.ElementAt(0));
            }
            // First pass: from each start, skip later times less than 5 s past the previous
            // original entry; for 0, 2, 4 and 9 s this keeps 0 and 9.
            for (int i = 1; i < tempLi.Count; i++)
            {
                TimeSpan ts1 = tempLi.ElementAt(i - 1);
                TimeSpan ts2 = tempLi.ElementAt(i);
                while (ts2.Subtract(ts1).CompareTo(new TimeSpan(0, 0, 5)) < 0)
                {
                    i=i+1;
                    // On running past the end, ts2 keeps the last entry, which is added even if it
                    // lies within 5 s.
                    if (i >= tempLi.Count)
                    {
                        break;
                    }
                    ts2 = tempLi.ElementAt(i);
                }
                _splitPositions.Add(ts2);
            }
            // Second pass: each gap over one minute is replaced in place by the points from
            // SplitBig.
            for (int i = 1; i < _splitPositions.Count; )
            {
                TimeSpan ts1 = _splitPositions.ElementAt(i - 1);
                TimeSpan ts2 = _splitPositions.ElementAt(i);
                if (ts2.Subtract(ts1).CompareTo(new TimeSpan(0, 1, 0)) > 0)
                {
                    _splitPositions.RemoveAt(i);
                    List<TimeSpan> toInserts = SplitBig(ts1, ts2);
                    _splitPositions.InsertRange(i, toInserts);
                    // Skipping the inserted points leaves i on the entry after them; the last
                    // inserted point equals ts2, so it becomes the next comparison's start.
                    i = i + toInserts.Count;
                }
                else
                {
                    i = i + 1;
                }
            }
            return _splitPositions;
        }

        /// <summary>
        /// Steps forward 60 s from ts1, clamping the final step to ts2: 0 to 150 s gives 60, 120
        /// and 150 s. It returns an empty list when ts1 is not before ts2.
        /// </summary>
        private static List<TimeSpan> SplitBig(TimeSpan ts1, TimeSpan ts2)
        {
            List<TimeSpan> li = new List<TimeSpan>();
            TimeSpan compareTs = new TimeSpan(0, 0, 60);
            TimeSpan nowTs = ts1;
            while (nowTs.CompareTo(ts2) < 0)
            {
                nowTs = nowTs.Add(compareTs);
                if (nowTs > ts2)
                {
                    li.Add(ts2);
                }
                else
                {
                    li.Add(nowTs);
                }
            }
            return li;
        }

        /// <summary>
        /// UTF-8 percent-encoding with upper-case hex, as request signatures expect.
        /// </summary>
        public static string UrlEncode(string str)
        {
            // Uri.EscapeDataString throws ArgumentNullException for a null string.
            return Uri.EscapeDataString(str);
        }
    }
}
