using System;
using System.IO;
using SBUtils;
using SBStrUtils;
using SBStringList;
using SBX509;
using SBXMLCore;
using SBXMLSAMLCommon;
using SBXMLSAMLCore;
using SBXMLSAMLBind;
using SBXMLSAMLMetadata;
using SBXMLSAMLProtocol;

namespace SBSAMLIdentityProvider
{
	/// <summary>
	/// The message layer of TElSAMLIdentityProvider: reading a protocol request the service
	/// provider sent (its signature checked with that provider's signing certificate), checking
	/// it, choosing the assertion consumer service, building the Response with its Assertion and
	/// the status replies, and putting a message into a binding. It works on the library's SAML
	/// core, protocol and binding classes; signing and encryption go through the XML signer and
	/// encryptor (and their licence checks).
	/// </summary>
	public static class TElSAMLIdPMessages
	{
		public const string SStatusSuccess = "urn:oasis:names:tc:SAML:2.0:status:Success";
		public const string SStatusRequester = "urn:oasis:names:tc:SAML:2.0:status:Requester";
		public const string SStatusResponder = "urn:oasis:names:tc:SAML:2.0:status:Responder";
		public const string SStatusVersionMismatch = "urn:oasis:names:tc:SAML:2.0:status:VersionMismatch";
		public const string SStatusRequestDenied = "urn:oasis:names:tc:SAML:2.0:status:RequestDenied";
		public const string SStatusAuthnFailed = "urn:oasis:names:tc:SAML:2.0:status:AuthnFailed";
		public const string SStatusNoPassive = "urn:oasis:names:tc:SAML:2.0:status:NoPassive";
		public const string SStatusNoAuthnContext = "urn:oasis:names:tc:SAML:2.0:status:NoAuthnContext";
		public const string SStatusInvalidNameIDPolicy = "urn:oasis:names:tc:SAML:2.0:status:InvalidNameIDPolicy";
		public const string SStatusUnknownPrincipal = "urn:oasis:names:tc:SAML:2.0:status:UnknownPrincipal";
		public const string SStatusPartialLogout = "urn:oasis:names:tc:SAML:2.0:status:PartialLogout";
		public const string SHolderOfKey = "urn:oasis:names:tc:SAML:2.0:cm:holder-of-key";
		public const string SNameIDTransient = "urn:oasis:names:tc:SAML:2.0:nameid-format:transient";
		public const string SNameIDUnspecified = "urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified";
		public const string SAuthnContextPasswordProtectedTransport = "urn:oasis:names:tc:SAML:2.0:ac:classes:PasswordProtectedTransport";
		public const string SAuthnContextPassword = "urn:oasis:names:tc:SAML:2.0:ac:classes:Password";

		/// <summary>
		/// The known service provider whose entity ID (or, failing that, SP name qualifier)
		/// equals Issuer; null when none is.
		/// </summary>
		public static TElSAMLServiceProviderInfo FindServiceProvider(TElSAMLIdentityProvider IdP, string Issuer)
		{
			if (string.IsNullOrEmpty(Issuer))
				return null;
			for (int i = 0; i < IdP.FSPList.Count; i++)
			{
				TElSAMLServiceProviderInfo sp = IdP.FSPList[i] as TElSAMLServiceProviderInfo;
				if ((sp != null) && (SBStrUtils.__Global.StringEquals(sp.EntityID, Issuer) || SBStrUtils.__Global.StringEquals(sp.GetUniqueID(), Issuer)))
					return sp;
			}
			return null;
		}

		/// <summary>
		/// The known service provider whose artifact source ID equals SourceID (SHA-1 of its
		/// entity ID unless set), null when none is.
		/// </summary>
		public static TElSAMLServiceProviderInfo FindServiceProviderBySourceID(TElSAMLIdentityProvider IdP, byte[] SourceID)
		{
			for (int i = 0; i < IdP.FSPList.Count; i++)
			{
				TElSAMLServiceProviderInfo sp = IdP.FSPList[i] as TElSAMLServiceProviderInfo;
				if ((sp != null) && SBUtils.__Global.CompareContent(sp.SourceID, SourceID))
					return sp;
			}
			return null;
		}

