using System;

namespace SBUtils
{
	public partial class __Global
	{
		/// <summary>FreeAndNil for a reference of a declared class type (the object is freed and the reference cleared).</summary>
		public static void FreeAndNil<T>(ref T Obj) where T : class
		{
			object o = Obj;
			FreeAndNil(ref o);
			Obj = (T)o;
		}

		/// <summary>Reads a big-endian 16-bit value at Index (WebSocket close codes and frame lengths).</summary>
		public static ushort SwapUInt16(byte[] Buffer, uint Index)
		{
			if (Buffer == null || (long)Index + 2 > Buffer.Length)
				throw new SBBaseClasses.EZalreNoError(SArrayIndexOutOfBounds);
			return (ushort)((Buffer[Index] << 8) | Buffer[Index + 1]);
		}
	}
}
