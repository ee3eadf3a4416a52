/*
 * Wraps a single sbx200co instance as a KMIP server component. Every property and method forwards
 * to it, turns sbx200n failures into SecureBlackbox exceptions, and wraps any returned internal
 * object in a public wrapper type. Public operations first push the runtime key through sbx200c.a,
 * unless the constructor already did; rtk_pass records that this has happened. The Fire* methods
 * turn calls into events, copy values back to the caller through single-element arrays, and send
 * handler exceptions to OnError and then to obj. StartAsync and StopAsync share one
 * pending-operation marker, so only one of them can be in flight at a time.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	public class Kmipserver : IDisposable, sbx200cn, sbx200p {
		/// <summary>
		/// Holds all server state; every property, method and Fire* charset lookup goes through it.
		/// </summary>
		private sbx200co obj;
		/// <summary>
		/// Lock object created once per instance and handed to the sbx200co constructor.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime key from the constructor or the RuntimeLicense setter; null when none has been
		/// given.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Becomes true once the key has been pushed, or when sbx200r.d() reports true at
		/// construction; the public methods test it so that the push happens once.
		/// </summary>
		private bool rtk_pass;
		private static readonly object licenseManagerLock = new object();
		private System.ComponentModel.License lob;
		private static object httpCtx = null;

		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Returns httpCtx when it is set and otherwise GetHttpContextBase(), which returns null
		/// here; any exception is swallowed, so callers get an object or null and never an
		/// exception.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// The overloads all chain to the four-argument constructor; a null container means no
		/// registration, and a null key defers the key push to the first operation.
		/// </summary>
		public Kmipserver() : this(null, null){
		}

		public Kmipserver(string rtk) : this(null, rtk) {
		}

		public Kmipserver(IContainer container) : this(container, null) {
		}

		/// <summary>
		/// An empty string means no async operation is pending; otherwise it holds the name of the
		/// one that is running.
		/// </summary>
		private string asyncMethodName = "";

    public Kmipserver(IContainer container, string rtk) {
			// The component is registered with the container before anything else, so it is added
			// even if later setup fails.
			if (container != null) {
				container.Add(this as IComponent);
			}

			// Runs outside the try, so an exception here leaves the constructor unhandled.
			sbx200f.a();
			try {
				syncObj = new object();
		
				// Object creation.
				obj = new sbx200co(this, syncObj);

				// These use the same overloads as the EncoderType, Port and StorageFileName
				// setters: encoder code 0, port 5696 (matching Port's DefaultValue) and an empty
				// storage path. Any sbx200n they raise is swallowed, so construction continues.
				obj.b(0);
				obj.a(5696);
				obj.b("");
			} catch (sbx200n) {
			}
			
			// When this check is true, the key is neither stored nor pushed, even if one was
			// passed in.
			if (sbx200r.d()) {
				rtk_pass = true;
        return;
      }

			// With a key, it is stored, pushed once now and forwarded to sbx200f.a. Without one,
			// rtk_pass stays false and the push waits for the first public operation, using
			// whatever rtk holds at that moment.
			if (rtk != null) {
				this.rtk = rtk;
				// pass the key to the lower level
				sbx200c.a(212, typeof(Kmipserver), rtk);
				rtk_pass = true;
				sbx200f.a(rtk);
				return;
			}
		}

		/// <summary>
		/// lob is released and cleared, so a second call skips it; obj is disposed but not cleared,
		/// so a second Dispose calls obj.Dispose again.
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

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Category("KMIPServer")]
		[Browsable(false)]
		public string RuntimeLicense {
			// A cached non-empty key is returned without any query. Otherwise the lower level is
			// asked, ncallCode's returned value is ignored, and any exception is swallowed.
			// Example: if the query yields null, the getter returns "" and rtk stays null, so the
			// next read queries again. A query yielding "" also returns "" and gets re-queried
			// next time because its length is 0.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int ncallCode = 0;
					rtk = sbx200c.a(212, typeof(Kmipserver), ref ncallCode);
				} catch (Exception) {}
				if (!String.IsNullOrEmpty(rtk)) {
					sbx200f.a(rtk);
				}
				if (rtk == null) return "";
				return rtk;
			}
			set {
				// "-" clears the key and forwards "". A null or empty value is ignored and keeps
				// the current key. Setting never touches rtk_pass, so a new key reaches the
				// deferred push only if that push has not happened yet.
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

		/// <summary>
		/// Cleanup runs only for disposing == true; a call with false does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				MyDispose();
			}
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Each event below is raised from its matching Fire* method. An exception thrown by a
		/// handler does not propagate to the caller; it is reported through OnError.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		[Description("Signifies completion of certificate generation.")]
		public event OnAfterGenerateCertHandler OnAfterGenerateCert;
		[Description("Signifies completion of key generation.")]
		public event OnAfterGenerateKeyHandler OnAfterGenerateKey;
		[Description("Fires when a connected client makes an authentication attempt.")]
		public event OnAuthAttemptHandler OnAuthAttempt;
		[Description("Fires when a certificate generation request is received.")]
		public event OnBeforeGenerateCertHandler OnBeforeGenerateCert;
		[Description("Fires when a key generation request is received.")]
		public event OnBeforeGenerateKeyHandler OnBeforeGenerateKey;
		[Description("Fires when an object destruction request is received.")]
		public event OnDestroyActionHandler OnDestroyAction;
		[Description("Information about any errors that occur during KMIP operations.")]
		public event OnErrorHandler OnError;
		[Description("Handles remote or external signing initiated by the server protocol.")]
		public event OnExternalSignHandler OnExternalSign;
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		[Description("Fires when a request is received from the client.")]
		public event OnRequestHandler OnRequest;
		/// <summary>
		/// Raised on the task's worker thread from StartAsync and StopAsync, never from the
		/// synchronous Start and Stop.
		/// </summary>
		public event OnStartCompletedHandler StartCompleted;
		public event OnStopCompletedHandler StopCompleted;
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// Unlike the other properties there is no try/catch here, so whatever obj throws
			// reaches the caller unchanged.
			get {
				return obj.ft();
			}

			set {
				 obj.h(value);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null) {
				KmipserverSupercoreInterceptEventArgs e = new KmipserverSupercoreInterceptEventArgs();
				e.Charset = obj.ar();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, e);
				} catch (Exception ex) {
					sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError != null) {
						KmipserverErrorEventArgs ev = new KmipserverErrorEventArgs();
						ev._ErrorCode = exc.a();
						ev._Description = exc.b();
						OnError(this, ev);
					}
					// Runs whether or not OnError has a subscriber, but only after it; if the
					// OnError handler itself throws here, that exception escapes and this call is
					// skipped.
					obj.a(exc);
					
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAfterGenerateCert(long connectionId, string uniqueIdentifier) {
			if (OnAfterGenerateCert != null) {
				KmipserverAfterGenerateCertEventArgs e = new KmipserverAfterGenerateCertEventArgs();
				e.Charset = obj.ar();
				e._ConnectionId = connectionId;
				e._UniqueIdentifier = uniqueIdentifier;
				try {
					OnAfterGenerateCert(this, e);
				} catch (Exception ex) {
					sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the AfterGenerateCert event handler: " + ex.Message);
					if (OnError != null) {
						KmipserverErrorEventArgs ev = new KmipserverErrorEventArgs();
						ev._ErrorCode = exc.a();
						ev._Description = exc.b();
						OnError(this, ev);
					}
					obj.a(exc);
					
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAfterGenerateKey(long connectionId, string uniqueIdentifier) {
			if (OnAfterGenerateKey != null) {
				KmipserverAfterGenerateKeyEventArgs e = new KmipserverAfterGenerateKeyEventArgs();
				e.Charset = obj.ar();
				e._ConnectionId = connectionId;
				e._UniqueIdentifier = uniqueIdentifier;
				try {
					OnAfterGenerateKey(this, e);
				} catch (Exception ex) {
					sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the AfterGenerateKey event handler: " + ex.Message);
					if (OnError != null) {
						KmipserverErrorEventArgs ev = new KmipserverErrorEventArgs();
						ev._ErrorCode = exc.a();
						ev._Description = exc.b();
						OnError(this, ev);
					}
					obj.a(exc);
					
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAuthAttempt(long connectionId, string username, string password, bool[] allow) {
			if (OnAuthAttempt != null) {
				KmipserverAuthAttemptEventArgs e = new KmipserverAuthAttemptEventArgs();
				e.Charset = obj.ar();
				e._ConnectionId = connectionId;
				e._Username = username;
				e._Password = password;
				e._Allow = allow[0];
				try {
					OnAuthAttempt(this, e);
				} catch (Exception ex) {
					sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the AuthAttempt event handler: " + ex.Message);
					if (OnError != null) {
						KmipserverErrorEventArgs ev = new KmipserverErrorEventArgs();
						ev._ErrorCode = exc.a();
						ev._Description = exc.b();
						OnError(this, ev);
					}
					obj.a(exc);
					
				}
				allow[0] = e._Allow;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeGenerateCert(long connectionId) {
			if (OnBeforeGenerateCert != null) {
				KmipserverBeforeGenerateCertEventArgs e = new KmipserverBeforeGenerateCertEventArgs();
				e.Charset = obj.ar();
				e._ConnectionId = connectionId;
				try {
					OnBeforeGenerateCert(this, e);
				} catch (Exception ex) {
					sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the BeforeGenerateCert event handler: " + ex.Message);
					if (OnError != null) {
						KmipserverErrorEventArgs ev = new KmipserverErrorEventArgs();
						ev._ErrorCode = exc.a();
						ev._Description = exc.b();
						OnError(this, ev);
					}
					obj.a(exc);
					
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeGenerateKey(long connectionId, string[] keyAlgorithm, int[] keyLength, string[] defaultECCurve) {
			if (OnBeforeGenerateKey != null) {
				KmipserverBeforeGenerateKeyEventArgs e = new KmipserverBeforeGenerateKeyEventArgs();
				e.Charset = obj.ar();
				e._ConnectionId = connectionId;
				e._KeyAlgorithm = keyAlgorithm[0];
				e._KeyLength = keyLength[0];
				e._DefaultECCurve = defaultECCurve[0];
				try {
					OnBeforeGenerateKey(this, e);
				} catch (Exception ex) {
					sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the BeforeGenerateKey event handler: " + ex.Message);
					if (OnError != null) {
						KmipserverErrorEventArgs ev = new KmipserverErrorEventArgs();
						ev._ErrorCode = exc.a();
						ev._Description = exc.b();
						OnError(this, ev);
					}
					obj.a(exc);
					
				}
				keyAlgorithm[0] = e._KeyAlgorithm;
				keyLength[0] = e._KeyLength;
				defaultECCurve[0] = e._DefaultECCurve;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDestroyAction(long connectionId, string uniqueIdentifier, int objectType, int objectState, bool[] remove) {
			if (OnDestroyAction != null) {
				KmipserverDestroyActionEventArgs e = new KmipserverDestroyActionEventArgs();
				e.Charset = obj.ar();
				e._ConnectionId = connectionId;
				e._UniqueIdentifier = uniqueIdentifier;
				e._ObjectType = objectType;
				e._ObjectState = objectState;
				e._Remove = remove[0];
				try {
					OnDestroyAction(this, e);
				} catch (Exception ex) {
					sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the DestroyAction event handler: " + ex.Message);
					if (OnError != null) {
						KmipserverErrorEventArgs ev = new KmipserverErrorEventArgs();
						ev._ErrorCode = exc.a();
						ev._Description = exc.b();
						OnError(this, ev);
					}
					obj.a(exc);
					
				}
				remove[0] = e._Remove;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				KmipserverErrorEventArgs e = new KmipserverErrorEventArgs();
				e.Charset = obj.ar();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					OnError(this, e);
				} catch (Exception ex) {
					sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.a(exc);
					
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				KmipserverExternalSignEventArgs e = new KmipserverExternalSignEventArgs();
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
					sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
					if (OnError != null) {
						KmipserverErrorEventArgs ev = new KmipserverErrorEventArgs();
						ev._ErrorCode = exc.a();
						ev._Description = exc.b();
						OnError(this, ev);
					}
					obj.a(exc);
					
				}
				signedData[0] = e._SignedData;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				KmipserverNotificationEventArgs e = new KmipserverNotificationEventArgs();
				e.Charset = obj.ar();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					OnNotification(this, e);
				} catch (Exception ex) {
					sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null) {
						KmipserverErrorEventArgs ev = new KmipserverErrorEventArgs();
						ev._ErrorCode = exc.a();
						ev._Description = exc.b();
						OnError(this, ev);
					}
					obj.a(exc);
					
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRequest(long connectionId, string operation, string username, bool[] reject) {
			if (OnRequest != null) {
				KmipserverRequestEventArgs e = new KmipserverRequestEventArgs();
				e.Charset = obj.ar();
				e._ConnectionId = connectionId;
				e._Operation = operation;
				e._Username = username;
				e._Reject = reject[0];
				try {
					OnRequest(this, e);
				} catch (Exception ex) {
					sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the Request event handler: " + ex.Message);
					if (OnError != null) {
						KmipserverErrorEventArgs ev = new KmipserverErrorEventArgs();
						ev._ErrorCode = exc.a();
						ev._Description = exc.b();
						OnError(this, ev);
					}
					obj.a(exc);
					
				}
				reject[0] = e._Reject;
			}
		}
		[Description("The default CA certificate.")]
		[Browsable(false)]
		[Category("KMIPServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Certificate CACertificate {
			// Each read builds a new Certificate wrapper around what obj.k() returns, and null
			// maps to null.
			get {
				try {
					sbx200w ret = obj.k();
					return ret != null ? new Certificate(ret) : null;
				} catch (sbx200n ex) {
					throw new SecureBlackboxKmipserverException(ex);
				}
			}

			// null is passed down as a typed null; any other certificate is unwrapped first.
			set {
			       try {
					 obj.a((value != null ? value.Unwrap() : (sbx200w)null));
			       } catch (sbx200n ex) {
				       throw new SecureBlackboxKmipserverException(ex);
				}
			}

		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCACertificate() {
			return CACertificate != null;
		}

		[Browsable(false)]
		[Description("The received certificate request.")]
		[Category("KMIPServer")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CertificateRequest CertificateRequest {
			// Read-only; each read wraps obj.o() in a new CertificateRequest, or returns null.
			get {
				try {
					sbx200a4 ret = obj.o();
					return ret != null ? new CertificateRequest(ret) : null;
				} catch (sbx200n ex) {
					throw new SecureBlackboxKmipserverException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCertificateRequest() {
			return false;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A database of certificates managed by the server.")]
		[Browsable(false)]
		[Category("KMIPServer")]
		public CertificateList CertStorage {
			// Failures here become the base SecureBlackboxException, not the KMIP-specific one
			// used by most other members.
			get {
				try {
					sbx200u ret = obj.m();
					return ret != null ? new CertificateList(ret, false, 0) : null;
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}

			set {
			       try {
					 // The underlying object is cast to sbx200u; a list backed by another type
					 // makes the cast throw InvalidCastException.
					 obj.a((value != null ? (sbx200u)value.GetUnderlyingObject() : (sbx200u)null));
			       } catch (sbx200n ex) {
				       throw new SecureBlackboxException(ex);
				}
			}

		}

		[Description("Provides access to external signing and DC parameters.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Category("KMIPServer")]
		public ExternalCrypto ExternalCrypto {
			// Read-only; each read returns a new wrapper around obj.aa(), or null.
			get {
				try {
					sbx200ab ret = obj.aa();
					return ret != null ? new ExternalCrypto(ret) : null;
				} catch (sbx200n ex) {
					throw new SecureBlackboxKmipserverException(ex);
				}
			}

		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("KMIPServer")]
		[Description("Contains the certificate that has just been generated.")]
		public Certificate GeneratedCert {
			// Works like CACertificate but goes through obj.n() and obj.b(...).
			get {
				try {
					sbx200w ret = obj.n();
					return ret != null ? new Certificate(ret) : null;
				} catch (sbx200n ex) {
					throw new SecureBlackboxKmipserverException(ex);
				}
			}

			set {
			       try {
					 obj.b((value != null ? value.Unwrap() : (sbx200w)null));
			       } catch (sbx200n ex) {
				       throw new SecureBlackboxKmipserverException(ex);
				}
			}

		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeGeneratedCert() {
			return GeneratedCert != null;
		}

		[Browsable(true)]
		[Description("Manages network connection settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("KMIPServer")]
		[ReadOnly(true)]
		public SocketSettings SocketSettings {
			// Read-only; each read returns a new wrapper around obj.y(), or null.
			get {
				try {
					sbx200af ret = obj.y();
					return ret != null ? new SocketSettings(ret) : null;
				} catch (sbx200n ex) {
					throw new SecureBlackboxKmipserverException(ex);
				}
			}

		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[ReadOnly(true)]
		[Category("KMIPServer")]
		[Description("Manages TLS layer settings.")]
		public TLSSettings TLSSettings {
			// Read-only; each read returns a new wrapper around obj.z(), or null.
			get {
				try {
					sbx200ag ret = obj.z();
					return ret != null ? new TLSSettings(ret) : null;
				} catch (sbx200n ex) {
					throw new SecureBlackboxKmipserverException(ex);
				}
			}

		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
			return false;
		}

		[Browsable(false)]
		[Description("A database of registered users.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("KMIPServer")]
		public UserAccountList Users {
			// Works like CertStorage: the setter casts to sbx200ap, and failures map to the base
			// SecureBlackboxException.
			get {
				try {
					sbx200ap ret = obj.j();
					return ret != null ? new UserAccountList(ret, false, 0) : null;
				} catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}

			set {
			       try {
					 obj.a((value != null ? (sbx200ap)value.GetUnderlyingObject() : (sbx200ap)null));
			       } catch (sbx200n ex) {
				       throw new SecureBlackboxException(ex);
				}
			}

		}

		[Description("Indicates if the KMIP server is active and listening to incoming connections.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(false)]
		[Category("KMIPServer")]
		[DefaultValue(false)]
		public bool Active {
			// Reports obj.p() directly and cannot be set here; it changes through Start and Stop.
			get {
				try {
					return obj.p();
				} catch (sbx200n ex) {
					throw new SecureBlackboxKmipserverException(ex);
				}
			}

		}

		[DefaultValue(KmipserverEncoderTypes.etTTLV)]
		[Description("Specifies the KMIP encoder type.")]
		[Category("KMIPServer")]
		[Browsable(true)]
		public KmipserverEncoderTypes EncoderType {
			// The int from obj is cast to the enum without validation, so a code with no named
			// member comes back as a bare numeric enum value.
			get {
				try {
					return (KmipserverEncoderTypes) obj.g();
				} catch (sbx200n ex) {
					throw new SecureBlackboxKmipserverException(ex);
				}
			}

			set {
		try {
			obj.b((int) value);
		} catch (sbx200n ex) {
			throw new SecureBlackboxKmipserverException(ex);
		}
}

		}

		[Category("KMIPServer")]
		[DefaultValue(5696)]
		[Browsable(true)]
		[Description("A port to listen for connections on.")]
		public int Port {
			// The constructor sets 5696, matching DefaultValue.
			get {
				try {
					return obj.f();
				} catch (sbx200n ex) {
					throw new SecureBlackboxKmipserverException(ex);
				}
			}

			set {
		try {
			obj.a(value);
		} catch (sbx200n ex) {
			throw new SecureBlackboxKmipserverException(ex);
		}
}

		}

		[Description("A path to the KMIP object database.")]
		[Browsable(true)]
		[Category("KMIPServer")]
		[DefaultValue("")]
		public string StorageFileName {
			// The constructor starts this as an empty string.
			get {
				try {
					return obj.h();
				} catch (sbx200n ex) {
					throw new SecureBlackboxKmipserverException(ex);
				}
			}

			set {
		try {
			obj.b(value);
		} catch (sbx200n ex) {
			throw new SecureBlackboxKmipserverException(ex);
		}
}

		}

		/// <summary>
		/// "NodeID" must match exactly, case included; it is answered by sbx200d.a() without
		/// touching obj. Any other string is forwarded to obj.ce and its result returned.
		/// </summary>
		public string Config(string configurationString) {
			// If the constructor did not push the key, this pushes it now with the current rtk
			// (possibly null) and marks it done. If the push throws, the flag stays false and the
			// next operation tries again.
			if (!rtk_pass)  {
				sbx200c.a(212, typeof(Kmipserver), rtk);
				rtk_pass = true;
			}
			if (configurationString == "NodeID") return sbx200d.a();

			try {
				return obj.ce(configurationString);
			} catch (sbx200n ex) {
				throw new SecureBlackboxKmipserverException(ex);
			}
		}

		/// <summary>
		/// Forwards the connection id to obj.a(long); the method returns nothing.
		/// </summary>
		public void GetClientCert(long connectionID) {
			if (!rtk_pass)  {
				sbx200c.a(212, typeof(Kmipserver), rtk);
				rtk_pass = true;
			}
			try {
				obj.a(connectionID);
			} catch (sbx200n ex) {
				throw new SecureBlackboxKmipserverException(ex);
			}
		}

		/// <summary>
		/// Forwards the connection id to obj.c(long); the method returns nothing.
		/// </summary>
		public void GetClientCertRequest(long connectionID) {
			if (!rtk_pass)  {
				sbx200c.a(212, typeof(Kmipserver), rtk);
				rtk_pass = true;
			}
			try {
				obj.c(connectionID);
			} catch (sbx200n ex) {
				throw new SecureBlackboxKmipserverException(ex);
			}
		}

		/// <summary>
		/// Forwards the connection id to obj.b(long); the method returns nothing.
		/// </summary>
		public void SetClientCert(long connectionID) {
			if (!rtk_pass)  {
				sbx200c.a(212, typeof(Kmipserver), rtk);
				rtk_pass = true;
			}
			try {
				obj.b(connectionID);
			} catch (sbx200n ex) {
				throw new SecureBlackboxKmipserverException(ex);
			}
		}

		/// <summary>
		/// Runs obj.al() on the calling thread, and failures surface as
		/// SecureBlackboxKmipserverException.
		/// </summary>
		public void Start() {
			if (!rtk_pass)  {
				sbx200c.a(212, typeof(Kmipserver), rtk);
				rtk_pass = true;
			}
				try {
					obj.al();
				} catch (sbx200n ex) {
					throw new SecureBlackboxKmipserverException(ex);
				}
		}

		/// <summary>
		/// Validation and the key push run on the caller's thread; the start itself runs in a task.
		/// </summary>
		public System.Threading.Tasks.Task StartAsync() {
			if (!rtk_pass)  {
				sbx200c.a(212, typeof(Kmipserver), rtk);
				rtk_pass = true;
			}
			// The marker is shared with StopAsync, so calling either one while the other is
			// pending also throws.
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "StartAsync";
			// An sbx200n from obj.al() is captured, not rethrown, so the task still completes
			// successfully and the outcome is visible only through StartCompleted. Other exception
			// types fault the task, but the finally block still runs.
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				sbx200n ex = null;
				try {
			obj.al();
			return;
				} catch (sbx200n e) {
					ex = e;
				} finally {
					// The marker is cleared before StartCompleted fires, so a handler may start
					// another async call.
					asyncMethodName = "";
					if (StartCompleted != null) {
						KmipserverAsyncCompletedEventArgs ev = new KmipserverAsyncCompletedEventArgs();
						// The error fields are filled only on failure, so args without them mean
						// the start succeeded.
						if (ex != null) {
							ev._ErrorCode = ex.a();
							ev._Description = ex.b();
						}
						StartCompleted(this, ev);
					}
				}
			});
		}

		/// <summary>
		/// Synchronous counterpart of Start, running obj.am().
		/// </summary>
		public void Stop() {
			if (!rtk_pass)  {
				sbx200c.a(212, typeof(Kmipserver), rtk);
				rtk_pass = true;
			}
				try {
					obj.am();
				} catch (sbx200n ex) {
					throw new SecureBlackboxKmipserverException(ex);
				}
		}

		/// <summary>
		/// Mirrors StartAsync around obj.am(), reporting through StopCompleted.
		/// </summary>
		public System.Threading.Tasks.Task StopAsync() {
			if (!rtk_pass)  {
				sbx200c.a(212, typeof(Kmipserver), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "StopAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				sbx200n ex = null;
				try {
			obj.am();
			return;
				} catch (sbx200n e) {
					ex = e;
				} finally {
					asyncMethodName = "";
					if (StopCompleted != null) {
						KmipserverAsyncCompletedEventArgs ev = new KmipserverAsyncCompletedEventArgs();
						if (ex != null) {
							ev._ErrorCode = ex.a();
							ev._Description = ex.b();
						}
						StopCompleted(this, ev);
					}
				}
			});
		}

		#region Event handlers and event argument classes

		/// <summary>
		/// These delegates are nested in Kmipserver, so outside code refers to them as
		/// Kmipserver.OnErrorHandler and so on.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, KmipserverSupercoreInterceptEventArgs e);

		public delegate void OnAfterGenerateCertHandler(object sender, KmipserverAfterGenerateCertEventArgs e);

		public delegate void OnAfterGenerateKeyHandler(object sender, KmipserverAfterGenerateKeyEventArgs e);

		public delegate void OnAuthAttemptHandler(object sender, KmipserverAuthAttemptEventArgs e);

		public delegate void OnBeforeGenerateCertHandler(object sender, KmipserverBeforeGenerateCertEventArgs e);

		public delegate void OnBeforeGenerateKeyHandler(object sender, KmipserverBeforeGenerateKeyEventArgs e);

		public delegate void OnDestroyActionHandler(object sender, KmipserverDestroyActionEventArgs e);

		public delegate void OnErrorHandler(object sender, KmipserverErrorEventArgs e);

		public delegate void OnExternalSignHandler(object sender, KmipserverExternalSignEventArgs e);

		public delegate void OnNotificationHandler(object sender, KmipserverNotificationEventArgs e);

		public delegate void OnRequestHandler(object sender, KmipserverRequestEventArgs e);

		public delegate void OnStartCompletedHandler(object sender, KmipserverAsyncCompletedEventArgs e);

		public delegate void OnStopCompletedHandler(object sender, KmipserverAsyncCompletedEventArgs e);

		#endregion

	}
}
