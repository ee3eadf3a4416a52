/*
 * Declares the RDN compatibility enum and three XML callbacks. Two are formatting hooks for
 * elements and text. The third is given the hash function and canonicalization method for a
 * reference.
 */
namespace SBXMLSec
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
using System.IO;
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
using SBXMLSig;
using SBXMLEnc;
using SBStringList;
using SBCertChainCallback;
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
using SBHashFunction;
using SB3DES;
using SBMD;
using SBSimpleSymmetricCrypto;
using SBSymmetricCrypto;
using SBStreamUtils;
using SBCryptoProv;
using SBXMLDefs;
using SBUtils;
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
using SBXMLCore;
using SBBlindArithm;
using SBLicensingCore;
using SBMessages;
using SBAlerts;
using SBAlertMapper;
using SBXMLConsts;
using SBZlib;
using SBCertValidatorBase;
using SBSharedResource;
#pragma warning disable CpNonPortableTypes
/// <summary>
/// RFC is 0, DotNET 1 and Custom 2. Microsoft aliases DotNET, so it is 1 and compares equal to it.
/// </summary>
public enum TElXMLRDNCompatibilityMode : int
{
	RFC,
	DotNET,
	Custom,
	// other names the callers use
	Microsoft = DotNET
}
/// <summary>
/// StartTagWhitespace and EndTagWhitespace are ref, so a handler replaces them by assignment. Level
/// and Path arrive by value.
/// </summary>
public delegate void TSBXMLFormatElementEvent(object Sender, TElXMLDOMElement Element, int Level, string Path, ref string StartTagWhitespace, ref string EndTagWhitespace);
/// <summary>
/// Text is ref and comes first. TextType is a short, not an enum.
/// </summary>
public delegate void TSBXMLFormatTextEvent(object Sender, ref string Text, short TextType, int Level, string Path);
/// <summary>
/// DataProcessed is ref. CanonicalizationMethod is a short, not an enum.
/// </summary>
public delegate void TSBXMLReferenceProcessDataEvent(object Sender, TElHashFunction HashFunc, short CanonicalizationMethod, ref bool DataProcessed);
#pragma warning restore
}
