/*
 * Configures the identity-provider side of a simple SAML server built on TElSimpleSAMLServer. The
 * constructor fills in endpoint paths, cookie names, a default HTML login form, timeouts, signing
 * flags and default SAML URNs, and most properties just read or write these fields.
 * CreateSessionThread supplies TElSimpleSAMLIdPServerSessionThread objects. Service providers and
 * IdP SSO links live in two ArrayLists with bounds-checked access. SaveMetadata copies the current
 * settings into a temporary TElSAMLIdentityProvider and writes it out. Destroy releases the
 * strings, the lists with their contents and the confirmation certificate before calling
 * base.Destroy.
 */
using System;
using System.IO;
using SBUtils;
using SBStrUtils;
using SBXMLSAMLCommon;
using SBStringTable;
using SBStringList;
using SBConstants;
using SBXMLSAMLClient;
using SBXMLSAMLMetadata;
using SBTCPServer;
using SBLists;

namespace SBSAMLIdentityProvider
{
	public class TElSimpleSAMLIdPServer : SBXMLSAMLCommon.TElSimpleSAMLServer
	{
		/// <summary>
		/// Set only through AuthSource; this class neither creates nor frees it.
		/// </summary>
		protected internal TElSAMLIDPCustomAuthSource FAuthSource;
		protected internal string FSSO;
		protected internal string FAQS;
		protected internal SBX509.TElX509Certificate FConfirmationCertificate;
		protected internal string FMetadataURL;
		protected internal short FSSOBindings;
		protected internal string FAuthFormTemplate;
		protected internal int FLoginAttemptsLimit;
		protected internal int FAssertionsTTL;
		protected internal bool FAssertionsOneTimeUse;
		protected internal bool FSignResponse;
		protected internal bool FSignAssertions;
		protected internal bool FEncryptAssertions;
		protected internal bool FWantAuthnRequestsSigned;
		protected internal short FPreferredSingleSignOnResponseBinding;
		protected internal short FPreferredSingleLogoutResponseBinding;
		protected internal TElStringList FSupportedAuthnContextClasses;
		protected internal TElCustomArtifactStorage FArtifactStorage;
		protected internal string FDefaultPassiveAuthnContextClassRef;
		protected internal string FSubjectConfirmationMethod;
		protected internal string FDefaultNameIDPolicyFormat;
		protected internal int FNotBeforeTimeout;
		protected internal bool FAllowIDPSSO;
		/// <summary>
		/// Holds TElSAMLServiceProviderInfo objects added through AddServiceProvider. Destroy
		/// passes this list to FreeList while it still holds its entries, then frees the list
		/// itself.
		/// </summary>
		protected internal ArrayList FSPList;
		/// <summary>
		/// Same handling as FSPList, for TElSAMLIdPSSOLink objects.
		/// </summary>
		protected internal ArrayList FIdPSSOLinks;
		protected internal int FCompatibilityOptions;
		protected internal TElSAMLMetadata FMetadata;
		protected internal string FIDPSSOPageContent;
		protected internal string FIDPSSOPage;
		protected internal SBX509.TSBCertificateValidateEvent FOnCertificateValidate;
		protected internal TSBSAMLPageContentEvent FOnPageContentEvent;
		protected internal TSBSAMLChangeIDPSessionStageEvent FOnChangeSessionStage;
		protected internal TSBSAMLChooseAuthnContext FOnChooseAuthnContext;
		protected internal TSBSAMLChooseNameIDPolicyFormatEvent FOnChooseNameIDPolicyFormat;
		/// <summary>
		/// Stores the certificate through the shared SetCertificate helper, which gets the field by
		/// ref. Both the ConfirmationCertificate setter and EnsureKeysReady come through here.
		/// </summary>
		protected internal void SetConfirmationCertificate(SBX509.TElX509Certificate Cert)
		{
			SBXMLSAMLCommon.__Global.SetCertificate(ref FConfirmationCertificate, Cert);
		}

		/// <summary>
		/// An out-of-range index gives null instead of throwing, and the as-cast also gives null
		/// for an item of another type.
		/// </summary>
		protected internal TElSAMLServiceProviderInfo GetServiceProvider(int Index)
		{
			TElSAMLServiceProviderInfo result;
			if (Index >= 0 && Index < FSPList.Count)
			{
				result = FSPList[Index] as TElSAMLServiceProviderInfo;
			}
			else
			{
				result = null;
			}
			return result;
		}

		protected internal int GetServiceProviderCount()
		{
			int result = FSPList.Count;
			return result;
		}

