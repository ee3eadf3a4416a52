/*
 * Runs a SAML service provider on an embedded HTTPS server. The constructor links the server's
 * events to this class's Do handlers and sets defaults, and Destroy frees what the instance owns.
 * IdP settings arrive either through LoadIDPMetadata, which parses metadata and then calls
 * ConfigureFromMetadata, or through the endpoint lists and certificate properties. SaveMetadata
 * builds this provider's own metadata from the current paths, binding masks and certificates.
 * SendRequest posts a request over SOAP to an IdP endpoint and parses the reply. Hooks such as
 * OnBeforeHTTPSServerUse and OnBeforeHTTPSClientUse let the caller adjust each server, client or
 * binding just before it is used.
 */
#pragma warning disable 1591

namespace SBSAMLServiceProvider
{
	using System;
	using System.Runtime.CompilerServices;
	using System.IO;

	using SBUtils;
	using SBConstants;
	using SBBaseClasses;
	using SBTypes;
	using SBHTTPConnectionBase;
	using SBHTTPCommon;
	using SBHTTPProtocol;
	using SBHTTPSConstants;
	using SBHTTPSServer;
	using SBX509;
	using SBXMLDefs;
	using SBXMLCore;
	using SBCustomCertStorage;
	using SBStrUtils;
	using SBStringList;
	using SBSimpleSSLServer;
	using SBXMLSAMLProtocol;
	using SBXMLSAMLMetadata;
	using SBXMLSAMLCore;
	using SBXMLEnc;
	using SBXMLSAMLCommon;
	using SBHTTPSClient;
	using SBXMLSAMLBind;
	using SBBase64;
	using SBRandom;
	using SBAHTTP;




	[PopulateAsyncMethods(true)]
	public partial class TElSAMLServiceProvider : TElTransportControlBase
	{
		/// <summary>
		/// Controls whether Destroy frees the endpoint objects inside the four IdP service lists
		/// before freeing the lists themselves. Set it to false when those endpoints are owned
		/// elsewhere.
		/// </summary>
		protected internal bool OwnLists
		{
			get { return FOwnLists; }
			set { FOwnLists = value; }
		}

		/// <summary>
		/// Every request the inner server receives is routed through the Do handlers subscribed
		/// below, so those subscriptions must stay in place for the provider to work.
		/// </summary>
		public TElSAMLServiceProvider() : base()
		{
			FData = new MemoryStream();
			FResponse = new MemoryStream();
			FHTTPSServer = new TElHTTPSServer();
			FHTTPSServer.SendForbiddenAuto = false;
			// 1048576 is 1024 * 1024 bytes.
			FSendBufferSize = 1048576;
			FServerName =  "SecureBlackbox SAML SP";
			FHTTPSServer.OnRequestHeadersReceived += DoRequestHeadersReceived;
			FHTTPSServer.OnData += DoData;
			FHTTPSServer.OnRequestBodyReceived += DoRequestBodyReceived;
			FHTTPSServer.OnSend += DoSend;
			FHTTPSServer.OnReceive += DoReceive;
			FHTTPSServer.OnOpenConnection += DoOpenConnection;
			FHTTPSServer.OnSSLError += DoSSLError;
			FHTTPSServer.OnCloseConnection += DoCloseConnection;
			
			// Plain HTTP by default. To enable TLS, set SSLMode through Control or in
			// OnBeforeHTTPSServerUse before Open.
			FHTTPSServer.SSLMode = false;
			FProtectedResources = new TElStringList();
			FIDPSingleSignOnServices = new SBLists.ArrayList();
			FIDPSingleLogoutServices = new SBLists.ArrayList();
			FIDPArtifactResolutionServices = new SBLists.ArrayList();
			FIDPAttributeQueryServices = new SBLists.ArrayList();
			// These service paths are relative. SaveMetadata prefixes each one with URL, so an
			// empty URL publishes bare paths.
			FACS = "/sp/AssertionConsumerService";
			FSLS = "/sp/SingleLogoutService";
			FARS = "/sp/ArtifactResolutionService";
			FLogoutPage = "/sp/logout";
			FMetadataURL = "/sp/metadata";
			FRedirectOnLogoutPage  = "";
			FIDPSourceID = SBUtils.__Global.EmptyArray();
			FArtifact = "";
			FSourceID = SBUtils.__Global.EmptyArray();
			FRequestedPath = "";
			FAutoIDPSourceID = true;
			FRedirectToSuppliedResource = true;
			FURL = "";
			FSessionCookieName = "SBBSESSION";
			FSAMLSessionCookieName = "SBBSAMLSESSION";
			FIDPNameIDFormats = new TElStringList();
			FIDPNameIDFormats.Add("urn:oasis:names:tc:SAML:2.0:nameid-format:transient");
			// Index 0 selects the transient format, the only entry added above.
			FIDPNameIDFormatIndex = 0;
			FIDPPreferredNameIDFormat = "urn:oasis:names:tc:SAML:2.0:nameid-format:transient";
			// These values are single bits of the same kind that SaveMetadata tests in the binding
			// masks and passes to BindingToStr.
			FSPToIDPBinding = 8;
			FPreferredIDPToSPBinding = 16;
			FAccessLevel = TSBSAMLAccessLevel.salDomain;
			// 2 * 3600 * 1000 = 7,200,000, which is two hours if counted in milliseconds.
			FSessionTTL = 2 * 3600 * 1000;
			FMaxIssueInstantTimeDiff = 30000;

			// 56 is 8 | 16 | 32. SaveMetadata therefore lists ACS entries for bits 8, 16 and 32,
			// but SLS entries only for 8 and 16, since bit 32 is never tested for SLS.
			FSLSBindings = 56;
			FACSBindings = 56;
			// There is no setter for this value. SaveMetadata uses the fixed binding 2 for the
			// ArtifactResolutionService without reading this field.
			FARSBindings = 2;
			FRequireAuthnContextClass = "";
			FSignMetadata = false;
			FSignAuthnRequests = false;
			FSignLogoutRequests = false;
			FSignArtifactResolveRequests = false;
			FWantAssertionsSigned = false;
			FIDPAllowCreateIdentifier = true;
			FOwnMetadata = false;
			FOwnLists = true;
			FCacheMetadata = true;
			FUseZeroIndexForDefaultServices = false;

		}

