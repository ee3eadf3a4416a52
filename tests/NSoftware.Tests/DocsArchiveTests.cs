using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using Xunit;
using SBBzip2Types;
using SBBzip2Utils;

namespace NSoftware.Tests
{
	// bzip2 stream units and the SAML redirect-binding compressor, driven as their callers in
	// the library drive them; the compound file storage stays behind the licence check.
	public class DocsArchiveTests
	{
		static byte[] Sample(int n, int seed)
		{
			var r = new Random(seed);
			var b = new byte[n];
			for (int i = 0; i < n; i++)
				b[i] = (byte)"the quick brown fox\n"[r.Next(20)];
			return b;
		}

		// Feeds Data in Chunk-sized pieces through a bz_stream the way SBBzip2's Compress and
		// Decompress wrappers do: input copied into a TSBByteArray, output drained into a
		// buffer of the chunk's size until avail_out comes back non-zero.
		static byte[] Run(bz_stream strm, byte[] data, int chunk, bool compress, out int lastErr)
		{
			var outp = new MemoryStream();
			lastErr = 0;
			for (int pos = 0; pos <= data.Length; pos += chunk)
			{
				int size = Math.Min(chunk, data.Length - pos);
				bool last = pos + chunk >= data.Length;
				var src = new TSBByteArray(Math.Max(size, 1));
				for (int i = 0; i < size; i++)
					src.SetData(data[pos + i], i);
				var dest = new TSBByteArray(chunk);
				strm.next_in = new TSBByteArrayPointer(src, "source");
				strm.avail_in = size;
				do
				{
					strm.next_out = new TSBByteArrayPointer(dest, "dest");
					strm.avail_out = chunk;
					lastErr = compress
						? SBBzlib.__Global.BZ2_bzCompress(strm, last ? SBBzlib.__Global.BZ_FINISH : SBBzlib.__Global.BZ_RUN)
						: SBBzlib.__Global.BZ2_bzDecompress(strm);
					if (lastErr < 0)
						return outp.ToArray();
					for (int i = 0; i < chunk - strm.avail_out; i++)
						outp.WriteByte(dest.GetData(i));
				} while (strm.avail_out == 0 || (compress && last && lastErr != SBBzlib.__Global.BZ_STREAM_END));
				if (last)
					break;
			}
			return outp.ToArray();
		}

		[Fact]
		public void Bzip2RoundTripsInChunksAndIsReadByTheBzip2Tool()
		{
			var data = Sample(150000, 3);
			var c = new bz_stream();
			Assert.Equal(SBBzlib.__Global.BZ_OK, SBBzlib.__Global.BZ2_bzCompressInit(c, 1, 0, 30));
			var packed = Run(c, data, 4000, true, out int cerr);
			Assert.Equal(SBBzlib.__Global.BZ_STREAM_END, cerr);
			Assert.Equal(SBBzlib.__Global.BZ_OK, SBBzlib.__Global.BZ2_bzCompressEnd(c));
			Assert.Equal((byte)'B', packed[0]);
			Assert.Equal((byte)'1', packed[3]);

			var d = new bz_stream();
			Assert.Equal(SBBzlib.__Global.BZ_OK, SBBzlib.__Global.BZ2_bzDecompressInit(d, 0, false));
			var back = Run(d, packed, 1000, false, out int derr);
			Assert.Equal(SBBzlib.__Global.BZ_STREAM_END, derr);
			Assert.Equal(data, back);

			if (File.Exists("/usr/bin/bzip2"))
			{
				var psi = new ProcessStartInfo("/usr/bin/bzip2", "-dc") { RedirectStandardInput = true, RedirectStandardOutput = true };
				using var p = Process.Start(psi);
				var readTask = new MemoryStream();
				var copy = p.StandardOutput.BaseStream.CopyToAsync(readTask);
				p.StandardInput.BaseStream.Write(packed, 0, packed.Length);
				p.StandardInput.Close();
				copy.Wait();
				p.WaitForExit();
				Assert.Equal(data, readTask.ToArray());
			}
		}

		[Fact]
		public void Bzip2RefusesWrongDataAndParameters()
		{
			Assert.Equal(SBBzlib.__Global.BZ_PARAM_ERROR, SBBzlib.__Global.BZ2_bzCompressInit(new bz_stream(), 0, 0, 30));
			var d = new bz_stream();
			SBBzlib.__Global.BZ2_bzDecompressInit(d, 0, false);
			Run(d, Sample(100, 1), 100, false, out int err);
			Assert.Equal(SBBzlib.__Global.BZ_DATA_ERROR_MAGIC, err);
		}

