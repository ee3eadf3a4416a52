using System;
using System.Numerics;

namespace SBEdMath
{
	/// <summary>
	/// Field and scalar operations of the Edwards curves done on whole numbers: p448 = 2^448 -
	/// 2^224 - 1 held in 16 limbs of 28 bits, p25519 = 2^255 - 19 held in ten limbs of 26/25 bits,
	/// and the Ed25519 group order L. Results always come back fully reduced.
	/// </summary>
	public partial class __Global
	{
		static readonly BigInteger P448 = (BigInteger.One << 448) - (BigInteger.One << 224) - 1;
		static readonly BigInteger P25519 = (BigInteger.One << 255) - 19;
		static readonly BigInteger L25519 = (BigInteger.One << 252) + BigInteger.Parse("27742317777372353535851937790883648493");
		static readonly int[] Limb25519Pos = { 0, 26, 51, 77, 102, 128, 153, 179, 204, 230 };

		/// <summary>
		/// The Ed25519 constants the point formulas read: d, 2d, sqrt(-1), and the odd multiples
		/// B, 3B, ..., 15B of the base point in precomputed form (y+x, y-x, 2dxy); then the Ed448
		/// base points, sqrt(d - 1), the low words of the group order and the window adjustment.
		/// </summary>
		static __Global()
		{
			BigInteger d = D25519();
			Set(ref FE25519_D, d);
			Set(ref FE25519_D2, 2 * d);
			Set(ref FE25519_SQRTM1, BigInteger.ModPow(2, (P25519 - 1) / 4, P25519));
			BigInteger bx, by;
			BasePoint25519(d, out bx, out by);
			BigInteger b2x = bx, b2y = by;
			EdAdd(ref b2x, ref b2y, bx, by, d);
			GE25519_PRECOMP_TABLE2 = new TSBGroupElement25519_Precomp[8];
			BigInteger px = bx, py = by;
			for (int i = 0; i < 8; i++)
			{
				Set(ref GE25519_PRECOMP_TABLE2[i].YplusX, py + px);
				Set(ref GE25519_PRECOMP_TABLE2[i].YminusX, py - px);
				Set(ref GE25519_PRECOMP_TABLE2[i].xy2d, 2 * d * px * py);
				EdAdd(ref px, ref py, b2x, b2y, d);
			}

			// Ed448 (d = -39081): the RFC 8032 base point, the Goldilocks base point (odd x, y = 19),
			// sqrt(d - 1), and the low part of the group order L = 2^446 - low.
			Set(ref BASE_POINT448_X, BigInteger.Parse("224580040295924300187604334099896036246789641632564134246125461686950415467406032909029192869357953282578032075146446173674602635247710"));
			Set(ref BASE_POINT448_Y, BigInteger.Parse("298819210078481492676017930443930673437544040154080242095928241372331506189835876003536878655418784733982303233503462500531545062832660"));
			BigInteger gx = Sqrt448(Mod((1 - 19 * 19) * BigInteger.ModPow(1 + 39081 * 19 * 19, P448 - 2, P448), P448));
			Set(ref BASE_POINT448_GOLDILOCKS_X, gx.IsEven ? P448 - gx : gx);
			Set(ref FE448_D_SQRTM1, Sqrt448(P448 - 39082));
			BigInteger low = BigInteger.Parse("13818066809895115352007386748515426880336692474882178609894547503885");
			CURVE448_PRIME_ORDER_LOW = Words(low, 7);
			// The 5-bit window recoding needs 2^450 - 1 modulo L: the even one of it and it + L
			// first, the odd one second.
			BigInteger l448 = (BigInteger.One << 446) - low, adj = Mod((BigInteger.One << 450) - 1, l448);
			SCALARMUL448_FIXED_WINDOW_ADJUSTMENT = new uint[28];
			Array.Copy(Words(adj.IsEven ? adj : adj + l448, 14), 0, SCALARMUL448_FIXED_WINDOW_ADJUSTMENT, 0, 14);
			Array.Copy(Words(adj.IsEven ? adj + l448 : adj, 14), 0, SCALARMUL448_FIXED_WINDOW_ADJUSTMENT, 14, 14);
		}

		static BigInteger Sqrt448(BigInteger V)
		{
			return BigInteger.ModPow(V, (P448 + 1) / 4, P448);
		}

		static uint[] Words(BigInteger V, int Count)
		{
			uint[] w = new uint[Count];
			for (int i = 0; i < Count; i++)
				w[i] = (uint)((V >> (32 * i)) & uint.MaxValue);
			return w;
		}