		/// <summary>
		/// Parses a protocol request (the XML a binding delivered). The issuer is looked up among
		/// the known service providers (SP is null when unknown) and a signature on the request
		/// is checked against that provider's signing certificate. The returned request holds its
		/// DOM document in Tag and its handler; free both with the request. Raises EElSAMLError
		/// for XML that is not a SAML request.
		/// </summary>
		public static TElSAMLRequestAbstractType LoadRequest(TElSAMLIdentityProvider IdP, string XML, out TElSAMLServiceProviderInfo SP)
		{
			SP = null;
			TElXMLDOMDocument doc = new TElXMLDOMDocument();
			TElSAMLRequestAbstractType result = null;
			try
			{
				MemoryStream strm = new MemoryStream();
				try
				{
					byte[] buf = SBStrUtils.__Global.StrToUTF8(XML);
					strm.Write(buf, 0, (buf != null) ? buf.Length : 0);
					strm.Position = 0;
					doc.LoadFromStream(strm);
				}
				finally
				{
					object tmp = strm;
					SBUtils.__Global.FreeAndNil(ref tmp);
				}
				if (doc.DocumentElement == null)
					throw new EElSAMLError("Wrong SAML message");
				result = TElSAMLRequestAbstractType.GetInstance(doc);
				if (result == null)
					throw new EElSAMLError("Wrong SAML message: " + doc.DocumentElement.LocalName);
				TElXMLDOMElement issuerEl = SBXMLSAMLCore.__Global.SamlFindChildElement(doc.DocumentElement, "Issuer", "urn:oasis:names:tc:SAML:2.0:assertion");
				if (issuerEl != null)
					SP = FindServiceProvider(IdP, issuerEl.TextContent);
				TElSAMLSignatureHandler handler = new TElSAMLSignatureHandler();
				if ((SP != null) && (SP.SigningCertificate != null))
					handler.Certificate = SP.SigningCertificate;
				handler.ValidateReferences = true;
				result.Handler = handler;
				result.Tag = doc;
				result.LoadFromXML(doc.DocumentElement);
			}
			catch (Exception)
			{
				if (result != null)
					TElSAMLIdentityProvider.FreeRequest(ref result);
				else
				{
					object tmp = doc;
					SBUtils.__Global.FreeAndNil(ref tmp);
				}
				throw;
			}
			return result;
		}

		/// <summary>
		/// Checks a loaded request as the service provider checks the messages it gets: version
		/// 2.0, IssueInstant within MaxIssueInstantTimeDiff seconds, Destination (when present)
		/// equal to Destination, a known issuer, and a signature when the IdP wants signed
		/// AuthnRequests. Returns the status sub-code to answer with, or an empty string.
		/// </summary>
		public static string CheckRequest(TElSAMLIdentityProvider IdP, TElSAMLRequestAbstractType Request, TElSAMLServiceProviderInfo SP, string Destination)
		{
			return CheckRequest(IdP, Request, SP, Destination, false);
		}

		/// <summary>
		/// SignedByBinding: the request came signed in the binding itself (the redirect binding's
		/// SigAlg/Signature query, verified with the SP's key).
		/// </summary>
		public static string CheckRequest(TElSAMLIdentityProvider IdP, TElSAMLRequestAbstractType Request, TElSAMLServiceProviderInfo SP, string Destination, bool SignedByBinding)
		{
			if (!SBStrUtils.__Global.StringEquals(Request.Version, "2.0"))
				return SStatusVersionMismatch;
			long diff = SBUtils.__Global.DateTimeToUnixTime(Request.IssueInstant) - SBUtils.__Global.DateTimeToUnixTime(SBXMLSAMLCore.__Global.CurrentDateTime());
			if (Math.Abs(diff) > IdP.FMaxIssueInstantTimeDiff)
				return SStatusRequestDenied;
			if (!string.IsNullOrEmpty(Request.Destination) && !SBStrUtils.__Global.StringEquals(Request.Destination, Destination))
				return SStatusRequestDenied;
			if (SP == null)
				return SStatusRequestDenied;
			if (IdP.FWantAuthnRequestsSigned && (Request is TElSAMLAuthnRequestElement) && !Request.Signed && !SignedByBinding)
				return SStatusRequestDenied;
			bool accept = true;
			if (IdP.FOnRequestReceived != null)
				IdP.FOnRequestReceived(IdP, Request, ref accept);
			if (!accept)
				return SStatusRequestDenied;
			return SBStrUtils.__Global.EmptyString;
		}

