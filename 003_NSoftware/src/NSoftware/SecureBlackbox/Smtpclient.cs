/*
 * Wraps an inner sbx200f7 object as an SMTP client component: each property and operation forwards
 * to it, and sbx200n exceptions from it are rethrown as SecureBlackboxException or
 * SecureBlackboxSmtpclientException. The public Fire* methods build event-argument objects and
 * raise the matching public events, copying in/out values through single-element arrays and
 * sending handler exceptions to OnError and back into obj. Each operation method (Config, Connect,
 * Disconnect, SendMessage and the other Send methods) runs a one-time sbx200c.a check first,
 * guarded by rtk_pass, which the constructor may already have set. The *Async variants run the
 * same inner call on a task, allow one at a time through asyncMethodName, and report sbx200n
 * failures through a *Completed event instead of faulting the task.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// The constructor passes this instance to sbx200f7 along with syncObj. The Fire* methods are
	/// public but hidden from editors with EditorBrowsable(Never), and they are the only shown
	/// places where the events below are raised.
	/// </summary>
	public class Smtpclient : IDisposable, sbx200f6, sbx200p {
		/// <summary>
		/// The inner object behind every property and operation. It is created in the constructor
		/// and disposed in MyDispose.
		/// </summary>
		private sbx200f7 obj;
		/// <summary>
		/// Created once in the constructor and handed to sbx200f7. The SyncRoot property reads and
		/// writes through obj, so its setter never replaces this field.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Key string passed to sbx200c.a and sbx200f.a. It stays null until the constructor
		/// argument, the RuntimeLicense setter or a successful getter lookup fills it.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Once true, operation methods skip their sbx200c.a check. It is set by the constructor
		/// when sbx200r.d() is true or a key is supplied, and otherwise by the first operation
		/// method called.
		/// </summary>
		private bool rtk_pass;
		private readonly static object licenseManagerLock = new object();
		private License lob;
		private static object httpCtx = null;
		
		private static object GetHttpContextBase() {
			return null;
		}
		
		/// <summary>
		/// Returns httpCtx when it is set and otherwise falls back to GetHttpContextBase, which
		/// returns null. Any exception raised during the lookup also yields null.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// The three shorter constructors all delegate to the two-argument one, passing null for
		/// whatever they lack.
		/// </summary>
		public Smtpclient() : this(null, null) { }
		public Smtpclient(string rtk) : this(null, rtk) { }
		public Smtpclient(IContainer container) : this(container, null) { }
		/// <summary>
		/// Order matters: the instance joins the container, sbx200f.a() runs, and only then are
		/// syncObj and obj created. The c, d and e calls with "" go to the same members the Domain,
		/// Password and Username setters use, so those properties start empty to match their
		/// DefaultValue("").
		/// </summary>
		public Smtpclient(IContainer container, string rtk) {
			if (container != null) {
				container.Add(this as IComponent);
			}
	

			sbx200f.a();
			// An sbx200n raised while building or initialising obj is swallowed, so the
			// constructor does not fail with it.
			try {
				syncObj = new object();
				obj = new sbx200f7(this, syncObj);
				obj.c("");
				obj.d("");
				obj.e("");
			} catch(sbx200n) {
			}

			// When sbx200r.d() is true, the check counts as passed and the rtk argument is
			// discarded without being stored, so the RuntimeLicense getter will look the key up
			// later.
			if (sbx200r.d()) {
				rtk_pass = true;
				return;
			}

			// A supplied key is stored, checked immediately through sbx200c.a and handed to
			// sbx200f.a. With no key and sbx200r.d() false, rtk_pass stays false, and the first
			// operation runs the check with a null rtk.
			if (rtk != null) {
				this.rtk = rtk;
				sbx200c.a(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
				sbx200f.a(rtk);
				return;
			}
		}
		
		/// <summary>
		/// lob is disposed and then cleared, so a repeated call skips it. obj is disposed but the
		/// field keeps its reference.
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
		
		// Runtime license accessor.
		[Category("SMTPClient")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// A cached non-empty rtk is returned directly. Otherwise the ref overload of sbx200c.a
			// is queried, its licenseState output is discarded and any exception it throws is
			// ignored. A non-empty result is passed to sbx200f.a, and null becomes "". Example:
			// with no key and a throwing lookup, the getter returns "".
			get {
				if ((rtk != null) && (rtk.Length > 0)) {
					return rtk;
				}
				try {
					int licenseState = 0;
					rtk = sbx200c.a(302, typeof(Smtpclient), ref licenseState);
				}
				catch (Exception) {}
				if (!string.IsNullOrEmpty(rtk)) {
					sbx200f.a(rtk);
				}
				if (rtk != null) {
					return rtk;
				} else {
					return "";
				}
			}
		// "-" clears the stored key and passes "" to sbx200f.a. Null or "" is ignored and the
		// previous key is kept; any other value is stored and forwarded. The setter never touches
		// rtk_pass, so a check that has already run is not repeated with the new key.
		set {
				if (value == "-") {
					rtk = null;
					sbx200f.a("");
					return;
				}
				if ((value != null) && (value.Length > 0)) {
					rtk = value;
					sbx200f.a(rtk);
				}
			}
		}
		
		/// <summary>
		/// Only the disposing path releases resources; with false nothing happens.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				MyDispose();
			}
		} 
		
		/// <summary>
		/// Disposes managed state and then tells the GC to skip finalization for this instance.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			System.GC.SuppressFinalize(this);
		} 
		
		public delegate void OnSupercoreInterceptHandler(object sender, SmtpclientSupercoreInterceptEventArgs e);
		
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		
		
		/// <summary>
		/// With no subscribers no argument object is built and the method returns at once. A
		/// handler exception is wrapped in an sbx200n with code -1 and a message prefixed with the
		/// event name. OnError is raised directly with the values wrappedEx.a() and wrappedEx.b()
		/// return, and the wrapped exception is then handed to obj through the sbx200t cast.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null) {
				SmtpclientSupercoreInterceptEventArgs args = new SmtpclientSupercoreInterceptEventArgs();
				args.Charset = obj.ar();
				args._opId = opId;
				args._id = id;
				args._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, args);
				} catch (Exception ex) {
					sbx200n wrappedEx = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError != null) {
						SmtpclientErrorEventArgs errorArgs = new SmtpclientErrorEventArgs();
						errorArgs._ErrorCode = wrappedEx.a();
						errorArgs._Description = wrappedEx.b();
						OnError(this, errorArgs);
					}
					((sbx200t)obj).a((Exception)wrappedEx);
				}
			}
		}
		
		
		public delegate void OnBeforeAuthHandler(object sender, SmtpclientBeforeAuthEventArgs e);
		
		[Description("Fires before the authentication starts.")]
		public event OnBeforeAuthHandler OnBeforeAuth;
		
		
		/// <summary>
		/// Raised with no payload beyond Charset. Handler exceptions follow the same wrap, OnError
		/// and hand-to-obj path as FireSupercoreIntercept.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeAuth() {
			if (OnBeforeAuth != null) {
				SmtpclientBeforeAuthEventArgs args = new SmtpclientBeforeAuthEventArgs();
				args.Charset = obj.ar();
				try {
					OnBeforeAuth(this, args);
				} catch (Exception ex) {
					sbx200n wrappedEx = new sbx200n(ex, -1, "An unhandled error occurred in the BeforeAuth event handler: " + ex.Message);
					if (OnError != null) {
						SmtpclientErrorEventArgs errorArgs = new SmtpclientErrorEventArgs();
						errorArgs._ErrorCode = wrappedEx.a();
						errorArgs._Description = wrappedEx.b();
						OnError(this, errorArgs);
					}
					((sbx200t)obj).a((Exception)wrappedEx);
				}
			}
		}
		
		
		public delegate void OnCertificateValidateHandler(object sender, SmtpclientCertificateValidateEventArgs e);
		
		[Description("Fires when the server's TLS certificate has to be validated.")]
		public event OnCertificateValidateHandler OnCertificateValidate;
		
		
		/// <summary>
		/// accept is an in/out slot and must hold at least one element. Its current value seeds
		/// args.Accept, and whatever the handler leaves there is written back. Example: accept[0]
		/// is false and the handler sets Accept to true, so the caller sees true. With no
		/// subscribers the array is left untouched.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCertificateValidate(string address, bool[] accept) {
			if (OnCertificateValidate != null) {
				SmtpclientCertificateValidateEventArgs args = new SmtpclientCertificateValidateEventArgs();
				args.Charset = obj.ar();
				args._Address = address;
				args._Accept = accept[0];
				try {
					OnCertificateValidate(this, args);
				} catch (Exception ex) {
					sbx200n wrappedEx = new sbx200n(ex, -1, "An unhandled error occurred in the CertificateValidate event handler: " + ex.Message);
					if (OnError != null) {
						SmtpclientErrorEventArgs errorArgs = new SmtpclientErrorEventArgs();
						errorArgs._ErrorCode = wrappedEx.a();
						errorArgs._Description = wrappedEx.b();
						OnError(this, errorArgs);
					}
					((sbx200t)obj).a((Exception)wrappedEx);
				}
				// This write-back sits after the try/catch, so it also happens when the handler
				// threw, carrying any value it set before throwing.
				accept[0] = args._Accept;
			}
		}
		
		
		public delegate void OnCommandHandler(object sender, SmtpclientCommandEventArgs e);
		
		[Description("Reports a command sent to the server.")]
		public event OnCommandHandler OnCommand;
		
		
		/// <summary>
		/// Passes the command text to handlers, with the usual wrapping of handler exceptions.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCommand(string cmd) {
			if (OnCommand != null) {
				SmtpclientCommandEventArgs args = new SmtpclientCommandEventArgs();
				args.Charset = obj.ar();
				args._Cmd = cmd;
				try {
					OnCommand(this, args);
				} catch (Exception ex) {
					sbx200n wrappedEx = new sbx200n(ex, -1, "An unhandled error occurred in the Command event handler: " + ex.Message);
					if (OnError != null) {
						SmtpclientErrorEventArgs errorArgs = new SmtpclientErrorEventArgs();
						errorArgs._ErrorCode = wrappedEx.a();
						errorArgs._Description = wrappedEx.b();
						OnError(this, errorArgs);
					}
					((sbx200t)obj).a((Exception)wrappedEx);
				}
			}
		}
		
		
		public delegate void OnCommandDataHandler(object sender, SmtpclientCommandDataEventArgs e);
		
		[Description("Returns the data that accompanies the command.")]
		public event OnCommandDataHandler OnCommandData;
		
		
		/// <summary>
		/// Passes the command and its accompanying data together, with the same handler-exception
		/// handling.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCommandData(string cmd, string data) {
			if (OnCommandData != null) {
				SmtpclientCommandDataEventArgs args = new SmtpclientCommandDataEventArgs();
				args.Charset = obj.ar();
				args._Cmd = cmd;
				args._Data = data;
				try {
					OnCommandData(this, args);
				} catch (Exception ex) {
					sbx200n wrappedEx = new sbx200n(ex, -1, "An unhandled error occurred in the CommandData event handler: " + ex.Message);
					if (OnError != null) {
						SmtpclientErrorEventArgs errorArgs = new SmtpclientErrorEventArgs();
						errorArgs._ErrorCode = wrappedEx.a();
						errorArgs._Description = wrappedEx.b();
						OnError(this, errorArgs);
					}
					((sbx200t)obj).a((Exception)wrappedEx);
				}
			}
		}
		
		
		public delegate void OnCommandReplyHandler(object sender, SmtpclientCommandReplyEventArgs e);
		
		[Description("Reports the receipt of a reply to a command.")]
		public event OnCommandReplyHandler OnCommandReply;
		
		
		/// <summary>
		/// Pairs the command with the reply text received for it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCommandReply(string cmd, string reply) {
			if (OnCommandReply != null) {
				SmtpclientCommandReplyEventArgs args = new SmtpclientCommandReplyEventArgs();
				args.Charset = obj.ar();
				args._Cmd = cmd;
				args._Reply = reply;
				try {
					OnCommandReply(this, args);
				} catch (Exception ex) {
					sbx200n wrappedEx = new sbx200n(ex, -1, "An unhandled error occurred in the CommandReply event handler: " + ex.Message);
					if (OnError != null) {
						SmtpclientErrorEventArgs errorArgs = new SmtpclientErrorEventArgs();
						errorArgs._ErrorCode = wrappedEx.a();
						errorArgs._Description = wrappedEx.b();
						OnError(this, errorArgs);
					}
					((sbx200t)obj).a((Exception)wrappedEx);
				}
			}
		}
		
		
		public delegate void OnErrorHandler(object sender, SmtpclientErrorEventArgs e);
		
		[Description("Provides information about errors during SMTP operations.")]
		public event OnErrorHandler OnError;
		
		
		/// <summary>
		/// Unlike the other Fire* methods, a handler exception here is not reported through OnError
		/// again. It only goes to obj, so a failing error handler is not re-entered for its own
		/// failure.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				SmtpclientErrorEventArgs args = new SmtpclientErrorEventArgs();
				args.Charset = obj.ar();
				args._ErrorCode = errorCode;
				args._Description = description;
				try {
					OnError(this, args);
				} catch (Exception ex) {
					sbx200n wrappedEx = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					 ((sbx200t)obj).a((Exception)wrappedEx);
				}
				
			}
		}
		
		
		public delegate void OnExternalSignHandler(object sender, SmtpclientExternalSignEventArgs e);
		
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
		
		
		/// <summary>
		/// signedData is an in/out slot with at least one element. Its current value seeds
		/// args.SignedData, and the handler's value is copied back after the try/catch. The other
		/// arguments travel one way only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				SmtpclientExternalSignEventArgs args = new SmtpclientExternalSignEventArgs();
				args.Charset = obj.ar();
				args._OperationId = operationId;
				args._HashAlgorithm = hashAlgorithm;
				args._Pars = pars;
				args._Data = data;
				args._SignedData = signedData[0];
				try {
					OnExternalSign(this, args);
				} catch (Exception ex) {
					sbx200n wrappedEx = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
					if (OnError != null) {
						SmtpclientErrorEventArgs errorArgs = new SmtpclientErrorEventArgs();
						errorArgs._ErrorCode = wrappedEx.a();
						errorArgs._Description = wrappedEx.b();
						OnError(this, errorArgs);
					}
					((sbx200t)obj).a((Exception)wrappedEx);
				}
				signedData[0] = args._SignedData;
			}
		}
		
		
		public delegate void OnNotificationHandler(object sender, SmtpclientNotificationEventArgs e);
		
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		
		
		/// <summary>
		/// Carries an event ID and parameter string to handlers, with the usual exception wrapping.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				SmtpclientNotificationEventArgs args = new SmtpclientNotificationEventArgs();
				args.Charset = obj.ar();
				args._EventID = eventID;
				args._EventParam = eventParam;
				try {
					OnNotification(this, args);
				} catch (Exception ex) {
					sbx200n wrappedEx = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null) {
						SmtpclientErrorEventArgs errorArgs = new SmtpclientErrorEventArgs();
						errorArgs._ErrorCode = wrappedEx.a();
						errorArgs._Description = wrappedEx.b();
						OnError(this, errorArgs);
					}
					((sbx200t)obj).a((Exception)wrappedEx);
				}
			}
		}
		
		
		public delegate void OnProgressHandler(object sender, SmtpclientProgressEventArgs e);
		
		[Description("Reports the progress of the data transfer operation.")]
		public event OnProgressHandler OnProgress;
		
		
		/// <summary>
		/// cancel works like accept in FireCertificateValidate. Example: total 1000, current 250,
		/// and the handler sets Cancel to true, so cancel[0] becomes true for the caller. total and
		/// current are copied one way.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long total, long current, bool[] cancel) {
			if (OnProgress != null) {
				SmtpclientProgressEventArgs args = new SmtpclientProgressEventArgs();
				args.Charset = obj.ar();
				args._Total = total;
				args._Current = current;
				args._Cancel = cancel[0];
				try {
					OnProgress(this, args);
				} catch (Exception ex) {
					sbx200n wrappedEx = new sbx200n(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
					if (OnError != null) {
						SmtpclientErrorEventArgs errorArgs = new SmtpclientErrorEventArgs();
						errorArgs._ErrorCode = wrappedEx.a();
						errorArgs._Description = wrappedEx.b();
						OnError(this, errorArgs);
					}
					((sbx200t)obj).a((Exception)wrappedEx);
				}
				cancel[0] = args._Cancel;
			}
		}
		/// <summary>
		/// The *Completed events are raised inside the task started by the matching *Async method,
		/// on whatever thread runs that task. They are not raised by the synchronous methods.
		/// </summary>
		public event OnConnectCompletedHandler ConnectCompleted;
		public delegate void OnConnectCompletedHandler(object sender, SmtpclientAsyncCompletedEventArgs e);

		public event OnDisconnectCompletedHandler DisconnectCompleted;
		public delegate void OnDisconnectCompletedHandler(object sender, SmtpclientAsyncCompletedEventArgs e);

		public event OnSendBytesCompletedHandler SendBytesCompleted;
		public delegate void OnSendBytesCompletedHandler(object sender, SmtpclientAsyncCompletedEventArgs e);

		public event OnSendFileCompletedHandler SendFileCompleted;
		public delegate void OnSendFileCompletedHandler(object sender, SmtpclientAsyncCompletedEventArgs e);

		public event OnSendMessageCompletedHandler SendMessageCompleted;
		public delegate void OnSendMessageCompletedHandler(object sender, SmtpclientAsyncCompletedEventArgs e);

		public event OnSendStreamCompletedHandler SendStreamCompleted;
		public delegate void OnSendStreamCompletedHandler(object sender, SmtpclientAsyncCompletedEventArgs e);

		/// <summary>
		/// Both accessors go through obj. Setting this does not change the syncObj field created in
		/// the constructor.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object SyncRoot { get { return obj.ft(); } set { ((sbx200t)obj).h(value); } }
		
		/// <summary>
		/// Each get builds a new CertificateList wrapper around obj's list. Setting null passes
		/// null through, and any other value is unwrapped with GetUnderlyingObject. The
		/// certificate, CRL and OCSP list properties rethrow as SecureBlackboxException, while the
		/// remaining members use SecureBlackboxSmtpclientException.
		/// </summary>
		[Browsable(false)]
		[Category("SMTPClient")]
		[Description("The certificates that must be rejected as trust anchors.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList BlockedCertificates {
			get {
				try {
					sbx200u inner = obj.dv();
					return (inner == null) ? null : new CertificateList(inner, false, 0);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException((sbx200n) (ex));
				}
			}
			set {
				try {
					obj.c(value == null ? null : (sbx200u) (value.GetUnderlyingObject()));
				} catch (sbx200n ex) {
					throw new SecureBlackboxException((sbx200n) (ex));
				}
			}
		}
		/// <summary>
		/// Same wrap and unwrap pattern as BlockedCertificates, backed by obj.dy and obj.d.
		/// </summary>
		[Category("SMTPClient")]
		[Description("The TLS client certificate chain.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList ClientChain {
			get {
				try {
					sbx200u inner = obj.dy();
					return (inner == null) ? null : new CertificateList(inner, false, 0);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException((sbx200n) (ex));
				}
			}
			set {
				try {
					obj.d(value == null ? null : (sbx200u) (value.GetUnderlyingObject()));
				} catch (sbx200n ex) {
					throw new SecureBlackboxException((sbx200n) (ex));
				}
			}
		}
		
		/// <summary>
		/// Read-only. A new ConnectionInfo wrapper is built on each read, or null when obj returns
		/// none.
		/// </summary>
		[Category("SMTPClient")]
		[Description("Returns the details of the underlying network connection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[ReadOnly(true)]
		public ConnectionInfo ConnectionInfo {
			get {
				try {
					sbx200br inner = obj.d3();
					return (inner == null) ? null : new ConnectionInfo(inner);
				} catch (sbx200n ex) {
					throw new SecureBlackboxSmtpclientException((sbx200n) (ex));
				}
			}
		}
		/// <summary>
		/// Returning false keeps the designer from serializing this property. The other
		/// ShouldSerialize* methods that return false do the same.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeConnectionInfo() {
			return false;
		}

		/// <summary>
		/// Read-only wrapper around obj.d4, rebuilt on each read.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Provides access to external signing and DC parameters.")]
		[Category("SMTPClient")]
		[ReadOnly(true)]
		[Browsable(true)]
		public ExternalCrypto ExternalCrypto {
			get {
				try {
					sbx200ab inner = obj.d4();
					return (inner == null) ? null : new ExternalCrypto(inner);
				} catch (sbx200n ex) {
					throw new SecureBlackboxSmtpclientException((sbx200n) (ex));
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Additional certificates for chain validation.")]
		[Category("SMTPClient")]
		public CertificateList KnownCertificates {
			get {
				try {
					sbx200u inner = obj.du();
					return (inner == null) ? null : new CertificateList(inner, false, 0);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException((sbx200n) (ex));
				}
			}
			set {
				try {
					((sbx200bq)(obj)).b(value == null ? null : (sbx200u) (value.GetUnderlyingObject()));
				} catch (sbx200n ex) {
					throw new SecureBlackboxException((sbx200n) (ex));
				}
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Additional CRLs for chain validation.")]
		[Category("SMTPClient")]
		public CRLList KnownCRLs {
			get {
				try {
					sbx200ac inner = obj.dw();
					return (inner == null) ? null : new CRLList(inner, false, 0);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException((sbx200n) (ex));
				}
			}
			set {
				try {
					((sbx200bq)(obj)).a(value == null ? null : (sbx200ac) (value.GetUnderlyingObject()));
				} catch (sbx200n ex) {
					throw new SecureBlackboxException((sbx200n) (ex));
				}
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Additional OCSP responses for chain validation.")]
		[Category("SMTPClient")]
		public OCSPResponseList KnownOCSPs {
			get {
				try {
					sbx200ad inner = obj.dx();
					return (inner == null) ? null : new OCSPResponseList(inner, false, 0);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException((sbx200n) (ex));
				}
			}
			set {
				try {
					((sbx200bq)(obj)).a(value == null ? null : (sbx200ad) (value.GetUnderlyingObject()));
				} catch (sbx200n ex) {
					throw new SecureBlackboxException((sbx200n) (ex));
				}
			}
		}
		[Browsable(false)]
		[Category("SMTPClient")]
		[Description("Contains an e-mail message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MailMessage Message {
			get {
				try {
					sbx200ch inner = obj.n();
					return (inner == null) ? null : new MailMessage(inner);
				} catch (sbx200n ex) {
					throw new SecureBlackboxSmtpclientException((sbx200n) (ex));
				}
			}
			set {
				try {
					obj.a(value == null ? null : ((MailMessage) value).Unwrap());
				} catch (sbx200n ex) {
					throw new SecureBlackboxSmtpclientException((sbx200n) (ex));
				}
			}
		}
		/// <summary>
		/// Serializes Message only when one is set. The check goes through the getter, so it builds
		/// a wrapper and can throw SecureBlackboxSmtpclientException.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeMessage() {
			return (Message != null);
		}
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SMTPClient")]
		[Description("The proxy server settings.")]
		public ProxySettings Proxy {
			get {
				try {
					sbx200ae inner = obj.d0();
					return (inner == null) ? null : new ProxySettings(inner);
				} catch (sbx200n ex) {
					throw new SecureBlackboxSmtpclientException((sbx200n) (ex));
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return false;
		}
		[Browsable(false)]
		[Category("SMTPClient")]
		[Description("The TLS server's certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CertificateList ServerChain {
			get {
				try {
					sbx200u inner = obj.dz();
					return (inner == null) ? null : new CertificateList(inner, true, 0);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException((sbx200n) (ex));
				}
			}
		}
		
		
		[Description("Encapsulates information about the server.")]
		[Category("SMTPClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public SMTPServerInfo ServerInfo {
			get {
				try {
					sbx200f8 inner = obj.p();
					return (inner == null) ? null : new SMTPServerInfo(inner);
				} catch (sbx200n ex) {
					throw new SecureBlackboxSmtpclientException((sbx200n) (ex));
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeServerInfo() {
			return false;
		}
		[Description("Manages network connection settings.")]
		[Category("SMTPClient")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public SocketSettings SocketSettings {
			get {
				try {
					sbx200af inner = obj.d1();
					return (inner == null) ? null : new SocketSettings(inner);
				} catch (sbx200n ex) {
					throw new SecureBlackboxSmtpclientException((sbx200n) (ex));
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}
		
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Description("Manages TLS layer settings.")]
		[Category("SMTPClient")]
		public TLSSettings TLSSettings {
			get {
				try {
					sbx200ag inner = obj.d2();
					return (inner == null) ? null : new TLSSettings(inner);
				} catch (sbx200n ex) {
					throw new SecureBlackboxSmtpclientException((sbx200n) (ex));
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
			return false;
		}

				[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A list of trusted certificates for chain validation.")]
		[Category("SMTPClient")]
		public CertificateList TrustedCertificates {
			get {
				try {
					sbx200u inner = obj.dt();
					return (inner == null) ? null : new CertificateList(inner, false, 0);
				} catch (sbx200n ex) {
					throw new SecureBlackboxException((sbx200n) (ex));
				}
			}
			set {
				try {
					((sbx200bq)(obj)).a(value == null ? null : (sbx200u) (value.GetUnderlyingObject()));
				} catch (sbx200n ex) {
					throw new SecureBlackboxException((sbx200n) (ex));
				}
			}
		}

		[Category("SMTPClient")]
		[Description("The sender host's domain name for HELO/EHLO.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string Domain {
			get {
				try {
					return obj.m();
				} catch (sbx200n ex) {
					throw new SecureBlackboxSmtpclientException((sbx200n) (ex));
				}
			}
			set {
				try {
					obj.c(value);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSmtpclientException((sbx200n) (ex));
				}
			}
		}
		[Category("SMTPClient")]
		[Description("The authentication password.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string Password {
			get {
				try {
					return obj.o();
				} catch (sbx200n ex) {
					throw new SecureBlackboxSmtpclientException((sbx200n) (ex));
				}
			}
			set {
				try {
					obj.d(value);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSmtpclientException((sbx200n) (ex));
				}
			}
		}

		[DefaultValue("")]
		[Browsable(true)]
		[Description("The authentication username.")]
		[Category("SMTPClient")]
		public string Username {
			get {
				try {
					return obj.r();
				} catch (sbx200n ex) {
					throw new SecureBlackboxSmtpclientException((sbx200n) (ex));
				}
			}
			set {
				try {
					obj.e(value);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSmtpclientException((sbx200n) (ex));
				}
			}
		}
		
		
		/// <summary>
		/// The exact, case-sensitive string "NodeID" is answered by sbx200d.a() without consulting
		/// obj. Any other string, including "nodeid", goes to obj.ce.
		/// </summary>
		public string Config(string configurationString) {
			// The one-time check runs before anything else. If sbx200c.a throws, rtk_pass stays
			// false and the exception escapes unconverted, so the next call retries the check.
			if (!rtk_pass) {
				sbx200c.a(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
			}
			if (configurationString == "NodeID") {
				return sbx200d.a();
			}
			try {
				return obj.ce(configurationString);
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxSmtpclientException((sbx200n) (ex));
			}
		}
		/// <summary>
		/// Runs synchronously on the caller's thread. It does not consult asyncMethodName, so it is
		/// not blocked by a pending async call.
		/// </summary>
		public void Connect(string address, int port) {
			if (!rtk_pass) {
				sbx200c.a(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
			}
			try {
				obj.b(address, port);
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxSmtpclientException((sbx200n) (ex));
			}
		}

				/// <summary>
				/// Shared by all six *Async methods. A non-empty value names the call still
				/// running. It is cleared in the task's finally block before the Completed event
				/// fires, so a Completed handler can start the next async call.
				/// </summary>
				private string asyncMethodName = "";
		/// <summary>
		/// The license check and the busy check run on the caller's thread, so their exceptions
		/// come out synchronously rather than through the task. Example: with ConnectAsync still
		/// pending, a call to SendMessageAsync throws InvalidOperationException naming
		/// 'ConnectAsync'.
		/// </summary>
		public Task ConnectAsync(string address, int port) {
			if (!rtk_pass) {
				sbx200c.a(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
			}
            if (!string.IsNullOrEmpty(asyncMethodName)) {
               throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "ConnectAsync";
			#pragma warning disable CS1998
            return Task.Factory.StartNew(() => {
                // Only sbx200n is captured and turned into ErrorCode and Description on the
                // Completed arguments. On success those fields keep their defaults. Other
                // exceptions, and exceptions thrown by a Completed handler, fault the returned
                // task instead.
                sbx200n ex = null;
                try {
                	obj.b(address, port);
					}
					catch (sbx200n sbbEx) {
						ex = sbbEx;
					}
					finally {
						asyncMethodName = "";
						if (ConnectCompleted != null) {
                            SmtpclientAsyncCompletedEventArgs e = new SmtpclientAsyncCompletedEventArgs();
                            if (ex != null) {
                                e._ErrorCode = ex.a();
                                e._Description = ex.b();
                            }
                            ConnectCompleted(this, e);
								}
							}
			}
				);
			#pragma warning restore CS1998
		}
		/// <summary>
		/// Synchronous counterpart of DisconnectAsync; it forwards to obj.j.
		/// </summary>
		public void Disconnect() {
			if (!rtk_pass) {
				sbx200c.a(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
			}
			try {
				obj.j();
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxSmtpclientException((sbx200n) (ex));
			}
		}

		/// <summary>
		/// Follows the ConnectAsync pattern, running obj.j on the task and raising
		/// DisconnectCompleted.
		/// </summary>
		public Task DisconnectAsync() {
			if (!rtk_pass) {
				sbx200c.a(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
			}
            if (!string.IsNullOrEmpty(asyncMethodName)) {
               throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "DisconnectAsync";
			#pragma warning disable CS1998
            return Task.Factory.StartNew(() => {
                sbx200n ex = null;
                try {
                	obj.j();
					}
					catch (sbx200n sbbEx) {
						ex = sbbEx;
					}
					finally {
						asyncMethodName = "";
						if (DisconnectCompleted != null) {
                            SmtpclientAsyncCompletedEventArgs e = new SmtpclientAsyncCompletedEventArgs();
                            if (ex != null) {
                                e._ErrorCode = ex.a();
                                e._Description = ex.b();
                            }
                            DisconnectCompleted(this, e);
								}
							}
			}
				);
			#pragma warning restore CS1998
		}
		/// <summary>
		/// The array is passed straight to obj.a without copying or null checks here.
		/// </summary>
		public void SendBytes(byte[] bytes) {
			if (!rtk_pass) {
				sbx200c.a(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
			}
			try {
				obj.a(bytes);
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxSmtpclientException((sbx200n) (ex));
			}
		}

		/// <summary>
		/// The lambda captures the array reference, so changes the caller makes to its contents
		/// before the task runs are visible to obj.a.
		/// </summary>
		public Task SendBytesAsync(byte[] bytes) {
			if (!rtk_pass) {
				sbx200c.a(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
			}
            if (!string.IsNullOrEmpty(asyncMethodName)) {
               throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "SendBytesAsync";
			#pragma warning disable CS1998
            return Task.Factory.StartNew(() => {
                sbx200n ex = null;
                try {
                	obj.a(bytes);
					}
					catch (sbx200n sbbEx) {
						ex = sbbEx;
					}
					finally {
						asyncMethodName = "";
						if (SendBytesCompleted != null) {
                            SmtpclientAsyncCompletedEventArgs e = new SmtpclientAsyncCompletedEventArgs();
                            if (ex != null) {
                                e._ErrorCode = ex.a();
                                e._Description = ex.b();
                            }
                            SendBytesCompleted(this, e);
								}
							}
			}
				);
			#pragma warning restore CS1998
		}
		/// <summary>
		/// The file name is forwarded unchanged to obj.b.
		/// </summary>
		public void SendFile(string filename) {
			if (!rtk_pass) {
				sbx200c.a(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
			}
			try {
				obj.b(filename);
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxSmtpclientException((sbx200n) (ex));
			}
		}

		/// <summary>
		/// Same pattern as ConnectAsync. The filename is captured when the task is started.
		/// </summary>
		public Task SendFileAsync(string filename) {
			if (!rtk_pass) {
				sbx200c.a(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
			}
            if (!string.IsNullOrEmpty(asyncMethodName)) {
               throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "SendFileAsync";
			#pragma warning disable CS1998
            return Task.Factory.StartNew(() => {
                sbx200n ex = null;
                try {
                	obj.b(filename);
					}
					catch (sbx200n sbbEx) {
						ex = sbbEx;
					}
					finally {
						asyncMethodName = "";
						if (SendFileCompleted != null) {
                            SmtpclientAsyncCompletedEventArgs e = new SmtpclientAsyncCompletedEventArgs();
                            if (ex != null) {
                                e._ErrorCode = ex.a();
                                e._Description = ex.b();
                            }
                            SendFileCompleted(this, e);
								}
							}
			}
				);
			#pragma warning restore CS1998
		}
		/// <summary>
		/// Takes no arguments and forwards to obj.k; whatever it sends comes from obj's state,
		/// which the Message property reads and writes.
		/// </summary>
		public void SendMessage() {
			if (!rtk_pass) {
				sbx200c.a(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
			}
			try {
				obj.k();
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxSmtpclientException((sbx200n) (ex));
			}
		}

		/// <summary>
		/// Same pattern as ConnectAsync, running obj.k and raising SendMessageCompleted.
		/// </summary>
		public Task SendMessageAsync() {
			if (!rtk_pass) {
				sbx200c.a(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
			}
            if (!string.IsNullOrEmpty(asyncMethodName)) {
               throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "SendMessageAsync";
			#pragma warning disable CS1998
            return Task.Factory.StartNew(() => {
                sbx200n ex = null;
                try {
                	obj.k();
					}
					catch (sbx200n sbbEx) {
						ex = sbbEx;
					}
					finally {
						asyncMethodName = "";
						if (SendMessageCompleted != null) {
                            SmtpclientAsyncCompletedEventArgs e = new SmtpclientAsyncCompletedEventArgs();
                            if (ex != null) {
                                e._ErrorCode = ex.a();
                                e._Description = ex.b();
                            }
                            SendMessageCompleted(this, e);
								}
							}
			}
				);
			#pragma warning restore CS1998
		}
		/// <summary>
		/// The stream is forwarded unchanged to obj.a, which binds to the Stream overload.
		/// </summary>
		public void SendStream(Stream stream) {
			if (!rtk_pass) {
				sbx200c.a(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
			}
			try {
				obj.a(stream);
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxSmtpclientException((sbx200n) (ex));
			}
		}

		/// <summary>
		/// The caller must keep the stream open and unused until the task ends, because obj.a reads
		/// it on the task's thread after this method returns.
		/// </summary>
		public Task SendStreamAsync(Stream stream) {
			if (!rtk_pass) {
				sbx200c.a(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
			}
            if (!string.IsNullOrEmpty(asyncMethodName)) {
               throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "SendStreamAsync";
			#pragma warning disable CS1998
            return Task.Factory.StartNew(() => {
                sbx200n ex = null;
                try {
                	obj.a(stream);
					}
					catch (sbx200n sbbEx) {
						ex = sbbEx;
					}
					finally {
						asyncMethodName = "";
						if (SendStreamCompleted != null) {
                            SmtpclientAsyncCompletedEventArgs e = new SmtpclientAsyncCompletedEventArgs();
                            if (ex != null) {
                                e._ErrorCode = ex.a();
                                e._Description = ex.b();
                            }
                            SendStreamCompleted(this, e);
								}
							}
			}
				);
			#pragma warning restore CS1998
		}
	}
}
