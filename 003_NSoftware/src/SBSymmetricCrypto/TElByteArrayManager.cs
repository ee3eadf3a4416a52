using System;
using SBBaseClasses;

namespace SBSymmetricCrypto
{
	/// <summary>
	/// Hands out the byte arrays the TLS layer works in and takes them back. Arrays given back
	/// are wiped before they are dropped, as they may hold key material or plaintext.
	/// </summary>
	public class TElByteArrayManager : TSBDisposableBase
	{
		public TElByteArrayManager() : base()
		{
		}

		public byte[] GetArray(int Size)
		{
			return new byte[Size < 0 ? 0 : Size];
		}

		/// <summary>Wipes the array and leaves the caller's reference null.</summary>
		public void ReleaseArray(ref byte[] Arr)
		{
			if (Arr != null)
				Array.Clear(Arr, 0, Arr.Length);
			Arr = null;
		}

		/// <summary>
		/// Gives Arr the new size, keeping the common part; the old array is wiped when replaced.
		/// </summary>
		public void ResizeArray(ref byte[] Arr, int NewSize)
		{
			if (NewSize < 0)
				NewSize = 0;
			if (Arr != null && Arr.Length == NewSize)
				return;
			byte[] result = new byte[NewSize];
			if (Arr != null)
			{
				Array.Copy(Arr, result, Math.Min(Arr.Length, NewSize));
				Array.Clear(Arr, 0, Arr.Length);
			}
			Arr = result;
		}
	}
}
