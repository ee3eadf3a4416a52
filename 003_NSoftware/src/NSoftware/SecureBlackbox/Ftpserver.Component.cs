/*
 * Wraps an FtpServerCore instance as a .NET component. The constructor creates the core with a
 * private lock object, passes itself as the sink the core calls back into, and writes the default
 * settings. Most properties and all public methods forward to the core, and the methods first run
 * a runtime license check once per instance. The core reports activity through the Fire methods,
 * which copy arguments into an event-args object, raise the matching public event, and copy any
 * handler-editable fields back into the caller's one-element arrays. StartAsync and StopAsync run
 * Start and Stop on a worker task and report the outcome through StartCompleted and StopCompleted
 * rather than through the task.
 */
using System;
using System.ComponentModel;
namespace nsoftware.SecureBlackbox {
/// <summary>
/// The component handed to FtpServerCore as its callback target in the constructor, so every Fire
/// method below runs on whatever thread the core calls it from.
/// </summary>
public class Ftpserver : IDisposable, IFtpServerEventSink, IComponentEventSink {
  private static readonly Object licenseManagerLock = new Object();
  /// <summary>
  /// The core that holds all server state; every property, public method and Fire method reaches
  /// it, so it must exist before any event fires, and MyDispose disposes it.
  /// </summary>
  private FtpServerCore obj;
  /// <summary>
  /// Lock object created in the constructor and handed to the core; the SyncRoot property reads and
  /// writes the core's value, not this field, so assigning SyncRoot leaves this field unchanged.
  /// </summary>
  private Object syncObj;
  /// <summary>
  /// Runtime license key given to the constructor or assigned through RuntimeLicense; the lazy
  /// checks in the public methods pass this value, which may still be null.
  /// </summary>
  private string rtk;
  /// <summary>
  /// Set to true once a license check has passed or the environment is exempt; each public method
  /// tests it first, so a successful check runs at most once per instance.
  /// </summary>
  private bool rtk_pass;
  private License lob;
  private static Object httpCtx = null;
  private static Object GetHttpContextBase() {
    return null;
  }
  /// <summary>
  /// Returns httpCtx when it is set and otherwise falls back to GetHttpContextBase; any exception
  /// from either path is caught and turned into a null result.
  /// </summary>
  private static Object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    }
    catch {
      return null;
    }
  }

  /// <summary>
  /// The parameterless, key-only and container-only constructors all forward to the two-argument
  /// constructor, passing null for whatever they omit.
  /// </summary>
  public Ftpserver() : this((IContainer)null, (String)null) {}
  public Ftpserver(String rtk) : this((IContainer)null, rtk) {}
  public Ftpserver(IContainer container) : this(container, (String)null) {}
  /// <summary>
  /// Name of the async operation currently running, or the empty string when none is; StartAsync
  /// and StopAsync share it, so only one of them can be pending at a time.
  /// </summary>
  private string asyncMethodName = "";
  /// <summary>
  /// Builds the core and applies defaults before any licensing logic, so the object is usable even
  /// when the license check is deferred until the first method call.
  /// </summary>
  public Ftpserver(IContainer container, String rtk) {
    if (container != null) container.Add(this as IComponent);
    // Initializes the process-wide license store before SetKey may be called on it later in this
    // constructor or from RuntimeLicense.
    RuntimeLicenseStore.Initialize();
    try {
      // The lock object is created before the core so the same instance is handed to the core at
      // construction.
      syncObj = new Object();
      obj = new FtpServerCore(this, syncObj);
      // These defaults match the DefaultValue attributes on the corresponding properties, so a
      // designer that compares against DefaultValue treats a fresh instance as unmodified.
      obj.SetAllowAnonymous(false);
      obj.SetDataHost("");
      obj.SetDataPortRangeFrom(0);
      obj.SetDataPortRangeTo(0);
      // 20000 ms gives 20 seconds for the handshake, the same figure as HandshakeTimeout's
      // DefaultValue.
      obj.SetHandshakeTimeout(20000);
      obj.SetHost("");
      obj.SetImplicitSSL(false);
      obj.SetPassiveModeHost("");
      // Port 21 is the standard FTP control port.
      obj.SetPort(21);
      obj.SetReadOnly(false);
      obj.SetRootDirectory("");
      // 360000 ms is 6 minutes of session timeout, matching SessionTimeout's DefaultValue.
      obj.SetSessionTimeout(360000);
      // UTF-8 file name handling starts enabled, the one boolean default here that is true.
      obj.SetUseUTF8(true);
    }
    catch (CoreException e) { }
    // In an exempt environment the check is skipped entirely and no key is stored, so later method
    // calls never consult LicenseChecker.
    if (LicenseEnvironment.IsExempt()) { this.rtk_pass = true; return; }
    // With an explicit key the check runs now; only if Check returns does the flag become true and
    // the key go into the shared store. With a null key rtk_pass stays false and the first public
    // method call performs the check using this.rtk.
    if (rtk != null) {
      this.rtk = rtk;
      LicenseChecker.Check(702, typeof(Ftpserver), rtk);
      this.rtk_pass = true;
      RuntimeLicenseStore.SetKey(rtk);
      return;
    }
  }

  /// <summary>
  /// Releases the license object if one is held, clearing the field so a repeated call skips it,
  /// and then disposes the core; a second call disposes the core again because obj is not cleared.
  /// </summary>
  private void MyDispose() {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
    if (obj != null) obj.Dispose();
  }

  /// <summary>
  /// Returns the cached key when one is set, otherwise asks LicenseChecker for a runtime key; the
  /// setter accepts a key, or the single character "-" to clear it.
  /// </summary>
  [Description("Runtime license key (derived automatically from the development license).")]
  [Category("FTPServer")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [DefaultValue("")]
  [Browsable(false)]
  public string RuntimeLicense {
    get {
      // A non-empty cached key short-circuits the lookup, so once a key is known LicenseChecker is
      // not queried again.
      if (rtk != null && rtk.Length > 0) return rtk;
      try {
        // The ref argument starts at 0; its value after the call is not used here.
        int a = 0;
        rtk = LicenseChecker.GetRuntimeKey(702, typeof(Ftpserver), ref a);
      }
      catch (Exception e) { }
      // Only a non-empty key reaches the shared store, so a failed lookup that leaves rtk null or
      // empty does not overwrite a key already stored.
      if (!String.IsNullOrEmpty(rtk)) RuntimeLicenseStore.SetKey(rtk);
      // Callers always get a string: a null lookup result becomes "".
      if (rtk != null) return rtk;
      return "";
    }
    set {
      // "-" clears both the cached key and the shared store; for example assigning "-" sets rtk to
      // null and stores "" so a later get performs a fresh lookup.
      if (value == "-") {
        rtk = null;
        RuntimeLicenseStore.SetKey("");
        return;
      }
      // Null and empty values are ignored, so assigning "" leaves both the cached key and the
      // store as they were.
      if (value != null && value.Length > 0) {
        rtk = value;
        RuntimeLicenseStore.SetKey(rtk);
      }
    }
  }

  /// <summary>
  /// Overridable part of the dispose pattern; only the disposing path releases anything, and that
  /// path goes through MyDispose.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    if (disposing) MyDispose();
  }

  /// <summary>
  /// Releases resources through Dispose(true) and tells the runtime not to run a finalizer for this
  /// instance.
  /// </summary>
  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Events raised by the Fire methods below; a Before event lets the handler set an action for an
  /// incoming request, an After event reports the status of a finished operation, and the override
  /// events let the handler perform the operation itself and set its status.
  /// </summary>
  [Description("Allows to work with underlying SBB component.")]
  public event OnSupercoreInterceptHandler OnSupercoreIntercept;
  [Description("Reports an incoming connection.")]
  public event OnAcceptHandler OnAccept;
  [Description("Signals the completion of a directory change operation.")]
  public event OnAfterChangeDirectoryHandler OnAfterChangeDirectory;
  [Description("Signals the completion of a directory creation operation.")]
  public event OnAfterCreateDirectoryHandler OnAfterCreateDirectory;
  [Description("Signals the completion of a directory removal operation.")]
  public event OnAfterRemoveDirectoryHandler OnAfterRemoveDirectory;
  [Description("Signals the completion of a file removal operation.")]
  public event OnAfterRemoveFileHandler OnAfterRemoveFile;
  [Description("Signals the completion of a file renaming operation.")]
  public event OnAfterRenameFileHandler OnAfterRenameFile;
  [Description("Signals the completion of an attribute request.")]
  public event OnAfterRequestAttributesHandler OnAfterRequestAttributes;
  [Description("Fires when a connected client makes an authentication attempt.")]
  public event OnAuthAttemptHandler OnAuthAttempt;
  [Description("Notifies about an incoming change directory request.")]
  public event OnBeforeChangeDirectoryHandler OnBeforeChangeDirectory;
  [Description("Notifies about an incoming create directory request.")]
  public event OnBeforeCreateDirectoryHandler OnBeforeCreateDirectory;
  [Description("Notifies about an incoming file download request.")]
  public event OnBeforeDownloadFileHandler OnBeforeDownloadFile;
  [Description("Notifies about an incoming file listing request.")]
  public event OnBeforeFindHandler OnBeforeFind;
  [Description("Notifies about an incoming directory removal request.")]
  public event OnBeforeRemoveDirectoryHandler OnBeforeRemoveDirectory;
  [Description("Notifies about an incoming file removal request.")]
  public event OnBeforeRemoveFileHandler OnBeforeRemoveFile;
  [Description("Notifies about an incoming file rename request.")]
  public event OnBeforeRenameFileHandler OnBeforeRenameFile;
  [Description("Notifies about an incoming attributes request.")]
  public event OnBeforeRequestAttributesHandler OnBeforeRequestAttributes;
  [Description("Notifies the application of a command reply being sent.")]
  public event OnBeforeSendReplyHandler OnBeforeSendReply;
  [Description("Notifies about an incoming file upload request.")]
  public event OnBeforeUploadFileHandler OnBeforeUploadFile;
  [Description("Fires when a client certificate needs to be validated.")]
  public event OnCertificateValidateHandler OnCertificateValidate;
  [Description("An override for a directory change operation.")]
  public event OnChangeDirectoryHandler OnChangeDirectory;
  [Description("Signals that a command has been processed by the server.")]
  public event OnCommandProcessedHandler OnCommandProcessed;
  [Description("Signals that a command has been received from the client.")]
  public event OnCommandReceivedHandler OnCommandReceived;
  [Description("Reports an accepted connection.")]
  public event OnConnectHandler OnConnect;
  [Description("An override for a directory creation operation.")]
  public event OnCreateDirectoryHandler OnCreateDirectory;
  [Description("Fires to report a disconnected client.")]
  public event OnDisconnectHandler OnDisconnect;
  [Description("An override for a file download initiation operation.")]
  public event OnDownloadFileHandler OnDownloadFile;
  [Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError;
  [Description("Handles remote or external signing initiated by the server protocol.")]
  public event OnExternalSignHandler OnExternalSign;
  [Description("Signals the completion of a directory listing request.")]
  public event OnFindCloseHandler OnFindClose;
  [Description("An override for a directory listing initiation operation.")]
  public event OnFindInitHandler OnFindInit;
  [Description("An override for a directory listing entry request operation.")]
  public event OnFindNextHandler OnFindNext;
  [Description("This event notifies the application about an underlying control flow event.")]
  public event OnNotificationHandler OnNotification;
  [Description("Requests a piece of file data from the application.")]
  public event OnReadFileHandler OnReadFile;
  [Description("An override for a directory removal operation.")]
  public event OnRemoveDirectoryHandler OnRemoveDirectory;
  [Description("An override for a file remove operation.")]
  public event OnRemoveFileHandler OnRemoveFile;
  [Description("An override for a file rename operation.")]
  public event OnRenameFileHandler OnRenameFile;
  [Description("An override for an attribute request.")]
  public event OnRequestAttributesHandler OnRequestAttributes;
  [Description("This event is fired when a customized upload or download operation completes.")]
  public event OnTransferCompletedHandler OnTransferCompleted;
  [Description("An override for a file upload initiation operation.")]
  public event OnUploadFileHandler OnUploadFile;
  [Description("Hands a piece of file data to the application.")]
  public event OnWriteFileHandler OnWriteFile;

  /// <summary>
  /// Raised from the worker task started by StartAsync or StopAsync once the operation ends, so
  /// handlers run on a thread-pool thread, not the caller's.
  /// </summary>
  public event OnStartCompletedHandler StartCompleted;
  public event OnStopCompletedHandler StopCompleted;

  /// <summary>
  /// Both accessors go straight to the core, so the lock used for synchronization is whatever the
  /// core currently holds.
  /// </summary>
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public Object SyncRoot {get { return obj.GetSyncRoot(); } set { obj.SetSyncRoot(value); }}

  /// <summary>
  /// Gives the handler the operation ID, identifier and underlying object passed by the core;
  /// nothing is copied back. Like every Fire method it does nothing without a subscriber, and a
  /// handler exception is wrapped in a CoreException with code -1, offered to OnError and then
  /// reported to the core instead of being thrown back into it.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
    if (OnSupercoreIntercept != null) {
      FtpserverSupercoreInterceptEventArgs e = new FtpserverSupercoreInterceptEventArgs();
      // Each args object gets the core's current charset before any field is filled.
      e.Charset = obj.GetCharset();
      e._opId = opId;
      e._id = id;
      e._obj = sbbObj;
      try {
        OnSupercoreIntercept(this, e);
      }
      catch (Exception ex) {
        // The wrapper keeps the original exception and prefixes its message with the event name,
        // so an OnError handler can tell which event failed.
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        // ReportError runs whether or not OnError has a subscriber, so the core always learns of
        // the failure.
        obj.ReportError(error);
      }
    }
  }

  /// <summary>
  /// Arrays of length one act as in/out parameters: accept[0] seeds the args, and whatever the args
  /// hold after the handler runs, even after it threw, is written back. With no subscriber the
  /// array is untouched and the core's own value stands.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireAccept(string remoteAddress, int remotePort, bool[] accept) {
    if (OnAccept != null) {
      FtpserverAcceptEventArgs e = new FtpserverAcceptEventArgs();
      e.Charset = obj.GetCharset();
      e._RemoteAddress = remoteAddress;
      e._RemotePort = remotePort;
      // Reads only index 0; the core must pass an array with at least one element.
      e._Accept = accept[0];
      try {
        OnAccept(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the Accept event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      // Written back after the try/catch, so a handler that changed the value and then threw still
      // has its change applied.
      accept[0] = e._Accept;
    }
  }

  /// <summary>
  /// Reports a finished directory change; the status the core passes in can be replaced by the
  /// handler and is copied back into operationStatus[0].
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireAfterChangeDirectory(long connectionID, string directory, int[] operationStatus) {
    if (OnAfterChangeDirectory != null) {
      FtpserverAfterChangeDirectoryEventArgs e = new FtpserverAfterChangeDirectoryEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Directory = directory;
      e._OperationStatus = operationStatus[0];
      try {
        OnAfterChangeDirectory(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the AfterChangeDirectory event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      // The core reads the possibly edited status from the same array it passed in.
      operationStatus[0] = e._OperationStatus;
    }
  }

  /// <summary>
  /// Reports a finished directory creation with the same in/out status contract as
  /// FireAfterChangeDirectory.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireAfterCreateDirectory(long connectionID, string directory, int[] operationStatus) {
    if (OnAfterCreateDirectory != null) {
      FtpserverAfterCreateDirectoryEventArgs e = new FtpserverAfterCreateDirectoryEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Directory = directory;
      e._OperationStatus = operationStatus[0];
      try {
        OnAfterCreateDirectory(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the AfterCreateDirectory event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      operationStatus[0] = e._OperationStatus;
    }
  }

  /// <summary>
  /// Reports a finished directory removal; operationStatus[0] is seeded into the args and
  /// overwritten with the handler's final value.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireAfterRemoveDirectory(long connectionID, string directory, int[] operationStatus) {
    if (OnAfterRemoveDirectory != null) {
      FtpserverAfterRemoveDirectoryEventArgs e = new FtpserverAfterRemoveDirectoryEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Directory = directory;
      e._OperationStatus = operationStatus[0];
      try {
        OnAfterRemoveDirectory(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the AfterRemoveDirectory event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      operationStatus[0] = e._OperationStatus;
    }
  }

  /// <summary>
  /// Reports a finished file removal by path; the handler may replace operationStatus[0], and
  /// without a subscriber the array is left as the core set it.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireAfterRemoveFile(long connectionID, string path, int[] operationStatus) {
    if (OnAfterRemoveFile != null) {
      FtpserverAfterRemoveFileEventArgs e = new FtpserverAfterRemoveFileEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Path = path;
      e._OperationStatus = operationStatus[0];
      try {
        OnAfterRemoveFile(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the AfterRemoveFile event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      operationStatus[0] = e._OperationStatus;
    }
  }

  /// <summary>
  /// Reports a finished rename with both the old and new path; only the status flows back to the
  /// core.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireAfterRenameFile(long connectionID, string oldPath, string newPath, int[] operationStatus) {
    if (OnAfterRenameFile != null) {
      FtpserverAfterRenameFileEventArgs e = new FtpserverAfterRenameFileEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._OldPath = oldPath;
      e._NewPath = newPath;
      e._OperationStatus = operationStatus[0];
      try {
        OnAfterRenameFile(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the AfterRenameFile event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      operationStatus[0] = e._OperationStatus;
    }
  }

  /// <summary>
  /// Reports a finished attribute request for a path; the status round-trips through
  /// operationStatus[0].
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireAfterRequestAttributes(long connectionID, string path, int[] operationStatus) {
    if (OnAfterRequestAttributes != null) {
      FtpserverAfterRequestAttributesEventArgs e = new FtpserverAfterRequestAttributesEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Path = path;
      e._OperationStatus = operationStatus[0];
      try {
        OnAfterRequestAttributes(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the AfterRequestAttributes event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      operationStatus[0] = e._OperationStatus;
    }
  }

  /// <summary>
  /// Passes the username and password to the handler and returns its decision in allow[0]; the
  /// core's initial value is the answer when no handler is attached.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireAuthAttempt(long connectionID, string username, string password, bool[] allow) {
    if (OnAuthAttempt != null) {
      FtpserverAuthAttemptEventArgs e = new FtpserverAuthAttemptEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Username = username;
      e._Password = password;
      e._Allow = allow[0];
      try {
        OnAuthAttempt(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the AuthAttempt event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      // The decision is copied back even if the handler threw, so a handler that set allow before
      // failing still affects the outcome.
      allow[0] = e._Allow;
    }
  }

  /// <summary>
  /// Lets the handler choose an action for an incoming directory change; the action travels in and
  /// out through action[0].
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireBeforeChangeDirectory(long connectionID, string directory, int[] action) {
    if (OnBeforeChangeDirectory != null) {
      FtpserverBeforeChangeDirectoryEventArgs e = new FtpserverBeforeChangeDirectoryEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Directory = directory;
      e._Action = action[0];
      try {
        OnBeforeChangeDirectory(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the BeforeChangeDirectory event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      action[0] = e._Action;
    }
  }

  /// <summary>
  /// Same contract as FireBeforeChangeDirectory for a directory creation request: action[0] is the
  /// only value returned.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireBeforeCreateDirectory(long connectionID, string directory, int[] action) {
    if (OnBeforeCreateDirectory != null) {
      FtpserverBeforeCreateDirectoryEventArgs e = new FtpserverBeforeCreateDirectoryEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Directory = directory;
      e._Action = action[0];
      try {
        OnBeforeCreateDirectory(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the BeforeCreateDirectory event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      action[0] = e._Action;
    }
  }

  /// <summary>
  /// Passes the download path and the restart offset from which the transfer would resume; the
  /// handler's chosen action is copied back into action[0].
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireBeforeDownloadFile(long connectionID, string path, long restartAt, int[] action) {
    if (OnBeforeDownloadFile != null) {
      FtpserverBeforeDownloadFileEventArgs e = new FtpserverBeforeDownloadFileEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Path = path;
      e._RestartAt = restartAt;
      e._Action = action[0];
      try {
        OnBeforeDownloadFile(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the BeforeDownloadFile event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      action[0] = e._Action;
    }
  }

  /// <summary>
  /// Called before a directory listing; the handler's action for that directory comes back through
  /// action[0].
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireBeforeFind(long connectionID, string directory, int[] action) {
    if (OnBeforeFind != null) {
      FtpserverBeforeFindEventArgs e = new FtpserverBeforeFindEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Directory = directory;
      e._Action = action[0];
      try {
        OnBeforeFind(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the BeforeFind event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      action[0] = e._Action;
    }
  }

  /// <summary>
  /// Before a directory removal; action[0] carries the core's default in and the handler's choice
  /// out.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireBeforeRemoveDirectory(long connectionID, string directory, int[] action) {
    if (OnBeforeRemoveDirectory != null) {
      FtpserverBeforeRemoveDirectoryEventArgs e = new FtpserverBeforeRemoveDirectoryEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Directory = directory;
      e._Action = action[0];
      try {
        OnBeforeRemoveDirectory(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the BeforeRemoveDirectory event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      action[0] = e._Action;
    }
  }

  /// <summary>
  /// Before a file removal; the handler sees the path and can change the action written back into
  /// action[0].
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireBeforeRemoveFile(long connectionID, string path, int[] action) {
    if (OnBeforeRemoveFile != null) {
      FtpserverBeforeRemoveFileEventArgs e = new FtpserverBeforeRemoveFileEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Path = path;
      e._Action = action[0];
      try {
        OnBeforeRemoveFile(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the BeforeRemoveFile event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      action[0] = e._Action;
    }
  }

  /// <summary>
  /// Before a rename; both paths are read-only for the handler, and only the action is returned
  /// through action[0].
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireBeforeRenameFile(long connectionID, string oldPath, string newPath, int[] action) {
    if (OnBeforeRenameFile != null) {
      FtpserverBeforeRenameFileEventArgs e = new FtpserverBeforeRenameFileEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._OldPath = oldPath;
      e._NewPath = newPath;
      e._Action = action[0];
      try {
        OnBeforeRenameFile(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the BeforeRenameFile event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      action[0] = e._Action;
    }
  }

  /// <summary>
  /// Before an attribute request for a path; action[0] round-trips as in the other Before methods.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireBeforeRequestAttributes(long connectionID, string path, int[] action) {
    if (OnBeforeRequestAttributes != null) {
      FtpserverBeforeRequestAttributesEventArgs e = new FtpserverBeforeRequestAttributesEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Path = path;
      e._Action = action[0];
      try {
        OnBeforeRequestAttributes(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the BeforeRequestAttributes event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      action[0] = e._Action;
    }
  }

  /// <summary>
  /// Both the reply code and reply text are editable: code[0] and reply[0] seed the args and
  /// receive the handler's final values, while the command that produced the reply is passed in
  /// only. For example, if the core passes code {550} and the handler sets the code to 450, code[0]
  /// holds 450 afterwards.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireBeforeSendReply(long connectionID, int[] code, string[] reply, string command) {
    if (OnBeforeSendReply != null) {
      FtpserverBeforeSendReplyEventArgs e = new FtpserverBeforeSendReplyEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Code = code[0];
      e._Reply = reply[0];
      e._Command = command;
      try {
        OnBeforeSendReply(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the BeforeSendReply event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      // Code and text are written back together, so the core reads both from the arrays it
      // supplied.
      code[0] = e._Code;
      reply[0] = e._Reply;
    }
  }

  /// <summary>
  /// Before an upload; the handler sees the path, the restart offset and whether the upload
  /// appends, and returns its action in action[0].
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireBeforeUploadFile(long connectionID, string path, long restartAt, bool append, int[] action) {
    if (OnBeforeUploadFile != null) {
      FtpserverBeforeUploadFileEventArgs e = new FtpserverBeforeUploadFileEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Path = path;
      e._RestartAt = restartAt;
      e._Append = append;
      e._Action = action[0];
      try {
        OnBeforeUploadFile(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the BeforeUploadFile event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      action[0] = e._Action;
    }
  }

  /// <summary>
  /// Asks the handler whether to accept a client certificate for this connection; accept[0] carries
  /// the core's initial verdict in and the final one out.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireCertificateValidate(long connectionID, bool[] accept) {
    if (OnCertificateValidate != null) {
      FtpserverCertificateValidateEventArgs e = new FtpserverCertificateValidateEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Accept = accept[0];
      try {
        OnCertificateValidate(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the CertificateValidate event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      accept[0] = e._Accept;
    }
  }

  /// <summary>
  /// Override for a directory change: the handler may rewrite the target in directory[0] as well as
  /// set the status, and both values are copied back.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireChangeDirectory(long connectionID, string[] directory, int[] operationStatus) {
    if (OnChangeDirectory != null) {
      FtpserverChangeDirectoryEventArgs e = new FtpserverChangeDirectoryEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Directory = directory[0];
      e._OperationStatus = operationStatus[0];
      try {
        OnChangeDirectory(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the ChangeDirectory event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      // The directory is copied back before the status; both come from the args regardless of
      // whether the handler threw.
      directory[0] = e._Directory;
      operationStatus[0] = e._OperationStatus;
    }
  }

  /// <summary>
  /// Notification only: the current directory, command and reply code are passed by value and
  /// nothing is returned to the core.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireCommandProcessed(long connectionID, string currentDirectory, string command, int replyCode) {
    if (OnCommandProcessed != null) {
      FtpserverCommandProcessedEventArgs e = new FtpserverCommandProcessedEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._CurrentDirectory = currentDirectory;
      e._Command = command;
      e._ReplyCode = replyCode;
      try {
        OnCommandProcessed(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the CommandProcessed event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
    }
  }

  /// <summary>
  /// Lets the handler see a received command with its parameters and set ignore[0]; the core reads
  /// that flag from the array after this returns.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireCommandReceived(long connectionID, string command, string parameters, bool[] ignore) {
    if (OnCommandReceived != null) {
      FtpserverCommandReceivedEventArgs e = new FtpserverCommandReceivedEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Command = command;
      e._Parameters = parameters;
      e._Ignore = ignore[0];
      try {
        OnCommandReceived(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the CommandReceived event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      ignore[0] = e._Ignore;
    }
  }

  /// <summary>
  /// Reports an accepted connection with its remote address and port; no values flow back.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnect(long connectionID, string remoteAddress, int port) {
    if (OnConnect != null) {
      FtpserverConnectEventArgs e = new FtpserverConnectEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._RemoteAddress = remoteAddress;
      e._Port = port;
      try {
        OnConnect(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the Connect event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
    }
  }

  /// <summary>
  /// Override for directory creation: directory[0] and operationStatus[0] are both in/out, as in
  /// FireChangeDirectory.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireCreateDirectory(long connectionID, string[] directory, int[] operationStatus) {
    if (OnCreateDirectory != null) {
      FtpserverCreateDirectoryEventArgs e = new FtpserverCreateDirectoryEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Directory = directory[0];
      e._OperationStatus = operationStatus[0];
      try {
        OnCreateDirectory(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the CreateDirectory event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      directory[0] = e._Directory;
      operationStatus[0] = e._OperationStatus;
    }
  }

  /// <summary>
  /// Reports that a connection ended; only the connection ID is passed and nothing is returned.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireDisconnect(long connectionID) {
    if (OnDisconnect != null) {
      FtpserverDisconnectEventArgs e = new FtpserverDisconnectEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      try {
        OnDisconnect(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
    }
  }

  /// <summary>
  /// Override for starting a download at the given offset; only the status is returned through
  /// operationStatus[0].
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireDownloadFile(long connectionID, string path, long restartAt, int[] operationStatus) {
    if (OnDownloadFile != null) {
      FtpserverDownloadFileEventArgs e = new FtpserverDownloadFileEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Path = path;
      e._RestartAt = restartAt;
      e._OperationStatus = operationStatus[0];
      try {
        OnDownloadFile(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the DownloadFile event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      operationStatus[0] = e._OperationStatus;
    }
  }

  /// <summary>
  /// Raises OnError directly with the core's code and description. A failing handler is reported to
  /// the core only, not routed back into OnError, since that would re-enter the handler that just
  /// threw.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      FtpserverErrorEventArgs e = new FtpserverErrorEventArgs();
      e.Charset = obj.GetCharset();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        OnError(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.ReportError(error);
      }
    }
  }

  /// <summary>
  /// Passes the operation ID, hash algorithm, parameters and data to the handler and returns the
  /// signed result in signedData[0]; without a subscriber the array keeps the core's initial value.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
    if (OnExternalSign != null) {
      FtpserverExternalSignEventArgs e = new FtpserverExternalSignEventArgs();
      e.Charset = obj.GetCharset();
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
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      signedData[0] = e._SignedData;
    }
  }

  /// <summary>
  /// Signals the end of a listing for a connection; the handler's status is copied back into
  /// operationStatus[0].
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireFindClose(long connectionID, int[] operationStatus) {
    if (OnFindClose != null) {
      FtpserverFindCloseEventArgs e = new FtpserverFindCloseEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._OperationStatus = operationStatus[0];
      try {
        OnFindClose(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the FindClose event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      operationStatus[0] = e._OperationStatus;
    }
  }

  /// <summary>
  /// Override for starting a listing: the handler may rewrite the directory in directory[0] and set
  /// the status, both copied back.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireFindInit(long connectionID, string[] directory, int[] operationStatus) {
    if (OnFindInit != null) {
      FtpserverFindInitEventArgs e = new FtpserverFindInitEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Directory = directory[0];
      e._OperationStatus = operationStatus[0];
      try {
        OnFindInit(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the FindInit event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      directory[0] = e._Directory;
      operationStatus[0] = e._OperationStatus;
    }
  }

  /// <summary>
  /// Called for each listing entry request; operationStatus[0] carries the handler's result back to
  /// the core.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireFindNext(long connectionID, int[] operationStatus) {
    if (OnFindNext != null) {
      FtpserverFindNextEventArgs e = new FtpserverFindNextEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._OperationStatus = operationStatus[0];
      try {
        OnFindNext(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the FindNext event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      operationStatus[0] = e._OperationStatus;
    }
  }

  /// <summary>
  /// Passes a notification ID and parameter to the handler; there is no connection ID and nothing
  /// is copied back.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireNotification(string eventID, string eventParam) {
    if (OnNotification != null) {
      FtpserverNotificationEventArgs e = new FtpserverNotificationEventArgs();
      e.Charset = obj.GetCharset();
      e._EventID = eventID;
      e._EventParam = eventParam;
      try {
        OnNotification(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
    }
  }

  /// <summary>
  /// Asks the handler for file data; size is passed in read-only and only the status is returned in
  /// operationStatus[0].
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireReadFile(long connectionID, int size, int[] operationStatus) {
    if (OnReadFile != null) {
      FtpserverReadFileEventArgs e = new FtpserverReadFileEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Size = size;
      e._OperationStatus = operationStatus[0];
      try {
        OnReadFile(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the ReadFile event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      operationStatus[0] = e._OperationStatus;
    }
  }

  /// <summary>
  /// Override for directory removal: directory[0] and operationStatus[0] are both in/out.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireRemoveDirectory(long connectionID, string[] directory, int[] operationStatus) {
    if (OnRemoveDirectory != null) {
      FtpserverRemoveDirectoryEventArgs e = new FtpserverRemoveDirectoryEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Directory = directory[0];
      e._OperationStatus = operationStatus[0];
      try {
        OnRemoveDirectory(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the RemoveDirectory event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      directory[0] = e._Directory;
      operationStatus[0] = e._OperationStatus;
    }
  }

  /// <summary>
  /// Override for file removal; only the status is returned, and the path is read-only for the
  /// handler.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireRemoveFile(long connectionID, string path, int[] operationStatus) {
    if (OnRemoveFile != null) {
      FtpserverRemoveFileEventArgs e = new FtpserverRemoveFileEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Path = path;
      e._OperationStatus = operationStatus[0];
      try {
        OnRemoveFile(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the RemoveFile event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      operationStatus[0] = e._OperationStatus;
    }
  }

  /// <summary>
  /// Override for a rename; both paths go in read-only and the status comes back in
  /// operationStatus[0].
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireRenameFile(long connectionID, string oldPath, string newPath, int[] operationStatus) {
    if (OnRenameFile != null) {
      FtpserverRenameFileEventArgs e = new FtpserverRenameFileEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._OldPath = oldPath;
      e._NewPath = newPath;
      e._OperationStatus = operationStatus[0];
      try {
        OnRenameFile(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the RenameFile event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      operationStatus[0] = e._OperationStatus;
    }
  }

  /// <summary>
  /// Override for an attribute request; the status round-trips through operationStatus[0].
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireRequestAttributes(long connectionID, string path, int[] operationStatus) {
    if (OnRequestAttributes != null) {
      FtpserverRequestAttributesEventArgs e = new FtpserverRequestAttributesEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Path = path;
      e._OperationStatus = operationStatus[0];
      try {
        OnRequestAttributes(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the RequestAttributes event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      operationStatus[0] = e._OperationStatus;
    }
  }

  /// <summary>
  /// Reports the end of a customized transfer on a connection; the handler's status is copied back.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTransferCompleted(long connectionID, int[] operationStatus) {
    if (OnTransferCompleted != null) {
      FtpserverTransferCompletedEventArgs e = new FtpserverTransferCompletedEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._OperationStatus = operationStatus[0];
      try {
        OnTransferCompleted(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the TransferCompleted event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      operationStatus[0] = e._OperationStatus;
    }
  }

  /// <summary>
  /// Override for starting an upload; the handler gets path, restart offset and the append flag,
  /// and the status is copied back into operationStatus[0].
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireUploadFile(long connectionID, string path, long restartAt, bool append, int[] operationStatus) {
    if (OnUploadFile != null) {
      FtpserverUploadFileEventArgs e = new FtpserverUploadFileEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._Path = path;
      e._RestartAt = restartAt;
      e._Append = append;
      e._OperationStatus = operationStatus[0];
      try {
        OnUploadFile(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the UploadFile event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      operationStatus[0] = e._OperationStatus;
    }
  }

  /// <summary>
  /// Hands file data to the handler for a connection; operationStatus[0] carries the handler's
  /// result back.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireWriteFile(long connectionID, int[] operationStatus) {
    if (OnWriteFile != null) {
      FtpserverWriteFileEventArgs e = new FtpserverWriteFileEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID;
      e._OperationStatus = operationStatus[0];
      try {
        OnWriteFile(this, e);
      }
      catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the WriteFile event handler: " + ex.Message);
        if (OnError != null) {
          FtpserverErrorEventArgs e2 = new FtpserverErrorEventArgs();
          e2._ErrorCode = error.GetErrorCode();
          e2._Description = error.GetDescription();
          OnError(this, e2);
        }
        obj.ReportError(error);
      }
      operationStatus[0] = e._OperationStatus;
    }
  }

  /// <summary>
  /// Each get wraps the core entry in a new FTPListEntry, or returns null when the core has none;
  /// the setter unwraps the given entry or passes null through. A CoreException becomes
  /// SecureBlackboxFtpserverException.
  /// </summary>
  [Description("A container for current file entry details.")]
  [Category("FTPServer")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public FTPListEntry ClientFileEntry {
    get {
      try {
        FtpListEntryCore val = obj.GetClientFileEntry();
        return val != null ? new FTPListEntry(val) : null;
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
    set {
      try {
        obj.SetClientFileEntry(value != null ? (FtpListEntryCore)value.Unwrap() : null);
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
  }

  /// <summary>
  /// Designers look up ShouldSerializeX by convention; this asks to persist the entry only when one
  /// is set, and it builds a wrapper through the getter to find out.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeClientFileEntry() {
    return (ClientFileEntry !=  null ? true : false);
  }

  /// <summary>
  /// Read-only wrapper over the core's external crypto settings, rebuilt on each read; its members
  /// are edited in place, since there is no setter.
  /// </summary>
  [Description("Provides access to external signing and DC parameters.")]
  [Category("FTPServer")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [ReadOnly(true)]
  [Browsable(true)]
  public ExternalCrypto ExternalCrypto {
    get {
      try {
        ExternalCryptoCore val = obj.GetExternalCrypto();
        return val != null ? new ExternalCrypto(val) : null;
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
  }

  /// <summary>
  /// Always false, so designers never persist this property even though its visibility is Content.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeExternalCrypto() {
    return false;
  }

  /// <summary>
  /// Returns a new wrapper over the core's pinned client entry, or null when the core returns none.
  /// </summary>
  [Description("Populates the pinned client details.")]
  [Category("FTPServer")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ReadOnly(true)]
  [Browsable(false)]
  public TLSClientEntry PinnedClient {
    get {
      try {
        TlsClientEntryCore val = obj.GetPinnedClient();
        return val != null ? new TLSClientEntry(val) : null;
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
  }

  /// <summary>
  /// Always false, so the pinned client is never written by a designer.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializePinnedClient() {
    return false;
  }

  /// <summary>
  /// Wraps the core's certificate list for the pinned client on each read; failures surface as
  /// SecureBlackboxException, not the Ftpserver-specific type.
  /// </summary>
  [Description("Contains the certificate chain of the pinned client.")]
  [Category("FTPServer")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(false)]
  public CertificateList PinnedClientChain {
    get {
      try {
        CertificateListCore val = obj.GetPinnedClientChain();
        return val != null ? new CertificateList(val, true, 0) : null;
      }
      catch (CoreException e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  /// The getter wraps the core's certificate list in a new CertificateList; the setter passes the
  /// given list's underlying core object, or null, to the core. Failures surface as
  /// SecureBlackboxException.
  /// </summary>
  [Description("The server's TLS certificates.")]
  [Category("FTPServer")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  public CertificateList ServerCertificates {
    get {
      try {
        CertificateListCore val = obj.GetServerCertificates();
        return val != null ? new CertificateList(val, false, 0) : null;
      }
      catch (CoreException e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetServerCertificates(value != null ? (CertificateListCore)value.GetUnderlyingObject() : null);
      }
      catch (CoreException e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  /// Read-only wrapper over the core's socket settings, rebuilt on each read; settings are changed
  /// through the returned object.
  /// </summary>
  [Description("Manages network connection settings.")]
  [Category("FTPServer")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [ReadOnly(true)]
  [Browsable(true)]
  public SocketSettings SocketSettings {
    get {
      try {
        SocketSettingsCore val = obj.GetSocketSettings();
        return val != null ? new SocketSettings(val) : null;
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
  }

  /// <summary>
  /// Always false, so socket settings are not persisted by designers.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSocketSettings() {
    return false;
  }

  /// <summary>
  /// Read-only wrapper over the core's TLS settings, created anew on each read.
  /// </summary>
  [Description("Manages TLS layer settings.")]
  [Category("FTPServer")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [ReadOnly(true)]
  [Browsable(true)]
  public TLSSettings TLSSettings {
    get {
      try {
        TlsSettingsCore val = obj.GetTLSSettings();
        return val != null ? new TLSSettings(val) : null;
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
  }

  /// <summary>
  /// Always false, so TLS settings are not persisted by designers.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeTLSSettings() {
    return false;
  }

  /// <summary>
  /// Reads wrap the core's user list in a new UserAccountList; assignment hands the list's
  /// underlying core object, or null, to the core. Failures surface as SecureBlackboxException.
  /// </summary>
  [Description("Provides a list of registered users.")]
  [Category("FTPServer")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  public UserAccountList Users {
    get {
      try {
        UserAccountListCore val = obj.GetUsers();
        return val != null ? new UserAccountList(val, false, 0) : null;
      }
      catch (CoreException e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetUsers(value != null ? (UserAccountListCore)value.GetUnderlyingObject() : null);
      }
      catch (CoreException e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  /// Reports the core's running state; it has no setter, so the state changes only through Start,
  /// Stop and their async forms.
  /// </summary>
  [Description("Whether the server is active and can accept incoming connections.")]
  [Category("FTPServer")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(false)]
  [ReadOnly(true)]
  [Browsable(false)]
  public bool Active {
    get {
      try {
        return obj.GetActive();
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
  }

  /// <summary>
  /// This and the following scalar properties forward directly to the core getter and setter and
  /// turn a CoreException into SecureBlackboxFtpserverException; their DefaultValue matches what
  /// the constructor writes.
  /// </summary>
  [Description("Allows and disallows anonymous connections.")]
  [Category("FTPServer")]
  [DefaultValue(false)]
  [Browsable(true)]
  public bool AllowAnonymous {
    get {
      try {
        return obj.GetAllowAnonymous();
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
    set {
      try {
        obj.SetAllowAnonymous(value);
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
  }

  /// <summary>
  /// Forwarded to the core; the constructor starts it as "".
  /// </summary>
  [Description("Host address for incoming data channel connections.")]
  [Category("FTPServer")]
  [DefaultValue("")]
  [Browsable(true)]
  public string DataHost {
    get {
      try {
        return obj.GetDataHost();
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
    set {
      try {
        obj.SetDataHost(value);
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
  }

  /// <summary>
  /// Lower bound of the passive data port range; the constructor writes 0, as does DataPortRangeTo.
  /// </summary>
  [Description("Specifies the lower port range bound for passive mode data connections.")]
  [Category("FTPServer")]
  [DefaultValue(0)]
  [Browsable(true)]
  public int DataPortRangeFrom {
    get {
      try {
        return obj.GetDataPortRangeFrom();
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
    set {
      try {
        obj.SetDataPortRangeFrom(value);
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
  }

  /// <summary>
  /// Upper bound of the passive data port range, forwarded unchanged; no check here compares it
  /// with DataPortRangeFrom.
  /// </summary>
  [Description("Specifies the upper port range bound for passive mode data connections.")]
  [Category("FTPServer")]
  [DefaultValue(0)]
  [Browsable(true)]
  public int DataPortRangeTo {
    get {
      try {
        return obj.GetDataPortRangeTo();
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
    set {
      try {
        obj.SetDataPortRangeTo(value);
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
  }

  /// <summary>
  /// Value is in milliseconds, so the default 20000 is 20 seconds.
  /// </summary>
  [Description("Specifies the handshake timeout in milliseconds.")]
  [Category("FTPServer")]
  [DefaultValue(20000)]
  [Browsable(true)]
  public int HandshakeTimeout {
    get {
      try {
        return obj.GetHandshakeTimeout();
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
    set {
      try {
        obj.SetHandshakeTimeout(value);
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
  }

  /// <summary>
  /// Forwarded to the core; the constructor starts it as "".
  /// </summary>
  [Description("Specifies the server host.")]
  [Category("FTPServer")]
  [DefaultValue("")]
  [Browsable(true)]
  public string Host {
    get {
      try {
        return obj.GetHost();
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
    set {
      try {
        obj.SetHost(value);
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
  }

  /// <summary>
  /// Forwarded to the core; starts false.
  /// </summary>
  [Description("Enables or disables implicit SSL mode.")]
  [Category("FTPServer")]
  [DefaultValue(false)]
  [Browsable(true)]
  public bool ImplicitSSL {
    get {
      try {
        return obj.GetImplicitSSL();
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
    set {
      try {
        obj.SetImplicitSSL(value);
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
  }

  /// <summary>
  /// Forwarded to the core; starts as "".
  /// </summary>
  [Description("The IP address of the passive mode host.")]
  [Category("FTPServer")]
  [DefaultValue("")]
  [Browsable(true)]
  public string PassiveModeHost {
    get {
      try {
        return obj.GetPassiveModeHost();
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
    set {
      try {
        obj.SetPassiveModeHost(value);
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
  }

  /// <summary>
  /// Forwarded unchanged; any range check is left to the core.
  /// </summary>
  [Description("The port number to listen for incoming connections on.")]
  [Category("FTPServer")]
  [DefaultValue(21)]
  [Browsable(true)]
  public int Port {
    get {
      try {
        return obj.GetPort();
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
    set {
      try {
        obj.SetPort(value);
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
  }

  /// <summary>
  /// Forwarded to the core; starts false.
  /// </summary>
  [Description("Makes the server's file system read-only for all users.")]
  [Category("FTPServer")]
  [DefaultValue(false)]
  [Browsable(true)]
  public bool ReadOnly {
    get {
      try {
        return obj.GetReadOnly();
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
    set {
      try {
        obj.SetReadOnly(value);
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
  }

  /// <summary>
  /// Forwarded to the core; the constructor starts it as "".
  /// </summary>
  [Description("Specifies the server's root directory.")]
  [Category("FTPServer")]
  [DefaultValue("")]
  [Browsable(true)]
  public string RootDirectory {
    get {
      try {
        return obj.GetRootDirectory();
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
    set {
      try {
        obj.SetRootDirectory(value);
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
  }

  /// <summary>
  /// Value is in milliseconds; the default 360000 is 6 minutes.
  /// </summary>
  [Description("Specifies the session timeout in milliseconds.")]
  [Category("FTPServer")]
  [DefaultValue(360000)]
  [Browsable(true)]
  public int SessionTimeout {
    get {
      try {
        return obj.GetSessionTimeout();
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
    set {
      try {
        obj.SetSessionTimeout(value);
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
  }

  /// <summary>
  /// Forwarded to the core; the constructor starts it as true.
  /// </summary>
  [Description("Enables or disables UTF8 file name conversions.")]
  [Category("FTPServer")]
  [DefaultValue(true)]
  [Browsable(true)]
  public bool UseUTF8 {
    get {
      try {
        return obj.GetUseUTF8();
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
    set {
      try {
        obj.SetUseUTF8(value);
      }
      catch (CoreException e) {
        throw new SecureBlackboxFtpserverException(e);
      }
    }
  }

  /// <summary>
  /// Runs the deferred license check first, then answers the exact string "NodeID" locally from
  /// NodeIdentity without consulting the core; any other string is passed to the core's Config.
  /// </summary>
  public string Config(string configurationString) {
    // If Check throws, rtk_pass stays false, so the next call to any public method checks again.
    if (!this.rtk_pass) { LicenseChecker.Check(702, typeof(Ftpserver), this.rtk); this.rtk_pass = true; };
    if (configurationString == "NodeID") { return NodeIdentity.GetNodeId(); }
    try { return obj.Config(configurationString); }
    catch (CoreException e) {
      throw new SecureBlackboxFtpserverException(e);
    }
  }


  /// <summary>
  /// Forwards the connection ID and forced flag to the core after the license check.
  /// </summary>
  public void DropClient(Int64 connectionId, bool forced) {
    if (!this.rtk_pass) { LicenseChecker.Check(702, typeof(Ftpserver), this.rtk); this.rtk_pass = true; };
    try { obj.DropClient(connectionId, forced);
 }
    catch (CoreException e) {
      throw new SecureBlackboxFtpserverException(e);
    }
  }

  /// <summary>
  /// Returns the core's buffer for the given connection; paired with SetClientBuffer, which takes
  /// the same ID.
  /// </summary>
  public Byte[] GetClientBuffer(Int64 connectionID) {
    if (!this.rtk_pass) { LicenseChecker.Check(702, typeof(Ftpserver), this.rtk); this.rtk_pass = true; };
    try { return obj.GetClientBuffer(connectionID);
 }
    catch (CoreException e) {
      throw new SecureBlackboxFtpserverException(e);
    }
  }

  /// <summary>
  /// Returns the core's client listing as a single string.
  /// </summary>
  public string ListClients() {
    if (!this.rtk_pass) { LicenseChecker.Check(702, typeof(Ftpserver), this.rtk); this.rtk_pass = true; };
    try { return obj.ListClients();
 }
    catch (CoreException e) {
      throw new SecureBlackboxFtpserverException(e);
    }
  }

  /// <summary>
  /// Forwards the connection ID to the core after the license check.
  /// </summary>
  public void PinClient(Int64 connectionId) {
    if (!this.rtk_pass) { LicenseChecker.Check(702, typeof(Ftpserver), this.rtk); this.rtk_pass = true; };
    try { obj.PinClient(connectionId);
 }
    catch (CoreException e) {
      throw new SecureBlackboxFtpserverException(e);
    }
  }

  /// <summary>
  /// Passes the byte array for the given connection to the core as is.
  /// </summary>
  public void SetClientBuffer(Int64 connectionID, Byte[] value) {
    if (!this.rtk_pass) { LicenseChecker.Check(702, typeof(Ftpserver), this.rtk); this.rtk_pass = true; };
    try { obj.SetClientBuffer(connectionID, value);
 }
    catch (CoreException e) {
      throw new SecureBlackboxFtpserverException(e);
    }
  }

  /// <summary>
  /// Calls the core's connection-ID overload, not the setter used by the ClientFileEntry property.
  /// </summary>
  public void SetClientFileEntry(Int64 connectionID) {
    if (!this.rtk_pass) { LicenseChecker.Check(702, typeof(Ftpserver), this.rtk); this.rtk_pass = true; };
    try { obj.SetClientFileEntry(connectionID);
 }
    catch (CoreException e) {
      throw new SecureBlackboxFtpserverException(e);
    }
  }

  /// <summary>
  /// Synchronous start; a CoreException is rethrown as SecureBlackboxFtpserverException on the
  /// caller's thread.
  /// </summary>
  public void Start() {
    if (!this.rtk_pass) { LicenseChecker.Check(702, typeof(Ftpserver), this.rtk); this.rtk_pass = true; };
    try { obj.Start();
 }
    catch (CoreException e) {
      throw new SecureBlackboxFtpserverException(e);
    }
  }

  /// <summary>
  /// Starts the server on a thread-pool task. A CoreException is captured, not thrown, so the
  /// returned task still completes normally and the error code and description arrive in the
  /// StartCompleted args instead.
  /// </summary>
  public System.Threading.Tasks.Task StartAsync() {
   if (!this.rtk_pass) { LicenseChecker.Check(702, typeof(Ftpserver), this.rtk); this.rtk_pass = true; };
   // A second StartAsync or StopAsync while one is pending throws InvalidOperationException naming
   // the pending call.
   if (!string.IsNullOrEmpty(asyncMethodName)) {
     throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
   }
   // Marked before the task is queued, so a call made right after this returns already sees it as
   // pending.
   asyncMethodName = "StartAsync";
   return System.Threading.Tasks.Task.Factory.StartNew(() => {
    CoreException ex = null;
     try { obj.Start();
 }
     catch (CoreException e) {
      ex = e;
    }
    finally {
       // Cleared before StartCompleted is raised, so a completion handler can itself call
       // StartAsync or StopAsync.
       asyncMethodName = "";
       if (StartCompleted != null) {
         FtpserverAsyncCompletedEventArgs args = new FtpserverAsyncCompletedEventArgs();
         // The error fields are filled only when a CoreException was caught; otherwise the args
         // carry no error.
         if (ex != null) {
           args._ErrorCode = ex.GetErrorCode();
           args._Description = ex.GetDescription();
         }
         StartCompleted(this, args);
       }
    }
   });
  }

  /// <summary>
  /// Synchronous stop; a CoreException is rethrown as SecureBlackboxFtpserverException.
  /// </summary>
  public void Stop() {
    if (!this.rtk_pass) { LicenseChecker.Check(702, typeof(Ftpserver), this.rtk); this.rtk_pass = true; };
    try { obj.Stop();
 }
    catch (CoreException e) {
      throw new SecureBlackboxFtpserverException(e);
    }
  }

  /// <summary>
  /// Stops the server on a thread-pool task with the same guard and reporting as StartAsync,
  /// raising StopCompleted when done.
  /// </summary>
  public System.Threading.Tasks.Task StopAsync() {
   if (!this.rtk_pass) { LicenseChecker.Check(702, typeof(Ftpserver), this.rtk); this.rtk_pass = true; };
   if (!string.IsNullOrEmpty(asyncMethodName)) {
     throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
   }
   // Shares the pending-name field with StartAsync, so a pending stop also blocks a new start.
   asyncMethodName = "StopAsync";
   return System.Threading.Tasks.Task.Factory.StartNew(() => {
    CoreException ex = null;
     try { obj.Stop();
 }
     catch (CoreException e) {
      ex = e;
    }
    finally {
       // Cleared before StopCompleted fires, letting the handler start another async call.
       asyncMethodName = "";
       if (StopCompleted != null) {
         FtpserverAsyncCompletedEventArgs args = new FtpserverAsyncCompletedEventArgs();
         if (ex != null) {
           args._ErrorCode = ex.GetErrorCode();
           args._Description = ex.GetDescription();
         }
         StopCompleted(this, args);
       }
    }
   });
  }

  /// <summary>
  /// Handler signatures for the events above; every Fire method passes this component as sender.
  /// </summary>
  public delegate void OnAcceptHandler(object sender, FtpserverAcceptEventArgs e);
  public delegate void OnAfterChangeDirectoryHandler(object sender, FtpserverAfterChangeDirectoryEventArgs e);
  public delegate void OnAfterCreateDirectoryHandler(object sender, FtpserverAfterCreateDirectoryEventArgs e);
  public delegate void OnAfterRemoveDirectoryHandler(object sender, FtpserverAfterRemoveDirectoryEventArgs e);
  public delegate void OnAfterRemoveFileHandler(object sender, FtpserverAfterRemoveFileEventArgs e);
  public delegate void OnAfterRenameFileHandler(object sender, FtpserverAfterRenameFileEventArgs e);
  public delegate void OnAfterRequestAttributesHandler(object sender, FtpserverAfterRequestAttributesEventArgs e);
  public delegate void OnAuthAttemptHandler(object sender, FtpserverAuthAttemptEventArgs e);
  public delegate void OnBeforeChangeDirectoryHandler(object sender, FtpserverBeforeChangeDirectoryEventArgs e);
  public delegate void OnBeforeCreateDirectoryHandler(object sender, FtpserverBeforeCreateDirectoryEventArgs e);
  public delegate void OnBeforeDownloadFileHandler(object sender, FtpserverBeforeDownloadFileEventArgs e);
  public delegate void OnBeforeFindHandler(object sender, FtpserverBeforeFindEventArgs e);
  public delegate void OnBeforeRemoveDirectoryHandler(object sender, FtpserverBeforeRemoveDirectoryEventArgs e);
  public delegate void OnBeforeRemoveFileHandler(object sender, FtpserverBeforeRemoveFileEventArgs e);
  public delegate void OnBeforeRenameFileHandler(object sender, FtpserverBeforeRenameFileEventArgs e);
  public delegate void OnBeforeRequestAttributesHandler(object sender, FtpserverBeforeRequestAttributesEventArgs e);
  public delegate void OnBeforeSendReplyHandler(object sender, FtpserverBeforeSendReplyEventArgs e);
  public delegate void OnBeforeUploadFileHandler(object sender, FtpserverBeforeUploadFileEventArgs e);
  public delegate void OnCertificateValidateHandler(object sender, FtpserverCertificateValidateEventArgs e);
  public delegate void OnChangeDirectoryHandler(object sender, FtpserverChangeDirectoryEventArgs e);
  public delegate void OnCommandProcessedHandler(object sender, FtpserverCommandProcessedEventArgs e);
  public delegate void OnCommandReceivedHandler(object sender, FtpserverCommandReceivedEventArgs e);
  public delegate void OnConnectHandler(object sender, FtpserverConnectEventArgs e);
  public delegate void OnCreateDirectoryHandler(object sender, FtpserverCreateDirectoryEventArgs e);
  public delegate void OnDisconnectHandler(object sender, FtpserverDisconnectEventArgs e);
  public delegate void OnDownloadFileHandler(object sender, FtpserverDownloadFileEventArgs e);
  public delegate void OnErrorHandler(object sender, FtpserverErrorEventArgs e);
  public delegate void OnExternalSignHandler(object sender, FtpserverExternalSignEventArgs e);
  public delegate void OnFindCloseHandler(object sender, FtpserverFindCloseEventArgs e);
  public delegate void OnFindInitHandler(object sender, FtpserverFindInitEventArgs e);
  public delegate void OnFindNextHandler(object sender, FtpserverFindNextEventArgs e);
  public delegate void OnNotificationHandler(object sender, FtpserverNotificationEventArgs e);
  public delegate void OnReadFileHandler(object sender, FtpserverReadFileEventArgs e);
  public delegate void OnRemoveDirectoryHandler(object sender, FtpserverRemoveDirectoryEventArgs e);
  public delegate void OnRemoveFileHandler(object sender, FtpserverRemoveFileEventArgs e);
  public delegate void OnRenameFileHandler(object sender, FtpserverRenameFileEventArgs e);
  public delegate void OnRequestAttributesHandler(object sender, FtpserverRequestAttributesEventArgs e);
  /// <summary>
  /// Both async completion events use the same args type, filled with an error code and description
  /// only on failure.
  /// </summary>
  public delegate void OnStartCompletedHandler(object sender, FtpserverAsyncCompletedEventArgs e);
  public delegate void OnStopCompletedHandler(object sender, FtpserverAsyncCompletedEventArgs e);
  public delegate void OnSupercoreInterceptHandler(object sender, FtpserverSupercoreInterceptEventArgs e);
  public delegate void OnTransferCompletedHandler(object sender, FtpserverTransferCompletedEventArgs e);
  public delegate void OnUploadFileHandler(object sender, FtpserverUploadFileEventArgs e);
  public delegate void OnWriteFileHandler(object sender, FtpserverWriteFileEventArgs e);
}
}
