/*
 * Exposes PGP key operations as a component that forwards each call to one sbx200ek instance held
 * in obj, which is created with this component and a private lock object. Every public method in
 * the Methods region first calls sbx200c.a unless rtk_pass is already set. Each synchronous call
 * turns an sbx200n into SecureBlackboxPgpkeymanagerException. The three Async methods run the same
 * work inside a task started with Task.Factory.StartNew, let only one such task run at a time
 * through asyncMethodName, and report failures through completion events instead of exceptions.
 * The Fire methods raise the public events and hand any exception a handler throws back to obj.
 */
using System;

namespace nsoftware.SecureBlackbox {
  /////////////////////////////////////////////////////////////////////////////
  public class Pgpkeymanager:IDisposable, sbx200ej, sbx200p {
    /// <summary>
    /// Every property and method reaches the key operations through this reference; Dispose calls
    /// its Dispose but leaves the reference in place.
    /// </summary>
    private sbx200ek obj;
    /// <summary>
    /// Passed to the sbx200ek constructor; this class never locks on it itself.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Cached RuntimeLicense value, filled by the constructor's rtk argument, by the RuntimeLicense
    /// setter or by the getter's lookup.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Once true, the sbx200c.a call at the top of each method is skipped. It becomes true in the
    /// constructor when sbx200r.d() returns true or an rtk is given, or after the first such call
    /// returns without throwing.
    /// </summary>
    private bool rtk_pass;

    #region Event declarations
    public delegate void OnSupercoreInterceptHandler(object sender, PgpkeymanagerSupercoreInterceptEventArgs e);
    [System.ComponentModel.Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
    public delegate void OnErrorHandler(object sender, PgpkeymanagerErrorEventArgs e);
    [System.ComponentModel.Description("Information about errors during PGP key management.")]
    public event OnErrorHandler OnError;
    public delegate void OnNotificationHandler(object sender, PgpkeymanagerNotificationEventArgs e);
    [System.ComponentModel.Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;
    public delegate void OnGenerateCompletedHandler(object sender, PgpkeymanagerAsyncCompletedEventArgs e);
    public event OnGenerateCompletedHandler GenerateCompleted;
    public delegate void OnGenerateLegacyCompletedHandler(object sender, PgpkeymanagerAsyncCompletedEventArgs e);
    public event OnGenerateLegacyCompletedHandler GenerateLegacyCompleted;
    public delegate void OnGeneratePairCompletedHandler(object sender, PgpkeymanagerAsyncCompletedEventArgs e);
    public event OnGeneratePairCompletedHandler GeneratePairCompleted;
    #endregion

    #region Constructors / Destructors
    private static readonly object licenseManagerLock = new object();
    private System.ComponentModel.License lob = null;
    private static object httpCtx = null;
    private static object GetHttpContextBase() { return null; }
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }

    public Pgpkeymanager()
      :this(null, null) {
    }

    public Pgpkeymanager(string rtk)
      :this(null, rtk) {
    }

    public Pgpkeymanager(System.ComponentModel.IContainer container)
      :this(container, null) {
    }

    /// <summary>
    /// Only a non-null container receives this component.
    /// </summary>
    public Pgpkeymanager(System.ComponentModel.IContainer container, string rtk) {
      if (container != null) container.Add(this as System.ComponentModel.IComponent);
      sbx200f.a();
      try {
        syncObj = new object();
        this.obj = new sbx200ek(this, syncObj);
      }
      catch (sbx200n) {
      }
      // When sbx200r.d() is true, no sbx200c.a call happens for this instance at all. Otherwise a
      // non-null rtk runs that call here, and any exception from it escapes the constructor; a
      // null rtk defers the call to the first method.
      if (sbx200r.d()) {
        rtk_pass = true;
      }
      else {
        if (rtk != null) {
          this.rtk = rtk;
          sbx200c.a(515, typeof(Pgpkeymanager), rtk);
          rtk_pass = true;
          sbx200f.a(rtk);
        }
      }
    }

    /// <summary>
    /// lob is set to null after disposal so a repeated call skips it, but obj is not, so each
    /// Dispose call reaches obj.Dispose again.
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

    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content), System.ComponentModel.DefaultValue(""), System.ComponentModel.Description("Runtime license key (derived automatically from the development license)."), System.ComponentModel.Category("PGPKeyManager"), System.ComponentModel.Browsable(false)]
    public string RuntimeLicense {
      // A cached non-empty value is returned first. Otherwise the getter asks sbx200c.a, ignores
      // any exception it throws, caches the answer, and returns an empty string rather than null
      // when nothing was found.
      get {
        if (rtk != null && rtk.Length > 0)
          return rtk;
        try {
          int fq = 0;
          rtk = sbx200c.a(515, typeof(Pgpkeymanager), ref fq);
        }
        catch (Exception) {
        }
        if (!string.IsNullOrEmpty(rtk))
          sbx200f.a(rtk);
        return (rtk != null) ? rtk : "";
      }
      set {
        // The literal "-" clears the cached value and calls sbx200f.a with an empty string. Null
        // or empty values are ignored, and no branch changes rtk_pass.
        if (value == "-") {
          rtk = null;
          sbx200f.a("");
          return;
        }
        if (value != null && value.Length > 0) {
          rtk = value;
          sbx200f.a(rtk);
          return;
        }
      }
    }

