/*
 * Gathers the shared constants and one helper for the XAdES signing and verification code in this
 * namespace. The public xsv values alias TSBXAdESValidity members. The xip, xo, xvr, xvrd, xvvd
 * and xtvd groups are powers of two, so they can be OR-combined into one int or short; the xtt
 * values are plain sequential codes instead. Internal SXML strings hold message texts, and the
 * TSP_ masks describe which timestamp kinds a value covers. ChooseWorstCertificateValidity folds
 * two certificate validation results into the more severe one.
 */
using System;
using System.Numerics;




using System.Security.Cryptography;

using SecureBlackbox.Base;
using SBConstants;
using SBSimpleTypes;
using SecureBlackbox.Log;
using SBCustomCertStorage;
using SBCAdES;
using SBXMLDefs;
using SBHashBase;
using SBHashFunction;
using SBECBase;
using SBDSAAlgorithm;
using SBRSA;
using SBRSAAlgorithm;
using SBRSASSABase;
using SBECCore;
using SBECAlgorithm;
using SBECDSABase;
using SBECGOSTAlgorithm;
using SBECSSABase;
using SBProviderKey;
using SBBlackbox;
using SBEnvelopedSigner;
using SBEnvelopedVerifier;
using SBXMLCAdES;
using SBASN1CMS;
using SBASN1Tree;
using SecureBlackbox.TSP;
using SBASN1CAdES;
using SBCEnvelopedVerifier;
using SBCAdESStampGenerator;
using SBASN1XAdES;
using SBX509;
using SBASN1;
using SBASN1Spy;
using SBBlackboxCertStorage;
using SBXMLXAdESSigner;
using SBXMLXAdESProfileSigner;
using SBCrypto;
using SBXMLXAdESVerifier;
using SBBitConverter;
using SBXMLEnc;
using SBHash;
using SBXMLSec;
using SBUtils;
using SBSignedXMLOptions;
using SBXMLSsgn;
using SBXAdESSignatureData;
using SBStackedCertificateList;
using SBSimpleCertificateList;
using SBCRLStorage;
using SBOCSPStorage;
using SBX509Crls;
using SBMemDataStorage;
using SBXMLXAdES;
using SBPublicKeyCrypto;
using SBXMLCertList;
using SBXMLClient;
using SBPublicKeyAlgorithm;
using SBSHA2;
using SBXAdESPreprocess;
using SBXMLCore;
using SBXAdESPreprocessor;
using SBOIDInfo;
using SBSHA;
using SBRIPEMD160;
using SBMD2;
using SBMD4;
using SBMD5;
using SBGOSTHash;
using SBWhirlpool;
using SBNumberUtils;
using SBHMAC;
using SBX25519;
using SBXMLSec2;
using SBXmlEnc2;
using SBXMLSsgn2;
using SBXMLSec4D;
using SBXmlEnc4D;
using SBXAdESSignatureData2;
using SBXMLXAdESSigner2;
using SBXmlDsig2;
using SBXmlDsig4D;
using SBXMLXAdESVerifier2;
using SBXmlDsig;
using SBConvres;
using SBMessages;
using SBConsts;

using SBROHC;
using SBStringUtils;
using SBBase64;
using SBRC2;
using SBRC4;
using SBTripleDES;

