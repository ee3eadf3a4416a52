/*
 * Declares the callback types and enumerations a certificate chain validator raises and reads.
 * Before-events expose the certificate, its CA and a location, and several pass a retriever, OCSP
 * client or CRL store by ref so a handler can substitute its own; after-events report the object
 * used or the result. Handlers that receive Validity, Reason and DoContinue by ref can rewrite the
 * outcome and return whether to go on. The enums choose the revocation source, weak-algorithm
 * handling, cross-certification strategy and CRL or OCSP preference.
 */
using System;
using List = System.Collections.Generic.List<object>;
using System.Collections.Generic;
using List1 = System.Collections.Generic.List<bool>;
using SBASN1;
using SBCustomCertStorage;
using SBX509;
using SBUtils;
using SBX509Ext;
using SBCRL;
using SBConstants;
using SBCertRetriever;
using SBCRLStorage;
using SBDateTime;
using SBLDAPCertStorage;
using SBLDAPCRLStorage;
using SBLDAPRetriever;
using SBCertValidation;
using SBDN;
using SBTrustPolicy;
using SBOCSPClient;
using SBCertValidator;
using SBRelativeDistinguishedNameList;
using SBCryptoProv;
using SBASN1Tree;


namespace SBCertValidator
{
	public delegate void TSBAfterCRLUseEvent(System.Object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, TElAbstractCRL CRL);

	/// <summary>
	/// Validity and Reason are ref, so a handler may overwrite the computed result for this
	/// certificate; DoContinue, also ref, returns the handler's choice on whether to continue.
	/// </summary>
	public delegate void TSBAfterCertificateProcessingEvent(System.Object Sender, TElX509Certificate Certificate, ref TSBCertificateValidity Validity, ref int Reason, ref bool DoContinue);

	public delegate void TSBAfterCertificateValidationEvent(System.Object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, ref TSBCertificateValidity Validity, ref int Reason, ref bool DoContinue);

	public delegate void TSBAfterOCSPResponseUseEvent(System.Object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, TElOCSPResponse Response);

	public delegate void TSBBeforeCRLRetrieverUseEvent(System.Object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, TSBGeneralName NameType, string Location, ref TElCustomCRLRetriever Retriever);

	public delegate void TSBBeforeCertificateProcessingEvent(System.Object Sender, TElX509Certificate Certificate, TSBCertificateValidity Validity, int Reason);

	public delegate void TSBBeforeCertificateRetrieverUseEvent(System.Object Sender, TElX509Certificate Certificate, TSBGeneralName NameType, string Location, ref TElCustomCertificateRetriever Retriever);

	public delegate void TSBBeforeCertificateValidationEvent(System.Object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate);

	public delegate void TSBBeforeOCSPClientUseEvent(System.Object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, string OCSPLocation, ref TElOCSPClient OCSPClient);

	/// <summary>
	/// Trusted reports whether the found CA certificate is trusted; Proceed is the handler's answer
	/// on whether to use it.
	/// </summary>
	public delegate void TSBCACertificateFoundEvent(System.Object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, bool Trusted, ref bool Proceed);

	public delegate void TSBCACertificateNeededEvent(System.Object Sender, TElX509Certificate Certificate, ref TElX509Certificate CACertificate);

	public delegate void TSBCACertificateRetrievedEvent(System.Object Sender, TElX509Certificate Certificate, TSBGeneralName NameType, string Location, TElX509Certificate CACertificate);

	public delegate void TSBCRLNeededEvent(System.Object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, ref TElCustomCRLStorage CRLs);

	public delegate void TSBCRLRetrievedEvent(System.Object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, TSBGeneralName NameType, string Location, TElAbstractCRL CRL);

	/// <summary>
	/// IgnoreCache lets a handler ask for the cached Validity and Reason to be disregarded.
	/// </summary>
	public delegate void TSBCertificateFoundInCacheEvent(System.Object Sender, TElX509Certificate Certificate, TSBCertificateValidity Validity, int Reason, ref bool IgnoreCache);

	/// <summary>
	/// InfoSource says whether the revocation was learned from a CRL or from OCSP, which tells the
	/// handler whether CRLReasonFlag or OCSPStatus describes it.
	/// </summary>
	public delegate void TSBCertificateRevocationInfoEvent(System.Object Sender, TElX509Certificate Certificate, TSBRevocationInfoSource InfoSource, int CRLReasonFlag, short OCSPStatus, DateTime RevocationTime);

	/// <summary>
	/// ErrorCode is a plain int, so the handler must interpret it against the library's error
	/// constants.
	/// </summary>
	public delegate void TSBCertificateValidatorCRLErrorEvent(object Sender, TElX509Certificate Certificate, string Location, TElCustomCRLRetriever Retriever, int ErrorCode);

	public delegate void TSBCertificateValidatorOCSPErrorEvent(System.Object Sender, TElX509Certificate Certificate, string Location, TElOCSPClient Client, int ErrorCode);

	public delegate void TSBOCSPResponseSignerValidEvent(System.Object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, TElOCSPResponse Response, TElX509Certificate SignerCertificate, ref bool SignerValid);

	public enum TSBRevocationInfoSource 
	{
		risCRL,
		risOCSP
	}

	/// <summary>
	/// wahIgnore is 0, wahWarning 1 and wahError 2, in order of growing strictness.
	/// </summary>
	public enum TSBWeakAlgorithmHandlingMode
	{ 
		wahIgnore,                   
		wahWarning,                  
		wahError                     
	}
	/// <summary>
	/// csvsOptimistic at 0 is the default; csvsNoCrossCertification is 3.
	/// </summary>
	public enum TSBX509CrossCertificationValidationStrategy
	{ 
		csvsOptimistic,              
		csvsPessimistic,             
		csvsSmart,                   
		csvsNoCrossCertification     
	}
	/// <summary>
	/// rcpPreferCRL at 0 is what an unset field holds; rcpCheckBoth is 2.
	/// </summary>
	public enum TSBX509RevocationCheckPreference
	{ 
		rcpPreferCRL,                
		rcpPreferOCSP,               
		rcpCheckBoth                 
	} 
}