		/// <summary>
		/// Same null-on-out-of-range rule, applied to the IdP SSO link list.
		/// </summary>
		protected internal TElSAMLIdPSSOLink GetIdPSSOLink(int Index)
		{
			TElSAMLIdPSSOLink result;
			if (Index >= 0 && Index < FIdPSSOLinks.Count)
			{
				result = FIdPSSOLinks[Index] as TElSAMLIdPSSOLink;
			}
			else
			{
				result = null;
			}
			return result;
		}

		protected internal int GetIdPSSOLinkCount()
		{
			int result = FIdPSSOLinks.Count;
			return result;
		}

		/// <summary>
		/// A null or empty value restores the built-in login form, which is the same markup the
		/// constructor installs, so the two copies must be changed together. That form posts fields
		/// named login and password, and its action is the literal %URL% placeholder.
		/// </summary>
		protected internal void SetAuthFormTemplate(string Value)
		{
			string S = Value;
			if ((S != null ? S.Length : 0) > 0)
			{
				FAuthFormTemplate = Value;
			}
			else
			{
				FAuthFormTemplate = ("<html><head><title>" + "SecureBlackbox SAML Login" + "</title></head><body><center><h1>" + "Enter login credentials" + 
				"</h1><form action=\"%URL%\" method=\"post\">Login:<br/><input type=\"text\" name=\"login\"/><br/>Password:<br/><input type=\"password\" " +
				"name=\"password\"/><br/><input type=\"submit\" value=\"Login\"/></form></center></body></html>");
			}
		}

		/// <summary>
		/// Factory override that makes this server's session threads
		/// TElSimpleSAMLIdPServerSessionThread instances.
		/// </summary>
		protected internal override TElTCPServerClientThread CreateSessionThread()
		{
			TElTCPServerClientThread result = new TElSimpleSAMLIdPServerSessionThread();
			return result;
		}

		/// <summary>
		/// Runs the base key preparation first. Then, if no confirmation certificate was set, it
		/// assigns the encryption certificate through the ConfirmationCertificate setter, so the
		/// value goes through SetCertificate.
		/// </summary>
		protected internal override void EnsureKeysReady()
		{
			TElSimpleSAMLIdPServer _this = this;
			base.EnsureKeysReady();
			if (FConfirmationCertificate == null)
			{
				_this.ConfirmationCertificate = _this.EncryptionCertificate;
			}
		}

		/// <summary>
		/// FSLS, FARS, FURL, FSessionTTL, FSignMetadata and the two cookie-name fields are not
		/// declared in this class. The constructor gives them IdP values after base() has already
		/// run.
		/// </summary>
		public TElSimpleSAMLIdPServer() : base()
		{
			FSSO = "/idp/SingleSignOnService";
			FSLS = "/idp/SingleLogoutService";
			FARS = "/idp/ArtifactResolutionService";
			FAQS = "/idp/AttributeQueryService";
			FIDPSSOPage = "/idpsso";
			FURL = SBStrUtils.__Global.EmptyString;
			FSessionCookieName = "IDPSESSION";
			FSAMLSessionCookieName = "IDPSAMLSESSION";
			// The default login page; the form's action attribute holds the literal %URL%
			// placeholder.
			FAuthFormTemplate = ("<html><head><title>" + "SecureBlackbox SAML Login" + "</title></head><body><center><h1>" + "Enter login credentials" + "</h1><form action=\"%URL%\" method=\"post\">Login:<br/>" +
			"<input type=\"text\" name=\"login\"/><br/>Password:<br/><input type=\"password\" name=\"password\"/><br/><input type=\"submit\" value=\"Login\"/></form></center></body></html>");
			FIDPSSOPageContent = ("<html>" + "<head>" + "<title>" + "SecureBlackbox SAML IdP" + "</title>" + "</head>" + "<body>IDP SSO stub page</body>" + "</html>");
			FSessionTTL = 600000;
			FLoginAttemptsLimit = 3;
			FAssertionsTTL = 60000;
			FSignResponse = true;
			FSignAssertions = false;
			FEncryptAssertions = false;
			FSignMetadata = false;
			// The only negative default; NotBeforeTimeout hands it out unchanged.
			FNotBeforeTimeout = -60000;
			FAssertionsOneTimeUse = false;
			// Binding values are kept as raw numbers, and SaveMetadata copies them into the
			// metadata unchanged.
			FPreferredSingleSignOnResponseBinding = 16;
			FPreferredSingleLogoutResponseBinding = 8;
			FMetadataURL = "/idp/metadata";
			FSSOBindings = 56;
			FSPList = new ArrayList();
			FIdPSSOLinks = new ArrayList();
			FSupportedAuthnContextClasses = new TElStringList();
			// Five default authentication context classes. The passive default set below is the
			// TLSClient class, which is also the last entry in this list.
			FSupportedAuthnContextClasses.Add("urn:oasis:names:tc:SAML:2.0:ac:classes:InternetProtocol");
			FSupportedAuthnContextClasses.Add("urn:oasis:names:tc:SAML:2.0:ac:classes:Password");
			FSupportedAuthnContextClasses.Add("urn:oasis:names:tc:SAML:2.0:ac:classes:InternetProtocolPassword");
			FSupportedAuthnContextClasses.Add("urn:oasis:names:tc:SAML:2.0:ac:classes:PasswordProtectedTransport");
			FSupportedAuthnContextClasses.Add("urn:oasis:names:tc:SAML:2.0:ac:classes:TLSClient");
			FDefaultPassiveAuthnContextClassRef = "urn:oasis:names:tc:SAML:2.0:ac:classes:TLSClient";
			// Bearer subject confirmation and the transient NameID format stay the defaults until
			// their properties are changed.
			FSubjectConfirmationMethod = "urn:oasis:names:tc:SAML:2.0:cm:bearer";
			FDefaultNameIDPolicyFormat = "urn:oasis:names:tc:SAML:2.0:nameid-format:transient";
			FAllowIDPSSO = false;
			FCompatibilityOptions = 0;
		}

