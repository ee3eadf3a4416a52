using System;
using System.IO;
using SBSAMLIdentityProvider;
using SBSAMLServiceProvider;
using SBXMLCore;
using SBXMLSAMLBind;
using SBXMLSAMLCommon;
using SBXMLSAMLCore;
using SBXMLSAMLMetadata;
using SBXMLSAMLProtocol;
using Xunit;

namespace NSoftware.Tests
{
	/// <summary>
	/// The SAML identity provider engine: an AuthnRequest as the service provider engine
	/// builds it is answered by the IdP's message layer and the Response read back as the service
	/// provider reads it; metadata both ways; refusals; and the gated parts (signing, encryption,
	/// the session's HTTPS engine) ending in the licence error.
	/// </summary>
	public class DocsSamlIdpTests : IDisposable
	{
		private const string IdPURL = "http://127.0.0.1:8090";
		private const string SPURL = "http://127.0.0.1:8080";
		private readonly string MetaFile = Path.Combine(Path.GetTempPath(), "saml-sp-metadata-" + Guid.NewGuid().ToString("N") + ".xml");

		public void Dispose()
		{
			if (File.Exists(MetaFile))
				File.Delete(MetaFile);
		}

		private sealed class IdPThreadProbe : TElSimpleSAMLIdPServerSessionThread
		{
			public void Start(TElSimpleSAMLIdPServer Server) { Owner = Server; Setup(); }
			public void OpenEngine() { Open(); }
		}

		/// <summary>
		/// The service provider as the IdP knows it: read from the metadata the library's SP
		/// server writes (POST assertion consumer service by default).
		/// </summary>
		private TElSAMLServiceProviderInfo ServiceProviderFromItsMetadata()
		{
			TElSimpleSAMLSPServer sp = new TElSimpleSAMLSPServer();
			sp.URL = SPURL;
			using (FileStream fs = File.Create(MetaFile))
				sp.SaveMetadata(fs);
			TElSAMLServiceProviderInfo info = new TElSAMLServiceProviderInfo();
			info.LoadMetadata(MetaFile);
			return info;
		}

		private static TElSAMLIdentityProvider NewIdP()
		{
			TElSAMLIdentityProvider idp = new TElSAMLIdentityProvider();
			idp.URL = IdPURL;
			idp.SignResponse = false;
			TElSAMLIDPPasswordMemoryAuthSource users = new TElSAMLIDPPasswordMemoryAuthSource();
			users.Add("alice", "secret");
			idp.AuthSource = users;
			return idp;
		}

		/// <summary>
		/// An AuthnRequest built the way the SP engine's SendAuthnRequest builds it, sent in the
		/// redirect binding (deflated into the URL) and read back as the IdP reads a redirect.
		/// </summary>
		private static string AuthnRequestThroughRedirect(string Issuer, string Destination, string Id)
		{
			TElSAMLAuthnRequestElement req = new TElSAMLAuthnRequestElement();
			req.ID = Id;
			req.IssueInstant = SBXMLSAMLCore.__Global.CurrentDateTime();
			req.Destination = Destination;
			req.AssertionConsumerServiceURL = SPURL + "/sp/AssertionConsumerService";
			req.ProtocolBinding = TElSAMLBinding.BindingToStr(16);
			req.Issuer = new TElSAMLIssuerElement();
			req.Issuer.Value = Issuer;
			req.NameIDPolicy = new TElSAMLNameIDPolicyElement();
			req.NameIDPolicy.AllowCreate = true;
			req.NameIDPolicy.UseAllowCreate = true;
			req.NameIDPolicy.Format = "urn:oasis:names:tc:SAML:2.0:nameid-format:transient";
			TElXMLDOMDocument doc = new TElXMLDOMDocument();
			doc.AppendChild(req.SaveToXML(doc));
			TElSAMLRedirectBinding outgoing = new TElSAMLRedirectBinding();
			outgoing.URL = Destination;
			outgoing.RelayState = SPURL + "/protected/page";
			string url = outgoing.SaveRequest(doc);
			Assert.StartsWith(Destination + "?SAMLRequest=", url);
			TElSAMLRedirectBinding incoming = new TElSAMLRedirectBinding();
			string xml = incoming.LoadRequest(url);
			Assert.Equal(SPURL + "/protected/page", incoming.RelayState);
			Assert.EndsWith("</samlp:AuthnRequest>", xml);
			return xml;
		}

