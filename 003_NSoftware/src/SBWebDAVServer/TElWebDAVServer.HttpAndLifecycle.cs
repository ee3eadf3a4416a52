/*
 * Bridges an embedded HTTPS server to WebDAV request handling, exposes its SSL settings, keeps the
 * server's property registry and builds collections, address books, calendars and vCards on the
 * file-system adapter. The constructor subscribes handlers to the HTTPS server's events. A request
 * flows from header receipt (IntProcessHeaders) to post-authorization setup, then through body
 * chunks (IntProcessBodyPart) to completion (IntBodyReceived); ProcessHeaders and ProcessBody
 * offer the same path for a caller that feeds headers and a stream itself. Per-request state lives
 * in FCurrentRequest, FCurrentResponse, FUsername, FPrincipal and FSkipData, and FRespXML carries
 * error bodies. Open must run before the Create and Put methods because they read registered
 * properties.
 */
using System.IO;
using System.Net;
using System.Net.Security;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using _root_ = SecureBlackbox;
using _sysint_ = System.Int32;
using _sysl_ = System.Int64;
using _sysi_ = System.Int16;
using _sysb_ = System.Byte;
using _sysui_ = System.UInt16;
using _sysul_ = System.UInt64;
using _sysui8_ = System.UInt16;
using _sysb8_ = System.Byte;
using _sysptruint_ = System.UIntPtr;
using _sysptrint_ = System.IntPtr;
using _sysptrb_ = System.IntPtr;
using _sysbool_ = System.Boolean;
using _sysp_ = System.IntPtr;
using syss_ = System.String;
using SBArrayList_ = SBLists.ArrayList;
using TElCustomFileSystemAdapter_ = SBCustomFSAdapter.TElCustomFileSystemAdapter;

