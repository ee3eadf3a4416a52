using System;
using System.Configuration.Assemblies;
using System.Runtime.InteropServices.ComTypes;

namespace SBSAMLIdentityProvider
{
	public class TElSimpleSAMLIdPServerSessionThread : SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread
	{
        private TElSAMLIdentityProvider FServer;

		private TElSimpleSAMLIdPServer GetOwner()
		{
		    var owner = (FOwner as TElSimpleSAMLIdPServer);
		    return 
                owner;
		}
		
        protected internal override SBBaseClasses.TElTransportControlBase CreateTransport()
        {
            FServer = new TElSAMLIdentityProvider();
            SBBaseClasses.TElTransportControlBase result = FServer;
            return result;
        }

        protected internal override SBSSLServer.TElSSLServer GetSSLServer()
        {
            SBSSLServer.TElSSLServer result;
            if (FServer != null)
            {
                result = FServer.FHTTPSServer.SSLServer;
            }
            else
            {
                result = null;
            }
            return result;
        }

        protected internal override void Setup()
        {
            var owner = GetOwner();

            FServer.OwnLists = false;

            FServer.Control.SSLMode = owner.UseTLS;
            FServer.Control.CertStorage = owner.CertStorage;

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
            
            FServer.URL = owner.URL;
            FServer.ServerName = owner.ServerName;
            FServer.MetadataURL = owner.MetadataURL;
            FServer.SignMetadata = owner.SignMetadata;
            FServer.SessionCookieName = owner.SessionCookieName;
            FServer.SessionTTL = owner.SessionTTL;

            FServer.SigningCertificate = owner.SigningCertificate;
            FServer.CertStorage = owner.SigningCertStorage;

            FServer.EncryptionCertificate = owner.EncryptionCertificate;
            
            FServer.MetaSigningCertificate = owner.MetaSigningCertificate;

            FServer.SessionManager = owner.SessionManager;

            FServer.SingleLogoutServiceBindings = owner.SingleLogoutServiceBindings;
            FServer.SingleLogoutService = owner.SingleLogoutService;
            FServer.AccessLevel = owner.AccessLevel;
            FServer.MaxIssueInstantTimeDiff = owner.MaxIssueInstantTimeDiff;

            var tmpOwner = owner;
            FServer.ArtifactResolutionService = tmpOwner.ArtifactResolutionService;
            FServer.ArtifactStorage = tmpOwner.ArtifactStorage;

            FServer.SupportedAuthnContextClasses.Assign(tmpOwner.SupportedAuthnContextClasses);

            // assign special IDP parts here            
            FServer.SingleSignOnService = tmpOwner.SingleSignOnService;
            FServer.ArtifactResolutionService = tmpOwner.ArtifactResolutionService;
            FServer.AttributeQueryService = tmpOwner.AttributeQueryService;
            FServer.AuthSource = tmpOwner.AuthSource;
            FServer.WantAuthnRequestsSigned = tmpOwner.WantAuthnRequestsSigned;
            FServer.ConfirmationCertificate = tmpOwner.ConfirmationCertificate;
            FServer.SingleSignOnServiceBindings = tmpOwner.SingleSignOnServiceBindings;
            FServer.AuthFormTemplate =  tmpOwner.AuthFormTemplate;
            FServer.LoginAttemptsLimit = tmpOwner.LoginAttemptsLimit;
            FServer.AssertionsTTL = tmpOwner.AssertionsTTL;
            FServer.AssertionsOneTimeUse = tmpOwner.AssertionsOneTimeUse;
            FServer.SignResponse = tmpOwner.SignResponse;
            FServer.SignAssertions = tmpOwner.SignAssertions;
            FServer.PreferredSingleSignOnResponseBinding = tmpOwner.PreferredSingleSignOnResponseBinding;
            FServer.PreferredSingleLogoutResponseBinding = tmpOwner.PreferredSingleLogoutResponseBinding;
            FServer.EncryptAssertions = tmpOwner.EncryptAssertions;
            FServer.DefaultPassiveAuthnContextClassRef = tmpOwner.DefaultPassiveAuthnContextClassRef;
            FServer.SubjectConfirmationMethod = tmpOwner.SubjectConfirmationMethod;
            FServer.DefaultNameIDPolicyFormat = tmpOwner.DefaultNameIDPolicyFormat;
            FServer.NotBeforeTimeout = tmpOwner.NotBeforeTimeout;
            FServer.AllowIDPSSO = tmpOwner.AllowIDPSSO;
            FServer.IDPSSOPage = tmpOwner.IDPSSOPage;
            FServer.CompatibilityOptions = tmpOwner.CompatibilityOptions;
            
            FServer.OnCertificateValidate += DoSrvCertificateValidate;
            FServer.OnChooseAuthnContext += DoSrvChooseAuthnContext;
            FServer.OnChooseNameIDPolicyFormat += DoSrvChooseNameIDPolicyFormat;
            FServer.OnPageContent += DoSrvPageContent;

            for (int i = 0, range_2 = tmpOwner.ServiceProviderCount - 1; i <= range_2; i++)
            {
                FServer.AddServiceProvider(tmpOwner[i]);
            }

            for (int i = 0, range_2 = tmpOwner.IdPSSOLinkCount - 1; i <= range_2; i++)
            {
                FServer.AddIdPSSOLink(tmpOwner.get_IdPSSOLinks(i));
            }
        }

