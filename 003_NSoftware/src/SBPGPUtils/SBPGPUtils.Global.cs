using System;
using SBPGPConstants;

namespace SBPGPUtils
{
	/// <summary>
	/// OpenPGP helpers: multiprecision integers (2-byte bit count then the big-endian value),
	/// key IDs and fingerprints, algorithm and curve numbers, time stamps and message encodings.
	/// </summary>
	public partial class __Global
	{
		internal static long G_TickCounter = 0L;

		/// <summary>
		/// Only increments a shared counter.
		/// </summary>
		public static void TickCounter()
		{
			G_TickCounter++;
		}

		/// <summary>
		/// The MPI of a big-endian unsigned number; leading zero bytes are dropped.
		/// </summary>
		public static byte[] WriteMPInt(byte[] Value)
		{
			int Start = 0;
			while (Value != null && Start < Value.Length && Value[Start] == 0)
				Start++;
			int Len = Value == null ? 0 : Value.Length - Start;
			int Bits = 0;
			if (Len > 0)
			{
				Bits = (Len - 1) * 8;
				for (int b = Value[Start]; b != 0; b >>= 1)
					Bits++;
			}
			byte[] Result = new byte[Len + 2];
			Result[0] = (byte)(Bits >> 8);
			Result[1] = (byte)Bits;
			if (Len > 0)
				Array.Copy(Value, Start, Result, 2, Len);
			return Result;
		}

		/// <summary>
		/// The bit count an MPI states in its header, 0 for a null or short one.
		/// </summary>
		public static int MPIntBitCount(byte[] MPInt)
		{
			if (MPInt == null || MPInt.Length < 2)
				return 0;
			return (MPInt[0] << 8) | MPInt[1];
		}

		/// <summary>
		/// Length in bytes, header included, of the MPI at Index, limited to the Size bytes
		/// available there.
		/// </summary>
		public static int MPIntSize(byte[] Buffer, int Index, int Size)
		{
			if (Buffer == null || Size < 2 || Index < 0 || Index + 2 > Buffer.Length)
				return 0;
			int Bits = (Buffer[Index] << 8) | Buffer[Index + 1];
			return Math.Min(2 + (Bits + 7) / 8, Size);
		}

		/// <summary>
		/// The point held by an EC MPI. The native-point prefix 0x40 (Curve25519, Ed25519) is
		/// removed unless KeepPrefix is set; an uncompressed 0x04 prefix is part of the point.
		/// </summary>
		public static byte[] ExtractPoint(byte[] MPInt, bool KeepPrefix)
		{
			if (MPInt == null || MPInt.Length <= 2)
				return new byte[0];
			int Start = 2;
			if (!KeepPrefix && MPInt[2] == 0x40)
				Start = 3;
			return SBUtils.__Global.CloneArray(MPInt, Start, MPInt.Length - Start);
		}

		/// <summary>
		/// Number of public MPIs of a public-key algorithm (RSA n, e; DSA p, q, g, y; Elgamal p, g,
		/// y; EC the point), 0 for an unknown one.
		/// </summary>
		public static int AlgorithmMPIntsPublic(int Algorithm)
		{
			switch (Algorithm)
			{
				case SBPGPConstants.__Global.SB_PGP_ALGORITHM_PK_RSA:
				case SBPGPConstants.__Global.SB_PGP_ALGORITHM_PK_RSA_ENCRYPT:
				case SBPGPConstants.__Global.SB_PGP_ALGORITHM_PK_RSA_SIGN:
					return 2;
				case SBPGPConstants.__Global.SB_PGP_ALGORITHM_PK_DSA:
					return 4;
				case SBPGPConstants.__Global.SB_PGP_ALGORITHM_PK_ELGAMAL:
				case SBPGPConstants.__Global.SB_PGP_ALGORITHM_PK_ELGAMAL_ENCRYPT:
					return 3;
				case SBPGPConstants.__Global.SB_PGP_ALGORITHM_PK_ECDH:
				case SBPGPConstants.__Global.SB_PGP_ALGORITHM_PK_ECDSA:
				case SBPGPConstants.__Global.SB_PGP_ALGORITHM_PK_EDDSA:
					return 1;
			}
			return 0;
		}

		public static bool IsPublicKeySigningAlgorithm(int Algorithm)
		{
			return Algorithm == SBPGPConstants.__Global.SB_PGP_ALGORITHM_PK_RSA || Algorithm == SBPGPConstants.__Global.SB_PGP_ALGORITHM_PK_RSA_SIGN ||
				Algorithm == SBPGPConstants.__Global.SB_PGP_ALGORITHM_PK_DSA || Algorithm == SBPGPConstants.__Global.SB_PGP_ALGORITHM_PK_ECDSA ||
				Algorithm == SBPGPConstants.__Global.SB_PGP_ALGORITHM_PK_EDDSA || Algorithm == SBPGPConstants.__Global.SB_PGP_ALGORITHM_PK_ELGAMAL;
		}

