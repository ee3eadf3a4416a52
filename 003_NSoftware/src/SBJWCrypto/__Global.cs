/*
 * Shared helpers and lookup tables for the JSON web signing and encryption code. The class
 * re-exports the enum members under short names and holds the error texts, plus parallel arrays
 * that map each key type, algorithm, curve and compression to its textual name, key type and bit
 * size. The Parse methods walk the name arrays, indexing them by the enum's integer value, to turn
 * header strings into enum values. The Get and Save methods read and write base64 or base64url
 * members of a TElJsonObject, and throw EElJWCryptoError when a required member is absent.
 * JWEncrypt and JWDecrypt wrap TElJWEncryption for password-based compact encryption, and every
 * object created here is released with FreeAndNil in a finally block.
 */
using System;
using SBArrayUtils;
using SBJOSE;
using SBSMIMEUtils;
using SBJOSEUtils;
using SBConstants;
using SBSMIMEConstants;
using SBJOSEConstants;
using SBX509;
using SBASN1;
using SBMessages;
using SBCustomCertStorage;
using SBBinaryReader;
using SBBinaryWriter;
using SBSMIMECommon;
using SBRDN;
using SBUtils;
using SBCryptoProvTypes;
using SBJSON;
using SBLists;
using SBStringList;
using SBSSHKeyStorage;
using SBPKCS12;
using SBAttributes;
using SBOCSP;
using SBSMIMEMessageVerifier;
using SBPKCS7;
using SBPEM;
using SBBaseClasses;
using SBTypedefs;
using SBCryptoProv;
using SB68KeyAttributeCertificates;
using SB68Common;
using SBSMIMEMessageDecryptor;
using SBRSA;
using SBStrUtils;
using SBDNSUtils;
using SBHTTPConnectionClient;
using SBEncoding;
using SBCryptoProvDef;
using SBHTTPClient;
using SB68Constants;
using SBHMAC;
using SBRDNConst;
using SBDSAKeyStorage;
using SBCustomCrypto;
using SBX509Ext;
using SBConstantBuilder;
using SBRandom;
using SBWinCertTypes;
using SBJSONBase;
using SBSMIMECadesCommon;
using SB68ControlAttributes;
using SB68SecurityLabels;
using SBDSA;
using SBECCDefinitions;
using SBOSUtils;
using SBAlgorithmIdentifier;
using SB68SvceAuth;
using SBPublicKeyCrypto;
using SBASN1Tree;
using SB68EssCertIDv2;
using SBCommonCertStorage;
using SBURI;
using SBNTAttributes;
using SB68Sec;
using SBSSHStorage;
using SBASN1Types;
using SBHashFunction;
using SBECC;
using SBECCDBC;
using SBECCBC;
using SBMIMEConstants;
using SB68Plugins;
using SBTimestampRequest;
using SBSSHCommon;
using SBSMIMECommonTypes;
using SBPublicKeyCertStorage;
using SBSSHConstants;
using SBWinCertStorage;
using SB68SecLabelConstant;
using SBHTTPHeaders;
using SB68SecLabelCreateAbs;
using SBMIMESecurity;
using SB68CMSAuthEnvelopedData;
using SBASN1Tags;
using SBMIMEUtils;
using SBX509Types;
using SBJSONTokenizer;
using SB68SecLabelUpdateAbs;
using SB68ESSCommon;
using SBMessageStatus;
using SBCustomCertStorageMsgs;
using SB68GSSCommonUtils;
using SBBaseConstants;
using SBHTTPCommon;
using SBASN1Parser;
using SBCertValidation;
using SBInetUtil;
using SBPFXMAC;
using SBDigestInfo;
using SB68ESSCommonUtils;
using SBHTTPCommonHeaders;
using SBPublicKeyStorage;
using SBPublicKeyStorageCoreCommon;
using SBCryptoParamSet;
using SBJWTConst;
using SBPEMUtils;
using SB68AttrCert;
using SB68Base;
using SB68BaseClasses;
using SBOIDUtils;
using SBSSHCertStorage;
using SBPKCS7Utils;
using SBCertChainBuilder;
using SBStorageHelpers;
using SBJWT;
using SBWinCertStorageMsgs;
namespace SBJWCrypto
{
	/// <summary>
	/// Holds only static members, so creating an instance gives nothing beyond what the static
	/// calls already provide.
	/// </summary>
	public class __Global
	{
		/// <summary>
		/// Aliases of the enum members, letting code that imports this class write jwsalHS256
		/// instead of TSBJWSignAlgorithm.jwsalHS256. Each alias must stay equal to its enum member,
		/// because the tables below are indexed by those integer values.
		/// </summary>
		public const TSBJWKeyUse jwuseUnknown = TSBJWKeyUse.jwuseUnknown;
		public const TSBJWKeyUse jwuseSignature = TSBJWKeyUse.jwuseSignature;
		public const TSBJWKeyUse jwuseEncryption = TSBJWKeyUse.jwuseEncryption;
		public const TSBJWKeyType jwkUnknown = TSBJWKeyType.jwkUnknown;
		public const TSBJWKeyType jwkEllipticCurve = TSBJWKeyType.jwkEllipticCurve;
		public const TSBJWKeyType jwkOctetSequence = TSBJWKeyType.jwkOctetSequence;
		public const TSBJWKeyType jwkRSA = TSBJWKeyType.jwkRSA;
		public const TSBJWECCurve jwecUnknown = TSBJWECCurve.jwecUnknown;
		public const TSBJWECCurve jwecP256 = TSBJWECCurve.jwecP256;
		public const TSBJWECCurve jwecP384 = TSBJWECCurve.jwecP384;
		public const TSBJWECCurve jwecP521 = TSBJWECCurve.jwecP521;
		public const TSBJWECCurve jwecBP256R1 = TSBJWECCurve.jwecBP256R1;
		public const TSBJWECCurve jwecBP384R1 = TSBJWECCurve.jwecBP384R1;
		public const TSBJWECCurve jwecBP512R1 = TSBJWECCurve.jwecBP512R1;
		public const TSBJWSignAlgorithm jwsalUnknown = TSBJWSignAlgorithm.jwsalUnknown;
		public const TSBJWSignAlgorithm jwsalHS256 = TSBJWSignAlgorithm.jwsalHS256;
		public const TSBJWSignAlgorithm jwsalHS384 = TSBJWSignAlgorithm.jwsalHS384;
		public const TSBJWSignAlgorithm jwsalHS512 = TSBJWSignAlgorithm.jwsalHS512;
		public const TSBJWSignAlgorithm jwsalRS256 = TSBJWSignAlgorithm.jwsalRS256;
		public const TSBJWSignAlgorithm jwsalRS384 = TSBJWSignAlgorithm.jwsalRS384;
		public const TSBJWSignAlgorithm jwsalRS512 = TSBJWSignAlgorithm.jwsalRS512;
		public const TSBJWSignAlgorithm jwsalES256 = TSBJWSignAlgorithm.jwsalES256;
		public const TSBJWSignAlgorithm jwsalES384 = TSBJWSignAlgorithm.jwsalES384;
		public const TSBJWSignAlgorithm jwsalES512 = TSBJWSignAlgorithm.jwsalES512;
		public const TSBJWSignAlgorithm jwsalPS256 = TSBJWSignAlgorithm.jwsalPS256;
		public const TSBJWSignAlgorithm jwsalPS384 = TSBJWSignAlgorithm.jwsalPS384;
		public const TSBJWSignAlgorithm jwsalPS512 = TSBJWSignAlgorithm.jwsalPS512;
		public const TSBJWSignAlgorithm jwsalBP256R1 = TSBJWSignAlgorithm.jwsalBP256R1;
		public const TSBJWSignAlgorithm jwsalBP384R1 = TSBJWSignAlgorithm.jwsalBP384R1;
		public const TSBJWSignAlgorithm jwsalBP512R1 = TSBJWSignAlgorithm.jwsalBP512R1;
		public const TSBJWSignAlgorithm jwsalNone = TSBJWSignAlgorithm.jwsalNone;
		public const TSBJWEncAlgorithm jwealA128CBC_HS256 = TSBJWEncAlgorithm.jwealA128CBC_HS256;
		public const TSBJWEncAlgorithm jwealA192CBC_HS384 = TSBJWEncAlgorithm.jwealA192CBC_HS384;
		public const TSBJWEncAlgorithm jwealA256CBC_HS512 = TSBJWEncAlgorithm.jwealA256CBC_HS512;
		public const TSBJWEncAlgorithm jwealA128GCM = TSBJWEncAlgorithm.jwealA128GCM;
		public const TSBJWEncAlgorithm jwealA192GCM = TSBJWEncAlgorithm.jwealA192GCM;
		public const TSBJWEncAlgorithm jwealA256GCM = TSBJWEncAlgorithm.jwealA256GCM;
		public const TSBJWKeyAlgorithm jwkalUnknown = TSBJWKeyAlgorithm.jwkalUnknown;
		public const TSBJWKeyAlgorithm jwkalDirect = TSBJWKeyAlgorithm.jwkalDirect;
		public const TSBJWKeyAlgorithm jwkalRSA1_5 = TSBJWKeyAlgorithm.jwkalRSA1_5;
		public const TSBJWKeyAlgorithm jwkalRSA_OAEP = TSBJWKeyAlgorithm.jwkalRSA_OAEP;
		public const TSBJWKeyAlgorithm jwkalRSA_OAEP_256 = TSBJWKeyAlgorithm.jwkalRSA_OAEP_256;
		public const TSBJWKeyAlgorithm jwkalA128KW = TSBJWKeyAlgorithm.jwkalA128KW;
		public const TSBJWKeyAlgorithm jwkalA192KW = TSBJWKeyAlgorithm.jwkalA192KW;
		public const TSBJWKeyAlgorithm jwkalA256KW = TSBJWKeyAlgorithm.jwkalA256KW;
		public const TSBJWKeyAlgorithm jwkalECDH_ES = TSBJWKeyAlgorithm.jwkalECDH_ES;
		public const TSBJWKeyAlgorithm jwkalECDH_ES_A128KW = TSBJWKeyAlgorithm.jwkalECDH_ES_A128KW;
		public const TSBJWKeyAlgorithm jwkalECDH_ES_A192KW = TSBJWKeyAlgorithm.jwkalECDH_ES_A192KW;
		public const TSBJWKeyAlgorithm jwkalECDH_ES_A256KW = TSBJWKeyAlgorithm.jwkalECDH_ES_A256KW;
		public const TSBJWKeyAlgorithm jwkalA128GCMKW = TSBJWKeyAlgorithm.jwkalA128GCMKW;
		public const TSBJWKeyAlgorithm jwkalA192GCMKW = TSBJWKeyAlgorithm.jwkalA192GCMKW;
		public const TSBJWKeyAlgorithm jwkalA256GCMKW = TSBJWKeyAlgorithm.jwkalA256GCMKW;
		public const TSBJWKeyAlgorithm jwkalPBES2_HS256_A128KW = TSBJWKeyAlgorithm.jwkalPBES2_HS256_A128KW;
		public const TSBJWKeyAlgorithm jwkalPBES2_HS384_A192KW = TSBJWKeyAlgorithm.jwkalPBES2_HS384_A192KW;
		public const TSBJWKeyAlgorithm jwkalPBES2_HS512_A256KW = TSBJWKeyAlgorithm.jwkalPBES2_HS512_A256KW;
		public const TSBJWCompression jwcNone = TSBJWCompression.jwcNone;
		public const TSBJWCompression jwcDeflate = TSBJWCompression.jwcDeflate;
		public const TSBJWValidationResult jwvrSuccess = TSBJWValidationResult.jwvrSuccess;
		public const TSBJWValidationResult jwvrInvalidInput = TSBJWValidationResult.jwvrInvalidInput;
		public const TSBJWValidationResult jwvrNotSigned = TSBJWValidationResult.jwvrNotSigned;
		public const TSBJWValidationResult jwvrKeyNotFound = TSBJWValidationResult.jwvrKeyNotFound;
		public const TSBJWValidationResult jwvrInvalidSignature = TSBJWValidationResult.jwvrInvalidSignature;
		public const TSBJWValidationResult jwvrFailure = TSBJWValidationResult.jwvrFailure;
		public const TSBJWDecryptionResult jwdrSuccess = TSBJWDecryptionResult.jwdrSuccess;
		public const TSBJWDecryptionResult jwdrInvalidInput = TSBJWDecryptionResult.jwdrInvalidInput;
		public const TSBJWDecryptionResult jwdrKeyNotFound = TSBJWDecryptionResult.jwdrKeyNotFound;
		public const TSBJWDecryptionResult jwdrInvalidAuthTag = TSBJWDecryptionResult.jwdrInvalidAuthTag;
		public const TSBJWDecryptionResult jwdrInvalidCompression = TSBJWDecryptionResult.jwdrInvalidCompression;
		public const TSBJWDecryptionResult jwdrFailure = TSBJWDecryptionResult.jwdrFailure;
		/// <summary>
		/// Texts for EElJWCryptoError. The ones with {0} or {1} are string.Format templates, filled
		/// with a member or header name before throwing. For example, CheckJSONNotEmpty with name
		/// "x5c" yields Value "x5c" must not be empty.
		/// </summary>
		internal const string SEmptyKeySet = "Cannot perform the operation with empty key set";
		internal const string SEmptyPlaintext = "Cannot perform the operation on empty plaintext";
		internal const string SIncompleteKeyInformation = "Incomplete key information";
		internal const string SInvalidCompactEncrypted = "Invalid compact encoded encrypted JSON";
		internal const string SInvalidCompactSigned = "Invalid compact encoded signed JSON";
		internal const string SInvalidEncodedHeader = "Invalid encoded JSON signing/encryption header";
		internal const string SInvalidDecriptionInput = "Invalid decription input";
		internal const string SInvalidHeaderFormat = "Invalid JSON signing/encryption header format";
		internal const string SInvalidHeaderParams = "Invalid header params";
		internal const string SInvalidJWTFormat = "Invalid JWT format";
		internal const string SInvalidKeySet = "Key set cannot contains few keys with same ID and type";
		internal const string SInvalidKeyType = "Invalid key type";
		internal const string SInvalidCurve = "Invalid curve";
		internal const string SInvalidKeyInformation = "Invalid key information";
		internal const string SJSONObjectExpected = "JSON object expected";
		internal const string SKeyAbsent = "Key must be provided";
		internal const string SNoneSignAlgNotAllowed = "Signing algorithm \"none\" does not allowed";
		internal const string SUnsupportedKeyFormat = "Unsupported key format";
		internal const string SUnknownSignAlgorithm = "Unknown signing algorithm";
		internal const string SUnknownKeyAlgorithm = "Unknown key encrypt/agreement algorithm";
		internal const string SUnknownEncAlgorithm = "Unknown encryption algorithm";
		internal const string SUnknownCompression = "Unknown compression";
		internal const string SEmptyValueNotAllowed = "Value \"{0}\" must not be empty";
		internal const string SHeaderMustNotExists = "Header \"{0}\" must not exists";
		internal const string SKeyValueExpected = "Expected key with value \"{0}\" set to \"{1}\"";
		internal const string SRequiredArrayNotFound = "Required array \"{0}\" not found in JSON";
		internal const string SRequiredValueNotFound = "Required value \"{0}\" not found in JSON";
		internal const string SUnsupportedKeyValue = "Key contains value \"{0}\" which is not supported";
		internal const string SValueNotFoundInHeaders = "Required value \"{0}\" not found in headers";
		internal const string SKeys = "keys";
		/// <summary>
		/// Encodes the string's UTF-8 bytes through Base64UrlEncodeBytes, so non-ASCII text
		/// round-trips through Base64UrlDecode.
		/// </summary>
		public static string Base64UrlEncode(string Value)
		{
			string result = Base64UrlEncodeBytes(SBStrUtils.__Global.StrToUTF8(Value));
			return result;
		}
		public static string Base64UrlDecode(string Value)
		{
			// Reverses Base64UrlEncode: it turns the base64url text back into plain base64,
			// decodes the bytes and reads them as UTF-8.
			string result = SBStrUtils.__Global.UTF8ToStr(SBEncoding.__Global.Base64DecodeArray(SBEncoding.__Global.Base64UrlToBase64(Value)));
			return result;
		}
		/// <summary>
		/// Index 0 is the empty slot for jwkUnknown. ParseKeyType starts its loop at index 1, so an
		/// empty header never matches that slot and falls back to jwkUnknown by default instead.
		/// </summary>
		internal static readonly string[] SKeyTypeValues = { "", "EC", "oct", "RSA" };
		/// <summary>
		/// Entry order must match TSBJWSignAlgorithm, because ParseSignAlgorithm reads this array
		/// at (int)i. The last entry "none" maps to jwsalNone, which is distinct from the
		/// jwsalUnknown at index 0.
		/// </summary>
		internal static readonly string[] SSignAlgorithmValues = { "", "HS256", "HS384", "HS512", "RS256", "RS384", "RS512", "ES256", "ES384", "ES512", "PS256", "PS384", "PS512", "BP256R1", "BP384R1", "BP512R1", "none" };
		/// <summary>
		/// Parallel to TSBJWKeyAlgorithm and to KeyAlgKeys and KeyAlgBits, 18 entries each. For
		/// example, index 10 is "ECDH-ES+A192KW", which KeyAlgKeys maps to jwkEllipticCurve.
		/// </summary>
		internal static readonly string[] SKeyAlgorithmValues = { "", "dir", "RSA1_5", "RSA-OAEP", "RSA-OAEP-256", "A128KW", "A192KW", "A256KW", "ECDH-ES", "ECDH-ES+A128KW", "ECDH-ES+A192KW", "ECDH-ES+A256KW", "A128GCMKW", "A192GCMKW", "A256GCMKW", "PBES2-HS256+A128KW", "PBES2-HS384+A192KW", "PBES2-HS512+A256KW" };
		/// <summary>
		/// Unlike the other name tables, there is no empty slot: index 0 is A128CBC-HS256, matching
		/// the first member ParseEncAlgorithm loops from.
		/// </summary>
		internal static readonly string[] SEncAlgorithmValues = { "A128CBC-HS256", "A192CBC-HS384", "A256CBC-HS512", "A128GCM", "A192GCM", "A256GCM" };
		internal static readonly string[] SCompressionValues = { "", "DEF" };
		/// <summary>
		/// Curve names and ECCurveBits run in parallel, with index 0 as the unknown curve and 0
		/// bits. For example, "P-521" sits at index 3, beside 521.
		/// </summary>
		internal static readonly string[] SECCurveValues = { "", "P-256", "P-384", "P-521", "BP-256", "BP-384", "BP-512" };
		internal static readonly int[] ECCurveBits = { 0, 256, 384, 521, 256, 384, 512 };
		internal static readonly string[] SKeyUseValues = { "", "sig", "enc" };
		/// <summary>
		/// SignAlgKeys and SignAlgBits each have 17 entries, lined up with SSignAlgorithmValues.
		/// For example, index 8 is "ES384", paired with jwkEllipticCurve and 384, and index 5 is
		/// "RS384", paired with jwkRSA and 2048. The "none" and unknown slots hold jwkUnknown and
		/// 0.
		/// </summary>
		internal static readonly TSBJWKeyType[] SignAlgKeys = { TSBJWKeyType.jwkUnknown, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkUnknown };
		internal static readonly int[] SignAlgBits = { 0, 256, 384, 512, 2048, 2048, 2048, 256, 384, 521, 2048, 2048, 2048, 256, 384, 512, 0 };
		/// <summary>
		/// Entries line up with SKeyAlgorithmValues. The direct, ECDH-ES and PBES2 rows carry 0
		/// bits while the AES key-wrap rows carry 128, 192 or 256; for example, index 13
		/// "A192GCMKW" maps to jwkOctetSequence and 192.
		/// </summary>
		internal static readonly TSBJWKeyType[] KeyAlgKeys = { TSBJWKeyType.jwkUnknown, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkRSA, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkEllipticCurve, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkOctetSequence, TSBJWKeyType.jwkOctetSequence };
		internal static readonly int[] KeyAlgBits = { 0, 0, 2048, 2048, 2048, 128, 192, 256, 0, 0, 0, 0, 128, 192, 256, 0, 0, 0 };
		/// <summary>
		/// Each of these four tables has six entries, parallel to SEncAlgorithmValues. The three
		/// CBC rows have a nonzero hash ID and IV size 16, while the three GCM rows have hash ID 0
		/// and IV size 12.
		/// </summary>
		internal static readonly int[] EncAlgBits = { 256, 384, 512, 128, 192, 256 };
		internal static readonly int[] EncAlgID = { 28677, 28678, 28679, 28677, 28678, 28679 };
		internal static readonly int[] EncHashAlgID = { 29443, 29444, 29445, 0, 0, 0 };
		internal static readonly int[] EncIVSize = { 16, 16, 16, 12, 12, 12 };
		internal static readonly TSBJWValidationResult[] VerificationResults = { TSBJWValidationResult.jwvrSuccess, TSBJWValidationResult.jwvrInvalidSignature, TSBJWValidationResult.jwvrKeyNotFound, TSBJWValidationResult.jwvrFailure };
		internal static string Base64UrlEncodeBytes(byte[] Value)
		{
			// Turns standard base64 into the URL-safe alphabet. Base64UrlEncode and the Save
			// helpers rely on it for every base64url field they produce.
			string result = SBEncoding.__Global.Base64ToBase64Url(SBEncoding.__Global.Base64EncodeArray(Value, false));
			return result;
		}
		internal static void CheckJSONNotEmpty(byte[] Value, string ValueName)
		{
			// Null and zero-length arrays are treated alike, and both throw with the value's name
			// in the message.
			if (((Value != null) ? Value.Length : 0) == 0)
				throw new EElJWCryptoError(string.Format(SEmptyValueNotAllowed, ValueName));
		}
		internal static TElJsonObject GetJSONObject(TElJsonEntity JSON, bool FreeOnError)
		{
			TElJsonObject result;
			if (JSON is TElJsonObject)
				result = JSON as TElJsonObject;
			else
			{
				// When FreeOnError is set, the entity is freed before the throw. A caller passing
				// true must not touch its reference to JSON after this exception, because the
				// reassignment below only updates the local parameter. A null JSON also reaches
				// this branch, since the type test fails for null.
				if (FreeOnError)
				{
					object tempRefvar0 = JSON;
					SBUtils.__Global.FreeAndNil(ref tempRefvar0);
					JSON = (TElJsonEntity)tempRefvar0;
				}
				throw new EElJWCryptoError(SJSONObjectExpected);
			}
			return result;
		}
		internal static string GetJSONValue(TElJsonObject JSON, string ValueName)
		{
			// The as cast yields null both when the member is absent and when it exists but is not
			// a TElJsonValue, such as an array. Either case throws below.
			TElJsonValue TempValue = (JSON.GetValueIfExists(ValueName) as TElJsonValue);
			string result;
			if (TempValue != null)
				result = TempValue.AsString;
			else
				throw new EElJWCryptoError(string.Format(SRequiredValueNotFound, ValueName));
			return result;
		}
		internal static string GetJSONValueIfExists(TElJsonObject JSON, string ValueName, string DefValue)
		{
			// Same lookup as GetJSONValue, but a missing or non-value member returns DefValue
			// instead of throwing.
			TElJsonValue TempValue = (JSON.GetValueIfExists(ValueName) as TElJsonValue);
			string result;
			if (TempValue != null)
				result = TempValue.AsString;
			else
				result = DefValue;
			return result;
		}
		internal static byte[] GetJSONByteArray(TElJsonObject JSON, string ValueName, bool MustExists, bool Url, bool Int)
		{
			TElJsonValue TempValue = (JSON.GetValueIfExists(ValueName) as TElJsonValue);
			byte[] result = default(byte[]);
			if (TempValue != null)
			{
				// Url selects base64url decoding, which converts back to standard base64 first.
				// Otherwise the text is decoded as standard base64 directly.
				if (Url)
					result = SBEncoding.__Global.Base64DecodeArray(SBEncoding.__Global.Base64UrlToBase64(TempValue.AsString));
				else
					result = SBEncoding.__Global.Base64DecodeArray(TempValue.AsString);
			}
			else
			{
				// A missing optional member yields an array sized to zero by SetLength rather than
				// an exception, so callers test its length to detect absence.
				if (MustExists)
					throw new EElJWCryptoError(string.Format(SRequiredValueNotFound, ValueName));
				else
					SBUtils.__Global.SetLength(ref result, 0);
			}
			return result;
		}
		internal static byte[] GetJSONByteArrayUrl(TElJsonObject JSON, string ValueName, bool MustExists)
		{
			byte[] result = GetJSONByteArray(JSON, ValueName, MustExists, true, false);
			return result;
		}
		internal static byte[] GetJSONByteArrayUrlInt(TElJsonObject JSON, string ValueName, bool MustExists)
		{
			byte[] result = GetJSONByteArray(JSON, ValueName, MustExists, true, true);
			return result;
		}
		internal static int IsCompactSerialized(string Value)
		{
			string Token = null;
			TElStringTokenizer Tokenizer;
			int Index = 0;
			Tokenizer = new TElStringTokenizer();
			try
			{
				// Empty tokens are kept, so adjacent dots still count as a part. For example,
				// "a.b.c" returns 3 and "a..c" also returns 3. The result is the part count, not a
				// yes/no answer.
				Tokenizer.Delimiters = ".";
				Tokenizer.TrimSpaces = true;
				Tokenizer.ReturnEmptyTokens = true;
				Tokenizer.SourceString = Value;
				while (Tokenizer.GetNext(ref Token))
				{
					Index++;
				}
			}
			finally
			{
				object tempRefvar0 = Tokenizer;
				SBUtils.__Global.FreeAndNil(ref tempRefvar0);
				Tokenizer = (TElStringTokenizer)tempRefvar0;
			}
			return Index;
		}
		internal static string JWEncrypt(string Value, string Password, TElCustomCryptoProviderManager CryptoProviderManager)
		{
			TElJWEncryption Encryption = new TElJWEncryption();
			try
			{
				// All properties are set before EncryptToCompact, which runs with the fixed
				// content algorithm A128CBC-HS256, PBES2-HS256+A128KW key wrapping and a cty of
				// "jwk+json". The compact string is computed inside try, so it is taken before the
				// finally frees Encryption.
				Encryption.CryptoProviderManager = CryptoProviderManager;
				Encryption.EncAlgorithm = TSBJWEncAlgorithm.jwealA128CBC_HS256;
				Encryption.KeyAlgorithm = TSBJWKeyAlgorithm.jwkalPBES2_HS256_A128KW;
				Encryption.ProtectedHeader.SetStringValue("cty", "jwk+json");
				Encryption.PlaintextAsString = Value;
				return Encryption.EncryptToCompact(Password);
			}
			finally
			{
				object tempRefvar0 = Encryption;
				SBUtils.__Global.FreeAndNil(ref tempRefvar0);
				Encryption = (TElJWEncryption)tempRefvar0;
			}
		}
		internal static TElJsonObject JWDecrypt(string Value, string Password, TElCustomCryptoProviderManager CryptoProviderManager)
		{
			TElJWEncryption Encryption = new TElJWEncryption();
			try
			{
				Encryption.CryptoProviderManager = CryptoProviderManager;
				// The password key is freed in its own finally, before Encryption is freed in the
				// outer one.
				TElJWKey tempVar0 = Encryption.CreatePasswordKey(Password);
				TElJWKey Key = tempVar0;
				try
				{
					TElJsonObject result;
					try
					{
						// A false result from TryDecrypt and any exception both end as null.
						// Callers therefore cannot tell a wrong password from malformed input, and
						// only null signals failure.
						if (Encryption.TryDecrypt(Value, Key))
						{
							result = Encryption.PlaintextAsJSON;
						}
						else
						{
							result = null;
						}
						return result;
					}
					catch (Exception)
					{
						result = null;
						return result;
					}
				}
				finally
				{
					object tempRefvar1 = Key;
					SBUtils.__Global.FreeAndNil(ref tempRefvar1);
					Key = (TElJWKey)tempRefvar1;
				}
			}
			finally
			{
				object tempRefvar2 = Encryption;
				SBUtils.__Global.FreeAndNil(ref tempRefvar2);
				Encryption = (TElJWEncryption)tempRefvar2;
			}
		}
		internal static void ParseJSONByteArrayList(TElJsonObject JSON, string ValueName, TElByteArrayList List, bool MustExists, bool Url)
		{
			// The list is cleared first, so an absent optional array leaves it empty. A decoding
			// error partway through leaves the items added before it.
			List.Clear();
			TElJsonArray Arr = JSON.GetArrayIfExists(ValueName);
			if (Arr != null)
			{
				// Each element is read with GetStringValue and decoded using the same Url choice
				// as GetJSONByteArray.
				for (int i = 0, loopTo = Arr.Length - 1; i <= loopTo; i++)
				{
					byte[] val;
					if (Url)
						val = SBEncoding.__Global.Base64DecodeArray(SBEncoding.__Global.Base64UrlToBase64(Arr.GetStringValue(i)));
					else
						val = SBEncoding.__Global.Base64DecodeArray(Arr.GetStringValue(i));
					List.Add(val);
				}
			}
			else if (MustExists)
				throw new EElJWCryptoError(string.Format(SRequiredArrayNotFound, ValueName));
		}
		internal static TSBJWKeyType ParseKeyType(string Value)
		{
			TSBJWKeyType invariantResult = TSBJWKeyType.jwkUnknown;
			// The loop starts after the unknown member, so any unmatched name, empty included,
			// returns jwkUnknown. For example, "oct" matches index 2 and returns jwkOctetSequence.
			for (TSBJWKeyType i = TSBJWKeyType.jwkEllipticCurve, loopTo = TSBJWKeyType.jwkRSA; i <= loopTo; i = (TSBJWKeyType)((int)i + 1))
			{
				if (SBStrUtils.__Global.StringEquals(Value, SKeyTypeValues[(int)i], true))
				{
					invariantResult = i;
					break;
				}
			}
			return invariantResult;
		}
		internal static TSBJWSignAlgorithm ParseSignAlgorithm(string Value)
		{
			TSBJWSignAlgorithm invariantResult = TSBJWSignAlgorithm.jwsalUnknown;
			// The loop runs through to jwsalNone. The string "none" therefore parses to jwsalNone
			// rather than jwsalUnknown, and callers that must refuse it check for that value
			// separately.
			for (TSBJWSignAlgorithm i = TSBJWSignAlgorithm.jwsalHS256, loopTo = TSBJWSignAlgorithm.jwsalNone; i <= loopTo; i = (TSBJWSignAlgorithm)((int)i + 1))
			{
				if (SBStrUtils.__Global.StringEquals(Value, SSignAlgorithmValues[(int)i], true))
				{
					invariantResult = i;
					break;
				}
			}
			return invariantResult;
		}
		internal static TSBJWKeyAlgorithm ParseKeyAlgorithm(string Value)
		{
			TSBJWKeyAlgorithm invariantResult = TSBJWKeyAlgorithm.jwkalUnknown;
			// For example, "RSA-OAEP-256" matches index 4 and returns jwkalRSA_OAEP_256. A name
			// not in the table returns jwkalUnknown without throwing.
			for (TSBJWKeyAlgorithm i = TSBJWKeyAlgorithm.jwkalDirect, loopTo = TSBJWKeyAlgorithm.jwkalPBES2_HS512_A256KW; i <= loopTo; i = (TSBJWKeyAlgorithm)((int)i + 1))
			{
				if (SBStrUtils.__Global.StringEquals(Value, SKeyAlgorithmValues[(int)i], true))
				{
					invariantResult = i;
					break;
				}
			}
			return invariantResult;
		}
		internal static TSBJWEncAlgorithm ParseEncAlgorithm(string Value)
		{
			// Unlike the other Parse methods, a name that matches no entry throws instead of
			// returning a fallback value.
			for (TSBJWEncAlgorithm i = TSBJWEncAlgorithm.jwealA128CBC_HS256, loopTo = TSBJWEncAlgorithm.jwealA256GCM; i <= loopTo; i = (TSBJWEncAlgorithm)((int)i + 1))
			{
				if (SBStrUtils.__Global.StringEquals(Value, SEncAlgorithmValues[(int)i], true))
				{
					return i;
				}
			}
			throw new EElJWCryptoError(SUnknownEncAlgorithm);
		}
		internal static TSBJWCompression ParseCompression(string Value)
		{
			// Only "DEF" is checked for a match here, before the emptiness test, because an empty
			// string maps to jwcNone. Any other text throws.
			if (SBStrUtils.__Global.StringEquals(Value, SCompressionValues[1], true))
				return TSBJWCompression.jwcDeflate;
			else if (SBStrUtils.__Global.StringIsEmpty(Value))
				return TSBJWCompression.jwcNone;
			else
				throw new EElJWCryptoError(SUnknownCompression);
		}
		internal static void SaveStringToJSON(TElJsonObject JSON, string Name, string Value)
		{
			// Empty strings are skipped, so an unset field is left out of the JSON rather than
			// written as "". An existing member with that name is not removed.
			if (!SBStrUtils.__Global.StringIsEmpty(Value))
				JSON.SetStringValue(Name, Value);
		}
		internal static void SaveByteArrayToJSON(TElJsonObject JSON, string Name, byte[] Value, bool Url)
		{
			// Null or empty arrays write nothing, which pairs with GetJSONByteArray returning an
			// empty array when the member is missing.
			if (((Value != null) ? Value.Length : 0) > 0)
			{
				if (Url)
					JSON.SetStringValue(Name, SBEncoding.__Global.Base64ToBase64Url(SBEncoding.__Global.Base64EncodeArray(Value, false)));
				else
					JSON.SetStringValue(Name, SBEncoding.__Global.Base64EncodeArray(Value, false));
			}
		}
		internal static void SaveByteArrayUrlToJSON(TElJsonObject JSON, string Name, byte[] Value)
		{
			SaveByteArrayToJSON(JSON, Name, Value, true);
		}
		internal static void SaveByteArrayUrlIntToJSON(TElJsonObject JSON, string Name, byte[] Value)
		{
			SaveByteArrayToJSON(JSON, Name, Value, true);
		}
		internal static void SaveByteArrayListToJSON(TElJsonObject JSON, string Name, TElByteArrayList List, bool Url)
		{
			TElJsonArray Arr = new TElJsonArray();
			try
			{
				// An empty list still writes an empty array member, unlike SaveByteArrayToJSON,
				// which skips empty values. The local array is freed after SetArray in the finally
				// block.
				for (int i = 0, loopTo = List.Count - 1; i <= loopTo; i++)
				{
					if (Url)
						Arr.Append(SBEncoding.__Global.Base64ToBase64Url(SBEncoding.__Global.Base64EncodeArray(List[i], false)));
					else
						Arr.Append(SBEncoding.__Global.Base64EncodeArray(List[i], false));
				}
				JSON.SetArray(Name, Arr);
			}
			finally
			{
				object tempRefvar0 = Arr;
				SBUtils.__Global.FreeAndNil(ref tempRefvar0);
				Arr = (TElJsonArray)tempRefvar0;
			}
		}
		internal static int DoubleToInteger(double Value)
		{
			// Truncates toward zero: 2.9 gives 2 and -2.9 gives -2. Values outside the int range
			// give an unspecified result under C#'s default unchecked conversion.
			int result = (int)Math.Truncate(Value);
			return result;
		}
		public __Global()
		{
		}
	}
}
