using System;
using System.IO;
using SBLists;
using SBStringList;
using SBXMLSAMLCommon;
using SBXMLSAMLMetadata;
using SBXMLSAMLCore;
using SBTCPServer;

namespace SBSAMLServiceProvider
{
	/// <summary>
	/// SAML service provider on the library's own HTTP(S) server: every accepted connection gets a
	/// session thread (TElSimpleSAMLSPServerSessionThread) that runs a TElSAMLServiceProvider set up
	/// from this object's settings. The identity provider is described by its metadata
	/// (LoadIDPMetadata) and/or by the endpoints and certificates set here. The server owns the
	/// endpoints added to it and the metadata it loaded.
	/// </summary>
	public class TElSimpleSAMLSPServer : TElSimpleSAMLServer
	{
		protected internal ArrayList FIDPSingleSignOnServices;
		protected internal ArrayList FIDPSingleLogoutServices;
		protected internal ArrayList FIDPArtifactResolutionServices;
		protected internal ArrayList FIDPAttributeQueryServices;
		protected internal TElStringList FProtectedResources;
		protected internal TElStringList FIDPNameIDFormats;
		protected internal string FACS;
		protected internal short FACSBindings;
		protected internal string FLogoutPage;
		protected internal string FRedirectOnLogoutPage;
		protected internal string FIssuer;
		protected internal string FIDPEntityID;
		protected internal string FIDPPreferredNameIDFormat;
		protected internal int FIDPNameIDFormatIndex;
		protected internal bool FIDPAllowCreateIdentifier;
		protected internal short FSPToIDPBinding;
		protected internal short FPreferredIDPToSPBinding;
		protected internal int FSendBufferSize;
		protected internal bool FAutoIDPSourceID;
		protected internal bool FRedirectToSuppliedResource;
		protected internal bool FSignAuthnRequests;
		protected internal bool FSignLogoutRequests;
		protected internal bool FSignArtifactResolveRequests;
		protected internal bool FWantAssertionsSigned;
		protected internal bool FUseZeroIndexForDefaultServices;
		protected internal byte[] FSourceID;
		protected internal byte[] FIDPSourceID;
		protected internal SBX509.TElX509Certificate FIDPSigningCertificate;
		protected internal SBX509.TElX509Certificate FIDPEncryptionCertificate;
		protected internal SBX509.TElX509Certificate FIDPMetaSigningCertificate;
		protected internal TElSAMLCustomOneTimeUseCache FAssertionsOneTimeUseCache;
		protected internal TElCustomArtifactStorage FArtifactStorage;
		protected internal TSBSAMLChangeSPSessionStageEvent FOnChangeSessionStage;
		protected internal TSBSAMLChooseNameIDPolicyEvent FOnChooseNameIDPolicy;
		protected internal TSBSAMLResourceRequestedEvent FOnResourceRequested;
		protected internal TSBSAMLResourceOpenEvent FOnResourceOpen;
		protected internal TSBSAMLResourceReadEvent FOnResourceRead;
		protected internal TSBSAMLResourceCloseEvent FOnResourceClose;

		public TElSimpleSAMLSPServer() : base()
		{
			// The same defaults as the service provider the session threads run.
			FServerName = "SecureBlackbox SAML SP";
			FACS = "/sp/AssertionConsumerService";
			FSLS = "/sp/SingleLogoutService";
			FARS = "/sp/ArtifactResolutionService";
			FLogoutPage = "/sp/logout";
			FMetadataURL = "/sp/metadata";
			FRedirectOnLogoutPage = "";
			FIssuer = "";
			FIDPEntityID = "";
			FSourceID = SBUtils.__Global.EmptyArray();
			FIDPSourceID = SBUtils.__Global.EmptyArray();
			FSendBufferSize = 1048576;
			FAutoIDPSourceID = true;
			FRedirectToSuppliedResource = true;
			FIDPNameIDFormats = new TElStringList();
			FIDPNameIDFormats.Add("urn:oasis:names:tc:SAML:2.0:nameid-format:transient");
			FIDPNameIDFormatIndex = 0;
			FIDPPreferredNameIDFormat = "urn:oasis:names:tc:SAML:2.0:nameid-format:transient";
			FIDPAllowCreateIdentifier = true;
			FSPToIDPBinding = 8;
			FPreferredIDPToSPBinding = 16;
			FACSBindings = 56;
			FProtectedResources = new TElStringList();
			FIDPSingleSignOnServices = new ArrayList();
			FIDPSingleLogoutServices = new ArrayList();
			FIDPArtifactResolutionServices = new ArrayList();
			FIDPAttributeQueryServices = new ArrayList();
		}

