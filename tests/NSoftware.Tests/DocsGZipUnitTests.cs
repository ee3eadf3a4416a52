using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// GZip processing units of SBArcGZip: raw deflate body plus CRC-32 of the plain data.
    /// </summary>
    public class DocsGZipUnitTests
    {
        private static uint Crc32(byte[] d)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in d)
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? (c >> 1) ^ 0xEDB88320u : c >> 1;
            }
            return c ^ 0xFFFFFFFF;
        }

        private static byte[] Sample()
        {
            var sb = new StringBuilder();
            for (int i = 0; i < 2500; i++) sb.Append("gzip unit row ").Append(i * 7 % 101).Append('\n');
            return Encoding.ASCII.GetBytes(sb.ToString());
        }

        [Fact]
        public void CompressingUnitWritesRawDeflateAndCrc()
        {
            byte[] data = Sample();
            var outMs = new MemoryStream();
            var unit = new SBArcGZip.TElGZipCompressingUnit();
            unit.OutputStream = outMs;
            unit.InitializeProcessing();
            for (int off = 0; off < data.Length; off += 4096)
            {
                int size = Math.Min(4096, data.Length - off);
                unit.ProcessBlock(data, off, ref size);
            }
            unit.FinalizeProcessing();
            Assert.Equal(Crc32(data), unit.CRC32);

            var back = new MemoryStream();
            using (var d = new DeflateStream(new MemoryStream(outMs.ToArray()), CompressionMode.Decompress))
                d.CopyTo(back);
            Assert.Equal(data, back.ToArray());
        }

        [Fact]
        public void DecompressingUnitInflatesSystemDeflate()
        {
            byte[] data = Sample();
            var packedMs = new MemoryStream();
            using (var d = new DeflateStream(packedMs, CompressionLevel.Optimal, true))
                d.Write(data, 0, data.Length);
            byte[] packed = packedMs.ToArray();

            var outMs = new MemoryStream();
            var unit = new SBArcGZip.TElGZipDecompressingUnit();
            unit.OutputStream = outMs;
            unit.InitializeProcessing();
            for (int off = 0; off < packed.Length; off += 500)
            {
                int size = Math.Min(500, packed.Length - off);
                unit.ProcessBlock(packed, off, ref size);
            }
            unit.FinalizeProcessing();
            Assert.Equal(data, outMs.ToArray());
            Assert.Equal(Crc32(data), unit.CRC32);
        }

        // The writer's compression core is protected: a subclass reaches it without an archive.
        private sealed class GZipWriterProbe : SBArcGZip.TElGZipWriter
        {
            public byte[] PackFromEvent(byte[] data)
            {
                var outMs = new MemoryStream();
                FOutputStream = outMs;
                FAttributes = new SBArcGZip.TElGZipFileAttributes();
                OnCompressionStreamNeeded += (object sender, ref Stream s) => s = new MemoryStream(data);
                InternalCompress();
                return outMs.ToArray();
            }
        }

        [Fact]
        public void WriterCompressesTheStreamGivenByTheEvent()
        {
            byte[] data = Sample();
            byte[] packed = new GZipWriterProbe().PackFromEvent(data);
            var back = new MemoryStream();
            using (var g = new GZipStream(new MemoryStream(packed), CompressionMode.Decompress))
                g.CopyTo(back);
            Assert.Equal(data, back.ToArray());
        }
    }
}
