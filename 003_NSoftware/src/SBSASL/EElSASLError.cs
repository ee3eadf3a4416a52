/*
 * Defines the exception type that the SASL clients here raise, such as the XOAuth2 client when a
 * server reply cannot be parsed or reports failure. It has no logic of its own. Every constructor
 * hands its arguments unchanged to the matching ESecureBlackboxError constructor, so the base
 * class deals with the error code, the optional supplementary code, the message or message format,
 * the parameters and the inner exception. Pick the overload whose parameter types and order match
 * the values being reported, because the format variants differ only in those.
 */
using System;
using SBConstants;
using SBUtils;
using SBStrUtils;
using SBRndGen;
using SBSASLCommon;
using SBUITypes;
using SBPEM;
using SBASN1Tree;
using SBSymmetricCrypto;
using SBRandom;
using SBMath;
using SBRSA;
using SBRSAUtils;
using SBTimeValidation;
using SBTSPCommon;
using SBSP800_38BConst;
using SBSP800_38B;
using SBAES;
using SBCMAC;
using SBHash;
using SBECCUtils;
using SBECC;
using SBECCConst;
using SBPKIConst;
using SBPublicKeyCrypto;
using SBHTTPSConstants;
using SBUTF;
using SBLog;
using SBLists;
using SBBaseClasses;
using SBStringList;
using SBLDAPConstants;
using SBGOST28147Constants;
using SBCryptoProv;
using SBHashFunction;
using SBPasswordBasedEncryption;
using SBMessageDigestEncryption;
using SBDigestInfoCrypto;
using SBPEMUtils;
using SBDumper;
using SBHTTPS;
using SBTypeNetworkDiscovery;
using SBX509Extensions;
using SBX509;
using SBPFXCommon;
using SBPFX;
using SBPFXUtils;
using SBPKCS12;
using SBPKCS12Utils;
using SBNCrypto;
using SBNCryptoUtils;
using SBAppRes;
using SBTCPCustom;
using SBSockets;
using SBX509Utils;
using SBPListSets;
using SBCsr;
using SBCertValidation;
using SBGeneralizedTime;
using SBOCSP;
using SBCustomCertStorage;
using SBAudit;
using SBWinCertStorage;
using SBEncryption;
using SBBinaryReader;
using SBUniProvider;
using SBSharedResource;
using SBKAZTS;
using SBASN1;
using SBASN1Utils;

namespace SBSASL
{
	/// <summary>
	/// Internal, so code outside this assembly can catch these failures only as
	/// ESecureBlackboxError or a type above it.
	/// </summary>
	internal class EElSASLError : SBBaseClasses.ESecureBlackboxError
	{
		public EElSASLError(string AMessage) : base(AMessage)
		{
		}

		/// <summary>
		/// Error code plus a plain message; the XOAuth2 client uses this overload with codes 47702
		/// and 47703.
		/// </summary>
		public EElSASLError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// ASupplErrorCode is a second numeric code passed to the base class together with
		/// AErrorCode.
		/// </summary>
		public EElSASLError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElSASLError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// AInsertErrorCodeToMessage is handed to the base constructor along with the code and
		/// message.
		/// </summary>
		public EElSASLError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// From here on the overloads take a format string plus one to four parameters and differ
		/// only in parameter types and order. C# overload resolution therefore picks one from the
		/// argument types: (code, fmt, "x", 5) binds to the string, int form.
		/// </summary>
		public EElSASLError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSASLError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSASLError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSASLError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSASLError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSASLError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSASLError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSASLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSASLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElSASLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSASLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSASLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSASLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSASLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
