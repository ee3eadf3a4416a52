/*
 * Holds the public-key unit's enum alias constants, its error message strings and XML parameter
 * name tables, plus helpers that turn key values to and from Base64 and read them out of XML key
 * documents. ParseXmlString strips comments with RemoveXmlComments, reads the outer element with
 * ParseNextXMLTag and checks its local name. It then walks the child elements, decoding each one
 * whose local name is in the given table into the slot with the same index through
 * ConvertFromBase64String. ConvertToBase64String is the encoding side and drops leading zero bytes
 * first. G_CheckKeyIntegrityBeforeUse and SB_PKC_BUFFER_SIZE are writable static fields shared by
 * every caller in the process.
 */
using System;
using SBUtils;
using SBConstants;
using SBBinTools;
using SBStrUtils;
using SBASN1;
using SBASN1Tree;
using SBASN1Types;
using SBProgress;
using SBEncoding;

namespace SBPublicKeyCrypto
{
	public static class __Global
	{
		public const TSBKeyStoreFormat ksfRaw = TSBKeyStoreFormat.ksfRaw;
		public const TSBKeyStoreFormat ksfPKCS8 = TSBKeyStoreFormat.ksfPKCS8;

		public const TSBPublicKeyOperation pkoEncrypt = TSBPublicKeyOperation.pkoEncrypt;
		public const TSBPublicKeyOperation pkoDecrypt = TSBPublicKeyOperation.pkoDecrypt;
		public const TSBPublicKeyOperation pkoSign = TSBPublicKeyOperation.pkoSign;
		public const TSBPublicKeyOperation pkoSignDetached = TSBPublicKeyOperation.pkoSignDetached;
		public const TSBPublicKeyOperation pkoVerify = TSBPublicKeyOperation.pkoVerify;
		public const TSBPublicKeyOperation pkoVerifyDetached = TSBPublicKeyOperation.pkoVerifyDetached;
		public const TSBPublicKeyOperation pkoDecryptKey = TSBPublicKeyOperation.pkoDecryptKey;

		public const TSBPublicKeyVerificationResult pkvrSuccess = TSBPublicKeyVerificationResult.pkvrSuccess;
		public const TSBPublicKeyVerificationResult pkvrInvalidSignature = TSBPublicKeyVerificationResult.pkvrInvalidSignature;
		public const TSBPublicKeyVerificationResult pkvrKeyNotFound = TSBPublicKeyVerificationResult.pkvrKeyNotFound;
		public const TSBPublicKeyVerificationResult pkvrFailure = TSBPublicKeyVerificationResult.pkvrFailure;

		public const TSBPublicKeyCryptoEncoding pkeBinary = TSBPublicKeyCryptoEncoding.pkeBinary;
		public const TSBPublicKeyCryptoEncoding pkeBase64 = TSBPublicKeyCryptoEncoding.pkeBase64;

		public const TSBRSAKeyFormat rsaPKCS1 = TSBRSAKeyFormat.rsaPKCS1;
		public const TSBRSAKeyFormat rsaOAEP = TSBRSAKeyFormat.rsaOAEP;
		public const TSBRSAKeyFormat rsaPSS = TSBRSAKeyFormat.rsaPSS;
		public const TSBRSAKeyFormat rsaX509 = TSBRSAKeyFormat.rsaX509;

		public const TSBRSAPublicKeyCryptoType rsapktPKCS1 = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
		public const TSBRSAPublicKeyCryptoType rsapktOAEP = TSBRSAPublicKeyCryptoType.rsapktOAEP;
		public const TSBRSAPublicKeyCryptoType rsapktPSS = TSBRSAPublicKeyCryptoType.rsapktPSS;
		public const TSBRSAPublicKeyCryptoType rsapktSSL3 = TSBRSAPublicKeyCryptoType.rsapktSSL3;

		public const TSBDSAKeyFormat dsaFIPS = TSBDSAKeyFormat.dsaFIPS;
		public const TSBDSAKeyFormat dsaX509 = TSBDSAKeyFormat.dsaX509;

		public const TSBDHKeyFormat dhRaw = TSBDHKeyFormat.dhRaw;
		public const TSBDHKeyFormat dhX509 = TSBDHKeyFormat.dhX509;

		public const TSBDHPublicKeyCryptoType dhpktPKCS1 = TSBDHPublicKeyCryptoType.dhpktPKCS1;
		public const TSBDHPublicKeyCryptoType dhpktRaw = TSBDHPublicKeyCryptoType.dhpktRaw;

		public const TSBRemoteSignatureType rstPKCS1 = TSBRemoteSignatureType.rstPKCS1;
		public const TSBRemoteSignatureType rstCMS = TSBRemoteSignatureType.rstCMS;

