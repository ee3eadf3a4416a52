/*
 * Compresses data with zlib at a chosen level by filling in the three hooks of
 * TElCustomCompressingStream. It keeps one zlib context that each hook uses in turn.
 */
using System;

using SBUtils;
using SBZlib;
using System.IO;

namespace SBComprStream
{
	public class TElZlibCompressingStream  :  TElCustomCompressingStream 
	{
		
		
		private TZlibContext FZlibCtx;
		
		private int FCompressionLevel;
		
		protected override void InitializeCompression()
		{
			SBZlib.__Global.InitializeCompression(ref FZlibCtx, FCompressionLevel);
		}
		
		protected override byte[] CompressNextChunk(byte[] Buffer, int StartIndex, int Size)
		{
			byte[] result = default(byte[]);
			uint BufferSize = 0;
			// Output room is the input size plus 255: for example, Size 1000 gives a 1255-byte
			// array, which is then cut to whatever count BufferSize holds after Compress.
			BufferSize = 255 + unchecked((uint)Size);
			SBUtils.__Global.SetLength(ref result, (int)BufferSize);
			byte[] Chunk = Buffer;
			// With StartIndex 0 the caller's array is passed as is, and Size limits how much of it
			// is read; otherwise the range is copied so that it starts at 0.
			if (StartIndex != 0)
			{
				Chunk = new byte[Size];
				Array.Copy(Buffer, StartIndex, Chunk, 0, Size);
			}
			SBZlib.__Global.Compress(ref FZlibCtx, Chunk, (uint)Size, ref result, ref BufferSize);
			SBUtils.__Global.SetLength(ref result, (int)BufferSize);
			return result;
		}
		
		protected override byte[] FinalizeCompression()
		{
			byte[] result = default(byte[]);
			uint BufferSize = 0;
			// The final output gets a fixed 65536-byte array, which is then trimmed to the size
			// left in BufferSize.
			BufferSize = 65536;
			SBUtils.__Global.SetLength(ref result, (int)BufferSize);
			SBZlib.__Global.FinalizeCompressionEx(ref FZlibCtx, ref result, ref BufferSize);
			SBUtils.__Global.SetLength(ref result, (int)BufferSize);
			return result;
		}

		public TElZlibCompressingStream(int CompressionLevel, Stream SourceStream, long Count = 0, bool ReleaseSourceStream = false) : base (SourceStream, Count, ReleaseSourceStream)
		{
			FCompressionLevel = CompressionLevel;
		}
	}
}