		/// <summary>
		/// The service provider's reading of a Response: the POST page (as the browser submits it)
		/// or the redirect URL through the binding, the Response element with a signature handler
		/// attached, as TElSAMLServiceProvider.LoadResponse does.
		/// </summary>
		private static TElSAMLResponseElement ReadAsServiceProvider(string BindingOutput, short Binding, out string RelayState)
		{
			string xml;
			if (Binding == 16)
			{
				TElSAMLPOSTBinding post = new TElSAMLPOSTBinding();
				xml = post.LoadResponse(BindingOutput);
				RelayState = post.RelayState;
			}
			else
			{
				TElSAMLRedirectBinding redirect = new TElSAMLRedirectBinding();
				xml = redirect.LoadResponse(BindingOutput);
				RelayState = redirect.RelayState;
			}
			Assert.EndsWith("</samlp:Response>", xml);
			TElXMLDOMDocument doc = new TElXMLDOMDocument();
			doc.LoadFromStream(new MemoryStream(SBStrUtils.__Global.StrToUTF8(xml)));
			TElSAMLResponseElement resp = Assert.IsType<TElSAMLResponseElement>(TElSAMLResponseElement.GetInstance(doc));
			resp.Handler = new TElSAMLSignatureHandler();
			resp.LoadFromXML(doc.DocumentElement);
			return resp;
		}

		[Fact]
		public void AuthnRequestOfTheServiceProviderIsAnsweredWithAnAssertionItReads()
		{
			TElSAMLIdentityProvider idp = NewIdP();
			TElSAMLServiceProviderInfo spInfo = ServiceProviderFromItsMetadata();
			idp.AddServiceProvider(spInfo);
			string xml = AuthnRequestThroughRedirect(SPURL + "/sp/metadata", IdPURL + idp.SingleSignOnService, "_req1");

			TElSAMLServiceProviderInfo sp;
			TElSAMLRequestAbstractType loaded = TElSAMLIdPMessages.LoadRequest(idp, xml, out sp);
			TElSAMLAuthnRequestElement req = Assert.IsType<TElSAMLAuthnRequestElement>(loaded);
			Assert.Same(spInfo, sp);
			Assert.Equal("", TElSAMLIdPMessages.CheckRequest(idp, req, sp, IdPURL + idp.SingleSignOnService));
			TElSAMLEndpoint acs = TElSAMLIdPMessages.ChooseAssertionConsumerService(idp, sp, req);
			Assert.Equal(SPURL + "/sp/AssertionConsumerService", acs.Location);
			Assert.Equal(16, acs.Binding);
			// without a URL the requested protocol binding picks the endpoint
			req.AssertionConsumerServiceURL = "";
			req.ProtocolBinding = TElSAMLBinding.BindingToStr(8);
			Assert.Equal(8, TElSAMLIdPMessages.ChooseAssertionConsumerService(idp, sp, req).Binding);

			// the user logged in through the auth source
			Assert.True(idp.AuthSource.Check("alice", "secret"));
			Assert.False(idp.AuthSource.Check("alice", "wrong"));
			TElSAMLIDPSession session = new TElSAMLIDPSession();
			session.Generate(600000);
			session.Login = "alice";
			TElSAMLResponseElement resp = TElSAMLIdPMessages.CreateAuthnResponse(idp, session, req, sp, acs.Location);
			TElXMLDOMDocument doc = TElSAMLIdPMessages.SaveMessageToDocument(idp, resp);
			string page = TElSAMLIdPMessages.SaveToBinding(idp, doc, acs.Binding, acs.Location, SPURL + "/protected/page", true);
			Assert.Contains("action=\"" + acs.Location + "\"", page);

			string relay;
			TElSAMLResponseElement got = ReadAsServiceProvider(page, 16, out relay);
			Assert.Equal(SPURL + "/protected/page", relay);
			Assert.Equal("2.0", got.Version);
			Assert.Equal("_req1", got.InResponseTo);
			Assert.Equal(acs.Location, got.Destination);
			Assert.Equal(IdPURL + "/idp/metadata", got.Issuer.Value);
			Assert.Equal(TElSAMLIdPMessages.SStatusSuccess, got.Status.StatusCode.Value);
			Assert.Equal(1, got.AssertionCount);
			TElSAMLAssertionElement a = Assert.IsType<TElSAMLAssertionElement>(got[0]);
			TElSAMLNameIDElement name = Assert.IsType<TElSAMLNameIDElement>(a.Subject.ID);
			Assert.Equal("urn:oasis:names:tc:SAML:2.0:nameid-format:transient", name.Format);
			Assert.False(string.IsNullOrEmpty(name.Value));
			Assert.Equal(name.Value, ((TElSAMLNameIDElement)session.NameID).Value);
			Assert.Equal("urn:oasis:names:tc:SAML:2.0:cm:bearer", a.Subject[0]._Method);
			Assert.Equal("_req1", a.Subject[0].SubjectConfirmationData.InResponseTo);
			Assert.Equal(acs.Location, a.Subject[0].SubjectConfirmationData.Recipient);
			Assert.Null(a.Subject[0].SubjectConfirmationData.XMLElement.Attributes.GetNamedItem("NotBefore"));
			TElSAMLAudienceRestrictionElement audience = Assert.IsType<TElSAMLAudienceRestrictionElement>(a.Conditions[0]);
			Assert.Equal(SPURL + "/sp/metadata", audience[0].Value);
			Assert.True(a.Conditions.NotBefore < a.Conditions.NotOnOrAfter);
			TElSAMLAuthnStatementElement stmt = Assert.IsType<TElSAMLAuthnStatementElement>(a[0]);
			Assert.Equal(session.SessionIndex, stmt.SessionIndex);
			Assert.True(session.ServiceProviders.ContainsKey(stmt.SessionIndex));
			Assert.Equal(TElSAMLIdPMessages.SAuthnContextPassword, stmt.AuthnContext.AuthnContextClassRef);

			// a persistent NameID is made once per user and kept by the auth source; transient ones are new each time
			string persistent = "urn:oasis:names:tc:SAML:2.0:nameid-format:persistent";
			string p1 = TElSAMLIdPMessages.GetNameIDValue(idp, "alice", persistent);
			Assert.Equal(p1, TElSAMLIdPMessages.GetNameIDValue(idp, "alice", persistent));
			Assert.Equal(p1, idp.AuthSource.GetIdentifier("alice", persistent));
			Assert.NotEqual(TElSAMLIdPMessages.GetNameIDValue(idp, "alice", name.Format), TElSAMLIdPMessages.GetNameIDValue(idp, "alice", name.Format));

			// holder-of-key: the confirmation data names the user's certificate
			using (System.Security.Cryptography.RSA rsa = System.Security.Cryptography.RSA.Create(2048))
			{
				System.Security.Cryptography.X509Certificates.CertificateRequest creq = new System.Security.Cryptography.X509Certificates.CertificateRequest(
					"CN=alice", rsa, System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
				byte[] der = creq.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1)).RawData;
				SBX509.TElX509Certificate cert = new SBX509.TElX509Certificate();
				cert.LoadFromBuffer(der);
				session.Certificate = cert;
				idp.SubjectConfirmationMethod = TElSAMLIdPMessages.SHolderOfKey;
				resp = TElSAMLIdPMessages.CreateAuthnResponse(idp, session, req, sp, acs.Location);
				page = TElSAMLIdPMessages.SaveToBinding(idp, TElSAMLIdPMessages.SaveMessageToDocument(idp, resp), 16, acs.Location, "", true);
				TElSAMLSubjectConfirmationElement hok = ((TElSAMLAssertionElement)ReadAsServiceProvider(page, 16, out relay)[0]).Subject[0];
				Assert.Equal(TElSAMLIdPMessages.SHolderOfKey, hok._Method);
				Assert.Equal(1, hok.SubjectConfirmationData.ArbitraryElementCount);
				TElXMLDOMElement keyInfo = hok.SubjectConfirmationData[0].XMLElement;
				Assert.Equal("KeyInfo", keyInfo.LocalName);
				Assert.Equal(Convert.ToBase64String(der), keyInfo.TextContent.Trim());
			}
		}

