using System;
using SBX509;
using System.Threading;

using SBSSLServer;
using SBTypes;
using SBXMLCore;
using SBXMLSAMLProtocol;
using SBUtils;
using SBBaseClasses;
using SBStrUtils;
using SBArrayUtils;
using SBXMLSAMLCommon;
using SBXMLSAMLMetadata;
using SBXMLSAMLBind;
using SBXMLSAMLCore;
using SBLists;
using SBSharedResource;
using SBStringList;
using SBThreading;

namespace SBSAMLServiceProvider
{
public class TElSimpleSAMLSPServerSessionThread : TElSimpleSAMLServerSessionThread
{
	public override SBThreading.TElThread.MetaClass GetMetaClass()
	{
		return TElSimpleSAMLSPServerSessionThread.MetaClass.Instance;
	}
	
	public class MetaClass : TElSimpleSAMLServerSessionThread.MetaClass
	{
		
		public static readonly TElSimpleSAMLSPServerSessionThread.MetaClass Instance;
		static MetaClass()
		{
			Instance = new TElSimpleSAMLSPServerSessionThread.MetaClass();
		}
		
		protected MetaClass() : base()
		{
		}
		
		public override Type ActualType()
		{
			return typeof(TElSimpleSAMLSPServerSessionThread);
		}
		
		public object @new()
		{
			return new TElSimpleSAMLSPServerSessionThread();
		}
	}
	private TElSAMLServiceProvider FServer;
	private TElSimpleSAMLSPServer GetOwner()
	{
		TElSimpleSAMLSPServer owner = FOwner as TElSimpleSAMLSPServer;
		return owner;
	}
	