namespace SBXMLAdESIntf
{
	/// <summary>
	/// Every member is const or static, so the class carries no instance state and serves only as a
	/// base through which Unit exposes these names.
	/// </summary>
	public class __Global
	{
		/// <summary>
		/// These aliases let code deriving from this class use validity values without the
		/// TSBXAdESValidity prefix.
		/// </summary>
		public const TSBXAdESValidity xsvInvalid = TSBXAdESValidity.xsvInvalid;
		public const TSBXAdESValidity xsvIncomplete = TSBXAdESValidity.xsvIncomplete;
		public const TSBXAdESValidity xsvValid = TSBXAdESValidity.xsvValid;
		/// <summary>
		/// Each V2 variant takes its own bit, so both forms can be set together, e.g. xipSignerRole
		/// | xipSignerRoleV2 = 5.
		/// </summary>
		public const Int32 xipSignerRole = 1;
		public const Int32 xipProductionPlace = 2;
		public const Int32 xipSignerRoleV2 = 4;
		public const Int32 xipProductionPlaceV2 = 8;
		public const Int32 xoUseHexSerialNumber = 1;
		/// <summary>
		/// Validity reasons fall into two ranges: bits 0 to 6 (1 to 64) cover general and
		/// signing-certificate problems, and bits 16 to 27 cover timestamps. A result with no
		/// signing certificate and an invalid signature timestamp is 4 | 1048576 = 1048580.
		/// </summary>
		public const Int32 xvrInternalError = 1;
		public const Int32 xvrNotSigned = 2;
		public const Int32 xvrNoSigningCertificate = 4;
		public const Int32 xvrSigningCertificateNotSigned = 8;
		public const Int32 xvrSigningCertificateIncomplete = 16;
		public const Int32 xvrSigningCertificateInvalid = 32;
		public const Int32 xvrInconsistentSigningCertificate = 64;
		/// <summary>
		/// Each timestamp kind has an adjacent Invalid/Incomplete pair with Invalid on the lower
		/// bit, so both states of one kind can be tested with a single mask, e.g. 1048576 | 2097152
		/// = 3145728.
		/// </summary>
		public const Int32 xvrIndividualDataObjectsTimestampInvalid = 65536;
		public const Int32 xvrIndividualDataObjectsTimestampIncomplete = 131072;
		public const Int32 xvrAllDataObjectsTimestampInvalid = 262144;
		public const Int32 xvrAllDataObjectsTimestampIncomplete = 524288;
		public const Int32 xvrSignatureTimestampInvalid = 1048576;
		public const Int32 xvrSignatureTimestampIncomplete = 2097152;
		public const Int32 xvrRefsOnlyTimestampInvalid = 4194304;
		public const Int32 xvrRefsOnlyTimestampIncomplete = 8388608;
		public const Int32 xvrSigAndRefsTimestampInvalid = 16777216;
		public const Int32 xvrSigAndRefsTimestampIncomplete = 33554432;
		public const Int32 xvrArchiveTimestampInvalid = 67108864;
		public const Int32 xvrArchiveTimestampIncomplete = 134217728;
		/// <summary>
		/// These are sequential codes, not flags, so a value names exactly one timestamp kind and
		/// must not be OR-combined.
		/// </summary>
		public const Int32 xttUnknown = 0;
		public const Int32 xttIndividualDataObjects = 1;
		public const Int32 xttAllDataObjects = 2;
		public const Int32 xttSignature = 3;
		public const Int32 xttRefsOnly = 4;
		public const Int32 xttSigAndRefs = 5;
		public const Int32 xttArchive = 6;
		/// <summary>
		/// These are seven distinct bits, so any combination fits in a short, with a maximum of
		/// 127.
		/// </summary>
		public const short xvrdCertificates = 1;
		public const short xvrdCRLs = 2;
		public const short xvrdOCSPResponses = 4;
		public const short xvrdAttrCertificates = 8;
		public const short xvrdAttrCRLs = 16;
		public const short xvrdAttrOCSPResponses = 32;
		public const short xvrdResponderIDByName = 64;
		/// <summary>
		/// The values-detail flags reuse the refs set's bit positions for the six data kinds; bit
		/// 64 here means duplicate certificates are allowed.
		/// </summary>
		public const short xvvdCertificates = 1;
		public const short xvvdCRLs = 2;
		public const short xvvdOCSPResponses = 4;
		public const short xvvdAttrCertificates = 8;
		public const short xvvdAttrCRLs = 16;
		public const short xvvdAttrOCSPResponses = 32;
		public const short xvvdAllowCertsDuplication = 64;
		/// <summary>
		/// Three data kinds sit at 1, 2 and 4, followed by one duplication allowance per kind at 8,
		/// 16 and 32 in the same order.
		/// </summary>
		public const short xtvdCertificates = 1;
		public const short xtvdCRLs = 2;
		public const short xtvdOCSPResponses = 4;
		public const short xtvdAllowCertsDuplication = 8;
		public const short xtvdAllowCRLsDuplication = 16;
		public const short xtvdAllowOCSPResponsesDuplication = 32;