		/// <summary>
		/// Releases strings first, then the list contents and the lists, then the confirmation
		/// certificate. base.Destroy comes last, so inherited state is torn down after this class's
		/// own.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FSSO);
			SBUtils.__Global.ReleaseString(ref FARS);
			SBUtils.__Global.ReleaseString(ref FAQS);
			SBUtils.__Global.ReleaseString(ref FIDPSSOPage);
			SBUtils.__Global.ReleaseString(ref FIDPSSOPageContent);
			SBUtils.__Global.ReleaseString(ref FAuthFormTemplate);
			SBUtils.__Global.ReleaseString(ref FDefaultPassiveAuthnContextClassRef);
			SBUtils.__Global.ReleaseString(ref FSubjectConfirmationMethod);
			SBUtils.__Global.ReleaseString(ref FDefaultNameIDPolicyFormat);
			SBXMLSAMLCore.__Global.FreeList(FSPList);
			SBXMLSAMLCore.__Global.FreeList(FIdPSSOLinks);
			// One object-typed temporary is reused for every FreeAndNil call because the ref
			// parameter is typed object. Each cast back stores the cleared reference in its field.
			object Temp = FSPList;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FSPList = (ArrayList)Temp;
			Temp = FIdPSSOLinks;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FIdPSSOLinks = (ArrayList)Temp;
			Temp = FSupportedAuthnContextClasses;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FSupportedAuthnContextClasses = (TElStringList)Temp;
			Temp = FConfirmationCertificate;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FConfirmationCertificate = (SBX509.TElX509Certificate)Temp;
			base.Destroy();
		}

		/// <summary>
		/// Builds a fresh metadata object on every call, so the output reflects the settings at
		/// that moment. The finally block frees the object even when writing to Strm throws.
		/// </summary>
		public override void SaveMetadata(Stream Strm)
		{
			TElSimpleSAMLIdPServer _this = this;
			TElSAMLIdentityProvider Metadata = new TElSAMLIdentityProvider();
			try
			{
				Metadata.URL = FURL;
				Metadata.PreferredSingleSignOnResponseBinding = _this.PreferredSingleSignOnResponseBinding;
				Metadata.PreferredSingleLogoutResponseBinding = _this.PreferredSingleLogoutResponseBinding;
				// Bindings published for single sign-on and single logout.
				Metadata.SingleSignOnServiceBindings = FSSOBindings;
				Metadata.SingleLogoutServiceBindings = _this.SingleLogoutServiceBindings;
				Metadata.MetadataURL = FMetadataURL;
				// Endpoint paths and certificates come from properties, while URL and single
				// sign-on bindings are read straight from the fields.
				Metadata.SingleSignOnService = _this.SingleSignOnService;
				Metadata.SingleLogoutService = _this.SingleLogoutService;
				Metadata.SigningCertificate = _this.SigningCertificate;
				Metadata.EncryptionCertificate = _this.EncryptionCertificate;
				Metadata.MetaSigningCertificate = _this.MetaSigningCertificate;
				Metadata.SaveMetadata(Strm);
			}
			finally
			{
				object MetadataTemp = Metadata;
				SBUtils.__Global.FreeAndNil(ref MetadataTemp);
				Metadata = (TElSAMLIdentityProvider)MetadataTemp;
			}
		}

