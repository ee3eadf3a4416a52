using System;
using System.IO;
using System.IO.Compression;
using Xunit;
using SBZCommonUnit;

namespace NSoftware.Tests
{
	// The zlib stream units, driven the way the library's SBZlib wrappers drive them:
	// whole input per call, output drained in fixed buffers while avail_out comes back 0.
	public class DocsZlibTests
	{
		static byte[] Sample(int n)
		{
			var r = new Random(7);
			var b = new byte[n];
			for (int i = 0; i < n; i++)
				b[i] = (byte)"abcde fghij\n"[r.Next(12)];
			return b;
		}

		static byte[] Deflate(byte[] data, int windowBits)
		{
			var strm = new TZStreamRec();
			Assert.Equal(0, SBZCompressUnit.__Global.deflateInit2_(ref strm, 6, 8, windowBits, 8, 0, SBZCommonUnit.__Global.zlibVersion()));
			var outp = new MemoryStream();
			var buf = new byte[4096];
			strm.next_in = data;
			strm.next_in_index = 0;
			strm.avail_in = data.Length;
			int err;
			do
			{
				strm.next_out = buf; strm.next_out_index = 0; strm.avail_out = buf.Length;
				err = SBZCompressUnit.__Global.deflate(ref strm, SBZCompressUnit.__Global.Z_PARTIAL_FLUSH);
				Assert.Equal(0, err);
				outp.Write(buf, 0, buf.Length - strm.avail_out);
			} while (strm.avail_out == 0);
			do
			{
				strm.next_out = buf; strm.next_out_index = 0; strm.avail_out = buf.Length;
				err = SBZCompressUnit.__Global.deflate(ref strm, SBZCompressUnit.__Global.Z_FINISH);
				outp.Write(buf, 0, buf.Length - strm.avail_out);
			} while (err == 0);
			Assert.Equal(SBZCompressUnit.__Global.Z_STREAM_END, err);
			Assert.Equal(0, SBZCompressUnit.__Global.deflateEnd(ref strm));
			return outp.ToArray();
		}

		static byte[] Inflate(byte[] data, int windowBits, int chunk, out int lastErr)
		{
			var strm = new TZStreamRec();
			Assert.Equal(0, SBZUncompressUnit.__Global.inflateInit2_(ref strm, windowBits, SBZCommonUnit.__Global.zlibVersion()));
			var outp = new MemoryStream();
			var buf = new byte[5000];
			lastErr = 0;
			for (int pos = 0; pos < data.Length && lastErr != 1; pos += chunk)
			{
				strm.next_in = data;
				strm.next_in_index = (uint)pos;
				strm.avail_in = Math.Min(chunk, data.Length - pos);
				while (strm.avail_in != 0)
				{
					strm.next_out = buf; strm.next_out_index = 0; strm.avail_out = buf.Length;
					lastErr = SBZUncompressUnit.__Global.inflate(ref strm, 3);
					if (lastErr != 0 && lastErr != 1)
						break;
					outp.Write(buf, 0, buf.Length - strm.avail_out);
					if (lastErr == 1)
						break;
				}
				if (lastErr != 0 && lastErr != 1 && lastErr != -5)
					break;
			}
			// drain what the inflater still holds once the input is in
			while (lastErr == 0 || lastErr == -5)
			{
				strm.next_out = buf; strm.next_out_index = 0; strm.avail_out = buf.Length;
				lastErr = SBZUncompressUnit.__Global.inflate(ref strm, 3);
				if (lastErr != 0 && lastErr != 1)
					break;
				outp.Write(buf, 0, buf.Length - strm.avail_out);
			}
			SBZUncompressUnit.__Global.inflateEnd(ref strm);
			return outp.ToArray();
		}

		[Fact]
		public void RawDeflateRoundTripsInSmallChunksAndIsStandardDeflate()
		{
			var data = Sample(200000);
			var packed = Deflate(data, -15);
			Assert.True(packed.Length < data.Length * 3 / 4);
			Assert.Equal(data, Inflate(packed, -15, 777, out int err));
			Assert.Equal(1, err);
			using var ds = new DeflateStream(new MemoryStream(packed), CompressionMode.Decompress);
			var check = new MemoryStream();
			ds.CopyTo(check);
			Assert.Equal(data, check.ToArray());
		}

		[Fact]
		public void ZlibHeaderFormIsReadByZLibStream()
		{
			var data = Sample(5000);
			var packed = Deflate(data, 15);
			Assert.Equal(0x78, packed[0]);
			using var zs = new ZLibStream(new MemoryStream(packed), CompressionMode.Decompress);
			var check = new MemoryStream();
			zs.CopyTo(check);
			Assert.Equal(data, check.ToArray());
			Assert.Equal(data, Inflate(packed, 15, packed.Length, out _));
		}

		[Fact]
		public void CorruptDataAndUninitialisedStateAreRefused()
		{
			var packed = Deflate(Sample(3000), 15);
			packed[0] ^= 0xFF; // broken zlib header
			Inflate(packed, 15, packed.Length, out int err);
			Assert.Equal(SBZUncompressUnit.__Global.Z_DATA_ERROR, err);

			var strm = new TZStreamRec { @internal = new internal_state_s(), next_out = new byte[10], avail_out = 10 };
			Assert.Equal(SBZCompressUnit.__Global.Z_STREAM_ERROR, SBZCompressUnit.__Global.deflate(ref strm, 0));
			Assert.Equal(SBZUncompressUnit.__Global.Z_STREAM_ERROR, SBZUncompressUnit.__Global.inflate(ref strm, 0));
		}
	}
}