		/// <summary>
		/// The assertion consumer service the Response goes to: the one the request names by
		/// index, else by URL (with the requested protocol binding when given), else the first
		/// with the requested protocol binding, else the SP's default, else the one with the IdP's
		/// preferred response binding, else the first. Null when the SP has none that fits.
		/// </summary>
		public static TElSAMLEndpoint ChooseAssertionConsumerService(TElSAMLIdentityProvider IdP, TElSAMLServiceProviderInfo SP, TElSAMLAuthnRequestElement Request)
		{
			TElSAMLEndpoint ep = null;
			if ((Request != null) && (Request.AssertionConsumerServiceIndex >= 0) && string.IsNullOrEmpty(Request.AssertionConsumerServiceURL))
				ep = SP.FindAssertionConsumerServiceEP(Request.AssertionConsumerServiceIndex);
			if ((ep == null) && (Request != null) && !string.IsNullOrEmpty(Request.AssertionConsumerServiceURL))
			{
				short binding = string.IsNullOrEmpty(Request.ProtocolBinding) ? (short)0 : TElSAMLBinding.StrToBinding(Request.ProtocolBinding);
				SBLists.ArrayList list = SP.FindAssertionConsumerServiceEP(Request.AssertionConsumerServiceURL);
				try
				{
					for (int i = 0; i < list.Count; i++)
					{
						TElSAMLEndpoint e = list[i] as TElSAMLEndpoint;
						if ((binding == 0) || (e.Binding == binding))
						{
							ep = e;
							break;
						}
					}
				}
				finally
				{
					object tmp = list;
					SBUtils.__Global.FreeAndNil(ref tmp);
				}
				// a URL the SP's metadata does not list is not used
				if (ep == null)
					return null;
			}
			if ((ep == null) && (Request != null) && !string.IsNullOrEmpty(Request.ProtocolBinding))
				ep = SP.FindAssertionConsumerServiceEP(TElSAMLBinding.StrToBinding(Request.ProtocolBinding));
			if (ep == null)
				ep = SP.FindDefaultAssertionConsumerServiceEP();
			if (ep == null)
				ep = SP.FindAssertionConsumerServiceEP(IdP.FPreferredSingleSignOnResponseBinding);
			if ((ep == null) && (SP.AssertionConsumerServiceCount > 0))
				ep = SP[0];
			return ep;
		}

		/// <summary>
		/// The NameID format of the assertion: the requested one (NameIDPolicy), else the SP's
		/// first listed format, else DefaultNameIDPolicyFormat; OnChooseNameIDPolicyFormat may
		/// change it. Kept in the session.
		/// </summary>
		public static string ChooseNameIDFormat(TElSAMLIdentityProvider IdP, TElSAMLIDPSession Session, TElSAMLServiceProviderInfo SP, TElSAMLAuthnRequestElement Request)
		{
			string format = SBStrUtils.__Global.EmptyString;
			if ((Request != null) && (Request.NameIDPolicy != null))
				format = Request.NameIDPolicy.Format;
			if (string.IsNullOrEmpty(format) && (SP != null))
				format = SP.ChooseNameIDFormat();
			if (string.IsNullOrEmpty(format))
				format = IdP.FDefaultNameIDPolicyFormat;
			if (IdP.FOnChooseNameIDPolicyFormat != null)
				IdP.FOnChooseNameIDPolicyFormat(IdP, Session, ref format);
			Session.NameIDPolicyFormat = format;
			return format;
		}