		/// <summary>
		/// Returns the new entry's index from ArrayList.Add. No null or duplicate check is made,
		/// and the entry later takes part in Destroy's FreeList cleanup.
		/// </summary>
		public int AddServiceProvider(TElSAMLServiceProviderInfo SPInfo)
		{
			int AddServiceProvider_result;
			AddServiceProvider_result = FSPList.Add(SPInfo);
			return AddServiceProvider_result;
		}

		/// <summary>
		/// An out-of-range index is ignored. A removed object is only dropped from the list, so
		/// Destroy's FreeList no longer reaches it.
		/// </summary>
		public void RemoveServiceProvider(int Index)
		{
			if (Index >= 0 && Index < FSPList.Count)
			{
				FSPList.RemoveAt(Index);
			}
		}

		public int AddIdPSSOLink(TElSAMLIdPSSOLink Link)
		{
			int AddIdPSSOLink_result;
			AddIdPSSOLink_result = FIdPSSOLinks.Add(Link);
			return AddIdPSSOLink_result;
		}

		/// <summary>
		/// Same rules as RemoveServiceProvider, for IdP SSO links.
		/// </summary>
		public void RemoveIdPSSOLink(int Index)
		{
			if (Index >= 0 && Index < FIdPSSOLinks.Count)
			{
				FIdPSSOLinks.RemoveAt(Index);
			}
		}

		/// <summary>
		/// IndexerName exposes this indexer to other .NET languages as ServiceProviders; an
		/// out-of-range index reads as null.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("ServiceProviders")]
		public TElSAMLServiceProviderInfo this[int Index]
		{
			get
			{
				return GetServiceProvider(Index);
			}
		}

		public int ServiceProviderCount
		{
			get
			{
				return GetServiceProviderCount();
			}
		}

		/// <summary>
		/// C# allows only one indexer per int signature, so links are read through a plain method
		/// with the same null-on-out-of-range rule.
		/// </summary>
		public TElSAMLIdPSSOLink get_IdPSSOLinks(int Index)
		{
			return GetIdPSSOLink(Index);
		}

		public int IdPSSOLinkCount
		{
			get
			{
				return GetIdPSSOLinkCount();
			}
		}

		/// <summary>
		/// Returns the live list, so a caller who edits it changes this server's supported classes
		/// directly.
		/// </summary>
		public TElStringList SupportedAuthnContextClasses
		{
			get
			{
				return FSupportedAuthnContextClasses;
			}
		}

		public string SingleSignOnService
		{
			get
			{
				return FSSO;
			}
			set
			{
				FSSO = value;
			}
		}

		public string AttributeQueryService
		{
			get
			{
				return FAQS;
			}
			set
			{
				FAQS = value;
			}
		}

		public TElSAMLIDPCustomAuthSource AuthSource
		{
			get
			{
				return FAuthSource;
			}
			set
			{
				FAuthSource = value;
			}
		}

		public bool WantAuthnRequestsSigned
		{
			get
			{
				return FWantAuthnRequestsSigned;
			}
			set
			{
				FWantAuthnRequestsSigned = value;
			}
		}

		public SBX509.TElX509Certificate ConfirmationCertificate
		{
			get
			{
				return FConfirmationCertificate;
			}
			set
			{
				SetConfirmationCertificate(value);
			}
		}

		public short SingleSignOnServiceBindings
		{
			get
			{
				return FSSOBindings;
			}
			set
			{
				FSSOBindings = value;
			}
		}

		/// <summary>
		/// Assigning null or an empty string restores the default login form rather than clearing
		/// the template.
		/// </summary>
		public string AuthFormTemplate
		{
			get
			{
				return FAuthFormTemplate;
			}
			set
			{
				SetAuthFormTemplate(value);
			}
		}

		public int LoginAttemptsLimit
		{
			get
			{
				return FLoginAttemptsLimit;
			}
			set
			{
				FLoginAttemptsLimit = value;
			}
		}

		public int AssertionsTTL
		{
			get
			{
				return FAssertionsTTL;
			}
			set
			{
				FAssertionsTTL = value;
			}
		}

		public bool AssertionsOneTimeUse
		{
			get
			{
				return FAssertionsOneTimeUse;
			}
			set
			{
				FAssertionsOneTimeUse = value;
			}
		}

		public bool SignResponse
		{
			get
			{
				return FSignResponse;
			}
			set
			{
				FSignResponse = value;
			}
		}