		static void BasePoint25519(BigInteger d, out BigInteger bx, out BigInteger by)
		{
			by = Mod(4 * BigInteger.ModPow(5, P25519 - 2, P25519), P25519);
			BigInteger u = Mod(by * by - 1, P25519), v = Mod(d * by * by + 1, P25519);
			BigInteger x2 = Mod(u * BigInteger.ModPow(v, P25519 - 2, P25519), P25519);
			bx = BigInteger.ModPow(x2, (P25519 + 3) / 8, P25519);
			if (Mod(bx * bx - x2, P25519) != 0)
				bx = Mod(bx * BigInteger.ModPow(2, (P25519 - 1) / 4, P25519), P25519);
			if (!bx.IsEven)
				bx = P25519 - bx;
		}

		static uint[] Limbs(TSBFieldElement448 F)
		{
			return new uint[] { F.L0, F.L1, F.L2, F.L3, F.L4, F.L5, F.L6, F.L7, F.L8, F.L9, F.L10, F.L11, F.L12, F.L13, F.L14, F.L15 };
		}

		static BigInteger Big(TSBFieldElement448 F)
		{
			uint[] l = Limbs(F);
			BigInteger v = BigInteger.Zero;
			for (int i = 15; i >= 0; i--)
				v = (v << 28) + l[i];
			return Mod(v, P448);
		}

		static BigInteger Mod(BigInteger V, BigInteger P)
		{
			BigInteger r = V % P;
			return r.Sign < 0 ? r + P : r;
		}

		static void Set(ref TSBFieldElement448 H, BigInteger V)
		{
			V = Mod(V, P448);
			uint[] l = new uint[16];
			for (int i = 0; i < 16; i++)
			{
				l[i] = (uint)(V & 0x0FFFFFFF);
				V >>= 28;
			}
			H.L0 = l[0]; H.L1 = l[1]; H.L2 = l[2]; H.L3 = l[3]; H.L4 = l[4]; H.L5 = l[5]; H.L6 = l[6]; H.L7 = l[7];
			H.L8 = l[8]; H.L9 = l[9]; H.L10 = l[10]; H.L11 = l[11]; H.L12 = l[12]; H.L13 = l[13]; H.L14 = l[14]; H.L15 = l[15];
		}

		internal static void FE448_Mul(ref TSBFieldElement448 h, TSBFieldElement448 f, TSBFieldElement448 g)
		{
			Set(ref h, Big(f) * Big(g));
		}

		internal static void FE448_Sq(ref TSBFieldElement448 h, TSBFieldElement448 f)
		{
			BigInteger v = Big(f);
			Set(ref h, v * v);
		}

		internal static void FE448_MulW(ref TSBFieldElement448 h, TSBFieldElement448 f, ulong w)
		{
			Set(ref h, Big(f) * w);
		}

		/// <summary>
		/// 1 when f is zero modulo p, else 0.
		/// </summary>
		internal static uint FE448_IsZero(TSBFieldElement448 f)
		{
			return Big(f).IsZero ? 1u : 0u;
		}

		/// <summary>
		/// The low bit of the canonical value.
		/// </summary>
		internal static int FE448_IsNegative(TSBFieldElement448 f)
		{
			return Big(f).IsEven ? 0 : 1;
		}

		/// <summary>
		/// Inverse square root: f^((p-3)/4).
		/// </summary>
		internal static void FE448_Isr(ref TSBFieldElement448 h, TSBFieldElement448 f)
		{
			Set(ref h, BigInteger.ModPow(Big(f), (P448 - 3) / 4, P448));
		}

		internal static void FE448_Invert(ref TSBFieldElement448 h, TSBFieldElement448 f)
		{
			Set(ref h, BigInteger.ModPow(Big(f), P448 - 2, P448));
		}

		internal static void FE448_StrongReduce(ref TSBFieldElement448 h)
		{
			Set(ref h, Big(h));
		}

		internal static void FE448_SimultaneousInvert(ref TSBFieldElement448[] Output, TSBFieldElement448[] Input, int Count)
		{
			if (Output == null || Output.Length < Count)
				Array.Resize(ref Output, Count);
			for (int i = 0; i < Count; i++)
				FE448_Invert(ref Output[i], Input[i]);
		}

