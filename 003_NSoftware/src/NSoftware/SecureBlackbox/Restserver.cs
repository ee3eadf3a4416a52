/*
 * Exposes a REST server as a .NET component by wrapping one inner sbx200e3 object. Properties and
 * request or response methods forward to that object and turn its sbx200n failures into public
 * exception types. The public Fire methods carry connection, request, TLS, signing and error
 * notifications to the application's event handlers, and send handler results back through
 * one-element arrays. The constructor creates the inner object, pushes the starting values that
 * the properties advertise in their DefaultValue attributes, and sets rtk and rtk_pass. Each
 * public method in the Config to StopAsync group repeats one first-use step keyed on rtk_pass.
 * StartAsync and StopAsync share the asyncMethodName slot, so only one of them can be pending at a
 * time.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using nsoftware.SecureBlackbox;


namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Implements IDisposable so that Dispose can release the inner object. The Fire methods are
  /// public but carry EditorBrowsable(Never), which hides them from IntelliSense without limiting
  /// who can call them.
  /// </summary>
  public class Restserver : IDisposable
    , sbx200e2
    , sbx200b9
    , sbx200ca
    , sbx200p
   {
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;
    private static object GetHttpContextBase()
    {
      return null;
    }

    private static object GetHttpContext()
    {
      try
      {
        return httpCtx ?? GetHttpContextBase();
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// The single inner object that the properties and most methods forward to. The constructor
    /// creates it with this instance and syncObj, and MyDispose disposes it.
    /// </summary>
    private sbx200e3 obj;
    /// <summary>
    /// Created once per instance and passed as the second argument when the inner object is
    /// constructed. SyncRoot reads and writes through obj, not through this field.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Holds the value the RuntimeLicense getter returns. The string constructors and the
    /// RuntimeLicense setter fill it, and each public method passes it as the third argument of its
    /// sbx200c.a step.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Stays false until the constructor or the first public method call has run the sbx200c.a
    /// step. Once it is true, later calls skip that step.
    /// </summary>
    private Boolean rtk_pass;
    private System.ComponentModel.License lob;

    /// <summary>
    /// Each public constructor funnels into the two-argument one and passes null for whichever of
    /// container and rtk it was not given.
    /// </summary>
    public Restserver() : this((IContainer)null, (string)null)
    {
    }

    public Restserver(string rtk) : this((IContainer)null, rtk)
    {
    }
    public Restserver(IContainer container) : this(container, (string)null)
    {
    }
    /// <summary>
    /// Empty while no StartAsync or StopAsync is pending, otherwise the name of the pending call. A
    /// non-empty value makes any second async call throw until the first task's finally block
    /// clears it.
    /// </summary>
    private string asyncMethodName = "";

    /// <summary>
    /// The order of steps matters: container registration, then sbx200f.a(), then creating the
    /// inner object and applying its starting values, and last the branch that settles rtk and
    /// rtk_pass.
    /// </summary>
    public Restserver(IContainer container, string rtk)
    {
      // A null container is allowed and skips registration.
      if (container != null)
      {
        container.Add(this as IComponent);
      }
      sbx200f.a();
      // Any sbx200n thrown by a call in this block is caught and dropped, so construction still
      // succeeds. Every call after the failing one is skipped, though, and those values stay
      // unset.
      try
      {
        // The lock object has to exist before sbx200e3 is constructed, because it is that
        // constructor's second argument.
        this.syncObj = new object();
        this.obj = new sbx200e3(this, this.syncObj);
        // Each call here uses the same overload as a property setter further down, so these calls
        // apply the advertised starting values. a(true) matches AllowKeepAlive with DefaultValue
        // true, b(false) matches AuthBasic, c(false) AuthDigest, c(20) AuthDigestExpire,
        // k("SecureBlackbox") AuthRealm, d(6) CompressionLevel, i("") DocumentRoot, j(20000)
        // HandshakeTimeout and l("") Host.
        this.obj.a(true);
        this.obj.b(false);
        this.obj.c(false);
        this.obj.c(20);
        this.obj.k("SecureBlackbox");
        this.obj.d(6);
        this.obj.i("");
        this.obj.j(20000);
        this.obj.l("");
        // The match continues: e(80) is Port, f(0) PortRangeFrom, g(0) PortRangeTo, i(360000)
        // SessionTimeout, j("") TempDir, d(false) UseChunkedTransfer, e(false) UseCompression,
        // f(false) UseTLS and m("SecureBlackbox") WebsiteName. If a DefaultValue attribute changes
        // without its call here, the attribute and the real starting value disagree.
        this.obj.e(80);
        this.obj.f(0);
        this.obj.g(0);
        this.obj.i(360000);
        this.obj.j("");
        this.obj.d(false);
        this.obj.e(false);
        this.obj.f(false);
        this.obj.m("SecureBlackbox");
      }
      catch (sbx200n)
      {
      }
      // When sbx200r.d() is true, rtk_pass is set and the rtk argument is ignored entirely. rtk
      // stays null until the RuntimeLicense getter fills it.
      if (sbx200r.d())
      {
        rtk_pass = true;
      }
      else
      {
        // With no rtk and sbx200r.d() false, rtk_pass stays false, which moves the sbx200c.a step
        // to the first public method call. For example, new Restserver() followed by Start() runs
        // sbx200c.a(679, typeof(Restserver), null) inside Start.
        if (rtk != null)
        {
          this.rtk = rtk;
          // This runs before rtk_pass is set and outside any try. If it throws, the exception
          // leaves the constructor and no instance is returned.
          sbx200c.a(679, typeof(Restserver), rtk);
          rtk_pass = true;
          sbx200f.a(rtk);
        }
      }
    }

    #region Runtime License

    [DefaultValue("")]
    [Category("RESTServer")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense
    {
      // A non-empty cached rtk is returned at once. Otherwise the value is fetched through the ref
      // overload of sbx200c.a, stored in rtk and passed to sbx200f.a, so after one successful
      // non-empty fetch every later read is served from the cache.
      get
      {
        if (rtk != null && rtk.Length > 0) return rtk;
        try
        {
          // pos starts at 0 and is passed by ref, and its value after the call is not used.
          int pos = 0;
          // Any exception from this fetch is discarded, and rtk keeps what it held before, which
          // here is null or an empty string.
          rtk = sbx200c.a(679, typeof(Restserver), ref pos);
        }
        catch (Exception)
        {
        }
        if (!string.IsNullOrEmpty(rtk))
        {
          sbx200f.a(rtk);
        }
        // Null is reported as an empty string, so the getter never returns null.
        return (rtk == null) ? "" : rtk;
      }
      // The setter never touches rtk_pass, so setting a value after construction neither reruns
      // nor skips the sbx200c.a step in the public methods.
      set
      {
        // The literal "-" clears the stored value and sends an empty string to sbx200f.a. The next
        // getter call then tries a fresh fetch.
        if (value == "-")
        {
          rtk = null;
          sbx200f.a("");
        }
        else
        {
          // Null and empty values are ignored and the previous rtk stays in place. For example,
          // setting "" after "abc" still reads back "abc".
          if (value != null && value.Length > 0)
          {
            rtk = value;
            sbx200f.a(rtk);
          }
        }
      }
    }

    #endregion Runtime License


    #region IDisposable Implementation

    /// <summary>
    /// Only the disposing path releases anything. This class declares no finalizer that would call
    /// Dispose(false), so the false branch does nothing here.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        MyDispose();
      }
    }

    public void Dispose()
    {
      Dispose(true);
      // Follows the standard dispose pattern, so a finalizer added by a subclass would not run
      // after an explicit Dispose.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// lob is disposed and set to null, so a repeat call skips it. obj is disposed but its
    /// reference is kept, and the properties still forward to it afterwards.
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

    #region Events

    /// <summary>
    /// These events are raised only from the Fire methods below. OnError is also raised by the
    /// other Fire methods when their own handler throws, and StartCompleted and StopCompleted come
    /// from the async tasks.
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

    [Description("Reports a request of a non-standard type (method).")]
    public event OnCustomRequestHandler OnCustomRequest;

    [Description("Supplies a data chunk received within a POST or PUT upload.")]
    public event OnDataHandler OnData;

    [Description("Reports a DELETE request.")]
    public event OnDeleteRequestHandler OnDeleteRequest;

    [Description("Fires to report a disconnected client.")]
    public event OnDisconnectHandler OnDisconnect;

    /// <summary>
    /// Receives errors passed to FireError and also exceptions thrown by other events' handlers. In
    /// the second case only _ErrorCode and _Description are filled from the wrapping sbx200n, while
    /// Charset and _ConnectionId keep their defaults.
    /// </summary>
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;

    [Description("Handles remote or external signing initiated by the server protocol.")]
    public event OnExternalSignHandler OnExternalSign;

    [Description("Reports a file access error to the application.")]
    public event OnFileErrorHandler OnFileError;

    [Description("Reports a GET request.")]
    public event OnGetRequestHandler OnGetRequest;

    [Description("Reports a HEAD request.")]
    public event OnHeadRequestHandler OnHeadRequest;

    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    [Description("Reports an OPTIONS request.")]
    public event OnOptionsRequestHandler OnOptionsRequest;

    [Description("Reports a PATCH request.")]
    public event OnPatchRequestHandler OnPatchRequest;

    [Description("Reports a POST request.")]
    public event OnPostRequestHandler OnPostRequest;

    [Description("Reports a PUT request.")]
    public event OnPutRequestHandler OnPutRequest;

    [Description("Reports the setup of a TLS session.")]
    public event OnTLSEstablishedHandler OnTLSEstablished;

    [Description("Requests a pre-shared key for TLS-PSK.")]
    public event OnTLSPSKHandler OnTLSPSK;

    [Description("Reports closure of a TLS session.")]
    public event OnTLSShutdownHandler OnTLSShutdown;

    [Description("Reports a TRACE request.")]
    public event OnTraceRequestHandler OnTraceRequest;

    /// <summary>
    /// Raised inside the task that StartAsync starts, after asyncMethodName has been cleared, so it
    /// need not run on the thread that called StartAsync.
    /// </summary>
    public event OnStartCompletedHandler StartCompleted;

    /// <summary>
    /// Raised inside StopAsync's task on the same terms as StartCompleted, including when the stop
    /// failed with an sbx200n.
    /// </summary>
    public event OnStopCompletedHandler StopCompleted;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    public object SyncRoot
    {
      // Both accessors go through obj rather than the syncObj field, so the value read back is
      // whatever the inner object reports. The constructor hands the inner object syncObj before
      // any read.
      get
      {
        return obj.ft();
      }
      set
      {
        obj.h(value);
      }
    }
    #endregion

    /// The delegate to be used in the <see cref="OnSupercoreIntercept"> event.</see>.
    public delegate void OnSupercoreInterceptHandler(object sender, RestserverSupercoreInterceptEventArgs e);

    /// The delegate to be used in the <see cref="OnAccept"> event.</see>.
    public delegate void OnAcceptHandler(object sender, RestserverAcceptEventArgs e);

    /// The delegate to be used in the <see cref="OnAuthAttempt"> event.</see>.
    public delegate void OnAuthAttemptHandler(object sender, RestserverAuthAttemptEventArgs e);

    /// The delegate to be used in the <see cref="OnCertificateValidate"> event.</see>.
    public delegate void OnCertificateValidateHandler(object sender, RestserverCertificateValidateEventArgs e);

    /// The delegate to be used in the <see cref="OnConnect"> event.</see>.
    public delegate void OnConnectHandler(object sender, RestserverConnectEventArgs e);

    /// The delegate to be used in the <see cref="OnCustomRequest"> event.</see>.
    public delegate void OnCustomRequestHandler(object sender, RestserverCustomRequestEventArgs e);

    /// The delegate to be used in the <see cref="OnData"> event.</see>.
    public delegate void OnDataHandler(object sender, RestserverDataEventArgs e);

    /// The delegate to be used in the <see cref="OnDeleteRequest"> event.</see>.
    public delegate void OnDeleteRequestHandler(object sender, RestserverDeleteRequestEventArgs e);

    /// The delegate to be used in the <see cref="OnDisconnect"> event.</see>.
    public delegate void OnDisconnectHandler(object sender, RestserverDisconnectEventArgs e);

    /// The delegate to be used in the <see cref="OnError"> event.</see>.
    public delegate void OnErrorHandler(object sender, RestserverErrorEventArgs e);

    /// The delegate to be used in the <see cref="OnExternalSign"> event.</see>.
    public delegate void OnExternalSignHandler(object sender, RestserverExternalSignEventArgs e);

    /// The delegate to be used in the <see cref="OnFileError"> event.</see>.
    public delegate void OnFileErrorHandler(object sender, RestserverFileErrorEventArgs e);

    /// The delegate to be used in the <see cref="OnGetRequest"> event.</see>.
    public delegate void OnGetRequestHandler(object sender, RestserverGetRequestEventArgs e);

    /// The delegate to be used in the <see cref="OnHeadRequest"> event.</see>.
    public delegate void OnHeadRequestHandler(object sender, RestserverHeadRequestEventArgs e);

    /// The delegate to be used in the <see cref="OnNotification"> event.</see>.
    public delegate void OnNotificationHandler(object sender, RestserverNotificationEventArgs e);

    /// The delegate to be used in the <see cref="OnOptionsRequest"> event.</see>.
    public delegate void OnOptionsRequestHandler(object sender, RestserverOptionsRequestEventArgs e);

    /// The delegate to be used in the <see cref="OnPatchRequest"> event.</see>.
    public delegate void OnPatchRequestHandler(object sender, RestserverPatchRequestEventArgs e);

    /// The delegate to be used in the <see cref="OnPostRequest"> event.</see>.
    public delegate void OnPostRequestHandler(object sender, RestserverPostRequestEventArgs e);

    /// The delegate to be used in the <see cref="OnPutRequest"> event.</see>.
    public delegate void OnPutRequestHandler(object sender, RestserverPutRequestEventArgs e);

    /// The delegate to be used in the <see cref="OnTLSEstablished"> event.</see>.
    public delegate void OnTLSEstablishedHandler(object sender, RestserverTLSEstablishedEventArgs e);

    /// The delegate to be used in the <see cref="OnTLSPSK"> event.</see>.
    public delegate void OnTLSPSKHandler(object sender, RestserverTLSPSKEventArgs e);

    /// The delegate to be used in the <see cref="OnTLSShutdown"> event.</see>.
    public delegate void OnTLSShutdownHandler(object sender, RestserverTLSShutdownEventArgs e);

    /// The delegate to be used in the <see cref="OnTraceRequest"> event.</see>.
    public delegate void OnTraceRequestHandler(object sender, RestserverTraceRequestEventArgs e);

    /// The delegate to be used in the <see cref="StartCompleted"> event.</see>.
    public delegate void OnStartCompletedHandler(object sender, RestserverAsyncCompletedEventArgs e);

    /// The delegate to be used in the <see cref="StopCompleted"> event.</see>.
    public delegate void OnStopCompletedHandler(object sender, RestserverAsyncCompletedEventArgs e);


    //methods to fire events

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj)
    {
      // The args object is built only when a handler is attached, so without subscribers this call
      // does nothing. Each Fire method has the same shape: fill the args, call the handler, wrap a
      // handler exception in an sbx200n with -1 and a message naming the event, report it through
      // OnError if subscribed, then pass it to obj.a.
      if (OnSupercoreIntercept != null)
      {
        RestserverSupercoreInterceptEventArgs e = new RestserverSupercoreInterceptEventArgs();
        // Charset is read from the inner object at every firing, not cached on this instance.
        e.Charset = this.obj.ar();
        e._opId = opId;
        e._id = id;
        // The sbbObj reference goes to the handler, and nothing is copied back from the args
        // afterwards.
        e._obj = sbbObj;
        try
        {
          OnSupercoreIntercept(this, e);
        }
        catch (Exception ex)
        {
          // The original exception is kept as the first argument and its Message is appended to
          // the text. For example, a handler throwing InvalidOperationException("bad") gives "An
          // unhandled error occurred in the SupercoreIntercept event handler: bad".
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          // obj.a(e2) runs after OnError whether or not OnError has a subscriber. If the OnError
          // handler itself throws, this line is skipped and that exception leaves the Fire method
          // unwrapped.
          obj.a(e2);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAccept(string remoteAddress, int remotePort, bool[] accept)
    {
      // accept is a one-element in/out array: accept[0] seeds _Accept and receives the final
      // value. For example, with accept = { true } and a handler that turns the value to false,
      // the caller finds accept[0] == false afterwards.
      if (OnAccept != null)
      {
        RestserverAcceptEventArgs e = new RestserverAcceptEventArgs();
        e.Charset = this.obj.ar();
        e._RemoteAddress = remoteAddress;
        e._RemotePort = remotePort;
        // Only index 0 is read. A zero-length array throws IndexOutOfRangeException here, outside
        // the try.
        e._Accept = accept[0];
        try
        {
          OnAccept(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the Accept event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          obj.a(e2);
        }
        // Written back even when the handler threw, so a value it changed before throwing still
        // reaches the caller. With no subscriber the whole block is skipped and accept[0] keeps
        // the caller's value.
        accept[0] = e._Accept;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAuthAttempt(long connectionID, string username, string password, bool[] allow)
    {
      // The username and password are placed on the args as given. allow[0] carries the caller's
      // starting decision in and the handler's decision out.
      if (OnAuthAttempt != null)
      {
        RestserverAuthAttemptEventArgs e = new RestserverAuthAttemptEventArgs();
        e.Charset = this.obj.ar();
        e._ConnectionID = connectionID;
        e._Username = username;
        e._Password = password;
        e._Allow = allow[0];
        try
        {
          OnAuthAttempt(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the AuthAttempt event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          obj.a(e2);
        }
        // If the OnError handler throws, control leaves before this line and allow[0] keeps its
        // starting value.
        allow[0] = e._Allow;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCertificateValidate(long connectionID, bool[] accept)
    {
      // Only the connection ID is passed, and accept[0] carries the decision in and out the same
      // way as in FireAccept.
      if (OnCertificateValidate != null)
      {
        RestserverCertificateValidateEventArgs e = new RestserverCertificateValidateEventArgs();
        e.Charset = this.obj.ar();
        e._ConnectionID = connectionID;
        e._Accept = accept[0];
        try
        {
          OnCertificateValidate(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the CertificateValidate event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          obj.a(e2);
        }
        // With no subscriber this is never reached, so the caller's initial accept[0] is the
        // outcome.
        accept[0] = e._Accept;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnect(long connectionID, string remoteAddress, int remotePort)
    {
      // Unlike FireAccept, this carries a connection ID along with the address and port, and
      // nothing flows back to the caller.
      if (OnConnect != null)
      {
        RestserverConnectEventArgs e = new RestserverConnectEventArgs();
        e.Charset = this.obj.ar();
        e._ConnectionID = connectionID;
        e._RemoteAddress = remoteAddress;
        e._RemotePort = remotePort;
        try
        {
          OnConnect(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the Connect event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          obj.a(e2);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCustomRequest(long connectionID, string URI, string HTTPMethod, bool[] handled)
    {
      // Passes the method name as text next to the URI. handled[0] seeds _Handled and receives the
      // handler's final value.
      if (OnCustomRequest != null)
      {
        RestserverCustomRequestEventArgs e = new RestserverCustomRequestEventArgs();
        e.Charset = this.obj.ar();
        e._ConnectionID = connectionID;
        e._URI = URI;
        e._HTTPMethod = HTTPMethod;
        e._Handled = handled[0];
        try
        {
          OnCustomRequest(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the CustomRequest event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          obj.a(e2);
        }
        // A handler that throws before setting _Handled leaves the caller's starting value in
        // place.
        handled[0] = e._Handled;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireData(long connectionID, byte[] buffer)
    {
      // buffer is assigned to _Buffer here without copying, so this method passes the caller's own
      // array to the handler.
      if (OnData != null)
      {
        RestserverDataEventArgs e = new RestserverDataEventArgs();
        e.Charset = this.obj.ar();
        e._ConnectionID = connectionID;
        e._Buffer = buffer;
        try
        {
          OnData(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the Data event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          obj.a(e2);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDeleteRequest(long connectionID, string URI, bool[] handled)
    {
      // Uses the same handled round trip as the other request Fire methods: handled[0] seeds
      // _Handled, and the handler's final value is copied back.
      if (OnDeleteRequest != null)
      {
        RestserverDeleteRequestEventArgs e = new RestserverDeleteRequestEventArgs();
        e.Charset = this.obj.ar();
        e._ConnectionID = connectionID;
        e._URI = URI;
        e._Handled = handled[0];
        try
        {
          OnDeleteRequest(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the DeleteRequest event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          obj.a(e2);
        }
        // Not reached when OnDeleteRequest has no subscriber, so handled[0] keeps the caller's
        // value.
        handled[0] = e._Handled;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnect(long connectionID)
    {
      // Carries only the connection ID. A handler exception goes through OnError and obj.a like in
      // the other Fire methods.
      if (OnDisconnect != null)
      {
        RestserverDisconnectEventArgs e = new RestserverDisconnectEventArgs();
        e.Charset = this.obj.ar();
        e._ConnectionID = connectionID;
        try
        {
          OnDisconnect(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          obj.a(e2);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(long connectionId, int errorCode, string description)
    {
      // Unlike the other Fire methods, an exception from the OnError handler is not reported back
      // to OnError, which would call the same failing handler again. It goes only to obj.a.
      if (OnError != null)
      {
        RestserverErrorEventArgs e = new RestserverErrorEventArgs();
        e.Charset = this.obj.ar();
        // This path alone sets _ConnectionId. Error args built for handler exceptions elsewhere
        // leave it at its default.
        e._ConnectionId = connectionId;
        e._ErrorCode = errorCode;
        e._Description = description;
        try
        {
          OnError(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.a(e2);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
    {
      // signedData is in/out: signedData[0] seeds _SignedData and receives the handler's result.
      // hashAlgorithm, pars and data are passed as strings without conversion.
      if (OnExternalSign != null)
      {
        RestserverExternalSignEventArgs e = new RestserverExternalSignEventArgs();
        e.Charset = this.obj.ar();
        e._ConnectionID = connectionID;
        e._OperationId = operationId;
        e._HashAlgorithm = hashAlgorithm;
        e._Pars = pars;
        e._Data = data;
        e._SignedData = signedData[0];
        try
        {
          OnExternalSign(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          obj.a(e2);
        }
        // With no handler attached this block is skipped, and signedData[0] keeps what the caller
        // put in it.
        signedData[0] = e._SignedData;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFileError(long connectionID, string fileName, int errorCode)
    {
      // fileName and errorCode go to the handler, and nothing is returned, so the handler cannot
      // change anything the caller reads back from this call.
      if (OnFileError != null)
      {
        RestserverFileErrorEventArgs e = new RestserverFileErrorEventArgs();
        e.Charset = this.obj.ar();
        e._ConnectionID = connectionID;
        e._FileName = fileName;
        e._ErrorCode = errorCode;
        try
        {
          OnFileError(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the FileError event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          obj.a(e2);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireGetRequest(long connectionID, string URI, bool[] handled)
    {
      // handled[0] makes the round trip through _Handled. With no subscriber, the caller's
      // starting value decides.
      if (OnGetRequest != null)
      {
        RestserverGetRequestEventArgs e = new RestserverGetRequestEventArgs();
        e.Charset = this.obj.ar();
        e._ConnectionID = connectionID;
        e._URI = URI;
        e._Handled = handled[0];
        try
        {
          OnGetRequest(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the GetRequest event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          obj.a(e2);
        }
        // Copied even after a handler exception that OnError absorbed, so a partial result the
        // handler set is kept.
        handled[0] = e._Handled;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeadRequest(long connectionID, string URI, bool[] handled)
    {
      // Works like FireGetRequest: the URI goes out, and handled[0] comes back from _Handled.
      if (OnHeadRequest != null)
      {
        RestserverHeadRequestEventArgs e = new RestserverHeadRequestEventArgs();
        e.Charset = this.obj.ar();
        e._ConnectionID = connectionID;
        e._URI = URI;
        e._Handled = handled[0];
        try
        {
          OnHeadRequest(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the HeadRequest event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          obj.a(e2);
        }
        handled[0] = e._Handled;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam)
    {
      // Has no connection ID. eventID and eventParam are passed as plain strings for the handler
      // to read.
      if (OnNotification != null)
      {
        RestserverNotificationEventArgs e = new RestserverNotificationEventArgs();
        e.Charset = this.obj.ar();
        e._EventID = eventID;
        e._EventParam = eventParam;
        try
        {
          OnNotification(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          obj.a(e2);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireOptionsRequest(long connectionID, string URI, bool[] handled)
    {
      // handled[0] seeds _Handled and is replaced by the handler's value once the handler returns
      // or its exception is absorbed.
      if (OnOptionsRequest != null)
      {
        RestserverOptionsRequestEventArgs e = new RestserverOptionsRequestEventArgs();
        e.Charset = this.obj.ar();
        e._ConnectionID = connectionID;
        e._URI = URI;
        e._Handled = handled[0];
        try
        {
          OnOptionsRequest(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the OptionsRequest event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          obj.a(e2);
        }
        handled[0] = e._Handled;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePatchRequest(long connectionID, string URI, bool[] handled)
    {
      // The same URI and handled round trip as the other request Fire methods, here for
      // OnPatchRequest.
      if (OnPatchRequest != null)
      {
        RestserverPatchRequestEventArgs e = new RestserverPatchRequestEventArgs();
        e.Charset = this.obj.ar();
        e._ConnectionID = connectionID;
        e._URI = URI;
        e._Handled = handled[0];
        try
        {
          OnPatchRequest(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the PatchRequest event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          obj.a(e2);
        }
        handled[0] = e._Handled;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePostRequest(long connectionID, string URI, bool[] handled)
    {
      // handled[0] carries the caller's default in and the handler's decision out. An OnError
      // handler that throws skips the write-back.
      if (OnPostRequest != null)
      {
        RestserverPostRequestEventArgs e = new RestserverPostRequestEventArgs();
        e.Charset = this.obj.ar();
        e._ConnectionID = connectionID;
        e._URI = URI;
        e._Handled = handled[0];
        try
        {
          OnPostRequest(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the PostRequest event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          obj.a(e2);
        }
        handled[0] = e._Handled;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePutRequest(long connectionID, string URI, bool[] handled)
    {
      // The same handled round trip as FirePostRequest, here for OnPutRequest.
      if (OnPutRequest != null)
      {
        RestserverPutRequestEventArgs e = new RestserverPutRequestEventArgs();
        e.Charset = this.obj.ar();
        e._ConnectionID = connectionID;
        e._URI = URI;
        e._Handled = handled[0];
        try
        {
          OnPutRequest(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the PutRequest event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          obj.a(e2);
        }
        handled[0] = e._Handled;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSEstablished(long connectionID)
    {
      // A notification only, carrying the connection ID, and nothing comes back to the caller.
      if (OnTLSEstablished != null)
      {
        RestserverTLSEstablishedEventArgs e = new RestserverTLSEstablishedEventArgs();
        e.Charset = this.obj.ar();
        e._ConnectionID = connectionID;
        try
        {
          OnTLSEstablished(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          obj.a(e2);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite)
    {
      // Two in/out slots: PSK[0] and ciphersuite[0] both seed the args and are both copied back,
      // so a handler can supply a key and a ciphersuite in one call. Both arrays need at least one
      // element even if the handler changes only one of them.
      if (OnTLSPSK != null)
      {
        RestserverTLSPSKEventArgs e = new RestserverTLSPSKEventArgs();
        e.Charset = this.obj.ar();
        e._ConnectionID = connectionID;
        e._Identity = identity;
        e._PSK = PSK[0];
        e._Ciphersuite = ciphersuite[0];
        try
        {
          OnTLSPSK(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          obj.a(e2);
        }
        PSK[0] = e._PSK;
        ciphersuite[0] = e._Ciphersuite;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSShutdown(long connectionID)
    {
      // Carries only the connection ID, and a handler exception is routed through OnError and
      // obj.a.
      if (OnTLSShutdown != null)
      {
        RestserverTLSShutdownEventArgs e = new RestserverTLSShutdownEventArgs();
        e.Charset = this.obj.ar();
        e._ConnectionID = connectionID;
        try
        {
          OnTLSShutdown(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          obj.a(e2);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTraceRequest(long connectionID, string URI, bool[] handled)
    {
      // handled[0] makes the same round trip as in the other request Fire methods.
      if (OnTraceRequest != null)
      {
        RestserverTraceRequestEventArgs e = new RestserverTraceRequestEventArgs();
        e.Charset = this.obj.ar();
        e._ConnectionID = connectionID;
        e._URI = URI;
        e._Handled = handled[0];
        try
        {
          OnTraceRequest(this, e);
        }
        catch (Exception ex)
        {
          sbx200n e2 = new sbx200n(ex, -1, "An unhandled error occurred in the TraceRequest event handler: " + ex.Message);
          if (OnError != null)
          {
            RestserverErrorEventArgs e3 = new RestserverErrorEventArgs();
            e3._ErrorCode = e2.a();
            e3._Description = e2.b();
            OnError(this, e3);
          }
          obj.a(e2);
        }
        handled[0] = e._Handled;
      }
    }
    #region Property Wrappers

    [Browsable(true), Category("RESTServer"), Description("Provides access to external signing and DC parameters."), ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]

    public ExternalCrypto ExternalCrypto
    {
      // Each read builds a new ExternalCrypto around the inner object's current value, so two
      // reads give different wrapper instances. A null from the inner object yields null.
      get
      {
        try
        {
          sbx200ab objRef = obj.bc();
          return objRef != null ? new ExternalCrypto(objRef) : null;
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    /// <summary>
    /// Returning false tells the designer serializer not to write this property, even though it is
    /// marked with Content visibility.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto()
    {
      return false;
    }


    [Browsable(false), Category("RESTServer"), Description("Populates the pinned client details."), ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TLSClientEntry PinnedClient
    {
      get
      {
        try
        {
          // Like ExternalCrypto, each read builds a fresh wrapper, and null from the inner object
          // passes through as null.
          sbx200bn objRef = obj.a9();
          return objRef != null ? new TLSClientEntry(objRef) : null;
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    /// <summary>
    /// Keeps the designer from writing PinnedClient, which is also Hidden and not browsable.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializePinnedClient()
    {
      return false;
    }


    [Browsable(false), Category("RESTServer"), Description("Contains the certificate chain of the pinned client."), ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public CertificateList PinnedClientChain
    {
      get
      {
        try
        {
          // Failures here surface as SecureBlackboxException rather than
          // SecureBlackboxRestserverException, so a caller catching only the latter misses them.
          // The list is built with true as its second argument, where ServerCertificates passes
          // false.
          sbx200u coll = obj.bb();
          return coll != null ? new CertificateList(coll, true, 0) : null;
        }
        catch (sbx200n ex) { throw new SecureBlackboxException(ex); }
      }
    }

    [Browsable(false), Category("RESTServer"), Description("The server's TLS certificates.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList ServerCertificates
    {
      get
      {
        try
        {
          // A new CertificateList is built around the inner collection on each read, and null
          // comes back if the inner object returns none.
          sbx200u coll = obj.aw();
          return coll != null ? new CertificateList(coll, false, 0) : null;
        }
        catch (sbx200n ex) { throw new SecureBlackboxException(ex); }
      }
      set
      {
        try
        {
          // A null list passes null through. Otherwise the list's underlying object is handed
          // over, and the cast throws InvalidCastException, which is not caught here, if that
          // object is not an sbx200u.
          obj.c(value != null ? ((sbx200u)value.GetUnderlyingObject()) : null);
        }
        catch (sbx200n ex) { throw new SecureBlackboxException(ex); }
      }
    }

    [Browsable(true), Category("RESTServer"), Description("Manages network connection settings."), ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]

    public SocketSettings SocketSettings
    {
      get
      {
        try
        {
          // New wrapper on each read. Setting values on it goes to the wrapped sbx200af, not to a
          // copy held by this class.
          sbx200af objRef = obj.a3();
          return objRef != null ? new SocketSettings(objRef) : null;
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    /// <summary>
    /// Keeps the designer from writing SocketSettings into generated code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings()
    {
      return false;
    }


    [Browsable(true), Category("RESTServer"), Description("Manages TLS layer settings."), ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]

    public TLSSettings TLSSettings
    {
      get
      {
        try
        {
          // A fresh TLSSettings wrapper is built on each read, and null from the inner object
          // passes through.
          sbx200ag objRef = obj.a2();
          return objRef != null ? new TLSSettings(objRef) : null;
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    /// <summary>
    /// Keeps the designer from writing TLSSettings into generated code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings()
    {
      return false;
    }


    [Browsable(false), Category("RESTServer"), Description("Provides a list of registered users.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public UserAccountList Users
    {
      get
      {
        try
        {
          // Wrapped like ServerCertificates, and failures likewise surface as
          // SecureBlackboxException.
          sbx200ap coll = obj.y();
          return coll != null ? new UserAccountList(coll, false, 0) : null;
        }
        catch (sbx200n ex) { throw new SecureBlackboxException(ex); }
      }
      set
      {
        try
        {
          // A null value passes null. A non-null value must have an sbx200ap underlying object, or
          // the cast throws InvalidCastException outside the catch.
          obj.a(value != null ? ((sbx200ap)value.GetUnderlyingObject()) : null);
        }
        catch (sbx200n ex) { throw new SecureBlackboxException(ex); }
      }
    }

    [Browsable(false), Category("RESTServer"), DefaultValue(false), Description("Indicates whether the server is active and is listening to new connections."), ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Active
    {
      get
      {
        try
        {
          // There is no setter, and the value is read from the inner object on every access.
          return obj.am();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    [Browsable(true), Category("RESTServer"), DefaultValue(true), Description("Enables or disables keep-alive mode.")]
    public bool AllowKeepAlive
    {
      get
      {
        try
        {
          // The constructor's obj.a(true) is the same setter call, which makes true the starting
          // value and matches DefaultValue(true).
          return obj.ac();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
      set
      {
        try
        {
          obj.a(value);
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    [Browsable(true), Category("RESTServer"), DefaultValue(false), Description("Enables or disables basic authentication.")]
    public bool AuthBasic
    {
      get
      {
        try
        {
          // Starts as false through the constructor's obj.b(false).
          return obj.ad();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
      set
      {
        try
        {
          obj.b(value);
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    [Browsable(true), Category("RESTServer"), DefaultValue(false), Description("Enables or disables digest authentication.")]
    public bool AuthDigest
    {
      get
      {
        try
        {
          // Starts as false through the constructor's obj.c(false).
          return obj.ae();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
      set
      {
        try
        {
          obj.c(value);
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    [Browsable(true), Category("RESTServer"), DefaultValue(20), Description("Specifies digest expiration time for digest authentication.")]
    public int AuthDigestExpire
    {
      get
      {
        try
        {
          // Starts at 20 through the constructor's obj.c(20), and setter values pass through
          // without a range check here.
          return obj.ah();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
      set
      {
        try
        {
          obj.c(value);
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    [Browsable(true), Category("RESTServer"), DefaultValue("SecureBlackbox"), Description("Specifies authentication realm for digest and NTLM authentication.")]
    public string AuthRealm
    {
      get
      {
        try
        {
          // Starts as "SecureBlackbox" through the constructor's obj.k call.
          return obj.ab();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
      set
      {
        try
        {
          obj.k(value);
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    [Browsable(false), Category("RESTServer"), DefaultValue(0), Description("Indicates the bound listening port."), ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int BoundPort
    {
      get
      {
        try
        {
          // Read-only and separate from Port. The value comes from the inner object each time.
          return obj.au();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    [Browsable(true), Category("RESTServer"), DefaultValue(6), Description("The default compression level to use.")]
    public int CompressionLevel
    {
      get
      {
        try
        {
          // Starts at 6 through obj.d(6), and no range check happens in this wrapper.
          return obj.ai();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
      set
      {
        try
        {
          obj.d(value);
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    [Browsable(true), Category("RESTServer"), DefaultValue(""), Description("The document root of the server.")]
    public string DocumentRoot
    {
      get
      {
        try
        {
          // Starts as an empty string through obj.i("").
          return obj.z();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
      set
      {
        try
        {
          obj.i(value);
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    [Browsable(false), Category("RESTServer"), DefaultValue(RestserverErrorOrigins.eoLocal), Description("Indicates the endpoint where the error originates from.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public RestserverErrorOrigins ErrorOrigin
    {
      get
      {
        try
        {
          // The int from the inner object is cast straight to the enum. C# does not check such
          // casts, so a value with no matching member comes through as a bare number.
          return (RestserverErrorOrigins)obj.a6();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
      set
      {
        try
        {
          // The setter casts back to int, so any value of the enum type is forwarded, defined or
          // not.
          obj.k((int)value);
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    [Browsable(false), Category("RESTServer"), DefaultValue(RestserverErrorSeverities.esWarning), Description("The severity of the error that happened.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public RestserverErrorSeverities ErrorSeverity
    {
      get
      {
        try
        {
          // Cast like ErrorOrigin, so an undefined int reaches the caller as an unnamed enum
          // value.
          return (RestserverErrorSeverities)obj.a7();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
      set
      {
        try
        {
          obj.l((int)value);
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    [Browsable(true), Category("RESTServer"), DefaultValue(20000), Description("Specifies the handshake timeout in milliseconds.")]
    public int HandshakeTimeout
    {
      get
      {
        try
        {
          // Starts at 20000 milliseconds, which is 20 seconds, through obj.j(20000).
          return obj.a1();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
      set
      {
        try
        {
          obj.j(value);
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    [Browsable(true), Category("RESTServer"), DefaultValue(""), Description("The host to bind the listening port to.")]
    public string Host
    {
      get
      {
        try
        {
          // Starts as an empty string through obj.l("").
          return obj.ao();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
      set
      {
        try
        {
          obj.l(value);
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    [Browsable(true), Category("RESTServer"), DefaultValue(80), Description("Specifies the port number to listen for connections on.")]
    public int Port
    {
      get
      {
        try
        {
          // Starts at 80 through obj.e(80). BoundPort is read separately from the inner object.
          return obj.at();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
      set
      {
        try
        {
          obj.e(value);
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    [Browsable(true), Category("RESTServer"), DefaultValue(0), Description("Specifies the lower limit of the listening port range for incoming connections.")]
    public int PortRangeFrom
    {
      get
      {
        try
        {
          // Starts at 0 through obj.f(0), as does PortRangeTo through obj.g(0).
          return obj.ay();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
      set
      {
        try
        {
          obj.f(value);
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    [Browsable(true), Category("RESTServer"), DefaultValue(0), Description("Specifies the upper limit of the listening port range for incoming connections.")]
    public int PortRangeTo
    {
      get
      {
        try
        {
          // Nothing here checks that PortRangeTo is at least PortRangeFrom, and both values go to
          // the inner object as given.
          return obj.az();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
      set
      {
        try
        {
          obj.g(value);
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    [Browsable(true), Category("RESTServer"), DefaultValue(360000), Description("Specifies the default session timeout value in milliseconds.")]
    public int SessionTimeout
    {
      get
      {
        try
        {
          // Starts at 360000 milliseconds, which is 360 seconds or 6 minutes, through
          // obj.i(360000).
          return obj.a0();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
      set
      {
        try
        {
          obj.i(value);
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    [Browsable(true), Category("RESTServer"), DefaultValue(""), Description("The temporary path to use.")]
    public string TempDir
    {
      get
      {
        try
        {
          // Starts as an empty string through obj.j("").
          return obj.aa();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
      set
      {
        try
        {
          obj.j(value);
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    [Browsable(true), Category("RESTServer"), DefaultValue(false), Description("Enables chunked transfer.")]
    public bool UseChunkedTransfer
    {
      get
      {
        try
        {
          // Starts as false through obj.d(false).
          return obj.af();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
      set
      {
        try
        {
          obj.d(value);
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    [Browsable(true), Category("RESTServer"), DefaultValue(false), Description("Enables or disables server-side compression.")]
    public bool UseCompression
    {
      get
      {
        try
        {
          // Starts as false through obj.e(false). CompressionLevel is a separate setting forwarded
          // through d(int).
          return obj.ag();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
      set
      {
        try
        {
          obj.e(value);
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    [Browsable(true), Category("RESTServer"), DefaultValue(false), Description("Enables or disables the TLS requirement.")]
    public bool UseTLS
    {
      get
      {
        try
        {
          // Starts as false through obj.f(false).
          return obj.ax();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
      set
      {
        try
        {
          obj.f(value);
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }

    [Browsable(true), Category("RESTServer"), DefaultValue("SecureBlackbox"), Description("Specifies the web site name to use in the certificate.")]
    public string WebsiteName
    {
      get
      {
        try
        {
          // @as escapes the C# keyword as so that it can be used as a method name. The starting
          // value "SecureBlackbox" comes from obj.m.
          return obj.@as();
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
      set
      {
        try
        {
          obj.m(value);
        }
        catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
      }
    }
    #endregion

    #region Methods


    /// Gets or sets the current component configuration settings.    
    public string Config(string configurationString)
    {
      // This first-use step opens each method in this group. It runs sbx200c.a with the stored rtk
      // only while rtk_pass is false, then sets the flag. Its exceptions are not wrapped, and if
      // it throws the flag stays false, so the next call tries again.
      if (!rtk_pass)
      {
        sbx200c.a(679, typeof(Restserver), rtk);
        rtk_pass = true;
      }
      // "NodeID" is matched with ordinal, case-sensitive string equality and answered by
      // sbx200d.a() without the inner object. For example, "nodeid" would go to the inner object
      // instead.
      if ("NodeID" == configurationString)
      {
        return sbx200d.a();
      }
      try
      {
        // Every other string, including an empty one, is handed to the inner object unchanged.
        return obj.ce(configurationString);
      }
      catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
    }


    /// Closes the network connection.    
    public void DropClient(long connectionId, bool forced)
    {
      if (!rtk_pass)
      {
        sbx200c.a(679, typeof(Restserver), rtk);
        rtk_pass = true;
      }
      try
      {
        // connectionId and forced go straight to the inner object. Nothing in this wrapper checks
        // that the connection exists.
        obj.a(connectionId, forced);
      }
      catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
    }


    /// Returns a request.    
    public byte[] GetRequestBytes(long connectionId)
    {
      if (!rtk_pass)
      {
        sbx200c.a(679, typeof(Restserver), rtk);
        rtk_pass = true;
      }
      try
      {
        // The array comes straight from the inner object, and an sbx200n becomes
        // SecureBlackboxRestserverException.
        return obj.c(connectionId);
      }
      catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
    }


    /// Returns the value of a request HTTP header.    
    public string GetRequestHeader(long connectionId, string headerName)
    {
      if (!rtk_pass)
      {
        sbx200c.a(679, typeof(Restserver), rtk);
        rtk_pass = true;
      }
      try
      {
        // headerName is passed as given, and this wrapper does no case folding or trimming.
        return obj.c(connectionId, headerName);
      }
      catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
    }


    /// Streams a request into a stream. Supported in .NET edition only.    
    public void GetRequestStream(long connectionId, System.IO.Stream outputStream)
    {
      if (!rtk_pass)
      {
        sbx200c.a(679, typeof(Restserver), rtk);
        rtk_pass = true;
      }
      try
      {
        // outputStream is passed through to the inner object. This method does not open, rewind or
        // close it itself.
        obj.a(connectionId, outputStream);
      }
      catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
    }


    /// Returns a request as a String.    
    public string GetRequestString(long connectionId)
    {
      if (!rtk_pass)
      {
        sbx200c.a(679, typeof(Restserver), rtk);
        rtk_pass = true;
      }
      try
      {
        // The string comes straight from the inner object, and this method does no decoding of its
        // own.
        return obj.d(connectionId);
      }
      catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
    }


    /// Retrieves the name of the user authenticated on the request.    
    public string GetRequestUsername(long connectionId)
    {
      if (!rtk_pass)
      {
        sbx200c.a(679, typeof(Restserver), rtk);
        rtk_pass = true;
      }
      try
      {
        // Forwards the connection ID and returns the inner object's answer unchanged.
        return obj.e(connectionId);
      }
      catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
    }


    /// Returns the list of clients currently connected to the server.    
    public string ListClients()
    {
      if (!rtk_pass)
      {
        sbx200c.a(679, typeof(Restserver), rtk);
        rtk_pass = true;
      }
      try
      {
        // Returned as one string from the inner object, and no parsing happens here.
        return obj.br();
      }
      catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
    }


    /// Remembers the certificate and security context of the client, for future identification purposes.    
    public void PinClient(long connectionId)
    {
      if (!rtk_pass)
      {
        sbx200c.a(679, typeof(Restserver), rtk);
        rtk_pass = true;
      }
      try
      {
        // Forwards only the connection ID. PinnedClient and PinnedClientChain later query the
        // inner object on every read.
        obj.f(connectionId);
      }
      catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
    }


    /// Sends a block of memory to the client.    
    public void SetResponseBytes(long connectionId, byte[] bytes, string contentType)
    {
      if (!rtk_pass)
      {
        sbx200c.a(679, typeof(Restserver), rtk);
        rtk_pass = true;
      }
      try
      {
        // bytes and contentType pass through unchanged, and this method does not copy the array.
        obj.a(connectionId, bytes, contentType);
      }
      catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
    }


    /// Sends a file to the client.    
    public void SetResponseFile(long connectionId, string fileName, string contentType)
    {
      if (!rtk_pass)
      {
        sbx200c.a(679, typeof(Restserver), rtk);
        rtk_pass = true;
      }
      try
      {
        // fileName is passed as given. This wrapper does not check that the file exists or resolve
        // it against DocumentRoot.
        obj.c(connectionId, fileName, contentType);
      }
      catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
    }


    /// Sets the value of the response message's custom HTTP header.    
    public bool SetResponseHeader(long connectionId, string headerName, string value)
    {
      if (!rtk_pass)
      {
        sbx200c.a(679, typeof(Restserver), rtk);
        rtk_pass = true;
      }
      try
      {
        // The bool result comes straight from the inner object.
        return obj.a(connectionId, headerName, value);
      }
      catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
    }


    /// Sends a JSON value to the client.    
    public void SetResponseJSON(long connectionId, string data)
    {
      if (!rtk_pass)
      {
        sbx200c.a(679, typeof(Restserver), rtk);
        rtk_pass = true;
      }
      try
      {
        // data goes to the inner object as a string, and this method does no JSON validation.
        obj.a(connectionId, data);
      }
      catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
    }


    /// Sets the status code to be sent.    
    public void SetResponseStatus(long connectionId, int statusCode)
    {
      if (!rtk_pass)
      {
        sbx200c.a(679, typeof(Restserver), rtk);
        rtk_pass = true;
      }
      try
      {
        // statusCode is not range-checked here. For example, 200 or 404 pass straight through.
        obj.a(connectionId, statusCode);
      }
      catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
    }


    /// Sends a stream back to the client. Supported in .NET edition only.    
    public void SetResponseStream(long connectionId, System.IO.Stream dataStream, bool closeStream, string contentType)
    {
      if (!rtk_pass)
      {
        sbx200c.a(679, typeof(Restserver), rtk);
        rtk_pass = true;
      }
      try
      {
        // closeStream is forwarded with dataStream. This method itself never closes or disposes
        // the stream.
        obj.a(connectionId, dataStream, closeStream, contentType);
      }
      catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
    }


    /// Sends a response String to the client.    
    public void SetResponseString(long connectionId, string dataStr, string contentType)
    {
      if (!rtk_pass)
      {
        sbx200c.a(679, typeof(Restserver), rtk);
        rtk_pass = true;
      }
      try
      {
        // dataStr and contentType pass through unchanged.
        obj.b(connectionId, dataStr, contentType);
      }
      catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
    }


    /// Sends an XML response to the client.    
    public void SetResponseXML(long connectionId, string data)
    {
      if (!rtk_pass)
      {
        sbx200c.a(679, typeof(Restserver), rtk);
        rtk_pass = true;
      }
      try
      {
        // data goes to the inner object as a string, and this method does no XML validation.
        obj.b(connectionId, data);
      }
      catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
    }


    /// Starts the server.    
    public void Start()
    {
      if (!rtk_pass)
      {
        sbx200c.a(679, typeof(Restserver), rtk);
        rtk_pass = true;
      }
      try
      {
        // This synchronous call neither reads nor sets asyncMethodName, so it can run while a
        // StartAsync or StopAsync task is still pending.
        obj.ap();
      }
      catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
    }


    /// Starts the server.  Async version of <see cref="Start">Start</see>.    
    public Task StartAsync()
    {
      if (!rtk_pass)
      {
        sbx200c.a(679, typeof(Restserver), rtk);
        rtk_pass = true;
      }
      // The first-use step above runs before this guard, so it may run even when the call then
      // throws. The guard is shared with StopAsync: calling either one while the other's task has
      // not reached its finally block throws InvalidOperationException naming the pending call.
      if (!String.IsNullOrEmpty(asyncMethodName))
      {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      // Set on the calling thread before the task is created, so a second call made right after
      // this returns already sees it.
      asyncMethodName = "StartAsync";
      // Task.Factory.StartNew uses TaskScheduler.Current, so under the default scheduler the work
      // and StartCompleted run on a thread-pool thread.
      return Task.Factory.StartNew(
        () =>
        {
          sbx200n exRef = null;
          try
          {
            obj.ap();
          }
          catch (sbx200n excep)
          {
            // An sbx200n is stored rather than rethrown, so the returned Task completes without a
            // fault, and the failure shows only in StartCompleted's args. Other exception types
            // are not caught here. They fault the Task, and StartCompleted is still raised but
            // with no error fields set.
            exRef = excep;
            return;
          }
          finally
          {
            // Cleared before StartCompleted fires, so a handler may call StartAsync or StopAsync
            // again without hitting the guard.
            asyncMethodName = "";
            if (StartCompleted != null)
            {
              RestserverAsyncCompletedEventArgs args = new RestserverAsyncCompletedEventArgs();
              // On success _ErrorCode and _Description keep their defaults, which is how a handler
              // tells success from failure.
              if (exRef != null)
              {
                args._ErrorCode = exRef.a();
                args._Description = exRef.b();
              }
              StartCompleted(this, args);
            }
          }
        }
        );
    }


    /// Stops the server.    
    public void Stop()
    {
      if (!rtk_pass)
      {
        sbx200c.a(679, typeof(Restserver), rtk);
        rtk_pass = true;
      }
      try
      {
        // Like Start, this ignores asyncMethodName and runs immediately.
        obj.aq();
      }
      catch (sbx200n ex) { throw new SecureBlackboxRestserverException(ex); }
    }


    /// Stops the server.  Async version of <see cref="Stop">Stop</see>.    
    public Task StopAsync()
    {
      if (!rtk_pass)
      {
        sbx200c.a(679, typeof(Restserver), rtk);
        rtk_pass = true;
      }
      // The same shared guard applies. For example, calling StopAsync right after StartAsync
      // throws "The previous call to 'StartAsync' has not yet completed." until Start's task
      // finishes.
      if (!String.IsNullOrEmpty(asyncMethodName))
      {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "StopAsync";
      return Task.Factory.StartNew(
        () =>
        {
          sbx200n exRef = null;
          try
          {
            obj.aq();
          }
          catch (sbx200n excep)
          {
            // As in StartAsync, the returned Task does not fault on an sbx200n, and callers have
            // to read StopCompleted's args to see the error.
            exRef = excep;
            return;
          }
          finally
          {
            // Runs on every exit from the task, including on exceptions other than sbx200n, so the
            // guard never stays set after the task ends.
            asyncMethodName = "";
            if (StopCompleted != null)
            {
              RestserverAsyncCompletedEventArgs args = new RestserverAsyncCompletedEventArgs();
              if (exRef != null)
              {
                args._ErrorCode = exRef.a();
                args._Description = exRef.b();
              }
              // Raised with empty error fields on success, or with the stored sbx200n's values on
              // failure, after asyncMethodName has been cleared.
              StopCompleted(this, args);
            }
          }
        }
        );
    }
    #endregion
  }

}
