using System.Numerics;

namespace SBPublicKeyCrypto
{
	public partial class TElRSAKeyMaterial
	{
		/// <summary>
		/// PKCS#1 RSAPrivateKey from modulus, public exponent, private exponent and the primes P and Q (each a buffer, start, length);
		/// an empty private exponent is computed from E, P and Q, and the CRT values always are. With OutSize too small only
		/// the needed size is set (the caller asks once without a buffer, then again).
		/// </summary>
		public bool EncodePrivateKey(byte[] N, int NIndex, int NSize, byte[] E, int EIndex, int ESize, byte[] D, int DIndex, int DSize,
			byte[] P, int PIndex, int PSize, byte[] Q, int QIndex, int QSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			BigInteger e = Num(E, EIndex, ESize), p = Num(P, PIndex, PSize), q = Num(Q, QIndex, QSize);
			BigInteger d = DSize > 0 ? Num(D, DIndex, DSize) : Inverse(e, Phi(p, q));
			byte[] tmp = null;
			int size = 0;
			SBRSA.__Global.EncodePrivateKey(Sub(N, NIndex, NSize), Sub(E, EIndex, ESize), Bytes(d), Bytes(p), Bytes(q),
				Bytes(d % (p - 1)), Bytes(d % (q - 1)), Bytes(Inverse(q, p)), ref tmp, ref size);
			tmp = new byte[size];
			bool ok = SBRSA.__Global.EncodePrivateKey(Sub(N, NIndex, NSize), Sub(E, EIndex, ESize), Bytes(d), Bytes(p), Bytes(q),
				Bytes(d % (p - 1)), Bytes(d % (q - 1)), Bytes(Inverse(q, p)), ref tmp, ref size);
			if (!ok)
				return false;
			if (OutBuffer == null || OutSize < size || OutBuffer.Length - OutIndex < size)
			{
				OutSize = size;
				return false;
			}
			System.Array.Copy(tmp, 0, OutBuffer, OutIndex, size);
			OutSize = size;
			return true;
		}

		static byte[] Sub(byte[] B, int Index, int Size)
		{
			byte[] r = new byte[Size > 0 ? Size : 0];
			if (Size > 0) System.Array.Copy(B, Index, r, 0, Size);
			return r;
		}

		static BigInteger Num(byte[] B, int Index, int Size)
		{
			return new BigInteger(Sub(B, Index, Size), true, true);
		}

		static byte[] Bytes(BigInteger V)
		{
			return V.ToByteArray(true, true);
		}

		static BigInteger Phi(BigInteger P, BigInteger Q)
		{
			return (P - 1) * (Q - 1);
		}

		static BigInteger Inverse(BigInteger A, BigInteger M)
		{
			BigInteger t = 0, nt = 1, r = M, nr = ((A % M) + M) % M;
			while (nr != 0)
			{
				BigInteger k = r / nr;
				(t, nt) = (nt, t - k * nt);
				(r, nr) = (nr, r - k * nr);
			}
			return t < 0 ? t + M : t;
		}
	}
}
