using System;
using System.IO;
using System.Net;
using SBUtils;
using SBStrUtils;
using SBStringList;
using SBX509;
using SBXMLCore;
using SBHTTPSClient;
using SBXMLSAMLCommon;
using SBXMLSAMLCore;
using SBXMLSAMLBind;
using SBXMLSAMLMetadata;
using SBXMLSAMLProtocol;

namespace SBSAMLIdentityProvider
{
	/// <summary>
	/// Single sign-on, single logout, artifact resolution, attribute queries and the
	/// IdP-initiated links of the identity provider.
	/// </summary>
	public partial class TElSAMLIdentityProvider
	{
		/// <summary>
		/// Sets an error status with its own text in the reply body.
		/// </summary>
		protected internal void SetErrorStatus(int Value, string Message)
		{
			SetResponseStatus(Value);
			if (FCurrentResponse.StatusCode == Value)
			{
				FResponse.SetLength(0);
				byte[] b = SBStrUtils.__Global.StrToUTF8(Message);
				FResponse.Write(b, 0, b.Length);
				FCurrentResponse.ContentType = "text/plain";
			}
		}

		/// <summary>
		/// The binding a SAML message of the current request came in: 8 redirect (query),
		/// 32 artifact (SAMLart in the query or the posted form), 16 POST form, 2 SOAP; 0 for a
		/// request that carries none (e.g. the posted login form).
		/// </summary>
		protected internal short DetectIncomingBinding(bool Response)
		{
			string s;
			TSBSAMLDataType wanted = Response ? TSBSAMLDataType.sdtResponse : TSBSAMLDataType.sdtRequest;
			TSBSAMLDataType t = TSBSAMLDataType.sdtNone;
			if (SBStrUtils.__Global.StringIndexOf(FCurrentRequest.URL, '?') >= 0)
			{
				try
				{
					t = TElSAMLRedirectBinding.Detect(FCurrentRequest.URL, out s);
				}
				catch (Exception)
				{
					// not a redirect-binding query
					t = TSBSAMLDataType.sdtNone;
				}
			}
			if (t == wanted)
				return SBXMLSAMLCore.__Global.csbtRedirect;
			if (!Response && (t == TSBSAMLDataType.sdtArtifact))
				return SBXMLSAMLCore.__Global.csbtArtifact;
			byte[] buf = SBXMLSAMLCore.__Global.StreamToArray(FData);
			FData.Position = 0;
			if ((buf == null) || (buf.Length == 0))
				return 0;
			string body = SBUtils.__Global.StringOfBytes(buf);
			if (!Response && (GetFormValue(body, "SAMLart").Length > 0))
				return SBXMLSAMLCore.__Global.csbtArtifact;
			try
			{
				if (TElSAMLPOSTBinding.Detect(buf, out s) == wanted)
					return SBXMLSAMLCore.__Global.csbtPOST;
			}
			catch (Exception)
			{
				// not a posted SAML form
			}
			try
			{
				if (TElSAMLSOAPBinding.Detect(body, out s) == wanted)
					return SBXMLSAMLCore.__Global.csbtSOAP;
			}
			catch (Exception)
			{
				// not a SOAP message
			}
			return 0;
		}

