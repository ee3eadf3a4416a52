using System;

namespace SBECMath {
	public partial class __Global {

		// Prime field: values are held as P.Length little-endian words and stay below P.

		static uint[] Words(SBMath.TLInt A, int Len) {
			uint[] r = new uint[Len + 1];
			int n = Math.Min(A.Length, Len);
			Array.Copy(A.Digits, r, n);
			return r;
		}

		static void Store(uint[] W, int Len, ref SBMath.TLInt C) {
			Array.Copy(W, C.Digits, Len);
			C.Length = Len;
		}

		static int CmpWords(uint[] A, SBMath.TLInt P, int Len) {
			for (int i = Len; i >= 0; i--) {
				uint a = A[i], p = i < Len ? P.Digits[i] : 0;
				if (a != p) return a > p ? 1 : -1;
			}
			return 0;
		}

		static void SubP(uint[] A, SBMath.TLInt P, int Len) {
			long borrow = 0;
			for (int i = 0; i <= Len; i++) {
				long d = (long)A[i] - (i < Len ? P.Digits[i] : 0) - borrow;
				borrow = d < 0 ? 1 : 0;
				A[i] = (uint)d;
			}
		}

		static void AddP(uint[] A, SBMath.TLInt P, int Len) {
			ulong carry = 0;
			for (int i = 0; i <= Len; i++) {
				ulong s = (ulong)A[i] + (i < Len ? P.Digits[i] : 0) + carry;
				A[i] = (uint)s;
				carry = s >> 32;
			}
		}

		/// <summary>
		/// C = (A + B) mod P; C may be A or B.
		/// </summary>
		public static void FpAdd(SBMath.TLInt A, SBMath.TLInt B, SBMath.TLInt P, ref SBMath.TLInt C) {
			int len = P.Length;
			uint[] a = Words(A, len), b = Words(B, len);
			ulong carry = 0;
			for (int i = 0; i <= len; i++) {
				ulong s = (ulong)a[i] + b[i] + carry;
				a[i] = (uint)s;
				carry = s >> 32;
			}
			if (CmpWords(a, P, len) >= 0)
				SubP(a, P, len);
			Store(a, len, ref C);
		}

		/// <summary>
		/// C = (A - B) mod P; C may be A or B.
		/// </summary>
		public static void FpSub(SBMath.TLInt A, SBMath.TLInt B, SBMath.TLInt P, ref SBMath.TLInt C) {
			int len = P.Length;
			uint[] a = Words(A, len), b = Words(B, len);
			long borrow = 0;
			for (int i = 0; i <= len; i++) {
				long d = (long)a[i] - b[i] - borrow;
				borrow = d < 0 ? 1 : 0;
				a[i] = (uint)d;
			}
			if (borrow != 0)
				AddP(a, P, len);
			Store(a, len, ref C);
		}

		/// <summary>
		/// C = A / 2 mod P (P odd): an odd A has P added first.
		/// </summary>
		public static void FpDiv2(SBMath.TLInt A, SBMath.TLInt P, ref SBMath.TLInt C) {
			int len = P.Length;
			uint[] a = Words(A, len);
			if ((a[0] & 1) != 0)
				AddP(a, P, len);
			for (int i = 0; i <= len; i++)
				a[i] = (a[i] >> 1) | (i < len ? a[i + 1] << 31 : 0);
			Store(a, len, ref C);
		}

		internal static void NISTP521MOD(ref SBMath.TLInt A, SBMath.TLInt P, SBMath.TLInt Tmp1, SBMath.TLInt Tmp2) {
			SBMath.__Global.LModEx(A, P, ref Tmp1);
			SBMath.__Global.LCopy(ref A, Tmp1);
		}

		// Binary field: polynomials over GF(2) held as little-endian words; P is the field
		// polynomial.

		static bool Bit(uint[] W, int I) {
			return (W[I >> 5] >> (I & 31) & 1) != 0;
		}

		static int Degree(uint[] W) {
			for (int i = W.Length - 1; i >= 0; i--)
				if (W[i] != 0)
					for (int b = 31; b >= 0; b--)
						if ((W[i] >> b & 1) != 0) return 32 * i + b;
			return -1;
		}

