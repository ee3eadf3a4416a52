/*
 * Declares the enumerations and callback types shared by the CMS signing and verification code:
 * ASN.1 directory string encodings, which revocation references get written, signature policy and
 * signer-identifier forms, timestamp kinds, and hooks that supply certificates, CRLs, OCSP
 * responses or remote signatures. Several hooks take ref parameters through which the handler
 * returns a value or a verdict.
 */
using System;
using System.Security;
using List = System.Collections.Generic.List<object>;
using System.Collections.Generic;
using SBUtils;
using SBSymmetricCrypto;
using SBASN1;
using SBConstants;
using SBRSA;
using SBDSA;
using SBECC;
using SBX509;
using SBRDN;
using SBCustomCertStorage;
using SBX509Ext;
using SBStrUtils;
using SBCRL;
using SBMemoryCertStorage;
using SBMemoryCRLStorage;
using SBPKCS8;
using SBPKCS12;
using SBOCSPBasicTypes;
using SBPublicKeyCrypto;
using SBOCSPClient;
using SBRelativeDistinguishedNameList;
using SBMessageDigest;
using SBSettings;
using SBBinaryTools;
using SBEncoding;
using SBTSPClient;
using SBCertValidator;
using SBTSPCommon;
using SBTimestamping;
using SBCMSUtils;
using SBHashFunction;

namespace SBCMS
{
	public enum TSBASN1DirectoryStringEncoding
	{ 
		dseTeletexString,            
		dsePrintableString,          
		dseUniversalString,          
		dseUTF8String,               
		dseBMPString                 
	}

	public delegate void TSBCMSBeforeSignEvent(System.Object Sender, TElPublicKeyCrypto Crypto);

	public delegate void TSBCMSBeforeVerifyEvent(System.Object Sender, TElPublicKeyCrypto Crypto);

	public delegate void TSBCMSCertificateTrustedEvent(System.Object Sender, TElX509Certificate Cert, ref bool Trusted);

    public enum TSBCMSItemType
    { 
        citCertificate,              
        citCRL,                      
        citOCSPResponse,             
        citTimestamp                 
    }

    /// <summary>
    /// Item is untyped; ItemType tells whether to treat it as a certificate, CRL, OCSP response or
    /// timestamp, and Valid carries the handler's verdict back.
    /// </summary>
    public delegate void TSBCMSItemValidatedEvent(System.Object Sender, TSBCMSItemType ItemType, System.Object Item, ref bool Valid);

	/// <summary>
	/// Unlike the void hooks here, this one returns bool, and the signature travels back through
	/// the ref SignedHash.
	/// </summary>
	public delegate bool TSBCMSRemoteSignCallback(System.Object Sender, System.Object Param, byte[] Hash, ref byte[] SignedHash);

	public enum TSBCMSRevocationRefsWriteMode
	{ 
		rrwmWriteAll,                
		rrwmWriteCRLIfPresent,       
		rrwmWriteOCSPIfPresent       
	}

	public enum TSBCMSSignaturePolicyStoreType 
    {
		pstDocument,
		pstURI
	}

	public enum TSBCMSSignatureState 
    {
		cssSigned,
		cssUnsigned
	}

	public enum TSBCMSSignerAttributesVersion 
    {
		saVersion1,
		saVersion2
	}

	public enum TSBCMSSignerIdentifierType  
    {
		sitESSCertID,
		sitOtherCertID,
		sitESSCertIDV2
	}

	public enum TSBCMSSigningCertificateType
    {
		sctESSSigningCertificate,
		sctOtherSigningCertificate,
		sctESSSigningCertificateV2
	}

    /// <summary>
    /// Members are numbered 0 to 6 in order, so cvtArchive is 3, cvtArchive3 is 5 and cvtContent 6.
    /// </summary>
    public enum TSBCMSTimestampType  
    {
        cvtGeneric,
        cvtESC,
        cvtCertsAndCRLs,
        cvtArchive,
        cvtArchive2,
        cvtArchive3,
        cvtContent
    }

	public enum TSBSigPolicyQualifierType  
    {
		spqtURI,
		spqtUserNotice,
		spqtCustom
	}

    /// <summary>
    /// A handler can assign Crl to supply the revocation list identified by ID for Cert.
    /// </summary>
    public delegate void TSBCMSCRLNeededEvent(System.Object Sender, TElCMSCRLValidatedID ID, TElX509Certificate Cert, ref TElAbstractCRL Crl);

	public delegate void TSBCMSOCSPResponseNeededEvent(System.Object Sender, TElCMSOCSPResponsesID ID, TElX509Certificate Cert, ref TElOCSPResponse Ocsp);
}
