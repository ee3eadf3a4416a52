/*
 * Holds shared helpers for PKCS#12 handling. These are the numeric error codes with their messages
 * and a routine that turns a code into a thrown EElPKCS12Error. Two routines read and write PBE
 * parameters as an ASN.1 SEQUENCE of an OCTET STRING salt and an INTEGER iteration count. IntToBuf
 * produces the big-endian INTEGER content bytes used when writing. CompareInt32Mem compares such
 * INTEGER contents while tolerating one leading zero byte on either side.
 */
using System;

using SBConstants;
using SBUtils;

namespace SBPKCS12
{
	public partial class __Global
	{
		/// <summary>
		/// Each error code below is this facility value plus an offset, running from 7937 (offset
		/// 1) to 7959 (offset 23).
		/// </summary>
		public const int ERROR_FACILITY_PKCS12 = 7936;
		public const int SB_PKCS12_ERROR_INVALID_ASN_DATA = 7937;
		public const int SB_PKCS12_ERROR_NO_DATA = 7938;
		public const int SB_PKCS12_ERROR_INVALID_DATA = 7939;
		public const int SB_PKCS12_ERROR_INVALID_VERSION = 7940;
		public const int SB_PKCS12_ERROR_INVALID_CONTENT = 7941;
		public const int SB_PKCS12_ERROR_INVALID_AUTHENTICATED_SAFE_DATA = 7942;
		public const int SB_PKCS12_ERROR_INVALID_MAC_DATA = 7943;
		public const int SB_PKCS12_ERROR_INVALID_SAFE_CONTENTS = 7944;
		public const int SB_PKCS12_ERROR_INVALID_SAFE_BAG = 7945;
		public const int SB_PKCS12_ERROR_INVALID_SHROUDED_KEY_BAG = 7946;
		public const int SB_PKCS12_ERROR_UNKNOWN_PBE_ALGORITHM = 7947;
		public const int SB_PKCS12_ERROR_INTERNAL_ERROR = 7948;
		public const int SB_PKCS12_ERROR_INVALID_PBE_ALGORITHM_PARAMS = 7949;
		public const int SB_PKCS12_ERROR_INVALID_CERT_BAG = 7950;
		public const int SB_PKCS12_ERROR_UNSUPPORTED_CERTIFICATE_TYPE = 7951;
		public const int SB_PKCS12_ERROR_INVALID_PRIVATE_KEY = 7952;
		public const int SB_PKCS12_ERROR_INVALID_MAC = 7953;
		public const int SB_PKCS12_ERROR_NO_CERTIFICATES = 7954;
		public const int SB_PKCS12_ERROR_INVALID_PASSWORD = 7955;
		public const int SB_PKCS12_ERROR_BUFFER_TOO_SMALL = 7956;
		public const int SB_PKCS12_ERROR_INVALID_CRL_BAG = 7957;
		public const int SB_PKCS12_ERROR_UNSUPPORTED_CRL_TYPE = 7958;
		public const int SB_PKCS12_ERROR_FORMAT_CHECK_SUCCEEDED = 7959;

		/// <summary>
		/// Messages chosen by RaisePKCS12Error; sPKCS12Error has a %d placeholder that receives the
		/// code for codes without a message of their own.
		/// </summary>
		internal const string sInvalidASNData = "Invalid ASN.1 sequence";
		internal const string sNoData = "No data";
		internal const string sInvalidData = "Invalid data";
		internal const string sInvalidVersion = "Invalid version";
		internal const string sInvalidContent = "Invalid content";
		internal const string sInvalidAuthSafeData = "Invalid authenticated safe data";
		internal const string sInvalidMACData = "Invalid MAC data";
		internal const string sInvalidSafeContents = "Invalid safe contents";
		internal const string sInvalidSafeBag = "Invalid safe bag";
		internal const string sShroudedKeyBag = "Shrowded key bag";
		internal const string sInvalidPBEAlgorithm = "invalid PBE algorithm";
		internal const string sInternalError = "Internal error";
		internal const string sInvalidPBEAlgoParams = "Invalid PBE algorithm";
		internal const string sInvalidCertBag = "Invalid certificate bag";
		internal const string sUnsupportedCertType = "Unsupported certificate type";
		internal const string sInvalidPrivateKey = "Invalid private key";
		internal const string sInvalidMAC = "Invalid MAC";
		internal const string sNoCertificates = "No certificates found";
		internal const string sInvalidPassword = "Invalid password";
		internal const string sBufferTooSmall = "Buffer too small";
		internal const string sPKCS12Error = "PKCS#12 error #%d";

