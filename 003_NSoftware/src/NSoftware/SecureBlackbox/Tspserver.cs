/*
 * Exposes an inner sbx200gv object as a timestamp server component with designer-visible
 * properties, events, start and stop methods, and one event-args class per event. Property
 * accessors and public methods forward to the inner object and turn its sbx200n exceptions into
 * SecureBlackbox exception types. Before doing that, each public method makes a one-time sbx200c.a
 * call with the stored key, guarded by rtk_pass. The inner object is given this instance at
 * construction. The hidden Fire methods build an args object from raw values, raise the matching
 * event and copy handler-editable values back through single-element arrays. StartAsync and
 * StopAsync share one busy marker, so only one of them can be pending at a time.
 */
namespace nsoftware.SecureBlackbox {
  using System;
  using System.ComponentModel;
  using System.Threading.Tasks;

	/// <summary>
	/// Almost every member reads or writes through obj, so obj must exist before any property,
	/// method or Fire call is used; the constructor assigns it before anything else touches it.
	/// </summary>
	public class Tspserver : IDisposable, sbx200gu, sbx200p {

		/// <summary>
		/// Each handler takes the sender and its own args class; the Fire methods below always pass
		/// this instance as the sender.
		/// </summary>
		public delegate void OnAcceptHandler(object sender, TspserverAcceptEventArgs e);
		public delegate void OnAuthAttemptHandler(object sender, TspserverAuthAttemptEventArgs e);
		public delegate void OnCertificateValidateHandler(object sender, TspserverCertificateValidateEventArgs e);
		public delegate void OnConnectHandler(object sender, TspserverConnectEventArgs e);
		public delegate void OnDisconnectHandler(object sender, TspserverDisconnectEventArgs e);
		public delegate void OnErrorHandler(object sender, TspserverErrorEventArgs e);
		public delegate void OnExternalSignHandler(object sender, TspserverExternalSignEventArgs e);
		public delegate void OnNotificationHandler(object sender, TspserverNotificationEventArgs e);
		public delegate void OnStartCompletedHandler(object sender, TspserverAsyncCompletedEventArgs e);
		public delegate void OnStopCompletedHandler(object sender, TspserverAsyncCompletedEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, TspserverSupercoreInterceptEventArgs e);
		public delegate void OnTLSEstablishedHandler(object sender, TspserverTLSEstablishedEventArgs e);
		public delegate void OnTLSPSKHandler(object sender, TspserverTLSPSKEventArgs e);
		public delegate void OnTLSShutdownHandler(object sender, TspserverTLSShutdownEventArgs e);
		public delegate void OnTimestampRequestHandler(object sender, TspserverTimestampRequestEventArgs e);

		#region Private fields, classes, methods.

		/// <summary>
		/// Inner object that holds all component state. It is created once in the constructor and
		/// disposed in MyDispose, but the field is never cleared.
		/// </summary>
		private sbx200gv obj;
		/// <summary>
		/// Lock object handed to the inner object at construction. SyncRoot reads and replaces the
		/// lock through obj, not through this field.
		/// </summary>
		private object syncObj;

		/// <summary>
		/// Stays null until the constructor, the RuntimeLicense setter or the RuntimeLicense
		/// getter's lookup stores a value; setting RuntimeLicense to "-" returns it to null.
		/// </summary>
		private string rtk;            // Runtime license key
		/// <summary>
		/// Is only ever set to true, never back to false, so once set, every public method skips
		/// its sbx200c.a call for the rest of the instance's life.
		/// </summary>
		private bool rtk_pass;         // Indicates whether we're using a correct design-time version of the assembly.
		/// <summary>
		/// Disposed and set to null in MyDispose when non-null.
		/// </summary>
		private System.ComponentModel.License lob; // license object

		private static readonly object licenseManagerLock = new object();

		static object httpCtx = null;
		private static object GetHttpContextBase()
		{
			return null;
		}
		/// <summary>
		/// Returns httpCtx when it is set and otherwise the null from GetHttpContextBase; any
		/// exception also becomes null, so callers get either an object or null.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Holds "StartAsync" or "StopAsync" while that call's task is pending, and is empty
		/// otherwise. One field serves both methods, so a pending start also makes StopAsync throw,
		/// and the reverse.
		/// </summary>
		private string asyncMethodName = "";

		#endregion

		#region Constructors/Destructor
		/// <summary>
		/// Chains to the full constructor with no container and no key, so the sbx200c.a call is
		/// deferred to the first public method unless sbx200r.d() returns true.
		/// </summary>
		public Tspserver() : this((System.ComponentModel.IContainer)null, (string)null) { }

		/// <summary>Creates new instance of Tspserver</summary>
		/// <param name="rtk">Runtime license string</summary>
		public Tspserver(string rtk) : this((System.ComponentModel.IContainer)null, rtk) { }

		/// <summary>
		/// Designer entry point: registers with the container but supplies no key.
		/// </summary>
		public Tspserver(System.ComponentModel.IContainer container) : this(container, (string)null) { }
		/// <summary>Creates new instance of Tspserver</summary>
		/// <param name="container">IContainer passed to constructor when using designer.</param> <param name="rtk">Runtime license string</summary>
		public Tspserver(System.ComponentModel.IContainer container, string rtk)
		{
			// Registration happens before the inner object exists, so the container already holds
			// this instance if later setup throws.
			if (container != null)
				container.Add(this as System.ComponentModel.IComponent);
      // This call sits outside the try below; an exception from it aborts construction before obj
      // is assigned.
      sbx200f.a();
      // Only sbx200n is caught and ignored. A failing default stops the defaults after it without
      // failing construction, while other exception types propagate.
      try {
        this.syncObj = new object();
        // The inner object receives this instance and the lock object, which is why obj has to be
        // assigned before any property or Fire method is used.
        this.obj = new sbx200gv(this, this.syncObj);

  			 // Each call below writes the same value that the matching property setter writes and
  			 // that its DefaultValue attribute names. They are: Accuracy 0, AuthBasic false,
  			 // AuthDigest false, AuthDigestExpire 20, AuthRealm, DefaultPolicy empty, Endpoint
  			 // "/", Host empty, Port 80, both port range limits 0, SessionTimeout 360000, TSAName
  			 // empty, UseTLS false and WebsiteName.
  			 this.obj.a(0L);
  			 ((sbx200cb)this.obj).b(false);
  			 this.obj.c(false);
  			 this.obj.c(20);
  			 this.obj.k("SecureBlackbox");
  			 this.obj.b("");
  			 this.obj.a("/");
  			 this.obj.l("");
  			 ((sbx200cc)this.obj).e(80);
  			 this.obj.f(0);
  			 this.obj.g(0);
  			 // 360000 milliseconds is six minutes, the SessionTimeout default.
  			 this.obj.i(360000);
  			 this.obj.c("");
  			 this.obj.f(false);
  			 this.obj.m("SecureBlackbox");

} catch (sbx200n) {

}
			// When sbx200r.d() is true the constructor marks rtk_pass and returns here. Any rtk
			// argument is then neither stored nor passed on, and public methods skip their
			// sbx200c.a call.
			if (sbx200r.d())
      {
				this.rtk_pass = true;
			  return;
			}
			// An empty string is not null and also takes this path. The key is stored before the
			// sbx200c.a call, so if that call throws, construction fails with rtk set but rtk_pass
			// still false.
			if (rtk != null)
			{
				this.rtk = rtk;
				sbx200c.a(913, typeof(Tspserver), rtk);
				rtk_pass = true;
				sbx200f.a(rtk);
			}
		}

