using System;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SBMath
{
	/// <summary>
	/// Multi-precision arithmetic on TLInt (32-bit digits, least significant first, Length digits in use,
	/// Sign true for a negative value), done through System.Numerics.BigInteger.
	/// </summary>
	public partial class __Global
	{
		static BigInteger Big(TLInt A)
		{
			if (A == null || A.Length <= 0) return BigInteger.Zero;
			byte[] b = new byte[A.Length * 4 + 1];
			for (int i = 0; i < A.Length; i++)
			{
				uint d = A.Digits[i];
				b[4 * i] = (byte)d; b[4 * i + 1] = (byte)(d >> 8); b[4 * i + 2] = (byte)(d >> 16); b[4 * i + 3] = (byte)(d >> 24);
			}
			BigInteger r = new BigInteger(b);
			return A.Sign ? -r : r;
		}

		static void Set(ref TLInt A, BigInteger V)
		{
			if (A == null) A = new TLInt();
			bool neg = V.Sign < 0;
			if (neg) V = -V;
			byte[] b = V.ToByteArray(true, false);
			int n = (b.Length + 3) / 4;
			if (n > A.Digits.Length) throw new EElMathException("Number too long");
			Array.Clear(A.Digits, 0, A.Digits.Length);
			for (int i = 0; i < b.Length; i++)
				A.Digits[i / 4] |= (uint)b[i] << (8 * (i % 4));
			A.Length = Math.Max(1, n);
			A.Sign = neg && !V.IsZero;
		}

		public static void LCreate(out TLInt A)
		{
			A = new TLInt();
			A.Length = 1;
		}

		public static void LDestroy(ref TLInt A)
		{
			if (A != null)
			{
				Array.Clear(A.Digits, 0, A.Digits.Length);
				A.Disposed = true;
			}
			A = null;
		}

		public static void LCopy(ref TLInt Dest, TLInt Source)
		{
			Set(ref Dest, Big(Source));
		}

		/// <summary>Copies Source into the existing Dest.</summary>
		public static void LCopy2(TLInt Dest, TLInt Source)
		{
			Set(ref Dest, Big(Source));
		}

		public static void LZero(ref TLInt A)
		{
			Set(ref A, BigInteger.Zero);
		}

		public static void LInc(ref TLInt A)
		{
			Set(ref A, Big(A) + 1);
		}

		public static void LTrim(ref TLInt A)
		{
			while (A.Length > 1 && A.Digits[A.Length - 1] == 0) A.Length--;
		}

		/// <summary>Sets A from hexadecimal text (spaces ignored, an optional leading '-').</summary>
		public static void LInit(ref TLInt A, string Hex)
		{
			string s = (Hex ?? "").Replace(" ", "").Trim();
			bool neg = s.StartsWith("-");
			if (neg) s = s.Substring(1);
			BigInteger v = s.Length == 0 ? BigInteger.Zero : BigInteger.Parse("0" + s, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			Set(ref A, neg ? -v : v);
		}

		/// <summary>Upper-case hexadecimal text of A.</summary>
		public static string LToStr(TLInt A)
		{
			BigInteger v = Big(A);
			bool neg = v.Sign < 0;
			if (neg) v = -v;
			string s = v.IsZero ? "0" : BitConverter.ToString(v.ToByteArray(true, true)).Replace("-", "");
			return (neg ? "-" : "") + s;
		}

		/// <summary>Eight-digit upper-case hexadecimal text of V.</summary>
		public static string DecToHex(uint V)
		{
			return V.ToString("X8", CultureInfo.InvariantCulture);
		}

		public static void LAdd(TLInt A, TLInt B, ref TLInt C) { Set(ref C, Big(A) + Big(B)); }
		public static void LAdd(TLInt A, int B, ref TLInt C) { Set(ref C, Big(A) + B); }
		public static void LAdd(TLInt A, uint B, ref TLInt C) { Set(ref C, Big(A) + B); }
		public static void LSub(TLInt A, TLInt B, ref TLInt C) { Set(ref C, Big(A) - Big(B)); }
		public static void LSub(TLInt A, int B, ref TLInt C) { Set(ref C, Big(A) - B); }
		public static void LMult(TLInt A, TLInt B, ref TLInt C) { Set(ref C, Big(A) * Big(B)); }
		public static void LMultSh(TLInt A, int B, ref TLInt C) { Set(ref C, Big(A) * B); }
		public static void LMultSh(TLInt A, uint B, ref TLInt C) { Set(ref C, Big(A) * B); }

		static BigInteger NonNegMod(BigInteger A, BigInteger N)
		{
			if (N.IsZero) throw new EElMathException("Division by zero");
			BigInteger r = BigInteger.Remainder(A, N);
			if (r.Sign < 0) r += BigInteger.Abs(N);
			return r;
		}

		/// <summary>C = A mod N, from 0 to N - 1.</summary>
		public static void LMod(TLInt A, TLInt N, ref TLInt C) { Set(ref C, NonNegMod(Big(A), Big(N))); }
		public static void LModEx(TLInt A, TLInt N, ref TLInt C) { Set(ref C, NonNegMod(Big(A), Big(N))); }

		/// <summary>Q = A div B, R = A mod B.</summary>
		public static void LDiv(TLInt A, TLInt B, ref TLInt Q, ref TLInt R)
		{
			BigInteger b = Big(B);
			if (b.IsZero) throw new EElMathException("Division by zero");
			BigInteger r;
			BigInteger q = BigInteger.DivRem(Big(A), b, out r);
			Set(ref Q, q);
			Set(ref R, r);
		}

		/// <summary>Division by a small number: Q = A div B, R = A mod B (Q and R are filled in place).</summary>
		public static void LDivSh(TLInt A, int B, TLInt Q, TLInt R)
		{
			LDivSh(A, (uint)B, Q, R);
		}

		public static void LDivSh(TLInt A, uint B, TLInt Q, TLInt R)
		{
			if (B == 0) throw new EElMathException("Division by zero");
			BigInteger r;
			BigInteger q = BigInteger.DivRem(Big(A), B, out r);
			Set(ref Q, q);
			Set(ref R, r);
		}

		/// <summary>R = X ^ E mod N. The progress function, when given, may cancel (then, with RaiseOnCancel, an error is raised).</summary>
		public static void LMModPower(TLInt X, TLInt E, TLInt N, ref TLInt R, TSBMathProgressFunc ProgressFunc, object Data, bool RaiseOnCancel)
		{
			if (ProgressFunc != null && !ProgressFunc(Data))
			{
				if (RaiseOnCancel) throw new EElMathException("Operation cancelled");
				return;
			}
			BigInteger n = Big(N);
			if (n.IsZero) throw new EElMathException("Division by zero");
			Set(ref R, BigInteger.ModPow(NonNegMod(Big(X), n), Big(E), n));
		}

		public static void LMModPower(TLInt X, TLInt E, TLInt N, ref TLInt R, TSBMathProgressFunc ProgressFunc)
		{
			LMModPower(X, E, N, ref R, ProgressFunc, null, false);
		}

		/// <summary>G = gcd(A, B); Inv = A^-1 mod B when G is 1 (callers read the GCD third, the inverse fourth).</summary>
		public static void LGCD(TLInt A, TLInt B, ref TLInt G, ref TLInt Inv)
		{
			BigInteger a = Big(A), b = Big(B);
			BigInteger old_r = a, r = b, old_s = 1, s = 0;
			while (!r.IsZero)
			{
				BigInteger q = BigInteger.Divide(old_r, r);
				BigInteger t = old_r - q * r; old_r = r; r = t;
				t = old_s - q * s; old_s = s; s = t;
			}
			Set(ref G, BigInteger.Abs(old_r));
			Set(ref Inv, b.IsZero ? old_s : NonNegMod(old_s, b));
		}

		public static bool LGreater(TLInt A, TLInt B) { return Big(A) > Big(B); }
		public static bool LEqual(TLInt A, TLInt B) { return Big(A) == Big(B); }
		public static bool LNull(TLInt A) { return Big(A).IsZero; }
		public static bool LEven(TLInt A) { return Big(A).IsEven; }

		public static int LBitCount(TLInt A)
		{
			BigInteger v = BigInteger.Abs(Big(A));
			return v.IsZero ? 0 : (int)v.GetBitLength();
		}

		/// <summary>True when bit Index (0: least significant) of A is set.</summary>
		public static bool LBitSet(TLInt A, int Index)
		{
			int d = Index / 32;
			if (Index < 0 || d >= A.Length) return false;
			return ((A.Digits[d] >> (Index % 32)) & 1) != 0;
		}

		public static void LSetBit(ref TLInt A, int Index, bool Value)
		{
			BigInteger v = Big(A);
			BigInteger m = BigInteger.One << Index;
			v = Value ? (v | m) : (v & ~m);
			Set(ref A, v);
		}

		public static void LShlEx(ref TLInt A, int Bits) { Set(ref A, Big(A) << Bits); }
		public static void LShrEx(ref TLInt A, int Bits) { Set(ref A, Big(A) >> Bits); }
		public static void LShr(ref TLInt A) { Set(ref A, Big(A) >> 1); }

		/// <summary>Dest = Source shifted left by Digits 32-bit digits.</summary>
		public static void LShlNum(TLInt Source, TLInt Dest, int Digits)
		{
			Set(ref Dest, Big(Source) << (32 * Digits));
		}

		/// <summary>Sets A to a random number of Digits 32-bit digits (the top bit set), as its callers size it.</summary>
		public static void LGenerate(ref TLInt A, int Digits)
		{
			int Bits = Digits < 1 ? 32 : Digits * 32;
			byte[] b = new byte[(Bits + 7) / 8 + 1];
			SBRandom.__Global.SBRndGenerate(b, 0, b.Length - 1);
			BigInteger v = new BigInteger(b);
			v &= (BigInteger.One << Bits) - 1;
			v |= BigInteger.One << (Bits - 1);
			Set(ref A, v);
		}

		/// <summary>Miller-Rabin probable-prime test (40 rounds).</summary>
		public static bool LIsPrime(TLInt P, TSBMathProgressFunc ProgressFunc, object Data, bool RaiseOnCancel)
		{
			BigInteger n = BigInteger.Abs(Big(P));
			if (n < 2) return false;
			int[] small = { 2, 3, 5, 7, 11, 13, 17, 19, 23, 29, 31, 37 };
			foreach (int sp in small)
			{
				if (n == sp) return true;
				if (n % sp == 0) return false;
			}
			BigInteger d = n - 1;
			int s = 0;
			while (d.IsEven) { d >>= 1; s++; }
			byte[] buf = new byte[n.ToByteArray().Length + 1];
			for (int round = 0; round < 40; round++)
			{
				if (ProgressFunc != null && !ProgressFunc(Data))
				{
					if (RaiseOnCancel) throw new EElMathException("Operation cancelled");
					return false;
				}
				SBRandom.__Global.SBRndGenerate(buf, 0, buf.Length - 1);
				buf[buf.Length - 1] = 0;
				BigInteger a = new BigInteger(buf) % (n - 3) + 2;
				BigInteger x = BigInteger.ModPow(a, d, n);
				if (x.IsOne || x == n - 1) continue;
				bool comp = true;
				for (int r = 1; r < s; r++)
				{
					x = BigInteger.ModPow(x, 2, n);
					if (x == n - 1) { comp = false; break; }
				}
				if (comp) return false;
			}
			return true;
		}
	}
}
