using NAudio.Wave;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace DazzleUI2.Demo.util
{
    /// <summary>
    /// 调用 ffmpeg 程序（exe 旁的 ffmpeg.exe，否则 PATH 上的 ffmpeg）读时长、转格式、截片段。
    /// GetSegment 的 isMp3 为 true 时输出 MP3，否则输出 WAV（PCM）；Convert 的输出格式随目标文件的扩展名（.mp3 为 MP3）。
    /// </summary>
    class FFmpegUtil
    {
        /// <summary>
        /// ffmpeg 打印的 "Duration:"；不是媒体文件时抛出异常。
        /// </summary>
        public static TimeSpan GetVideoDuration(string path)
        {
            // With only -i, ffmpeg exits non-zero but still prints Duration, so the exit code is
            // not checked.
            string output = Run(string.Format("-hide_banner -i \"{0}\"", path), false);
            Match match = Regex.Match(output, @"Duration:\s*(\d+:\d+:\d+(\.\d+)?)");
            if (!match.Success)
            {
                throw new Exception(output);
            }
            // Invariant culture parses "." as the decimal point, e.g. "00:01:30.50" is 90.5 s.
            return TimeSpan.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
        }

        public static void Convert(string input, string output, int sampleRate, int bits, int channels, bool isMp3 = true)
        {
            // -y overwrites an existing output. bits matters only for WAV output.
            Run(string.Format("-y -i \"{0}\" -vn -ar {1} -ac {2} {3} \"{4}\"", input, sampleRate, channels, Format(bits, output.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase)), CreateFolder(output)), true);
        }

        public static void GetSegment(string input, string output, TimeSpan start, TimeSpan end, bool isMp3)
        {
            // Invariant culture keeps "." in -ss and -to, e.g. 90.5 s becomes "90.500". Output is
            // always 16-bit for WAV.
            Run(string.Format(CultureInfo.InvariantCulture, "-y -i \"{0}\" -vn -ss {1:0.000} -to {2:0.000} {3} \"{4}\"", input, start.TotalSeconds, end.TotalSeconds, Format(16, isMp3), CreateFolder(output)), true);
        }

        /// <summary>
        /// 只有正好是这个采样率、位数、声道数的 WAV 文件才返回 true；从不抛出异常。
        /// </summary>
        public static bool IsWaveFormat(string path, int rate, int bits, int channels)
        {
            try
            {
                using (WaveFileReader reader = new WaveFileReader(path))
                {
                    WaveFormat format = reader.WaveFormat;
                    return format.Encoding == WaveFormatEncoding.Pcm && format.SampleRate == rate && format.BitsPerSample == bits && format.Channels == channels;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string Format(int bits, bool isMp3)
        {
            // For example, bits 16 gives "-f wav -acodec pcm_s16le".
            return isMp3 ? "-f mp3" : string.Format("-f wav -acodec pcm_s{0}le", bits);
        }

        private static string CreateFolder(string output)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(output));
            Directory.CreateDirectory(dir);
            return output;
        }

        private static string Run(string arguments, bool mustSucceed)
        {
            // An ffmpeg.exe beside the program takes precedence over one on PATH.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe");
            ProcessStartInfo info = new ProcessStartInfo(File.Exists(exe) ? exe : "ffmpeg", arguments);
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardError = true;
            using (Process process = Process.Start(info))
            {
                // stderr is read to the end before WaitForExit. Waiting first could block once the
                // pipe buffer fills.
                string output = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (mustSucceed && process.ExitCode != 0)
                {
                    throw new Exception(output);
                }
                return output;
            }
        }
    }
}
