using System;
using SBConstants;
using SBPublicKeyCrypto;

namespace SBSSLCommon
{
	public partial class __Global
	{
		public static TElSSLEnvironment G_SSLEnvironment;
		private static readonly object G_SSLEnvironmentLock = new object();

		/// <summary>The shared TLS environment (memory manager, key-share pool), made on first use.</summary>
		public static TElSSLEnvironment SSLEnvironment()
		{
			if (G_SSLEnvironment == null)
			{
				lock (G_SSLEnvironmentLock)
				{
					if (G_SSLEnvironment == null)
						G_SSLEnvironment = new TElSSLEnvironment();
				}
			}
			return G_SSLEnvironment;
		}

		/// <summary>SSL 3.0 key-derivation salts: "A", "BB", "CCC", ... (RFC 6101 5.6.3 and 6.2.2).</summary>
		public static readonly byte[][] SingleKeys3 = MakeSingleKeys3();

		private static byte[][] MakeSingleKeys3()
		{
			byte[][] Result = new byte[26][];
			for (int i = 0; i < Result.Length; i++)
			{
				Result[i] = new byte[i + 1];
				for (int j = 0; j <= i; j++)
					Result[i][j] = (byte)('A' + i);
			}
			return Result;
		}

		/// <summary>TLS 1.3 groups the key-share pool keeps, in preference order (RFC 8446 4.2.7).</summary>
		public static readonly int[] SB_KSP_SUPPORTED_GROUPS = new int[] {
			SBSSLConstants.__Global.SB_EC_TLS_X25519, SBSSLConstants.__Global.SB_EC_TLS_SECP256R1,
			SBSSLConstants.__Global.SB_EC_TLS_SECP384R1, SBSSLConstants.__Global.SB_EC_TLS_SECP521R1,
			SBSSLConstants.__Global.SB_EC_TLS_X448, SBSSLConstants.__Global.SB_EC_TLS_FFDHE2048,
			SBSSLConstants.__Global.SB_EC_TLS_FFDHE3072, SBSSLConstants.__Global.SB_EC_TLS_FFDHE4096,
			SBSSLConstants.__Global.SB_EC_TLS_FFDHE6144, SBSSLConstants.__Global.SB_EC_TLS_FFDHE8192 };