	protected internal override void Setup()
	{
		// OwnLists is set false before anything else is assigned, so the lists and objects taken
		// from the owner below are handed over on those terms rather than as the provider's own.
		FServer.OwnLists = false;
		FServer.Control.SSLMode = GetOwner().UseTLS;
		FServer.Control.CertStorage = GetOwner().CertStorage;
		FServer.OnSend += DoSrvSend;
		FServer.OnReceive += DoSrvReceive;
		FServer.OnOpenConnection += DoSrvOpen;
		FServer.OnCloseConnection += DoSrvClose;
		FServer.OnSSLError += DoSSLError;
		FServer.OnSessionCreate += DoSrvSessionCreate;
		FServer.OnSessionDestroy += DoSrvSessionDestroy;
		FServer.OnLogout += DoSrvLogout;
		FServer.OnBeforeHTTPSServerUse += DoSrvBeforeHTTPSServerUse;
		FServer.OnBeforeHTTPSClientUse += DoSrvBeforeHTTPSClientUse;
		FServer.OnRequestPrepared += DoSrvRequestPrepared;
		FServer.OnRequestReceived += DoSrvRequestReceived;
		FServer.OnResponseReceived += DoSrvResponseReceived;
		FServer.OnResponsePrepared += DoSrvResponsePrepared;
		FServer.OnMetadataPrepared += DoSrvMetadataPrepared;
		FServer.OnBindingXMLPrepared += DoSrvBindingXMLPrepared;
		FServer.OnBeforeBindingUse += DoSrvBeforeBindingUse;
		FServer.OnResponseStatusCode += DoSrvResponseStatusCode;
		FServer.OnResponderError += DoSrvResponderError;
		FServer.URL = GetOwner().URL;
		FServer.ServerName = GetOwner().ServerName;
		FServer.MetadataURL = GetOwner().MetadataURL;
		FServer.SignMetadata = GetOwner().SignMetadata;
		FServer.SessionCookieName = GetOwner().SessionCookieName;
		FServer.SAMLSessionCookieName = GetOwner().SAMLSessionCookieName;
		FServer.SessionTTL = GetOwner().SessionTTL;
		FServer.SigningCertificate = GetOwner().SigningCertificate;
		FServer.CertStorage = GetOwner().SigningCertStorage;
		FServer.EncryptionCertificate = GetOwner().EncryptionCertificate;
		FServer.MetaSigningCertificate = GetOwner().MetaSigningCertificate;
		FServer.AccessLevel = GetOwner().AccessLevel;
		FServer.MaxIssueInstantTimeDiff = GetOwner().MaxIssueInstantTimeDiff;
		FServer.SessionManager = GetOwner().SessionManager;
		FServer.SingleLogoutService = GetOwner().SingleLogoutService;
		FServer.UseZeroIndexForDefaultServices = GetOwner().UseZeroIndexForDefaultServices;
		// Setup reads both GetOwner() and Owner; each is a cast of the owner to
		// TElSimpleSAMLSPServer, so if the owner is of another type GetOwner() yields null and the
		// earlier lines throw before this cast is reached.
		TElSimpleSAMLSPServer srv = (TElSimpleSAMLSPServer)Owner;
		// SourceID and IDPSourceID are copied only when non-empty, so an empty owner value leaves
		// whatever the provider already holds instead of clearing it.
		if (SBArrayUtils.__Global.Length(srv.SourceID) > 0)
		{
			FServer.SourceID = srv.SourceID;
		}
		
		if (SBArrayUtils.__Global.Length(srv.IDPSourceID) > 0)
		{
			FServer.IDPSourceID = srv.IDPSourceID;
		}
		
		// The do/while runs only when the count is at least 1; with a count of 0, l_stop is -1 and
		// the guard skips the body. A count of 3 gives l_stop 2 and l_stop_ 3, so indexes 0, 1 and
		// 2 are added.
		int i = 0;
		int l_stop = srv.IDPSingleSignOnServiceCount - 1;
		if (i <= l_stop)
		{
			int l_stop_ = l_stop + 1;
			do
			{
				// Services are appended to the provider, not replaced, so calling Setup twice on
				// the same provider would add each one again.
				FServer.AddIDPSingleSignOnService(srv[i]);
				i++;
			}
			while (i != l_stop_);
		}
		
		l_stop = srv.IDPSingleLogoutServiceCount - 1;
		i = 0;
		if (i <= l_stop)
		{
			int l_stop_ = l_stop + 1;
			do
			{
				FServer.AddIDPSingleLogoutService(srv.get_IDPSingleLogoutServices(i));
				i++;
			}
			while (i != l_stop_);
		}
		
		l_stop = srv.IDPArtifactResolutionServiceCount - 1;
		i = 0;
		if (i <= l_stop)
		{
			int l_stop_ = l_stop + 1;
			do
			{
				FServer.AddIDPArtifactResolutionService(srv.get_IDPArtifactResolutionServices(i));
				i++;
			}
			while (i != l_stop_);
		}
		
		l_stop = srv.IDPAttributeQueryServiceCount - 1;
		i = 0;
		if (i <= l_stop)
		{
			int l_stop_ = l_stop + 1;
			do
			{
				FServer.AddIDPAttributeQueryService(srv.get_IDPAttributeQueryServices(i));
				i++;
			}
			while (i != l_stop_);
		}
		
		// Assign copies the entries of the owner's lists into the provider's own list objects,
		// while the plain assignments below share the owner's object references.
		FServer.ProtectedResources.Assign(srv.ProtectedResources);
		FServer.IDPNameIDFormats.Assign(srv.IDPNameIDFormats);
		FServer.Metadata = srv.Metadata;
		FServer.CacheMetadata = srv.CacheMetadata;
		FServer.AutoIDPSourceID = srv.AutoIDPSourceID;
		FServer.AssertionsOneTimeUseCache = srv.AssertionsOneTimeUseCache;
		FServer.SPToIDPBinding = srv.SPToIDPBinding;
		FServer.PreferredIDPToSPBinding = srv.PreferredIDPToSPBinding;
		FServer.SingleLogoutServiceBindings = srv.SingleLogoutServiceBindings;
		FServer.AssertionConsumerServiceBindings = srv.AssertionConsumerServiceBindings;
		FServer.AssertionConsumerService = srv.AssertionConsumerService;
		FServer.ArtifactResolutionService = srv.ArtifactResolutionService;
		FServer.LogoutPage = srv.LogoutPage;
		FServer.Issuer = srv.Issuer;
		FServer.SendBufferSize = srv.SendBufferSize;
		FServer.IDPSigningCertificate = srv.IDPSigningCertificate;
		FServer.IDPEncryptionCertificate = srv.IDPEncryptionCertificate;
		FServer.IDPMetaSigningCertificate = srv.IDPMetaSigningCertificate;
		FServer.IDPAllowCreateIdentifier = srv.IDPAllowCreateIdentifier;
		FServer.IDPNameIDFormatIndex = srv.IDPNameIDFormatIndex;
		FServer.IDPPreferredNameIDFormat = srv.IDPPreferredNameIDFormat;
		FServer.SignAuthnRequests = srv.SignAuthnRequests;
		FServer.SignLogoutRequests = srv.SignLogoutRequests;
		FServer.SignArtifactResolveRequests = srv.SignArtifactResolveRequests;
		FServer.WantAssertionsSigned = srv.WantAssertionsSigned;
		FServer.RedirectOnLogoutPage = srv.RedirectOnLogoutPage;
		FServer.ArtifactStorage = srv.ArtifactStorage;
		FServer.RedirectToSuppliedResource = srv.RedirectToSuppliedResource;
		FServer.IDPEntityID = srv.IDPEntityID;
		// These seven handlers are attached after the settings are copied, unlike the earlier
		// ones; each wrapper forwards to the owner's matching handler only when one is set.
		FServer.OnChangeSessionStage += DoSrvChangeSPSessionStage;
		FServer.OnResourceRequested += DoSrvResourceRequested;
		FServer.OnResourceOpen += DoSrvResourceOpen;
		FServer.OnResourceRead += DoSrvResourceRead;
		FServer.OnResourceClose += DoSrvResourceClose;
		FServer.OnChooseMetadataIDPDescriptor += DoSrvChooseMetadataIDPDescriptor;
		FServer.OnChooseNameIDPolicy += DoSrvChooseNameIDPolicy;
	}
	
