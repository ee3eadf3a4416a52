namespace SBSHA2
{
	public partial class __Global
	{
		static uint Ror(uint X, int N)
		{
			return (X >> N) | (X << (32 - N));
		}

		static ulong Ror64(ulong X, int N)
		{
			return (X >> N) | (X << (64 - N));
		}

		static uint Swap32(uint X)
		{
			return (X >> 24) | ((X >> 8) & 0xFF00) | ((X << 8) & 0xFF0000) | (X << 24);
		}

		static ulong Swap64(ulong X)
		{
			return ((ulong)Swap32((uint)X) << 32) | Swap32((uint)(X >> 32));
		}

		/// <summary>
		/// Compresses one 64-byte block at StartIndex; W is the caller's schedule array.
		/// </summary>
		public static void BlockSHA256(byte[] Chunk, int StartIndex, ref TSHA256Context Context, ref uint[] W)
		{
			if (W == null || W.Length < 64)
				W = new uint[64];
			for (int i = 0; i < 16; i++)
				W[i] = ((uint)Chunk[StartIndex + 4 * i] << 24) | ((uint)Chunk[StartIndex + 4 * i + 1] << 16) | ((uint)Chunk[StartIndex + 4 * i + 2] << 8) | Chunk[StartIndex + 4 * i + 3];
			for (int i = 16; i < 64; i++)
			{
				uint s0 = Ror(W[i - 15], 7) ^ Ror(W[i - 15], 18) ^ (W[i - 15] >> 3);
				uint s1 = Ror(W[i - 2], 17) ^ Ror(W[i - 2], 19) ^ (W[i - 2] >> 10);
				W[i] = W[i - 16] + s0 + W[i - 7] + s1;
			}
			uint a = Context.A, b = Context.B, c = Context.C, d = Context.D, e = Context.E, f = Context.F, g = Context.G, h = Context.H;
			for (int i = 0; i < 64; i++)
			{
				uint t1 = h + (Ror(e, 6) ^ Ror(e, 11) ^ Ror(e, 25)) + ((e & f) ^ (~e & g)) + SHA256K[i] + W[i];
				uint t2 = (Ror(a, 2) ^ Ror(a, 13) ^ Ror(a, 22)) + ((a & b) ^ (a & c) ^ (b & c));
				h = g; g = f; f = e; e = d + t1; d = c; c = b; b = a; a = t1 + t2;
			}
			Context.A += a; Context.B += b; Context.C += c; Context.D += d;
			Context.E += e; Context.F += f; Context.G += g; Context.H += h;
		}

		public static void BlockSHA512(byte[] Chunk, int StartIndex, ref TSHA512Context Context, ref ulong[] W)
		{
			if (W == null || W.Length < 80)
				W = new ulong[80];
			for (int i = 0; i < 16; i++)
			{
				ulong v = 0;
				for (int j = 0; j < 8; j++)
					v = (v << 8) | Chunk[StartIndex + 8 * i + j];
				W[i] = v;
			}
			for (int i = 16; i < 80; i++)
			{
				ulong s0 = Ror64(W[i - 15], 1) ^ Ror64(W[i - 15], 8) ^ (W[i - 15] >> 7);
				ulong s1 = Ror64(W[i - 2], 19) ^ Ror64(W[i - 2], 61) ^ (W[i - 2] >> 6);
				W[i] = W[i - 16] + s0 + W[i - 7] + s1;
			}
			ulong a = Context.A, b = Context.B, c = Context.C, d = Context.D, e = Context.E, f = Context.F, g = Context.G, h = Context.H;
			for (int i = 0; i < 80; i++)
			{
				ulong t1 = h + (Ror64(e, 14) ^ Ror64(e, 18) ^ Ror64(e, 41)) + ((e & f) ^ (~e & g)) + SHA512K[i] + W[i];
				ulong t2 = (Ror64(a, 28) ^ Ror64(a, 34) ^ Ror64(a, 39)) + ((a & b) ^ (a & c) ^ (b & c));
				h = g; g = f; f = e; e = d + t1; d = c; c = b; b = a; a = t1 + t2;
			}
			Context.A += a; Context.B += b; Context.C += c; Context.D += d;
			Context.E += e; Context.F += f; Context.G += g; Context.H += h;
		}

		/// <summary>
		/// Pads and finishes; digest words are stored so that their little-endian bytes give the
		/// hash value in order.
		/// </summary>
		public static SBTypes.TMessageDigest256 FinalizeSHA256(ref TSHA256Context Context)
		{
			long bits = Context.Size * 8;
			byte[] tail = new byte[Context.BufSize < 56 ? 64 : 128];
			System.Array.Copy(Context.Buffer, 0, tail, 0, (int)Context.BufSize);
			tail[Context.BufSize] = 0x80;
			for (int i = 0; i < 8; i++)
				tail[tail.Length - 1 - i] = (byte)(bits >> (8 * i));
			uint[] W = new uint[64];
			for (int off = 0; off < tail.Length; off += 64)
				BlockSHA256(tail, off, ref Context, ref W);
			SBTypes.TMessageDigest256 result;
			result.A1 = Swap32(Context.A);
			result.B1 = Swap32(Context.B);
			result.C1 = Swap32(Context.C);
			result.D1 = Swap32(Context.D);
			result.A2 = Swap32(Context.E);
			result.B2 = Swap32(Context.F);
			result.C2 = Swap32(Context.G);
			result.D2 = Swap32(Context.H);
			return result;
		}

		public static SBTypes.TMessageDigest512 FinalizeSHA512(ref TSHA512Context Context)
		{
			long bits = Context.Size * 8;
			byte[] tail = new byte[Context.BufSize < 112 ? 128 : 256];
			System.Array.Copy(Context.Buffer, 0, tail, 0, (int)Context.BufSize);
			tail[Context.BufSize] = 0x80;
			for (int i = 0; i < 8; i++)
				tail[tail.Length - 1 - i] = (byte)(bits >> (8 * i));
			ulong[] W = new ulong[80];
			for (int off = 0; off < tail.Length; off += 128)
				BlockSHA512(tail, off, ref Context, ref W);
			SBTypes.TMessageDigest512 result;
			result.A1 = (long)Swap64(Context.A);
			result.B1 = (long)Swap64(Context.B);
			result.C1 = (long)Swap64(Context.C);
			result.D1 = (long)Swap64(Context.D);
			result.A2 = (long)Swap64(Context.E);
			result.B2 = (long)Swap64(Context.F);
			result.C2 = (long)Swap64(Context.G);
			result.D2 = (long)Swap64(Context.H);
			return result;
		}
	}
}
