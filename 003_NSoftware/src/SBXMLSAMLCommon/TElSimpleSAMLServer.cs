/*
 * Provides the shared settings and lifecycle for an SSL-based SAML server whose metadata output is
 * left to subclasses. Setting URL parses the address and puts its host into the inherited common
 * name and its port into the inherited port. EnsureKeysReady later uses that common name to
 * generate one self-issued certificate for whichever of the signing, encryption and
 * metadata-signing slots are still empty. The file-name SaveMetadata wraps the abstract stream
 * overload. Event accessors store handlers in protected fields that nothing in this class raises,
 * and Destroy frees strings, metadata and the three certificates before the base teardown.
 */
using System;
using System.Configuration.Assemblies;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices.ComTypes;

namespace SBXMLSAMLCommon
{
using System.Configuration.Assemblies;
using System.IO;
using System.Collections.Generic;

	public abstract class TElSimpleSAMLServer : SBSSLServer.TElSimpleSSLServer
	{
		
		/// <summary>
		/// Holds the address exactly as given to SetURL; the host and port parsed from it live in
		/// inherited fields, so writing FURL directly would leave those stale.
		/// </summary>
		protected internal string FURL;
		protected internal string FServerName;
		protected internal string FMetadataURL;
		protected internal string FSessionCookieName;
		protected internal string FSAMLSessionCookieName;
		protected internal string FSLS;
		protected internal string FARS;
		/// <summary>
		/// The constructor seeds these binding values with 56 and 2; only FSLSBindings has a public
		/// setter.
		/// </summary>
		protected internal short FSLSBindings;
		protected internal short FARSBindings;
		protected internal int FSessionTTL;
		/// <summary>
		/// Stored only; Destroy frees neither this nor FSigningCertStorage, so their lifetime stays
		/// with the code that assigned them.
		/// </summary>
		protected internal TElCustomSessionManager FSessionMgr;
		protected internal int FMaxIssueInstantTimeDiff;
		protected internal TSBSAMLAccessLevel FAccessLevel;
		protected internal bool FSignMetadata;
		protected internal bool FCacheMetadata;
		/// <summary>
		/// Freed in Destroy; nothing in this class fills it.
		/// </summary>
		protected internal SBXMLSAMLMetadata.TElSAMLMetadata FMetadata;
		protected internal SBX509.TElX509Certificate FSigningCertificate;
		protected internal SBX509.TElX509Certificate FEncryptionCertificate;
		protected internal SBX509.TElX509Certificate FMetaSigningCertificate;
		protected internal SBCustomCertStorage.TElCustomCertStorage FSigningCertStorage;
	
		protected internal string FSignatureAlgorithm;
		
		/// <summary>
		/// A null handler slot means no subscriber, because Delegate.Remove returns null once the
		/// last handler is taken out.
		/// </summary>
		protected internal TSBSAMLSessionEvent FOnSessionCreate;
		protected internal TSBSAMLSessionEvent FOnSessionDestroy;
		protected internal TSBSAMLBeforeHTTPSServerUseEvent FOnBeforeHTTPSServerUse;
		protected internal TSBSAMLBeforeHTTPSClientUseEvent FOnBeforeHTTPSClientUse;
		protected internal TSBSAMLRequestPreparedEvent FOnRequestPrepared;
		protected internal TSBSAMLResponsePreparedEvent FOnResponsePrepared;
		protected internal TSBSAMLResponseReceivedEvent FOnResponseReceived;
		protected internal TSBSAMLRequestReceivedEvent FOnRequestReceived;
		protected internal TSBSAMLLogoutEvent FOnLogout;
		protected internal TSBSAMLMetadataPreparedEvent FOnMetadataPrepared;
		protected internal SBXMLSAMLMetadata.TSBSAMLChooseMetadataDescriptorEvent FOnChooseMetadataIDPDescriptor;
		protected internal SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent FOnBindingXMLPreparedEvent;
		protected internal TSBSAMLBeforeBindingUseEvent FOnBeforeBindingUse;
		protected internal TSBSAMLResponderErrorEvent FOnResponderError;
		protected internal TSBSAMLResponseStatusCodeEvent FOnResponseStatusCode;