		[Fact]
		public void SamlRedirectCompressorWritesRawDeflateAndReadsItBack()
		{
			var xml = System.Text.Encoding.UTF8.GetBytes("<samlp:AuthnRequest xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\" ID=\"_1\" Version=\"2.0\">" + new string('x', 3000) + "</samlp:AuthnRequest>");
			var enc = new SBXMLSAMLBind.TElSAMLCompressedProcessor { Deflated = true, CompressionLevel = 9 };
			enc.Initialize(true);
			var packed = new MemoryStream();
			for (int pos = 0; pos < xml.Length; pos += 1000)
			{
				var part = enc.EncodeData(xml, pos, Math.Min(1000, xml.Length - pos));
				packed.Write(part, 0, part.Length);
			}
			var tail = enc.EncodeData(xml, 0, 0);
			packed.Write(tail, 0, tail.Length);
			enc.Free();

			using (var ds = new DeflateStream(new MemoryStream(packed.ToArray()), CompressionMode.Decompress))
			{
				var check = new MemoryStream();
				ds.CopyTo(check);
				Assert.Equal(xml, check.ToArray());
			}

			var dec = new SBXMLSAMLBind.TElSAMLCompressedProcessor { Deflated = true };
			dec.Initialize(false);
			int wrote = 0;
			bool flushed = false;
			var all = packed.ToArray();
			var outp = dec.DecodeData(all, 0, all.Length, ref wrote, ref flushed);
			dec.Free();
			Assert.True(flushed);
			Assert.Equal(xml.Length, wrote);
			Assert.Equal(xml, outp);
		}

		[Fact]
		public void ZipExtraFieldKeepsEverySignatureRecord()
		{
			// two file signature records (type 0x0015) in one extra field, as an entry signed twice has
			// (version 1, hash, block length, issuer 30 00, serial b, signature b b)
			var field = new MemoryStream();
			foreach (byte b in new byte[] { 1, 2 })
			{
				var rec = new byte[] { 0x15, 0, 29, 0, 1, 0, 4, 0x80, 15, 0, 15, 0, 0, 0, 15, 0, 0, 0, 2, 0, 0, 0, 0x30, 0, 1, 0, 0, 0, b, 2, 0, b, b };
				field.Write(rec, 0, rec.Length);
			}
			var exts = new SBZipEntities.TElZipEntityExtensions();
			exts.LoadFromBuffer(field.ToArray(), 0, (int)field.Length);
			var copy = new SBZipEntities.TElZipEntityExtensions();
			copy.Assign(exts);
			foreach (var e in new[] { exts, copy })
			{
				Assert.Equal(2, e.SignatureCount);
				Assert.Equal(new byte[] { 1, 1 }, e.get_Signatures(0).Signature);
				Assert.Equal(new byte[] { 2, 2 }, e.get_Signatures(1).Signature);
			}
		}

		[Fact]
		public void ZipDataDescriptorReadWithItsSignatureIsWrittenBackWithIt()
		{
			byte[] rec = { 0x50, 0x4B, 0x07, 0x08, 0x11, 0x22, 0x33, 0x44, 5, 0, 0, 0, 9, 0, 0, 0 };
			int pos = 0;
			var dd = new SBZipEntities.TElZipDataDescriptor();
			dd.OnRead = (object s, object u, ref byte[] buf, int index, int needed, ref int written, ref bool last) =>
			{
				written = Math.Min(needed, rec.Length - pos);
				Array.Copy(rec, pos, buf, index, written);
				pos += written;
				last = pos == rec.Length;
			};
			dd.Load(null);
			while (!dd.Loaded)
				dd.DataAvailable();
			Assert.Equal(0x44332211u, dd.CRC32);
			Assert.Equal(5ul, dd.CompressedSize);
			Assert.Equal(9ul, dd.OriginalSize);
			Assert.True(dd.WriteSignature);
			Assert.Equal(rec, dd.SaveToBuffer());
		}

		[Fact]
		public void CompoundFileStorageNeedsALicence()
		{
			var storage = new SBCompoundFile.TElCompoundFileStorage();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => storage.CreateNew(new MemoryStream(), 3));
		}
	}
}