		public override void Destroy()
		{
			SBXMLSAMLCore.__Global.FreeList(FIDPSingleSignOnServices);
			SBXMLSAMLCore.__Global.FreeList(FIDPSingleLogoutServices);
			SBXMLSAMLCore.__Global.FreeList(FIDPArtifactResolutionServices);
			SBXMLSAMLCore.__Global.FreeList(FIDPAttributeQueryServices);
			object o = FProtectedResources;
			SBUtils.__Global.FreeAndNil(ref o);
			FProtectedResources = null;
			o = FIDPNameIDFormats;
			SBUtils.__Global.FreeAndNil(ref o);
			FIDPNameIDFormats = null;
			o = FIDPSigningCertificate;
			SBUtils.__Global.FreeAndNil(ref o);
			FIDPSigningCertificate = null;
			o = FIDPEncryptionCertificate;
			SBUtils.__Global.FreeAndNil(ref o);
			FIDPEncryptionCertificate = null;
			o = FIDPMetaSigningCertificate;
			SBUtils.__Global.FreeAndNil(ref o);
			FIDPMetaSigningCertificate = null;
			base.Destroy();
		}

		protected internal override TElTCPServerClientThread CreateSessionThread()
		{
			return new TElSimpleSAMLSPServerSessionThread();
		}

