/*
 * Wraps a single signing engine object behind a component that exposes its settings as properties
 * and its operations as methods. The constructor creates the engine with a private lock object,
 * writes default settings, and may run the license step. Each property get or set forwards to one
 * engine member and turns a CoreException into a public exception type. The engine receives this
 * instance at construction, and the public Fire* methods turn engine notifications into the public
 * events. Before Config and each operation call the engine, a one-time license step runs if it has
 * not run yet. Each Task-based Async method runs its operation on a task and raises a completion
 * event, and only one such call may be in progress at a time.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace nsoftware.SecureBlackbox
{
	using ITLSCoreHost = nsoftware.SecureBlackbox.sbx200c6;
	using ISignerCoreHost = nsoftware.SecureBlackbox.sbx200p;
	using SignerEngine = global::secureblackbox.sbx200c7;
	using ComponentCore = sbx200t;
	using CoreException = nsoftware.SecureBlackbox.sbx200n;
	using CoreUtils = nsoftware.SecureBlackbox.sbx200f;
	using LicenseConfig = nsoftware.SecureBlackbox.sbx200c;
	using AppEnvironment = sbx200r;
	using ExternalCryptoCore = sbx200ab;
	using ProxyCore = sbx200ae;
	using AttributeListCore = sbx200az;
	using CertificateCore = sbx200w;
	using CertificateListCore = sbx200u;
	using SocketSettingsCore = sbx200af;
	using TLSSettingsCore = sbx200ag;
	using AboutTypeEditorBase = nsoftware.SecureBlackbox.sbx200a;
    using System.Threading.Tasks;
    using System.Runtime.CompilerServices;

	/// <summary>
	/// The engine is built with this instance as its host. The Fire* methods below are the public
	/// entry points that raise this component's events.
	/// </summary>
	public class Messagesigner : IDisposable, ITLSCoreHost, ISignerCoreHost
	{

		/// <summary>
		/// Calls the virtual Dispose(true) so that a subclass overriding Dispose(bool) takes part,
		/// then tells the GC not to finalize this object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		#region "Constants"

		#endregion
		#region "Fields"
		
		/// <summary>
		/// Every property and operation forwards to this engine. It is created once in the full
		/// constructor and is never replaced in this class.
		/// </summary>
		private SignerEngine obj;
		/// <summary>
		/// Lock object handed to the engine at construction. SyncRoot reads and writes through the
		/// engine, not through this field.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Static, so its value is shared by all instances. GetHttpContext prefers it whenever it
		/// is non-null.
		/// </summary>
		private static object httpCtx = null;
		/// <summary>
		/// Runtime license key. It is null until it is passed to the constructor, set through
		/// RuntimeLicense, or fetched lazily by the RuntimeLicense getter. Setting RuntimeLicense
		/// to "-" resets it to null.
		/// </summary>
		private string rtk = null;
		/// <summary>
		/// Becomes true once the license step has run, or when the constructor skips that step.
		/// Config and every operation check it first, so LicenseConfig.a(277, ...) runs at most
		/// once after construction.
		/// </summary>
		private bool rtk_pass = false;
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Released and set to null in MyDispose, so a second disposal skips it.
		/// </summary>
		private License lob = null;
		/// <summary>
		/// Name of the Task-based Async method in flight, or empty when none is running. It is set
		/// before the task starts and cleared in the task's finally block. While it is set, a
		/// second Async call throws InvalidOperationException.
		/// </summary>
		private string asyncMethodName = "";

		#endregion

		static object GetHttpContextBase()
		{
			return null; 
		}

		/// <summary>
		/// Returns httpCtx when set, otherwise the result of GetHttpContextBase. Any exception is
		/// caught and yields null.
		/// </summary>
		static object GetHttpContext()
		{
			try { return httpCtx != null ? httpCtx : GetHttpContextBase(); }
			catch (Exception) {
				return null; 
			}
		}

		#region "Initialization"
		/// <summary>
		/// The shorter constructors all chain to the full constructor, passing null for the
		/// container, the key, or both.
		/// </summary>
		public Messagesigner () : this ((IContainer)null, null)
		{ }

		public Messagesigner (string rtk) : this ((IContainer)null, rtk)
		{ }

		public Messagesigner (IContainer container) : this (container, null)
		{ }

		/// <summary>
		/// Order of steps: register with the container if one is given, call CoreUtils.a(), create
		/// the engine and write defaults, then handle licensing. If AppEnvironment.d() is true,
		/// rtk_pass is set and any key passed in is ignored. If a key is given, it is stored and
		/// applied at once. Otherwise rtk_pass stays false, so the first Config or operation call
		/// does the license step.
		/// </summary>
		public Messagesigner(IContainer container, string rtk)
		{
			if (container != null)
				container.Add(this as IComponent);

			CoreUtils.a();
			
			try {
				// The lock object must exist before the engine is created, because the engine
				// receives it in its constructor.
				syncObj = new object();
				obj = new SignerEngine (this, syncObj);
				// Several of these defaults mirror DefaultValue attributes on the matching
				// properties (SHA256 and the empty strings). The designer omits a property whose
				// value equals its DefaultValue, so the two must be kept in step.
				obj.k(""); // ClaimedSigningTime
				obj.j("SHA256"); // HashAlgorithm
				obj.h(""); // InputFile
				obj.i(""); // OutputFile
				obj.a(2); // SignatureType
				obj.l(""); // TimestampServer
			} catch(CoreException e) {}

			if (AppEnvironment.d() == true) {
				rtk_pass = true;
				return;
			}

			// Unlike the lazy path in the RuntimeLicense getter, a key given here is applied
			// immediately and marks the license step as done.
			if (rtk != null) {
				this.rtk = rtk;
				LicenseConfig.a(277, typeof(Messagesigner), rtk);
				rtk_pass = true;
				CoreUtils.a(rtk);
				return;
			}
		}
		#endregion

		#region "Destructors/Finalizers"
		/// <summary>
		/// Disposes lob, then the engine. lob is set to null but obj is not, so calling Dispose
		/// twice reaches obj.Dispose twice.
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

		/// <summary>
		/// Only the disposing == true path releases anything. A false argument does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				MyDispose();
		}
		#endregion

		#region "IComponent implementation"

		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("MessageSigner")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
			// Returns the cached key if it is non-empty. Otherwise it fetches one through
			// LicenseConfig.a(277, typeof(Messagesigner), ref sbRes) and caches it. An exception
			// during the fetch is swallowed and rtk is left unchanged. The getter never returns
			// null, only the key or "".
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				
				try {
					int sbRes = 0;
					rtk = LicenseConfig.a(277, typeof(Messagesigner), ref sbRes);
				}
				catch (Exception) {}
				
				// A key obtained here is applied through CoreUtils.a, as the setter does with a
				// new key.
				if (rtk != null && rtk.Length > 0) CoreUtils.a(rtk);
				
				return (rtk != null ? rtk : "");
			}
			// "-" clears the key and applies "". A null or empty value is ignored and the current
			// key stays: setting "" after "ABC" still leaves "ABC". Any other value replaces the
			// key. The setter never changes rtk_pass.
			set 
			{
				if(value == "-")
				{
					rtk = null;
					CoreUtils.a("");
				}
				else if ((value != null) && (value.Length > 0))
				{
					rtk = value;
					CoreUtils.a(rtk);
				}
			}
		}
		#endregion

		#region "Event declarations"
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		public delegate void OnSupercoreInterceptHandler(object sender, MessagesignerSupercoreInterceptEventArgs e);

		[Description("Information about errors during PKCS#7 message signing.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, MessagesignerErrorEventArgs e);

		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
		public delegate void OnExternalSignHandler(object sender, MessagesignerExternalSignEventArgs e);

		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		public delegate void OnNotificationHandler(object sender, MessagesignerNotificationEventArgs e);

		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;
		public delegate void OnTLSCertValidateHandler(object sender, MessagesignerTLSCertValidateEventArgs e);

		/// <summary>
		/// The three completion events are raised inside the task started by the matching Async
		/// method. Handlers should not assume they run on the caller's thread.
		/// </summary>
		public event OnCountersignCompletedHandler CountersignCompleted;
		public delegate void OnCountersignCompletedHandler(object sender, MessagesignerAsyncCompletedEventArgs e);
		public event OnSignCompletedHandler SignCompleted;
		public delegate void OnSignCompletedHandler(object sender, MessagesignerAsyncCompletedEventArgs e);
		public event OnTimestampCompletedHandler TimestampCompleted;
		public delegate void OnTimestampCompletedHandler(object sender, MessagesignerAsyncCompletedEventArgs e);
		#endregion

		#region "Component Properties"
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot { 
			// Get and set reach different engine members: ft() on the engine type for reading, and
			// h() through its ComponentCore view for writing.
			get {
				return obj.ft();
			}
			set {
				((ComponentCore)obj).h(value);
			}
		}
		#endregion

		#region "Helper functions"
		#endregion

		#region "Internal Event Methods"
		/// <summary>
		/// Common pattern of the Fire* methods: nothing happens without a subscriber, and the args
		/// take the engine's charset. An exception from the handler is wrapped in a CoreException
		/// with code -1. It is reported through OnError if anyone subscribes, then handed to the
		/// engine through ComponentCore.a. It is not rethrown here.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj)
		{
			if (OnSupercoreIntercept != null) {

				MessagesignerSupercoreInterceptEventArgs e = new MessagesignerSupercoreInterceptEventArgs();
				e.Charset = obj.ar();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				
				try {
					OnSupercoreIntercept(this, e);
				} catch (Exception ex) {
					CoreException sbex = new CoreException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError != null) {
						MessagesignerErrorEventArgs ea = new MessagesignerErrorEventArgs();
						ea._ErrorCode = sbex.a();
						ea._Description = sbex.b();
						OnError(this, ea);
					}
					((ComponentCore)obj).a(sbex);
				}
			}
		}

		/// <summary>
		/// A failing Error handler is not reported back through OnError, which would re-enter the
		/// handler that just threw. The wrapped exception goes only to the engine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (OnError != null) {

				MessagesignerErrorEventArgs e = new MessagesignerErrorEventArgs();
				e.Charset = obj.ar();
				e._ErrorCode = errorCode;
				e._Description = description;
				
				try {
					OnError(this, e);
				} catch (Exception ex) {
					CoreException sbex = new CoreException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					((ComponentCore)obj).a(sbex);
				}
			}
		}

		/// <summary>
		/// signedData is a one-element array used as an in/out slot and must have an element at
		/// index 0. The handler may change e._SignedData, and that value is copied back after the
		/// handler returns.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			if (OnExternalSign != null) {

				MessagesignerExternalSignEventArgs e = new MessagesignerExternalSignEventArgs();
				e.Charset = obj.ar();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];
				
				try {
					OnExternalSign(this, e);
				} catch (Exception ex) {
					CoreException sbex = new CoreException(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
					if (OnError != null) {
						MessagesignerErrorEventArgs ea = new MessagesignerErrorEventArgs();
						ea._ErrorCode = sbex.a();
						ea._Description = sbex.b();
						OnError(this, ea);
					}
					((ComponentCore)obj).a(sbex);
				}
				// This copy-back also runs after the handler threw, so the slot gets whatever
				// value the handler had set before failing.
				signedData[0] = e._SignedData;
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam)
		{
			if (OnNotification != null) {

				MessagesignerNotificationEventArgs e = new MessagesignerNotificationEventArgs();
				e.Charset = obj.ar();
				e._EventID = eventID;
				e._EventParam = eventParam;
				
				try {
					OnNotification(this, e);
				} catch (Exception ex) {
					CoreException sbex = new CoreException(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null) {
						MessagesignerErrorEventArgs ea = new MessagesignerErrorEventArgs();
						ea._ErrorCode = sbex.a();
						ea._Description = sbex.b();
						OnError(this, ea);
					}
					((ComponentCore)obj).a(sbex);
				}
			}
		}

		/// <summary>
		/// accept[0] is both input and output. The handler sees the incoming value through
		/// e._Accept and may change it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept)
		{
			if (OnTLSCertValidate != null) {

				MessagesignerTLSCertValidateEventArgs e = new MessagesignerTLSCertValidateEventArgs();
				e.Charset = obj.ar();
				e._ServerHostname = serverHostname;
				e._ServerIP = serverIP;
				e._Accept = accept[0];
				
				try {
					OnTLSCertValidate(this, e);
				} catch (Exception ex) {
					CoreException sbex = new CoreException(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
					if (OnError != null) {
						MessagesignerErrorEventArgs ea = new MessagesignerErrorEventArgs();
						ea._ErrorCode = sbex.a();
						ea._Description = sbex.b();
						OnError(this, ea);
					}
					((ComponentCore)obj).a(sbex);
				}
				// The decision is written back even when the handler threw.
				accept[0] = e._Accept;
			}
		}
		#endregion

		#region "Component Public Methods"
		/// <summary>
		/// Runs the license step first. The string "NodeID" is answered by NodeInfo.a() without
		/// touching the engine. Every other string goes to the engine, and a CoreException is
		/// rethrown as SecureBlackboxMessagesignerException.
		/// </summary>
		public string Config(string configurationString)
		{
			if (rtk_pass == false) {
				LicenseConfig.a(277, typeof(Messagesigner), rtk);
				rtk_pass = true;
			}

			if (configurationString == "NodeID") return NodeInfo.a();

			try {
				return obj.ce(configurationString);
			}
			catch(CoreException e) {
				throw new SecureBlackboxMessagesignerException(e);
			}
		}
		#endregion

		#region "Nested Classes"
		#endregion

		#region "Component Attributes/Properties"

		/// <summary>Provides access to external signing and DC parameters.</summary>
		[Browsable(true)]
		[Category("MessageSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Provides access to external signing and DC parameters.")]
		[ReadOnly(true)]
		public ExternalCrypto ExternalCrypto
		{
			// A new ExternalCrypto wrapper is created on every read, so two reads return different
			// wrapper objects. The result is null when the engine returns null.
			get {
				try {
					ExternalCryptoCore retVal = (ExternalCryptoCore )((SignerEngine)obj ).p();
					return (retVal == null) ? null : new ExternalCrypto (retVal);
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
		}

		/// <summary>
		/// Returning false keeps the designer from writing this property into generated code. The
		/// same holds for Proxy, SocketSettings and TLSSettings.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeExternalCrypto()
		{
			return false;
		}

		/// <summary>The proxy server settings.</summary>
		[Browsable(true)]
		[Category("MessageSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The proxy server settings.")]
		[ReadOnly(true)]
		public ProxySettings Proxy
		{
			get {
				try {
					ProxyCore retVal = (ProxyCore )((SignerEngine)obj ).r();
					return (retVal == null) ? null : new ProxySettings (retVal);
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeProxy()
		{
			return false;
		}

		/// <summary>Custom signature attributes to be covered by the electronic signature.</summary>
		[Browsable(false)]
		[Category("MessageSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Custom signature attributes to be covered by the electronic signature.")]
		public SignatureAttributeList SignedAttributes
		{
			get {
				 try {
					// The attribute and certificate-list properties rethrow engine errors as
					// SecureBlackboxException, not SecureBlackboxMessagesignerException. Callers
					// catching only the latter will not see these.
					AttributeListCore retVal = (AttributeListCore)((SignerEngine)obj ).at();
					return (retVal == null) ? null : new SignatureAttributeList(retVal, false, 0);
				}
				catch(CoreException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>The certificate to be used for signing.</summary>
		[Browsable(false)]
		[Category("MessageSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The certificate to be used for signing.")]
		public Certificate SigningCertificate
		{
			get {
				try {
					CertificateCore retVal = (CertificateCore )((SignerEngine)obj ).ai();
					return (retVal == null) ? null : new Certificate (retVal);
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
			// A null value is passed through as null. Otherwise the certificate's Unwrap() object
			// is handed to the engine.
			set {
				try {
					((SignerEngine)obj ).a((value == null) ? null : (CertificateCore)value.Unwrap());
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
		}

		/// <summary>
		/// The designer serializes this property only while a certificate is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSigningCertificate()
		{
			return SigningCertificate != null;
		}

		/// <summary>The signing certificate chain.</summary>
		[Browsable(false)]
		[Category("MessageSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The signing certificate chain.")]
		public CertificateList SigningChain
		{
			get {
				 try {
					CertificateListCore retVal = (CertificateListCore)((SignerEngine)obj ).aj();
					return (retVal == null) ? null : new CertificateList(retVal, false, 0);
				}
				catch(CoreException e) {
					throw new SecureBlackboxException(e);
				}
			}
			// The setter passes value.GetUnderlyingObject(), or null when value is null, to the
			// engine's b overload.
			set {
				try {
					((SignerEngine)obj ).b((value == null) ? null : (CertificateListCore)value.GetUnderlyingObject());
				}
				catch(CoreException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>Manages network connection settings.</summary>
		[Browsable(true)]
		[Category("MessageSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Manages network connection settings.")]
		[ReadOnly(true)]
		public SocketSettings SocketSettings
		{
			get {
				try {
					SocketSettingsCore retVal = (SocketSettingsCore )((SignerEngine)obj ).s();
					return (retVal == null) ? null : new SocketSettings (retVal);
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSocketSettings()
		{
			return false;
		}

		/// <summary>The TLS client certificate chain.</summary>
		[Browsable(false)]
		[Category("MessageSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The TLS client certificate chain.")]
		public CertificateList TLSClientChain
		{
			get {
				 try {
					CertificateListCore retVal = (CertificateListCore)((SignerEngine)obj ).u();
					return (retVal == null) ? null : new CertificateList(retVal, false, 0);
				}
				catch(CoreException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				// This goes to the engine's a overload taking a CertificateListCore, while
				// SigningChain uses b. Keep the two from being swapped.
				try {
					((SignerEngine)obj ).a((value == null) ? null : (CertificateListCore)value.GetUnderlyingObject());
				}
				catch(CoreException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>The TLS server's certificate chain.</summary>
		[Browsable(false)]
		[Category("MessageSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The TLS server's certificate chain.")]
		public CertificateList TLSServerChain
		{
			get {
				 try {
					CertificateListCore retVal = (CertificateListCore)((SignerEngine)obj ).v();
					// Read-only. Unlike the other list wrappers, this one is built with true as
					// its second argument.
					return (retVal == null) ? null : new CertificateList(retVal, true, 0);
				}
				catch(CoreException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>Manages TLS layer settings.</summary>
		[Browsable(true)]
		[Category("MessageSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Manages TLS layer settings.")]
		[ReadOnly(true)]
		public TLSSettings TLSSettings
		{
			get {
				try {
					TLSSettingsCore retVal = (TLSSettingsCore )((SignerEngine)obj ).t();
					return (retVal == null) ? null : new TLSSettings (retVal);
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeTLSSettings()
		{
			return false;
		}

		/// <summary>Custom unsigned attributes to be included in the electronic signature.</summary>
		[Browsable(false)]
		[Category("MessageSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Custom unsigned attributes to be included in the electronic signature.")]
		public SignatureAttributeList UnsignedAttributes
		{
			get {
				 try {
					AttributeListCore retVal = (AttributeListCore)((SignerEngine)obj ).au();
					return (retVal == null) ? null : new SignatureAttributeList(retVal, false, 0);
				}
				catch(CoreException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>The signing time from the signer's computer.</summary>
		[Browsable(true)]
		[Category("MessageSigner")]
		[DefaultValue("")]
		[Description("The signing time from the signer's computer.")]
		public string ClaimedSigningTime
		{
			get {
				try {
					return ((SignerEngine)obj ).ao();
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
			set {
				try {
					((SignerEngine)obj ).k(value);
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
		}

		/// <summary>Specifies the hash algorithm to be used.</summary>
		/// <remarks>
		/// The default is <b>SHA256</b>.
		/// </remarks>
		[Browsable(true)]
		[Category("MessageSigner")]
		[DefaultValue("SHA256")]
		[Description("Specifies the hash algorithm to be used.")]
		public string HashAlgorithm
		{
			get {
				try {
					return ((SignerEngine)obj ).am();
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
			set {
				try {
					((SignerEngine)obj ).j(value);
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
		}

		/// <summary>Use this property to pass the input to component in the byte array form.</summary>
		[Browsable(false)]
		[Category("MessageSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Use this property to pass the input to component in the byte array form.")]
		public byte[] InputBytes
		{
			get {
				try {
					return ((SignerEngine)obj ).ag();
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
			// The setter stores a clone, so later changes to the caller's array do not reach the
			// engine. The getter returns whatever the engine gives, without copying.
			set {
				try {
					((SignerEngine)obj ).a((value == null) ? null : (byte[])value.Clone());
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
		}

		/// <summary>A path to the source file.</summary>
		[Browsable(true)]
		[Category("MessageSigner")]
		[DefaultValue("")]
		[Description("A path to the source file.")]
		public string InputFile
		{
			get {
				try {
					return ((SignerEngine)obj ).ac();
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
			set {
				try {
					((SignerEngine)obj ).h(value);
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
		}

		/// <summary>A stream containing the data to be signed.</summary>
		[Browsable(false)]
		[Category("MessageSigner")]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("A stream containing the data to be signed.")]
		public System.IO.Stream InputStream
		{
			get {
				try {
					return ((SignerEngine)obj ).ae();
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
			// The stream object is passed through as given, not copied.
			set {
				try {
					((SignerEngine)obj ).a(value);
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
		}

		/// <summary>Use this property to read the output the component object has produced.</summary>
		[Browsable(false)]
		[Category("MessageSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Use this property to read the output the component object has produced.")]
		[ReadOnly(true)]
		public byte[] OutputBytes
		{
			get {
				try {
					return ((SignerEngine)obj ).ah();
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
		}

		/// <summary>A path to the output file.</summary>
		[Browsable(true)]
		[Category("MessageSigner")]
		[DefaultValue("")]
		[Description("A path to the output file.")]
		public string OutputFile
		{
			get {
				try {
					return ((SignerEngine)obj ).ad();
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
			set {
				try {
					((SignerEngine)obj ).i(value);
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
		}

		/// <summary>A stream where the signed data should be written.</summary>
		[Browsable(false)]
		[Category("MessageSigner")]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("A stream where the signed data should be written.")]
		public System.IO.Stream OutputStream
		{
			get {
				try {
					return ((SignerEngine)obj ).af();
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
			set {
				try {
					((SignerEngine)obj ).b(value);
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
		}

		/// <summary>Specifies the kind of signature to create.</summary>
		/// <remarks>
		/// The default type is <b>stPKCS7Detached</b>.
		/// </remarks>
		[Browsable(true)]
		[Category("MessageSigner")]
		[DefaultValue(MessagesignerSignatureTypes.stPKCS7Detached)]
		[Description("Specifies the kind of signature to create.")]
		public MessagesignerSignatureTypes SignatureType
		{
			get {
				try {
					// The engine's int is cast straight to the enum. A number that matches no
					// named member comes through as that raw value, not as an error.
					return (MessagesignerSignatureTypes)((SignerEngine)obj ).al();
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
			set {
				try {
					((SignerEngine)obj ).a((int) value);
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
		}

		/// <summary>The address of the timestamping server.</summary>
		[Browsable(true)]
		[Category("MessageSigner")]
		[DefaultValue("")]
		[Description("The address of the timestamping server.")]
		public string TimestampServer
		{
			get {
				try {
					return ((SignerEngine)obj ).@as();
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
			set {
				try {
					((SignerEngine)obj ).l(value);
				}
				catch(CoreException e) {
					throw new SecureBlackboxMessagesignerException(e);
				}
			}
		}

		#endregion


		/// <summary>
		/// Same pattern as the other synchronous operations: one-time license step, a single engine
		/// call, and CoreException rethrown as SecureBlackboxMessagesignerException.
		/// </summary>
		public void Countersign()
		{
			if (rtk_pass == false) {
				LicenseConfig.a(277, typeof(Messagesigner), rtk);
				rtk_pass = true;
			}
				
			try {
				obj.ay();
			}
			catch(CoreException e) {
				throw new SecureBlackboxMessagesignerException(e);
			}
		}

		/// <summary>
		/// A CoreException does not fault the returned task. It is captured and reported through
		/// CountersignCompleted. On success ErrorCode stays 0 and Description stays null. Other
		/// exception types are not caught, so they fault the task after the finally block has run.
		/// </summary>
		public System.Threading.Tasks.Task CountersignAsync()
		{
			if (rtk_pass == false) {
				LicenseConfig.a(277, typeof(Messagesigner), rtk);
				rtk_pass = true;
			}
			// The guard only looks at asyncMethodName, which SignAsync and TimestampAsync share. A
			// pending SignAsync therefore also blocks CountersignAsync.
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "CountersignAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				CoreException asyncError = null;
				try {
					obj.ay();
				}
				catch(CoreException e) {
					asyncError = e;
				}
				finally {
					// Cleared before the completion event is raised, so a handler can start
					// another Async call without getting InvalidOperationException.
					asyncMethodName = "";
					if (CountersignCompleted != null) {
						MessagesignerAsyncCompletedEventArgs e = new MessagesignerAsyncCompletedEventArgs();
						if (asyncError != null) {
							e._ErrorCode = asyncError.a();
							e._Description = asyncError.b();
						}
						CountersignCompleted(this, e);
					}
				}
			});

		}

		/// <summary>
		/// Passes asyncReply to the engine and returns its result. CoreException is rethrown as
		/// SecureBlackboxMessagesignerException.
		/// </summary>
		public string ExtractAsyncData(string asyncReply)
		{
			if (rtk_pass == false) {
				LicenseConfig.a(277, typeof(Messagesigner), rtk);
				rtk_pass = true;
			}

			try {
				return obj.n(asyncReply);
			}
			catch(CoreException e) {
				throw new SecureBlackboxMessagesignerException(e);
			}
		}

		public void Sign()
		{
			if (rtk_pass == false) {
				LicenseConfig.a(277, typeof(Messagesigner), rtk);
				rtk_pass = true;
			}
				
			try {
				obj.av();
			}
			catch(CoreException e) {
				throw new SecureBlackboxMessagesignerException(e);
			}
		}

		public System.Threading.Tasks.Task SignAsync()
		{
			if (rtk_pass == false) {
				LicenseConfig.a(277, typeof(Messagesigner), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "SignAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				CoreException asyncError = null;
				try {
					obj.av();
				}
				catch(CoreException e) {
					asyncError = e;
				}
				finally {
					asyncMethodName = "";
					if (SignCompleted != null) {
						MessagesignerAsyncCompletedEventArgs e = new MessagesignerAsyncCompletedEventArgs();
						if (asyncError != null) {
							e._ErrorCode = asyncError.a();
							e._Description = asyncError.b();
						}
						SignCompleted(this, e);
					}
				}
			});

		}

		/// <summary>
		/// SignAsyncBegin and SignAsyncEnd are ordinary synchronous calls and never touch
		/// asyncMethodName. They are neither blocked by the Task-based Async methods nor block
		/// them.
		/// </summary>
		public string SignAsyncBegin()
		{
			if (rtk_pass == false) {
				LicenseConfig.a(277, typeof(Messagesigner), rtk);
				rtk_pass = true;
			}

			try {
				return obj.aw();
			}
			catch(CoreException e) {
				throw new SecureBlackboxMessagesignerException(e);
			}
		}

		/// <summary>
		/// Hands asyncReply to the engine's m method and returns nothing. Engine errors surface as
		/// SecureBlackboxMessagesignerException.
		/// </summary>
		public void SignAsyncEnd(string asyncReply)
		{
			if (rtk_pass == false) {
				LicenseConfig.a(277, typeof(Messagesigner), rtk);
				rtk_pass = true;
			}
				
			try {
				obj.m(asyncReply);
			}
			catch(CoreException e) {
				throw new SecureBlackboxMessagesignerException(e);
			}
		}

		public void Timestamp()
		{
			if (rtk_pass == false) {
				LicenseConfig.a(277, typeof(Messagesigner), rtk);
				rtk_pass = true;
			}
				
			try {
				obj.ax();
			}
			catch(CoreException e) {
				throw new SecureBlackboxMessagesignerException(e);
			}
		}

		/// <summary>
		/// Follows the same single-call guard and completion-event pattern as CountersignAsync,
		/// with the engine's ax() as the operation.
		/// </summary>
		public System.Threading.Tasks.Task TimestampAsync()
		{
			if (rtk_pass == false) {
				LicenseConfig.a(277, typeof(Messagesigner), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "TimestampAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				CoreException asyncError = null;
				try {
					obj.ax();
				}
				catch(CoreException e) {
					asyncError = e;
				}
				finally {
					asyncMethodName = "";
					if (TimestampCompleted != null) {
						MessagesignerAsyncCompletedEventArgs e = new MessagesignerAsyncCompletedEventArgs();
						if (asyncError != null) {
							e._ErrorCode = asyncError.a();
							e._Description = asyncError.b();
						}
						TimestampCompleted(this, e);
					}
				}
			});

		}
	}

	/// <summary>
	/// Design-time editor type that adds nothing to its base. ComVisible(false) hides it from COM.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutMessagesignerTypeEditor: AboutTypeEditorBase
	{
		public AboutMessagesignerTypeEditor(): base() { }
	}
}