		public bool SignAssertions
		{
			get
			{
				return FSignAssertions;
			}
			set
			{
				FSignAssertions = value;
			}
		}

		public short PreferredSingleSignOnResponseBinding
		{
			get
			{
				return FPreferredSingleSignOnResponseBinding;
			}
			set
			{
				FPreferredSingleSignOnResponseBinding = value;
			}
		}

		public short PreferredSingleLogoutResponseBinding
		{
			get
			{
				return FPreferredSingleLogoutResponseBinding;
			}
			set
			{
				FPreferredSingleLogoutResponseBinding = value;
			}
		}

		public TElCustomArtifactStorage ArtifactStorage
		{
			get
			{
				return FArtifactStorage;
			}
			set
			{
				FArtifactStorage = value;
			}
		}

		public bool EncryptAssertions
		{
			get
			{
				return FEncryptAssertions;
			}
			set
			{
				FEncryptAssertions = value;
			}
		}

		public string DefaultPassiveAuthnContextClassRef
		{
			get
			{
				return FDefaultPassiveAuthnContextClassRef;
			}
			set
			{
				FDefaultPassiveAuthnContextClassRef = value;
			}
		}

		public string SubjectConfirmationMethod
		{
			get
			{
				return FSubjectConfirmationMethod;
			}
			set
			{
				FSubjectConfirmationMethod = value;
			}
		}

		public string DefaultNameIDPolicyFormat
		{
			get
			{
				return FDefaultNameIDPolicyFormat;
			}
			set
			{
				FDefaultNameIDPolicyFormat = value;
			}
		}

		public int NotBeforeTimeout
		{
			get
			{
				return FNotBeforeTimeout;
			}
			set
			{
				FNotBeforeTimeout = value;
			}
		}

		public bool AllowIDPSSO
		{
			get
			{
				return FAllowIDPSSO;
			}
			set
			{
				FAllowIDPSSO = value;
			}
		}

		public int CompatibilityOptions
		{
			get
			{
				return FCompatibilityOptions;
			}
			set
			{
				FCompatibilityOptions = value;
			}
		}

		public string IDPSSOPage
		{
			get
			{
				return FIDPSSOPage;
			}
			set
			{
				FIDPSSOPage = value;
			}
		}

		public string IDPSSOPageContent
		{
			get
			{
				return FIDPSSOPageContent;
			}
			set
			{
				FIDPSSOPageContent = value;
			}
		}

		/// <summary>
		/// Handlers are combined into the backing delegate field. Removing the last handler sets
		/// the field back to null, so any code that invokes it has to check for null.
		/// </summary>
		public event SBX509.TSBCertificateValidateEvent OnCertificateValidate
		{
			add
			{
                FOnCertificateValidate = System.Delegate.Combine(FOnCertificateValidate, value) as SBX509.TSBCertificateValidateEvent;
			}
			remove
			{
                FOnCertificateValidate = System.Delegate.Remove(FOnCertificateValidate, value) as SBX509.TSBCertificateValidateEvent;
			}
		}

		public event TSBSAMLChooseAuthnContext OnChooseAuthnContext
		{
			add
			{
                FOnChooseAuthnContext = System.Delegate.Combine(FOnChooseAuthnContext, value) as TSBSAMLChooseAuthnContext;
			}
			remove
			{
                FOnChooseAuthnContext = System.Delegate.Remove(FOnChooseAuthnContext, value) as TSBSAMLChooseAuthnContext;
			}
		}

		public event TSBSAMLChooseNameIDPolicyFormatEvent OnChooseNameIDPolicyFormat
		{
			add
			{
                FOnChooseNameIDPolicyFormat = System.Delegate.Combine(FOnChooseNameIDPolicyFormat, value) as TSBSAMLChooseNameIDPolicyFormatEvent;
			}
			remove
			{
                FOnChooseNameIDPolicyFormat = System.Delegate.Remove(FOnChooseNameIDPolicyFormat, value) as TSBSAMLChooseNameIDPolicyFormatEvent;
			}
		}

		/// <summary>
		/// The backing field is FOnPageContentEvent, whose name differs from this event's name.
		/// </summary>
		public event TSBSAMLPageContentEvent OnPageContent
		{
			add
			{
                FOnPageContentEvent = System.Delegate.Combine(FOnPageContentEvent, value) as TSBSAMLPageContentEvent;
			}
			remove
			{
                FOnPageContentEvent = System.Delegate.Remove(FOnPageContentEvent, value) as TSBSAMLPageContentEvent;
			}
		}
	}
}