		public static bool IsPublicKeyEncryptionAlgorithm(int Algorithm)
		{
			return Algorithm == SBPGPConstants.__Global.SB_PGP_ALGORITHM_PK_RSA || Algorithm == SBPGPConstants.__Global.SB_PGP_ALGORITHM_PK_RSA_ENCRYPT ||
				Algorithm == SBPGPConstants.__Global.SB_PGP_ALGORITHM_PK_ELGAMAL || Algorithm == SBPGPConstants.__Global.SB_PGP_ALGORITHM_PK_ELGAMAL_ENCRYPT ||
				Algorithm == SBPGPConstants.__Global.SB_PGP_ALGORITHM_PK_ECDH;
		}

		/// <summary>
		/// A key ID as upper-case hex: the last 4 bytes when Short is set, else all of it.
		/// </summary>
		public static string KeyID2Str(byte[] KeyID, bool Short)
		{
			if (KeyID == null)
				return "";
			int Start = Short && KeyID.Length > 4 ? KeyID.Length - 4 : 0;
			return BitConverter.ToString(KeyID, Start, KeyID.Length - Start).Replace("-", "");
		}

		public static string KeyFP2Str(byte[] KeyFP)
		{
			return KeyFP == null ? "" : BitConverter.ToString(KeyFP).Replace("-", "");
		}

		public static bool CompareKeyID(byte[] ID1, byte[] ID2)
		{
			return SBUtils.__Global.CompareContent(ID1, ID2);
		}

		public static bool CompareKeyFP(byte[] FP1, byte[] FP2)
		{
			return SBUtils.__Global.CompareContent(FP1, FP2);
		}

		/// <summary>
		/// Key IDs of different lengths (a short 4-byte ID and a full 8-byte one) match on their
		/// common trailing bytes.
		/// </summary>
		public static bool CompareKeyIDArrays(byte[] ID1, byte[] ID2)
		{
			if (ID1 == null || ID2 == null || ID1.Length == 0 || ID2.Length == 0)
				return false;
			int L = Math.Min(ID1.Length, ID2.Length);
			for (int i = 1; i <= L; i++)
				if (ID1[ID1.Length - i] != ID2[ID2.Length - i])
					return false;
			return true;
		}