		/// <summary>
		/// Encodes a non-negative int as minimal big-endian bytes with a leading zero added when
		/// the top bit is set, the layout SavePBEAlgorithmParams writes as INTEGER content.
		/// </summary>
		public static byte[] IntToBuf(int Number)
		{
			int RealSize;
			byte[] TmpBuf = null;
			byte[] Result = default(byte[]);

			// With zero the loop below would write nothing, so zero gets its own one-byte result.
			if (Number == 0)
			{
				Result = SBUtils.__Global.GetByteArrayFromByte(0);
			}
			else
			{
				// Five bytes leave room for up to four value bytes plus one extra leading zero.
				RealSize = 5;
				SBUtils.__Global.SetLength(ref TmpBuf, RealSize);
				// Bytes are written from the end backwards, lowest byte last, which gives
				// big-endian order; RealSize ends at the first byte used.
				while (Number > 0)
				{
					RealSize--;
					TmpBuf[RealSize] = (byte)(Number & 0xff);
					Number >>= 8;
				}
				// A set top bit would read as negative in two's complement, so a zero byte goes in
				// front. Example: 200 (0xC8) gives 00 C8, while 0x1234 gives 12 34.
				if ((TmpBuf[RealSize] & 0x80) != 0)
				{
					RealSize--;
					TmpBuf[RealSize] = 0;
				}
				// Copies the used tail, TmpBuf[RealSize] through TmpBuf[4], into a result of
				// exactly that length.
				SBUtils.__Global.SetLength(ref Result, TmpBuf == null ? 0 : TmpBuf.Length - RealSize);
				SBUtils.__Global.SBMove(TmpBuf, RealSize, Result, 0, Result == null ? 0 : Result.Length);
			}

			return Result;
		}

		/// <summary>
		/// Turns a PKCS#12 error code into a thrown EElPKCS12Error that carries the code and its
		/// matching message.
		/// </summary>
		public static void RaisePKCS12Error(int ErrorCode)
		{
			// Zero means no error, and the method returns without throwing.
			if (ErrorCode != 0)
			{
				switch (ErrorCode)
				{
					case SB_PKCS12_ERROR_INVALID_ASN_DATA:
						throw new EElPKCS12Error(ErrorCode, sInvalidASNData);
					case SB_PKCS12_ERROR_NO_DATA:
						throw new EElPKCS12Error(ErrorCode, sNoData);
					case SB_PKCS12_ERROR_INVALID_DATA:
						throw new EElPKCS12Error(ErrorCode, sInvalidData);
					case SB_PKCS12_ERROR_INVALID_VERSION:
						throw new EElPKCS12Error(ErrorCode, sInvalidVersion);
					case SB_PKCS12_ERROR_INVALID_CONTENT:
						throw new EElPKCS12Error(ErrorCode, sInvalidContent);
					case SB_PKCS12_ERROR_INVALID_AUTHENTICATED_SAFE_DATA:
						throw new EElPKCS12Error(ErrorCode, sInvalidAuthSafeData);
					case SB_PKCS12_ERROR_INVALID_MAC_DATA:
						throw new EElPKCS12Error(ErrorCode, sInvalidMACData);
					case SB_PKCS12_ERROR_INVALID_SAFE_CONTENTS:
						throw new EElPKCS12Error(ErrorCode, sInvalidSafeContents);
					case SB_PKCS12_ERROR_INVALID_SAFE_BAG:
						throw new EElPKCS12Error(ErrorCode, sInvalidSafeBag);
					case SB_PKCS12_ERROR_INVALID_SHROUDED_KEY_BAG:
						throw new EElPKCS12Error(ErrorCode, sShroudedKeyBag);
					case SB_PKCS12_ERROR_UNKNOWN_PBE_ALGORITHM:
						throw new EElPKCS12Error(ErrorCode, sInvalidPBEAlgorithm);
					case SB_PKCS12_ERROR_INTERNAL_ERROR:
						throw new EElPKCS12Error(ErrorCode, sInternalError);
					case SB_PKCS12_ERROR_INVALID_PBE_ALGORITHM_PARAMS:
						throw new EElPKCS12Error(ErrorCode, sInvalidPBEAlgoParams);
					case SB_PKCS12_ERROR_INVALID_CERT_BAG:
						throw new EElPKCS12Error(ErrorCode, sInvalidCertBag);
					case SB_PKCS12_ERROR_UNSUPPORTED_CERTIFICATE_TYPE:
						throw new EElPKCS12Error(ErrorCode, sUnsupportedCertType);
					case SB_PKCS12_ERROR_INVALID_PRIVATE_KEY:
						throw new EElPKCS12Error(ErrorCode, sInvalidPrivateKey);
					case SB_PKCS12_ERROR_INVALID_MAC:
						throw new EElPKCS12Error(ErrorCode, sInvalidMAC);
					case SB_PKCS12_ERROR_NO_CERTIFICATES:
						throw new EElPKCS12Error(ErrorCode, sNoCertificates);
					case SB_PKCS12_ERROR_INVALID_PASSWORD:
						throw new EElPKCS12Error(ErrorCode, sInvalidPassword);
					case SB_PKCS12_ERROR_BUFFER_TOO_SMALL:
						throw new EElPKCS12Error(ErrorCode, sBufferTooSmall);
					// Codes without a case of their own land here and get the generic message with
					// the number filled in. These include 7957 (SB_PKCS12_ERROR_INVALID_CRL_BAG),
					// 7958 and 7959.
					default:
						throw new EElPKCS12Error(ErrorCode, sPKCS12Error, ErrorCode);
				}
			}
		}

