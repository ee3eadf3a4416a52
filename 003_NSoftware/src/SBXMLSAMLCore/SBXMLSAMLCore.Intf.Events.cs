// The event delegates of SBXMLSAMLCore.Intf.cs that name the certificate validator and the XML signer/verifier/
// encryptor/decryptor (moved here unchanged).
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
public delegate void TSBSAMLCertValidatorFinishedEvent(object Sender, TElX509CertificateValidator CertValidator, TElX509Certificate Cert, TSBCertificateValidity Validity, int Reason);
/// <summary>
/// CertValidator is passed by reference so the handler may substitute its own validator for Cert.
/// </summary>
public delegate void TSBSAMLCertValidatorPreparedEvent(object Sender, ref TElX509CertificateValidator CertValidator, TElX509Certificate Cert);
/// <summary>
/// Passed by reference so the handler can configure or replace the decryptor.
/// </summary>
public delegate void TSBSAMLXMLDecryptorPreparedEvent(object Sender, ref TElXMLDecryptor Decryptor);
public delegate void TSBSAMLXMLEncryptorPreparedEvent(object Sender, ref TElXMLEncryptor Encryptor);
/// <summary>
/// Passed by reference so the handler can configure or replace the signer and verifier.
/// </summary>
public delegate void TSBSAMLXMLSignerPreparedEvent(object Sender, ref TElXMLSigner Signer);
public delegate void TSBSAMLXMLVerifierPreparedEvent(object Sender, ref TElXMLVerifier Verifier);
}
