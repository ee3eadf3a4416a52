/*
 * Exposes a TLS client as a component by forwarding every property and method to the sbx200gt
 * instance held in obj. It converts that object's sbx200n errors into SecureBlackboxException or
 * SecureBlackboxTlsclientException. Collection and settings getters wrap whatever obj returns in a
 * new public wrapper on each read. The public Fire methods, which are hidden from IntelliSense,
 * build event arguments and run subscribed handlers. Exceptions from those handlers are reported
 * through OnError and passed to obj.a. Before its real work, each public method runs a one-time
 * runtime-key step guarded by rtk_pass. The six Async methods share asyncMethodName, so only one
 * of them can run at a time on an instance.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox {
	public class Tlsclient : IDisposable, sbx200gs, sbx200p
	{
		/// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		/// <summary>
		/// Fires when the server's TLS certificate has to be validated.
		/// </summary>
		[Description("Fires when the server's TLS certificate has to be validated.")]
		public event OnCertificateValidateHandler OnCertificateValidate;
		/// <summary>
		/// Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		/// <summary>
		/// Handles remote or external signing initiated by the SignExternal method or other source.
		/// </summary>
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		/// <summary>
		/// Each of these six events is raised only by its matching Async method, from inside the
		/// Task that method starts, after asyncMethodName has been cleared.
		/// </summary>
		public event OnConnectCompletedHandler ConnectCompleted;
		public event OnDisconnectCompletedHandler DisconnectCompleted;
		public event OnReceiveAllDataCompletedHandler ReceiveAllDataCompleted;
		public event OnSendDataCompletedHandler SendDataCompleted;
		public event OnSendStreamCompletedHandler SendStreamCompleted;
		public event OnSendTextCompletedHandler SendTextCompleted;

		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// The argument object is built only when OnSupercoreIntercept has a subscriber. If the
		/// handler throws, the exception is wrapped in an sbx200n with code -1, reported through
		/// OnError when that event has a subscriber, and then handed to obj.a. It never propagates
		/// out of the handler call directly.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public  void FireSupercoreIntercept(int opId, string id, object sbbObj)
		{
			if(OnSupercoreIntercept != null)
			{
			TlsclientSupercoreInterceptEventArgs e = new TlsclientSupercoreInterceptEventArgs();
			e.Charset=obj.ar();
			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;
			try
			{
			OnSupercoreIntercept(this, e);
			}
			catch(Exception ex)
			{
			// For a handler that throws with the message "boom", the error has code -1 and the
			// description "An unhandled error occurred in the SupercoreIntercept event handler:
			// boom".
			sbx200n y = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
			if(OnError != null)
			{
			// OnError gets a fresh argument object whose code and description are copied from the
			// wrapped error, so the error handler sees the same values that go to obj.a.
			TlsclientErrorEventArgs e1 = new TlsclientErrorEventArgs();
			e1._ErrorCode = y.a();
			e1._Description = y.b();
			OnError(this, e1);
			}
			obj.a(y);
				}
			}
		}
		/// <summary>
		/// The accept parameter is a one-element array used as an in/out slot. Its first element is
		/// read before the handler runs and written back afterwards, so the caller sees the
		/// handler's decision.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public  void FireCertificateValidate(string address, bool[] accept)
		{
			if(OnCertificateValidate != null)
			{
			TlsclientCertificateValidateEventArgs e = new TlsclientCertificateValidateEventArgs();
			e.Charset=obj.ar();
			e._Address = address;
			// The caller's initial decision is copied into the arguments, so a handler that does
			// nothing leaves it unchanged.
			e._Accept = accept[0];
			try
			{
			OnCertificateValidate(this, e);
			}
			catch(Exception ex)
			{
			sbx200n y = new sbx200n(ex, -1, "An unhandled error occurred in the CertificateValidate event handler: " + ex.Message);
			if(OnError != null)
			{
			TlsclientErrorEventArgs e1 = new TlsclientErrorEventArgs();
			e1._ErrorCode = y.a();
			e1._Description = y.b();
			OnError(this, e1);
			}
			obj.a(y);
				}
			// The write-back sits after the catch block, so it also runs when the handler threw,
			// as long as control returns here. For example, if accept[0] is false and the handler
			// sets the value to true, accept[0] becomes true. With no subscriber, accept[0] is
			// never touched.
			accept[0] = e._Accept;
			}
		}
		/// <summary>
		/// If an Error handler throws, the failure is not reported through OnError again, because
		/// that would call the same handler a second time. The wrapped error goes straight to
		/// obj.a.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public  void FireError(int errorCode, string description)
		{
			if(OnError != null)
			{
			TlsclientErrorEventArgs e = new TlsclientErrorEventArgs();
			e.Charset=obj.ar();
			e._ErrorCode = errorCode;
			e._Description = description;
			try
			{
			OnError(this, e);
			}
			catch(Exception ex)
			{
			sbx200n y = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
			obj.a(y);
				}
			}
		}
		/// <summary>
		/// The signedData parameter is a one-element in/out slot like accept in
		/// FireCertificateValidate. Its current value goes into the arguments, and whatever the
		/// handler leaves in e._SignedData is copied back.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public  void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			if(OnExternalSign != null)
			{
			TlsclientExternalSignEventArgs e = new TlsclientExternalSignEventArgs();
			e.Charset=obj.ar();
			e._OperationId = operationId;
			e._HashAlgorithm = hashAlgorithm;
			e._Pars = pars;
			e._Data = data;
			e._SignedData = signedData[0];
			try
			{
			OnExternalSign(this, e);
			}
			catch(Exception ex)
			{
			sbx200n y = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
			if(OnError != null)
			{
			TlsclientErrorEventArgs e1 = new TlsclientErrorEventArgs();
			e1._ErrorCode = y.a();
			e1._Description = y.b();
			OnError(this, e1);
			}
			obj.a(y);
				}
			// This runs after the catch block, so a value the handler set before throwing is still
			// returned to the caller when control reaches here.
			signedData[0] = e._SignedData;
			}
		}
		/// <summary>
		/// This follows the same pattern as FireSupercoreIntercept but writes nothing back to the
		/// caller.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public  void FireNotification(string eventID, string eventParam)
		{
			if(OnNotification != null)
			{
			TlsclientNotificationEventArgs e = new TlsclientNotificationEventArgs();
			e.Charset=obj.ar();
			e._EventID = eventID;
			e._EventParam = eventParam;
			try
			{
			OnNotification(this, e);
			}
			catch(Exception ex)
			{
			sbx200n y = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
			if(OnError != null)
			{
			TlsclientErrorEventArgs e1 = new TlsclientErrorEventArgs();
			e1._ErrorCode = y.a();
			e1._Description = y.b();
			OnError(this, e1);
			}
			obj.a(y);
				}
			}
		}
		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		///  </summary>
		[Browsable(false)]
		[Category("TLSClient")]
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// A non-empty cached rtk is returned at once. Otherwise the key is requested from
			// sbx200c.a, any exception is ignored, a non-empty result is passed to sbx200f.a, and
			// a null result ends as "".
			get {
				if (this.rtk != null && this.rtk.Length > 0) {
					return this.rtk;
				}
				try {
					int licStatus = 0;
					// The status written into licStatus is not inspected; only the returned string
					// is used.
					this.rtk = sbx200c.a(859, typeof(Tlsclient), ref licStatus);
				} catch (Exception) {
				}
					// An empty result is returned as it is but is not passed to sbx200f.a.
					if (!String.IsNullOrEmpty(this.rtk)) {
						sbx200f.a(this.rtk);
					}
					if (this.rtk != null) {
						return this.rtk;
					}
				return "";
			}
			set {
				// The value "-" clears the stored key and passes an empty string to sbx200f.a, so
				// the next get starts the lookup again.
				if (value == "-") {
					this.rtk = null;
					sbx200f.a("");
					return;
				}
				// Null or empty values are ignored and leave the previous key in place. The setter
				// never changes rtk_pass.
				if (value != null && value.Length > 0) {
					this.rtk = value;
					sbx200f.a(this.rtk);
				}
			}
		}
		private string rtk;
		/// <summary>
		/// This flag is false until either the constructor or the first public method call runs the
		/// sbx200c.a(859, ...) step. After that, every public method skips the step.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// The three shorter constructors all chain to the two-argument constructor, passing null
		/// for whatever they omit.
		/// </summary>
		public Tlsclient() : this((IContainer) null, (string) null) {
		}
		public Tlsclient(System.String rtk) : this((IContainer) null, (string) rtk) {
		}
		public Tlsclient(IContainer container) : this(container, (string) null) {
		}
		/// <summary>
		/// This is an empty string while no Async call is running and holds the running method's
		/// name otherwise. All six Async methods check it and set it, which makes them mutually
		/// exclusive on one instance.
		/// </summary>
		private string asyncMethodName = "";
		public Tlsclient(IContainer container, System.String rtk) {
			// Adding the component to the container lets the container manage its lifetime.
			if(container != null) {
				container.Add(this as IComponent);
			}
			// sbx200f.a() is called before the engine object is created.
			sbx200f.a();
			try {
				// syncObj is created first because sbx200gt receives it together with this.
				this.syncObj = new Object();
				this.obj = new sbx200gt(this, this.syncObj);
			} catch (sbx200n) {
			}
			// When sbx200r.d() is true, the step is marked done and the rtk argument is ignored
			// completely, so nothing is stored in rtk.
			if (sbx200r.d()) {
				this.rtk_pass = true;
				return;
			}
			// A supplied key is stored, passed to sbx200c.a and sbx200f.a, and marks the step
			// done. With a null key, rtk_pass stays false, so the first public method runs
			// sbx200c.a with a null rtk.
			if (rtk != null) {
				this.rtk = rtk;
				sbx200c.a(859, typeof(Tlsclient), rtk);
				this.rtk_pass = true;
				sbx200f.a(this.rtk);
				return;
			}
		}
		/// <summary>
		/// The certificates that must be rejected as trust anchors.
		/// </summary>
		[Browsable(false)]
		[Category("TLSClient")]
		[Description("The certificates that must be rejected as trust anchors.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public CertificateList BlockedCertificates {
			// Each read builds a new CertificateList over obj's list, or returns null when obj
			// returns null. An sbx200n becomes the base SecureBlackboxException, as in all the
			// list properties here, whereas the other members use
			// SecureBlackboxTlsclientException.
			get {
				try {
					sbx200u retval = obj.dv();
					if(retval != null) {
						return new CertificateList(retval, false, 0);
					}
				return null;
				} catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					// The wrapper's underlying object is handed to obj, and null passes through as
					// null. An underlying object that is not an sbx200u throws
					// InvalidCastException, which the catch block does not convert.
					obj.c(value != null ? (sbx200u) value.GetUnderlyingObject() : null);
				} catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		/// <summary>
		/// The TLS client certificate chain.
		/// </summary>
		[Browsable(false)]
		[Category("TLSClient")]
		[Description("The TLS client certificate chain.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public CertificateList ClientChain {
			get {
				try {
					// This uses the same wrap-on-read pattern as BlockedCertificates, with obj.dy
					// as the source.
					sbx200u retval = obj.dy();
					if(retval != null) {
						return new CertificateList(retval, false, 0);
					}
				return null;
				} catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					// The sbx200u cast selects obj.d, which takes the client chain; the other
					// certificate-list setters call different obj methods with the same argument
					// type.
					obj.d(value != null ? (sbx200u) value.GetUnderlyingObject() : null);
				} catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		/// <summary>
		/// Returns the details of the underlying network connection.
		///  </summary>
		[Browsable(false)]
		[Category("TLSClient")]
		[Description("Returns the details of the underlying network connection.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public ConnectionInfo ConnectionInfo {
			get {
				try {
					// This property is read-only, and each read wraps obj's current object in a
					// new ConnectionInfo.
					sbx200br retval = obj.d3();
					if(retval != null) {
						return new ConnectionInfo(retval);
					}
				return null;
				} catch(sbx200n ex) {
					throw new SecureBlackboxTlsclientException(ex);
				}
			}
		}
		/// <summary>
		/// By the designer's ShouldSerialize naming convention, returning false keeps this property
		/// out of generated code. The same holds for the other ShouldSerialize methods below.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		private bool ShouldSerializeConnectionInfo() {
			return false;
		}
		/// <summary>
		/// Provides access to external signing and DC parameters.
		///  </summary>
		[Browsable(true)]
		[Category("TLSClient")]
		[Description("Provides access to external signing and DC parameters.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public ExternalCrypto ExternalCrypto {
			get {
				try {
					// This property is read-only, and each read wraps obj's current object in a
					// new ExternalCrypto.
					sbx200ab retval = obj.d4();
					if(retval != null) {
						return new ExternalCrypto(retval);
					}
				return null;
				} catch(sbx200n ex) {
					throw new SecureBlackboxTlsclientException(ex);
				}
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}
		/// <summary>
		/// Additional certificates for chain validation.
		/// </summary>
		[Browsable(false)]
		[Category("TLSClient")]
		[Description("Additional certificates for chain validation.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public CertificateList KnownCertificates {
			get {
				try {
					sbx200u retval = obj.du();
					if(retval != null) {
						return new CertificateList(retval, false, 0);
					}
				return null;
				} catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					// This setter calls obj.b, whereas TrustedCertificates calls obj.a and
					// BlockedCertificates calls obj.c, all with an sbx200u argument.
					obj.b(value != null ? (sbx200u) value.GetUnderlyingObject() : null);
				} catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		/// <summary>
		/// Additional CRLs for chain validation.
		/// </summary>
		[Browsable(false)]
		[Category("TLSClient")]
		[Description("Additional CRLs for chain validation.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public CRLList KnownCRLs {
			get {
				try {
					sbx200ac retval = obj.dw();
					if(retval != null) {
						return new CRLList(retval, false, 0);
					}
				return null;
				} catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					// The ternary's static type is sbx200ac even when value is null, so overload
					// resolution still picks the obj.a overload for CRL lists.
					obj.a(value != null ? (sbx200ac) value.GetUnderlyingObject() : null);
				} catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		/// <summary>
		/// Additional OCSP responses for chain validation.
		/// </summary>
		[Browsable(false)]
		[Category("TLSClient")]
		[Description("Additional OCSP responses for chain validation.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public OCSPResponseList KnownOCSPs {
			get {
				try {
					sbx200ad retval = obj.dx();
					if(retval != null) {
						return new OCSPResponseList(retval, false, 0);
					}
				return null;
				} catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					// The sbx200ad type of the ternary selects the obj.a overload for OCSP lists,
					// including when value is null.
					obj.a(value != null ? (sbx200ad) value.GetUnderlyingObject() : null);
				} catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		/// <summary>
		/// The proxy server settings.
		///  </summary>
		[Browsable(true)]
		[Category("TLSClient")]
		[Description("The proxy server settings.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public ProxySettings Proxy {
			get {
				try {
					// This property is read-only, and each read wraps obj's current object in a
					// new ProxySettings.
					sbx200ae retval = obj.d0();
					if(retval != null) {
						return new ProxySettings(retval);
					}
				return null;
				} catch(sbx200n ex) {
					throw new SecureBlackboxTlsclientException(ex);
				}
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return false;
		}
		/// <summary>
		/// The TLS server's certificate chain.
		/// </summary>
		[Browsable(false)]
		[Category("TLSClient")]
		[Description("The TLS server's certificate chain.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		public CertificateList ServerChain {
			get {
				try {
					sbx200u retval = obj.dz();
					if(retval != null) {
						// This is the only list wrapper built with true as its second argument.
						// The property has no setter.
						return new CertificateList(retval, true, 0);
					}
				return null;
				} catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		/// <summary>
		/// Manages network connection settings.
		///  </summary>
		[Browsable(true)]
		[Category("TLSClient")]
		[Description("Manages network connection settings.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public SocketSettings SocketSettings {
			get {
				try {
					// This property is read-only, and each read wraps obj's current object in a
					// new SocketSettings.
					sbx200af retval = obj.d1();
					if(retval != null) {
						return new SocketSettings(retval);
					}
				return null;
				} catch(sbx200n ex) {
					throw new SecureBlackboxTlsclientException(ex);
				}
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}
		/// <summary>
		/// Manages TLS layer settings.
		///  </summary>
		[Browsable(true)]
		[Category("TLSClient")]
		[Description("Manages TLS layer settings.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public TLSSettings TLSSettings {
			get {
				try {
					// This property is read-only, and each read wraps obj's current object in a
					// new TLSSettings.
					sbx200ag retval = obj.d2();
					if(retval != null) {
						return new TLSSettings(retval);
					}
				return null;
				} catch(sbx200n ex) {
					throw new SecureBlackboxTlsclientException(ex);
				}
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
			return false;
		}
		/// <summary>
		/// A list of trusted certificates for chain validation.
		/// </summary>
		[Browsable(false)]
		[Category("TLSClient")]
		[Description("A list of trusted certificates for chain validation.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public CertificateList TrustedCertificates {
			get {
				try {
					sbx200u retval = obj.dt();
					if(retval != null) {
						return new CertificateList(retval, false, 0);
					}
				return null;
				} catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					// The sbx200u type of the ternary selects the obj.a overload for certificate
					// lists when value is null.
					obj.a(value != null ? (sbx200u) value.GetUnderlyingObject() : null);
				} catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		/// <summary>
		/// Indicates whether the connection is active.
		/// </summary>
		[Browsable(false)]
		[Category("TLSClient")]
		[DefaultValue(false)]
		[Description("Indicates whether the connection is active.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public bool Connected {
			get {
				try {
					// The value is read from obj on every access and is not cached.
					return obj.f();
				} catch(sbx200n ex) {
					throw new SecureBlackboxTlsclientException(ex);
				}
			}
		}
		/// <summary>
		/// Indicates the endpoint where the error originates from.
		/// </summary>
		[Browsable(false)]
		[Category("TLSClient")]
		[DefaultValue(TlsclientErrorOrigins.eoLocal)]
		[Description("Indicates the endpoint where the error originates from.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public TlsclientErrorOrigins ErrorOrigin {
			get {
				try {
					// The integer from obj is cast directly, and C# keeps values with no named
					// member unchanged.
					return (TlsclientErrorOrigins) obj.j();
				} catch(sbx200n ex) {
					throw new SecureBlackboxTlsclientException(ex);
				}
			}
			set {
				try {
					// The setter sends the enum's integer value to obj.
					obj.a((int) value);
				} catch(sbx200n ex) {
					throw new SecureBlackboxTlsclientException(ex);
				}
			}
		}
		/// <summary>
		/// The severity of the error that happened.
		/// </summary>
		[Browsable(false)]
		[Category("TLSClient")]
		[DefaultValue(TlsclientErrorSeverities.esWarning)]
		[Description("The severity of the error that happened.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public TlsclientErrorSeverities ErrorSeverity {
			get {
				try {
					// The integer from obj is cast directly, so an unnamed value comes through as
					// a bare number.
					return (TlsclientErrorSeverities) obj.k();
				} catch(sbx200n ex) {
					throw new SecureBlackboxTlsclientException(ex);
				}
			}
			set {
				try {
					obj.b((int) value);
				} catch(sbx200n ex) {
					throw new SecureBlackboxTlsclientException(ex);
				}
			}
		}
		/// <summary>
		/// A memory buffer where the incoming data is collected.
		/// </summary>
		[Browsable(false)]
		[Category("TLSClient")]
		[Description("A memory buffer where the incoming data is collected.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public byte[] OutputBytes {
			get {
				try {
					// The buffer is fetched from obj on each read.
					return obj.h();
				} catch(sbx200n ex) {
					throw new SecureBlackboxTlsclientException(ex);
				}
			}
		}
		/// <summary>
		/// A string where the incoming data is collected.
		/// </summary>
		[Browsable(false)]
		[Category("TLSClient")]
		[DefaultValue("")]
		[Description("A string where the incoming data is collected.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string OutputString {
			get {
				try {
					// The string is fetched from obj on each read.
					return obj.g();
				} catch(sbx200n ex) {
					throw new SecureBlackboxTlsclientException(ex);
				}
			}
		}
		/// <summary>
		/// Sets or retrieves a configuration setting.
		/// </summary>

		public string Config(string configurationString) {
					// This guard starts every public method. The first call with rtk_pass false
					// runs sbx200c.a(859, ...) with whatever rtk holds, which may be null, and
					// sets the flag so that later calls skip the step.
					if (!rtk_pass) {
			sbx200c.a(859, typeof(Tlsclient), rtk);
			rtk_pass = true;
		}
			// The test is an exact, case-sensitive match: "NodeID" is answered by sbx200d.a
			// without consulting obj. Every other string is forwarded to obj.ce.
			if(configurationString == "NodeID") {
				return sbx200d.a();
			}
			try {
				return obj.ce(configurationString);
			} catch(sbx200n ex) {
				throw new SecureBlackboxTlsclientException(ex);
			}
		}
		/// <summary>
		/// Connects to the TLS server.
		/// </summary>

		public void Connect(string address, int port) {
						if (!rtk_pass) {
			sbx200c.a(859, typeof(Tlsclient), rtk);
			rtk_pass = true;
		}
			try {
				// This call runs on the caller's thread, and an sbx200n from it surfaces as
				// SecureBlackboxTlsclientException.
				obj.a(address, port);
			} catch(sbx200n ex) {
				throw new SecureBlackboxTlsclientException(ex);
			}
		}
		/// <summary>
		/// Connects to the TLS server.
		/// </summary>

		public Task ConnectAsync(string address, int port) {
					if (!rtk_pass) {
			sbx200c.a(859, typeof(Tlsclient), rtk);
			rtk_pass = true;
		}
			// check if async method is already running
			if (!String.IsNullOrEmpty(this.asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
			}
			// The name is set before the task starts, so a second call made straight after this
			// one already sees it.
			this.asyncMethodName = "ConnectAsync";
			return Task.Factory.StartNew(() => {
				sbx200n ex = null;
			try {
				obj.a(address, port);
			} catch(sbx200n execp) {
				ex = execp;
			} finally {
				// The guard is cleared in the finally block, on success and on failure alike,
				// before the event fires. This lets a ConnectCompleted handler start the next
				// Async call.
				this.asyncMethodName = "";
				if (this.ConnectCompleted != null) {
					var ecArgs = new TlsclientAsyncCompletedEventArgs();
					// Error details are filled only on failure. A success is signalled by leaving
					// them unset. With a handler subscribed the exception is not rethrown, so the
					// returned Task completes normally either way and callers must inspect the
					// event arguments.
					if (ex != null) {
					ecArgs._ErrorCode = ex.a();
					ecArgs._Description = ex.b();
					}
					this.ConnectCompleted(this, ecArgs);
				} else if (ex != null) {
					// With no ConnectCompleted subscriber, throwing inside the task leaves the
					// returned Task faulted, and the error shows up when the Task is awaited or
					// waited on.
					throw new SecureBlackboxTlsclientException(ex);
				}

			}
});
		}
		/// <summary>
		/// Disconnects from the TLS server.
		/// </summary>

		public void Disconnect() {
						if (!rtk_pass) {
			sbx200c.a(859, typeof(Tlsclient), rtk);
			rtk_pass = true;
		}
			try {
				obj.m();
			} catch(sbx200n ex) {
				throw new SecureBlackboxTlsclientException(ex);
			}
		}
		/// <summary>
		/// Disconnects from the TLS server.
		/// </summary>

		public Task DisconnectAsync() {
					if (!rtk_pass) {
			sbx200c.a(859, typeof(Tlsclient), rtk);
			rtk_pass = true;
		}
			// check if async method is already running
			if (!String.IsNullOrEmpty(this.asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
			}
			this.asyncMethodName = "DisconnectAsync";
			return Task.Factory.StartNew(() => {
				sbx200n ex = null;
			try {
				// This runs inside the Task rather than on the caller's thread.
				obj.m();
			} catch(sbx200n execp) {
				ex = execp;
			} finally {
				this.asyncMethodName = "";
				// Unlike ConnectAsync, there is no branch that throws when nobody is subscribed.
				// Without a DisconnectCompleted handler, a failure leaves no trace and the Task
				// completes normally.
				if (this.DisconnectCompleted != null) {
					var ecArgs = new TlsclientAsyncCompletedEventArgs();
					if (ex != null) {
					ecArgs._ErrorCode = ex.a();
					ecArgs._Description = ex.b();
					}
					this.DisconnectCompleted(this, ecArgs);
				}

			}
});
		}
		/// <summary>
		/// Receives binary data from the server.
		/// </summary>

		public void ReceiveAllData(int size) {
						if (!rtk_pass) {
			sbx200c.a(859, typeof(Tlsclient), rtk);
			rtk_pass = true;
		}
			try {
				// obj.d is called here, while ReceiveData calls obj.c with the same size argument.
				obj.d(size);
			} catch(sbx200n ex) {
				throw new SecureBlackboxTlsclientException(ex);
			}
		}
		/// <summary>
		/// Receives binary data from the server.
		/// </summary>

		public Task ReceiveAllDataAsync(int size) {
					if (!rtk_pass) {
			sbx200c.a(859, typeof(Tlsclient), rtk);
			rtk_pass = true;
		}
			// check if async method is already running
			if (!String.IsNullOrEmpty(this.asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
			}
			this.asyncMethodName = "ReceiveAllDataAsync";
			return Task.Factory.StartNew(() => {
				sbx200n ex = null;
			try {
				obj.d(size);
			} catch(sbx200n execp) {
				ex = execp;
			} finally {
				this.asyncMethodName = "";
				// As in DisconnectAsync, a failure is reported only through the event. The Task
				// completes normally whether or not a handler is subscribed.
				if (this.ReceiveAllDataCompleted != null) {
					var ecArgs = new TlsclientAsyncCompletedEventArgs();
					if (ex != null) {
					ecArgs._ErrorCode = ex.a();
					ecArgs._Description = ex.b();
					}
					this.ReceiveAllDataCompleted(this, ecArgs);
				}

			}
});
		}
		/// <summary>
		/// Receives binary data from the server.
		/// </summary>

		public void ReceiveData(int size) {
						if (!rtk_pass) {
			sbx200c.a(859, typeof(Tlsclient), rtk);
			rtk_pass = true;
		}
			try {
				// ReceiveData has no Async counterpart, so it always blocks the caller until obj.c
				// returns.
				obj.c(size);
			} catch(sbx200n ex) {
				throw new SecureBlackboxTlsclientException(ex);
			}
		}
		/// <summary>
		/// Sends binary data to the server.
		/// </summary>

		public void SendData(byte[] buffer){
						if (!rtk_pass) {
			sbx200c.a(859, typeof(Tlsclient), rtk);
			rtk_pass = true;
		}
			try {
				// The array reference is passed to obj as it is.
				obj.a(buffer);
			} catch(sbx200n ex) {
				throw new SecureBlackboxTlsclientException(ex);
			}
		}
		/// <summary>
		/// Sends binary data to the server.
		/// </summary>

		public Task SendDataAsync(byte[] buffer){
					if (!rtk_pass) {
			sbx200c.a(859, typeof(Tlsclient), rtk);
			rtk_pass = true;
		}
			// check if async method is already running
			if (!String.IsNullOrEmpty(this.asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
			}
			this.asyncMethodName = "SendDataAsync";
			return Task.Factory.StartNew(() => {
				sbx200n ex = null;
			try {
				// The lambda captures the array reference, so changes the caller makes to buffer
				// before the task reaches this line are what gets sent.
				obj.a(buffer);
			} catch(sbx200n execp) {
				ex = execp;
			} finally {
				this.asyncMethodName = "";
				if (this.SendDataCompleted != null) {
					var ecArgs = new TlsclientAsyncCompletedEventArgs();
					if (ex != null) {
					ecArgs._ErrorCode = ex.a();
					ecArgs._Description = ex.b();
					}
					this.SendDataCompleted(this, ecArgs);
				}

			}
});
		}
		/// <summary>
		/// Sends a keep-alive message to the server.
		/// </summary>

		public bool SendKeepAlive(){
						if (!rtk_pass) {
			sbx200c.a(859, typeof(Tlsclient), rtk);
			rtk_pass = true;
		}
			try {
				// obj.n's result is returned unchanged. A failure raises an exception instead of
				// returning false.
				return obj.n();
			} catch(sbx200n ex) {
				throw new SecureBlackboxTlsclientException(ex);
			}
		}
		/// <summary>
		/// Sends binary data from the stream to the server.
		/// </summary>

		public void SendStream(System.IO.Stream stream) {
						if (!rtk_pass) {
			sbx200c.a(859, typeof(Tlsclient), rtk);
			rtk_pass = true;
		}
			try {
				// The stream is handed to obj on the caller's thread.
				obj.a(stream);
			} catch(sbx200n ex) {
				throw new SecureBlackboxTlsclientException(ex);
			}
		}
		/// <summary>
		/// Sends binary data from the stream to the server.
		/// </summary>

		public Task SendStreamAsync(System.IO.Stream stream) {
					if (!rtk_pass) {
			sbx200c.a(859, typeof(Tlsclient), rtk);
			rtk_pass = true;
		}
			// check if async method is already running
			if (!String.IsNullOrEmpty(this.asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
			}
			this.asyncMethodName = "SendStreamAsync";
			return Task.Factory.StartNew(() => {
				sbx200n ex = null;
			try {
				// The stream is read inside the task, so the caller must keep it open until the
				// Task finishes or SendStreamCompleted fires.
				obj.a(stream);
			} catch(sbx200n execp) {
				ex = execp;
			} finally {
				this.asyncMethodName = "";
				if (this.SendStreamCompleted != null) {
					var ecArgs = new TlsclientAsyncCompletedEventArgs();
					if (ex != null) {
					ecArgs._ErrorCode = ex.a();
					ecArgs._Description = ex.b();
					}
					this.SendStreamCompleted(this, ecArgs);
				}

			}
});
		}
		/// <summary>
		/// Sends a string to the server.
		/// </summary>

		public void SendText(string text) {
						if (!rtk_pass) {
			sbx200c.a(859, typeof(Tlsclient), rtk);
			rtk_pass = true;
		}
			try {
				// The text is passed to obj as a .NET string.
				obj.a(text);
			} catch(sbx200n ex) {
				throw new SecureBlackboxTlsclientException(ex);
			}
		}
		/// <summary>
		/// Sends a string to the server.
		/// </summary>

		public Task SendTextAsync(string text) {
					if (!rtk_pass) {
			sbx200c.a(859, typeof(Tlsclient), rtk);
			rtk_pass = true;
		}
			// check if async method is already running
			if (!String.IsNullOrEmpty(this.asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
			}
			this.asyncMethodName = "SendTextAsync";
			return Task.Factory.StartNew(() => {
				sbx200n ex = null;
			try {
				obj.a(text);
			} catch(sbx200n execp) {
				ex = execp;
			} finally {
				this.asyncMethodName = "";
				// As in the other send methods, an error reaches the caller only through
				// SendTextCompleted's arguments.
				if (this.SendTextCompleted != null) {
					var ecArgs = new TlsclientAsyncCompletedEventArgs();
					if (ex != null) {
					ecArgs._ErrorCode = ex.a();
					ecArgs._Description = ex.b();
					}
					this.SendTextCompleted(this, ecArgs);
				}

			}
});
		}

		private static object httpCtx = null;
		private static object GetHttpContextBase() {
			return null;
		}

		private static object GetHttpContext() {
			try {
				return Tlsclient.httpCtx ?? Tlsclient.GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Both accessors go straight to obj, and this class keeps no copy of the value. The
			// constructor's syncObj is what sbx200gt receives initially.
			get { return obj.ft(); }
			set { obj.h(value); }
		}
		/// <summary>
		/// All six Completed delegates share TlsclientAsyncCompletedEventArgs, whose error fields
		/// are set only on failure.
		/// </summary>
		public delegate void OnConnectCompletedHandler(object sender, TlsclientAsyncCompletedEventArgs e);
		public delegate void OnCertificateValidateHandler(object sender, TlsclientCertificateValidateEventArgs e);
		public delegate void OnDisconnectCompletedHandler(object sender, TlsclientAsyncCompletedEventArgs e);
		public delegate void OnErrorHandler(object sender, TlsclientErrorEventArgs e);
		public delegate void OnExternalSignHandler(object sender, TlsclientExternalSignEventArgs e);
		public delegate void OnNotificationHandler(object sender, TlsclientNotificationEventArgs e);
		public delegate void OnReceiveAllDataCompletedHandler(object sender, TlsclientAsyncCompletedEventArgs e);
		public delegate void OnSendDataCompletedHandler(object sender, TlsclientAsyncCompletedEventArgs e);
		public delegate void OnSendStreamCompletedHandler(object sender, TlsclientAsyncCompletedEventArgs e);
		public delegate void OnSendTextCompletedHandler(object sender, TlsclientAsyncCompletedEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, TlsclientSupercoreInterceptEventArgs e);
		/// <summary>
		/// This is the engine instance that every property, method and Fire method works through.
		/// It is created in the constructor and released by MyDispose.
		/// </summary>
		private sbx200gt obj;
		private object syncObj;
		private System.ComponentModel.License lob;

		/// <summary>
		/// lob is released first and cleared, and then obj is disposed.
		/// </summary>
		private void MyDispose() {
			if(lob != null) {
				lob.Dispose();
				lob = null;
			}
			if(obj != null) {
				obj.Dispose();
			}
		}
			/// <summary>
			/// Only the disposing path releases anything; a call with false does nothing in this
			/// class.
			/// </summary>
			protected virtual void Dispose(bool disposing) {
			if (disposing) {
				MyDispose();
			}
		}
		/// <summary>
		/// This follows the standard dispose pattern: it releases resources through Dispose(true)
		/// and then tells the garbage collector to skip finalization.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	/// <summary>
	/// ComVisible(false) keeps this type out of COM type export. Its empty body means that all of
	/// its behavior comes from sbx200a.
	/// </summary>
	[ComVisible(false)]
	public class AboutTlsclientTypeEditor : sbx200a { }
}