		/// <summary>
		/// The authentication context class of the statement: with a RequestedAuthnContext the
		/// first requested class the IdP supports (none: empty, answered NoAuthnContext); without
		/// one PasswordProtectedTransport over TLS, Password otherwise, or for a passive request
		/// DefaultPassiveAuthnContextClassRef. OnChooseAuthnContext may change it.
		/// </summary>
		public static string ChooseAuthnContext(TElSAMLIdentityProvider IdP, TElSAMLAuthnRequestElement Request)
		{
			string result = SBStrUtils.__Global.EmptyString;
			if ((Request != null) && (Request.RequestedAuthnContext != null) && (Request.RequestedAuthnContext.List.Count > 0))
			{
				for (int i = 0; i < Request.RequestedAuthnContext.List.Count; i++)
				{
					string c = Request.RequestedAuthnContext.List[i];
					if ((IdP.FSupportedAuthnContextClasses.Count == 0) || (IdP.FSupportedAuthnContextClasses.IndexOf(c) >= 0))
					{
						result = c;
						break;
					}
				}
			}
			else if ((Request != null) && Request.IsPassive)
				result = IdP.FDefaultPassiveAuthnContextClassRef;
			else if (IdP.FHTTPSServer.SSLMode)
				result = SAuthnContextPasswordProtectedTransport;
			else
				result = SAuthnContextPassword;
			if (IdP.FOnChooseAuthnContext != null)
				IdP.FOnChooseAuthnContext(IdP, Request, ref result);
			return result;
		}

		/// <summary>
		/// The NameID value for the user and format: a fresh random value for transient IDs;
		/// otherwise the auth source's identifier of that format for the login, which is created
		/// (a random persistent value) when the source has none yet, or the login itself for
		/// formats the source does not keep.
		/// </summary>
		public static string GetNameIDValue(TElSAMLIdentityProvider IdP, string Login, string Format)
		{
			if (string.IsNullOrEmpty(Format) || SBStrUtils.__Global.StringEquals(Format, SNameIDTransient))
				return "_" + SBXMLSAMLCore.__Global.GenerateID();
			if (IdP.FAuthSource == null)
				return Login;
			string[] types = null;
			try
			{
				types = IdP.FAuthSource.GetSupportedIdentifierTypes();
			}
			catch (EElSAMLError)
			{
				types = null;
			}
			bool supported = false;
			if (types != null)
				for (int i = 0; i < types.Length; i++)
					if (SBStrUtils.__Global.StringEquals(types[i], Format))
						supported = true;
			if (!supported)
				return Login;
			string v = IdP.FAuthSource.GetIdentifier(Login, Format);
			if (string.IsNullOrEmpty(v))
			{
				v = "_" + SBXMLSAMLCore.__Global.GenerateID();
				IdP.FAuthSource.SetIdentifier(Login, Format, v);
			}
			return v;
		}

		/// <summary>
		/// Builds the status reply to Request of the request's reply type (Response,
		/// LogoutResponse, ArtifactResponse ...): version 2.0, new ID, InResponseTo, Destination,
		/// the IdP as issuer, and the status code with its sub-code. Signed when SignResponse is set.
		/// </summary>
		public static TElSAMLStatusResponseType CreateStatusResponse(TElSAMLIdentityProvider IdP, TElSAMLRequestAbstractType Request, string Destination, string StatusCode, string SubStatusCode)
		{
			TElSAMLStatusResponseType resp;
			if (Request != null)
				resp = TElSAMLStatusResponseType.CreateByRequest(Request);
			else
				resp = new TElSAMLResponseElement();
			resp.Version = "2.0";
			resp.ID = SBXMLSAMLCore.__Global.GenerateID();
			if (Request != null)
				resp.InResponseTo = Request.ID;
			resp.IssueInstant = SBXMLSAMLCore.__Global.CurrentDateTime();
			if (!string.IsNullOrEmpty(Destination))
				resp.Destination = Destination;
			resp.Issuer = new TElSAMLIssuerElement();
			resp.Issuer.Value = IdP.FURL + IdP.FMetadataURL;
			resp.Status = new TElSAMLStatusElement();
			resp.Status.StatusCode = new TElSAMLStatusCodeElement();
			resp.Status.StatusCode.Value = StatusCode;
			resp.Status.StatusCode.SubValue = SubStatusCode;
			if (IdP.FSignResponse)
			{
				TElSAMLSignatureHandler handler = new TElSAMLSignatureHandler();
				handler.Certificate = IdP.FSigningCertificate;
				handler.CertStorage = IdP.FCertStorage;
				resp.Handler = handler;
				resp.OwnHandler = true;
				resp.Signed = true;
			}
			return resp;
		}