		/// <summary>
		/// True when the user ID is the address itself or holds it in angle brackets, ignoring
		/// case.
		/// </summary>
		public static bool UserIDCorrespondsToEmail(string UserID, string Email)
		{
			if (string.IsNullOrEmpty(UserID) || string.IsNullOrEmpty(Email))
				return false;
			string U = UserID.Trim();
			if (string.Equals(U, Email.Trim(), StringComparison.OrdinalIgnoreCase))
				return true;
			int L = U.LastIndexOf('<'), R = U.LastIndexOf('>');
			return L >= 0 && R > L && string.Equals(U.Substring(L + 1, R - L - 1).Trim(), Email.Trim(), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// OpenPGP hash algorithm number to the library's digest algorithm, SB_ALGORITHM_UNKNOWN
		/// for an unknown one.
		/// </summary>
		public static int TranslateMDAlgorithmFromPGP(int Algorithm)
		{
			switch (Algorithm)
			{
				case SBPGPConstants.__Global.SB_PGP_ALGORITHM_MD_MD5: return SBConstants.__Global.SB_ALGORITHM_DGST_MD5;
				case SBPGPConstants.__Global.SB_PGP_ALGORITHM_MD_SHA1: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
				case SBPGPConstants.__Global.SB_PGP_ALGORITHM_MD_RIPEMD160: return SBConstants.__Global.SB_ALGORITHM_DGST_RIPEMD160;
				case SBPGPConstants.__Global.SB_PGP_ALGORITHM_MD_SHA256: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
				case SBPGPConstants.__Global.SB_PGP_ALGORITHM_MD_SHA384: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA384;
				case SBPGPConstants.__Global.SB_PGP_ALGORITHM_MD_SHA512: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA512;
				case SBPGPConstants.__Global.SB_PGP_ALGORITHM_MD_SHA224: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA224;
				case SBPGPConstants.__Global.SB_PGP_ALGORITHM_MD_SHA3_256: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_256;
				case SBPGPConstants.__Global.SB_PGP_ALGORITHM_MD_SHA3_384: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_384;
				case SBPGPConstants.__Global.SB_PGP_ALGORITHM_MD_SHA3_512: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA3_512;
			}
			return SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
		}

		/// <summary>
		/// The library's digest algorithm to its OpenPGP number, SB_PGP_ALGORITHM_UNKNOWN for one
		/// OpenPGP lacks.
		/// </summary>
		public static int TranslateMDAlgorithmToPGP(int Algorithm)
		{
			for (int p = 1; p <= 14; p++)
				if (TranslateMDAlgorithmFromPGP(p) == Algorithm)
					return p;
			return SBPGPConstants.__Global.SB_PGP_ALGORITHM_UNKNOWN;
		}

		/// <summary>
		/// The signature subpacket type (RFC 4880 5.2.3.1) of an extension, 0 for seUndefined.
		/// </summary>
		public static byte GetSigSubpktTypeByExtension(TSBPGPSignatureExtension Ext)
		{
			switch (Ext)
			{
				case TSBPGPSignatureExtension.seCreationTime: return 2;
				case TSBPGPSignatureExtension.seExpirationTime: return 3;
				case TSBPGPSignatureExtension.seExportable: return 4;
				case TSBPGPSignatureExtension.seTrust: return 5;
				case TSBPGPSignatureExtension.seRegExp: return 6;
				case TSBPGPSignatureExtension.seRevocable: return 7;
				case TSBPGPSignatureExtension.seKeyExpirationTime: return 9;
				case TSBPGPSignatureExtension.sePreferredSymAlg: return 11;
				case TSBPGPSignatureExtension.seRevocationKey: return 12;
				case TSBPGPSignatureExtension.seIssuerKeyID: return 16;
				case TSBPGPSignatureExtension.seNotationData: return 20;
				case TSBPGPSignatureExtension.sePreferredHashAlg: return 21;
				case TSBPGPSignatureExtension.sePreferredComprAlg: return 22;
				case TSBPGPSignatureExtension.seKeyServerPreferences: return 23;
				case TSBPGPSignatureExtension.sePreferredKeyServer: return 24;
				case TSBPGPSignatureExtension.sePrimaryUserID: return 25;
				case TSBPGPSignatureExtension.sePolicyURL: return 26;
				case TSBPGPSignatureExtension.seKeyFlags: return 27;
				case TSBPGPSignatureExtension.seSignerUserID: return 28;
				case TSBPGPSignatureExtension.seReasonForRevocation: return 29;
				case TSBPGPSignatureExtension.seFeatures: return 30;
				case TSBPGPSignatureExtension.seTarget: return 31;
				case TSBPGPSignatureExtension.seEmbeddedSig: return 32;
				case TSBPGPSignatureExtension.seX509Certificate: return 100;
			}
			return 0;
		}

		private static readonly byte[] OID_ED25519_PGP = { 0x2B, 0x06, 0x01, 0x04, 0x01, 0xDA, 0x47, 0x0F, 0x01 };

		/// <summary>
		/// The SB_PGP_CURVE_* number of a curve OID, SB_PGP_CURVE_UNKNOWN for another one.
		/// </summary>
		public static int PGPCurveByOID(byte[] OID)
		{
			if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EC_SECP256R1)) return SBPGPConstants.__Global.SB_PGP_CURVE_P256;
			if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EC_SECP384R1)) return SBPGPConstants.__Global.SB_PGP_CURVE_P384;
			if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EC_SECP521R1)) return SBPGPConstants.__Global.SB_PGP_CURVE_P521;
			if (SBUtils.__Global.CompareContent(OID, OID_ED25519_PGP)) return SBPGPConstants.__Global.SB_PGP_CURVE_ED25519;
			if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EC_CURVE25519_PGP)) return SBPGPConstants.__Global.SB_PGP_CURVE_CURVE25519;
			if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EC_BRAINPOOLP256R1)) return SBPGPConstants.__Global.SB_PGP_CURVE_BRAINPOOLP256R1;
			if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EC_BRAINPOOLP512R1)) return SBPGPConstants.__Global.SB_PGP_CURVE_BRAINPOOLP512R1;
			return SBPGPConstants.__Global.SB_PGP_CURVE_UNKNOWN;
		}

		public static int BitsInPGPCurve(int Curve)
		{
			switch (Curve)
			{
				case SBPGPConstants.__Global.SB_PGP_CURVE_P256: return 256;
				case SBPGPConstants.__Global.SB_PGP_CURVE_P384: return 384;
				case SBPGPConstants.__Global.SB_PGP_CURVE_P521: return 521;
				case SBPGPConstants.__Global.SB_PGP_CURVE_ED25519: return 256;
				case SBPGPConstants.__Global.SB_PGP_CURVE_CURVE25519: return 256;
				case SBPGPConstants.__Global.SB_PGP_CURVE_BRAINPOOLP256R1: return 256;
				case SBPGPConstants.__Global.SB_PGP_CURVE_BRAINPOOLP512R1: return 512;
			}
			return 0;
		}

		/// <summary>
		/// The OpenPGP hash algorithm that goes with a curve (RFC 6637 13): SHA-256 up to 256
		/// bits, SHA-384 for P-384, SHA-512 above.
		/// </summary>
		public static int HashAlgorithmByPGPCurve(int Curve)
		{
			int Bits = BitsInPGPCurve(Curve);
			if (Bits > 384)
				return SBPGPConstants.__Global.SB_PGP_ALGORITHM_MD_SHA512;
			if (Bits > 256)
				return SBPGPConstants.__Global.SB_PGP_ALGORITHM_MD_SHA384;
			return SBPGPConstants.__Global.SB_PGP_ALGORITHM_MD_SHA256;
		}

		public static int ConvertDaysToSeconds(int Days)
		{
			return Days * 86400;
		}

		public static int ConvertSecondsToDays(int Seconds)
		{
			return Seconds / 86400;
		}

		/// <summary>
		/// Seconds since 1970-01-01 UTC of a UTC date and time.
		/// </summary>
		public static uint DateTimeToTimestamp(DateTime Value)
		{
			double S = (Value - new DateTime(1970, 1, 1)).TotalSeconds;
			return S <= 0 ? 0u : (uint)Math.Min(S, uint.MaxValue);
		}

		public static DateTime UTCTime()
		{
			return DateTime.UtcNow;
		}

		public static long Min64(long A, long B)
		{
			return A < B ? A : B;
		}

		public static bool IsWhitespace(byte B)
		{
			return B == 0x20 || B == 0x09;
		}

		public static bool IsEOL(byte B)
		{
			return B == 0x0D || B == 0x0A;
		}

		/// <summary>
		/// Encodings of an OpenPGP message: 1 binary, 2 UTF-8/ASCII armour, 3 UTF-16LE, 4 UTF-16BE,
		/// 5 UTF-32LE, 6 UTF-32BE. Prefix gets the length of a byte order mark to skip.
		/// </summary>
		public static int DetectMessageEncoding(byte[] Buffer, int Index, int Size, ref int Prefix)
		{
			Prefix = 0;
			if (Buffer == null || Size <= 0)
				return 0;
			int B0 = Buffer[Index], B1 = Size > 1 ? Buffer[Index + 1] : -1, B2 = Size > 2 ? Buffer[Index + 2] : -1, B3 = Size > 3 ? Buffer[Index + 3] : -1;
			if (B0 == 0xEF && B1 == 0xBB && B2 == 0xBF) { Prefix = 3; return 2; }
			if (B0 == 0xFF && B1 == 0xFE && B2 == 0 && B3 == 0) { Prefix = 4; return 5; }
			if (B0 == 0 && B1 == 0 && B2 == 0xFE && B3 == 0xFF) { Prefix = 4; return 6; }
			if (B0 == 0xFF && B1 == 0xFE) { Prefix = 2; return 3; }
			if (B0 == 0xFE && B1 == 0xFF) { Prefix = 2; return 4; }
			// A packet tag always has its top bit set; armour starts with text.
			if ((B0 & 0x80) != 0)
				return 1;
			if (B1 == 0 && B2 != 0 && B3 == 0)
				return 3;
			if (B0 == 0 && B1 != 0 && B2 == 0)
				return 4;
			return 2;
		}

		/// <summary>
		/// Bytes per character of an encoding from DetectMessageEncoding.
		/// </summary>
		public static int BytesInEncoding(int Encoding)
		{
			switch (Encoding)
			{
				case 3:
				case 4: return 2;
				case 5:
				case 6: return 4;
			}
			return 1;
		}

		/// <summary>
		/// For text input: 1 when the first armour line starts a clear-signed message, 0 for
		/// another armoured block, -1 when no complete armour line is there yet.
		/// </summary>
		public static int IsCleartextMessage(int Encoding, byte[] Buffer, int Index, int Size)
		{
			int W = BytesInEncoding(Encoding);
			System.Text.StringBuilder Text = new System.Text.StringBuilder();
			for (int i = Index; Buffer != null && i + W <= Index + Size && i + W <= Buffer.Length; i += W)
			{
				int C;
				switch (Encoding)
				{
					case 3: C = Buffer[i] | (Buffer[i + 1] << 8); break;
					case 4: C = (Buffer[i] << 8) | Buffer[i + 1]; break;
					case 5: C = Buffer[i] | (Buffer[i + 1] << 8); break;
					case 6: C = (Buffer[i + 2] << 8) | Buffer[i + 3]; break;
					default: C = Buffer[i]; break;
				}
				Text.Append((char)C);
			}
			string S = Text.ToString();
			int Begin = S.IndexOf("-----BEGIN PGP ", StringComparison.Ordinal);
			if (Begin < 0)
				return -1;
			int End = S.IndexOf('\n', Begin);
			if (End < 0)
				return -1;
			return S.Substring(Begin, End - Begin).StartsWith("-----BEGIN PGP SIGNED MESSAGE", StringComparison.Ordinal) ? 1 : 0;
		}
	}
}
