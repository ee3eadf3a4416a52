using System.Numerics;

namespace SBRSA
{
	public partial class __Global
	{
		/// <summary>
		/// PKCS#1 v1.5 signature of Hash (already in DigestInfo form where one is wanted) with the
		/// modulus and the private exponent given apart; the key-blob form does the same from a
		/// PKCS#1 private key. With a short or missing buffer only the size is set.
		/// </summary>
		public static bool Sign(byte[] Hash, byte[] PublicModulus, byte[] PrivateExponent, ref byte[] Signature, ref int SignatureSize, TElRSAAntiTimingParams AntiTimingParams)
		{
			BigInteger m = ToInt(PublicModulus), d = ToInt(PrivateExponent);
			if (m.IsZero || d.IsZero)
				return false;
			int k = ModulusLength(m);
			if (Signature == null || SignatureSize < k)
			{
				SignatureSize = k;
				return false;
			}
			byte[] em = Pad(Hash, 0, Hash != null ? Hash.Length : 0, k, 1);
			if (em == null)
				return false;
			byte[] s = FromInt(BigInteger.ModPow(ToInt(em), d, m), k);
			return Put(s, ref Signature, ref SignatureSize);
		}
	}
}
