using NAudio.Wave;
using NPOI.OpenXml4Net.OPC;
using NPOI.XWPF.UserModel;
using System;
using System.IO;
using System.Linq;

namespace DazzleUI2.Demo.Tests
{
    /// <summary>
    /// Audio the tests make themselves (a tone as a PCM WAV file), and the text of the documents the program writes.
    /// </summary>
    static class Media
    {
        public static string Tone(string dir, string name, double seconds, int rate = 16000, int channels = 1)
        {
            string path = Path.Combine(dir, name);
            using (var writer = new WaveFileWriter(path, new WaveFormat(rate, 16, channels)))
            {
                int samples = (int)(seconds * rate);
                for (int i = 0; i < samples; i++)
                {
                    short value = (short)(8000 * Math.Sin(2 * Math.PI * 440 * i / rate));
                    for (int c = 0; c < channels; c++)
                    {
                        writer.WriteSample(value / 32768f);
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// The text of a Word document, a paragraph a line, read through the zip's central directory
        /// as word processors read it.
        /// </summary>
        public static string DocText(string path)
        {
            OPCPackage package = OPCPackage.Open(path, PackageAccess.READ);
            try
            {
                return string.Join("\n", new XWPFDocument(package).Paragraphs.Select(p => p.Text));
            }
            finally
            {
                package.Revert();
            }
        }
    }
}