		/// <summary>
		/// Runs the base preparation first, then fills any empty certificate slot. Assigned slots
		/// are left untouched, so setting all three certificates beforehand skips generation
		/// entirely.
		/// </summary>
		protected internal override void EnsureKeysReady()
		{
		
			base.EnsureKeysReady();

			SBX509Ex.TElX509CertificateEx cert;
			SBX509.TName subject = default(SBX509.TName);
			if ((FSigningCertificate == null) 
				|| (FEncryptionCertificate == null) 
				|| (FMetaSigningCertificate == null))
			{
				// One certificate is generated and shared by every missing slot. For example, if
				// only the encryption certificate was assigned, signing and metadata signing both
				// receive this same generated certificate.
				cert = new SBX509Ex.TElX509CertificateEx(null);
				try
				{

					// Validity runs one year from now. The common name comes from the inherited
					// FCommonName, which SetURL fills from the URL host, so URL should be set
					// before this runs or the name is whatever that field held.
					cert.ValidFrom = SBUtils.__Global.DateTimeNow();
					cert.ValidTo = SBUtils.__Global.DateTimeAddYears(cert.ValidFrom, 1);
						
					subject.CommonName = FCommonName;
					subject.Country = "US";
					subject.Organization = "Example Vendor";
					subject.EMailAddress = "sales@vendor.example";
										
					// Issuer and subject are the same name, so the certificate is self-issued.
					cert.SetIssuer(subject);
					cert.SetSubject(subject);

					// Key usage covers both signing and encipherment, since this one certificate
					// may fill the signing and encryption slots together.
					cert.Extensions.KeyUsage.KeyAgreement = true;
					cert.Extensions.KeyUsage.DigitalSignature = true;
					cert.Extensions.KeyUsage.KeyEncipherment = true;
					cert.Extensions.KeyUsage.DataEncipherment = true;
					cert.Extensions.KeyUsage.NonRepudiation = true;
					cert.Extensions.KeyUsage.KeyCertSign = true;
					cert.Extensions.Included = cert.Extensions.Included | 4;
					cert.Generate(8, 64);
					
					// Assignment goes through the properties, so each slot is set by
					// __Global.SetCertificate rather than by storing the reference directly.
					if (FSigningCertificate == null)
						SigningCertificate = cert;

					if (FEncryptionCertificate == null)
						EncryptionCertificate = cert;

					if (FMetaSigningCertificate == null)
						MetaSigningCertificate = cert;

				}
				finally
				{
					// The local certificate is released in finally whether generation succeeds or
					// throws; each slot keeps whatever SetCertificate stored for it. The object
					// temporary is needed because a ref argument must match the parameter type
					// exactly, and the cast restores the nulled result.
					object tempCert = cert;
					SBUtils.__Global.FreeAndNil(ref tempCert);
					cert = (SBX509Ex.TElX509CertificateEx)tempCert;
				}	
			}

		}
		/// <summary>
		/// All three setters hand the field by ref to __Global.SetCertificate, so certificate
		/// replacement is handled in one place; the public properties call these.
		/// </summary>
		protected internal void SetSigningCertificate(SBX509.TElX509Certificate Cert)
		{
			__Global.SetCertificate(ref FSigningCertificate, Cert);
		}
		protected internal void SetEncryptionCertificate(SBX509.TElX509Certificate Cert)
		{
			__Global.SetCertificate(ref FEncryptionCertificate, Cert);
		}
		protected internal void SetMetaSigningCertificate(SBX509.TElX509Certificate Cert)
		{
			__Global.SetCertificate(ref FMetaSigningCertificate, Cert);
		}
		
		/// <summary>
		/// Keeps only the host and port from the parsed URL. The host becomes the inherited
		/// FCommonName used by EnsureKeysReady, the port goes to FPort, and the unparsed string is
		/// stored in FURL; scheme, credentials, path, query and fragment are discarded.
		/// </summary>
		protected internal virtual void SetURL(string Value)
		{
			string proto = null; string login = null; string password = null;
			string host = null; ushort port = 0; string uri = null;
			string param = null; string bookmark = null;

			SBStrUtils.__Global.ParseURL(Value, true, ref proto, ref login, ref password, ref host, 
				ref port, ref uri, ref param, ref bookmark);

			FCommonName = host;
			FURL = Value;
			FPort = port;
		}
		
