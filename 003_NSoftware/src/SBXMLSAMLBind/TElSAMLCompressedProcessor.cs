using System;
using System.IO;

namespace SBXMLSAMLBind
{
	/// <summary>
	/// Compresses or decompresses SAML messages for the redirect binding with the library's zlib
	/// units: raw DEFLATE (RFC 1951) when Deflated is set, the zlib format otherwise.
	/// Initialize(true) prepares compression, Initialize(false) decompression. EncodeData with
	/// no bytes finishes the compressed stream.
	/// </summary>
	public class TElSAMLCompressedProcessor : SBBaseClasses.TSBDisposableBase
	{
		private SBZCommonUnit.TZStreamRec FStrm;
		private bool FDeflated;
		private int FCompressionLevel;
		private bool FCompress;
		private bool FFinished;

		public TElSAMLCompressedProcessor() : base()
		{
			FDeflated = true;
			FCompressionLevel = 6;
			FStrm = null;
		}

		public override void Destroy()
		{
			if (FStrm != null)
			{
				if (FCompress)
					SBZCompressUnit.__Global.deflateEnd(ref FStrm);
				else
					SBZUncompressUnit.__Global.inflateEnd(ref FStrm);
				FStrm = null;
			}
			base.Destroy();
		}

		public void Initialize(bool Compress)
		{
			int WindowBits = FDeflated ? -15 : 15;
			int Err;
			FCompress = Compress;
			FFinished = false;
			FStrm = new SBZCommonUnit.TZStreamRec();
			if (Compress)
			{
				int Level = (FCompressionLevel < 1 || FCompressionLevel > 9) ? 6 : FCompressionLevel;
				Err = SBZCompressUnit.__Global.deflateInit2_(ref FStrm, Level, SBZCompressUnit.__Global.Z_DEFLATED, WindowBits, SBZCompressUnit.__Global.DEF_MEM_LEVEL, SBZCompressUnit.__Global.Z_DEFAULT_STRATEGY, SBZCommonUnit.__Global.zlibVersion());
			}
			else
				Err = SBZUncompressUnit.__Global.inflateInit2_(ref FStrm, WindowBits, SBZCommonUnit.__Global.zlibVersion());
			if (Err != SBZCommonUnit.__Global.Z_OK)
				throw new Exception("Compression initialization failed, error " + Err.ToString());
		}

		/// <summary>
		/// Compresses Size bytes from Index and returns the output produced so far; Size 0 flushes
		/// the rest and ends the stream.
		/// </summary>
		public byte[] EncodeData(byte[] Data, int Index, int Size)
		{
			if (FStrm == null || !FCompress)
				throw new Exception("Processor is not initialized for compression");
			MemoryStream Output = new MemoryStream();
			byte[] Buf = new byte[16384];
			int Flush = Size == 0 ? SBZCompressUnit.__Global.Z_FINISH : SBZCompressUnit.__Global.Z_NO_FLUSH;
			int Err;
			FStrm.next_in = Data;
			FStrm.next_in_index = (uint)Index;
			FStrm.avail_in = Size;
			do
			{
				FStrm.next_out = Buf;
				FStrm.next_out_index = 0;
				FStrm.avail_out = Buf.Length;
				Err = SBZCompressUnit.__Global.deflate(ref FStrm, Flush);
				if (Err != SBZCommonUnit.__Global.Z_OK && Err != SBZCommonUnit.__Global.Z_STREAM_END)
					throw new Exception("Compression failed, error " + Err.ToString());
				Output.Write(Buf, 0, Buf.Length - FStrm.avail_out);
			}
			while (FStrm.avail_out == 0 || (Flush == SBZCompressUnit.__Global.Z_FINISH && Err != SBZCommonUnit.__Global.Z_STREAM_END));
			return Output.ToArray();
		}

		/// <summary>
		/// Decompresses Size bytes from Index and returns what they decode to; Wrote receives the
		/// byte count and Flushed turns true once the end of the compressed stream is read.
		/// </summary>
		public byte[] DecodeData(byte[] Data, int Index, int Size, ref int Wrote, ref bool Flushed)
		{
			if (FStrm == null || FCompress)
				throw new Exception("Processor is not initialized for decompression");
			MemoryStream Output = new MemoryStream();
			byte[] Buf = new byte[16384];
			int Err = SBZCommonUnit.__Global.Z_OK;
			FStrm.next_in = Data;
			FStrm.next_in_index = (uint)Index;
			FStrm.avail_in = Size;
			while (!FFinished)
			{
				FStrm.next_out = Buf;
				FStrm.next_out_index = 0;
				FStrm.avail_out = Buf.Length;
				Err = SBZUncompressUnit.__Global.inflate(ref FStrm, SBZCommonUnit.__Global.Z_SYNC_FLUSH);
				if (Err == SBZCommonUnit.__Global.Z_BUF_ERROR)
					break;
				if (Err != SBZCommonUnit.__Global.Z_OK && Err != SBZCommonUnit.__Global.Z_STREAM_END)
					throw new Exception("Decompression failed, error " + Err.ToString());
				Output.Write(Buf, 0, Buf.Length - FStrm.avail_out);
				if (Err == SBZCommonUnit.__Global.Z_STREAM_END)
					FFinished = true;
				else if (FStrm.avail_in == 0 && FStrm.avail_out != 0)
					break;
			}
			Flushed = FFinished;
			Wrote = (int)Output.Length;
			return Output.ToArray();
		}

		public bool Deflated
		{
			get { return FDeflated; }
			set { FDeflated = value; }
		}

		public int CompressionLevel
		{
			get { return FCompressionLevel; }
			set { FCompressionLevel = value; }
		}
	}
}