		/// <summary>
		/// Builds the successful Response to an AuthnRequest (Request is null for an unsolicited,
		/// IdP-initiated response) for the session's logged-in user: one Assertion with the IdP as
		/// issuer, the Subject (NameID of the chosen format, NameQualifier = the IdP,
		/// SPNameQualifier = the SP; a subject confirmation of SubjectConfirmationMethod with
		/// recipient, InResponseTo and NotOnOrAfter), Conditions (NotBefore = now +
		/// NotBeforeTimeout, NotOnOrAfter = now + AssertionsTTL, the SP as audience, OneTimeUse when
		/// AssertionsOneTimeUse), and an AuthnStatement with a new session index (kept in the
		/// session for the SP) and the chosen context class. The assertion is signed with
		/// SignAssertions and encrypted for the SP's encryption certificate with EncryptAssertions;
		/// the response is signed with SignResponse.
		/// </summary>
		public static TElSAMLResponseElement CreateAuthnResponse(TElSAMLIdentityProvider IdP, TElSAMLIDPSession Session, TElSAMLAuthnRequestElement Request, TElSAMLServiceProviderInfo SP, string Destination)
		{
			if (IdP.FEncryptAssertions && (SP.EncryptionCertificate == null))
				throw new EElSAMLIDPError("No encryption certificate of the service provider to encrypt the assertion with");
			DateTime now = SBXMLSAMLCore.__Global.CurrentDateTime();
			TElSAMLResponseElement resp = CreateStatusResponse(IdP, Request, Destination, SStatusSuccess, SBStrUtils.__Global.EmptyString) as TElSAMLResponseElement;
			if (resp == null)
				throw new EElSAMLIDPError(__Global.SInternalError);
			try
			{
				string issuer = IdP.FURL + IdP.FMetadataURL;
				string format = Session.NameIDPolicyFormat;
				if (string.IsNullOrEmpty(format))
					format = ChooseNameIDFormat(IdP, Session, SP, Request);
				TElSAMLAssertionElement assertion = new TElSAMLAssertionElement();
				assertion.ID = SBXMLSAMLCore.__Global.GenerateID();
				assertion.IssueInstant = now;
				assertion.Issuer = new TElSAMLIssuerElement();
				assertion.Issuer.Value = issuer;

				TElSAMLNameIDElement nameID = new TElSAMLNameIDElement();
				nameID.Format = format;
				nameID.Value = GetNameIDValue(IdP, Session.Login, format);
				nameID.NameQualifier = issuer;
				nameID.SPNameQualifier = string.IsNullOrEmpty(SP.SPNameQualifier) ? SP.EntityID : SP.SPNameQualifier;
				if (Session.NameID == null)
				{
					TElSAMLNameIDElement kept = new TElSAMLNameIDElement();
					kept.Assign(nameID);
					Session.NameID = kept;
				}
				assertion.Subject = new TElSAMLSubjectElement();
				assertion.Subject.ID = nameID;
				TElSAMLSubjectConfirmationElement conf = assertion.Subject[assertion.Subject.AddSubjectConfirmation()];
				conf._Method = IdP.FSubjectConfirmationMethod;
				conf.SubjectConfirmationData = new TElSAMLSubjectConfirmationDataElement();
				conf.SubjectConfirmationData.Recipient = Destination;
				// no NotBefore in Web SSO confirmation data (the element's default date is not
				// its "unset" value and would be written as NotBefore="")
				conf.SubjectConfirmationData.NotBefore = SBUtils.__Global.EmptyDateTime();
				conf.SubjectConfirmationData.NotOnOrAfter = SBUtils.__Global.DateTimeAddMillis(now, IdP.FAssertionsTTL);
				if (Request != null)
					conf.SubjectConfirmationData.InResponseTo = Request.ID;
				// holder-of-key: the key the subject proves is named by its certificate (the
				// user's TLS client certificate, else ConfirmationCertificate)
				TElX509Certificate hok = (Session.Certificate != null) ? Session.Certificate : IdP.FConfirmationCertificate;
				if (SBStrUtils.__Global.StringEquals(IdP.FSubjectConfirmationMethod, SHolderOfKey) && (hok != null))
				{
					conf.SubjectConfirmationData.AType = "saml:KeyInfoConfirmationDataType";
					conf.SubjectConfirmationData.AddArbitraryElement(new TElSAMLIdPKeyInfoElement(hok));
				}

				assertion.Conditions = new TElSAMLConditionsElement();
				assertion.Conditions.NotBefore = SBUtils.__Global.DateTimeAddMillis(now, IdP.FNotBeforeTimeout);
				assertion.Conditions.NotOnOrAfter = SBUtils.__Global.DateTimeAddMillis(now, IdP.FAssertionsTTL);
				TElSAMLAudienceRestrictionElement audience = new TElSAMLAudienceRestrictionElement();
				audience[audience.AddAudience()].Value = SP.EntityID;
				assertion.Conditions.AddCondition(audience);
				if (IdP.FAssertionsOneTimeUse)
					assertion.Conditions.AddCondition(new TElSAMLOneTimeUseElement());

				TElSAMLAuthnStatementElement authn = new TElSAMLAuthnStatementElement();
				authn.AuthnInstant = now;
				Session.LastSP = SP;
				string sessionIndex = "_" + SBXMLSAMLCore.__Global.GenerateID();
				Session.SessionIndex = sessionIndex;
				Session.AddServiceProvider(sessionIndex, SP);
				authn.SessionIndex = sessionIndex;
				authn.SessionNotOnOrAfter = Session.Expires;
				authn.AuthnContext = new TElSAMLAuthnContextElement();
				authn.AuthnContext.Choice = TSBSAMLAuthnContextChoice.sacV1;
				authn.AuthnContext.AuthnContextClassRef = string.IsNullOrEmpty(Session.AuthnContextClassRef) ? ChooseAuthnContext(IdP, Request) : Session.AuthnContextClassRef;
				assertion.AddStatement(authn);

				if (IdP.FSignAssertions)
				{
					TElSAMLSignatureHandler handler = new TElSAMLSignatureHandler();
					handler.Certificate = IdP.FSigningCertificate;
					handler.CertStorage = IdP.FCertStorage;
					assertion.Handler = handler;
					assertion.OwnHandler = true;
					assertion.Signed = true;
				}
				if (IdP.FEncryptAssertions)
				{
					TElSAMLIdPProtectedAssertion prot = new TElSAMLIdPProtectedAssertion(assertion, SP.EncryptionCertificate);
					resp.AddAssertion(prot);
				}
				else
					resp.AddAssertion(assertion);
			}
			catch (Exception)
			{
				object tmp = resp;
				SBUtils.__Global.FreeAndNil(ref tmp);
				throw;
			}
			return resp;
		}