namespace SBWebDAVServer
{
public partial class TElWebDAVServer
{
	/// <summary>
	/// Logs request and response fields around the header send when a dumper is active at any level
	/// but none; the headers are only sent when FSendHeaders is true.
	/// </summary>
	protected internal void SendResponseHeaders(SBHTTPSServer.TElHTTPServerRequestParams RequestParameters, 
		SBHTTPSServer.TElHTTPServerResponseParams ResponseParameters)
	{
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && RequestParameters != null)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", 
				"TElWebDAVServer", "SendResponseHeaders", "RequestParameters URL: " + RequestParameters.URL);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", 
				"TElWebDAVServer", "SendResponseHeaders", "RequestParameters AuthMethod: " + RequestParameters.AuthMethod);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", 
				"TElWebDAVServer", "SendResponseHeaders", "RequestParameters RequireAuth: " + SBUtils.__Global.SBBoolToStr(RequestParameters.RequireAuth));
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", 
				"TElWebDAVServer", "SendResponseHeaders", "RequestParameters Authorization: " + RequestParameters.Authorization);
		}
		
		// When FSendHeaders is false nothing reaches the client here, and the response-side
		// logging below still runs.
		if (FSendHeaders)
			FHTTPSServer.SendResponseHeaders(RequestParameters, ResponseParameters);
		
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && ResponseParameters != null)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", 
				"TElWebDAVServer", "SendResponseHeaders", "ResponseParameters Location: " + ResponseParameters.Location);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", 
				"TElWebDAVServer", "SendResponseHeaders", "ResponseParameters ReasonPhrase: " + ResponseParameters.ReasonPhrase);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", 
				"TElWebDAVServer", "SendResponseHeaders", "ResponseParameters Server: " + ResponseParameters.Server);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", 
				"TElWebDAVServer", "SendResponseHeaders", "ResponseParameters StatusCode: " + SBStrUtils.__Global.IntToStr(ResponseParameters.StatusCode));
		}
	}
	
	protected internal void DoRequestHeadersReceived(object Sender, SBHTTPSServer.TElHTTPServerRequestParams RequestInfo, ref bool Accepted)
	{
		// The true flag marks the call as coming from the HTTPS server's own event, unlike
		// ProcessHeaders, which passes false.
		IntProcessHeaders(RequestInfo, true, ref Accepted);
	}
	
	/// <summary>
	/// Runs once the HTTPS server has finished authentication, so the work that depends on the user
	/// (PUT/POST setup, bodyless processing) is deferred until FUsername and FPrincipal are known.
	/// </summary>
	protected internal void DoAfterAuthorization(object Sender, SBHTTPSServer.TElHTTPServerRequestParams RequestInfo, ref bool Accepted)
	{
		// If InitProcessPutReq refuses a PUT or POST, the refusal is sent at once and FSkipData is
		// set for the body that may still arrive.
		if ((FCurrentRequest.Method == SBHTTPSCommon.TSBHTTPMethod.hmPut || FCurrentRequest.Method == SBHTTPSCommon.TSBHTTPMethod.hmPost) && !(InitProcessPutReq()))
		{
			SendResponse();
			FSkipData = true;
			return;
		}

		// A request with no positive Content-Length that is not chunked has no body, so it is
		// processed and answered here; requests with a body finish in DoRequestBodyReceived
		// instead.
		if (FCurrentRequest.ContentLength <= 0 && FCurrentRequest.Chunked == false)
		{
			ProcessRequest();
			SendResponse();
		}
	}
	
	/// <summary>
	/// Forwards each raw body chunk from the HTTPS server unchanged into the shared body pipeline.
	/// </summary>
	protected internal void DoData(object Sender, byte[] Buffer)
	{
		IntProcessBodyPart(Buffer);
	}
	
	protected internal void DoRequestBodyReceived(object Sender, SBHTTPSServer.TElHTTPServerRequestParams RequestInfo)
	{
		// Replaces the current request with the final parameters before completion, so
		// IntBodyReceived sees the request as the server last reported it.
		FCurrentRequest = RequestInfo;

		IntBodyReceived();
	}
	
	/// <summary>
	/// Sets the response status, first letting OnStatusCode replace the proposed code; every error
	/// path in this file (such as ReportNeedPrivileges) goes through here.
	/// </summary>
	protected internal void DoStatusCode(_sysint_ StatusCode)
	{
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", 
				"TElWebDAVServer", "DoStatusCode", "StatusCode: " + SBStrUtils.__Global.IntToStr(StatusCode));

		
		// A local copy is passed by ref so the handler can change the code; whatever it holds
		// afterwards is what the response gets.
		_sysint_ TempStatusCode = StatusCode;
		
		if (FOnStatusCode != null)
			FOnStatusCode(this, ref TempStatusCode, FCurrentRequest, FCurrentResponse);

		FCurrentResponse.StatusCode = TempStatusCode;
	}
	
	/// <summary>
	/// Manual counterpart of the header and post-authorization events for callers that drive the
	/// server themselves; it follows the same PUT/POST and bodyless rules as DoAfterAuthorization.
	/// </summary>
	protected internal void ProcessHeaders(SBHTTPSServer.TElHTTPServerRequestParams RequestInfo, ref bool Accepted)
	{
		IntProcessHeaders(RequestInfo, false, ref Accepted);
		
		if ((FCurrentRequest.Method == SBHTTPSCommon.TSBHTTPMethod.hmPut || FCurrentRequest.Method == SBHTTPSCommon.TSBHTTPMethod.hmPost) && !(InitProcessPutReq()))
		{
			SendResponse();
			FSkipData = true;
			return;
		}

		if (FCurrentRequest.ContentLength <= 0 && FCurrentRequest.Chunked == false)
		{
			ProcessRequest();
			SendResponse();
		}
	}
	
	/// <summary>
	/// Feeds a caller-supplied body stream through the same pipeline as DoData and returns a copy
	/// of the current response in ResponseInfo.
	/// </summary>
	protected internal void ProcessBody(ref SBHTTPSServer.TElHTTPServerResponseParams ResponseInfo, System.IO.Stream Strm)
	{
		_sysint_ BufLen;
		byte[] Buf = null;

		// The clone is taken before the body is processed, so ResponseInfo reflects the response
		// state at entry, not changes made by IntBodyReceived.
		ResponseInfo = FCurrentResponse.Clone() as SBHTTPSServer.TElHTTPServerResponseParams;

		// An empty stream skips both the reading loop and IntBodyReceived.
		if (Strm.Length > 0)
		{
			try 
			{
				SBUtils.__Global.SetLength(ref Buf, FSendBufferSize);
				// Reads from the stream's current position in FSendBufferSize chunks; with the
				// 1048576-byte default, a 2,500,000-byte stream gives reads of 1048576, 1048576
				// and 402848 bytes.
				while (Strm.Position < Strm.Length)
				{
					BufLen = Strm.Read(Buf, 0, Buf != null ? Buf.Length: 0);
					// A short read trims the buffer so IntProcessBodyPart receives exactly the
					// bytes read; later reads then use the smaller buffer.
					if (BufLen < (Buf != null ? Buf.Length: 0))
						SBUtils.__Global.SetLength(ref Buf, BufLen);
					IntProcessBodyPart(Buf);
				}
			}
			finally 
			{
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
			IntBodyReceived();
		}
	}
	
	protected internal int GetPropertiesCount()
	{
		return FPropList.Count;
	}
	
	/// <summary>
	/// Lets OnVerifyUserAuthInfo overrule the HTTPS server's verdict, then records the accepted
	/// user for IsAuthorized and the ACL hooks.
	/// </summary>
	protected internal void DoVerifyUserAuthInfo(object Sender, SBHTTPSServer.TElHTTPServerRequestParams ReqParams, SBHTTPSCommon.TSBHTTPAuthMechanism AuthMechanism, syss_ Username, syss_ AuthInfo, ref bool Accept)
	{
		if (FOnVerifyUserAuthInfo != null)
			FOnVerifyUserAuthInfo(this, ReqParams, AuthMechanism, Username, AuthInfo, ref Accept);
		if (Accept) 
		{
			FUsername = Username;
			// The principal is resolved only when ACL is enabled and a backend exists; otherwise
			// FPrincipal keeps its earlier value.
			if (ACLOptions.UseACL && ACLOptions.PrincipalBackend != null)
				FPrincipal = ACLOptions.PrincipalBackend.FindPrincipalByName(FUsername);
		}
	}
	
	/// <summary>
	/// Passes digest-auth lookups straight to the user handler; without one, AuthInfo and Accept
	/// keep the values the HTTPS server passed in.
	/// </summary>
	protected internal void DoGetUserDigestAuthInfo(object Sender, SBHTTPSServer.TElHTTPServerRequestParams Params, syss_ Username, bool PasswordExpected, ref syss_ AuthInfo, ref bool Accept)
	{
		if (FOnGetUserDigestAuthInfo != null)
			FOnGetUserDigestAuthInfo(this, Params, Username, PasswordExpected, ref AuthInfo, ref Accept);
	}
	
	/// <summary>
	/// Returns whether the ACL hook could answer; on false, Privileges is left as the caller set
	/// it.
	/// </summary>
	protected internal bool DoGetUserPrivileges(syss_ URL, ref _sysint_ Privileges)
	{
		bool Result = ACLOptions.UseACL && ACLOptions.PrincipalBackend != null && ACLOptions.FOnReadCurrentUserPrivileges != null;
		
		if (Result)
			ACLOptions.FOnReadCurrentUserPrivileges(this, URL, FPrincipal, ref Privileges);
		
		return Result;
	}
	
	/// <summary>
	/// With ACL active but no OnReadSupportedPrivileges handler, every privilege (wdpAll) is
	/// reported as supported.
	/// </summary>
	protected internal bool DoGetSupportedPrivileges(syss_ URL, ref _sysint_ Privileges)
	{
		bool Result = ACLOptions.UseACL && ACLOptions.PrincipalBackend != null;
		if (Result)
		{
			if (ACLOptions.FOnReadSupportedPrivileges != null)
				ACLOptions.FOnReadSupportedPrivileges(this, URL, FPrincipal, ref Privileges);
			else
				Privileges = __Global.wdpAll;
		}

		return Result;
	}
	
	/// <summary>
	/// Fills in a default English description for the single-bit privileges and the composite read,
	/// write and all values; any other value leaves Description as passed in.
	/// </summary>
	protected internal void DoGetPrivilegeDescription(_sysi_ Privilege, ref syss_ Description, ref syss_ Language)
	{
		Language = "en";

		if (Privilege == 1)
			Description = "Write properties";
		else if (Privilege == 2)
			Description = "Write resource content";
		else if (Privilege == 4)
			Description = "Write ACL";
		else if (Privilege == 8)
			Description = "Bind";
		else if (Privilege == 16)
			Description = "Unbind";
		else if (Privilege == 32)
			Description = "Read ACL";
		else if (Privilege == 64)
			Description = "Read current user privilege set property";
		else if (Privilege == 128)
			Description = "Unlock resource";
		else if (Privilege == __Global.wdpRead)
			Description = "Read any object";
		else if (Privilege == __Global.wdpWrite)
			Description = "Write any object";
		else if (Privilege == __Global.wdpAll)
			Description = "Any operation";
		
		// The user handler runs last and may override both the default description and its
		// language.
		if (ACLOptions.FOnGetPrivilegeDescription != null)
			ACLOptions.FOnGetPrivilegeDescription(this, Privilege, ref Description, ref Language);
	}
	
	/// <summary>
	/// Linear search of the configured abstract privileges; a null list means no privilege is
	/// abstract.
	/// </summary>
	protected internal bool IsPrivilegeAbstract(_sysi_ Privilege)
	{
		bool Result = false;
		for (_sysint_ k = 0, _stop = ACLOptions.FAbstractPrivileges != null ? ACLOptions.FAbstractPrivileges.Length - 1: -1; k <= _stop; k++)
			if (ACLOptions.FAbstractPrivileges[k] == Privilege)
			{
				Result = true;
				break;
			}

		return Result;
	}
	
	/// <summary>
	/// Builds a DAV:error body naming the one resource and privilege the user lacks and sets status
	/// 403 through DoStatusCode, which lets OnStatusCode still change it.
	/// </summary>
	protected internal void ReportNeedPrivileges(syss_ URL, _sysi_ Privilege)
	{
		// URL is inserted as given; PrivilegeToStr supplies the DAV: element name of the
		// privilege.
		FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" +
			"<D:error xmlns:D=\"DAV:\">" +
			"<D:need-privileges>" +
			"<D:resource>" +
			"<D:href>" + URL + "</D:href>" +
			"<D:privilege><D:" + __Global.PrivilegeToStr(Privilege) + "/></D:privilege>" +
			"</D:resource>" +
			"</D:need-privileges></D:error>";
		DoStatusCode(403);
	}
	
	/// <summary>
	/// Multi-resource form; Privileges[k] is paired with URLs[k], so Privileges must have at least
	/// as many entries as URLs.
	/// </summary>
	protected internal void ReportNeedPrivileges(syss_[] URLs, _sysi_[] Privileges)
	{
		FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" +
			"<D:error xmlns:D=\"DAV:\">" +
			"<D:need-privileges>";
		
		// A null URLs array yields an empty need-privileges element with the same 403 status.
		if (URLs != null)
			for (_sysint_ k = 0, _stop = URLs != null ? URLs.Length - 1: -1; k <= _stop; k++)
				FRespXML = FRespXML + "<D:resource>" +
					"<D:href>" + URLs[k] + "</D:href>" +
					"<D:privilege><D:" + __Global.PrivilegeToStr(Privileges[k]) + "/></D:privilege>" +
					"</D:resource>";

		FRespXML = FRespXML + "</D:need-privileges></D:error>";
		DoStatusCode(403);
	}
	
	/// <summary>
	/// Joins the first n segments into an absolute path with a trailing slash: Dirs {"a","b","c"}
	/// with n = 2 gives "/a/b/", and n = 0 gives "/".
	/// </summary>
	protected internal syss_ CurrentPath(syss_[] Dirs, _sysint_ n)
	{
		syss_ Result = SBStrUtils.__Global.EmptyString;
		
		for (_sysint_ k = 0, _stop = n - 1; k <= _stop; k++)
			Result = Result + "/" + Dirs[k];
		
		Result = Result + "/";

		return Result;
	}
	
	/// <summary>
	/// True when the request needs no authentication, or when it does and a non-empty username was
	/// accepted in DoVerifyUserAuthInfo.
	/// </summary>
	protected internal bool IsAuthorized()
	{
		bool HasUsername = FCurrentRequest.RequireAuth && FUsername != null && FUsername.Length > 0;
		bool Result = HasUsername || !FCurrentRequest.RequireAuth;

		return Result;
	}
	
	/// <summary>
	/// These accessors hold no state of their own; each reads or writes the matching SSL setting on
	/// FHTTPSServer, so a change takes effect on the embedded server directly.
	/// </summary>
	protected internal bool GetSSLMode()
	{
		bool Result = FHTTPSServer.SSLMode;
		return Result;
	}
	
	protected internal void SetSSLMode(bool Value)
	{
		FHTTPSServer.SSLMode = Value;
	}
	
	protected internal _sysi_ GetSSLVersions()
	{
		_sysi_ Result = FHTTPSServer.SSLVersions;
		return Result;
	}
	
	protected internal void SetSSLVersions(_sysi_ Value)
	{
		FHTTPSServer.SSLVersions = Value;
	}
	
	protected internal bool GetClientAuthentication()
	{
		bool Result = FHTTPSServer.SSLClientAuthentication;
		return Result;
	}
	
	protected internal void SetClientAuthentication(bool Value)
	{
		FHTTPSServer.SSLClientAuthentication = Value;
	}
	
	protected internal void SetCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
	{
		FHTTPSServer.CertStorage = Value;
	}
	
	protected internal void SetSSLSessionPool(SBSessionPool.TElSessionPool Value)
	{
		FHTTPSServer.SSLSessionPool = Value;
	}
	
	protected internal void SetClientCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
	{
		FHTTPSServer.ClientCertStorage = Value;
	}
	
	protected internal SBSSLServer.TSBAuthenticationLevel GetAuthenticationLevel()
	{
		SBSSLServer.TSBAuthenticationLevel Result = FHTTPSServer.SSLAuthenticationLevel;
		return Result;
	}
	
	protected internal SBCustomCertStorage.TElCustomCertStorage GetCertStorage()
	{
		SBCustomCertStorage.TElCustomCertStorage Result = FHTTPSServer.CertStorage;
		return Result;
	}
	
	protected internal SBCustomCertStorage.TElCustomCertStorage GetClientCertStorage()
	{
		SBCustomCertStorage.TElCustomCertStorage Result = FHTTPSServer.ClientCertStorage;
		return Result;
	}
	
	protected internal bool GetForceCertificateChain()
	{
		bool Result = FHTTPSServer.SSLForceCertificateChain;
		return Result;
	}
	
	protected internal SBSRP.TElSRPCredentialStore GetSSLSRPCredentialStore()
	{
		SBSRP.TElSRPCredentialStore Result = FHTTPSServer.SRPCredentialStore;
		return Result;
	}
	
	protected internal SBSSLCommon.TElServerSSLExtensions GetSSLExtensions()
	{
		SBSSLCommon.TElServerSSLExtensions Result = FHTTPSServer.SSLExtensions;
		return Result;
	}
	
	protected internal SBSSLCommon.TElCustomSSLExtensions GetSSLPeerExtensions()
	{
		SBSSLCommon.TElCustomSSLExtensions Result = FHTTPSServer.SSLPeerExtensions;
		return Result;
	}
	
	protected internal SBSessionPool.TElSessionPool GetSSLSessionPool()
	{
		SBSessionPool.TElSessionPool Result = FHTTPSServer.SSLSessionPool;
		return Result;
	}
	
	protected internal void SetAuthenticationLevel(SBSSLServer.TSBAuthenticationLevel Value)
	{
		FHTTPSServer.SSLAuthenticationLevel = Value;
	}
	
	protected internal void SetForceCertificateChain(bool Value)
	{
		FHTTPSServer.SSLForceCertificateChain = Value;
	}
	
	protected internal void SetSSLSRPCredentialStore(SBSRP.TElSRPCredentialStore Value)
	{
		FHTTPSServer.SRPCredentialStore = Value;
	}
	
	/// <summary>
	/// Only stores the adapter; the Create and Put methods and Destroy call it without a null
	/// check, so it must be set before they run.
	/// </summary>
	protected internal void SetFileSystemAdapter(SBCustomFSAdapter.TElCustomFileSystemAdapter Value)
	{
		FFSAdapter = Value;
	}
	
	protected internal void SetGlobalLockList(TElWebDAVCustomLockList Value)
	{
		FGlobalLockList = Value;
	}
	
	/// <summary>
	/// Index is into registration order; an out-of-range index is handled by the list's own bounds
	/// rules.
	/// </summary>
	protected internal TElWebDAVProperty GetPropertyByIndex(_sysint_ Idx)
	{
		TElWebDAVProperty Result = FPropList[Idx] as TElWebDAVProperty;
		return Result;
	}
	
	/// <summary>
	/// Creates the owned helpers, sets defaults and subscribes every handler before any connection
	/// can open.
	/// </summary>
	public TElWebDAVServer() : base()
	{
		FSendHeaders = true;
		FUsername = SBStrUtils.__Global.EmptyString;
		FData = new System.IO.MemoryStream();
		FResponse = new System.IO.MemoryStream();
		FPropList = new SBLists.ArrayList();
		FHTTPSServer = new SBHTTPSServer.TElHTTPSServer();
		// Automatic forbidden replies are turned off so access refusals come from this class (for
		// example through ReportNeedPrivileges).
		FHTTPSServer.SendForbiddenAuto = false;
		FNSMap = new SBWebDAVCommon.TElWebDAVNamespacePrefixMap(false);
		FMIMETypesMap = new SBStringList.TElStringList();
		FCurrentHash = new SBHashFunction.TElHashFunction(28932, (SBCryptoProv.TElCustomCryptoProvider)null);
		// Default chunk size ProcessBody uses when reading a supplied stream.
		FSendBufferSize = 1048576;
		FDefaultLockTimeout = 4100000000L;
		FAllowInfinity = false;
		FPublishExclusiveLocks = false;
		FPublishSharedLocks = true;
		FResponseContentType = "application/xml";
		FMSCompatible = true;
		FServerName = "WebDAV Server";
		FDeleteWithProperties = false;

		// These subscriptions are the only link from the HTTPS server's events to WebDAV
		// processing; they must stay in place for requests to be handled.
		FHTTPSServer.OnRequestHeadersReceived += new SBHTTPSServer.TSBHTTPRequestHeadersEvent(DoRequestHeadersReceived);
		FHTTPSServer.OnAfterAuthorization += new SBHTTPSServer.TSBHTTPAfterAuthorizationEvent(DoAfterAuthorization);
		FHTTPSServer.OnData += new SBUtils.TSBDataEvent(DoData);
		FHTTPSServer.OnRequestBodyReceived += new SBHTTPSServer.TSBHTTPRequestBodyEvent(DoRequestBodyReceived);
		FHTTPSServer.OnSend += new SBUtils.TSBSendEvent(DoSend);
		FHTTPSServer.OnReceive += new SBUtils.TSBReceiveEvent(DoReceive);
		FHTTPSServer.OnOpenConnection += new SBUtils.TSBOpenConnectionEvent(DoOpenConnection);
		FHTTPSServer.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(DoCertificateValidate);
		FHTTPSServer.OnCiphersNegotiated += new SBTypes.TNotifyEvent(DoCiphersNegotiated);
		FHTTPSServer.OnSSLError += new SBUtils.TSBErrorEvent(DoSSLError);
		FHTTPSServer.OnExtensionsReceived += new SBSSLCommon.TSBExtensionsReceivedEvent(DoExtensionsReceived);
		FHTTPSServer.OnExtensionsPrepared += new SBSSLCommon.TSBExtensionsPreparedEvent(DoExtensionsPrepared);
		FHTTPSServer.OnKeyNeeded += new SBSSLServer.TSBServerKeyNeededEvent(DoKeyNeeded);
		FHTTPSServer.OnCloseConnection += new SBUtils.TSBCloseConnectionEvent(DoCloseConnection);
		FHTTPSServer.OnRenegotiationStart += new SBSSLCommon.TSBRenegotiationStartEvent(DoRenegotiationStart);
		FHTTPSServer.OnCertificateURLs += new SBSSLServer.TSBCertificateURLsEvent(DoCertificateURLs);
		FHTTPSServer.OnGetSrpDb += new SBSSLServer.TSBServerSrpDbNeededEvent(DoGetSrpDb);
		FHTTPSServer.OnGetUserDigestAuthInfo += new SBHTTPSServer.TSBGetUserDigestAuthInfoEvent(DoGetUserDigestAuthInfo);
		FHTTPSServer.OnVerifyUserAuthInfo += new SBHTTPSServer.TSBVerifyUserAuthInfoEvent(DoVerifyUserAuthInfo);
		
		// SSL starts disabled; SetSSLMode turns it on in the embedded server.
		FHTTPSServer.SSLMode = false;
		
		FACLOptions = new TElWebDAVACLOptions();
		FCardDAVOptions = new TElCardDAVOptions();
		FCalDAVOptions = new TElCalDAVOptions();
		FUseWellKnownURIs = true;
	}
	
	/// <summary>
	/// Frees everything the constructor created, including every property in FPropList, so
	/// properties passed to AddProperty become owned by the server.
	/// </summary>
	public override void Destroy()
	{
		TElWebDAVProperty Prop;
		
		{ object TempObj = FHTTPSServer; SBUtils.__Global.FreeAndNil(ref TempObj); FHTTPSServer = (SBHTTPSServer.TElHTTPSServer)TempObj; };
		{ object TempObj = FData; SBUtils.__Global.FreeAndNil(ref TempObj); FData = (System.IO.MemoryStream)TempObj; };
		{ object TempObj = FResponse; SBUtils.__Global.FreeAndNil(ref TempObj); FResponse = (System.IO.MemoryStream)TempObj; };
		{ object TempObj = FNSMap; SBUtils.__Global.FreeAndNil(ref TempObj); FNSMap = (SBWebDAVCommon.TElWebDAVNamespacePrefixMap)TempObj; };
		{ object TempObj = FMIMETypesMap; SBUtils.__Global.FreeAndNil(ref TempObj); FMIMETypesMap = (SBStringList.TElStringList)TempObj; };
		{ object TempObj = FCurrentHash; SBUtils.__Global.FreeAndNil(ref TempObj); FCurrentHash = (SBHashFunction.TElHashFunction)TempObj; };
		
		SBUtils.__Global.ReleaseString(ref FUsername);
		SBUtils.__Global.ReleaseString(ref FResponseContentType);
		SBUtils.__Global.ReleaseString(ref FServerName);
		SBUtils.__Global.ReleaseString(ref FRespXML);
		
		{ object TempObj = FACLOptions; SBUtils.__Global.FreeAndNil(ref TempObj); FACLOptions = (TElWebDAVACLOptions)TempObj; };
		{ object TempObj = FCardDAVOptions; SBUtils.__Global.FreeAndNil(ref TempObj); FCardDAVOptions = (TElCardDAVOptions)TempObj; };
		{ object TempObj = FCalDAVOptions; SBUtils.__Global.FreeAndNil(ref TempObj); FCalDAVOptions = (TElCalDAVOptions)TempObj; };
		
		for (_sysint_ i = 0, _stop = FPropList.Count - 1; i <= _stop; i++)
		{
			Prop = FPropList[i] as TElWebDAVProperty;
			{ object TempObj = Prop; SBUtils.__Global.FreeAndNil(ref TempObj); Prop = (TElWebDAVProperty)TempObj; };
		}
		
		{ object TempObj = FPropList; SBUtils.__Global.FreeAndNil(ref TempObj); FPropList = (SBLists.ArrayList)TempObj; };
		
		// A file still open from an unfinished request is closed through the adapter, which must
		// still be assigned at this point.
		if (FCurrentFile != null)
		{
			FFSAdapter.FileClose(FCurrentFile);
		}
		
		base.Destroy();
	}

	/// <summary>
	/// Standard properties and MIME types are registered before the listener opens, so requests
	/// never see an empty registry.
	/// </summary>
	public override void Open()
	{
		SetupStandardProperties();
		SetupStandardMimeTypes();
		FHTTPSServer.Open();
	}
	
	public override void DataAvailable()
	{
		FHTTPSServer.DataAvailable();
	}
	
	public override void Close(bool Silent)
	{
		FHTTPSServer.Close(Silent);
	}
	
	public override bool GetActive()
	{
		bool Result = FHTTPSServer.Active;
		return Result;
	}
	
	/// <summary>
	/// Rejects a second property with the same namespace and name and returns false; on success its
	/// namespace is also added to the prefix map used for responses.
	/// </summary>
	public bool AddProperty(TElWebDAVProperty Prop)
	{
		bool Result;
		
		if (GetProperty(Prop.NS, Prop.Name) != null)
			Result = false;
		else
		{
			FPropList.Add(Prop);
			FNSMap.AddNS(Prop.NS);
			Result = true;
		}

		return Result;
	}
	
	/// <summary>
	/// First match by exact (ordinal) comparison of namespace and name; returns null when nothing
	/// matches.
	/// </summary>
	public TElWebDAVProperty GetProperty(syss_ NS, syss_ Name)
	{
		TElWebDAVProperty Result = null;

		for (_sysint_ i = 0, _stop = FPropList.Count - 1; i <= _stop; i++)
			if ((((FPropList[i] as TElWebDAVProperty).NS == NS) && (FPropList[i] as TElWebDAVProperty).Name == Name))
			{
				Result = FPropList[i] as TElWebDAVProperty;
				return Result;
			}

		return Result;
	}
	
	/// <summary>
	/// Removes the entry without freeing it or touching the namespace map; an exception goes to
	/// DefaultExceptionHandler, which either rethrows it or leads to a false result.
	/// </summary>
	public bool RemoveProperty(TElWebDAVProperty Prop)
	{
		bool Result = true;
		try
		{
			FPropList.Remove(Prop);
		}
		catch (System.Exception E)
		{
			if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				throw;
			
			Result = false;
		}

		return Result;
	}
	
	/// <summary>
	/// Creates every missing directory along URL, parent first, so "/a/b" makes "/a/" and then
	/// "/a/b/" when neither exists.
	/// </summary>
	public void CreateCollection(syss_ URL)
	{
		TElWebDAVProperty Prop;
		bool Cont = false;

		syss_[] Dirs = SBStrUtils.__Global.StringSplit(URL, '/', true);
		if (Dirs != null)
			for (_sysint_ i = 0, _stop = Dirs != null ? Dirs.Length - 1: -1; i <= _stop; i++)
			{
				syss_ DirPath = CurrentPath(Dirs, i + 1);
				// Existing levels are skipped without changing their properties, so repeating the
				// call on an existing path does nothing.
				if (ResourceExists(DirPath, ref Cont))
					continue;

				var iRes = FFSAdapter.DirectoryMake(DirPath);
				// A failure stops the walk with the adapter's error code; directories already
				// created by this call stay in place.
				if (iRes != SBCustomFSAdapter.__Global.FS_ERROR_SUCCESS)
					throw new SBWebDAVCommon.EElWebDAVClientError(0x2BA06, iRes, "File system error: %s", iRes);

				// assigning basic properties
				Prop = GetProperty("DAV:", "getcontenttype");
				// The DAV: properties used below must already be registered (as Open does);
				// otherwise GetProperty returns null here. Each new directory gets its own random
				// 20-character etag.
				Prop.Write(DirPath, "httpd/unix-directory");
				Prop = GetProperty("DAV:", "getcontentlanguage");
				Prop.Write(DirPath, "en");
				Prop = GetProperty("DAV:", "getetag");
				Prop.Write(DirPath, SBWebDAVCommon.__Global.GenerateRandomStr(20));
				Prop = GetProperty("DAV:", "displayname");
				Prop.Write(DirPath, SBWebDAVCommon.__Global.URLExtractResourceName(DirPath));
			}

	}
	
	/// <summary>
	/// Same directory walk as CreateCollection, but the last segment is also handed to
	/// OnSetAsAddressBook and given a description.
	/// </summary>
	public void CreateAddressBook(syss_ URL, syss_ Description, TElWebDAVPrincipal Owner)
	{
		TElWebDAVProperty Prop;
		bool Cont = false;
		
		syss_[] Dirs = SBStrUtils.__Global.StringSplit(URL, '/', true);
		if (Dirs != null)
			for (_sysint_ i = 0, _stop = Dirs != null ? Dirs.Length - 1: -1; i <= _stop; i++)
			{
				syss_ DirPath = CurrentPath(Dirs, i + 1);
				// If the last segment already exists it is skipped too, so an existing directory
				// is never turned into an address book.
				if (ResourceExists(DirPath, ref Cont))
					continue;

				var iRes = FFSAdapter.DirectoryMake(DirPath);
				if (iRes != SBCustomFSAdapter.__Global.FS_ERROR_SUCCESS)
					throw new SBWebDAVCommon.EElWebDAVClientError(0x2BA06, iRes, "File system error: %s", iRes);

				// assigning basic properties
				Prop = GetProperty("DAV:", "getcontenttype");
				Prop.Write(DirPath, "httpd/unix-directory");
				Prop = GetProperty("DAV:", "getcontentlanguage");
				Prop.Write(DirPath, "en");
				Prop = GetProperty("DAV:", "getetag");
				Prop.Write(DirPath, SBWebDAVCommon.__Global.GenerateRandomStr(20));
				Prop = GetProperty("DAV:", "displayname");
				Prop.Write(DirPath, SBWebDAVCommon.__Global.URLExtractResourceName(DirPath));

				// Marking happens only for the final segment and only when a handler is assigned;
				// without one the result is a plain collection with no description.
				if (i == (Dirs != null ? Dirs.Length: 0) - 1 && CardDAVOptions.FOnSetAsAddressBook != null)
				{
					CardDAVOptions.FOnSetAsAddressBook(this, SBWebDAVCommon.__Global.URLAddPostfixSlash(DirPath), Owner, ref Cont);

					// The handler must set Cont to true; otherwise the call fails after the
					// directory is already created.
					if (!Cont)
						throw new SBWebDAVCommon.EElWebDAVError(0x2B850, "Internal error");

					Prop = GetProperty("urn:ietf:params:xml:ns:carddav", "addressbook-description");
					Prop.Write(DirPath, Description);
				}
			}
	}
	
	/// <summary>
	/// Calendar counterpart of CreateAddressBook, using OnSetAsCalendar and the CalDAV description
	/// property.
	/// </summary>
	public void CreateCalendar(syss_ URL, syss_ Description, TElWebDAVPrincipal Owner)
	{
		TElWebDAVProperty Prop;
		bool Cont = false;
		
		syss_[] Dirs = SBStrUtils.__Global.StringSplit(URL, '/', true);
		if (Dirs != null)
			for (_sysint_ i = 0, _stop = Dirs != null ? Dirs.Length - 1: -1; i <= _stop; i++)
			{
				syss_ DirPath = CurrentPath(Dirs, i + 1);
				if (ResourceExists(DirPath, ref Cont))
					continue;

				var iRes = FFSAdapter.DirectoryMake(DirPath);
				if (iRes != SBCustomFSAdapter.__Global.FS_ERROR_SUCCESS)
					throw new SBWebDAVCommon.EElWebDAVClientError(0x2BA06, iRes, "File system error: %s", iRes);

				// assigning basic properties
				Prop = GetProperty("DAV:", "getcontenttype");
				Prop.Write(DirPath, "httpd/unix-directory");
				Prop = GetProperty("DAV:", "getcontentlanguage");
				Prop.Write(DirPath, "en");
				Prop = GetProperty("DAV:", "getetag");
				Prop.Write(DirPath, SBWebDAVCommon.__Global.GenerateRandomStr(20));
				Prop = GetProperty("DAV:", "displayname");
				Prop.Write(DirPath, SBWebDAVCommon.__Global.URLExtractResourceName(DirPath));

				// As with address books, only a newly created final segment is marked as a
				// calendar, and only when the handler exists.
				if (i == (Dirs != null ? Dirs.Length: 0) - 1 && CalDAVOptions.FOnSetAsCalendar != null)
				{
					CalDAVOptions.FOnSetAsCalendar(this, SBWebDAVCommon.__Global.URLAddPostfixSlash(DirPath), Owner, ref Cont);

					if (!Cont)
						throw new SBWebDAVCommon.EElWebDAVError(0x2B850, "Internal error");

					Prop = GetProperty("urn:ietf:params:xml:ns:caldav", "calendar-description");
					Prop.Write(DirPath, Description);
				}
			}
	}
	
	/// <summary>
	/// Stores a vCard from Strm at URL inside an existing address book, then writes its default
	/// properties.
	/// </summary>
	public void PutVCard(syss_ URL, System.IO.Stream Strm)
	{
		syss_ Parent;
		bool Cont = false, Exists, Accept;
		TElWebDAVProperty Prop;
		object DestFile = null;
		_sysint_ Res, BytesRead;
		_sysb_[] Buffer = null;
		_sysint_ Written = 0;
		
		if (!CardDAVOptions.UseCardDAV)
			throw new SBWebDAVCommon.EElWebDAVError(0x2B850, "Internal error");

		Exists = ResourceExists(URL, ref Cont);
		// An existing plain file is overwritten, but an existing collection or directory at URL is
		// refused.
		if (Exists && (Cont || ResourceType(URL) == SBCustomFSAdapter.TSBFileType.sftDirectory))
			throw new SBWebDAVCommon.EElWebDAVError(0x2BA05, "Resource already exists or is protected");

		Parent = SBWebDAVCommon.__Global.URLExtractParent(URL);
		// The parent counts as an address book when it is in AddressBookURLs or when
		// OnCheckIfAddressBook accepts it.
		Accept = CardDAVOptions.AddressBookURLs.IndexOf(Parent) >= 0;
		if (!Accept && CardDAVOptions.FOnCheckIfAddressBook != null)
			CardDAVOptions.FOnCheckIfAddressBook(this, Parent, ref Accept);
		SBUtils.__Global.ReleaseString(ref Parent);

		if (!Accept)
			throw new SBWebDAVCommon.EElWebDAVError(0x2BA05, "Resource already exists or is protected");

		// The file is opened with writes denied to other openers for the duration of the copy.
		Res = FFSAdapter.FileOpen(URL, 6u, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref DestFile);
		if (Res != SBCustomFSAdapter.__Global.FS_ERROR_SUCCESS)
			throw new SBWebDAVCommon.EElWebDAVClientError(0x2BA06, Res, "File system error: %s", Res);

		try
		{
			SBUtils.__Global.SetLength(ref Buffer, 2048);
			// Copies in 2048-byte pieces until Read returns 0, checking the adapter's result after
			// each write.
			do
			{
				BytesRead = Strm.Read(Buffer, 0, Buffer != null ? Buffer.Length: 0);
				if (BytesRead > 0)
				{
					Res = FFSAdapter.FileWrite(DestFile, Buffer, 0, BytesRead, ref Written);
					if (Res != BytesRead || Written != 0)
						throw new SBWebDAVCommon.EElWebDAVClientError(0x2BA06, Written, "File system error: %s", Written);
				}
			} 
			while (BytesRead > 0);
		}
		finally 
		{
			// The handle is released even if a read or write throws, but a partly written file is
			// left in place.
			FFSAdapter.FileClose(DestFile);
		}

		// assigning basic properties
		Prop = GetProperty("DAV:", "getcontenttype");
		Prop.Write(URL, "text/vcard");
		Prop = GetProperty("DAV:", "getcontentlanguage");
		Prop.Write(URL, "en");
		Prop = GetProperty("DAV:", "displayname");
		Prop.Write(URL, SBWebDAVCommon.__Global.URLExtractResourceName(URL));
		Prop = GetProperty("DAV:", "getetag");
		Prop.Write(URL, SBWebDAVCommon.__Global.GenerateRandomStr(20));
	}
}

}
