using System;
using System.IO;
using SBBaseClasses;
using SBTypes;
using SBUtils;
using SBStrUtils;
using SBStringList;
using SBLists;
using SBX509;
using SBCustomCertStorage;
using SBHTTPSServer;
using SBXMLSAMLCommon;
using SBXMLSAMLCore;
using SBXMLSAMLBind;
using SBXMLSAMLMetadata;

namespace SBSAMLIdentityProvider
{
	/// <summary>
	/// SAML 2.0 identity provider on the library's HTTP(S) server, the counterpart of
	/// TElSAMLServiceProvider: it answers AuthnRequests at SingleSignOnService (redirect, POST or
	/// artifact binding), authenticates the user through AuthSource with a login form, issues a
	/// Response with an Assertion (signed/encrypted as the settings say) to the service provider's
	/// assertion consumer service, answers LogoutRequests at SingleLogoutService, ArtifactResolve
	/// requests at ArtifactResolutionService, attribute queries at AttributeQueryService and serves
	/// its metadata at MetadataURL. Service providers are known from AddServiceProvider.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public partial class TElSAMLIdentityProvider : TElTransportControlBase
	{
		protected internal TElHTTPSServer FHTTPSServer;
		protected internal string FServerName;
		protected internal TElHTTPServerRequestParams FCurrentRequest;
		protected internal TElHTTPServerResponseParams FCurrentResponse;
		protected internal MemoryStream FData;
		protected internal MemoryStream FResponse;
		protected internal TElSAMLIDPSession FCurrentSession;
		protected internal bool FDestroySession;
		protected internal TElCustomSessionManager FSessionMgr;
		protected internal TElCustomArtifactStorage FArtifactStorage;
		protected internal TElSAMLIDPCustomAuthSource FAuthSource;
		protected internal ArrayList FSPList;
		protected internal ArrayList FIdPSSOLinks;
		protected internal bool FOwnLists;
		protected internal string FURL;
		protected internal string FMetadataURL;
		protected internal string FSSO;
		protected internal string FSLS;
		protected internal string FARS;
		protected internal string FAQS;
		protected internal string FIDPSSOPage;
		protected internal string FSessionCookieName;
		protected internal short FSSOBindings;
		protected internal short FSLSBindings;
		protected internal short FPreferredSingleSignOnResponseBinding;
		protected internal short FPreferredSingleLogoutResponseBinding;
		protected internal int FSessionTTL;
		protected internal int FMaxIssueInstantTimeDiff;
		protected internal TSBSAMLAccessLevel FAccessLevel;
		protected internal bool FSignMetadata;
		protected internal TElX509Certificate FSigningCertificate;
		protected internal TElX509Certificate FEncryptionCertificate;
		protected internal TElX509Certificate FMetaSigningCertificate;
		protected internal TElX509Certificate FConfirmationCertificate;
		protected internal TElCustomCertStorage FCertStorage;
		protected internal TElStringList FSupportedAuthnContextClasses;
		protected internal bool FWantAuthnRequestsSigned;
		protected internal string FAuthFormTemplate;
		protected internal int FLoginAttemptsLimit;
		protected internal int FAssertionsTTL;
		protected internal bool FAssertionsOneTimeUse;
		protected internal bool FSignResponse;
		protected internal bool FSignAssertions;
		protected internal bool FEncryptAssertions;
		protected internal string FDefaultPassiveAuthnContextClassRef;
		protected internal string FSubjectConfirmationMethod;
		protected internal string FDefaultNameIDPolicyFormat;
		protected internal int FNotBeforeTimeout;
		protected internal bool FAllowIDPSSO;
		protected internal int FCompatibilityOptions;
		protected internal string FArtifact;
		protected internal bool FBindingSigned;
		protected internal bool FBindingSignatureVerified;
		protected internal TSBSendEvent FOnSend;
		protected internal TSBReceiveEvent FOnReceive;
		protected internal TSBOpenConnectionEvent FOnOpenConnection;
		protected internal TSBCloseConnectionEvent FOnCloseConnection;
		protected internal TSBErrorEvent FOnSSLError;
		protected internal TSBSAMLSessionEvent FOnSessionCreate;
		protected internal TSBSAMLSessionEvent FOnSessionDestroy;
		protected internal TSBSAMLLogoutEvent FOnLogout;
		protected internal TSBSAMLBeforeHTTPSServerUseEvent FOnBeforeHTTPSServerUse;
		protected internal TSBSAMLBeforeHTTPSClientUseEvent FOnBeforeHTTPSClientUse;
		protected internal TSBSAMLRequestPreparedEvent FOnRequestPrepared;
		protected internal TSBSAMLRequestReceivedEvent FOnRequestReceived;
		protected internal TSBSAMLResponseReceivedEvent FOnResponseReceived;
		protected internal TSBSAMLResponsePreparedEvent FOnResponsePrepared;
		protected internal TSBSAMLMetadataPreparedEvent FOnMetadataPrepared;
		protected internal TSBSAMLBindingXMLPreparedEvent FOnBindingXMLPreparedEvent;
		protected internal TSBSAMLBeforeBindingUseEvent FOnBeforeBindingUse;
		protected internal TSBSAMLResponseStatusCodeEvent FOnResponseStatusCode;
		protected internal TSBCertificateValidateEvent FOnCertificateValidate;
		protected internal TSBSAMLChooseAuthnContext FOnChooseAuthnContext;
		protected internal TSBSAMLChooseNameIDPolicyFormatEvent FOnChooseNameIDPolicyFormat;
		protected internal TSBSAMLPageContentEvent FOnPageContent;

		public TElSAMLIdentityProvider() : base()
		{
			FData = new MemoryStream();
			FResponse = new MemoryStream();
			FHTTPSServer = new TElHTTPSServer();
			FHTTPSServer.SendForbiddenAuto = false;
			FHTTPSServer.OnRequestHeadersReceived += DoRequestHeadersReceived;
			FHTTPSServer.OnData += DoData;
			FHTTPSServer.OnRequestBodyReceived += DoRequestBodyReceived;
			FHTTPSServer.OnSend += DoSend;
			FHTTPSServer.OnReceive += DoReceive;
			FHTTPSServer.OnOpenConnection += DoOpenConnection;
			FHTTPSServer.OnSSLError += DoSSLError;
			FHTTPSServer.OnCloseConnection += DoCloseConnection;
			FHTTPSServer.SSLMode = false;
			FServerName = __Global.SServerName;
			FSPList = new ArrayList();
			FIdPSSOLinks = new ArrayList();
			FOwnLists = true;
			FURL = SBStrUtils.__Global.EmptyString;
			FArtifact = SBStrUtils.__Global.EmptyString;
			// The same defaults as the simple server that sets this engine up.
			FSSO = "/idp/SingleSignOnService";
			FSLS = "/idp/SingleLogoutService";
			FARS = "/idp/ArtifactResolutionService";
			FAQS = "/idp/AttributeQueryService";
			FIDPSSOPage = "/idpsso";
			FMetadataURL = "/idp/metadata";
			FSessionCookieName = "IDPSESSION";
			FSSOBindings = 56;
			FSLSBindings = 56;
			FPreferredSingleSignOnResponseBinding = 16;
			FPreferredSingleLogoutResponseBinding = 8;
			FSessionTTL = 600000;
			FMaxIssueInstantTimeDiff = 30000;
			FAccessLevel = TSBSAMLAccessLevel.salDomain;
			FAuthFormTemplate = __Global.SAuthFormTemplate;
			FLoginAttemptsLimit = 3;
			FAssertionsTTL = 60000;
			FNotBeforeTimeout = -60000;
			FSignResponse = true;
			FSupportedAuthnContextClasses = new TElStringList();
			FDefaultPassiveAuthnContextClassRef = "urn:oasis:names:tc:SAML:2.0:ac:classes:TLSClient";
			FSubjectConfirmationMethod = "urn:oasis:names:tc:SAML:2.0:cm:bearer";
			FDefaultNameIDPolicyFormat = "urn:oasis:names:tc:SAML:2.0:nameid-format:transient";
		}

		private static void FreeObject<T>(ref T Obj) where T : class
		{
			object tmp = Obj;
			SBUtils.__Global.FreeAndNil(ref tmp);
			Obj = (T)tmp;
		}

		/// <summary>
		/// The service provider and link lists free their items only when the engine owns them
		/// (the session thread hands in the server's objects with OwnLists off).
		/// </summary>
		public override void Destroy()
		{
			FreeObject(ref FHTTPSServer);
			FreeObject(ref FData);
			FreeObject(ref FResponse);
			if (FOwnLists)
			{
				SBXMLSAMLCore.__Global.FreeList(FSPList);
				SBXMLSAMLCore.__Global.FreeList(FIdPSSOLinks);
			}
			FreeObject(ref FSPList);
			FreeObject(ref FIdPSSOLinks);
			FreeObject(ref FSupportedAuthnContextClasses);
			FreeObject(ref FSigningCertificate);
			FreeObject(ref FEncryptionCertificate);
			FreeObject(ref FMetaSigningCertificate);
			FreeObject(ref FConfirmationCertificate);
			base.Destroy();
		}

		/// <summary>
		/// Writes the IdP's metadata: an EntityDescriptor (entity ID = URL + MetadataURL) with one
		/// IDPSSODescriptor holding the signing/encryption keys, a SingleSignOnService for each
		/// binding bit of SingleSignOnServiceBindings (8 redirect, 16 POST, 32 artifact), a
		/// SingleLogoutService for each redirect/POST/SOAP bit of SingleLogoutServiceBindings, the
		/// SOAP ArtifactResolutionService, and the NameID formats the auth source supports. With
		/// SignMetadata and a MetaSigningCertificate the descriptor is signed.
		/// </summary>
		public void SaveMetadata(Stream Strm)
		{
			TElSAMLMetadata meta = new TElSAMLMetadata(true);
			try
			{
				TElSAMLIDPSSODescriptorElement idp = new TElSAMLIDPSSODescriptorElement();
				if (FWantAuthnRequestsSigned)
				{
					idp.WantAuthnRequestsSigned = true;
					idp.UseWantAuthnRequestsSigned = true;
				}
				TElSAMLKeyDescriptorElement kd;
				if (FSigningCertificate != null)
				{
					kd = new TElSAMLKeyDescriptorElement();
					kd.Use = TSBSAMLKeyUse.skuSigning;
					kd.Init(FSigningCertificate);
					idp.KeyDescriptors.Add(kd);
				}
				if (FEncryptionCertificate != null)
				{
					kd = new TElSAMLKeyDescriptorElement();
					kd.Use = TSBSAMLKeyUse.skuEncryption;
					kd.Init(FEncryptionCertificate);
					idp.KeyDescriptors.Add(kd);
				}
				short[] ssoBindings = new short[] { 8, 16, 32 };
				for (int i = 0; i < ssoBindings.Length; i++)
				{
					if ((FSSOBindings & ssoBindings[i]) > 0)
					{
						TElSAMLSingleSignOnServiceElement sso = new TElSAMLSingleSignOnServiceElement();
						sso.Binding = TElSAMLBinding.BindingToStr(ssoBindings[i]);
						sso.Location = FURL + FSSO;
						idp.SingleSignOnServices.Add(sso);
					}
				}
				short[] sloBindings = new short[] { 8, 16, 2 };
				for (int i = 0; i < sloBindings.Length; i++)
				{
					if ((FSLSBindings & sloBindings[i]) > 0)
					{
						TElSAMLSingleLogoutServiceElement slo = new TElSAMLSingleLogoutServiceElement();
						slo.Binding = TElSAMLBinding.BindingToStr(sloBindings[i]);
						slo.Location = FURL + FSLS;
						idp.SingleLogoutServices.Add(slo);
					}
				}
				if (!string.IsNullOrEmpty(FARS))
				{
					TElSAMLArtifactResolutionServiceElement ars = new TElSAMLArtifactResolutionServiceElement();
					ars.Binding = TElSAMLBinding.BindingToStr(2);
					ars.Location = FURL + FARS;
					idp.ArtifactResolutionServices.Add(ars);
				}
				string[] formats = null;
				if (FAuthSource != null)
				{
					try
					{
						formats = FAuthSource.GetSupportedIdentifierTypes();
					}
					catch (EElSAMLError)
					{
						// a custom source that does not tell its identifier types
						formats = null;
					}
				}
				if (formats != null)
				{
					for (int i = 0; i < formats.Length; i++)
						idp.NameIDFormats.Add(formats[i]);
				}
				else if (!string.IsNullOrEmpty(FDefaultNameIDPolicyFormat))
					idp.NameIDFormats.Add(FDefaultNameIDPolicyFormat);
				TElSAMLEntityDescriptorElement entity = new TElSAMLEntityDescriptorElement();
				entity.EntityID = FURL + FMetadataURL;
				entity.Descriptors.Add(idp);
				meta.RootElement = entity;
				if (FSignMetadata && FMetaSigningCertificate != null)
				{
					meta.Handler = new TElSAMLSignatureHandler();
					(meta.Handler as TElSAMLSignatureHandler).Certificate = FMetaSigningCertificate;
					entity.Signed = true;
				}
				if (FOnMetadataPrepared != null)
					FOnMetadataPrepared(this, meta);
				meta.SaveToStream(Strm);
			}
			finally
			{
				FreeObject(ref meta);
			}
		}

		public override void Open()
		{
			if (FOnBeforeHTTPSServerUse != null)
				FOnBeforeHTTPSServerUse(this, FHTTPSServer);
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
			return FHTTPSServer.Active;
		}

		/// <summary>
		/// Returns the new item's index. Destroy frees the items only when OwnLists is set.
		/// </summary>
		public int AddServiceProvider(TElSAMLServiceProviderInfo SPInfo)
		{
			return FSPList.Add(SPInfo);
		}

		public int AddIdPSSOLink(TElSAMLIdPSSOLink Link)
		{
			return FIdPSSOLinks.Add(Link);
		}

		protected internal TElSAMLServiceProviderInfo GetServiceProvider(int Index)
		{
			if ((Index >= 0) && (Index < FSPList.Count))
				return FSPList[Index] as TElSAMLServiceProviderInfo;
			return null;
		}

		protected internal bool OwnLists
		{
			get { return FOwnLists; }
			set { FOwnLists = value; }
		}

		public TElHTTPSServer Control
		{
			get { return FHTTPSServer; }
		}

		public bool Active
		{
			get { return GetActive(); }
		}

		public string URL { get { return FURL; } set { FURL = value; } }
		public string ServerName { get { return FServerName; } set { FServerName = value; } }
		public string MetadataURL { get { return FMetadataURL; } set { FMetadataURL = value; } }
		public bool SignMetadata { get { return FSignMetadata; } set { FSignMetadata = value; } }
		public string SessionCookieName { get { return FSessionCookieName; } set { FSessionCookieName = value; } }
		public int SessionTTL { get { return FSessionTTL; } set { FSessionTTL = value; } }
		public TElCustomCertStorage CertStorage { get { return FCertStorage; } set { FCertStorage = value; } }
		public TElCustomSessionManager SessionManager { get { return FSessionMgr; } set { FSessionMgr = value; } }
		public short SingleLogoutServiceBindings { get { return FSLSBindings; } set { FSLSBindings = value; } }
		public string SingleLogoutService { get { return FSLS; } set { FSLS = value; } }
		public TSBSAMLAccessLevel AccessLevel { get { return FAccessLevel; } set { FAccessLevel = value; } }
		public int MaxIssueInstantTimeDiff { get { return FMaxIssueInstantTimeDiff; } set { FMaxIssueInstantTimeDiff = value; } }
		public string ArtifactResolutionService { get { return FARS; } set { FARS = value; } }
		public TElCustomArtifactStorage ArtifactStorage { get { return FArtifactStorage; } set { FArtifactStorage = value; } }
		public TElStringList SupportedAuthnContextClasses { get { return FSupportedAuthnContextClasses; } }
		public string SingleSignOnService { get { return FSSO; } set { FSSO = value; } }
		public string AttributeQueryService { get { return FAQS; } set { FAQS = value; } }
		public TElSAMLIDPCustomAuthSource AuthSource { get { return FAuthSource; } set { FAuthSource = value; } }
		public bool WantAuthnRequestsSigned { get { return FWantAuthnRequestsSigned; } set { FWantAuthnRequestsSigned = value; } }
		public short SingleSignOnServiceBindings { get { return FSSOBindings; } set { FSSOBindings = value; } }
		public int LoginAttemptsLimit { get { return FLoginAttemptsLimit; } set { FLoginAttemptsLimit = value; } }
		public int AssertionsTTL { get { return FAssertionsTTL; } set { FAssertionsTTL = value; } }
		public bool AssertionsOneTimeUse { get { return FAssertionsOneTimeUse; } set { FAssertionsOneTimeUse = value; } }
		public bool SignResponse { get { return FSignResponse; } set { FSignResponse = value; } }
		public bool SignAssertions { get { return FSignAssertions; } set { FSignAssertions = value; } }
		public bool EncryptAssertions { get { return FEncryptAssertions; } set { FEncryptAssertions = value; } }
		public short PreferredSingleSignOnResponseBinding { get { return FPreferredSingleSignOnResponseBinding; } set { FPreferredSingleSignOnResponseBinding = value; } }
		public short PreferredSingleLogoutResponseBinding { get { return FPreferredSingleLogoutResponseBinding; } set { FPreferredSingleLogoutResponseBinding = value; } }
		public string DefaultPassiveAuthnContextClassRef { get { return FDefaultPassiveAuthnContextClassRef; } set { FDefaultPassiveAuthnContextClassRef = value; } }
		public string SubjectConfirmationMethod { get { return FSubjectConfirmationMethod; } set { FSubjectConfirmationMethod = value; } }
		public string DefaultNameIDPolicyFormat { get { return FDefaultNameIDPolicyFormat; } set { FDefaultNameIDPolicyFormat = value; } }
		public int NotBeforeTimeout { get { return FNotBeforeTimeout; } set { FNotBeforeTimeout = value; } }
		public bool AllowIDPSSO { get { return FAllowIDPSSO; } set { FAllowIDPSSO = value; } }
		public string IDPSSOPage { get { return FIDPSSOPage; } set { FIDPSSOPage = value; } }
		public int CompatibilityOptions { get { return FCompatibilityOptions; } set { FCompatibilityOptions = value; } }

		/// <summary>
		/// An empty template restores the built-in login form (%URL% marks the form's target; the
		/// fields are "login" and "password").
		/// </summary>
		public string AuthFormTemplate
		{
			get { return FAuthFormTemplate; }
			set { FAuthFormTemplate = string.IsNullOrEmpty(value) ? __Global.SAuthFormTemplate : value; }
		}

		public TElX509Certificate SigningCertificate
		{
			get { return FSigningCertificate; }
			set { SBXMLSAMLCommon.__Global.SetCertificate(ref FSigningCertificate, value); }
		}

		public TElX509Certificate EncryptionCertificate
		{
			get { return FEncryptionCertificate; }
			set { SBXMLSAMLCommon.__Global.SetCertificate(ref FEncryptionCertificate, value); }
		}

		public TElX509Certificate MetaSigningCertificate
		{
			get { return FMetaSigningCertificate; }
			set { SBXMLSAMLCommon.__Global.SetCertificate(ref FMetaSigningCertificate, value); }
		}

		/// <summary>
		/// The certificate a holder-of-key subject confirmation names (the user's key is proved
		/// with it); the simple server falls back to its encryption certificate.
		/// </summary>
		public TElX509Certificate ConfirmationCertificate
		{
			get { return FConfirmationCertificate; }
			set { SBXMLSAMLCommon.__Global.SetCertificate(ref FConfirmationCertificate, value); }
		}

		public event TSBSendEvent OnSend { add { FOnSend += value; } remove { FOnSend -= value; } }
		public event TSBReceiveEvent OnReceive { add { FOnReceive += value; } remove { FOnReceive -= value; } }
		public event TSBOpenConnectionEvent OnOpenConnection { add { FOnOpenConnection += value; } remove { FOnOpenConnection -= value; } }
		public event TSBCloseConnectionEvent OnCloseConnection { add { FOnCloseConnection += value; } remove { FOnCloseConnection -= value; } }
		public event TSBErrorEvent OnSSLError { add { FOnSSLError += value; } remove { FOnSSLError -= value; } }
		public event TSBSAMLSessionEvent OnSessionCreate { add { FOnSessionCreate += value; } remove { FOnSessionCreate -= value; } }
		public event TSBSAMLSessionEvent OnSessionDestroy { add { FOnSessionDestroy += value; } remove { FOnSessionDestroy -= value; } }
		public event TSBSAMLLogoutEvent OnLogout { add { FOnLogout += value; } remove { FOnLogout -= value; } }
		public event TSBSAMLBeforeHTTPSServerUseEvent OnBeforeHTTPSServerUse { add { FOnBeforeHTTPSServerUse += value; } remove { FOnBeforeHTTPSServerUse -= value; } }
		public event TSBSAMLBeforeHTTPSClientUseEvent OnBeforeHTTPSClientUse { add { FOnBeforeHTTPSClientUse += value; } remove { FOnBeforeHTTPSClientUse -= value; } }
		public event TSBSAMLRequestPreparedEvent OnRequestPrepared { add { FOnRequestPrepared += value; } remove { FOnRequestPrepared -= value; } }
		public event TSBSAMLRequestReceivedEvent OnRequestReceived { add { FOnRequestReceived += value; } remove { FOnRequestReceived -= value; } }
		public event TSBSAMLResponseReceivedEvent OnResponseReceived { add { FOnResponseReceived += value; } remove { FOnResponseReceived -= value; } }
		public event TSBSAMLResponsePreparedEvent OnResponsePrepared { add { FOnResponsePrepared += value; } remove { FOnResponsePrepared -= value; } }
		public event TSBSAMLMetadataPreparedEvent OnMetadataPrepared { add { FOnMetadataPrepared += value; } remove { FOnMetadataPrepared -= value; } }
		public event TSBSAMLBindingXMLPreparedEvent OnBindingXMLPrepared { add { FOnBindingXMLPreparedEvent += value; } remove { FOnBindingXMLPreparedEvent -= value; } }
		public event TSBSAMLBeforeBindingUseEvent OnBeforeBindingUse { add { FOnBeforeBindingUse += value; } remove { FOnBeforeBindingUse -= value; } }
		public event TSBSAMLResponseStatusCodeEvent OnResponseStatusCode { add { FOnResponseStatusCode += value; } remove { FOnResponseStatusCode -= value; } }
		public event TSBCertificateValidateEvent OnCertificateValidate { add { FOnCertificateValidate += value; } remove { FOnCertificateValidate -= value; } }
		public event TSBSAMLChooseAuthnContext OnChooseAuthnContext { add { FOnChooseAuthnContext += value; } remove { FOnChooseAuthnContext -= value; } }
		public event TSBSAMLChooseNameIDPolicyFormatEvent OnChooseNameIDPolicyFormat { add { FOnChooseNameIDPolicyFormat += value; } remove { FOnChooseNameIDPolicyFormat -= value; } }
		public event TSBSAMLPageContentEvent OnPageContent { add { FOnPageContent += value; } remove { FOnPageContent -= value; } }
	}
}