		internal static readonly TByteArrayConst SB_ALGSCHEME_PKCS1 = (TByteArrayConst)"pkcs#1";
		internal static readonly TByteArrayConst SB_ALGSCHEME_OAEP = (TByteArrayConst)"oaep";
		internal static readonly TByteArrayConst SB_ALGSCHEME_PSS = (TByteArrayConst)"pss";

		/// <summary>
		/// Process-wide switch, on by default; as a public static field, any assignment affects
		/// every later reader.
		/// </summary>
		public static bool G_CheckKeyIntegrityBeforeUse = true;

		internal const string SBufferTooSmall = "Output buffer is too small";
		/// <summary>
		/// Both this and SUnsupportedAlgorithmInt hold the same text and expect one format argument
		/// for {0}.
		/// </summary>
		internal const string SUnsupportedAlgorithm = "Unsupported algorithm: {0}";

		internal const string SUnsupportedAlgorithmInt = "Unsupported algorithm: {0}";
		internal const string SNotASigningAlgorithm = "Algorithm does not support signing";
		internal const string SFailedBase64Encode = "Encode to Base64 failed.";
		internal const string SFailedBase64Decode = "Decode from Base64 failed.";
		internal const string SInvalidPEM = "Invalid PEM data";
		internal const string SInvalidXML = "Invalid XML string";
		internal const string SPEMWriteError = "PEM write error";
		internal const string SInvalidKeyMaterialType = "Invalid key material type";
		internal const string SInvalidPublicKey = "Invalid public key";
		internal const string SInvalidSecretKey = "Invalid secret key";
		internal const string SInvalidPassphrase = "Invalid passphrase";
		internal const string SInputTooLong = "Input is too long";
		internal const string SPublicKeyNotFound = "Public key not found";
		internal const string SSecretKeyNotFound = "Secret key not found";
		internal const string SKeyNotFound = "Key not found";
		internal const string SKeyNotValid = "The key is invalid";
		internal const string SBadKeyMaterial = "Bad key material";
		internal const string SOnlyDetachedSigningSupported = "Only detached signatures are supported";
		internal const string SInvalidBase64Encoding = "Invalid Base64 encoding";
		internal const string SUnsupportedKeyMaterial = "Unsupported key material";
		internal const string SAsyncOperationFailed = "Async operation failed";
		internal const string SAsyncOperationPending = "Async operation pending";
		internal const string SNoAsyncOperationPending = "No async operation pending";
		internal const string SIncorrectFunctionCall = "Incorrect function call";
		internal const string SInvalidKeyParameters = "Invalid key parameters";

		internal const string SInvalidAlgorithmIdentifier = "Invalid algorithm identifier";

		/// <summary>
		/// 262144 is 256 * 1024; the field is writable, so it can be changed at run time.
		/// </summary>
		internal static int SB_PKC_BUFFER_SIZE = (int)262144;

		/// <summary>
		/// Order matters: ParseXmlString returns values at the index of the matching name here, so
		/// slot 0 holds Modulus and slot 7 holds InverseQ.
		/// </summary>
		internal static readonly String[] xmlRSAParamNames = new String[8] { "Modulus",
			"Exponent",
			"D",
			"P",
			"Q",
			"DP",
			"DQ",
			"InverseQ"
		};

		internal static readonly String[] xmlDSAParamNames = new String[5] { "P",
			"Q",
			"G",
			"Y",
			"X"
		};


		/// <summary>
		/// "G"/"Generator" and "Y"/"Public" are separate entries, so each spelling fills its own
		/// slot and the caller must check both; the ElGamal table below is identical.
		/// </summary>
		internal static readonly String[] xmlDHParamNames = new String[6] { "P",
			"G",
			"Y",
			"X",
			"Generator",
			"Public"
		};

		internal static readonly String[] xmlElGamalParamNames = new String[6] { "P",
			"G",
			"Y",
			"X",
			"Generator",
			"Public"
		};