		/// <summary>
		/// FreeAndNil takes a ref object, so the reference is copied into an object local. Whatever
		/// FreeAndNil leaves there is then cast back into the caller's typed field.
		/// </summary>
		private static void FreeObject<T>(ref T Obj) where T : class
		{
			object tmp = Obj;
			SBUtils.__Global.FreeAndNil(ref tmp);
			Obj = (T)tmp;
		}

		/// <summary>
		/// FMetadata is freed only when FOwnMetadata is set. Endpoint objects are freed only under
		/// OwnLists, but the list containers are always freed. base.Destroy runs last.
		/// </summary>
		public override void Destroy()
		{
			FreeObject(ref FHTTPSServer);
			FreeObject(ref FData);
			FreeObject(ref FResponse);
			FreeObject(ref FProtectedResources);
			FreeObject(ref FIDPNameIDFormats);
			if (FMetadata != null && FOwnMetadata)
				FreeObject(ref FMetadata);
			SBUtils.__Global.ReleaseString(ref FURL);
			SBUtils.__Global.ReleaseString(ref FACS);
			SBUtils.__Global.ReleaseString(ref FSLS);
			SBUtils.__Global.ReleaseString(ref FARS);
			SBUtils.__Global.ReleaseString(ref FLogoutPage);
			SBUtils.__Global.ReleaseString(ref FSessionCookieName);
			SBUtils.__Global.ReleaseString(ref FSAMLSessionCookieName);
			SBUtils.__Global.ReleaseString(ref FRequireAuthnContextClass);
			SBUtils.__Global.ReleaseString(ref FArtifact);
			SBUtils.__Global.ReleaseString(ref FIDPPreferredNameIDFormat);
			SBUtils.__Global.ReleaseString(ref FRequestedPath);
			SBUtils.__Global.ReleaseArray(ref FIDPSourceID);
			SBUtils.__Global.ReleaseArray(ref FSourceID);
			if (FOwnLists)
			{
				SBXMLSAMLCore.__Global.FreeList(FIDPSingleSignOnServices);
				SBXMLSAMLCore.__Global.FreeList(FIDPSingleLogoutServices);
				SBXMLSAMLCore.__Global.FreeList(FIDPArtifactResolutionServices);
				SBXMLSAMLCore.__Global.FreeList(FIDPAttributeQueryServices);
			}
			FreeObject(ref FIDPSingleSignOnServices);
			FreeObject(ref FIDPSingleLogoutServices);
			FreeObject(ref FIDPArtifactResolutionServices);
			FreeObject(ref FIDPAttributeQueryServices);
			FreeObject(ref FIDPSigningCertificate);
			FreeObject(ref FIDPEncryptionCertificate);
			FreeObject(ref FIDPMetaSigningCertificate);
			FreeObject(ref FSigningCertificate);
			FreeObject(ref FEncryptionCertificate);
			FreeObject(ref FMetaSigningCertificate);
			base.Destroy();
		}