		/// <summary>
		/// The canonical value as 56 little-endian bytes.
		/// </summary>
		internal static void FE448_ToBytes(byte[] Output, TSBFieldElement448 f)
		{
			byte[] b = Big(f).ToByteArray(true, false);
			Array.Clear(Output, 0, 56);
			Array.Copy(b, Output, Math.Min(56, b.Length));
		}

		/// <summary>
		/// Reads 56 little-endian bytes; false when the value is not below p.
		/// </summary>
		internal static bool FE448_FromBytes(ref TSBFieldElement448 h, byte[] Input)
		{
			BigInteger v = new BigInteger(new ReadOnlySpan<byte>(Input, 0, 56), true, false);
			Set(ref h, v);
			return v < P448;
		}

		/// <summary>
		/// Ed448 point encoding: y as 56 little-endian bytes, then a byte whose top bit is the low
		/// bit of x.
		/// </summary>
		internal static void GE448_Extensible_ToBytes(byte[] Output, TSBGroupElement448_Extensible P)
		{
			BigInteger zi = BigInteger.ModPow(Big(P.Z), P448 - 2, P448);
			BigInteger x = Mod(Big(P.X) * zi, P448), y = Mod(Big(P.Y) * zi, P448);
			byte[] b = y.ToByteArray(true, false);
			Array.Clear(Output, 0, 57);
			Array.Copy(b, Output, Math.Min(56, b.Length));
			if (!x.IsEven)
				Output[56] = 0x80;
		}

		static BigInteger Big(TSBFieldElement25519 F)
		{
			int[] l = { F.V0, F.V1, F.V2, F.V3, F.V4, F.V5, F.V6, F.V7, F.V8, F.V9 };
			BigInteger v = BigInteger.Zero;
			for (int i = 0; i < 10; i++)
				v += (BigInteger)l[i] << Limb25519Pos[i];
			return Mod(v, P25519);
		}

		static void Set(ref TSBFieldElement25519 H, BigInteger V)
		{
			V = Mod(V, P25519);
			int[] l = new int[10];
			for (int i = 0; i < 10; i++)
			{
				int width = (i & 1) == 0 ? 26 : 25;
				l[i] = (int)(uint)((V >> Limb25519Pos[i]) & ((BigInteger.One << width) - 1));
			}
			H.V0 = l[0]; H.V1 = l[1]; H.V2 = l[2]; H.V3 = l[3]; H.V4 = l[4]; H.V5 = l[5]; H.V6 = l[6]; H.V7 = l[7]; H.V8 = l[8]; H.V9 = l[9];
		}

		/// <summary>
		/// The canonical value as 32 little-endian bytes.
		/// </summary>
		internal static void FE25519_ToBytes(byte[] s, TSBFieldElement25519 h)
		{
			byte[] b = Big(h).ToByteArray(true, false);
			Array.Clear(s, 0, 32);
			Array.Copy(b, s, Math.Min(32, b.Length));
		}

		/// <summary>
		/// Reads 32 little-endian bytes, ignoring the top bit.
		/// </summary>
		internal static void FE25519_FromBytes(ref TSBFieldElement25519 h, byte[] s)
		{
			byte[] b = new byte[32];
			Array.Copy(s, b, 32);
			b[31] &= 0x7F;
			Set(ref h, new BigInteger(b, true, false));
		}

		static void PointToBytes(byte[] s, TSBFieldElement25519 X, TSBFieldElement25519 Y, TSBFieldElement25519 Z)
		{
			BigInteger zi = BigInteger.ModPow(Big(Z), P25519 - 2, P25519);
			BigInteger x = Mod(Big(X) * zi, P25519), y = Mod(Big(Y) * zi, P25519);
			byte[] b = y.ToByteArray(true, false);
			Array.Clear(s, 0, 32);
			Array.Copy(b, s, Math.Min(32, b.Length));
			if (!x.IsEven)
				s[31] ^= 0x80;
		}

		internal static void GE25519_P3_ToBytes(byte[] s, TSBGroupElement25519_P3 h)
		{
			PointToBytes(s, h.X, h.Y, h.Z);
		}

		internal static void GE25519_ToBytes(byte[] s, TSBGroupElement25519_P2 h)
		{
			PointToBytes(s, h.X, h.Y, h.Z);
		}

		static BigInteger D25519()
		{
			return Mod(-121665 * BigInteger.ModPow(121666, P25519 - 2, P25519), P25519);
		}

