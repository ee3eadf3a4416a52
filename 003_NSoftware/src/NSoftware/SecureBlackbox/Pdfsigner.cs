using System;
using System.Threading.Tasks;
using System.ComponentModel;
using System.IO;

namespace nsoftware.SecureBlackbox {
	public class Pdfsigner : IDisposable, sbx200ed, sbx200p {
		private sbx200ee obj;
		private object syncObj;
		private string rtk = null;
		private bool rtk_pass = false;
		private string asyncMethodName = "";
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;
		private License lob;
		private static object GetHttpContextBase() {
			return null;
		}
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch { 
				return null;
			}
		}

		public Pdfsigner() : this(null, null) {
		}

		public Pdfsigner(string rtk) : this(null, rtk) {
		}

		public Pdfsigner(IContainer container) : this(container, null) {
		}

		public Pdfsigner(IContainer container, string rtk) {
			if (container != null) {
				container.Add(this as IComponent);
			}
			sbx200f.a();

			try {
				this.syncObj = new object();
				this.obj = new sbx200ee((Pdfsigner) this, this.syncObj);
				this.obj.g((string) "");
				this.obj.c((int) -1);
				this.obj.a((int) 0);
				this.obj.b((bool) false);
				this.obj.s((string) "");
				this.obj.a((bool) false);
				this.obj.c((string) "");
				this.obj.q((string) "");
				this.obj.h((string) "");
				this.obj.d((int) 1);
				this.obj.d((string) "");
			} catch (sbx200n e) {
			}

			if (sbx200r.d()) {
				this.rtk_pass = true;
				return;
			}
			if (rtk != null) {
				this.rtk = rtk;
				sbx200c.a(791, typeof(Pdfsigner), rtk);
				this.rtk_pass = true;
				sbx200f.a(rtk);
				return;
			}
		}

		private void MyDispose() {
			if (this.lob != null) {
				this.lob.Dispose();
				this.lob = null;
			}
			if (this.obj != null) {
				this.obj.Dispose();
			}
		}

