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

/// <summary>
/// Per-user SP session; Stage begins at spsStart and the request IDs begin empty.
/// </summary>
public class TElSAMLSPSession : TElSAMLSession
{
	private TSBSAMLSPStage FStage;
	private string FSAMLSession;
	private string FAuthnRequestID;
	private string FLogoutRequestID;
	private bool FSAMLCookieSet;
	private TElSAMLID FNameID;
	private TElStringList FSessionIndexes;
	private bool FRedirected;
	
	public TElSAMLSPSession() : base()
	{
		FSAMLSession = SBStrUtils.__Global.EmptyString;
		FAuthnRequestID = SBStrUtils.__Global.EmptyString;
		FLogoutRequestID = SBStrUtils.__Global.EmptyString;
		FSessionIndexes = new TElStringList();
		FStage = TSBSAMLSPStage.spsStart;
		FSAMLCookieSet = false;
		FRedirected = false;
	}
	
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref FSAMLSession);
		SBUtils.__Global.ReleaseString(ref FAuthnRequestID);
		SBUtils.__Global.ReleaseString(ref FLogoutRequestID);
		// FreeAndNil takes an object by ref, so the field goes through a local and is written
		// back, leaving it null afterwards.
		object indexesObj = FSessionIndexes;
		SBUtils.__Global.FreeAndNil(ref indexesObj);
		FSessionIndexes = (TElStringList)indexesObj;
		if (FNameID != null)
		{
			object nameIDObj = FNameID;
			SBUtils.__Global.FreeAndNil(ref nameIDObj);
			FNameID = (TElSAMLID)nameIDObj;
		}
		
		base.Destroy();
	}
	
	/// <summary>
	/// A new SAMLSession value is drawn each time the session is generated, after the base class
	/// has applied the TTL.
	/// </summary>
	public override void Generate(int TTL)
	{
		base.Generate(TTL);
		FSAMLSession = SBXMLSAMLCore.__Global.RandomString();
	}
	
	public TSBSAMLSPStage Stage
	{
		get { return FStage; }
		set { FStage = value; }
	}
	
	public string SAMLSession
	{
		get { return FSAMLSession; }
		set { FSAMLSession = value; }
	}
	
	public string AuthnRequestID
	{
		get { return FAuthnRequestID; }
		set { FAuthnRequestID = value; }
	}
	
	public string LogoutRequestID
	{
		get { return FLogoutRequestID; }
		set { FLogoutRequestID = value; }
	}
	
	public bool SAMLCookieSet
	{
		get { return FSAMLCookieSet; }
		set { FSAMLCookieSet = value; }
	}
	
	public TElSAMLID NameID
	{
		get { return FNameID; }
		set { FNameID = value; }
	}
	
	public TElStringList SessionIndexes
	{
		get { return FSessionIndexes; }
	}
	
	public bool Redirected
	{
		get { return FRedirected; }
		set { FRedirected = value; }
	}
}

/// <summary>
/// In-memory replay cache: assertions are recorded by ID and IssueInstant, and Find reports a match
/// only when both equal a stored record.
/// </summary>
[SBTypes.PopulateAsyncMethods(true)]
public class TElSAMLMemoryOneTimeUseCache : TElSAMLCustomOneTimeUseCache
{
	protected TElSharedResource FMtx;
	protected ArrayList FList;
	
	public TElSAMLMemoryOneTimeUseCache() : base()
	{
		FMtx = new TElSharedResource();
		FList = new ArrayList();
	}
	
