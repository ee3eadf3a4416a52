/*
 * Declares the WS-Security token types for X.509 certificate data.
 */
namespace SBXMLWSSCore
{
using SBXMLSOAPSecurity;
using SBX509;
using System.Security.Cryptography.X509Certificates;
using SBXMLSec;
using SBCustomCertStorage;
using SBXMLSOAP;
using SBXMLSOAPCommon;
using SBHTTPConnector;
using SBHTTPSClient;
using SBSocket;
using SBClientServer;
using SBServer;
using SBAsyncSocket;
using SBLDAPConstants;
using SBLDAPUtils;
using SBHTTPServer;
using SBArrayList;
using SBASN1Tree;
using SBASN1;
using SBConverter;
using SBXMLSecurity;
using SBAlgorithmIdentifier;
using SBPublicKeyCrypto;
using SBCrypto;
using SBDigSigConstants;
using SBDSIGTransforms;
using SBPublicKeyCert;
using SBXMLSig;
using SBCertChainCallback;
using SBHashFunction;
using SBRSA;
using SBSHA;
using SBDSA;
using SBBDTSubjectKeyIdentifier;
using SBXMLEnc;
using SBStringList;
using SBRDN;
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
using SBWinCertStorage;
using SBXMLSAMLMetadata;
using SBHTTPCommon;
using SBThreadSimple;
using SBSimpleServer;
using SBLDAPCommon;
using SBUDPSocket;
using SBLDAPASN1;
using SBStringUtils;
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
using SBXMLCore;
using SBXMLDefs;
using SBXMLSig11Const;
using SBUtils;
using SBXMLConsts;
using SBXMLSAML;
using SBXMLSAMLProtocol;
using SBIdentifiers;
using SBZlib;
using SBCertValidatorBase;
using SBHashTable;
using SBKeyedHash;
using SBSearchTree;
#pragma warning disable CpNonPortableTypes
/// <summary>
/// X509v3, PKCS7 and X509PKIPathv1 are the X.509 token kinds of the WS-Security X.509 token
/// profile. Unknown is last at 3, not 0, so default(TSBXMLWSSETokenType) and any zeroed field read
/// as X509v3, not Unknown.
/// </summary>
public enum TSBXMLWSSETokenType : int
{
	X509v3,
	PKCS7,
	X509PKIPathv1,
	Unknown
}
#pragma warning restore
}
