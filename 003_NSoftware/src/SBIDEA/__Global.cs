using System;

namespace SBIDEA
{
	/// <summary>
	/// IDEA (Lai and Massey): 64-bit block, 128-bit key, 8.5 rounds over 16-bit words. The
	/// encryption schedule is the 128-bit key rotated left by 25 bits after every 8 subkeys;
	/// decryption runs the same round function over the schedule from ExpandKeyForDecryption.
	/// </summary>
	public partial class __Global
	{
		/// <summary>
		/// Builds the 52-word encryption schedule from a 16-byte key (words read big-endian).
		/// </summary>
		public static void ExpandKeyForEncryption(byte[] Key, ref ushort[] CipherKey)
		{
			if ((CipherKey == null) || (CipherKey.Length != TIDEAExpandedKeyLength))
				CipherKey = new ushort[TIDEAExpandedKeyLength];
			for (int i = 0; i < 8; i++)
				CipherKey[i] = (ushort)((Key[2 * i] << 8) | Key[2 * i + 1]);
			// Each further word is taken from the two words 25 bits further on in the rotated key.
			for (int i = 8; i < TIDEAExpandedKeyLength; i++)
			{
				int b = i & ~7;
				int j = i & 7;
				ushort a1 = CipherKey[b - 8 + ((j + 1) & 7)];
				ushort a2 = CipherKey[b - 8 + ((j + 2) & 7)];
				CipherKey[i] = (ushort)((a1 << 9) | (a2 >> 7));
			}
		}

		/// <summary>
		/// Multiplication mod 65537 where the word 0 stands for 65536.
		/// </summary>
		static ushort Mul(ushort A, ushort B)
		{
			if (A == 0)
				return (ushort)(65537 - B);
			if (B == 0)
				return (ushort)(65537 - A);
			uint P = (uint)A * B;
			uint Lo = P & 0xFFFF;
			uint Hi = P >> 16;
			return (ushort)(Lo - Hi + (Lo < Hi ? 1u : 0u));
		}

		/// <summary>
		/// Runs one block (two big-endian 32-bit words) through the 8 rounds and the output
		/// transformation with the given 52-word schedule; with the decryption schedule this decrypts.
		/// </summary>
		public static void Encrypt(ref uint B0, ref uint B1, ushort[] Key)
		{
			ushort X1 = (ushort)(B0 >> 16), X2 = (ushort)B0, X3 = (ushort)(B1 >> 16), X4 = (ushort)B1;
			int k = 0;
			for (int r = 0; r < 8; r++)
			{
				X1 = Mul(X1, Key[k]);
				X2 = (ushort)(X2 + Key[k + 1]);
				X3 = (ushort)(X3 + Key[k + 2]);
				X4 = Mul(X4, Key[k + 3]);
				ushort T0 = Mul((ushort)(X1 ^ X3), Key[k + 4]);
				ushort T1 = Mul((ushort)(T0 + (X2 ^ X4)), Key[k + 5]);
				T0 = (ushort)(T0 + T1);
				X1 ^= T1;
				X4 ^= T0;
				ushort S = (ushort)(X2 ^ T0);
				X2 = (ushort)(X3 ^ T1);
				X3 = S;
				k += 6;
			}
			ushort Y1 = Mul(X1, Key[48]);
			ushort Y2 = (ushort)(X3 + Key[49]);
			ushort Y3 = (ushort)(X2 + Key[50]);
			ushort Y4 = Mul(X4, Key[51]);
			B0 = ((uint)Y1 << 16) | Y2;
			B1 = ((uint)Y3 << 16) | Y4;
		}
	}
}