		/// <summary>
		/// Saves a message into a document, after OnRequestPrepared / OnResponsePrepared.
		/// </summary>
		public static TElXMLDOMDocument SaveMessageToDocument(TElSAMLIdentityProvider IdP, TElSAMLElement Message)
		{
			if ((Message is TElSAMLStatusResponseType) && (IdP.FOnResponsePrepared != null))
				IdP.FOnResponsePrepared(IdP, Message as TElSAMLStatusResponseType);
			else if ((Message is TElSAMLRequestAbstractType) && (IdP.FOnRequestPrepared != null))
				IdP.FOnRequestPrepared(IdP, Message as TElSAMLRequestAbstractType);
			TElXMLDOMDocument doc = new TElXMLDOMDocument();
			try
			{
				doc.AppendChild(Message.SaveToXML(doc));
			}
			catch (Exception)
			{
				object tmp = doc;
				SBUtils.__Global.FreeAndNil(ref tmp);
				throw;
			}
			return doc;
		}

		/// <summary>
		/// Puts a saved message into a binding for Location: the redirect binding (8) gives the
		/// URL to redirect the browser to, the POST binding (16) the auto-posting HTML page, the
		/// SOAP binding (2) the SOAP envelope. IsResponse selects SAMLResponse over SAMLRequest.
		/// </summary>
		public static string SaveToBinding(TElSAMLIdentityProvider IdP, TElXMLDOMDocument Doc, short Binding, string Location, string RelayState, bool IsResponse)
		{
			TElSAMLBinding bnd;
			TSBSAMLBindingMode mode = IsResponse ? TSBSAMLBindingMode.sbmOutgoingResponse : TSBSAMLBindingMode.sbmOutgoingRequest;
			if (Binding == SBXMLSAMLCore.__Global.csbtRedirect)
			{
				TElSAMLRedirectBinding r = new TElSAMLRedirectBinding();
				r.URL = Location;
				if (!string.IsNullOrEmpty(RelayState))
					r.RelayState = RelayState;
				// a signed message travels signed in the query (the binding moves the XML
				// signature there), with the IdP's signing key
				if (IdP.FSigningCertificate != null)
					r.KeyMaterial = IdP.FSigningCertificate.KeyMaterial;
				bnd = r;
			}
			else if (Binding == SBXMLSAMLCore.__Global.csbtPOST)
			{
				TElSAMLPOSTBinding p = new TElSAMLPOSTBinding();
				p.URL = Location;
				p.Mode = TSBSAMLPOSTBindingMode.spmServer;
				p.RelayState = RelayState;
				bnd = p;
			}
			else if (Binding == SBXMLSAMLCore.__Global.csbtSOAP)
				bnd = new TElSAMLSOAPBinding();
			else
				throw new EElSAMLIDPError(__Global.SWrongBinding);
			try
			{
				bnd.OnXMLPrepared += IdP.FOnBindingXMLPreparedEvent;
				if (IdP.FOnBeforeBindingUse != null)
					IdP.FOnBeforeBindingUse(IdP, bnd, mode);
				return IsResponse ? bnd.SaveResponse(Doc) : bnd.SaveRequest(Doc);
			}
			finally
			{
				object tmp = bnd;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
		}
	}