		public void LoadIDPMetadata(string URI)
		{
			// Only the lowercased copy is used for the scheme test. The original URI is what gets
			// downloaded or opened.
			string LocURI = SBStrUtils.__Global.StringToLower(URI);
			bool HTTPS = false;
			HTTPS = SBStrUtils.__Global.StringStartsWith(LocURI, "http://") || SBStrUtils.__Global.StringStartsWith(LocURI, "https://");
			System.IO.Stream metaStream;
			if (HTTPS)
			{
				TElHTTPSClient httpClient = new TElHTTPSClient();
				try
				{
					if(FOnBeforeHTTPSClientUse != null)
					{
						FOnBeforeHTTPSClientUse(this, httpClient);
					}
					// The downloaded body is written into this stream, which is freed in the
					// finally below.
					metaStream = new MemoryStream();
					httpClient.OutputStream = metaStream;                                 
					int status = httpClient.Get(URI);
					if (status != 200)
						throw new EElSAMLSPError("Failed to download metadata: " + SBStrUtils.__Global.IntToStr(status));
				}
				finally 
				{
					FreeObject(ref httpClient);
				}
			}
			else
			{
				metaStream = new FileStream(URI, FileMode.Open, FileAccess.Read, FileShare.Read);
			}
			SBUtils.__Global.ReleaseString(ref LocURI);
			// Rewound because the HTTP client leaves the position at the end of what it wrote.
			metaStream.Position = 0;
			FMetadata = new TElSAMLMetadata(true);
			try 
			{
				try
				{
					// A signature handler carrying the IdP metadata-signing certificate is
					// attached only when that certificate is assigned.
					if (FIDPMetaSigningCertificate != null)
					{
						FMetadata.Handler = new TElSAMLSignatureHandler();
						((FMetadata.Handler as TElSAMLSignatureHandler)).Certificate = FIDPMetaSigningCertificate;
					}
					FMetadata.LoadFromStream(metaStream);
					// ConfigureFromMetadata runs only after a successful load. The ownership flag
					// is set only once both succeed. On any failure the new metadata is freed and
					// the exception is rethrown.
					ConfigureFromMetadata();
					FOwnMetadata = true;
				}
				catch (System.Exception)
				{
					FreeObject(ref FMetadata);
					throw;
				}
			}
			finally
			{
				FreeObject(ref metaStream);
			}
		}

