/*
 * Provides two processing units that pass data through an SBZlib context, one inflating and one
 * deflating, each keeping a running CRC-32 of the uncompressed bytes. Callers run
 * InitializeProcessing, then ProcessBlock for each block, then FinalizeProcessing. Output leaves
 * through DoOutputData as it is produced. The CRC32 property holds the finished checksum only
 * after FinalizeProcessing; before that it holds the raw, uninverted register.
 */
using System;
using SBArcBase;
using SBZlib;

namespace SBArcGZip
{
	/// <summary>
	/// A processing unit used for decompressing GZip archives.
	/// </summary>
	public class TElGZipDecompressingUnit : TElArcProcessingUnit
	{
		protected TZlibContext FZLibCtx;
		protected bool FDeflate64;
		
		protected uint FCRC32;

		protected virtual void InitializeCRC32()
		{
			FCRC32 = 0xFFFFFFFF;
		}

		protected virtual void UpdateCRC32(byte[] Buffer, int Index, int Size)
		{
			FCRC32 = ~SBCRC.__Global.CRC32(Buffer, Index, Size, ~FCRC32); // raw table update: SBCRC.CRC32 inverts in and out
		}

		protected virtual void FinalizeCRC32()
		{
			FCRC32 ^= 0xFFFFFFFF;
		}

		/// <summary>
		/// Callback given to DecompressEx, so the checksum is taken over the inflated output and
		/// not over the compressed input given to ProcessBlock. It returns true for every chunk.
		/// </summary>
		protected bool DecomprOutput(byte[] Buffer, int Size, object Param)
		{
			UpdateCRC32(Buffer, 0, (int)Size);
			
			DoOutputData(Buffer, 0, (int)Size);
			
			bool _Result = true;
			return _Result;
		}

	public TElGZipDecompressingUnit() : base()
		{
			FDeflate64 = false;
		}

		public override void InitializeProcessing()
		{
			InitializeCRC32();
			
			base.InitializeProcessing();
			
			if (FDeflate64)
				SBZlib.__Global.InitializeDecompressionEx64(ref FZLibCtx, false);
			else
				SBZlib.__Global.InitializeDecompressionEx(ref FZLibCtx, false);
		}

		public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
		{
			byte[] buf = (byte[])null;
			// Empty blocks are skipped. DecompressEx takes no offset, so data that does not start
			// at index 0 is first copied into a new array of Size bytes.
			if (Size > 0)
				if (Index > 0)
				{
					buf = SBStrUtils.__Global.Copy(Buffer, Index, Size);
					SBZlib.__Global.DecompressEx(ref FZLibCtx, buf, (uint)Size, new TSBZLibOutputFunc(DecomprOutput), null);
					SBUtils.__Global.ReleaseArray(ref buf);
				}
				else
					SBZlib.__Global.DecompressEx(ref FZLibCtx, Buffer, (uint)Size, new TSBZLibOutputFunc(DecomprOutput), null);
		}

		public override void FinalizeProcessing()
		{
			SBZlib.__Global.FinalizeDecompressionEx(ref FZLibCtx);
			FinalizeCRC32();
			base.FinalizeProcessing();
		}

		public uint CRC32
		{
			get { return FCRC32; }
		}
	}

	/// <summary>
	/// A processing unit used for compressing data into GZip archives.
	/// </summary>
	public class TElGZipCompressingUnit : TElArcProcessingUnit
	{
		protected TZlibContext FZLibCtx;
		protected uint FCompressionLevel;
		protected bool FDeflate64;

		protected uint FCRC32;

		protected virtual void InitializeCRC32()
		{
			FCRC32 = 0xFFFFFFFF;
		}

		protected virtual void UpdateCRC32(byte[] Buffer, int Index, int Size)
		{
			FCRC32 = ~SBCRC.__Global.CRC32(Buffer, Index, Size, ~FCRC32); // raw table update: SBCRC.CRC32 inverts in and out
		}

		protected virtual void FinalizeCRC32()
		{
			FCRC32 ^= 0xFFFFFFFF;
		}

	public TElGZipCompressingUnit() : base()
		{
			// Level 6 holds until CompressionLevel is set. The level is read only in
			// InitializeProcessing, so a change takes effect at the next initialization.
			FCompressionLevel = 6;
			FDeflate64 = false;
		}

		public override void InitializeProcessing()
		{
			InitializeCRC32();
			
			base.InitializeProcessing();
			
			if (FDeflate64)
				SBZlib.__Global.InitializeCompressionEx(ref FZLibCtx, (int)FCompressionLevel, 16);
			else
				SBZlib.__Global.InitializeCompressionEx(ref FZLibCtx, (int)FCompressionLevel, 15);
		}

		public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
		{
			byte[] buf = (byte[])null;
			uint BufSize = 0;
			if (Size > 0)
			{
				UpdateCRC32(Buffer, Index, Size);
				
				// The output buffer is the input size plus 33,280 bytes; for a 1,000-byte block it
				// is 34,280. DoOutputData then emits BufSize bytes as CompressEx left it through
				// the ref parameter.
				BufSize = (uint)(Size + 32768 + 512);
				SBUtils.__Global.SetLength(ref buf, (int)BufSize);
				
				if (Index > 0)
				{
					byte[] tmpBuf = SBStrUtils.__Global.Copy(Buffer, Index, Size);
					SBZlib.__Global.CompressEx(ref FZLibCtx, tmpBuf, (uint)Size, ref buf, ref BufSize, false);
					SBUtils.__Global.ReleaseArray(ref tmpBuf);
				} 
				else
					SBZlib.__Global.CompressEx(ref FZLibCtx, Buffer, (uint)Size, ref buf, ref BufSize, false);
				
				DoOutputData(buf, 0, (int)BufSize);
				SBUtils.__Global.ReleaseArray(ref buf);
			}
		}

		public override void FinalizeProcessing()
		{
			byte[] buf = (byte[])null;
			// Remaining compressed data is drained into a 64 KiB buffer, and only the BufSize
			// bytes that FinalizeCompressionEx leaves are emitted.
			uint BufSize = 65536;
			SBUtils.__Global.SetLength(ref buf, (int)BufSize);
			
			SBZlib.__Global.FinalizeCompressionEx(ref FZLibCtx, ref buf, ref BufSize);
			DoOutputData(buf, 0, (int)BufSize);
			SBUtils.__Global.ReleaseArray(ref buf);
			
			FinalizeCRC32();
			
			base.FinalizeProcessing();
		}

		public uint CompressionLevel
		{
			get { return FCompressionLevel; }
			set { FCompressionLevel = value; }
		}

		public uint CRC32
		{
			get { return FCRC32; }
		}
	}
}
