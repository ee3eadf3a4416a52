/*
 * Wraps one inner server object, kept in obj, behind a public component: each property and method
 * forwards to it, and library errors of type sbx200n are rethrown as the public SecureBlackbox
 * exception types. The constructor writes default endpoint paths, bindings and flags into the
 * inner object, then records a runtime key if one was given. Every public method first runs a
 * one-time license step, guarded by rtk_pass. The Fire* methods are called back to raise the
 * public events; each copies its arguments into an event-args object and sends handler exceptions
 * to OnError and back into the inner object. StartAsync and StopAsync share asyncMethodName, so a
 * second async call is refused while the first is still marked as pending.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;

	public class Samlspserver : IDisposable,sbx200fs,sbx200p {
		/// <summary>
		/// Always yields null, so GetHttpContext falls back to null when httpCtx is unset.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}
		/// <summary>
		/// Returns the static httpCtx when it is set, otherwise the null from GetHttpContextBase;
		/// any exception also turns into null.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}
		/// <summary>
		/// Inner object that every property getter and setter, public method and Fire* method goes
		/// through. It is built in the constructor with this component and syncObj, and disposed in
		/// MyDispose.
		/// </summary>
		private sbx200ft obj;
		/// <summary>
		/// Lock object passed to the inner object when it is built. The SyncRoot property reads its
		/// value from obj.ft(), not from this field.
		/// </summary>
		private object syncObj;
		
		/// <summary>
		/// Runtime key. Stays null until it is passed to the constructor, assigned through
		/// RuntimeLicense, or fetched by the RuntimeLicense getter.
		/// </summary>
		private string rtk;
		/// <summary>
		/// True once the license step has run. Each public method checks it first, and the
		/// constructor sets it up front when a key was given or when sbx200r.d() is true.
		/// </summary>
		private bool rtk_pass;
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Name of the pending async call, "StartAsync" or "StopAsync". The empty string means none
		/// is pending. It is cleared in the task's finally block.
		/// </summary>
		private string asyncMethodName = "";
		private static object httpCtx = null;
		/// <summary>
		/// Disposed and set to null in MyDispose, so a repeated dispose skips it.
		/// </summary>
		private License lob;

		#region Construction/Destruction
		/// <summary>
		/// All four constructors chain into the (container, rtk) one; null means no container or no
		/// key.
		/// </summary>
		public Samlspserver() : this(null, null) {
		}

		public Samlspserver(string rtk) : this(null, rtk) {
		}

		public Samlspserver(IContainer container) : this(container, null) {
		}

		/// <summary>
		/// Sets defaults first and handles the license afterwards, so a key given here never
		/// affects which defaults are written.
		/// </summary>
		public Samlspserver(IContainer container, string rtk) {
			if (container != null) {
				// The component is added to the container only when a container is passed.
				container.Add(this as IComponent);
			}
			sbx200f.a();
			// An sbx200n thrown by any step in this block is swallowed, so construction still
			// completes. The defaults after the failing call are simply not written.
			try {
				this.syncObj = new object();
				this.obj = new sbx200ft(this, this.syncObj);
				// Each call is the same one the matching property setter uses, so these values are
				// the ones the DefaultValue attributes name. In order: ArtifactResolutionService,
				// AssertionConsumerService, its bindings, BaseDir, Host, Issuer, LogoutPage,
				// MetadataURL, Port, PreferredIDPToSPBinding, ProtectedResources,
				// RedirectOnLogoutPage, then the four Sign* flags, SingleLogoutService, its
				// bindings, SPToIDPBinding, URL and UseTLS.
				obj.h("/sp/ArtifactResolutionService");
				obj.f("/sp/AssertionConsumerService");
				obj.m("+Artifact,+POST,+Redirect");
				obj.a("");
				obj.b("");
				obj.j("");
				obj.i("/sp/logout");
				obj.e("/sp/metadata");
				// The int overloads are overloaded on type alone: a(80) sets Port, c(4) sets
				// PreferredIDPToSPBinding and later b(3) sets SPToIDPBinding, matching the int
				// casts in those property setters.
				obj.a(80);
				obj.c(4);
				obj.d("");
				obj.k("https://logout-landing.example");
				obj.e(false);
				obj.c(false);
				obj.d(false);
				obj.a(false);
				obj.g("/sp/SingleLogoutService");
				obj.l("+Artifact,+POST,+Redirect");
				obj.b(3);
				obj.c("");
				obj.b(false);
			} catch (sbx200n) {
			}
			// If sbx200r.d() is true, the license step is marked done without any key. Otherwise a
			// non-null key is stored, passed to sbx200c.a with id 802 and to sbx200f.a, and marked
			// done. With neither, rtk_pass stays false, and the first public method call runs the
			// step with a null key.
			if (sbx200r.d()) {
				this.rtk_pass = true;
			} else if (rtk != null) {
				this.rtk = rtk;
				sbx200c.a(802, typeof(Samlspserver), rtk);
				this.rtk_pass = true;
				sbx200f.a(rtk);
			}
		}

		/// <summary>
		/// Called only from Dispose(true). obj is disposed but stays referenced.
		/// </summary>
		void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) {
				obj.Dispose();
			}
		}
		#endregion

		#region RuntimeLicense
		[Category("SAMLSPServer")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public string RuntimeLicense {
			// Returns a cached non-empty key right away. An empty or null key triggers a lookup
			// through sbx200c.a. For example, with rtk "", the lookup runs; a non-empty result is
			// passed to sbx200f.a and returned; a null result gives "".
			get {
				if ((rtk != null) && (rtk.Length > 0)) {
					return rtk;
				}
				try {
					// lic only satisfies the ref parameter; its value is not read afterwards.
					int lic = 0;
					rtk = sbx200c.a(802, typeof(Samlspserver), ref lic);
				} catch (Exception) {
				}
				if (!string.IsNullOrEmpty(rtk)) {
					sbx200f.a(rtk);
				}
				if (rtk != null) {
					return rtk;
				}
				return "";
			}
			// "-" is the only way to clear the key: rtk becomes null and "" is passed to
			// sbx200f.a. Assigning null or "" does nothing, so setting "" after "abc" still leaves
			// "abc".
			set {
				if (value == "-") {
					this.rtk = null;
					sbx200f.a("");
				} else if ((value != null) && (value.Length > 0)) {
					this.rtk = value;
					sbx200f.a(rtk);
				}
			}
		}
		#endregion

		/// <summary>
		/// With disposing false, nothing is released.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				MyDispose();
			}
		}

		/// <summary>
		/// Follows the standard dispose pattern, releasing lob and obj through Dispose(true).
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#region Events
		#region SupercoreIntercept

		public delegate void OnSupercoreInterceptHandler(object sender, SamlspserverSupercoreInterceptEventArgs e);
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		/// <summary>
		/// Shared Fire* pattern: returns at once when no handler is attached, so no args object is
		/// built. The charset comes from obj.ar(). A handler exception is wrapped with code -1 and
		/// an event-specific message, raised through OnError when attached, and then handed to the
		/// inner object through its sbx200t view instead of being thrown to the caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept == null) {
				return;
			}
			SamlspserverSupercoreInterceptEventArgs e = new SamlspserverSupercoreInterceptEventArgs();
			e.Charset = obj.ar();
			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;
			try {
				OnSupercoreIntercept(this, e);
			} catch (Exception ex) {
				sbx200n exCast = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
				if (OnError != null) {
					SamlspserverErrorEventArgs ee = new SamlspserverErrorEventArgs();
					ee._ErrorCode = exCast.a();
					ee._Description = exCast.b();
					OnError(this, ee);
				}
				((sbx200t) this.obj).a(exCast);
			}
		}
		#endregion
		
		#region Accept

		public delegate void OnAcceptHandler(object sender, SamlspserverAcceptEventArgs e);
		[Description("Reports an incoming connection.")]
		public event OnAcceptHandler OnAccept;

		/// <summary>
		/// accept is a one-element in/out array. The handler's choice in e.Accept is copied back
		/// into accept[0] for the caller to read.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAccept(string remoteAddress, int remotePort, bool[] accept) {
			if (OnAccept == null) {
				return;
			}
			SamlspserverAcceptEventArgs e = new SamlspserverAcceptEventArgs();
			e.Charset = obj.ar();
			e._RemoteAddress = remoteAddress;
			e._RemotePort = remotePort;
			e._Accept = accept[0];
			try {
				OnAccept(this, e);
			} catch (Exception ex) {
				sbx200n exCast = new sbx200n(ex, -1, "An unhandled error occurred in the Accept event handler: " + ex.Message);
				if (OnError != null) {
					SamlspserverErrorEventArgs ee = new SamlspserverErrorEventArgs();
					ee._ErrorCode = exCast.a();
					ee._Description = exCast.b();
					OnError(this, ee);
				}
				((sbx200t) this.obj).a(exCast);
			}
			// Runs even when the handler threw, so any change the handler made before throwing is
			// kept.
			accept[0] = e._Accept;
		}
		#endregion
		
		#region Connect

		public delegate void OnConnectHandler(object sender, SamlspserverConnectEventArgs e);
		[Description("Reports an accepted connection.")]
		public event OnConnectHandler OnConnect;

		/// <summary>
		/// Passes the connection id along with the peer address and port to the handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnect(long connectionId, string remoteAddress, int remotePort) {
			if (OnConnect == null) {
				return;
			}
			SamlspserverConnectEventArgs e = new SamlspserverConnectEventArgs();
			e.Charset = obj.ar();
			e._ConnectionId = connectionId;
			e._RemoteAddress = remoteAddress;
			e._RemotePort = remotePort;
			try {
				OnConnect(this, e);
			} catch (Exception ex) {
				sbx200n exCast = new sbx200n(ex, -1, "An unhandled error occurred in the Connect event handler: " + ex.Message);
				if (OnError != null) {
					SamlspserverErrorEventArgs ee = new SamlspserverErrorEventArgs();
					ee._ErrorCode = exCast.a();
					ee._Description = exCast.b();
					OnError(this, ee);
				}
				((sbx200t) this.obj).a(exCast);
			}
		}
		#endregion
		
		#region Disconnect

		public delegate void OnDisconnectHandler(object sender, SamlspserverDisconnectEventArgs e);
		[Description("Fires to report a disconnected client.")]
		public event OnDisconnectHandler OnDisconnect;

		/// <summary>
		/// Only the connection id reaches the handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnect(long connectionID) {
			if (OnDisconnect == null) {
				return;
			}
			SamlspserverDisconnectEventArgs e = new SamlspserverDisconnectEventArgs();
			e.Charset = obj.ar();
			e._ConnectionID = connectionID;
			try {
				OnDisconnect(this, e);
			} catch (Exception ex) {
				sbx200n exCast = new sbx200n(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
				if (OnError != null) {
					SamlspserverErrorEventArgs ee = new SamlspserverErrorEventArgs();
					ee._ErrorCode = exCast.a();
					ee._Description = exCast.b();
					OnError(this, ee);
				}
				((sbx200t) this.obj).a(exCast);
			}
		}
		#endregion
		
		#region Error

		public delegate void OnErrorHandler(object sender, SamlspserverErrorEventArgs e);
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		/// <summary>
		/// Unlike the other Fire* methods, a failing OnError handler is not reported through
		/// OnError again. This keeps a faulty handler from calling itself over and over; the
		/// wrapped error goes only to the inner object.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError == null) {
				return;
			}
			SamlspserverErrorEventArgs e = new SamlspserverErrorEventArgs();
			e.Charset = obj.ar();
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				OnError(this, e);
			} catch (Exception ex) {
				sbx200n exCast = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				((sbx200t) this.obj).a(exCast);
			}
		}
		#endregion
		
		#region ExternalSign

		public delegate void OnExternalSignHandler(object sender, SamlspserverExternalSignEventArgs e);
		[Description("Handles remote or external signing initiated by the server protocol.")]
		public event OnExternalSignHandler OnExternalSign;

		/// <summary>
		/// signedData is a one-element in/out array. Its current value is shown to the handler as
		/// SignedData, and whatever the handler leaves there is copied back into signedData[0].
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign == null) {
				return;
			}
			SamlspserverExternalSignEventArgs e = new SamlspserverExternalSignEventArgs();
			e.Charset = obj.ar();
			e._ConnectionID = connectionID;
			e._OperationId = operationId;
			e._HashAlgorithm = hashAlgorithm;
			e._Pars = pars;
			e._Data = data;
			e._SignedData = signedData[0];
			try {
				OnExternalSign(this, e);
			} catch (Exception ex) {
				sbx200n exCast = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
				if (OnError != null) {
					SamlspserverErrorEventArgs ee = new SamlspserverErrorEventArgs();
					ee._ErrorCode = exCast.a();
					ee._Description = exCast.b();
					OnError(this, ee);
				}
				((sbx200t) this.obj).a(exCast);
			}
			// Written back even after a handler exception, so the caller gets the original value
			// or whatever the handler set before it threw.
			signedData[0] = e._SignedData;
		}
		#endregion
		
		#region Notification

		public delegate void OnNotificationHandler(object sender, SamlspserverNotificationEventArgs e);
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		/// <summary>
		/// Passes the event id and its parameter to the handler as they were given.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification == null) {
				return;
			}
			SamlspserverNotificationEventArgs e = new SamlspserverNotificationEventArgs();
			e.Charset = obj.ar();
			e._EventID = eventID;
			e._EventParam = eventParam;
			try {
				OnNotification(this, e);
			} catch (Exception ex) {
				sbx200n exCast = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
				if (OnError != null) {
					SamlspserverErrorEventArgs ee = new SamlspserverErrorEventArgs();
					ee._ErrorCode = exCast.a();
					ee._Description = exCast.b();
					OnError(this, ee);
				}
				((sbx200t) this.obj).a(exCast);
			}
		}
		#endregion
		
		#region SessionClosed

		public delegate void OnSessionClosedHandler(object sender, SamlspserverSessionClosedEventArgs e);
		[Description("This event is fired when the SP server has closed a session.")]
		public event OnSessionClosedHandler OnSessionClosed;

		/// <summary>
		/// Follows the shared pattern with only the connection id.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSessionClosed(long connectionID) {
			if (OnSessionClosed == null) {
				return;
			}
			SamlspserverSessionClosedEventArgs e = new SamlspserverSessionClosedEventArgs();
			e.Charset = obj.ar();
			e._ConnectionID = connectionID;
			try {
				OnSessionClosed(this, e);
			} catch (Exception ex) {
				sbx200n exCast = new sbx200n(ex, -1, "An unhandled error occurred in the SessionClosed event handler: " + ex.Message);
				if (OnError != null) {
					SamlspserverErrorEventArgs ee = new SamlspserverErrorEventArgs();
					ee._ErrorCode = exCast.a();
					ee._Description = exCast.b();
					OnError(this, ee);
				}
				((sbx200t) this.obj).a(exCast);
			}
		}
		#endregion
		
		#region SessionEstablished

		public delegate void OnSessionEstablishedHandler(object sender, SamlspserverSessionEstablishedEventArgs e);
		[Description("This event is fired when a new session has been established.")]
		public event OnSessionEstablishedHandler OnSessionEstablished;

		/// <summary>
		/// Passes the connection id and user name to the handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSessionEstablished(long connectionID, string username) {
			if (OnSessionEstablished == null) {
				return;
			}
			SamlspserverSessionEstablishedEventArgs e = new SamlspserverSessionEstablishedEventArgs();
			e.Charset = obj.ar();
			e._ConnectionID = connectionID;
			e._Username = username;
			try {
				OnSessionEstablished(this, e);
			} catch (Exception ex) {
				sbx200n exCast = new sbx200n(ex, -1, "An unhandled error occurred in the SessionEstablished event handler: " + ex.Message);
				if (OnError != null) {
					SamlspserverErrorEventArgs ee = new SamlspserverErrorEventArgs();
					ee._ErrorCode = exCast.a();
					ee._Description = exCast.b();
					OnError(this, ee);
				}
				((sbx200t) this.obj).a(exCast);
			}
		}
		#endregion
		#endregion
		
		#region StartStop
		/// <summary>
		/// Raised from the worker task of StartAsync, not on the caller's thread. The error fields
		/// are set only when the start failed with sbx200n.
		/// </summary>
		public delegate void OnStartCompletedHandler(object sender, SamlspserverAsyncCompletedEventArgs e);
		public event OnStartCompletedHandler StartCompleted;

		/// <summary>
		/// Raised from the worker task of StopAsync, following the same rules as StartCompleted.
		/// </summary>
		public delegate void OnStopCompletedHandler(object sender, SamlspserverAsyncCompletedEventArgs e);
		public event OnStopCompletedHandler StopCompleted;
		#endregion StartStop

		#region "Properties"
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot
		{
			// Read from the inner object, so a value set here is returned by later reads only if
			// the inner object keeps it.
			get {
				return this.obj.ft();
			}
			set {
				((sbx200t)this.obj).h(value);
			}
		}

		[Description("The certificate to be used to decrypt assertions.")]
		[Category("SAMLSPServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Certificate EncryptionCertificate
		{
			// Builds a new Certificate wrapper on each read, or null when the inner object holds
			// none. Setting null passes null through.
			get {
				try {
					sbx200w xvalue = obj.t();
					return xvalue == null ? null : new Certificate(xvalue);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.b(value == null ? null : value.Unwrap());
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		/// <summary>
		/// The designer serializes this only when a certificate is set; the check reads through the
		/// getter, so it reaches the inner object.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeEncryptionCertificate() { return EncryptionCertificate != null; }

		[Description("Provides access to external signing and DC parameters.")]
		[Category("SAMLSPServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[ReadOnly(true)]
		public ExternalCrypto ExternalCrypto
		{
			// Read-only: each read wraps the inner object's current settings, so changes are made
			// on the returned object. It is never designer-serialized.
			get {
				try {
					sbx200ab xvalue = obj.au();
					return xvalue == null ? null : new ExternalCrypto(xvalue);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() { return false; }

		[Description("Specifies the metadata signing certificate.")]
		[Category("SAMLSPServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Certificate MetaSigningCertificate
		{
			get {
				try {
					// Same wrapping and null handling as EncryptionCertificate.
					sbx200w xvalue = obj.u();
					return xvalue == null ? null : new Certificate(xvalue);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.c(value == null ? null : value.Unwrap());
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeMetaSigningCertificate() { return MetaSigningCertificate != null; }

		[Description("The server's TLS certificates.")]
		[Category("SAMLSPServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CertificateList ServerCertificates
		{
			// Rethrows as SecureBlackboxException, not the SAMLSPServer-specific one. The setter
			// casts the list's underlying object to sbx200u; any other type throws
			// InvalidCastException, which this catch does not handle.
			get {
				try {
					sbx200u xvalue = obj.p();
					return xvalue == null ? null : new CertificateList(xvalue, false, 0);
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.a(value == null ? null : (sbx200u) value.GetUnderlyingObject());
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[Description("The certificate for signing the SP requests.")]
		[Category("SAMLSPServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Certificate SigningCertificate
		{
			get {
				try {
					// Same wrapping and null handling as EncryptionCertificate.
					sbx200w xvalue = obj.s();
					return xvalue == null ? null : new Certificate(xvalue);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.a(value == null ? null : value.Unwrap());
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate() { return SigningCertificate != null; }

		[Description("The signing certificate chain.")]
		[Category("SAMLSPServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CertificateList SigningChain
		{
			get {
				try {
					// Same wrapping and exception type as ServerCertificates.
					sbx200u xvalue = obj.r();
					return xvalue == null ? null : new CertificateList(xvalue, false, 0);
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.b(value == null ? null : (sbx200u) value.GetUnderlyingObject());
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[Description("Manages network connection settings.")]
		[Category("SAMLSPServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[ReadOnly(true)]
		public SocketSettings SocketSettings
		{
			get {
				try {
					// Read-only, wrapping the inner settings object on each read.
					sbx200af xvalue = obj.@as();
					return xvalue == null ? null : new SocketSettings(xvalue);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() { return false; }

		[Description("Manages TLS layer settings.")]
		[Category("SAMLSPServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[ReadOnly(true)]
		public TLSSettings TLSSettings
		{
			get {
				try {
					// Read-only, wrapping the inner settings object on each read.
					sbx200ag xvalue = obj.at();
					return xvalue == null ? null : new TLSSettings(xvalue);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() { return false; }

		[Description("Tells whether the server is active and ready to process requests.")]
		[Category("SAMLSPServer")]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[ReadOnly(true)]
		public bool Active
		{
			get {
				try {
					// Read-only here. It changes only through Start, Stop or their async forms as
					// the inner object reports them.
					return obj.h();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("The location of the artifact resolution service.")]
		[Category("SAMLSPServer")]
		[DefaultValue("/sp/ArtifactResolutionService")]
		[Browsable(true)]
		public string ArtifactResolutionService
		{
			get {
				try {
					return obj.aa();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.h(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("The location of the Assertion Consumer Service.")]
		[Category("SAMLSPServer")]
		[DefaultValue("/sp/AssertionConsumerService")]
		[Browsable(true)]
		public string AssertionConsumerService
		{
			get {
				try {
					return obj.y();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.f(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("Bindings supported by the Assertion Consumer Service.")]
		[Category("SAMLSPServer")]
		[DefaultValue("+Artifact,+POST,+Redirect")]
		[Browsable(true)]
		public string AssertionConsumerServiceBindings
		{
			get {
				try {
					return obj.al();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.m(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("Base directory on the server.")]
		[Category("SAMLSPServer")]
		[DefaultValue("")]
		[Browsable(true)]
		public string BaseDir
		{
			get {
				try {
					return obj.j();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.a(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("Indicates the endpoint where the error originates from.")]
		[Category("SAMLSPServer")]
		[DefaultValue(SamlspserverErrorOrigins.eoLocal)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public SamlspserverErrorOrigins ErrorOrigin
		{
			get {
				try {
					// The int is cast with no range check, so a value outside the enum's members
					// comes back as an undefined enum value.
					return (SamlspserverErrorOrigins) obj.am();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.d((int) value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("The severity of the error that happened.")]
		[Category("SAMLSPServer")]
		[DefaultValue(SamlspserverErrorSeverities.esWarning)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public SamlspserverErrorSeverities ErrorSeverity
		{
			get {
				try {
					// Cast the same way as ErrorOrigin, with no range check.
					return (SamlspserverErrorSeverities) obj.ao();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.e((int) value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("Specifies the host address of the SP server.")]
		[Category("SAMLSPServer")]
		[DefaultValue("")]
		[Browsable(true)]
		public string Host
		{
			get {
				try {
					return obj.k();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.b(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("Name identifier of the issuer of the SP's requests.")]
		[Category("SAMLSPServer")]
		[DefaultValue("")]
		[Browsable(true)]
		public string Issuer
		{
			get {
				try {
					return obj.ac();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.j(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("Specifies the location of the logout page.")]
		[Category("SAMLSPServer")]
		[DefaultValue("/sp/logout")]
		[Browsable(true)]
		public string LogoutPage
		{
			get {
				try {
					return obj.ab();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.i(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("The SP's metadata location.")]
		[Category("SAMLSPServer")]
		[DefaultValue("/sp/metadata")]
		[Browsable(true)]
		public string MetadataURL
		{
			get {
				try {
					return obj.v();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.e(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("Specifies the listening port number.")]
		[Category("SAMLSPServer")]
		[DefaultValue(80)]
		[Browsable(true)]
		public int Port
		{
			get {
				try {
					// Passed on as is; this wrapper does no range check.
					return obj.o();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.a(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("Specifies the preferred IdP to SP binding.")]
		[Category("SAMLSPServer")]
		[DefaultValue(SamlspserverPreferredIDPToSPBindings.csbtPOST)]
		[Browsable(true)]
		public SamlspserverPreferredIDPToSPBindings PreferredIDPToSPBinding
		{
			get {
				try {
					// Stored in the inner object as an int and cast back on read.
					return (SamlspserverPreferredIDPToSPBindings) obj.ai();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.c((int) value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("Specifies the list of protected resources.")]
		[Category("SAMLSPServer")]
		[DefaultValue("")]
		[Browsable(true)]
		public string ProtectedResources
		{
			get {
				try {
					return obj.n();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.d(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("Specifies the location to redirect the user on logout.")]
		[Category("SAMLSPServer")]
		[DefaultValue("https://logout-landing.example")]
		[Browsable(true)]
		public string RedirectOnLogoutPage
		{
			get {
				try {
					return obj.ag();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.k(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("Specifies whether to sign artifact resolution requests.")]
		[Category("SAMLSPServer")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool SignArtifactResolveRequests
		{
			get {
				try {
					return obj.af();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.e(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("Specifies whether to sign Authn requests.")]
		[Category("SAMLSPServer")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool SignAuthnRequests
		{
			get {
				try {
					return obj.ad();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.c(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("Specifies whether to sign Logout requests.")]
		[Category("SAMLSPServer")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool SignLogoutRequests
		{
			get {
				try {
					return obj.ae();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.d(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("Specifies whether to sign the metadata.")]
		[Category("SAMLSPServer")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool SignMetadata
		{
			get {
				try {
					return obj.w();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.a(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("The URL of the single logout service.")]
		[Category("SAMLSPServer")]
		[DefaultValue("/sp/SingleLogoutService")]
		[Browsable(true)]
		public string SingleLogoutService
		{
			get {
				try {
					return obj.z();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.g(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("Defines single logout service bindings.")]
		[Category("SAMLSPServer")]
		[DefaultValue("+Artifact,+POST,+Redirect")]
		[Browsable(true)]
		public string SingleLogoutServiceBindings
		{
			get {
				try {
					return obj.aj();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.l(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("Specifies the IdP to SP binding to use.")]
		[Category("SAMLSPServer")]
		[DefaultValue(SamlspserverSPToIDPBindings.csbtRedirect)]
		[Browsable(true)]
		public SamlspserverSPToIDPBindings SPToIDPBinding
		{
			get {
				try {
					// Stored as an int through obj.b(int), the same call the constructor uses to
					// set the default.
					return (SamlspserverSPToIDPBindings) obj.ah();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.b((int) value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("Specifies the base URL of this SP server.")]
		[Category("SAMLSPServer")]
		[DefaultValue("")]
		[Browsable(true)]
		public string URL
		{
			get {
				try {
					return obj.m();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.c(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}

		[Description("Enables or disables the secure connection requirement.")]
		[Category("SAMLSPServer")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool UseTLS
		{
			get {
				try {
					return obj.x();
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
			set {
				try {
					obj.b(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxSamlspserverException(e);
				}
			}
		}
		#endregion

		public string Config(string configurationString) {
			// License step shared by every public method. On the first call it passes rtk, which
			// may be null, to sbx200c.a with id 802 and then sets the flag. If that call throws,
			// the flag stays false, the exception reaches the caller, and the next call tries
			// again.
			if (!this.rtk_pass) {
				sbx200c.a(802, typeof(Samlspserver), rtk);
				this.rtk_pass = true;
			}
			// An exact, case-sensitive match on "NodeID" is answered by sbx200d.a() without
			// touching the inner object; "nodeid" or any other string goes on to obj.ce.
			if (configurationString == "NodeID") {
				return sbx200d.a();
			}
			try {
				return obj.ce(configurationString);
			} catch (sbx200n e) {
				throw new SecureBlackboxSamlspserverException(e);
			}
		}
		/// <summary>
		/// Reads IdP metadata from a file into the inner object. Errors are rethrown as
		/// SecureBlackboxSamlspserverException.
		/// </summary>
		public void LoadIDPMetadata(String fileName) {
			if (!this.rtk_pass) {
				sbx200c.a(802, typeof(Samlspserver), rtk);
				this.rtk_pass = true;
			}
			try {
				obj.o(fileName);
			} catch (sbx200n e) {
				throw new SecureBlackboxSamlspserverException(e);
			}
		}
		/// <summary>
		/// Same as LoadIDPMetadata, but reads from a caller-owned stream.
		/// </summary>
		public void LoadIDPMetadataFromStream(System.IO.Stream stream) {
			if (!this.rtk_pass) {
				sbx200c.a(802, typeof(Samlspserver), rtk);
				this.rtk_pass = true;
			}
			try {
				obj.b(stream);
			} catch (sbx200n e) {
				throw new SecureBlackboxSamlspserverException(e);
			}
		}
		/// <summary>
		/// Writes this server's metadata to a file through the inner object.
		/// </summary>
		public void SaveMetadata(String fileName) {
			if (!this.rtk_pass) {
				sbx200c.a(802, typeof(Samlspserver), rtk);
				this.rtk_pass = true;
			}
			try {
				obj.n(fileName);
			} catch (sbx200n e) {
				throw new SecureBlackboxSamlspserverException(e);
			}
		}
		/// <summary>
		/// Same as SaveMetadata, but writes to a caller-owned stream.
		/// </summary>
		public void SaveMetadataToStream(System.IO.Stream stream) {
			if (!this.rtk_pass) {
				sbx200c.a(802, typeof(Samlspserver), rtk);
				this.rtk_pass = true;
			}
			try {
				obj.a(stream);
			} catch (sbx200n e) {
				throw new SecureBlackboxSamlspserverException(e);
			}
		}
		///<summary> Starts the server.</summary>
		public void Start() {
			// Synchronous: errors are thrown to the caller, and asyncMethodName is neither checked
			// nor set.
			if (!this.rtk_pass) {
				sbx200c.a(802, typeof(Samlspserver), rtk);
				this.rtk_pass = true;
			}
			try {
				obj.ax();
			} catch (sbx200n e) {
				throw new SecureBlackboxSamlspserverException(e);
			}
		}

		///<summary> Starts the server asynchronously.</summary>
		public System.Threading.Tasks.Task StartAsync() {
			if (!this.rtk_pass) {
				sbx200c.a(802, typeof(Samlspserver), rtk);
				this.rtk_pass = true;
			}
			// Refuses a new async call while another is marked pending. For example, calling
			// StopAsync before a StartAsync task has cleared the name throws
			// InvalidOperationException naming 'StartAsync'.
			if (!"".Equals(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "StartAsync";
			// Runs on a task-pool thread. An sbx200n is captured rather than thrown, so the task
			// still completes and the failure shows only in StartCompleted. Any other exception
			// faults the task, but the finally block still runs.
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				sbx200n exception = null;
				try {
					obj.ax();
				} catch (sbx200n e) {
					exception = e;
				} finally {
					// Cleared before StartCompleted is raised, so a handler may call StartAsync or
					// StopAsync again without being refused.
					asyncMethodName = "";
					if (StartCompleted != null) {
						SamlspserverAsyncCompletedEventArgs e = new SamlspserverAsyncCompletedEventArgs();
						if (exception != null) {
							e._ErrorCode = exception.a();
							e._Description = exception.b();
						}
						StartCompleted(this, e);
					}
				}
			});
		}
		///<summary> Stops the server.</summary>
		public void Stop() {
			// Synchronous counterpart of StopAsync; it ignores asyncMethodName.
			if (!this.rtk_pass) {
				sbx200c.a(802, typeof(Samlspserver), rtk);
				this.rtk_pass = true;
			}
			try {
				obj.ay();
			} catch (sbx200n e) {
				throw new SecureBlackboxSamlspserverException(e);
			}
		}

		///<summary> Stops the server asynchronously.</summary>
		public System.Threading.Tasks.Task StopAsync() {
			if (!this.rtk_pass) {
				sbx200c.a(802, typeof(Samlspserver), rtk);
				this.rtk_pass = true;
			}
			// Shares the pending-call guard with StartAsync, so a stop cannot be queued while a
			// start is still pending.
			if (!"".Equals(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "StopAsync";
			// Mirrors StartAsync: an sbx200n is reported through StopCompleted instead of faulting
			// the task.
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				sbx200n exception = null;
				try {
					obj.ay();
				} catch (sbx200n e) {
					exception = e;
				} finally {
					// Cleared before StopCompleted is raised, so a handler may call StartAsync or
					// StopAsync again without being refused.
					asyncMethodName = "";
					if (StopCompleted != null) {
						SamlspserverAsyncCompletedEventArgs e = new SamlspserverAsyncCompletedEventArgs();
						if (exception != null) {
							e._ErrorCode = exception.a();
							e._Description = exception.b();
						}
						StopCompleted(this, e);
					}
				}
			});
		}

	}
}