		/// <summary>
		/// h = a * B for the Ed25519 base point B (y = 4/5, x even), with a as 32 little-endian
		/// bytes; the result has Z = 1.
		/// </summary>
		internal static void GE25519_ScalarMultFixedBase(ref TSBGroupElement25519_P3 h, byte[] a)
		{
			BigInteger d = D25519();
			BigInteger bx, by;
			BasePoint25519(d, out bx, out by);
			BigInteger k = new BigInteger(new ReadOnlySpan<byte>(a, 0, 32), true, false);
			BigInteger rx = 0, ry = 1, qx = bx, qy = by;
			while (!k.IsZero)
			{
				if (!k.IsEven)
					EdAdd(ref rx, ref ry, qx, qy, d);
				EdAdd(ref qx, ref qy, qx, qy, d);
				k >>= 1;
			}
			Set(ref h.X, rx);
			Set(ref h.Y, ry);
			Set(ref h.Z, 1);
			Set(ref h.T, rx * ry);
		}

		static void EdAdd(ref BigInteger X1, ref BigInteger Y1, BigInteger X2, BigInteger Y2, BigInteger D)
		{
			BigInteger t = Mod(D * X1 * X2 * Y1 * Y2, P25519);
			BigInteger x3 = Mod((X1 * Y2 + Y1 * X2) * BigInteger.ModPow(Mod(1 + t, P25519), P25519 - 2, P25519), P25519);
			BigInteger y3 = Mod((Y1 * Y2 + X1 * X2) * BigInteger.ModPow(Mod(1 - t, P25519), P25519 - 2, P25519), P25519);
			X1 = x3;
			Y1 = y3;
		}

		/// <summary>
		/// s[0..31] = the 64-byte little-endian s reduced modulo L.
		/// </summary>
		internal static void SC25519_Reduce(byte[] s)
		{
			BigInteger v = Mod(new BigInteger(new ReadOnlySpan<byte>(s, 0, 64), true, false), L25519);
			byte[] b = v.ToByteArray(true, false);
			Array.Clear(s, 0, 32);
			Array.Copy(b, s, Math.Min(32, b.Length));
		}

		/// <summary>
		/// s[Offset..Offset+31] = (a * b + c) mod L, all little-endian.
		/// </summary>
		internal static void SC25519_MulAdd(byte[] s, int Offset, byte[] a, byte[] b, byte[] c)
		{
			BigInteger va = new BigInteger(new ReadOnlySpan<byte>(a, 0, 32), true, false);
			BigInteger vb = new BigInteger(new ReadOnlySpan<byte>(b, 0, 32), true, false);
			BigInteger vc = new BigInteger(new ReadOnlySpan<byte>(c, 0, 32), true, false);
			byte[] r = Mod(va * vb + vc, L25519).ToByteArray(true, false);
			Array.Clear(s, Offset, 32);
			Array.Copy(r, 0, s, Offset, Math.Min(32, r.Length));
		}

		/// <summary>
		/// out = (scalar + adjustment) / 2 where the adjustment is the first or second half of
		/// Prepared depending on whether the scalar is even or odd, so the sum is always even.
		/// </summary>
		internal static void SC448_ConvertToSignedWindowForm(ref uint[] Output, uint[] Scalar, int ScalarWords, uint[] Prepared, int PreparedWords)
		{
			if (Output == null || Output.Length < ScalarWords)
				Array.Resize(ref Output, ScalarWords);
			uint mask = (Scalar[0] & 1) != 0 ? 0xFFFFFFFFu : 0u;
			ulong carry = AddMasked(Output, Scalar, ScalarWords, Prepared, 0, PreparedWords, ~mask);
			carry += AddMasked(Output, (uint[])Output.Clone(), ScalarWords, Prepared, PreparedWords, PreparedWords, mask);
			for (int i = 0; i < ScalarWords; i++)
			{
				Output[i] >>= 1;
				if (i < ScalarWords - 1)
					Output[i] |= Output[i + 1] << 31;
				else
					Output[i] |= (uint)carry << 31;
			}
		}

		static ulong AddMasked(uint[] Output, uint[] A, int AWords, uint[] C, int COffset, int CWords, uint Mask)
		{
			ulong carry = 0;
			int i = 0;
			for (; i < CWords; i++)
			{
				carry += (ulong)A[i] + (C[COffset + i] & Mask);
				Output[i] = (uint)carry;
				carry >>= 32;
			}
			for (; i < AWords; i++)
			{
				carry += A[i];
				Output[i] = (uint)carry;
				carry >>= 32;
			}
			return carry;
		}
	}
}