	/// <summary>
	/// The provider is created here and also returned as the transport, so FServer stays null until
	/// the base class calls this; GetSSLServer checks for that null.
	/// </summary>
	protected internal override TElTransportControlBase CreateTransport()
	{
		FServer = new TElSAMLServiceProvider();
		return FServer;
	}
	
	protected internal override TElSSLServer GetSSLServer()
	{
		// Returns null while no provider exists instead of dereferencing FServer.
		TElSSLServer result = FServer == null ? null : FServer.FHTTPSServer.SSLServer;
		return result;
	}
	
	protected internal override SBX509.TElX509Certificate GetBindingVerificationCert()
	{
		// Binding signatures are checked against the identity provider's signing certificate held
		// by the owner, not the SP's own certificate.
		SBX509.TElX509Certificate result = (Owner as TElSimpleSAMLSPServer).IDPSigningCertificate;
		return result;
	}
	
	#region Event wrappers
	
	/// <summary>
	/// Each wrapper passes this thread, not the provider, as the sender, so owner handlers see
	/// which session thread raised the event. ref arguments are passed through, so values the
	/// owner's handler sets reach the provider.
	/// </summary>
	protected internal void DoSrvChangeSPSessionStage(Object Sender, TElSAMLSPSession Session, TSBSAMLSPStage Stage)
	{
		if ((Owner as TElSimpleSAMLSPServer).FOnChangeSessionStage != null)
		{
			(Owner as TElSimpleSAMLSPServer).FOnChangeSessionStage(this, Session, Stage);
		}
	}
	
	protected internal void DoSrvChooseNameIDPolicy(Object Sender, TElSAMLSPSession Session, TElSAMLNameIDPolicyElement NameIDPolicy)
	{
		if ((Owner as TElSimpleSAMLSPServer).FOnChooseNameIDPolicy != null)
		{
			(Owner as TElSimpleSAMLSPServer).FOnChooseNameIDPolicy(this, Session, NameIDPolicy);
		}
	}
	
	protected internal void DoSrvResourceRequested(Object Sender, String URL, ref Boolean ResourceProtected, ref Boolean ResourceSpecial)
	{
		if ((Owner as TElSimpleSAMLSPServer).FOnResourceRequested != null)
		{
			(Owner as TElSimpleSAMLSPServer).FOnResourceRequested(this, URL, ref ResourceProtected, ref ResourceSpecial);
		}
	}
	
	protected internal void DoSrvResourceOpen(Object Sender, String URL, ref Object Handle)
	{
		if ((Owner as TElSimpleSAMLSPServer).FOnResourceOpen != null)
		{
			(Owner as TElSimpleSAMLSPServer).FOnResourceOpen(this, URL, ref Handle);
		}
	}
	
	protected internal void DoSrvResourceRead(Object Sender, Object Handle, ref byte[] Buf, ref int Size)
	{
		if ((Owner as TElSimpleSAMLSPServer).FOnResourceRead != null)
		{
			(Owner as TElSimpleSAMLSPServer).FOnResourceRead(this, Handle, ref Buf, ref Size);
		}
	}
	
	protected internal void DoSrvResourceClose(Object Sender, Object Handle)
	{
		if ((Owner as TElSimpleSAMLSPServer).FOnResourceClose != null)
		{
			(Owner as TElSimpleSAMLSPServer).FOnResourceClose(this, Handle);
		}
	}
	
	protected internal void DoSrvChooseMetadataIDPDescriptor(Object Sender, TElSAMLEntityDescriptorElement Descriptor, ref Boolean Stop)
	{
		if ((Owner as TElSimpleSAMLSPServer).FOnChooseMetadataIDPDescriptor != null)
		{
			(Owner as TElSimpleSAMLSPServer).FOnChooseMetadataIDPDescriptor(this, Descriptor, ref Stop);
		}
	}
	
	#endregion
}
}
