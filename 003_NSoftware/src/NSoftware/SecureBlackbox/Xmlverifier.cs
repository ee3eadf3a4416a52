using System;
using System.Timers;
using System.Text;
using System.IO;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	using LicenseKeyChecker=nsoftware.SecureBlackbox.sbx200c;
	using XmlverifierImpl=global::sbx200he;
	using NodeIdProvider=nsoftware.SecureBlackbox.sbx200d;
	using RuntimeKeyRegistry=nsoftware.SecureBlackbox.sbx200f;
	using ComponentImplBase=global::sbx200t;
	using InternalException=nsoftware.SecureBlackbox.sbx200n;
	using CertificateListImpl=global::sbx200u;
	using ReferenceListImpl=nsoftware.SecureBlackbox.sbx200gd;
	using CertificateImpl=global::sbx200w;
	using NamespaceListImpl=global::sbx200ge;
	using IComponentEventTarget=nsoftware.SecureBlackbox.sbx200hc;
	using IComponentOwner=nsoftware.SecureBlackbox.sbx200p;

	///<summary>
	///  <para>Contains the result of a signature validation.</para>
	///</summary>
	public class XmlverifierSignatureValidatedEventArgs : EventArgs {
		/// <summary>
		/// Charset is set by each Fire method from the component before the handler runs; it has no
		/// public accessor here.
		/// </summary>
		internal string Charset, _IssuerRDN;
		internal byte[] _SerialNumber, _SubjectKeyID;
		internal int _ValidationResult;


///<summary>The issuerRDN is the RDN of the party that has provided the respective certificate of the signature creator.</summary>
		public string IssuerRDN {
			get { 
				return _IssuerRDN; 
			}
		}
		
///<summary>The serial number of the signature's certificate.</summary>
		public byte[] SerialNumber {
			get { 
				return _SerialNumber; 
			}
		}
		
///<summary>The subject key identifier of the signature's certificate.</summary>
		public byte[] SubjectKeyID {
			get { 
				return _SubjectKeyID; 
			}
		}
		
///<summary>Contains the signature validation result.</summary>
		public int ValidationResult {
			get { 
				return _ValidationResult; 
			}
		}
		
		
	}

	/// <summary>
	///   Contains the result of an asynchronous verification operation.
	/// </summary>
	
	public class XmlverifierAsyncCompletedEventArgs : EventArgs {
		internal int _ErrorCode;
		internal string _Description;

		///<summary>Operation outcome code. Zero indicates success.</summary>
		public int ErrorCode {
			get { 
				return _ErrorCode; 
			}
		}
		
		///<summary>Description of the outcome of the operation.</summary>
		public string Description {
			get { 
				return _Description; 
			}
		}
	}

	/// <summary>
	///   The XMLVerifier class provides signature verification capabilities for XML documents.
	/// </summary>
	
	public class Xmlverifier : IDisposable, IComponentEventTarget, IComponentOwner {
		/// <summary>
		/// Shared by every instance because it is static, so any locking on it is per process, not
		/// per component.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;
		
		private static object GetHttpContextBase() { return null; }		
		private static object GetHttpContext() {
			try { return (httpCtx != null) ? httpCtx : GetHttpContextBase(); }
			catch { return null; }
		}
		

		public Xmlverifier() : this(null, null) {}

		public Xmlverifier(string rtk) : this(null, rtk) {}

		///<summary>Initializes new instance of the Xmlverifier component.</summary>
		public Xmlverifier(IContainer container) : this(container, null) { }

		string asyncMethodName = "";
		/// <summary>
		/// All other constructors end here. A null container or a null rtk is allowed, and each
		/// skips its own step.
		/// </summary>
		public Xmlverifier(IContainer container, string rtk) {
			// add this instance to the container's collection (if available)
			if (container != null) {
				// Adding to the container lets the container dispose this instance together with
				// its other components.
				container.Add((object)this as IComponent);
			}

			// Runs before the implementation object exists, on every construction, whether or not
			// a key is passed.
			RuntimeKeyRegistry.a();
			
			// The sync object is created first because the implementation takes it in its
			// constructor. An InternalException thrown while building or initialising the
			// implementation is swallowed, so construction always completes.
			try {syncObj = new object();
			obj = new XmlverifierImpl(this, syncObj); 
			obj.p("");
			obj.q("");
			obj.o("");
			obj.r("");} catch (InternalException)
				{}

			// When this environment check passes, the license check is marked as done and no key
			// is checked or stored. An rtk passed to the constructor is then ignored.
			if (LicenseEnvironment.IsDesignMode()) {
				rtk_pass = true;
				return;
			}

			// A key supplied here is checked once, right away. rtk_pass then stops Config, Verify
			// and the async methods from checking again. With no key, the first of those calls
			// does the check instead.
			if (rtk != null) {this.rtk = rtk;
			LicenseKeyChecker.a((int)783, typeof(Xmlverifier), rtk);
				rtk_pass = true;
				RuntimeKeyRegistry.a(rtk);
				return;
			}
		}

		private XmlverifierImpl obj;
		private object syncObj;
		private string rtk;
		private bool rtk_pass;
		private System.ComponentModel.License lob = null;

		/// <summary>
		/// lob is set to null after disposal, so a second Dispose skips it.
		/// </summary>
		private void MyDispose() {
			if (this.lob != null) {
				this.lob.Dispose();
				this.lob = null;
			}
			if (obj != null) {
				obj.Dispose();
			}
		}

		[Browsable(false), Category("XMLVerifier")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			// A key that is already non-empty is returned as it is and nothing else is called.
			get { 
				if (this.rtk != null && this.rtk.Length > 0) {
					return this.rtk;
				}
				// A failure while deriving the key is swallowed. The getter then falls through and
				// returns whatever rtk holds, or "" if that is null.
				try {int skey = 0;
				rtk = LicenseKeyChecker.a((int)783, typeof(Xmlverifier), ref skey);
				} catch (Exception)
					{}

				// Only a non-empty key is registered. An empty result is returned but not
				// registered.
				if (!String.IsNullOrEmpty(rtk)) {
					RuntimeKeyRegistry.a(rtk);
				}

				if (rtk != null) {
					return rtk;
				}
				// The getter never returns null.
				return "";
			}
			set { 
				// "-" is a reset value: it clears the stored key and registers an empty one, so
				// the next get tries to derive the key again.
				if (value == "-")  {
					rtk = null;
					RuntimeKeyRegistry.a("");
					return;
				}
				// Null or empty values are ignored, so assigning "" keeps the current key.
				if ((value != null) && (value.Length > 0)) {
					rtk = value;
					RuntimeKeyRegistry.a(rtk);
				}
			}
		}

		///<summary>Frees resources allocated by the Xmlverifier.</summary>
		protected virtual void Dispose(bool disposing) {
			// Only the disposing path releases anything. There is no finalizer here, so the false
			// path does nothing.
			if (disposing) {
				MyDispose();
			}
		}

		///<summary>Frees resources allocated by the Xmlverifier.</summary>
		public void Dispose() {
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}



///<summary>Gives access to the underlying component.</summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		public delegate void OnSupercoreInterceptHandler(object sender, XmlverifierSupercoreInterceptEventArgs e);

		
		
///<summary>Fires when information about errors during XML processing becomes available.</summary>
		[Description("Information about errors during signature verification.")]
		public event OnErrorHandler OnError;

		public delegate void OnErrorHandler(object sender, XmlverifierErrorEventArgs e);

		
		
///<summary>Notifies the application about an underlying control flow event.</summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		public delegate void OnNotificationHandler(object sender, XmlverifierNotificationEventArgs e);

		
		
///<summary>Fires after an individual reference has been validated.</summary>
		[Description("Marks the end of a reference validation.")]
		public event OnReferenceValidatedHandler OnReferenceValidated;

		public delegate void OnReferenceValidatedHandler(object sender, XmlverifierReferenceValidatedEventArgs e);

		
		
///<summary>Fires when a reference needs to be resolved.</summary>
		[Description("Asks the application to resolve a reference.")]
		public event OnResolveReferenceHandler OnResolveReference;

		public delegate void OnResolveReferenceHandler(object sender, XmlverifierResolveReferenceEventArgs e);

		
		
///<summary>Fires after the signature itself has been found and successfully decoded.</summary>
		[Description("Signifies the start of signature validation.")]
		public event OnSignatureFoundHandler OnSignatureFound;

		public delegate void OnSignatureFoundHandler(object sender, XmlverifierSignatureFoundEventArgs e);

		
///<summary>Fires after the signature has been validated.</summary>
		[Description("Reports the signature validation result.")]
		public event OnSignatureValidatedHandler OnSignatureValidated;

		public delegate void OnSignatureValidatedHandler(object sender, XmlverifierSignatureValidatedEventArgs e);

	/// <summary>
	///   <para>Fired when the verification is complete.</para>
	/// </summary>
	/// <remarks>
	///   <para>The VerifyCompleted event is fired when the verification of the XML signature, started earlier with a VerifyAsync call, is complete.</para>
	/// <para>Verify method completes either successfully or with an error. This event provides information about the outcome of the operation.</para>
	/// </remarks>
		public event OnVerifyCompletedHandler VerifyCompleted;

		public delegate void OnVerifyCompletedHandler(object sender, XmlverifierAsyncCompletedEventArgs e);
		
	/// <summary>
	///   <para>Fired when the detached verification is complete.</para>
	/// </summary>
	/// <remarks>
	///   <para>The VerifyDetachedCompleted event is fired when the verification of the detached XML signature, started earlier with a VerifyDetachedAsync call, is complete.</para>
	/// <para>VerifyDetached method completes either successfully or with an error. This event provides information about the outcome of the operation.</para>
	/// </remarks>
		public event OnVerifyDetachedCompletedHandler VerifyDetachedCompleted;

		public delegate void OnVerifyDetachedCompletedHandler(object sender, XmlverifierAsyncCompletedEventArgs e);
		

		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public object SyncRoot 
		{
			// The get and set go through different members of the implementation, so the value
			// read back comes from the implementation, not from a field here.
			get {
				return obj.ft();
			}
			set {
				((ComponentImplBase)obj).h(value);
			}
		}

		/// <summary>
		///   Internal method intended for use in event interception.
		/// </summary>

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			// Each Fire method builds its args only when a handler is attached. With no subscriber
			// the call does nothing, and nothing is passed back.
			if (OnSupercoreIntercept != null) {
				XmlverifierSupercoreInterceptEventArgs e_ = new XmlverifierSupercoreInterceptEventArgs();
				e_.Charset = obj.ar();
				e_._opId = opId;
				e_._id = id;
				e_._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, e_);
				}catch(Exception exc_) {
					InternalException ex_ = new InternalException(exc_, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + exc_.Message);
					if (OnError != null) {
						XmlverifierErrorEventArgs er_ = new XmlverifierErrorEventArgs();
						er_._ErrorCode = ex_.a();
						er_._Description = ex_.b();
						OnError(this, er_);
					}
					((ComponentImplBase)obj).a(ex_);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				XmlverifierErrorEventArgs e_ = new XmlverifierErrorEventArgs();
				e_.Charset = obj.ar();
				e_._ErrorCode = errorCode;
				e_._Description = description;
				try {
					OnError(this, e_);
				}catch(Exception exc_) {
					InternalException ex_ = new InternalException(exc_, -1, "An unhandled error occurred in the Error event handler: " + exc_.Message);
					((ComponentImplBase)obj).a(ex_);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				XmlverifierNotificationEventArgs e_ = new XmlverifierNotificationEventArgs();
				e_.Charset = obj.ar();
				e_._EventID = eventID;
				e_._EventParam = eventParam;
				try {
					OnNotification(this, e_);
				}catch(Exception exc_) {
					InternalException ex_ = new InternalException(exc_, -1, "An unhandled error occurred in the Notification event handler: " + exc_.Message);
					if (OnError != null) {
						XmlverifierErrorEventArgs er_ = new XmlverifierErrorEventArgs();
						er_._ErrorCode = ex_.a();
						er_._Description = ex_.b();
						OnError(this, er_);
					}
					((ComponentImplBase)obj).a(ex_);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReferenceValidated(string ID, string URI, string refType, int referenceIndex, bool digestValid) {
			if (OnReferenceValidated != null) {
				XmlverifierReferenceValidatedEventArgs e_ = new XmlverifierReferenceValidatedEventArgs();
				e_.Charset = obj.ar();
				e_._ID = ID;
				e_._URI = URI;
				e_._RefType = refType;
				e_._ReferenceIndex = referenceIndex;
				e_._DigestValid = digestValid;
				try {
					OnReferenceValidated(this, e_);
				}catch(Exception exc_) {
					InternalException ex_ = new InternalException(exc_, -1, "An unhandled error occurred in the ReferenceValidated event handler: " + exc_.Message);
					if (OnError != null) {
						XmlverifierErrorEventArgs er_ = new XmlverifierErrorEventArgs();
						er_._ErrorCode = ex_.a();
						er_._Description = ex_.b();
						OnError(this, er_);
					}
					((ComponentImplBase)obj).a(ex_);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolveReference(string URI, int referenceIndex) {
			if (OnResolveReference != null) {
				XmlverifierResolveReferenceEventArgs e_ = new XmlverifierResolveReferenceEventArgs();
				e_.Charset = obj.ar();
				e_._URI = URI;
				e_._ReferenceIndex = referenceIndex;
				try {
					OnResolveReference(this, e_);
				}catch(Exception exc_) {
					InternalException ex_ = new InternalException(exc_, -1, "An unhandled error occurred in the ResolveReference event handler: " + exc_.Message);
					if (OnError != null) {
						XmlverifierErrorEventArgs er_ = new XmlverifierErrorEventArgs();
						er_._ErrorCode = ex_.a();
						er_._Description = ex_.b();
						OnError(this, er_);
					}
					((ComponentImplBase)obj).a(ex_);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
			if (OnSignatureFound != null) {
				XmlverifierSignatureFoundEventArgs e_ = new XmlverifierSignatureFoundEventArgs();
				e_.Charset = obj.ar();
				e_._IssuerRDN = issuerRDN;
				e_._SerialNumber = serialNumber;
				e_._SubjectKeyID = subjectKeyID;
				e_._CertFound = certFound;
				e_._ValidateSignature = validateSignature[0];
				e_._ValidateChain = validateChain[0];
				try {
					OnSignatureFound(this, e_);
				}catch(Exception exc_) {
					InternalException ex_ = new InternalException(exc_, -1, "An unhandled error occurred in the SignatureFound event handler: " + exc_.Message);
					if (OnError != null) {
						XmlverifierErrorEventArgs er_ = new XmlverifierErrorEventArgs();
						er_._ErrorCode = ex_.a();
						er_._Description = ex_.b();
						OnError(this, er_);
					}
					((ComponentImplBase)obj).a(ex_);
				}
				// The write-back runs even when the handler threw, so any flag it changed before
				// failing still takes effect.
				validateSignature[0] = e_._ValidateSignature;
				validateChain[0] = e_._ValidateChain;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult) {
			if (OnSignatureValidated != null) {
				XmlverifierSignatureValidatedEventArgs e_ = new XmlverifierSignatureValidatedEventArgs();
				e_.Charset = obj.ar();
				e_._IssuerRDN = issuerRDN;
				e_._SerialNumber = serialNumber;
				e_._SubjectKeyID = subjectKeyID;
				e_._ValidationResult = validationResult;
				try {
					OnSignatureValidated(this, e_);
				}catch(Exception exc_) {
					InternalException ex_ = new InternalException(exc_, -1, "An unhandled error occurred in the SignatureValidated event handler: " + exc_.Message);
					if (OnError != null) {
						XmlverifierErrorEventArgs er_ = new XmlverifierErrorEventArgs();
						er_._ErrorCode = ex_.a();
						er_._Description = ex_.b();
						OnError(this, er_);
					}
					((ComponentImplBase)obj).a(ex_);
				}
			}
		}

		
	
		
///<summary>Additional certificates for chain validation.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Additional certificates for chain validation.")]
		[Category("XMLVerifier")]
		public CertificateList KnownCertificates {
			get {
				try {
					CertificateListImpl ret_ = obj.b9();
					// The list is wrapped afresh on every get. A null from the implementation is
					// returned as null, not as an empty list.
					return ret_ == null ? null : new CertificateList(ret_, false, 0);
				}catch (InternalException e_) {
				throw new SecureBlackboxException(e_);
			}
			}
			set {
				try {
					// Only the underlying object of the assigned list is passed on. Null is
					// forwarded so the implementation can clear its list.
					obj.ca((value == null) ? null : (CertificateListImpl)value.GetUnderlyingObject());
				}catch (InternalException e_) {
				throw new SecureBlackboxException(e_);
			}
			}
		} 
		
	
		
///<summary>References covered by the signature.</summary>
		[Browsable(false)]
		[Description("References covered by the signature.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("XMLVerifier")]
		public XMLReferenceList References {
			get {
				try {
					ReferenceListImpl ret_ = obj.d1();
					// Unlike the other list wrappers, this one is created with true as its second
					// argument.
					return ret_ == null ? null : new XMLReferenceList(ret_, true, 0);
				}catch (InternalException e_) {
				throw new SecureBlackboxException(e_);
			}
			}
		} 
		
	
		
///<summary>The certificate of the signature creator.</summary>
		[Browsable(false)]
		[Description("The certificate of the signature creator.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("XMLVerifier")]
		[ReadOnly(true)]
		public Certificate SigningCertificate {
			get {
				try {
					CertificateImpl ret_ = obj.dt();
					return ret_ == null ? null : new Certificate(ret_);
				}catch (InternalException e_) {
				// The getters and setters of the component's own scalar properties rethrow as
				// SecureBlackboxXmlverifierException. The list properties use
				// SecureBlackboxException instead.
				throw new SecureBlackboxXmlverifierException(e_);
			}
			}
		} 
		
	    	[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate() {
			return false;
		}
		
	
		
///<summary>Specifies namespaces for the XPath expression.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Specifies namespaces for the XPath expression.")]
		[Category("XMLVerifier")]
		public XMLNamespaceList XPathNamespaces {
			get {
				try {
					NamespaceListImpl ret_ = obj.dv();
					return ret_ == null ? null : new XMLNamespaceList(ret_, false, 0);
				}catch (InternalException e_) {
				throw new SecureBlackboxException(e_);
			}
			}
			set {
				try {
					obj.a((value == null) ? null : (NamespaceListImpl)value.GetUnderlyingObject());
				}catch (InternalException e_) {
				throw new SecureBlackboxException(e_);
			}
			}
		} 
		
	
		
///<summary>The cumulative validity of all signatures.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The cumulative validity of all signatures.")]
		[ReadOnly(true)]
		[Category("XMLVerifier")]
		[DefaultValue(false)]
		public bool AllSignaturesValid {
			get {
				try {
					return obj.d3();
				}catch (InternalException e_) {
				throw new SecureBlackboxXmlverifierException(e_);
			}
			}
		} 
		
	
		
///<summary>The XML canonicalization method that was used for signing.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The XML canonicalization method that was used for signing.")]
		[ReadOnly(true)]
		[Category("XMLVerifier")]
		[DefaultValue(XmlverifierCanonicalizationMethods.cxcmNone)]
		public XmlverifierCanonicalizationMethods CanonicalizationMethod {
			get {
				try {
					// The raw integer from the implementation is cast with no range check, so a
					// value outside the enum passes through unchanged.
					return (XmlverifierCanonicalizationMethods) obj.dw();
				}catch (InternalException e_) {
				throw new SecureBlackboxXmlverifierException(e_);
			}
			}
		} 
		
	
		
///<summary>A file containing the external data covered by a detached signature.</summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("XMLVerifier")]
		[Description("A file containing the external data covered by a detached signature.")]
		public string DataFile {
			get {
				try {
					return obj.dn();
				}catch (InternalException e_) {
				throw new SecureBlackboxXmlverifierException(e_);
			}
			}
			set {
				try {
					obj.p(value);
				}catch (InternalException e_) {
				throw new SecureBlackboxXmlverifierException(e_);
			}
			}
		} 
		
	
		
///<summary>Standalone data covered by the signature.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Standalone data covered by the signature.")]
		[DefaultValue(null)]
		[Category("XMLVerifier")]
		public Stream DataStream {
			get {
				try {
					return obj.dp();
				}catch (InternalException e_) {
				throw new SecureBlackboxXmlverifierException(e_);
			}
			}
			set {
				try {
					obj.d(value);
				}catch (InternalException e_) {
				throw new SecureBlackboxXmlverifierException(e_);
			}
			}
		} 
		
	
		
///<summary>Specifies XML encoding.</summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("XMLVerifier")]
		[Description("Specifies XML encoding.")]
		public string Encoding {
			get {
				try {
					return obj.ds();
				}catch (InternalException e_) {
				throw new SecureBlackboxXmlverifierException(e_);
			}
			}
			set {
				try {
					obj.q(value);
				}catch (InternalException e_) {
				throw new SecureBlackboxXmlverifierException(e_);
			}
			}
		} 
		
	
		
///<summary>The hash algorithm used for signing.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The hash algorithm used for signing.")]
		[DefaultValue("Unknown")]
		[Category("XMLVerifier")]
		[ReadOnly(true)]
		public string HashAlgorithm {
			get {
				try {
					return obj.dy();
				}catch (InternalException e_) {
				throw new SecureBlackboxXmlverifierException(e_);
			}
			}
		} 
		
	
		
///<summary>Use this property to pass the input to component in the byte array form.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Use this property to pass the input to component in the byte array form.")]
		[Category("XMLVerifier")]
		public byte[] InputBytes {
			get {
				try {
					return obj.dq();
				}catch (InternalException e_) {
				throw new SecureBlackboxXmlverifierException(e_);
			}
			}
			set {
				try {
					// The setter stores a copy, so later changes to the caller's array do not
					// change the input. The getter returns whatever the implementation holds.
					obj.a((value == null) ? null : (byte[])value.Clone());
				}catch (InternalException e_) {
				throw new SecureBlackboxXmlverifierException(e_);
			}
			}
		} 
		
	
		
///<summary>A signed XML file.</summary>
		[Browsable(true)]
		[Description("A signed XML file.")]
		[Category("XMLVerifier")]
		[DefaultValue("")]
		public string InputFile {
			get {
				try {
					return obj.dm();
				}catch (InternalException e_) {
				throw new SecureBlackboxXmlverifierException(e_);
			}
			}
			set {
				try {
					obj.o(value);
				}catch (InternalException e_) {
				throw new SecureBlackboxXmlverifierException(e_);
			}
			}
		} 
		
	
		
///<summary>A stream containing the signed XML document.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		[Description("A stream containing the signed XML document.")]
		[Category("XMLVerifier")]
		public Stream InputStream {
			get {
				try {
					return obj.@do();
				}catch (InternalException e_) {
				throw new SecureBlackboxXmlverifierException(e_);
			}
			}
			set {
				try {
					obj.c(value);
				}catch (InternalException e_) {
				throw new SecureBlackboxXmlverifierException(e_);
			}
			}
		} 
		
	
		
///<summary>Contains the signature validation result.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("Contains the signature validation result.")]
		[DefaultValue(XmlverifierSignatureValidationResults.xsvValid)]
		[Category("XMLVerifier")]
		public XmlverifierSignatureValidationResults SignatureValidationResult {
			get {
				try {
					// Cast without validation, in the same way as CanonicalizationMethod.
					return (XmlverifierSignatureValidationResults)obj.d2();
				}catch (InternalException e_) {
				throw new SecureBlackboxXmlverifierException(e_);
			}
			}
		} 
		
	
		
///<summary>Specifies the XML element containing the signature.</summary>
		[Browsable(true)]
		[Description("Specifies the XML element containing the signature.")]
		[Category("XMLVerifier")]
		[DefaultValue("")]
		public string XMLElement {
			get {
				try {
					return obj.du();
				}catch (InternalException e_) {
				throw new SecureBlackboxXmlverifierException(e_);
			}
			}
			set {
				try {
					obj.r(value);
				}catch (InternalException e_) {
				throw new SecureBlackboxXmlverifierException(e_);
			}
			}
		} 
		
	
		/// <summary>
		///   <para>Provides the implementation of public methods and configuration settings.</para>
		/// </summary>
		/// <param name="configurationString">
		///   <para>The configuration string consists of methods and settings provided by the component.</para>
		/// </param>
		/// <returns>
		///   <para>Should return the configured value of the method or property specified in configurationString. The syntax for configurationString is Property[Index]=Value where [Index] is an optional parameter and represents an integer value.</para>
		/// </returns>
		/// <remarks>
		///   <para>Config is a generic configuration and information function.</para>
		/// </remarks>
		
		public string Config(string configurationString) {
			// This is the deferred license check for instances built without a key. It runs on the
			// first call to Config, Verify or the async methods, and rtk_pass keeps it from
			// running again.
			if (!rtk_pass) {LicenseKeyChecker.a((int)783, typeof(Xmlverifier), rtk);
				rtk_pass = true;
			}
			// "NodeID" is answered here without asking the implementation. The comparison is exact
			// and case-sensitive.
			if (configurationString == "NodeID") {
				return NodeIdProvider.a();
			}
			try {
				// Every other string goes to the implementation, whose errors come back as
				// SecureBlackboxXmlverifierException.
				return obj.ce(configurationString);
			} catch (InternalException e_) {
				throw new SecureBlackboxXmlverifierException(e_);
			}
		}


		/// <summary>
		///   <para>Verifies the processed signature.</para>
		/// </summary>
		
		public void Verify() {
			if (!rtk_pass) {LicenseKeyChecker.a((int)783, typeof(Xmlverifier), rtk);
				rtk_pass = true;
			}
			try {
				obj.el();
			} catch (InternalException e_) {
				throw new SecureBlackboxXmlverifierException(e_);
			}
		}

	/// <summary>
	///   <para>Starts the verification of the processed XML signature.</para>
	/// </summary>
	/// <remarks>
	/// <para>Call the VerifyAsync method whenever you need to perform verification of the processed XML document asynchronously, e.g. without blocking the main thread.</para>
	/// <para> </para>
	/// <para>Only one asynchronous call is allowed at a time; a new call made while one is in progress throws an InvalidOperationException. The method itself only initiates the async process, and returns immediately; the VerifyCompleted event is fired when the operation is finished and the result is available through the event's arguments.</para>
	/// <para> </para>
	/// <para>If the operation succeeds, the ErrorCode of the event arguments is set to 0 (zero), otherwise an error code and description are passed to indicate the failure reason.</para>
	/// </remarks>
		
		public System.Threading.Tasks.Task VerifyAsync() {
			if (!rtk_pass) {LicenseKeyChecker.a((int)783, typeof(Xmlverifier), rtk);
				rtk_pass = true;
			}
			// One asynchronous operation per instance: this name is shared by VerifyAsync and
			// VerifyDetachedAsync, so either one blocks the other until it finishes.
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			// The name is set before the task starts, so a second call made straight away sees it
			// and throws.
			asyncMethodName = "VerifyAsync";
			// The task runs on a scheduler thread. Verification events and VerifyCompleted fire on
			// that thread, not on the caller's.
			return System.Threading.Tasks.Task.Factory.StartNew(
				() => {
					// An InternalException is captured instead of rethrown, so the returned task
					// completes normally and the result is passed only through VerifyCompleted.
					InternalException ex_ = null;
					try {
						obj.el();
					}
					catch(InternalException e_) {
						ex_ = e_;
					}
					finally {
						// The name is cleared before the completion event fires, so a
						// VerifyCompleted handler can start the next asynchronous call.
						asyncMethodName = "";
						if (VerifyCompleted != null) {
							// ErrorCode defaults to 0 and Description to null, which is how the
							// args report success.
							XmlverifierAsyncCompletedEventArgs verifyCompletedArgs_ = new XmlverifierAsyncCompletedEventArgs();
							if (ex_ != null) {
								verifyCompletedArgs_._ErrorCode = ex_.a();
								verifyCompletedArgs_._Description = ex_.b();	
							}
							// An exception thrown by this handler is not caught here and ends up
							// on the returned task.
							VerifyCompleted(this, verifyCompletedArgs_);
						}
					}
				});
		}

		/// <summary>
		///   <para>Verifies the processed detached signature.</para>
		/// </summary>
		
		public void VerifyDetached() {
			if (!rtk_pass) {LicenseKeyChecker.a((int)783, typeof(Xmlverifier), rtk);
				rtk_pass = true;
			}
			try {
				obj.em();
			} catch (InternalException e_) {
				throw new SecureBlackboxXmlverifierException(e_);
			}
		}

	/// <summary>
	///   <para>Starts the verification of the processed detached XML signature.</para>
	/// </summary>
	/// <remarks>
	/// <para>Call the VerifyDetachedAsync method whenever you need to perform verification of the processed detached XML document asynchronously, e.g. without blocking the main thread.</para>
	/// <para> </para>
	/// <para>Only one asynchronous call is allowed at a time; a new call made while one is in progress throws an InvalidOperationException. The method itself only initiates the async process, and returns immediately; the VerifyDetachedCompleted event is fired when the operation is finished and the result is available through the event's arguments.</para>
	/// <para> </para>
	/// <para>If the operation succeeds, the ErrorCode of the event arguments is set to 0 (zero), otherwise an error code and description are passed to indicate the failure reason.</para>
	/// </remarks>
		
		public System.Threading.Tasks.Task VerifyDetachedAsync() {
			if (!rtk_pass) {LicenseKeyChecker.a((int)783, typeof(Xmlverifier), rtk);
				rtk_pass = true;
			}
			// Same single-operation guard as VerifyAsync, sharing the same name field.
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "VerifyDetachedAsync";
			// Same flow as VerifyAsync, except that it runs the detached verification and reports
			// through VerifyDetachedCompleted.
			return System.Threading.Tasks.Task.Factory.StartNew(
				() => {
					InternalException ex_ = null;
					try {
						obj.em();
					}
					catch(InternalException e_) {
						ex_ = e_;
					}
					finally {
						// Cleared before the event fires, so the handler can start another call.
						asyncMethodName = "";
						if (VerifyDetachedCompleted != null) {
							XmlverifierAsyncCompletedEventArgs verifyDetachedCompletedArgs_ = new XmlverifierAsyncCompletedEventArgs();
							if (ex_ != null) {
								verifyDetachedCompletedArgs_._ErrorCode = ex_.a();
								verifyDetachedCompletedArgs_._Description = ex_.b();	
							}
							VerifyDetachedCompleted(this, verifyDetachedCompletedArgs_);
						}
					}
				});
		}
	
	}
}