		/// <summary>
		/// Reduces W modulo the polynomial with the given exponents (the first is its degree).
		/// </summary>
		static void ReduceBy(uint[] W, int[] Exps) {
			int m = Exps[0];
			for (int d = Degree(W); d >= m; d = Degree(W)) {
				int shift = d - m;
				foreach (int e in Exps)
					W[(e + shift) >> 5] ^= 1u << ((e + shift) & 31);
			}
		}

		static void ReduceNIST(ref SBMath.TLInt A, int[] Exps) {
			int len = (Exps[0] + 31) / 32;
			uint[] w = new uint[Math.Max(A.Length, len) + 1];
			Array.Copy(A.Digits, w, A.Length);
			ReduceBy(w, Exps);
			Array.Clear(A.Digits, 0, Math.Max(A.Length, len));
			Array.Copy(w, A.Digits, len);
			A.Length = len;
		}

		internal static void NISTB163Reduce(ref SBMath.TLInt A) { ReduceNIST(ref A, new[] { 163, 7, 6, 3, 0 }); }
		internal static void NISTB233Reduce(ref SBMath.TLInt A) { ReduceNIST(ref A, new[] { 233, 74, 0 }); }
		internal static void NISTB283Reduce(ref SBMath.TLInt A) { ReduceNIST(ref A, new[] { 283, 12, 7, 5, 0 }); }
		internal static void NISTB409Reduce(ref SBMath.TLInt A) { ReduceNIST(ref A, new[] { 409, 87, 0 }); }
		internal static void NISTB571Reduce(ref SBMath.TLInt A) { ReduceNIST(ref A, new[] { 571, 10, 5, 2, 0 }); }

		static void PolyMod(uint[] W, SBMath.TLInt P) {
			uint[] p = Words(P, P.Length);
			int m = Degree(p);
			for (int d = Degree(W); d >= m && m >= 0; d = Degree(W)) {
				int shift = d - m;
				for (int i = 0; i <= m; i++)
					if (Bit(p, i))
						W[(i + shift) >> 5] ^= 1u << ((i + shift) & 31);
			}
		}

		/// <summary>
		/// C = A * B mod P in GF(2^m); T is scratch space the callers pass in.
		/// </summary>
		public static void F2mPMul(SBMath.TLInt A, SBMath.TLInt B, SBMath.TLInt P, ref SBMath.TLInt T, ref SBMath.TLInt C, int Field) {
			int len = P.Length;
			uint[] a = Words(A, len), b = Words(B, len);
			uint[] prod = new uint[2 * len + 2];
			for (int i = 0; i < 32 * len; i++)
				if (Bit(b, i))
					for (int j = 0; j <= len; j++) {
						int k = j + (i >> 5), s = i & 31;
						prod[k] ^= a[j] << s;
						if (s != 0) prod[k + 1] ^= a[j] >> (32 - s);
					}
			PolyMod(prod, P);
			Array.Clear(C.Digits, 0, Math.Max(C.Length, len));
			Array.Copy(prod, C.Digits, len);
			C.Length = len;
		}

		/// <summary>
		/// C = A^2 mod P in GF(2^m).
		/// </summary>
		public static void F2mPSqr(SBMath.TLInt A, SBMath.TLInt P, ref SBMath.TLInt C, int Field) {
			SBMath.TLInt t = null;
			F2mPMul(A, A, P, ref t, ref C, Field);
		}

		/// <summary>
		/// C = A / x mod P: an A with the constant term set has P added first.
		/// </summary>
		public static void F2mPDivX(SBMath.TLInt A, SBMath.TLInt P, ref SBMath.TLInt C) {
			int len = P.Length;
			uint[] a = Words(A, len);
			if ((a[0] & 1) != 0)
				for (int i = 0; i < len; i++) a[i] ^= P.Digits[i];
			for (int i = 0; i < len; i++)
				a[i] = (a[i] >> 1) | (a[i + 1] << 31);
			Store(a, len, ref C);
		}
	}
}
