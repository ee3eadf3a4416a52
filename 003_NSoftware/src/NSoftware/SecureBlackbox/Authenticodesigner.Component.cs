using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Resources;

namespace nsoftware.SecureBlackbox
{
  /// <summary>
  /// Signs Windows executables using Authenticode.
  /// </summary>
  /// <remarks>
  ///   The Authenticodesigner class allows your application to create Authenticode signatures. 
  /// </remarks>
  public class Authenticodesigner : IDisposable, sbx200aq, sbx200p
  {
  	/// <summary>
  	/// Shared lock object for the whole type. Nothing in this file takes it.
  	/// </summary>
  	private static readonly object licenseManagerLock = new object();
  	private static object httpCtx = null;

  	private static object GetHttpContextBase() { return null; }
  	/// <summary>
  	/// Any exception while resolving the context is swallowed, so callers only ever see an object
  	/// or null.
  	/// </summary>
  	private static object GetHttpContext() { try { return httpCtx ?? GetHttpContextBase(); } catch { return null; }	}
  	private sbx200ar obj; 
  	private object syncObj;
  	private string asyncMethodName = "";
  	private string rtk;
  	private bool rtk_pass;
  	private System.ComponentModel.License lob;

  	public Authenticodesigner() :	this(null, null) { }

  	public Authenticodesigner(string rtk) : this(null, rtk) { }

  	public Authenticodesigner(IContainer container) :	this(container, null) { }

  	/// <summary>
  	/// Every other constructor funnels here with null for the missing container or key.
  	/// </summary>
  	public Authenticodesigner(IContainer container, string rtk) {
  		if (container != null) {
  			// Registering with the container makes it own this component's lifetime, so disposing
  			// the container also disposes this instance.
  			container.Add(this as IComponent);
  		}
  		// Runs before the inner object exists, so it cannot depend on any state set up below.
  		sbx200f.a();
  		// Each call below sets the inner default for one public property. The values must stay in
  		// step with that property's DefaultValue attribute, or the designer will treat defaults as
  		// changes and serialize them. In order they are ClaimedSigningTime "", HashAlgorithm
  		// "SHA256", IgnoreChainValidationErrors false, InputFile "", OfflineMode false, OutputFile
  		// "", Profile "", RemoveExistingSignatures false, RevocationCheck 1, SignatureDescription
  		// "", SignatureURL "", StatementType 1, TimestampServer "" and TimestampType 2.
  		try {
  			// The inner object receives this lock at creation. SyncRoot reads it back from the
  			// inner object, not from this field.
  			syncObj = new object();
  			obj = new sbx200ar(this, syncObj);
  			obj.c("");
  			obj.d("SHA256");
  			obj.b(false);
  			obj.e("");
  			obj.c(false);
  			obj.f("");
  			obj.j("");
  			obj.a(false);
  			obj.c(1);
  			obj.g("");
  			obj.h("");
  			obj.a(1);
  			obj.i("");
  			obj.b(2);
  		}
  		catch (sbx200n) {
  		}
  		// When this check passes, the runtime check is marked done without storing any key.
  		// RuntimeLicense will then look one up on first read.
  		if (sbx200r.d()) {
  			rtk_pass = true;
  			return;
  		}
  		// An explicit key is checked immediately and cached. Later calls to Config, Sign and the
  		// other operations then skip their own check.
  		if (rtk != null) {
  			this.rtk = rtk;
  			sbx200c.a((int)218, typeof(Authenticodesigner), rtk);
  			rtk_pass = true;
  			sbx200f.a(rtk);
  			return;
  		}
  	}


  	/// <summary>
  	/// Runs only from Dispose(true). lob is released first and nulled so a second call skips it.
  	/// The inner object is disposed last because the other members reach it.
  	/// </summary>
  	private void MyDispose() {
  		if (lob != null) {
  			lob.Dispose();
  			lob = null;
  		}
  		if (obj != null) {
  			obj.Dispose();
  		}
  	}

  	/// <summary>
  	///   Runtime license key (derived automatically from the development license).
  	/// </summary>
  	/// <remarks>
  	///   A license key is required to use this type at runtime.
  	/// </remarks>
  	[Description("Runtime license key (derived automatically from the development license).")]
  	[Category("AuthenticodeSigner")]
  	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  	[Browsable(false)]
  	[DefaultValue("")]
  	public string RuntimeLicense {
  		get {
  			// A non-empty cached key short-circuits the lookup. An empty string counts as not set
  			// and triggers the lookup again.
  			if (rtk != null && rtk.Length > 0) {
  				return rtk;
  			}
  			// Lookup failures are swallowed, so reading this property never throws. It yields ""
  			// instead.
  			try {
  				int val = (int)0;
  				rtk = sbx200c.a((int)218, typeof(Authenticodesigner), ref val);
  			}
  			catch (System.Exception) {
  			}
  			// The key is passed on only when the lookup produced something. A null or empty result
  			// leaves the earlier state alone.
  			if (!String.IsNullOrEmpty(rtk)) {
  				sbx200f.a(rtk);
  			}
  			// Callers always get a string, never null.
  			return rtk == null ? "" : rtk;
  		}
  		set {
  			// A single "-" is the one way to clear a stored key. It also passes an empty key on.
  			// Null or "" is ignored and leaves the current key in place.
  			if (value == "-") {
  				rtk = null;
  				sbx200f.a("");
  			}
  			else if (value != null && value.Length > 0) {
  				rtk = value;
  				sbx200f.a(rtk);
  			}
  		}
  	}