		/// <summary>The finite-field groups of RFC 7919, as group ids, sizes, primes (hex) and generators.</summary>
		public static readonly int[] SB_TLS13_FFDHE_GROUP_CONSTS = new int[] {
			SBSSLConstants.__Global.SB_EC_TLS_FFDHE2048, SBSSLConstants.__Global.SB_EC_TLS_FFDHE3072,
			SBSSLConstants.__Global.SB_EC_TLS_FFDHE4096, SBSSLConstants.__Global.SB_EC_TLS_FFDHE6144,
			SBSSLConstants.__Global.SB_EC_TLS_FFDHE8192 };
		public static readonly int[] SB_TLS13_FFDHE_GROUP_BITS = new int[] { 2048, 3072, 4096, 6144, 8192 };
		public static readonly byte[] SB_TLS13_FFDHE_GENERATORS = new byte[] { 2, 2, 2, 2, 2 };
		public static readonly string[] SB_TLS13_FFDHE_PRIMES = new string[] {
			"FFFFFFFFFFFFFFFFADF85458A2BB4A9AAFDC5620273D3CF1D8B9C583CE2D3695A9E13641146433FBCC939DCE249B3EF9"
				+ "7D2FE363630C75D8F681B202AEC4617AD3DF1ED5D5FD65612433F51F5F066ED0856365553DED1AF3B557135E7F57C935"
				+ "984F0C70E0E68B77E2A689DAF3EFE8721DF158A136ADE73530ACCA4F483A797ABC0AB182B324FB61D108A94BB2C8E3FB"
				+ "B96ADAB760D7F4681D4F42A3DE394DF4AE56EDE76372BB190B07A7C8EE0A6D709E02FCE1CDF7E2ECC03404CD28342F61"
				+ "9172FE9CE98583FF8E4F1232EEF28183C3FE3B1B4C6FAD733BB5FCBC2EC22005C58EF1837D1683B2C6F34A26C1B2EFFA"
				+ "886B423861285C97FFFFFFFFFFFFFFFF",
			"FFFFFFFFFFFFFFFFADF85458A2BB4A9AAFDC5620273D3CF1D8B9C583CE2D3695A9E13641146433FBCC939DCE249B3EF9"
				+ "7D2FE363630C75D8F681B202AEC4617AD3DF1ED5D5FD65612433F51F5F066ED0856365553DED1AF3B557135E7F57C935"
				+ "984F0C70E0E68B77E2A689DAF3EFE8721DF158A136ADE73530ACCA4F483A797ABC0AB182B324FB61D108A94BB2C8E3FB"
				+ "B96ADAB760D7F4681D4F42A3DE394DF4AE56EDE76372BB190B07A7C8EE0A6D709E02FCE1CDF7E2ECC03404CD28342F61"
				+ "9172FE9CE98583FF8E4F1232EEF28183C3FE3B1B4C6FAD733BB5FCBC2EC22005C58EF1837D1683B2C6F34A26C1B2EFFA"
				+ "886B4238611FCFDCDE355B3B6519035BBC34F4DEF99C023861B46FC9D6E6C9077AD91D2691F7F7EE598CB0FAC186D91C"
				+ "AEFE130985139270B4130C93BC437944F4FD4452E2D74DD364F2E21E71F54BFF5CAE82AB9C9DF69EE86D2BC522363A0D"
				+ "ABC521979B0DEADA1DBF9A42D5C4484E0ABCD06BFA53DDEF3C1B20EE3FD59D7C25E41D2B66C62E37FFFFFFFFFFFFFFFF",
			"FFFFFFFFFFFFFFFFADF85458A2BB4A9AAFDC5620273D3CF1D8B9C583CE2D3695A9E13641146433FBCC939DCE249B3EF9"
				+ "7D2FE363630C75D8F681B202AEC4617AD3DF1ED5D5FD65612433F51F5F066ED0856365553DED1AF3B557135E7F57C935"
				+ "984F0C70E0E68B77E2A689DAF3EFE8721DF158A136ADE73530ACCA4F483A797ABC0AB182B324FB61D108A94BB2C8E3FB"
				+ "B96ADAB760D7F4681D4F42A3DE394DF4AE56EDE76372BB190B07A7C8EE0A6D709E02FCE1CDF7E2ECC03404CD28342F61"
				+ "9172FE9CE98583FF8E4F1232EEF28183C3FE3B1B4C6FAD733BB5FCBC2EC22005C58EF1837D1683B2C6F34A26C1B2EFFA"
				+ "886B4238611FCFDCDE355B3B6519035BBC34F4DEF99C023861B46FC9D6E6C9077AD91D2691F7F7EE598CB0FAC186D91C"
				+ "AEFE130985139270B4130C93BC437944F4FD4452E2D74DD364F2E21E71F54BFF5CAE82AB9C9DF69EE86D2BC522363A0D"
				+ "ABC521979B0DEADA1DBF9A42D5C4484E0ABCD06BFA53DDEF3C1B20EE3FD59D7C25E41D2B669E1EF16E6F52C3164DF4FB"
				+ "7930E9E4E58857B6AC7D5F42D69F6D187763CF1D5503400487F55BA57E31CC7A7135C886EFB4318AED6A1E012D9E6832"
				+ "A907600A918130C46DC778F971AD0038092999A333CB8B7A1A1DB93D7140003C2A4ECEA9F98D0ACC0A8291CDCEC97DCF"
				+ "8EC9B55A7F88A46B4DB5A851F44182E1C68A007E5E655F6AFFFFFFFFFFFFFFFF",
			"FFFFFFFFFFFFFFFFADF85458A2BB4A9AAFDC5620273D3CF1D8B9C583CE2D3695A9E13641146433FBCC939DCE249B3EF9"
				+ "7D2FE363630C75D8F681B202AEC4617AD3DF1ED5D5FD65612433F51F5F066ED0856365553DED1AF3B557135E7F57C935"
				+ "984F0C70E0E68B77E2A689DAF3EFE8721DF158A136ADE73530ACCA4F483A797ABC0AB182B324FB61D108A94BB2C8E3FB"
				+ "B96ADAB760D7F4681D4F42A3DE394DF4AE56EDE76372BB190B07A7C8EE0A6D709E02FCE1CDF7E2ECC03404CD28342F61"
				+ "9172FE9CE98583FF8E4F1232EEF28183C3FE3B1B4C6FAD733BB5FCBC2EC22005C58EF1837D1683B2C6F34A26C1B2EFFA"
				+ "886B4238611FCFDCDE355B3B6519035BBC34F4DEF99C023861B46FC9D6E6C9077AD91D2691F7F7EE598CB0FAC186D91C"
				+ "AEFE130985139270B4130C93BC437944F4FD4452E2D74DD364F2E21E71F54BFF5CAE82AB9C9DF69EE86D2BC522363A0D"
				+ "ABC521979B0DEADA1DBF9A42D5C4484E0ABCD06BFA53DDEF3C1B20EE3FD59D7C25E41D2B669E1EF16E6F52C3164DF4FB"
				+ "7930E9E4E58857B6AC7D5F42D69F6D187763CF1D5503400487F55BA57E31CC7A7135C886EFB4318AED6A1E012D9E6832"
				+ "A907600A918130C46DC778F971AD0038092999A333CB8B7A1A1DB93D7140003C2A4ECEA9F98D0ACC0A8291CDCEC97DCF"
				+ "8EC9B55A7F88A46B4DB5A851F44182E1C68A007E5E0DD9020BFD64B645036C7A4E677D2C38532A3A23BA4442CAF53EA6"
				+ "3BB454329B7624C8917BDD64B1C0FD4CB38E8C334C701C3ACDAD0657FCCFEC719B1F5C3E4E46041F388147FB4CFDB477"
				+ "A52471F7A9A96910B855322EDB6340D8A00EF092350511E30ABEC1FFF9E3A26E7FB29F8C183023C3587E38DA0077D9B4"
				+ "763E4E4B94B2BBC194C6651E77CAF992EEAAC0232A281BF6B3A739C1226116820AE8DB5847A67CBEF9C9091B462D538C"
				+ "D72B03746AE77F5E62292C311562A846505DC82DB854338AE49F5235C95B91178CCF2DD5CACEF403EC9D1810C6272B04"
				+ "5B3B71F9DC6B80D63FDD4A8E9ADB1E6962A69526D43161C1A41D570D7938DAD4A40E329CD0E40E65FFFFFFFFFFFFFFFF",
			"FFFFFFFFFFFFFFFFADF85458A2BB4A9AAFDC5620273D3CF1D8B9C583CE2D3695A9E13641146433FBCC939DCE249B3EF9"
				+ "7D2FE363630C75D8F681B202AEC4617AD3DF1ED5D5FD65612433F51F5F066ED0856365553DED1AF3B557135E7F57C935"
				+ "984F0C70E0E68B77E2A689DAF3EFE8721DF158A136ADE73530ACCA4F483A797ABC0AB182B324FB61D108A94BB2C8E3FB"
				+ "B96ADAB760D7F4681D4F42A3DE394DF4AE56EDE76372BB190B07A7C8EE0A6D709E02FCE1CDF7E2ECC03404CD28342F61"
				+ "9172FE9CE98583FF8E4F1232EEF28183C3FE3B1B4C6FAD733BB5FCBC2EC22005C58EF1837D1683B2C6F34A26C1B2EFFA"
				+ "886B4238611FCFDCDE355B3B6519035BBC34F4DEF99C023861B46FC9D6E6C9077AD91D2691F7F7EE598CB0FAC186D91C"
				+ "AEFE130985139270B4130C93BC437944F4FD4452E2D74DD364F2E21E71F54BFF5CAE82AB9C9DF69EE86D2BC522363A0D"
				+ "ABC521979B0DEADA1DBF9A42D5C4484E0ABCD06BFA53DDEF3C1B20EE3FD59D7C25E41D2B669E1EF16E6F52C3164DF4FB"
				+ "7930E9E4E58857B6AC7D5F42D69F6D187763CF1D5503400487F55BA57E31CC7A7135C886EFB4318AED6A1E012D9E6832"
				+ "A907600A918130C46DC778F971AD0038092999A333CB8B7A1A1DB93D7140003C2A4ECEA9F98D0ACC0A8291CDCEC97DCF"
				+ "8EC9B55A7F88A46B4DB5A851F44182E1C68A007E5E0DD9020BFD64B645036C7A4E677D2C38532A3A23BA4442CAF53EA6"
				+ "3BB454329B7624C8917BDD64B1C0FD4CB38E8C334C701C3ACDAD0657FCCFEC719B1F5C3E4E46041F388147FB4CFDB477"
				+ "A52471F7A9A96910B855322EDB6340D8A00EF092350511E30ABEC1FFF9E3A26E7FB29F8C183023C3587E38DA0077D9B4"
				+ "763E4E4B94B2BBC194C6651E77CAF992EEAAC0232A281BF6B3A739C1226116820AE8DB5847A67CBEF9C9091B462D538C"
				+ "D72B03746AE77F5E62292C311562A846505DC82DB854338AE49F5235C95B91178CCF2DD5CACEF403EC9D1810C6272B04"
				+ "5B3B71F9DC6B80D63FDD4A8E9ADB1E6962A69526D43161C1A41D570D7938DAD4A40E329CCFF46AAA36AD004CF600C838"
				+ "1E425A31D951AE64FDB23FCEC9509D43687FEB69EDD1CC5E0B8CC3BDF64B10EF86B63142A3AB8829555B2F747C932665"
				+ "CB2C0F1CC01BD70229388839D2AF05E454504AC78B7582822846C0BA35C35F5C59160CC046FD8251541FC68C9C86B022"
				+ "BB7099876A460E7451A8A93109703FEE1C217E6C3826E52C51AA691E0E423CFC99E9E31650C1217B624816CDAD9A95F9"
				+ "D5B8019488D9C0A0A1FE3075A577E23183F81D4A3F2FA4571EFC8CE0BA8A4FE8B6855DFE72B0A66EDED2FBABFBE58A30"
				+ "FAFABE1C5D71A87E2F741EF8C1FE86FEA6BBFDE530677F0D97D11D49F7A8443D0822E506A9F4614E011E2A94838FF88C"
				+ "D68C8BB7C5C6424CFFFFFFFFFFFFFFFF" };

