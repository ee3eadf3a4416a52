#region Using directives


using SBASN1;
using SBConstants;
using SBUtils;
using SBLDAPUtils;
using SBLDAPCommon;
using SBPKCS10;
using SBTypes;
using SBAltNames;
using SBX509;
using SBHTTP;
using SBPEM;
using SBSSLCommon;
using SBPKICommon;
using SBRDN;
using SBPKCS12;
using SBCustomCertStorage;
using SBMessageDigest;
using SBMD5;
using SBSHA1;
using SBSHA256;
using SBHMAC;
using SBPEMUtils;
using SBRSA;
using SBMIME;
using SBLists;
using SBCustomCryptoProvider;
using SBCryptoProvider;
using SBRandom;
using SBStrUtils;
using SBX509Ext;
using SBRSAPublicKeyContainer;
using SBDSAPublicKeyContainer;
using SBUTF16;
using SBBaseClasses;
using SBCryptoProvUtils;
using SBRSAUtils;
using SBDSAUtils;
using SBASN1Tree;
using SBPKIPUtils;
using SBRSAParameters;
using SBDSAParameters;
using SBUtil;
using SBTransmission;
using SBDSTU4145Params;
using SBDSTU4145PublicKeyContainer;
using SBBlowfish;
using SBKeyDerivation;
using SBCipher;
using SBSymmetricCrypto;
using SBSynchronization;
using SBCC;
using SBECCUtil;
using SBECCParameters;
using SBECCCommon;
using SBECC;
using SBCertValidation;
using SBDNUtil;
using SBZZCC;
using SBZZCP;
using SBCP;
using SBCPKI;
using SBECCPublicKeyContainer;
using SBSharedResource;
using SBASN1OBjectIdentifiers;
using SBSEDInterfaces;
using SBAEDInterfaces;
using SBTripleDES;
using SBPKCS8;
using SBDSTU4145CompatPublicKeyContainer;
using SBCMS;
using SBCRL;
using SBX509Utils;
using SBPKIST;
using SBMD2;
using SBCertSearch;
using SBCertHelpers;
using SBCertRequest;
using SBEventLog;
using SBConfig;
using SBDSAKeyBuilder;
using SBRSAKeyBuilder;
using SBCrypto;
using SBTIUtils;
using SBOCSPClient;
using SBSimple;
using SBPKIEnums;
using SBSharedResourceW;
using SBTSPClient;
using SBPDFStampPlugin;
using SBPDFCore;
using SBADB2C;
using SBCertNotifications;
using SBASN1BER;
using SBASNUtils;

#endregion

namespace SBPKICommon {
	public class __Global
	{
		public const TSBCMSSignatureValidity csvValid = TSBCMSSignatureValidity.csvValid;

		public const TSBCMSSignatureValidity csvInvalid = TSBCMSSignatureValidity.csvInvalid;

		public const TSBCMSSignatureValidity csvSignerNotFound = TSBCMSSignatureValidity.csvSignerNotFound;

		public const TSBCMSSignatureValidity csvGeneralFailure = TSBCMSSignatureValidity.csvGeneralFailure;

		public const TSBCMSAdvancedSignatureValidity casvValid = TSBCMSAdvancedSignatureValidity.casvValid;

		public const TSBCMSAdvancedSignatureValidity casvSignatureCorrupted = TSBCMSAdvancedSignatureValidity.casvSignatureCorrupted;

		public const TSBCMSAdvancedSignatureValidity casvSignerNotFound = TSBCMSAdvancedSignatureValidity.casvSignerNotFound;

		public const TSBCMSAdvancedSignatureValidity casvIncompleteChain = TSBCMSAdvancedSignatureValidity.casvIncompleteChain;

		public const TSBCMSAdvancedSignatureValidity casvBadCountersignature = TSBCMSAdvancedSignatureValidity.casvBadCountersignature;

		public const TSBCMSAdvancedSignatureValidity casvBadTimestamp = TSBCMSAdvancedSignatureValidity.casvBadTimestamp;

		public const TSBCMSAdvancedSignatureValidity casvCertificateExpired = TSBCMSAdvancedSignatureValidity.casvCertificateExpired;

		public const TSBCMSAdvancedSignatureValidity casvCertificateRevoked = TSBCMSAdvancedSignatureValidity.casvCertificateRevoked;

		public const TSBCMSAdvancedSignatureValidity casvCertificateCorrupted = TSBCMSAdvancedSignatureValidity.casvCertificateCorrupted;

		public const TSBCMSAdvancedSignatureValidity casvUntrustedCA = TSBCMSAdvancedSignatureValidity.casvUntrustedCA;

		public const TSBCMSAdvancedSignatureValidity casvRevInfoNotFound = TSBCMSAdvancedSignatureValidity.casvRevInfoNotFound;

