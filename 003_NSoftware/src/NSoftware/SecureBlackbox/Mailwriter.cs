/*
 * Wraps an internal mail-composing object (obj, of type sbx200cw) in a component whose properties,
 * methods and events all forward to it. Headers, attachments, encodings, signing and encryption
 * certificates are read from or written to that object, and SaveToBytes, SaveToFile and
 * SaveToStream return or write the assembled message. Each attach, save and Config method first
 * makes sure a per-instance license check has run once. It then calls the wrapped object and turns
 * its sbx200n exceptions into SecureBlackboxMailwriterException. Each Async variant runs the same
 * call on a task, permits only one pending async call per instance through asyncMethodName, and
 * reports the outcome through its matching Completed event. The Fire methods raise the public
 * events, turning handler exceptions into an OnError notification plus an exception handed to the
 * wrapped object.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Threading.Tasks;
using nsoftware.SecureBlackbox;
using sbw = nsoftware.SecureBlackbox;
using sb = nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Holds one wrapped sbx200cw for its whole lifetime; nothing here replaces obj after
  /// construction, so all state lives in that object and is shared by every property, method and
  /// event of this instance.
  /// </summary>
  public class Mailwriter : System.IDisposable, sbx200cv, sbx200p {
    
    /// <summary>
    /// Every Completed handler type uses MailwriterAsyncCompletedEventArgs, whose error code and
    /// description are filled in only when the async call failed with sbx200n.
    /// </summary>
    public delegate void OnAttachBytesCompletedHandler(object sender, MailwriterAsyncCompletedEventArgs e);
    public delegate void OnAttachFileCompletedHandler(object sender, MailwriterAsyncCompletedEventArgs e);
    public delegate void OnAttachImageCompletedHandler(object sender, MailwriterAsyncCompletedEventArgs e);
    public delegate void OnErrorHandler(object sender, MailwriterErrorEventArgs e);
    public delegate void OnExternalSignHandler(object sender, MailwriterExternalSignEventArgs e);
    public delegate void OnNotificationHandler(object sender, MailwriterNotificationEventArgs e);
    public delegate void OnSaveToBytesCompletedHandler(object sender, MailwriterAsyncCompletedEventArgs e);
    public delegate void OnSaveToFileCompletedHandler(object sender, MailwriterAsyncCompletedEventArgs e);
    public delegate void OnSaveToStreamCompletedHandler(object sender, MailwriterAsyncCompletedEventArgs e);
    public delegate void OnSupercoreInterceptHandler(object sender, MailwriterSupercoreInterceptEventArgs e);

    /// <summary>
    /// Returns null unconditionally, so GetHttpContext yields null whenever httpCtx is null.
    /// </summary>
    static object GetHttpContextBase() { return null; }

    private static readonly object licenseManagerLock = new object();

    private static object httpCtx = null;

    private static object GetHttpContext()
    {
      try
      {
        // httpCtx takes priority; GetHttpContextBase is consulted only when it is null.
        return httpCtx ?? GetHttpContextBase();
      }
      catch
      {
        // Any exception while resolving the context is turned into a null result instead of
        // propagating.
        return null;
      }
    }

    /// <summary>
    /// The wrapped object behind every member; code below casts it to sbx200cw for message
    /// operations and to sbx200t for SyncRoot and for reporting handler exceptions.
    /// </summary>
    private sbx200cw obj;
    /// <summary>
    /// Lock object created per instance and handed to the wrapped object's constructor, so both
    /// sides hold the same instance.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Runtime license key, set by the two-argument constructor or the RuntimeLicense setter, or
    /// fetched lazily by its getter, and passed to the deferred license call in each method.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Once true, methods skip the license call. It is set in the constructor when sbx200r.d() is
    /// true or a key is given, otherwise by the first attach, save or Config call.
    /// </summary>
    private bool rtk_pass;
    /// <summary>
    /// Released and nulled in MyDispose when non-null.
    /// </summary>
    private System.ComponentModel.License lob;

    #region Constructors
    /// <summary>
    /// The three public constructors forward to the two-argument one, passing null for whichever of
    /// container or key is missing.
    /// </summary>
    public Mailwriter() : this(null, null){}
    public Mailwriter(string rtk) : this(null, rtk){}
    public Mailwriter(IContainer container) : this(container, null) {}
    /// <summary>
    /// Name of the async method currently in flight, or empty when none is. It is set before a task
    /// starts and cleared in the task's finally block, so a second async call of any kind fails
    /// until the first one's work is done.
    /// </summary>
    private string asyncMethodName = "";
    public Mailwriter(IContainer container, string rtk) {
      // The component registers itself with the designer container only when one is supplied.
      if (container != null) container.Add(this as IComponent);

      sbx200f.a();

      try
      {
            // The same lock object is kept in syncObj and given to the wrapped object, so this
            // wrapper and obj share it.
            syncObj = new object();
        obj = new sbx200cw(this, syncObj);

              // These six calls are the ones the property setters make: a(int) as AttachEncoding,
              // d as Charset, b(int) as HeaderEncoding, e as Mailer, f as Profile and c(int) as
              // TextEncoding. So "utf-8" and the empty strings here match the DefaultValue
              // attributes of Charset, Mailer and Profile, and the three encodings start at
              // integer 0.
              obj.a(0);
      obj.d("utf-8");
      obj.b(0);
      obj.e("");
      obj.f("");
      obj.c(0);
      }
      catch (sbx200n) { /* do nothing */ }

      // A sbx200n thrown while creating or configuring the wrapped object is swallowed above, so
      // construction always reaches this license step; when sbx200r.d() is true the instance needs
      // no further check.
      if (sbx200r.d())
      {
        this.rtk_pass = true;
      }
      else
      {
        // With a key, the check runs now (with 300, this type and the key) and the key is also
        // passed to sbx200f.a. With a null key, rtk_pass stays false and the check is deferred to
        // the first method call.
        if (rtk != null)
        {
          this.rtk = rtk;
          sbx200c.a(300, typeof(Mailwriter), rtk);
          this.rtk_pass = true;
          sbx200f.a(rtk);
        }
      }
    }
    #endregion
    /// <summary>
    /// Disposes lob only if present and nulls it, so a repeated call skips it; obj is disposed
    /// whenever it is non-null, and the field is left set.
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
    #region License properties

    [Browsable(false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    [Category("MailWriter")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public String RuntimeLicense {
      // Returns the cached key when it is non-empty, so the lookup below happens only while no key
      // is known.
      get {
        if ((this.rtk != null) && (this.rtk.Length > 0)) {
          return this.rtk;
        }

        // Any exception from the lookup is ignored and leaves rtk as it was; the int passed by ref
        // is not used afterwards.
        try {
          int i = 0;
          this.rtk = sbx200c.a(300, typeof(Mailwriter), ref i);
        } catch (Exception) {
        }

        // Only a non-empty key found by the lookup is forwarded to sbx200f.a.
        if (!String.IsNullOrEmpty(this.rtk)) {
          sbx200f.a(this.rtk);
        }
        
        // Callers always get a non-null string: a null key reads as "", and an empty key is
        // returned as is.
        if (rtk != null) {
          return this.rtk;
        }

        return "";
      }
      set {
        // The value "-" clears the key: rtk becomes null and sbx200f.a receives "". Null or empty
        // values are ignored and keep the current key. rtk_pass is not touched here, so an
        // instance that already passed stays passed.
        if (value == "-") {
          this.rtk = null;
          sbx200f.a("");
        } else if ((value != null) && (value.Length > 0)) {
          this.rtk = value;
          sbx200f.a(this.rtk);
        }
      }
    }

    #endregion

    /// <summary>
    /// Disposes of the component
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      // Only the explicit Dispose path releases anything; Dispose(false) does nothing, as there
      // are no unmanaged resources held directly by this wrapper.
      if (disposing) {
        MyDispose();
      }
    }

    public void Dispose() {
      Dispose(true);
      // No finalization is needed after an explicit Dispose, so the runtime is told to skip it.
      GC.SuppressFinalize(this);
    }
    #region Events
    /// <summary>
    /// This event notifies the application about an underlying control flow event.
    /// </summary>
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    /// <summary>
    /// Handles remote or external signing initiated by the SignExternal method or other source.
    /// </summary>
    [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
    public event OnExternalSignHandler OnExternalSign;
    
    /// <summary>
    /// The six Completed events are raised from task threads in the finally blocks of the Async
    /// methods, not on the caller's thread.
    /// </summary>
    public event OnSaveToStreamCompletedHandler SaveToStreamCompleted;

    public event OnAttachFileCompletedHandler AttachFileCompleted;

    public event OnAttachImageCompletedHandler AttachImageCompleted;

    public event OnSaveToFileCompletedHandler SaveToFileCompleted;

    public event OnAttachBytesCompletedHandler AttachBytesCompleted;

    public event OnSaveToBytesCompletedHandler SaveToBytesCompleted;

    /// <summary>
    /// Reports information about errors during e-mail message assembling or saving.
    /// </summary>
    [Description("Reports information about errors during e-mail message assembling or saving.")]
    public event OnErrorHandler OnError;

    /// <summary>
    /// Allows to work with underlying SBB component.
    /// </summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
    #endregion

    #region Event methods
    /// <summary>
    /// Raises OnNotification on behalf of the wrapped object; with no subscriber, no event args are
    /// built and nothing else happens.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(String eventID, String eventParam) {
      if (OnNotification != null) {
        MailwriterNotificationEventArgs e = new MailwriterNotificationEventArgs();
        // Charset is read through the same obj.ar() call the Charset property uses, so handlers
        // see the current Charset setting.
        e.Charset = obj.ar();
        e._EventID = eventID;
        e._EventParam = eventParam;
        try {
            OnNotification(this, e);
        }
        catch (Exception ex) {
          // A handler exception becomes a sbx200n with code -1 and a prefixed message. OnError
          // subscribers see its code and description, then the same exception is passed to the
          // wrapped object through its sbx200t interface.
          sbx200n ecp = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (OnError != null) {
            MailwriterErrorEventArgs errArgs = new MailwriterErrorEventArgs();
            errArgs._ErrorCode = ecp.a();
            errArgs._Description = ecp.b();
            OnError(this, errArgs);
          }
          
          ((sbx200t)obj).a((Exception)ecp);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(String operationId, String hashAlgorithm, String pars, String data, String[] signedData) {
      if (OnExternalSign != null) {
        MailwriterExternalSignEventArgs e = new MailwriterExternalSignEventArgs();
        e.Charset = obj.ar();
        e._OperationId = operationId;
        e._HashAlgorithm = hashAlgorithm;
        e._Pars = pars;
        e._Data = data;
        e._SignedData = signedData[0];
        try {
            OnExternalSign(this, e);
        }
        catch (Exception ex) {
          sbx200n ecp = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
          if (OnError != null) {
            MailwriterErrorEventArgs errArgs = new MailwriterErrorEventArgs();
            errArgs._ErrorCode = ecp.a();
            errArgs._Description = ecp.b();
            OnError(this, errArgs);
          }
          
          ((sbx200t)obj).a((Exception)ecp);
        }
        // The write-back sits after the try/catch, so a value the handler set before throwing is
        // still returned in signedData[0].
        signedData[0] = e._SignedData;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, String description) {
      if (OnError != null) {
        MailwriterErrorEventArgs e = new MailwriterErrorEventArgs();
        e.Charset = obj.ar();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
            OnError(this, e);
        }
        catch (Exception ex) {
          sbx200n ecp = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          ((sbx200t)obj).a((Exception)ecp);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, String id, Object sbbObj) {
      if (OnSupercoreIntercept != null) {
        MailwriterSupercoreInterceptEventArgs e = new MailwriterSupercoreInterceptEventArgs();
        e.Charset = obj.ar();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;
        try {
            OnSupercoreIntercept(this, e);
        }
        catch (Exception ex) {
          sbx200n ecp = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          if (OnError != null) {
            MailwriterErrorEventArgs errArgs = new MailwriterErrorEventArgs();
            errArgs._ErrorCode = ecp.a();
            errArgs._Description = ecp.b();
            OnError(this, errArgs);
          }
          
          ((sbx200t)obj).a((Exception)ecp);
        }
      }
    }
    #endregion
    
    #region Unprivileged properties
    
  

    /// <summary>
    /// A container for the message's security settings.
    /// </summary>
    [Description("A container for the message's security settings.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      [Browsable(true)]
        [ReadOnly(true)]
    [Category("MailWriter")]
    public MailSecuritySettings SecuritySettings {
      // Read-only: each read builds a new MailSecuritySettings around the object obj.w() returns,
      // and a null result stays null instead of becoming an empty wrapper.
      get {
        try
        {
              sbx200cx ret = ((sbx200cw)obj).w();
              return ret == null ? null : new MailSecuritySettings(ret);
            }
            catch (sbx200n ex)
            {
          throw new SecureBlackboxMailwriterException(ex);
        }
      }
    }

    /// <summary>
    /// The message that is currently being composed.
    /// </summary>
    [Description("The message that is currently being composed.")]
      [Browsable(false)]
    [Category("MailWriter")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public MailMessage Message {
      // Each read creates a new MailMessage wrapper around the wrapped object's current message,
      // so two reads give different wrapper instances over the same inner object.
      get {
        try
        {
              sbx200ch ret = ((sbx200cw)obj).t();
              return ret == null ? null : new MailMessage(ret);
            }
            catch (sbx200n ex)
            {
          throw new SecureBlackboxMailwriterException(ex);
        }
      }
      // The setter passes the inner object from value.Unwrap(), or null when value is null.
      set {
        try {
              ((sbx200cw)obj).a(value != null ? value.Unwrap() : null);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMailwriterException(ex);
        }
      }
    }
        /// <summary>
        /// Designer serialization convention: Message is written only when the getter returns
        /// non-null, and the check itself constructs a wrapper.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeMessage() {
          return Message != null;
        }



    #endregion

    #region Unprivileged methods
    
    /// <summary>
    /// Attaches a byte array.
    /// </summary>
    public int AttachBytes(byte[] data) {
    // Deferred license check: it runs here only when the constructor neither had a key nor passed
    // sbx200r.d(), so rtk may be null. After one call, rtk_pass stays true for the instance.
    if (!rtk_pass)
    {
      sbx200c.a(300, typeof(Mailwriter), rtk);
      rtk_pass = true;
    }
            // The wrapped object's integer result is returned unchanged; only sbx200n is
            // translated, and other exception types pass through as they are.
            try {
              return ((sbx200cw)obj).a(data);
            }
            catch (sbx200n ex) {
        throw new SecureBlackboxMailwriterException(ex);
      }
    }
    /// <summary>
    /// Attaches a byte array.
    /// </summary>
    public Task<int> AttachBytesAsync(byte[] data)
    {
      // The license step runs before the busy check, so even a rejected async call marks the
      // instance as checked.
      if (!rtk_pass)
      {
        sbx200c.a(300, typeof(Mailwriter), rtk);
        rtk_pass = true;
      }
      // Only one async call may be pending per instance, across all six Async methods. A second
      // call before the first task's finally block runs throws here, before any task is started.
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "AttachBytesAsync";
      // On a sbx200n error the task does not fault: it completes with 0, and the failure is
      // visible only in AttachBytesCompleted's error fields. Other exception types still fault the
      // task after the finally block.
      return Task<int>.Factory.StartNew(() => {
        int retVal_ = 0;
          sbx200n ecp_ = null;try {
            retVal_ = ((sbx200cw)obj).a(data);
          
          
          }catch (sbx200n ex_) {
            ecp_ = ex_;
          }finally {
            // Cleared before the Completed event fires, so a handler may start the next async call
            // from inside the event.
            asyncMethodName = "";

            if (AttachBytesCompleted != null) {
              MailwriterAsyncCompletedEventArgs e = new MailwriterAsyncCompletedEventArgs();
                // On success the event args are left with their default error fields, which is how
                // handlers tell success from failure.
                if (ecp_ != null) {
                  e._ErrorCode = ecp_.a();
                  e._Description = ecp_.b();
                }

                AttachBytesCompleted(this, e);
            }
          }
          // retVal_ is still 0 when the call failed, the same value the task returns on that path.
          return retVal_;
      });
    }
    /// <summary>
    /// Attaches a file.
    /// </summary>
    public int AttachFile(string filename) {
    if (!rtk_pass)
    {
      sbx200c.a(300, typeof(Mailwriter), rtk);
      rtk_pass = true;
    }
            try {
              // The file name is passed straight to the wrapped object; any error it raises as
              // sbx200n surfaces as SecureBlackboxMailwriterException.
              return ((sbx200cw)obj).b(filename);
            }
            catch (sbx200n ex) {
        throw new SecureBlackboxMailwriterException(ex);
      }
    }
    /// <summary>
    /// Attaches a file.
    /// </summary>
    public Task<int> AttachFileAsync(string filename)
    {
      if (!rtk_pass)
      {
        sbx200c.a(300, typeof(Mailwriter), rtk);
        rtk_pass = true;
      }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "AttachFileAsync";
      // filename is captured by the lambda and used on the task's thread once the task runs.
      return Task<int>.Factory.StartNew(() => {
        int retVal_ = 0;
          sbx200n ecp_ = null;try {
            retVal_ = ((sbx200cw)obj).b(filename);
          
          
          }catch (sbx200n ex_) {
            ecp_ = ex_;
          }finally {
            // Same order as in AttachBytesAsync: busy flag cleared first, then AttachFileCompleted
            // raised with error fields set only on failure.
            asyncMethodName = "";

            if (AttachFileCompleted != null) {
              MailwriterAsyncCompletedEventArgs e = new MailwriterAsyncCompletedEventArgs();
                if (ecp_ != null) {
                  e._ErrorCode = ecp_.a();
                  e._Description = ecp_.b();
                }

                AttachFileCompleted(this, e);
            }
          }
          return retVal_;
      });
    }
    /// <summary>
    /// Attaches an image resource.
    /// </summary>
    public int AttachImage(string ID, byte[] data) {
    if (!rtk_pass)
    {
      sbx200c.a(300, typeof(Mailwriter), rtk);
      rtk_pass = true;
    }
            try {
              // ID and data go to the wrapped object in a single call, so the image and its
              // identifier are attached together.
              return ((sbx200cw)obj).a(ID, data);
            }
            catch (sbx200n ex) {
        throw new SecureBlackboxMailwriterException(ex);
      }
    }
    /// <summary>
    /// Attaches an image resource.
    /// </summary>
    public Task<int> AttachImageAsync(string ID, byte[] data)
    {
      if (!rtk_pass)
      {
        sbx200c.a(300, typeof(Mailwriter), rtk);
        rtk_pass = true;
      }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "AttachImageAsync";
      // data is captured by reference, so changes the caller makes to the array before the task
      // runs reach the wrapped object.
      return Task<int>.Factory.StartNew(() => {
        int retVal_ = 0;
          sbx200n ecp_ = null;try {
            retVal_ = ((sbx200cw)obj).a(ID, data);
          
          
          }catch (sbx200n ex_) {
            ecp_ = ex_;
          }finally {
            // Clearing happens in finally, so even a non-sbx200n exception frees the instance for
            // the next async call.
            asyncMethodName = "";

            if (AttachImageCompleted != null) {
              MailwriterAsyncCompletedEventArgs e = new MailwriterAsyncCompletedEventArgs();
                if (ecp_ != null) {
                  e._ErrorCode = ecp_.a();
                  e._Description = ecp_.b();
                }

                AttachImageCompleted(this, e);
            }
          }
          return retVal_;
      });
    }
    #endregion
    #region System methods
    /// <summary>
    /// Configures or queries individual Mailwriter properties.
    /// </summary>
    public String Config(String configurationString) {
    if (!rtk_pass)
    {
      sbx200c.a(300, typeof(Mailwriter), rtk);
      rtk_pass = true;
    }
      // "NodeID" is answered by sbx200d.a() without reaching the wrapped object; every other
      // string goes to obj.ce and its result is returned as is.
      if (configurationString == "NodeID") return sbx200d.a();      try {
              return ((sbx200cw)obj).ce(configurationString);
            }
            catch (sbx200n ex) {
        throw new SecureBlackboxMailwriterException(ex);
      }
    }
    #endregion

    /// <summary>
    /// Saves the message to a byte array.
    /// </summary>
    /// <returns> </returns>
    public byte[] SaveToBytes() {
    if (!rtk_pass)
    {
      sbx200c.a(300, typeof(Mailwriter), rtk);
      rtk_pass = true;
    }
            try {
              // The returned array comes directly from the wrapped object's h() call.
              return ((sbx200cw)obj).h();
            }
            catch (sbx200n ex) {
        throw new SecureBlackboxMailwriterException(ex);
      }
    }
    /// <summary>
    /// Saves the message to a byte array.
    /// </summary>
    /// <returns> </returns>
    public Task<byte[]> SaveToBytesAsync()
    {
      if (!rtk_pass)
      {
        sbx200c.a(300, typeof(Mailwriter), rtk);
        rtk_pass = true;
      }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "SaveToBytesAsync";
      // A failed save leaves retVal_ null, so the task's result is null rather than an exception;
      // SaveToBytesCompleted's error fields tell the two cases apart.
      return Task<byte[]>.Factory.StartNew(() => {
        byte[] retVal_ = null;
          sbx200n ecp_ = null;try {
            retVal_ = ((sbx200cw)obj).h();
          
          
          }catch (sbx200n ex_) {
            ecp_ = ex_;
          }finally {
            asyncMethodName = "";

            if (SaveToBytesCompleted != null) {
              MailwriterAsyncCompletedEventArgs e = new MailwriterAsyncCompletedEventArgs();
                if (ecp_ != null) {
                  e._ErrorCode = ecp_.a();
                  e._Description = ecp_.b();
                }

                SaveToBytesCompleted(this, e);
            }
          }
          return retVal_;
      });
    }

    /// <summary>
    /// Saves the message to a file.
    /// </summary>
    public void SaveToFile(string filename) {
    if (!rtk_pass)
    {
      sbx200c.a(300, typeof(Mailwriter), rtk);
      rtk_pass = true;
    }
            try {
              ((sbx200cw)obj).c(filename);
            }
            catch (sbx200n ex) {
        throw new SecureBlackboxMailwriterException(ex);
      }
    }
    /// <summary>
    /// Saves the message to a file.
    /// </summary>
    public Task SaveToFileAsync(string filename)
    {
      if (!rtk_pass)
      {
        sbx200c.a(300, typeof(Mailwriter), rtk);
        rtk_pass = true;
      }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "SaveToFileAsync";
      // This non-generic task completes normally even when the save fails with sbx200n; the
      // outcome shows only in SaveToFileCompleted.
      return Task.Factory.StartNew(() => {
          sbx200n ecp_ = null;try {
            ((sbx200cw)obj).c(filename);
            
          }catch (sbx200n ex_) {
            ecp_ = ex_;
          }finally {
            // The busy flag is cleared before SaveToFileCompleted is raised, as in the other Async
            // methods.
            asyncMethodName = "";

            if (SaveToFileCompleted != null) {
              MailwriterAsyncCompletedEventArgs e = new MailwriterAsyncCompletedEventArgs();
                if (ecp_ != null) {
                  e._ErrorCode = ecp_.a();
                  e._Description = ecp_.b();
                }

                SaveToFileCompleted(this, e);
            }
          }
      });
    }

    /// <summary>
    /// Saves the message to a stream.
    /// </summary>
    public void SaveToStream(Stream stream) {
    if (!rtk_pass)
    {
      sbx200c.a(300, typeof(Mailwriter), rtk);
      rtk_pass = true;
    }
            try {
              ((sbx200cw)obj).b(stream);
            }
            catch (sbx200n ex) {
        throw new SecureBlackboxMailwriterException(ex);
      }
    }
    /// <summary>
    /// Saves the message to a stream.
    /// </summary>
    public Task SaveToStreamAsync(Stream stream)
    {
      if (!rtk_pass)
      {
        sbx200c.a(300, typeof(Mailwriter), rtk);
        rtk_pass = true;
      }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "SaveToStreamAsync";
      // The stream is captured and written from the task's thread, and the task completes normally
      // on sbx200n, so SaveToStreamCompleted must be checked for errors.
      return Task.Factory.StartNew(() => {
          sbx200n ecp_ = null;try {
            ((sbx200cw)obj).b(stream);
            
          }catch (sbx200n ex_) {
            ecp_ = ex_;
          }finally {
            asyncMethodName = "";

            if (SaveToStreamCompleted != null) {
              MailwriterAsyncCompletedEventArgs e = new MailwriterAsyncCompletedEventArgs();
                if (ecp_ != null) {
                  e._ErrorCode = ecp_.a();
                  e._Description = ecp_.b();
                }

                SaveToStreamCompleted(this, e);
            }
          }
      });
    }

    #region Privileged properties
            
        /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Object SyncRoot {
          // Both accessors go through the sbx200t interface of the wrapped object rather than the
          // syncObj field.
          get {
            return ((sbx200t)obj).ft();
          }
          set {
            ((sbx200t)obj).h(value);
          }
        }

    /// <summary>
    /// Attachments to the message.
    /// </summary>
    [Description("Contains a list of attachments to the message.")]
      [Browsable(false)]
    [Category("MailWriter")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public MailAttachmentList Attachments {
      // Each read wraps the current list in a new MailAttachmentList. The list properties from
      // here on report failures as SecureBlackboxException, not SecureBlackboxMailwriterException.
      get {
        try {
              sbx200cr ret = ((sbx200cw)obj).k();
              return ret == null ? null : new MailAttachmentList(ret, false, 0);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
               }
          }
          set {
            try {
            ((sbx200cw)obj).a(value != null ? (sbx200cr)value.GetUnderlyingObject() : null);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
          }
        }
    }

    /// <summary>
    /// The BCC header of the Message.
    /// </summary>
    [Description("The BCC header of the Message.")]
      [Browsable(false)]
    [Category("MailWriter")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public MailAddressList Bcc {
      get {
        try {
              // Bcc, Cc, From, ReplyTo and SendTo all wrap a sbx200cs list in MailAddressList,
              // each reading and writing through its own getter and setter on the wrapped object.
              sbx200cs ret = ((sbx200cw)obj).m();
              return ret == null ? null : new MailAddressList(ret, false, 0);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
               }
          }
          set {
            try {
            ((sbx200cw)obj).a(value != null ? (sbx200cs)value.GetUnderlyingObject() : null);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
          }
        }
    }

    /// <summary>
    /// The CC header of the Message.
    /// </summary>
    [Description("The CC header of the Message.")]
      [Browsable(false)]
    [Category("MailWriter")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public MailAddressList Cc {
      get {
        try {
              // Read through obj.n() and written through obj.b(sbx200cs), so Cc and Bcc never
              // share a list.
              sbx200cs ret = ((sbx200cw)obj).n();
              return ret == null ? null : new MailAddressList(ret, false, 0);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
               }
          }
          set {
            try {
            ((sbx200cw)obj).b(value != null ? (sbx200cs)value.GetUnderlyingObject() : null);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
          }
        }
    }

    /// <summary>
    /// The recipients' encryption certificates.
    /// </summary>
    [Description("The recipients' encryption certificates.")]
      [Browsable(false)]
    [Category("MailWriter")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList EncryptionCertificates {
      get {
        try {
              // Each read wraps the wrapped object's sbx200u list in a new CertificateList.
              sbx200u ret = ((sbx200cw)obj).o();
              return ret == null ? null : new CertificateList(ret, false, 0);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
               }
          }
          set {
            try {
            ((sbx200cw)obj).a(value != null ? (sbx200u)value.GetUnderlyingObject() : null);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
          }
        }
    }

    /// <summary>
    /// Provides access to external signing and DC parameters.
    /// </summary>
    [Description("Provides access to external signing and DC parameters.")]
      [Browsable(true)]
        [ReadOnly(true)]
    [Category("MailWriter")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public ExternalCrypto ExternalCrypto {
      get {
        try {
              // Read-only; the ExternalCrypto wrapper is rebuilt on each read around the object
              // from obj.ac(), and its own properties are changed in place.
              sbx200ab ret = ((sbx200cw)obj).ac();
              return ret == null ? null : new ExternalCrypto(ret);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxMailwriterException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() {
      // Always false, so the designer never serializes ExternalCrypto.
      return false;
    }
    /// <summary>
    /// The From header of the Message.
    /// </summary>
    [Description("The From header of the Message.")]
      [Browsable(true)]
    [Category("MailWriter")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public MailAddressList From {
      get {
        try {
              // From is a list, so more than one address can be held; read via obj.p(), written
              // via obj.c(sbx200cs).
              sbx200cs ret = ((sbx200cw)obj).p();
              return ret == null ? null : new MailAddressList(ret, false, 0);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
               }
          }
          set {
            try {
            ((sbx200cw)obj).c(value != null ? (sbx200cs)value.GetUnderlyingObject() : null);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
          }
        }
    }


    

    /// <summary>
    /// Additional headers of the message.
    /// </summary>
    [Description("Provides access to secondary message headers.")]
      [Browsable(false)]
    [Category("MailWriter")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public StringNameValuePairList OtherHeaders {
      get {
        try {
              // Each read wraps the wrapped object's sbx200b6 pairs in a new
              // StringNameValuePairList; the setter passes the underlying sbx200b6 or null.
              sbx200b6 ret = ((sbx200cw)obj).u();
              return ret == null ? null : new StringNameValuePairList(ret, false, 0);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
               }
          }
          set {
            try {
            ((sbx200cw)obj).a(value != null ? (sbx200b6)value.GetUnderlyingObject() : null);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
          }
        }
    }

    /// <summary>
    /// The value of the Reply-To header field of the Message .
    /// </summary>
    [Description("The value of the Reply-To header field of the Message.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      [Browsable(true)]
    [Category("MailWriter")]
    public MailAddressList ReplyTo {
      get {
        try {
              // Read via obj.v(), written via obj.d(sbx200cs); unlike Sender this holds a list of
              // addresses.
              sbx200cs ret = ((sbx200cw)obj).v();
              return ret == null ? null : new MailAddressList(ret, false, 0);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
               }
          }
          set {
            try {
            ((sbx200cw)obj).d(value != null ? (sbx200cs)value.GetUnderlyingObject() : null);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
          }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSecuritySettings() {
      // Always false, so the read-only SecuritySettings is never written by the designer.
      return false;
    }
    /// <summary>
    /// The value of the Sender header field of the Message .
    /// </summary>
    [Description("The value of the Sender header field of the Message.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      [Browsable(false)]
    [Category("MailWriter")]
    public MailAddress Sender {
      get {
        try {
              // A single address, not a list: the getter wraps obj.x() in a MailAddress and the
              // setter passes value.Unwrap() or null. Errors surface as
              // SecureBlackboxMailwriterException.
              sbx200cu ret = ((sbx200cw)obj).x();
              return ret == null ? null : new MailAddress(ret, false);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxMailwriterException(ex);
               }
          }
          set {
            try {
            ((sbx200cw)obj).a(value != null ? value.Unwrap() : null);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxMailwriterException(ex);
          }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSender() {
      // Sender is serialized only when non-null, and the check builds a wrapper through the
      // getter.
      return Sender != null;
    }
    /// <summary>
    /// The value of the To header field of the Message.
    /// </summary>
    [Description("The value of the To header field of the Message.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      [Browsable(true)]
    [Category("MailWriter")]
    public MailAddressList SendTo {
      get {
        try {
              // SendTo reads through obj.y() and writes through obj.e(sbx200cs); errors come out
              // as SecureBlackboxException.
              sbx200cs ret = ((sbx200cw)obj).y();
              return ret == null ? null : new MailAddressList(ret, false, 0);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
               }
          }
          set {
            try {
            ((sbx200cw)obj).e(value != null ? (sbx200cs)value.GetUnderlyingObject() : null);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
          }
        }
    }

   /// <summary>
    /// The certificate to be used for signing.
    /// </summary>
    [Description("The certificate to be used for signing.")]
      [Browsable(false)]
    [Category("MailWriter")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Certificate SigningCertificate {
      get {
        try {
              // Each read returns a new Certificate wrapper around the wrapped object's current
              // signing certificate, or null when there is none.
              sbx200w ret = ((sbx200cw)obj).z();
              return ret == null ? null : new Certificate(ret);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxMailwriterException(ex);
               }
          }
          set {
            try {
              ((sbx200cw)obj).a(value != null ? value.Unwrap() : null);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxMailwriterException(ex);
          }
        }
    }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSigningCertificate() {
          // SigningCertificate is serialized only when the getter returns non-null.
          return SigningCertificate != null;
        }
    /// <summary>
    /// The signing certificate chain.
    /// </summary>
    [Description("The signing certificate chain.")]
      [Browsable(false)]
    [Category("MailWriter")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList SigningChain {
      get {
        try {
              // Read via obj.aa() and written via obj.b(sbx200u), separately from
              // EncryptionCertificates, which use obj.o() and obj.a(sbx200u).
              sbx200u ret = ((sbx200cw)obj).aa();
              return ret == null ? null : new CertificateList(ret, false, 0);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
               }
          }
          set {
            try {
            ((sbx200cw)obj).b(value != null ? (sbx200u)value.GetUnderlyingObject() : null);
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
          }
        }
    }
    #endregion

    #region Unprivileged properties
          /// <summary>
    /// The encoding to be applied to the attachments.
    /// </summary>
    [Description("The encoding to be applied to the attachments.")]
      [Browsable(true)]
      [DefaultValue(MailwriterAttachEncodings.meAuto)]
    [Category("MailWriter")]
    public MailwriterAttachEncodings AttachEncoding {
      get {
        try {
              // The integer from obj.j() is cast to the enum without a range check, so an unlisted
              // value comes back as an unnamed enum value; the setter passes the enum's integer
              // unchanged.
              return (MailwriterAttachEncodings)((sbx200cw)obj).j();
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxMailwriterException(ex);
        }
      }
      set {
        try {
          ((sbx200cw)obj).a((int)value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMailwriterException(ex);
        }
      }
    }
    #endregion
    #region Unprivileged properties
          /// <summary>
    /// The charset to apply to Message .
    /// </summary>
    [Description("The charset to apply to Message .")]
      [Browsable(true)]
      [DefaultValue("utf-8")]
    [Category("MailWriter")]
    public String Charset {
      get {
        try {
              // This value is also copied into every event's Charset by the Fire methods, and the
              // constructor sets it to "utf-8".
              return (String)((sbx200cw)obj).ar();
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxMailwriterException(ex);
        }
      }
      set {
        try {
          ((sbx200cw)obj).d((String)value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMailwriterException(ex);
        }
      }
    }
    #endregion
    #region Unprivileged properties
          /// <summary>
    /// The encoding to be applied to the message header.
    /// </summary>
    [Description("The encoding to be applied to the message header.")]
      [Browsable(true)]
      [DefaultValue(MailwriterHeaderEncodings.meAuto)]
    [Category("MailWriter")]
    public MailwriterHeaderEncodings HeaderEncoding {
      get {
        try {
              // The integer from obj.r() is cast directly to the enum; the setter sends the enum's
              // integer through obj.b(int).
              return (MailwriterHeaderEncodings)((sbx200cw)obj).r();
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxMailwriterException(ex);
        }
      }
      set {
        try {
          ((sbx200cw)obj).b((int)value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMailwriterException(ex);
        }
      }
    }
    #endregion
    #region Unprivileged properties
    /// <summary>
    /// The name of the software used to compose and/or send the message.
    /// </summary>
    [Description("The name of the software used to compose and/or send the message.")]
      [Browsable(true)]
      [DefaultValue("")]
    [Category("MailWriter")]
    public String Mailer {
      get {
        try {
              // Starts as "" from the constructor; the getter returns whatever string the wrapped
              // object holds.
              return (String)((sbx200cw)obj).s();
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxMailwriterException(ex);
        }
      }
      set {
        try {
          ((sbx200cw)obj).e((String)value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMailwriterException(ex);
        }
      }
    }
    #endregion
    #region Unprivileged properties
          /// <summary>
    /// Specifies a pre-defined profile to apply when creating the signature.
    /// </summary>
    [Description("Specifies a pre-defined profile to apply when creating the signature.")]
      [Browsable(true)]
    [Category("MailWriter")]
    [DefaultValue("")]
    public String Profile {
      get {
        try {
              // Starts as "" from the constructor; reads and writes go through obj.ad() and
              // obj.f(string).
              return (String)((sbx200cw)obj).ad();
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxMailwriterException(ex);
        }
      }
      set {
        try {
          ((sbx200cw)obj).f((String)value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMailwriterException(ex);
        }
      }
    }
    #endregion
    #region Unprivileged properties
          /// <summary>
    /// The encoding to be applied to the message.
    /// </summary>
    [Description("The encoding to be applied to the message.")]
      [Browsable(true)]
      [DefaultValue(MailwriterTextEncodings.meAuto)]
    [Category("MailWriter")]
    public MailwriterTextEncodings TextEncoding {
      get {
        try {
              // Like the other encoding properties, obj.ab() is cast to the enum without a check,
              // and the setter writes the integer through obj.c(int).
              return (MailwriterTextEncodings)((sbx200cw)obj).ab();
            }
            catch (sbx200n ex) {
          throw new SecureBlackboxMailwriterException(ex);
        }
      }
      set {
        try {
          ((sbx200cw)obj).c((int)value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMailwriterException(ex);
        }
      }
    }
    #endregion
  }
}