		/// <summary>The library's curve id for each TLS named curve 1..30 (index = TLS id - 1); 25088 is "unknown".</summary>
		private const int SB_EC_UNKNOWN = 25088;
		private static readonly int[] TlsCurves = new int[] {
			25108, 25109, 25110, 25111, 25112, 25113, 25114, 25115, 25116, 25117, 25118, 25119, 25120, 25121, // sect163k1 .. sect571r1
			25093, 25094, 25095, 25096, 25097, 25098, 25099, 25100, 25101, 25102, 25103, // secp160k1 .. secp521r1
			25159, 25163, 25165, // brainpoolP256r1, P384r1, P512r1
			25167, 25168 }; // x25519, x448

		/// <summary>TLS named-curve id of a curve; 25088 when TLS has no id for it.</summary>
		public static int GetTlsCurveByCurve(int Curve)
		{
			for (int i = 0; i < TlsCurves.Length; i++)
				if (TlsCurves[i] == Curve)
					return i + SBSSLConstants.__Global.SB_EC_TLS_NAMED_CURVE_FIRST;
			return SB_EC_UNKNOWN;
		}

		/// <summary>Curve of a TLS named-curve id; 25088 (unknown) for any other id.</summary>
		public static int GetCurveByTlsCurve(int TlsCurve)
		{
			if (TlsCurve >= SBSSLConstants.__Global.SB_EC_TLS_NAMED_CURVE_FIRST && TlsCurve <= SBSSLConstants.__Global.SB_EC_TLS_NAMED_CURVE_LAST)
				return TlsCurves[TlsCurve - SBSSLConstants.__Global.SB_EC_TLS_NAMED_CURVE_FIRST];
			return SB_EC_UNKNOWN;
		}