		public const TSBCMSAdvancedSignatureValidity casvTimestampInfoNotFound = TSBCMSAdvancedSignatureValidity.casvTimestampInfoNotFound;

		public const TSBCMSAdvancedSignatureValidity casvFailure = TSBCMSAdvancedSignatureValidity.casvFailure;

		public const TSBCMSAdvancedSignatureValidity casvCertificateMalformed = TSBCMSAdvancedSignatureValidity.casvCertificateMalformed;

		public const TSBCMSAdvancedSignatureValidity casvUnknown = TSBCMSAdvancedSignatureValidity.casvUnknown;

		public const TSBCMSAdvancedSignatureValidity casvChainValidationFailed = TSBCMSAdvancedSignatureValidity.casvChainValidationFailed;

		/// <summary>
		/// Validate signer certificates recursively.
		/// </summary>
		public const short cvoRecursiveValidation = (short)( 1);

		/// <summary>
		/// Check whether the signer's certificate can be validated to a trusted root.
		/// </summary>
		public const short cvoValidateChains = (short)( 2);

		/// <summary>
		/// Check whether validity time currently lies within signer certificate's validity.
		/// </summary>
		public const short cvoValidateTimes = (short)( 4);

		/// <summary>
		/// Check whether the revocation status of the signer's certificate can be determined.
		/// </summary>
		public const short cvoCheckRevocationStatus = (short)( 8);

		/// <summary>
		/// Validation options are bit flags; values double from 1 to 64 so they can be combined.
		/// </summary>
		public const short cvoRequireTimestamps = (short)( 16);

		public const short cvoIgnoreLocalTimestamps = (short)( 32);

		public const short cvoValidateTrusts = (short)( 64);

		/// <summary>
		/// The request has been granted without any modifications ({cmpPKIStatus}).
		/// </summary>
		public const short psGranted = (short)( 0);

		/// <summary>
		/// The request has been granted, however there are possible modifications. Refer to {cmpPKIStatus}.
		/// </summary>
		public const short psGrantedWithMods = (short)( 1);

		/// <summary>
		/// The request has been rejected. A more complete description of the reason can be found in {cmpPKIFailureInfo}.
		/// </summary>
		public const short psRejection = (short)( 2);

		/// <summary>
		/// The request is unable to be satisfied at the current moment. The client needs to retry its request later.
		/// </summary>
		public const short psWaiting = (short)( 3);

		public const short psRevocationWarning = (short)( 4);

		public const short psRevocationNotification = (short)( 5);

		public const short psKeyUpdateWarning = (short)( 6);

		/// <summary>
		/// The client requests an algorithm which is not supported.
		/// </summary>
		public const short pfiBadAlg = (short)( 0);

		/// <summary>
		/// The server requests a message that the client cannot provide.
		/// </summary>
		public const short pfiBadMessageCheck = (short)( 1);

		/// <summary>
		/// The message transaction ID or nonce is invalid or missing.
		/// </summary>
		public const short pfiBadRequest = (short)( 2);

		/// <summary>
		/// The server has rejected the request due to time inconsistency.
		/// </summary>
		public const short pfiBadTime = (short)( 3);

		/// <summary>
		/// The specified certificate cannot be identified uniquely.
		/// </summary>
		public const short pfiBadCertId = (short)( 4);

		/// <summary>
		/// The data format of the request is incorrect.
		/// </summary>
		public const short pfiBadDataFormat = (short)( 5);

		/// <summary>
		/// The recipient has rejected the GeneralMessage because of an authorization failure.
		/// </summary>
		public const short pfiWrongAuthority = (short)( 6);

		/// <summary>
		/// The data sent by the recipient is logically incorrect due to a lack of appropriate authorization.
		/// </summary>
		public const short pfiIncorrectData = (short)( 7);

		/// <summary>
		/// The client has not provided the required time-stamp token in the certification request.
		/// </summary>
		public const short pfiMissingTimeStamp = (short)( 8);

		/// <summary>
		/// The server requires the client to demonstrate the Proof Of Possession for the key provided in the certification request.
		/// </summary>
		public const short pfiBadPOP = (short)( 9);
	} // class __Global

	public class Unit : __Global
	{
	} // class Unit

	/// <summary>
	/// Enumeration of CMS signature validation options.
	/// </summary>
	internal static class TSBCMSValidationOption
	{
		public static short Value = (short)( 0);
	} // class TSBCMSValidationOption

	/// <summary>
	/// Enumeration of CMS signature validation options.
	/// </summary>
	internal static class TSBCMSValidationOptions
	{
		public static short Value = (short)( 0);
	} // class TSBCMSValidationOptions

	internal static class TSBPKIStatus
	{
		public static int Value = 0;
	} // class TSBPKIStatus
} // namespace SBPKICommon
