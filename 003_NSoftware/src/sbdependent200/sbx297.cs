/*
 * Wraps a SAML identity provider server object in a component whose getters and setters mostly
 * forward straight to that server. Certificates, certificate chains, socket settings and TLS
 * settings are instead kept in local objects until start. The constructor builds in-memory
 * session, artifact and password stores, hands them to the server, and subscribes to the server's
 * accept, connect, disconnect, TLS error and session events; these are relayed to the owner only
 * when it is an sbx200e6. a0 pushes the held settings and certificates into the server and
 * activates it, and a1 deactivates it and empties the two memory certificate storages that a0
 * filled. Named settings without their own property are read and written as text through cb and
 * cc, and metadata saves apply the certificates first.
 */
using System;
using System.Collections.Generic;
namespace sbdependent200{/*begin SAML*/using System.Collections.Generic;using SBUtils;using SBCertUtils;using SBMD5;using SBX509Keyword;using SBCustomCertStorage;using SBAlgorithm;using SBPasswordHashes;using SBConstants;using SBXMLDefs;using SBXMLUtils;using SBCertificate;using SBRandom;using System.Globalization;using SBProviderInt;using SBSimpleTypes;using SBTCPServer;using SBSSLConstants;using SBB64;using SBX509;using SBURI;using SBStrUtils;using SBGraphUtils;using SBWinCert;using SBSecurityKeys;using SBSocket;using SBDNSCommon;using SBBaseClasses;using SBThreading;using SBSHA;using SBURLSessionPool;using SBHTTPSrvUtil;using SBParameters;using SBHTTPSrv;using SBSecureBlackbox;using SBSKMServerCommon;using SBSimpleSKMClient;using SBODBCStringUtils;using SBSKMClientBase;using SBDSAKeysKeyWords;using SBSSLClientKeys;using SBSSLCommon;using SBHTTPSrvCommon;using SBRandomPool;using SBSymmetricCrypto;using SBOracleUtils;using SBDSBaseNodes;using SBDKData;using SBFastDataSink;using SBX509Util;using SBUtilUTC;using SBX509Ext;using SBExtensionProcessor;using SBEnrollTransport;using SBMSPKCS10;using SBEverybodyCertificate;using SBPEM;using SBASN1Utils;using SBSSHCommon;using SBX509Badges;using SBEccUtils;using SBESTypesAndConsts;using SBESServerProvider;using SBFastChunkedInputStream;using SBODBCUtils;using SBHTTPReceiver;using SBNotifyingStringStream;using SBDSTypes;using SBSAMLIdentityProvider;using SBCustomSession;using SBSArray;using SBBaseSession;using SBMath;using SBPKIText;using SBDataUsageUtils;using SBSQLBuilder;using SBSAFEBags;using SBCryptoProv;using SBThirdPartyCASchemas;using SBReportGenPublic;using SBStreamCipher;using SBUrlQueryUtils;using SBKeyStorage;using SBCertRequest;using SBASN1Errors;using SBHTTPCodes;using SBHTTPProtocol;using SBHTTPTransport;using SBPath;using SBSecureTransportParams;using SBDirTreeBase;using SBHTTPSession;using SBHTTPSSLClient;using SBMSPKCS7;using SBSSLUtils;using SBNamingContextsManager;using SBLDAPClient;using SBLDAPConsts;using SBTwofish;using SBEC;using SBDSOids;using SBRes;using SBDSAUtils;using SBBigIntegerMath;using SBNSSandSPKI;using SBEncryptedPEM;using SBTSPHighLevelPersistence;using SBCryptoProvH;using SBAES;using SBCrypto2Cert;using SBCertStorage;using SBTimer;using SBCertChain;using SBEnrollClasses;using SBEnroll;using SBEnrollClient;using SBTPC;using SBOCSPCommon;using SBTransportHandlers;using SBCAPIModelPolicyEngine;using SBSKM;using SBFileCertStorage;using SBRemoteSigningCommon;using SBSKMBase;using SBSKMCertStorage;using SBSKMClient;using SBSKMProv;using SBOCSPClasses;using SBOCSPCertStatusProvider;using SBCAPIHashSignTransformers;using SBCTLCommon;using SBOCSPConsts;using SBOCSPClient;using SBCryptoProvHConstants;using SBBlackBoxCAPI;using SBBlackBoxCAPIBase;using SBBlackBoxCertStorage;using SBIdCardCryptoProvider;using SBIdCardCryptoProviderBase;using SBIdCardCryptoProviderClasses;using SBPolicyBase;using SBBlackBoxStorage;using SBCryptoProvIDCard;using SBCryptoProvRemote;using SBIdCardUtils;using SBOCSPCertStatusStorage;using SBOCSPClientCacheStorage;using SBCryptoProvOCSP;using SBStopwatch;using SBCRLCommon;using SBX520Ext;using SBCertificatePolicies;using SBCertContext;using SBCertValidator;using SBX509CRL;using SBEnrollContext;using SBEnrollServer;using SBEnrollServerTypesAndConsts;using SBPublicKeyFactory;using SBOIDUtils;using SBSlexBuf;using SBSlexStream;using SBOperatorNodes;using SBScriptAst;using SBUrlUtils;using SBWeakRefList;using SBMailCommon;using SBMessages;using SBMessagesTypesAndConsts;using SBMIMECommon;using SBMessageFilters;using SBMessageProcessing;using SBMessageDigestGenerators;using SBMPMSG;using SBPKCS7;using SBPKCS12;using SBNameValuePair;using SBBaseHTTP;using SBEncryptedStructures;using SBCrypto;using SBIdCardReader;using SBKeywordNodes;using SBOpenStandardSchemas;using SBRevocationCommon;using SBCertRevocation;using SBTSPCommon;using SBTSPClient;using SBPluginProv;using SBComponentTimer;using SBGzip;using SBGzipPublicTypes;using System.Threading.Tasks;using SBX520;using SBTSPKeywords;using SBNCNodes;using SBLog;using SBUtilsBase;
/*!
 * Implements a SAML identity provider server component.
 */
public class sbx200e7: sbx200kg{
/// <summary>
/// This is null when the constructor's owner object is not an sbx200e6. The socket and error
/// handlers and the session handler check for that.
/// </summary>
protected sbx200e6 owner;//TElSAMLIdentityProviderServer
/// <summary>
/// All the Host, URL, Port, service URL, binding and signing-flag accessors read and write this
/// object directly, so those values are stored on the server at once rather than held until a0.
/// </summary>
protected SBSAMLIdentityProvider.TElSimpleSAMLIdPServer server;//TElSimpleSAMLIdPServer
/// <summary>
/// Created in the constructor as a memory session manager and assigned to server.SessionManager
/// straight after the server is built.
/// </summary>
protected SBXMLSAMLCommon.TElCustomSessionManager sessionManager;//TElCustomSessionManager
/// <summary>
/// Starts as a password memory store; the login overloads of a add entries, o removes one and az
/// empties it, all directly on the object the server was given.
/// </summary>
protected SBSAMLIdentityProvider.TElSAMLIDPCustomAuthSource authSource;//TElSAMLIDPCustomAuthSource
protected SBXMLSAMLCommon.TElCustomArtifactStorage artifactStorage;//TElCustomArtifactStorage
/// <summary>
/// Internal collection created once in the constructor. Setting ServerCertificates to a non-null
/// value passes that value to this collection's c method rather than keeping the caller's object.
/// </summary>
protected sbx200u serverCertificates;//TElCertificateStorage
/// <summary>
/// What the ServerCertificates getter returns: the internal collection, or null after a null
/// assignment, while the internal collection itself stays allocated.
/// </summary>
protected sbx200u serverCertificatesRef;//pointer
/// <summary>
/// Given to the server only in a0, when serverCertificates.m() is positive, and cleared by a1, so
/// it carries data only between a start and a stop.
/// </summary>
protected SBCustomCertStorage.TElMemoryCertStorage serverCertStorage;//TElMemoryCertStorage
protected sbx200u signingChain;//TElCertificateStorage
/// <summary>
/// Same pairing as serverCertificatesRef, for the signing chain that a0 moves into
/// signingCertStorage.
/// </summary>
protected sbx200u signingChainRef;//pointer
protected SBCustomCertStorage.TElMemoryCertStorage signingCertStorage;//TElMemoryCertStorage
/// <summary>
/// Each certificate has an internal wrapper and a Ref field. The setter passes a non-null value to
/// the wrapper's j method and points Ref at the wrapper, so the getter returns the wrapper, not the
/// object passed in.
/// </summary>
protected sbx200w signingCertificate;//TElX509Certificate
protected sbx200w signingCertificateRef;//TElX509Certificate
protected sbx200w encryptionCertificate;//TElX509Certificate
protected sbx200w encryptionCertificateRef;//TElX509Certificate
protected sbx200w metaSigningCertificate;//TElX509Certificate
protected sbx200w metaSigningCertificateRef;//TElX509Certificate
protected sbx200w confirmationCertificate;//TElX509Certificate
protected sbx200w confirmationCertificateRef;//TElX509Certificate
/// <summary>
/// Set by HandleSSLError to 1 for a remote error and 0 for a local one; the constructor leaves it
/// at the default 0.
/// </summary>
protected int errorOrigin;//integer
/// <summary>
/// Set by HandleSSLError to 2 for a fatal error and 1 otherwise; the constructor starts it at 1.
/// </summary>
protected int errorSeverity;//integer
/// <summary>
/// Kept only in this object and reached only through the TempPath named setting in cb and cc; it
/// starts as an empty string.
/// </summary>
protected string tempPath;//string
/// <summary>
/// Copied into server.SocketSettings.DualStack only in a0, so a change made while the server runs
/// reaches it at the next start.
/// </summary>
protected bool dualStack;//boolean
/// <summary>
/// Of these settings, only UseIPv6 is read in this class, copied to the server in a0.
/// </summary>
protected sbx200af socketSettings;//TElSocketSettings
/// <summary>
/// Handed the server through tlsSettings.a in a0, before activation.
/// </summary>
protected sbx200m2 tlsSettings;//TElTLSSettings
protected sbx200ab externalCrypto;//TElExternalCrypto
/*!
 * Processes OnAccept
 */
protected void HandleAccept(object sender,SBSocket.TElSocket socket,ref bool accept){if(owner!=((object)null)){bool[]flags=sbx200jo.b(accept);owner.FireAccept(socket.RemoteIPAddress,socket.Port,flags);accept=sbx200jo.a(flags);}
}
/*!
 * Processes OnConnect
 */
protected void HandleConnect(object sender,long threadId,SBSocket.TElSocket socket){if(owner!=((object)null)){owner.FireConnect(threadId,socket.RemoteIPAddress,socket.Port);}
}
/*!
 * Processes OnDisconnect
 */
protected void HandleDisconnect(object sender){if(owner!=((object)null)){long threadId;if(sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread){threadId=(sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).ThreadId;}
else{threadId=-1;}
// The thread id comes from the sender only when it is a TElSimpleSAMLIdPServerSessionThread; any
// other sender gives -1, so owner handlers must treat -1 as no known thread. As in HandleAccept
// and HandleConnect, nothing is relayed without an owner; HandleAccept also recomputes accept from
// the flags array after FireAccept has run.
owner.FireDisconnect(threadId);}
}
/*!
 * Processes OnSSLError
 */
protected void HandleSSLError(object sender,int errorCode,bool fatal,bool remote){if(fatal){errorSeverity=((int)(2));}
else{errorSeverity=((int)(1));}
// The origin and severity fields are updated even when no owner is attached, so ErrorOrigin and
// ErrorSeverity describe the last reported TLS error unless overwritten through their setters. For
// example, a fatal remote error gives severity 2 and origin 1.
if(remote){errorOrigin=((int)(1));}
else{errorOrigin=((int)(0));}
// Only the error code reaches the owner, with an empty text, so handlers read ErrorOrigin and
// ErrorSeverity for the rest.
if(owner!=((object)null)){owner.FireError(errorCode,"");}
}
/*!
 * Processes OnSessionCreate and OnSessionDestroy
 */
protected void HandleSession(object sender,SBXMLSAMLCommon.TElSAMLSession session){if(owner==((object)null)){return;}
// One handler serves both OnSessionCreate and OnSessionDestroy, so the event kind is told apart by
// the session's Stage. Stage 0 fires FireSessionEstablished with the session login, stage 13 fires
// FireSessionClosed, and any other stage reports nothing.
SBSAMLIdentityProvider.TElSAMLIDPSession idpSession=(session as SBSAMLIdentityProvider.TElSAMLIDPSession);SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread=(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);if((int)(idpSession.Stage)==((int)(0))){owner.FireSessionEstablished(thread.ThreadId,idpSession.Login);}
else if((int)(idpSession.Stage)==((int)(13))){owner.FireSessionClosed(thread.ThreadId);}
}
/*!
 * Passes the native certificates of the wrappers to the IdP server object.
 */
protected void ApplyCertificates(){if(signingCertificate!=((object)null)){server.SigningCertificate=(signingCertificate.NativeCertificate);}
// Called by a0 before activation and by both metadata save methods, so the server is given the
// wrappers' current native certificates before it needs them.
if(encryptionCertificate!=((object)null)){server.EncryptionCertificate=(encryptionCertificate.NativeCertificate);}
if(metaSigningCertificate!=((object)null)){server.MetaSigningCertificate=(metaSigningCertificate.NativeCertificate);}
if(confirmationCertificate!=((object)null)){server.ConfirmationCertificate=(confirmationCertificate.NativeCertificate);}
}
/*!
 * Returns value of Active property
 */
public bool g(){bool ret=server.Active;return ret;}
/*!
 * Returns value of Host property
 */
public string h(){string ret=server.Host;return ret;}
/*!
 * Sets value of Host property
 */
public void a(string value){server.Host=value;}
/*!
 * Returns value of URL property
 */
public string j(){string ret=server.URL;return ret;}
/*!
 * Sets value of URL property
 */
public void b(string value){server.URL=value;}
/*!
 * Returns value of Port property
 */
public int k(){int ret=server.Port;return ret;}
/*!
 * Sets value of Port property
 */
public void a(int value){server.Port=value;}
/*!
 * Returns value of ServerCertificates property
 */
public sbx200u m(){sbx200u ret=serverCertificatesRef;return ret;}
/*!
 * Sets value of ServerCertificates property
 */
public void a(sbx200u value){if((value!=serverCertificatesRef)&&(value!=serverCertificates)){if(value!=((object)null)){serverCertificates.c(value);serverCertificatesRef=serverCertificates;}
else{serverCertificates.Clear();serverCertificatesRef=null;}
}
}
/*!
 * Returns value of SigningChain property
 */
public sbx200u n(){sbx200u ret=signingChainRef;return ret;}
/*!
 * Sets value of SigningChain property
 */
public void b(sbx200u value){if((value!=signingChainRef)&&(value!=signingChain)){if(value!=((object)null)){signingChain.c(value);signingChainRef=signingChain;}
else{signingChain.Clear();signingChainRef=null;}
}
}
/*!
 * Returns value of SigningCertificate property
 */
public sbx200w o(){sbx200w ret=signingCertificateRef;return ret;}
/*!
 * Sets value of SigningCertificate property
 */
public void a(sbx200w value){if(value!=signingCertificateRef){if(value!=((object)null)){signingCertificate.j(value);signingCertificateRef=signingCertificate;}
else{if(signingCertificate.NativeCertificate!=((object)null)){signingCertificate.NativeCertificate.Invalidate();}
// A null assignment does not drop the wrapper. It invalidates the wrapper's native certificate, if
// there is one, and only the Ref becomes null, so the getter then returns null.
signingCertificateRef=null;}
}
}
/*!
 * Returns value of EncryptionCertificate property
 */
public sbx200w p(){sbx200w ret=encryptionCertificateRef;return ret;}
/*!
 * Sets value of EncryptionCertificate property
 */
public void b(sbx200w value){if(value!=encryptionCertificateRef){if(value!=((object)null)){encryptionCertificate.j(value);encryptionCertificateRef=encryptionCertificate;}
else{if(encryptionCertificate.NativeCertificate!=((object)null)){encryptionCertificate.NativeCertificate.Invalidate();}
// Same null handling as the signing certificate setter, applied to the encryption wrapper.
encryptionCertificateRef=null;}
}
}
/*!
 * Returns value of MetaSigningCertificate property
 */
public sbx200w r(){sbx200w ret=metaSigningCertificateRef;return ret;}
/*!
 * Sets value of MetaSigningCertificate property
 */
public void c(sbx200w value){if(value!=metaSigningCertificateRef){if(value!=((object)null)){metaSigningCertificate.j(value);metaSigningCertificateRef=metaSigningCertificate;}
else{if(metaSigningCertificate.NativeCertificate!=((object)null)){metaSigningCertificate.NativeCertificate.Invalidate();}
// Same null handling, applied to the metadata signing wrapper.
metaSigningCertificateRef=null;}
}
}
/*!
 * Returns value of MetadataURL property
 */
public string s(){string ret=server.MetadataURL;return ret;}
/*!
 * Sets value of MetadataURL property
 */
public void c(string value){server.MetadataURL=value;}
/*!
 * Returns value of SignMetadata property
 */
public bool t(){bool ret=server.SignMetadata;return ret;}
/*!
 * Sets value of SignMetadata property
 */
public void a(bool value){server.SignMetadata=value;}
/*!
 * Returns value of UseTLS property
 */
public bool u(){bool ret=server.UseTLS;return ret;}
/*!
 * Sets value of UseTLS property
 */
public void b(bool value){server.UseTLS=value;}
/*!
 * Returns value of ConfirmationCertificate property
 */
public sbx200w v(){sbx200w ret=confirmationCertificateRef;return ret;}
/*!
 * Sets value of ConfirmationCertificate property
 */
public void d(sbx200w value){if(value!=confirmationCertificateRef){if(value!=((object)null)){confirmationCertificate.j(value);confirmationCertificateRef=confirmationCertificate;}
else{if(confirmationCertificate.NativeCertificate!=((object)null)){confirmationCertificate.NativeCertificate.Invalidate();}
confirmationCertificateRef=null;}
}
}
/*!
 * Returns value of WantAuthnRequestsSigned property
 */
public bool w(){bool ret=server.WantAuthnRequestsSigned;return ret;}
/*!
 * Sets value of WantAuthnRequestsSigned property
 */
public void c(bool value){server.WantAuthnRequestsSigned=value;}
/*!
 * Returns value of SingleSignOnService property
 */
public string x(){string ret=server.SingleSignOnService;return ret;}
/*!
 * Sets value of SingleSignOnService property
 */
public void d(string value){server.SingleSignOnService=value;}
/*!
 * Returns value of SingleLogoutService property
 */
public string y(){string ret=server.SingleLogoutService;return ret;}
/*!
 * Sets value of SingleLogoutService property
 */
public void e(string value){server.SingleLogoutService=value;}
/*!
 * Returns value of ArtifactResolutionService property
 */
public string z(){string ret=server.ArtifactResolutionService;return ret;}
/*!
 * Sets value of ArtifactResolutionService property
 */
public void f(string value){server.ArtifactResolutionService=value;}
/*!
 * Returns value of AttributeQueryService property
 */
public string aa(){string ret=server.AttributeQueryService;return ret;}
/*!
 * Sets value of AttributeQueryService property
 */
public void g(string value){server.AttributeQueryService=value;}
/*!
 * Returns value of SignResponseMessage property
 */
public bool ab(){bool ret=server.SignResponse;return ret;}
/*!
 * Sets value of SignResponseMessage property
 */
public void d(bool value){server.SignResponse=value;}
/*!
 * Returns value of SignAssertions property
 */
public bool ac(){bool ret=server.SignAssertions;return ret;}
/*!
 * Sets value of SignAssertions property
 */
public void e(bool value){server.SignAssertions=value;}
/*!
 * Returns value of EncryptAssertions property
 */
public bool ad(){bool ret=server.EncryptAssertions;return ret;}
/*!
 * Sets value of EncryptAssertions property
 */
public void f(bool value){server.EncryptAssertions=value;}
/*!
 * Returns value of AllowIDPSSO property
 */
public bool ae(){bool ret=server.AllowIDPSSO;return ret;}
/*!
 * Sets value of AllowIDPSSO property
 */
public void g(bool value){server.AllowIDPSSO=value;}
/*!
 * Returns value of SingleLogoutServiceBindings property
 */
public string af(){string ret=sbx200ss.d(server.SingleLogoutServiceBindings);return ret;}
/*!
 * Sets value of SingleLogoutServiceBindings property
 */
public void h(string value){server.SingleLogoutServiceBindings=sbx200ss.d(value);}
/*!
 * Returns value of SingleSignOnServiceBindings property
 */
public string ag(){string ret=sbx200ss.d(server.SingleSignOnServiceBindings);return ret;}
/*!
 * Sets value of SingleSignOnServiceBindings property
 */
public void i(string value){server.SingleSignOnServiceBindings=sbx200ss.d(value);}
/*!
 * Returns value of PreferredSingleSignOnResponseBinding property
 */
public int ah(){int ret=sbx200ss.c(server.PreferredSingleSignOnResponseBinding);return ret;}
/*!
 * Sets value of PreferredSingleSignOnResponseBinding property
 */
public void b(int value){server.PreferredSingleSignOnResponseBinding=sbx200ss.f(value);}
/*!
 * Returns value of PreferredSingleLogoutResponseBinding property
 */
public int ai(){int ret=sbx200ss.c(server.PreferredSingleLogoutResponseBinding);return ret;}
/*!
 * Sets value of PreferredSingleLogoutResponseBinding property
 */
public void c(int value){server.PreferredSingleLogoutResponseBinding=sbx200ss.f(value);}
/*!
 * Returns value of IDPSSOPage property
 */
public string aj(){string ret=server.IDPSSOPage;return ret;}
/*!
 * Sets value of IDPSSOPage property
 */
public void j(string value){server.IDPSSOPage=value;}
/*!
 * Returns value of AuthFormTemplate property
 */
public string al(){string ret=server.AuthFormTemplate;return ret;}
/*!
 * Sets value of AuthFormTemplate property
 */
public void k(string value){server.AuthFormTemplate=value;}
/*!
 * Returns value of LoginAttemptsLimit property
 */
public int am(){int ret=server.LoginAttemptsLimit;return ret;}
/*!
 * Sets value of LoginAttemptsLimit property
 */
public void d(int value){server.LoginAttemptsLimit=value;}
/*!
 * Returns value of IDPSSOPageContent property
 */
public string ao(){string ret=server.IDPSSOPageContent;return ret;}
/*!
 * Sets value of IDPSSOPageContent property
 */
public void l(string value){server.IDPSSOPageContent=value;}
/*!
 * Returns value of ErrorOrigin property
 */
public int @as(){int ret=errorOrigin;return ret;}
/*!
 * Sets value of ErrorOrigin property
 */
public void e(int value){errorOrigin=value;}
/*!
 * Returns value of ErrorSeverity property
 */
public int at(){int ret=errorSeverity;return ret;}
/*!
 * Sets value of ErrorSeverity property
 */
public void f(int value){errorSeverity=value;}
/*!
 * Returns value of SocketSettings child component
 */
public sbx200af au(){sbx200af ret=socketSettings;return ret;}
/*!
 * Returns value of TLSSettings child component
 */
public sbx200ag av(){sbx200ag ret=tlsSettings;return ret;}
/*!
 * Returns value of ExternalCrypto child component
 */
public sbx200ab aw(){sbx200ab ret=externalCrypto;return ret;}
/*!
 * Returns value of DualStack property
 */
public bool ax(){bool ret=dualStack;return ret;}
/*!
 * Sets value of DualStack property
 */
public void h(bool value){dualStack=value;}
/*!
 * Returns the value of a named setting
 */
protected override string cb(string name){sbx200e7 self=this;string ret;if(SBStrUtils.__Global.StringEquals(name,"AssertionsOneTimeUse",true)){ret=sbx200e7.oq.a.a(server.AssertionsOneTimeUse);}
else if(SBStrUtils.__Global.StringEquals(name,"ServerName",true)){ret=sbx200e7.oq.a.a(server.ServerName);}
else if(SBStrUtils.__Global.StringEquals(name,"MaxIssueInstantTimeDiff",true)){ret=sbx200e7.oq.a.a((long)server.MaxIssueInstantTimeDiff);}
else if(SBStrUtils.__Global.StringEquals(name,"AssertionsTTL",true)){ret=sbx200e7.oq.a.a((long)server.AssertionsTTL);}
else if(SBStrUtils.__Global.StringEquals(name,"DefaultPassiveAuthnContextClassRef",true)){ret=sbx200e7.oq.a.a(server.DefaultPassiveAuthnContextClassRef);}
else if(SBStrUtils.__Global.StringEquals(name,"SubjectConfirmationMethod",true)){ret=sbx200e7.oq.a.a(server.SubjectConfirmationMethod);}
else if(SBStrUtils.__Global.StringEquals(name,"DefaultNameIDPolicyFormat",true)){ret=sbx200e7.oq.a.a(server.DefaultNameIDPolicyFormat);}
else if(SBStrUtils.__Global.StringEquals(name,"NotBeforeTimeout",true)){ret=sbx200e7.oq.a.a((long)server.NotBeforeTimeout);}
else if(SBStrUtils.__Global.StringEquals(name,"PortRangeFrom",true)){ret=sbx200e7.oq.a.a((long)server.PortRangeFrom);}
else if(SBStrUtils.__Global.StringEquals(name,"PortRangeTo",true)){ret=sbx200e7.oq.a.a((long)server.PortRangeTo);}
else if(SBStrUtils.__Global.StringEquals(name,"BoundPort",true)){ret=sbx200e7.oq.a.a((long)server.BoundPort);}
else if(SBStrUtils.__Global.StringEquals(name,"SessionTTL",true)){ret=sbx200e7.oq.a.a((long)server.SessionTTL);}
else if(SBStrUtils.__Global.StringEquals(name,"SessionTimeout",true)){ret=sbx200e7.oq.a.a((long)server.SessionTimeout);}
else if(SBStrUtils.__Global.StringEquals(name,"HandshakeTimeout",true)){ret=sbx200e7.oq.a.a((long)server.HandshakeTimeout);}
else if(SBStrUtils.__Global.StringEquals(name,"TempPath",true)){ret=sbx200e7.oq.a.a(tempPath);}
else if(SBStrUtils.__Global.StringEquals(name,"DualStack",true)){ret=sbx200e7.oq.a.a(self.DualStack);}
else{ret=base.cb(name);}
// Names are matched one after another, and each value is formatted through oq.a.a, with numeric
// values widened to long first. TempPath and DualStack come from this object rather than the
// server. BoundPort can be read here but has no branch in cc, so writing it goes to base.cc. Names
// that match nothing are answered by base.cb.
return ret;}
/*!
 * Assigns the value of a named setting
 */
protected override void cc(string name,string value){sbx200e7 self=this;if(SBStrUtils.__Global.StringEquals(name,"AssertionsOneTimeUse",true)){server.AssertionsOneTimeUse=sbx200e7.oq.a.a(value,server.AssertionsOneTimeUse);}
else if(SBStrUtils.__Global.StringEquals(name,"ServerName",true)){server.ServerName=sbx200e7.oq.a.b(value);}
else if(SBStrUtils.__Global.StringEquals(name,"MaxIssueInstantTimeDiff",true)){server.MaxIssueInstantTimeDiff=sbx200e7.oq.a.a(value,server.MaxIssueInstantTimeDiff);}
else if(SBStrUtils.__Global.StringEquals(name,"AssertionsTTL",true)){server.AssertionsTTL=sbx200e7.oq.a.a(value,server.AssertionsTTL);}
else if(SBStrUtils.__Global.StringEquals(name,"DefaultPassiveAuthnContextClassRef",true)){server.DefaultPassiveAuthnContextClassRef=sbx200e7.oq.a.b(value);}
else if(SBStrUtils.__Global.StringEquals(name,"SubjectConfirmationMethod",true)){server.SubjectConfirmationMethod=sbx200e7.oq.a.b(value);}
else if(SBStrUtils.__Global.StringEquals(name,"DefaultNameIDPolicyFormat",true)){server.DefaultNameIDPolicyFormat=sbx200e7.oq.a.b(value);}
else if(SBStrUtils.__Global.StringEquals(name,"NotBeforeTimeout",true)){server.NotBeforeTimeout=sbx200e7.oq.a.a(value,server.NotBeforeTimeout);}
else if(SBStrUtils.__Global.StringEquals(name,"PortRangeFrom",true)){server.PortRangeFrom=sbx200e7.oq.a.a(value,server.PortRangeFrom);}
else if(SBStrUtils.__Global.StringEquals(name,"PortRangeTo",true)){server.PortRangeTo=sbx200e7.oq.a.a(value,server.PortRangeTo);}
else if(SBStrUtils.__Global.StringEquals(name,"SessionTTL",true)){server.SessionTTL=sbx200e7.oq.a.a(value,server.SessionTTL);}
else if(SBStrUtils.__Global.StringEquals(name,"SessionTimeout",true)){server.SessionTimeout=sbx200e7.oq.a.a(value,server.SessionTimeout);}
else if(SBStrUtils.__Global.StringEquals(name,"HandshakeTimeout",true)){server.HandshakeTimeout=sbx200e7.oq.a.a(value,server.HandshakeTimeout);}
else if(SBStrUtils.__Global.StringEquals(name,"TempPath",true)){tempPath=sbx200e7.oq.a.b(value);}
else if(SBStrUtils.__Global.StringEquals(name,"DualStack",true)){self.DualStack=sbx200e7.oq.a.a(value,self.DualStack);}
else{base.cc(name,value);}
}
/// <summary>
/// Backs the DualStack named setting in cb and cc, over the same dualStack field as ax and h. In
/// cc, numeric and boolean values are parsed by oq.a.a with the current value passed as second
/// argument, and string values go through oq.a.b.
/// </summary>
[sbx200ji]
protected bool DualStack{get{sbx200e7 self=this;return self.ax();}
set{sbx200e7 self=this;self.h(value);}
}
/*!
 * Initializes an instance of the child component
 */
public sbx200e7(object ownerObject,object parentObject):base(ownerObject,parentObject){{if(ownerObject is sbx200e6){owner=(sbx200e6)ownerObject;}
}
// The owner is kept only when it is an sbx200e6; otherwise every event handler stays silent. The
// session manager, auth source and artifact storage exist before the server and are assigned to it
// right after it is created, and each certificate Ref starts equal to its wrapper. HandleSession
// is attached to both session events.
SBXMLSAMLCore.__Global.Initialize();tempPath="";dualStack=(false);errorSeverity=((int)(1));sessionManager=(new SBXMLSAMLCommon.TElMemorySessionManager());authSource=(new SBSAMLIdentityProvider.TElSAMLIDPPasswordMemoryAuthSource());artifactStorage=(new SBXMLSAMLCommon.TElMemoryArtifactStorage());serverCertificates=(new sbx200u());serverCertificatesRef=serverCertificates;serverCertStorage=(new SBCustomCertStorage.TElMemoryCertStorage(((SBBaseClasses.Component)(null))));signingChain=(new sbx200u());signingChainRef=signingChain;signingCertStorage=(new SBCustomCertStorage.TElMemoryCertStorage(((SBBaseClasses.Component)(null))));signingCertificate=(new sbx200w());signingCertificateRef=signingCertificate;encryptionCertificate=(new sbx200w());encryptionCertificateRef=encryptionCertificate;metaSigningCertificate=(new sbx200w());metaSigningCertificateRef=metaSigningCertificate;confirmationCertificate=(new sbx200w());confirmationCertificateRef=confirmationCertificate;server=(new SBSAMLIdentityProvider.TElSimpleSAMLIdPServer());server.SessionManager=sessionManager;server.AuthSource=authSource;server.ArtifactStorage=artifactStorage;server.OnAccept+=this.HandleAccept;server.OnConnect+=this.HandleConnect;server.OnDisconnect+=this.HandleDisconnect;server.OnSSLError+=this.HandleSSLError;server.OnSessionCreate+=this.HandleSession;server.OnSessionDestroy+=this.HandleSession;socketSettings=(new sbx200af());tlsSettings=(new sbx200m2());externalCrypto=(new sbx200ab());sbx200k8.a().j();}
/*!
 * Destroys the object
 */
public override void cj(){object item=server;sbx200jo.a(ref item);server=((SBSAMLIdentityProvider.TElSimpleSAMLIdPServer)(item));item=sessionManager;sbx200jo.a(ref item);sessionManager=((SBXMLSAMLCommon.TElCustomSessionManager)(item));item=artifactStorage;sbx200jo.a(ref item);artifactStorage=((SBXMLSAMLCommon.TElCustomArtifactStorage)(item));item=serverCertStorage;sbx200jo.a(ref item);serverCertStorage=((SBCustomCertStorage.TElMemoryCertStorage)(item));item=serverCertificates;sbx200jo.a(ref item);serverCertificates=((sbx200u)(item));item=signingCertStorage;sbx200jo.a(ref item);signingCertStorage=((SBCustomCertStorage.TElMemoryCertStorage)(item));item=signingChain;sbx200jo.a(ref item);signingChain=((sbx200u)(item));item=signingCertificate;sbx200jo.a(ref item);signingCertificate=((sbx200w)(item));item=encryptionCertificate;sbx200jo.a(ref item);encryptionCertificate=((sbx200w)(item));item=metaSigningCertificate;sbx200jo.a(ref item);metaSigningCertificate=((sbx200w)(item));item=confirmationCertificate;sbx200jo.a(ref item);confirmationCertificate=((sbx200w)(item));item=authSource;sbx200jo.a(ref item);authSource=((SBSAMLIdentityProvider.TElSAMLIDPCustomAuthSource)(item));item=socketSettings;sbx200jo.a(ref item);socketSettings=((sbx200af)(item));item=tlsSettings;sbx200jo.a(ref item);tlsSettings=((sbx200m2)(item));item=externalCrypto;sbx200jo.a(ref item);externalCrypto=((sbx200ab)(item));base.cj();}
/// <summary>
/// e and c pass the shared singleton oq.a into the static b and a methods below.
/// </summary>
public static void e(){b((sbx200t.lj)sbx200e7.oq.a);}
public static void c(){a((sbx200t.lj)sbx200e7.oq.a);}
/*!
 * Saves the metadata to a file
 */
public void m(string fileName){sbx200e7 self=this;try{self.ApplyCertificates();server.SaveMetadata(fileName);}
catch(System.Exception ex){sbx200ki.a(ex,"Failed to save the SAMP SP metadata to a file");}
}
/*!
 * Loads a service provider's metadata from a file and adds the provider
 */
public int n(string fileName){SBSAMLIdentityProvider.TElSAMLServiceProviderInfo ret=new SBSAMLIdentityProvider.TElSAMLServiceProviderInfo();try{ret.LoadMetadata(fileName);return server.AddServiceProvider(ret);}
catch(System.Exception ){object item=ret;sbx200jo.a(ref item);ret=((SBSAMLIdentityProvider.TElSAMLServiceProviderInfo)(item));throw;}
}
/*!
 * Saves the metadata to a stream
 */
public void a(System.IO.Stream stream){sbx200e7 self=this;try{self.ApplyCertificates();server.SaveMetadata(stream);}
catch(System.Exception ex){sbx200ki.a(ex,"Failed to save the SAMP SP metadata to a file");}
finally{}
}
/*!
 * Removes specific service provider
 */
public void g(int index){server.RemoveServiceProvider(index);}
/*!
 * Adds new link customized for the specific service provider
 */
public int a(int spIndex,string url,string relayState){SBSAMLIdentityProvider.TElSAMLIdPSSOLink ret=new SBSAMLIdentityProvider.TElSAMLIdPSSOLink();try{ret.URL=url;ret.RelayState=relayState;ret.SPIndex=spIndex;return server.AddIdPSSOLink(ret);}
catch(System.Exception ){object item=ret;sbx200jo.a(ref item);ret=((SBSAMLIdentityProvider.TElSAMLIdPSSOLink)(item));throw;}
}
/*!
 * Removes specific link
 */
public void i(int index){server.RemoveIdPSSOLink(index);}
/*!
 * Adds a login and password pair to the password storage which is used to build an SAML assertion
 */
public void a(string login,string password){sbx200e7 self=this;self.a(login,"",password);}
/*!
 * Adds a login and password pair with an optional email identifier to the password storage which is used to build an SAML assertion
 */
public void a(string login,string email,string password){authSource.Add(login,password);string text=email;int length;if(email!=((object)null)){length=text.Length;}
else{length=0;}
// The email identifier is stored only when email is non-null and non-empty, after the login and
// password are added. For example, a login with an empty email adds the password alone, while a
// non-empty email is also recorded under the SAML 2.0 email NameID format. The two-argument
// overload always passes an empty email.
if(length>0){authSource.SetIdentifier(login,"urn:oasis:names:tc:SAML:2.0:nameid-format:email",email);}
}
/*!
 * Removes a specific item from the identifiers password storage
 */
public void o(string login){authSource.Remove(login);}
/*!
 * Removes all identifiers from the password storage
 */
public void az(){authSource.Clear();}
/*!
 * Starts the IDP server
 */
public void a0(){sbx200e7 self=this;if(server.Active){sbx200jo.b(1048579,"The server is already in active state");}
// The active-state check comes first. TLS settings, UseIPv6 and dualStack are then copied in. Each
// certificate collection, with its memory storage, is passed to sbx200kk.a, and that storage is
// given to the server only when the collection's m() is positive; otherwise the server's storage
// assignment is left as it was.
tlsSettings.a(server);server.UseIPv6=socketSettings.UseIPv6;server.SocketSettings.DualStack=dualStack;if((serverCertificates!=((object)null))&&(serverCertificates.m()>0)){sbx200kk.a(serverCertificates,serverCertStorage,true);server.CertStorage=serverCertStorage;}
if((signingChain!=((object)null))&&(signingChain.m()>0)){sbx200kk.a(signingChain,signingCertStorage,true);server.SigningCertStorage=signingCertStorage;}
// Certificates are applied, and the inherited a call receives the server, before Active is set, so
// everything copied above is in place when the server starts. A failure in either step goes to
// sbx200ki.a with the start message.
self.ApplyCertificates();try{self.a(((int)(0)),"SAMLIdPServer.BeforeStartServer.SAMLIdPServer",(object)server);server.Active=(true);}
catch(System.Exception ex){sbx200ki.a(ex,"Failed to start the server");}
}
/*!
 * Stops the server
 */
public void a1(){try{if(server.Active){try{server.Active=(false);}
catch(System.Exception ex){sbx200ki.a(ex,"Failed to stop the server");}
}
}
finally{serverCertStorage.Clear();signingCertStorage.Clear();}
}
/// <summary>
/// Read-only. a0 starts the server and a1 stops it. a1 clears serverCertStorage and
/// signingCertStorage in its finally block even when stopping fails or the server was not active,
/// and a0 refills them from the collections on the next start.
/// </summary>
public bool Active{get{sbx200e7 self=this;return self.g();}
}
public string URL{get{sbx200e7 self=this;return self.j();}
set{sbx200e7 self=this;self.b(value);}
}
public string Host{get{sbx200e7 self=this;return self.h();}
set{sbx200e7 self=this;self.a(value);}
}
public int Port{get{sbx200e7 self=this;return self.k();}
set{sbx200e7 self=this;self.a(value);}
}
public bool UseTLS{get{sbx200e7 self=this;return self.u();}
set{sbx200e7 self=this;self.b(value);}
}
public string MetadataURL{get{sbx200e7 self=this;return self.s();}
set{sbx200e7 self=this;self.c(value);}
}
public bool SignMetadata{get{sbx200e7 self=this;return self.t();}
set{sbx200e7 self=this;self.a(value);}
}
public string SingleSignOnService{get{sbx200e7 self=this;return self.x();}
set{sbx200e7 self=this;self.d(value);}
}
public string SingleLogoutService{get{sbx200e7 self=this;return self.y();}
set{sbx200e7 self=this;self.e(value);}
}
public string ArtifactResolutionService{get{sbx200e7 self=this;return self.z();}
set{sbx200e7 self=this;self.f(value);}
}
public string AttributeQueryService{get{sbx200e7 self=this;return self.aa();}
set{sbx200e7 self=this;self.g(value);}
}
public bool SignResponse{get{sbx200e7 self=this;return self.ab();}
set{sbx200e7 self=this;self.d(value);}
}
public bool SignAssertions{get{sbx200e7 self=this;return self.ac();}
set{sbx200e7 self=this;self.e(value);}
}
public bool EncryptAssertions{get{sbx200e7 self=this;return self.ad();}
set{sbx200e7 self=this;self.f(value);}
}
/// <summary>
/// The bindings are converted between the server's form and a string by sbx200ss.d in both
/// directions.
/// </summary>
public string SingleLogoutServiceBindings{get{sbx200e7 self=this;return self.af();}
set{sbx200e7 self=this;self.h(value);}
}
public string SingleSignOnServiceBindings{get{sbx200e7 self=this;return self.ag();}
set{sbx200e7 self=this;self.i(value);}
}
public bool AllowIDPSSO{get{sbx200e7 self=this;return self.ae();}
set{sbx200e7 self=this;self.g(value);}
}
public string IDPSSOPage{get{sbx200e7 self=this;return self.aj();}
set{sbx200e7 self=this;self.j(value);}
}
public string IDPSSOPageContent{get{sbx200e7 self=this;return self.ao();}
set{sbx200e7 self=this;self.l(value);}
}
public string AuthFormTemplate{get{sbx200e7 self=this;return self.al();}
set{sbx200e7 self=this;self.k(value);}
}
public int LoginAttemptsLimit{get{sbx200e7 self=this;return self.am();}
set{sbx200e7 self=this;self.d(value);}
}
/// <summary>
/// The server value is turned into an int by sbx200ss.c, and assignments are turned back by
/// sbx200ss.f.
/// </summary>
public int PreferredSingleSignOnResponseBinding{get{sbx200e7 self=this;return self.ah();}
set{sbx200e7 self=this;self.b(value);}
}
public int PreferredSingleLogoutResponseBinding{get{sbx200e7 self=this;return self.ai();}
set{sbx200e7 self=this;self.c(value);}
}
/// <summary>
/// The setter ignores both the internal collection and the object the getter currently returns, so
/// reassigning either does not copy or clear anything.
/// </summary>
public sbx200u ServerCertificates{get{sbx200e7 self=this;return self.m();}
set{sbx200e7 self=this;self.a(value);}
}
public sbx200u SigningChain{get{sbx200e7 self=this;return self.n();}
set{sbx200e7 self=this;self.b(value);}
}
/// <summary>
/// Assigning the object the getter already returns does nothing. Any other non-null value is loaded
/// into the internal wrapper, and null invalidates it.
/// </summary>
public sbx200w SigningCertificate{get{sbx200e7 self=this;return self.o();}
set{sbx200e7 self=this;self.a(value);}
}
public sbx200w EncryptionCertificate{get{sbx200e7 self=this;return self.p();}
set{sbx200e7 self=this;self.b(value);}
}
public sbx200w MetaSigningCertificate{get{sbx200e7 self=this;return self.r();}
set{sbx200e7 self=this;self.c(value);}
}
public sbx200w ConfirmationCertificate{get{sbx200e7 self=this;return self.v();}
set{sbx200e7 self=this;self.d(value);}
}
/// <summary>
/// Besides its setter, HandleSSLError writes this value each time the server reports a TLS error.
/// </summary>
public int ErrorOrigin{get{sbx200e7 self=this;return self.@as();}
set{sbx200e7 self=this;self.e(value);}
}
public int ErrorSeverity{get{sbx200e7 self=this;return self.at();}
set{sbx200e7 self=this;self.f(value);}
}
/// <summary>
/// Getter only. The settings object is created in the constructor and never replaced, so it is
/// configured in place.
/// </summary>
public sbx200af SocketSettings{get{sbx200e7 self=this;return self.au();}
}
/// <summary>
/// Getter only. Changes to these settings reach the server only when a0 calls tlsSettings.a.
/// </summary>
public sbx200ag TLSSettings{get{sbx200e7 self=this;return self.av();}
}
public sbx200ab ExternalCrypto{get{sbx200e7 self=this;return self.aw();}
}
/*!
 * Returns the component's singleton
 */
public override sbx200t.lj cd(){return sbx200e7.oq.a;}
/// <summary>
/// Both forward the given singleton to sbx200t. The static e and c supply oq.a, while oq.cg and
/// oq.ch supply the oq instance they run on.
/// </summary>
public static void b(sbx200t.lj singleton){sbx200t.b(singleton);}
public static void a(sbx200t.lj singleton){sbx200t.a(singleton);}
/*!
 * Class for the TElSAMLIdentityProviderServer component's singleton
 */
public class oq: sbx200kg.li{public static readonly sbx200e7.oq a;
/*!
 * Initializes a new instance of the oq class
 */
protected oq(){}
/// <summary>
/// The static constructor creates the one shared instance that cd returns and that e and c pass on.
/// </summary>
static oq(){a=(new sbx200e7.oq());}
/*!
 * Returns the type of the outer class of the singleton
 */
public override System.Type ce(){return typeof(sbx200e7);}
/*!
 * Returns a new instance of an outer class of the singleton
 */
public override object cf(object ownerObject,object parentObject){return new sbx200e7(ownerObject,parentObject);}
/// <summary>
/// cg and ch are the instance counterparts of e and c, routing this singleton through b and a
/// respectively.
/// </summary>
public override void cg(){sbx200e7.b((sbx200t.lj)this);}
public override void ch(){sbx200e7.a((sbx200t.lj)this);}
}
}}/*end SAML*/
