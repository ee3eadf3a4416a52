using System;
using System.IO;
using System.Text;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// LZMA encoder and decoder through the library's LZMA wrapper (zip-style header +
    /// properties + range-coded stream).
    /// </summary>
    public class DocsLzmaTests
    {
        private static byte[] Sample()
        {
            // repeats (matches, rep0), text literals and some pseudo-random bytes
            var sb = new StringBuilder();
            for (int i = 0; i < 400; i++)
            {
                sb.Append("line ").Append(i % 37).Append(": the quick brown fox jumps over the lazy dog\n");
            }
            byte[] text = Encoding.ASCII.GetBytes(sb.ToString());
            byte[] data = new byte[text.Length + 5000];
            Array.Copy(text, data, text.Length);
            var rnd = new Random(7);
            for (int i = text.Length; i < data.Length; i++)
            {
                data[i] = (byte)rnd.Next(256);
            }
            return data;
        }

        private static byte[] Compress(byte[] data, int level)
        {
            var output = new MemoryStream();
            int inPos = 0;
            var ctx = new SBLzma.TLzmaContext();
            SBLzma.__Global.InitializeCompression(ref ctx, level, (ulong)data.Length,
                (buf, index, size) => output.Write(buf, index, size),
                (buf, index, size) =>
                {
                    int n = Math.Min(size, data.Length - inPos);
                    Array.Copy(data, inPos, buf, index, n);
                    inPos += n;
                    return n;
                },
                (ulong processed, ulong total, ref bool cancel) => { });
            SBLzma.__Global.Compress(ref ctx);
            SBLzma.__Global.FinalizeCompression(ref ctx);
            return output.ToArray();
        }

        private static byte[] Decompress(byte[] packed, ulong size, int chunk)
        {
            var output = new MemoryStream();
            var ctx = new SBLzma.TLzmaContext();
            SBLzma.__Global.InitializeDecompression(ref ctx, size);
            // the first call carries the 4-byte zip header and the properties
            int first = Math.Max(chunk, 12);
            for (int pos = 0; pos < packed.Length; )
            {
                int n = Math.Min(pos == 0 ? first : chunk, packed.Length - pos);
                byte[] part = new byte[n];
                Array.Copy(packed, pos, part, 0, n);
                SBLzma.__Global.Decompress(ref ctx, part, (uint)n, (buf, index, len) => output.Write(buf, index, len));
                pos += n;
            }
            SBLzma.__Global.FinalizeDecompression(ref ctx);
            return output.ToArray();
        }

        [Fact]
        public void RoundTrip_WholeAndInSmallChunks()
        {
            byte[] data = Sample();
            foreach (int level in new[] { 1, 5, 9 })
            {
                byte[] packed = Compress(data, level);
                // zip LZMA header: version, properties size 5, then lc/lp/pb byte 0x5D (lc 3, lp 0, pb 2)
                Assert.Equal(5, packed[2]);
                Assert.Equal(0x5D, packed[4]);
                Assert.True(packed.Length < data.Length - 10000, "repeated text must shrink");
                Assert.Equal(data, Decompress(packed, (ulong)data.Length, 1 << 16));
                // 7-byte pieces split symbols across calls (partial input kept between calls)
                Assert.Equal(data, Decompress(packed, (ulong)data.Length, 7));
            }
            Assert.Empty(Decompress(Compress(new byte[0], 5), 0, 64));
        }

        [Fact]
        public void CorruptInput_IsRefused()
        {
            byte[] packed = Compress(Sample(), 5);
            // the range coder's first byte must be 0
            byte[] badStart = (byte[])packed.Clone();
            badStart[9] = 0x80;
            Assert.Throws<Exception>(() => Decompress(badStart, (ulong)Sample().Length, 1 << 16));
            // lc/lp/pb byte out of range (>= 9 * 5 * 5)
            byte[] badProps = (byte[])packed.Clone();
            badProps[4] = 225;
            Assert.Throws<Exception>(() => Decompress(badProps, (ulong)Sample().Length, 1 << 16));
            // a flipped bit inside the stream makes a distance reach before the data or breaks the end
            byte[] flipped = (byte[])packed.Clone();
            flipped[40] ^= 0x55;
            byte[] result = null;
            try
            {
                result = Decompress(flipped, (ulong)Sample().Length, 1 << 16);
            }
            catch (Exception)
            {
            }
            Assert.NotEqual(Sample(), result);
        }

        [Fact]
        public void ZipReaderAndWriter_NeedALicence()
        {
            var writer = new SBArcZip.TElZipWriter();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => writer.CreateArchive());
            var reader = new SBArcZip.TElZipReader();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => reader.Open(new MemoryStream(new byte[22])));
        }
    }
}
