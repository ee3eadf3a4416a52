using System;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {

/// <summary>
///   The Samlidpserver class is an implementation of the Security Assertion Markup Language (SAML) Identity Provider that performs a user authentication, i.e. acts as the source for the SAML assertions.
/// </summary>
/// <remarks>
///   The Secure Blackbox Samlidpserver class is an implementation of the Security Assertion Markup Language (SAML) Identity Provider that performs a user authentication, i.e. acts as the source for the SAML assertions.<br/>
/// Synopsis<br/>
/// Once started, the server constantly listens to a specified port and waits for incoming requests. Once a request from a service provider has arrived, the service checks whether it corresponds to a known remote service. Metadata exchange between the identity and service providers is necessary to onboard the parties: the service provider passes its metadata to the identity provider, while the identity provider does the same thing with its own metadata.<br/>
/// Once the service and identity provider parties are aware of each other's configurations, the service provider proceeds with checking whether the user is authorized, by redirecting him to the Samlidpserver web page. Once the user's identity has been verified, the server issues an authentication assertion and passes it back to the service provider through the AuthNResponse/SubjectConfirmation data flow. The identity provider can also include the assertions about user's attributes and authorization, which are included in AuthNResponse after the Subject assertion. The response is encapsulated in an HTTP POST form, which is passed back to the user's browser. The content of AuthNResponse is sent to the service provider by the user's agent.<br/>
/// The service provider can ascertain a successful user login by receiving the assertion and examining its content. The evidence of the successful login can optionally be sent back to the identity provider via the assertion confirmation messages, however such functionality is optional and many implementations are silent about this step of the protocol.<br/>
/// The identity provider behind the Samlidpserver class can work with the service providers passively (sits idle until a service provider asks it to) and actively (redirect the user to the remote service provider's login page). The controls of Secure Blackbox Samlidpserver makes it possible to handle both cases.<br/>
/// By means of Samlidpserver, the owner of a web site can establish links between the application and other Single Sign-On and Federation-aware applications. For a SAML client, it becomes possible to accept authentication messages from a remote server instead of relying on the traditional forms-based approach.<br/>
/// This relieves the server software from direct user authentication, improving the overall application security as only the central component, the Identity Provider, asks the user for his login and password.
/// </remarks>
public class Samlidpserver : IDisposable, sbx200e6, sbx200p {
	private sbx200e7 obj;
	private Object syncObj;
	private String rtk;
	private bool rtk_pass = false;
	private System.ComponentModel.License lob = null;

	static private readonly Object licenseManagerLock = new Object();
	static private Object httpCtx = null;

	/// <summary>
	/// Always returns null, so GetHttpContext yields httpCtx, or null when that field is unset.
	/// </summary>
	private static Object GetHttpContextBase()
	{
		return null;
	}

	private static Object GetHttpContext()
	{
		// Any exception during the lookup is turned into a null result instead of being thrown.
		try 
		{
			return httpCtx ?? GetHttpContextBase();
		}
		catch 
		{
			return null;
		}
	}

	public Samlidpserver() : this(null, null) {}

	public Samlidpserver(String rtk) : this(null, rtk) {}

	public Samlidpserver(System.ComponentModel.IContainer container) : this(container, null) {}

	private String asyncMethodName = "";
	public Samlidpserver(System.ComponentModel.IContainer container, String rtk) {
		if (container != null) {
			container.Add(this as System.ComponentModel.IComponent);
		}
		// Runs before the inner component is created and before the runtime key is examined.
		sbx200f.a();
		try {
			syncObj = new Object();
			obj = new sbx200e7(this, syncObj);
			// Defaults are pushed in the same order the public setters use them. g(false) is
			// AllowIDPSSO, f(path) is ArtifactResolutionService, g(path) is AttributeQueryService,
			// k is AuthFormTemplate, f(false) is EncryptAssertions, a("") is Host, j is
			// IDPSSOPage, and l is IDPSSOPageContent. These must agree with the DefaultValue
			// attributes on those properties.
			obj.g(false);
			obj.f("/idp/ArtifactResolutionService");
			obj.g("/idp/AttributeQueryService");
			obj.k("");
			obj.f(false);
			obj.a("");
			obj.j("/idpsso");
			obj.l("");
			// d(3) is LoginAttemptsLimit, c(path) is MetadataURL, and a(80) is Port. c(3) and b(4)
			// are the numeric values behind PreferredSingleLogoutResponseBinding and
			// PreferredSingleSignOnResponseBinding.
			obj.d(3);
			obj.c("/idp/metadata");
			obj.a(80);
			obj.c(3);
			obj.b(4);
			// e(false) is SignAssertions, a(false) is SignMetadata, d(false) is SignResponse, and
			// e(path) is SingleLogoutService. h and i set the logout and sign-on binding lists,
			// d(path) is SingleSignOnService, b("") is URL, and b(false) is UseTLS.
			obj.e(false);
			obj.a(false);
			obj.d(false);
			obj.e("/idp/SingleLogoutService");
			obj.h("+Artifact,+POST,+Redirect");
			obj.d("/idp/SingleSignOnService");
			obj.i("+Artifact,+POST,+Redirect");
			obj.b("");
			obj.b(false);
		} catch(sbx200n e) {
		}
		// When this check passes, any key passed in is ignored and is not stored in rtk.
		if (sbx200r.d()) {
			rtk_pass = true;
			return;
		}
		// A non-null key is stored and applied, and the per-call check in later methods is
		// skipped. A null key leaves rtk_pass false, so the first public method call performs the
		// check.
		if (rtk != null) {
			this.rtk = rtk;
			sbx200c.a(803, typeof(Samlidpserver), rtk);
			rtk_pass = true;
			sbx200f.a(rtk);
			return;
		}
	}

	/// <summary>
	/// The license object is released and set to null, so a second dispose does not release it
	/// again. obj is not set to null, so a second Dispose calls obj.Dispose again.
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
	/// Runtime license key (derived automatically from the development license).
	/// </summary>
	[DefaultValue("")]
	[Description("Runtime license key (derived automatically from the development license).")]
	[Category("SAMLIdPServer")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public string RuntimeLicense {
		// The getter caches: a non-empty stored key is returned without another lookup. Otherwise
		// a lookup is tried, and its failure is ignored.
		get {
			if (rtk != null && rtk.Length > 0) 
				return rtk;
			try {
			    int len = 0;
				rtk = sbx200c.a(803, typeof(Samlidpserver), ref len);
			} catch (System.Exception) {
			} 
			if (!String.IsNullOrEmpty(rtk)) 
				sbx200f.a(rtk);
			// Never returns null. A missing key comes back as an empty string.
			return (rtk == null) ? "" : rtk;
		}
		set {
			// "-" is a reset value: it clears the stored key and applies an empty one. Null or
			// empty assignments are ignored, and the previous key is kept.
			if (value == "-") {
				this.rtk = null;
				sbx200f.a("");
				return;
			}
			if (value != null && value.Length > 0) {
				this.rtk = value;
				sbx200f.a(rtk);
			}
		}
	}

	/// <summary>
	/// Managed resources are released only on the explicit Dispose path. With disposing false,
	/// nothing is released here.
	/// </summary>
	protected virtual void Dispose(bool disposing) {
		if (disposing) {
			MyDispose();
		}
	}
	public void Dispose() {
		Dispose(true);
		// No finalizer is declared in this class. The call still stops a derived class's finalizer
		// from running after an explicit Dispose.
		GC.SuppressFinalize(this);
	}

	/// <summary>
	///   Allows to work with underlying SBB component.
	/// </summary>
	[Description("Allows to work with underlying SBB component.")]
	public event OnSupercoreInterceptHandler OnSupercoreIntercept;
	public delegate void OnSupercoreInterceptHandler(object sender, SamlidpserverSupercoreInterceptEventArgs e);

	/// <summary>
	///   Reports an incoming connection.
	/// </summary>
	[Description("Reports an incoming connection.")]
	public event OnAcceptHandler OnAccept;
	public delegate void OnAcceptHandler(object sender, SamlidpserverAcceptEventArgs e);

	/// <summary>
	///   Reports an accepted connection.
	/// </summary>
	[Description("Reports an accepted connection.")]
	public event OnConnectHandler OnConnect;
	public delegate void OnConnectHandler(object sender, SamlidpserverConnectEventArgs e);

	/// <summary>
	///   Fires to report a disconnected client.
	/// </summary>
	[Description("Fires to report a disconnected client.")]
	public event OnDisconnectHandler OnDisconnect;
	public delegate void OnDisconnectHandler(object sender, SamlidpserverDisconnectEventArgs e);

	/// <summary>
	///   Information about errors during data delivery.
	/// </summary>
	[Description("Information about errors during data delivery.")]
	public event OnErrorHandler OnError;
	public delegate void OnErrorHandler(object sender, SamlidpserverErrorEventArgs e);

	/// <summary>
	///   Handles remote or external signing initiated by the server protocol.
	/// </summary>
	[Description("Handles remote or external signing initiated by the server protocol.")]
	public event OnExternalSignHandler OnExternalSign;
	public delegate void OnExternalSignHandler(object sender, SamlidpserverExternalSignEventArgs e);

	/// <summary>
	///   This event notifies the application about an underlying control flow event.
	/// </summary>
	[Description("This event notifies the application about an underlying control flow event.")]
	public event OnNotificationHandler OnNotification;
	public delegate void OnNotificationHandler(object sender, SamlidpserverNotificationEventArgs e);

	/// <summary>
	///   This event is fired when the IdP server has closed a session.
	/// </summary>
	[Description("This event is fired when the IdP server has closed a session.")]
	public event OnSessionClosedHandler OnSessionClosed;
	public delegate void OnSessionClosedHandler(object sender, SamlidpserverSessionClosedEventArgs e);

	/// <summary>
	///   This event is fired when a new session has been established.
	/// </summary>
	[Description("This event is fired when a new session has been established.")]
	public event OnSessionEstablishedHandler OnSessionEstablished;
	public delegate void OnSessionEstablishedHandler(object sender, SamlidpserverSessionEstablishedEventArgs e);

	public event OnStartCompletedHandler StartCompleted;
	public delegate void OnStartCompletedHandler(object sender, SamlidpserverAsyncCompletedEventArgs e);

	public event OnStopCompletedHandler StopCompleted;
	public delegate void OnStopCompletedHandler(object sender, SamlidpserverAsyncCompletedEventArgs e);

	/// <summary>
	///   Gets or sets an object that can be used to synchronize access to this component.
	/// </summary>
	/// <remarks>
	///   Gets or sets an object that can be used to synchronize access to this component.
	/// </remarks>
	[Browsable(false)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public object SyncRoot {
		get {
			// The getter and setter work on the inner component, so the lock object is the one
			// used inside the component. Replacing it affects the component's own synchronization.
			return obj.ft();
		} set {
			((sbx200t) obj).h(value);
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSupercoreIntercept(int opId, String id, Object sbbObj) {
		// Each Fire method returns straight away when no handler is attached, so no event args are
		// built. Any result arrays passed in are left as they were.
		if (OnSupercoreIntercept == null)
			return;
		SamlidpserverSupercoreInterceptEventArgs e = new SamlidpserverSupercoreInterceptEventArgs();
		// Every event args object takes its Charset from the inner component, so string data in
		// events follows the component's current charset.
		e.Charset = obj.ar();
		e._opId = opId;
		e._id = id;
		e._obj = sbbObj;
		try {
			OnSupercoreIntercept(this, e);
		} catch(System.Exception e1) {
			sbx200n e2 = new sbx200n(e1, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e1.Message);
			if (OnError != null) {
				SamlidpserverErrorEventArgs f1 = new SamlidpserverErrorEventArgs();
				f1._ErrorCode = e2.a();
				f1._Description = e2.b();
				OnError(this, f1);
			}
			((sbx200t) obj).a(e2);
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireAccept(String remoteAddress, int remotePort, Boolean[] accept) {
		if (OnAccept == null)
			return;
		SamlidpserverAcceptEventArgs e = new SamlidpserverAcceptEventArgs();
		e.Charset = obj.ar();
		e._RemoteAddress = remoteAddress;
		e._RemotePort = remotePort;
		// Handlers receive and return their answer through element 0 of a one-element array. The
		// caller reads back the same slot, so the array must have at least one element.
		e._Accept = accept[0];
		try {
			OnAccept(this, e);
		} catch(System.Exception e1) {
			sbx200n e2 = new sbx200n(e1, -1, "An unhandled error occurred in the Accept event handler: " + e1.Message);
			if (OnError != null) {
				SamlidpserverErrorEventArgs f1 = new SamlidpserverErrorEventArgs();
				f1._ErrorCode = e2.a();
				f1._Description = e2.b();
				OnError(this, f1);
			}
			((sbx200t) obj).a(e2);
		}
		// The decision is written back even when the handler threw. Whatever the handler set
		// before throwing is kept, and if it changed nothing, the value passed in is kept.
		accept[0] = e._Accept;
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireConnect(long connectionId, String remoteAddress, int remotePort) {
		if (OnConnect == null)
			return;
		SamlidpserverConnectEventArgs e = new SamlidpserverConnectEventArgs();
		e.Charset = obj.ar();
		e._ConnectionId = connectionId;
		e._RemoteAddress = remoteAddress;
		e._RemotePort = remotePort;
		try {
			OnConnect(this, e);
		} catch(System.Exception e1) {
			sbx200n e2 = new sbx200n(e1, -1, "An unhandled error occurred in the Connect event handler: " + e1.Message);
			if (OnError != null) {
				SamlidpserverErrorEventArgs f1 = new SamlidpserverErrorEventArgs();
				f1._ErrorCode = e2.a();
				f1._Description = e2.b();
				OnError(this, f1);
			}
			((sbx200t) obj).a(e2);
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireDisconnect(long connectionID) {
		if (OnDisconnect == null)
			return;
		SamlidpserverDisconnectEventArgs e = new SamlidpserverDisconnectEventArgs();
		e.Charset = obj.ar();
		e._ConnectionID = connectionID;
		try {
			OnDisconnect(this, e);
		} catch(System.Exception e1) {
			sbx200n e2 = new sbx200n(e1, -1, "An unhandled error occurred in the Disconnect event handler: " + e1.Message);
			if (OnError != null) {
				SamlidpserverErrorEventArgs f1 = new SamlidpserverErrorEventArgs();
				f1._ErrorCode = e2.a();
				f1._Description = e2.b();
				OnError(this, f1);
			}
			((sbx200t) obj).a(e2);
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, String description) {
		if (OnError == null)
			return;
		SamlidpserverErrorEventArgs e = new SamlidpserverErrorEventArgs();
		e.Charset = obj.ar();
		e._ErrorCode = errorCode;
		e._Description = description;
		try {
			OnError(this, e);
		} catch(System.Exception e1) {
			// No OnError callback is made from here. Reporting an OnError failure through OnError
			// again could recurse without end.
			sbx200n e2 = new sbx200n(e1, -1, "An unhandled error occurred in the Error event handler: " + e1.Message);
			((sbx200t) obj).a(e2);
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireExternalSign(long connectionID, String operationId, String hashAlgorithm, String pars, String data, String[] signedData) {
		if (OnExternalSign == null)
			return;
		SamlidpserverExternalSignEventArgs e = new SamlidpserverExternalSignEventArgs();
		e.Charset = obj.ar();
		e._ConnectionID = connectionID;
		e._OperationId = operationId;
		e._HashAlgorithm = hashAlgorithm;
		e._Pars = pars;
		e._Data = data;
		// The signature travels through slot 0 of signedData, in and out. If the handler throws,
		// the partly set or original value is still written back.
		e._SignedData = signedData[0];
		try {
			OnExternalSign(this, e);
		} catch(System.Exception e1) {
			sbx200n e2 = new sbx200n(e1, -1, "An unhandled error occurred in the ExternalSign event handler: " + e1.Message);
			if (OnError != null) {
				SamlidpserverErrorEventArgs f1 = new SamlidpserverErrorEventArgs();
				f1._ErrorCode = e2.a();
				f1._Description = e2.b();
				OnError(this, f1);
			}
			((sbx200t) obj).a(e2);
		}
		// This runs after the catch, so signedData[0] is updated on both the normal and the failed
		// path.
		signedData[0] = e._SignedData;
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireNotification(String eventID, String eventParam) {
		if (OnNotification == null)
			return;
		SamlidpserverNotificationEventArgs e = new SamlidpserverNotificationEventArgs();
		e.Charset = obj.ar();
		e._EventID = eventID;
		e._EventParam = eventParam;
		try {
			OnNotification(this, e);
		} catch(System.Exception e1) {
			sbx200n e2 = new sbx200n(e1, -1, "An unhandled error occurred in the Notification event handler: " + e1.Message);
			if (OnError != null) {
				SamlidpserverErrorEventArgs f1 = new SamlidpserverErrorEventArgs();
				f1._ErrorCode = e2.a();
				f1._Description = e2.b();
				OnError(this, f1);
			}
			((sbx200t) obj).a(e2);
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSessionClosed(long connectionID) {
		if (OnSessionClosed == null)
			return;
		SamlidpserverSessionClosedEventArgs e = new SamlidpserverSessionClosedEventArgs();
		e.Charset = obj.ar();
		e._ConnectionID = connectionID;
		try {
			OnSessionClosed(this, e);
		} catch(System.Exception e1) {
			sbx200n e2 = new sbx200n(e1, -1, "An unhandled error occurred in the SessionClosed event handler: " + e1.Message);
			if (OnError != null) {
				SamlidpserverErrorEventArgs f1 = new SamlidpserverErrorEventArgs();
				f1._ErrorCode = e2.a();
				f1._Description = e2.b();
				OnError(this, f1);
			}
			((sbx200t) obj).a(e2);
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSessionEstablished(long connectionID, String username) {
		if (OnSessionEstablished == null)
			return;
		SamlidpserverSessionEstablishedEventArgs e = new SamlidpserverSessionEstablishedEventArgs();
		e.Charset = obj.ar();
		e._ConnectionID = connectionID;
		e._Username = username;
		try {
			OnSessionEstablished(this, e);
		} catch(System.Exception e1) {
			sbx200n e2 = new sbx200n(e1, -1, "An unhandled error occurred in the SessionEstablished event handler: " + e1.Message);
			if (OnError != null) {
				SamlidpserverErrorEventArgs f1 = new SamlidpserverErrorEventArgs();
				f1._ErrorCode = e2.a();
				f1._Description = e2.b();
				OnError(this, f1);
			}
			((sbx200t) obj).a(e2);
		}
	}
	/// <summary>
	///   The certificate used to encrypt the assertions.
	/// </summary>
	[Category("SAMLIdPServer")]
	[Description("The certificate used to encrypt the assertions.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public Certificate EncryptionCertificate {
		get {
			try {
				sbx200w val = obj.p();
				// A fresh Certificate wrapper is built on every read. Compare the underlying data,
				// not the wrapper references, and expect null when no certificate is set.
				return val != null ? new Certificate(val) : null;
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				// Assigning null passes null to the inner component, which clears the certificate.
				obj.b(value == null ? null : value.Unwrap());
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	/// Designers only serialize the certificate when one is set.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeEncryptionCertificate() { return EncryptionCertificate != null; }
	/// <summary>
	///   Provides access to external signing and DC parameters.
	/// </summary>
	/// <remarks>
	///   This property provides access to external signing and DC parameters.
	/// </remarks>
	[Description("Provides access to external signing and DC parameters.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("SAMLIdPServer")]
	[ReadOnly(true)]
	[Browsable(true)]
	public ExternalCrypto ExternalCrypto {
		get {
			try {
				sbx200ab val = obj.aw();
				return val != null ? new ExternalCrypto(val) : null;
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeExternalCrypto() { return false; }
	/// <summary>
	///   Specifies the metadata signing certificate.
	/// </summary>
	[Category("SAMLIdPServer")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Specifies the metadata signing certificate.")]
	public Certificate MetaSigningCertificate {
		get {
			try {
				sbx200w val = obj.r();
				return val != null ? new Certificate(val) : null;
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.c(value == null ? null : value.Unwrap());
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeMetaSigningCertificate() { return MetaSigningCertificate != null; }
	/// <summary>
	///   The server's TLS certificates.
	/// </summary>
	/// <remarks>
	///   The server needs a certificate or a certificate chain to verify its TLS identity. These certificates are available at this property's value.
	/// 
	/// This property is not available at design time.
	///   
	/// This property is read-write.
	/// </remarks>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("SAMLIdPServer")]
	[Browsable(false)]
	[Description("The server's TLS certificates.")]
	public CertificateList ServerCertificates {
		get {
			try {
				sbx200u val = obj.m();
				// Wraps the inner list on every read. The list is not copied here, so changes made
				// through the wrapper act on the component's list.
				return val != null ? new CertificateList (val, false, 0) : null;
			}
			catch(sbx200n e) {
				// Unlike most properties, the list properties raise the general
				// SecureBlackboxException, not the Samlidpserver-specific one.
				throw new SecureBlackboxException(e);
			}
		}
		set {
			try {
				// The assigned list must expose an sbx200u as its underlying object. Otherwise the
				// cast throws InvalidCastException, which is not caught here.
				obj.a(value == null ? null : (sbx200u) value.GetUnderlyingObject());
			}
			catch(sbx200n e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	/// <summary>
	///   The certificate to be used by the IdP's for signing.
	/// </summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The certificate to be used by the IdP's for signing.")]
	[Category("SAMLIdPServer")]
	public Certificate SigningCertificate {
		get {
			try {
				sbx200w val = obj.o();
				return val != null ? new Certificate(val) : null;
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.a(value == null ? null : value.Unwrap());
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSigningCertificate() { return SigningCertificate != null; }
	/// <summary>
	///   The signing certificate chain.
	/// </summary>
	/// <remarks>
	/// This property is not available at design time.
	///   
	/// This property is read-write.
	/// </remarks>
	[Description("The signing certificate chain.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("SAMLIdPServer")]
	public CertificateList SigningChain {
		get {
			try {
				sbx200u val = obj.n();
				return val != null ? new CertificateList (val, false, 0) : null;
			}
			catch(sbx200n e) {
				throw new SecureBlackboxException(e);
			}
		}
		set {
			try {
				obj.b(value == null ? null : (sbx200u) value.GetUnderlyingObject());
			}
			catch(sbx200n e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	/// <summary>
	///   Manages network connection settings.
	/// </summary>
	/// <remarks>
	///   Read this property to obtain the SocketSettings object. SocketSettings allows you to review and configure network connection settings, including such vital options as protocol, address, port, timeouts, blocking, etc.<br/>
	/// 
	/// This property is read-only.
	/// </remarks>
	[Category("SAMLIdPServer")]
	[Description("Manages network connection settings.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(true)]
	[ReadOnly(true)]
	public SocketSettings SocketSettings {
		get {
			try {
				sbx200af val = obj.au();
				return val != null ? new SocketSettings(val) : null;
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSocketSettings() { return false; }
	/// <summary>
	///   Manages TLS layer settings.
	/// </summary>
	/// <remarks>
	///   Read this property to obtain the TLSSettings object. TLSSettings allows you to review and configure the TLS settings.<br/>
	/// 
	/// This property is read-only.
	/// </remarks>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("SAMLIdPServer")]
	[Description("Manages TLS layer settings.")]
	[ReadOnly(true)]
	[Browsable(true)]
	public TLSSettings TLSSettings {
		get {
			try {
				sbx200ag val = obj.av();
				return val != null ? new TLSSettings(val) : null;
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeTLSSettings() { return false; }
	/// <summary>
	///   Tells whether the server is active and ready to process requests.
	/// </summary>
	/// <remarks>
	///   Use this attribute to see if the server is active and ready to process receive requests.  This attribute will be True if the server is active, and False otherwise.<br/>
	/// 
	/// Because this property indicates server status, it is read-only and cannot be assigned a value.
	/// </remarks>
	[Description("Tells whether the server is active and ready to process requests.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue(false)]
	[Category("SAMLIdPServer")]
	[Browsable(false)]
	[ReadOnly(true)]
	public bool Active {
		get {
			try {
				return obj.g();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   Specifies if IdP-initiated Single Sign-On (SSO) is allowed.
	/// </summary>
	/// <remarks>
	///   This property specifies if the IdP-initiated Single Sign-On (SSO) is allowed.
	/// </remarks>
	[DefaultValue(false)]
	[Description("Specifies if IdP-initiated Single Sign-On (SSO) is allowed.")]
	[Category("SAMLIdPServer")]
	[Browsable(true)]
	public bool AllowIDPSSO {
		get {
			try {
				return obj.ae();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.g(value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   The location of the artifact resolution service.
	/// </summary>
	/// <remarks>
	///   This property value corresponds to the URL the service is available at, on the identity provider's side, e.g.<br/>
	/// <b>http://idp.example.com/SAML/ArtifactResolutionService</b><br/>
	/// </remarks>
	[DefaultValue("/idp/ArtifactResolutionService")]
	[Category("SAMLIdPServer")]
	[Description("The location of the artifact resolution service.")]
	[Browsable(true)]
	public string ArtifactResolutionService {
		get {
			try {
				return obj.z();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.f(value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   The location of the AttributeQuery service.
	/// </summary>
	/// <remarks>
	///   This property contains the URL of the AttributeQuery service.<br/>
	/// </remarks>
	[Browsable(true)]
	[DefaultValue("/idp/AttributeQueryService")]
	[Category("SAMLIdPServer")]
	[Description("The location of the AttributeQuery service.")]
	public string AttributeQueryService {
		get {
			try {
				return obj.aa();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.g(value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   Defines the default authentication template (login page).
	/// </summary>
	/// <remarks>
	///   When set, this property contains the full text of the default authentication template, aka login page. The login page is an HTML page that Samlidpserver returns when the user trieds to authenticate. The login page must normally contain an HTML form that asks the user for the credentials and a button to submit the credentials to the <see cref="Samlidpserver"/> class.
	/// 
	///   The template may contain special placeholders that will be replaced by the Samlidpserver class automatically. When the "#SERVICEPROVIDERNAME#" placeholder is encountered in the template, it will be replaced with the name of the service provider (or an empty string if the name cannot be located or determined). When both the "&lt;!--#LOGINERROR#--&gt;" and "&lt;!--/#LOGINERROR#--&gt;" placeholders appear in the template, the paragraph delimited by these placeholders will only be output when the user's last attempt to log in was unsuccessful. When both the "&lt;!--#/LOGINERROR#--&gt;" and "&lt;!--LOGINOK/#--&gt;" are present in the template, the paragraph delimited by them will only be output if the login attempt succeeded. When you need to specify the &lt;form&gt; element, use "&lt;!--#FORM--&gt;" and "&lt;!--/#FORM--&gt;" placeholders. Finally, when the link to the IdP-initiated SSO page needs to be inserted into the login template, use the "&lt;!--#IDPSSO#--&gt;" and "&lt;!--/#IDPSSO#--&gt;" markers.
	/// </remarks>
	[DefaultValue("")]
	[Browsable(true)]
	[Category("SAMLIdPServer")]
	[Description("Defines the default authentication template (login page).")]
	public string AuthFormTemplate {
		get {
			try {
				return obj.al();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.k(value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   Specifies whether to encrypt assertions included into the IdP response.
	/// </summary>
	/// <remarks>
	///   This property specifies whether the assertions included into the IdP response should be encrypted.
	/// </remarks>
	[DefaultValue(false)]
	[Browsable(true)]
	[Category("SAMLIdPServer")]
	[Description("Specifies whether to encrypt assertions included into the IdP response.")]
	public bool EncryptAssertions {
		get {
			try {
				return obj.ad();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.f(value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   Indicates the endpoint where the error originates from.
	/// </summary>
	/// <remarks>
	///   Use this property to see if the error originates locally (i.e. on this machine) or remotely (i.e. on the remote side).<br/>
	/// </remarks>
	[Category("SAMLIdPServer")]
	[Browsable(false)]
	[DefaultValue(SamlidpserverErrorOrigins.eoLocal)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Indicates the endpoint where the error originates from.")]
	public SamlidpserverErrorOrigins ErrorOrigin {
		get {
			try {
				// The raw integer from the inner component is cast directly, so a value with no
				// named member in the enum still comes back unchanged.
				return (SamlidpserverErrorOrigins) obj.@as();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.e((int)value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   The severity of the error that happened.
	/// </summary>
	/// <remarks>
	///   This property provides more details on the severity of the error.
	/// 
	/// Use this property to supplement the exception processing.
	/// </remarks>
	[Browsable(false)]
	[DefaultValue(SamlidpserverErrorSeverities.esWarning)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("SAMLIdPServer")]
	[Description("The severity of the error that happened.")]
	public SamlidpserverErrorSeverities ErrorSeverity {
		get {
			try {
				return (SamlidpserverErrorSeverities) obj.at();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.f((int)value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   Specifies the host address of the IdP server.
	/// </summary>
	/// <remarks>
	///   This property specifies the local address the IdP server will be listening to.
	/// </remarks>
	[Browsable(true)]
	[Category("SAMLIdPServer")]
	[DefaultValue("")]
	[Description("Specifies the host address of the IdP server.")]
	public string Host {
		get {
			try {
				return obj.h();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.a(value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   Specifies the relative URL of the IdP-initiated SSO page.
	/// </summary>
	/// <remarks>
	///   Relative URL of the IdP-initiated SSO page.
	/// </remarks>
	[Category("SAMLIdPServer")]
	[Browsable(true)]
	[Description("Specifies the relative URL of the IdP-initiated SSO page.")]
	[DefaultValue("/idpsso")]
	public string IDPSSOPage {
		get {
			try {
				return obj.aj();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.j(value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   The content of the IdP-initiated SSO page.
	/// </summary>
	/// <remarks>
	///   Contains the content of the IdP-initiated SSO page.
	/// </remarks>
	[Description("The content of the IdP-initiated SSO page.")]
	[DefaultValue("")]
	[Browsable(true)]
	[Category("SAMLIdPServer")]
	public string IDPSSOPageContent {
		get {
			try {
				return obj.ao();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.l(value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   The maximum number of login attempts.
	/// </summary>
	/// <remarks>
	///   When this property is set to a nonzero value, it specifies the maximum number of login attempts. A value of 0 means that unlimited login attempts are possible.
	/// </remarks>
	[DefaultValue(3)]
	[Category("SAMLIdPServer")]
	[Browsable(true)]
	[Description("The maximum number of login attempts.")]
	public int LoginAttemptsLimit {
		get {
			try {
				return obj.am();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.d(value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   The IdP's metadata location.
	/// </summary>
	/// <remarks>
	///   This property contains the IdP's location specified by its Metadata Exchange Protocol URL.
	/// </remarks>
	[Browsable(true)]
	[Category("SAMLIdPServer")]
	[Description("The IdP's metadata location.")]
	[DefaultValue("/idp/metadata")]
	public string MetadataURL {
		get {
			try {
				return obj.s();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.c(value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   The listening port number.
	/// </summary>
	/// <remarks>
	///   This property particularizes the port Samlidpserver will be listening to. Set this value prior to opening the component, and do not change it during the component is available.
	/// </remarks>
	[DefaultValue(80)]
	[Browsable(true)]
	[Category("SAMLIdPServer")]
	[Description("The listening port number.")]
	public int Port {
		get {
			try {
				return obj.k();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				// The port is handed to the inner component without a range check. Set it before
				// Start.
				obj.a(value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   Specifies the preferred single logout response binding.
	/// </summary>
	/// <remarks>
	///   This property controls the single logout response binding preferred by the Identity Provider.<br/>
	/// </remarks>
	[Browsable(true)]
	[DefaultValue(SamlidpserverPreferredSingleLogoutResponseBindings.csbtRedirect)]
	[Category("SAMLIdPServer")]
	[Description("Specifies the preferred single logout response binding.")]
	public SamlidpserverPreferredSingleLogoutResponseBindings PreferredSingleLogoutResponseBinding {
		get {
			try {
				return (SamlidpserverPreferredSingleLogoutResponseBindings) obj.ai();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.c((int)value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   Specifies preferred SSO response binding.
	/// </summary>
	/// <remarks>
	///   This property specifies preferred SSO response binding. In Single-Sign On (SSO), IdP provides assertion to Service Provider (SP). It is up to the IdP's application to decide how will it
	///   deliver SAML assertions.
	/// </remarks>
	[DefaultValue(SamlidpserverPreferredSingleSignOnResponseBindings.csbtPOST)]
	[Category("SAMLIdPServer")]
	[Browsable(true)]
	[Description("Specifies preferred SSO response binding.")]
	public SamlidpserverPreferredSingleSignOnResponseBindings PreferredSingleSignOnResponseBinding {
		get {
			try {
				return (SamlidpserverPreferredSingleSignOnResponseBindings) obj.ah();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.b((int)value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   Specifies whether the assertions included in IdP responses should be signed.
	/// </summary>
	/// <remarks>
	///   This property specifies whether the assertions included in IdP responses should be signed or not.
	/// </remarks>
	[DefaultValue(false)]
	[Category("SAMLIdPServer")]
	[Description("Specifies whether the assertions included in IdP responses should be signed.")]
	[Browsable(true)]
	public bool SignAssertions {
		get {
			try {
				return obj.ac();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.e(value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   Specifies whether the IdP's metadata should be signed.
	/// </summary>
	/// <remarks>
	///   When this property is True, the metadata exchanged between the Identity and Service Providers will be signed.  You will need to assign a proper signing certificate to <see cref="Samlidpserver.MetaSigningCertificate">MetaSigningCertificate</see>.
	/// </remarks>
	[DefaultValue(false)]
	[Category("SAMLIdPServer")]
	[Description("Specifies whether the IdP's metadata should be signed.")]
	[Browsable(true)]
	public bool SignMetadata {
		get {
			try {
				return obj.t();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.a(value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   Specifies whether the IdP responses should be signed.
	/// </summary>
	/// <remarks>
	///   Specifies whether the IdP responses should be signed.
	/// </remarks>
	[Description("Specifies whether the IdP responses should be signed.")]
	[DefaultValue(false)]
	[Browsable(true)]
	[Category("SAMLIdPServer")]
	public bool SignResponse {
		get {
			try {
				return obj.ab();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.d(value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   The URL of the single logout service.
	/// </summary>
	/// <remarks>
	///   The URL of the single logout service.
	/// </remarks>
	[Category("SAMLIdPServer")]
	[DefaultValue("/idp/SingleLogoutService")]
	[Browsable(true)]
	[Description("The URL of the single logout service.")]
	public string SingleLogoutService {
		get {
			try {
				return obj.y();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.e(value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   Defines single logout service bindings.
	/// </summary>
	/// <remarks>
	///   This property defines single logout service bindings.
	/// </remarks>
	[Category("SAMLIdPServer")]
	[DefaultValue("+Artifact,+POST,+Redirect")]
	[Browsable(true)]
	[Description("Defines single logout service bindings.")]
	public string SingleLogoutServiceBindings {
		get {
			try {
				return obj.af();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.h(value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   The URL of the single logout service.
	/// </summary>
	/// <remarks>
	///   The URL of the single sign-on service.
	/// </remarks>
	[Description("The URL of the single logout service.")]
	[Browsable(true)]
	[DefaultValue("/idp/SingleSignOnService")]
	[Category("SAMLIdPServer")]
	public string SingleSignOnService {
		get {
			try {
				return obj.x();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.d(value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   Defines single sign-on service bindings.
	/// </summary>
	/// <remarks>
	///   This property defines single sign-on service bindings.
	/// </remarks>
	[Category("SAMLIdPServer")]
	[Browsable(true)]
	[DefaultValue("+Artifact,+POST,+Redirect")]
	[Description("Defines single sign-on service bindings.")]
	public string SingleSignOnServiceBindings {
		get {
			try {
				return obj.ag();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.i(value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   Specifies the base URL of this IdP server.
	/// </summary>
	/// <remarks>
	///   This property specifies the base URL of the IdP server.
	/// </remarks>
	[Browsable(true)]
	[Category("SAMLIdPServer")]
	[Description("Specifies the base URL of this IdP server.")]
	[DefaultValue("")]
	public string URL {
		get {
			try {
				return obj.j();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.b(value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   Enables or disables the secure connection requirement.
	/// </summary>
	/// <remarks>
	///   Use this property to turn the TLS (aka SSL) protocol, the protocol that enables secure data delivery over unprotected communication networks, on or off.<br/>
	/// 
	/// By default Samlidpserver assumes that no security is required and communicates in unsecure (plaintext) mode. This is useful if the data exchange is performed in a protected network environment. (Such as a physical LAN of an enterprise. Although with mobile computing and home offices such environments are becoming increasingly rare.)<br/>
	/// 
	/// To demand secure connection, set UseTLS to True. In this case, Samlidpserver will not answer the requests submitted by unsecured clients.<br/>
	/// </remarks>
	[Description("Enables or disables the secure connection requirement.")]
	[DefaultValue(false)]
	[Browsable(true)]
	[Category("SAMLIdPServer")]
	public bool UseTLS {
		get {
			try {
				return obj.u();
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
		set {
			try {
				obj.b(value);
			}
			catch(sbx200n e) {
				throw new SecureBlackboxSamlidpserverException(e);
			}
		}
	}
	/// <summary>
	///   This method adds a new link to the IdP-initiated SSO page.
	/// </summary>
	/// <remarks>
	/// 	The AddIdPSSOLink method adds a new link to the IdP-initiated SSO page. SPIndex can be used to specify the target service provider or pass -1 to have the 
	///     Samlidpserver to use the first or the only configured service proviser as the target. URL specifies the URL that the user gets redirected to, and relayState is an optional argument specifying additional information that should be passed back to the target URL.
	/// </remarks>
	/// <returns>
	/// The index of the newly created entry or binding.
	/// </returns>
	public int AddIdPSSOLink(int SPIndex, string URL, string relayState) {
		// The check runs at most once per instance. After the first public call, rtk_pass stays
		// true, so later calls skip it.
		if (!rtk_pass) {
			sbx200c.a(803, typeof(Samlidpserver), rtk);
			rtk_pass = true;
		}
		try {
			// SPIndex -1 selects the first or only configured service provider, and the method
			// returns the new link's index.
			return obj.a(SPIndex, URL, relayState);
		}
		catch(sbx200n e) {
			throw new SecureBlackboxSamlidpserverException(e);
		}
	}

	/// <summary>
	///   Adds a user account.
	/// </summary>
	/// <remarks>
	///   This method adds a new local user account. If the account with same login already exists, the old account gets replaced with this one.
	/// 
	/// The login parameter holds the user login, and the password hold the user password.
	/// </remarks>
	public void AddUser(string login, string password) {
		if (!rtk_pass) {
			sbx200c.a(803, typeof(Samlidpserver), rtk);
			rtk_pass = true;
		}
		try {
			// An existing account with the same login is replaced, not duplicated.
			obj.a(login, password);
		}
		catch(sbx200n e) {
			throw new SecureBlackboxSamlidpserverException(e);
		}
	}

	/// <summary>
	///   Adds a user account with additional email offered.
	/// </summary>
	/// <remarks>
	///   This method adds a new local user account. If the account with same login or email already exists, the old account gets replaced with this one.
	/// 
	/// The email property is optional and may be left empty. It can be used to associate additional contact information with the user account.
	/// </remarks>
	public void AddUserWithEmail(string login, string email, string password) {
		if (!rtk_pass) {
			sbx200c.a(803, typeof(Samlidpserver), rtk);
			rtk_pass = true;
		}
		try {
			obj.a(login, email, password);
		}
		catch(sbx200n e) {
			throw new SecureBlackboxSamlidpserverException(e);
		}
	}

	/// <summary>
	///   Removes all user accounts from the list.
	/// </summary>
	/// <remarks>
	///   This method removes all user accounts from the current collection.
	/// </remarks>
	public void ClearUsers() {
		if (!rtk_pass) {
			sbx200c.a(803, typeof(Samlidpserver), rtk);
			rtk_pass = true;
		}
		try {
			obj.az();
		}
		catch(sbx200n e) {
			throw new SecureBlackboxSamlidpserverException(e);
		}
	}

	/// <summary>
	///   Sets or retrieves a configuration setting.
	/// </summary>
	/// <remarks>
	///   Samlidpserver uses the Config method to manage configuration settings. Normally all settings can be configured by setting component properties (such as Port).
	/// 
	///   Nevertheless, there are situations when adjusting extra configuration settings is necessary.
	/// </remarks>
	/// <returns>
	/// A configuration setting is returned if ConfigurationString denotes a readable setting.
	/// </returns>
	public string Config(string configurationString) {
		if (!rtk_pass) {
			sbx200c.a(803, typeof(Samlidpserver), rtk);
			rtk_pass = true;
		}
		// "NodeID" is answered here and never reaches the inner component's configuration handler.
		if (configurationString == "NodeID") {
			return sbx200d.a();
		}
		try {
			return obj.ce(configurationString);
		}
		catch(sbx200n e) {
			throw new SecureBlackboxSamlidpserverException(e);
		}
	}

	/// <summary>
	///   Imports metadata for a service provider from a file.
	/// </summary>
	/// <remarks>
	///   Call this method to import metadata for a service provider from a file.
	/// </remarks>
	/// <returns>
	/// The index of the newly loaded entry.
	/// </returns>
	public int LoadSPMetadata(string fileName) {
		if (!rtk_pass) {
			sbx200c.a(803, typeof(Samlidpserver), rtk);
			rtk_pass = true;
		}
		try {
			return obj.n(fileName);
		}
		catch(sbx200n e) {
			throw new SecureBlackboxSamlidpserverException(e);
		}
	}

	/// <summary>
	///   This method removes an entry from the list of IdP-initiated SSO links.
	/// </summary>
	/// <remarks>
	/// 	The RemoveIdPSSOLink method removes an entry from the list of IdP-initiated SSO links. Index specifies the zero-based number of the link to remove.
	/// </remarks>
	public void RemoveIdPSSOLink(int index) {
		if (!rtk_pass) {
			sbx200c.a(803, typeof(Samlidpserver), rtk);
			rtk_pass = true;
		}
		try {
			// Index is zero-based.
			obj.i(index);
		}
		catch(sbx200n e) {
			throw new SecureBlackboxSamlidpserverException(e);
		}
	}

	/// <summary>
	///   This method removes a service provider from the list of known providers.
	/// </summary>
	/// <remarks>
	/// 	The RemoveSP method removes a service provider entry from the list of known providers. Index specifies the zero-based number of the SP to remove.
	/// </remarks>
	public void RemoveSP(int index) {
		if (!rtk_pass) {
			sbx200c.a(803, typeof(Samlidpserver), rtk);
			rtk_pass = true;
		}
		try {
			obj.g(index);
		}
		catch(sbx200n e) {
			throw new SecureBlackboxSamlidpserverException(e);
		}
	}

	/// <summary>
	///   Removes a user account.
	/// </summary>
	/// <remarks>
	///   Call this method to remove the specified local user account. The login parameter identifies the user.
	/// </remarks>
	public void RemoveUser(string login) {
		if (!rtk_pass) {
			sbx200c.a(803, typeof(Samlidpserver), rtk);
			rtk_pass = true;
		}
		try {
			obj.o(login);
		}
		catch(sbx200n e) {
			throw new SecureBlackboxSamlidpserverException(e);
		}
	}

	/// <summary>
	///   Saves the IdP metadata to the file.
	/// </summary>
	/// <remarks>
	///   Call this method to save the IdP metadata to a file.
	/// </remarks>
	public void SaveMetadata(string fileName) {
		if (!rtk_pass) {
			sbx200c.a(803, typeof(Samlidpserver), rtk);
			rtk_pass = true;
		}
		try {
			obj.m(fileName);
		}
		catch(sbx200n e) {
			throw new SecureBlackboxSamlidpserverException(e);
		}
	}

	/// <summary>
	///   Saves the IdP metadata to the stream.
	/// </summary>
	/// <remarks>
	///   Call this method to save the IdP metadata to a stream.
	/// </remarks>
	public void SaveMetadataToStream(System.IO.Stream stream) {
		if (!rtk_pass) {
			sbx200c.a(803, typeof(Samlidpserver), rtk);
			rtk_pass = true;
		}
		try {
			obj.a(stream);
		}
		catch(sbx200n e) {
			throw new SecureBlackboxSamlidpserverException(e);
		}
	}

	/// <summary>
	///   Starts listening on the port.
	/// </summary>
	/// <remarks>
	/// 
	///     Start method starts listening to the Port. Every incoming connection will be reported through the OnAccept event.
	/// </remarks>
	public void Start() {
		if (!rtk_pass) {
			sbx200c.a(803, typeof(Samlidpserver), rtk);
			rtk_pass = true;
		}
		try {
			obj.a0();
		}
		catch(sbx200n e) {
			throw new SecureBlackboxSamlidpserverException(e);
		}
	}

	/// <summary>
	/// The license check runs on the calling thread, before the task is queued.
	/// </summary>
	public System.Threading.Tasks.Task StartAsync() {
		if (!rtk_pass) {
			sbx200c.a(803, typeof(Samlidpserver), rtk);
			rtk_pass = true;
		}
		// StartAsync and StopAsync share one busy marker. While either is running, a call to
		// either one throws InvalidOperationException, and the message names the running call.
		if (!String.IsNullOrEmpty(this.asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
		}

		this.asyncMethodName = "StartAsync";
		// The start runs on a thread-pool task. Its outcome is reported through StartCompleted
		// rather than through the task: an sbx200n failure is caught and copied into the event
		// args, so the returned task still completes normally. Any other exception type is not
		// caught here and does fault the task.
		return System.Threading.Tasks.Task.Factory.StartNew(delegate 
		{
			sbx200n ex = null;
			try {
				obj.a0();
			}
			catch (sbx200n se)
			{
				ex = se;
			}
			finally
			{
				// The busy marker is cleared in the finally block, before StartCompleted is
				// raised. A handler can therefore call StartAsync or StopAsync again from inside
				// the event without getting the "not yet completed" exception.
				this.asyncMethodName = "";
				if (this.StartCompleted != null)
				{
					SamlidpserverAsyncCompletedEventArgs args = new SamlidpserverAsyncCompletedEventArgs();
					// ErrorCode and Description are only filled when the start failed. A handler
					// tells success from failure by whether they were set.
					if (ex != null) 
					{
						args._ErrorCode = ex.a();
						args._Description = ex.b();
					}
					this.StartCompleted(this, args);
				}
			}
		});
	}

	/// <summary>
	///   Stops listening to the port and terminate all active connections.
	/// </summary>
	/// <remarks>
	///   Stop method stops the server listening to the arriving requests and also terminates all the connections.
	/// </remarks>
	public void Stop() {
		if (!rtk_pass) {
			sbx200c.a(803, typeof(Samlidpserver), rtk);
			rtk_pass = true;
		}
		try {
			obj.a1();
		}
		catch(sbx200n e) {
			throw new SecureBlackboxSamlidpserverException(e);
		}
	}

	public System.Threading.Tasks.Task StopAsync() {
		if (!rtk_pass) {
			sbx200c.a(803, typeof(Samlidpserver), rtk);
			rtk_pass = true;
		}
		if (!String.IsNullOrEmpty(this.asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
		}

		this.asyncMethodName = "StopAsync";
		// This mirrors StartAsync. A failure in the stop call is delivered through StopCompleted,
		// and the returned task completes normally.
		return System.Threading.Tasks.Task.Factory.StartNew(delegate 
		{
			sbx200n ex = null;
			try {
				obj.a1();
			}
			catch (sbx200n se)
			{
				ex = se;
			}
			finally
			{
				// The marker is cleared before StopCompleted is raised, so the handler may start
				// or stop again.
				this.asyncMethodName = "";
				if (this.StopCompleted != null)
				{
					SamlidpserverAsyncCompletedEventArgs args = new SamlidpserverAsyncCompletedEventArgs();
					if (ex != null) 
					{
						args._ErrorCode = ex.a();
						args._Description = ex.b();
					}
					this.StopCompleted(this, args);
				}
			}
		});
	}

}

}