		internal static TByteArrayConst SB_OID_KEY_BAG = "\x2A\x86\x48\x86\xF7\x0D\x01\x0C\x0A\x01\x01";
		internal static TByteArrayConst SB_OID_PKCS8_SHROUDED_KEY_BAG = "\x2A\x86\x48\x86\xF7\x0D\x01\x0C\x0A\x01\x02";
		internal static TByteArrayConst SB_OID_CERT_BAG = "\x2A\x86\x48\x86\xF7\x0D\x01\x0C\x0A\x01\x03";
		internal static TByteArrayConst SB_OID_CRL_BAG = "\x2A\x86\x48\x86\xF7\x0D\x01\x0C\x0A\x01\x04";
		internal static TByteArrayConst SB_OID_SECRET_BAG = "\x2A\x86\x48\x86\xF7\x0D\x01\x0C\x0A\x01\x05";
		internal static TByteArrayConst SB_OID_SAFE_CONTENTS_BAG = "\x2A\x86\x48\x86\xF7\x0D\x01\x0C\x0A\x01\x06";
		internal static TByteArrayConst SB_OID_LOCAL_KEY_ID = "\x2A\x86\x48\x86\xF7\x0D\x01\x09\x15";
		internal static TByteArrayConst SB_OID_CERT_TYPE_X509 = "\x2A\x86\x48\x86\xF7\x0D\x01\x09\x16\x01";
		internal static TByteArrayConst SB_OID_CRL_TYPE_X509 = "\x2A\x86\x48\x86\xF7\x0D\x01\x09\x17\x01";

		internal const int SB_PKCS12_KEYDERIVATION_ID_KEY = 0x01;
		internal const int SB_PKCS12_KEYDERIVATION_ID_IV = 0x02;
		internal const int SB_PKCS12_KEYDERIVATION_ID_MAC = 0x03;