		[DefaultValue("")]
		[Category("PDFSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		public string RuntimeLicense {
			get {
				if ((this.rtk != null) && (this.rtk.Length > 0)) {
					return this.rtk;
				}
				try {
					int len = 0;
					this.rtk = sbx200c.a(791, typeof(Pdfsigner), ref len);
				} catch (Exception e) {
				}
				if (!string.IsNullOrEmpty(this.rtk)) {
					sbx200f.a(this.rtk);
				}
				
				if (this.rtk != null) {
					return this.rtk;
				}
				return "";
			}
			set {
				if (value == "-") {
					this.rtk = null;
					sbx200f.a("");
					return;
				}
				if ((value != null) && (value.Length > 0)) {
					this.rtk = value;
					sbx200f.a(this.rtk);
				}
			}
		}

		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				MyDispose();
			}
		}

		public void Dispose() {
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		#region PDFSigner Events


		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		public delegate void OnSupercoreInterceptHandler(object sender, PdfsignerSupercoreInterceptEventArgs e);

		[Description("Requests decryption information during decryption, signing, or validation.")]
		public event OnDecryptionInfoNeededHandler OnDecryptionInfoNeeded;

		public delegate void OnDecryptionInfoNeededHandler(object sender, PdfsignerDecryptionInfoNeededEventArgs e);

		[Description("Information about errors during signing/validation.")]
		public event OnErrorHandler OnError;

		public delegate void OnErrorHandler(object sender, PdfsignerErrorEventArgs e);

		[Description("Handles remote or external decryption.")]
		public event OnExternalDecryptHandler OnExternalDecrypt;

		public delegate void OnExternalDecryptHandler(object sender, PdfsignerExternalDecryptEventArgs e);

		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;

		public delegate void OnExternalSignHandler(object sender, PdfsignerExternalSignEventArgs e);

		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		public delegate void OnNotificationHandler(object sender, PdfsignerNotificationEventArgs e);

		[Description("Provides recipient certificate details to the application.")]
		public event OnRecipientFoundHandler OnRecipientFound;

		public delegate void OnRecipientFoundHandler(object sender, PdfsignerRecipientFoundEventArgs e);

		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;

		public delegate void OnTLSCertValidateHandler(object sender, PdfsignerTLSCertValidateEventArgs e);

		/* Async methods support */
		public event OnSignCompletedHandler SignCompleted;

		public delegate void OnSignCompletedHandler(object sender, PdfsignerAsyncCompletedEventArgs e);

		public event OnSignExternalCompletedHandler SignExternalCompleted;

		public delegate void OnSignExternalCompletedHandler(object sender, PdfsignerAsyncCompletedEventArgs e);

		public event OnUpdateCompletedHandler UpdateCompleted;

		public delegate void OnUpdateCompletedHandler(object sender, PdfsignerAsyncCompletedEventArgs e);


		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object SyncRoot {
			get { return this.obj.ft(); }
			set { ((sbx200t) this.obj).h(value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (this.OnSupercoreIntercept != null) {
				PdfsignerSupercoreInterceptEventArgs e = new PdfsignerSupercoreInterceptEventArgs();
				e.Charset = obj.ar();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					this.OnSupercoreIntercept(this, e);
				} catch (Exception ex){
					var sbx = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if(OnError != null) {
						var e2 = new PdfsignerErrorEventArgs();
						e2._ErrorCode = sbx.a();
						e2._Description = sbx.b();
						OnError(this, e2);
					}
					((sbx200t) this.obj).a(sbx);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDecryptionInfoNeeded(bool[] cancelDecryption) {
			if (this.OnDecryptionInfoNeeded != null) {
				PdfsignerDecryptionInfoNeededEventArgs e = new PdfsignerDecryptionInfoNeededEventArgs();
				e.Charset = obj.ar();
				e._CancelDecryption = cancelDecryption[0];
				try {
					this.OnDecryptionInfoNeeded(this, e);
				} catch (Exception ex){
					var sbx = new sbx200n(ex, -1, "An unhandled error occurred in the DecryptionInfoNeeded event handler: " + ex.Message);
					if(OnError != null) {
						var e2 = new PdfsignerErrorEventArgs();
						e2._ErrorCode = sbx.a();
						e2._Description = sbx.b();
						OnError(this, e2);
					}
					((sbx200t) this.obj).a(sbx);
				}
				cancelDecryption[0] = e._CancelDecryption;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (this.OnError != null) {
				PdfsignerErrorEventArgs e = new PdfsignerErrorEventArgs();
				e.Charset = obj.ar();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					this.OnError(this, e);
				} catch (Exception ex){
					var sbx = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					((sbx200t) this.obj).a(sbx);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalDecrypt(string operationId, string algorithm, string pars, string encryptedData, string[] data) {
			if (this.OnExternalDecrypt != null) {
				PdfsignerExternalDecryptEventArgs e = new PdfsignerExternalDecryptEventArgs();
				e.Charset = obj.ar();
				e._OperationId = operationId;
				e._Algorithm = algorithm;
				e._Pars = pars;
				e._EncryptedData = encryptedData;
				e._Data = data[0];
				try {
					this.OnExternalDecrypt(this, e);
				} catch (Exception ex){
					var sbx = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalDecrypt event handler: " + ex.Message);
					if(OnError != null) {
						var e2 = new PdfsignerErrorEventArgs();
						e2._ErrorCode = sbx.a();
						e2._Description = sbx.b();
						OnError(this, e2);
					}
					((sbx200t) this.obj).a(sbx);
				}
				data[0] = e._Data;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (this.OnExternalSign != null) {
				PdfsignerExternalSignEventArgs e = new PdfsignerExternalSignEventArgs();
				e.Charset = obj.ar();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];
				try {
					this.OnExternalSign(this, e);
				} catch (Exception ex){
					var sbx = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
					if(OnError != null) {
						var e2 = new PdfsignerErrorEventArgs();
						e2._ErrorCode = sbx.a();
						e2._Description = sbx.b();
						OnError(this, e2);
					}
					((sbx200t) this.obj).a(sbx);
				}
				signedData[0] = e._SignedData;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (this.OnNotification != null) {
				PdfsignerNotificationEventArgs e = new PdfsignerNotificationEventArgs();
				e.Charset = obj.ar();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					this.OnNotification(this, e);
				} catch (Exception ex){
					var sbx = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if(OnError != null) {
						var e2 = new PdfsignerErrorEventArgs();
						e2._ErrorCode = sbx.a();
						e2._Description = sbx.b();
						OnError(this, e2);
					}
					((sbx200t) this.obj).a(sbx);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRecipientFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound) {
			if (this.OnRecipientFound != null) {
				PdfsignerRecipientFoundEventArgs e = new PdfsignerRecipientFoundEventArgs();
				e.Charset = obj.ar();
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._CertFound = certFound;
				try {
					this.OnRecipientFound(this, e);
				} catch (Exception ex){
					var sbx = new sbx200n(ex, -1, "An unhandled error occurred in the RecipientFound event handler: " + ex.Message);
					if(OnError != null) {
						var e2 = new PdfsignerErrorEventArgs();
						e2._ErrorCode = sbx.a();
						e2._Description = sbx.b();
						OnError(this, e2);
					}
					((sbx200t) this.obj).a(sbx);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept) {
			if (this.OnTLSCertValidate != null) {
				PdfsignerTLSCertValidateEventArgs e = new PdfsignerTLSCertValidateEventArgs();
				e.Charset = obj.ar();
				e._ServerHostname = serverHostname;
				e._ServerIP = serverIP;
				e._Accept = accept[0];
				try {
					this.OnTLSCertValidate(this, e);
				} catch (Exception ex){
					var sbx = new sbx200n(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
					if(OnError != null) {
						var e2 = new PdfsignerErrorEventArgs();
						e2._ErrorCode = sbx.a();
						e2._Description = sbx.b();
						OnError(this, e2);
					}
					((sbx200t) this.obj).a(sbx);
				}
				accept[0] = e._Accept;
			}
		}
		#endregion
		[Description("The certificates that must be rejected as trust anchors.")]
		[Browsable(false)]
		[Category("PDFSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList BlockedCertificates {
			get {
				try {
					sbx200u val = this.obj.ac();
					return (val == null) ? null : new CertificateList(val, false, 0);
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					this.obj.d(value == null ? null : (sbx200u)value.GetUnderlyingObject());
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("A decryption certificate.")]
		[Browsable(false)]
		[Category("PDFSigner")]
		public Certificate DecryptionCertificate {
			get {
				try {
					sbx200w val = this.obj.de();
					return (val == null) ? null : new Certificate(val);
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
			set {
				try {
					this.obj.c((value == null) ? null : value.Unwrap());
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeDecryptionCertificate() {
			return DecryptionCertificate != null;
		}

		[Browsable(false)]
		[Category("PDFSigner")]
		[Description("A collection of decryption certificates.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList DecryptionCertificates {
			get {
				try {
					sbx200u val = this.obj.df();
					return (val == null) ? null : new CertificateList(val, false, 0);
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					this.obj.k(value == null ? null : (sbx200u)value.GetUnderlyingObject());
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("PDFSigner")]
		[Description("Provides access to external signing and DC parameters.")]
		public ExternalCrypto ExternalCrypto {
			get {
				try {
					sbx200ab val = this.obj.av();
					return (val == null) ? null : new ExternalCrypto(val);
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}

		[Category("PDFSigner")]
		[Description("Additional certificates for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CertificateList KnownCertificates {
			get {
				try {
					sbx200u val = this.obj.ab();
					return (val == null) ? null : new CertificateList(val, false, 0);
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					this.obj.c(value == null ? null : (sbx200u)value.GetUnderlyingObject());
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("PDFSigner")]
		[Description("Additional CRLs for chain validation.")]
		public CRLList KnownCRLs {
			get {
				try {
					sbx200ac val = this.obj.ad();
					return (val == null) ? null : new CRLList(val, false, 0);
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					this.obj.a(value == null ? null : (sbx200ac)value.GetUnderlyingObject());
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[Description("Additional OCSP responses for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("PDFSigner")]
		[Browsable(false)]
		public OCSPResponseList KnownOCSPs {
			get {
				try {
					sbx200ad val = this.obj.ae();
					return (val == null) ? null : new OCSPResponseList(val, false, 0);
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					this.obj.a(value == null ? null : (sbx200ad)value.GetUnderlyingObject());
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("PDFSigner")]
		[Browsable(false)]
		[Description("Contains the document permissions associated with the encryption.")]
		[ReadOnly(true)]
		public PDFPermissions Permissions {
			get {
				try {
					sbx200ea val = this.obj.dc();
					return (val == null) ? null : new PDFPermissions(val);
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePermissions() {
			return false;
		}

		[Description("The proxy server settings.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[Category("PDFSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ProxySettings Proxy {
			get {
				try {
					sbx200ae val = this.obj.aw();
					return (val == null) ? null : new ProxySettings(val);
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return false;
		}

		[Description("Provides access to signature properties.")]
		[Browsable(false)]
		[Category("PDFSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PDFSignature Signature {
			get {
				try {
					sbx200ef val = this.obj.p();
					return (val == null) ? null : new PDFSignature(val);
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
			set {
				try {
					this.obj.a((value == null) ? null : value.Unwrap());
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSignature() {
			return Signature != null;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The certificate to be used for signing.")]
		[Browsable(false)]
		[Category("PDFSigner")]
		public Certificate SigningCertificate {
			get {
				try {
					sbx200w val = this.obj.m();
					return (val == null) ? null : new Certificate(val);
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
			set {
				try {
					this.obj.a((value == null) ? null : value.Unwrap());
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate() {
			return SigningCertificate != null;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The signing certificate chain.")]
		[Category("PDFSigner")]
		public CertificateList SigningChain {
			get {
				try {
					sbx200u val = this.obj.n();
					return (val == null) ? null : new CertificateList(val, false, 0);
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					this.obj.a(value == null ? null : (sbx200u)value.GetUnderlyingObject());
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Description("Manages network connection settings.")]
		[Browsable(true)]
		[Category("PDFSigner")]
		public SocketSettings SocketSettings {
			get {
				try {
					sbx200af val = this.obj.ax();
					return (val == null) ? null : new SocketSettings(val);
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}

		[Category("PDFSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Description("The TLS client certificate chain.")]
		public CertificateList TLSClientChain {
			get {
				try {
					sbx200u val = this.obj.az();
					return (val == null) ? null : new CertificateList(val, false, 0);
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					this.obj.e(value == null ? null : (sbx200u)value.GetUnderlyingObject());
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[Category("PDFSigner")]
		[Description("The TLS server's certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		public CertificateList TLSServerChain {
			get {
				try {
					sbx200u val = this.obj.a0();
					return (val == null) ? null : new CertificateList(val, true, 0);
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[Category("PDFSigner")]
		[Description("Manages TLS layer settings.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TLSSettings TLSSettings {
			get {
				try {
					sbx200ag val = this.obj.ay();
					return (val == null) ? null : new TLSSettings(val);
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
			return false;
		}

		[Description("A list of trusted certificates for chain validation.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("PDFSigner")]
		public CertificateList TrustedCertificates {
			get {
				try {
					sbx200u val = this.obj.aa();
					return (val == null) ? null : new CertificateList(val, false, 0);
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					this.obj.b(value == null ? null : (sbx200u)value.GetUnderlyingObject());
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The signing time from the signer's computer.")]
		[Category("PDFSigner")]
		public string ClaimedSigningTime {
			get {
				try {
					return this.obj.z();
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
			set {
				try {
					this.obj.g(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}

		[DefaultValue(-1)]
		[Description("Specifies the index of the empty signature field to sign.")]
		[Browsable(true)]
		[Category("PDFSigner")]
		public int EmptyFieldIndex {
			get {
				try {
					return this.obj.u();
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
			set {
				try {
					this.obj.c(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}

		[Category("PDFSigner")]
		[Browsable(false)]
		[Description("Indicates if the PDF document is encrypted.")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Encrypted {
			get {
				try {
					return this.obj.c5();
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}

		[Category("PDFSigner")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Description("The symmetric algorithm used to encrypt the document.")]
		[ReadOnly(true)]
		public string EncryptionAlgorithm {
			get {
				try {
					return this.obj.c7();
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}

		[Category("PDFSigner")]
		[Description("The document encryption type.")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DefaultValue(PdfsignerEncryptionTypes.petPassword)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PdfsignerEncryptionTypes EncryptionType {
			get {
				try {
					return (PdfsignerEncryptionTypes)this.obj.c6();
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}

		[DefaultValue(0)]
		[Description("Specifies the index of the signature field to update.")]
		[Browsable(true)]
		[Category("PDFSigner")]
		public int FieldIndex {
			get {
				try {
					return this.obj.r();
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
			set {
				try {
					this.obj.a(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}

		[Description("Makes the component tolerant to chain validation errors.")]
		[DefaultValue(false)]
		[Category("PDFSigner")]
		[Browsable(true)]
		public bool IgnoreChainValidationErrors {
			get {
				try {
					return this.obj.y();
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
			set {
				try {
					this.obj.b(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}

		[Description("Use this property to pass the input to component in the byte array form.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("PDFSigner")]
		public byte[] InputBytes {
			get {
				try {
					return this.obj.dz();
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
			set {
				try {
					((sbx200j7.sbx200d8) this.obj).b((value == null) ? null : ((byte[])value.Clone()));
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}

		[Browsable(true)]
		[Category("PDFSigner")]
		[DefaultValue("")]
		[Description("The PDF file to be signed or updated.")]
		public string InputFile {
			get {
				try {
					return this.obj.dx();
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
			set {
				try {
					this.obj.s(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}

		[Category("PDFSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("A stream containing the PDF document to be signed or updated.")]
		[DefaultValue((string)null)]
		public Stream InputStream {
			get {
				try {
					return this.obj.dy();
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
			set {
				try {
					this.obj.c(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}

		[DefaultValue(true)]
		[Category("PDFSigner")]
		[Description("Indicates if the document metadata is encrypted.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[ReadOnly(true)]
		public bool MetadataEncrypted {
			get {
				try {
					return this.obj.c8();
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}

		[Category("PDFSigner")]
		[DefaultValue(false)]
		[Browsable(true)]
		[Description("Switches the component to the offline mode.")]
		public bool OfflineMode {
			get {
				try {
					return this.obj.s();
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
			set {
				try {
					this.obj.a(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}

		[Category("PDFSigner")]
		[Description("Use this property to read the output the component object has produced.")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] OutputBytes {
			get {
				try {
					return this.obj.k();
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}

		[Category("PDFSigner")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("The file to save the signed or updated document to.")]
		public string OutputFile {
			get {
				try {
					return this.obj.h();
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
			set {
				try {
					this.obj.c(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}

		[DefaultValue((string)null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("PDFSigner")]
		[Description("The stream to write the signed document to.")]
		[Browsable(false)]
		public Stream OutputStream {
			get {
				try {
					return this.obj.j();
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
			set {
				try {
					this.obj.a(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}

		[Browsable(true)]
		[Category("PDFSigner")]
		[Description("The decryption password.")]
		[DefaultValue("")]
		public string Password {
			get {
				try {
					return this.obj.dd();
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
			set {
				try {
					this.obj.q(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}


		[DefaultValue("")]
		[Category("PDFSigner")]
		[Browsable(true)]
		[Description("Specifies a pre-defined profile to apply when creating the signature.")]
		public string Profile {
			get {
				try {
					return this.obj.a2();
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
			set {
				try {
					this.obj.h(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}

		[DefaultValue(PdfsignerRevocationChecks.crcAuto)]
		[Browsable(true)]
		[Category("PDFSigner")]
		[Description("Specifies the kind(s) of revocation check to perform.")]
		public PdfsignerRevocationChecks RevocationCheck {
			get {
				try {
					return (PdfsignerRevocationChecks)this.obj.x();
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
			set {
				try {
					this.obj.d((int)value);
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}

		[Description("The address of the timestamping server.")]
		[DefaultValue("")]
		[Category("PDFSigner")]
		[Browsable(true)]
		public string TimestampServer {
			get {
				try {
					return this.obj.o();
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
			set {
				try {
					this.obj.d(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}

		[DefaultValue("")]
		[Category("PDFSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Contains the complete log of the certificate validation routine.")]
		[ReadOnly(true)]
		[Browsable(false)]
		public string ValidationLog {
			get {
				try {
					return this.obj.a1();
				} catch (sbx200n e) {
					throw new SecureBlackboxPdfsignerException(e);
				}
			}
		}


		public string Config(string configurationString) {
			if (!this.rtk_pass) {
				sbx200c.a(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			if (configurationString == "NodeID") {
				return sbx200d.a();
			}
			try {
				return this.obj.ce(configurationString);
			} catch (sbx200n e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}

		public string ExtractAsyncData(string asyncReply) {
			if (!this.rtk_pass) {
				sbx200c.a(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				return this.obj.l(asyncReply);
			} catch (sbx200n e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}

		public void Sign() {
			if (!this.rtk_pass) {
				sbx200c.a(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				this.obj.br();
			} catch (sbx200n e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}

		public Task SignAsync() {
			if (!this.rtk_pass) {
				sbx200c.a(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			if(!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
			}
			this.asyncMethodName = "SignAsync";
			return Task.Factory.StartNew(() => {
				sbx200n asyncEx = null;
				try {
					this.obj.br();
					return;
				} catch(sbx200n ex) {
					asyncEx = ex;
					return;
				} finally {
					this.asyncMethodName = "";
					if(this.SignCompleted != null) {
						PdfsignerAsyncCompletedEventArgs e = new PdfsignerAsyncCompletedEventArgs();
						if(asyncEx != null) {
							e._ErrorCode = asyncEx.a();
							e._Description = asyncEx.b();
						}
						this.SignCompleted(this, e);
					}
				}
			});
		}

		public string SignAsyncBegin() {
			if (!this.rtk_pass) {
				sbx200c.a(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				return this.obj.bt();
			} catch (sbx200n e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}

		public void SignAsyncEnd(string asyncReply) {
			if (!this.rtk_pass) {
				sbx200c.a(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				this.obj.k(asyncReply);
			} catch (sbx200n e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}

		public void SignExternal() {
			if (!this.rtk_pass) {
				sbx200c.a(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				this.obj.bs();
			} catch (sbx200n e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}

		public Task SignExternalAsync() {
			if (!this.rtk_pass) {
				sbx200c.a(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			if(!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
			}
			this.asyncMethodName = "SignExternalAsync";
			return Task.Factory.StartNew(() => {
				sbx200n asyncEx = null;
				try {
					this.obj.bs();
					return;
				} catch(sbx200n ex) {
					asyncEx = ex;
					return;
				} finally {
					this.asyncMethodName = "";
					if(this.SignExternalCompleted != null) {
						PdfsignerAsyncCompletedEventArgs e = new PdfsignerAsyncCompletedEventArgs();
						if(asyncEx != null) {
							e._ErrorCode = asyncEx.a();
							e._Description = asyncEx.b();
						}
						this.SignExternalCompleted(this, e);
					}
				}
			});
		}

		public void Update() {
			if (!this.rtk_pass) {
				sbx200c.a(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				this.obj.bw();
			} catch (sbx200n e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}

		public Task UpdateAsync() {
			if (!this.rtk_pass) {
				sbx200c.a(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			if(!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
			}
			this.asyncMethodName = "UpdateAsync";
			return Task.Factory.StartNew(() => {
				sbx200n asyncEx = null;
				try {
					this.obj.bw();
					return;
				} catch(sbx200n ex) {
					asyncEx = ex;
					return;
				} finally {
					this.asyncMethodName = "";
					if(this.UpdateCompleted != null) {
						PdfsignerAsyncCompletedEventArgs e = new PdfsignerAsyncCompletedEventArgs();
						if(asyncEx != null) {
							e._ErrorCode = asyncEx.a();
							e._Description = asyncEx.b();
						}
						this.UpdateCompleted(this, e);
					}
				}
			});
		}
	}
}
