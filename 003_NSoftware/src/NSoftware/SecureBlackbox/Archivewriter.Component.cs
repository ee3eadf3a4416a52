/*
 * Wraps an ArchivewriterCore object in a component that exposes events, properties and methods for
 * creating, opening, editing and saving archives. Each public method first runs the license check
 * once per instance, then delegates to the core and rethrows CoreException as a wrapper exception.
 * The core calls back through the Fire methods, which copy arguments into event-args objects, run
 * the handler, route handler exceptions to OnError and ReportHandlerError, and copy changed values
 * back through one-element arrays. The async save methods run the synchronous core call on a task
 * and report completion through their own events. A new async save is refused while the name of an
 * earlier one is still recorded in asyncMethodName.
 */
using System;
using System.ComponentModel;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// The core receives this instance as its event sink, which is how the Fire methods below get
  /// called. Dispose releases the core.
  /// </summary>
  public class Archivewriter : IDisposable, IArchivewriterEvents, ICoreEventSink {

    /// <summary>
    /// Handlers get the operation id, an id string and the underlying object exactly as the core
    /// passes them to FireSupercoreIntercept.
    /// </summary>
    public delegate void OnSupercoreInterceptHandler(object sender, ArchivewriterSupercoreInterceptEventArgs e);
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;

    public delegate void OnAfterCompressFileHandler(object sender, ArchivewriterAfterCompressFileEventArgs e);
    [Description("Marks the completion of compression of a file.")]
    public event OnAfterCompressFileHandler OnAfterCompressFile;

    public delegate void OnBeforeCompressFileHandler(object sender, ArchivewriterBeforeCompressFileEventArgs e);
    [Description("Marks the start of compression of a file.")]
    public event OnBeforeCompressFileHandler OnBeforeCompressFile;

    /// <summary>
    /// The handler can set Cancel, and FireDecryptionPasswordNeeded copies that value back to the
    /// core.
    /// </summary>
    public delegate void OnDecryptionPasswordNeededHandler(object sender, ArchivewriterDecryptionPasswordNeededEventArgs e);
    [Description("Fires when the component needs a password to decrypt the archive.")]
    public event OnDecryptionPasswordNeededHandler OnDecryptionPasswordNeeded;

    public delegate void OnErrorHandler(object sender, ArchivewriterErrorEventArgs e);
    [Description("Reports information about errors during archive assembling.")]
    public event OnErrorHandler OnError;

    public delegate void OnNotificationHandler(object sender, ArchivewriterNotificationEventArgs e);
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    /// <summary>
    /// The handler may change DataSource, LocalPath and Action, and FirePrepareFile writes those
    /// back to the core before compression of that file starts.
    /// </summary>
    public delegate void OnPrepareFileHandler(object sender, ArchivewriterPrepareFileEventArgs e);
    [Description("Fires for every file to be compressed before the compression starts.")]
    public event OnPrepareFileHandler OnPrepareFile;

    /// <summary>
    /// The handler can set Cancel, and FireProgress hands that value back to the core.
    /// </summary>
    public delegate void OnProgressHandler(object sender, ArchivewriterProgressEventArgs e);
    [Description("Reports the progress of data compression.")]
    public event OnProgressHandler OnProgress;

    public delegate void OnRecipientFoundHandler(object sender, ArchivewriterRecipientFoundEventArgs e);
    [Description("Signifies that the archive was found to be encrypted with a digital certificate.")]
    public event OnRecipientFoundHandler OnRecipientFound;

    /// <summary>
    /// SaveCompleted, SaveBytesCompleted and SaveStreamCompleted are raised on the worker task.
    /// ErrorCode and Description are filled only when the core threw a CoreException.
    /// </summary>
    public delegate void OnSaveCompletedHandler(object sender, ArchivewriterAsyncCompletedEventArgs e);
    public event OnSaveCompletedHandler SaveCompleted;

    public delegate void OnSaveBytesCompletedHandler(object sender, ArchivewriterAsyncCompletedEventArgs e);
    public event OnSaveBytesCompletedHandler SaveBytesCompleted;

    public delegate void OnSaveStreamCompletedHandler(object sender, ArchivewriterAsyncCompletedEventArgs e);
    public event OnSaveStreamCompletedHandler SaveStreamCompleted;

    /* Component definition ------------------------------------ */

    private ArchivewriterCore obj;
    /// <summary>
    /// Lock object given to the core at construction. SyncRoot reads and writes go to the core, so
    /// the object a caller sees there can differ from this one.
    /// </summary>
    private object syncObj;

    private static object GetHttpContextBase(){
      return null;
    }

    /// <summary>
    /// Returns httpCtx when it is set, otherwise the base lookup. Any exception from either gives
    /// null.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch { return null; }
    }

    /// <summary>
    /// With no key, rtk stays null and rtk_pass stays false unless the environment skips checks, so
    /// validation is deferred to the first method call.
    /// </summary>
    public Archivewriter() : this((System.ComponentModel.IContainer)null, (string)null) { }

    public Archivewriter(string rtk) : this((System.ComponentModel.IContainer)null, rtk) { }

    public Archivewriter(System.ComponentModel.IContainer container) : this(container, (string)null) { }

    /// <summary>
    /// Runtime license key given to the constructor, set through RuntimeLicense, or looked up by
    /// its getter. Null means no key is known yet.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Becomes true once a license check has passed or been skipped. Every public method checks it,
    /// so validation runs at most once per instance on the success path.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// Empty when no async save is pending. Otherwise it holds the running method's name for the
    /// error message.
    /// </summary>
    private string asyncMethodName = "";

    /// <summary>
    /// The container, when given, receives this instance before anything else is set up.
    /// </summary>
    public Archivewriter(System.ComponentModel.IContainer container, string rtk) {
      if (container != null)
        container.Add(this as System.ComponentModel.IComponent);

      // The key store is initialized before the core exists and before any key is stored into it
      // further down.
      RuntimeKeyStore.Initialize();

      // Creates the core with this instance as event sink and the shared lock, then sets the
      // defaults: compression level 6 (matching CompressionLevel's DefaultValue), empty passwords
      // and algorithm, and encryption type 0.
      try {
        syncObj = new object();
        obj = new ArchivewriterCore(this, syncObj);
        obj.SetCompressionLevel(6);
        obj.SetDecryptionPassword("");
        obj.SetEncryptionAlgorithm("");
        obj.SetEncryptionPassword("");
        obj.SetEncryptionType(0);
      }
      catch (CoreException ) { }

      // When the environment skips checks, no key is stored and later method calls never validate.
      if (LicenseEnvironment.IsCheckSkipped()) {
        rtk_pass = true;
        return;
      } else if (rtk != null) {
        this.rtk = rtk;
        LicenseValidator.Check(821, typeof(Archivewriter), rtk);
        rtk_pass = true;
        RuntimeKeyStore.SetKey((string)rtk);
        return;
      }
    }
 
    private global::System.ComponentModel.License lob;

    private static readonly Object licenseManagerLock = new Object();

    private static object httpCtx = null;

    /// <summary>
    /// Releases the license object first, if one was set, and then the core.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      obj?.Dispose();
    }
    [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("ArchiveWriter")]
    [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
    [System.ComponentModel.DefaultValue("")]
    public string RuntimeLicense {
      // A cached non-empty key wins. Otherwise a lookup runs, any exception from it is ignored,
      // and a non-empty result is both cached and stored globally. For example, with rtk null and
      // the lookup throwing, rtk stays null and the getter returns "".
      get {

        if (rtk != null && rtk.Length > 0)
          return rtk;

        try {
          // If we don't already have a runtime key, we need to find it.
          int dl2_ = 0;
          // dl2_ is passed by reference only to satisfy the call. Its value is not read
          // afterwards.
          rtk = LicenseValidator.GetRuntimeKey(821, typeof(Archivewriter), ref dl2_);
        }
        catch (Exception) { }

        if (!string.IsNullOrEmpty(rtk))
          RuntimeKeyStore.SetKey((string)rtk);

        if (rtk != null)
          return rtk;

        return "";
      }
      // "-" clears the cached key and empties the global store. Null or empty values are ignored.
      // Any other value replaces the key. rtk_pass is left as is, so a check that already passed
      // is not rerun.
      set {
        if (value == "-") {
          rtk = null;
          RuntimeKeyStore.SetKey("");
        } else if (value != null && value.Length > 0) {
          rtk = value;
          RuntimeKeyStore.SetKey((string)rtk);
        }
      }
    }


    /// <summary>
    /// Only the disposing path does cleanup, because everything released here is managed.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (disposing)
        MyDispose();
    }

    /// <summary>
    /// The standard pattern: dispose managed state, then tell the GC no finalization is needed.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /* Events handlers called by component ------------------------------- */

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      // With no subscriber, nothing is built and the core gets no callback result.
      if (OnSupercoreIntercept != null) {
        ArchivewriterSupercoreInterceptEventArgs e = new ArchivewriterSupercoreInterceptEventArgs();
        // Each event-args object takes the core's current charset so its string members decode
        // consistently.
        e.Charset = obj.GetCharset();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;
        // A handler exception is wrapped as a CoreException with code -1 and a message naming the
        // event. OnError is raised with that code and description first, then the core is told
        // through ReportHandlerError. The same steps are repeated in the other Fire methods except
        // FireError.
        try {
          OnSupercoreIntercept(this, e);
        }
        catch (Exception ex) {
          CoreException sbbEx = new CoreException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          if (OnError != null) {
             ArchivewriterErrorEventArgs errorEvent = new ArchivewriterErrorEventArgs();
            errorEvent._ErrorCode = sbbEx.GetErrorCode();
            errorEvent._Description = sbbEx.GetDescription();
            OnError(this, errorEvent);
          }
          obj.ReportHandlerError(sbbEx);
        }
      }
    }

    /// <summary>
    /// Passes path, size and data source to the handler. Nothing flows back to the core.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAfterCompressFile(string path, long fileSize, int dataSource) {
      if (OnAfterCompressFile != null) {
        ArchivewriterAfterCompressFileEventArgs e = new ArchivewriterAfterCompressFileEventArgs();
        e.Charset = obj.GetCharset();
        e._Path = path;
        e._FileSize = fileSize;
        e._DataSource = dataSource;
        try {
          OnAfterCompressFile(this, e);
        }
        catch (Exception ex) {
          CoreException sbbEx = new CoreException(ex, -1, "An unhandled error occurred in the AfterCompressFile event handler: " + ex.Message);
          if (OnError != null) {
             ArchivewriterErrorEventArgs errorEvent = new ArchivewriterErrorEventArgs();
            errorEvent._ErrorCode = sbbEx.GetErrorCode();
            errorEvent._Description = sbbEx.GetDescription();
            OnError(this, errorEvent);
          }
          obj.ReportHandlerError(sbbEx);
        }
      }
    }

    /// <summary>
    /// Same as FireAfterCompressFile but raised before the file's compression begins.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeCompressFile(string path, long fileSize, int dataSource) {
      if (OnBeforeCompressFile != null) {
        ArchivewriterBeforeCompressFileEventArgs e = new ArchivewriterBeforeCompressFileEventArgs();
        e.Charset = obj.GetCharset();
        e._Path = path;
        e._FileSize = fileSize;
        e._DataSource = dataSource;
        try {
          OnBeforeCompressFile(this, e);
        }
        catch (Exception ex) {
          CoreException sbbEx = new CoreException(ex, -1, "An unhandled error occurred in the BeforeCompressFile event handler: " + ex.Message);
          if (OnError != null) {
             ArchivewriterErrorEventArgs errorEvent = new ArchivewriterErrorEventArgs();
            errorEvent._ErrorCode = sbbEx.GetErrorCode();
            errorEvent._Description = sbbEx.GetDescription();
            OnError(this, errorEvent);
          }
          obj.ReportHandlerError(sbbEx);
        }
      }
    }

    /// <summary>
    /// cancel is a one-element array used as an in/out parameter. Its current value seeds
    /// e._Cancel.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDecryptionPasswordNeeded(string passwordTarget, bool[] cancel) {
      if (OnDecryptionPasswordNeeded != null) {
        ArchivewriterDecryptionPasswordNeededEventArgs e = new ArchivewriterDecryptionPasswordNeededEventArgs();
        e.Charset = obj.GetCharset();
        e._PasswordTarget = passwordTarget;
        e._Cancel = cancel[0];
        try {
          OnDecryptionPasswordNeeded(this, e);
        }
        catch (Exception ex) {
          CoreException sbbEx = new CoreException(ex, -1, "An unhandled error occurred in the DecryptionPasswordNeeded event handler: " + ex.Message);
          if (OnError != null) {
             ArchivewriterErrorEventArgs errorEvent = new ArchivewriterErrorEventArgs();
            errorEvent._ErrorCode = sbbEx.GetErrorCode();
            errorEvent._Description = sbbEx.GetDescription();
            OnError(this, errorEvent);
          }
          obj.ReportHandlerError(sbbEx);
        }
        // Copied back even when the handler threw. For example, if cancel[0] is false and the
        // handler sets Cancel to true and then throws, cancel[0] ends up true.
        cancel[0] = e._Cancel;
      }
    }

    /// <summary>
    /// Errors thrown by the Error handler go only to ReportHandlerError, never back into OnError,
    /// so a failing Error handler is not invoked again for its own failure.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        ArchivewriterErrorEventArgs e = new ArchivewriterErrorEventArgs();
        e.Charset = obj.GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          OnError(this, e);
        }
        catch (Exception ex) {
          CoreException sbbEx = new CoreException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.ReportHandlerError(sbbEx);
        }
      }
    }

    /// <summary>
    /// Passes the event id and parameter through unchanged, with no values flowing back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (OnNotification != null) {
        ArchivewriterNotificationEventArgs e = new ArchivewriterNotificationEventArgs();
        e.Charset = obj.GetCharset();
        e._EventID = eventID;
        e._EventParam = eventParam;
        try {
          OnNotification(this, e);
        }
        catch (Exception ex) {
          CoreException sbbEx = new CoreException(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (OnError != null) {
             ArchivewriterErrorEventArgs errorEvent = new ArchivewriterErrorEventArgs();
            errorEvent._ErrorCode = sbbEx.GetErrorCode();
            errorEvent._Description = sbbEx.GetDescription();
            OnError(this, errorEvent);
          }
          obj.ReportHandlerError(sbbEx);
        }
      }
    }

    /// <summary>
    /// dataSource, localPath and action are one-element in/out arrays. Their first elements seed
    /// the args, and the handler's values replace them afterwards.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePrepareFile(string path, long fileSize, int[] dataSource, string[] localPath, int[] action) {
      if (OnPrepareFile != null) {
        ArchivewriterPrepareFileEventArgs e = new ArchivewriterPrepareFileEventArgs();
        e.Charset = obj.GetCharset();
        e._Path = path;
        e._FileSize = fileSize;
        e._DataSource = dataSource[0];
        e._LocalPath = localPath[0];
        e._Action = action[0];
        try {
          OnPrepareFile(this, e);
        }
        catch (Exception ex) {
          CoreException sbbEx = new CoreException(ex, -1, "An unhandled error occurred in the PrepareFile event handler: " + ex.Message);
          if (OnError != null) {
             ArchivewriterErrorEventArgs errorEvent = new ArchivewriterErrorEventArgs();
            errorEvent._ErrorCode = sbbEx.GetErrorCode();
            errorEvent._Description = sbbEx.GetDescription();
            OnError(this, errorEvent);
          }
          obj.ReportHandlerError(sbbEx);
        }
        // The write-back happens after the try/catch, so it runs whether or not the handler threw.
        // With no subscriber, the arrays keep the core's original values.
        dataSource[0] = e._DataSource;
        localPath[0] = e._LocalPath;
        action[0] = e._Action;
      }
    }

    /// <summary>
    /// processed and total describe the current item, and the overall pair the whole operation.
    /// cancel[0] is an in/out flag seeded from the core.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireProgress(long processed, long total, long overallProcessed, long overallTotal, bool[] cancel) {
      if (OnProgress != null) {
        ArchivewriterProgressEventArgs e = new ArchivewriterProgressEventArgs();
        e.Charset = obj.GetCharset();
        e._Processed = processed;
        e._Total = total;
        e._OverallProcessed = overallProcessed;
        e._OverallTotal = overallTotal;
        e._Cancel = cancel[0];
        try {
          OnProgress(this, e);
        }
        catch (Exception ex) {
          CoreException sbbEx = new CoreException(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
          if (OnError != null) {
             ArchivewriterErrorEventArgs errorEvent = new ArchivewriterErrorEventArgs();
            errorEvent._ErrorCode = sbbEx.GetErrorCode();
            errorEvent._Description = sbbEx.GetDescription();
            OnError(this, errorEvent);
          }
          obj.ReportHandlerError(sbbEx);
        }
        // As with the password event, the handler's Cancel value reaches the core even if the
        // handler threw.
        cancel[0] = e._Cancel;
      }
    }

    /// <summary>
    /// Passes the recipient's public key hash and whether a matching certificate was found. Nothing
    /// flows back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRecipientFound(byte[] publicKeyHash, bool certFound) {
      if (OnRecipientFound != null) {
        ArchivewriterRecipientFoundEventArgs e = new ArchivewriterRecipientFoundEventArgs();
        e.Charset = obj.GetCharset();
        e._PublicKeyHash = publicKeyHash;
        e._CertFound = certFound;
        try {
          OnRecipientFound(this, e);
        }
        catch (Exception ex) {
          CoreException sbbEx = new CoreException(ex, -1, "An unhandled error occurred in the RecipientFound event handler: " + ex.Message);
          if (OnError != null) {
             ArchivewriterErrorEventArgs errorEvent = new ArchivewriterErrorEventArgs();
            errorEvent._ErrorCode = sbbEx.GetErrorCode();
            errorEvent._Description = sbbEx.GetDescription();
            OnError(this, errorEvent);
          }
          obj.ReportHandlerError(sbbEx);
        }
      }
    }

    /* Methods supporting properties of intrinsic types */

    /// <summary>
    /// A collection of decryption certificates.
    /// </summary>
    [System.ComponentModel.Category("ArchiveWriter")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Description("A collection of decryption certificates.")]
    [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    public CertificateList DecryptionCertificates {
      // Each read builds a new CertificateList around the core list, and a null core list gives
      // null. Failures surface as SecureBlackboxException, not the Archivewriter-specific type.
      get {
        try {
          CertificateListCore ret_ = obj.GetDecryptionCertificates();
          return ret_ != null ? new CertificateList(ret_, false, 0) : null;
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxException(ex_);
        }
      }
      // The wrapper's underlying core list is what gets stored. Null clears it.
      set {
        try {
          obj.SetDecryptionCertificates(value != null ? (CertificateListCore)value.GetUnderlyingObject() : null);
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxException(ex_);
        }
      }
    }

    /// <summary>
    /// The encryption certificate.
    /// </summary>
    [System.ComponentModel.Category("ArchiveWriter")]
    [System.ComponentModel.Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Description("The encryption certificate.")]
    public Certificate EncryptionCertificate {
      // A new Certificate wrapper is made on each read, so two reads give distinct wrapper objects
      // over the same core value.
      get {
        try {
          CertificateCore ret_ = obj.GetEncryptionCertificate();
          return ret_ != null ? (Certificate)new Certificate(ret_) : null;
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxArchivewriterException(ex_);
        }
      }
      // The unwrapped core certificate is handed to the core. Null clears it.
      set {
        try {
          obj.SetEncryptionCertificate(value != null ? value.Unwrap() : null);
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxArchivewriterException(ex_);
        }
      }
    }

    /// <summary>
    /// Designer serialization calls ShouldSerialize methods by naming convention, so the
    /// certificate is written only when one is set.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeEncryptionCertificate() {
      return EncryptionCertificate != null;
    }

    /// <summary>
    /// Lists the contents of the archive.
    /// </summary>
    [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("ArchiveWriter")]
    [System.ComponentModel.Description("Lists the contents of the archive.")]
    public ArchivedFileList Files {
      // Read-only view of the core's entry list, wrapped anew on each read. It is the list the
      // Add, Update and Remove methods act on.
      get {
        try {
          ArchivedFileListCore ret_ = obj.GetFiles();
          return ret_ != null ? new ArchivedFileList(ret_, false, 0) : null;
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxException(ex_);
        }
      }
    }

    /// <summary>
    /// The certificate to be used for signing.
    /// </summary>
    [System.ComponentModel.Category("ArchiveWriter")]
    [System.ComponentModel.Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Description("The certificate to be used for signing.")]
    public Certificate SigningCertificate {
      // Same wrapping rules as EncryptionCertificate.
      get {
        try {
          CertificateCore ret_ = obj.GetSigningCertificate();
          return ret_ != null ? (Certificate)new Certificate(ret_) : null;
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxArchivewriterException(ex_);
        }
      }
      set {
        try {
          obj.SetSigningCertificate(value != null ? value.Unwrap() : null);
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxArchivewriterException(ex_);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSigningCertificate() {
      return SigningCertificate != null;
    }

    /// <summary>
    /// The signing certificate chain.
    /// </summary>
    [System.ComponentModel.Category("ArchiveWriter")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [System.ComponentModel.Description("The signing certificate chain.")]
    public CertificateList SigningChain {
      // Same wrapping and exception rules as DecryptionCertificates.
      get {
        try {
          CertificateListCore ret_ = obj.GetSigningChain();
          return ret_ != null ? new CertificateList(ret_, false, 0) : null;
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxException(ex_);
        }
      }
      set {
        try {
          obj.SetSigningChain(value != null ? (CertificateListCore)value.GetUnderlyingObject() : null);
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxException(ex_);
        }
      }
    }

    /// <summary>
    /// The type of the archive.
    /// </summary>
    [System.ComponentModel.Category("ArchiveWriter")]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Description("The type of the archive.")]
    [System.ComponentModel.DefaultValue(ArchivewriterArchiveTypes.aftUnknown)]
    [System.ComponentModel.ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ArchivewriterArchiveTypes ArchiveType {
      get {
        try {
          // The core's int is cast straight to the enum, so a value outside the declared members
          // passes through unchanged.
          return (ArchivewriterArchiveTypes)obj.GetArchiveType();
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxArchivewriterException(ex_);
        }
      }
    }

    /// <summary>
    /// The compression level to apply to the archived data.
    /// </summary>
    [System.ComponentModel.Category("ArchiveWriter")]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Description("The compression level to apply to the archived data.")]
    [System.ComponentModel.DefaultValue(6)]
    public int CompressionLevel {
      // Starts at 6 because the constructor sets it, in line with DefaultValue(6). Any range
      // limits are left to the core.
      get {
        try {
          return (int)obj.GetCompressionLevel();
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxArchivewriterException(ex_);
        }
      }
      set {
        try {
          obj.SetCompressionLevel(value);
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxArchivewriterException(ex_);
        }
      }
    }

    /// <summary>
    /// The decryption password.
    /// </summary>
    [System.ComponentModel.Category("ArchiveWriter")]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Description("The decryption password.")]
    [System.ComponentModel.DefaultValue("")]
    public string DecryptionPassword {
      // Starts empty because the constructor sets it to "".
      get {
        try {
          return obj.GetDecryptionPassword();
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxArchivewriterException(ex_);
        }
      }
      set {
        try {
          obj.SetDecryptionPassword(value);
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxArchivewriterException(ex_);
        }
      }
    }

    /// <summary>
    /// Specifies the encryption algorithm to apply to the archive.
    /// </summary>
    [System.ComponentModel.Category("ArchiveWriter")]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Description("Specifies the encryption algorithm to apply to the archive.")]
    [System.ComponentModel.DefaultValue("")]
    public string EncryptionAlgorithm {
      // Starts empty because the constructor sets it to "".
      get {
        try {
          return obj.GetEncryptionAlgorithm();
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxArchivewriterException(ex_);
        }
      }
      set {
        try {
          obj.SetEncryptionAlgorithm(value);
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxArchivewriterException(ex_);
        }
      }
    }

    /// <summary>
    /// Specifies the archive encryption password.
    /// </summary>
    [System.ComponentModel.Category("ArchiveWriter")]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Description("Specifies the archive encryption password.")]
    [System.ComponentModel.DefaultValue("")]
    public string EncryptionPassword {
      // Starts empty because the constructor sets it to "".
      get {
        try {
          return obj.GetEncryptionPassword();
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxArchivewriterException(ex_);
        }
      }
      set {
        try {
          obj.SetEncryptionPassword(value);
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxArchivewriterException(ex_);
        }
      }
    }

    /// <summary>
    /// The type of encryption to apply to the archive.
    /// </summary>
    [System.ComponentModel.Category("ArchiveWriter")]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Description("The type of encryption to apply to the archive.")]
    [System.ComponentModel.DefaultValue(ArchivewriterEncryptionTypes.aetDefault)]
    public ArchivewriterEncryptionTypes EncryptionType {
      get {
        try {
          return (ArchivewriterEncryptionTypes)obj.GetEncryptionType();
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxArchivewriterException(ex_);
        }
      }
      // The enum is cast to int for the core. The constructor's initial setting is 0.
      set {
        try {
          obj.SetEncryptionType((int)value);
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxArchivewriterException(ex_);
        }
      }
    }

    /// <summary>
    /// The contents of the file being added to the archive.
    /// </summary>
    [System.ComponentModel.Category("ArchiveWriter")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Description("The contents of the file being added to the archive.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public byte[] FileData {
      // The core's array is returned as is, with no copy made in this getter.
      get {
        try {
          return (byte[]) obj.GetFileData();
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxArchivewriterException(ex_);
        }
      }
      // The setter stores a clone, so the caller changing its own array afterwards does not alter
      // what the core holds.
      set {
        try {
          obj.SetFileData(value != null ? (byte[])value.Clone() : null);
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxArchivewriterException(ex_);
        }
      }
    }

    /// <summary>
    /// The contents of the file being added to the archive, in a stream.
    /// </summary>
    [System.ComponentModel.Category("ArchiveWriter")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Description("The contents of the file being added to the archive, in a stream.")]
    [System.ComponentModel.DefaultValue(null)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public System.IO.Stream FileStream {
      get {
        try {
          return (System.IO.Stream)(obj.GetFileStream());
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxArchivewriterException(ex_);
        }
      }
      // Unlike FileData, the stream object itself is handed to the core.
      set {
        try {
          obj.SetFileStream(value);
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxArchivewriterException(ex_);
        }
      }
    }

    /// <summary>
    /// Indicates whether the archive object represents a new (rather than opened) archive.
    /// </summary>
    [System.ComponentModel.Category("ArchiveWriter")]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Description("Indicates whether the archive object represents a new (rather than opened) archive.")]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool NewArchive {
      get {
        try {
          return (bool)obj.GetNewArchive();
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxArchivewriterException(ex_);
        }
      }
    }

    /// <summary>
    /// Indicates whether component is currently in edit mode.
    /// </summary>
    [System.ComponentModel.Category("ArchiveWriter")]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Description("Indicates whether component is currently in edit mode.")]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Opened {
      get {
        try {
          return (bool)obj.GetOpened();
        }
        catch (CoreException ex_) {
          throw new SecureBlackboxArchivewriterException(ex_);
        }
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      // Goes straight to the core with no CoreException translation, unlike the other properties.
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }

    /* Methods exposed by component */

    /// <include file='RTKeys.xml' path='Runtimes/Runtime[@name="Archivewriter"]/AddEmptyDir2/*' />
    public int AddEmptyDir(string path) {
      // Runs the license check only if neither the constructor nor an earlier call has set
      // rtk_pass. Every public method below starts the same way.
      if (!rtk_pass) {
        LicenseValidator.Check(821, typeof(Archivewriter), rtk);
        rtk_pass = true;
      }
      try {
        // The core's int result is returned unchanged. A CoreException becomes
        // SecureBlackboxArchivewriterException.
        return obj.AddEmptyDir(path);
      }
      catch (CoreException ex_) {
        throw new SecureBlackboxArchivewriterException(ex_);
      }
    }

    /// <include file='RTKeys.xml' path='Runtimes/Runtime[@name="Archivewriter"]/AddFile2/*' />
    public int AddFile(string path, string localPath) {
      // Passes the archive path and the local path to the core and returns its int result.
      if (!rtk_pass) {
        LicenseValidator.Check(821, typeof(Archivewriter), rtk);
        rtk_pass = true;
      }
      try {
        return obj.AddFile(path, localPath);
      }
      catch (CoreException ex_) {
        throw new SecureBlackboxArchivewriterException(ex_);
      }
    }

    /// <include file='RTKeys.xml' path='Runtimes/Runtime[@name="Archivewriter"]/AddFiles3/*' />
    public void AddFiles(string folder, string localPath, bool recursive) {
      // Forwards the folder, local path and recursive flag to the core.
      if (!rtk_pass) {
        LicenseValidator.Check(821, typeof(Archivewriter), rtk);
        rtk_pass = true;
      }
      try {
        obj.AddFiles(folder, localPath, recursive);
      }
      catch (CoreException ex_) {
        throw new SecureBlackboxArchivewriterException(ex_);
      }
    }

    /// <include file='RTKeys.xml' path='Runtimes/Runtime[@name="Archivewriter"]/AddVirtual1/*' />
    public int AddVirtual(string path) {
      // Registers a path with the core and returns its int result.
      if (!rtk_pass) {
        LicenseValidator.Check(821, typeof(Archivewriter), rtk);
        rtk_pass = true;
      }
      try {
        return obj.AddVirtual(path);
      }
      catch (CoreException ex_) {
        throw new SecureBlackboxArchivewriterException(ex_);
      }
    }

    /// <include file='RTKeys.xml' path='Runtimes/Runtime[@name="Archivewriter"]/Close0/*' />
    public void Close() {
      // The same license-then-delegate pattern, with no result.
      if (!rtk_pass) {
        LicenseValidator.Check(821, typeof(Archivewriter), rtk);
        rtk_pass = true;
      }
      try {
        obj.Close();
      }
      catch (CoreException ex_) {
        throw new SecureBlackboxArchivewriterException(ex_);
      }
    }

    /// <include file='RTKeys.xml' path='Runtimes/Runtime[@name="Archivewriter"]/Config2/*' />
    public string Config(string configurationString) {
      // The license check runs even for the "NodeID" query, which is served below.
      if (!rtk_pass) {
        LicenseValidator.Check(821, typeof(Archivewriter), rtk);
        rtk_pass = true;
      }
      // An exact, case-sensitive match on "NodeID" is answered by NodeIdentity without touching
      // the core. Other strings, such as "nodeid", go to the core.
      if (configurationString == "NodeID")
        return NodeIdentity.Get();

      try {
        return obj.Config(configurationString);
      }
      catch (CoreException ex_) {
        throw new SecureBlackboxArchivewriterException(ex_);
      }
    }

    /// <include file='RTKeys.xml' path='Runtimes/Runtime[@name="Archivewriter"]/CreateNew1/*' />
    public void CreateNew(int archiveType) {
      // The archive type is passed as a raw int.
      if (!rtk_pass) {
        LicenseValidator.Check(821, typeof(Archivewriter), rtk);
        rtk_pass = true;
      }
      try {
        obj.CreateNew(archiveType);
      }
      catch (CoreException ex_) {
        throw new SecureBlackboxArchivewriterException(ex_);
      }
    }

    /// <include file='RTKeys.xml' path='Runtimes/Runtime[@name="Archivewriter"]/Open2/*' />
    public void Open(int archiveType, string archiveName) {
      // The archive type is passed as a raw int, along with the archive name.
      if (!rtk_pass) {
        LicenseValidator.Check(821, typeof(Archivewriter), rtk);
        rtk_pass = true;
      }
      try {
        obj.Open(archiveType, archiveName);
      }
      catch (CoreException ex_) {
        throw new SecureBlackboxArchivewriterException(ex_);
      }
    }

    /// <include file='RTKeys.xml' path='Runtimes/Runtime[@name="Archivewriter"]/OpenBytes2/*' />
    public void OpenBytes(int archiveType, byte[] archiveBytes) {
      // The byte array is passed to the core as given, without the clone FileData's setter makes.
      if (!rtk_pass) {
        LicenseValidator.Check(821, typeof(Archivewriter), rtk);
        rtk_pass = true;
      }
      try {
        obj.OpenBytes(archiveType, archiveBytes);
      }
      catch (CoreException ex_) {
        throw new SecureBlackboxArchivewriterException(ex_);
      }
    }

    /// <include file='RTKeys.xml' path='Runtimes/Runtime[@name="Archivewriter"]/OpenStream2/*' />
    public void OpenStream(int archiveType, System.IO.Stream archiveStream) {
      // The stream is passed to the core as given.
      if (!rtk_pass) {
        LicenseValidator.Check(821, typeof(Archivewriter), rtk);
        rtk_pass = true;
      }
      try {
        obj.OpenStream(archiveType, archiveStream);
      }
      catch (CoreException ex_) {
        throw new SecureBlackboxArchivewriterException(ex_);
      }
    }

    /// <include file='RTKeys.xml' path='Runtimes/Runtime[@name="Archivewriter"]/Remove1/*' />
    public void Remove(string path) {
      // Removes the entry at the given path through the core.
      if (!rtk_pass) {
        LicenseValidator.Check(821, typeof(Archivewriter), rtk);
        rtk_pass = true;
      }
      try {
        obj.Remove(path);
      }
      catch (CoreException ex_) {
        throw new SecureBlackboxArchivewriterException(ex_);
      }
    }

    /// <include file='RTKeys.xml' path='Runtimes/Runtime[@name="Archivewriter"]/Save1/*' />
    public void Save(string archiveName) {
      // Synchronous save. SaveAsync runs this same core call on a task.
      if (!rtk_pass) {
        LicenseValidator.Check(821, typeof(Archivewriter), rtk);
        rtk_pass = true;
      }
      try {
        obj.Save(archiveName);
      }
      catch (CoreException ex_) {
        throw new SecureBlackboxArchivewriterException(ex_);
      }
    }

    /// <summary>
    /// The license check and the busy check run synchronously, so their exceptions reach the caller
    /// directly rather than through the task.
    /// </summary>
    public System.Threading.Tasks.Task SaveAsync(string archiveName) {
      if (!rtk_pass) {
        LicenseValidator.Check(821, typeof(Archivewriter), rtk);
        rtk_pass = true;
      }
      // A non-empty asyncMethodName means an earlier SaveAsync, SaveBytesAsync or SaveStreamAsync
      // has not reached its finally block yet.
      if (!string.IsNullOrEmpty(asyncMethodName))
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

      // The name is recorded before the task starts, so a second call made right after this one is
      // refused.
      asyncMethodName = "SaveAsync";
      // StartNew runs the lambda on the default scheduler, so the core save and the completion
      // event happen off the calling thread.
      return System.Threading.Tasks.Task.Factory.StartNew(() =>{
        CoreException ex_ = null;
        try {
          obj.Save(archiveName); 
        } catch (CoreException ex2_) {
          // Only CoreException is caught here. The task then completes normally, and the error is
          // reported only through SaveCompleted's ErrorCode and Description.
          ex_ = ex2_;
        } finally {
          // The name is cleared before the completion event, so a SaveCompleted handler can start
          // another async save. The finally block also runs for exceptions other than
          // CoreException, which then fault the task after the event fires with no error code set.
          asyncMethodName = "";
          if (SaveCompleted != null) {
            ArchivewriterAsyncCompletedEventArgs e_ = new ArchivewriterAsyncCompletedEventArgs();
            if (ex_ != null) {
              e_._ErrorCode = ex_.GetErrorCode();
              e_._Description = ex_.GetDescription();
            }
            SaveCompleted(this, e_);
          }
        }
      });
    }
    /// <include file='RTKeys.xml' path='Runtimes/Runtime[@name="Archivewriter"]/SaveBytes0/*' />
    public byte[] SaveBytes() {
      // Returns the core's serialized archive cast to a byte array.
      if (!rtk_pass) {
        LicenseValidator.Check(821, typeof(Archivewriter), rtk);
        rtk_pass = true;
      }
      try {
        return (byte[]) obj.SaveBytes();
      }
      catch (CoreException ex_) {
        throw new SecureBlackboxArchivewriterException(ex_);
      }
    }

    /// <summary>
    /// Same busy-guard and completion rules as SaveAsync.
    /// </summary>
    public System.Threading.Tasks.Task<byte[]> SaveBytesAsync() {
      if (!rtk_pass) {
        LicenseValidator.Check(821, typeof(Archivewriter), rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName))
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

      asyncMethodName = "SaveBytesAsync";
      return System.Threading.Tasks.Task.Factory.StartNew<byte[]>(() =>{
        CoreException ex_ = null;
        // Stays null when the core threw a CoreException, so the task then yields null and the
        // error is in SaveBytesCompleted's args.
        byte[] retVal_ = null;
        try {
          retVal_ = (byte[]) obj.SaveBytes();
        } catch (CoreException ex2_) {
          ex_ = ex2_;
        } finally {
          asyncMethodName = "";
          if (SaveBytesCompleted != null) {
            ArchivewriterAsyncCompletedEventArgs e_ = new ArchivewriterAsyncCompletedEventArgs();
            if (ex_ != null) {
              e_._ErrorCode = ex_.GetErrorCode();
              e_._Description = ex_.GetDescription();
            }
            SaveBytesCompleted(this, e_);
          }
        }
        // The value is returned after the finally block has cleared the busy name and raised the
        // completion event.
        return retVal_;
      });
    }
    /// <include file='RTKeys.xml' path='Runtimes/Runtime[@name="Archivewriter"]/SaveStream1/*' />
    public void SaveStream(System.IO.Stream archiveStream) {
      // Writes the archive into the caller's stream through the core.
      if (!rtk_pass) {
        LicenseValidator.Check(821, typeof(Archivewriter), rtk);
        rtk_pass = true;
      }
      try {
        obj.SaveStream(archiveStream);
      }
      catch (CoreException ex_) {
        throw new SecureBlackboxArchivewriterException(ex_);
      }
    }

    /// <summary>
    /// Same busy-guard and completion rules as SaveAsync, with SaveStreamCompleted as the event.
    /// </summary>
    public System.Threading.Tasks.Task SaveStreamAsync(System.IO.Stream archiveStream) {
      if (!rtk_pass) {
        LicenseValidator.Check(821, typeof(Archivewriter), rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(asyncMethodName))
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

      asyncMethodName = "SaveStreamAsync";
      return System.Threading.Tasks.Task.Factory.StartNew(() =>{
        CoreException ex_ = null;
        try {
          // The stream is used from the worker task, so the caller must not use it until
          // completion is signalled.
          obj.SaveStream(archiveStream); 
        } catch (CoreException ex2_) {
          ex_ = ex2_;
        } finally {
          asyncMethodName = "";
          if (SaveStreamCompleted != null) {
            ArchivewriterAsyncCompletedEventArgs e_ = new ArchivewriterAsyncCompletedEventArgs();
            if (ex_ != null) {
              e_._ErrorCode = ex_.GetErrorCode();
              e_._Description = ex_.GetDescription();
            }
            SaveStreamCompleted(this, e_);
          }
        }
      });
    }
    /// <include file='RTKeys.xml' path='Runtimes/Runtime[@name="Archivewriter"]/UpdateFile2/*' />
    public void UpdateFile(string path, string localPath) {
      // Passes the archive path and the local path to the core.
      if (!rtk_pass) {
        LicenseValidator.Check(821, typeof(Archivewriter), rtk);
        rtk_pass = true;
      }
      try {
        obj.UpdateFile(path, localPath);
      }
      catch (CoreException ex_) {
        throw new SecureBlackboxArchivewriterException(ex_);
      }
    }

    /// <include file='RTKeys.xml' path='Runtimes/Runtime[@name="Archivewriter"]/UpdateFiles5/*' />
    public void UpdateFiles(string folder, string localPath, bool addMissingFiles, bool removeMissingFiles, bool recursive) {
      // Forwards the folder, the local path and the three flags to the core in the same order.
      if (!rtk_pass) {
        LicenseValidator.Check(821, typeof(Archivewriter), rtk);
        rtk_pass = true;
      }
      try {
        obj.UpdateFiles(folder, localPath, addMissingFiles, removeMissingFiles, recursive);
      }
      catch (CoreException ex_) {
        throw new SecureBlackboxArchivewriterException(ex_);
      }
    }

    /// <include file='RTKeys.xml' path='Runtimes/Runtime[@name="Archivewriter"]/UpdateVirtual1/*' />
    public void UpdateVirtual(string path) {
      // Forwards the path to the core.
      if (!rtk_pass) {
        LicenseValidator.Check(821, typeof(Archivewriter), rtk);
        rtk_pass = true;
      }
      try {
        obj.UpdateVirtual(path);
      }
      catch (CoreException ex_) {
        throw new SecureBlackboxArchivewriterException(ex_);
      }
    }


  }
}