		/// <summary>
		/// Sets defaults: cookie names, metadata path, metadata caching on and signing off, access
		/// level salDomain, and fixed values for session lifetime, issue-instant tolerance and both
		/// binding fields. FSLS, FARS and the certificates stay null until assigned, and
		/// FCommonName is untouched until URL is set.
		/// </summary>
		public TElSimpleSAMLServer()
		{
			FURL = SBStrUtils.__Global.EmptyString;
			FSessionCookieName = "SBBSESSION";
			FSAMLSessionCookieName = "SBBSAMLSESSION";
			FMetadataURL = "/sp/metadata";
			FSignMetadata = false;
			FCacheMetadata = true;
			FServerName = "SecureBlackbox SAML Server";
			FMaxIssueInstantTimeDiff = 30000;
			FAccessLevel = TSBSAMLAccessLevel.salDomain;
	        FSessionTTL = 7200000;
	        FSLSBindings = 56;
	        FARSBindings = 2;
            FSignatureAlgorithm = "";
		}
		/// <summary>
		/// Releases the strings, then frees the metadata and the three certificates using the same
		/// object-temporary pattern, leaving each field null. base.Destroy runs last, after this
		/// class's resources are gone.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FURL);
	        SBUtils.__Global.ReleaseString(ref FSLS);
            SBUtils.__Global.ReleaseString(ref FSessionCookieName);
            SBUtils.__Global.ReleaseString(ref FSAMLSessionCookieName);
            SBUtils.__Global.ReleaseString(ref FMetadataURL);
            SBUtils.__Global.ReleaseString(ref FServerName);

			object tempFMetadata = FMetadata;
			SBUtils.__Global.FreeAndNil(ref tempFMetadata);
			FMetadata = (SBXMLSAMLMetadata.TElSAMLMetadata)tempFMetadata;
			object tempFSigningCertificate = FSigningCertificate;
			SBUtils.__Global.FreeAndNil(ref tempFSigningCertificate);
			FSigningCertificate = (SBX509.TElX509Certificate)tempFSigningCertificate;
			object tempFEncryptionCertificate = FEncryptionCertificate;
			SBUtils.__Global.FreeAndNil(ref tempFEncryptionCertificate);
			FEncryptionCertificate = (SBX509.TElX509Certificate)tempFEncryptionCertificate;
			object tempFMetaSigningCertificate = FMetaSigningCertificate;
			SBUtils.__Global.FreeAndNil(ref tempFMetaSigningCertificate);
			FMetaSigningCertificate = (SBX509.TElX509Certificate)tempFMetaSigningCertificate;

			base.Destroy();
		}
		/// <summary>
		/// FileMode.Create makes a new file or truncates an existing one, and the stream is
		/// released in finally even when the stream overload throws.
		/// </summary>
		public void SaveMetadata(string FileName)
		{
			FileStream F = new FileStream(FileName, System.IO.FileMode.Create);
			try
			{
				
				SaveMetadata(F);

			}
			finally
			{
				object tempF = F;
				SBUtils.__Global.FreeAndNil(ref tempF);
				F = (System.IO.FileStream)tempF;
			}
		}
		/// <summary>
		/// Subclasses write their metadata to Strm; the file-name overload depends on this.
		/// </summary>
		public abstract void SaveMetadata(Stream Strm);