        protected internal override SBX509.TElX509Certificate GetBindingVerificationCert()
        {
            SBX509.TElX509Certificate result;
            result = null;
            if ((Owner as TElSimpleSAMLIdPServer).ServiceProviderCount == 1)
            {
                result = (Owner as TElSimpleSAMLIdPServer)[0].SigningCertificate;
            }
            
            return result;
        }

		protected internal void DoSrvCertificateValidate(object Sender, 
            SBX509.TElX509Certificate X509Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
            Validity = SBX509.TSBCertificateValidity.cvOk;
			if ((Owner as TElSimpleSAMLIdPServer).FOnCertificateValidate != null)
            {
                (Owner as TElSimpleSAMLIdPServer).FOnCertificateValidate(this, X509Certificate, ref Validity, ref Reason);
            }
		}	
		
		protected internal void DoSrvPageContent(object Sender, 
		    SBHTTPSServer.TElHTTPServerRequestParams Request, 
            SBHTTPSServer.TElHTTPServerResponseParams Response, 
			ref byte[] Content, ref int Size)
		{
		    int outLen;
		    byte[] tmp = SBStrUtils.__Global.StrToUTF8((Owner as TElSimpleSAMLIdPServer).IDPSSOPageContent);
		    int pageLen = ((tmp != null) ? tmp.Length : 0);
		    outLen = pageLen;
		    
		    if (outLen > 0)
            {
                if (Size <= 0)
                {
                    Size = outLen;
                }
                else if (Size > 0)
                {
                    SBUtils.__Global.SBMove(tmp, 0, Content, 0, Size);
                }
            }
            SBUtils.__Global.ReleaseArray(ref tmp);
		    
		    if ((Owner as TElSimpleSAMLIdPServer).FOnPageContentEvent != null)
            {
                (Owner as TElSimpleSAMLIdPServer).FOnPageContentEvent(this, Request, Response, ref Content, ref Size);
            }
		}
		
		protected internal void DoSrvChooseAuthnContext(object Sender, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement Request, 
		    ref string AuthnContextClassRef)
		{
			if ((Owner as TElSimpleSAMLIdPServer).FOnChooseAuthnContext != null)
            {
                (Owner as TElSimpleSAMLIdPServer).FOnChooseAuthnContext(this, Request, ref AuthnContextClassRef);
            }
		}
		
		protected internal void DoSrvChooseNameIDPolicyFormat(object Sender, TElSAMLIDPSession Session, ref string NameIDPolicy)
		{
			if ((Owner as TElSimpleSAMLIdPServer).FOnChooseNameIDPolicyFormat != null)
            {
                (Owner as TElSimpleSAMLIdPServer).FOnChooseNameIDPolicyFormat(this, Session, ref NameIDPolicy);
            }
		}

		public new class MetaClass : SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread.MetaClass
		{
			public static readonly TElSimpleSAMLIdPServerSessionThread.MetaClass Instance;
			
			protected MetaClass() { }
			
			static MetaClass()
			{
				Instance = new TElSimpleSAMLIdPServerSessionThread.MetaClass();
			}
			
			
			public override System.Type ActualType()
			{
				return typeof(TElSimpleSAMLIdPServerSessionThread);
			}
            public object @new()
            {
                return new TElSimpleSAMLIdPServerSessionThread();
            }
		}

		public override SBThreading.TElThread.MetaClass GetMetaClass()
		{
			return TElSimpleSAMLIdPServerSessionThread.MetaClass.Instance;
		}
	}
}