		/// <summary>
		/// Treats Buf as a big-endian integer and encodes it without leading zero bytes, so
		/// {0,0,1,2} is encoded as {1,2}; a null, empty or all-zero buffer returns "".
		/// </summary>
		internal static String ConvertToBase64String(byte[] Buf)
		{
			byte[] Data = null;
			byte[] Encoded = null;
			int EncodedLen;
			int Start = 0;
			int Len = (Buf == null ? 0 : Buf.Length);
			// Skip zeros at the beginning of the integer
			while (Start < Len && Buf[Start] == 0)
			{
				++Start;
			}
			// A trimmed copy is made only when zeros were skipped; otherwise the whole buffer is
			// cloned, so the caller's array is never handed on.
			if (Start > 0)
			{
				Len -= Start;
				SBUtils.__Global.SetLength(ref Data, Len);
				if (Len > 0)
					SBUtils.__Global.SBMove(Buf, Start, Data, 0, Len);
			}
			else
			{
				Data = SBUtils.__Global.CloneArray(Buf);
			}
			if ((Data == null ? 0 : Data.Length) == 0)
			{
				return "";
			}
			EncodedLen = 0;
			// The first call runs with no output array and its result is ignored; only EncodedLen
			// is kept, to size Encoded for the second call, whose failure throws.
			SBEncoding.__Global.Base64Encode(Data, ref Encoded, ref EncodedLen, false);
			SBUtils.__Global.SetLength(ref Encoded, EncodedLen);
			{
				if (SBEncoding.__Global.Base64Encode(Data, ref Encoded, ref EncodedLen, false) == false)
				{
					throw new EElPublicKeyCryptoError(SFailedBase64Encode);
				}
			}
			// Trims Encoded to the length actually written.
			SBUtils.__Global.SetLength(ref Encoded, EncodedLen);
			String result = SBUtils.__Global.StringOfBytes(Encoded);
			SBUtils.__Global.ReleaseArrays(ref Data, ref Encoded);
			return result;
		}

		/// <summary>
		/// Null or empty input gives an empty array; otherwise every whitespace or control
		/// character is removed before decoding, so "QUJD\r\n" decodes exactly like "QUJD".
		/// </summary>
		internal static byte[] ConvertFromBase64String(String S)
		{
			byte[] SrcData = null;
			int DecodedLen;
			int I, P;
			byte[] result = null;
			if ((S == null ? 0 : S.Length) == 0)
			{
				SBUtils.__Global.SetLength(ref result, 0);
				return result;
			}
			// S.Length is an upper bound on the kept bytes; P counts them and later trims SrcData.
			SBUtils.__Global.SetLength(ref SrcData, (S == null ? 0 : S.Length));
			P = 0;
			{
				int
					LastIndex = (int)((S == null ? 0 : S.Length) - 1);
				I = 0;
				if (I <= LastIndex)
				{
					do
					{
						if ((byte)S[I] > 32 && !char.IsWhiteSpace(S[I]))
						{
							// The char is narrowed to a byte, so only its low 8 bits are kept.
							SrcData[P] = (byte)S[I];
							++P;
						}
						I++;
					} while (I != LastIndex + 1);
				}
			}
			SBUtils.__Global.SetLength(ref SrcData, P);
			DecodedLen = 0;
			// Same size-then-fill pattern as ConvertToBase64String: the first call only sets
			// DecodedLen, and a second call that is not erSuccess throws.
			SBEncoding.__Global.Base64Decode(SrcData, ref result, ref DecodedLen);
			SBUtils.__Global.SetLength(ref result, DecodedLen);
			{
				if (SBEncoding.__Global.Base64Decode(SrcData, ref result, ref DecodedLen) != TSBEncodingResult.erSuccess)
				{
					throw new EElPublicKeyCryptoError(SFailedBase64Decode);
				}
			}
			SBUtils.__Global.SetLength(ref result, DecodedLen);
			SBUtils.__Global.ReleaseArray(ref SrcData);
			return result;
		}

