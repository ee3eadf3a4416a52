namespace SBRabbit
{
	/// <summary>
	/// One Rabbit state (RFC 4503): state words X, counters C and the counter carry. K is kept
	/// with them in the context's layout and not used by the cipher.
	/// </summary>
	public struct Rabbit_Instance
	{
		public uint[] X;
		public uint[] C;
		public uint[] K;
		public uint Carry;
	}

	/// <summary>
	/// The Rabbit stream cipher (RFC 4503): key setup into the master state, IV setup from it into
	/// the working state, and keystream XOR in 16-byte blocks.
	/// </summary>
	public class __Global
	{
		static readonly uint[] A = { 0x4D34D34D, 0xD34D34D3, 0x34D34D34, 0x4D34D34D, 0xD34D34D3, 0x34D34D34, 0x4D34D34D, 0xD34D34D3 };

		static uint Rol(uint X, int N)
		{
			return (X << N) | (X >> (32 - N));
		}

		static uint G(uint U, uint V)
		{
			uint x = U + V;
			ulong sq = (ulong)x * x;
			return (uint)(sq >> 32) ^ (uint)sq;
		}

		static uint Le32(byte[] B, int I)
		{
			return (uint)(B[I] | B[I + 1] << 8 | B[I + 2] << 16 | B[I + 3] << 24);
		}

		static void Alloc(ref Rabbit_Instance S)
		{
			if (S.X == null) S.X = new uint[8];
			if (S.C == null) S.C = new uint[8];
			if (S.K == null) S.K = new uint[8];
		}

		static void NextState(ref Rabbit_Instance S)
		{
			uint carry = S.Carry;
			for (int j = 0; j < 8; j++)
			{
				ulong t = (ulong)S.C[j] + A[j] + carry;
				S.C[j] = (uint)t;
				carry = (uint)(t >> 32);
			}
			S.Carry = carry;
			uint[] g = new uint[8];
			for (int j = 0; j < 8; j++)
				g[j] = G(S.X[j], S.C[j]);
			S.X[0] = g[0] + Rol(g[7], 16) + Rol(g[6], 16);
			S.X[1] = g[1] + Rol(g[0], 8) + g[7];
			S.X[2] = g[2] + Rol(g[1], 16) + Rol(g[0], 16);
			S.X[3] = g[3] + Rol(g[2], 8) + g[1];
			S.X[4] = g[4] + Rol(g[3], 16) + Rol(g[2], 16);
			S.X[5] = g[5] + Rol(g[4], 8) + g[3];
			S.X[6] = g[6] + Rol(g[5], 16) + Rol(g[4], 16);
			S.X[7] = g[7] + Rol(g[6], 8) + g[5];
		}

		static void Copy(Rabbit_Instance From, ref Rabbit_Instance To)
		{
			Alloc(ref To);
			System.Array.Copy(From.X, To.X, 8);
			System.Array.Copy(From.C, To.C, 8);
			System.Array.Copy(From.K, To.K, 8);
			To.Carry = From.Carry;
		}

		/// <summary>
		/// Key setup from a 16-byte key; the keyed state goes to both the master and the working
		/// state.
		/// </summary>
		public static void Rabbit_Init(ref Rabbit_Context Context, byte[] Key)
		{
			if (Key == null || Key.Length < 16)
				throw new System.ArgumentException("Rabbit key must be 16 bytes");
			Alloc(ref Context.Rabbit_Master);
			Rabbit_Instance m = Context.Rabbit_Master;
			uint k0 = Le32(Key, 0), k1 = Le32(Key, 4), k2 = Le32(Key, 8), k3 = Le32(Key, 12);
			m.K[0] = k0; m.K[1] = k1; m.K[2] = k2; m.K[3] = k3;
			m.X[0] = k0; m.X[2] = k1; m.X[4] = k2; m.X[6] = k3;
			m.X[1] = (k3 << 16) | (k2 >> 16);
			m.X[3] = (k0 << 16) | (k3 >> 16);
			m.X[5] = (k1 << 16) | (k0 >> 16);
			m.X[7] = (k2 << 16) | (k1 >> 16);
			m.C[0] = Rol(k2, 16); m.C[2] = Rol(k3, 16); m.C[4] = Rol(k0, 16); m.C[6] = Rol(k1, 16);
			m.C[1] = (k0 & 0xFFFF0000) | (k1 & 0xFFFF);
			m.C[3] = (k1 & 0xFFFF0000) | (k2 & 0xFFFF);
			m.C[5] = (k2 & 0xFFFF0000) | (k3 & 0xFFFF);
			m.C[7] = (k3 & 0xFFFF0000) | (k0 & 0xFFFF);
			m.Carry = 0;
			for (int i = 0; i < 4; i++)
				NextState(ref m);
			for (int j = 0; j < 8; j++)
				m.C[j] ^= m.X[(j + 4) & 7];
			Context.Rabbit_Master = m;
			Copy(m, ref Context.Rabbit);
		}

		/// <summary>
		/// IV setup: the working state restarts from the master state with the 8-byte IV (the
		/// first 8 bytes of a longer one) folded into the counters.
		/// </summary>
		public static void Rabbit_IVInit(ref Rabbit_Context Context, byte[] IV)
		{
			if (IV == null || IV.Length < 8)
				throw new System.ArgumentException("Rabbit IV must be 8 bytes");
			Copy(Context.Rabbit_Master, ref Context.Rabbit);
			Rabbit_Instance s = Context.Rabbit;
			uint i0 = Le32(IV, 0), i2 = Le32(IV, 4);
			uint i1 = (i0 >> 16) | (i2 & 0xFFFF0000), i3 = (i2 << 16) | (i0 & 0x0000FFFF);
			s.C[0] ^= i0; s.C[1] ^= i1; s.C[2] ^= i2; s.C[3] ^= i3;
			s.C[4] ^= i0; s.C[5] ^= i1; s.C[6] ^= i2; s.C[7] ^= i3;
			for (int i = 0; i < 4; i++)
				NextState(ref s);
			Context.Rabbit = s;
		}

		/// <summary>
		/// XORs Src with the keystream into Dest (sized to Src); the length is processed in
		/// 16-byte steps, a short last step using part of one keystream block.
		/// </summary>
		public static void Rabbit_Cipher(ref Rabbit_Context Context, byte[] Src, ref byte[] Dest)
		{
			int len = Src == null ? 0 : Src.Length;
			if (Dest == null || Dest.Length < len)
				Dest = new byte[len];
			Rabbit_Instance s = Context.Rabbit;
			byte[] ks = new byte[16];
			for (int off = 0; off < len; off += 16)
			{
				NextState(ref s);
				uint[] w = {
					s.X[0] ^ (s.X[5] >> 16) ^ (s.X[3] << 16),
					s.X[2] ^ (s.X[7] >> 16) ^ (s.X[5] << 16),
					s.X[4] ^ (s.X[1] >> 16) ^ (s.X[7] << 16),
					s.X[6] ^ (s.X[3] >> 16) ^ (s.X[1] << 16) };
				for (int i = 0; i < 16; i++)
					ks[i] = (byte)(w[i >> 2] >> (8 * (i & 3)));
				for (int i = 0; i < 16 && off + i < len; i++)
					Dest[off + i] = (byte)(Src[off + i] ^ ks[i]);
			}
			Context.Rabbit = s;
		}
	}
}