		/// <summary>
		/// Message texts for the XAdES code; the last one points callers to
		/// TElXAdESVerifier.AddArchiveTimestamp once signing has finished.
		/// </summary>
		internal const string SXMLQualifyingPropertiesNotFound = "QualifyingProperties object not found (or signature is not calculated).";
		internal const string SXMLSigningCertNotFound = "Signing certificate not found";
		internal const string SXMLUnsignedSignaturePropertyAlreadyExists = "Unsigned signature property already exists.";
		internal const string SXMLFailedToAddUnsignedSignaturePropertyToHigherForm = "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.";
		internal const string SXMLRetrievedCertificateBadMatch = "Retrieved certificate does not match specified CertID.";
		internal const string SXMLRetrievedCRLBadMatch = "Retrieved CRL does not match specified CRLRef.";
		internal const string SXMLRetrievedOCSPResponseBadMatch = "Retrieved OCSP response does not match specified OCSPRef.";
		internal const string SXMLInvalidXAdESVersion = "Invalid XAdES version";
		internal const string SXMLValidationInformationIncomplete = "Collected validation information is not complete";
		internal const string SXMLSignerProcessorExpected = "Signer processor expected";
		internal const string SXMLVerifierProcessorExpected = "Verifier processor expected";
		internal const string SXMLInvalidSignerProcessorArgument = "Invalid signer processor argument";
		internal const string SXMLCannotAddAllDataObjectsTimeStampToSignedDocument = "Cannot add AllDataObjectsTimeStamp to the signed xml document";
		internal const string SXMLAddArchiveTimestampNotSupportedAfterSigningEnd = "Add ArchiveTimestamp not supported after signing completion. Use TElXAdESVerifier.AddArchiveTimestamp() method.";


		/// <summary>
		/// Composite masks include the bits of every kind they cover: TSP_SIG_AND_REFS = 1 | 2 = 3,
		/// TSP_ARCHIVE = 3 | 4 = 7, and TSP_ARCHIVE_1_4_1 = 0x20 | 7 = 0x27.
		/// </summary>
		internal const int TSP_SIGNATURE = 0x00000001;
		internal const int TSP_REFS_ONLY = 0x00000002;
		internal const int TSP_SIG_AND_REFS = TSP_SIGNATURE | TSP_REFS_ONLY;
		/// <summary>
		/// TSP_ARCHIVE_BASE alone is only the archive bit, but the full archive masks also carry
		/// the signature and refs-only bits, so x &amp; TSP_SIGNATURE is non-zero for every archive
		/// value.
		/// </summary>
		internal const int TSP_ARCHIVE_BASE = 0x00000004;
		internal const int TSP_ARCHIVE = TSP_SIG_AND_REFS | TSP_ARCHIVE_BASE;
		internal const int TSP_ALL_DATA_OBJ = 0x00000008;
		internal const int TSP_I_DATA_OBJ = 0x00000010;
		internal const int TSP_ARCHIVE_1_4_1_BASE = 0x00000020;
		internal const int TSP_ARCHIVE_1_4_1 = TSP_ARCHIVE_1_4_1_BASE | TSP_ARCHIVE;
		/// <summary>
		/// V2 refs-only has its own bit 0x40, so TSP_SIG_AND_REFS_V2 = 0x41 shares only the
		/// signature bit with TSP_SIG_AND_REFS: 0x41 &amp; 0x03 = 1.
		/// </summary>
		internal const int TSP_REFS_ONLY_V2 = 0x00000040;
		internal const int TSP_SIG_AND_REFS_V2 = TSP_SIGNATURE | TSP_REFS_ONLY_V2;

		/// <summary>
		/// Severity order, highest first, is cvInvalid, cvStorageError, cvChainUnvalidated,
		/// cvSelfSigned; the first of these found in either argument wins. Each test checks both
		/// arguments, so swapping them gives the same result: (cvSelfSigned, cvStorageError) and
		/// its reverse both return cvStorageError.
		/// </summary>
		internal static TSBCertificateValidity ChooseWorstCertificateValidity(TSBCertificateValidity Res1, TSBCertificateValidity Res2)
		{
			TSBCertificateValidity Result = default(TSBCertificateValidity);
			// When neither argument holds one of the four named values, the chain falls through to
			// cvOk, whatever else the arguments contain.
			if (Res1 == TSBCertificateValidity.cvInvalid || Res2 == TSBCertificateValidity.cvInvalid)
				Result = TSBCertificateValidity.cvInvalid;
			else if (Res1 == TSBCertificateValidity.cvStorageError || Res2 == TSBCertificateValidity.cvStorageError)
				Result = TSBCertificateValidity.cvStorageError;
			else if (Res1 == TSBCertificateValidity.cvChainUnvalidated || Res2 == TSBCertificateValidity.cvChainUnvalidated)
				Result = TSBCertificateValidity.cvChainUnvalidated;
			else if (Res1 == TSBCertificateValidity.cvSelfSigned || Res2 == TSBCertificateValidity.cvSelfSigned)
				Result = TSBCertificateValidity.cvSelfSigned;
			else 
				Result = TSBCertificateValidity.cvOk;
			return Result;
		}

	}
}
