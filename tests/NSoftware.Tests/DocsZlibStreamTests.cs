using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// The zlib compressing/decompressing streams of SBComprStream, over the SBZlib unit globals.
    /// </summary>
    public class DocsZlibStreamTests
    {
        private static byte[] Sample()
        {
            var sb = new StringBuilder();
            for (int i = 0; i < 4000; i++) sb.Append("line ").Append(i % 37).Append(" of the zlib stream test\n");
            return Encoding.ASCII.GetBytes(sb.ToString());
        }

        private static byte[] CompressWithLibrary(byte[] data)
        {
            var src = new MemoryStream(data);
            var cs = new SBComprStream.TElZlibCompressingStream(6, src, 0, false);
            var outMs = new MemoryStream();
            var buf = new byte[1000];
            int n;
            while ((n = cs.Read(buf, 0, buf.Length)) > 0) outMs.Write(buf, 0, n);
            return outMs.ToArray();
        }

        [Fact]
        public void CompressingStreamOutputInflatesWithSystemZLib()
        {
            byte[] data = Sample();
            byte[] packed = CompressWithLibrary(data);
            Assert.True(packed.Length > 0 && packed.Length < data.Length / 4);
            var back = new MemoryStream();
            using (var z = new ZLibStream(new MemoryStream(packed), CompressionMode.Decompress))
                z.CopyTo(back);
            Assert.Equal(data, back.ToArray());
        }

        [Fact]
        public void DecompressingStreamReadsSystemZLibOutput()
        {
            byte[] data = Sample();
            var packedMs = new MemoryStream();
            using (var z = new ZLibStream(packedMs, CompressionLevel.Optimal, true))
                z.Write(data, 0, data.Length);
            byte[] packed = packedMs.ToArray();

            var dest = new MemoryStream();
            var ds = new SBComprStream.TElZlibDecompressingStream(dest, false);
            // Fed in uneven pieces, as a network reader would.
            for (int off = 0; off < packed.Length; off += 777)
                ds.Write(packed, off, Math.Min(777, packed.Length - off));
            ds.FinalizeOutput();
            Assert.Equal(data, dest.ToArray());
        }

        [Fact]
        public void LibraryRoundTrip()
        {
            byte[] data = Sample();
            byte[] packed = CompressWithLibrary(data);
            var dest = new MemoryStream();
            var ds = new SBComprStream.TElZlibDecompressingStream(dest, false);
            ds.Write(packed, 0, packed.Length);
            ds.FinalizeOutput();
            Assert.Equal(data, dest.ToArray());
        }
    }
}
