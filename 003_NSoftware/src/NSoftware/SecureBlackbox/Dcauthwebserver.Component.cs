/*
 * Exposes a signing web server as a .NET component by wrapping a DcauthwebserverCore object that
 * holds all server state. Properties read and write that core, and the public methods call its
 * func* operations. The core is built with this instance as its event sink, and the Fire methods
 * implement that sink. Each Fire method copies the core's arguments into an event-args object and
 * invokes the handler. Writable fields are then copied back into one-element arrays, so the core
 * sees the handler's answer. Every public method first runs the runtime key step once, guarded by
 * rtk_pass. CoreException is turned into SecureBlackbox exception types at each public boundary.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  public class Dcauthwebserver : IDisposable, IDcauthwebserverEventSink, IComponentEventSink {

    private static readonly object licenseManagerLock = new object();
    private static object GetHttpContextBase() {
      return null; }

    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      }
      catch {
        return null;
      }
    }
    private static object httpCtx = null;

    /// <summary>
    /// The core object that holds all server state. Every property accessor, public method and Fire
    /// method goes through it, and MyDispose releases it. It is created inside the constructor's
    /// try block, so a CoreException thrown by the DcauthwebserverCore constructor itself leaves
    /// this field null.
    /// </summary>
    private DcauthwebserverCore obj;
    /// <summary>
    /// Lock object handed to the core at construction. The SyncRoot setter can later give the core
    /// a different object, and this field is not updated when that happens. After such a change,
    /// this field and SyncRoot no longer refer to the same instance.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Runtime key supplied to the constructor or the RuntimeLicense setter, or fetched by the
    /// RuntimeLicense getter. It stays null until one of these provides a value, and the "-" setter
    /// value returns it to null.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Becomes true once the key step has run, either in the constructor or in the first public
    /// method that finds it false. From then on, methods skip the SimpleConfig call. Nothing in
    /// this class sets it back to false.
    /// </summary>
    private bool rtk_pass;
    private System.ComponentModel.License lob;

    /// <summary>
    /// The three shorter constructors forward to the container-and-key constructor and pass null
    /// for whatever they omit. A plain new Dcauthwebserver() therefore has no container and no
    /// explicit key.
    /// </summary>
    public Dcauthwebserver() : this((System.ComponentModel.IContainer)null, (string)null) {
    }

    public Dcauthwebserver(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {
    }

    public Dcauthwebserver(System.ComponentModel.IContainer container) : this(container, (string)null) {
    }

    /// <summary>
    /// Name of the async operation now running, or empty when none is. StartAsync and StopAsync
    /// check it before starting and share this one field. While either task is pending, a call to
    /// either method is refused.
    /// </summary>
    private string asyncMethodName = "";

    /// <summary>
    /// Works in a fixed order: optional container registration, API initialisation, core creation
    /// with defaults, then the runtime key step. If neither key branch below returns, rtk_pass
    /// stays false. In that case, the first call to Config, DropClient, ListClients, PinClient,
    /// Start, Stop, StartAsync or StopAsync runs SimpleConfig with a null key.
    /// </summary>
    public Dcauthwebserver(System.ComponentModel.IContainer container, string rtk) {
      if (container != null) {
        // The cast to IComponent is applied to this instance. The container then holds it
        // alongside its other components.
        container.Add(this as System.ComponentModel.IComponent);
      }
      SecureBlackboxApi.InitAPI();
      try {
        syncObj = new object();
        // Passing this as the sink is what routes core events into the Fire methods below. The
        // shared syncObj becomes the core's lock from the start.
        obj = new DcauthwebserverCore(this, syncObj);
        // These starting values match the DefaultValue attributes on the matching properties, such
        // as Port 80, HandshakeTimeout 20000, SessionTimeout 360000 and SignEndpoint "/sign". Keep
        // both in step when changing either. Designers compare a property's current value with its
        // DefaultValue to decide whether to write it out.
        obj.set_PropAllowOrigin("");
        obj.set_PropAuthBasic(false);
        obj.set_PropAuthDigest(false);
        obj.set_PropAuthDigestExpire(20);
        obj.set_PropAuthRealm("SecureBlackbox");
        obj.set_PropCertPassword("");
        obj.set_PropHandshakeTimeout(20000);
        obj.set_PropHost("");
        obj.set_PropKeyId("");
        obj.set_PropKeySecret("");
        obj.set_PropPort(80);
        obj.set_PropPortRangeFrom(0);
        obj.set_PropPortRangeTo(0);
        obj.set_PropSessionTimeout(360000);
        obj.set_PropSignEndpoint("/sign");
        obj.set_PropSigningCertificate("");
        obj.set_PropStorageId("");
        obj.set_PropUseTLS(false);
        obj.set_PropWebsiteName("SecureBlackbox");
      }
      catch (CoreException) {
      }
      // When RuntimeLicenseOk reports true, the rtk argument is neither stored nor used. rtk
      // therefore stays null, and the RuntimeLicense getter will query SimpleConfig on its first
      // read.
      if (SecureBlackboxRuntime.RuntimeLicenseOk()) {
        rtk_pass = true;
        return;
      }
      // An explicit key is cached and passed to SimpleConfig with this type. It is then written
      // through WriteLicense, and rtk_pass is set so later calls skip the key step.
      if (rtk != null) {
        this.rtk = rtk;
        SecureBlackboxConfig.SimpleConfig(998, typeof(Dcauthwebserver), rtk);
        rtk_pass = true;
        SecureBlackboxApi.WriteLicense(rtk);
        return;
      }
    }

    /// <summary>
    /// Releases the core. obj keeps its reference afterwards, so a second Dispose call reaches the
    /// core's Dispose again. Any later property or method call still goes to the disposed core.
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

    [Category("DCAuthWebServer")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    [Browsable(false)]
    public string RuntimeLicense
    {
      // A non-empty cached key is returned at once without any other call. Otherwise SimpleConfig
      // is asked for a key for this type, and any exception it throws is swallowed. A non-empty
      // result is written through WriteLicense and kept in rtk. A null result is turned into an
      // empty string for the caller. Example: nothing cached and SimpleConfig throws, so rtk keeps
      // its old null value and the getter returns "".
      get
      {
        if (rtk != null && rtk.Length > 0)
          return rtk;
        try
        {
          int maxUsage = 0;
          rtk = SecureBlackboxConfig.SimpleConfig(998, typeof(Dcauthwebserver), ref maxUsage);
        } catch (Exception) { }
        if (!String.IsNullOrEmpty(rtk))
          SecureBlackboxApi.WriteLicense(rtk);
        if (rtk != null)
          return rtk;
        return "";
      }
      // The value "-" clears the cached key and writes an empty string. A null or empty value is
      // ignored entirely, so the previous key stays. Any other value replaces the cache and is
      // written. None of these paths changes rtk_pass.
      set
      {
        if (value == "-") { rtk = null; SecureBlackboxApi.WriteLicense(""); return; }
        if ((value != null) && value.Length > 0) {
          rtk = value;
          SecureBlackboxApi.WriteLicense(rtk);
        }
      }
    }

    /// <summary>
    /// Only the disposing path releases anything. With disposing false, the core is left alone,
    /// following the standard pattern where other managed objects are touched only during explicit
    /// disposal.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        MyDispose();
      }
    }

    /// <summary>
    /// Runs the disposing path, then tells the garbage collector not to run a finalizer for this
    /// instance.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Each event below is raised by the Fire method of the same name. When an event has no
    /// subscriber, its Fire method builds no arguments. Any array-held out-values are then left
    /// exactly as the core supplied them.
    /// </summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;

    [Description("Reports an incoming connection.")]
    public event OnAcceptHandler OnAccept;

    [Description("Fires when a connected client makes an authentication attempt.")]
    public event OnAuthAttemptHandler OnAuthAttempt;

    [Description("Informs about imminent access to the certificate storage.")]
    public event OnBeforeOpenStorageHandler OnBeforeOpenStorage;

    [Description("Fires when a client certificate needs to be validated.")]
    public event OnCertificateValidateHandler OnCertificateValidate;

    [Description("Reports an accepted connection.")]
    public event OnConnectHandler OnConnect;

    [Description("Passes custom request parameters to the application.")]
    public event OnCustomParametersReceivedHandler OnCustomParametersReceived;

    [Description("Fires to report a disconnected client.")]
    public event OnDisconnectHandler OnDisconnect;

    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;

    [Description("Handles remote or external signing initiated by the server protocol.")]
    public event OnExternalSignHandler OnExternalSign;

    [Description("Requests the key secret from the application.")]
    public event OnKeySecretNeededHandler OnKeySecretNeeded;

    [Description("Reports a single log line.")]
    public event OnLogHandler OnLog;

    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    [Description("Passes a standard request parameter to the user code.")]
    public event OnParameterReceivedHandler OnParameterReceived;

    [Description("Requests a password from the application.")]
    public event OnPasswordNeededHandler OnPasswordNeeded;

    [Description("Fires when the client sends in a read option request.")]
    public event OnReadOptionHandler OnReadOption;

    [Description("Requests certificate selection criteria from the application.")]
    public event OnSelectCertHandler OnSelectCert;

    [Description("This event signifies the processing of an atomic signing request.")]
    public event OnSignRequestHandler OnSignRequest;

    [Description("This event signifies completion of the processing of an atomic signing request.")]
    public event OnSignRequestCompletedHandler OnSignRequestCompleted;

    [Description("Reports the setup of a TLS session.")]
    public event OnTLSEstablishedHandler OnTLSEstablished;

    [Description("Requests a pre-shared key for TLS-PSK.")]
    public event OnTLSPSKHandler OnTLSPSK;

    [Description("Reports closure of a TLS session.")]
    public event OnTLSShutdownHandler OnTLSShutdown;

    [Description("Fires when the client sends in a write option request.")]
    public event OnWriteOptionHandler OnWriteOption;

    /// <summary>
    /// Raised from inside the task that StartAsync starts, not on the caller's thread, after
    /// asyncMethodName has been cleared. Its ErrorCode and Description are set only when funcStart
    /// threw a CoreException.
    /// </summary>
    public event OnStartCompletedHandler StartCompleted;

    /// <summary>
    /// Raised from inside the task that StopAsync starts, with the same rules as StartCompleted.
    /// Error fields are filled only when funcStop threw a CoreException.
    /// </summary>
    public event OnStopCompletedHandler StopCompleted;

    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot
    {
      // Reads the lock from the core rather than from syncObj. It therefore reflects any object
      // set later through this property's setter.
      get { 
        return obj.get_SyncObj();
      }
      set { ((CoreComponent)obj).set_SyncObj(value); }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(System.Int32 opId, System.String id, System.Object sbbObj){
      if (OnSupercoreIntercept != null) {
        DcauthwebserverSupercoreInterceptEventArgs e = new DcauthwebserverSupercoreInterceptEventArgs();
        e.Charset = obj.get_Charset();
        // opId, id and sbbObj only flow to the handler. Nothing is copied back, so changing these
        // args has no effect on the core.
        e._opId = opId;e._id = id;e._obj = sbbObj;
        try {
          OnSupercoreIntercept(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAccept(System.String remoteAddress, System.Int32 remotePort, System.Boolean[] accept){
      if (OnAccept != null) {
        DcauthwebserverAcceptEventArgs e = new DcauthwebserverAcceptEventArgs();
        e.Charset = obj.get_Charset();
        e._RemoteAddress = remoteAddress;e._RemotePort = remotePort;e._Accept = accept[0];
        try {
          OnAccept(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the Accept event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
        // The copy-back comes after the catch block. If ThrowAsyncException returns, any value the
        // handler set before throwing still reaches the core.
        accept[0] = e._Accept;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAuthAttempt(System.Int64 connectionID, System.String username, System.String password, System.Boolean[] allow){
      if (OnAuthAttempt != null) {
        DcauthwebserverAuthAttemptEventArgs e = new DcauthwebserverAuthAttemptEventArgs();
        e.Charset = obj.get_Charset();
        e._ConnectionID = connectionID;e._Username = username;e._Password = password;e._Allow = allow[0];
        try {
          OnAuthAttempt(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the AuthAttempt event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
        allow[0] = e._Allow;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeOpenStorage(System.Int64 connectionId, System.String[] storageId, System.String[] signingCertificate, System.String[] certificatePassword){
      if (OnBeforeOpenStorage != null) {
        DcauthwebserverBeforeOpenStorageEventArgs e = new DcauthwebserverBeforeOpenStorageEventArgs();
        e.Charset = obj.get_Charset();
        e._ConnectionId = connectionId;e._StorageId = storageId[0];e._SigningCertificate = signingCertificate[0];e._CertificatePassword = certificatePassword[0];
        try {
          OnBeforeOpenStorage(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the BeforeOpenStorage event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
        // Indexes 0 of all three arrays are written unconditionally once the handler returns, so
        // each array must have at least one element. This already holds for the reads above.
        storageId[0] = e._StorageId;signingCertificate[0] = e._SigningCertificate;certificatePassword[0] = e._CertificatePassword;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCertificateValidate(System.Int64 connectionID, System.Boolean[] accept){
      if (OnCertificateValidate != null) {
        DcauthwebserverCertificateValidateEventArgs e = new DcauthwebserverCertificateValidateEventArgs();
        e.Charset = obj.get_Charset();
        e._ConnectionID = connectionID;e._Accept = accept[0];
        try {
          OnCertificateValidate(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the CertificateValidate event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
        accept[0] = e._Accept;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnect(System.Int64 connectionID, System.String remoteAddress, System.Int32 remotePort){
      if (OnConnect != null) {
        DcauthwebserverConnectEventArgs e = new DcauthwebserverConnectEventArgs();
        e.Charset = obj.get_Charset();
        e._ConnectionID = connectionID;e._RemoteAddress = remoteAddress;e._RemotePort = remotePort;
        try {
          OnConnect(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the Connect event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCustomParametersReceived(System.Int64 connectionId, System.String value){
      if (OnCustomParametersReceived != null) {
        DcauthwebserverCustomParametersReceivedEventArgs e = new DcauthwebserverCustomParametersReceivedEventArgs();
        e.Charset = obj.get_Charset();
        e._ConnectionId = connectionId;e._Value = value;
        try {
          OnCustomParametersReceived(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the CustomParametersReceived event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnect(System.Int64 connectionID){
      if (OnDisconnect != null) {
        DcauthwebserverDisconnectEventArgs e = new DcauthwebserverDisconnectEventArgs();
        e.Charset = obj.get_Charset();
        e._ConnectionID = connectionID;
        try {
          OnDisconnect(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(System.Int64 connectionID, System.Int32 errorCode, System.String description){
      if (OnError != null) {
        DcauthwebserverErrorEventArgs e = new DcauthwebserverErrorEventArgs();
        e.Charset = obj.get_Charset();
        e._ConnectionID = connectionID;e._ErrorCode = errorCode;e._Description = description;
        try {
          OnError(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.ThrowAsyncException(ee);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(System.Int64 connectionID, System.String operationId, System.String hashAlgorithm, System.String pars, System.String data, System.String[] signedData){
      if (OnExternalSign != null) {
        DcauthwebserverExternalSignEventArgs e = new DcauthwebserverExternalSignEventArgs();
        e.Charset = obj.get_Charset();
        e._ConnectionID = connectionID;e._OperationId = operationId;e._HashAlgorithm = hashAlgorithm;e._Pars = pars;e._Data = data;e._SignedData = signedData[0];
        try {
          OnExternalSign(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
        // Written back even if the handler threw and ThrowAsyncException returned, so a partially
        // set result still reaches the core.
        signedData[0] = e._SignedData;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireKeySecretNeeded(System.Int64 connectionId, System.String keyId, System.String[] keySecret){
      if (OnKeySecretNeeded != null) {
        DcauthwebserverKeySecretNeededEventArgs e = new DcauthwebserverKeySecretNeededEventArgs();
        e.Charset = obj.get_Charset();
        e._ConnectionId = connectionId;e._KeyId = keyId;e._KeySecret = keySecret[0];
        try {
          OnKeySecretNeeded(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the KeySecretNeeded event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
        keySecret[0] = e._KeySecret;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLog(System.Int64 connectionId, System.Int32 logType, System.String details){
      if (OnLog != null) {
        DcauthwebserverLogEventArgs e = new DcauthwebserverLogEventArgs();
        e.Charset = obj.get_Charset();
        e._ConnectionId = connectionId;e._LogType = logType;e._Details = details;
        try {
          OnLog(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(System.String eventID, System.String eventParam){
      if (OnNotification != null) {
        DcauthwebserverNotificationEventArgs e = new DcauthwebserverNotificationEventArgs();
        e.Charset = obj.get_Charset();
        e._EventID = eventID;e._EventParam = eventParam;
        try {
          OnNotification(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireParameterReceived(System.Int64 connectionId, System.String name, System.String value){
      if (OnParameterReceived != null) {
        DcauthwebserverParameterReceivedEventArgs e = new DcauthwebserverParameterReceivedEventArgs();
        e.Charset = obj.get_Charset();
        e._ConnectionId = connectionId;e._Name = name;e._Value = value;
        try {
          OnParameterReceived(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the ParameterReceived event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePasswordNeeded(System.String neededFor, System.String id, System.String[] password, System.Boolean[] cancel){
      if (OnPasswordNeeded != null) {
        DcauthwebserverPasswordNeededEventArgs e = new DcauthwebserverPasswordNeededEventArgs();
        e.Charset = obj.get_Charset();
        e._NeededFor = neededFor;e._Id = id;e._Password = password[0];e._Cancel = cancel[0];
        try {
          OnPasswordNeeded(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the PasswordNeeded event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
        password[0] = e._Password;cancel[0] = e._Cancel;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireReadOption(System.Int64 connectionId, System.String name, System.String[] value, System.Boolean[] success){
      if (OnReadOption != null) {
        DcauthwebserverReadOptionEventArgs e = new DcauthwebserverReadOptionEventArgs();
        e.Charset = obj.get_Charset();
        e._ConnectionId = connectionId;e._Name = name;e._Value = value[0];e._Success = success[0];
        try {
          OnReadOption(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the ReadOption event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
        value[0] = e._Value;success[0] = e._Success;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSelectCert(System.Int64 connectionId, System.String[] commonName, System.String[] keyID, System.String[] keyUsage, System.String[] fingerprint, System.String[] storeType){
      if (OnSelectCert != null) {
        DcauthwebserverSelectCertEventArgs e = new DcauthwebserverSelectCertEventArgs();
        e.Charset = obj.get_Charset();
        e._ConnectionId = connectionId;e._CommonName = commonName[0];e._KeyID = keyID[0];e._KeyUsage = keyUsage[0];e._Fingerprint = fingerprint[0];e._StoreType = storeType[0];
        try {
          OnSelectCert(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the SelectCert event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
        commonName[0] = e._CommonName;keyID[0] = e._KeyID;keyUsage[0] = e._KeyUsage;fingerprint[0] = e._Fingerprint;storeType[0] = e._StoreType;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignRequest(System.Int64 connectionId, System.Byte[] hash, System.String username, System.Boolean[] allow){
      if (OnSignRequest != null) {
        DcauthwebserverSignRequestEventArgs e = new DcauthwebserverSignRequestEventArgs();
        e.Charset = obj.get_Charset();
        e._ConnectionId = connectionId;e._HashB = hash;e._Username = username;e._Allow = allow[0];
        try {
          OnSignRequest(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the SignRequest event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
        allow[0] = e._Allow;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignRequestCompleted(System.Int64 connectionId, System.Byte[] hash, System.String username, System.Byte[] signature){
      if (OnSignRequestCompleted != null) {
        DcauthwebserverSignRequestCompletedEventArgs e = new DcauthwebserverSignRequestCompletedEventArgs();
        e.Charset = obj.get_Charset();
        e._ConnectionId = connectionId;e._HashB = hash;e._Username = username;e._SignatureB = signature;
        try {
          OnSignRequestCompleted(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the SignRequestCompleted event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSEstablished(System.Int64 connectionID){
      if (OnTLSEstablished != null) {
        DcauthwebserverTLSEstablishedEventArgs e = new DcauthwebserverTLSEstablishedEventArgs();
        e.Charset = obj.get_Charset();
        e._ConnectionID = connectionID;
        try {
          OnTLSEstablished(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSPSK(System.Int64 connectionID, System.String identity, System.String[] PSK, System.String[] ciphersuite){
      if (OnTLSPSK != null) {
        DcauthwebserverTLSPSKEventArgs e = new DcauthwebserverTLSPSKEventArgs();
        e.Charset = obj.get_Charset();
        e._ConnectionID = connectionID;e._Identity = identity;e._PSK = PSK[0];e._Ciphersuite = ciphersuite[0];
        try {
          OnTLSPSK(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
        PSK[0] = e._PSK;ciphersuite[0] = e._Ciphersuite;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSShutdown(System.Int64 connectionID){
      if (OnTLSShutdown != null) {
        DcauthwebserverTLSShutdownEventArgs e = new DcauthwebserverTLSShutdownEventArgs();
        e.Charset = obj.get_Charset();
        e._ConnectionID = connectionID;
        try {
          OnTLSShutdown(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireWriteOption(System.Int64 connectionId, System.String name, System.String value){
      if (OnWriteOption != null) {
        DcauthwebserverWriteOptionEventArgs e = new DcauthwebserverWriteOptionEventArgs();
        e.Charset = obj.get_Charset();
        e._ConnectionId = connectionId;e._Name = name;e._Value = value;
        try {
          OnWriteOption(this, e);
        } catch (Exception ex) {
          CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the WriteOption event handler: " + ex.Message);
          if (OnError != null) {
            DcauthwebserverErrorEventArgs errorEA = new DcauthwebserverErrorEventArgs();
            errorEA._ErrorCode = ee.GetCode();errorEA._Description = ee.GetDescription();
            OnError(this, errorEA);
          }
          obj.ThrowAsyncException(ee);
        }
      }
    }

    [ReadOnly(true)]
    [Description("Provides access to external signing and DC parameters.")]
    [Category("DCAuthWebServer")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public ExternalCrypto ExternalCrypto
    {
      // Each read wraps the core's current object in a new ExternalCrypto, so two reads return
      // distinct wrapper instances. A null from the core comes back as null.
      get {
        try {
          ExternalCryptoCore objResult = obj.get_PropExternalCrypto();
          return (objResult == null) ? null : new ExternalCrypto(objResult);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }
    /// <summary>
    /// Returning false tells designer serialization never to write this property, even though it is
    /// marked Content.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() {
      return false; }

    [Description("Populates the pinned client details.")]
    [Category("DCAuthWebServer")]
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TLSClientEntry PinnedClient
    {
      get {
        try {
          // Like the other object-valued properties, this builds a fresh TLSClientEntry around the
          // core's entry on each read. A null entry is returned as null.
          TLSClientEntryCore objResult = obj.get_PropPinnedClient();
          return (objResult == null) ? null : new TLSClientEntry(objResult);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializePinnedClient() {
      return false; }

    [Description("Contains the certificate chain of the pinned client.")]
    [Category("DCAuthWebServer")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public CertificateList PinnedClientChain
    {
      get {
        try {
          // Errors here surface as SecureBlackboxException, not the component-specific type used
          // by the scalar properties. Each read wraps the core list in a new CertificateList.
          CertificateListCore objResult = obj.get_PropPinnedClientChain();
          return (objResult == null) ? null : new CertificateList(objResult, true, 0);
        } catch (CoreException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [Description("The server's TLS certificates.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("DCAuthWebServer")]
    public CertificateList ServerCertificates
    {
      get {
        try {
          // Each read builds a new CertificateList over the core's list. Failures become
          // SecureBlackboxException.
          CertificateListCore objResult = obj.get_PropServerCertificates();
          return (objResult == null) ? null : new CertificateList(objResult, false, 0);
        } catch (CoreException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          // Hands the core whatever GetUnderlyingObject returns, cast to CertificateListCore. Null
          // is passed through as null. If the underlying object is some other type, the cast
          // throws InvalidCastException, which this catch does not handle.
          obj.set_PropServerCertificates((value == null) ? null : (CertificateListCore) value.GetUnderlyingObject());
        } catch (CoreException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("DCAuthWebServer")]
    [ReadOnly(true)]
    [Description("Manages network connection settings.")]
    public SocketSettings SocketSettings
    {
      get {
        try {
          // There is no setter. Changes are made through the returned wrapper, and each read
          // creates a new one around the core's object.
          SocketSettingsCore objResult = obj.get_PropSocketSettings();
          return (objResult == null) ? null : new SocketSettings(objResult);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings() {
      return false; }

    [Category("DCAuthWebServer")]
    [Description("Manages TLS layer settings.")]
    [ReadOnly(true)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public TLSSettings TLSSettings
    {
      get {
        try {
          // There is no setter, and each read wraps the core's settings object in a fresh
          // TLSSettings. Failures surface as SecureBlackboxDcauthwebserverException.
          TLSSettingsCore objResult = obj.get_PropTLSSettings();
          return (objResult == null) ? null : new TLSSettings(objResult);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings() {
      return false; }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Description("Provides a list of registered users.")]
    [Category("DCAuthWebServer")]
    public UserAccountList Users
    {
      get {
        try {
          // Read wraps the core list in a new UserAccountList. Both directions report failures as
          // SecureBlackboxException.
          UserAccountListCore objResult = obj.get_PropUsers();
          return (objResult == null) ? null : new UserAccountList(objResult, false, 0);
        } catch (CoreException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          // Passes the core the object behind the supplied list, cast to UserAccountListCore. Null
          // is handed through unchanged.
          obj.set_PropUsers((value == null) ? null : (UserAccountListCore) value.GetUnderlyingObject());
        } catch (CoreException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(false)]
    [Description("Indicates whether the server is active and is listening to new connections.")]
    [Category("DCAuthWebServer")]
    [Browsable(false)]
    public bool Active
    {
      // Read-only here, and the value comes from the core on every read. The component itself
      // stores no copy.
      get {
        try {
          return obj.get_PropActive();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [DefaultValue("")]
    [Browsable(true)]
    [Description("Specifies the content of AllowOrigin header of the service reply.")]
    [Category("DCAuthWebServer")]
    public string AllowOrigin
    {
      // This and the scalar properties below read and write the core directly, with no checks of
      // their own. Each rethrows CoreException as SecureBlackboxDcauthwebserverException, so
      // callers see one exception type for configuration errors.
      get {
        try {
          return obj.get_PropAllowOrigin();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
      set {
        try {
          obj.set_PropAllowOrigin(value);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [Category("DCAuthWebServer")]
    [DefaultValue(false)]
    [Browsable(true)]
    [Description("Enables or disables basic authentication.")]
    public bool AuthBasic
    {
      get {
        try {
          return obj.get_PropAuthBasic();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
      set {
        try {
          obj.set_PropAuthBasic(value);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [Category("DCAuthWebServer")]
    [Description("Enables or disables digest authentication.")]
    [Browsable(true)]
    [DefaultValue(false)]
    public bool AuthDigest
    {
      get {
        try {
          return obj.get_PropAuthDigest();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
      set {
        try {
          obj.set_PropAuthDigest(value);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [Category("DCAuthWebServer")]
    [Description("Specifies digest expiration time for digest authentication.")]
    [DefaultValue(20)]
    [Browsable(true)]
    public int AuthDigestExpire
    {
      get {
        try {
          // Starts at 20, matching its DefaultValue. Any int given to the setter is forwarded to
          // the core unchanged.
          return obj.get_PropAuthDigestExpire();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
      set {
        try {
          obj.set_PropAuthDigestExpire(value);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [Category("DCAuthWebServer")]
    [Description("Specifies authentication realm for digest and NTLM authentication.")]
    [Browsable(true)]
    [DefaultValue("SecureBlackbox")]
    public string AuthRealm
    {
      get {
        try {
          return obj.get_PropAuthRealm();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
      set {
        try {
          obj.set_PropAuthRealm(value);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [DefaultValue(0)]
    [ReadOnly(true)]
    [Category("DCAuthWebServer")]
    [Description("Indicates the bound listening port.")]
    public int BoundPort
    {
      // Read-only here. The DefaultValue of 0 is what designers assume.
      get {
        try {
          return obj.get_PropBoundPort();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [Description("Specifies the signing certificate password.")]
    [Category("DCAuthWebServer")]
    [DefaultValue("")]
    [Browsable(true)]
    public string CertPassword
    {
      get {
        try {
          return obj.get_PropCertPassword();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
      set {
        try {
          obj.set_PropCertPassword(value);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(DcauthwebserverErrorOrigins.eoLocal)]
    [Description("Indicates the endpoint where the error originates from.")]
    [Browsable(false)]
    [Category("DCAuthWebServer")]
    public DcauthwebserverErrorOrigins ErrorOrigin
    {
      get {
        try {
          // The core stores an int that is cast to the enum without a range check. An integer with
          // no matching member comes back as an undefined enum value rather than an error. The
          // setter casts back to int the same way.
          return (DcauthwebserverErrorOrigins) obj.get_PropErrorOrigin();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
      set {
        try {
          obj.set_PropErrorOrigin((int) value);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [Category("DCAuthWebServer")]
    [DefaultValue(DcauthwebserverErrorSeverities.esWarning)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The severity of the error that happened.")]
    [Browsable(false)]
    public DcauthwebserverErrorSeverities ErrorSeverity
    {
      get {
        try {
          // Same int-to-enum conversion as ErrorOrigin. Unknown integers pass through as undefined
          // DcauthwebserverErrorSeverities values.
          return (DcauthwebserverErrorSeverities) obj.get_PropErrorSeverity();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
      set {
        try {
          obj.set_PropErrorSeverity((int) value);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [Category("DCAuthWebServer")]
    [Description("Specifies the handshake timeout in milliseconds.")]
    [Browsable(true)]
    [DefaultValue(20000)]
    public int HandshakeTimeout
    {
      get {
        try {
          // The value is in milliseconds, so the starting 20000 means 20 seconds.
          return obj.get_PropHandshakeTimeout();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
      set {
        try {
          obj.set_PropHandshakeTimeout(value);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [Category("DCAuthWebServer")]
    [Browsable(true)]
    [DefaultValue("")]
    [Description("The host to bind the listening port to.")]
    public string Host
    {
      get {
        try {
          return obj.get_PropHost();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
      set {
        try {
          obj.set_PropHost(value);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [Browsable(true)]
    [Category("DCAuthWebServer")]
    [Description("Specifies the KeyID of the pre-shared authentication key.")]
    [DefaultValue("")]
    public string KeyId
    {
      get {
        try {
          return obj.get_PropKeyId();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
      set {
        try {
          obj.set_PropKeyId(value);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [Description("The pre-shared authentication key.")]
    [DefaultValue("")]
    [Browsable(true)]
    [Category("DCAuthWebServer")]
    public string KeySecret
    {
      get {
        try {
          return obj.get_PropKeySecret();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
      set {
        try {
          obj.set_PropKeySecret(value);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [Category("DCAuthWebServer")]
    [Browsable(true)]
    [Description("Specifies the port number to listen for connections on.")]
    [DefaultValue(80)]
    public int Port
    {
      get {
        try {
          // Starts at 80. The value is forwarded to the core without validation.
          return obj.get_PropPort();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
      set {
        try {
          obj.set_PropPort(value);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [Browsable(true)]
    [DefaultValue(0)]
    [Description("Specifies the lower limit of the listening port range for incoming connections.")]
    [Category("DCAuthWebServer")]
    public int PortRangeFrom
    {
      get {
        try {
          // PortRangeFrom and PortRangeTo both start at 0. Neither setter compares them, so an
          // inverted range reaches the core as given.
          return obj.get_PropPortRangeFrom();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
      set {
        try {
          obj.set_PropPortRangeFrom(value);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [Category("DCAuthWebServer")]
    [Browsable(true)]
    [DefaultValue(0)]
    [Description("Specifies the upper limit of the listening port range for incoming connections.")]
    public int PortRangeTo
    {
      get {
        try {
          return obj.get_PropPortRangeTo();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
      set {
        try {
          obj.set_PropPortRangeTo(value);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [DefaultValue(360000)]
    [Category("DCAuthWebServer")]
    [Browsable(true)]
    [Description("Specifies the default session timeout value in milliseconds.")]
    public int SessionTimeout
    {
      get {
        try {
          // Milliseconds again, so the starting 360000 equals 6 minutes (360000 / 1000 / 60).
          return obj.get_PropSessionTimeout();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
      set {
        try {
          obj.set_PropSessionTimeout(value);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [Browsable(true)]
    [DefaultValue("/sign")]
    [Category("DCAuthWebServer")]
    [Description("The signing service endpoint.")]
    public string SignEndpoint
    {
      get {
        try {
          // Starts as "/sign". Any string, including empty, is forwarded unchanged.
          return obj.get_PropSignEndpoint();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
      set {
        try {
          obj.set_PropSignEndpoint(value);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [Category("DCAuthWebServer")]
    [Description("Specifies the signing certificate.")]
    [Browsable(true)]
    [DefaultValue("")]
    public string SigningCertificate
    {
      get {
        try {
          return obj.get_PropSigningCertificate();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
      set {
        try {
          obj.set_PropSigningCertificate(value);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [Browsable(true)]
    [Description("Specifies the signing certificate residing in an alternative location.")]
    [Category("DCAuthWebServer")]
    [DefaultValue("")]
    public string StorageId
    {
      get {
        try {
          return obj.get_PropStorageId();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
      set {
        try {
          obj.set_PropStorageId(value);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [Category("DCAuthWebServer")]
    [Browsable(true)]
    [DefaultValue(false)]
    [Description("Enables or disables the TLS requirement.")]
    public bool UseTLS
    {
      get {
        try {
          // Starts false. The setter forwards the flag directly to the core.
          return obj.get_PropUseTLS();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
      set {
        try {
          obj.set_PropUseTLS(value);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }

    [Description("Specifies the web site name to use in the certificate.")]
    [DefaultValue("SecureBlackbox")]
    [Browsable(true)]
    [Category("DCAuthWebServer")]
    public string WebsiteName
    {
      get {
        try {
          return obj.get_PropWebsiteName();
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
      set {
        try {
          obj.set_PropWebsiteName(value);
        } catch (CoreException ex) {
          throw new SecureBlackboxDcauthwebserverException(ex);
        }
      }
    }



    /// <summary>
    /// Runs the key step first if needed. The exact, case-sensitive string "NodeID" is answered by
    /// SecureBlackboxNode without touching the core, so "nodeid" still goes to funcConfig. Other
    /// results are cast to String, so a null result is returned as null.
    /// </summary>
    public string Config(string configurationString) {
      if (!rtk_pass) {
        SecureBlackboxConfig.SimpleConfig(998, typeof(Dcauthwebserver), rtk);
        rtk_pass = true;
      }
      if (configurationString == "NodeID")
        return SecureBlackboxNode.GetNodeId();
      try {
        return (String) obj.funcConfig(configurationString);
      } catch (CoreException ex) {
        throw new SecureBlackboxDcauthwebserverException(ex);
      }
    }


    /// <summary>
    /// Runs the key step if needed, then forwards the connection id and forced flag to the core.
    /// </summary>
    public void DropClient(long connectionId, bool forced) {
      if (!rtk_pass) {
        SecureBlackboxConfig.SimpleConfig(998, typeof(Dcauthwebserver), rtk);
        rtk_pass = true;
      }
      try {
        obj.funcDropClient(connectionId, forced);
      } catch (CoreException ex) {
        throw new SecureBlackboxDcauthwebserverException(ex);
      }
    }


    /// <summary>
    /// Returns the core's result cast to String. A CoreException becomes
    /// SecureBlackboxDcauthwebserverException.
    /// </summary>
    public string ListClients() {
      if (!rtk_pass) {
        SecureBlackboxConfig.SimpleConfig(998, typeof(Dcauthwebserver), rtk);
        rtk_pass = true;
      }
      try {
        return (String) obj.funcListClients();
      } catch (CoreException ex) {
        throw new SecureBlackboxDcauthwebserverException(ex);
      }
    }


    /// <summary>
    /// Forwards the connection id to funcPinClient after the key step. Core failures are rethrown
    /// as SecureBlackboxDcauthwebserverException.
    /// </summary>
    public void PinClient(long connectionId) {
      if (!rtk_pass) {
        SecureBlackboxConfig.SimpleConfig(998, typeof(Dcauthwebserver), rtk);
        rtk_pass = true;
      }
      try {
        obj.funcPinClient(connectionId);
      } catch (CoreException ex) {
        throw new SecureBlackboxDcauthwebserverException(ex);
      }
    }

    /// <summary>
    /// Synchronous form. A CoreException from funcStart is thrown to the caller as
    /// SecureBlackboxDcauthwebserverException, and no StartCompleted event is raised.
    /// </summary>
    public void Start() {
      if (!rtk_pass) {
        SecureBlackboxConfig.SimpleConfig(998, typeof(Dcauthwebserver), rtk);
        rtk_pass = true;
      }
      try {
        obj.funcStart();
      } catch (CoreException ex) {
        throw new SecureBlackboxDcauthwebserverException(ex);
      }
    }

    /// <summary>
    /// The guard is checked and set on the caller's thread before the task starts. A second
    /// StartAsync or StopAsync straight after this one therefore throws InvalidOperationException
    /// naming 'StartAsync'. The returned task does not fault on a CoreException; that failure
    /// reaches callers only through StartCompleted.
    /// </summary>
    public Task StartAsync() {
      if (!rtk_pass) {
        SecureBlackboxConfig.SimpleConfig(998, typeof(Dcauthwebserver), rtk);
        rtk_pass = true;
      }
      if (!String.IsNullOrEmpty(asyncMethodName))
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "StartAsync";
      // Task.Factory.StartNew runs the body on TaskScheduler.Current. Calls the core makes into
      // the Fire methods during funcStart happen inside this task.
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        CoreException asyncException = null;
        try {
          obj.funcStart();
        } catch (CoreException ex) {
          // Only CoreException is captured here. Any other exception escapes and faults the task,
          // though the finally block still clears the guard first.
          asyncException = ex;
        } finally {
          // Cleared before StartCompleted runs, so a StartCompleted handler can call StartAsync or
          // StopAsync without the guard rejecting it.
          asyncMethodName = "";
          if (StartCompleted != null) {
            DcauthwebserverAsyncCompletedEventArgs e = new DcauthwebserverAsyncCompletedEventArgs();
            if (asyncException != null) {
              e._ErrorCode = asyncException.GetCode();
              e._Description = asyncException.GetDescription();
            }
            StartCompleted(this, e);
          }
        }
      });
    }

    /// <summary>
    /// Synchronous form of stopping. Errors are thrown as SecureBlackboxDcauthwebserverException,
    /// and no StopCompleted event is raised.
    /// </summary>
    public void Stop() {
      if (!rtk_pass) {
        SecureBlackboxConfig.SimpleConfig(998, typeof(Dcauthwebserver), rtk);
        rtk_pass = true;
      }
      try {
        obj.funcStop();
      } catch (CoreException ex) {
        throw new SecureBlackboxDcauthwebserverException(ex);
      }
    }

    /// <summary>
    /// Shares the asyncMethodName guard with StartAsync. Calling it while StartAsync is pending
    /// throws InvalidOperationException naming 'StartAsync'.
    /// </summary>
    public Task StopAsync() {
      if (!rtk_pass) {
        SecureBlackboxConfig.SimpleConfig(998, typeof(Dcauthwebserver), rtk);
        rtk_pass = true;
      }
      if (!String.IsNullOrEmpty(asyncMethodName))
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "StopAsync";
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        CoreException asyncException = null;
        try {
          obj.funcStop();
        } catch (CoreException ex) {
          asyncException = ex;
        } finally {
          // Same ordering as StartAsync: the guard is reset before StopCompleted fires, whether or
          // not funcStop threw.
          asyncMethodName = "";
          if (StopCompleted != null) {
            DcauthwebserverAsyncCompletedEventArgs e = new DcauthwebserverAsyncCompletedEventArgs();
            if (asyncException != null) {
              e._ErrorCode = asyncException.GetCode();
              e._Description = asyncException.GetDescription();
            }
            StopCompleted(this, e);
          }
        }
      });
    }

    /// <summary>
    /// Handler signatures for the events above. Every Fire method passes this component as sender
    /// together with its own args type.
    /// </summary>
    public delegate void OnAcceptHandler(object sender, DcauthwebserverAcceptEventArgs e);
    public delegate void OnAuthAttemptHandler(object sender, DcauthwebserverAuthAttemptEventArgs e);
    public delegate void OnBeforeOpenStorageHandler(object sender, DcauthwebserverBeforeOpenStorageEventArgs e);
    public delegate void OnCertificateValidateHandler(object sender, DcauthwebserverCertificateValidateEventArgs e);
    public delegate void OnConnectHandler(object sender, DcauthwebserverConnectEventArgs e);
    public delegate void OnCustomParametersReceivedHandler(object sender, DcauthwebserverCustomParametersReceivedEventArgs e);
    public delegate void OnDisconnectHandler(object sender, DcauthwebserverDisconnectEventArgs e);
    public delegate void OnErrorHandler(object sender, DcauthwebserverErrorEventArgs e);
    public delegate void OnExternalSignHandler(object sender, DcauthwebserverExternalSignEventArgs e);
    public delegate void OnKeySecretNeededHandler(object sender, DcauthwebserverKeySecretNeededEventArgs e);
    public delegate void OnLogHandler(object sender, DcauthwebserverLogEventArgs e);
    public delegate void OnNotificationHandler(object sender, DcauthwebserverNotificationEventArgs e);
    public delegate void OnParameterReceivedHandler(object sender, DcauthwebserverParameterReceivedEventArgs e);
    public delegate void OnPasswordNeededHandler(object sender, DcauthwebserverPasswordNeededEventArgs e);
    public delegate void OnReadOptionHandler(object sender, DcauthwebserverReadOptionEventArgs e);
    public delegate void OnSelectCertHandler(object sender, DcauthwebserverSelectCertEventArgs e);
    public delegate void OnSignRequestCompletedHandler(object sender, DcauthwebserverSignRequestCompletedEventArgs e);
    public delegate void OnSignRequestHandler(object sender, DcauthwebserverSignRequestEventArgs e);
    /// <summary>
    /// StartCompleted and StopCompleted share one args type. An unset error code and description
    /// mean the operation finished without a CoreException.
    /// </summary>
    public delegate void OnStartCompletedHandler(object sender, DcauthwebserverAsyncCompletedEventArgs e);
    public delegate void OnStopCompletedHandler(object sender, DcauthwebserverAsyncCompletedEventArgs e);
    public delegate void OnSupercoreInterceptHandler(object sender, DcauthwebserverSupercoreInterceptEventArgs e);
    public delegate void OnTLSEstablishedHandler(object sender, DcauthwebserverTLSEstablishedEventArgs e);
    public delegate void OnTLSPSKHandler(object sender, DcauthwebserverTLSPSKEventArgs e);
    public delegate void OnTLSShutdownHandler(object sender, DcauthwebserverTLSShutdownEventArgs e);
    public delegate void OnWriteOptionHandler(object sender, DcauthwebserverWriteOptionEventArgs e);

  }
}
