/*
 * Declares the callback types and enumerations a CAdES signing and verifying component uses.
 * Validation start events pass ref bools that a handler can clear to skip checking the signature
 * or its chain, and the matching result events report what was found.
 */
using System;
using SBASN1;
using SBCMS;
using SBCustomCertStorage;
using SBTSPClient;
using SBUtils;
using SBX509;
using SBCAdES;
using SBCertValidator;
using SBConstants;
using SBStrUtils;
using SBMIME;
using SBJSON;


namespace SBCAdES
{
	public delegate void TSBCAdESBeforeAddTimestampEvent(System.Object Sender, TElCMSSignature Signature, TElCustomTSPClient TSPClient);

	public delegate void TSBCAdESBeforeAddValidationTimestampEvent(System.Object Sender, TElCMSSignature Signature, TSBCMSTimestampType TimestampType, TElCustomTSPClient TSPClient);

	public delegate void TSBCAdESBeforeSignEvent(System.Object Sender, TElCMSSignature Signature, TElX509Certificate Cert, TElCustomCertStorage Chain);

	public delegate void TSBCAdESCertValidatorFinishedEvent(object Sender, TElX509CertificateValidator CertValidator, TElX509Certificate Cert, TSBCertificateValidity Validity, int Reason);

	/// <summary>
	/// CertValidator is passed by ref, so a handler may replace the validator instance rather than
	/// only configure it.
	/// </summary>
	public delegate void TSBCAdESCertValidatorPreparedEvent(System.Object Sender, ref TElX509CertificateValidator CertValidator, TElX509Certificate Cert);

	/// <summary>
	/// The handler is given only the hash and must assign the signed value to SignedHash.
	/// </summary>
	public delegate void TSBCAdESRemoteSignEvent(System.Object Sender, byte[] Hash, ref byte[] SignedHash);
	/// <summary>
	/// cstUnknown at 0 is the default; the other three let validation events tell main signatures,
	/// countersignatures and timestamps apart.
	/// </summary>
	public enum TSBCAdESSignatureType
	{
		cstUnknown,  
		cstMain,     
		cstCountersignature,
		cstTimestamp 
	}

	/// <summary>
	/// ChainValidity and ChainReason report the certificate chain result separately from
	/// SignatureValid, so one can pass while the other fails.
	/// </summary>
	public delegate void TSBCAdESSignatureValidationResultEvent(System.Object Sender, TElCMSSignature Signature, TSBCAdESSignatureType SignatureType, bool SignatureValid, TSBCertificateValidity ChainValidity, int ChainReason);

	public delegate void TSBCAdESSignatureValidationStartEvent(System.Object Sender, TElCMSSignature Signature, TSBCAdESSignatureType SignatureType, ref bool ValidateSignature, ref bool ValidateChain);
	public enum TSBCAdESSignatureValidity
	{ 
		asvValid,  
		asvInvalid,
		asvIncomplete
	} 

	public delegate void TSBCAdESTimestampValidationResultEvent(System.Object Sender, TElCMSTimestamp Timestamp, bool SignatureValid);

	public delegate void TSBCAdESTimestampValidationStartEvent(System.Object Sender, TElCMSTimestamp Timestamp, ref bool ValidateSignature);
}