		/// <summary>
		/// Builds a fresh metadata document holding one SP SSO descriptor and writes it to Strm.
		/// Strm is not freed here.
		/// </summary>
		public void SaveMetadata(System.IO.Stream Strm)
		{
			TElSAMLMetadata meta = new TElSAMLMetadata(true);
			try
			{
				TElSAMLSPSSODescriptorElement sp = new TElSAMLSPSSODescriptorElement();
				// The AuthnRequestsSigned attribute is emitted only when signing is on. When it is
				// off, the attribute is omitted rather than written as false.
				if (FSignAuthnRequests)
				{
					sp.AuthnRequestsSigned = FSignAuthnRequests; 
					sp.UseAuthnRequestsSigned = true;
				}
				if (FWantAssertionsSigned)
				{
					sp.UseWantAssertionsSigned = true;
					sp.WantAssertionsSigned = true;
				}
				TElSAMLKeyDescriptorElement kd;
				// A key descriptor is added only for each certificate that is assigned.
				if (FSigningCertificate != null)
				{
					kd = new TElSAMLKeyDescriptorElement();
					kd.Use = TSBSAMLKeyUse.skuSigning;
					kd.Init(FSigningCertificate);
					sp.KeyDescriptors.Add(kd);
				}
				if (FEncryptionCertificate != null)
				{
					kd = new TElSAMLKeyDescriptorElement();
					kd.Use = TSBSAMLKeyUse.skuEncryption;
					kd.Init(FEncryptionCertificate);
					sp.KeyDescriptors.Add(kd);
				}
				TElSAMLSingleLogoutServiceElement se;
				// Each binding bit is tested separately. For example, with 56, 56 & 8 = 8 and 56 &
				// 16 = 16, which gives two SLS entries at the same location.
				if ((FSLSBindings & 8) > 0)
				{
					se = new TElSAMLSingleLogoutServiceElement();
					se.Location = FURL + FSLS;
					se.Binding = TElSAMLBinding.BindingToStr(8);
					sp.SingleLogoutServices.Add(se);
				}
				if ((FSLSBindings & 16) > 0)
				{
					se = new TElSAMLSingleLogoutServiceElement();
					se.Location = FURL + FSLS;
					se.Binding = TElSAMLBinding.BindingToStr(16);
					sp.SingleLogoutServices.Add(se);
				}
				TElSAMLAssertionConsumerServiceElement ae;
				if ((FACSBindings & 8) > 0)
				{
					ae = new TElSAMLAssertionConsumerServiceElement();
					ae.Location = FURL + FACS;
					ae.Binding = TElSAMLBinding.BindingToStr(8);
					// Only the ACS whose binding equals PreferredIDPToSPBinding is marked default.
					// If that value is not set in FACSBindings, no entry is marked.
					// UseZeroIndexForDefaultServices additionally writes an explicit index 0 on
					// the default entry.
					if (FPreferredIDPToSPBinding == 8)
					{
						ae.IsDefault = true;
						ae.UseDefault = true;
						if (FUseZeroIndexForDefaultServices)
						{
							ae._Index = 0;
							ae.ExplicitIndex = true;
						}
					}
					sp.AssertionConsumerServices.Add(ae);
				}
				if ((FACSBindings & 16) > 0)
				{
					ae = new TElSAMLAssertionConsumerServiceElement();
					ae.Location = FURL + FACS;
					ae.Binding = TElSAMLBinding.BindingToStr(16);
					if (FPreferredIDPToSPBinding == 16)
					{
						ae.IsDefault = true;
						ae.UseDefault = true;
						if (FUseZeroIndexForDefaultServices)
						{
							ae._Index = 0;
							ae.ExplicitIndex = true;
						}
					}
					sp.AssertionConsumerServices.Add(ae);
				}
				if ((FACSBindings & 32) > 0)
				{

					ae = new TElSAMLAssertionConsumerServiceElement();
					ae.Location = FURL + FACS;
					ae.Binding = TElSAMLBinding.BindingToStr(32);
					if (FPreferredIDPToSPBinding == 32)
					{
						ae.IsDefault = true;
						ae.UseDefault = true;
						if (FUseZeroIndexForDefaultServices)
						{
							ae._Index = 0;
							ae.ExplicitIndex = true;
						}
					}
					sp.AssertionConsumerServices.Add(ae);
				}
				// Emitted whenever the path is non-empty, with binding 2. The value of
				// ArtifactResolutionServiceBindings is not consulted.
				if (!string.IsNullOrEmpty(FARS))
				{
					TElSAMLArtifactResolutionServiceElement s = new TElSAMLArtifactResolutionServiceElement();
					s.Location = FURL + FARS;
					s.Binding = TElSAMLBinding.BindingToStr(2);
					sp.ArtifactResolutionServices.Add(s);
				}
				meta.RootElement = new TElSAMLEntityDescriptorElement();
				(meta.RootElement as TElSAMLEntityDescriptorElement).EntityID = FURL + FMetadataURL;
				(meta.RootElement as TElSAMLEntityDescriptorElement).Descriptors.Add(sp);
				// Both the flag and the certificate are required. The flag alone produces unsigned
				// metadata without any error.
				if (FSignMetadata && FMetaSigningCertificate != null)
				{
					meta.Handler = new TElSAMLSignatureHandler();
					((meta.Handler as TElSAMLSignatureHandler)).Certificate = FMetaSigningCertificate;
					(meta.RootElement as TElSAMLEntityDescriptorElement).Signed = true;
				}
				// Lets the caller modify the finished document before it is serialized.
				if(FOnMetadataPrepared != null)
				{
					FOnMetadataPrepared(this, meta);
				}
				meta.SaveToStream(Strm);
			}
			finally
			{
				FreeObject(ref meta);
			}
		}

		public override void Open()
		{

			// Gives the caller a last chance to configure the inner server, such as SSL or port,
			// before it opens.
			if(FOnBeforeHTTPSServerUse != null)
			{
				FOnBeforeHTTPSServerUse(this, FHTTPSServer);
			}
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
			bool _result = FHTTPSServer.Active;
			return _result;
		}

