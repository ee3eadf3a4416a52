using System;

namespace SBUtils
{
	public partial class __Global
	{
		/// <summary>Reads a big-endian 16-bit value at Index (WebSocket close codes and frame lengths).</summary>
		public static ushort SwapUInt16(byte[] Buffer, uint Index)
		{
			if (Buffer == null || (long)Index + 2 > Buffer.Length)
				throw new SBBaseClasses.EZalreNoError(SArrayIndexOutOfBounds);
			return (ushort)((Buffer[Index] << 8) | Buffer[Index + 1]);
		}
	}
}