		/// <summary>Hash algorithm id of a cipher suite's digest.</summary>
		public static int ConvertSSLDigestAlgorithm(TSBDigestAlgorithm Alg)
		{
			switch (Alg)
			{
				case TSBDigestAlgorithm.daMD5: return SBConstants.__Global.SB_ALGORITHM_DGST_MD5;
				case TSBDigestAlgorithm.daSHA: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
				case TSBDigestAlgorithm.daSHA256: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
				case TSBDigestAlgorithm.daSHA384: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA384;
				case TSBDigestAlgorithm.daSHA512: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA512;
				default: return SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			}
		}

		/// <summary>The alert of a wire alert-description byte (RFC 5246 7.2, RFC 8446 6.2).</summary>
		public static TSBAlertDescription ConvertSSLError(byte Code)
		{
			switch (Code)
			{
				case 0: return TSBAlertDescription.adCloseNotify;
				case 10: return TSBAlertDescription.adUnexpectedMessage;
				case 20: return TSBAlertDescription.adBadRecordMac;
				case 21: return TSBAlertDescription.adDecryptionFailed;
				case 22: return TSBAlertDescription.adRecordOverflow;
				case 30: return TSBAlertDescription.adDecompressionFailure;
				case 40: return TSBAlertDescription.adHandshakeFailure;
				case 41: return TSBAlertDescription.adNoCertificate;
				case 42: return TSBAlertDescription.adBadCertificate;
				case 43: return TSBAlertDescription.adUnsupportedCertificate;
				case 44: return TSBAlertDescription.adCertificateRevoked;
				case 45: return TSBAlertDescription.adCertificateExpired;
				case 46: return TSBAlertDescription.adCertificateUnknown;
				case 47: return TSBAlertDescription.adIllegalParameter;
				case 48: return TSBAlertDescription.adUnknownCa;
				case 49: return TSBAlertDescription.adAccessDenied;
				case 50: return TSBAlertDescription.adDecodeError;
				case 51: return TSBAlertDescription.adDecryptError;
				case 60: return TSBAlertDescription.adExportRestriction;
				case 70: return TSBAlertDescription.adProtocolVersion;
				case 71: return TSBAlertDescription.adInsufficientSecurity;
				case 80: return TSBAlertDescription.adInternalError;
				case 86: return TSBAlertDescription.adInappropriateFallback;
				case 90: return TSBAlertDescription.adUserCanceled;
				case 100: return TSBAlertDescription.adNoRenegotiation;
				case 110: return TSBAlertDescription.adUnsupportedExtension;
				case 111: return TSBAlertDescription.adCertificateUnobtainable;
				case 112: return TSBAlertDescription.adUnrecognizedName;
				case 113: return TSBAlertDescription.adBadCertificateStatusResponse;
				case 114: return TSBAlertDescription.adBadCertificateHashValue;
				case 115: return TSBAlertDescription.adUnknownPSKIdentity;
				default: return TSBAlertDescription.adIllegalParameter;
			}
		}