		/// <summary>
		/// Looks up an endpoint with GetIDPAQS(2) and returns null if there is none. The request is
		/// wrapped by a SOAP binding, posted, unwrapped and parsed into a status response that
		/// matches the request type. On success the caller receives doc and resp inside the result.
		/// </summary>
		public TElSAMLRequestResult SendRequest(TElSAMLRequestAbstractType Request)
		{
			TElSAMLServiceProvider __This0 = this;
			TElHTTPSClient HTTPCli;
			TElSAMLBinding bnd;
			TElSAMLStatusResponseType resp = null;
			TElSAMLEndpoint ep;

			int Status;
			string s;
			string respre;
			TElXMLDOMDocument doc;
			MemoryStream mem;
			byte[] B;

			TElSAMLRequestResult _result = null;

			ep = __This0.GetIDPAQS(2);
			if (ep == null)
				return _result;

			doc = new TElXMLDOMDocument();
			try
			{			

				doc.AppendChild(Request.SaveToXML(doc));
				bnd = new TElSAMLSOAPBinding();
				try
				{						
					// The XML-prepared event is forwarded for both the outgoing request and,
					// below, the incoming response.
					bnd.OnXMLPrepared += FOnBindingXMLPreparedEvent;
					if(FOnBeforeBindingUse != null)
					{
						FOnBeforeBindingUse(this, bnd, TSBSAMLBindingMode.sbmOutgoingRequest);
					}
					s = bnd.SaveRequest(doc);
				}
				finally
				{
					FreeObject(ref bnd);
				}
			}
			finally
			{
				FreeObject(ref doc);
			}

			HTTPCli = new TElHTTPSClient();
			try
			{
				mem = new MemoryStream();
				try
				{
					// Server certificate checks on this connection go through
					// DoCertificateValidate.
					HTTPCli.OnCertificateValidate += DoCertificateValidate;
					HTTPCli.OutputStream = mem;
					HTTPCli.RequestHeaders.Add("SOAPAction: http://www.oasis-open.org/committees/security");
					HTTPCli.RequestHeaders.Add("Cache-Control: no-cache, no-store");
					HTTPCli.RequestHeaders.Add("Pragma: no-cache");
					HTTPCli.RequestParameters.ContentType = "application/soap+xml; charset=utf-8";
					// Runs after the default headers are added, so the caller can change or extend
					// them.
					if(FOnBeforeHTTPSClientUse != null)
					{
						FOnBeforeHTTPSClientUse(this, HTTPCli);
					}
					Status = HTTPCli.Post(ep.Location, s);
					SBUtils.__Global.ReleaseString(ref s);
					// Integer division accepts statuses 200 to 399. For example, 302 / 200 = 1 is
					// accepted, while 404 / 200 = 2 returns null.
					if (Status / 200 != 1)
						return _result;
					bnd = new TElSAMLSOAPBinding();
					try
					{
						bnd.OnXMLPrepared += FOnBindingXMLPreparedEvent;
						if(FOnBeforeBindingUse != null)
						{
							FOnBeforeBindingUse(this, bnd, TSBSAMLBindingMode.sbmIncomingResponse);
						}
						mem.Position = 0;
						s = SBXMLSAMLCore.__Global.StreamToStr(mem);
						respre = bnd.LoadResponse(s);
						SBUtils.__Global.ReleaseString(ref s);
					}
					finally
					{
						FreeObject(ref bnd);
					}
				}
				finally
				{
					FreeObject(ref mem);
				}
			}
			finally
			{
				FreeObject(ref HTTPCli);
			}
			doc = new TElXMLDOMDocument();
			try
			{
				mem = new MemoryStream();
				try
				{
					// The unwrapped SOAP payload is converted to bytes and loaded from a rewound
					// stream into a new DOM document.
					B = SBUtils.__Global.BytesOfString(respre);
					mem.Write(B, 0, B!=null ? (B).Length : 0);
					mem.Position = 0;
					SBUtils.__Global.ReleaseArray(ref B);
					SBUtils.__Global.ReleaseString(ref respre);
					doc.LoadFromStream(mem);
					// CreateByRequest picks the response type that matches the request, and the
					// DOM root is then parsed into it.
					resp = TElSAMLStatusResponseType.CreateByRequest(Request);
					resp.LoadFromXML(doc.DocumentElement);
					_result = new TElSAMLRequestResult(doc, resp);
				}
				finally
				{
					FreeObject(ref mem);
				}
			}
			catch (System.Exception)
			{
				// On failure, whatever was created is freed before rethrowing. _result is assigned
				// last, so it is normally still null here.
				FreeObject(ref resp);
				FreeObject(ref doc);
				FreeObject(ref _result);
				throw;
			}
			return _result;
		}