		/// <summary>
		/// A field of a URL-encoded form body (decoded), empty when absent.
		/// </summary>
		protected internal static string GetFormValue(string Body, string Name)
		{
			TElStringList list = new TElStringList();
			try
			{
				SBXMLSAMLBind.__Global.ParseHTTPParameters(Body, list);
				string v = list.Value(Name);
				if (string.IsNullOrEmpty(v))
					return SBStrUtils.__Global.EmptyString;
				return SBEncoding.__Global.URLDecode(v.Replace('+', ' '), false);
			}
			finally
			{
				object tmp = list;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
		}

		/// <summary>
		/// Reads the SAML message out of the binding it came in and returns its XML; the artifact
		/// binding resolves the artifact at the sending service provider.
		/// </summary>
		protected internal string LoadFromBinding(short Binding, bool Response, out string RelayState)
		{
			RelayState = SBStrUtils.__Global.EmptyString;
			FBindingSigned = false;
			FBindingSignatureVerified = false;
			TSBSAMLBindingMode mode = Response ? TSBSAMLBindingMode.sbmIncomingResponse : TSBSAMLBindingMode.sbmIncomingRequest;
			if (Binding == SBXMLSAMLCore.__Global.csbtArtifact)
			{
				byte[] artifact;
				string body = SBXMLSAMLCore.__Global.StreamToStr(FData);
				string posted = GetFormValue(body, "SAMLart");
				if (posted.Length > 0)
				{
					artifact = SBUtils.__Global.BytesOfString(posted);
					RelayState = GetFormValue(body, "RelayState");
				}
				else
				{
					TElSAMLRedirectBinding rb = new TElSAMLRedirectBinding();
					try
					{
						rb.OnXMLPrepared += FOnBindingXMLPreparedEvent;
						if (FOnBeforeBindingUse != null)
							FOnBeforeBindingUse(this, rb, mode);
						artifact = rb.LoadArtifact(FCurrentRequest.URL);
						RelayState = rb.RelayState;
					}
					finally
					{
						object tmp = rb;
						SBUtils.__Global.FreeAndNil(ref tmp);
					}
				}
				return ResolveArtifact(artifact);
			}
			TElSAMLBinding bnd;
			string input;
			if (Binding == SBXMLSAMLCore.__Global.csbtRedirect)
			{
				bnd = new TElSAMLRedirectBinding();
				input = FCurrentRequest.URL;
			}
			else if (Binding == SBXMLSAMLCore.__Global.csbtPOST)
			{
				bnd = new TElSAMLPOSTBinding();
				(bnd as TElSAMLPOSTBinding).Mode = TSBSAMLPOSTBindingMode.spmServer;
				input = SBXMLSAMLCore.__Global.StreamToStr(FData);
			}
			else if (Binding == SBXMLSAMLCore.__Global.csbtSOAP)
			{
				bnd = new TElSAMLSOAPBinding();
				input = SBXMLSAMLCore.__Global.StreamToStr(FData);
			}
			else
				throw new EElSAMLIDPError(__Global.SWrongBinding);
			try
			{
				bnd.OnXMLPrepared += FOnBindingXMLPreparedEvent;
				if (FOnBeforeBindingUse != null)
					FOnBeforeBindingUse(this, bnd, mode);
				string xml = Response ? bnd.LoadResponse(input) : bnd.LoadRequest(input);
				if (bnd is TElSAMLRedirectBinding)
				{
					RelayState = (bnd as TElSAMLRedirectBinding).RelayState;
					FBindingSigned = !string.IsNullOrEmpty((bnd as TElSAMLRedirectBinding).SignatureAlg);
					FBindingSignatureVerified = FBindingSigned && (bnd as TElSAMLRedirectBinding).VerifySignatures;
				}
				else if (bnd is TElSAMLPOSTBinding)
					RelayState = (bnd as TElSAMLPOSTBinding).RelayState;
				return xml;
			}
			finally
			{
				object tmp = bnd;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
		}

		/// <summary>
		/// A redirect-binding request signed in its query whose signature was not checked while
		/// loading (the SP was not known yet) is loaded again with the SP's key; a wrong
		/// signature raises EElSAMLError. True when the query signature is verified.
		/// </summary>
		protected internal bool VerifyRedirectSignature(TElSAMLServiceProviderInfo SP)
		{
			if (!FBindingSigned)
				return false;
			if (FBindingSignatureVerified)
				return true;
			if ((SP == null) || (SP.SigningCertificate == null))
				return false;
			TElSAMLRedirectBinding rb = new TElSAMLRedirectBinding();
			try
			{
				rb.KeyMaterial = SP.SigningCertificate.KeyMaterial;
				rb.VerifySignatures = true;
				rb.LoadRequest(FCurrentRequest.URL);
			}
			finally
			{
				object tmp = rb;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
			FBindingSignatureVerified = true;
			return true;
		}

		/// <summary>
		/// Resolves an artifact a service provider sent: the provider is found by the artifact's
		/// source ID, an ArtifactResolve goes over SOAP to its artifact resolution service, and
		/// the message carried in the ArtifactResponse is returned.
		/// </summary>
		protected internal string ResolveArtifact(byte[] Artifact)
		{
			TElSAMLServiceProviderInfo sp;
			TElSAMLArtifact art = new TElSAMLArtifact();
			try
			{
				art.LoadFromBuffer(Artifact);
				sp = TElSAMLIdPMessages.FindServiceProviderBySourceID(this, art.SourceID);
			}
			finally
			{
				object tmp = art;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
			if (sp == null)
				throw new EElSAMLIDPError(__Global.SSPNotFound);
			TElSAMLEndpoint ep = sp.FindArtifactResolutionServiceEP(SBXMLSAMLCore.__Global.csbtSOAP);
			if (ep == null)
				throw new EElSAMLIDPError(__Global.SNoEndpointToSendResponse);
			string requestID;
			string reqStr;
			TElSAMLArtifactResolveElement req = new TElSAMLArtifactResolveElement();
			try
			{
				req.Version = "2.0";
				req.ID = SBXMLSAMLCore.__Global.GenerateID();
				requestID = req.ID;
				req.IssueInstant = SBXMLSAMLCore.__Global.CurrentDateTime();
				req.Destination = ep.Location;
				req.Issuer = new TElSAMLIssuerElement();
				req.Issuer.Value = FURL + FMetadataURL;
				req.Artifact = SBUtils.__Global.StringOfBytes(Artifact);
				TElXMLDOMDocument doc = TElSAMLIdPMessages.SaveMessageToDocument(this, req);
				try
				{
					reqStr = TElSAMLIdPMessages.SaveToBinding(this, doc, SBXMLSAMLCore.__Global.csbtSOAP, ep.Location, null, false);
				}
				finally
				{
					object tmp = doc;
					SBUtils.__Global.FreeAndNil(ref tmp);
				}
			}
			finally
			{
				object tmp = req;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
			string respXml;
			TElHTTPSClient http = new TElHTTPSClient();
			try
			{
				MemoryStream mem = new MemoryStream();
				try
				{
					http.OnCertificateValidate += DoCertificateValidate;
					http.OutputStream = mem;
					http.RequestHeaders.Add("SOAPAction: http://www.oasis-open.org/committees/security");
					http.RequestHeaders.Add("Cache-Control: no-cache, no-store");
					http.RequestHeaders.Add("Pragma: no-cache");
					http.RequestParameters.ContentType = "application/soap+xml; charset=utf-8";
					if (FOnBeforeHTTPSClientUse != null)
						FOnBeforeHTTPSClientUse(this, http);
					int code = http.Post(ep.Location, reqStr);
					if (code / 100 != 2)
						throw new EElSAMLIDPError("Artifact resolution failed: " + SBStrUtils.__Global.IntToStr(code));
					mem.Position = 0;
					TElSAMLSOAPBinding bnd = new TElSAMLSOAPBinding();
					try
					{
						bnd.OnXMLPrepared += FOnBindingXMLPreparedEvent;
						if (FOnBeforeBindingUse != null)
							FOnBeforeBindingUse(this, bnd, TSBSAMLBindingMode.sbmIncomingResponse);
						respXml = bnd.LoadResponse(SBXMLSAMLCore.__Global.StreamToStr(mem));
					}
					finally
					{
						object tmp = bnd;
						SBUtils.__Global.FreeAndNil(ref tmp);
					}
				}
				finally
				{
					object tmp = mem;
					SBUtils.__Global.FreeAndNil(ref tmp);
				}
			}
			finally
			{
				object tmp = http;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
			TElXMLDOMDocument rdoc = new TElXMLDOMDocument();
			try
			{
				rdoc.LoadFromStream(new MemoryStream(SBStrUtils.__Global.StrToUTF8(respXml)));
				TElSAMLArtifactResponseElement resp = new TElSAMLArtifactResponseElement();
				try
				{
					if (sp.SigningCertificate != null)
					{
						resp.Handler = new TElSAMLSignatureHandler();
						resp.OwnHandler = true;
						(resp.Handler as TElSAMLSignatureHandler).Certificate = sp.SigningCertificate;
						(resp.Handler as TElSAMLSignatureHandler).ValidateReferences = true;
					}
					resp.LoadFromXML(rdoc.DocumentElement);
					if (!SBStrUtils.__Global.StringEquals(resp.Version, "2.0") ||
						(!string.IsNullOrEmpty(resp.InResponseTo) && !SBStrUtils.__Global.StringEquals(resp.InResponseTo, requestID)) ||
						!SBStrUtils.__Global.StringEquals(resp.Status.StatusCode.Value, TElSAMLIdPMessages.SStatusSuccess) ||
						(resp.Optional == null))
						throw new EElSAMLIDPError("Artifact resolution failed");
					return resp.Optional.OuterXML;
				}
				finally
				{
					object tmp = resp;
					SBUtils.__Global.FreeAndNil(ref tmp);
				}
			}
			finally
			{
				object tmp = rdoc;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
		}

		/// <summary>
		/// Sends a protocol message to an endpoint of the service provider: redirect (302 to the
		/// encoded message), POST (the auto-posting form page) or artifact (the message kept in
		/// ArtifactStorage under a new artifact, 302 with SAMLart).
		/// </summary>
		protected internal void SendMessage(TElSAMLElement Message, short Binding, string Location, string RelayState, bool IsResponse)
		{
			TElXMLDOMDocument doc = TElSAMLIdPMessages.SaveMessageToDocument(this, Message);
			try
			{
				if (Binding == SBXMLSAMLCore.__Global.csbtArtifact)
				{
					if (FArtifactStorage == null)
						throw new EElSAMLIDPError(__Global.SNoArtifactStorage);
					TElSAMLArtifact art = new TElSAMLArtifact();
					try
					{
						art.Initialize(FURL + FMetadataURL);
						art.EndPointIndex = 0;
						byte[] buf = SBUtils.__Global.EmptyArray();
						int n = 0;
						art.SaveToBuffer(ref buf, ref n);
						SBUtils.__Global.SetLength(ref buf, n);
						art.SaveToBuffer(ref buf, ref n);
						FArtifactStorage.Add(art.MessageHandle, SBXMLSAMLCommon.__Global.XMLDocToStr(doc));
						TElSAMLRedirectBinding rb = new TElSAMLRedirectBinding();
						try
						{
							rb.OnXMLPrepared += FOnBindingXMLPreparedEvent;
							rb.URL = Location;
							if (!string.IsNullOrEmpty(RelayState))
								rb.RelayState = RelayState;
							if (FOnBeforeBindingUse != null)
								FOnBeforeBindingUse(this, rb, IsResponse ? TSBSAMLBindingMode.sbmOutgoingResponse : TSBSAMLBindingMode.sbmOutgoingRequest);
							FCurrentResponse.Location = rb.SaveArtifact(buf);
						}
						finally
						{
							object tmp = rb;
							SBUtils.__Global.FreeAndNil(ref tmp);
						}
					}
					finally
					{
						object tmp = art;
						SBUtils.__Global.FreeAndNil(ref tmp);
					}
					SetResponseStatus(302);
				}
				else if (Binding == SBXMLSAMLCore.__Global.csbtRedirect)
				{
					FCurrentResponse.Location = TElSAMLIdPMessages.SaveToBinding(this, doc, Binding, Location, RelayState, IsResponse);
					SetResponseStatus(302);
				}
				else if (Binding == SBXMLSAMLCore.__Global.csbtPOST)
				{
					string page = TElSAMLIdPMessages.SaveToBinding(this, doc, Binding, Location, RelayState, IsResponse);
					byte[] b = SBStrUtils.__Global.StrToUTF8(page);
					FResponse.Write(b, 0, b.Length);
					FCurrentResponse.ContentType = "text/html";
					SetResponseStatus(200);
				}
				else
					throw new EElSAMLIDPError(__Global.SWrongBinding);
			}
			finally
			{
				object tmp = doc;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
		}

		/// <summary>
		/// Writes a SOAP reply (the back-channel answer to a SOAP request).
		/// </summary>
		protected internal void SendSOAPResponse(TElSAMLStatusResponseType Response)
		{
			TElXMLDOMDocument doc = TElSAMLIdPMessages.SaveMessageToDocument(this, Response);
			try
			{
				string s = TElSAMLIdPMessages.SaveToBinding(this, doc, SBXMLSAMLCore.__Global.csbtSOAP, null, null, true);
				byte[] b = SBStrUtils.__Global.StrToUTF8(s);
				FResponse.Write(b, 0, b.Length);
				FCurrentResponse.ContentType = "application/soap+xml; charset=utf-8";
				SetResponseStatus(200);
			}
			finally
			{
				object tmp = doc;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
		}

		protected internal static void FreeResponse(ref TElSAMLStatusResponseType Response)
		{
			object tmp = Response;
			SBUtils.__Global.FreeAndNil(ref tmp);
			Response = null;
		}

		/// <summary>
		/// SingleSignOnService: an AuthnRequest (in any binding SingleSignOnServiceBindings
		/// allows) opens a sign-on for its service provider; a logged-in session is answered at
		/// once (unless ForceAuthn), a passive request without login gets NoPassive, otherwise the
		/// login form is sent. A posted login form is checked with AuthSource.
		/// </summary>
		protected internal void ProcessSingleSignOn()
		{
			short binding = DetectIncomingBinding(false);
			if (binding == 0)
			{
				if ((FCurrentRequest.Method == SBHTTPSCommon.TSBHTTPMethod.hmPost) && (FCurrentSession.Stage == TSBSAMLIDPStage.idpsChallengeSent))
					ProcessCredentials();
				else
					SetErrorStatus(400, __Global.SWrongBinding);
				return;
			}
			if ((binding == SBXMLSAMLCore.__Global.csbtSOAP) || ((FSSOBindings & binding) == 0))
			{
				SetErrorStatus(400, __Global.SWrongBinding);
				return;
			}
			string relayState;
			string xml = LoadFromBinding(binding, false, out relayState);
			TElSAMLServiceProviderInfo sp;
			TElSAMLRequestAbstractType req;
			bool signedByBinding;
			try
			{
				req = TElSAMLIdPMessages.LoadRequest(this, xml, out sp);
			}
			catch (Exception e) when (!(e is SBBaseClasses.EElLicenseError))
			{
				// not a SAML request, or its signature is wrong
				SetResponseStatus(400);
				return;
			}
			try
			{
				signedByBinding = (binding == SBXMLSAMLCore.__Global.csbtRedirect) && VerifyRedirectSignature(sp);
			}
			catch (EElSAMLError)
			{
				FreeRequest(ref req);
				SetResponseStatus(400);
				return;
			}
			if (!(req is TElSAMLAuthnRequestElement))
			{
				FreeRequest(ref req);
				SetResponseStatus(400);
				return;
			}
			if (sp == null)
			{
				FreeRequest(ref req);
				SetErrorStatus(403, __Global.SSPNotFound);
				return;
			}
			TElSAMLAuthnRequestElement areq = req as TElSAMLAuthnRequestElement;
			TElSAMLEndpoint acs = TElSAMLIdPMessages.ChooseAssertionConsumerService(this, sp, areq);
			if (acs == null)
			{
				FreeRequest(ref req);
				SetErrorStatus(400, __Global.SNoEndpointToSendResponse);
				return;
			}
			FreeSessionRequest(FCurrentSession);
			FCurrentSession.Request = req;
			FCurrentSession.RelayState = relayState;
			FCurrentSession.LastSP = sp;
			FCurrentSession.Binding = acs.Binding;
			FCurrentSession.ResponseLocation = acs.Location;
			FCurrentSession.IdPSSO = false;
			FCurrentSession.NameIDPolicyFormat = SBStrUtils.__Global.EmptyString;
			FCurrentSession.AuthnContextClassRef = SBStrUtils.__Global.EmptyString;
			ChangeSessionStage(TSBSAMLIDPStage.idpsAuthnRequestRecv);
			string sub = TElSAMLIdPMessages.CheckRequest(this, req, sp, FURL + FSSO, signedByBinding);
			if (sub.Length > 0)
			{
				SendStatusToSP(TElSAMLIdPMessages.SStatusRequester, sub);
				return;
			}
			TElSAMLIdPMessages.ChooseNameIDFormat(this, FCurrentSession, sp, areq);
			string ctx = TElSAMLIdPMessages.ChooseAuthnContext(this, areq);
			if (string.IsNullOrEmpty(ctx))
			{
				SendStatusToSP(TElSAMLIdPMessages.SStatusResponder, TElSAMLIdPMessages.SStatusNoAuthnContext);
				return;
			}
			FCurrentSession.AuthnContextClassRef = ctx;
			if (FCurrentSession.LoggedIn && !(areq.UseForceAuthn && areq.ForceAuthn))
				SendAuthnResponse();
			else if (areq.UseIsPassive && areq.IsPassive)
				SendStatusToSP(TElSAMLIdPMessages.SStatusResponder, TElSAMLIdPMessages.SStatusNoPassive);
			else
				SendLoginForm();
		}

		/// <summary>
		/// The login form (AuthFormTemplate, %URL% = the SingleSignOnService address).
		/// </summary>
		protected internal void SendLoginForm()
		{
			string page = SBStrUtils.__Global.StringReplace(FAuthFormTemplate, "%URL%", WebUtility.HtmlEncode(FURL + FSSO));
			byte[] b = SBStrUtils.__Global.StrToUTF8(page);
			FResponse.Write(b, 0, b.Length);
			FCurrentResponse.ContentType = "text/html";
			SetResponseStatus(200);
			ChangeSessionStage(TSBSAMLIDPStage.idpsChallengeSent);
		}

		/// <summary>
		/// The posted login form: AuthSource checks login and password; on success the session
		/// is logged in and the Response goes to the service provider, on failure the form comes
		/// again until LoginAttemptsLimit failures, which answer the provider with AuthnFailed.
		/// </summary>
		protected internal void ProcessCredentials()
		{
			if (FAuthSource == null)
				throw new EElSAMLIDPError(__Global.SNoAuthSource);
			string body = SBXMLSAMLCore.__Global.StreamToStr(FData);
			string login = GetFormValue(body, "login");
			string password = GetFormValue(body, "password");
			ChangeSessionStage(TSBSAMLIDPStage.idpsCredentialsRecv);
			if ((login.Length > 0) && FAuthSource.Check(login, password))
			{
				FCurrentSession.Login = login;
				FCurrentSession.LoginAttempts = 0;
				SendAuthnResponse();
				return;
			}
			FCurrentSession.LoginAttempts = FCurrentSession.LoginAttempts + 1;
			if ((FLoginAttemptsLimit > 0) && (FCurrentSession.LoginAttempts >= FLoginAttemptsLimit))
				SendStatusToSP(TElSAMLIdPMessages.SStatusResponder, TElSAMLIdPMessages.SStatusAuthnFailed);
			else
				SendLoginForm();
		}

		/// <summary>
		/// Sends the Response with the assertion for the session's user to the service provider
		/// chosen by the pending AuthnRequest (or IdP-initiated link).
		/// </summary>
		protected internal void SendAuthnResponse()
		{
			TElSAMLAuthnRequestElement areq = FCurrentSession.Request as TElSAMLAuthnRequestElement;
			TElSAMLStatusResponseType resp = TElSAMLIdPMessages.CreateAuthnResponse(this, FCurrentSession, areq, FCurrentSession.LastSP, FCurrentSession.ResponseLocation);
			try
			{
				SendMessage(resp, FCurrentSession.Binding, FCurrentSession.ResponseLocation, FCurrentSession.RelayState, true);
			}
			finally
			{
				FreeResponse(ref resp);
			}
			FreeSessionRequest(FCurrentSession);
			ChangeSessionStage(TSBSAMLIDPStage.idpsResponseSent);
			ChangeSessionStage(TSBSAMLIDPStage.idpsLoggedIn);
		}

		/// <summary>
		/// Answers the pending request with a non-success status at the service provider's
		/// assertion consumer service.
		/// </summary>
		protected internal void SendStatusToSP(string StatusCode, string SubStatusCode)
		{
			TElSAMLStatusResponseType resp = TElSAMLIdPMessages.CreateStatusResponse(this, FCurrentSession.Request, FCurrentSession.ResponseLocation, StatusCode, SubStatusCode);
			try
			{
				SendMessage(resp, FCurrentSession.Binding, FCurrentSession.ResponseLocation, FCurrentSession.RelayState, true);
			}
			finally
			{
				FreeResponse(ref resp);
			}
			FreeSessionRequest(FCurrentSession);
			ChangeSessionStage(TSBSAMLIDPStage.idpsResponseSent);
		}

		/// <summary>
		/// The session (the current one or another in the manager) that issued SessionIndex.
		/// </summary>
		protected internal TElSAMLIDPSession FindSessionByIndex(string SessionIndex)
		{
			if ((FCurrentSession != null) && FCurrentSession.ServiceProviders.ContainsKey(SessionIndex))
				return FCurrentSession;
			TElSAMLIDPSession result = null;
			FSessionMgr.Lock();
			try
			{
				for (int i = 0; i < FSessionMgr.Count; i++)
				{
					TElSAMLIDPSession s = FSessionMgr[i] as TElSAMLIDPSession;
					if ((s != null) && s.ServiceProviders.ContainsKey(SessionIndex))
					{
						result = s;
						break;
					}
				}
			}
			finally
			{
				FSessionMgr.Unlock();
			}
			return result;
		}

		/// <summary>
		/// SingleLogoutService: a LogoutRequest of a known service provider ends the sign-ons
		/// named by its session indexes (without indexes: the current session's); a session
		/// with no service provider left is logged out and destroyed. The LogoutResponse (Success,
		/// or PartialLogout when an index was unknown) goes back over SOAP for a SOAP request,
		/// otherwise to the provider's single logout service with PreferredSingleLogoutResponseBinding.
		/// </summary>
		protected internal void ProcessSingleLogout()
		{
			short binding = DetectIncomingBinding(false);
			if (binding == 0)
			{
				// a LogoutResponse (or nothing SAML): no IdP-initiated logout is pending here
				SetErrorStatus(400, __Global.SWrongBinding);
				return;
			}
			string relayState;
			string xml = LoadFromBinding(binding, false, out relayState);
			TElSAMLServiceProviderInfo sp;
			TElSAMLRequestAbstractType req;
			try
			{
				req = TElSAMLIdPMessages.LoadRequest(this, xml, out sp);
			}
			catch (Exception e) when (!(e is SBBaseClasses.EElLicenseError))
			{
				SetResponseStatus(400);
				return;
			}
			try
			{
				if (!(req is TElSAMLLogoutRequestElement))
				{
					SetResponseStatus(400);
					return;
				}
				if (sp == null)
				{
					SetErrorStatus(403, __Global.SSPNotFound);
					return;
				}
				TElSAMLLogoutRequestElement lreq = req as TElSAMLLogoutRequestElement;
				ChangeSessionStage(TSBSAMLIDPStage.idpsLogoutRequestRecv);
				string code = TElSAMLIdPMessages.SStatusSuccess;
				string sub = TElSAMLIdPMessages.CheckRequest(this, req, sp, FURL + FSLS);
				// the sign-ons to end: (session, index); a null index ends the whole session
				SBLists.ArrayList ends = new SBLists.ArrayList();
				if (sub.Length > 0)
					code = TElSAMLIdPMessages.SStatusRequester;
				else if (lreq.SessionIndexes.Count == 0)
				{
					if (FCurrentSession.LoggedIn)
					{
						ends.Add(FCurrentSession);
						ends.Add(null);
					}
				}
				else
				{
					for (int i = 0; i < lreq.SessionIndexes.Count; i++)
					{
						TElSAMLIDPSession s = FindSessionByIndex(lreq.SessionIndexes[i]);
						if (s == null)
							continue;
						ends.Add(s);
						ends.Add(lreq.SessionIndexes[i]);
					}
					if (ends.Count / 2 < lreq.SessionIndexes.Count)
					{
						code = TElSAMLIdPMessages.SStatusResponder;
						sub = TElSAMLIdPMessages.SStatusPartialLogout;
					}
				}
				TElSAMLEndpoint ep = null;
				if (binding != SBXMLSAMLCore.__Global.csbtSOAP)
				{
					ep = sp.FindSingleLogoutServiceEP(FPreferredSingleLogoutResponseBinding);
					if (ep == null)
						ep = sp.FindSingleLogoutServiceEP(SBXMLSAMLCore.__Global.csbtRedirect);
					if (ep == null)
						ep = sp.FindSingleLogoutServiceEP(SBXMLSAMLCore.__Global.csbtPOST);
					if (ep == null)
					{
						SetErrorStatus(400, __Global.SNoEndpointToSendResponse);
						return;
					}
				}
				TElSAMLStatusResponseType resp = TElSAMLIdPMessages.CreateStatusResponse(this, req, (ep != null) ? ep.Location : null, code, sub);
				try
				{
					if (ep == null)
						SendSOAPResponse(resp);
					else
						SendMessage(resp, ep.Binding, ep.Location, relayState, true);
				}
				finally
				{
					FreeResponse(ref resp);
				}
				ChangeSessionStage(TSBSAMLIDPStage.idpsLogoutResponseSent);
				// ended after the reply is set up, so the current session's removal (with its
				// cookie expired) is not undone by the reply's status
				for (int i = 0; i < ends.Count; i += 2)
					EndSession(ends[i] as TElSAMLIDPSession, ends[i + 1] as string);
			}
			finally
			{
				FreeRequest(ref req);
			}
		}

		/// <summary>
		/// Ends one sign-on (SessionIndex) of a session, or all of them (null); a session without
		/// service providers left is logged out (OnLogout) and removed.
		/// </summary>
		protected internal void EndSession(TElSAMLIDPSession Session, string SessionIndex)
		{
			if (SessionIndex != null)
				Session.RemoveServiceProvider(SessionIndex);
			if ((SessionIndex != null) && (Session.ServiceProviders.Count > 0))
				return;
			if (FOnLogout != null)
				FOnLogout(this, Session, FCurrentResponse);
			if (Session == FCurrentSession)
			{
				FDestroySession = true;
				return;
			}
			TElSAMLSession removed = FSessionMgr.Remove(Session.Session);
			if (removed != null)
			{
				if (FOnSessionDestroy != null)
					FOnSessionDestroy(this, removed);
				FreeSessionRequest(removed);
				object tmp = removed;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
		}

		/// <summary>
		/// ArtifactResolutionService: a SOAP ArtifactResolve of a known service provider for an
		/// artifact this IdP issued is answered with the message kept under it.
		/// </summary>
		protected internal void ProcessArtifactResolve()
		{
			if (FArtifactStorage == null)
				throw new EElSAMLIDPError(__Global.SNoArtifactStorage);
			if (DetectIncomingBinding(false) != SBXMLSAMLCore.__Global.csbtSOAP)
			{
				SetErrorStatus(400, __Global.SWrongBinding);
				return;
			}
			string relayState;
			TElSAMLServiceProviderInfo sp;
			TElSAMLRequestAbstractType req;
			try
			{
				req = TElSAMLIdPMessages.LoadRequest(this, LoadFromBinding(SBXMLSAMLCore.__Global.csbtSOAP, false, out relayState), out sp);
			}
			catch (Exception e) when (!(e is SBBaseClasses.EElLicenseError))
			{
				SetResponseStatus(400);
				return;
			}
			try
			{
				if (!(req is TElSAMLArtifactResolveElement))
				{
					SetResponseStatus(400);
					return;
				}
				ChangeSessionStage(TSBSAMLIDPStage.idpsArtifactResolveRecv);
				string code = TElSAMLIdPMessages.SStatusSuccess;
				string sub = TElSAMLIdPMessages.CheckRequest(this, req, sp, FURL + FARS);
				FArtifact = SBStrUtils.__Global.EmptyString;
				if (sub.Length > 0)
					code = TElSAMLIdPMessages.SStatusRequester;
				else
				{
					TElSAMLArtifact art = new TElSAMLArtifact();
					try
					{
						art.LoadFromBuffer(SBUtils.__Global.BytesOfString((req as TElSAMLArtifactResolveElement).Artifact));
						if (SBUtils.__Global.CompareContent(art.SourceID, SBXMLSAMLCommon.__Global.CalculateSourceID(FURL + FMetadataURL)))
							FArtifact = FArtifactStorage.Get(art.MessageHandle);
					}
					finally
					{
						object tmp = art;
						SBUtils.__Global.FreeAndNil(ref tmp);
					}
					if (string.IsNullOrEmpty(FArtifact))
					{
						code = TElSAMLIdPMessages.SStatusRequester;
						sub = TElSAMLIdPMessages.SStatusUnknownPrincipal;
					}
				}
				TElSAMLStatusResponseType resp = TElSAMLIdPMessages.CreateStatusResponse(this, req, null, code, sub);
				try
				{
					if ((resp is TElSAMLArtifactResponseElement) && !string.IsNullOrEmpty(FArtifact))
					{
						TElXMLDOMDocument doc = new TElXMLDOMDocument();
						try
						{
							// the kept message is parsed into the reply's document as its content
							(resp as TElSAMLArtifactResponseElement).Optional = SBXMLUtils.__Global.ParseElementFromXMLString(FArtifact, doc);
							if (FOnResponsePrepared != null)
								FOnResponsePrepared(this, resp);
							doc.AppendChild(resp.SaveToXML(doc));
							string s = TElSAMLIdPMessages.SaveToBinding(this, doc, SBXMLSAMLCore.__Global.csbtSOAP, null, null, true);
							byte[] b = SBStrUtils.__Global.StrToUTF8(s);
							FResponse.Write(b, 0, b.Length);
							FCurrentResponse.ContentType = "application/soap+xml; charset=utf-8";
							SetResponseStatus(200);
						}
						finally
						{
							object tmp = doc;
							SBUtils.__Global.FreeAndNil(ref tmp);
						}
					}
					else
						SendSOAPResponse(resp);
				}
				finally
				{
					FreeResponse(ref resp);
				}
				ChangeSessionStage(TSBSAMLIDPStage.idpsArtifactResponseSent);
			}
			finally
			{
				FreeRequest(ref req);
			}
		}

		/// <summary>
		/// AttributeQueryService: a SOAP AttributeQuery of a known service provider about a
		/// subject the IdP signed on (its NameID) is answered with an assertion holding an
		/// AttributeStatement of the requested attributes the auth source knows for that user.
		/// </summary>
		protected internal void ProcessAttributeQuery()
		{
			if (FAuthSource == null)
				throw new EElSAMLIDPError(__Global.SNoAuthSource);
			if (DetectIncomingBinding(false) != SBXMLSAMLCore.__Global.csbtSOAP)
			{
				SetErrorStatus(400, __Global.SWrongBinding);
				return;
			}
			string relayState;
			TElSAMLServiceProviderInfo sp;
			TElSAMLRequestAbstractType req;
			try
			{
				req = TElSAMLIdPMessages.LoadRequest(this, LoadFromBinding(SBXMLSAMLCore.__Global.csbtSOAP, false, out relayState), out sp);
			}
			catch (Exception e) when (!(e is SBBaseClasses.EElLicenseError))
			{
				SetResponseStatus(400);
				return;
			}
			try
			{
				if (!(req is TElSAMLAttributeQueryElement))
				{
					SetResponseStatus(400);
					return;
				}
				ChangeSessionStage(TSBSAMLIDPStage.idpsAttributeQueryRecv);
				TElSAMLAttributeQueryElement q = req as TElSAMLAttributeQueryElement;
				string sub = TElSAMLIdPMessages.CheckRequest(this, req, sp, FURL + FAQS);
				TElSAMLIDPSession owner = null;
				if ((sub.Length == 0) && (q.Subject != null) && (q.Subject.ID is TElSAMLNameIDElement))
					owner = FindSessionByNameID((q.Subject.ID as TElSAMLNameIDElement).Value);
				TElSAMLStatusResponseType resp;
				if (sub.Length > 0)
					resp = TElSAMLIdPMessages.CreateStatusResponse(this, req, null, TElSAMLIdPMessages.SStatusRequester, sub);
				else if (owner == null)
					resp = TElSAMLIdPMessages.CreateStatusResponse(this, req, null, TElSAMLIdPMessages.SStatusRequester, TElSAMLIdPMessages.SStatusUnknownPrincipal);
				else
					resp = CreateAttributeResponse(q, sp, owner);
				try
				{
					SendSOAPResponse(resp);
				}
				finally
				{
					FreeResponse(ref resp);
				}
				ChangeSessionStage(TSBSAMLIDPStage.idpsAttributeResponseSent);
			}
			finally
			{
				FreeRequest(ref req);
			}
		}

		protected internal TElSAMLIDPSession FindSessionByNameID(string Value)
		{
			TElSAMLIDPSession result = null;
			FSessionMgr.Lock();
			try
			{
				for (int i = 0; i < FSessionMgr.Count; i++)
				{
					TElSAMLIDPSession s = FSessionMgr[i] as TElSAMLIDPSession;
					if ((s != null) && s.LoggedIn && (s.NameID is TElSAMLNameIDElement) &&
						SBStrUtils.__Global.StringEquals((s.NameID as TElSAMLNameIDElement).Value, Value))
					{
						result = s;
						break;
					}
				}
			}
			finally
			{
				FSessionMgr.Unlock();
			}
			return result;
		}

		protected internal TElSAMLStatusResponseType CreateAttributeResponse(TElSAMLAttributeQueryElement Query, TElSAMLServiceProviderInfo SP, TElSAMLIDPSession Owner)
		{
			TElSAMLResponseElement resp = TElSAMLIdPMessages.CreateStatusResponse(this, Query, null, TElSAMLIdPMessages.SStatusSuccess, SBStrUtils.__Global.EmptyString) as TElSAMLResponseElement;
			DateTime now = SBXMLSAMLCore.__Global.CurrentDateTime();
			TElSAMLAssertionElement assertion = new TElSAMLAssertionElement();
			resp.AddAssertion(assertion);
			assertion.ID = SBXMLSAMLCore.__Global.GenerateID();
			assertion.IssueInstant = now;
			assertion.Issuer = new TElSAMLIssuerElement();
			assertion.Issuer.Value = FURL + FMetadataURL;
			assertion.Subject = new TElSAMLSubjectElement();
			TElSAMLNameIDElement nameID = new TElSAMLNameIDElement();
			nameID.Assign(Owner.NameID);
			assertion.Subject.ID = nameID;
			assertion.Conditions = new TElSAMLConditionsElement();
			assertion.Conditions.NotBefore = SBUtils.__Global.DateTimeAddMillis(now, FNotBeforeTimeout);
			assertion.Conditions.NotOnOrAfter = SBUtils.__Global.DateTimeAddMillis(now, FAssertionsTTL);
			TElSAMLAudienceRestrictionElement audience = new TElSAMLAudienceRestrictionElement();
			audience[audience.AddAudience()].Value = SP.EntityID;
			assertion.Conditions.AddCondition(audience);
			TElSAMLAttributeStatementElement stmt = new TElSAMLAttributeStatementElement();
			for (int i = 0; i < Query.AttributeCount; i++)
			{
				TElSAMLAttributeElement found = FAuthSource.GetAttribute(Owner.Login, Owner.NameIDPolicyFormat, Query[i]);
				if (found != null)
				{
					TElSAMLAttributeElement copy = new TElSAMLAttributeElement();
					copy.Name = found.Name;
					copy.NameFormat = found.NameFormat;
					copy.FriendlyName = found.FriendlyName;
					for (int j = 0; j < found.ValueCount; j++)
					{
						TElSAMLAttributeValue v = copy[copy.AddValue()];
						v.Value = found[j].Value;
						v.ContentType = found[j].ContentType;
					}
					stmt.AddAttribute(copy);
				}
			}
			assertion.AddStatement(stmt);
			if (FSignAssertions)
			{
				TElSAMLSignatureHandler handler = new TElSAMLSignatureHandler();
				handler.Certificate = FSigningCertificate;
				handler.CertStorage = FCertStorage;
				assertion.Handler = handler;
				assertion.OwnHandler = true;
				assertion.Signed = true;
			}
			return resp;
		}

		protected internal TElSAMLIdPSSOLink FindIdPSSOLink(string Path)
		{
			for (int i = 0; i < FIdPSSOLinks.Count; i++)
			{
				TElSAMLIdPSSOLink link = FIdPSSOLinks[i] as TElSAMLIdPSSOLink;
				if ((link != null) && SBStrUtils.__Global.StringEquals(__Global.URLExtractPath(link.URL), Path))
					return link;
			}
			return null;
		}

		/// <summary>
		/// An IdP-initiated sign-on link: the service provider at the link's SPIndex gets an
		/// unsolicited Response with the link's RelayState, after the login form when the session
		/// is not logged in yet.
		/// </summary>
		protected internal void ProcessIdPSSOLink(TElSAMLIdPSSOLink Link)
		{
			TElSAMLServiceProviderInfo sp = GetServiceProvider(Link.SPIndex);
			if (sp == null)
			{
				SetErrorStatus(404, __Global.SSPNotFound);
				return;
			}
			TElSAMLEndpoint acs = TElSAMLIdPMessages.ChooseAssertionConsumerService(this, sp, null);
			if (acs == null)
			{
				SetErrorStatus(400, __Global.SNoEndpointToSendResponse);
				return;
			}
			FreeSessionRequest(FCurrentSession);
			FCurrentSession.IdPSSO = true;
			FCurrentSession.LastSP = sp;
			FCurrentSession.Binding = acs.Binding;
			FCurrentSession.ResponseLocation = acs.Location;
			FCurrentSession.RelayState = Link.RelayState;
			FCurrentSession.NameIDPolicyFormat = SBStrUtils.__Global.EmptyString;
			FCurrentSession.AuthnContextClassRef = SBStrUtils.__Global.EmptyString;
			ChangeSessionStage(TSBSAMLIDPStage.idpsIdPSSORecv);
			TElSAMLIdPMessages.ChooseNameIDFormat(this, FCurrentSession, sp, null);
			FCurrentSession.AuthnContextClassRef = TElSAMLIdPMessages.ChooseAuthnContext(this, null);
			if (FCurrentSession.LoggedIn)
				SendAuthnResponse();
			else
				SendLoginForm();
		}
	}
}
