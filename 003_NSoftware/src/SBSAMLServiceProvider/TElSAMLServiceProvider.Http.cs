/*
 * Handles the HTTP side of a SAML service provider. It ties each incoming request to a session
 * taken from cookies and sends authentication requests to the identity provider. ProcessHeaders
 * runs on each headers event: it resets the per-request fields, finds or creates FCurrentSession
 * and, when the request has no body, calls ProcessRequest and SendResponse at once. For requests
 * with a body, DoData collects the body into FData, and processing starts when
 * DoRequestBodyReceived fires. SendAuthnRequest builds an AuthnRequest and encodes it into
 * FCurrentResponse and FResponse using the redirect, POST or artifact binding. The other handlers
 * log transport events and forward them to user-assigned callbacks.
 */
namespace SBSAMLServiceProvider
{
#region Used assemblies

using System;
using System.IO;
using SBTypes;
using SBUtils;
using SBStrUtils;
using SBDumper;
using SBBaseClasses;
using SBStringList;
using SBX509;
using SBCustomCertStorage;
using SBHTTPSServer;
using SBXMLCore;
using SBXMLSAMLCommon;
using SBXMLSAMLBind;
using SBXMLSAMLMetadata;
using SBXMLSAMLProtocol;
using SBXMLSAMLCore;
#endregion

#region Component classes


#pragma warning disable 1591

#region TElSAMLServiceProvider class

public partial class TElSAMLServiceProvider : TElTransportControlBase
{
	/// <summary>
	/// Builds an AuthnRequest for the current session and writes it into the pending HTTP response
	/// using the binding chosen in FSPToIDPBinding. It relies on ProcessHeaders having already set
	/// FCurrentSession, FCurrentRequest and FCurrentResponse.
	/// </summary>
	protected internal void  SendAuthnRequest( )
	{
		TElSAMLServiceProvider Self = this;
		TElXMLDOMDocument xmlDoc;
		TElXMLDOMElement xmlEl;
		TElSAMLAuthnRequestElement res;
		TElSAMLBinding bnd;
		TElSAMLSignatureHandler hnd = null;
		TElSAMLEndpoint idpEndpoint;
		string url = null;
		string content;
		byte[] buf = null;
		object obj;

		// Debug text is built only when a dumper is installed and its level is not the default
		// one, so logging costs nothing otherwise.
		if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDefault)))
		    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendAuthnRequest", "FSPToIDPBinding: "+SBStrUtils.__Global.IntToStr((int)(FSPToIDPBinding)));
		// Without an IdP single sign-on endpoint for the outgoing binding, the response becomes a
		// 500 and the method returns before any request object is built, so the session stage
		// stays unchanged.
		idpEndpoint = Self.GetIDPSSO(FSPToIDPBinding);
		if (idpEndpoint == null)
		{
			Self.SetResponseStatus(500);
			return;
		}

		res = new TElSAMLAuthnRequestElement();
		try
		{
			// The generated ID is stored in the session first and then copied into the request, so
			// the session always holds the ID of the request being sent.
			FCurrentSession.AuthnRequestID = SBXMLSAMLCore.__Global.GenerateID();
			res.ID = FCurrentSession.AuthnRequestID;
			res.IssueInstant = SBXMLSAMLCore.__Global.CurrentDateTime();
			res.Destination = idpEndpoint.Location;
			res.AssertionConsumerServiceURL = FURL + FACS;
			// Tells the IdP which binding to use for its reply; this comes from
			// FPreferredIDPToSPBinding and can differ from the binding used to send this request.
			res.ProtocolBinding = TElSAMLBinding.BindingToStr(FPreferredIDPToSPBinding);

		    if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDefault)))
		    {
		        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendAuthnRequest", "AuthnRequest ID: "+res.ID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendAuthnRequest", "AuthnRequest Destination: "+res.Destination);
			}
			res.Issuer = new TElSAMLIssuerElement();
			// An empty FIssuer falls back to the service provider's metadata address, built as
			// FURL followed by FMetadataURL.
			if (!string.IsNullOrEmpty(FIssuer))
				res.Issuer.Value = FIssuer;
			else
				res.Issuer.Value = FURL + FMetadataURL;
			res.NameIDPolicy = new TElSAMLNameIDPolicyElement();
			res.NameIDPolicy.AllowCreate = FIDPAllowCreateIdentifier;
			res.NameIDPolicy.UseAllowCreate = true;
			Self.ChooseNameIDFormat(res.NameIDPolicy);

			// A requested authentication context is added only when a class is configured, and it
			// asks for an exact match on that single class reference.
			if (!string.IsNullOrEmpty(FRequireAuthnContextClass))
			{
				res.RequestedAuthnContext = new TElSAMLRequestedAuthnContextElement();
				res.RequestedAuthnContext.RefType = ((int)(TSBSAMLAuthnContextRefType.acrClass));
				res.RequestedAuthnContext.Comparison = ((int)(TSBSAMLAuthnContextComparisonType.actExact));
				res.RequestedAuthnContext.List.Add(FRequireAuthnContextClass);
			}

			// Signing is done by a handler attached to the request. The outer finally frees the
			// handler only when res.Handler is set, which happens only in this branch.
			if (FSignAuthnRequests)
			{
				hnd = new TElSAMLSignatureHandler();
				hnd.Certificate = FSigningCertificate;
				hnd.CertStorage = FCertStorage;
				res.Handler = hnd;
				res.Signed = true;
			}

			// The event fires after every field is filled in but before serialization, so any
			// change a handler makes ends up in the XML.
			if (FOnRequestPrepared != null)
				FOnRequestPrepared(this, res);

			// The document lives only for the encoding step; every branch below reads it and the
			// finally block frees it.
			xmlDoc = new TElXMLDOMDocument();
			try
			{
				xmlEl = res.SaveToXML(xmlDoc);
				xmlDoc.AppendChild(xmlEl);
				// Each supported binding fills the response differently. Any other FSPToIDPBinding
				// value writes nothing, leaves the status set by ProcessHeaders, and still
				// advances the stage at the end.
				if (FSPToIDPBinding == ((int)(TSBSAMLBinding.sbHTTPRedirectBinding)))
				{
					bnd = new TElSAMLRedirectBinding();
					try
					{
						// The XML-prepared event is attached before SaveRequest, and
						// OnBeforeBindingUse runs after URL and RelayState are set, so user code
						// sees the configured binding and can adjust it.
						bnd.OnXMLPrepared += FOnBindingXMLPreparedEvent;
						((TElSAMLRedirectBinding)(bnd)).URL = idpEndpoint.Location;
						((TElSAMLRedirectBinding)(bnd)).RelayState = FURL + FCurrentRequest.URL;
						if (FOnBeforeBindingUse != null)
							FOnBeforeBindingUse(this, bnd, TSBSAMLBindingMode.sbmOutgoingRequest);
						// For the redirect binding, SaveRequest returns the URL carrying the
						// encoded request, which is then sent as a 302 Location header.
						url = bnd.SaveRequest(xmlDoc);
						if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDefault)))
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendAuthnRequest", "Res: "+url);
						Self.SetResponseStatus(((int)(302)));
						FCurrentResponse.Location = url;
					}
					finally
					{
						obj = bnd;
						SBUtils.__Global.FreeAndNil(ref obj);
					}
				}
				else if (FSPToIDPBinding == ((int)(TSBSAMLBinding.sbHTTPPostBinding)))
				{
					// The POST binding runs in server mode. The text returned by SaveRequest is
					// sent as the response body, not as a location.
					bnd = new TElSAMLPOSTBinding();
					try
					{
						bnd.OnXMLPrepared += FOnBindingXMLPreparedEvent;
						((TElSAMLPOSTBinding)(bnd)).URL = idpEndpoint.Location;
						((TElSAMLPOSTBinding)(bnd)).Mode = TSBSAMLPOSTBindingMode.spmServer;
						((TElSAMLPOSTBinding)(bnd)).RelayState = FURL + FCurrentRequest.URL;
						if (FOnBeforeBindingUse != null)
							FOnBeforeBindingUse(this, bnd, TSBSAMLBindingMode.sbmOutgoingRequest);
						url = bnd.SaveRequest(xmlDoc);
						if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDefault)))
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendAuthnRequest", "Res: "+url);
						// The returned text is encoded as UTF-8 and written to FResponse; a null
						// buffer writes zero bytes. The reply is then marked as text/html with
						// status 200.
						buf = SBStrUtils.__Global.StrToUTF8(url);
						FResponse.Write(buf, 0, (buf != null ? buf.Length : 0));
						FCurrentResponse.ContentType = "text/html";
						Self.SetResponseStatus(((int)(200)));
					}
					finally
					{
						obj = bnd;
						SBUtils.__Global.FreeAndNil(ref obj);
					}
				}
				else if (FSPToIDPBinding == ((int)(TSBSAMLBinding.sbHTTPArtifactBinding)))
				{
					// The artifact binding needs storage for the request XML. Throwing here
					// unwinds through the finally blocks, which free the document and the request,
					// and the stage change at the end is skipped.
					if (FArtifactStorage == null)
						throw new EElSAMLSPError("ArtifactStorage property is not assigned");
					TElSAMLArtifact art = new TElSAMLArtifact();
					try
					{
						// The artifact is initialised from the same metadata address used as the
						// issuer fallback; SourceID is overridden only when a non-empty FSourceID
						// is set.
						art.Initialize(FURL + FMetadataURL);
						art.EndPointIndex = ((ushort)(1));
						if ((FSourceID != null) && (FSourceID.Length > 0))
							art.SourceID = FSourceID;
						// Two-pass sizing: the first SaveToBuffer call, on an empty buffer, only
						// reports the needed length in n; SetLength then sizes buf, and the second
						// call fills it.
						int n = 0;
						buf = SBUtils.__Global.EmptyArray();
						art.SaveToBuffer(ref buf, ref n);
						SBUtils.__Global.SetLength(ref buf, n);
						art.SaveToBuffer(ref buf, ref n);
						if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDefault)))
						{
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendAuthnRequest", "Artifact:"); SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendAuthnRequest", buf, 0, (buf != null ? buf.Length : 0));
						}
						bnd = new TElSAMLRedirectBinding();
						try
						{
							bnd.OnXMLPrepared += FOnBindingXMLPreparedEvent;
							((TElSAMLRedirectBinding)(bnd)).URL = idpEndpoint.Location;
							((TElSAMLRedirectBinding)(bnd)).RelayState = FURL + FCurrentRequest.URL;
							if (FOnBeforeBindingUse != null)
								FOnBeforeBindingUse(this, bnd, TSBSAMLBindingMode.sbmOutgoingRequest);
							// SaveArtifact puts the artifact bytes into the redirect URL instead
							// of the XML, so the request itself has to be kept in FArtifactStorage
							// below.
							url = bnd.SaveArtifact(buf);
							if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDefault)))
								SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendAuthnRequest", "Res: "+url);
							SBUtils.__Global.ReleaseArray(ref buf);
							// The serialized request is stored under the artifact's message
							// handle, which links the stored XML to the artifact sent in the URL.
							content = SBXMLSAMLCommon.__Global.XMLDocToStr(xmlDoc);
							if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDefault)))
							{
								SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendAuthnRequest", "BodyS: "+content);
								SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendAuthnRequest", "Artifact.MessageHandle:"); SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendAuthnRequest", art.MessageHandle, 0, (art.MessageHandle != null ? art.MessageHandle.Length : 0));
							}
							FArtifactStorage.Add(art.MessageHandle, content);
							SBUtils.__Global.ReleaseString(ref content);
							Self.SetResponseStatus(((int)(302)));
							FCurrentResponse.Location = url;
						}
						finally
						{
							obj = bnd;
							SBUtils.__Global.FreeAndNil(ref obj);
						}
					}
					finally
					{
						obj = art;
						SBUtils.__Global.FreeAndNil(ref obj);
					}
				}

				// These are released after whichever branch ran; in the artifact branch buf has
				// already been released once.
				SBUtils.__Global.ReleaseString(ref url);
				SBUtils.__Global.ReleaseArray(ref buf);
			}
			finally
			{
				obj = xmlDoc;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}
		finally
		{
			// hnd is non-null only when signing was enabled, which is when res.Handler was
			// assigned; the request itself is freed afterwards.
			if (res.Handler != null)
			{
				obj = hnd;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			obj = res;
			SBUtils.__Global.FreeAndNil(ref obj);
		}
		// This is reached only when no exception occurred, and it is also reached when the binding
		// matched none of the branches.
		Self.ChangeSessionStage(TSBSAMLSPStage.spsAuthnRequestSent);
	}

	/// <summary>
	/// Entry point for the server's headers event; all of the work is in ProcessHeaders.
	/// </summary>
	protected internal void  DoRequestHeadersReceived(Object Sender, TElHTTPServerRequestParams RequestInfo, ref bool Accepted)
	{
		TElSAMLServiceProvider Self = this;
		Self.ProcessHeaders(RequestInfo, ref Accepted);
	}

	protected internal void  DoReceive(Object Sender, ref byte[] Buffer, int MaxSize, out int Written)
	{
		TElSAMLServiceProvider Self = this;
		if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDefault)))
		{
		    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DoReceive", "Buffer:"); SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DoReceive", Buffer, 0, MaxSize);
		}
		// Written starts at zero, so with no OnReceive handler the caller sees that no bytes were
		// supplied.
		Written = 0;
		if (FOnReceive != null)
			FOnReceive(this, ref Buffer, MaxSize, out Written);
	}

	protected internal void  DoSend(Object Sender, byte[] Buffer)
	{
		TElSAMLServiceProvider Self = this;
		if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDefault)))
		{
		    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DoSend", "Buffer:"); SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DoSend", Buffer, 0, (Buffer != null ? Buffer.Length : 0));
		}
		if (FOnSend != null)
			FOnSend(this, Buffer);
	}

	protected internal virtual void  DoSSLError(Object Sender, int ErrorCode, bool Fatal, bool Remote)
	{
		TElSAMLServiceProvider Self = this;
		if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDefault)))
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DoSSLError", "ErrorCode: "+SBStrUtils.__Global.IntToStr(ErrorCode));
		if (FOnSSLError != null)
			FOnSSLError(this, ErrorCode, Fatal, Remote);
	}

	protected internal void  DoOpenConnection(Object Sender)
	{
		if (FOnOpenConnection != null)
			FOnOpenConnection(this);
	}

	protected internal void  DoCloseConnection(Object Sender, TSBCloseReason CloseDescription)
	{
		if (FOnCloseConnection != null)
			FOnCloseConnection(this, CloseDescription);
	}

	/// <summary>
	/// Appends each body chunk to FData, which ProcessHeaders emptied when the request started;
	/// chunks accumulate in arrival order.
	/// </summary>
	protected internal void  DoData(Object Sender, byte[] Buffer)
	{
		TElSAMLServiceProvider Self = this;
		if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDefault)))
		{
		    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DoData", "Buffer:"); SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DoData", Buffer, 0, (Buffer != null ? Buffer.Length : 0));
		}
		FData.Write(Buffer, 0, (Buffer != null ? Buffer.Length : 0));
	}

	protected internal void  DoRequestBodyReceived(Object Sender, TElHTTPServerRequestParams RequestInfo)
	{
		TElSAMLServiceProvider Self = this;
		// DoData leaves the stream position at the end of the body, so it is rewound here before
		// ProcessRequest reads it.
		FData.Position = 0;
		Self.ProcessRequest();
		Self.SendResponse();
	}

	protected internal void  DoCertificateValidate(Object Sender, TElX509Certificate X509Certificate, ref TSBCertificateValidity Validity, ref int Reason)
	{
		Validity = TSBCertificateValidity.cvOk;
	}

	/// <summary>
	/// Starts every request: checks the license, resets per-request state, resolves the session
	/// and, when the request has no body, handles it at once.
	/// </summary>
	protected internal void  ProcessHeaders(TElHTTPServerRequestParams RequestInfo, ref bool Accepted)
	{
		TElSAMLServiceProvider Self = this;
		// The license check runs before anything else, so a failure throws before any field of
		// this request is touched.
		SBUtils.__Global.CheckLicenseKey();
		if (SBUtils.__Global.SwSLicenseKeySet() && (!SBUtils.__Global.SwSPackageIncluded(25)))
			throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
		if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDefault)))
		{
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessHeaders", "RequestInfo URL: "+RequestInfo.URL);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessHeaders", "RequestInfo CustomMethod: "+RequestInfo.CustomMethod);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessHeaders", "RequestInfo AuthMethod: "+RequestInfo.AuthMethod);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessHeaders", "RequestInfo Method: "+SBStrUtils.__Global.IntToStr((int)RequestInfo.Method));
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessHeaders", "RequestInfo RequireAuth: "+SBUtils.__Global.SBBoolToStr(RequestInfo.RequireAuth));
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessHeaders", "RequestInfo RequireOAuth2: "+SBUtils.__Global.SBBoolToStr(RequestInfo.RequireOAuth2));
		}
		// A session manager is required; without one the request is rejected by an exception
		// before any state is reset.
		if (FSessionMgr == null)
			throw new EElSAMLSPError("SessionManager property is not assigned");
		// Per-request state is reset here. The status defaults to 500, so a request that later
		// processing never answers explicitly gets an error.
		FCurrentRequest = RequestInfo;
		FCurrentResponse = new TElHTTPServerResponseParams();
		// From here on, FCurrentRequest.URL holds only what URLExtractPath returns, and both
		// IsResourceProtected and the new session's URL use this value.
		FCurrentRequest.URL = __Global.URLExtractPath(FCurrentRequest.URL);
		FCurrentResponse.ContentLength = 0;
		FCurrentResponse.UseChunkedTransfer = false;
		FData.SetLength(0);
		FResponse.SetLength(0);
		Accepted = true;
		FCurrentResponse.StatusCode = ((int)(500));
		FProtected = Self.IsResourceProtected(FCurrentRequest.URL);
		FSupplyResource = false;
		FRelayState = SBStrUtils.__Global.EmptyString;
		FErrorRedirectLocation = SBStrUtils.__Global.EmptyString;
		String sessid, samlsessid;
		Self.ProcessCookies( out sessid, out samlsessid, out FRequestedPath);
		FCurrentSession = null;
		FDestroySession = false;
		int index = -1;
		// The SAML session cookie is tried first. The plain session cookie is used only when the
		// SAML cookie is empty or unknown, so index stays -1 in both of those cases.
		if (!string.IsNullOrEmpty(samlsessid))
		{
			index = Self.FindBySAMLSession(samlsessid);
			if (index >= 0)
			{
				// If the cookie is known, locate the session
                FCurrentSession = FSessionMgr[index] as TElSAMLSPSession;
			}
		}

		if ((index < 0) && !string.IsNullOrEmpty(sessid))
		{
			// If the session ID is known, locate it
			FCurrentSession = FSessionMgr.Find(sessid) as TElSAMLSPSession;
		}

		// A session counts as expired only when the current UTC time is strictly later than
		// Expires; such a session is passed to DestroySession before the null check below.
		if (((FCurrentSession != null) && (SBUtils.__Global.DateTimeCompare(SBUtils.__Global.UTCNow(), FCurrentSession.Expires) > 0)))
			Self.DestroySession();
		// With no usable session, a new one with lifetime FSessionTTL is created, given the
		// request path, registered with the manager, moved to spsStart, and announced through
		// OnSessionCreate.
		if (FCurrentSession == null)
		{
			TElSAMLSPSession sess = new TElSAMLSPSession();
			sess.Generate(FSessionTTL);
			sess.URL = FCurrentRequest.URL;
			FSessionMgr.Add(sess);
			FCurrentSession = sess;
			Self.ChangeSessionStage(TSBSAMLSPStage.spsStart);
			if (FOnSessionCreate != null)
				FOnSessionCreate(this, sess);
		}

		// A request with no body, or with a negative ContentLength, is processed right here;
		// otherwise processing waits for the body, which DoData collects and DoRequestBodyReceived
		// then handles.
		if (FCurrentRequest.ContentLength <= 0)
		{
			Self.ProcessRequest();
			Self.SendResponse();
		}

		if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDefault)))
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessHeaders", "Accepted: "+SBUtils.__Global.SBBoolToStr(Accepted));
	}

	/// <summary>
	/// Returns true as soon as an entry of FProtectedResources equals the current request's path,
	/// and false when nothing matches or the list is empty.
	/// </summary>
	protected internal bool  IsResourceProtected(string URL)
	{
		bool Result;
		TElSAMLServiceProvider Self = this;
		if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDefault)))
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "IsResourceProtected", "URL: "+URL);
		Result = false;
		int i = 0;
		// stop is Count - 1, so for an empty list the i <= stop guard skips the do-while entirely.
		int stop = FProtectedResources.Count - 1;
		if (i <= stop)
		    do {
				if (SBStrUtils.__Global.StringEquals(FCurrentRequest.URL, FProtectedResources[i]))
				{
					Result = true;
					return Result;
				}

				i++;
			}
			while (!(i > stop));
		if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDefault)))
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "IsResourceProtected", "Result: "+SBUtils.__Global.SBBoolToStr(Result));
		return Result;
	}

	/// <summary>
	/// Tells whether a path is one of the service provider's own endpoints: logout page, ACS, SLS,
	/// metadata or ARS.
	/// </summary>
	protected internal bool  IsResourceSpecial(string URL)
	{
		TElSAMLServiceProvider Self = this;
		if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDefault)))
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "IsResourceSpecial", "URL: "+URL);
		// Any query string is cut off before comparing; for example "/acs?x=1" has '?' at index 4,
		// so the path becomes "/acs".
		int p = SBStrUtils.__Global.StringIndexOf(URL, '?');
		if (p >= 0)
			URL = SBStrUtils.__Global.StringSubstring(URL, 0, p - 0);
		// The logout page is matched with StringEndsWith, while the other four endpoints need an
		// exact StringEquals match.
		bool Result = (SBStrUtils.__Global.StringEndsWith(FLogoutPage, URL) ||
			SBStrUtils.__Global.StringEquals(FACS, URL)) ||
			SBStrUtils.__Global.StringEquals(FSLS, URL) ||
			SBStrUtils.__Global.StringEquals(FMetadataURL, URL) ||
			SBStrUtils.__Global.StringEquals(FARS, URL);
		if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDefault)))
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "IsResourceSpecial", "Result: "+SBUtils.__Global.SBBoolToStr(Result));
		return Result;
	}

	/// <summary>
	/// Pulls the session ID, the SAML session ID and a Path value out of all Cookie headers. Each
	/// output starts empty and stays empty when no matching pair is found.
	/// </summary>
	protected internal void  ProcessCookies(out string Session, out string SAMLSession, out string Path)
	{
		TElSAMLServiceProvider Self = this;
		TElStringTokenizer tok, subtok;
		TElStringList toks;
		string key = null;
		string value = null;
		object obj;
		Session = SBStrUtils.__Global.EmptyString;
		SAMLSession = SBStrUtils.__Global.EmptyString;
		Path = SBStrUtils.__Global.EmptyString;

		tok = new TElStringTokenizer();
		try
		{
			// Each cookie header is split on ';' and ','. Quoted sections are kept whole, spaces
			// are trimmed, and empty pieces are dropped.
			tok.Delimiters = ";,";
			tok.OpeningQuote = '\"';
			tok.ClosingQuote = '\"';
			tok.TrimQuotes = false;
			tok.TrimSpaces = true;
			tok.ReturnEmptyTokens = false;
			subtok = new TElStringTokenizer();
			try
			{
				// Each piece is then split on '='; the quotes are trimmed here, so a quoted value
				// arrives without its quote marks.
				subtok.Delimiters = "=";
				subtok.TrimQuotes = true;
				subtok.ReturnEmptyTokens = true;
				int stop1 = FCurrentRequest.Cookies.Count - 1;
				int i = 0;
				if (i <= stop1)
				    do {
						tok.SourceString = FCurrentRequest.Cookies[i];
						toks = tok.GetAll();
						try
						{
							int stop2 = toks.Count - 1;
							int j = 0;
							if (j <= stop2)
							    do {
									subtok.SourceString = toks[j];
									// Only pieces that yield both a key and a value are used; for
									// example "sid=abc" gives key "sid" and value "abc".
									if (subtok.GetNext(ref key) && subtok.GetNext(ref value))
									{
										// Matches are not stopped at the first hit, so if a key
										// repeats across pieces or headers, the last value seen
										// wins.
										if (SBStrUtils.__Global.StringEquals(FSessionCookieName, key))
											Session = value;
										else if (SBStrUtils.__Global.StringEquals(FSAMLSessionCookieName, key))
											SAMLSession = value;
										else if (SBStrUtils.__Global.StringEquals("Path", key))
											Path = value;
									}

									j++;
								}
								while (!(j > stop2));
						}
						finally
						{
							obj = toks;
							SBUtils.__Global.FreeAndNil(ref obj);
						}
						i++;
					}
					while (!(i > stop1));
			}
			finally
			{
				obj = subtok;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}
		finally
		{
			obj = tok;
			SBUtils.__Global.FreeAndNil(ref obj);
		}
		if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDefault)))
		{
			// The session values are logged only as set or empty, while Path is written out in
			// full.
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessCookies", "Session: "+(string.IsNullOrEmpty(Session) ? "<empty>" : "<set>"));
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessCookies", "SAMLSession: "+(string.IsNullOrEmpty(SAMLSession) ? "<empty>" : "<set>"));
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessCookies", "Path: "+Path);
		}
	}
}

#endregion

#pragma warning restore 1591

#endregion

}
