using System;

namespace SBCryptoProvWin32
{
	public partial class __Global
	{
		/// <summary>
		/// A handle value as a property buffer holds it: Size bytes (4 or 8) in the machine's byte
		/// order, from Index.
		/// </summary>
		internal static IntPtr IntPtrFromBuffer(byte[] Buffer, int Index, int Size)
		{
			if ((Buffer == null) || (Size <= 0) || (Index + Size > Buffer.Length))
			{
				return IntPtr.Zero;
			}
			if (Size >= 8)
			{
				return (IntPtr)BitConverter.ToInt64(Buffer, Index);
			}
			if (Size >= 4)
			{
				return (IntPtr)BitConverter.ToInt32(Buffer, Index);
			}
			long Value = 0;
			for (int i = Size - 1; i >= 0; i--)
			{
				Value = (Value << 8) | Buffer[Index + i];
			}
			return (IntPtr)Value;
		}
	}
}