    protected virtual void Dispose(bool disposing) {
      if (disposing) MyDispose();
    }

    /// <summary>
    /// Releases all resources used by this object
    /// </summary>
    public void Dispose() {
      // SuppressFinalize keeps the runtime from finalizing this instance once MyDispose has run.
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion

    #region Interceptor support
    /// <summary>
    /// Event arguments are built only when a handler is subscribed. A handler exception is wrapped
    /// in an sbx200n with code -1 and a message naming the event, shown to any OnError subscribers,
    /// and then passed to obj through a cast to sbx200t.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      if (OnSupercoreIntercept != null) {
        PgpkeymanagerSupercoreInterceptEventArgs e = new PgpkeymanagerSupercoreInterceptEventArgs();
        // Charset comes from obj.ar() on each raise; the arguments built for OnError in the catch
        // below leave Charset unset.
        e.Charset = obj.ar();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;
        try {
          OnSupercoreIntercept(this, e);
        }
      catch(Exception exc) {
        sbx200n rex = new sbx200n(exc, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + exc.Message);
        if(OnError != null) {
          PgpkeymanagerErrorEventArgs re = new PgpkeymanagerErrorEventArgs();
          re._ErrorCode = rex.a(); re._Description = rex.b();
          OnError(this, re);
          }
          ((sbx200t)obj).a(rex);
        }
      }
    }
    #endregion 

    #region Event firing methods
    /// <summary>
    /// Unlike the other Fire methods, this one does not report a failing Error handler back through
    /// OnError, so the handler cannot trigger itself again; the wrapped exception only goes to obj.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        PgpkeymanagerErrorEventArgs e = new PgpkeymanagerErrorEventArgs();
        e.Charset = obj.ar();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          OnError(this, e);
        }
        catch (Exception exc) {
          sbx200n rex = new sbx200n(exc, -1, "An unhandled error occurred in the Error event handler: " + exc.Message);
          ((sbx200t)obj).a(rex);
        }
      }
    }
    
    /// <summary>
    /// Same handling as FireSupercoreIntercept: a handler exception goes first to OnError
    /// subscribers, then to obj.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (OnNotification != null) {
        PgpkeymanagerNotificationEventArgs e = new PgpkeymanagerNotificationEventArgs();
        e.Charset = obj.ar();
        e._EventID = eventID;
        e._EventParam = eventParam;
        try {
          OnNotification(this, e);
        }
        catch(Exception exc) {
          sbx200n rex = new sbx200n(exc, -1, "An unhandled error occurred in the Notification event handler: " + exc.Message);
          if(OnError != null) {
          PgpkeymanagerErrorEventArgs re = new PgpkeymanagerErrorEventArgs();
          re._ErrorCode = rex.a(); re._Description = rex.b();
          OnError(this, re);
          }
          ((sbx200t)obj).a(rex);
        }
      }
    }
    #endregion
    
    #region Properties
    /// <summary>
    /// Reads come from obj.ft() and writes go through a cast of obj to sbx200t, so this class
    /// stores no value of its own.
    /// </summary>
    [System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component."), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.Browsable(false)]
    public object SyncRoot { get { return this.obj.ft(); } set { ((sbx200t)this.obj).h(value); } }

    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.Category("PGPKeyManager"), System.ComponentModel.Browsable(false), System.ComponentModel.Description("The key to manipulate on.")]
    public PGPKey Key {
      // Each read wraps the current sbx200el in a new PGPKey, or returns null when obj has none.
      get {
        try {
          sbx200el arg = this.obj.f();
          return (arg != null) ? new PGPKey(arg) : null;
         } catch (sbx200n e) {
          throw new SecureBlackboxPgpkeymanagerException(e);
         }
      }
      set {
        try {
          // Null is passed to obj as null; any other value is handed over as the object returned
          // by Unwrap.
          this.obj.a((value != null) ? value.Unwrap() : null);
        } catch (sbx200n e) {
          throw new SecureBlackboxPgpkeymanagerException(e);
        }
      }
    }
    #endregion

    #region Methods
    
    
    /// <summary>
    /// Follows the designer ShouldSerialize convention: Key is serialized only when one is set, and
    /// the check itself allocates a PGPKey wrapper.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    private bool ShouldSerializeKey() {  return this.Key != null; }

    /// <summary>
    /// Every public method below opens with this block. sbx200c.a runs while rtk_pass is false; if
    /// it throws, the exception is not converted and rtk_pass stays false, so the next call tries
    /// again.
    /// </summary>
    public void AddSubkey(int bits, string algorithm, int expires) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.a(bits, algorithm, expires);
      }
      catch (sbx200n e) {
        // Only sbx200n is converted; any other exception from obj passes through unchanged.
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public void BindUser(string username) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.f(username);
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public void ChangePassphrase(string oldPassphrase, string newPassphrase) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.a(oldPassphrase, newPassphrase);
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public void ChangeProtection(string oldPassphrase, string newPassphrase, int protType, string encAlgorithm, string hashAlgorithm) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.a(oldPassphrase, newPassphrase, protType, encAlgorithm, hashAlgorithm);
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public bool CheckPassphrase(string passphrase) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        return this.obj.g(passphrase);
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public string Config(string configurationString) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      // The exact, case-sensitive key "NodeID" is answered by sbx200d.a() without reaching obj.
      // The call sits outside the try block, so its exceptions are not converted.
      if (configurationString == "NodeID")
        return sbx200d.a();
      try {
        return this.obj.ce(configurationString);
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public byte[] ExportKey() {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        return this.obj.m();
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public byte[] ExportPublicKey() {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        return this.obj.n();
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public void ExportPublicToFile(string filename) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.d(filename);
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public void ExportPublicToStream(System.IO.Stream stream) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.b(stream);
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public void ExportToFile(string filename) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.c(filename);
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public void ExportToStream(System.IO.Stream stream) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.a(stream);
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public void Generate() {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.k();
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    /// <summary>
    /// The three Async methods share this field. A non-empty value names the operation in progress
    /// and makes any of them throw InvalidOperationException, so GeneratePairAsync started during
    /// GenerateAsync fails with a message naming GenerateAsync. Synchronous methods do not check
    /// it.
    /// </summary>
    private string asyncMethodName = "";
    public System.Threading.Tasks.Task GenerateAsync() {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      // The check and the assignment both happen on the calling thread before the task starts, so
      // the second of two back-to-back calls from one thread throws at once.
      if (!string.IsNullOrEmpty(this.asyncMethodName))
        throw new System.InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
      this.asyncMethodName = "GenerateAsync";
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        sbx200n exception = null;
        // An sbx200n from obj is captured rather than rethrown, so the returned task completes
        // normally and the failure shows only in the completion event's ErrorCode and Description.
        try {
          this.obj.k();
        }
        catch (sbx200n ex) {
          exception = ex;
        }
        finally {
          // The field is cleared before the completion event fires, so a handler may start another
          // async operation. This also runs when some other exception faults the task, and then
          // the event reports ErrorCode 0 and a null Description.
          this.asyncMethodName = "";
          if (this.GenerateCompleted != null) {
            PgpkeymanagerAsyncCompletedEventArgs e = new PgpkeymanagerAsyncCompletedEventArgs ();
            if (exception != null) {
              e._ErrorCode = exception.a();
              e._Description = exception.b();
            }
            // The event is raised from inside the task, so handlers run on whatever thread
            // executes it.
            this.GenerateCompleted(this, e);
          }
        }
      });
    }
    
    public void GenerateLegacy(string username, int bits, string password, int expires) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.a(username, bits, password, expires);
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public System.Threading.Tasks.Task GenerateLegacyAsync(string username, int bits, string password, int expires) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(this.asyncMethodName))
        throw new System.InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
      this.asyncMethodName = "GenerateLegacyAsync";
      // Same flow as GenerateAsync; the lambda captures the arguments, so the task uses the values
      // given at call time.
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        sbx200n exception = null;
        try {
          this.obj.a(username, bits, password, expires);
        }
        catch (sbx200n ex) {
          exception = ex;
        }
        finally {
          this.asyncMethodName = "";
          if (this.GenerateLegacyCompleted != null) {
            PgpkeymanagerAsyncCompletedEventArgs e = new PgpkeymanagerAsyncCompletedEventArgs ();
            if (exception != null) {
              e._ErrorCode = exception.a();
              e._Description = exception.b();
            }
            this.GenerateLegacyCompleted(this, e);
          }
        }
      });
    }
    
    public void GeneratePair(string username, string keyAlgorithm, int keyBits, string subKeyAlgorithm, int subKeyBits, string password, int expires) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.a(username, keyAlgorithm, keyBits, subKeyAlgorithm, subKeyBits, password, expires);
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public System.Threading.Tasks.Task GeneratePairAsync(string username, string keyAlgorithm, int keyBits, string subKeyAlgorithm, int subKeyBits, string password, int expires) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      if (!string.IsNullOrEmpty(this.asyncMethodName))
        throw new System.InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
      this.asyncMethodName = "GeneratePairAsync";
      // Same flow as GenerateAsync, reporting through GeneratePairCompleted.
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        sbx200n exception = null;
        try {
          this.obj.a(username, keyAlgorithm, keyBits, subKeyAlgorithm, subKeyBits, password, expires);
        }
        catch (sbx200n ex) {
          exception = ex;
        }
        finally {
          this.asyncMethodName = "";
          if (this.GeneratePairCompleted != null) {
            PgpkeymanagerAsyncCompletedEventArgs e = new PgpkeymanagerAsyncCompletedEventArgs ();
            if (exception != null) {
              e._ErrorCode = exception.a();
              e._Description = exception.b();
            }
            this.GeneratePairCompleted(this, e);
          }
        }
      });
    }
    
    public void ImportFromFile(string filename) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.e(filename);
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public void ImportFromStream(System.IO.Stream stream) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.c(stream);
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public void ImportKey(byte[] data) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.a(data);
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }

    
    public void RemoveSubkey(int index) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.a(index);
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public void RemoveUser(int index) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.b(index);
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public void RevokeKey() {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.p();
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public void RevokeSubkey(int index) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.c(index);
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public void RevokeSubkeybyID(string keyId) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.h(keyId);
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public void RevokeUser(int index) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.d(index);
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public void RevokeUserByName(string username) {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        this.obj.i(username);
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    
    public int Validate() {
      if (!rtk_pass) {
        sbx200c.a(515, typeof(Pgpkeymanager), rtk);
        rtk_pass = true;
      }
      try {
        return this.obj.o();
      }
      catch (sbx200n e) {
        throw new SecureBlackboxPgpkeymanagerException(e);
      }
    }
    #endregion
  }
}