		/// <summary>
		/// The wire alert-description byte of an alert (RFC 5246 7.2, RFC 8446 6.2); no_shared_cipher,
		/// which has no code of its own, goes out as handshake_failure.
		/// </summary>
		public static byte ConvertAlertDescriptionToSSLError(TSBAlertDescription Alert)
		{
			switch (Alert)
			{
				case TSBAlertDescription.adCloseNotify: return 0;
				case TSBAlertDescription.adUnexpectedMessage: return 10;
				case TSBAlertDescription.adBadRecordMac: return 20;
				case TSBAlertDescription.adDecryptionFailed: return 21;
				case TSBAlertDescription.adRecordOverflow: return 22;
				case TSBAlertDescription.adDecompressionFailure: return 30;
				case TSBAlertDescription.adNoCertificate: return 41;
				case TSBAlertDescription.adBadCertificate: return 42;
				case TSBAlertDescription.adUnsupportedCertificate: return 43;
				case TSBAlertDescription.adCertificateRevoked: return 44;
				case TSBAlertDescription.adCertificateExpired: return 45;
				case TSBAlertDescription.adCertificateUnknown: return 46;
				case TSBAlertDescription.adIllegalParameter: return 47;
				case TSBAlertDescription.adUnknownCa: return 48;
				case TSBAlertDescription.adAccessDenied: return 49;
				case TSBAlertDescription.adDecodeError: return 50;
				case TSBAlertDescription.adDecryptError: return 51;
				case TSBAlertDescription.adExportRestriction: return 60;
				case TSBAlertDescription.adProtocolVersion: return 70;
				case TSBAlertDescription.adInsufficientSecurity: return 71;
				case TSBAlertDescription.adInternalError: return 80;
				case TSBAlertDescription.adInappropriateFallback: return 86;
				case TSBAlertDescription.adUserCanceled: return 90;
				case TSBAlertDescription.adNoRenegotiation: return 100;
				case TSBAlertDescription.adUnsupportedExtension: return 110;
				case TSBAlertDescription.adCertificateUnobtainable: return 111;
				case TSBAlertDescription.adUnrecognizedName: return 112;
				case TSBAlertDescription.adBadCertificateStatusResponse: return 113;
				case TSBAlertDescription.adBadCertificateHashValue: return 114;
				case TSBAlertDescription.adUnknownPSKIdentity: return 115;
				default: return 40;
			}
		}