	public override void Destroy()
	{
		// The write lock is taken for the teardown and never released; the mutex itself is freed
		// in finally, so it is disposed even when freeing a record throws.
		FMtx.WaitToWrite();
		try
		{
			TElSAMLOneTimeUseRecord data;
			int i = 0;
			int l_stop = FList.Count - 1;
			if (i <= l_stop)
			{
				int l_stop_ = l_stop + 1;
				do
				{
					data = FList[i] as TElSAMLOneTimeUseRecord;
					object dataObj = data;
					SBUtils.__Global.FreeAndNil(ref dataObj);
					data = (TElSAMLOneTimeUseRecord)dataObj;
					i++;
				}
				while (i != l_stop_);
			}
			
			object listObj = FList;
			SBUtils.__Global.FreeAndNil(ref listObj);
			FList = (ArrayList)listObj;
		}
		finally
		{
			object mtxObj = FMtx;
			SBUtils.__Global.FreeAndNil(ref mtxObj);
			FMtx = (TElSharedResource)mtxObj;
		}
		
		base.Destroy();
	}
	
	/// <summary>
	/// FLocked makes Lock and Unlock non-reentrant: a second Lock while locked does nothing, and
	/// one Unlock releases the lock whatever number of Lock calls came before.
	/// </summary>
	public override void Lock()
	{
		if (!FLocked)
		{
			FMtx.WaitToWrite();
			FLocked = true;
		}
	}
	
	public override void Unlock()
	{
		if (FLocked)
		{
			// The flag is cleared before Done so that the state reads unlocked as soon as another
			// thread can take the mutex.
			FLocked = false;
			FMtx.Done();
		}
	}
	
	public override void Clear()
	{
		Lock();
		try
		{
			TElSAMLOneTimeUseRecord data;
			int i = 0;
			int l_stop = FList.Count - 1;
			if (i <= l_stop)
			{
				int l_stop_ = l_stop + 1;
				do
				{
					data = FList[i] as TElSAMLOneTimeUseRecord;
					object dataObj = data;
					SBUtils.__Global.FreeAndNil(ref dataObj);
					data = (TElSAMLOneTimeUseRecord)dataObj;
					i++;
				}
				while (i != l_stop_);
			}
			
			// Records are freed one by one first because Clear on the list only drops the
			// references.
			FList.Clear();
		}
		finally
		{
			Unlock();
		}
	}
	
	/// <summary>
	/// Add does not check for duplicates; callers are expected to call Find first, and the Find and
	/// Add pair is atomic only if the caller holds Lock across both.
	/// </summary>
	public override int Add(TElSAMLAssertionElement Assertion)
	{
		// The record is built outside the lock to keep the locked section short; the ID is copied
		// by StringSubstring from index 0. The return value is the index the list gives the new
		// record.
		TElSAMLOneTimeUseRecord rec = new TElSAMLOneTimeUseRecord();
		rec.ID = SBStrUtils.__Global.StringSubstring(Assertion.ID, 0);
		rec.IssueInstant = Assertion.IssueInstant;
		Lock();
		try
		{
			return FList.Add(rec);
		}
		finally
		{
			Unlock();
		}
	}
	
	public override Boolean Find(TElSAMLAssertionElement Assertion)
	{
		int i;
		bool result = false;
		Lock();
		try
		{
			int l_stop = FList.Count - 1;
			i = 0;
			if (i <= l_stop)
			{
				int l_stop_ = l_stop + 1;
				do
				{
					// A record matches only when both the ID and the issue instant are equal, so
					// the same ID with a different IssueInstant is not treated as a reuse.
					if (SBStrUtils.__Global.StringEquals(Assertion.ID, (FList[i] as TElSAMLOneTimeUseRecord).ID) && SBUtils.__Global.DateTimeCompare(Assertion.IssueInstant, (FList[i] as TElSAMLOneTimeUseRecord).IssueInstant) == 0)
					{
						result = true;
						break;
					}
					
					i++;
				}
				while (i != l_stop_);
			}
		}
		finally
		{
			Unlock();
		}
		return result;
	}
}

/// <summary>
/// SP-side SAML error; each constructor passes its arguments straight to EElSAMLError.
/// </summary>
public class EElSAMLSPError : EElSAMLError
{
	
	public EElSAMLSPError(string AMessage) : base(AMessage)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
}

/// <summary>
/// Holds the document and the parsed status response as given, with no copy.
/// </summary>
public class TElSAMLRequestResult
{
	private TElXMLDOMDocument FDoc;
	private TElSAMLStatusResponseType FResponse;
	