		[Fact]
		public void UnknownServiceProvidersAndBadRequestsAreRefused()
		{
			TElSAMLIdentityProvider idp = NewIdP();
			TElSAMLServiceProviderInfo spInfo = ServiceProviderFromItsMetadata();
			idp.AddServiceProvider(spInfo);
			string sso = IdPURL + idp.SingleSignOnService;
			TElSAMLServiceProviderInfo sp;

			// an issuer the IdP does not know
			TElSAMLRequestAbstractType req = TElSAMLIdPMessages.LoadRequest(idp, AuthnRequestThroughRedirect("urn:someone:else", sso, "_req2"), out sp);
			Assert.Null(sp);
			Assert.Equal(TElSAMLIdPMessages.SStatusRequestDenied, TElSAMLIdPMessages.CheckRequest(idp, req, sp, sso));
			// a request meant for another destination
			req = TElSAMLIdPMessages.LoadRequest(idp, AuthnRequestThroughRedirect(SPURL + "/sp/metadata", "http://127.0.0.1:9999/other", "_req3"), out sp);
			Assert.NotNull(sp);
			Assert.Equal(TElSAMLIdPMessages.SStatusRequestDenied, TElSAMLIdPMessages.CheckRequest(idp, req, sp, sso));
			// an AuthnRequest whose assertion consumer URL the SP's metadata does not list
			TElSAMLAuthnRequestElement areq = (TElSAMLAuthnRequestElement)req;
			areq.AssertionConsumerServiceURL = "http://127.0.0.1:9999/steal";
			Assert.Null(TElSAMLIdPMessages.ChooseAssertionConsumerService(idp, sp, areq));
			// XML that is no SAML request
			Assert.ThrowsAny<EElSAMLError>(() => TElSAMLIdPMessages.LoadRequest(idp, "<foo xmlns=\"urn:x\"/>", out sp));

			// a failed login answers the SP with a status it reads back (redirect binding)
			TElSAMLStatusResponseType fail = TElSAMLIdPMessages.CreateStatusResponse(idp, req, SPURL + "/sp/AssertionConsumerService",
				TElSAMLIdPMessages.SStatusResponder, TElSAMLIdPMessages.SStatusAuthnFailed);
			TElXMLDOMDocument doc = TElSAMLIdPMessages.SaveMessageToDocument(idp, fail);
			string url = TElSAMLIdPMessages.SaveToBinding(idp, doc, 8, SPURL + "/sp/AssertionConsumerService", "r1", true);
			Assert.StartsWith(SPURL + "/sp/AssertionConsumerService?SAMLResponse=", url);
			string relay;
			TElSAMLResponseElement got = ReadAsServiceProvider(url, 8, out relay);
			Assert.Equal("r1", relay);
			Assert.Equal("_req3", got.InResponseTo);
			Assert.Equal(TElSAMLIdPMessages.SStatusResponder, got.Status.StatusCode.Value);
			Assert.Equal(TElSAMLIdPMessages.SStatusAuthnFailed, got.Status.StatusCode.SubValue);
			Assert.Equal(0, got.AssertionCount);
		}