		/// <summary>
		/// Releases lob and the inner object. lob is set to null, so a repeated call skips it,
		/// while obj keeps its reference and has Dispose called on it again on a repeated call.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
			{
				obj.Dispose();
			}
		}
		#endregion

		#region Public properties
		/// <summary>Runtime license key (derived automatically from the development license).</summary>
    [DefaultValue("")]
		[Browsable(false)]
    [Category("TSPServer")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			// A non-empty stored key is returned as is. Otherwise the getter fetches one through
			// sbx200c.a, ignores any exception, keeps the result in rtk and passes a non-empty
			// result to sbx200f.a. It then returns rtk, or "" when rtk is still null; for example,
			// a throwing lookup leaves rtk null and returns "".
			get {
        if (rtk != null && rtk.Length > 0)
				return rtk;
        try
        {
    			// length only satisfies the ref parameter; its value after the call is not read.
    			int length = 0;
    			rtk = sbx200c.a(913, typeof(Tspserver), ref length);
        }
        catch (Exception) {}
        if (! string.IsNullOrEmpty(rtk))
          sbx200f.a(rtk);
        if (rtk != null)
          return rtk;
        return "";
			} set {
				// "-" clears the key and passes "" to sbx200f.a. Null or empty input is ignored
				// and keeps the current key, and any other value replaces it. None of these
				// branches changes rtk_pass.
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

		#endregion

		#region Destructor/Finalizers

		/// <summary>Disposes of unmanaged resources.</summary>
		protected virtual void Dispose(bool disposing) {
			// Dispose(false) releases nothing. This class declares no finalizer, so only the
			// public Dispose reaches MyDispose.
			if (disposing)
				MyDispose();
		}

		/// <summary>Disposes of unmanaged resources.</summary>
		public void Dispose()
		{
			Dispose(true); // Dispose of unmanaged resources.

			GC.SuppressFinalize(this); //Remove this object from the finalization queue
								   // and prevent finalization code for this object from executing a second time.
		}
		#endregion

		/// <summary>
		/// Each Fire method checks its own delegate for null first. With no handler attached,
		/// nothing is raised and the caller's in/out arrays are left untouched.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		[Description("Reports an incoming connection.")]
		public event OnAcceptHandler OnAccept;
		[Description("Fires when a connected client makes an authentication attempt.")]
		public event OnAuthAttemptHandler OnAuthAttempt;
		[Description("Fires when a client certificate needs to be validated.")]
		public event OnCertificateValidateHandler OnCertificateValidate;
		[Description("Reports an accepted connection.")]
		public event OnConnectHandler OnConnect;
		[Description("Fires to report a disconnected client.")]
		public event OnDisconnectHandler OnDisconnect;
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		[Description("Handles remote or external signing initiated by the server protocol.")]
		public event OnExternalSignHandler OnExternalSign;
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		[Description("Reports an incoming timestamp request.")]
		public event OnTimestampRequestHandler OnTimestampRequest;
		[Description("Reports the setup of a TLS session.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;
		[Description("Requests a pre-shared key for TLS-PSK.")]
		public event OnTLSPSKHandler OnTLSPSK;
		[Description("Reports closure of a TLS session.")]
		public event OnTLSShutdownHandler OnTLSShutdown;
		/// <summary>
		/// These two are raised only from the tasks that StartAsync and StopAsync create, never
		/// from Start or Stop, so their handlers run on that task's thread.
		/// </summary>
		public event OnStartCompletedHandler StartCompleted;
		public event OnStopCompletedHandler StopCompleted;

		#region Events Management
    /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
  	[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Both accessors call the inner object without the sbx200n conversion the other
			// properties use, so its exceptions surface unchanged.
			get {
       return this.obj.ft();
			} set {
        ((sbx200t)this.obj).h(value);
			}
		}


  	/// <summary>
  	/// Copies the raw opId, id and object into the args fields. Nothing is copied back after the
  	/// handler runs, since this method has no array parameter.
  	/// </summary>
  	[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null) {
				TspserverSupercoreInterceptEventArgs e = new TspserverSupercoreInterceptEventArgs();
				e.Charset = this.obj.ar();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
        // An exception from the handler is wrapped in an sbx200n with code -1 and a message naming
        // the event. It is raised through OnError with only code and description set, so
        // ConnectionId stays 0, and then handed to the inner object through its sbx200t view. The
        // other Fire methods repeat this pattern.
        try {
  				OnSupercoreIntercept(this, e);
        }
        catch (Exception ex) {
          sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          if (OnError != null) {
            TspserverErrorEventArgs e1 = new TspserverErrorEventArgs();
            e1._ErrorCode = ex2.a();
            e1._Description = ex2.b();

          	// OnError is called without its own try here. If it throws, that exception leaves this
          	// method and skips the hand-off to the inner object below.
          	OnError(this, e1);
          }
          ((sbx200t)this.obj).a(ex2);
        }
			}
		}

  	/// <summary>
  	/// The decision travels in accept[0]: its value seeds Accept, the handler may change it, and it
  	/// is written back afterwards. accept must therefore have at least one element whenever a
  	/// handler is attached.
  	/// </summary>
  	[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAccept(string remoteAddress, int remotePort, bool[] accept) {
			if (OnAccept != null) {
				TspserverAcceptEventArgs e = new TspserverAcceptEventArgs();
				e.Charset = this.obj.ar();
				e._RemoteAddress = remoteAddress;
				e._RemotePort = remotePort;
				e._Accept = accept[0];
        try {
  				OnAccept(this, e);
        }
        catch (Exception ex) {
          sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the Accept event handler: " + ex.Message);
          if (OnError != null) {
            TspserverErrorEventArgs e1 = new TspserverErrorEventArgs();
            e1._ErrorCode = ex2.a();
            e1._Description = ex2.b();

          	OnError(this, e1);
          }
          ((sbx200t)this.obj).a(ex2);
        }
				// Runs after a handler exception too, so a change the handler made before throwing
				// still reaches the caller.
				accept[0] = e._Accept;
			}
		}

  	/// <summary>
  	/// allow[0] seeds Allow and receives the handler's result. Username and password are handed to
  	/// the handler exactly as received, with no checks in this method.
  	/// </summary>
  	[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAuthAttempt(long connectionID, string username, string password, bool[] allow) {
			if (OnAuthAttempt != null) {
				TspserverAuthAttemptEventArgs e = new TspserverAuthAttemptEventArgs();
				e.Charset = this.obj.ar();
				e._ConnectionID = connectionID;
				e._Username = username;
				e._Password = password;
				e._Allow = allow[0];
        try {
  				OnAuthAttempt(this, e);
        }
        catch (Exception ex) {
          sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the AuthAttempt event handler: " + ex.Message);
          if (OnError != null) {
            TspserverErrorEventArgs e1 = new TspserverErrorEventArgs();
            e1._ErrorCode = ex2.a();
            e1._Description = ex2.b();

          	OnError(this, e1);
          }
          ((sbx200t)this.obj).a(ex2);
        }
				// Written back whether the handler returned normally or threw, as in FireAccept.
				allow[0] = e._Allow;
			}
		}

  	/// <summary>
  	/// Uses the same single-element round trip as FireAccept, but identifies the client by
  	/// connection ID rather than address and port.
  	/// </summary>
  	[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCertificateValidate(long connectionID, bool[] accept) {
			if (OnCertificateValidate != null) {
				TspserverCertificateValidateEventArgs e = new TspserverCertificateValidateEventArgs();
				e.Charset = this.obj.ar();
				e._ConnectionID = connectionID;
				e._Accept = accept[0];
        try {
  				OnCertificateValidate(this, e);
        }
        catch (Exception ex) {
          sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the CertificateValidate event handler: " + ex.Message);
          if (OnError != null) {
            TspserverErrorEventArgs e1 = new TspserverErrorEventArgs();
            e1._ErrorCode = ex2.a();
            e1._Description = ex2.b();

          	OnError(this, e1);
          }
          ((sbx200t)this.obj).a(ex2);
        }
				accept[0] = e._Accept;
			}
		}

  	/// <summary>
  	/// Report-only event: with no array parameter, nothing the handler does can change what the
  	/// caller sees.
  	/// </summary>
  	[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnect(long connectionID, string remoteAddress, int remotePort) {
			if (OnConnect != null) {
				TspserverConnectEventArgs e = new TspserverConnectEventArgs();
				e.Charset = this.obj.ar();
				e._ConnectionID = connectionID;
				e._RemoteAddress = remoteAddress;
				e._RemotePort = remotePort;
        try {
  				OnConnect(this, e);
        }
        catch (Exception ex) {
          sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the Connect event handler: " + ex.Message);
          if (OnError != null) {
            TspserverErrorEventArgs e1 = new TspserverErrorEventArgs();
            e1._ErrorCode = ex2.a();
            e1._Description = ex2.b();

          	OnError(this, e1);
          }
          ((sbx200t)this.obj).a(ex2);
        }
			}
		}

  	/// <summary>
  	/// Report-only like FireConnect; the handler receives only the connection ID.
  	/// </summary>
  	[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnect(long connectionID) {
			if (OnDisconnect != null) {
				TspserverDisconnectEventArgs e = new TspserverDisconnectEventArgs();
				e.Charset = this.obj.ar();
				e._ConnectionID = connectionID;
        try {
  				OnDisconnect(this, e);
        }
        catch (Exception ex) {
          sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
          if (OnError != null) {
            TspserverErrorEventArgs e1 = new TspserverErrorEventArgs();
            e1._ErrorCode = ex2.a();
            e1._Description = ex2.b();

          	OnError(this, e1);
          }
          ((sbx200t)this.obj).a(ex2);
        }
			}
		}

  	/// <summary>
  	/// Unlike the other Fire methods, this one fills ConnectionId and does not raise OnError again
  	/// when the handler throws. Raising it again would call the failing handler from its own
  	/// failure, so the wrapped exception goes only to the inner object.
  	/// </summary>
  	[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(long connectionId, int errorCode, string description) {
			if (OnError != null) {
				TspserverErrorEventArgs e = new TspserverErrorEventArgs();
				e.Charset = this.obj.ar();
				e._ConnectionId = connectionId;
				e._ErrorCode = errorCode;
				e._Description = description;
        try {
  				OnError(this, e);
        }
        catch (Exception ex) {
          sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          ((sbx200t)this.obj).a(ex2);
        }
			}
		}

  	/// <summary>
  	/// signedData[0] seeds SignedData and carries the handler's output back. The other five values
  	/// are read-only to the handler.
  	/// </summary>
  	[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				TspserverExternalSignEventArgs e = new TspserverExternalSignEventArgs();
				e.Charset = this.obj.ar();
				e._ConnectionID = connectionID;
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];
        try {
  				OnExternalSign(this, e);
        }
        catch (Exception ex) {
          sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
          if (OnError != null) {
            TspserverErrorEventArgs e1 = new TspserverErrorEventArgs();
            e1._ErrorCode = ex2.a();
            e1._Description = ex2.b();

          	OnError(this, e1);
          }
          ((sbx200t)this.obj).a(ex2);
        }
				// Copied back even after a handler exception, so a value set before the throw
				// reaches the caller.
				signedData[0] = e._SignedData;
			}
		}

  	[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				TspserverNotificationEventArgs e = new TspserverNotificationEventArgs();
				e.Charset = this.obj.ar();
				e._EventID = eventID;
				e._EventParam = eventParam;
        try {
  				OnNotification(this, e);
        }
        catch (Exception ex) {
          sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (OnError != null) {
            TspserverErrorEventArgs e1 = new TspserverErrorEventArgs();
            e1._ErrorCode = ex2.a();
            e1._Description = ex2.b();

          	OnError(this, e1);
          }
          ((sbx200t)this.obj).a(ex2);
        }
			}
		}

  	/// <summary>
  	/// Two values make the round trip: time[0] and accept[0] seed Time and Accept and receive the
  	/// handler's values afterwards. messageImprint is assigned by reference, so the handler and the
  	/// caller see the same byte array.
  	/// </summary>
  	[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTimestampRequest(long connectionId, string hashAlgorithm, System.Byte[] messageImprint, string[] time, bool[] accept) {
			if (OnTimestampRequest != null) {
				TspserverTimestampRequestEventArgs e = new TspserverTimestampRequestEventArgs();
				e.Charset = this.obj.ar();
				e._ConnectionId = connectionId;
				e._HashAlgorithm = hashAlgorithm;
				e._MessageImprint = messageImprint;
				e._Time = time[0];
				e._Accept = accept[0];
        try {
  				OnTimestampRequest(this, e);
        }
        catch (Exception ex) {
          sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the TimestampRequest event handler: " + ex.Message);
          if (OnError != null) {
            TspserverErrorEventArgs e1 = new TspserverErrorEventArgs();
            e1._ErrorCode = ex2.a();
            e1._Description = ex2.b();

          	OnError(this, e1);
          }
          ((sbx200t)this.obj).a(ex2);
        }
				// Time is written first, then Accept; both writes also happen after a handler
				// exception.
				time[0] = e._Time;
				accept[0] = e._Accept;
			}
		}

  	/// <summary>
  	/// Report-only; the handler receives only the connection ID.
  	/// </summary>
  	[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSEstablished(long connectionID) {
			if (OnTLSEstablished != null) {
				TspserverTLSEstablishedEventArgs e = new TspserverTLSEstablishedEventArgs();
				e.Charset = this.obj.ar();
				e._ConnectionID = connectionID;
        try {
  				OnTLSEstablished(this, e);
        }
        catch (Exception ex) {
          sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
          if (OnError != null) {
            TspserverErrorEventArgs e1 = new TspserverErrorEventArgs();
            e1._ErrorCode = ex2.a();
            e1._Description = ex2.b();

          	OnError(this, e1);
          }
          ((sbx200t)this.obj).a(ex2);
        }
			}
		}

  	/// <summary>
  	/// PSK[0] and ciphersuite[0] both round-trip through the args. Both arrays need at least one
  	/// element even when the handler sets neither value.
  	/// </summary>
  	[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite) {
			if (OnTLSPSK != null) {
				TspserverTLSPSKEventArgs e = new TspserverTLSPSKEventArgs();
				e.Charset = this.obj.ar();
				e._ConnectionID = connectionID;
				e._Identity = identity;
				e._PSK = PSK[0];
				e._Ciphersuite = ciphersuite[0];
        try {
  				OnTLSPSK(this, e);
        }
        catch (Exception ex) {
          sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
          if (OnError != null) {
            TspserverErrorEventArgs e1 = new TspserverErrorEventArgs();
            e1._ErrorCode = ex2.a();
            e1._Description = ex2.b();

          	OnError(this, e1);
          }
          ((sbx200t)this.obj).a(ex2);
        }
				PSK[0] = e._PSK;
				ciphersuite[0] = e._Ciphersuite;
			}
		}

  	/// <summary>
  	/// Report-only, the counterpart of FireTLSEstablished for the end of a session.
  	/// </summary>
  	[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSShutdown(long connectionID) {
			if (OnTLSShutdown != null) {
				TspserverTLSShutdownEventArgs e = new TspserverTLSShutdownEventArgs();
				e.Charset = this.obj.ar();
				e._ConnectionID = connectionID;
        try {
  				OnTLSShutdown(this, e);
        }
        catch (Exception ex) {
          sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
          if (OnError != null) {
            TspserverErrorEventArgs e1 = new TspserverErrorEventArgs();
            e1._ErrorCode = ex2.a();
            e1._Description = ex2.b();

          	OnError(this, e1);
          }
          ((sbx200t)this.obj).a(ex2);
        }
			}
		}

		#endregion

    /// <summary>Provides access to external signing and DC parameters.</summary>
    [Browsable(true)]
    [Category("TSPServer")]
    [Description("Provides access to external signing and DC parameters.")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public ExternalCrypto ExternalCrypto
    {
      // Each read builds a new ExternalCrypto wrapper around the inner object's value, or returns
      // null when that value is null. Settings are changed through the returned object, since
      // there is no setter.
      get
      {
        try
        {
          sbx200ab ret = this.obj.bc();
          return (ret != null)?new ExternalCrypto(ret):null;
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxTspserverException(ex);
        }
      }
    }
    /// <summary>
    /// Designer serialization looks this method up by name; returning false keeps this read-only
    /// settings object out of generated code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() { return false; }

    /// <summary>Populates the pinned client details.</summary>
    [Browsable(false)]
    [Category("TSPServer")]
    [Description("Populates the pinned client details.")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TLSClientEntry PinnedClient
    {
      // Each read creates a new TLSClientEntry, so two reads never return the same reference even
      // when nothing changed.
      get
      {
        try
        {
          sbx200bn ret = this.obj.a9();
          return (ret != null)?new TLSClientEntry(ret):null;
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxTspserverException(ex);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializePinnedClient() { return false; }

    /// <summary>Contains the certificate chain of the pinned client.</summary>
    [Browsable(false)]
    [Category("TSPServer")]
    [Description("Contains the certificate chain of the pinned client.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public CertificateList PinnedClientChain
    {
      // Only this list is built with true as the second CertificateList argument. Failures here
      // surface as SecureBlackboxException rather than the Tspserver-specific type.
      get
      {
        try
        {
          sbx200u ret = this.obj.bb();
          return (ret != null)?new CertificateList(ret, true, 0):null;
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>The server's TLS certificates.</summary>
    [Browsable(false)]
    [Category("TSPServer")]
    [Description("The server's TLS certificates.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList ServerCertificates
    {
      // Reads wrap the inner list anew each time, passing false as the second argument, or return
      // null when the inner list is null.
      get
      {
        try
        {
          sbx200u ret = this.obj.aw();
          return (ret != null)?new CertificateList(ret, false, 0):null;
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set
      {
        try
        {
          // The list's underlying object is cast to sbx200u, and a null list is passed on as null.
          // A failed cast throws InvalidCastException, which the sbx200n catch does not convert.
          this.obj.c((value != null)?(sbx200u)value.GetUnderlyingObject():null);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>The certificate to be used for signing.</summary>
    [Browsable(false)]
    [Category("TSPServer")]
    [Description("The certificate to be used for signing.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Certificate SigningCertificate
    {
      // The getter wraps the inner certificate in a new Certificate on each read. The setter
      // passes value.Unwrap(), or null when value is null.
      get
      {
        try
        {
          sbx200w ret = this.obj.f();
          return (ret != null)?new Certificate(ret):null;
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxTspserverException(ex);
        }
      }
      set
      {
        try
        {
          this.obj.a((value != null)?value.Unwrap():null);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxTspserverException(ex);
        }
      }
    }
    /// <summary>
    /// Calls the SigningCertificate getter, so the designer writes the property only when the inner
    /// object holds a certificate, unlike the settings objects that are never written.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSigningCertificate() { return (SigningCertificate != null); }

    /// <summary>The signing certificate chain.</summary>
    [Browsable(false)]
    [Category("TSPServer")]
    [Description("The signing certificate chain.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList SigningChain
    {
      // Same wrapping as ServerCertificates. The setter picks the sbx200u overload of a by
      // argument type, apart from the long and string overloads used by Accuracy and Endpoint.
      get
      {
        try
        {
          sbx200u ret = this.obj.g();
          return (ret != null)?new CertificateList(ret, false, 0):null;
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set
      {
        try
        {
          this.obj.a((value != null)?(sbx200u)value.GetUnderlyingObject():null);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>Manages network connection settings.</summary>
    [Browsable(true)]
    [Category("TSPServer")]
    [Description("Manages network connection settings.")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public SocketSettings SocketSettings
    {
      // Read-only wrapper, created anew on each read; socket options are changed on the returned
      // object.
      get
      {
        try
        {
          sbx200af ret = this.obj.a3();
          return (ret != null)?new SocketSettings(ret):null;
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxTspserverException(ex);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings() { return false; }

    /// <summary>Manages TLS layer settings.</summary>
    [Browsable(true)]
    [Category("TSPServer")]
    [Description("Manages TLS layer settings.")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public TLSSettings TLSSettings
    {
      // Read-only wrapper, created anew on each read; TLS options are changed on the returned
      // object.
      get
      {
        try
        {
          sbx200ag ret = this.obj.a2();
          return (ret != null)?new TLSSettings(ret):null;
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxTspserverException(ex);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings() { return false; }

    /// <summary>Provides a list of registered users.</summary>
    [Browsable(false)]
    [Category("TSPServer")]
    [Description("Provides a list of registered users.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public UserAccountList Users
    {
      // Reads wrap the inner account list with false as the second argument, or return null when
      // it is null.
      get
      {
        try
        {
          sbx200ap ret = this.obj.y();
          return (ret != null)?new UserAccountList(ret, false, 0):null;
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set
      {
        try
        {
          // The underlying object is cast to sbx200ap, and a null list is passed on as null.
          this.obj.a((value != null)?(sbx200ap)value.GetUnderlyingObject():null);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

		/// <summary>The accuracy of the server time, in microseconds.</summary>
    [Browsable(true)]
		[DefaultValue(0L)]
    [Category("TSPServer")]
    [Description("The accuracy of the server time, in microseconds.")]
		public long Accuracy {
			// Defaults to 0 through the constructor; the value is passed as a long with no range
			// check here.
			get {
				try {
					return this.obj.m();
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			} set {
				try {
					this.obj.a(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			}
		}

		/// <summary>Indicates whether the server is active and is listening to new connections.</summary>
    [Browsable(false)]
		[DefaultValue(false)]
    [Category("TSPServer")]
    [Description("Indicates whether the server is active and is listening to new connections.")]
    [ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Active {
			// No setter exists; the value is read from the inner object each time.
			get {
				try {
					return this.obj.am();
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			}
		}

		/// <summary>Enables or disables basic authentication.</summary>
    [Browsable(true)]
		[DefaultValue(false)]
    [Category("TSPServer")]
    [Description("Enables or disables basic authentication.")]
		public bool AuthBasic {
			// The setter calls b through the sbx200cb view of obj, the same call the constructor
			// uses for the false default.
			get {
				try {
					return this.obj.ad();
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			} set {
				try {
					((sbx200cb)this.obj).b(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			}
		}

		/// <summary>Enables or disables digest authentication.</summary>
    [Browsable(true)]
		[DefaultValue(false)]
    [Category("TSPServer")]
    [Description("Enables or disables digest authentication.")]
		public bool AuthDigest {
			// Shares the setter name c with AuthDigestExpire and TSAName; only the bool argument
			// type selects this setting.
			get {
				try {
					return this.obj.ae();
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			} set {
				try {
					this.obj.c(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			}
		}

		/// <summary>Specifies digest expiration time for digest authentication.</summary>
    [Browsable(true)]
		[DefaultValue(20)]
    [Category("TSPServer")]
    [Description("Specifies digest expiration time for digest authentication.")]
		public int AuthDigestExpire {
			get {
				try {
					return this.obj.ah();
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			} set {
				// Calls the int overload of c. Passing a bool or string instead would reach
				// AuthDigest or TSAName, so the argument type must stay int.
				try {
					this.obj.c(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			}
		}

		/// <summary>Specifies authentication realm for digest and NTLM authentication.</summary>
    [Browsable(true)]
		[DefaultValue("SecureBlackbox")]
    [Category("TSPServer")]
    [Description("Specifies authentication realm for digest and NTLM authentication.")]
		public string AuthRealm {
			// Defaults to "SecureBlackbox" through the constructor.
			get {
				try {
					return this.obj.ab();
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			} set {
				try {
					this.obj.k(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			}
		}

		/// <summary>Indicates the bound listening port.</summary>
    [Browsable(false)]
		[DefaultValue(0)]
    [Category("TSPServer")]
    [Description("Indicates the bound listening port.")]
    [ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int BoundPort {
			// No setter exists; the value is read from the inner object each time.
			get {
				try {
					return this.obj.au();
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			}
		}

		/// <summary>Specifies the default TSA policy.</summary>
    [Browsable(true)]
		[DefaultValue("")]
    [Category("TSPServer")]
    [Description("Specifies the default TSA policy.")]
		public string DefaultPolicy {
			// Defaults to an empty string through the constructor.
			get {
				try {
					return this.obj.j();
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			} set {
				try {
					this.obj.b(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			}
		}

		/// <summary>Specifies the resource address of the TSA endpoint.</summary>
    [Browsable(true)]
		[DefaultValue("/")]
    [Category("TSPServer")]
    [Description("Specifies the resource address of the TSA endpoint.")]
		public string Endpoint {
			// Defaults to "/" through the constructor.
			get {
				try {
					return this.obj.h();
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			} set {
				try {
					this.obj.a(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			}
		}

  /// <summary>Indicates the endpoint where the error originates from.</summary>
  [Browsable(false)]
  [DefaultValue(TspserverErrorOrigins.eoLocal)]
  [Category("TSPServer")]
  [Description("Indicates the endpoint where the error originates from.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public TspserverErrorOrigins ErrorOrigin {
    // The int from the inner object is cast without a range check, so a number outside
    // TspserverErrorOrigins still comes back typed as that enum. The setter sends the enum's
    // numeric value.
    get {
      try {
        return (TspserverErrorOrigins) this.obj.a6();
      }
      catch (sbx200n ex) {
        throw new SecureBlackboxTspserverException(ex);
      }
    }
    set {
      try {
        this.obj.k((int) value);
      }
      catch (sbx200n ex) {
        throw new SecureBlackboxTspserverException(ex);
      }
    }
  }

  /// <summary>The severity of the error that happened.</summary>
  [Browsable(false)]
  [DefaultValue(TspserverErrorSeverities.esWarning)]
  [Category("TSPServer")]
  [Description("The severity of the error that happened.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public TspserverErrorSeverities ErrorSeverity {
    // Same unchecked int cast as ErrorOrigin, here to TspserverErrorSeverities.
    get {
      try {
        return (TspserverErrorSeverities) this.obj.a7();
      }
      catch (sbx200n ex) {
        throw new SecureBlackboxTspserverException(ex);
      }
    }
    set {
      try {
        this.obj.l((int) value);
      }
      catch (sbx200n ex) {
        throw new SecureBlackboxTspserverException(ex);
      }
    }
  }

		/// <summary>The host to bind the listening port to.</summary>
    [Browsable(true)]
		[DefaultValue("")]
    [Category("TSPServer")]
    [Description("The host to bind the listening port to.")]
		public string Host {
			// Defaults to an empty string through the constructor.
			get {
				try {
					return this.obj.ao();
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			} set {
				try {
					this.obj.l(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			}
		}

		/// <summary>Specifies the port number to listen for connections on.</summary>
    [Browsable(true)]
		[DefaultValue(80)]
    [Category("TSPServer")]
    [Description("Specifies the port number to listen for connections on.")]
		public int Port {
			// The getter reads at() directly, while the setter goes through the sbx200cc view, the
			// same call the constructor uses to set 80.
			get {
				try {
					return this.obj.at();
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			} set {
				try {
					((sbx200cc)this.obj).e(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			}
		}

		/// <summary>Specifies the lower limit of the listening port range for incoming connections.</summary>
    [Browsable(true)]
		[DefaultValue(0)]
    [Category("TSPServer")]
    [Description("Specifies the lower limit of the listening port range for incoming connections.")]
		public int PortRangeFrom {
			// Defaults to 0 through the constructor, as does PortRangeTo.
			get {
				try {
					return this.obj.ay();
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			} set {
				try {
					this.obj.f(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			}
		}

		/// <summary>Specifies the upper limit of the listening port range for incoming connections.</summary>
    [Browsable(true)]
		[DefaultValue(0)]
    [Category("TSPServer")]
    [Description("Specifies the upper limit of the listening port range for incoming connections.")]
		public int PortRangeTo {
			// Defaults to 0 through the constructor; no ordering against PortRangeFrom is checked
			// here.
			get {
				try {
					return this.obj.az();
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			} set {
				try {
					this.obj.g(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			}
		}

		/// <summary>Specifies the default session timeout value in milliseconds.</summary>
    [Browsable(true)]
		[DefaultValue(360000)]
    [Category("TSPServer")]
    [Description("Specifies the default session timeout value in milliseconds.")]
		public int SessionTimeout {
			// In milliseconds; the constructor default of 360000 is six minutes.
			get {
				try {
					return this.obj.a0();
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			} set {
				try {
					this.obj.i(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			}
		}

		/// <summary>Specifies the name of TSA.</summary>
    [Browsable(true)]
		[DefaultValue("")]
    [Category("TSPServer")]
    [Description("Specifies the name of TSA.")]
		public string TSAName {
			// Uses the string overload of c, apart from the bool and int overloads behind
			// AuthDigest and AuthDigestExpire.
			get {
				try {
					return this.obj.k();
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			} set {
				try {
					this.obj.c(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			}
		}

		/// <summary>Enables or disables the TLS requirement.</summary>
    [Browsable(true)]
		[DefaultValue(false)]
    [Category("TSPServer")]
    [Description("Enables or disables the TLS requirement.")]
		public bool UseTLS {
			// The setter calls f with a bool; PortRangeFrom's setter calls f with an int, so the
			// argument type alone picks the setting.
			get {
				try {
					return this.obj.ax();
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			} set {
				try {
					this.obj.f(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			}
		}

		/// <summary>Specifies the web site name to use in the certificate.</summary>
    [Browsable(true)]
		[DefaultValue("SecureBlackbox")]
    [Category("TSPServer")]
    [Description("Specifies the web site name to use in the certificate.")]
		public string WebsiteName {
			// @as escapes the C# keyword so the inner member can be called by that name.
			get {
				try {
					return this.obj.@as();
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			} set {
				try {
					this.obj.m(value);
				} catch (sbx200n ex) {
					throw new SecureBlackboxTspserverException(ex);
				}
			}
		}

		#region Public methods.
		/// <summary>Configures a component for use.</summary>
		/// <param name="configurationString">A string containing configuration information.</param>
		public string Config(string configurationString) {
			// Calls sbx200c.a with the current rtk only while rtk_pass is false, then sets
			// rtk_pass, so later calls on this instance skip it. If sbx200c.a throws, rtk_pass
			// stays false and the next public call tries again; every public method below repeats
			// this block.
			if (! rtk_pass) {
				sbx200c.a(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			// Only the exact, case-sensitive string "NodeID" is answered by sbx200d.a() without
			// touching the inner object. For example, "nodeid" or any other string goes to obj.ce.
			if ("NodeID" == configurationString)
				return sbx200d.a();
			try {
				return this.obj.ce(configurationString);
			} catch (sbx200n ex) {
				throw new SecureBlackboxTspserverException(ex);
			}
		}

		/// <summary>Closes the connection with a client.</summary>
		/// <param name="connectionId">The connection ID, as provided to the OnAccept event.</param>
		/// <param name="forced">A value indicating whether the connection must be closed without waiting for all submitted data to be sent.</param>
		public void DropClient(long connectionId, bool forced) {
			// Goes through the sbx200cc view of obj; forced is passed through unchanged.
			if (! rtk_pass) {
				sbx200c.a(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			try {
				((sbx200cc)this.obj).a(connectionId, forced);
			} catch (sbx200n ex) {
				throw new SecureBlackboxTspserverException(ex);
			}
		}

		/// <summary>Returns raw request bytes.</summary>
		/// <param name="connectionId">The connection ID, as provided to the OnAccept event.</param>
		public System.Byte[] GetRequestBytes(long connectionId) {
			// The byte array comes straight from the inner object for the given connection ID.
			if (! rtk_pass) {
				sbx200c.a(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			try {
				return this.obj.c(connectionId);
			} catch (sbx200n ex) {
				throw new SecureBlackboxTspserverException(ex);
			}
		}

		/// <summary>Returns a particular header from a processed HTTP request.</summary>
		/// <param name="connectionId">The connection ID, as provided to the OnAccept event.</param>
		/// <param name="headerName">The header name.</param>
		public string GetRequestHeader(long connectionId, string headerName) {
			// Both the connection ID and the header name are passed unchanged to the inner object.
			if (! rtk_pass) {
				sbx200c.a(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			try {
				return this.obj.c(connectionId, headerName);
			} catch (sbx200n ex) {
				throw new SecureBlackboxTspserverException(ex);
			}
		}

		/// <summary>Returns the username provided by the client.</summary>
		/// <param name="connectionId">The connection ID, as provided to the OnAccept event.</param>
		public string GetRequestUsername(long connectionId) {
			// Returns whatever the inner object holds for that connection; no value is derived
			// here.
			if (! rtk_pass) {
				sbx200c.a(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			try {
				return this.obj.e(connectionId);
			} catch (sbx200n ex) {
				throw new SecureBlackboxTspserverException(ex);
			}
		}

		/// <summary>Returns the list of clients.</summary>
		public string ListClients() {
			// Returns the inner object's string as is; no parsing or splitting happens here.
			if (! rtk_pass) {
				sbx200c.a(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			try {
				return this.obj.br();
			} catch (sbx200n ex) {
				throw new SecureBlackboxTspserverException(ex);
			}
		}

		/// <summary>Remembers the current client for future authentication.</summary>
		/// <param name="connectionId">The connection ID, as provided to the OnAccept event.</param>
		public void PinClient(long connectionId) {
			// The connection ID is passed unchanged; errors surface as
			// SecureBlackboxTspserverException.
			if (! rtk_pass) {
				sbx200c.a(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.f(connectionId);
			} catch (sbx200n ex) {
				throw new SecureBlackboxTspserverException(ex);
			}
		}

		/// <summary>Processes a generic request.</summary>
		/// <param name="requestBytes">The request as a Byte array.</param>
		/// <param name="timeTokenOnly">Specifies whether the request is just a timestamp (true) or a TSA request (false).</param>
		public System.Byte[] ProcessGenericRequest(System.Byte[] requestBytes, bool timeTokenOnly) {
			// Hands the bytes and flag to the inner object and returns its result unchanged;
			// nothing here depends on Start having been called.
			if (! rtk_pass) {
				sbx200c.a(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			try {
				return this.obj.a(requestBytes, timeTokenOnly);
			} catch (sbx200n ex) {
				throw new SecureBlackboxTspserverException(ex);
			}
		}

		/// <summary>Activates the server component.</summary>
		public void Start() {
			// Calls the same inner method as StartAsync, but errors come back as a thrown
			// exception and StartCompleted is not raised.
			if (! rtk_pass) {
				sbx200c.a(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.ap();
			} catch (sbx200n ex) {
				throw new SecureBlackboxTspserverException(ex);
			}
		}

		/// <summary>Activates the server component.</summary>
		public Task StartAsync() {
			if (! rtk_pass) {
				sbx200c.a(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			// A pending StartAsync or StopAsync makes this throw InvalidOperationException naming
			// the pending method, before any task is created.
			if (! String.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			} else {
			asyncMethodName = "StartAsync";
			// Task.Factory.StartNew uses the current task scheduler. An sbx200n is caught inside,
			// so the returned Task completes normally and the error reaches callers only through
			// StartCompleted's ErrorCode and Description. Other exception types fault the Task.
			return Task.Factory.StartNew(() => {
				sbx200n error = null;
				try {
					this.obj.ap();
				} catch (sbx200n ex) {
					error = ex;
				} finally {
					// Cleared before StartCompleted is raised, so its handler can start another
					// async call. With no error the args keep ErrorCode 0 and Description "".
					asyncMethodName = "";
					if (StartCompleted != null) {
						TspserverAsyncCompletedEventArgs e = new TspserverAsyncCompletedEventArgs();
						if (error != null) {
							e._ErrorCode = error.a();
							e._Description = error.b();
						}
						StartCompleted(this, e);
					}
				}
			});
			}
		}

		/// <summary>Deactivates the server component.</summary>
		public void Stop() {
			// Calls the same inner method as StopAsync, but errors come back as a thrown exception
			// and StopCompleted is not raised.
			if (! rtk_pass) {
				sbx200c.a(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.aq();
			} catch (sbx200n ex) {
				throw new SecureBlackboxTspserverException(ex);
			}
		}

		/// <summary>Deactivates the server component.</summary>
		public Task StopAsync() {
			if (! rtk_pass) {
				sbx200c.a(913, typeof(Tspserver), rtk);
				rtk_pass = true;
			}
			// Shares the busy marker with StartAsync, so a pending start also makes this throw.
			if (! String.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			} else {
			asyncMethodName = "StopAsync";
			// Mirrors StartAsync: an sbx200n is kept and reported through StopCompleted, and the
			// Task completes normally.
			return Task.Factory.StartNew(() => {
				sbx200n error = null;
				try {
					this.obj.aq();
				} catch (sbx200n ex) {
					error = ex;
				} finally {
					// Cleared before StopCompleted is raised, so its handler can start a new async
					// call; success leaves ErrorCode 0 and Description "".
					asyncMethodName = "";
					if (StopCompleted != null) {
						TspserverAsyncCompletedEventArgs e = new TspserverAsyncCompletedEventArgs();
						if (error != null) {
							e._ErrorCode = error.a();
							e._Description = error.b();
						}
						StopCompleted(this, e);
					}
				}
			});
			}
		}


		#endregion
  }

	#region Event Handler Arg Classes

  #region TspserverAcceptEventArgs

	/// <summary>Provides data for the Accept event.</summary>
  public partial class TspserverAcceptEventArgs : EventArgs {

    /// <summary>The remote IP address.</summary>
    public string RemoteAddress { get { return _RemoteAddress; } }
    /// <summary>
    /// Set by FireAccept before the handler runs; read-only to the handler.
    /// </summary>
    internal string _RemoteAddress;

    /// <summary>The remote TCP port for the connection.</summary>
    public int RemotePort { get { return _RemotePort; } }
    internal int _RemotePort;

    /// <summary>Set this parameter to false to reject the connection.</summary>
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    /// <summary>
    /// Seeded from accept[0] and copied back into it by FireAccept after the handler runs.
    /// </summary>
    internal bool _Accept;

    /// <summary>
    /// The initial value is the default encoding's web name, but FireAccept overwrites it from the
    /// inner object before raising the event; the other args classes work the same way.
    /// </summary>
    internal string Charset = System.Text.Encoding.Default.WebName;
  }

  #endregion

  #region TspserverAuthAttemptEventArgs

	/// <summary>Provides data for the AuthAttempt event.</summary>
  public partial class TspserverAuthAttemptEventArgs : EventArgs {

    /// <summary>The connection ID, as assigned by the engine.</summary>
    public long ConnectionID { get { return _ConnectionID; } }
    internal long _ConnectionID;

    /// <summary>The username as reported by the client.</summary>
    public string Username { get { return _Username; } }
    internal string _Username;

    /// <summary>The password as reported by the client.</summary>
    public string Password { get { return _Password; } }
    internal string _Password;

    /// <summary>The authentication result, to be provided by the application.</summary>
    public bool Allow { get { return _Allow; } set { _Allow = value; } }
    /// <summary>
    /// Seeded from allow[0] and copied back into it by FireAuthAttempt, even after a handler
    /// exception.
    /// </summary>
    internal bool _Allow;

    internal string Charset = System.Text.Encoding.Default.WebName;
  }

  #endregion

  #region TspserverCertificateValidateEventArgs

	/// <summary>Provides data for the CertificateValidate event.</summary>
  public partial class TspserverCertificateValidateEventArgs : EventArgs {

    /// <summary>The connection ID, as assigned by the engine.</summary>
    public long ConnectionID { get { return _ConnectionID; } }
    internal long _ConnectionID;

    /// <summary>The validation result, to be filled in by the application.</summary>
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    /// <summary>
    /// Seeded from accept[0] and copied back into it by FireCertificateValidate.
    /// </summary>
    internal bool _Accept;

    internal string Charset = System.Text.Encoding.Default.WebName;
  }

  #endregion

  #region TspserverConnectEventArgs

	/// <summary>Provides data for the Connect event.</summary>
  public partial class TspserverConnectEventArgs : EventArgs {

    /// <summary>The connection ID, as assigned by the engine.</summary>
    public long ConnectionID { get { return _ConnectionID; } }
    internal long _ConnectionID;

    /// <summary>The remote IP address.</summary>
    public string RemoteAddress { get { return _RemoteAddress; } }
    internal string _RemoteAddress;

    /// <summary>The remote TCP port for the connection.</summary>
    public int RemotePort { get { return _RemotePort; } }
    internal int _RemotePort;

    internal string Charset = System.Text.Encoding.Default.WebName;
  }

  #endregion

  #region TspserverDisconnectEventArgs

	/// <summary>Provides data for the Disconnect event.</summary>
  public partial class TspserverDisconnectEventArgs : EventArgs {

    /// <summary>The connection ID, as assigned by the engine.</summary>
    public long ConnectionID { get { return _ConnectionID; } }
    internal long _ConnectionID;

    internal string Charset = System.Text.Encoding.Default.WebName;
  }

  #endregion

  #region TspserverErrorEventArgs

	/// <summary>Provides data for the Error event.</summary>
  public partial class TspserverErrorEventArgs : EventArgs {

    /// <summary>The connection with which the error is associated.</summary>
    public long ConnectionId { get { return _ConnectionId; } }
    /// <summary>
    /// Stays 0 when the error comes from a failing event handler, because those paths set only code
    /// and description.
    /// </summary>
    internal long _ConnectionId;

    /// <summary>The error code.</summary>
    public int ErrorCode { get { return _ErrorCode; } }
    /// <summary>
    /// -1 when the error wraps an exception thrown by another event handler.
    /// </summary>
    internal int _ErrorCode;

    /// <summary>A description of the error.</summary>
    public string Description { get { return _Description; } }
    internal string _Description;

    internal string Charset = System.Text.Encoding.Default.WebName;
  }

  #endregion

  #region TspserverExternalSignEventArgs

	/// <summary>Provides data for the ExternalSign event.</summary>
  public partial class TspserverExternalSignEventArgs : EventArgs {

    /// <summary>The connection ID, as assigned internally by TSPServer.</summary>
    public long ConnectionID { get { return _ConnectionID; } }
    internal long _ConnectionID;

    /// <summary>The operation ID that was previously passed to TSPClient.SignExternallyStep1.</summary>
    public string OperationId { get { return _OperationId; } }
    internal string _OperationId;

    /// <summary>The algorithm the digest was made with.</summary>
    public string HashAlgorithm { get { return _HashAlgorithm; } }
    internal string _HashAlgorithm;

    /// <summary>Request parameters.</summary>
    public string Pars { get { return _Pars; } }
    internal string _Pars;

    /// <summary>The complete TSP request that can be remotely or externally handled.</summary>
    public string Data { get { return _Data; } }
    internal string _Data;

    /// <summary>On return, contains the complete TSP request signed with the key.</summary>
    public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
    /// <summary>
    /// The only settable member of this class; FireExternalSign copies it back into signedData[0].
    /// </summary>
    internal string _SignedData;

    internal string Charset = System.Text.Encoding.Default.WebName;
  }

  #endregion

  #region TspserverNotificationEventArgs

	/// <summary>Provides data for the Notification event.</summary>
  public partial class TspserverNotificationEventArgs : EventArgs {

    /// <summary>The notification identifier.</summary>
    public string EventID { get { return _EventID; } }
    internal string _EventID;

    /// <summary>The notification parameter.</summary>
    public string EventParam { get { return _EventParam; } }
    internal string _EventParam;

    internal string Charset = System.Text.Encoding.Default.WebName;
  }

  #endregion

  #region TspserverTimestampRequestEventArgs

	/// <summary>Provides data for the TimestampRequest event.</summary>
  public partial class TspserverTimestampRequestEventArgs : EventArgs {

    /// <summary>The ID of the connection that can tell the application if the connection should be accepted or rejected.</summary>
    public long ConnectionId { get { return _ConnectionId; } }
    internal long _ConnectionId;

    /// <summary>The cryptographic hash algorithm used to compute the digest of imprinted document.</summary>
    public string HashAlgorithm { get { return _HashAlgorithm; } }
    internal string _HashAlgorithm;

    /// <summary>The digest of the imprinted document computed with the hash algorithm provided.</summary>
    public System.Byte[] MessageImprint { get { return _MessageImprint; } }
    /// <summary>
    /// The same array the caller passed in, not a copy, so writes to its bytes are visible to the
    /// caller.
    /// </summary>
    internal System.Byte[] _MessageImprint;

    /// <summary>Time of the timestamp. By default, current time will be used.</summary>
    public string Time { get { return _Time; } set { _Time = value; } }
    /// <summary>
    /// Seeded from time[0] and copied back into it after the handler runs; it is a string, and no
    /// parsing happens here.
    /// </summary>
    internal string _Time;

    /// <summary>Can be set to false to reject the connection.</summary>
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    /// <summary>
    /// Seeded from accept[0] and copied back into it after Time.
    /// </summary>
    internal bool _Accept;

    internal string Charset = System.Text.Encoding.Default.WebName;
  }

  #endregion

  #region TspserverTLSEstablishedEventArgs

	/// <summary>Provides data for the TLSEstablished event.</summary>
  public partial class TspserverTLSEstablishedEventArgs : EventArgs {

    /// <summary>The connection ID, as assigned by the engine.</summary>
    public long ConnectionID { get { return _ConnectionID; } }
    internal long _ConnectionID;

    internal string Charset = System.Text.Encoding.Default.WebName;
  }

  #endregion

  #region TspserverTLSPSKEventArgs

	/// <summary>Provides data for the TLSPSK event.</summary>
  public partial class TspserverTLSPSKEventArgs : EventArgs {

    /// <summary>The connection ID, as assigned by the engine.</summary>
    public long ConnectionID { get { return _ConnectionID; } }
    internal long _ConnectionID;

    /// <summary>PSK identity.</summary>
    public string Identity { get { return _Identity; } }
    internal string _Identity;

    /// <summary>The pre-shared key that should be used to encrypt a TLS session.</summary>
    public string PSK { get { return _PSK; } set { _PSK = value; } }
    /// <summary>
    /// Seeded from PSK[0] and copied back into it after the handler runs.
    /// </summary>
    internal string _PSK;

    /// <summary>The cipher suite to use for a TLS session.</summary>
    public string Ciphersuite { get { return _Ciphersuite; } set { _Ciphersuite = value; } }
    /// <summary>
    /// Seeded from ciphersuite[0] and copied back into it after PSK.
    /// </summary>
    internal string _Ciphersuite;

    internal string Charset = System.Text.Encoding.Default.WebName;
  }

  #endregion

  #region TspserverTLSShutdownEventArgs

	/// <summary>Provides data for the TLSShutdown event.</summary>
  public partial class TspserverTLSShutdownEventArgs : EventArgs {

    /// <summary>The connection ID, as assigned by the engine.</summary>
    public long ConnectionID { get { return _ConnectionID; } }
    internal long _ConnectionID;

    internal string Charset = System.Text.Encoding.Default.WebName;
  }

  #endregion

  #region TspserverAsyncCompletedEventArgs

	/// <summary>Provides data for the StartCompleted and StopCompleted event.</summary>
  public partial class TspserverAsyncCompletedEventArgs : EventArgs {

    /// <summary>Error code for the async operation.</summary>
    public int ErrorCode { get { return _ErrorCode; }}
    /// <summary>
    /// Stays 0 when the task's inner call succeeded; otherwise it is set from the caught sbx200n.
    /// </summary>
    internal int _ErrorCode = 0;

    /// <summary>Error message for the async operation.</summary>
    public string Description { get { return _Description; }}
    /// <summary>
    /// Stays "" on success; otherwise it is set from the caught sbx200n.
    /// </summary>
    internal string _Description = "";
  }

  #endregion

  #region TspserverSupercoreInterceptEventArgs

	/// <summary>Provides data for the SupercoreIntercept event.</summary>
  public partial class TspserverSupercoreInterceptEventArgs : EventArgs {

    /// <summary>
    /// Filled by FireSupercoreIntercept from its opId argument, together with _id and _obj below.
    /// </summary>
    internal int _opId;

    internal string _id;

    internal object _obj;

    internal string Charset = System.Text.Encoding.Default.WebName;
  }

  #endregion

  #endregion
}// end of namespace