		/// <summary>
		/// Writes this service provider's metadata (SPSSODescriptor with its services, bindings and
		/// certificates), through a provider set up from the current settings.
		/// </summary>
		public override void SaveMetadata(Stream Strm)
		{
			TElSAMLServiceProvider sp = new TElSAMLServiceProvider();
			try
			{
				sp.OwnLists = false;
				sp.URL = FURL;
				sp.MetadataURL = FMetadataURL;
				sp.SignMetadata = FSignMetadata;
				sp.SignAuthnRequests = FSignAuthnRequests;
				sp.WantAssertionsSigned = FWantAssertionsSigned;
				sp.SingleLogoutService = FSLS;
				sp.SingleLogoutServiceBindings = FSLSBindings;
				sp.AssertionConsumerService = FACS;
				sp.AssertionConsumerServiceBindings = FACSBindings;
				sp.ArtifactResolutionService = FARS;
				sp.Issuer = FIssuer;
				sp.UseZeroIndexForDefaultServices = FUseZeroIndexForDefaultServices;
				sp.SigningCertificate = FSigningCertificate;
				sp.EncryptionCertificate = FEncryptionCertificate;
				sp.MetaSigningCertificate = FMetaSigningCertificate;
				if (FOnMetadataPrepared != null)
					sp.OnMetadataPrepared += FOnMetadataPrepared;
				sp.SaveMetadata(Strm);
			}
			finally
			{
				object o = sp;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		/// <summary>
		/// Loads the identity provider's metadata from a file, or downloads it from an http(s) URI.
		/// With IDPMetaSigningCertificate set, the metadata signature is checked with it.
		/// </summary>
		public void LoadIDPMetadata(string URI)
		{
			string loc = SBStrUtils.__Global.StringToLower(URI ?? "");
			if (SBStrUtils.__Global.StringStartsWith(loc, "http://") || SBStrUtils.__Global.StringStartsWith(loc, "https://"))
			{
				MemoryStream data = new MemoryStream();
				SBHTTPSClient.TElHTTPSClient client = new SBHTTPSClient.TElHTTPSClient();
				try
				{
					if (FOnBeforeHTTPSClientUse != null)
						FOnBeforeHTTPSClientUse(this, client);
					client.OutputStream = data;
					int status = client.Get(URI);
					if (status != 200)
						throw new EElSAMLSPError("Failed to download metadata: " + SBStrUtils.__Global.IntToStr(status));
				}
				finally
				{
					object o = client;
					SBUtils.__Global.FreeAndNil(ref o);
				}
				data.Position = 0;
				LoadIDPMetadata(data);
			}
			else
			{
				FileStream f = new FileStream(URI, FileMode.Open, FileAccess.Read, FileShare.Read);
				try
				{
					LoadIDPMetadata(f);
				}
				finally
				{
					f.Dispose();
				}
			}
		}

		/// <summary>Loads the identity provider's metadata from Strm (from its current position).</summary>
		public void LoadIDPMetadata(Stream Strm)
		{
			TElSAMLMetadata meta = new TElSAMLMetadata(true);
			try
			{
				if (FIDPMetaSigningCertificate != null)
				{
					meta.Handler = new TElSAMLSignatureHandler();
					((TElSAMLSignatureHandler)meta.Handler).Certificate = FIDPMetaSigningCertificate;
				}
				meta.LoadFromStream(Strm);
			}
			catch (Exception)
			{
				object m = meta;
				SBUtils.__Global.FreeAndNil(ref m);
				throw;
			}
			object old = FMetadata;
			SBUtils.__Global.FreeAndNil(ref old);
			FMetadata = meta;
		}

		public int AddIDPSingleSignOnService(TElSAMLEndpoint Endpoint)
		{
			return FIDPSingleSignOnServices.Add(Endpoint);
		}

		public int AddIDPSingleLogoutService(TElSAMLEndpoint Endpoint)
		{
			return FIDPSingleLogoutServices.Add(Endpoint);
		}

		public int AddIDPArtifactResolutionService(TElSAMLEndpoint Endpoint)
		{
			return FIDPArtifactResolutionServices.Add(Endpoint);
		}

		public int AddIDPAttributeQueryService(TElSAMLEndpoint Endpoint)
		{
			return FIDPAttributeQueryServices.Add(Endpoint);
		}

		private static void RemoveEndpoint(ArrayList List, int Index)
		{
			if (Index < 0 || Index >= List.Count)
				return;
			object o = List[Index];
			List.RemoveAt(Index);
			SBUtils.__Global.FreeAndNil(ref o);
		}

		public void RemoveIDPSingleSignOnService(int Index)
		{
			RemoveEndpoint(FIDPSingleSignOnServices, Index);
		}

		public void RemoveIDPSingleLogoutService(int Index)
		{
			RemoveEndpoint(FIDPSingleLogoutServices, Index);
		}

		public void RemoveIDPArtifactResolutionService(int Index)
		{
			RemoveEndpoint(FIDPArtifactResolutionServices, Index);
		}

		public void RemoveIDPAttributeQueryService(int Index)
		{
			RemoveEndpoint(FIDPAttributeQueryServices, Index);
		}

		private static TElSAMLEndpoint GetEndpoint(ArrayList List, int Index)
		{
			return Index >= 0 && Index < List.Count ? (TElSAMLEndpoint)List[Index] : null;
		}

		[System.Runtime.CompilerServices.IndexerName("IDPSingleSignOnServices")]
		public TElSAMLEndpoint this[int Index]
		{
			get { return GetEndpoint(FIDPSingleSignOnServices, Index); }
		}

		public int IDPSingleSignOnServiceCount
		{
			get { return FIDPSingleSignOnServices.Count; }
		}

		public TElSAMLEndpoint get_IDPSingleLogoutServices(int Index)
		{
			return GetEndpoint(FIDPSingleLogoutServices, Index);
		}

		public int IDPSingleLogoutServiceCount
		{
			get { return FIDPSingleLogoutServices.Count; }
		}

		public TElSAMLEndpoint get_IDPArtifactResolutionServices(int Index)
		{
			return GetEndpoint(FIDPArtifactResolutionServices, Index);
		}

		public int IDPArtifactResolutionServiceCount
		{
			get { return FIDPArtifactResolutionServices.Count; }
		}

		public TElSAMLEndpoint get_IDPAttributeQueryServices(int Index)
		{
			return GetEndpoint(FIDPAttributeQueryServices, Index);
		}

		public int IDPAttributeQueryServiceCount
		{
			get { return FIDPAttributeQueryServices.Count; }
		}

		/// <summary>The loaded identity provider metadata (owned by the server).</summary>
		public TElSAMLMetadata Metadata
		{
			get { return FMetadata; }
		}

		public TElStringList ProtectedResources
		{
			get { return FProtectedResources; }
		}

		public TElStringList IDPNameIDFormats
		{
			get { return FIDPNameIDFormats; }
		}

		public string AssertionConsumerService
		{
			get { return FACS; }
			set { FACS = value; }
		}

		public short AssertionConsumerServiceBindings
		{
			get { return FACSBindings; }
			set { FACSBindings = value; }
		}

		public string LogoutPage
		{
			get { return FLogoutPage; }
			set { FLogoutPage = value; }
		}

		public string RedirectOnLogoutPage
		{
			get { return FRedirectOnLogoutPage; }
			set { FRedirectOnLogoutPage = value; }
		}

		public string Issuer
		{
			get { return FIssuer; }
			set { FIssuer = value; }
		}

		public string IDPEntityID
		{
			get { return FIDPEntityID; }
			set { FIDPEntityID = value; }
		}

		public string IDPPreferredNameIDFormat
		{
			get { return FIDPPreferredNameIDFormat; }
			set { FIDPPreferredNameIDFormat = value; }
		}

		public int IDPNameIDFormatIndex
		{
			get { return FIDPNameIDFormatIndex; }
			set { FIDPNameIDFormatIndex = value; }
		}

		public bool IDPAllowCreateIdentifier
		{
			get { return FIDPAllowCreateIdentifier; }
			set { FIDPAllowCreateIdentifier = value; }
		}

		public short SPToIDPBinding
		{
			get { return FSPToIDPBinding; }
			set { FSPToIDPBinding = value; }
		}

		public short PreferredIDPToSPBinding
		{
			get { return FPreferredIDPToSPBinding; }
			set { FPreferredIDPToSPBinding = value; }
		}

		public int SendBufferSize
		{
			get { return FSendBufferSize; }
			set { FSendBufferSize = value; }
		}

		public bool AutoIDPSourceID
		{
			get { return FAutoIDPSourceID; }
			set { FAutoIDPSourceID = value; }
		}

		public bool RedirectToSuppliedResource
		{
			get { return FRedirectToSuppliedResource; }
			set { FRedirectToSuppliedResource = value; }
		}

		public bool SignAuthnRequests
		{
			get { return FSignAuthnRequests; }
			set { FSignAuthnRequests = value; }
		}

		public bool SignLogoutRequests
		{
			get { return FSignLogoutRequests; }
			set { FSignLogoutRequests = value; }
		}

		public bool SignArtifactResolveRequests
		{
			get { return FSignArtifactResolveRequests; }
			set { FSignArtifactResolveRequests = value; }
		}

		public bool WantAssertionsSigned
		{
			get { return FWantAssertionsSigned; }
			set { FWantAssertionsSigned = value; }
		}

		public bool UseZeroIndexForDefaultServices
		{
			get { return FUseZeroIndexForDefaultServices; }
			set { FUseZeroIndexForDefaultServices = value; }
		}

		public byte[] SourceID
		{
			get { return SBUtils.__Global.CloneArray(FSourceID); }
			set { FSourceID = SBUtils.__Global.CloneArray(value); }
		}

		public byte[] IDPSourceID
		{
			get { return SBUtils.__Global.CloneArray(FIDPSourceID); }
			set { FIDPSourceID = SBUtils.__Global.CloneArray(value); }
		}

		public SBX509.TElX509Certificate IDPSigningCertificate
		{
			get { return FIDPSigningCertificate; }
			set { SBXMLSAMLCommon.__Global.SetCertificate(ref FIDPSigningCertificate, value); }
		}

		public SBX509.TElX509Certificate IDPEncryptionCertificate
		{
			get { return FIDPEncryptionCertificate; }
			set { SBXMLSAMLCommon.__Global.SetCertificate(ref FIDPEncryptionCertificate, value); }
		}

		public SBX509.TElX509Certificate IDPMetaSigningCertificate
		{
			get { return FIDPMetaSigningCertificate; }
			set { SBXMLSAMLCommon.__Global.SetCertificate(ref FIDPMetaSigningCertificate, value); }
		}

		public TElSAMLCustomOneTimeUseCache AssertionsOneTimeUseCache
		{
			get { return FAssertionsOneTimeUseCache; }
			set { FAssertionsOneTimeUseCache = value; }
		}

		public TElCustomArtifactStorage ArtifactStorage
		{
			get { return FArtifactStorage; }
			set { FArtifactStorage = value; }
		}

		public event TSBSAMLChangeSPSessionStageEvent OnChangeSessionStage
		{
			add { FOnChangeSessionStage += value; }
			remove { FOnChangeSessionStage -= value; }
		}

		public event TSBSAMLChooseNameIDPolicyEvent OnChooseNameIDPolicy
		{
			add { FOnChooseNameIDPolicy += value; }
			remove { FOnChooseNameIDPolicy -= value; }
		}

		public event TSBSAMLResourceRequestedEvent OnResourceRequested
		{
			add { FOnResourceRequested += value; }
			remove { FOnResourceRequested -= value; }
		}

		public event TSBSAMLResourceOpenEvent OnResourceOpen
		{
			add { FOnResourceOpen += value; }
			remove { FOnResourceOpen -= value; }
		}

		public event TSBSAMLResourceReadEvent OnResourceRead
		{
			add { FOnResourceRead += value; }
			remove { FOnResourceRead -= value; }
		}

		public event TSBSAMLResourceCloseEvent OnResourceClose
		{
			add { FOnResourceClose += value; }
			remove { FOnResourceClose -= value; }
		}

		public event TSBSAMLChooseMetadataDescriptorEvent OnChooseMetadataIDPDescriptor
		{
			add { FOnChooseMetadataIDPDescriptor += value; }
			remove { FOnChooseMetadataIDPDescriptor -= value; }
		}
	}
}
