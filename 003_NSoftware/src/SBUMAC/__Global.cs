using System;

namespace SBUMAC
{
	/// <summary>
	/// NH state: key bytes (one 1024-byte window plus 16 bytes per extra stream), a 64-byte
	/// buffer and one 64-bit accumulator per stream.
	/// </summary>
	public struct TNHContext
	{
		public byte[] NH_Key;
		public byte[] Data;
		public int Next_Data_Empty;
		public int Bytes_Hashed;
		public ulong[] State;
	}

	/// <summary>
	/// UHASH state (RFC 4418): the NH layer, the POLY keys and accumulators and the inner-product
	/// keys and output masks (IP_Trans, four big-endian bytes per stream).
	/// </summary>
	public struct TUHASHContext
	{
		public TNHContext Hash;
		public ulong[] Poly_Key_8;
		public ulong[] Poly_Accum;
		public ulong[] IP_Keys;
		public byte[] IP_Trans;
		public long Msg_Len;

		public void Release()
		{
			if (Hash.NH_Key != null) Array.Clear(Hash.NH_Key, 0, Hash.NH_Key.Length);
			if (Poly_Key_8 != null) Array.Clear(Poly_Key_8, 0, Poly_Key_8.Length);
			if (IP_Keys != null) Array.Clear(IP_Keys, 0, IP_Keys.Length);
			Hash.NH_Key = null;
			Poly_Key_8 = null;
			IP_Keys = null;
		}
	}

	/// <summary>
	/// Pad derivation state: the AES key K' and the last nonce with its enciphered block.
	/// </summary>
	public struct TPDFContext
	{
		public byte[] Cache;
		public byte[] Nonce;
		public uint[] PRF_Key;
	}

	/// <summary>
	/// UMAC (RFC 4418) building blocks over AES-128: KDF, PDF, NH, POLY (64-bit) and the
	/// inner-product layer. NH results are passed as 8 big-endian bytes per stream.
	/// </summary>
	public class __Global
	{
		const ulong P64 = 0xFFFFFFFFFFFFFFC5UL;
		const ulong P36 = 0x0000000FFFFFFFFBUL;
		const ulong M36 = 0x0000000FFFFFFFFFUL;

		static void AES(byte[] In, byte[] Out, uint[] Key)
		{
			uint b0 = BE32(In, 0), b1 = BE32(In, 4), b2 = BE32(In, 8), b3 = BE32(In, 12);
			SBAES.__Global.Encrypt128(ref b0, ref b1, ref b2, ref b3, Key);
			Put32(Out, 0, b0); Put32(Out, 4, b1); Put32(Out, 8, b2); Put32(Out, 12, b3);
		}

		static uint BE32(byte[] B, int I)
		{
			return ((uint)B[I] << 24) | ((uint)B[I + 1] << 16) | ((uint)B[I + 2] << 8) | B[I + 3];
		}

		static ulong BE64(byte[] B, int I)
		{
			return ((ulong)BE32(B, I) << 32) | BE32(B, I + 4);
		}

		static void Put32(byte[] B, int I, uint V)
		{
			B[I] = (byte)(V >> 24); B[I + 1] = (byte)(V >> 16); B[I + 2] = (byte)(V >> 8); B[I + 3] = (byte)V;
		}

		static void Put64(byte[] B, int I, ulong V)
		{
			Put32(B, I, (uint)(V >> 32));
			Put32(B, I + 4, (uint)V);
		}

		/// <summary>
		/// KDF(K, index, n): AES of the blocks with byte 7 = index and byte 15 = 1, 2, ...
		/// </summary>
		internal static byte[] KDF(uint[] Key, byte Index, int Count)
		{
			byte[] result = new byte[Count];
			byte[] inb = new byte[16], outb = new byte[16];
			inb[7] = Index;
			for (int pos = 0, i = 1; pos < Count; pos += 16, i++)
			{
				inb[15] = (byte)i;
				AES(inb, outb, Key);
				Array.Copy(outb, 0, result, pos, Math.Min(16, Count - pos));
			}
			return result;
		}

		public static void Clear_Array(ref byte[] A)
		{
			if (A != null) Array.Clear(A, 0, A.Length);
		}