		/// <summary>
		/// Returns an array as long as ParamNames; names that do not appear leave null slots,
		/// unknown elements are skipped, and a repeated element overwrites the earlier value. For
		/// example
		/// "&lt;RSAKeyValue&gt;&lt;Modulus&gt;AQI=&lt;/Modulus&gt;&lt;Exponent&gt;AQAB&lt;/Exponent&gt;&lt;/RSAKeyValue&gt;"
		/// with xmlRSAParamNames gives slot 0 = {1,2}, slot 1 = {1,0,1} and null elsewhere.
		/// </summary>
		internal static byte[][] ParseXmlString(String Str, String KeyValueName, String[] ParamNames)
		{
			byte[][] result = null;
			String Content;
			String Name = null;
			String Body;
			int CurPos = 0;
			int I;
			Body = RemoveXmlComments(Str);
			Body = ParseNextXMLTag(Body, ref Name, ref CurPos);
			// The root is matched on its local name only, so any namespace prefix is accepted.
			if (Name != KeyValueName)
			{
				throw new EElPublicKeyCryptoError(SInvalidXML);
			}
			SBUtils.__Global.SetLength(ref result, (ParamNames == null ? 0 : ParamNames.Length));
			// Body now holds only the root's inner text, so positions restart at zero within it.
			CurPos = 0;
			// ParseNextXMLTag moves CurPos to the last index once no '<' remains, which ends the
			// loop.
			while (CurPos < (Body == null ? 0 : Body.Length) - 1)
			{
				Content = ParseNextXMLTag(Body, ref Name, ref CurPos);
				if (ParamNames != null)
				{
					for (I = 0; I < ParamNames.Length; I++)
					{
						if (Name == ParamNames[I])
						{
							result[I] = ConvertFromBase64String(Content);
							break;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Removes each "&lt;!--"..."--&gt;" span, searching again from the start of the string
		/// after every splice; it throws if no "--&gt;" exists or the first one comes before the
		/// first "&lt;!--".
		/// </summary>
		private static String RemoveXmlComments(String Str)
		{
			String result;
			int CommentStart, CommentEnd;
			result = Str;
			CommentStart = SBStrUtils.__Global.StringIndexOf(result, "<!--");
			while (CommentStart >= 0)
			{
				CommentEnd = SBStrUtils.__Global.StringIndexOf(result, "-->");
				if (CommentEnd < 0 || CommentEnd < CommentStart)
				{
					throw new EElPublicKeyCryptoError(SInvalidXML);
				}
				// CommentEnd + 3 skips past the three characters of "-->".
				result = SBStrUtils.__Global.StringSubstring(result, 0, CommentStart - 0) + SBStrUtils.__Global.StringSubstring(result, CommentEnd + 3);
				CommentStart = SBStrUtils.__Global.StringIndexOf(result, "<!--");
			}
			return result;
		}

		/// <summary>
		/// Scans from CurPos to the next '&lt;' and returns that element's inner text, with CurPos
		/// moved past its closing tag; a self-closing tag returns "" with CurPos after "/&gt;".
		/// LocalName gets the name without its prefix. Example:
		/// "&lt;a:Modulus&gt;AQI=&lt;/a:Modulus&gt;" from 0 gives Name "a:Modulus", LocalName
		/// "Modulus", result "AQI=" and CurPos 15 + 9 + 3 = 27.
		/// </summary>
		private static String ParseNextXMLTag(String Str, ref String LocalName, ref int CurPos)
		{
			String result;
			int P, Colon;
			P = CurPos;
			while (P < (Str == null ? 0 : Str.Length) - 1 && Str[P] != '<')
			{
				++P;
			}
			// A '<' found only at the last index, or none at all, means no further element: the
			// name and result are empty and no error is raised.
			if (P >= (Str == null ? 0 : Str.Length) - 1)
			{
				CurPos = P;
				LocalName = "";
				result = "";
				return result;
			}
			++P;
			CurPos = P;
			Colon = -1;
			while (P < (Str == null ? 0 : Str.Length) - 1 && Str[(int)(P)] > ' ' && Str[(int)(P)] != '>' && Str[(int)(P)] != '/')
			{
				++P;
				if (Str[(int)(P)] == ':')
				{
					if (Colon >= 0)
					{
						// A second colon in one name is rejected.
						throw new EElPublicKeyCryptoError(SInvalidXML);
					}
					Colon = P;
				}
			}
			// An empty name, as in "<>" or "< ", is invalid.
			if (P == CurPos)
			{
				throw new EElPublicKeyCryptoError(SInvalidXML);
			}
			String Name = SBStrUtils.__Global.StringSubstring(Str, CurPos, P - CurPos);
			if (Colon >= 0)
			{
				LocalName = SBStrUtils.__Global.StringSubstring(Str, (Colon) + 1, P - Colon - 1);
			}
			else
			{
				LocalName = Name;
			}
			// Skips any attributes up to '>' or '/'.
			while (P < (Str == null ? 0 : Str.Length) - 1 && Str[(int)(P)] != '>' && Str[(int)(P)] != '/')
			{
				++P;
			}
			if (P >= (Str == null ? 0 : Str.Length) - 1)
			{
				throw new EElPublicKeyCryptoError(SInvalidXML);
			}
			if (Str[(int)(P)] == '/')
			{
				++P;
				if (P >= (Str == null ? 0 : Str.Length) - 1 || Str[(int)(P)] != '>')
				{
					throw new EElPublicKeyCryptoError(SInvalidXML);
				}
				result = "";
				CurPos = P + 1;
				return result;
			}
			// The closing tag is searched from the start of the whole string using the full
			// prefixed name, and the first match must lie after the opening tag, or the input is
			// rejected.
			Colon = SBStrUtils.__Global.StringIndexOf(Str, "</" + Name + ">");
			if (Colon < P)
			{
				throw new EElPublicKeyCryptoError(SInvalidXML);
			}
			result = SBStrUtils.__Global.StringSubstring(Str, (P) + 1, Colon - P - 1);
			// The 3 covers the "</" and ">" around the name.
			CurPos = Colon + (Name == null ? 0 : Name.Length) + 3;
			return result;
		}
	}
}