	/// <summary>
	/// The ds:KeyInfo of a holder-of-key subject confirmation: the certificate (DER, base64) in
	/// an X509Data.
	/// </summary>
	internal class TElSAMLIdPKeyInfoElement : SBXMLCore.TElXMLCustomElement
	{
		private byte[] FCertificate;

		public TElSAMLIdPKeyInfoElement(TElX509Certificate Certificate) : base()
		{
			FCertificate = SBUtils.__Global.CloneArray(Certificate.CertificateBinary);
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			throw new EElSAMLIDPError(__Global.SInternalError);
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			const string ds = "http://www.w3.org/2000/09/xmldsig#";
			TElXMLDOMElement keyInfo = SBXMLSAMLCore.__Global.CreateElementNS(Document, ds, "KeyInfo");
			keyInfo.SetAttributeNS("", "xmlns:" + SBXMLSAMLCore.__Global.GetSAMLNSMap().FindPrefix(ds), ds);
			TElXMLDOMElement data = SBXMLSAMLCore.__Global.CreateElementNS(Document, ds, "X509Data");
			TElXMLDOMElement cert = SBXMLSAMLCore.__Global.CreateElementNS(Document, ds, "X509Certificate");
			cert.TextContent = Convert.ToBase64String(FCertificate);
			data.AppendChild(cert);
			keyInfo.AppendChild(data);
			FXMLElement = keyInfo;
			return keyInfo;
		}
	}

	/// <summary>
	/// An assertion of a Response that is encrypted as it is saved: the assertion is written
	/// (and signed, when its handler says so) and then put into an EncryptedAssertion for the
	/// service provider's certificate (AES-256 content key wrapped with RSA-OAEP, as the SAML
	/// encryption handler does).
	/// </summary>
	internal class TElSAMLIdPProtectedAssertion : TElSAMLAssertionType
	{
		private TElSAMLAssertionElement FAssertion;
		private TElSAMLEncryptionHandler FEncryptionHandler;

		public TElSAMLIdPProtectedAssertion(TElSAMLAssertionElement Assertion, TElX509Certificate Certificate) : base()
		{
			FAssertion = Assertion;
			FEncryptionHandler = new TElSAMLEncryptionHandler();
			FEncryptionHandler.Certificate = Certificate;
		}

		public override void Destroy()
		{
			object tmp = FAssertion;
			SBUtils.__Global.FreeAndNil(ref tmp);
			FAssertion = null;
			tmp = FEncryptionHandler;
			SBUtils.__Global.FreeAndNil(ref tmp);
			FEncryptionHandler = null;
			base.Destroy();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			throw new EElSAMLIDPError(__Global.SInternalError);
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement plain = FAssertion.SaveToXML(Document, Formatter);
			TElSAMLEncryptedElement enc = new TElSAMLEncryptedElement();
			try
			{
				enc.ElementName = "EncryptedAssertion";
				enc.Handler = FEncryptionHandler;
				enc.XMLElement = plain;
				enc.Decrypted = true;
				return enc.SaveToXML(Document, Formatter);
			}
			finally
			{
				enc.Handler = null;
				object tmp = enc;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
		}
	}
}