		public static void Clear_Array(ref byte[] A, int Start, int Count)
		{
			Array.Clear(A, Start, Count);
		}

		public static void Copy_Array(ref byte[] Dest, byte[] Source)
		{
			Dest = Source == null ? null : (byte[])Source.Clone();
		}

		public static void Copy_Array(ref ulong[] Dest, ulong[] Source)
		{
			Dest = Source == null ? null : (ulong[])Source.Clone();
		}

		public static void Copy_Array(ref byte[] Dest, int DestIndex, byte[] Source, int SourceIndex, int Count)
		{
			Array.Copy(Source, SourceIndex, Dest, DestIndex, Count);
		}

		public static void PDF_Init(ref TPDFContext Ctx, uint[] PRFKey)
		{
			byte[] k = KDF(PRFKey, 0, 16);
			SBAES.__Global.ExpandKeyForEncryption128(k, out Ctx.PRF_Key);
			Array.Clear(Ctx.Nonce, 0, 16);
			AES(Ctx.Nonce, Ctx.Cache, Ctx.PRF_Key);
		}

		/// <summary>
		/// XORs the pad for Nonce into the first OutputLen bytes of Tag.
		/// </summary>
		public static void PDF_gen_XOR(ref TPDFContext Ctx, byte[] Nonce, ref byte[] Tag, int OutputLen)
		{
			byte[] n = new byte[16];
			int len = Math.Min(16, Nonce != null ? Nonce.Length : 0);
			if (len > 0) Array.Copy(Nonce, n, len);
			int index = 0;
			if ((OutputLen == 4 || OutputLen == 8) && len > 0)
			{
				index = n[len - 1] % (16 / OutputLen);
				n[len - 1] ^= (byte)index;
			}
			if (!n.AsSpan().SequenceEqual(Ctx.Nonce))
			{
				Array.Copy(n, Ctx.Nonce, 16);
				AES(Ctx.Nonce, Ctx.Cache, Ctx.PRF_Key);
			}
			for (int i = 0; i < OutputLen; i++)
				Tag[i] ^= Ctx.Cache[index * OutputLen + i];
		}

		static void NH_Aux(TNHContext Hc, int KeyOffset, byte[] Buf, int Start, int Count, ulong[] State)
		{
			for (int s = 0; s < State.Length; s++)
			{
				ulong h = State[s];
				int k = KeyOffset + 16 * s;
				for (int off = 0; off < Count; off += 32, k += 32)
				{
					for (int j = 0; j < 4; j++)
					{
						uint m0 = BitConverter.ToUInt32(Buf, Start + off + 4 * j), m4 = BitConverter.ToUInt32(Buf, Start + off + 4 * j + 16);
						uint k0 = BE32(Hc.NH_Key, k + 4 * j), k4 = BE32(Hc.NH_Key, k + 4 * j + 16);
						h += (ulong)(uint)(m0 + k0) * (uint)(m4 + k4);
					}
				}
				State[s] = h;
			}
		}

		public static void NH_Reset(ref TNHContext Hc)
		{
			Hc.Bytes_Hashed = 0;
			Hc.Next_Data_Empty = 0;
			Array.Clear(Hc.State, 0, Hc.State.Length);
		}

		public static void NH_Update(ref TNHContext Hc, byte[] Buf, uint Start, uint Count, uint OutputLen)
		{
			int start = (int)Start, n = (int)Count;
			int j = Hc.Next_Data_Empty;
			if (j + n >= 64)
			{
				if (j > 0)
				{
					int i = 64 - j;
					Array.Copy(Buf, start, Hc.Data, j, i);
					NH_Aux(Hc, Hc.Bytes_Hashed, Hc.Data, 0, 64, Hc.State);
					n -= i;
					start += i;
					Hc.Bytes_Hashed += 64;
				}
				if (n >= 64)
				{
					int i = n & ~63;
					NH_Aux(Hc, Hc.Bytes_Hashed, Buf, start, i, Hc.State);
					n -= i;
					start += i;
					Hc.Bytes_Hashed += i;
				}
				j = 0;
			}
			Array.Copy(Buf, start, Hc.Data, j, n);
			Hc.Next_Data_Empty = j + n;
		}