  	/// <summary>
  	/// This class declares no finalizer, so only the disposing == true path ever releases anything.
  	/// </summary>
  	protected virtual void Dispose(bool disposing) {
  		if (disposing) {
  			MyDispose();
  		}
  	}

  	/// <summary>
  	///   This method releases the resources used by the Authenticodesigner class.
  	/// </summary>
  	/// <remarks>
  	///   This method releases all the resources and memory allocated by the Authenticodesigner class instance.
  	/// </remarks>
  	public void Dispose() {
  		Dispose(true);
  		// Present so a derived class that adds a finalizer gets the usual pattern without a second
  		// cleanup.
  		GC.SuppressFinalize(this);
  	}

  	/// <summary>
  	///   Allows to work with underlying SBB component.
  	/// </summary>
  	[Description("Allows to work with underlying SBB component.")]
  	public event OnSupercoreInterceptHandler OnSupercoreIntercept;

  	/// <summary>
  	///   Information about errors during Authenticode signing.
  	/// </summary>
  	/// <remarks>
  	///   The event is fired in case of exceptional conditions during Authenticode signing.
  	/// </remarks>
  	[Description("Information about errors during Authenticode signing.")]
  	public event OnErrorHandler OnError;

  	/// <summary>
  	///   Handles remote or external signing initiated by the SignExternal method or other source.
  	/// </summary>
  	/// <remarks>
  	///   The event is fired when the component is ready to perform a remote or external operation. The operation to complete is determined by the OperationId parameter, and must be performed using the parameters supplied in Pars, and the data to operate upon provided in Data. The signed result must be placed in the SignedData parameter. After the handler returns, the component resumes execution of the signing process.
  	/// </remarks>
  	[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
  	public event OnExternalSignHandler OnExternalSign;

  	/// <summary>
  	///   This event notifies the application about an underlying control flow event.
  	/// </summary>
  	/// <remarks>
  	///   EventID is a string name of the event. EventParam contains the event parameters, which are event specific.
  	/// </remarks>
  	[Description("This event notifies the application about an underlying control flow event.")]
  	public event OnNotificationHandler OnNotification;

  	/// <summary>
  	///   This event is fired when the component is about to start the signing process.
  	/// </summary>
  	/// <remarks>
  	///   This event is fired when the component is about to compute checksums and sign a single executable.
  	/// </remarks>
  	[Description("This event is fired when the component is about to start the signing process.")]
  	public event OnStartHandler OnStart;

  	/// <summary>
  	///   This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
  	/// </summary>
  	/// <remarks>
  	///   The component fires this event during the TLS handshake, after it receives the TLS server's certificate. 
  	///   
  	///   The Accept flag indicates whether the certificate should be trusted and the TLS handshake routine should proceed further.
  	///   
  	///   To direct the component to accept the TLS server certificate, set Accept to true. If Accept is false, the TLS handshake, and therefore, the dependent process, will be terminated with an error.
  	///   
  	///   To obtain more information about the certificate being validated, inspect the TLSServerChain property.
  	/// </remarks>
  	[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
  	public event OnTLSCertValidateHandler OnTLSCertValidate;

  	/// <summary>
  	///   Fires when the operation initiated by a call to SignAsync has finished. Contains error information if it occurred.
  	/// </summary>
  	public event OnSignCompletedHandler SignCompleted;

  	/// <summary>
  	///   This event is fired when the requested SignExternal operation has finished.
  	/// </summary>
  	/// <remarks>
  	///   This event is fired when an SignExternal operation has finished. 
  	///   
  	///   ErrorCode and Description contain the result code and a human-readable message that describe a failure if any occurred.
  	/// </remarks>
  	public event OnSignExternalCompletedHandler SignExternalCompleted;

  	/// <summary>
  	///   Gets or sets an object that can be used to synchronize access to this component.
  	/// </summary>
  	[Browsable(false)]
  	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
  	public object SyncRoot {
  		get {
  			// Reads the lock from the inner object. After a set, it returns whatever object was
  			// assigned there.
  			return ((sbx200ar)obj).ft();
  		}
  		set {
  			((sbx200t)obj).h(value);
  		}
  	}

  	/// <summary>
  	/// These Fire* methods are hidden from IntelliSense and raised by the inner object. Each builds
  	/// event args only when a handler is attached, so an event with no subscribers costs nothing.
  	/// </summary>
  	[EditorBrowsable(EditorBrowsableState.Never)]
  	public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
  		if (OnSupercoreIntercept != null) {
  			AuthenticodesignerSupercoreInterceptEventArgs e = new AuthenticodesignerSupercoreInterceptEventArgs();
  			// The inner object's charset is copied into every event args before the handler runs.
  			e.Charset = obj.ar();
  			e._opId = opId;
  			e._id = id;
  			e._obj = sbbObj;
  			try {
  				OnSupercoreIntercept(this, e);
  			}
  			catch (System.Exception ex) {
  				// An exception from a user handler is not allowed to escape. It is wrapped with
  				// code -1 and reported through OnError. It is then handed back to the inner
  				// object, which decides how the running operation reacts.
  				sbx200n err = new sbx200n(ex, (int)-1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
  				if (OnError != null) {
  					AuthenticodesignerErrorEventArgs errArgs = new AuthenticodesignerErrorEventArgs();
  					errArgs._ErrorCode = (int)err.a();
  					errArgs._Description = (string)err.b();
  					OnError(this, errArgs);
  				}
  				((sbx200t)obj).a((Exception)err);
  			}
  		}
  	}

  	[EditorBrowsable(EditorBrowsableState.Never)]
  	public void FireError(int errorCode, string description) {
  		if (OnError != null) {
  			AuthenticodesignerErrorEventArgs e = new AuthenticodesignerErrorEventArgs();
  			e.Charset = obj.ar();
  			e._ErrorCode = errorCode;
  			e._Description = description;
  			try {
  				OnError(this, e);
  			}
  			catch (System.Exception ex) {
  				// Unlike the other events, a failing Error handler is not reported to OnError
  				// again. Doing so would re-enter the same handler.
  				sbx200n err = new sbx200n(ex, (int)-1, "An unhandled error occurred in the Error event handler: " + ex.Message);
  				((sbx200t)obj).a((Exception)err);
  			}
  		}
  	}

  	[EditorBrowsable(EditorBrowsableState.Never)]
  	public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
  		if (OnExternalSign != null) {
  			AuthenticodesignerExternalSignEventArgs e = new AuthenticodesignerExternalSignEventArgs();
  			e.Charset = obj.ar();
  			e._OperationId = operationId;
  			e._HashAlgorithm = hashAlgorithm;
  			e._Pars = pars;
  			e._Data = data;
  			e._SignedData = signedData[0];
  			try {
  				OnExternalSign(this, e);
  			}
  			catch (System.Exception ex) {
  				sbx200n err = new sbx200n(ex, (int)-1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
  				if (OnError != null) {
  					AuthenticodesignerErrorEventArgs errArgs = new AuthenticodesignerErrorEventArgs();
  					errArgs._ErrorCode = (int)err.a();
  					errArgs._Description = (string)err.b();
  					OnError(this, errArgs);
  				}
  				((sbx200t)obj).a((Exception)err);
  			}
  			// The value is copied back even when the handler threw. Whatever it managed to set
  			// before failing is still returned.
  			signedData[0] = (string)e._SignedData;
  		}
  	}

  	[EditorBrowsable(EditorBrowsableState.Never)]
  	public void FireNotification(string eventID, string eventParam) {
  		if (OnNotification != null) {
  			AuthenticodesignerNotificationEventArgs e = new AuthenticodesignerNotificationEventArgs();
  			e.Charset = obj.ar();
  			e._EventID = eventID;
  			e._EventParam = eventParam;
  			try {
  				OnNotification(this, e);
  			}
  			catch (System.Exception ex) {
  				sbx200n err = new sbx200n(ex, (int)-1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
  				if (OnError != null) {
  					AuthenticodesignerErrorEventArgs errArgs = new AuthenticodesignerErrorEventArgs();
  					errArgs._ErrorCode = (int)err.a();
  					errArgs._Description = (string)err.b();
  					OnError(this, errArgs);
  				}
  				((sbx200t)obj).a((Exception)err);
  			}
  		}
  	}

  	[EditorBrowsable(EditorBrowsableState.Never)]
  	public void FireStart(int specifiedChecksum, int actualChecksum, bool isSigned, bool[] cancel) {
  		if (OnStart != null) {
  			AuthenticodesignerStartEventArgs e = new AuthenticodesignerStartEventArgs();
  			e.Charset = obj.ar();
  			e._SpecifiedChecksum = specifiedChecksum;
  			e._ActualChecksum = actualChecksum;
  			e._IsSigned = isSigned;
  			e._Cancel = cancel[0];
  			try {
  				OnStart(this, e);
  			}
  			catch (System.Exception ex) {
  				sbx200n err = new sbx200n(ex, (int)-1, "An unhandled error occurred in the Start event handler: " + ex.Message);
  				if (OnError != null) {
  					AuthenticodesignerErrorEventArgs errArgs = new AuthenticodesignerErrorEventArgs();
  					errArgs._ErrorCode = (int)err.a();
  					errArgs._Description = (string)err.b();
  					OnError(this, errArgs);
  				}
  				((sbx200t)obj).a((Exception)err);
  			}
  			// Copied back after the catch, so a handler that set Cancel and then threw still
  			// cancels.
  			cancel[0] = e._Cancel;
  		}
  	}

  	[EditorBrowsable(EditorBrowsableState.Never)]
  	public void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept) {
  		if (OnTLSCertValidate != null) {
  			AuthenticodesignerTLSCertValidateEventArgs e = new AuthenticodesignerTLSCertValidateEventArgs();
  			e.Charset = obj.ar();
  			e._ServerHostname = serverHostname;
  			e._ServerIP = serverIP;
  			e._Accept = accept[0];
  			try {
  				OnTLSCertValidate(this, e);
  			}
  			catch (System.Exception ex) {
  				sbx200n err = new sbx200n(ex, (int)-1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
  				if (OnError != null) {
  					AuthenticodesignerErrorEventArgs errArgs = new AuthenticodesignerErrorEventArgs();
  					errArgs._ErrorCode = (int)err.a();
  					errArgs._Description = (string)err.b();
  					OnError(this, errArgs);
  				}
  				((sbx200t)obj).a((Exception)err);
  			}
  			// Written back even when the handler threw, so Accept keeps whatever the handler last
  			// set.
  			accept[0] = e._Accept;
  		}
  	}

  	/// <summary>
  	///   The certificates that must be rejected as trust anchors.
  	/// </summary>
  	/// <remarks>
  	///   Use this property to set a list of certificates that must be rejected during chain building and validation, regardless of whether they are trusted or not. If a certificate belongs to both this list and a trusted list specified by TrustedCertificates, it is treated as blocked.
  	/// </remarks>
  	[Browsable(false)]
  	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  	[Description("The certificates that must be rejected as trust anchors.")]
  	[Category("AuthenticodeSigner")]
  	public CertificateList BlockedCertificates {
  		get {
  			try {
  				sbx200u val = obj.m();
  				// Each read wraps the current inner list in a new CertificateList. The result is a
  				// fresh wrapper around shared data, not a detached snapshot.
  				return val != null ? new CertificateList(val, (bool)false, 0) : null;
  			}
  			catch (sbx200n err) {
  				// Note that the list properties rethrow as SecureBlackboxException, while most
  				// scalar properties use SecureBlackboxAuthenticodesignerException. Callers
  				// catching only one type will miss the other.
  				throw new SecureBlackboxException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				// Assigning null passes null through to the inner object. It does not mean "leave
  				// unchanged".
  				obj.a((sbx200u)((value == null) ? null : ((sbx200u)value.GetUnderlyingObject())));
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   Provides access to external signing and DC parameters.
  	/// </summary>
  	/// <remarks>
  	///   This property is read-only.
  	/// </remarks>
  	[ReadOnly(true)]
  	[Category("AuthenticodeSigner")]
  	[Description("Provides access to external signing and DC parameters.")]
  	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  	[Browsable(true)]
  	public ExternalCrypto ExternalCrypto {
  		get {
  			try {
  				sbx200ab val = obj.aw();
  				return val != null ? new ExternalCrypto(val) : null;
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	[EditorBrowsable(EditorBrowsableState.Never)]
  	bool ShouldSerializeExternalCrypto() { return false; }

  	/// <summary>
  	///   Additional certificates for chain validation.
  	/// </summary>
  	/// <remarks>
  	///   Use this property to supply additional certificates that may be needed for certificate chain building and validation.
  	///   
  	///   This property is not available at design time.
  	/// </remarks>
  	[Browsable(false)]
  	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  	[Description("Additional certificates for chain validation.")]
  	[Category("AuthenticodeSigner")]
  	public CertificateList KnownCertificates {
  		get {
  			try {
  				sbx200u val = obj.t();
  				return val != null ? new CertificateList(val, (bool)false, 0) : null;
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				obj.b((sbx200u)((value == null) ? null : ((sbx200u)value.GetUnderlyingObject())));
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   Additional CRLs for chain validation.
  	/// </summary>
  	/// <remarks>
  	///   Use this property to supply additional CRLs that may be needed to validate the certificates. 
  	/// </remarks>
  	[Browsable(false)]
  	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  	[Description("Additional CRLs for chain validation.")]
  	[Category("AuthenticodeSigner")]
  	public CRLList KnownCRLs {
  		get {
  			try {
  				sbx200ac val = obj.u();
  				return val != null ? new CRLList(val, (bool)false, 0) : null;
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				obj.a((sbx200ac)((value == null) ? null : ((sbx200ac)value.GetUnderlyingObject())));
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   Additional OCSP responses for chain validation.
  	/// </summary>
  	/// <remarks>
  	///   Use this property to supply additional OCSP responses that may be needed to validate the certificates.
  	/// </remarks>
  	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  	[Browsable(false)]
  	[Description("Additional OCSP responses for chain validation.")]
  	[Category("AuthenticodeSigner")]
  	public OCSPResponseList KnownOCSPs {
  		get {
  			try {
  				sbx200ad val = obj.v();
  				return val != null ? new OCSPResponseList(val, (bool)false, 0) : null;
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				obj.a((sbx200ad)((value == null) ? null : ((sbx200ad)value.GetUnderlyingObject())));
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   The proxy server settings.
  	/// </summary>
  	/// <remarks>
  	///   This property is read-only.
  	/// </remarks>
  	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  	[Browsable(true)]
  	[Description("The proxy server settings.")]
  	[Category("AuthenticodeSigner")]
  	[ReadOnly(true)]
  	public ProxySettings Proxy {
  		get {
  			try {
  				sbx200ae val = obj.ai();
  				return val != null ? new ProxySettings(val) : null;
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	[EditorBrowsable(EditorBrowsableState.Never)]
  	bool ShouldSerializeProxy() { return false; }

  	/// <summary>
  	///   The certificate to be used for signing.
  	/// </summary>
  	/// <remarks>
  	///   Use this property to set the signing certificate.
  	/// </remarks>
  	[Browsable(false)]
  	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  	[Description("The certificate to be used for signing.")]
  	[Category("AuthenticodeSigner")]
  	public Certificate SigningCertificate {
  		get {
  			try {
  				sbx200w val = obj.ac();
  				return val != null ? new Certificate(val) : null;
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				// The certificate is unwrapped to its inner object. The lists instead use
  				// GetUnderlyingObject.
  				obj.a((sbx200w)((value == null) ? null : value.Unwrap()));
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	[EditorBrowsable(EditorBrowsableState.Never)]
  	bool ShouldSerializeSigningCertificate() { return SigningCertificate != null; }

  	/// <summary>
  	///   The signing certificate chain.
  	/// </summary>
  	/// <remarks>
  	///   This property allows full access to the chain that should be included in the signature created by the component.
  	/// </remarks>
  	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  	[Browsable(false)]
  	[Description("The signing certificate chain.")]
  	[Category("AuthenticodeSigner")]
  	public CertificateList SigningChain {
  		get {
  			try {
  				sbx200u val = obj.ad();
  				return val != null ? new CertificateList(val, (bool)false, 0) : null;
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				obj.c((sbx200u)((value == null) ? null : ((sbx200u)value.GetUnderlyingObject())));
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   Manages network connection settings.
  	/// </summary>
  	/// <remarks>
  	///   This property is read-only.
  	/// </remarks>
  	[Category("AuthenticodeSigner")]
  	[Description("Manages network connection settings.")]
  	[Browsable(true)]
  	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  	[ReadOnly(true)]
  	public SocketSettings SocketSettings {
  		get {
  			try {
  				sbx200af val = obj.aj();
  				return val != null ? new SocketSettings(val) : null;
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	[EditorBrowsable(EditorBrowsableState.Never)]
  	bool ShouldSerializeSocketSettings() { return false; }

  	/// <summary>
  	///   The TLS client certificate chain.
  	/// </summary>
  	/// <remarks>
  	///   Use this property to figure out the order in which the client's certificates are sent to the server, or to set the order if the component does not build a suitable chain by itself.
  	/// </remarks>
  	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  	[Browsable(false)]
  	[Description("The TLS client certificate chain.")]
  	[Category("AuthenticodeSigner")]
  	public CertificateList TLSClientChain {
  		get {
  			try {
  				sbx200u val = obj.am();
  				return val != null ? new CertificateList(val, (bool)false, 0) : null;
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				obj.e((sbx200u)((value == null) ? null : ((sbx200u)value.GetUnderlyingObject())));
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   The TLS server's certificate chain.
  	/// </summary>
  	/// <remarks>
  	///   Use this array property to inspect the TLS server's certificate chain after the TLS handshake has successfully completed. 
  	///   
  	///   You may want to use the OnTLSCertValidate event to accept the server's certificate if that check has failed during the handshake.
  	/// </remarks>
  	[Browsable(false)]
  	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  	[Description("The TLS server's certificate chain.")]
  	[Category("AuthenticodeSigner")]
  	public CertificateList TLSServerChain {
  		get {
  			try {
  				sbx200u val = obj.ao();
  				// This is the only list built with true as its second argument. The other lists
  				// here pass false.
  				return val != null ? new CertificateList(val, (bool)true, 0) : null;
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   Manages TLS layer settings.
  	/// </summary>
  	/// <remarks>
  	///   This property is read-only.
  	/// </remarks>
  	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  	[Description("Manages TLS layer settings.")]
  	[ReadOnly(true)]
  	[Browsable(true)]
  	[Category("AuthenticodeSigner")]
  	public TLSSettings TLSSettings {
  		get {
  			try {
  				sbx200ag val = obj.al();
  				return val != null ? new TLSSettings(val) : null;
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	[EditorBrowsable(EditorBrowsableState.Never)]
  	bool ShouldSerializeTLSSettings() { return false; }

  	/// <summary>
  	///   A list of trusted certificates for chain validation.
  	/// </summary>
  	/// <remarks>
  	///   Use this property to set the list of trusted certificates that would be used as trust anchors for certificate chain building and validation. 
  	/// </remarks>
  	[Browsable(false)]
  	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  	[Description("A list of trusted certificates for chain validation.")]
  	[Category("AuthenticodeSigner")]
  	public CertificateList TrustedCertificates {
  		get {
  			try {
  				sbx200u val = obj.ah();
  				return val != null ? new CertificateList(val, (bool)false, 0) : null;
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				obj.d((sbx200u)((value == null) ? null : ((sbx200u)value.GetUnderlyingObject())));
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   The signing time from the signer's computer.
  	/// </summary>
  	/// <remarks>
  	///   The claimed signing time is essentially the signer's local time at the moment of the signature creation. 
  	/// </remarks>
  	[Browsable(true)]
  	[DefaultValue("")]
  	[Description("The signing time from the signer's computer.")]
  	[Category("AuthenticodeSigner")]
  	public string ClaimedSigningTime {
  		get {
  			try {
  				 // Passed straight through. No format is checked in this class.
  				 return obj.n();
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				 obj.c(value);
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   The hash algorithm to be used for signing.
  	/// </summary>
  	/// <remarks>
  	///   Use this property to choose the hash algorithm to be used for signing.
  	/// </remarks>
  	[Category("AuthenticodeSigner")]
  	[DefaultValue("SHA256")]
  	[Browsable(true)]
  	[Description("The hash algorithm to be used for signing.")]
  	public string HashAlgorithm {
  		get {
  			try {
  				 return obj.o();
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				 obj.d(value);
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   Makes the component tolerant to chain validation errors.
  	/// </summary>
  	/// <remarks>
  	///   By default the component fails the signing if the certificate chain cannot be validated. If you set IgnoreChainValidationErrors to true, the component would ignore those errors and continue with the signing procedure. 
  	///   
  	///   Please ensure you are performing thorough validation of certificates before you set this property to true.
  	/// </remarks>
  	[DefaultValue(false)]
  	[Description("Makes the component tolerant to chain validation errors.")]
  	[Category("AuthenticodeSigner")]
  	[Browsable(true)]
  	public bool IgnoreChainValidationErrors {
  		get {
  			try {
  				 // @as is the escaped identifier for the member named "as".
  				 return obj.@as();
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				 obj.b(value);
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   Use this property to pass the input to component in the byte array form.
  	/// </summary>
  	/// <remarks>
  	///   By default the component signs the executable file to which it is pointed by InputFile. You can also set InputStream to provide a stream containing the input to process. Set this property instead to provide the component with the data which is already in memory.
  	/// </remarks>
  	[Browsable(false)]
  	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  	[Description("Use this property to pass the input to component in the byte array form.")]
  	[Category("AuthenticodeSigner")]
  	public byte[] InputBytes {
  		get {
  			try {
  				 // Returns whatever array the inner object holds. The setter copies, but the
  				 // getter does not.
  				 return obj.p();
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				 // Cloned so later changes to the caller's array cannot alter the input after
  				 // assignment. Null is passed through as null.
  				 obj.c(value != null ? (byte[])value.Clone() : null);
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   A path to the executable to be signed.
  	/// </summary>
  	/// <remarks>
  	///   Use this property to specify the path to the executable which should be (re)signed.
  	/// </remarks>
  	[Description("A path to the executable to be signed.")]
  	[Browsable(true)]
  	[DefaultValue("")]
  	[Category("AuthenticodeSigner")]
  	public string InputFile {
  		get {
  			try {
  				 return obj.r();
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				 obj.e(value);
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   Stream containing the executable to be signed.
  	/// </summary>
  	/// <remarks>
  	///   By default the component signs the executable file to which it is pointed by InputFile. You can also set InputBytes to provide the component with the data which is already in memory. Set this property instead to provide a stream containing the input to process.
  	/// </remarks>
  	[DefaultValue(null)]
  	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  	[Description("Stream containing the executable to be signed.")]
  	[Category("AuthenticodeSigner")]
  	[Browsable(false)]
  	public Stream InputStream {
  		get {
  			try {
  				 return obj.s();
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				 // The stream is stored as given. This class neither opens, rewinds nor disposes
  				 // it.
  				 obj.a(value);
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   Switches the component to the offline mode.
  	/// </summary>
  	/// <remarks>
  	///   Set this property to true to make the component operate in offline mode.
  	/// </remarks>
  	[Browsable(true)]
  	[DefaultValue(false)]
  	[Description("Switches the component to the offline mode.")]
  	[Category("AuthenticodeSigner")]
  	public bool OfflineMode {
  		get {
  			try {
  				 return obj.at();
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				 obj.c(value);
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   Use this property to read the output the component object has produced.
  	/// </summary>
  	/// <remarks>
  	///   By default the component writes the processing result to an output file, to which OutputFile setting points. Use OutputStream to direct the component to write to an arbitrary stream object. If you want the results to be available directly in memory, read this property instead.
  	/// </remarks>
  	[ReadOnly(true)]
  	[Browsable(false)]
  	[Description("Use this property to read the output the component object has produced.")]
  	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  	[Category("AuthenticodeSigner")]
  	public byte[] OutputBytes {
  		get {
  			try {
  				 return obj.w();
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   The file to save the signed executable to.
  	/// </summary>
  	/// <remarks>
  	///   Use this property to specify the path to an output file that the component should write the signed executable to. Use OutputStream to write the result to a stream, or read OutputBytes to obtain the result directly in memory. 
  	/// </remarks>
  	[Description("The file to save the signed executable to.")]
  	[Category("AuthenticodeSigner")]
  	[Browsable(true)]
  	[DefaultValue("")]
  	public string OutputFile {
  		get {
  			try {
  				 return obj.x();
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				 obj.f(value);
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   The stream where the signed executable should be written to.
  	/// </summary>
  	/// <remarks>
  	///   Use this property to direct the component to write the signed executable to a stream. If you want the output to be written to a file on disk, set OutputFile instead. Read OutputBytes instead to obtain the result directly in memory. 
  	/// </remarks>
  	[Browsable(false)]
  	[DefaultValue(null)]
  	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  	[Description("The stream where the signed executable should be written to.")]
  	[Category("AuthenticodeSigner")]
  	public Stream OutputStream {
  		get {
  			try {
  				 return obj.y();
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				 // Stored as given. The caller keeps ownership of the stream.
  				 obj.b(value);
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   Specifies a pre-defined profile to apply when creating the signature.
  	/// </summary>
  	/// <remarks>
  	///   Use this property to select a predefined profile to apply when creating the signature. The selected profile can be customized by setting properties after setting Profile.
  	/// </remarks>
  	[Description("Specifies a pre-defined profile to apply when creating the signature.")]
  	[Browsable(true)]
  	[Category("AuthenticodeSigner")]
  	[DefaultValue("")]
  	public string Profile {
  		get {
  			try {
  				 return obj.ax();
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				 // Setting a profile may change other properties, so set this before any
  				 // individual overrides.
  				 obj.j(value);
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   Specifies whether to remove any existing signatures before signing.
  	/// </summary>
  	/// <remarks>
  	///   Set this property to true to remove any Authenticode signatures already present in the input before signing it.
  	/// </remarks>
  	[DefaultValue(false)]
  	[Category("AuthenticodeSigner")]
  	[Browsable(true)]
  	[Description("Specifies whether to remove any existing signatures before signing.")]
  	public bool RemoveExistingSignatures {
  		get {
  			try {
  				 return obj.z();
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				 obj.a(value);
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   Specifies the kind(s) of revocation check to perform.
  	/// </summary>
  	/// <remarks>
  	///   Use this property to specify how the component should perform revocation checks.
  	/// </remarks>
  	[DefaultValue(AuthenticodesignerRevocationChecks.crcAuto)]
  	[Browsable(true)]
  	[Description("Specifies the kind(s) of revocation check to perform.")]
  	[Category("AuthenticodeSigner")]
  	public AuthenticodesignerRevocationChecks RevocationCheck {
  		get {
  			try {
  				// A plain cast. An integer outside the enum's defined members comes back as an
  				// undefined enum value rather than an error.
  				return (AuthenticodesignerRevocationChecks)((int)obj.au());
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				 // The enum's underlying integer is passed on unchecked.
  				 obj.c((int)value);
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   Sets human-readable signature description.
  	/// </summary>
  	/// <remarks>
  	///   Use this property to include a words of description about the signature. Leave empty if no description is required.
  	/// </remarks>
  	[Browsable(true)]
  	[Description("Sets human-readable signature description.")]
  	[Category("AuthenticodeSigner")]
  	[DefaultValue("")]
  	public string SignatureDescription {
  		get {
  			try {
  				 return obj.aa();
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				 obj.g(value);
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   Sets the URL to include in the signature.
  	/// </summary>
  	/// <remarks>
  	///   Use this property to set a URL to include with the signature. Leave empty if no URL is provided.
  	/// </remarks>
  	[Description("Sets the URL to include in the signature.")]
  	[Browsable(true)]
  	[DefaultValue("")]
  	[Category("AuthenticodeSigner")]
  	public string SignatureURL {
  		get {
  			try {
  				 return obj.ab();
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				 obj.h(value);
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   Sets the signature statement type.
  	/// </summary>
  	/// <remarks>
  	///   Use this property to set the type of the statement to be included with the signature.
  	/// </remarks>
  	[Category("AuthenticodeSigner")]
  	[DefaultValue(AuthenticodesignerStatementTypes.acsIndividual)]
  	[Browsable(true)]
  	[Description("Sets the signature statement type.")]
  	public AuthenticodesignerStatementTypes StatementType {
  		get {
  			try {
  				return (AuthenticodesignerStatementTypes)((int)obj.ae());
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				 obj.a((int)value);
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   The address of the timestamping server.
  	/// </summary>
  	/// <remarks>
  	///   Set this property to the address of the timestamping service to use. Leave empty if timestamping is not required.
  	/// </remarks>
  	[Description("The address of the timestamping server.")]
  	[Browsable(true)]
  	[Category("AuthenticodeSigner")]
  	[DefaultValue("")]
  	public string TimestampServer {
  		get {
  			try {
  				 return obj.af();
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				 obj.i(value);
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   Sets the signature timestamp type.
  	/// </summary>
  	/// <remarks>
  	///   Use this property to choose the way that the signature time is registered.
  	/// </remarks>
  	[Description("Sets the signature timestamp type.")]
  	[Browsable(true)]
  	[Category("AuthenticodeSigner")]
  	[DefaultValue(AuthenticodesignerTimestampTypes.actTrusted)]
  	public AuthenticodesignerTimestampTypes TimestampType {
  		get {
  			try {
  				return (AuthenticodesignerTimestampTypes)((int)obj.ag());
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  		set {
  			try {
  				 obj.b((int)value);
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   Contains the complete log of the certificate validation routine.
  	/// </summary>
  	/// <remarks>
  	///   This property is read-only.
  	/// </remarks>
  	[ReadOnly(true)]
  	[DefaultValue("")]
  	[Description("Contains the complete log of the certificate validation routine.")]
  	[Browsable(false)]
  	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  	[Category("AuthenticodeSigner")]
  	public string ValidationLog {
  		get {
  			try {
  				 return obj.av();
  			}
  			catch (sbx200n err) {
  				throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  			}
  		}
  	}

  	/// <summary>
  	///   Sets or retrieves a configuration setting.
  	/// </summary>
  	/// <remarks>
  	///   This is a generic means of controlling the component behavior. Normally, you will not need to use it.
  	/// </remarks>
  	public string Config(string configurationString) {
  		// The runtime check runs at most once per instance. Every public operation repeats this
  		// guard so that the first call of any of them performs it.
  		if (!rtk_pass) {
  			sbx200c.a((int)218, typeof(Authenticodesigner), rtk);
  			rtk_pass = true;
  		}
  		// "NodeID" is answered here without consulting the inner object. Every other string goes
  		// to the inner object, both for reads and for "name=value" style writes.
  		if (configurationString == "NodeID") {
  			return sbx200d.a();
  		}
  		try {
  			return (string)obj.ce(configurationString);
  		}
  		catch (sbx200n err) {
  			throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  		}
  	}

  	/// <summary>
  	///   Extracts the operation data from the async reply.
  	/// </summary>
  	/// <remarks>
  	///   This methods extracts the data required to perform an async (remote) operation from the operation summary string received. 
  	/// </remarks>
  	public string ExtractAsyncData(string asyncReply) {
  		if (!rtk_pass) {
  			sbx200c.a((int)218, typeof(Authenticodesigner), rtk);
  			rtk_pass = true;
  		}
  		try {
  			// Reads the data out of a reply string.
  			return (string)obj.b(asyncReply);
  		}
  		catch (sbx200n err) {
  			throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  		}
  	}

  	/// <summary>
  	///   Signs an executable.
  	/// </summary>
  	public void Sign() {
  		if (!rtk_pass) {
  			sbx200c.a((int)218, typeof(Authenticodesigner), rtk);
  			rtk_pass = true;
  		}
  		try {
  			 obj.h();
  		}
  		catch (sbx200n err) {
  			throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  		}
  	}

  	/// <summary>
  	///   Creates a signature asynchronously.
  	/// </summary>
  	/// <remarks>
  	///   The SignAsync method provides a parallel means of invoking Sign method. The method will return control immediately after the start of the operation, which will be performed in a separate thread. When the operation finishes, the SignCompleted event will fire. Calling SignAsync while a previous asynchronous call is still running results in an exception.
  	/// </remarks>
  	public Task SignAsync() {
  		// SignAsync and SignExternalAsync share one busy marker, so neither can start while the
  		// other runs.
  		if (!rtk_pass) {
  			sbx200c.a((int)218, typeof(Authenticodesigner), rtk);
  			rtk_pass = true;
  		}
  		// A non-empty name means an async call on this instance is still running. Starting another
  		// throws InvalidOperationException with that call's name.
  		if (!String.IsNullOrEmpty(asyncMethodName)) {
  			throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
  		}
  		else {
  			asyncMethodName = "SignAsync";
  		}
  		// Runs on a thread-pool thread. Event handlers fired during signing, including
  		// SignCompleted, run on that thread, not on the caller's.
  		return Task.Factory.StartNew(() => { 
  			sbx200n err = null;
  			try {
  				 obj.h();
  			}
  			catch (sbx200n ex) {
  				// Only sbx200n failures are captured here. Any other exception still runs the
  				// finally block below and then leaves the returned Task faulted.
  				err = ex;
  			}
  			finally {
  				// Cleared before the completion event fires, so a SignCompleted handler may start
  				// the next async call.
  				asyncMethodName = "";
  				if (SignCompleted != null) {
  					AuthenticodesignerAsyncCompletedEventArgs ar = new AuthenticodesignerAsyncCompletedEventArgs();
  					// With no captured error, the args keep their default code and description,
  					// which marks success.
  					if (err != null) {
  						ar._ErrorCode = err.a();
  						ar._Description = err.b();
  					}
  					SignCompleted(this, ar);
  				}
  			}
  		});
  	}

  	/// <summary>
  	///   Initiates an asynchronous operation, and returns the status information immediately.
  	/// </summary>
  	/// <remarks>
  	///   This method initiates an asynchronous signing operation and returns the async request. Complete the operation by calling SignAsyncEnd. 
  	/// </remarks>
  	public string SignAsyncBegin() {
  		if (!rtk_pass) {
  			sbx200c.a((int)218, typeof(Authenticodesigner), rtk);
  			rtk_pass = true;
  		}
  		try {
  			// Returns the request string to be processed remotely. The reply then goes to
  			// SignAsyncEnd on an instance configured the same way.
  			return (string)obj.k();
  		}
  		catch (sbx200n err) {
  			throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  		}
  	}

  	/// <summary>
  	///   Finalizes an asynchronous operation, yielding an operation result code.
  	/// </summary>
  	/// <remarks>
  	///   Call this method with the async reply to complete an operation initiated by SignAsyncBegin. 
  	/// </remarks>
  	public void SignAsyncEnd(string asyncReply) {
  		if (!rtk_pass) {
  			sbx200c.a((int)218, typeof(Authenticodesigner), rtk);
  			rtk_pass = true;
  		}
  		try {
  			 // Completes the operation using the reply produced for the request from
  			 // SignAsyncBegin.
  			 obj.a(asyncReply);
  		}
  		catch (sbx200n err) {
  			throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  		}
  	}

  	/// <summary>
  	///   Performs an external or remote Authenticode signing operation.
  	/// </summary>
  	/// <remarks>
  	///   The signing itself is delegated to the OnExternalSign event handler, configured through the ExternalCrypto property.
  	/// </remarks>
  	public void SignExternal() {
  		if (!rtk_pass) {
  			sbx200c.a((int)218, typeof(Authenticodesigner), rtk);
  			rtk_pass = true;
  		}
  		try {
  			 // Signing is delegated to OnExternalSign. Without a handler, FireExternalSign leaves
  			 // signedData untouched.
  			 obj.j();
  		}
  		catch (sbx200n err) {
  			throw new SecureBlackboxAuthenticodesignerException((sbx200n)err);
  		}
  	}

  	/// <summary>
  	///   Performs an external or remote Authenticode signing operation.
  	/// </summary>
  	/// <remarks>
  	///   The SignExternalAsync method provides a parallel means of invoking SignExternal method. When the operation finishes, the SignExternalCompleted event will fire.
  	/// </remarks>
  	public Task SignExternalAsync() {
  		if (!rtk_pass) {
  			sbx200c.a((int)218, typeof(Authenticodesigner), rtk);
  			rtk_pass = true;
  		}
  		if (!String.IsNullOrEmpty(asyncMethodName)) {
  			throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
  		}
  		else {
  			// The name here appears in the "not yet completed" message if another async call is
  			// attempted.
  			asyncMethodName = "SignExternalAsync";
  		}
  		return Task.Factory.StartNew(() => { 
  			sbx200n err = null;
  			try {
  				 obj.j();
  			}
  			catch (sbx200n ex) {
  				err = ex;
  			}
  			finally {
  				// Same ordering as SignAsync: the busy marker is cleared before
  				// SignExternalCompleted fires.
  				asyncMethodName = "";
  				if (SignExternalCompleted != null) {
  					AuthenticodesignerAsyncCompletedEventArgs ar = new AuthenticodesignerAsyncCompletedEventArgs();
  					if (err != null) {
  						ar._ErrorCode = err.a();
  						ar._Description = err.b();
  					}
  					SignExternalCompleted(this, ar);
  				}
  			}
  		});
  	}
  	/// <summary>
  	/// Every handler receives this component as sender.
  	/// </summary>
  	public delegate void OnErrorHandler(object sender, AuthenticodesignerErrorEventArgs e);
  	public delegate void OnExternalSignHandler(object sender, AuthenticodesignerExternalSignEventArgs e);
  	public delegate void OnNotificationHandler(object sender, AuthenticodesignerNotificationEventArgs e);
  	public delegate void OnSignCompletedHandler(object sender, AuthenticodesignerAsyncCompletedEventArgs e);
  	public delegate void OnSignExternalCompletedHandler(object sender, AuthenticodesignerAsyncCompletedEventArgs e);
  	public delegate void OnStartHandler(object sender, AuthenticodesignerStartEventArgs e);
  	public delegate void OnSupercoreInterceptHandler(object sender, AuthenticodesignerSupercoreInterceptEventArgs e);
  	public delegate void OnTLSCertValidateHandler(object sender, AuthenticodesignerTLSCertValidateEventArgs e);
  }
}