		/// <summary>The library error code that reports an alert.</summary>
		public static int ConvertAlertDescriptionToErrorCode(TSBAlertDescription Alert)
		{
			switch (Alert)
			{
				case TSBAlertDescription.adCloseNotify: return SBSSLConstants.__Global.ERROR_SSL_CLOSE_NOTIFY;
				case TSBAlertDescription.adUnexpectedMessage: return SBSSLConstants.__Global.ERROR_SSL_UNEXPECTED_MESSAGE;
				case TSBAlertDescription.adBadRecordMac: return SBSSLConstants.__Global.ERROR_SSL_BAD_RECORD_MAC;
				case TSBAlertDescription.adDecryptionFailed: return SBSSLConstants.__Global.ERROR_SSL_DECRYPTION_FAILED;
				case TSBAlertDescription.adRecordOverflow: return SBSSLConstants.__Global.ERROR_SSL_RECORD_OVERFLOW;
				case TSBAlertDescription.adDecompressionFailure: return SBSSLConstants.__Global.ERROR_SSL_DECOMPRESSION_FAILURE;
				case TSBAlertDescription.adHandshakeFailure: return SBSSLConstants.__Global.ERROR_SSL_HANDSHAKE_FAILURE;
				case TSBAlertDescription.adNoCertificate: return SBSSLConstants.__Global.ERROR_SSL_NO_CERTIFICATE;
				case TSBAlertDescription.adBadCertificate: return SBSSLConstants.__Global.ERROR_SSL_BAD_CERTIFICATE;
				case TSBAlertDescription.adUnsupportedCertificate: return SBSSLConstants.__Global.ERROR_SSL_UNSUPPORTED_CERTIFICATE;
				case TSBAlertDescription.adCertificateRevoked: return SBSSLConstants.__Global.ERROR_SSL_CERTIFICATE_REVOKED;
				case TSBAlertDescription.adCertificateExpired: return SBSSLConstants.__Global.ERROR_SSL_CERTIFICATE_EXPIRED;
				case TSBAlertDescription.adCertificateUnknown: return SBSSLConstants.__Global.ERROR_SSL_CERTIFICATE_UNKNOWN;
				case TSBAlertDescription.adIllegalParameter: return SBSSLConstants.__Global.ERROR_SSL_ILLEGAL_PARAMETER;
				case TSBAlertDescription.adUnknownCa: return SBSSLConstants.__Global.ERROR_SSL_UNKNOWN_CA;
				case TSBAlertDescription.adAccessDenied: return SBSSLConstants.__Global.ERROR_SSL_ACCESS_DENIED;
				case TSBAlertDescription.adDecodeError: return SBSSLConstants.__Global.ERROR_SSL_DECODE_ERROR;
				case TSBAlertDescription.adDecryptError: return SBSSLConstants.__Global.ERROR_SSL_DECRYPT_ERROR;
				case TSBAlertDescription.adExportRestriction: return SBSSLConstants.__Global.ERROR_SSL_EXPORT_RESTRICTION;
				case TSBAlertDescription.adProtocolVersion: return SBSSLConstants.__Global.ERROR_SSL_PROTOCOL_VERSION;
				case TSBAlertDescription.adInsufficientSecurity: return SBSSLConstants.__Global.ERROR_SSL_INSUFFICIENT_SECURITY;
				case TSBAlertDescription.adInternalError: return SBSSLConstants.__Global.ERROR_SSL_INTERNAL_ERROR;
				case TSBAlertDescription.adUserCanceled: return SBSSLConstants.__Global.ERROR_SSL_USER_CANCELED;
				case TSBAlertDescription.adNoRenegotiation: return SBSSLConstants.__Global.ERROR_SSL_NO_RENEGOTIATION;
				case TSBAlertDescription.adUnsupportedExtension: return SBSSLConstants.__Global.ERROR_SSL_UNSUPPORTED_EXTENSION;
				case TSBAlertDescription.adNoSharedCipher: return SBSSLConstants.__Global.ERROR_SSL_NO_SHARED_CIPHER;
				case TSBAlertDescription.adInappropriateFallback: return SBSSLConstants.__Global.ERROR_SSL_INAPPROPRIATE_FALLBACK;
				case TSBAlertDescription.adUnknownPSKIdentity: return SBSSLConstants.__Global.ERROR_SSL_UNKNOWN_PSK_IDENTITY;
				case TSBAlertDescription.adCertificateUnobtainable: return SBSSLConstants.__Global.ERROR_SSL_CERTIFICATE_UNOBTAINABLE;
				case TSBAlertDescription.adUnrecognizedName: return SBSSLConstants.__Global.ERROR_SSL_UNRECOGNIZED_NAME;
				case TSBAlertDescription.adBadCertificateStatusResponse: return SBSSLConstants.__Global.ERROR_SSL_BAD_CERTIFICATE_STATUS_RESPONSE;
				case TSBAlertDescription.adBadCertificateHashValue: return SBSSLConstants.__Global.ERROR_SSL_BAD_CERTIFICATE_HASH_VALUE;
				default: return SBSSLConstants.__Global.ERROR_SSL_UNKNOWN_PROTOCOL_ERROR;
			}
		}

