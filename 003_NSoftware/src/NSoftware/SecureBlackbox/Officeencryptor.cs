/*
 * Wraps an engine object (sbx200dq) as a component that encrypts an Office document. The
 * constructor builds a lock object and the engine, hands the engine this instance, writes default
 * settings, and then settles licensing. The document properties forward to engine accessors and
 * rethrow engine sbx200n errors as SecureBlackboxOfficeencryptorException. Input is set through
 * InputFile, InputStream or InputBytes and output is read through OutputFile, OutputStream or
 * OutputBytes; Encrypt or EncryptAsync then runs the engine. The public Fire* methods raise the
 * events and route handler exceptions to OnError and to the engine.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
#region Events
/// <summary>
/// Event data filled by FireSupercoreIntercept with the operation id, id string and object passed
/// to it, plus the engine's charset.
/// </summary>
public class OfficeencryptorSupercoreInterceptEventArgs : EventArgs {
  internal string _charset;

  internal int _opId;

  public int OpId {
    get{return _opId;} 
  }

  internal string _id;

  public string Id {
    get{return _id;} 
  }

  internal object _obj;

  public object Obj {
    get{return _obj;} 
  }


  /// <summary>
  /// This is the only settable member of this class, so a handler can change it; the other values
  /// are fixed before the handler runs.
  /// </summary>
  public string Charset {
    get {
      return _charset;
    }
    set {
      _charset = value;
    }
  }

  public OfficeencryptorSupercoreInterceptEventArgs() {
  }
}
/// <summary>
///Information about errors during signing.
///</summary>
public class OfficeencryptorErrorEventArgs : EventArgs {
  /// <summary>
  /// A plain internal field here, unlike the property on the intercept args: FireError fills it,
  /// but handlers cannot read it.
  /// </summary>
  internal string Charset;
  /// <summary>
  ///The error code.
  ///</summary>
  internal int _ErrorCode;

  public int ErrorCode {
    get{return _ErrorCode;} 
  }

  /// <summary>
  ///A description of the error.
  ///</summary>
  internal string _Description;

  public string Description {
    get{return _Description;} 
  }

  public OfficeencryptorErrorEventArgs() {
  }
}
/// <summary>
///This event notifies the application about an underlying control flow event.
///</summary>
public class OfficeencryptorNotificationEventArgs : EventArgs {
  internal string Charset;
  /// <summary>
  ///This is the ID of the notification event, for your reference.
  ///</summary>
  internal string _EventID;

  public string EventID {
    get{return _EventID;} 
  }

  /// <summary>
  ///This is the parameter of the notification event, for your reference.
  ///</summary>
  internal string _EventParam;

  public string EventParam {
    get{return _EventParam;} 
  }

  public OfficeencryptorNotificationEventArgs() {
  }
}
/// <summary>
/// Passed to EncryptCompleted. ErrorCode and Description are assigned only when an sbx200n was
/// caught, so a successful run reports 0 and null.
/// </summary>
public class OfficeencryptorAsyncCompletedEventArgs : EventArgs {
  /// <summary>
  ///The error code.
  ///</summary>
  internal int _ErrorCode;

  public int ErrorCode {
    get{return _ErrorCode;} 
  }

  /// <summary>
  ///The description of the error.
  ///</summary>
  internal string _Description;

  public string Description {
    get{return _Description;} 
  }

  public OfficeencryptorAsyncCompletedEventArgs() {
  }
}

#endregion

/// <summary>
/// Component facade whose document state lives entirely in obj; only the licensing fields and
/// asyncMethodName are held here.
/// </summary>
public class Officeencryptor : IDisposable, sbx200dp, sbx200p {
  /// <summary>
  /// Created in the constructor. An sbx200n thrown while it is built or given its defaults is
  /// caught and ignored there, so every later member relies on that setup having finished.
  /// </summary>
  sbx200dq obj;
  /// <summary>
  /// The same lock object is passed to the engine. SyncRoot then reads and writes the engine's
  /// value rather than this field.
  /// </summary>
  private object syncObj;

  /// <summary>
  /// Goes straight to the engine with no try/catch, so unlike the document properties it does not
  /// translate sbx200n errors.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public object SyncRoot { get { return obj.ft(); } set { ((sbx200t) obj).h(value); } }

  #region Licensing
  /// <summary>
  /// Runtime license key: null until it is given to the constructor, set through RuntimeLicense, or
  /// found by the RuntimeLicense getter.
  /// </summary>
  private string rtk;
  /// <summary>
  /// Once true, Config, Encrypt and EncryptAsync skip the sbx200c.a(815, ...) check. It is set by
  /// the constructor or after the first successful check.
  /// </summary>
  private bool rtk_pass;
  private static readonly object licenseManagerLock = new object();
  /// <summary>
  /// Only disposed and cleared in MyDispose; nothing in this class assigns it.
  /// </summary>
  private System.ComponentModel.License lob;
  private static object httpCtx = null;
  private static object GetHttpContextBase() { return null; }
  /// <summary>
  /// With httpCtx null and GetHttpContextBase returning null, this returns null, and any exception
  /// also yields null.
  /// </summary>
  private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    } catch {
      return null;
    }
  }
  #endregion

  #region Constructors and Destructors
  /// <summary>
  /// Chains to the two-argument constructor with no container and a null key, so licensing falls to
  /// the design-time check or the later lazy check.
  /// </summary>
  public Officeencryptor() : this((System.ComponentModel.IContainer)null, null) {}

  public Officeencryptor(String rtk) : this((System.ComponentModel.IContainer)null, rtk) {}
  public Officeencryptor(System.ComponentModel.IContainer container) : this(container, null) {}

  /// <summary>
  /// The steps run in a fixed order: container registration, sbx200f.a(), engine creation and
  /// defaults, then licensing. The engine must exist before any property is read.
  /// </summary>
  public Officeencryptor(System.ComponentModel.IContainer container, String rtk) {
    if (container != null)
      container.Add(this as System.ComponentModel.IComponent);

    sbx200f.a();

    try {
      syncObj = new Object();
      // The engine receives this instance and the shared lock object.
      obj = new sbx200dq(this, syncObj);
      // The defaults go through the same engine setters the properties use: algorithm "Default",
      // type 0, and empty input file, output file and password. These match the DefaultValue
      // attributes below.
      obj.c("Default");
      obj.a(0);
      obj.ay("");
      obj.a("");
      obj.b("");
    }
    catch (sbx200n) {
      
    }
    // If the component is design-time licensed, allow usage even if an rtk doesn't exist.
    if (sbx200r.d()) {
      // With a design-time license the method returns here, so an rtk argument is neither stored
      // nor registered.
      this.rtk_pass = true;
      return;
    }
    // A null key without design-time licensing leaves rtk_pass false, and the check is deferred to
    // the first Config, Encrypt or EncryptAsync call.
    if (rtk != null) {
      this.rtk = rtk;
      sbx200c.a(815, typeof(Officeencryptor), rtk);
      this.rtk_pass = true;
      sbx200f.a(rtk);
    }
  }

  /// <summary>
  /// Non-empty while an EncryptAsync task is running; this is what lets EncryptAsync refuse
  /// overlapping calls.
  /// </summary>
  private String asyncMethodName = "";
  #endregion

  #region Properties

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("OfficeEncryptor")]
  [Browsable(false)] 
  [DefaultValue("")]
  [Description("Runtime license key (derived automatically from the development license).")]
  public string RuntimeLicense {
    // Returns a stored non-empty key directly. Otherwise it asks sbx200c.a for one, ignores any
    // exception, registers a non-empty result with sbx200f.a, and returns "" instead of null.
    get{
      if (rtk != null) {
        if (this.rtk.Length > 0)
          return this.rtk;
        }
    try {
      // The license key hasn't been set by the client. We need call the static method to look for the refkey.
      int rv = 0;
      this.rtk = sbx200c.a(815, typeof(Officeencryptor), ref rv);
    } catch (Exception) {
      
    }
    if (!string.IsNullOrEmpty(this.rtk)) {
      sbx200f.a(this.rtk);
    }
    if (this.rtk != null) return this.rtk;
    return "";}
    // "-" clears the key and registers "". A null or empty value is ignored, so setting "" after
    // "ABC" leaves "ABC" in place.
    set { if (value == "-"){this.rtk = null; sbx200f.a("");}else if (value != null){if (value.Length > 0){ this.rtk = value; sbx200f.a(this.rtk);}}}
  }

  #endregion Properties


  /// <summary>
  /// Only disposing == true does any work; no finalizer is declared in this class.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    if (disposing) MyDispose();
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// The license object is disposed and cleared first, then the engine. obj is not set to null, so
  /// a second Dispose calls obj.Dispose again.
  /// </summary>
  private  void MyDispose() {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
    if (this.obj != null)
        this.obj.Dispose();
  }

  #region Events


 /// <summary>Allows to work with underlying SBB component.</summary> 
  [Description("Allows to work with underlying SBB component.")]
  public event OnSupercoreInterceptHandler OnSupercoreIntercept;
  public delegate void OnSupercoreInterceptHandler(object sender, OfficeencryptorSupercoreInterceptEventArgs e);


 /// <summary>Information about errors during signing.</summary>
  [Description("Information about errors during signing.")]
  public event OnErrorHandler OnError;
  public delegate void OnErrorHandler(object sender, OfficeencryptorErrorEventArgs e);


 /// <summary>This event notifies the application about an underlying control flow event.</summary>
  [Description("This event notifies the application about an underlying control flow event.")]
  public event OnNotificationHandler OnNotification;
  public delegate void OnNotificationHandler(object sender, OfficeencryptorNotificationEventArgs e);


  /// <summary>
  /// Raised from the finally block inside the task that EncryptAsync starts, after asyncMethodName
  /// is cleared.
  /// </summary>
  public event OnEncryptCompletedHandler EncryptCompleted;
  public delegate void OnEncryptCompletedHandler(object sender, OfficeencryptorAsyncCompletedEventArgs e);

  #endregion
  #region Event Firers
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
    // With no subscribers it returns at once, without reading the engine's charset.
    if (OnSupercoreIntercept != null) {
      OfficeencryptorSupercoreInterceptEventArgs e = new OfficeencryptorSupercoreInterceptEventArgs();
      e.Charset = this.obj.ar();
      e._opId = opId; e._id = id; e._obj = sbbObj;
      try {
        this.OnSupercoreIntercept(this, e);
      }
      catch (Exception __ex) {
        // The handler's exception is wrapped with code -1 and a prefixed message, reported through
        // OnError if anyone subscribes, and then passed to the engine. If the OnError handler
        // itself throws, that exception propagates and obj.a(ex) is not reached.
        sbx200n ex = new sbx200n(__ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + __ex.Message);
        if (this.OnError != null) {
          OfficeencryptorErrorEventArgs f = new OfficeencryptorErrorEventArgs();
          f._ErrorCode = ex.a();
          f._Description = ex.b();
          this.OnError(this, f);
        }
        this.obj.a(ex);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      OfficeencryptorErrorEventArgs e = new OfficeencryptorErrorEventArgs();
      e.Charset = this.obj.ar();
      e._ErrorCode = errorCode; e._Description = description;
      try {
        this.OnError(this, e);
      }
      catch (Exception __ex) {
        // A failing OnError handler is handed only to the engine and is not reported through
        // OnError again, so it cannot trigger itself.
        sbx200n ex = new sbx200n(__ex, -1, "An unhandled error occurred in the Error event handler: " + __ex.Message);
        this.obj.a(ex);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireNotification(string eventID, string eventParam) {
    if (OnNotification != null) {
      OfficeencryptorNotificationEventArgs e = new OfficeencryptorNotificationEventArgs();
      e.Charset = this.obj.ar();
      e._EventID = eventID; e._EventParam = eventParam;
      try {
        this.OnNotification(this, e);
      }
      catch (Exception __ex) {
        // Uses the same path as SupercoreIntercept: wrap with code -1, report through OnError if
        // subscribed, then pass to the engine.
        sbx200n ex = new sbx200n(__ex, -1, "An unhandled error occurred in the Notification event handler: " + __ex.Message);
        if (this.OnError != null) {
          OfficeencryptorErrorEventArgs f = new OfficeencryptorErrorEventArgs();
          f._ErrorCode = ex.a();
          f._Description = ex.b();
          this.OnError(this, f);
        }
        this.obj.a(ex);
      }
    }
  }

  #endregion

  #region Property Details

  #region documentFormat

  [Browsable(false)] 
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("OfficeEncryptor")]
  [Description("Defines the format of the Office document.")]
  [DefaultValue(OfficeencryptorDocumentFormats.odfUnknown)]
  public OfficeencryptorDocumentFormats DocumentFormat {
    get {
      try {
        return (OfficeencryptorDocumentFormats)obj.d4();
      } catch(sbx200n __ex) {
        throw new SecureBlackboxOfficeencryptorException(__ex);
      }
    }
  }
  #endregion

  #region EncryptionAlgorithm

  [Browsable(true)] 
  [DefaultValue("Default")]
  [Category("OfficeEncryptor")]
  [Description("The encryption algorithm used to encrypt the document.")]
  public string EncryptionAlgorithm {
    get {
      try {
        return obj.k();
      } catch(sbx200n __ex) {
        throw new SecureBlackboxOfficeencryptorException(__ex);
      }
    }
    set {
      try {
        obj.c(value);
      } catch(sbx200n __ex) {
        throw new SecureBlackboxOfficeencryptorException(__ex);
      }
    }
  }
  #endregion

  #region encryptionType

  [Browsable(true)] 
  [DefaultValue(OfficeencryptorEncryptionTypes.oetDefault)]
  [Category("OfficeEncryptor")]
  [Description("The encryption type used to encrypt the document.")]
  public OfficeencryptorEncryptionTypes EncryptionType {
    get {
      try {
        return (OfficeencryptorEncryptionTypes)obj.j();
      } catch(sbx200n __ex) {
        throw new SecureBlackboxOfficeencryptorException(__ex);
      }
    }
    set {
      try {
        obj.a((int) value);
      } catch(sbx200n __ex) {
        throw new SecureBlackboxOfficeencryptorException(__ex);
      }
    }
  }
  #endregion

  #region InputBytes

  [Browsable(false)] 
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("OfficeEncryptor")]
  [Description("Use this property to pass the input to component in the byte array form.")]
  public byte[] InputBytes {
    get {
      try {
        return obj.d2();
      } catch(sbx200n __ex) {
        throw new SecureBlackboxOfficeencryptorException(__ex);
      }
    }
    set {
      try {
        // The caller's array is cloned, so later changes to it do not reach the engine's input;
        // null is passed through as null.
        obj.c((value != null) ? (byte[]) value.Clone() : null);
      } catch(sbx200n __ex) {
        throw new SecureBlackboxOfficeencryptorException(__ex);
      }
    }
  }
  #endregion

  #region InputFile

  [Browsable(true)] 
  [DefaultValue("")]
  [Category("OfficeEncryptor")]
  [Description("The Office file to be encrypted.")]
  public string InputFile {
    get {
      try {
        return obj.d0();
      } catch(sbx200n __ex) {
        throw new SecureBlackboxOfficeencryptorException(__ex);
      }
    }
    set {
      try {
        obj.ay(value);
      } catch(sbx200n __ex) {
        throw new SecureBlackboxOfficeencryptorException(__ex);
      }
    }
  }
  #endregion

  #region InputStream

  [Browsable(false)] 
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("OfficeEncryptor")]
  [Description("Stream containing the Office document.")]
  [DefaultValue((object)null)]
  public System.IO.Stream InputStream {
    get {
      try {
        return obj.d1();
      } catch(sbx200n __ex) {
        throw new SecureBlackboxOfficeencryptorException(__ex);
      }
    }
    set {
      try {
        // The stream reference is handed over as is; this class neither opens nor closes it.
        obj.c(value);
      } catch(sbx200n __ex) {
        throw new SecureBlackboxOfficeencryptorException(__ex);
      }
    }
  }
  #endregion

  #region OutputBytes

  [Browsable(false)] 
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("OfficeEncryptor")]
  [Description("Use this property to read the output the component object has produced.")]
  public byte[] OutputBytes {
    get {
      try {
        return obj.g();
      } catch(sbx200n __ex) {
        throw new SecureBlackboxOfficeencryptorException(__ex);
      }
    }
  }
  #endregion

  #region OutputFile

  [Browsable(true)] 
  [DefaultValue("")]
  [Category("OfficeEncryptor")]
  [Description("Defines where to save the encrypted document.")]
  public string OutputFile {
    get {
      try {
        return obj.e();
      } catch(sbx200n __ex) {
        throw new SecureBlackboxOfficeencryptorException(__ex);
      }
    }
    set {
      try {
        obj.a(value);
      } catch(sbx200n __ex) {
        throw new SecureBlackboxOfficeencryptorException(__ex);
      }
    }
  }
  #endregion

  #region OutputStream

  [Browsable(false)] 
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("OfficeEncryptor")]
  [Description("The stream where the encrypted document would be saved.")]
  [DefaultValue((object)null)]
  public System.IO.Stream OutputStream {
    get {
      try {
        return obj.f();
      } catch(sbx200n __ex) {
        throw new SecureBlackboxOfficeencryptorException(__ex);
      }
    }
    set {
      try {
        // The stream reference is passed through unchanged, like InputStream.
        obj.a(value);
      } catch(sbx200n __ex) {
        throw new SecureBlackboxOfficeencryptorException(__ex);
      }
    }
  }
  #endregion

  #region Password

  [Browsable(true)] 
  [DefaultValue("")]
  [Category("OfficeEncryptor")]
  [Description("The password used for decryption.")]
  public string Password {
    get {
      try {
        return obj.h();
      } catch(sbx200n __ex) {
        throw new SecureBlackboxOfficeencryptorException(__ex);
      }
    }
    set {
      try {
        obj.b(value);
      } catch(sbx200n __ex) {
        throw new SecureBlackboxOfficeencryptorException(__ex);
      }
    }
  }
  #endregion

  #endregion

  #region Methods
  /// <summary>This method sets or retrieves a configuration setting.</summary> 
  public string Config(string configurationString) {
    // This lazy license check is repeated in each method. If sbx200c.a throws, rtk_pass stays
    // false and the check runs again on the next call. rtk may still be null here.
    if (!rtk_pass) {
      sbx200c.a(815, typeof(Officeencryptor), rtk);
      this.rtk_pass = true;
    }
    // "NodeID" is answered by sbx200d.a() without the engine and without exception translation;
    // every other string goes to the engine's ce().
    if (configurationString == "NodeID")
      return sbx200d.a();
    
    try {
      return this.obj.ce(configurationString);
    } catch(sbx200n __ex) {
      throw new SecureBlackboxOfficeencryptorException(__ex);
    }
  }


 /// <summary>This method encrypts the Office document.</summary> 
  public void Encrypt() {
    if (!rtk_pass) {
      sbx200c.a(815, typeof(Officeencryptor), rtk);
      this.rtk_pass = true;
    }
    try {
      // Runs synchronously on the caller's thread. There is no asyncMethodName guard here, so it
      // is not blocked by a pending EncryptAsync.
      this.obj.ad();
    } catch(sbx200n __ex) {
      throw new SecureBlackboxOfficeencryptorException(__ex);
    }
  }

 /// <summary>This method starts Encrypt asynchronously.</summary> 
  public System.Threading.Tasks.Task EncryptAsync() {
    // The license check runs on the calling thread, so a license failure throws before any task is
    // created.
    if (!rtk_pass) {
      sbx200c.a(815, typeof(Officeencryptor), rtk);
      this.rtk_pass = true;
    }
    // A second call before the first task's finally has run throws InvalidOperationException
    // naming "EncryptAsync".
    if (!string.IsNullOrEmpty(this.asyncMethodName)) {
      throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    // Set before the task is created, so a call made right after this method returns already sees
    // the pending operation.
    this.asyncMethodName = "EncryptAsync";
    return System.Threading.Tasks.Task.Factory.StartNew(() => {
      sbx200n ex = null;
      try {
        this.obj.ad();
        return;
      } catch(sbx200n __ex) {
        ex = __ex;
        return;
      } finally {
          // Cleared before EncryptCompleted fires, so a handler can start another EncryptAsync
          // without tripping the guard.
          this.asyncMethodName = "";
        if (EncryptCompleted != null) {
          OfficeencryptorAsyncCompletedEventArgs e = new OfficeencryptorAsyncCompletedEventArgs();
          if (ex != null) {
            e._ErrorCode = ex.a();
            e._Description = ex.b();
          }
          this.EncryptCompleted(this, e);
        }
      }
    } );
  }

  #endregion
}
}