		public bool CacheMetadata
		{
			get { return FCacheMetadata; }
			set { FCacheMetadata = value; }
		}
		/// <summary>
		/// Assigning URL is not a plain store: it goes through SetURL, which also rewrites the
		/// common name and port.
		/// </summary>
		public string URL
		{
			get { return FURL; }
			set { SetURL(value); }
		}
		public string ServerName
		{
			get { return FServerName; }
			set { FServerName = value; }
		}
		public string MetadataURL
		{
			get { return FMetadataURL; }
			set { FMetadataURL = value; }
		}
		public bool SignMetadata
		{
			get { return FSignMetadata; }
			set { FSignMetadata = value; }
		}
		public string SingleLogoutService
		{
			get { return FSLS; }
			set { FSLS = value; }
		}
		public short SingleLogoutServiceBindings
		{
			get { return FSLSBindings; }
			set { FSLSBindings = value; }
		}
		public string ArtifactResolutionService
		{
			get { return FARS; }
			set { FARS = value; }
		}
		/// <summary>
		/// Has only a getter; FARSBindings can be changed only through the field, from subclasses
		/// or the same assembly.
		/// </summary>
		public short ArtifactResolutionServiceBindings
		{
			get { return FARSBindings; }
		}
		public TElCustomSessionManager SessionManager
		{
			set
			{
				FSessionMgr = value;
			}
			get
			{
				return FSessionMgr;
			}
		}
		public string SessionCookieName
		{
			get { return FSessionCookieName; }
			set { FSessionCookieName = value; }
		}
		public string SAMLSessionCookieName
		{
			get { return FSAMLSessionCookieName; }
			set { FSAMLSessionCookieName = value; }
		}
		public int SessionTTL
		{
			get { return FSessionTTL; }
			set { FSessionTTL = value; }
		}
		public int MaxIssueInstantTimeDiff
		{
			get { return FMaxIssueInstantTimeDiff; }
			set { FMaxIssueInstantTimeDiff = value; }
		}
		public TSBSAMLAccessLevel AccessLevel
		{
			get { return FAccessLevel; }
			set { FAccessLevel = value; }
		}
		/// <summary>
		/// The certificate setters go through the Set* helpers; reading a certificate before
		/// EnsureKeysReady has run may return null.
		/// </summary>
		public SBX509.TElX509Certificate SigningCertificate
		{
			get { return FSigningCertificate; }
			set { SetSigningCertificate(value); }
		}
		public SBCustomCertStorage.TElCustomCertStorage SigningCertStorage
		{
			get { return FSigningCertStorage; }
			set { FSigningCertStorage = value; }
		}
		public string SignatureAlgorithm
		{
			get { return FSignatureAlgorithm; }
			set { FSignatureAlgorithm = value; }
		}
		public SBX509.TElX509Certificate EncryptionCertificate
		{
			get { return FEncryptionCertificate; }
			set { SetEncryptionCertificate(value); }
		}
		public SBX509.TElX509Certificate MetaSigningCertificate
		{
			get { return FMetaSigningCertificate; }
			set { SetMetaSigningCertificate(value); }
		}
		/// <summary>
		/// Each accessor combines or removes the handler with Delegate and casts back with as, so
		/// the field always holds either the full invocation list or null.
		/// </summary>
		public event TSBSAMLSessionEvent OnSessionCreate
		{
			add { FOnSessionCreate = Delegate.Combine(FOnSessionCreate, value) as TSBSAMLSessionEvent; }
			remove { FOnSessionCreate = Delegate.Remove(FOnSessionCreate, value) as TSBSAMLSessionEvent; }
		}
		public event TSBSAMLSessionEvent OnSessionDestroy
		{
			add { FOnSessionDestroy = Delegate.Combine(FOnSessionDestroy, value) as TSBSAMLSessionEvent; }
			remove { FOnSessionDestroy = Delegate.Remove(FOnSessionDestroy, value) as TSBSAMLSessionEvent; }
		}
		public event TSBSAMLLogoutEvent OnLogout
		{
			add { FOnLogout = Delegate.Combine(FOnLogout, value) as TSBSAMLLogoutEvent; }
			remove { FOnLogout = Delegate.Remove(FOnLogout, value) as TSBSAMLLogoutEvent; }
		}
		public event TSBSAMLBeforeHTTPSServerUseEvent OnBeforeHTTPSServerUse
		{
			add { FOnBeforeHTTPSServerUse = Delegate.Combine(FOnBeforeHTTPSServerUse, value) as TSBSAMLBeforeHTTPSServerUseEvent; }
			remove { FOnBeforeHTTPSServerUse = Delegate.Remove(FOnBeforeHTTPSServerUse, value) as TSBSAMLBeforeHTTPSServerUseEvent; }
		}
		public event TSBSAMLBeforeHTTPSClientUseEvent OnBeforeHTTPSClientUse
		{
			add { FOnBeforeHTTPSClientUse = Delegate.Combine(FOnBeforeHTTPSClientUse, value) as TSBSAMLBeforeHTTPSClientUseEvent; }
			remove { FOnBeforeHTTPSClientUse = Delegate.Remove(FOnBeforeHTTPSClientUse, value) as TSBSAMLBeforeHTTPSClientUseEvent; }
		}
		public event TSBSAMLRequestPreparedEvent OnRequestPrepared
		{
			add { FOnRequestPrepared = Delegate.Combine(FOnRequestPrepared, value) as TSBSAMLRequestPreparedEvent; }
			remove { FOnRequestPrepared = Delegate.Remove(FOnRequestPrepared, value) as TSBSAMLRequestPreparedEvent; }
		}
		public event TSBSAMLRequestReceivedEvent OnRequestReceived
		{
			add { FOnRequestReceived = Delegate.Combine(FOnRequestReceived, value) as TSBSAMLRequestReceivedEvent; }
			remove { FOnRequestReceived = Delegate.Remove(FOnRequestReceived, value) as TSBSAMLRequestReceivedEvent; }
		}
		public event TSBSAMLResponseReceivedEvent OnResponseReceived
		{
			add { FOnResponseReceived = Delegate.Combine(FOnResponseReceived, value) as TSBSAMLResponseReceivedEvent; }
			remove { FOnResponseReceived = Delegate.Remove(FOnResponseReceived, value) as TSBSAMLResponseReceivedEvent; }
		}
		public event TSBSAMLResponsePreparedEvent OnResponsePrepared
		{
			add { FOnResponsePrepared = Delegate.Combine(FOnResponsePrepared, value) as TSBSAMLResponsePreparedEvent; }
			remove { FOnResponsePrepared = Delegate.Remove(FOnResponsePrepared, value) as TSBSAMLResponsePreparedEvent; }
		}
		public event TSBSAMLMetadataPreparedEvent OnMetadataPrepared
		{
			add { FOnMetadataPrepared = Delegate.Combine(FOnMetadataPrepared, value) as TSBSAMLMetadataPreparedEvent; }
			remove { FOnMetadataPrepared = Delegate.Remove(FOnMetadataPrepared, value) as TSBSAMLMetadataPreparedEvent; }
		}
		public event SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent OnBindingXMLPrepared
		{
			add { FOnBindingXMLPreparedEvent = Delegate.Combine(FOnBindingXMLPreparedEvent, value) as SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent; }
			remove { FOnBindingXMLPreparedEvent = Delegate.Remove(FOnBindingXMLPreparedEvent, value) as SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent; }
		}
		public event TSBSAMLBeforeBindingUseEvent OnBeforeBindingUse
		{
			add { FOnBeforeBindingUse = Delegate.Combine(FOnBeforeBindingUse, value) as TSBSAMLBeforeBindingUseEvent; }
			remove { FOnBeforeBindingUse = Delegate.Remove(FOnBeforeBindingUse, value) as TSBSAMLBeforeBindingUseEvent; }
		}
		public event TSBSAMLResponseStatusCodeEvent OnResponseStatusCode
		{
			add { FOnResponseStatusCode = Delegate.Combine(FOnResponseStatusCode, value) as TSBSAMLResponseStatusCodeEvent; }
			remove { FOnResponseStatusCode = Delegate.Remove(FOnResponseStatusCode, value) as TSBSAMLResponseStatusCodeEvent; }
		}
		public event TSBSAMLResponderErrorEvent OnResponderError
		{
			add { FOnResponderError = Delegate.Combine(FOnResponderError, value) as TSBSAMLResponderErrorEvent; }
			remove { FOnResponderError = Delegate.Remove(FOnResponderError, value) as TSBSAMLResponderErrorEvent; }
		}

	}
}
