using System;

namespace SBRC2
{
	/// <summary>
	/// RC2 (RFC 2268) with the effective key length equal to the key length. Blocks arrive as two
	/// big-endian words and are processed as RC2's four little-endian 16-bit words.
	/// </summary>
	public class __Global
	{
		static readonly byte[] PiTable = Convert.FromHexString(
			"d978f9c419ddb5ed28e9fd794aa0d89dc67e37832b76538e624c6488448bfba2179a59f587b34f1361456d8d09817d32bd8f40eb86b77b0bf09521225c6b4e82" +
			"54d66593ce60b21c7356c014a78cf1dc1275ca1f3bbee4d1423dd430a33cb6266fbf0eda4669075727f21d9bbc944303f811c7f690ef3ee706c3d52fc8661ed7" +
			"08e8eade8052eef784aa72ac354d6a2a961ad2715a1549744b9fd05e0418a4ecc2e0416e0f51cbcc2491af50a1f47039997c3a8523b8b47afc02365b25559731" +
			"2d5dfa98e38a92ae05df2910676cbac9d300e6cfe19ea82c6316013f58e289a90d38341bab33ffb0bb480c5fb9b1cd2ec5f3db47e5a59c770aa62068fe7fc1ad");

		public static void ExpandKey(byte[] Key, out ushort[] ExpandedKey)
		{
			int t = Key.Length;
			int t1 = 8 * t;
			int t8 = (t1 + 7) / 8;
			int tm = 0xFF % (1 << (8 + t1 - 8 * t8));
			byte[] l = new byte[128];
			Array.Copy(Key, l, t);
			for (int i = t; i < 128; i++)
				l[i] = PiTable[(l[i - 1] + l[i - t]) & 0xFF];
			l[128 - t8] = PiTable[l[128 - t8] & tm];
			for (int i = 127 - t8; i >= 0; i--)
				l[i] = PiTable[l[i + 1] ^ l[i + t8]];
			ExpandedKey = new ushort[64];
			for (int i = 0; i < 64; i++)
				ExpandedKey[i] = (ushort)(l[2 * i] | (l[2 * i + 1] << 8));
		}

		static void Split(uint B0, uint B1, ushort[] R)
		{
			R[0] = (ushort)(((B0 >> 24) & 0xFF) | (((B0 >> 16) & 0xFF) << 8));
			R[1] = (ushort)(((B0 >> 8) & 0xFF) | ((B0 & 0xFF) << 8));
			R[2] = (ushort)(((B1 >> 24) & 0xFF) | (((B1 >> 16) & 0xFF) << 8));
			R[3] = (ushort)(((B1 >> 8) & 0xFF) | ((B1 & 0xFF) << 8));
		}

		static void Join(ushort[] R, out uint B0, out uint B1)
		{
			B0 = ((uint)(R[0] & 0xFF) << 24) | ((uint)(R[0] >> 8) << 16) | ((uint)(R[1] & 0xFF) << 8) | (uint)(R[1] >> 8);
			B1 = ((uint)(R[2] & 0xFF) << 24) | ((uint)(R[2] >> 8) << 16) | ((uint)(R[3] & 0xFF) << 8) | (uint)(R[3] >> 8);
		}

		static readonly int[] S = { 1, 2, 3, 5 };

		public static void Encrypt(ref uint B0, ref uint B1, ushort[] K)
		{
			ushort[] r = new ushort[4];
			Split(B0, B1, r);
			int j = 0;
			for (int round = 0; round < 16; round++)
			{
				for (int i = 0; i < 4; i++)
				{
					int v = r[i] + K[j++] + (r[(i + 3) & 3] & r[(i + 2) & 3]) + (~r[(i + 3) & 3] & r[(i + 1) & 3]);
					v &= 0xFFFF;
					r[i] = (ushort)((v << S[i]) | (v >> (16 - S[i])));
				}
				if (round == 4 || round == 10)
					for (int i = 0; i < 4; i++)
						r[i] = (ushort)(r[i] + K[r[(i + 3) & 3] & 63]);
			}
			Join(r, out B0, out B1);
		}

		public static void Decrypt(ref uint B0, ref uint B1, ushort[] K)
		{
			ushort[] r = new ushort[4];
			Split(B0, B1, r);
			int j = 63;
			for (int round = 15; round >= 0; round--)
			{
				for (int i = 3; i >= 0; i--)
				{
					int v = r[i];
					v = ((v >> S[i]) | (v << (16 - S[i]))) & 0xFFFF;
					v = v - K[j--] - (r[(i + 3) & 3] & r[(i + 2) & 3]) - (~r[(i + 3) & 3] & r[(i + 1) & 3]);
					r[i] = (ushort)v;
				}
				if (round == 5 || round == 11)
					for (int i = 3; i >= 0; i--)
						r[i] = (ushort)(r[i] - K[r[(i + 3) & 3] & 63]);
			}
			Join(r, out B0, out B1);
		}
	}
}
