using System;
using System.IO;
using System.Text;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// SBBzip2 unit globals (context-based compress/decompress with an output callback).
    /// </summary>
    public class DocsBzip2GlobalTests
    {
        [Fact]
        public void ContextRoundTripInChunks()
        {
            var sb = new StringBuilder();
            for (int i = 0; i < 3000; i++) sb.Append("bzip2 block ").Append(i % 53).Append('\n');
            byte[] data = Encoding.ASCII.GetBytes(sb.ToString());

            var packed = new MemoryStream();
            SBBzip2.TSBBzip2OutputFunc toPacked = (buf, start, size, param) => { packed.Write(buf, start, size); return true; };
            var ctx = new SBBzip2.TBzip2Context();
            SBBzip2.__Global.InitializeCompression(ref ctx, 9);
            for (int off = 0; off < data.Length; off += 5000)
                SBBzip2.__Global.Compress(ref ctx, data, off, (uint)Math.Min(5000, data.Length - off), toPacked, null);
            SBBzip2.__Global.FinalizeCompression(ref ctx, toPacked, null);
            byte[] p = packed.ToArray();
            Assert.Equal((byte)'B', p[0]);
            Assert.Equal((byte)'Z', p[1]);
            Assert.Equal((byte)'h', p[2]);
            Assert.True(p.Length < data.Length / 4);

            var plain = new MemoryStream();
            SBBzip2.TSBBzip2OutputFunc toPlain = (buf, start, size, param) => { plain.Write(buf, start, size); return true; };
            var dctx = new SBBzip2.TBzip2Context();
            SBBzip2.__Global.InitializeDecompression(ref dctx);
            for (int off = 0; off < p.Length; off += 333)
                SBBzip2.__Global.Decompress(ref dctx, p, off, (uint)Math.Min(333, p.Length - off), toPlain, null);
            SBBzip2.__Global.FinalizeDecompression(ref dctx, toPlain, null);
            Assert.Equal(data, plain.ToArray());
        }

        // The writer's compression core is protected: a subclass reaches it without an archive.
        private sealed class BZip2WriterProbe : SBArcBZip2.TElBZip2Writer
        {
            public byte[] PackFromEvent(byte[] data)
            {
                var outMs = new MemoryStream();
                FOutputStream = outMs;
                OnCompressionStreamNeeded += (object sender, ref Stream s) => s = new MemoryStream(data);
                InternalCompress();
                return outMs.ToArray();
            }
        }

        [Fact]
        public void WriterCompressesTheStreamGivenByTheEvent()
        {
            byte[] data = Encoding.ASCII.GetBytes(new StringBuilder().Insert(0, "bzip2 writer row\n", 2000).ToString());
            byte[] p = new BZip2WriterProbe().PackFromEvent(data);

            var plain = new MemoryStream();
            SBBzip2.TSBBzip2OutputFunc toPlain = (buf, start, size, param) => { plain.Write(buf, start, size); return true; };
            var dctx = new SBBzip2.TBzip2Context();
            SBBzip2.__Global.InitializeDecompression(ref dctx);
            SBBzip2.__Global.Decompress(ref dctx, p, 0, (uint)p.Length, toPlain, null);
            SBBzip2.__Global.FinalizeDecompression(ref dctx, toPlain, null);
            Assert.Equal(data, plain.ToArray());
        }
    }
}
