/*
 * Declares SAML core enums for authentication-context version, decision and XML signature
 * validity. It also declares the two events raised when a signature is found and when a validation
 * result is available.
 */
namespace SBXMLSAMLCore
{
using SBX509;
using SBHashFunction;
using SBHTTPConnector;
using SBHTTPSClient;
using SBSocket;
using SBClientServer;
using SBServer;
using SBAsyncSocket;
using SBLDAPConstants;
using SBLDAPUtils;
using SBHTTPServer;
using SBTrust;
using SBXMLCore;
using SBASN1Tree;
using SBASN1;
using SBConverter;
using SBXMLEnc;
using SBPublicKeyCrypto;
using SBCrypto;
using SBDigSigConstants;
using SBXMLSig;
using SBCertChainCallback;
using SBDSIGTransforms;
using SBXMLDefs;
using SBCustomCertStorage;
using SBKeyStorage;
using SBCertValidator;
using SBCert2Mapper;
using SBSAMLCore;
using SBServerCertStore;
using SBSSLConstants;
using SBClientAuthVendors;
using SBSocketBase;
using SBCustomCertStorage2;
using SBCAPI;
using SB3DES;
using SBMD;
using SBSimpleSymmetricCrypto;
using SBSymmetricCrypto;
using SBWinCertStorage;
using SBXMLSAMLMetadata;
using SBXMLSecurity;
using SBXMLSOAPClient;
using SBXMLSAMLBind;
using SBSAMLArtifact;
using SBXMLSOAP;
using SBZipBuilder;
using SBZipIterator;
using SBRSA;
using SBSHA;
using SBDSA;
using SBBDTSubjectKeyIdentifier;
using SBStringList;
using SBRDN;
using SBAlgorithmIdentifier;
using SBArrayList;
using SBPublicKeyCert;
using SBHTTPCommon;
using SBThreadSimple;
using SBSimpleServer;
using SBLDAPCommon;
using SBUDPSocket;
using SBLDAPASN1;
using SBStringUtils;
using SBUtils;
using SBHTTPFilteredServer;
using SBHTTPCookie;
using SBSSLCommon;
using SBSSLPrivateStructs;
using SBHTTPSystemServer;
using SBHTTPStream;
using SBSimpleHTTPServer;
using SBBlindArithm;
using SBLicensingCore;
using SBMessages;
using SBAlerts;
using SBAlertMapper;
using SBXMLSig11Const;
using SBXMLSAMLProtocol;
using SBConstants;
using SBXMLConsts;
using SBXMLSAML;
using SBXMLSAMLAssert;
using SBXMLSOAPCommon;
#pragma warning disable CpNonPortableTypes
/// <summary>
/// sacV1 is 0 and sacV2 is 1, so an unset value is sacV1.
/// </summary>
public enum TSBSAMLAuthnContextChoice : int
{
	sacV1,
	sacV2
}
public enum TSBSAMLDecision : int
{
	sadnPermit,
	sadnDeny,
	sadnIndeterminate
}
/// <summary>
/// The signer is identified by issuer RDN, serial number and subject key ID. CertFound is passed in
/// only, while ValidateSignature and ValidateChain are ref, so a handler's assignments reach the
/// raiser.
/// </summary>
public delegate void TSBSAMLXMLSignatureFoundEvent(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, ref bool ValidateSignature, ref bool ValidateChain);
/// <summary>
/// ValidationResult is a plain int rather than an enum type.
/// </summary>
public delegate void TSBSAMLXMLSignatureValidatedEvent(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);
/// <summary>
/// ssvValid is 0, so a zeroed value reads as valid. The first five members match the svt results of
/// the exported enums by number, 0 to 4, and ssvReferenceCorrupted adds 5.
/// </summary>
public enum TSBSAMLXMLSignatureValidity : int
{
	ssvValid,
	ssvUnknown,
	ssvCorrupted,
	ssvSignerNotFound,
	ssvFailure,
	ssvReferenceCorrupted
}
#pragma warning restore
}
