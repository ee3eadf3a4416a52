/*
 * Declares the shared SAML server-side types: an access-level enum, a binding-direction enum and
 * the event delegates raised around bindings, HTTPS client and server objects, sessions, logout,
 * metadata, requests, responses, status codes and resource access. Many delegates carry ref
 * parameters, so values a handler assigns reach the raiser. The resource open, read and close
 * delegates share an object Handle: open takes it by ref, while read and close take it by value.
 */
namespace SBXMLSAMLCommon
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
using SBXMLSig;
using SBCertChainCallback;
using SBHashFunction;
using SBRSA;
using SBSHA;
using SBDSA;
using SBBDTSubjectKeyIdentifier;
using SBXMLEnc;
using SBStringList;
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
using SBXMLSOAPClient;
using SBXMLDefs;
using SBXMLSAML;
using SBXMLSig11Const;
using SBXMLSAMLBind;
using SBSAMLArtifact;
using SBXMLSOAP;
using SBZipBuilder;
using SBZipIterator;
using SBXMLSAMLProtocol;
using SBTrust;
using SBSettings;
using SBXMLSAMLAssert;
using SBLog;
using SBStorageBase;
using SBStorageProv;
using SBEncoding;
using SBCryptoProv;
using SBZlib;
using SBXMLConsts;
#pragma warning disable CpNonPortableTypes
/// <summary>
/// salDomain 0 and salExactURL 1 are implicit. salAppLevel and salAuthenticatedUsers are pinned to
/// 2 and 3, the next implicit numbers, so a new member added after salExactURL without a value
/// would take 2 and collide with salAppLevel.
/// </summary>
public enum TSBSAMLAccessLevel : int
{
	salDomain,
	salExactURL,
	// other names the callers use
	salAppLevel = 2,
	salAuthenticatedUsers = 3
}
public delegate void TSBSAMLBeforeBindingUseEvent(object Sender, TElSAMLBinding Binding, TSBSAMLBindingMode BindingMode);
public delegate void TSBSAMLBeforeHTTPSClientUseEvent(object Sender, object HTTPSClient);
public delegate void TSBSAMLBeforeHTTPSServerUseEvent(object Sender, object HTTPSServer);
/// <summary>
/// The bm names alias the sbm ones one to one, from bmReceiveRequest = sbmIncomingRequest = 0 to
/// bmReceiveResponse = sbmIncomingResponse = 3. Both sets compare equal, and Enum.GetNames lists
/// eight names for four values.
/// </summary>
public enum TSBSAMLBindingMode : int
{
	sbmIncomingRequest,
	sbmOutgoingResponse,
	sbmOutgoingRequest,
	sbmIncomingResponse,
	// other names the callers use
	bmReceiveRequest = sbmIncomingRequest,
	bmSendResponse = sbmOutgoingResponse,
	bmSendRequest = sbmOutgoingRequest,
	bmReceiveResponse = sbmIncomingResponse
}
public delegate void TSBSAMLLogoutEvent(object Sender, TElSAMLSession Session, SBHTTPSServer.TElHTTPServerResponseParams ResponseParams);
public delegate void TSBSAMLMetadataPreparedEvent(object Sender, TElSAMLMetadata Metadata);
public delegate void TSBSAMLRequestPreparedEvent(object Sender, TElSAMLRequestAbstractType Request);
/// <summary>
/// Accept is ref, so a handler can set or clear it. TSBSAMLResponseReceivedEvent has the same shape
/// for responses.
/// </summary>
public delegate void TSBSAMLRequestReceivedEvent(object Sender, TElSAMLRequestAbstractType Request, ref bool Accept);
public delegate void TSBSAMLResourceCloseEvent(object Sender, object Handle);
/// <summary>
/// Handle is ref here, so a handler can return its own object through it. The read and close
/// delegates take an object Handle by value.
/// </summary>
public delegate void TSBSAMLResourceOpenEvent(object Sender, string URL, ref object Handle);
/// <summary>
/// Buf and Size are both ref, so a handler may replace the buffer array and change Size.
/// </summary>
public delegate void TSBSAMLResourceReadEvent(object Sender, object Handle, ref byte[] Buf, ref int Size);
public delegate void TSBSAMLResourceRequestedEvent(object Sender, string URL, ref bool ResourceProtected, ref bool ResourceSpecial);
/// <summary>
/// StatusCode and RedirectLocation are ref, so a handler can change both from the values they
/// arrive with.
/// </summary>
public delegate void TSBSAMLResponderErrorEvent(object Sender, TElSAMLStatusElement Status, ref int StatusCode, ref string RedirectLocation);
public delegate void TSBSAMLResponsePreparedEvent(object Sender, TElSAMLStatusResponseType Response);
public delegate void TSBSAMLResponseReceivedEvent(object Sender, TElSAMLStatusResponseType Response, ref bool Accept);
/// <summary>
/// All three parameters after Sender are ref: the status code, the error message and the
/// DestroySession flag.
/// </summary>
public delegate void TSBSAMLResponseStatusCodeEvent(object Sender, ref int StatusCode, ref string ErrorMessage, ref bool DestroySession);
public delegate void TSBSAMLSessionEvent(object Sender, TElSAMLSession Session);
/// <summary>
/// Body arrives as bytes. TargetURL is ref, and Fields is a string-list object the handler receives
/// by reference and can modify.
/// </summary>
public delegate void TSBHTTPSAMLCredentialsChallenge(object Sender, string URL, byte[] Body, ref string TargetURL, TElStringList Fields);
#nullable disable
/// <summary>
/// State is a short, not an enum.
/// </summary>
public delegate void TSBHTTPSAMLStateChanged(object Sender, short State);
#nullable restore
#pragma warning restore
}
