/*
 * Wraps an inner sbx200an object in a designer-friendly .NET component for user authentication.
 * The constructor builds that object with a shared lock object and writes starting values into it.
 * Properties then forward reads and writes to it and turn its sbx200n failures into public
 * exception types, while Config, StartAuth and ContinueAuth forward calls to it. The public Fire
 * methods copy their arguments into event-args objects, raise the matching event, route handler
 * exceptions to OnError and the inner object, and copy handler changes back through single-element
 * arrays. The license key step runs once, either in the constructor or on the first Config,
 * StartAuth or ContinueAuth call, and rtk_pass records that it has run.
 */
using System;
using System.ComponentModel;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class Authenticator : System.IDisposable, sbx200am, sbx200p {
		/// <summary>
		/// Every property, every public method and every Fire method goes through this instance; it
		/// is created in the constructor and released in MyDispose.
		/// </summary>
		private sbx200an obj;
		/// <summary>
		/// Handed to the sbx200an constructor together with this component, so the inner object
		/// receives it from the start.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Disposed and cleared by MyDispose when it is not null.
		/// </summary>
		private System.ComponentModel.License lob;
		/// <summary>
		/// Cached runtime key: set from the constructor argument or the RuntimeLicense setter,
		/// filled lazily by the RuntimeLicense getter, and cleared to null by assigning "-".
		/// </summary>
		private string rtk;
		/// <summary>
		/// Once true, Config, StartAuth and ContinueAuth skip their one-time key call; the
		/// constructor sets it when the sbx200r check passes or a key is supplied.
		/// </summary>
		private bool rtk_pass;
		
		private static readonly object licenseManagerLock = new object();

		private static object httpCtx = null;
/// <summary>
/// Always returns null, so GetHttpContext yields null unless httpCtx holds a value.
/// </summary>
private static object GetHttpContextBase() {
	return null;
}

/// <summary>
/// Returns httpCtx when it is set, otherwise the base result; any exception thrown while doing so
/// is swallowed and turns into null.
/// </summary>
private static object GetHttpContext() {
	try {
		return httpCtx == null ? GetHttpContextBase() : httpCtx;
	} catch {
		return null;
	}
}


		/// <summary>
		/// The three shorter constructors all chain here, passing null for the container and/or the
		/// key.
		/// </summary>
		public Authenticator() : this(null, null) { }

		public Authenticator(string rtk) : this(null, rtk) { }

		public Authenticator(System.ComponentModel.IContainer container) : this(container, null) { }

		/// <summary>
		/// Order matters: the component registers with the container, then the inner object is
		/// built and given starting values, and only after that is the key handled.
		/// </summary>
		public Authenticator(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) container.Add(this as System.ComponentModel.IComponent);
			sbx200f.a();
			try {
				syncObj = new object();
				obj = new sbx200an(this, syncObj);
				// -- init vars to default values
				obj.f("");    //default
				obj.b(false);    //default
				obj.a(false);    //default
				obj.a(1);   //default
				obj.g("");    //default
				
			} catch (sbx200n) {}
			// When this check passes, no key is stored and rtk_pass is set at once. Otherwise a
			// non-null key is cached, passed with the constant 950 and this type to sbx200c.a, and
			// handed to sbx200f.a. A null key leaves rtk_pass false, which defers the key call to
			// the first method call.
			if (sbx200r.d() == true) {
				rtk_pass = true;
			} else if (rtk != null) {
				this.rtk = rtk;
				sbx200c.a(950, typeof(Authenticator), rtk);
				rtk_pass = true;
				sbx200f.a(rtk);
			}
		}

		/// <summary>
		/// Releases lob first and sets it to null, then disposes the inner object.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}


		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("Authenticator")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public string RuntimeLicense {
			// A cached non-empty key is returned as is. Otherwise the key is fetched with the
			// constant 950, and any exception during the fetch leaves rtk as it was. A non-empty
			// result is also handed to sbx200f.a. A null result is returned as "", so the getter
			// never returns null.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int state = 0;
					rtk = sbx200c.a(950, typeof(Authenticator), ref state);
				} catch (System.Exception) { }
				if (!String.IsNullOrEmpty(rtk)) sbx200f.a(rtk);
				if (rtk != null) return rtk;
				return "";
			}
			// "-" clears the cached key and passes "" to sbx200f.a. A null or empty value is
			// ignored, so the current key stays in place. Any other string replaces the cache and
			// is handed to sbx200f.a.
			set { if (value == "-") { rtk = null;
sbx200f.a("");
 } else
				if (value != null && value.Length > 0) { rtk = value;
					sbx200f.a(rtk);
				}
			}
		}


		/// <summary>
		/// Standard dispose pattern: resources are released only when disposing is true, that is,
		/// on a call through Dispose().
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) MyDispose();
		}

		public void Dispose() {
			Dispose(true);
			// Stops the runtime from finalizing this object after an explicit Dispose.
			GC.SuppressFinalize(this);
		}


		#region Events

		/// <summary>
		/// One delegate type for each event below; each takes the sender and its own event-args
		/// type.
		/// </summary>
		public delegate void OnAuthAttemptResultHandler(object sender, AuthenticatorAuthAttemptResultEventArgs e);
		public delegate void OnAuthAttemptStartHandler(object sender, AuthenticatorAuthAttemptStartEventArgs e);
		public delegate void OnAuthStartHandler(object sender, AuthenticatorAuthStartEventArgs e);
		public delegate void OnAuthVerifyHandler(object sender, AuthenticatorAuthVerifyEventArgs e);
		public delegate void OnCustomAuthStartHandler(object sender, AuthenticatorCustomAuthStartEventArgs e);
		public delegate void OnErrorHandler(object sender, AuthenticatorErrorEventArgs e);
		public delegate void OnNotificationHandler(object sender, AuthenticatorNotificationEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, AuthenticatorSupercoreInterceptEventArgs e);

		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		[Description("Reports the outcome of an authentication attempt.")]
		public event OnAuthAttemptResultHandler OnAuthAttemptResult;

		[Description("Signifies the start of an authentication attempt.")]
		public event OnAuthAttemptStartHandler OnAuthAttemptStart;

		[Description("Signifies the start of an authentication process.")]
		public event OnAuthStartHandler OnAuthStart;

		[Description("Requests the application to validate an authentication token.")]
		public event OnAuthVerifyHandler OnAuthVerify;

		[Description("Reports the beginning of a custom authentication method.")]
		public event OnCustomAuthStartHandler OnCustomAuthStart;

		[Description("Reports information about errors during authentication.")]
		public event OnErrorHandler OnError;

		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, Object sbbObj) {
			if (OnSupercoreIntercept != null) {
				AuthenticatorSupercoreInterceptEventArgs e = new AuthenticatorSupercoreInterceptEventArgs();
				e.Charset = obj.ar();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, e);
				} catch (Exception ex) {
					// A handler exception is wrapped with error code -1 and a message naming the
					// event. Its code and description are reported through OnError when that event
					// has subscribers, and the wrapped exception is then passed to obj.a.
					sbx200n tex = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError != null) {
						AuthenticatorErrorEventArgs erreExc = new AuthenticatorErrorEventArgs();
						erreExc._ErrorCode = tex.a();
						erreExc._Description = tex.b();
						OnError(this, erreExc);
					}
					obj.a(tex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAuthAttemptResult(string userID, string authMethod, int [] authRes, string [] remainingAuthMethods) {
			if (OnAuthAttemptResult != null) {
				AuthenticatorAuthAttemptResultEventArgs e = new AuthenticatorAuthAttemptResultEventArgs();
				e.Charset = obj.ar();
				e._UserID = userID;
				e._AuthMethod = authMethod;
				// Each array must hold at least one element, because an empty array throws
				// IndexOutOfRangeException before the handler runs.
				e._AuthRes = authRes[0];
				e._RemainingAuthMethods = remainingAuthMethods[0];
				try {
					OnAuthAttemptResult(this, e);
				} catch (Exception ex) {
					sbx200n tex = new sbx200n(ex, -1, "An unhandled error occurred in the AuthAttemptResult event handler: " + ex.Message);
					if (OnError != null) {
						AuthenticatorErrorEventArgs erreExc = new AuthenticatorErrorEventArgs();
						erreExc._ErrorCode = tex.a();
						erreExc._Description = tex.b();
						OnError(this, erreExc);
					}
					obj.a(tex);
				}
				// The write-back also runs after a handler exception has been caught, so any
				// changes the handler made before it threw are still copied back.
				authRes[0] = e._AuthRes;
				remainingAuthMethods[0] = e._RemainingAuthMethods;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAuthAttemptStart(string userID, string authMethod, string remainingAuthMethods) {
			if (OnAuthAttemptStart != null) {
				AuthenticatorAuthAttemptStartEventArgs e = new AuthenticatorAuthAttemptStartEventArgs();
				e.Charset = obj.ar();
				e._UserID = userID;
				e._AuthMethod = authMethod;
				e._RemainingAuthMethods = remainingAuthMethods;
				try {
					OnAuthAttemptStart(this, e);
				} catch (Exception ex) {
					sbx200n tex = new sbx200n(ex, -1, "An unhandled error occurred in the AuthAttemptStart event handler: " + ex.Message);
					if (OnError != null) {
						AuthenticatorErrorEventArgs erreExc = new AuthenticatorErrorEventArgs();
						erreExc._ErrorCode = tex.a();
						erreExc._Description = tex.b();
						OnError(this, erreExc);
					}
					obj.a(tex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAuthStart(string userID, string [] authMethods) {
			if (OnAuthStart != null) {
				AuthenticatorAuthStartEventArgs e = new AuthenticatorAuthStartEventArgs();
				e.Charset = obj.ar();
				e._UserID = userID;
				e._AuthMethods = authMethods[0];
				try {
					OnAuthStart(this, e);
				} catch (Exception ex) {
					sbx200n tex = new sbx200n(ex, -1, "An unhandled error occurred in the AuthStart event handler: " + ex.Message);
					if (OnError != null) {
						AuthenticatorErrorEventArgs erreExc = new AuthenticatorErrorEventArgs();
						erreExc._ErrorCode = tex.a();
						erreExc._Description = tex.b();
						OnError(this, erreExc);
					}
					obj.a(tex);
				}
				authMethods[0] = e._AuthMethods;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAuthVerify(string userID, string authMethod, string authToken, string authMethodData, bool [] valid) {
			if (OnAuthVerify != null) {
				AuthenticatorAuthVerifyEventArgs e = new AuthenticatorAuthVerifyEventArgs();
				e.Charset = obj.ar();
				e._UserID = userID;
				e._AuthMethod = authMethod;
				e._AuthToken = authToken;
				e._AuthMethodData = authMethodData;
				e._Valid = valid[0];
				try {
					OnAuthVerify(this, e);
				} catch (Exception ex) {
					sbx200n tex = new sbx200n(ex, -1, "An unhandled error occurred in the AuthVerify event handler: " + ex.Message);
					if (OnError != null) {
						AuthenticatorErrorEventArgs erreExc = new AuthenticatorErrorEventArgs();
						erreExc._ErrorCode = tex.a();
						erreExc._Description = tex.b();
						OnError(this, erreExc);
					}
					obj.a(tex);
				}
				valid[0] = e._Valid;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCustomAuthStart(string userID, string authMethod, string [] authMethodPars, string [] authMethodData) {
			if (OnCustomAuthStart != null) {
				AuthenticatorCustomAuthStartEventArgs e = new AuthenticatorCustomAuthStartEventArgs();
				e.Charset = obj.ar();
				e._UserID = userID;
				e._AuthMethod = authMethod;
				e._AuthMethodPars = authMethodPars[0];
				e._AuthMethodData = authMethodData[0];
				try {
					OnCustomAuthStart(this, e);
				} catch (Exception ex) {
					sbx200n tex = new sbx200n(ex, -1, "An unhandled error occurred in the CustomAuthStart event handler: " + ex.Message);
					if (OnError != null) {
						AuthenticatorErrorEventArgs erreExc = new AuthenticatorErrorEventArgs();
						erreExc._ErrorCode = tex.a();
						erreExc._Description = tex.b();
						OnError(this, erreExc);
					}
					obj.a(tex);
				}
				authMethodPars[0] = e._AuthMethodPars;
				authMethodData[0] = e._AuthMethodData;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				AuthenticatorErrorEventArgs e = new AuthenticatorErrorEventArgs();
				e.Charset = obj.ar();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					OnError(this, e);
				} catch (Exception ex) {
					sbx200n tex = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.a(tex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				AuthenticatorNotificationEventArgs e = new AuthenticatorNotificationEventArgs();
				e.Charset = obj.ar();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					OnNotification(this, e);
				} catch (Exception ex) {
					sbx200n tex = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null) {
						AuthenticatorErrorEventArgs erreExc = new AuthenticatorErrorEventArgs();
						erreExc._ErrorCode = tex.a();
						erreExc._Description = tex.b();
						OnError(this, erreExc);
					}
					obj.a(tex);
				}
			}
		}
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot
		{
			// The getter reads from obj.ft(), and the setter writes through the inner object
			// viewed as sbx200t.
			get {
				return obj.ft();
			}
			set {
				((sbx200t)obj).h(value);
			}
		}
		#endregion

		[ReadOnly(true)]
		[Description("Contains details of the current authentication step.")]
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Category("Authenticator")]
		public AuthInfo AuthInfo {
			// Every read builds a new AuthInfo wrapper around the object the inner component
			// returns, or returns null when it returns null. An sbx200n failure is rethrown as
			// SecureBlackboxAuthenticatorException.
			get {
				try {
					sbx200ao ret = obj.f();
					return (ret == null)
					? null
					: new AuthInfo(ret);
				} catch (sbx200n ex) {
					throw new SecureBlackboxAuthenticatorException(ex);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeAuthInfo() {
			return false;
		}
		
		[Browsable(false)]
		[Description("The certificates that must be rejected as trust anchors.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[Category("Authenticator")]
		public CertificateList BlockedCertificates {
			// The list properties wrap sbx200n failures in SecureBlackboxException rather than the
			// Authenticator-specific type the other properties use. The getter wraps the inner
			// list in a new CertificateList each time it is read.
			get {
				try {
					sbx200u ret = obj.t();
					return (ret == null)
					? null
					: new CertificateList(ret, false, 0);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					// Assigning null passes null on to the inner object; otherwise the list's
					// underlying object is cast to sbx200u.
					obj.c( (value != null) ? (sbx200u) value.GetUnderlyingObject() : null );
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}

		}

		[Description("A collection of certificates included in the electronic signature.")]
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		[Category("Authenticator")]
		public CertificateList Certificates {
			// Read-only: it has no setter, so this collection can be replaced only inside the
			// inner object. It is the one CertificateList built with true as its second argument.
			get {
				try {
					sbx200u ret = obj.ac();
					return (ret == null)
					? null
					: new CertificateList(ret, true, 0);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[ReadOnly(true)]
		[Description("Provides access to external signing and DC parameters.")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[Category("Authenticator")]
		public ExternalCrypto ExternalCrypto {
			get {
				try {
					sbx200ab ret = obj.j();
					return (ret == null)
					? null
					: new ExternalCrypto(ret);
				} catch (sbx200n ex) {
					throw new SecureBlackboxAuthenticatorException(ex);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}
		
		[Description("Additional certificates for chain validation.")]
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[Category("Authenticator")]
		public CertificateList KnownCertificates {
			get {
				try {
					// Works like BlockedCertificates but is read through obj.s() and written
					// through obj.b.
					sbx200u ret = obj.s();
					return (ret == null)
					? null
					: new CertificateList(ret, false, 0);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.b( (value != null) ? (sbx200u) value.GetUnderlyingObject() : null );
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}

		}

		[Description("Additional CRLs for chain validation.")]
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[Category("Authenticator")]
		public CRLList KnownCRLs {
			// Same wrapping pattern as the certificate lists, using CRLList over sbx200ac;
			// assigning null passes null on.
			get {
				try {
					sbx200ac ret = obj.u();
					return (ret == null)
					? null
					: new CRLList(ret, false, 0);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.a( (value != null) ? (sbx200ac) value.GetUnderlyingObject() : null );
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}

		}

		[Description("Additional OCSP responses for chain validation.")]
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[Category("Authenticator")]
		public OCSPResponseList KnownOCSPs {
			// Same pattern again, for OCSPResponseList over sbx200ad.
			get {
				try {
					sbx200ad ret = obj.v();
					return (ret == null)
					? null
					: new OCSPResponseList(ret, false, 0);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.a( (value != null) ? (sbx200ad) value.GetUnderlyingObject() : null );
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}

		}

		[Description("The proxy server settings.")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[Category("Authenticator")]
		[ReadOnly(true)]
		public ProxySettings Proxy {
			// Read-only wrapper: the settings are changed through the returned object's members,
			// not by replacing it, which is why the ShouldSerialize method below returns false.
			get {
				try {
					sbx200ae ret = obj.z();
					return (ret == null)
					? null
					: new ProxySettings(ret);
				} catch (sbx200n ex) {
					throw new SecureBlackboxAuthenticatorException(ex);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return false;
		}
		
		[Description("The certificate to be used for signing.")]
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Category("Authenticator")]
		public Certificate SigningCertificate {
			get {
				try {
					sbx200w ret = obj.k();
					return (ret == null)
					? null
					: new Certificate(ret);
				} catch (sbx200n ex) {
					throw new SecureBlackboxAuthenticatorException(ex);
				}
			}
			// The setter hands over the certificate's unwrapped inner object, or null to clear it.
			set {
				try {
					obj.a( (value != null) ? value.Unwrap() : null );
				} catch (sbx200n ex) {
					throw new SecureBlackboxAuthenticatorException(ex);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate() {
			// Unlike the other ShouldSerialize methods, this one lets the designer persist the
			// signing certificate, but only when one is set.
			return (SigningCertificate != null) ? true : false;
		}
		
		[ReadOnly(true)]
		[Description("Manages network connection settings.")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[Category("Authenticator")]
		public SocketSettings SocketSettings {
			// Like Proxy, this exposes a wrapper that is built fresh on every read over the inner
			// settings object.
			get {
				try {
					sbx200af ret = obj.aa();
					return (ret == null)
					? null
					: new SocketSettings(ret);
				} catch (sbx200n ex) {
					throw new SecureBlackboxAuthenticatorException(ex);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}
		
		[Description("Manages TLS layer settings.")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[Category("Authenticator")]
		[ReadOnly(true)]
		public TLSSettings TLSSettings {
			get {
				try {
					// Same pattern as SocketSettings, for the TLS settings object.
					sbx200ag ret = obj.ab();
					return (ret == null)
					? null
					: new TLSSettings(ret);
				} catch (sbx200n ex) {
					throw new SecureBlackboxAuthenticatorException(ex);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
			return false;
		}
		
		[Description("A list of trusted certificates for chain validation.")]
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[Category("Authenticator")]
		public CertificateList TrustedCertificates {
			get {
				try {
					// Read through obj.r() and written through the obj.a overload that takes
					// sbx200u.
					sbx200u ret = obj.r();
					return (ret == null)
					? null
					: new CertificateList(ret, false, 0);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.a( (value != null) ? (sbx200u) value.GetUnderlyingObject() : null );
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}

		}

		[Browsable(false)]
		[Description("A collection of known users along with their authentication settings.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[Category("Authenticator")]
		public UserAccountList Users {
			get {
				try {
					// Same wrapping pattern for user accounts, using UserAccountList over
					// sbx200ap.
					sbx200ap ret = obj.g();
					return (ret == null)
					? null
					: new UserAccountList(ret, false, 0);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.a( (value != null) ? (sbx200ap) value.GetUnderlyingObject() : null );
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}

		}

		[ReadOnly(true)]
		[DefaultValue(0)]
		[Description("The details of a certificate chain validation outcome.")]
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Category("Authenticator")]
		public int ChainValidationDetails {
			get {
				try {
					// Returned as a raw int with no conversion; it comes from the inner object.
					return obj.y();
				} catch (sbx200n ex) {
					throw new SecureBlackboxAuthenticatorException(ex);
				}
			}
		}
		
		[DefaultValue(AuthenticatorChainValidationResults.cvtValid)]
		[ReadOnly(true)]
		[Description("The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.")]
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Category("Authenticator")]
		public AuthenticatorChainValidationResults ChainValidationResult {
			get {
				try {
					// The inner int is cast straight to the enum, so a value with no named member
					// comes back as an unnamed enum value instead of causing an error.
					return (AuthenticatorChainValidationResults) obj.x();
				} catch (sbx200n ex) {
					throw new SecureBlackboxAuthenticatorException(ex);
				}
			}
		}
		
		[DefaultValue("")]
		[Description("Contains the list of default authentication methods.")]
		[Category("Authenticator")]
		[Browsable(true)]
		public string DefaultAuthMethods {
			get {
				try {
					// The setter writes through obj.f, which the constructor also calls with "" to
					// give the property its starting value.
					return obj.h();
				} catch (sbx200n ex) {
					throw new SecureBlackboxAuthenticatorException(ex);
				}
			}
			set {
				try {
					obj.f(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxAuthenticatorException(ex);
				}
			}
		}
		
		[DefaultValue(false)]
		[Description("Makes the component tolerant to chain validation errors.")]
		[Category("Authenticator")]
		[Browsable(true)]
		public bool IgnoreChainValidationErrors {
			get {
				try {
					// The constructor writes false through the same obj.b setter.
					return obj.p();
				} catch (sbx200n ex) {
					throw new SecureBlackboxAuthenticatorException(ex);
				}
			}
			set {
				try {
					obj.b(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxAuthenticatorException(ex);
				}
			}
		}
		
		[DefaultValue(false)]
		[Description("Switches the component to the offline mode.")]
		[Category("Authenticator")]
		[Browsable(true)]
		public bool OfflineMode {
			get {
				try {
					// The constructor writes false through the same obj.a(bool) overload.
					return obj.n();
				} catch (sbx200n ex) {
					throw new SecureBlackboxAuthenticatorException(ex);
				}
			}
			set {
				try {
					obj.a(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxAuthenticatorException(ex);
				}
			}
		}
		
		[DefaultValue(AuthenticatorRevocationChecks.crcAuto)]
		[Description("Specifies the kind(s) of revocation check to perform.")]
		[Category("Authenticator")]
		[Browsable(true)]
		public AuthenticatorRevocationChecks RevocationCheck {
			get {
				try {
					// Stored in the inner object as an int: the getter casts it to the enum, and
					// the setter casts the enum back to int through the same overload the
					// constructor calls with 1.
					return (AuthenticatorRevocationChecks) obj.o();
				} catch (sbx200n ex) {
					throw new SecureBlackboxAuthenticatorException(ex);
				}
			}
			set {
				try {
					obj.a((int) value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxAuthenticatorException(ex);
				}
			}
		}
		
		[DefaultValue("")]
		[ReadOnly(true)]
		[Description("Contains the complete log of the certificate validation routine.")]
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Category("Authenticator")]
		public string ValidationLog {
			get {
				try {
					// Read-only; the text comes straight from the inner object.
					return obj.w();
				} catch (sbx200n ex) {
					throw new SecureBlackboxAuthenticatorException(ex);
				}
			}

		}

		[DefaultValue("")]
		[Description("The time point at which signature validity is to be established.")]
		[Category("Authenticator")]
		[Browsable(true)]
		public string ValidationMoment {
			get {
				try {
					// Kept as a string; the constructor sets it to "" through the same obj.g
					// setter.
					return obj.m();
				} catch (sbx200n ex) {
					throw new SecureBlackboxAuthenticatorException(ex);
				}
			}
			set {
				try {
					obj.g(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxAuthenticatorException(ex);
				}
			}
		}
		
 

		/// <summary>
		/// The request "NodeID" is answered locally by sbx200d.a() and never reaches the inner
		/// object. Every other string is forwarded to obj.ce, and its sbx200n failures are rethrown
		/// as SecureBlackboxAuthenticatorException.
		/// </summary>
		public string Config(string configurationString) {
			// One-time key step shared with StartAuth and ContinueAuth. It runs only when the
			// constructor left rtk_pass false, it passes the cached rtk (which may be null), and
			// it sets the flag so that later calls skip it.
			if (!rtk_pass) { sbx200c.a(950, typeof(Authenticator), this.rtk); rtk_pass = true; }
			if (configurationString == "NodeID") return sbx200d.a();
			try {
				return obj.ce(configurationString);
			} catch (sbx200n ex) {
				throw new SecureBlackboxAuthenticatorException(ex);
			}
		}

		/// <summary>
		/// Forwards the caller's state string and token to obj.e and returns its int result
		/// unchanged.
		/// </summary>
		public int ContinueAuth(string state, string authToken) {
			if (!rtk_pass) { sbx200c.a(950, typeof(Authenticator), this.rtk); rtk_pass = true; }
			try {
				return obj.e(state, authToken);
			} catch (sbx200n ex) {
				throw new SecureBlackboxAuthenticatorException(ex);
			}
		}

		/// <summary>
		/// Forwards the user ID to obj.j and returns its int result; sbx200n failures are rethrown
		/// as SecureBlackboxAuthenticatorException.
		/// </summary>
		public int StartAuth(string userID) {
			if (!rtk_pass) { sbx200c.a(950, typeof(Authenticator), this.rtk); rtk_pass = true; }
			try {
				return obj.j(userID);
			} catch (sbx200n ex) {
				throw new SecureBlackboxAuthenticatorException(ex);
			}
		}

	}
}
