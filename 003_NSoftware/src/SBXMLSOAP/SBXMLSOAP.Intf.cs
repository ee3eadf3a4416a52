/*
 * Declares the SOAP signing hooks, each given the TElXMLSigner, and a status enum for SOAP
 * signature validation.
 */
namespace SBXMLSOAP
{
using SBHTTPConnector;
using SBHTTPSClient;
using SBSocket;
using SBClientServer;
using SBServer;
using SBAsyncSocket;
using SBLDAPConstants;
using SBLDAPUtils;
using SBHTTPServer;
using SBTokenStorage;
using SBUserTokenStorage;
using SBArrayList;
using SBASN1Tree;
using SBASN1;
using SBX509;
using SBConverter;
using SBXMLSecurity;
using SBAlgorithmIdentifier;
using SBPublicKeyCrypto;
using SBCrypto;
using SBDigSigConstants;
using SBDSIGTransforms;
using SBPublicKeyCert;
using SBHashFunction;
using SBRSA;
using SBSHA;
using SBDSA;
using SBBDTSubjectKeyIdentifier;
using SBXMLSig;
using SBXMLEnc;
using SBStringList;
using SBCertChainCallback;
using SBX509Azure;
using SBRDN;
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
using SBStreamUtils;
using SBCryptoProv;
using SBXMLDefs;
using SBXMLConsts;
using SBWinCertStorage;
using SBSAMLMetadata;
using SBStringUtils;
using SBConstants;
using SBThreadSimple;
using SBSimpleServer;
using SBLDAPCommon;
using SBUDPSocket;
using SBLDAPASN1;
using SBHTTPCommon;
using SBHTTPFilteredServer;
using SBHTTPCookie;
using SBSSLCommon;
using SBSSLPrivateStructs;
using SBHTTPSystemServer;
using SBHTTPStream;
using SBSimpleHTTPServer;
using SBUtils;
using SBBlindArithm;
using SBLicensingCore;
using SBMessages;
using SBAlerts;
using SBAlertMapper;
using SBIdentifiers;
using SBEncoding;
using SBZlib;
using SBSettings;
#pragma warning disable CpNonPortableTypes
/// <summary>
/// The three sign events share one signature, so a single handler method can be attached to all of
/// them.
/// </summary>
public delegate void TSBXMLSOAPAfterSignEvent(object Sender, TElXMLSigner Signer);
public delegate void TSBXMLSOAPBeforeSignEvent(object Sender, TElXMLSigner Signer);
public delegate void TSBXMLSOAPPrepareSignatureEvent(object Sender, TElXMLSigner Signer);
/// <summary>
/// Unknown 0 to NoKey 4 are implicit, and ssvsValid aliases Valid at 1. The other three ssvs
/// members are pinned to 5, 6 and 7, just past NoKey, so a member added after NoKey without a value
/// would take 5 and clash. A test for == Valid matches only 1, not 5 to 7.
/// </summary>
public enum TSBXMLSOAPSignatureValidationStatus : int
{
	Unknown,
	Valid,
	InvalidSignature,
	InvalidReferenceDigest,
	NoKey,
	// other names the callers use
	ssvsValid = Valid,
	ssvsCertificateChainNotValidated = 5,
	ssvsValidButPartialSignature = 6,
	ssvsValidOnlyInShell = 7
}
#pragma warning restore
}