		/// <summary>
		/// Parses DER-style PBE parameters from Buffer and returns true only if the structure
		/// matches exactly.
		/// </summary>
		internal static bool ProcessPBEAlgorithmParams(byte[] Buffer, ref byte[] Salt, ref int Iterations)
		{
			byte[] MacBuf = SBUtils.__Global.EmptyArray();
			SBASN1Tree.TElASN1ConstrainedTag Tag = null;
			bool result = false;
			Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// Every mismatch returns false early; the finally block still frees Tag on those
				// paths.
				if (!Tag.LoadFromBuffer(Buffer))
				{
					return result;
				}
				// The buffer must hold exactly one top-level element, which must be a constructed
				// SEQUENCE with exactly two children.
				if (Tag.Count != 1)
				{
					return result;
				}
				if (!Tag.GetField(0).IsConstrained || (Tag.GetField(0).TagId != SBASN1Tree.__Global.SB_ASN1_SEQUENCE))
				{
					return result;
				}
				if (((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0))).Count != 2)
				{
					return result;
				}
				// The first child must be a primitive OCTET STRING and the second a primitive
				// INTEGER; only then are the casts to TElASN1SimpleTag below valid.
				if (((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0))).GetField(0).IsConstrained || (((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0))).GetField(0).TagId != SBASN1Tree.__Global.SB_ASN1_OCTETSTRING) ||
					((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0))).GetField(1).IsConstrained || (((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0))).GetField(1).TagId != SBASN1Tree.__Global.SB_ASN1_INTEGER))
				{
					return result;
				}
				// Salt and Iterations are assigned only after every check has passed, so on a
				// false return the caller's values are left untouched.
				Salt = ((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0))).GetField(0))).Content;
				MacBuf = ((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0))).GetField(1))).Content;
				// BufToInt turns the INTEGER content bytes into the iteration count.
				Iterations = BufToInt(MacBuf);
				result = true;
			}
			finally
			{
				{
					object tempObj = Tag;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					Tag = (SBASN1Tree.TElASN1ConstrainedTag)tempObj;
				}
			}
			return result;
		}

		/// <summary>
		/// Fills the caller-supplied Tag with PBE parameters and returns true in both branches.
		/// </summary>
		internal static bool SavePBEAlgorithmParams(byte[] Salt, int Iterations, SBASN1Tree.TElASN1ConstrainedTag Tag, SBPKCS5.TElPKCS5PBE PBE)
		{
			SBASN1Tree.TElASN1SimpleTag Field;

			if (PBE == null)
			{
				// Without a PBE object, Tag becomes a SEQUENCE of an OCTET STRING salt followed by
				// an INTEGER iteration count, the same layout ProcessPBEAlgorithmParams accepts.
				Tag.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
				Field = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
				Field.TagId = SBASN1Tree.__Global.SB_ASN1_OCTETSTRING;
				Field.Content = SBUtils.__Global.CloneArray(Salt);
				Field = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
				Field.TagId = SBASN1Tree.__Global.SB_ASN1_INTEGER;
				// IntToBuf adds a leading zero when the top bit is set: 2048 gives 08 00, while
				// 200 gives 00 C8.
				Field.Content = IntToBuf(Iterations);
			}
			else
			{
				// With a PBE object, Salt and Iterations are ignored and the object's stored
				// encryption parameters are loaded into Tag instead.
				Tag.LoadFromBuffer(PBE.EncryptionAlgorithmParams, 0, PBE.EncryptionAlgorithmParams == null ? 0 : PBE.EncryptionAlgorithmParams.Length);
				// Only this branch clears WriteHeader; the branch above leaves it as Tag had it.
				Tag.WriteHeader = false;
			}
			return true;
		}

		/// <summary>
		/// Compares two big-endian integer contents that may differ only by one leading zero byte,
		/// for example a value written with and without the padding IntToBuf adds.
		/// </summary>
		internal static bool CompareInt32Mem(byte[] Buffer1, byte[] Buffer2)
		{
			int Size1, Size2;

			bool result = false;
			Size1 = Buffer1 == null ? 0 : Buffer1.Length;
			Size2 = Buffer2 == null ? 0 : Buffer2.Length;
			// Sizes that differ by more than one can never match.
			if ((Size1 != Size2) && (Size1 + 1 != Size2) && (Size1 - 1 != Size2))
			{
				return result;
			}
			if (Size1 == Size2)
			{
				result = SBUtils.__Global.CompareMem(Buffer1, 0, Buffer2, 0);
			}
			else if (Size1 + 1 == Size2)
			{
				// Buffer2 is one byte longer, so it matches only if its extra first byte is zero
				// and the rest matches Buffer1. Example: {0x80} against {0x00, 0x80}.
				result = (Buffer2[0] == 0) && SBUtils.__Global.CompareMem(Buffer1, 0, Buffer2, 1);
			}
			else if (Size1 - 1 == Size2)
			{
				// This is the mirror case, where Buffer1 carries the extra leading zero.
				result = (Buffer1[0] == 0) && SBUtils.__Global.CompareMem(Buffer1, 1, Buffer2, 0);
			}
			return result;
		}
	}

	/// <summary>
	/// PKCS#12-specific exception whose constructors all pass their arguments unchanged to the
	/// matching ESecureBlackboxError constructor, so callers can catch PKCS#12 failures by type.
	/// </summary>
	public class EElPKCS12Error : SBBaseClasses.ESecureBlackboxError
	{
		public EElPKCS12Error(string AMessage) : base(AMessage)
		{
		}

		public EElPKCS12Error(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElPKCS12Error(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElPKCS12Error(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElPKCS12Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElPKCS12Error(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS12Error(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS12Error(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS12Error(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS12Error(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS12Error(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS12Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPKCS12Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPKCS12Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPKCS12Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS12Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS12Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS12Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS12Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	/// Adds no members; the static members of __Global can also be reached through this type name.
	/// </summary>
	public class Unit : __Global
	{
	}
}
