/*
 * Declares the enums and callback types around SAML bindings. They cover how far a gzip header was
 * skipped, which kind of SAML message is carried and client or server side of the POST binding.
 * The callbacks are hooks for the SOAP envelope, prepared XML, form parsing and redirect signing
 * and verification.
 */
namespace SBXMLSAMLBind
{
using SBTokenStorage;
using SBUserTokenStorage;
using SBXMLSecurity;
using SBX509;
using SBDSIGTransforms;
using SBPublicKeyCrypto;
using SBPublicKeyCert;
using SBXMLSig;
using SBHashFunction;
using SBRSA;
using SBSHA;
using SBDSA;
using SBBDTSubjectKeyIdentifier;
using SBStringList;
using SBCustomCertStorage;
using SBXMLEnc;
using SBStrUtils;
using SBHTTPConnector;
using SBHTTPSClient;
using SBSocket;
using SBClientServer;
using SBServer;
using SBAsyncSocket;
using SBLDAPConstants;
using SBLDAPUtils;
using SBHTTPServer;
using SBASN1Tree;
using SBASN1;
using SBCrypto;
using SBDigSigConstants;
using SBTSPCommon;
using SBTSPClient;
using SBLDAPClient;
using SBCustomHTTPProvider;
using SBUtils;
using SBCertValidator;
using SBStringPairList;
using SBZipBuilder;
using SBZipIterator;
using SBZlib;
using SBCert2Mapper;
using SBSAMLCore;
using SBServerCertStore;
using SBSSLConstants;
using SBClientAuthVendors;
using SBMD;
using SBSimpleSymmetricCrypto;
using SBSymmetricCrypto;
using SBStreamUtils;
using SBCryptoProv;
using SBXMLSOAP;
using SBWinCertStorage;
using SBKeyStorage;
using SBXMLDefs;
using SBXMLSAML;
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
using SBCustomCertStorage2;
using SBBlindArithm;
using SBLicensingCore;
using SBMessages;
using SBAlerts;
using SBAlertMapper;
using SBXMLSAMLProtocol;
using SBXMLConsts;
#pragma warning disable CpNonPortableTypes
/// <summary>
/// Members follow the field order of a gzip header: magic bytes, method, flags,
/// time/extra-flags/OS, then the optional extra, file name and comment fields, and the header CRC.
/// gzNone is 0 before any field and gzAll 9 after the last. The values are implicit ordinals, so
/// inserting a member renumbers all that follow.
/// </summary>
public enum TSAMLGZHeaderSkipped : int
{
	gzNone,
	gzMagic,
	gzMethod,
	gzFlags,
	gzTimeXFlagsOSCode,
	gzExtra,
	gzFileName,
	gzFileComment,
	gzCRC,
	gzAll
}
public delegate void TSBSAMLBeforeSOAPEnvelope(object Sender, TElXMLSOAPMessage Msg);
public delegate void TSBSAMLBindingXMLPreparedEvent(object Sender, string XML);
/// <summary>
/// sdtNone is 0. The sbsd aliases share numbers 1 to 3 with the sdt members, so Enum.Parse accepts
/// either name for the same value.
/// </summary>
public enum TSBSAMLDataType : int
{
	sdtNone,
	sdtRequest,
	sdtResponse,
	sdtArtifact,
	// other names the callers use
	sbsdRequest = sdtRequest,
	sbsdResponse = sdtResponse,
	sbsdArtifact = sdtArtifact
}
public enum TSBSAMLPOSTBindingMode : int
{
	spmClient,
	spmServer,
}
/// <summary>
/// Html and BodyName come in by value. URL, Body and RelayState are ref, so values a handler
/// assigns reach the caller's variables.
/// </summary>
public delegate void TSBSAMLPOSTBindingParseForm(object Sender, string Html, string BodyName, ref string URL, ref string Body, ref string RelayState);
/// <summary>
/// The sign hook returns signature bytes for a URL and algorithm name. The verify hook below
/// receives the same URL and algorithm plus signature bytes and answers with a bool.
/// </summary>
public delegate byte[] TSBSAMLRedirectBinderSign(object Sender, string URL, string SignatureAlg);
public delegate bool TSBSAMLRedirectBinderVerify(object Sender, string URL, string SignatureAlg, byte[] Signature);
#pragma warning restore
}