	public TElSAMLRequestResult(TElXMLDOMDocument Doc, TElSAMLStatusResponseType Response)
	{
		FDoc = Doc;
		FResponse = Response;
	}
	
	public TElXMLDOMDocument Doc
	{
		get { return FDoc; }
	}
	
	public TElSAMLStatusResponseType Response
	{
		get { return FResponse; }
	}
}

public class TElSAMLOneTimeUseRecord : TSBDisposableBase
{
	protected string FID;
	protected DateTime FIssueInstant;
	
	public TElSAMLOneTimeUseRecord()
	{
		FID = SBStrUtils.__Global.EmptyString;
	}
	
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref FID);
		base.Destroy();
	}
	
	public string ID
	{
		get { return FID; }
		set { FID = value; }
	}
	
	public DateTime IssueInstant
	{
		get { return FIssueInstant; }
		set { FIssueInstant = value; }
	}
}

public class __Global
{
	
	public const TSBSAMLSPStage spsStart = TSBSAMLSPStage.spsStart;
	public const TSBSAMLSPStage spsAuthnRequestSent = TSBSAMLSPStage.spsAuthnRequestSent;
	public const TSBSAMLSPStage spsResponseReceived = TSBSAMLSPStage.spsResponseReceived;
	public const TSBSAMLSPStage spsResourceSupplied = TSBSAMLSPStage.spsResourceSupplied;
	public const TSBSAMLSPStage spsLogoutRequestSent = TSBSAMLSPStage.spsLogoutRequestSent;
	public const TSBSAMLSPStage spsLogoutResponseReceived = TSBSAMLSPStage.spsLogoutResponseReceived;
	public const TSBSAMLSPStage spsLogoutRequestRecv = TSBSAMLSPStage.spsLogoutRequestRecv;
	public const TSBSAMLSPStage spsLogoutResponseSent = TSBSAMLSPStage.spsLogoutResponseSent;
	public const TSBSAMLSPStage spsArtifactResolveRecv = TSBSAMLSPStage.spsArtifactResolveRecv;
	public const TSBSAMLSPStage spsArtifactResponseSent = TSBSAMLSPStage.spsArtifactResponseSent;
	public const TSBSAMLSPStage spsFinish = TSBSAMLSPStage.spsFinish;
	internal const string SServerName = "SecureBlackbox SAML SP";
	internal const string SNoSessionManager = "SessionManager property is not assigned";
	internal const string SNoArtifactStorage = "ArtifactStorage property is not assigned";
	internal const string SWrongBinding = "Wrong binding type";
	internal const string SInternalError = "Internal error";
	
	/// <summary>
	/// A URL that starts with '/' is already a path and is returned unchanged; anything else, null
	/// or empty included, goes to ParseURL and only the path part is kept.
	/// </summary>
	internal static string URLExtractPath(string URL)
	{
		string Proto = null;
		string User1 = null;
		string Pass = null;
		string Host = null;
		string PathS = null;
		string Param = null;
		string Frag = null;
		ushort Port = (ushort)0;
		string result;
		if (URL != null && URL.Length > 0 && URL[0] == '/')
		{
			result = URL;
		}
		else
		{
			SBStrUtils.__Global.ParseURL(URL, true, ref Proto, ref User1, ref Pass, ref Host, ref Port, ref PathS, ref Param, ref Frag);
			result = PathS;
		}
		
		// result holds its own reference to the string, so releasing PathS here does not affect
		// the returned value.
		SBUtils.__Global.ReleaseString(ref Proto);
		SBUtils.__Global.ReleaseString(ref User1);
		SBUtils.__Global.ReleaseString(ref Pass);
		SBUtils.__Global.ReleaseString(ref Host);
		SBUtils.__Global.ReleaseString(ref PathS);
		SBUtils.__Global.ReleaseString(ref Param);
		SBUtils.__Global.ReleaseString(ref Frag);
		return result;
	}
}

public class Unit : __Global
{
}
}