		/// <summary>The alert sent for a certificate that failed validation, from the validator's reason flags (SBX509 vr*).</summary>
		public static TSBAlertDescription GetAlertDescriptionFromValidityReason(int Reason)
		{
			if ((Reason & SBX509.__Global.vrRevoked) != 0)
				return TSBAlertDescription.adCertificateRevoked;
			if ((Reason & (SBX509.__Global.vrExpired | SBX509.__Global.vrNotYetValid)) != 0)
				return TSBAlertDescription.adCertificateExpired;
			if ((Reason & (SBX509.__Global.vrUnknownCA | SBX509.__Global.vrCAUnauthorized)) != 0)
				return TSBAlertDescription.adUnknownCa;
			if ((Reason & SBX509.__Global.vrNoKeyUsage) != 0)
				return TSBAlertDescription.adUnsupportedCertificate;
			if ((Reason & (SBX509.__Global.vrBadData | SBX509.__Global.vrInvalidSignature | SBX509.__Global.vrIdentityMismatch | SBX509.__Global.vrBlocked)) != 0)
				return TSBAlertDescription.adBadCertificate;
			return TSBAlertDescription.adCertificateUnknown;
		}

		/// <summary>True for the error codes a rejected peer certificate ends in.</summary>
		public static bool IsCertificateValidationError(int ErrorCode)
		{
			return ErrorCode == SBSSLConstants.__Global.ERROR_SSL_BAD_CERTIFICATE
				|| ErrorCode == SBSSLConstants.__Global.ERROR_SSL_UNSUPPORTED_CERTIFICATE
				|| ErrorCode == SBSSLConstants.__Global.ERROR_SSL_CERTIFICATE_REVOKED
				|| ErrorCode == SBSSLConstants.__Global.ERROR_SSL_CERTIFICATE_EXPIRED
				|| ErrorCode == SBSSLConstants.__Global.ERROR_SSL_CERTIFICATE_UNKNOWN
				|| ErrorCode == SBSSLConstants.__Global.ERROR_SSL_UNKNOWN_CA
				|| ErrorCode == SBSSLConstants.__Global.ERROR_SSL_NO_CERT_VALIDATION_HANDLER;
		}

