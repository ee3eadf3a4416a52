using System;

namespace SBDomainKeys
{
	public partial class __Global
	{
		// The signer's names for the canonicalization, digest and key algorithm codes.
		public const short SB_DOMAINKEYS_CANONICALIZATION_SIMPLE = dkSimple;
		public const short SB_DOMAINKEYS_CANONICALIZATION_RELAXED = dkRelaxed;
		public const short SB_DOMAINKEYS_DIGEST_SHA1 = dkSHA1;
		public const short SB_DOMAINKEYS_DIGEST_SHA256 = dkSHA256;
		public const short SB_DOMAINKEYS_ALGORITHM_RSASHA1 = dkRSA;

		/// <summary>
		/// The value of hexadecimal text (as SBMath's LToStr writes a number); a leading '-' negates.
		/// Text that is not hexadecimal raises FormatException.
		/// </summary>
		internal static int HexToInt(string S)
		{
			if (string.IsNullOrEmpty(S))
				return 0;
			bool neg = S[0] == '-';
			long v = 0;
			for (int i = neg ? 1 : 0; i < S.Length; i++)
			{
				int d = Uri.IsHexDigit(S[i]) ? Uri.FromHex(S[i]) : throw new FormatException("Invalid hexadecimal number: " + S);
				v = checked(v * 16 + d);
			}
			return checked((int)(neg ? -v : v));
		}
	}
}

namespace SBRSA
{
	public partial class __Global
	{
		/// <summary>
		/// PKCS#1 v1.5 signature check with a public key: the data recovered from Signature must be
		/// Hash itself, or a DigestInfo (RFC 8017 9.2) whose digest is Hash.
		/// </summary>
		public static bool ValidateSignature(byte[] Hash, byte[] PublicModulus, byte[] PublicExponent, byte[] Signature)
		{
			if (Hash == null || Hash.Length == 0)
				return false;
			byte[] data = ExtractSignedData(PublicModulus, PublicExponent, Signature);
			if (data.Length == 0)
				return false;
			if (data.AsSpan().SequenceEqual(Hash))
				return true;
			SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(data) || Tag.Count != 1 || !Tag.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true))
					return false;
				SBASN1Tree.TElASN1ConstrainedTag Info = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0);
				if (Info.Count != 2 || !Info.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)
					|| !Info.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_OCTETSTRING, false))
					return false;
				byte[] digest = ((SBASN1Tree.TElASN1SimpleTag)Info.GetField(1)).Content;
				return digest != null && digest.AsSpan().SequenceEqual(Hash);
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				Tag.Free();
			}
		}
	}
}
