/*
 * Wraps one engine object, obj, as a .NET component for KMIP work. Each property forwards to a
 * getter or setter on obj and rethrows its sbx200n exceptions as SecureBlackbox exceptions. Each
 * operation has a blocking form and a Task form that runs the same obj call inside
 * Task.Factory.StartNew. The public Fire methods turn callback arguments into event-args objects,
 * raise the matching event, and send any handler exception to OnError and then back into obj. The
 * rtk and rtk_pass fields gate the operations: the constructor or the first operation runs a
 * license check once, and the flag skips it afterwards; the Task forms share asyncMethodName, so a
 * second one is refused until the first clears it.
 */
using System.Threading.Tasks;
using nsoftware.SecureBlackbox;
using System;
using System.ComponentModel;
using System.IO;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Each instance owns one engine object, created in the constructor with a reference to this
	/// instance and to syncObj, and releases it through Dispose.
	/// </summary>
	public class Kmipclient : IDisposable, sbx200ck, sbx200p {
	/// <summary>
	/// Every property getter, setter and operation calls into this engine. If its creation throws
	/// sbx200n, the constructor swallows the exception and the field stays null.
	/// </summary>
	private sbx200cl obj = null;
	/// <summary>
	/// Created before obj and handed to its constructor; SyncRoot reads and writes through obj
	/// rather than through this field.
	/// </summary>
	private object syncObj;
	private static readonly object licenseManagerLock = new object();
	/// <summary>
	/// Always returns null.
	/// </summary>
	private static object GetHttpContextBase() {
		return null;
	}

	/// <summary>
	/// Yields httpCtx when it is set and otherwise GetHttpContextBase; an exception during the
	/// lookup also gives null.
	/// </summary>
	private static object GetHttpContext() {
		try {
			return httpCtx ?? GetHttpContextBase();
		} catch {
			return null;
		}
	}
	/// <summary>
	/// Static, so it is shared by every instance; it starts as null.
	/// </summary>
	private static object httpCtx = null;
	/// <summary>
	/// Runtime license key. It stays null until the constructor, the RuntimeLicense setter, or a
	/// lookup in the RuntimeLicense getter supplies one, and setting RuntimeLicense to "-" clears
	/// it back to null.
	/// </summary>
	private string rtk;
	/// <summary>
	/// Becomes true once the license check has run or has been found unnecessary. Every operation
	/// tests it first and calls sbx200c.a itself only while it is false.
	/// </summary>
	private bool rtk_pass;
	/// <summary>
	/// MyDispose disposes it and sets it to null when it is not null.
	/// </summary>
	private License lob;

	/// <summary>A component for performing KMIP operations.</summary>
	public Kmipclient() : this(null, null) {}

	/// <summary>A component for performing KMIP operations.</summary>
	public Kmipclient(string rtk) : this(null, rtk) {}

	/// <summary>A component for performing KMIP operations.</summary>
	public Kmipclient(IContainer container) : this(container, null) {}

	/// <summary>
	/// The completion delegates for the Task-based operations all take
	/// KmipclientAsyncCompletedEventArgs; the others below each carry arguments specific to one
	/// kind of event.
	/// </summary>
	public delegate void OnAddCertificateCompletedHandler(object sender, KmipclientAsyncCompletedEventArgs e);
	public delegate void OnAddKeyCompletedHandler(object sender, KmipclientAsyncCompletedEventArgs e);
	public delegate void OnAddPinnedCompletedHandler(object sender, KmipclientAsyncCompletedEventArgs e);
	public delegate void OnDecryptCompletedHandler(object sender, KmipclientAsyncCompletedEventArgs e);
	public delegate void OnEncryptCompletedHandler(object sender, KmipclientAsyncCompletedEventArgs e);
	public delegate void OnGenerateCertCompletedHandler(object sender, KmipclientAsyncCompletedEventArgs e);
	public delegate void OnGenerateCertFromPinnedCompletedHandler(object sender, KmipclientAsyncCompletedEventArgs e);
	public delegate void OnGenerateCertFromRequestCompletedHandler(object sender, KmipclientAsyncCompletedEventArgs e);
	public delegate void OnGenerateKeyCompletedHandler(object sender, KmipclientAsyncCompletedEventArgs e);
	public delegate void OnGetListCompletedHandler(object sender, KmipclientAsyncCompletedEventArgs e);
	public delegate void OnRemoveCompletedHandler(object sender, KmipclientAsyncCompletedEventArgs e);
	public delegate void OnSignCompletedHandler(object sender, KmipclientAsyncCompletedEventArgs e);
	public delegate void OnSupercoreInterceptHandler(object sender, KmipclientSupercoreInterceptEventArgs e);
	public delegate void OnErrorHandler(object sender, KmipclientErrorEventArgs e);
	public delegate void OnExternalSignHandler(object sender, KmipclientExternalSignEventArgs e);
	public delegate void OnNotificationHandler(object sender, KmipclientNotificationEventArgs e);
	public delegate void OnTLSCertValidateHandler(object sender, KmipclientTLSCertValidateEventArgs e);
	public delegate void OnVerifyCompletedHandler(object sender, KmipclientAsyncCompletedEventArgs e);

		/// <summary>
		/// Name of the Task-based call now running, or the empty string when none is. It is set on
		/// the calling thread before the task starts and cleared in the task's finally block, so a
		/// failing call also frees it.
		/// </summary>
		private string asyncMethodName = "";
		// Creates the Kmipclient object instance.
		//
		// The container to add this object to.
		public Kmipclient(IContainer container, string rtk)
		{
			// Adding the component lets the container's own disposal reach it; a null container
			// skips this step.
			if (container != null) {
				container.Add(this as IComponent);
			}
			
			// Runs before the engine is built, and outside the try block, so an exception here is
			// not swallowed.
			sbx200f.a();
			try {
				// syncObj must exist before obj, because the engine constructor takes it as an
				// argument.
				syncObj = new object();
				obj = new sbx200cl(this, syncObj);
				// These eight calls pass empty strings and zeros through the same obj members that
				// the DataFile, EncoderType, Host, InputFile, OutputFile, Password, Port and
				// Username setters use. An sbx200n from any of them skips the rest and is
				// discarded.
				obj.f("");
				obj.c(0);
				obj.b("");
				obj.e("");
				obj.g("");
				obj.d("");
				obj.b(0);
				obj.c("");
			} catch(sbx200n ex) {}
			
			
			// When sbx200r.d() is true, the instance is marked as passed and no key is stored, so
			// the RuntimeLicense getter will look one up if it is read later.
			if (sbx200r.d())
			{
				rtk_pass = true;
				return;
			}
			
			// A key given to the constructor is stored, checked with the same sbx200c.a call that
			// the operations use, and passed to sbx200f.a. With no key and no earlier pass,
			// rtk_pass stays false and the first operation runs the check with rtk null.
			if (rtk != null) {
				this.rtk = rtk;
				sbx200c.a(211, typeof(Kmipclient), rtk);
				rtk_pass = true;
				sbx200f.a(rtk);
				return;
			}
		}

		/// <summary>
		/// Releases lob first, then obj; obj is disposed without the field being cleared.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
			obj.Dispose();
			
		}

		/// <summary>Runtime license key (derived automatically from the development license).</summary>
		[
		Browsable(false),
		DefaultValue(""),
		Category("KMIPClient"),
		Description("Runtime license key (derived automatically from the development license)."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public string RuntimeLicense { 
			// Returns a cached non-empty key at once. Otherwise it asks sbx200c.a for one,
			// ignoring any exception and the returned status, then caches the result and forwards
			// it to sbx200f.a when it is non-empty. For example, with rtk null and a lookup that
			// throws, rtk stays null and the getter returns the empty string.
			get {
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}

				    try {
				    	int status = 0;
				    	rtk = sbx200c.a(211, typeof(Kmipclient), ref status);
				    } catch (Exception e) {}

				    if (!string.IsNullOrEmpty(rtk)) {
				    	sbx200f.a(rtk);
				    }

				if (rtk != null) {
					return rtk;
				}

				return ""; 
			}
			// The value "-" clears the key and hands an empty string to sbx200f.a. A null or empty
			// value is ignored and leaves the current key in place, and any other value replaces
			// the key. None of these paths changes rtk_pass, so a key set after the first
			// operation is not checked again by the operations.
			set {
				if (value == "-") {
					rtk = null;
					sbx200f.a("");
					return;
				}

				if (value != null && value.Length > 0) {
					rtk = value;
					sbx200f.a(rtk);
				}
			}
		}

		///<summary>Deallocates a kmipclient object.</summary>
		protected virtual void Dispose(bool disposing) {
			// Only the disposing path releases anything; a false argument does nothing.
			if (disposing) {
				MyDispose();
			}
		}

		///<summary>Deallocates a kmipclient object.</summary>
		public void Dispose() {
			Dispose(true);
			// Tells the runtime not to finalize this instance, since its resources have just been
			// released.
			GC.SuppressFinalize(this);
		}

		// The sbbObj parameter is a reference to the low-level SBB component instance or to a related object.
		/// <summary>Allows to work with underlying SBB component.</summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		// This event fires when something is going wrong.
		//
		// The errorCode parameter contains a code indicating the event cause.
		// The description parameter contains an explanation of the error.
		/// <summary>Provides information about errors during KMIP operations.</summary>
		[Description("Provides information about errors during KMIP operations.")]
		public event OnErrorHandler OnError;
		// This event is fired when an external signing is initiated from elsewhere.
		//
		// The operationId parameter identifies the operation associated with this external signing.
		// The hashAlgorithm parameter provides a text representation of the hash algorithm (such as "SHA256").
		// The pars parameter returns algorithm-specific identifiers, such as the value that will be used for a "salt".
		// The data parameter contains the Base64-encoded data to sign externally.
		// The signedData parameter should contain the Base64-encoded signature upon completion.
		/// <summary>Handles remote or external signing initiated by the SignExternal method or other source.</summary>
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
		// This event notifies the application about an underlying control flow event.
		//
		// The eventID parameter contains the event's identifier.
		// The eventParam parameter contains additional details, if available.
		/// <summary>This event notifies the application about an underlying control flow event.</summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		// This event is fired when the TLS server's certificate is received.
		//
		// The serverHostname parameter contains the server's fully qualified host name (FQHN).
		// The serverIP parameter contains the server's dotted IPv4 or colon-separated IPv6 IP address.
		// The accept parameter is true by default. Please set accept to true or false to indicate whether the certificate should be accepted or not.
		/// <summary>This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</summary>
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;

		/// <summary>
		/// These completion events are raised inside the task after asyncMethodName has been
		/// cleared, both on success and on sbx200n failure. A handler may therefore start the next
		/// Task-based call from within the event.
		/// </summary>
		public event OnAddCertificateCompletedHandler AddCertificateCompleted;
		public event OnAddKeyCompletedHandler AddKeyCompleted;
		public event OnAddPinnedCompletedHandler AddPinnedCompleted;
		public event OnDecryptCompletedHandler DecryptCompleted;
		public event OnEncryptCompletedHandler EncryptCompleted;
		public event OnGenerateCertCompletedHandler GenerateCertCompleted;
		public event OnGenerateCertFromPinnedCompletedHandler GenerateCertFromPinnedCompleted;
		public event OnGenerateCertFromRequestCompletedHandler GenerateCertFromRequestCompleted;
		public event OnGenerateKeyCompletedHandler GenerateKeyCompleted;
		public event OnGetListCompletedHandler GetListCompleted;
		public event OnRemoveCompletedHandler RemoveCompleted;
		public event OnSignCompletedHandler SignCompleted;
		public event OnVerifyCompletedHandler VerifyCompleted;

		// A synchronization object, used in multi-threaded environments.
		[
		Browsable(false),
		Description("Gets or sets an object that can be used to synchronize access to this component."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public Object SyncRoot {
			// Both accessors go through obj rather than the syncObj field; the setter first casts
			// obj to sbx200t.
			get { return obj.ft(); }
			set { ((sbx200t)(obj)).h(value); }
		}

		// The sbbObj parameter is a reference to the low-level SBB component instance or to a related object.
		[
		EditorBrowsable(EditorBrowsableState.Never)
		]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			// Skips all work when no handler is attached. A handler exception is wrapped in an
			// sbx200n with code -1 and a message naming the event. The wrapper goes to OnError
			// when that event has a handler and then to obj through its sbx200t cast; this method
			// itself does not rethrow it.
			if (OnSupercoreIntercept != null) {
				KmipclientSupercoreInterceptEventArgs e = new KmipclientSupercoreInterceptEventArgs();
				// The Charset on every event-args object is read from obj at the moment the event
				// fires.
				e.Charset = obj.ar();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try { OnSupercoreIntercept(this, e); } catch (Exception ex) {
					sbx200n sbEx = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError != null) { 
						KmipclientErrorEventArgs errArgs = new KmipclientErrorEventArgs();
						errArgs._ErrorCode = sbEx.a();
						errArgs._Description = sbEx.b();
						OnError(this, errArgs);
					}
					((sbx200t)(obj)).a(sbEx);
				}
			}
		}

		// This event fires when something is going wrong.
		//
		// The errorCode parameter contains a code indicating the event cause.
		// The description parameter contains an explanation of the error.
		[
		EditorBrowsable(EditorBrowsableState.Never)
		]
		public void FireError(int errorCode, string description) {
			// A failure inside an OnError handler is wrapped and handed to obj but, unlike in the
			// other Fire methods, it is not sent to OnError again, so a failing error handler is
			// never called for its own failure.
			if (OnError != null) {
				KmipclientErrorEventArgs e = new KmipclientErrorEventArgs();
				e.Charset = obj.ar();
				e._ErrorCode = errorCode;
				e._Description = description;
				try { OnError(this, e); } catch (Exception ex) {
					sbx200n sbEx = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					((sbx200t)(obj)).a(sbEx);
				}
			}
		}

		// This event is fired when an external signing is initiated from elsewhere.
		//
		// The operationId parameter identifies the operation associated with this external signing.
		// The hashAlgorithm parameter provides a text representation of the hash algorithm (such as "SHA256").
		// The pars parameter returns algorithm-specific identifiers, such as the value that will be used for a "salt".
		// The data parameter contains the Base64-encoded data to sign externally.
		// The signedData parameter should contain the Base64-encoded signature upon completion.
		[
		EditorBrowsable(EditorBrowsableState.Never)
		]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			// signedData works as a one-element in-out slot: its first element seeds SignedData
			// before the handler runs and receives the handler's value afterwards. The array must
			// hold at least one element whenever a handler is attached; with no handler the array
			// is not touched.
			if (OnExternalSign != null) {
				KmipclientExternalSignEventArgs e = new KmipclientExternalSignEventArgs();
				e.Charset = obj.ar();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];
				try { OnExternalSign(this, e); } catch (Exception ex) {
					sbx200n sbEx = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
					if (OnError != null) { 
						KmipclientErrorEventArgs errArgs = new KmipclientErrorEventArgs();
						errArgs._ErrorCode = sbEx.a();
						errArgs._Description = sbEx.b();
						OnError(this, errArgs);
					}
					((sbx200t)(obj)).a(sbEx);
				}
				// This also runs after the catch block, so a value the handler set before throwing
				// is still written back.
				signedData[0] = e._SignedData;
			}
		}

		// This event notifies the application about an underlying control flow event.
		//
		// The eventID parameter contains the event's identifier.
		// The eventParam parameter contains additional details, if available.
		[
		EditorBrowsable(EditorBrowsableState.Never)
		]
		public void FireNotification(string eventID, string eventParam) {
			// Same pattern as FireSupercoreIntercept; eventParam may carry nothing beyond what the
			// caller passed.
			if (OnNotification != null) {
				KmipclientNotificationEventArgs e = new KmipclientNotificationEventArgs();
				e.Charset = obj.ar();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try { OnNotification(this, e); } catch (Exception ex) {
					sbx200n sbEx = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null) { 
						KmipclientErrorEventArgs errArgs = new KmipclientErrorEventArgs();
						errArgs._ErrorCode = sbEx.a();
						errArgs._Description = sbEx.b();
						OnError(this, errArgs);
					}
					((sbx200t)(obj)).a(sbEx);
				}
			}
		}

		// This event is fired when the TLS server's certificate is received.
		//
		// The serverHostname parameter contains the server's fully qualified host name (FQHN).
		// The serverIP parameter contains the server's dotted IPv4 or colon-separated IPv6 IP address.
		// The accept parameter is true by default. Please set accept to true or false to indicate whether the certificate should be accepted or not.
		[
		EditorBrowsable(EditorBrowsableState.Never)
		]
		public void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept) {
			// accept is a one-element in-out slot like signedData in FireExternalSign: accept[0]
			// seeds Accept, and the handler's final choice is copied back. With no handler
			// attached, accept[0] keeps whatever value the caller put there.
			if (OnTLSCertValidate != null) {
				KmipclientTLSCertValidateEventArgs e = new KmipclientTLSCertValidateEventArgs();
				e.Charset = obj.ar();
				e._ServerHostname = serverHostname;
				e._ServerIP = serverIP;
				e._Accept = accept[0];
				try { OnTLSCertValidate(this, e); } catch (Exception ex) {
					sbx200n sbEx = new sbx200n(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
					if (OnError != null) { 
						KmipclientErrorEventArgs errArgs = new KmipclientErrorEventArgs();
						errArgs._ErrorCode = sbEx.a();
						errArgs._Description = sbEx.b();
						OnError(this, errArgs);
					}
					((sbx200t)(obj)).a(sbEx);
				}
				// Written back even when the handler threw, so the caller sees the last value the
				// handler set.
				accept[0] = e._Accept;
			}
		}

		/// <summary>Provides access to external signing and DC parameters.</summary>
		[
		Browsable(true),
		Category("KMIPClient"),
		Description("Provides access to external signing and DC parameters."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		ReadOnly(true)
		]
		public ExternalCrypto ExternalCrypto { 
			// Each read builds a new ExternalCrypto around the object obj returns, so two reads
			// give two distinct wrappers; a null from obj becomes null.
			get {
				try {
					sbx200ab result = obj.ax();
					return (result == null) ? (ExternalCrypto)null : new ExternalCrypto(result);
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
		}

		[
		EditorBrowsable(EditorBrowsableState.Never)
		]
		private bool ShouldSerializeExternalCrypto() {
			// Returning false keeps the designer from serializing this property; Proxy,
			// SocketSettings and TLSSettings follow the same rule.
			return false;
		}
		/// <summary>A list of objects returned by GetList .</summary>
		[
		Browsable(false),
		Category("KMIPClient"),
		Description("A list of objects returned by GetList ."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public KMIPObjectList Objects { 
			// Wraps obj's list with the arguments true and 0, as TLSServerChain does, while
			// TLSClientChain passes false. Objects, TLSClientChain and TLSServerChain rethrow
			// sbx200n as SecureBlackboxException, whereas the other properties use
			// SecureBlackboxKmipclientException.
			get {
				try {
					sbx200cm result = obj.y();
					return (result == null) ? (KMIPObjectList)null : new KMIPObjectList(result, true, 0);
				} catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>The certificate to perform operations on.</summary>
		[
		Browsable(false),
		Category("KMIPClient"),
		Description("The certificate to perform operations on."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public Certificate PinnedCert { 
			// A new Certificate wrapper is built on each read; setting null passes null to obj,
			// and any other value passes the wrapper's Unwrap result.
			get {
				try {
					sbx200w result = obj.w();
					return (result == null) ? (Certificate)null : new Certificate(result);
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
			set {
				try {
					obj.a(value == null ? null : value.Unwrap());
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
		}

		[
		EditorBrowsable(EditorBrowsableState.Never)
		]
		private bool ShouldSerializePinnedCert() {
			// This reads PinnedCert, so each designer check asks obj and builds a wrapper; the
			// property is serialized only when a certificate is pinned.
			return PinnedCert != null;
		}
		/// <summary>The certificate request to perform operations on.</summary>
		[
		Browsable(false),
		Category("KMIPClient"),
		Description("The certificate request to perform operations on."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public CertificateRequest PinnedCertRequest { 
			get {
				try {
					sbx200a4 result = obj.x();
					return (result == null) ? (CertificateRequest)null : new CertificateRequest(result);
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
			set {
				try {
					// Calls obj.a, the same member name the PinnedCert setter uses; the static
					// type of the Unwrap result selects which overload runs.
					obj.a(value == null ? null : value.Unwrap());
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
		}

		[
		EditorBrowsable(EditorBrowsableState.Never)
		]
		private bool ShouldSerializePinnedCertRequest() {
			return PinnedCertRequest != null;
		}
		/// <summary>The proxy server settings.</summary>
		[
		Browsable(true),
		Category("KMIPClient"),
		Description("The proxy server settings."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		ReadOnly(true)
		]
		public ProxySettings Proxy { 
			get {
				try {
					// The @ prefix lets the C# keyword "as" be used as a member name.
					sbx200ae result = obj.@as();
					return (result == null) ? (ProxySettings)null : new ProxySettings(result);
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
		}

		[
		EditorBrowsable(EditorBrowsableState.Never)
		]
		private bool ShouldSerializeProxy() {
			return false;
		}
		/// <summary>Manages network connection settings.</summary>
		[
		Browsable(true),
		Category("KMIPClient"),
		Description("Manages network connection settings."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		ReadOnly(true)
		]
		public SocketSettings SocketSettings { 
			get {
				try {
					sbx200af result = obj.at();
					return (result == null) ? (SocketSettings)null : new SocketSettings(result);
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
		}

		[
		EditorBrowsable(EditorBrowsableState.Never)
		]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}
		/// <summary>The TLS client certificate chain.</summary>
		[
		Browsable(false),
		Category("KMIPClient"),
		Description("The TLS client certificate chain."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public CertificateList TLSClientChain { 
			get {
				try {
					sbx200u result = obj.av();
					return (result == null) ? (CertificateList)null : new CertificateList(result, false, 0);
				} catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					// The list's underlying object is cast to sbx200u. A list holding any other
					// type fails with InvalidCastException, which the sbx200n handler does not
					// catch.
					obj.a(value == null ? (sbx200u)null : (sbx200u)value.GetUnderlyingObject());
				} catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>The TLS server's certificate chain.</summary>
		[
		Browsable(false),
		Category("KMIPClient"),
		Description("The TLS server's certificate chain."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public CertificateList TLSServerChain { 
			// Read-only here: the server chain comes from obj and this class gives it no setter.
			get {
				try {
					sbx200u result = obj.aw();
					return (result == null) ? (CertificateList)null : new CertificateList(result, true, 0);
				} catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>Manages TLS layer settings.</summary>
		[
		Browsable(true),
		Category("KMIPClient"),
		Description("Manages TLS layer settings."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		ReadOnly(true)
		]
		public TLSSettings TLSSettings { 
			get {
				try {
					sbx200ag result = obj.au();
					return (result == null) ? (TLSSettings)null : new TLSSettings(result);
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
		}

		[
		EditorBrowsable(EditorBrowsableState.Never)
		]
		private bool ShouldSerializeTLSSettings() {
			return false;
		}
		/// <summary>A path to the file containing the unsigned data.</summary>
		[
		Browsable(true),
		DefaultValue(""),
		Category("KMIPClient"),
		Description("A path to the file containing the unsigned data.")
		]
		public string DataFile { 
			// This and the other plain properties below only forward to one obj getter or setter
			// and turn sbx200n into SecureBlackboxKmipclientException; they add no validation of
			// their own.
			get {
				try {
					return obj.r();
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
			set {
				try {
					obj.f(value);
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
		}

		/// <summary>A stream containing the unsigned data.</summary>
		[
		Browsable(false),
		DefaultValue(null),
		Category("KMIPClient"),
		Description("A stream containing the unsigned data."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public System.IO.Stream DataStream { 
			// The stream is passed through as is, and nothing in this class disposes it.
			get {
				try {
					return obj.u();
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
			set {
				try {
					obj.b(value);
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
		}

		/// <summary>Specifies the KMIP encoder type.</summary>
		[
		Browsable(true),
		DefaultValue(nsoftware.SecureBlackbox.KmipclientEncoderTypes.etTTLV),
		Category("KMIPClient"),
		Description("Specifies the KMIP encoder type.")
		]
		public KmipclientEncoderTypes EncoderType { 
			// The int from obj is cast straight to the enum, so a value with no named member comes
			// back as an unnamed enum value rather than as an error.
			get {
				try {
					return (KmipclientEncoderTypes)obj.o();
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
			set {
				try {
					// The enum is passed as its int value, and this setter does not check it
					// against the named members.
					obj.c((int)value);
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
		}

		/// <summary>Specifies the host name of the KMIP server.</summary>
		[
		Browsable(true),
		DefaultValue(""),
		Category("KMIPClient"),
		Description("Specifies the host name of the KMIP server.")
		]
		public string Host { 
			get {
				try {
					return obj.j();
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
			set {
				try {
					// obj.b is overloaded: this string form serves Host, and the int form serves
					// Port.
					obj.b(value);
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
		}

		/// <summary>Path to the file containing data to be signed, verified, encrypted or decrypted.</summary>
		[
		Browsable(true),
		DefaultValue(""),
		Category("KMIPClient"),
		Description("Path to the file containing data to be signed, verified, encrypted or decrypted.")
		]
		public string InputFile { 
			get {
				try {
					return obj.p();
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
			set {
				try {
					obj.e(value);
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
		}

		/// <summary>A stream containing data to be signed, verified, encrypted or decrypted.</summary>
		[
		Browsable(false),
		DefaultValue(null),
		Category("KMIPClient"),
		Description("A stream containing data to be signed, verified, encrypted or decrypted."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public System.IO.Stream InputStream { 
			get {
				try {
					return obj.t();
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
			set {
				try {
					obj.a(value);
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
		}

		/// <summary>Specifies the file where the signed, encrypted, or decrypted data should be saved.</summary>
		[
		Browsable(true),
		DefaultValue(""),
		Category("KMIPClient"),
		Description("Specifies the file where the signed, encrypted, or decrypted data should be saved.")
		]
		public string OutputFile { 
			get {
				try {
					return obj.s();
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
			set {
				try {
					obj.g(value);
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
		}

		/// <summary>The stream where the signed, encrypted, or decrypted document should be saved.</summary>
		[
		Browsable(false),
		DefaultValue(null),
		Category("KMIPClient"),
		Description("The stream where the signed, encrypted, or decrypted document should be saved."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public System.IO.Stream OutputStream { 
			get {
				try {
					return obj.v();
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
			set {
				try {
					obj.c(value);
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
		}

		/// <summary>Specifies a password to authenticate to the KMIP server.</summary>
		[
		Browsable(true),
		DefaultValue(""),
		Category("KMIPClient"),
		Description("Specifies a password to authenticate to the KMIP server.")
		]
		public string Password { 
			get {
				try {
					return obj.n();
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
			set {
				try {
					obj.d(value);
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
		}

		/// <summary>Specifies the port on the KMIP server to connect to.</summary>
		[
		Browsable(true),
		DefaultValue(0),
		Category("KMIPClient"),
		Description("Specifies the port on the KMIP server to connect to.")
		]
		public int Port { 
			// The constructor's obj.b(0) call goes through this same int overload that the setter
			// uses.
			get {
				try {
					return obj.k();
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
			set {
				try {
					obj.b(value);
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
		}

		/// <summary>The signature validation result.</summary>
		[
		Browsable(false),
		DefaultValue(nsoftware.SecureBlackbox.KmipclientSignatureValidationResults.svtValid),
		Category("KMIPClient"),
		Description("The signature validation result."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		ReadOnly(true)
		]
		public KmipclientSignatureValidationResults SignatureValidationResult { 
			// Read-only; like EncoderType, it is cast from obj's int without a range check.
			get {
				try {
					return (KmipclientSignatureValidationResults)obj.z();
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
		}

		/// <summary>The username to authenticate to the KMIP server.</summary>
		[
		Browsable(true),
		DefaultValue(""),
		Category("KMIPClient"),
		Description("The username to authenticate to the KMIP server.")
		]
		public string Username { 
			get {
				try {
					return obj.m();
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
			set {
				try {
					// obj.c is overloaded: this string form serves Username, and the int form
					// serves EncoderType; the constructor calls both.
					obj.c(value);
				} catch(sbx200n ex) {
					throw new SecureBlackboxKmipclientException(ex);
				}
			}
		}

		/// <summary>
		/// Each blocking operation first runs the license check, at most once per instance. While
		/// rtk_pass is false it calls sbx200c.a with the current rtk, which may be null, and then
		/// sets the flag; if that call throws, the flag stays false and the next call tries again.
		/// The obj result is returned unchanged, and sbx200n becomes
		/// SecureBlackboxKmipclientException.
		/// </summary>
		public string AddCertificate(string certPassword, bool addPrivateKey, string id) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			try {
				return obj.a(certPassword, addPrivateKey, id);
			} catch(sbx200n ex) {
				throw new SecureBlackboxKmipclientException(ex);
			}
		}

		/// <summary>
		/// Each Task form runs the license check and the busy guard on the calling thread, so their
		/// exceptions are thrown directly rather than through the task. For example, calling
		/// AddKeyAsync while GetListAsync is pending throws InvalidOperationException naming
		/// 'GetListAsync'. Inside the task an sbx200n is caught, the task completes with a null
		/// result, and the error code and description reach only AddCertificateCompleted.
		/// </summary>
		public Task<string> AddCertificateAsync(string certPassword, bool addPrivateKey, string id) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "AddCertificateAsync";
			// Any exception other than sbx200n still runs the finally block, freeing the busy
			// guard and raising the completion event with no error fields, and then surfaces
			// through the task as an exception.
			return Task.Factory.StartNew(() => { sbx200n ex = null; string result = null; try {
				result = obj.a(certPassword, addPrivateKey, id);
				return result;
			} catch(sbx200n eEx) {
				ex = eEx;
				return result;
			} finally {
				asyncMethodName = "";
				if (AddCertificateCompleted != null) {
					KmipclientAsyncCompletedEventArgs args = new KmipclientAsyncCompletedEventArgs();
					// Error fields are filled only on failure; on success the args keep their
					// defaults.
					if (ex != null) { args._ErrorCode = ex.a(); args._Description = ex.b(); }
					AddCertificateCompleted(this, args);
				}
			}
			});
		}

		/// <summary>
		/// Same license check and exception mapping as AddCertificate; id is the only argument
		/// passed to obj.s.
		/// </summary>
		public string AddKey(string id) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			try {
				return obj.s(id);
			} catch(sbx200n ex) {
				throw new SecureBlackboxKmipclientException(ex);
			}
		}

		/// <summary>
		/// Same pattern as AddCertificateAsync; it raises AddKeyCompleted and its task yields
		/// obj.s's string, or null on sbx200n.
		/// </summary>
		public Task<string> AddKeyAsync(string id) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "AddKeyAsync";
			return Task.Factory.StartNew(() => { sbx200n ex = null; string result = null; try {
				result = obj.s(id);
				return result;
			} catch(sbx200n eEx) {
				ex = eEx;
				return result;
			} finally {
				asyncMethodName = "";
				if (AddKeyCompleted != null) {
					KmipclientAsyncCompletedEventArgs args = new KmipclientAsyncCompletedEventArgs();
					if (ex != null) { args._ErrorCode = ex.a(); args._Description = ex.b(); }
					AddKeyCompleted(this, args);
				}
			}
			});
		}

		/// <summary>
		/// Takes only addPrivateKey and id; obj.a picks this overload by its bool-then-string
		/// signature.
		/// </summary>
		public string AddPinned(bool addPrivateKey, string id) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			try {
				return obj.a(addPrivateKey, id);
			} catch(sbx200n ex) {
				throw new SecureBlackboxKmipclientException(ex);
			}
		}

		/// <summary>
		/// Same pattern as AddCertificateAsync, raising AddPinnedCompleted.
		/// </summary>
		public Task<string> AddPinnedAsync(bool addPrivateKey, string id) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "AddPinnedAsync";
			return Task.Factory.StartNew(() => { sbx200n ex = null; string result = null; try {
				result = obj.a(addPrivateKey, id);
				return result;
			} catch(sbx200n eEx) {
				ex = eEx;
				return result;
			} finally {
				asyncMethodName = "";
				if (AddPinnedCompleted != null) {
					KmipclientAsyncCompletedEventArgs args = new KmipclientAsyncCompletedEventArgs();
					if (ex != null) { args._ErrorCode = ex.a(); args._Description = ex.b(); }
					AddPinnedCompleted(this, args);
				}
			}
			});
		}

		/// <summary>
		/// The exact, case-sensitive string "NodeID" is answered by sbx200d.a and never reaches
		/// obj.ce; every other string, including null, goes to obj.ce after the license check.
		/// </summary>
		public string Config(string configurationString) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			if (configurationString == "NodeID") return sbx200d.a();
			try {
				return obj.ce(configurationString);
			} catch(sbx200n ex) {
				throw new SecureBlackboxKmipclientException(ex);
			}
		}

		/// <summary>
		/// Returns nothing; uniqueIdentifier is forwarded unchanged to obj.y.
		/// </summary>
		public void Decrypt(string uniqueIdentifier) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			try {
				obj.y(uniqueIdentifier);
			} catch(sbx200n ex) {
				throw new SecureBlackboxKmipclientException(ex);
			}
		}

		/// <summary>
		/// Void operations return a plain Task: on sbx200n failure the task still completes
		/// normally, and only DecryptCompleted reports the error code and description.
		/// </summary>
		public Task DecryptAsync(string uniqueIdentifier) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "DecryptAsync";
			return Task.Factory.StartNew(() => { sbx200n ex = null; try {
				obj.y(uniqueIdentifier);
			} catch(sbx200n eEx) {
				ex = eEx;
			} finally {
				asyncMethodName = "";
				if (DecryptCompleted != null) {
					KmipclientAsyncCompletedEventArgs args = new KmipclientAsyncCompletedEventArgs();
					if (ex != null) { args._ErrorCode = ex.a(); args._Description = ex.b(); }
					DecryptCompleted(this, args);
				}
			}
			});
		}

		/// <summary>
		/// Same shape as Decrypt, but it forwards to obj.x.
		/// </summary>
		public void Encrypt(string uniqueIdentifier) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			try {
				obj.x(uniqueIdentifier);
			} catch(sbx200n ex) {
				throw new SecureBlackboxKmipclientException(ex);
			}
		}

		/// <summary>
		/// Same pattern as DecryptAsync, raising EncryptCompleted.
		/// </summary>
		public Task EncryptAsync(string uniqueIdentifier) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "EncryptAsync";
			return Task.Factory.StartNew(() => { sbx200n ex = null; try {
				obj.x(uniqueIdentifier);
			} catch(sbx200n eEx) {
				ex = eEx;
			} finally {
				asyncMethodName = "";
				if (EncryptCompleted != null) {
					KmipclientAsyncCompletedEventArgs args = new KmipclientAsyncCompletedEventArgs();
					if (ex != null) { args._ErrorCode = ex.a(); args._Description = ex.b(); }
					EncryptCompleted(this, args);
				}
			}
			});
		}

		/// <summary>
		/// All six arguments go to obj.a in the order received, and keyLength is not checked here.
		/// </summary>
		public string GenerateCert(string publicKeyUniqueIdentifier, string keyAlgorithm, string hashAlgorithm, int keyLength, string subjectRDN, string id) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			try {
				return obj.a(publicKeyUniqueIdentifier, keyAlgorithm, hashAlgorithm, keyLength, subjectRDN, id);
			} catch(sbx200n ex) {
				throw new SecureBlackboxKmipclientException(ex);
			}
		}

		/// <summary>
		/// Same pattern as AddCertificateAsync, raising GenerateCertCompleted; a failure gives a
		/// null result rather than an exception.
		/// </summary>
		public Task<string> GenerateCertAsync(string publicKeyUniqueIdentifier, string keyAlgorithm, string hashAlgorithm, int keyLength, string subjectRDN, string id) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "GenerateCertAsync";
			return Task.Factory.StartNew(() => { sbx200n ex = null; string result = null; try {
				result = obj.a(publicKeyUniqueIdentifier, keyAlgorithm, hashAlgorithm, keyLength, subjectRDN, id);
				return result;
			} catch(sbx200n eEx) {
				ex = eEx;
				return result;
			} finally {
				asyncMethodName = "";
				if (GenerateCertCompleted != null) {
					KmipclientAsyncCompletedEventArgs args = new KmipclientAsyncCompletedEventArgs();
					if (ex != null) { args._ErrorCode = ex.a(); args._Description = ex.b(); }
					GenerateCertCompleted(this, args);
				}
			}
			});
		}

		/// <summary>
		/// Uses the two-string overload of obj.a, which is distinct from AddPinned's
		/// bool-and-string overload.
		/// </summary>
		public string GenerateCertFromPinned(string publicKeyUniqueIdentifier, string id) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			try {
				return obj.a(publicKeyUniqueIdentifier, id);
			} catch(sbx200n ex) {
				throw new SecureBlackboxKmipclientException(ex);
			}
		}

		/// <summary>
		/// Same pattern as AddCertificateAsync, raising GenerateCertFromPinnedCompleted.
		/// </summary>
		public Task<string> GenerateCertFromPinnedAsync(string publicKeyUniqueIdentifier, string id) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "GenerateCertFromPinnedAsync";
			return Task.Factory.StartNew(() => { sbx200n ex = null; string result = null; try {
				result = obj.a(publicKeyUniqueIdentifier, id);
				return result;
			} catch(sbx200n eEx) {
				ex = eEx;
				return result;
			} finally {
				asyncMethodName = "";
				if (GenerateCertFromPinnedCompleted != null) {
					KmipclientAsyncCompletedEventArgs args = new KmipclientAsyncCompletedEventArgs();
					if (ex != null) { args._ErrorCode = ex.a(); args._Description = ex.b(); }
					GenerateCertFromPinnedCompleted(this, args);
				}
			}
			});
		}

		/// <summary>
		/// id is the only argument; it is forwarded to obj.r.
		/// </summary>
		public string GenerateCertFromRequest(string id) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			try {
				return obj.r(id);
			} catch(sbx200n ex) {
				throw new SecureBlackboxKmipclientException(ex);
			}
		}

		/// <summary>
		/// Same pattern as AddCertificateAsync, raising GenerateCertFromRequestCompleted.
		/// </summary>
		public Task<string> GenerateCertFromRequestAsync(string id) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "GenerateCertFromRequestAsync";
			return Task.Factory.StartNew(() => { sbx200n ex = null; string result = null; try {
				result = obj.r(id);
				return result;
			} catch(sbx200n eEx) {
				ex = eEx;
				return result;
			} finally {
				asyncMethodName = "";
				if (GenerateCertFromRequestCompleted != null) {
					KmipclientAsyncCompletedEventArgs args = new KmipclientAsyncCompletedEventArgs();
					if (ex != null) { args._ErrorCode = ex.a(); args._Description = ex.b(); }
					GenerateCertFromRequestCompleted(this, args);
				}
			}
			});
		}

		/// <summary>
		/// keyAlgorithm, keyLength and id go to obj.a unchanged, and no range check is applied to
		/// keyLength here.
		/// </summary>
		public string GenerateKey(string keyAlgorithm, int keyLength, string id) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			try {
				return obj.a(keyAlgorithm, keyLength, id);
			} catch(sbx200n ex) {
				throw new SecureBlackboxKmipclientException(ex);
			}
		}

		/// <summary>
		/// Same pattern as AddCertificateAsync, raising GenerateKeyCompleted.
		/// </summary>
		public Task<string> GenerateKeyAsync(string keyAlgorithm, int keyLength, string id) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "GenerateKeyAsync";
			return Task.Factory.StartNew(() => { sbx200n ex = null; string result = null; try {
				result = obj.a(keyAlgorithm, keyLength, id);
				return result;
			} catch(sbx200n eEx) {
				ex = eEx;
				return result;
			} finally {
				asyncMethodName = "";
				if (GenerateKeyCompleted != null) {
					KmipclientAsyncCompletedEventArgs args = new KmipclientAsyncCompletedEventArgs();
					if (ex != null) { args._ErrorCode = ex.a(); args._Description = ex.b(); }
					GenerateKeyCompleted(this, args);
				}
			}
			});
		}

		/// <summary>
		/// objectTypes is a plain int passed unchanged to obj.q, and this method does not check it
		/// against any set of flags.
		/// </summary>
		public void GetList(int objectTypes) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			try {
				obj.q(objectTypes);
			} catch(sbx200n ex) {
				throw new SecureBlackboxKmipclientException(ex);
			}
		}

		/// <summary>
		/// Same pattern as DecryptAsync, raising GetListCompleted once obj.q has returned or
		/// thrown.
		/// </summary>
		public Task GetListAsync(int objectTypes) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "GetListAsync";
			return Task.Factory.StartNew(() => { sbx200n ex = null; try {
				obj.q(objectTypes);
			} catch(sbx200n eEx) {
				ex = eEx;
			} finally {
				asyncMethodName = "";
				if (GetListCompleted != null) {
					KmipclientAsyncCompletedEventArgs args = new KmipclientAsyncCompletedEventArgs();
					if (ex != null) { args._ErrorCode = ex.a(); args._Description = ex.b(); }
					GetListCompleted(this, args);
				}
			}
			});
		}

		/// <summary>
		/// Forwards uniqueIdentifier to obj.t after the license check.
		/// </summary>
		public void Remove(string uniqueIdentifier) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			try {
				obj.t(uniqueIdentifier);
			} catch(sbx200n ex) {
				throw new SecureBlackboxKmipclientException(ex);
			}
		}

		/// <summary>
		/// Same pattern as DecryptAsync, raising RemoveCompleted.
		/// </summary>
		public Task RemoveAsync(string uniqueIdentifier) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "RemoveAsync";
			return Task.Factory.StartNew(() => { sbx200n ex = null; try {
				obj.t(uniqueIdentifier);
			} catch(sbx200n eEx) {
				ex = eEx;
			} finally {
				asyncMethodName = "";
				if (RemoveCompleted != null) {
					KmipclientAsyncCompletedEventArgs args = new KmipclientAsyncCompletedEventArgs();
					if (ex != null) { args._ErrorCode = ex.a(); args._Description = ex.b(); }
					RemoveCompleted(this, args);
				}
			}
			});
		}

		/// <summary>
		/// Forwards uniqueIdentifier to obj.u after the license check; no value is returned.
		/// </summary>
		public void Sign(string uniqueIdentifier) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			try {
				obj.u(uniqueIdentifier);
			} catch(sbx200n ex) {
				throw new SecureBlackboxKmipclientException(ex);
			}
		}

		/// <summary>
		/// Same pattern as DecryptAsync, raising SignCompleted.
		/// </summary>
		public Task SignAsync(string uniqueIdentifier) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "SignAsync";
			return Task.Factory.StartNew(() => { sbx200n ex = null; try {
				obj.u(uniqueIdentifier);
			} catch(sbx200n eEx) {
				ex = eEx;
			} finally {
				asyncMethodName = "";
				if (SignCompleted != null) {
					KmipclientAsyncCompletedEventArgs args = new KmipclientAsyncCompletedEventArgs();
					if (ex != null) { args._ErrorCode = ex.a(); args._Description = ex.b(); }
					SignCompleted(this, args);
				}
			}
			});
		}

		/// <summary>
		/// Forwards uniqueIdentifier to obj.v; the outcome is read afterwards from
		/// SignatureValidationResult or learned from a thrown exception.
		/// </summary>
		public void Verify(string uniqueIdentifier) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			try {
				obj.v(uniqueIdentifier);
			} catch(sbx200n ex) {
				throw new SecureBlackboxKmipclientException(ex);
			}
		}

		/// <summary>
		/// Same pattern as DecryptAsync, raising VerifyCompleted both when obj.v returns and when
		/// it throws sbx200n.
		/// </summary>
		public Task VerifyAsync(string uniqueIdentifier) {
			if (!rtk_pass) { sbx200c.a(211, typeof(Kmipclient), rtk); rtk_pass = true; }
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "VerifyAsync";
			return Task.Factory.StartNew(() => { sbx200n ex = null; try {
				obj.v(uniqueIdentifier);
			} catch(sbx200n eEx) {
				ex = eEx;
			} finally {
				asyncMethodName = "";
				if (VerifyCompleted != null) {
					KmipclientAsyncCompletedEventArgs args = new KmipclientAsyncCompletedEventArgs();
					if (ex != null) { args._ErrorCode = ex.a(); args._Description = ex.b(); }
					VerifyCompleted(this, args);
				}
			}
			});
		}
	}
}