		/// <summary>
		/// Returns the position at which the endpoint was added. When OwnLists is true, Destroy
		/// later frees the endpoint.
		/// </summary>
		public int AddIDPSingleSignOnService(TElSAMLEndpoint Endpoint)
		{
			int _result = FIDPSingleSignOnServices.Add(Endpoint);
			return _result;
		}

		public int AddIDPSingleLogoutService(TElSAMLEndpoint Endpoint)
		{
			int _result = FIDPSingleLogoutServices.Add(Endpoint);
			return _result;
		}

		public int AddIDPArtifactResolutionService(TElSAMLEndpoint Endpoint)
		{
			int _result = FIDPArtifactResolutionServices.Add(Endpoint);
			return _result;
		}

		public int AddIDPAttributeQueryService(TElSAMLEndpoint Endpoint)
		{
			int _result = FIDPAttributeQueryServices.Add(Endpoint);
			return _result;
		}

		public void RemoveIDPSingleSignOnService(int Index)
		{
			// An index outside the list is ignored without error.
			if ((Index >= 0) && (Index < FIDPSingleSignOnServices.Count))
				FIDPSingleSignOnServices.RemoveAt(Index);
		}

		public void RemoveIDPSingleLogoutService(int Index)
		{
			if ((Index >= 0) && (Index < FIDPSingleLogoutServices.Count))
				FIDPSingleLogoutServices.RemoveAt(Index);
		}

		public void RemoveIDPArtifactResolutionService(int Index)
		{
			if ((Index >= 0) && (Index < FIDPArtifactResolutionServices.Count))
				FIDPArtifactResolutionServices.RemoveAt(Index);
		}

		public void RemoveIDPAttributeQueryService(int Index)
		{
			if ((Index >= 0) && (Index < FIDPAttributeQueryServices.Count))
				FIDPAttributeQueryServices.RemoveAt(Index);
		}

		/// <summary>
		/// Exposes the inner HTTPS server so its settings can be changed directly.
		/// </summary>
		public TElHTTPSServer Control
		{
			get { return FHTTPSServer; }
		}

		public TElStringList ProtectedResources
		{
			get { return FProtectedResources; }
		}

		/// <summary>
		/// C# allows only one int indexer per class, so this one is named IDPSingleSignOnServices.
		/// The other three lists use get_ methods marked SpecialName instead.
		/// </summary>
		[IndexerName("IDPSingleSignOnServices")]
		public TElSAMLEndpoint this[int Index]
		{
			get
			{
				TElSAMLServiceProvider __This0 = this;
				TElSAMLEndpoint _result = __This0.GetIDPSingleSignOnService(Index);
				return _result;
			}
		}

		[SpecialName]
		public TElSAMLEndpoint get_IDPSingleLogoutServices(int Index)
		{
			TElSAMLServiceProvider __This0 = this;
			TElSAMLEndpoint _result = __This0.GetIDPSingleLogoutService(Index);
			return _result;
		}

		[SpecialName]
		public TElSAMLEndpoint get_IDPArtifactResolutionServices(int Index)
		{
			TElSAMLServiceProvider __This0 = this;
			TElSAMLEndpoint _result = __This0.GetIDPArtifactResolutionService(Index);
			return _result;
		}

		[SpecialName]
		public TElSAMLEndpoint get_IDPAttributeQueryServices(int Index)
		{
			TElSAMLServiceProvider __This0 = this;
			TElSAMLEndpoint _result = __This0.GetIDPAttributeQueryService(Index);
			return _result;
		}

		public int IDPSingleSignOnServiceCount
		{
			get
			{
				TElSAMLServiceProvider __This0 = this;
				int _result = __This0.GetIDPSingleSignOnServiceCount();
				return _result;
			}
		}

		public int IDPSingleLogoutServiceCount
		{
			get
			{
				TElSAMLServiceProvider __This0 = this;
				int _result = __This0.GetIDPSingleLogoutServiceCount();
				return _result;
			}
		}

		public int IDPArtifactResolutionServiceCount
		{
			get
			{
				TElSAMLServiceProvider __This0 = this;
				int _result = __This0.GetIDPArtifactResolutionServiceCount();
				return _result;
			}
		}