		/// <summary>Seconds since 1970-01-01 UTC (the gmt_unix_time of a hello random).</summary>
		public static uint GetSecondsCount()
		{
			return (uint)((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks / TimeSpan.TicksPerSecond);
		}

		/// <summary>DTLS-SRTP protection profiles (RFC 5764 4.1.2).</summary>
		private static readonly int[] SRTPProfileIDs = new int[] { 1, 2, 5, 6 };
		private static readonly string[] SRTPProfileNames = new string[] { "SRTP_AES128_CM_HMAC_SHA1_80", "SRTP_AES128_CM_HMAC_SHA1_32", "SRTP_NULL_HMAC_SHA1_80", "SRTP_NULL_HMAC_SHA1_32" };

		public static string GetSRTPProfileNameByID(int ID)
		{
			for (int i = 0; i < SRTPProfileIDs.Length; i++)
				if (SRTPProfileIDs[i] == ID)
					return SRTPProfileNames[i];
			return "";
		}

		public static int GetSRTPProfileIDByName(string Name)
		{
			for (int i = 0; i < SRTPProfileNames.Length; i++)
				if (string.Equals(SRTPProfileNames[i], Name, StringComparison.OrdinalIgnoreCase))
					return SRTPProfileIDs[i];
			return 0;
		}
	}

	public partial class TElSSLKeyShareProvider
	{
		/// <summary>A fresh key pair in one of the RFC 7919 groups: private exponent X and public value Y.</summary>
		protected internal TElSSLKeyShareInfo GenerateFFDHEKeyShare(int GroupIndex)
		{
			int i = Array.IndexOf(__Global.SB_TLS13_FFDHE_GROUP_CONSTS, GroupIndex);
			if (i < 0)
				throw new EElSSLError(SBSSLConstants.__Global.ERROR_SSL_GROUP_UNSUPPORTED, "The specified group is not supported");
			TElDHKeyMaterial keyMaterial = new TElDHKeyMaterial();
			try
			{
				keyMaterial.P = SBEncoding.__Global.Base16DecodeString(__Global.SB_TLS13_FFDHE_PRIMES[i]);
				keyMaterial.G = SBUtils.__Global.GetByteArrayFromByte(__Global.SB_TLS13_FFDHE_GENERATORS[i]);
				keyMaterial.PreserveGroupParameters = true;
				keyMaterial.Generate(__Global.SB_TLS13_FFDHE_GROUP_BITS[i]);
				TElSSLKeyShareInfo ksi = new TElSSLKeyShareInfo();
				ksi.KexAlgorithm = GroupIndex;
				ksi.PrivateValue = SBUtils.__Global.CloneArray(keyMaterial.X);
				ksi.PublicValue = SBUtils.__Global.CloneArray(keyMaterial.Y);
				return ksi;
			}
			finally
			{
				object o_ = keyMaterial;
				SBUtils.__Global.FreeAndNil(ref o_);
			}
		}
	}
}

namespace SBSSLCommon
{
	public partial class TElSignatureAlgorithmsSSLExtension
	{
		/// <summary>The TLS 1.3 scheme code of entry Index: hash value in the high byte, signature value in the low (the inverse of SetTLS13Algorithm).</summary>
		protected int GetTLS13Algorithm(int Index)
		{
			return ((FHashAlgorithms[Index] & 0xFF) << 8) | (FSigAlgorithms[Index] & 0xFF);
		}
	}
}