		[Fact]
		public void IdPMetadataConfiguresTheServiceProviderEngine()
		{
			TElSimpleSAMLIdPServer server = new TElSimpleSAMLIdPServer();
			server.URL = IdPURL;
			MemoryStream ms = new MemoryStream();
			server.SaveMetadata(ms);
			ms.Position = 0;
			TElSAMLMetadata meta = new TElSAMLMetadata(true);
			meta.LoadFromStream(ms);
			TElSAMLServiceProvider sp = new TElSAMLServiceProvider();
			sp.Metadata = meta;
			Assert.Equal(IdPURL + "/idp/metadata", sp.IDPEntityID);
			// SingleSignOnServiceBindings 56: redirect, POST and artifact, all at the SSO path
			Assert.Equal(3, sp.IDPSingleSignOnServiceCount);
			Assert.Equal(IdPURL + "/idp/SingleSignOnService", sp[0].Location);
			Assert.Equal(new short[] { 8, 16, 32 }, new short[] { sp[0].Binding, sp[1].Binding, sp[2].Binding });
			Assert.Equal(IdPURL + "/idp/SingleLogoutService", sp.get_IDPSingleLogoutServices(0).Location);
			Assert.Equal(IdPURL + "/idp/ArtifactResolutionService", sp.get_IDPArtifactResolutionServices(0).Location);
		}

		[Fact]
		public void SigningEncryptionAndTheSessionEngineStopAtTheLicenceCheck()
		{
			TElSAMLIdentityProvider idp = NewIdP();
			TElSAMLServiceProviderInfo spInfo = ServiceProviderFromItsMetadata();
			idp.AddServiceProvider(spInfo);
			TElSAMLServiceProviderInfo sp;
			TElSAMLAuthnRequestElement req = (TElSAMLAuthnRequestElement)TElSAMLIdPMessages.LoadRequest(idp,
				AuthnRequestThroughRedirect(SPURL + "/sp/metadata", IdPURL + idp.SingleSignOnService, "_req4"), out sp);
			TElSAMLIDPSession session = new TElSAMLIDPSession();
			session.Generate(600000);
			session.Login = "alice";
			idp.SignResponse = true;
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => TElSAMLIdPMessages.SaveMessageToDocument(idp,
				TElSAMLIdPMessages.CreateAuthnResponse(idp, session, req, sp, SPURL + "/sp/AssertionConsumerService")));

			// the session thread sets its engine up from the server, and opening it is gated
			TElSimpleSAMLIdPServer server = new TElSimpleSAMLIdPServer();
			server.URL = IdPURL;
			server.SessionManager = new TElMemorySessionManager();
			server.AuthSource = idp.AuthSource;
			server.AddServiceProvider(spInfo);
			IdPThreadProbe probe = new IdPThreadProbe();
			probe.Start(server);
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => probe.OpenEngine());
		}
	}
}
