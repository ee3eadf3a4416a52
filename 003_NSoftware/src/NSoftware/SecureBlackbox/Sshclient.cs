/*
 * Exposes an SSH client as a .NET component by forwarding its properties, methods and events to
 * one inner sbx200gm object kept in obj, which is given this instance when it is created. The
 * public Fire* methods are the entry points for raised events. Each one packs its arguments into
 * an event-args object, calls the matching .NET handler, and sends any exception that handler
 * throws to OnError and then back into obj. Public methods come in blocking and Task-returning
 * pairs that run the same obj call, and sbx200n errors from obj are rethrown as
 * SecureBlackboxSshclientException. Before its first method call, each instance runs a one-time
 * sbx200c.a check, recorded in rtk_pass, unless the constructor has already done it. At most one
 * Task-returning call can be pending per instance; asyncMethodName tracks it, and its outcome is
 * reported through the matching ...Completed event.
 */
using System;
using System.IO;
using System.ComponentModel;

using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  // This is the .NET wrapper class that developers will use, which contains
  //  .NET event declarations as well as wrappers for the sbbobj methods.
  // Most methods and properties of this class are pure pass-throughs.

  public class Sshclient : IDisposable, sbx200gl, sbx200p {
    /// <summary>
    /// Delegates to the full constructor with no container and a null key, so the sbx200c.a check
    /// waits for the first method call unless sbx200r.d() reports true.
    /// </summary>
    public Sshclient() : this((System.ComponentModel.IContainer)null, (string)null) {
    }

    /// <summary>
    /// Takes a key without a container. Any non-null rtk, even "", takes the branch that stores it
    /// and runs sbx200c.a at once.
    /// </summary>
    public Sshclient(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {
    }

    /// <summary>
    /// Registers with a designer container but passes a null key, so the key handling is the same
    /// as for the parameterless constructor.
    /// </summary>
    public Sshclient(System.ComponentModel.IContainer container) : this(container, (string)null) {
    }
    /// <summary>Sshclient class constructor.<para>
    /// </para></summary>
    /// <param name="container">Apps container: Initial env.</param>
    /// <param name="rtk">Apps RuntimeKey: Initial desing lic.</param>
    /// <returns>Instance of Sshclient.</returns>
    public Sshclient(System.ComponentModel.IContainer container, string rtk) {
      // With a container, this instance is added to it so the container can track it. With null,
      // nothing is registered.
      if (container != null) {
        container.Add(this as System.ComponentModel.IComponent);
      }
      // The argument-less sbx200f.a() is called before the inner object exists. The string
      // overload of the same name is called later, once a key is known.
      sbx200f.a();
      try {
        // syncObj is created fresh for each instance and handed to sbx200gm together with this.
        // SyncRoot later reads and writes through obj, not through this field.
        syncObj = new object();
        obj = new sbx200gm(this, syncObj);

        // save initial values

        obj.c(false);
        obj.a(1);
        obj.j("");
        obj.g("");
        obj.i("");
        obj.h("");
        obj.f("");
      }
      catch (sbx200n) {
      }

      // When sbx200r.d() is true, rtk_pass is set without calling sbx200c.a. Any rtk argument is
      // then ignored and not even stored, so RuntimeLicense will later look it up itself.
      if (sbx200r.d()) {
        rtk_pass = true;
        return;
      }
      // A non-null key is stored, checked through sbx200c.a with the fixed arguments 917 and this
      // type, and passed to sbx200f.a. Setting rtk_pass afterwards stops the public methods from
      // repeating the check. With a null key the flag stays false, and the first public method
      // call runs the check with rtk still null.
      if (rtk != null) {
        this.rtk = rtk;
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
        sbx200f.a(rtk);
        return;
      }
    }

    /// <summary>
    /// Holds the name of the pending Task-returning call, or "" when none is pending. Each ...Async
    /// method refuses to start unless it is empty, and its task resets it to "" in a finally block.
    /// </summary>
    private string asyncMethodName = "";

    static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Lock object created per instance and given to obj at construction. The SyncRoot setter does
    /// not update this field.
    /// </summary>
    private object syncObj;

    /// <summary>
    /// Inner object that every property and method below forwards to. It is created in the
    /// constructor and disposed in MyDispose.
    /// </summary>
    private sbx200gm obj;

    /// <summary>
    /// Key from the constructor or RuntimeLicense. Null means no key; the RuntimeLicense getter
    /// fills it in lazily.
    /// </summary>
    private string rtk;
    /// <summary>
    /// True once sbx200c.a has run for this instance or sbx200r.d() reported true. Every public
    /// method tests it before touching obj.
    /// </summary>
    private bool rtk_pass;

    /// <summary>
    /// Released and cleared in MyDispose when non-null.
    /// </summary>
    private System.ComponentModel.License lob = null;

    private static object httpCtx = null;
    private static object GetHttpContextBase() {
      return null;
    }
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      }
      catch { return null; }
    }

    /// <summary>
    /// Releases lob through an IDisposable cast and clears the field, then disposes obj. Only
    /// Dispose(true) reaches it.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        (lob as System.IDisposable)?.Dispose();
        lob = null;
      }
      if (obj != null) {
        obj.Dispose();
      }
    }
    /// <summary>
    /// Browsable(false) hides the key from the property grid. DefaultValue("") means an empty key
    /// counts as the default.
    /// </summary>
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [Category("SSHClient")]
    public string RuntimeLicense {
      get {

        // A non-empty cached key is returned as is. Otherwise the key is fetched from sbx200c.a
        // with the same 917 and type arguments, any exception is ignored, and whatever comes back
        // is cached in rtk. cnt is passed by ref but not read afterwards.
        if (rtk != null && rtk.Length > 0) return rtk;

        try {
          int cnt = 0;
          rtk = sbx200c.a(917, typeof(Sshclient), ref cnt);
        }
        catch(Exception) {
        }

        // A non-empty result is passed to sbx200f.a, the same as a key given to the setter or the
        // constructor.
        if (!string.IsNullOrEmpty(rtk)) sbx200f.a(rtk);

        // A null rtk is reported as "", so callers of the getter never receive null.
        if (rtk != null) {
          return rtk;
        }
        else {
          return "";
        }
      }
      set {

        // The value "-" resets the key: rtk becomes null and sbx200f.a receives "". A null or
        // empty value is ignored and the current key stays. Neither branch changes rtk_pass, so a
        // check already done for this instance is not repeated.
        if (value == "-") {
          rtk = null;
          sbx200f.a("");
        }
        else {
          if (value != null && value.Length > 0) {
            this.rtk = value;
            sbx200f.a(rtk);
          }
        }
      }
    }

    /// <summary>
    /// With disposing false nothing is released; only the Dispose() path frees lob and obj.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (disposing)
        MyDispose();
    }

    /// <summary>
    /// Runs the managed cleanup, then tells the runtime not to finalize this object.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Each event in this block is raised only from its matching Fire* method below. While an event
    /// has no handler attached, its Fire* method returns at once without building any args.
    /// </summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
    [Description("Fires when a single authentication attempt is performed.")]
    public event OnAuthAttemptHandler OnAuthAttempt;
    [Description("Fires when a single authentication attempt is failed.")]
    public event OnAuthFailedHandler OnAuthFailed;
    [Description("Reports a successful authentication.")]
    public event OnAuthSucceededHandler OnAuthSucceeded;
    [Description("Reports the receipt of the Hello message from the server.")]
    public event OnBannerHandler OnBanner;
    [Description("Signifies completion of the command execution.")]
    public event OnCommandCompletedHandler OnCommandCompleted;
    [Description("Marks the commencement of a command execution.")]
    public event OnCommandStartHandler OnCommandStart;
    [Description("This event is fired when an SSH session has been established.")]
    public event OnConnectHandler OnConnect;
    [Description("Reports receipt of another chunk of data from the server.")]
    public event OnDataReceivedHandler OnDataReceived;
    [Description("Notifies the application that a piece of data has been sent to the server.")]
    public event OnDataSentHandler OnDataSent;
    [Description("This event is fired when the SFTP subsystem connection is closed.")]
    public event OnDisconnectHandler OnDisconnect;
    [Description("Information about errors during SFTP connection.")]
    public event OnErrorHandler OnError;
    [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
    public event OnExternalSignHandler OnExternalSign;
    [Description("This event is fired when a known SSH key is received from the server.")]
    public event OnKnownKeyReceivedHandler OnKnownKeyReceived;
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;
    [Description("This event is fired when a password change is requested.")]
    public event OnPasswordChangeRequestHandler OnPasswordChangeRequest;
    [Description("This event is fired when client's public key was accepted by the  server, but the corresponding secret key is not available.")]
    public event OnPrivateKeyNeededHandler OnPrivateKeyNeeded;
    [Description("This event is fired when an unknown SSH key is received from the server.")]
    public event OnUnknownKeyReceivedHandler OnUnknownKeyReceived;

    /// <summary>
    /// Raised inside the task started by the matching ...Async method, after asyncMethodName has
    /// been reset. A handler may therefore run on a thread other than the caller's and may start
    /// the next asynchronous call. The args carry only an error code and description; the method's
    /// result is the task's value.
    /// </summary>
    public event OnConnectCompletedHandler ConnectCompleted;
    public event OnConnectAndExecCompletedHandler ConnectAndExecCompleted;
    public event OnDisconnectCompletedHandler DisconnectCompleted;
    public event OnPingCompletedHandler PingCompleted;
    public event OnPollCompletedHandler PollCompleted;
    public event OnReceiveCompletedHandler ReceiveCompleted;
    public event OnReceiveBytesCompletedHandler ReceiveBytesCompleted;
    public event OnReceiveBytesFromCompletedHandler ReceiveBytesFromCompleted;
    public event OnReceiveFromCompletedHandler ReceiveFromCompleted;
    public event OnSendCompletedHandler SendCompleted;
    public event OnSendBytesCompletedHandler SendBytesCompleted;
    public event OnSendSpecialCompletedHandler SendSpecialCompleted;

    /// <summary>
    /// All twelve completion delegates share one signature and one args type,
    /// SshclientAsyncCompletedEventArgs.
    /// </summary>
    public delegate void OnConnectCompletedHandler(System.Object sender, SshclientAsyncCompletedEventArgs e);
    public delegate void OnConnectAndExecCompletedHandler(System.Object sender, SshclientAsyncCompletedEventArgs e);
    public delegate void OnDisconnectCompletedHandler(System.Object sender, SshclientAsyncCompletedEventArgs e);
    public delegate void OnPingCompletedHandler(System.Object sender, SshclientAsyncCompletedEventArgs e);
    public delegate void OnPollCompletedHandler(System.Object sender, SshclientAsyncCompletedEventArgs e);
    public delegate void OnReceiveCompletedHandler(System.Object sender, SshclientAsyncCompletedEventArgs e);
    public delegate void OnReceiveBytesCompletedHandler(System.Object sender, SshclientAsyncCompletedEventArgs e);
    public delegate void OnReceiveBytesFromCompletedHandler(System.Object sender, SshclientAsyncCompletedEventArgs e);
    public delegate void OnReceiveFromCompletedHandler(System.Object sender, SshclientAsyncCompletedEventArgs e);
    public delegate void OnSendCompletedHandler(System.Object sender, SshclientAsyncCompletedEventArgs e);
    public delegate void OnSendBytesCompletedHandler(System.Object sender, SshclientAsyncCompletedEventArgs e);
    public delegate void OnSendSpecialCompletedHandler(System.Object sender, SshclientAsyncCompletedEventArgs e);

    /// <summary>
    /// Reads go to obj.ft() and writes to obj.h(value), so the getter returns what obj holds. The
    /// syncObj field is left as it was.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      get { return obj.ft(); }
      set { obj.h(value); }
    }

    /// <summary>
    /// The sbbObj argument reaches the handler unchanged in _obj, together with opId and id.
    /// </summary>
    public delegate void OnSupercoreInterceptHandler(System.Object sender, SshclientSupercoreInterceptEventArgs e);
    /// <summary>
    /// Pattern shared by the Fire* methods. Nothing happens without a handler. Otherwise the args
    /// get obj.ar() as their Charset plus the raw arguments, and the handler runs. If the handler
    /// throws, its exception is wrapped in an sbx200n with code -1 and a message naming the event.
    /// That wrapper is reported to OnError when a handler is attached and then handed to obj.a, so
    /// the exception never leaves this method.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      if (OnSupercoreIntercept != null) {
        SshclientSupercoreInterceptEventArgs e = new SshclientSupercoreInterceptEventArgs();
        e.Charset = obj.ar();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;
        try {
          OnSupercoreIntercept(this, e);
        }
        catch (Exception ex) {
          // The wrapper keeps the original exception and fixes the error code at -1. The same code
          // and description are what OnError receives through osex.a() and osex.b().
          sbx200n osex = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          if (OnError != null) {
            SshclientErrorEventArgs errArgs = new SshclientErrorEventArgs();
            errArgs._ErrorCode = osex.a();
            errArgs._Description = osex.b();
            OnError(this, errArgs);
          }
          // obj.a(osex) runs even when OnError has already seen the failure, so reporting to
          // OnError does not replace passing the error on to obj.
          obj.a(osex);
        }
      }
    }

    public delegate void OnAuthAttemptHandler(System.Object sender, SshclientAuthAttemptEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAuthAttempt(int authType) {
      if (OnAuthAttempt != null) {
        SshclientAuthAttemptEventArgs e = new SshclientAuthAttemptEventArgs();
        e.Charset = obj.ar();
        e._AuthType = authType;
        try {
          OnAuthAttempt(this, e);
        }
        catch (Exception ex) {
          sbx200n osex = new sbx200n(ex, -1, "An unhandled error occurred in the AuthAttempt event handler: " + ex.Message);
          if (OnError != null) {
            SshclientErrorEventArgs errArgs = new SshclientErrorEventArgs();
            errArgs._ErrorCode = osex.a();
            errArgs._Description = osex.b();
            OnError(this, errArgs);
          }
          obj.a(osex);
        }
      }
    }

    public delegate void OnAuthFailedHandler(System.Object sender, SshclientAuthFailedEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAuthFailed(int authenticationType) {
      if (OnAuthFailed != null) {
        SshclientAuthFailedEventArgs e = new SshclientAuthFailedEventArgs();
        e.Charset = obj.ar();
        e._AuthenticationType = authenticationType;
        try {
          OnAuthFailed(this, e);
        }
        catch (Exception ex) {
          sbx200n osex = new sbx200n(ex, -1, "An unhandled error occurred in the AuthFailed event handler: " + ex.Message);
          if (OnError != null) {
            SshclientErrorEventArgs errArgs = new SshclientErrorEventArgs();
            errArgs._ErrorCode = osex.a();
            errArgs._Description = osex.b();
            OnError(this, errArgs);
          }
          obj.a(osex);
        }
      }
    }

    public delegate void OnAuthSucceededHandler(System.Object sender, SshclientAuthSucceededEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAuthSucceeded() {
      if (OnAuthSucceeded != null) {
        SshclientAuthSucceededEventArgs e = new SshclientAuthSucceededEventArgs();
        e.Charset = obj.ar();
        try {
          OnAuthSucceeded(this, e);
        }
        catch (Exception ex) {
          sbx200n osex = new sbx200n(ex, -1, "An unhandled error occurred in the AuthSucceeded event handler: " + ex.Message);
          if (OnError != null) {
            SshclientErrorEventArgs errArgs = new SshclientErrorEventArgs();
            errArgs._ErrorCode = osex.a();
            errArgs._Description = osex.b();
            OnError(this, errArgs);
          }
          obj.a(osex);
        }
      }
    }

    public delegate void OnBannerHandler(System.Object sender, SshclientBannerEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBanner(byte[] text, byte[] language) {
      if (OnBanner != null) {
        SshclientBannerEventArgs e = new SshclientBannerEventArgs();
        e.Charset = obj.ar();
        e._TextB = text;
        e._LanguageB = language;
        try {
          OnBanner(this, e);
        }
        catch (Exception ex) {
          sbx200n osex = new sbx200n(ex, -1, "An unhandled error occurred in the Banner event handler: " + ex.Message);
          if (OnError != null) {
            SshclientErrorEventArgs errArgs = new SshclientErrorEventArgs();
            errArgs._ErrorCode = osex.a();
            errArgs._Description = osex.b();
            OnError(this, errArgs);
          }
          obj.a(osex);
        }
      }
    }

    public delegate void OnCommandCompletedHandler(System.Object sender, SshclientCommandCompletedEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCommandCompleted(string command, int exitStatus, string exitMessage, string exitSignal) {
      if (OnCommandCompleted != null) {
        SshclientCommandCompletedEventArgs e = new SshclientCommandCompletedEventArgs();
        e.Charset = obj.ar();
        e._Command = command;
        e._ExitStatus = exitStatus;
        e._ExitMessage = exitMessage;
        e._ExitSignal = exitSignal;
        try {
          OnCommandCompleted(this, e);
        }
        catch (Exception ex) {
          sbx200n osex = new sbx200n(ex, -1, "An unhandled error occurred in the CommandCompleted event handler: " + ex.Message);
          if (OnError != null) {
            SshclientErrorEventArgs errArgs = new SshclientErrorEventArgs();
            errArgs._ErrorCode = osex.a();
            errArgs._Description = osex.b();
            OnError(this, errArgs);
          }
          obj.a(osex);
        }
      }
    }

    public delegate void OnCommandStartHandler(System.Object sender, SshclientCommandStartEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCommandStart(string command) {
      if (OnCommandStart != null) {
        SshclientCommandStartEventArgs e = new SshclientCommandStartEventArgs();
        e.Charset = obj.ar();
        e._Command = command;
        try {
          OnCommandStart(this, e);
        }
        catch (Exception ex) {
          sbx200n osex = new sbx200n(ex, -1, "An unhandled error occurred in the CommandStart event handler: " + ex.Message);
          if (OnError != null) {
            SshclientErrorEventArgs errArgs = new SshclientErrorEventArgs();
            errArgs._ErrorCode = osex.a();
            errArgs._Description = osex.b();
            OnError(this, errArgs);
          }
          obj.a(osex);
        }
      }
    }

    public delegate void OnConnectHandler(System.Object sender, SshclientConnectEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnect() {
      if (OnConnect != null) {
        SshclientConnectEventArgs e = new SshclientConnectEventArgs();
        e.Charset = obj.ar();
        try {
          OnConnect(this, e);
        }
        catch (Exception ex) {
          sbx200n osex = new sbx200n(ex, -1, "An unhandled error occurred in the Connect event handler: " + ex.Message);
          if (OnError != null) {
            SshclientErrorEventArgs errArgs = new SshclientErrorEventArgs();
            errArgs._ErrorCode = osex.a();
            errArgs._Description = osex.b();
            OnError(this, errArgs);
          }
          obj.a(osex);
        }
      }
    }

    public delegate void OnDataReceivedHandler(System.Object sender, SshclientDataReceivedEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDataReceived(int channel, int bytesReceived, int totalBytesPending) {
      if (OnDataReceived != null) {
        SshclientDataReceivedEventArgs e = new SshclientDataReceivedEventArgs();
        e.Charset = obj.ar();
        e._Channel = channel;
        e._BytesReceived = bytesReceived;
        e._TotalBytesPending = totalBytesPending;
        try {
          OnDataReceived(this, e);
        }
        catch (Exception ex) {
          sbx200n osex = new sbx200n(ex, -1, "An unhandled error occurred in the DataReceived event handler: " + ex.Message);
          if (OnError != null) {
            SshclientErrorEventArgs errArgs = new SshclientErrorEventArgs();
            errArgs._ErrorCode = osex.a();
            errArgs._Description = osex.b();
            OnError(this, errArgs);
          }
          obj.a(osex);
        }
      }
    }

    public delegate void OnDataSentHandler(System.Object sender, SshclientDataSentEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDataSent(int bytesSent, int bytesPending) {
      if (OnDataSent != null) {
        SshclientDataSentEventArgs e = new SshclientDataSentEventArgs();
        e.Charset = obj.ar();
        e._BytesSent = bytesSent;
        e._BytesPending = bytesPending;
        try {
          OnDataSent(this, e);
        }
        catch (Exception ex) {
          sbx200n osex = new sbx200n(ex, -1, "An unhandled error occurred in the DataSent event handler: " + ex.Message);
          if (OnError != null) {
            SshclientErrorEventArgs errArgs = new SshclientErrorEventArgs();
            errArgs._ErrorCode = osex.a();
            errArgs._Description = osex.b();
            OnError(this, errArgs);
          }
          obj.a(osex);
        }
      }
    }

    public delegate void OnDisconnectHandler(System.Object sender, SshclientDisconnectEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnect(int closeReason) {
      if (OnDisconnect != null) {
        SshclientDisconnectEventArgs e = new SshclientDisconnectEventArgs();
        e.Charset = obj.ar();
        e._CloseReason = closeReason;
        try {
          OnDisconnect(this, e);
        }
        catch (Exception ex) {
          sbx200n osex = new sbx200n(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
          if (OnError != null) {
            SshclientErrorEventArgs errArgs = new SshclientErrorEventArgs();
            errArgs._ErrorCode = osex.a();
            errArgs._Description = osex.b();
            OnError(this, errArgs);
          }
          obj.a(osex);
        }
      }
    }

    public delegate void OnErrorHandler(System.Object sender, SshclientErrorEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        SshclientErrorEventArgs e = new SshclientErrorEventArgs();
        e.Charset = obj.ar();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          OnError(this, e);
        }
        catch (Exception ex) {
          sbx200n osex = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.a(osex);
        }
      }
    }

    public delegate void OnExternalSignHandler(System.Object sender, SshclientExternalSignEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
      if (OnExternalSign != null) {
        SshclientExternalSignEventArgs e = new SshclientExternalSignEventArgs();
        e.Charset = obj.ar();
        e._OperationId = operationId;
        e._HashAlgorithm = hashAlgorithm;
        e._Pars = pars;
        e._Data = data;
        // This read sits outside the try block. With a handler attached, a null or empty
        // signedData array throws here instead of being routed to OnError. Without a handler the
        // array is never touched.
        e._SignedData = signedData[0];
        try {
          OnExternalSign(this, e);
        }
        catch (Exception ex) {
          sbx200n osex = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
          if (OnError != null) {
            SshclientErrorEventArgs errArgs = new SshclientErrorEventArgs();
            errArgs._ErrorCode = osex.a();
            errArgs._Description = osex.b();
            OnError(this, errArgs);
          }
          obj.a(osex);
        }
        // The copy-back runs after the catch, so a value the handler set before throwing is still
        // returned to the caller.
        signedData[0] = e._SignedData;
      }
    }

    public delegate void OnKnownKeyReceivedHandler(System.Object sender, SshclientKnownKeyReceivedEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireKnownKeyReceived(int algorithm, int bits, string fingerprintSHA256) {
      if (OnKnownKeyReceived != null) {
        SshclientKnownKeyReceivedEventArgs e = new SshclientKnownKeyReceivedEventArgs();
        e.Charset = obj.ar();
        e._Algorithm = algorithm;
        e._Bits = bits;
        e._FingerprintSHA256 = fingerprintSHA256;
        try {
          OnKnownKeyReceived(this, e);
        }
        catch (Exception ex) {
          sbx200n osex = new sbx200n(ex, -1, "An unhandled error occurred in the KnownKeyReceived event handler: " + ex.Message);
          if (OnError != null) {
            SshclientErrorEventArgs errArgs = new SshclientErrorEventArgs();
            errArgs._ErrorCode = osex.a();
            errArgs._Description = osex.b();
            OnError(this, errArgs);
          }
          obj.a(osex);
        }
      }
    }

    public delegate void OnNotificationHandler(System.Object sender, SshclientNotificationEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (OnNotification != null) {
        SshclientNotificationEventArgs e = new SshclientNotificationEventArgs();
        e.Charset = obj.ar();
        e._EventID = eventID;
        e._EventParam = eventParam;
        try {
          OnNotification(this, e);
        }
        catch (Exception ex) {
          sbx200n osex = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (OnError != null) {
            SshclientErrorEventArgs errArgs = new SshclientErrorEventArgs();
            errArgs._ErrorCode = osex.a();
            errArgs._Description = osex.b();
            OnError(this, errArgs);
          }
          obj.a(osex);
        }
      }
    }

    public delegate void OnPasswordChangeRequestHandler(System.Object sender, SshclientPasswordChangeRequestEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePasswordChangeRequest(string prompt, string[] newPassword, bool[] cancel) {
      if (OnPasswordChangeRequest != null) {
        SshclientPasswordChangeRequestEventArgs e = new SshclientPasswordChangeRequestEventArgs();
        e.Charset = obj.ar();
        e._Prompt = prompt;
        e._NewPassword = newPassword[0];
        e._Cancel = cancel[0];
        try {
          OnPasswordChangeRequest(this, e);
        }
        catch (Exception ex) {
          sbx200n osex = new sbx200n(ex, -1, "An unhandled error occurred in the PasswordChangeRequest event handler: " + ex.Message);
          if (OnError != null) {
            SshclientErrorEventArgs errArgs = new SshclientErrorEventArgs();
            errArgs._ErrorCode = osex.a();
            errArgs._Description = osex.b();
            OnError(this, errArgs);
          }
          obj.a(osex);
        }
        // Both values are written back even if the handler threw, so a partly filled answer still
        // reaches the caller.
        newPassword[0] = e._NewPassword;
        cancel[0] = e._Cancel;
      }
    }

    public delegate void OnPrivateKeyNeededHandler(System.Object sender, SshclientPrivateKeyNeededEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePrivateKeyNeeded(bool[] skip) {
      if (OnPrivateKeyNeeded != null) {
        SshclientPrivateKeyNeededEventArgs e = new SshclientPrivateKeyNeededEventArgs();
        e.Charset = obj.ar();
        e._Skip = skip[0];
        try {
          OnPrivateKeyNeeded(this, e);
        }
        catch (Exception ex) {
          sbx200n osex = new sbx200n(ex, -1, "An unhandled error occurred in the PrivateKeyNeeded event handler: " + ex.Message);
          if (OnError != null) {
            SshclientErrorEventArgs errArgs = new SshclientErrorEventArgs();
            errArgs._ErrorCode = osex.a();
            errArgs._Description = osex.b();
            OnError(this, errArgs);
          }
          obj.a(osex);
        }
        skip[0] = e._Skip;
      }
    }

    public delegate void OnUnknownKeyReceivedHandler(System.Object sender, SshclientUnknownKeyReceivedEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireUnknownKeyReceived(int algorithm, int bits, string fingerprintSHA256, int[] action) {
      if (OnUnknownKeyReceived != null) {
        SshclientUnknownKeyReceivedEventArgs e = new SshclientUnknownKeyReceivedEventArgs();
        e.Charset = obj.ar();
        e._Algorithm = algorithm;
        e._Bits = bits;
        e._FingerprintSHA256 = fingerprintSHA256;
        e._Action = action[0];
        try {
          OnUnknownKeyReceived(this, e);
        }
        catch (Exception ex) {
          sbx200n osex = new sbx200n(ex, -1, "An unhandled error occurred in the UnknownKeyReceived event handler: " + ex.Message);
          if (OnError != null) {
            SshclientErrorEventArgs errArgs = new SshclientErrorEventArgs();
            errArgs._ErrorCode = osex.a();
            errArgs._Description = osex.b();
            OnError(this, errArgs);
          }
          obj.a(osex);
        }
        action[0] = e._Action;
      }
    }

    /// <summary>
    /// Read-only. Each read wraps the object returned by obj.y() in a new SSHInfo, a null result
    /// stays null, and an sbx200n becomes SecureBlackboxSshclientException.
    /// </summary>
    [Category("SSHClient")]
    [Browsable(true)]
    [ReadOnly(true)]
    [Description("Contains the secure connection info.")]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
    public SSHInfo ConnectionInfo {
      get {
        try {
          sbx200fy ret = obj.y();
          return ret == null ? null : new SSHInfo(ret);
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
    }
    /// <summary>
    /// Returning false keeps the designer from writing this property out.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeConnectionInfo() {
      return false;
    }
    /// <summary>
    /// Each read builds a new ExternalCrypto around obj.x(), with null passed through as null.
    /// </summary>
    [Category("SSHClient")]
    [Browsable(true)]
    [ReadOnly(true)]
    [Description("Provides access to external signing and DC parameters.")]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
    public ExternalCrypto ExternalCrypto {
      get {
        try {
          sbx200ab ret = obj.x();
          return ret == null ? null : new ExternalCrypto(ret);
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() {
      return false;
    }
    /// <summary>
    /// The one settable object property here. Reads wrap obj.r() in a new SSHKey, and writes pass
    /// the unwrapped inner object to obj.
    /// </summary>
    [Category("SSHClient")]
    [Browsable(true)]
    [Description("Contains client's SSH key.")]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
    public SSHKey Key {
      get {
        try {
          sbx200f0 ret = obj.r();
          return ret == null ? null : new SSHKey(ret);
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
      set {
        try {
          // Assigning null passes null to obj instead of calling Unwrap, so clearing the key does
          // not throw a NullReferenceException.
          obj.a(value == null ? null : value.Unwrap());
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
    }
    /// <summary>
    /// The only ShouldSerialize method here that can return true. Because it reads Key, a failing
    /// getter surfaces as SecureBlackboxSshclientException while the designer serializes.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeKey() {
      return (Key != null);
    }
    /// <summary>
    /// No setter exists, so the proxy object cannot be replaced, and each read returns a fresh
    /// ProxySettings wrapper around obj.t().
    /// </summary>
    [Category("SSHClient")]
    [Browsable(true)]
    [ReadOnly(true)]
    [Description("Allows connection through a proxy server.")]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
    public ProxySettings Proxy {
      get {
        try {
          sbx200ae ret = obj.t();
          return ret == null ? null : new ProxySettings(ret);
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy() {
      return false;
    }
    /// <summary>
    /// Read from obj.s() and wrapped in a new SSHKey on each access; null while obj has no key to
    /// return.
    /// </summary>
    [Category("SSHClient")]
    [Browsable(true)]
    [ReadOnly(true)]
    [Description("Returns server's public key.")]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
    public SSHKey ServerKey {
      get {
        try {
          sbx200f0 ret = obj.s();
          return ret == null ? null : new SSHKey(ret);
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeServerKey() {
      return false;
    }
    /// <summary>
    /// Each read wraps obj.u() in a new SocketSettings, and the designer never serializes it.
    /// </summary>
    [Category("SSHClient")]
    [Browsable(true)]
    [ReadOnly(true)]
    [Description("Manages network connection settings.")]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
    public SocketSettings SocketSettings {
      get {
        try {
          sbx200af ret = obj.u();
          return ret == null ? null : new SocketSettings(ret);
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings() {
      return false;
    }
    /// <summary>
    /// Each read wraps obj.v() in a new SSHSettings; like the other read-only object properties, it
    /// is excluded from serialization.
    /// </summary>
    [Category("SSHClient")]
    [Browsable(true)]
    [ReadOnly(true)]
    [Description("Provides access to SSH connection settings.")]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
    public SSHSettings SSHSettings {
      get {
        try {
          sbx200f1 ret = obj.v();
          return ret == null ? null : new SSHSettings(ret);
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSHSettings() {
      return false;
    }
    /// <summary>
    /// Each read wraps obj.w() in a new SSHTerm, returning null when obj returns null.
    /// </summary>
    [Category("SSHClient")]
    [Browsable(true)]
    [ReadOnly(true)]
    [Description("Provides access to SSH terminal settings object.")]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
    public SSHTerm Terminal {
      get {
        try {
          sbx200gn ret = obj.w();
          return ret == null ? null : new SSHTerm(ret);
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTerminal() {
      return false;
    }

    /// <summary>
    /// The setter makes the same obj.c call the constructor makes with false, which matches
    /// DefaultValue(false).
    /// </summary>
    [Category("SSHClient")]
    [DefaultValue(false)]
    [Browsable(true)]
    [Description("Controls the SSH clients mode of work.")]
    public bool AsyncMode {
      get {
        try {
          return obj.ai();
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
      set {
        try {
          obj.c(value);
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
    }

    /// <summary>
    /// No range check is done here; any int is passed to obj, and rejections surface as
    /// SecureBlackboxSshclientException. The constructor seeds 1 through the same call.
    /// </summary>
    [Category("SSHClient")]
    [DefaultValue(1)]
    [Browsable(true)]
    [Description("Specifies the number of SSH password authentication attempts.")]
    public int AuthAttempts {
      get {
        try {
          return obj.ab();
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
      set {
        try {
          obj.a(value);
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
    }

    /// <summary>
    /// Stored and read through obj as one string; the constructor seeds "" through the same setter
    /// call.
    /// </summary>
    [Category("SSHClient")]
    [DefaultValue("")]
    [Browsable(true)]
    [Description("Specifies the list of commands to execute.")]
    public string Commands {
      get {
        try {
          return obj.af();
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
      set {
        try {
          obj.j(value);
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
    }

    /// <summary>
    /// Read-only and hidden from serialization; each read asks obj, so the value reflects the
    /// current state rather than a cached flag.
    /// </summary>
    [Category("SSHClient")]
    [DefaultValue(false)]
    [Browsable(true)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Specifies whether the client is connected to the SFTP server.")]
    public bool Connected {
      get {
        try {
          return obj.ac();
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
    }

    /// <summary>
    /// Fetched from obj on each read; ExitSignal and ExitStatus below follow the same pattern for
    /// the other parts of the last command's result.
    /// </summary>
    [Category("SSHClient")]
    [DefaultValue("")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Contains the last commands exit message.")]
    public string ExitMessage {
      get {
        try {
          return obj.au();
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
    }

    /// <summary>
    /// Read from obj.at() with no caching, defaulting to "".
    /// </summary>
    [Category("SSHClient")]
    [DefaultValue("")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Contains the last commands exit signal.")]
    public string ExitSignal {
      get {
        try {
          return obj.at();
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
    }

    /// <summary>
    /// Read from obj.av(); DefaultValue(0) is what the designer treats as unchanged.
    /// </summary>
    [Category("SSHClient")]
    [DefaultValue(0)]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Contains the last commands exit status.")]
    public int ExitStatus {
      get {
        try {
          return obj.av();
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
    }

    /// <summary>
    /// The value is held by obj, not by a field here; the constructor seeds "" through the same
    /// obj.g call.
    /// </summary>
    [Category("SSHClient")]
    [DefaultValue("")]
    [Browsable(true)]
    [Description("Specifies user's password on the server.")]
    public string Password {
      get {
        try {
          return obj.p();
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
      set {
        try {
          obj.g(value);
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
    }

    /// <summary>
    /// Read and written through obj; "" is both the seeded value and the designer default.
    /// </summary>
    [Category("SSHClient")]
    [DefaultValue("")]
    [Browsable(true)]
    [Description("Specifies the subsystem to request from the server.")]
    public string Subsystem {
      get {
        try {
          return obj.ae();
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
      set {
        try {
          obj.i(value);
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
    }

    /// <summary>
    /// Only the path string is forwarded here; the file itself is not opened by this wrapper.
    /// </summary>
    [Category("SSHClient")]
    [DefaultValue("")]
    [Browsable(true)]
    [Description("Path to the file containing public keys of authorized servers.")]
    public string TrustedKeysFile {
      get {
        try {
          return obj.ad();
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
      set {
        try {
          obj.h(value);
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
    }

    /// <summary>
    /// Forwarded to obj.f on write and obj.o on read; the constructor seeds "".
    /// </summary>
    [Category("SSHClient")]
    [DefaultValue("")]
    [Browsable(true)]
    [Description("Specifies client's username on the server.")]
    public string Username {
      get {
        try {
          return obj.o();
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
      set {
        try {
          obj.f(value);
        }
        catch (sbx200n _ex) {
          throw new SecureBlackboxSshclientException(_ex);
        }
      }
    }

    /// <summary>
    /// Starts with the rtk_pass check shared by every public method. The first call with the flag
    /// unset runs sbx200c.a once with the stored rtk, which may be null. If that call throws, the
    /// flag stays false and the check runs again on the next call.
    /// </summary>
    public string Config(string configurationString) {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      // The exact, case-sensitive string "NodeID" is answered by sbx200d.a() without reaching obj.
      // Any other string, including null, goes to obj.ce.
      if (configurationString == "NodeID")
        return sbx200d.a();
      try {
        return obj.ce(configurationString);
      }
      catch (sbx200n _ex) {
        throw new SecureBlackboxSshclientException(_ex);
      }
    }

    /// <summary>
    /// Blocking counterpart of ConnectAsync. It ignores asyncMethodName, so the single-pending rule
    /// covers only the Task-returning methods.
    /// </summary>
    public void Connect(string address, int port) {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      try {
        obj.b(address, port);
      }
      catch (sbx200n _ex) {
        throw new SecureBlackboxSshclientException(_ex);
      }
    }

    /// <summary>
    /// The rtk_pass check and the busy guard run on the caller's thread, so an
    /// InvalidOperationException is thrown directly, not through the task. For example, calling
    /// PingAsync while this task runs throws with the text 'ConnectAsync'. Inside the task an
    /// sbx200n is caught instead of faulting the task: the task completes normally, and the error
    /// code and description reach only ConnectCompleted.
    /// </summary>
    public System.Threading.Tasks.Task ConnectAsync(string address, int port) {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName))
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "ConnectAsync";
      
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        sbx200n exception = null;
        try {
          obj.b(address, port);
        }
        catch (sbx200n _ex) {
          exception = _ex;
        }
        finally {
          // The reset comes before the event is raised, so a ConnectCompleted handler can start
          // another Task-returning call without hitting the busy guard.
          asyncMethodName = "";
          if (ConnectCompleted != null) {
            var e = new SshclientAsyncCompletedEventArgs();
            if (exception != null) {
              e._ErrorCode = exception.a();
              e._Description = exception.b();
            }
            ConnectCompleted(this, e);
          }
        }
      });
    }

    /// <summary>
    /// Returns the byte array obj produces for the command; wantStdout and wantStdErr are forwarded
    /// unchanged.
    /// </summary>
    public byte[] ConnectAndExec(string address, int port, string command, bool wantStdout, bool wantStdErr) {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      try {
        return obj.a(address, port, command, wantStdout, wantStdErr);
      }
      catch (sbx200n _ex) {
        throw new SecureBlackboxSshclientException(_ex);
      }
    }

    /// <summary>
    /// Same guard and task shape as ConnectAsync. On an sbx200n the task's result is null and the
    /// failure details go only to ConnectAndExecCompleted.
    /// </summary>
    public System.Threading.Tasks.Task<byte[]> ConnectAndExecAsync(string address, int port, string command, bool wantStdout, bool wantStdErr) {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName))
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "ConnectAndExecAsync";
      
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        sbx200n exception = null;
        byte[] ret = null;
        try {
          ret = obj.a(address, port, command, wantStdout, wantStdErr);
        }
        catch (sbx200n _ex) {
          exception = _ex;
        }
        finally {
          asyncMethodName = "";
          if (ConnectAndExecCompleted != null) {
            var e = new SshclientAsyncCompletedEventArgs();
            if (exception != null) {
              e._ErrorCode = exception.a();
              e._Description = exception.b();
            }
            ConnectAndExecCompleted(this, e);
          }
        }
        // ret is still null when obj failed, so a null result together with a
        // ConnectAndExecCompleted error code marks a failed call.
        return ret;
      });
    }

    /// <summary>
    /// Blocking disconnect; sbx200n from obj is rethrown as SecureBlackboxSshclientException.
    /// </summary>
    public void Disconnect() {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      try {
        obj.a6();
      }
      catch (sbx200n _ex) {
        throw new SecureBlackboxSshclientException(_ex);
      }
    }

    /// <summary>
    /// The task completes without faulting even when obj.a6 fails; check DisconnectCompleted for
    /// the outcome.
    /// </summary>
    public System.Threading.Tasks.Task DisconnectAsync() {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName))
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "DisconnectAsync";
      
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        sbx200n exception = null;
        try {
          obj.a6();
        }
        catch (sbx200n _ex) {
          exception = _ex;
        }
        finally {
          asyncMethodName = "";
          if (DisconnectCompleted != null) {
            var e = new SshclientAsyncCompletedEventArgs();
            if (exception != null) {
              e._ErrorCode = exception.a();
              e._Description = exception.b();
            }
            DisconnectCompleted(this, e);
          }
        }
      });
    }

    /// <summary>
    /// Blocking ping through obj.a7; it shares obj with any pending asynchronous call, since the
    /// busy guard does not cover it.
    /// </summary>
    public void Ping() {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      try {
        obj.a7();
      }
      catch (sbx200n _ex) {
        throw new SecureBlackboxSshclientException(_ex);
      }
    }

    /// <summary>
    /// Raises PingCompleted from inside the task once obj.a7 returns or throws.
    /// </summary>
    public System.Threading.Tasks.Task PingAsync() {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName))
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "PingAsync";
      
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        sbx200n exception = null;
        try {
          obj.a7();
        }
        catch (sbx200n _ex) {
          exception = _ex;
        }
        finally {
          asyncMethodName = "";
          if (PingCompleted != null) {
            var e = new SshclientAsyncCompletedEventArgs();
            if (exception != null) {
              e._ErrorCode = exception.a();
              e._Description = exception.b();
            }
            PingCompleted(this, e);
          }
        }
      });
    }

    /// <summary>
    /// milliseconds is forwarded unchecked, and the returned bool comes straight from obj.i.
    /// </summary>
    public bool Poll(int milliseconds) {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      try {
        return obj.i(milliseconds);
      }
      catch (sbx200n _ex) {
        throw new SecureBlackboxSshclientException(_ex);
      }
    }

    /// <summary>
    /// The task returns false both for a false poll result and for a failure. Only the
    /// PollCompleted args tell the two apart.
    /// </summary>
    public System.Threading.Tasks.Task<bool> PollAsync(int milliseconds) {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName))
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "PollAsync";
      
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        sbx200n exception = null;
        bool ret = false;
        try {
          ret = obj.i(milliseconds);
        }
        catch (sbx200n _ex) {
          exception = _ex;
        }
        finally {
          asyncMethodName = "";
          if (PollCompleted != null) {
            var e = new SshclientAsyncCompletedEventArgs();
            if (exception != null) {
              e._ErrorCode = exception.a();
              e._Description = exception.b();
            }
            PollCompleted(this, e);
          }
        }
        return ret;
      });
    }

    /// <summary>
    /// Returns the string produced by obj.a9 and rethrows failures in the wrapper exception type.
    /// </summary>
    public string Receive() {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      try {
        return obj.a9();
      }
      catch (sbx200n _ex) {
        throw new SecureBlackboxSshclientException(_ex);
      }
    }

    /// <summary>
    /// The task yields null when obj.a9 failed; the error code and description are available only
    /// through ReceiveCompleted.
    /// </summary>
    public System.Threading.Tasks.Task<string> ReceiveAsync() {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName))
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "ReceiveAsync";
      
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        sbx200n exception = null;
        string ret = null;
        try {
          ret = obj.a9();
        }
        catch (sbx200n _ex) {
          exception = _ex;
        }
        finally {
          asyncMethodName = "";
          if (ReceiveCompleted != null) {
            var e = new SshclientAsyncCompletedEventArgs();
            if (exception != null) {
              e._ErrorCode = exception.a();
              e._Description = exception.b();
            }
            ReceiveCompleted(this, e);
          }
        }
        return ret;
      });
    }

    /// <summary>
    /// maxLen is passed to obj.j unchanged; the length of the array returned is decided there.
    /// </summary>
    public byte[] ReceiveBytes(int maxLen) {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      try {
        return obj.j(maxLen);
      }
      catch (sbx200n _ex) {
        throw new SecureBlackboxSshclientException(_ex);
      }
    }

    /// <summary>
    /// The lambda captures maxLen by value. A failure yields a null result and is reported through
    /// ReceiveBytesCompleted.
    /// </summary>
    public System.Threading.Tasks.Task<byte[]> ReceiveBytesAsync(int maxLen) {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName))
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "ReceiveBytesAsync";
      
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        sbx200n exception = null;
        byte[] ret = null;
        try {
          ret = obj.j(maxLen);
        }
        catch (sbx200n _ex) {
          exception = _ex;
        }
        finally {
          asyncMethodName = "";
          if (ReceiveBytesCompleted != null) {
            var e = new SshclientAsyncCompletedEventArgs();
            if (exception != null) {
              e._ErrorCode = exception.a();
              e._Description = exception.b();
            }
            ReceiveBytesCompleted(this, e);
          }
        }
        return ret;
      });
    }

    /// <summary>
    /// Same as ReceiveBytes but reads from the given channel through the two-int overload of obj.a.
    /// </summary>
    public byte[] ReceiveBytesFrom(int channel, int maxLen) {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      try {
        return obj.a(channel, maxLen);
      }
      catch (sbx200n _ex) {
        throw new SecureBlackboxSshclientException(_ex);
      }
    }

    /// <summary>
    /// Both channel and maxLen are captured when the call is made. The task returns null on
    /// failure.
    /// </summary>
    public System.Threading.Tasks.Task<byte[]> ReceiveBytesFromAsync(int channel, int maxLen) {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName))
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "ReceiveBytesFromAsync";
      
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        sbx200n exception = null;
        byte[] ret = null;
        try {
          ret = obj.a(channel, maxLen);
        }
        catch (sbx200n _ex) {
          exception = _ex;
        }
        finally {
          asyncMethodName = "";
          if (ReceiveBytesFromCompleted != null) {
            var e = new SshclientAsyncCompletedEventArgs();
            if (exception != null) {
              e._ErrorCode = exception.a();
              e._Description = exception.b();
            }
            ReceiveBytesFromCompleted(this, e);
          }
        }
        return ret;
      });
    }

    /// <summary>
    /// Channel-specific counterpart of Receive, returning obj.k's string.
    /// </summary>
    public string ReceiveFrom(int channel) {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      try {
        return obj.k(channel);
      }
      catch (sbx200n _ex) {
        throw new SecureBlackboxSshclientException(_ex);
      }
    }

    /// <summary>
    /// Returns null from the task when obj.k fails; ReceiveFromCompleted carries the details.
    /// </summary>
    public System.Threading.Tasks.Task<string> ReceiveFromAsync(int channel) {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName))
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "ReceiveFromAsync";
      
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        sbx200n exception = null;
        string ret = null;
        try {
          ret = obj.k(channel);
        }
        catch (sbx200n _ex) {
          exception = _ex;
        }
        finally {
          asyncMethodName = "";
          if (ReceiveFromCompleted != null) {
            var e = new SshclientAsyncCompletedEventArgs();
            if (exception != null) {
              e._ErrorCode = exception.a();
              e._Description = exception.b();
            }
            ReceiveFromCompleted(this, e);
          }
        }
        return ret;
      });
    }

    /// <summary>
    /// dataStr and the addEOL flag go to obj as given; no end-of-line is added here.
    /// </summary>
    public void Send(string dataStr, bool addEOL) {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      try {
        obj.a(dataStr, addEOL);
      }
      catch (sbx200n _ex) {
        throw new SecureBlackboxSshclientException(_ex);
      }
    }

    /// <summary>
    /// Strings are immutable, so the text sent is fixed when the call is made, even though obj.a
    /// runs later inside the task.
    /// </summary>
    public System.Threading.Tasks.Task SendAsync(string dataStr, bool addEOL) {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName))
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "SendAsync";
      
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        sbx200n exception = null;
        try {
          obj.a(dataStr, addEOL);
        }
        catch (sbx200n _ex) {
          exception = _ex;
        }
        finally {
          asyncMethodName = "";
          if (SendCompleted != null) {
            var e = new SshclientAsyncCompletedEventArgs();
            if (exception != null) {
              e._ErrorCode = exception.a();
              e._Description = exception.b();
            }
            SendCompleted(this, e);
          }
        }
      });
    }

    /// <summary>
    /// The caller's array is passed to obj directly, not copied.
    /// </summary>
    public void SendBytes(byte[] data) {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      try {
        obj.a(data);
      }
      catch (sbx200n _ex) {
        throw new SecureBlackboxSshclientException(_ex);
      }
    }

    /// <summary>
    /// The lambda captures the array reference, not its contents. Changing data after calling
    /// SendBytesAsync but before the task runs changes the bytes sent.
    /// </summary>
    public System.Threading.Tasks.Task SendBytesAsync(byte[] data) {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName))
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "SendBytesAsync";
      
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        sbx200n exception = null;
        try {
          obj.a(data);
        }
        catch (sbx200n _ex) {
          exception = _ex;
        }
        finally {
          asyncMethodName = "";
          if (SendBytesCompleted != null) {
            var e = new SshclientAsyncCompletedEventArgs();
            if (exception != null) {
              e._ErrorCode = exception.a();
              e._Description = exception.b();
            }
            SendBytesCompleted(this, e);
          }
        }
      });
    }

    /// <summary>
    /// specialChar is forwarded to obj.p without any check on its value.
    /// </summary>
    public void SendSpecial(string specialChar) {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      try {
        obj.p(specialChar);
      }
      catch (sbx200n _ex) {
        throw new SecureBlackboxSshclientException(_ex);
      }
    }

    /// <summary>
    /// Last of the Task-returning pairs. It follows the same guard, capture, reset and
    /// SendSpecialCompleted reporting order as ConnectAsync.
    /// </summary>
    public System.Threading.Tasks.Task SendSpecialAsync(string specialChar) {
      if (!rtk_pass) {
        sbx200c.a(917, typeof(Sshclient), rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName))
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "SendSpecialAsync";
      
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        sbx200n exception = null;
        try {
          obj.p(specialChar);
        }
        catch (sbx200n _ex) {
          exception = _ex;
        }
        finally {
          asyncMethodName = "";
          if (SendSpecialCompleted != null) {
            var e = new SshclientAsyncCompletedEventArgs();
            if (exception != null) {
              e._ErrorCode = exception.a();
              e._Description = exception.b();
            }
            SendSpecialCompleted(this, e);
          }
        }
      });
    }
  }
}