		public int IDPAttributeQueryServiceCount
		{
			get
			{
				TElSAMLServiceProvider __This0 = this;
				int _result = __This0.GetIDPAttributeQueryServiceCount();
				return _result;
			}
		}

		public byte[] SourceID
		{
			get
			{
				TElSAMLServiceProvider __This0 = this;
				byte[] _result = __This0.GetSourceID();
				return _result;
			}

			set
			{
				TElSAMLServiceProvider __This0 = this;
				__This0.SetSourceID(value);
			}
		}

		/// <summary>
		/// The getter reads the field directly, while the setter goes through SetIDPSourceID.
		/// </summary>
		public byte[] IDPSourceID
		{
			get { return FIDPSourceID; }

			set
			{
				TElSAMLServiceProvider __This0 = this;
				__This0.SetIDPSourceID(value);
			}
		}

		public bool AutoIDPSourceID
		{
			get { return FAutoIDPSourceID; }
			set
			{
				FAutoIDPSourceID = value;
			}
		}

		/// <summary>
		/// Reflects the inner server's Active state through GetActive.
		/// </summary>
		public bool Active
		{
			get
			{
				bool _result = GetActive();
				return _result;
			}
		}

		public TElSAMLSPSession CurrentSession
		{
			get
			{
				TElSAMLSPSession _result = FCurrentSession;
				return _result;
			}
		}

		/// <summary>
		/// Setting a value goes through SetMetadata. Destroy frees FMetadata only if FOwnMetadata
		/// is set.
		/// </summary>
		public TElSAMLMetadata Metadata
		{
			get { return FMetadata; }
			set
			{
				TElSAMLServiceProvider __This0 = this;
				__This0.SetMetadata(value);
			}
		}

		public bool CacheMetadata
		{
			get { return FCacheMetadata; }
			set
			{
				FCacheMetadata = value;
			}
		}

		public bool UseZeroIndexForDefaultServices
		{
			get { return FUseZeroIndexForDefaultServices; }
			set
			{
				FUseZeroIndexForDefaultServices = value;
			}
		}

		public int SendBufferSize
		{
			get { return FSendBufferSize; }
			set
			{
				FSendBufferSize = value;
			}
		}

		public string ServerName
		{
			get { return FServerName; }
			set
			{
				FServerName = value;
			}
		}

		public TElCustomSessionManager SessionManager
		{
			get { return FSessionMgr; }
			set
			{
				FSessionMgr = value;
			}
		}

		public TElSAMLCustomOneTimeUseCache AssertionsOneTimeUseCache
		{
			get { return FAssertionsOneTimeUseCache; }
			set
			{
				FAssertionsOneTimeUseCache = value;
			}
		}

		public string URL
		{
			get { return FURL; }
			set
			{
				FURL = value;
			}
		}

		/// <summary>
		/// SPToIDPBinding holds a single binding bit, 8 by default.
		/// </summary>
		public short SPToIDPBinding
		{
			get { return FSPToIDPBinding; }
			set
			{
				FSPToIDPBinding = value;
			}
		}

		public short PreferredIDPToSPBinding
		{
			get { return FPreferredIDPToSPBinding; }
			set
			{
				FPreferredIDPToSPBinding = value;
			}
		}

		/// <summary>
		/// A bit mask. SaveMetadata emits SLS entries only for bits 8 and 16.
		/// </summary>
		public short SingleLogoutServiceBindings
		{
			get { return FSLSBindings; }
			set
			{
				FSLSBindings = value;
			}
		}

		/// <summary>
		/// A bit mask. SaveMetadata emits ACS entries for bits 8, 16 and 32.
		/// </summary>
		public short AssertionConsumerServiceBindings
		{
			get { return FACSBindings; }
			set
			{
				FACSBindings = value;
			}
		}

		public short ArtifactResolutionServiceBindings
		{
			get { return FARSBindings; }
		}

		/// <summary>
		/// SaveMetadata joins URL and this path to form the EntityID.
		/// </summary>
		public string MetadataURL
		{
			get { return FMetadataURL; }
			set
			{
				FMetadataURL = value;
			}
		}

		public string AssertionConsumerService
		{
			get { return FACS; }
			set
			{
				FACS = value;
			}
		}

		public string SingleLogoutService
		{
			get { return FSLS; }
			set
			{
				FSLS = value;
			}
		}

