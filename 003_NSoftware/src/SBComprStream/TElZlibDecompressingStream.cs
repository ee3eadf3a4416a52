/*
 * Decompresses zlib data written to it, pushing the decoded bytes to the destination stream
 * through the TElCustomDecompressingStream hooks. A single zlib context lives across writes, and
 * each chunk's output is gathered by a callback into a buffer and then copied out.
 */
using System;

using SBUtils;
using SBZlib;
using System.IO;

namespace SBComprStream
{
	public class TElZlibDecompressingStream  :  TElCustomDecompressingStream 
	{
		
		
		private TZlibContext FZlibCtx;
		
		private byte[] FDecompressionBuffer;
		
		/// <summary>
		/// Output callback for DecompressEx: it appends each piece to FDecompressionBuffer, so
		/// pieces of 100 and then 50 bytes leave 150 bytes. It always returns true.
		/// </summary>
		private bool DecomprFunc(byte[] Buffer, int Size, object Param)
		{
			bool result = false;
			int l = 0;
			l = SBUtils.__Global.GetLength(FDecompressionBuffer);
			SBUtils.__Global.SetLength(ref FDecompressionBuffer, l + Size);
			SBUtils.__Global.SBMove(Buffer, 0, FDecompressionBuffer, l, Size);
			
			result = true;
			return result;
		}
		
		protected override void InitializeDecompression()
		{
			SBZlib.__Global.InitializeDecompression(ref FZlibCtx);
		}
		
		protected override byte[] DecompressNextChunk(byte[] Buffer, int StartIndex, int Size)
		{
			byte[] result = default(byte[]);
			byte[] Input = Buffer;
			// A copy is made only for a non-zero offset; at offset 0 the caller's array is used
			// directly, with Size bounding the input.
			if (StartIndex > 0)
				Input = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
			// Cleared before each call, so the result holds only this chunk's output.
			SBUtils.__Global.SetLength(ref FDecompressionBuffer, 0);
			SBZlib.__Global.DecompressEx(ref FZlibCtx, Input, (uint)Size, new TSBZLibOutputFunc(DecomprFunc), null);
            result = SBUtils.__Global.CloneArray(FDecompressionBuffer);
            return result;
		}
		
		protected override byte[] FinalizeDecompression()
		{
			byte[] result = default(byte[]);
			SBZlib.__Global.FinalizeDecompressionEx(ref FZlibCtx);
			// Returns empty, so FinalizeOutput only calls FinalizeDecompressionEx and writes
			// nothing more.
			result = SBUtils.__Global.EmptyArray();
			return result;
		}


		public TElZlibDecompressingStream(Stream DestStream, bool ReleaseDestStream = false) : base(DestStream, ReleaseDestStream)
		{
		}
	}
}
