/*
 * Implements the service-provider side of SAML over an HTTPS server component. The current HTTP
 * request, HTTP response and SP session live in fields that the methods share and dereference, so
 * they must be set before any of them runs. CreateResponse builds a signed SAML status response,
 * wraps it in SOAP and appends it to the FResponse buffer; any status other than Success marks the
 * session for destruction. SendResponse then sets session cookies and either redirects on error,
 * streams a resource through the resource events, redirects to a checked local target, or sends
 * the buffered body. DestroySession removes the session from the session manager and expires both
 * cookies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SBHTTPSCommon;
using SBHTTPSServer;
using SBASN1;
using SBASN1Tree;
using SBBaseClasses;
using SBCertValidation;
using SBCustomCertStorage;
using SBEncoding;
using SBLists;
using SBStringList;
using SBStrUtils;
using SBTypes;
using SBUtils;
using SBX509;
using SBXMLCore;
using SBXMLDefs;
using SBXMLEnc;
using SBXMLSAMLBind;
using SBXMLSAMLCommon;
using SBXMLSAMLCore;
using SBXMLSAMLMetadata;
using SBXMLSAMLProf;
using SBXMLSAMLProtocol;
using SBXMLSec;
using SBXMLUtils;
using System.Runtime.CompilerServices;

namespace SBSAMLServiceProvider
{
	[PopulateAsyncMethods(true)]
	public partial class TElSAMLServiceProvider :  TElTransportControlBase
	{
		/// <summary>
		/// Server that SendResponse hands headers and body to; ResponseComplete ends each reply.
		/// </summary>
		protected internal TElHTTPSServer FHTTPSServer = null;
		protected internal string FServerName = null;
		/// <summary>
		/// HTTP exchange being handled now; SendResponse, CreateResponse and DestroySession read
		/// and change these objects.
		/// </summary>
		protected internal TElHTTPServerRequestParams FCurrentRequest = null;
		protected internal TElHTTPServerResponseParams FCurrentResponse = null;
		protected internal MemoryStream FData = null;
		/// <summary>
		/// Reply body: CreateResponse appends UTF-8 SOAP text here, and SendResponse sends it from
		/// position 0 and then truncates it to zero length, so each reply starts empty.
		/// </summary>
		protected internal MemoryStream FResponse = null;
		/// <summary>
		/// Size of the buffer allocated for streaming a resource, and the byte capacity passed to
		/// the read handler on each call.
		/// </summary>
		protected internal int FSendBufferSize = 0;
		protected internal short FSPToIDPBinding = 0;
		protected internal short FPreferredIDPToSPBinding = 0;
		/// <summary>
		/// Session store; DestroySession removes the current session key from it and gets back the
		/// stored object, or null when there was none.
		/// </summary>
		protected internal TElCustomSessionManager FSessionMgr = null;
		protected internal TElSAMLCustomOneTimeUseCache FAssertionsOneTimeUseCache = null;
		/// <summary>
		/// SP session of the current request: cookie flags, stage, the SAML request being answered
		/// and the Redirected flag. DestroySession sets it to null.
		/// </summary>
		protected internal TElSAMLSPSession FCurrentSession = null;
		/// <summary>
		/// Prefix of the Issuer value (with FMetadataURL appended) and the prefix that absolute
		/// redirect targets must match in IsLocalRedirectLocation.
		/// </summary>
		protected internal string FURL = null;
		protected internal TElStringList FProtectedResources = null;
		protected internal string FIssuer = null;
		protected internal ArrayList FIDPSingleSignOnServices = null;
		protected internal ArrayList FIDPSingleLogoutServices = null;
		protected internal ArrayList FIDPArtifactResolutionServices = null;
		protected internal ArrayList FIDPAttributeQueryServices = null;
		protected internal string FACS = null;
		protected internal string FSLS = null;
		protected internal string FARS = null;
		protected internal string FMetadataURL = null;
		protected internal short FSLSBindings = 0;
		protected internal short FACSBindings = 0;
		protected internal short FARSBindings = 0;
		protected internal string FLogoutPage = null;
		protected internal bool FProtected = false;
		/// <summary>
		/// Names of the cookies carrying the local session key and the SAML session key;
		/// SendResponse sets them and DestroySession expires them.
		/// </summary>
		protected internal string FSessionCookieName = null;
		protected internal string FSAMLSessionCookieName = null;
		protected internal TElX509Certificate FIDPSigningCertificate = null;
		protected internal TElX509Certificate FIDPEncryptionCertificate = null;
		protected internal TElX509Certificate FIDPMetaSigningCertificate = null;
		protected internal TElStringList FIDPNameIDFormats = null;
		protected internal int FIDPNameIDFormatIndex = 0;
		protected internal string FIDPPreferredNameIDFormat = null;
		/// <summary>
		/// Chooses the SAML cookie Path: "/" at app level, otherwise the session's URL.
		/// </summary>
		protected internal TSBSAMLAccessLevel FAccessLevel = TSBSAMLAccessLevel.salAppLevel;
		/// <summary>
		/// When above zero, both cookies get an Expires attribute taken from the session's Expires
		/// time; at zero or below they are sent without Expires.
		/// </summary>
		protected internal int FSessionTTL = 0;
		protected internal int FMaxIssueInstantTimeDiff = 0;
		protected internal bool FSignAuthnRequests = false;
		protected internal bool FSignLogoutRequests = false;
		protected internal bool FSignArtifactResolveRequests = false;
		protected internal bool FWantAssertionsSigned = false;
		protected internal TElSAMLMetadata FMetadata = null;
		protected internal bool FOwnMetadata = false;
		protected internal TElCustomCertStorage FCertStorage = null;
		/// <summary>
		/// Certificate placed on the signature handler of each response built by CreateResponse.
		/// </summary>
		protected internal TElX509Certificate FSigningCertificate = null;
		protected internal TElX509Certificate FEncryptionCertificate = null;
		protected internal TElX509Certificate FMetaSigningCertificate = null;
		/// <summary>
		/// When set, SendResponse serves or redirects to the requested resource instead of sending
		/// the buffered body; FRedirectToSuppliedResource then requires one redirect first, tracked
		/// by the session's Redirected flag.
		/// </summary>
		protected internal bool FSupplyResource = false;
		protected internal bool FRedirectToSuppliedResource = false;
		/// <summary>
		/// First choice of redirect target in SendResponse when non-empty and it passes the
		/// local-location check.
		/// </summary>
		protected internal string FRelayState = null;
		protected internal bool FIDPAllowCreateIdentifier = false;
		protected internal string FRedirectOnLogoutPage = null;
		protected internal string FRequireAuthnContextClass = null;
		protected internal byte[] FIDPSourceID = null;
		protected internal bool FAutoIDPSourceID = false;
		protected internal TElCustomArtifactStorage FArtifactStorage = null;
		/// <summary>
		/// Set by CreateResponse for any status other than Success; makes SendResponse destroy the
		/// session whatever HTTP status it sends.
		/// </summary>
		protected internal bool FDestroySession = false;
		/// <summary>
		/// XML text parsed into the reply when CreateResponse builds an artifact response.
		/// </summary>
		protected internal string FArtifact = null;
		protected internal byte[] FSourceID = null;
		protected internal bool FSignMetadata = false;
		protected internal string FIDPEntityID = null;
		/// <summary>
		/// When non-empty, SendResponse skips all other work: 301 to this location, session
		/// destroyed, headers only.
		/// </summary>
		protected internal string FErrorRedirectLocation = null;
		protected internal string FRequestedPath = null;
		protected internal TSBSAMLResourceRequestedEvent FOnResourceRequested = null;
		/// <summary>
		/// Open returns a handle through its ref argument (null means not found and gives 404),
		/// read fills the buffer and reports the byte count with 0 ending the loop, and close
		/// releases the handle.
		/// </summary>
		protected internal TSBSAMLResourceOpenEvent FOnResourceOpen = null;
		protected internal TSBSAMLResourceReadEvent FOnResourceRead = null;
		protected internal TSBSAMLResourceCloseEvent FOnResourceClose = null;
		protected internal TSBSendEvent FOnSend = null;
		protected internal TSBReceiveEvent FOnReceive = null;
		protected internal TSBOpenConnectionEvent FOnOpenConnection = null;
		protected internal TSBErrorEvent FOnSSLError = null;
		protected internal TSBCloseConnectionEvent FOnCloseConnection = null;
		protected internal TSBSAMLSessionEvent FOnSessionCreate = null;
		protected internal TSBSAMLSessionEvent FOnSessionDestroy = null;
		protected internal TSBSAMLBeforeHTTPSServerUseEvent FOnBeforeHTTPSServerUse = null;
		protected internal TSBSAMLBeforeHTTPSClientUseEvent FOnBeforeHTTPSClientUse = null;
		protected internal TSBSAMLRequestPreparedEvent FOnRequestPrepared = null;
		/// <summary>
		/// Raised after the response is filled and its signer attached but before serialization, so
		/// a handler can still change it.
		/// </summary>
		protected internal TSBSAMLResponsePreparedEvent FOnResponsePrepared = null;
		protected internal TSBSAMLResponseReceivedEvent FOnResponseReceived = null;
		protected internal TSBSAMLRequestReceivedEvent FOnRequestReceived = null;
		protected internal TSBSAMLLogoutEvent FOnLogout = null;
		protected internal TSBSAMLChangeSPSessionStageEvent FOnChangeSessionStage = null;
		protected internal TSBSAMLMetadataPreparedEvent FOnMetadataPrepared = null;
		protected internal TSBSAMLChooseMetadataDescriptorEvent FOnChooseMetadataIDPDescriptor = null;
		/// <summary>
		/// Attached to the SOAP binding's OnXMLPrepared in CreateResponse.
		/// </summary>
		protected internal TSBSAMLBindingXMLPreparedEvent FOnBindingXMLPreparedEvent = null;
		protected internal TSBSAMLBeforeBindingUseEvent FOnBeforeBindingUse = null;
		protected internal TSBSAMLChooseNameIDPolicyEvent FOnChooseNameIDPolicy = null;
		protected internal TSBSAMLResponderErrorEvent FOnResponderError = null;
		protected internal TSBSAMLResponseStatusCodeEvent FOnResponseStatusCode = null;
		protected internal bool FOwnLists = false;
		protected internal bool FCacheMetadata = false;
		protected internal bool FUseZeroIndexForDefaultServices = false;

		/// <summary>
		/// Ends the current session. Only when the manager returns a stored object does it resend
		/// both cookies with an expiry in the past, move the stage to finish, raise
		/// OnSessionDestroy, clear FCurrentSession and free the removed object; otherwise it
		/// returns false and changes nothing else.
		/// </summary>
		protected internal bool DestroySession()
		{
			TElSAMLServiceProvider self = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
            	SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DestroySession", "Destroying Session");
            TElSAMLSession additionalInfo;
			string cookieStr;
            string samlCookieStr;
			DateTime expiresData;
            bool result = true;
            additionalInfo = FSessionMgr.Remove(FCurrentSession.Session);
            if (additionalInfo == null)
            {
                if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
                	SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DestroySession", "Result: false");
                result = false;
                return result;
            }
            
			// Unix time 0 is 1 January 1970 UTC, a date already past, so the browser drops both
			// cookies at once.
			expiresData = SBUtils.__Global.UnixTimeToDateTime(0);
            cookieStr = FSessionCookieName + "=" + FCurrentSession.Session + "; Path=/" + "; Expires=" + TElHTTPUtils.DateTimeToHTTPTime(expiresData);
            FCurrentResponse.Cookies.Add(cookieStr);
			samlCookieStr = FSAMLSessionCookieName + "=" + FCurrentSession.SAMLSession + "; Path=/" + "; Expires=" + TElHTTPUtils.DateTimeToHTTPTime(expiresData);
            FCurrentResponse.Cookies.Add(samlCookieStr);
            SBUtils.__Global.ReleaseString(ref cookieStr);
            SBUtils.__Global.ReleaseString(ref samlCookieStr);
            ChangeSessionStage(TSBSAMLSPStage.spsFinish);
            // The handler gets the removed object cast to TElSAMLSPSession, which is null if it is
            // another kind, and it is called before that object is freed below.
            if (!(FOnSessionDestroy == null))
            	FOnSessionDestroy(this, additionalInfo as TElSAMLSPSession);
            
            FCurrentSession = null;
			object __tmp_object = additionalInfo;
			SBUtils.__Global.FreeAndNil(ref __tmp_object);
			additionalInfo = (TElSAMLSession)__tmp_object;
				
            return result;
        }


		/// <summary>
		/// Builds the SOAP reply to the request stored in the current session and leaves it in
		/// FResponse with status 200; SendResponse sends it later. The outer finally frees the
		/// signature handler, the response and the session's stored request together with their Tag
		/// objects.
		/// </summary>
		protected internal void CreateResponse(string StatusCode, string SubStatusCode)
		{
			TElSAMLServiceProvider self = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
            {
            	SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "CreateResponse", "StatusCode: " + StatusCode);
            	SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "CreateResponse", "SubStatusCode: " + SubStatusCode);
            }
            
			// True only for an exact match with the Success URI; any other status, such as a
			// Requester or Responder code, sets FDestroySession so SendResponse ends the session
			// after replying.
			bool fail = SBStrUtils.__Global.StringEquals(StatusCode, "urn:oasis:names:tc:SAML:2.0:status:Success");
            if (!fail)
            	FDestroySession = true;
            
			TElSAMLRequestAbstractType request;
            TElSAMLStatusResponseType response;
			TElXMLDOMDocument doc;
            TElXMLDOMElement el;
            TElSAMLSignatureHandler handler = null;
            TElSAMLBinding binding;
            string tmpRespXml;
            byte[] tmpBuf;
			// CreateByRequest picks the response type that matches the request type, which decides
			// whether the artifact branch below runs.
			response = TElSAMLStatusResponseType.CreateByRequest(FCurrentSession.Request);
			try
			{
	            response.Version = "2.0";
	            response.ID = SBXMLSAMLCore.__Global.GenerateID();
	            // Links the reply to the request by its ID.
	            response.InResponseTo = FCurrentSession.Request.ID;
	            response.IssueInstant = SBXMLSAMLCore.__Global.CurrentDateTime();
	            response.Issuer = new TElSAMLIssuerElement();
	            response.Issuer.Value = FURL + FMetadataURL;
	            response.Status = new TElSAMLStatusElement();
	            response.Status.StatusCode = new TElSAMLStatusCodeElement();
	            response.Status.StatusCode.Value = StatusCode;
	            response.Status.StatusCode.SubValue = SubStatusCode;
                handler = new TElSAMLSignatureHandler();
	            // Signing is requested here; the handler carries FSigningCertificate for when the
	            // XML is produced.
	            response.Signed = true;
	            response.Handler = handler;
	            ((TElSAMLSignatureHandler)response.Handler).Certificate = FSigningCertificate;
	            if (!(FOnResponsePrepared == null))
	            	FOnResponsePrepared(this, response);
	            
	            doc = new TElXMLDOMDocument();
				try
				{
	                // For an artifact response, FArtifact is parsed into the same document and set
	                // as its optional content before the response is saved.
	                if (response is TElSAMLArtifactResponseElement)
	                {
	                    el = SBXMLUtils.__Global.ParseElementFromXMLString(FArtifact, doc);
	                    ((TElSAMLArtifactResponseElement)response).Optional = el;
	                }
	                
	                // The response element becomes the document root; the SOAP binding then turns
	                // the document into envelope text.
	                el = response.SaveToXML(doc);
	                doc.AppendChild(el);
	                binding = new TElSAMLSOAPBinding();
					try
					{
		                binding.OnXMLPrepared += FOnBindingXMLPreparedEvent;
		                if (!(FOnBeforeBindingUse == null))
		                	FOnBeforeBindingUse(this, binding, TSBSAMLBindingMode.sbmOutgoingResponse);
		                
		                tmpRespXml = binding.SaveResponse(doc);
		                tmpBuf = SBStrUtils.__Global.StrToUTF8(tmpRespXml);
		                FResponse.Write(tmpBuf, (int) (0), (tmpBuf != null) ? (int) tmpBuf.Length : (int) (0));
		                // No-cache headers keep the signed reply from being stored by the browser
		                // or proxies.
		                FCurrentResponse.CustomHeaders.Add("Cache-Control: no-cache, no-store, must-revalidate, private");
		                FCurrentResponse.CustomHeaders.Add("Pragma: no-cache");
		                FCurrentResponse.ContentType = "application/soap+xml; charset=utf-8";
		                // HTTP status is 200 for every SAML status; a failure is carried in the
		                // SAML Status element.
		                self.SetResponseStatus(200);
					}
					finally
					{
						object __tmp_object = binding;
		                SBUtils.__Global.FreeAndNil(ref __tmp_object);
						binding = (TElSAMLBinding)__tmp_object;
					}
					
					SBUtils.__Global.ReleaseString(ref tmpRespXml);
					SBUtils.__Global.ReleaseArray(ref tmpBuf);
				}
				finally
				{
					object __tmp_object = doc;
	                SBUtils.__Global.FreeAndNil(ref __tmp_object);
					doc = (TElXMLDOMDocument)__tmp_object;
				}
				
			}
			finally
			{
				if (response.Handler != null)
				{
                    object __tmp_object = handler;
					SBUtils.__Global.FreeAndNil(ref __tmp_object);
					handler = (TElSAMLSignatureHandler)__tmp_object;
				}
				if (response.Tag != null)
				{
					object __tmp_object0 = response.Tag;
					object __tmp_object2 = __tmp_object0;
					SBUtils.__Global.FreeAndNil(ref __tmp_object2);
					__tmp_object0 = __tmp_object2;
				}
				object __tmp_object1 = response;
	            SBUtils.__Global.FreeAndNil(ref __tmp_object1);
				response = (TElSAMLStatusResponseType)__tmp_object1;
				// The session's request is freed here as well, since this reply ends the exchange
				// for it.
				request = FCurrentSession.Request;
				if (request.Tag != null)
				{
					object __tmp_object3 = request.Tag;
					object __tmp_object5 = __tmp_object3;
					SBUtils.__Global.FreeAndNil(ref __tmp_object5);
					__tmp_object3 = __tmp_object5;
				}
				object __tmp_object4 = request;
				SBUtils.__Global.FreeAndNil(ref __tmp_object4);
				request = (TElSAMLRequestAbstractType)__tmp_object4;
			}
				
		}
		/// <summary>
		/// Accepts only targets on this site. Null, empty and any value with CR or LF fail. A path
		/// starting with one "/" passes unless it starts with "//" or "/\", which a browser can
		/// read as another host. Anything else must begin with FURL, ignoring case, and then end or
		/// continue at a boundary. E.g. with FURL ending in "/app", FURL + "/x" and FURL + "?q"
		/// pass, but FURL + "le" fails.
		/// </summary>
		private bool IsLocalRedirectLocation(string location)
		{
			if (string.IsNullOrEmpty(location))
				return false;
			if (location.IndexOf('\r') >= 0 || location.IndexOf('\n') >= 0)
				return false;
			// E.g. "/home" gives true, "//other" gives false.
			if (location.StartsWith("/"))
				return !(location.StartsWith("//") || location.StartsWith("/\\"));
			if (string.IsNullOrEmpty(FURL) || !location.StartsWith(FURL, StringComparison.OrdinalIgnoreCase))
				return false;
			// If FURL already ends in "/" the prefix match is enough; otherwise the next character
			// must be "/", "?" or "#".
			if (FURL.EndsWith("/") || location.Length == FURL.Length)
				return true;
			char next = location[FURL.Length];
			return next == '/' || next == '?' || next == '#';
		}

		/// <summary>
		/// Same reply with an empty sub-status.
		/// </summary>
		protected internal void CreateResponse(string StatusCode)
		{
			TElSAMLServiceProvider self = this;
			self.CreateResponse(StatusCode, SBStrUtils.__Global.EmptyString);
		}
		/// <summary>
		/// Writes the HTTP reply for the current request. It chooses between an error redirect,
		/// streaming a resource, a redirect to a checked target, and sending the body buffered by
		/// CreateResponse. Along the way it sets cookies and may call DestroySession.
		/// </summary>
		protected internal void SendResponse()
		{
			TElSAMLServiceProvider self = this;
			object additionalInfo = null;
			string s;
			string resourceName = null;
			int x;
			byte[] buf = null;
			if (SBStrUtils.__Global.Length(FServerName)>0)
				FCurrentResponse.Server = FServerName;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendResponse", "FServerName: " + FServerName);
            // DestroySession runs before the headers are sent, so its expiring cookies go out with
            // this redirect. This return is outside the try below, so the buffer reset and
            // ResponseComplete in its finally are not reached on this path.
            if (SBStrUtils.__Global.Length(FErrorRedirectLocation)>0)
            {
                FCurrentResponse.Location = FErrorRedirectLocation;
                self.SetResponseStatus(301);
                self.DestroySession();
                FHTTPSServer.SendResponseHeaders(FCurrentRequest, FCurrentResponse);
                return;
			}
			
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendResponse", "FDestroySession: " + SBUtils.__Global.SBBoolToStr(FDestroySession));
			// Cookies are added only when the session is kept.
			if (!FDestroySession && FCurrentSession != null)
			{
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendResponse", "FCurrentSession CookieSet: " + SBUtils.__Global.SBBoolToStr(FCurrentSession.CookieSet));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendResponse", "FCurrentSession Stage: " + SBStrUtils.__Global.IntToStr((int) FCurrentSession.Stage));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendResponse", "FCurrentSession SAMLCookieSet: " + SBUtils.__Global.SBBoolToStr(FCurrentSession.SAMLCookieSet));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendResponse", "FCurrentSession SAMLSession set: " + SBUtils.__Global.SBBoolToStr(SBStrUtils.__Global.Length(FCurrentSession.SAMLSession) > 0));
				}
				
				// CookieSet makes the local cookie go out once per session; the flag is set even
				// when the session key is empty and no cookie is added.
				if (!FCurrentSession.CookieSet)
				{
					FCurrentSession.CookieSet = true;
					if (SBStrUtils.__Global.Length(FCurrentSession.Session)>0)
					{
						s = FSessionCookieName + "=" + FCurrentSession.Session + "; Path=/";
						if (FSessionTTL > 0)
						{
							string expiresStr;
							expiresStr = TElHTTPUtils.DateTimeToHTTPTime(FCurrentSession.Expires);
							s = s + "; Expires=" + expiresStr;
							SBUtils.__Global.ReleaseString(ref expiresStr);
						}
						FCurrentResponse.Cookies.Add(s);
						SBUtils.__Global.ReleaseString(ref s);
					}
					
				}
				
				// The SAML cookie goes out only once the session is authenticated, only once, and
				// only when a SAML session key exists.
				if (FCurrentSession.Stage == TSBSAMLSPStage.spsAuthenticated && !FCurrentSession.SAMLCookieSet && SBStrUtils.__Global.Length(FCurrentSession.SAMLSession) > 0)
				{
					FCurrentSession.SAMLCookieSet = true;
					s = FSAMLSessionCookieName + "=" + FCurrentSession.SAMLSession;
					if (FAccessLevel == TSBSAMLAccessLevel.salAppLevel)
						s = s + "; Path=/";
					else
						s = s + "; Path=" + FCurrentSession.URL;
					if (FSessionTTL > 0)
					{
						string expiresStr;
						expiresStr = TElHTTPUtils.DateTimeToHTTPTime(FCurrentSession.Expires);
						s = s + "; Expires=" + expiresStr;
						SBUtils.__Global.ReleaseString(ref expiresStr);
					}
					
					FCurrentResponse.Cookies.Add(s);
					SBUtils.__Global.ReleaseString(ref s);
				}
				
			}
			
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendResponse", "FSupplyResource: " + SBUtils.__Global.SBBoolToStr(FSupplyResource));
			try
			{
				if (FSupplyResource)
				{
					// Serves the resource when no redirect is required or one already happened;
					// otherwise the else branch redirects first.
					if (!FRedirectToSuppliedResource || FCurrentSession.Redirected)
					{
						if (!(FOnResourceOpen == null))
						{
							resourceName = GetRequestedResourceURL();
							if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
								SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendResponse", "Supplying resource at  " + resourceName);
							FOnResourceOpen(this, resourceName, ref additionalInfo);
							// A null handle means the resource was not found.
							if (additionalInfo == null)
								self.SetResponseStatus(404);
							else
								self.SetResponseStatus(200);
							// Destroys when FDestroySession is set, or when the status is not 200,
							// not 404 and not within 300 to 599; integer division by 300 gives 1
							// only in that range. E.g. 302 or 500 keep the session, 204 ends it.
							// Here the status is 200 or 404, so only FDestroySession matters.
							if ((FDestroySession) || ((FCurrentResponse.StatusCode != 200) && (FCurrentResponse.StatusCode / 300 != 1) && (FCurrentResponse.StatusCode != 404)))
								self.DestroySession();
							
							// Chunked transfer because the resource length is not known before
							// reading.
							FCurrentResponse.UseChunkedTransfer = true;
							FHTTPSServer.SendResponseHeaders(FCurrentRequest, FCurrentResponse);
							// For 404 only headers are sent; the finally block still completes the
							// reply.
							if (additionalInfo == null)
								return;
							
							SBUtils.__Global.SetLength(ref buf, FSendBufferSize);
							try
							{
								do 
								{
									// x is reset to the full capacity before each read because the
									// handler overwrites it with the byte count.
									x = FSendBufferSize;
									FOnResourceRead(this, additionalInfo, ref buf, ref x);
									if (x > 0)
										FHTTPSServer.SendResponseData(buf, 0, x);
									
								}
								while (!(x == 0));
							}
							finally
							{
								// Close runs even if reading or sending throws, so the handle is
								// always released.
								FOnResourceClose(this, additionalInfo);
								SBUtils.__Global.ReleaseArray(ref buf);
							}
						}
						else
						{
	                        // With no open handler, every resource request gets an empty 404.
	                        self.SetResponseStatus(404);
	                        FCurrentResponse.ContentLength = 0;
	                        if ((FDestroySession) || ((FCurrentResponse.StatusCode != 200) && (FCurrentResponse.StatusCode / 300 != 1) && (FCurrentResponse.StatusCode != 404)))
	                            self.DestroySession();
	                        
	                        FHTTPSServer.SendResponseHeaders(FCurrentRequest, FCurrentResponse);
	                    }
						
					}
					else
					{
						// RelayState wins over the requested URL when non-empty.
						if (SBStrUtils.__Global.Length(FRelayState)>0)
							resourceName = FRelayState;
						else
							resourceName = FCurrentRequest.URL;
						if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendResponse", "URL: " + resourceName);
						self.SetResponseStatus(301);
						// The target is checked both as given and decoded so an encoded "//" or
						// CR/LF cannot pass the check and reappear after decoding; the value as
						// given is sent. If both RelayState and the request URL fail, the user
						// goes to "/".
						string location = SBEncoding.__Global.URLDecode(resourceName, false);
						if (IsLocalRedirectLocation(location) && IsLocalRedirectLocation(resourceName))
							location = resourceName;
						else
						{
							location = SBEncoding.__Global.URLDecode(FCurrentRequest.URL, false);
							if (IsLocalRedirectLocation(location) && IsLocalRedirectLocation(FCurrentRequest.URL))
								location = FCurrentRequest.URL;
							else
								location = "/";
						}
						FCurrentResponse.Location = location;
						// The next request in this session then serves the resource instead of
						// redirecting again.
						FCurrentSession.Redirected = true;
						// With status 301 only FDestroySession can trigger destruction here.
						if ((FDestroySession) || ((FCurrentResponse.StatusCode != 200) && (FCurrentResponse.StatusCode / 300 != 1) && (FCurrentResponse.StatusCode != 404)))
						    self.DestroySession();
						
						FHTTPSServer.SendResponseHeaders(FCurrentRequest, FCurrentResponse);
					}
					
				}
				else
				{
                    // Rewound so the whole buffer is sent; ContentLength is the bytes
                    // CreateResponse wrote, or 0 when nothing was written.
                    FResponse.Position = 0;
                    FCurrentResponse.ContentLength = FResponse.Length;
                    if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendResponse", "FCurrentResponse StatusCode: " + SBStrUtils.__Global.IntToStr(FCurrentResponse.StatusCode));
					if ((FDestroySession) || ((FCurrentResponse.StatusCode != 200) && (FCurrentResponse.StatusCode / 300 != 1) && (FCurrentResponse.StatusCode != 404)))
                        self.DestroySession();
                    
                    FHTTPSServer.SendResponseHeaders(FCurrentRequest, FCurrentResponse);

                    // A body is sent only when the buffer holds data.
                    if (FCurrentResponse.ContentLength > 0)
                    	FHTTPSServer.SendResponseData(FResponse);
					
				}
				
			}
			finally
			{
				// Runs for every path inside the try, including the 404 early return: the buffer
				// is emptied for the next reply and the server is told the reply is complete.
				SBUtils.__Global.ReleaseString(ref resourceName);
				FResponse.SetLength(0);
				FHTTPSServer.ResponseComplete();
			}
				
		}
	}
	
}
