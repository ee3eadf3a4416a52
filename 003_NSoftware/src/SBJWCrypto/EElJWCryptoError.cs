/*
 * Defines the exception type that the JSON web crypto helpers throw. It derives from
 * ESecureBlackboxError and adds no fields or behavior: each constructor passes its arguments,
 * unchanged and in the same order, to the base constructor with the matching parameter list. The
 * helpers in __Global throw it for missing JSON values, values that are not objects, unknown
 * encryption algorithms and unknown compression names. They always use the single-message overload
 * and format the text themselves first.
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
	/// This class is used to represent JSON Web Cryptography errors.
	/// </summary>
	public class EElJWCryptoError : ESecureBlackboxError
	{
		/// <summary>
		/// Message-only form. Every throw in __Global uses this overload and builds any
		/// parameterised text with string.Format before the call, so the base receives finished
		/// text rather than a template.
		/// </summary>
		public EElJWCryptoError(string AMessage) : base(AMessage)
		{
		}

		/// <summary>
		/// Carries a numeric error code next to the text. The code is passed through without being
		/// checked or interpreted here.
		/// </summary>
		public EElJWCryptoError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Adds a second, supplementary code. Both integers reach the base constructor in the order
		/// given.
		/// </summary>
		public EElJWCryptoError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Hands the caught exception to the base constructor, so the underlying failure travels
		/// with this error.
		/// </summary>
		public EElJWCryptoError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// The flag is forwarded unchanged. Whether the code ends up in the message text is left to
		/// the base class, not decided here.
		/// </summary>
		public EElJWCryptoError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// The overloads from here to the next group take a format string plus one to four
		/// arguments, and differ only in int or string parameter types. C# picks one by the static
		/// argument types: (code, fmt, "kty", 2) binds to the string,int form, while (code, fmt, 2,
		/// "kty") binds to the int,string form. Adding an overload with the same shape as an
		/// existing one would not compile.
		/// </summary>
		public EElJWCryptoError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElJWCryptoError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElJWCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElJWCryptoError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElJWCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElJWCryptoError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElJWCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElJWCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElJWCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// Same pattern, with a supplementary code before the format string. Because the second
		/// parameter is int here and string above, a call like (code, 7, fmt, "x") lands in this
		/// group, while (code, fmt, "x") lands in the earlier one.
		/// </summary>
		public EElJWCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElJWCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElJWCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElJWCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElJWCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
