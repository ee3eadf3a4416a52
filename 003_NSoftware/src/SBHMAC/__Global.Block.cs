namespace SBHMAC
{
	public partial class __Global
	{
		static uint Rol(uint X, int N)
		{
			return (X << N) | (X >> (32 - N));
		}

		/// <summary>
		/// The SHA-1 compression of one 64-byte block into the context registers.
		/// </summary>
		public static void BlockMACSHA1(byte[] Block, ref TMACSHA1Context Context)
		{
			uint[] w = new uint[80];
			for (int i = 0; i < 16; i++)
				w[i] = ((uint)Block[4 * i] << 24) | ((uint)Block[4 * i + 1] << 16) | ((uint)Block[4 * i + 2] << 8) | Block[4 * i + 3];
			for (int i = 16; i < 80; i++)
				w[i] = Rol(w[i - 3] ^ w[i - 8] ^ w[i - 14] ^ w[i - 16], 1);
			uint a = Context.A, b = Context.B, c = Context.C, d = Context.D, e = Context.E;
			for (int i = 0; i < 80; i++)
			{
				uint f, k;
				if (i < 20) { f = (b & c) | (~b & d); k = 0x5A827999; }
				else if (i < 40) { f = b ^ c ^ d; k = 0x6ED9EBA1; }
				else if (i < 60) { f = (b & c) | (b & d) | (c & d); k = 0x8F1BBCDC; }
				else { f = b ^ c ^ d; k = 0xCA62C1D6; }
				uint t = Rol(a, 5) + f + e + k + w[i];
				e = d; d = c; c = Rol(b, 30); b = a; a = t;
			}
			Context.A += a; Context.B += b; Context.C += c; Context.D += d; Context.E += e;
		}
	}
}