		/// <summary>
		/// An empty value leaves the ArtifactResolutionService out of the saved metadata.
		/// </summary>
		public string ArtifactResolutionService
		{
			get { return FARS; }
			set
			{
				FARS = value;
			}
		}

		public string LogoutPage
		{
			get { return FLogoutPage; }
			set
			{
				FLogoutPage = value;
			}
		}

		public string Issuer
		{
			get { return FIssuer; }
			set
			{
				FIssuer = value;
			}
		}

		public string SessionCookieName
		{
			get { return FSessionCookieName; }
			set
			{
				FSessionCookieName = value;
			}
		}

		public string SAMLSessionCookieName
		{
			get { return FSAMLSessionCookieName; }
			set
			{
				FSAMLSessionCookieName = value;
			}
		}

		public TElX509Certificate IDPSigningCertificate
		{
			get { return FIDPSigningCertificate; }

			set
			{
				TElSAMLServiceProvider __This0 = this;
				__This0.SetIDPSigningCertificate(value);
			}
		}

		public TElX509Certificate IDPEncryptionCertificate
		{
			get { return FIDPEncryptionCertificate; }

			set
			{
				TElSAMLServiceProvider __This0 = this;
				__This0.SetIDPEncryptionCertificate(value);
			}
		}

		/// <summary>
		/// Used by LoadIDPMetadata to attach a signature handler to metadata being loaded.
		/// </summary>
		public TElX509Certificate IDPMetaSigningCertificate
		{
			get { return FIDPMetaSigningCertificate; }

			set
			{
				TElSAMLServiceProvider __This0 = this;
				__This0.SetIDPMetaSigningCertificate(value);
			}
		}

		public bool IDPAllowCreateIdentifier
		{
			get { return FIDPAllowCreateIdentifier; }
			set
			{
				FIDPAllowCreateIdentifier = value;
			}
		}

		public TElStringList IDPNameIDFormats
		{
			get { return FIDPNameIDFormats; }
		}

		/// <summary>
		/// The setter does no range check against IDPNameIDFormats.
		/// </summary>
		public int IDPNameIDFormatIndex
		{
			get { return FIDPNameIDFormatIndex; }
			set
			{
				FIDPNameIDFormatIndex = value;
			}
		}

		public string IDPPreferredNameIDFormat
		{
			get { return FIDPPreferredNameIDFormat; }
			set
			{
				FIDPPreferredNameIDFormat = value;
			}
		}

		public TSBSAMLAccessLevel AccessLevel
		{
			get { return FAccessLevel; }
			set
			{
				FAccessLevel = value;
			}
		}

		/// <summary>
		/// Defaults to 7,200,000 in the constructor.
		/// </summary>
		public int SessionTTL
		{
			get { return FSessionTTL; }
			set
			{
				FSessionTTL = value;
			}
		}

		public int MaxIssueInstantTimeDiff
		{
			get { return FMaxIssueInstantTimeDiff; }
			set
			{
				FMaxIssueInstantTimeDiff = value;
			}
		}

		/// <summary>
		/// Besides its own use, this also sets AuthnRequestsSigned in the saved metadata.
		/// </summary>
		public bool SignAuthnRequests
		{
			get { return FSignAuthnRequests; }
			set
			{
				FSignAuthnRequests = value;
			}
		}

		public bool SignLogoutRequests
		{
			get { return FSignLogoutRequests; }
			set
			{
				FSignLogoutRequests = value;
			}
		}

		public bool SignArtifactResolveRequests
		{
			get { return FSignArtifactResolveRequests; }
			set
			{
				FSignArtifactResolveRequests = value;
			}
		}

		/// <summary>
		/// Also advertised as WantAssertionsSigned in the saved metadata.
		/// </summary>
		public bool WantAssertionsSigned
		{
			get { return FWantAssertionsSigned; }
			set
			{
				FWantAssertionsSigned = value;
			}
		}

		public TElCustomCertStorage CertStorage
		{
			get { return FCertStorage; }
			set
			{
				FCertStorage = value;
			}
		}

		/// <summary>
		/// Published as the signing key descriptor by SaveMetadata. Destroy frees the stored
		/// certificate.
		/// </summary>
		public TElX509Certificate SigningCertificate
		{
			get { return FSigningCertificate; }

			set
			{
				TElSAMLServiceProvider __This0 = this;
				__This0.SetSigningCertificate(value);
			}
		}

        
	}
}

#pragma warning restore 1591