		public static void NH_Final(ref TNHContext Hc, ref byte[] Result, int OutputLen)
		{
			if (Hc.Next_Data_Empty != 0)
			{
				int nhLen = (Hc.Next_Data_Empty + 31) & ~31;
				Array.Clear(Hc.Data, Hc.Next_Data_Empty, nhLen - Hc.Next_Data_Empty);
				NH_Aux(Hc, Hc.Bytes_Hashed, Hc.Data, 0, nhLen, Hc.State);
				Hc.Bytes_Hashed += Hc.Next_Data_Empty;
			}
			else if (Hc.Bytes_Hashed == 0)
			{
				Array.Clear(Hc.Data, 0, 32);
				NH_Aux(Hc, 0, Hc.Data, 0, 32, Hc.State);
			}
			ulong nbits = (ulong)Hc.Bytes_Hashed << 3;
			for (int s = 0; s < Hc.State.Length; s++)
				Put64(Result, 8 * s, Hc.State[s] + nbits);
			NH_Reset(ref Hc);
		}

		/// <summary>
		/// NH of one whole (already padded) chunk, independent of the running state.
		/// </summary>
		public static void NH(ref TNHContext Hc, byte[] Buf, uint Start, uint PaddedLen, uint UnpaddedLen, ref byte[] Result, int OutputLen)
		{
			ulong[] state = new ulong[Hc.State.Length];
			for (int s = 0; s < state.Length; s++)
				state[s] = (ulong)UnpaddedLen << 3;
			NH_Aux(Hc, 0, Buf, (int)Start, (int)PaddedLen, state);
			for (int s = 0; s < state.Length; s++)
				Put64(Result, 8 * s, state[s]);
		}

		static ulong Poly64(ulong Cur, ulong Key, ulong Data)
		{
			UInt128 t = (UInt128)Cur * Key + Data;
			return (ulong)(t % P64);
		}

		public static void Poly_Hash(ref TUHASHContext Hc, ref byte[] Data, int Streams)
		{
			for (int i = 0; i < Streams; i++)
			{
				ulong d = BE64(Data, 8 * i);
				if ((uint)(d >> 32) == 0xFFFFFFFFu)
				{
					Hc.Poly_Accum[i] = Poly64(Hc.Poly_Accum[i], Hc.Poly_Key_8[i], P64 - 1);
					Hc.Poly_Accum[i] = Poly64(Hc.Poly_Accum[i], Hc.Poly_Key_8[i], d - 59);
				}
				else
					Hc.Poly_Accum[i] = Poly64(Hc.Poly_Accum[i], Hc.Poly_Key_8[i], d);
			}
		}

		static ulong IP_Aux(ulong[] Keys, int K, ulong Data)
		{
			ulong t = 0;
			t += Keys[K] * (ushort)(Data >> 48);
			t += Keys[K + 1] * (ushort)(Data >> 32);
			t += Keys[K + 2] * (ushort)(Data >> 16);
			t += Keys[K + 3] * (ushort)Data;
			return t;
		}

		static uint IP_Reduce_P36(ulong T)
		{
			ulong ret = (T & M36) + 5 * (T >> 36);
			if (ret >= P36)
				ret -= P36;
			return (uint)ret;
		}

		public static void IP_Long(ref TUHASHContext Hc, ref byte[] Tag, int Streams)
		{
			for (int i = 0; i < Streams; i++)
			{
				if (Hc.Poly_Accum[i] >= P64)
					Hc.Poly_Accum[i] -= P64;
				ulong t = IP_Aux(Hc.IP_Keys, 4 * i, Hc.Poly_Accum[i]);
				Put32(Tag, 4 * i, IP_Reduce_P36(t) ^ BE32(Hc.IP_Trans, 4 * i));
			}
		}

		public static void IP_Short(ref TUHASHContext Hc, byte[] NHResult, ref byte[] Tag, int OutputLen)
		{
			for (int i = 0; i < OutputLen / 4; i++)
			{
				ulong t = IP_Aux(Hc.IP_Keys, 4 * i, BE64(NHResult, 8 * i));
				Put32(Tag, 4 * i, IP_Reduce_P36(t) ^ BE32(Hc.IP_Trans, 4 * i));
			}
		}
	}
}
