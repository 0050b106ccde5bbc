// Stand-in for NAudio.Lame (not served by any registry here). MP3 encoding needs the native LAME
// library, which nothing here provides: this plain stand-in writes the 16-bit PCM it receives to
// the output path unencoded. Only the members the program calls.
using System.IO;
using NAudio.Wave;

namespace NAudio.Lame
{
    public enum LAMEPreset
    {
        ABR_32 = 32
    }

    public class LameMP3FileWriter : Stream
    {
        private readonly FileStream output;

        public LameMP3FileWriter(string outFileName, WaveFormat format, LAMEPreset quality, object id3)
        {
            output = new FileStream(outFileName, FileMode.Create, FileAccess.Write);
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { return output.Length; } }
        public override long Position { get { return output.Position; } set { throw new System.NotSupportedException(); } }

        public override void Write(byte[] buffer, int offset, int count)
        {
            output.Write(buffer, offset, count);
        }

        public override void Flush()
        {
            output.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count) { throw new System.NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new System.NotSupportedException(); }
        public override void SetLength(long value) { throw new System.NotSupportedException(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                output.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
