/*
 * Exposes Office document decryption through a component that forwards every property read,
 * property write and operation to one private sbx200dn instance. Any sbx200n thrown there is
 * rethrown as SecureBlackboxOfficedecryptorException. The input comes from InputFile, InputStream
 * or InputBytes, the result goes to OutputFile, OutputStream or OutputBytes, and the key comes
 * from Password or the DecryptionPasswordNeeded event. The public Fire methods are hidden from the
 * editor; each builds an event-args object, raises its event and routes handler exceptions to
 * OnError and obj.a. Config, Decrypt and DecryptAsync each run the runtime-key check once per
 * instance, guarded by rtk_pass.
 */
namespace nsoftware.SecureBlackbox {
    using System;
    using System.ComponentModel;


    /// <summary>
    /// Implements IDisposable plus sbx200dm and sbx200p; the instance passes itself to the sbx200dn
    /// constructor.
    /// </summary>
    public class Officedecryptor : IDisposable, sbx200dm, sbx200p {
        // Events

        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;

        public delegate void OnSupercoreInterceptHandler(object sender, OfficedecryptorSupercoreInterceptEventArgs e);

        [Description("Request to provide decryption password during decryption.")]
        public event OnDecryptionPasswordNeededHandler OnDecryptionPasswordNeeded;

        /// <summary>
        /// The handler may set CancelDecryption; FireDecryptionPasswordNeeded copies that value
        /// back to its caller.
        /// </summary>
        public delegate void OnDecryptionPasswordNeededHandler(object sender, OfficedecryptorDecryptionPasswordNeededEventArgs e);

        [Description("Information about errors during signing.")]
        public event OnErrorHandler OnError;

        public delegate void OnErrorHandler(object sender, OfficedecryptorErrorEventArgs e);

        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;

        public delegate void OnNotificationHandler(object sender, OfficedecryptorNotificationEventArgs e);

        /// <summary>
        /// Raised only by DecryptAsync, on the task's thread, from a finally block, so it fires
        /// after both success and failure.
        /// </summary>
        public event OnDecryptCompletedHandler DecryptCompleted;
        public delegate void OnDecryptCompletedHandler(object sender, OfficedecryptorAsyncCompletedEventArgs e);

        // End of events declarations.

        // Private initializations.
        private sbx200dn obj;
        /// <summary>
        /// Created in the constructor before obj and handed to it; SyncRoot itself reads and writes
        /// through obj, not through this field.
        /// </summary>
        private object syncObj;

        private static readonly object licenseManagerLock = new object();

        private static object GetHttpContextBase() {
            return null;
        }

        private static object httpCtx = null;
        /// <summary>
        /// Returns httpCtx when set, otherwise GetHttpContextBase, which returns null; any
        /// exception also yields null.
        /// </summary>
        private static object GetHttpContext() {
            try {
                return (httpCtx != null ? httpCtx : GetHttpContextBase());
            } catch {
                return null;
            }
        }

        /// <summary>
        /// Runtime key, null until given to the constructor or to RuntimeLicense, or until the
        /// RuntimeLicense getter finds one.
        /// </summary>
        private string rtk;

        /// <summary>
        /// Once true, Config, Decrypt and DecryptAsync skip the sbx200c.a(816, ...) call.
        /// </summary>
        private bool rtk_pass;

        /// <summary>
        /// The three shorter constructors all chain to the (container, rtk) constructor, passing
        /// null for the argument they omit.
        /// </summary>
        public Officedecryptor() : this(null, null) {

        }
        public Officedecryptor(string rtk) : this(null, rtk) {

        }
        public Officedecryptor(System.ComponentModel.IContainer container) : this(container, null) {

        }

        private System.ComponentModel.License lob = null;

        /// <summary>
        /// Empty while no DecryptAsync is running; DecryptAsync sets it on entry and its task
        /// clears it in finally.
        /// </summary>
        private string asyncMethodName = "";

        public Officedecryptor(System.ComponentModel.IContainer container, string rtk) {
            // The component registers with a container only when one is supplied.
            if (container != null)
                container.Add(this as IComponent);

            sbx200f.a();
            // InputFile, OutputFile and Password use the same obj setters ay, a and b, so all
            // three start as empty strings; an sbx200n raised during this setup is swallowed and
            // construction goes on.
            try {
                syncObj = new object();
                obj = new sbx200dn(this, syncObj);

                obj.ay("");
                obj.a("");
                obj.b("");
            } catch (sbx200n) {
            }

            // If sbx200r.d() is true, the check counts as passed without a key. Otherwise a
            // non-null rtk is stored, checked with sbx200c.a(816, ...) and passed to sbx200f.a.
            // With a null rtk, rtk_pass stays false, so the check is deferred to the first Config,
            // Decrypt or DecryptAsync call.
            if (!sbx200r.d()) {

                if (rtk != null) {
                    this.rtk = rtk;
                    sbx200c.a(816, typeof(Officedecryptor), rtk);
                    rtk_pass = true;
                    sbx200f.a(rtk);
                    return;
                }
            }
            else {
                rtk_pass = true;
                return;
            }
        }

        /// <summary>
        /// Disposes lob and then obj; lob is set to null so a second call skips it.
        /// </summary>
        private void MyDispose() {
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            if (obj != null) 
                obj.Dispose();
        }


        [DefaultValue("")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [Category("OfficeDecryptor")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public string RuntimeLicense {
            // A non-empty cached key is returned directly. Otherwise it looks the key up with
            // sbx200c.a, swallowing any exception, and forwards a non-empty result to sbx200f.a.
            // The getter never returns null: with no key set and a lookup that yields null, the
            // caller gets an empty string.
            get {
                if (rtk != null && rtk.Length > 0)
                    return rtk;
                else {
                    try {
                        int licenseType = 0;
                        rtk = sbx200c.a(816, typeof(Officedecryptor), ref licenseType);
                    } catch (System.Exception) {
                    }
                    if (!System.String.IsNullOrEmpty(rtk))
                        sbx200f.a(rtk);
                    if (rtk != null)
                        return rtk;
                    else
                        return "";
                }
            }
            // Assigning "-" clears the key and passes an empty string to sbx200f.a. Null or an
            // empty string is ignored and leaves the current key in place. Any other value is
            // stored and forwarded. rtk_pass is not changed here.
            set {
                if (value == "-") {
                    rtk = null;
                    sbx200f.a("");
                } else {
                    if (value != null && value.Length > 0) {
                        rtk = value;
                        sbx200f.a(rtk);
                    }
                }
            }
        }

        protected virtual void Dispose(bool disposing) {
            // Cleanup runs only on the disposing path; with false nothing is released.
            if (disposing) {
                MyDispose();
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot {
            // Both accessors delegate to obj, so obj must exist.
            get {
                return obj.ft();
            }
            set {
                obj.h(value);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, Object sbbObj)  {
            if (OnSupercoreIntercept != null) {
                OfficedecryptorSupercoreInterceptEventArgs e = new OfficedecryptorSupercoreInterceptEventArgs();
                e.Charset = obj.ar();
                e._opId = opId;
                e._id = id;
                e._obj = sbbObj;
                try {
                    OnSupercoreIntercept(this, e);
                } catch (Exception ex) {
                    sbx200n sbbEx = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                    if (OnError != null) {
                        OfficedecryptorErrorEventArgs ev = new OfficedecryptorErrorEventArgs();
                        ev._ErrorCode = sbbEx.a();
                        ev._Description = sbbEx.b();
                        OnError(this, ev);
                    }
                    obj.a(sbbEx);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDecryptionPasswordNeeded(Boolean[] cancelDecryption) {
            if (OnDecryptionPasswordNeeded != null) {
                OfficedecryptorDecryptionPasswordNeededEventArgs e = new OfficedecryptorDecryptionPasswordNeededEventArgs();
                e.Charset = obj.ar();
                e._CancelDecryption = cancelDecryption[0];
                try {
                    OnDecryptionPasswordNeeded(this, e);
                } catch (Exception ex) {
                    sbx200n sbbEx = new sbx200n(ex, -1, "An unhandled error occurred in the DecryptionPasswordNeeded event handler: " + ex.Message);
                    if (OnError != null) {
                        OfficedecryptorErrorEventArgs ev = new OfficedecryptorErrorEventArgs();
                        ev._ErrorCode = sbbEx.a();
                        ev._Description = sbbEx.b();
                        OnError(this, ev);
                    }
                    obj.a(sbbEx);
                }
                // This runs after the catch too, so a value the handler set before throwing is
                // still returned.
                cancelDecryption[0] = e._CancelDecryption;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, String description) {
            if (OnError != null) {
                OfficedecryptorErrorEventArgs e = new OfficedecryptorErrorEventArgs();
                e.Charset = obj.ar();
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    OnError(this, e);
                } catch (Exception ex) {
                    sbx200n sbbEx = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    obj.a(sbbEx);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(String eventID, String eventParam) {
            if (OnNotification != null) {
                OfficedecryptorNotificationEventArgs e = new OfficedecryptorNotificationEventArgs();
                e.Charset = obj.ar();
                e._EventID = eventID;
                e._EventParam = eventParam;
                try {
                    OnNotification(this, e);
                } catch (Exception ex) {
                    sbx200n sbbEx = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
                    if (OnError != null) {
                        OfficedecryptorErrorEventArgs ev = new OfficedecryptorErrorEventArgs();
                        ev._ErrorCode = sbbEx.a();
                        ev._Description = sbbEx.b();
                        OnError(this, ev);
                    }
                    obj.a(sbbEx);
                }
            }
        }
        
        [DefaultValue(OfficedecryptorDocumentFormats.odfUnknown)]
        [Description("Defines the format of the Office document.")]
        [ReadOnly(true)]
        [Category("OfficeDecryptor")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public OfficedecryptorDocumentFormats DocumentFormat{
          get {
            try {
              // The integer from obj.d4() is cast straight to the enum; a value with no matching
              // member still comes through as that number.
              return (OfficedecryptorDocumentFormats) obj.d4();
            } catch (sbx200n b) {
              throw new SecureBlackboxOfficedecryptorException(b);
            }
          }
        }
        

        [DefaultValue("")]
        [Description("The encryption algorithm used to encrypt the document.")]
        [ReadOnly(true)]
        [Category("OfficeDecryptor")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public String EncryptionAlgorithm{
          get {
            try {
              return  obj.k() ;
            } catch (sbx200n b) {
              throw new SecureBlackboxOfficedecryptorException(b);
            }
          }
        }
        

        [DefaultValue(OfficedecryptorEncryptionTypes.oetDefault)]
        [Description("The encryption type used to encrypt the document.")]
        [ReadOnly(true)]
        [Category("OfficeDecryptor")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public OfficedecryptorEncryptionTypes EncryptionType{
          get {
            try {
              // The integer from obj.j() is cast to the enum the same way, with no range check.
              return (OfficedecryptorEncryptionTypes) obj.j();
            } catch (sbx200n b) {
              throw new SecureBlackboxOfficedecryptorException(b);
            }
          }
        }
        

        [Description("Use this property to pass the input to component in the byte array form.")]
        [Browsable(false)]
        [Category("OfficeDecryptor")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte[] InputBytes {
            get {
                try {
                    // Returns the array obj.d2() gives, without copying it.
                    return  obj.d2();
                } catch (sbx200n sbbEx) {
                    throw new SecureBlackboxOfficedecryptorException(sbbEx);
                }
            }
            set {
              try { 
                // A non-null array is cloned, so later edits to the caller's array do not change
                // the stored input. Null is passed through. The byte[] overload of obj.c is chosen
                // by the expression's static type.
                obj.c( value != null ? (byte[])value.Clone() : null);
              } catch (sbx200n b) {
                throw new SecureBlackboxOfficedecryptorException(b);
              }
            }
        }

        [DefaultValue("")]
        [Description("The Office file to be decrypted.")]
        [Browsable(true)]
        [Category("OfficeDecryptor")]
        public String InputFile{
          get {
            try {
              return  obj.d0() ;
            } catch (sbx200n b) {
              throw new SecureBlackboxOfficedecryptorException(b);
            }
          }
          set {
            try { 
              obj.ay(value);
            } catch (sbx200n b) {
              throw new SecureBlackboxOfficedecryptorException(b);
            }
          }
        }
        

        [DefaultValue(null)]
        [Description("Stream containing the Office document.")]
        [Browsable(false)]
        [Category("OfficeDecryptor")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.IO.Stream InputStream{
          get {
            try {
              return  obj.d1() ;
            } catch (sbx200n b) {
              throw new SecureBlackboxOfficedecryptorException(b);
            }
          }
          set {
            try { 
              // The Stream overload of obj.c is chosen by the static type, even when value is
              // null.
              obj.c(value);
            } catch (sbx200n b) {
              throw new SecureBlackboxOfficedecryptorException(b);
            }
          }
        }
        

        [Description("Use this property to read the output the component object has produced.")]
        [Browsable(false)]
        [Category("OfficeDecryptor")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        public byte[] OutputBytes{
          get {
            try {
              return  obj.g() ;
            } catch (sbx200n b) {
              throw new SecureBlackboxOfficedecryptorException(b);
            }
          }
        }
        

        [DefaultValue("")]
        [Description("Defines where to save the decrypted document.")]
        [Browsable(true)]
        [Category("OfficeDecryptor")]
        public String OutputFile{
          get {
            try {
              return  obj.e() ;
            } catch (sbx200n b) {
              throw new SecureBlackboxOfficedecryptorException(b);
            }
          }
          set {
            try { 
              // OutputFile and OutputStream both call obj.a; the string or Stream overload is
              // picked at compile time.
              obj.a(value);
            } catch (sbx200n b) {
              throw new SecureBlackboxOfficedecryptorException(b);
            }
          }
        }
        

        [DefaultValue(null)]
        [Description("The stream where the decrypted document would be saved.")]
        [Browsable(false)]
        [Category("OfficeDecryptor")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.IO.Stream OutputStream{
          get {
            try {
              return  obj.f() ;
            } catch (sbx200n b) {
              throw new SecureBlackboxOfficedecryptorException(b);
            }
          }
          set {
            try { 
              // The Stream overload of obj.a is chosen by the static type, even when value is
              // null.
              obj.a(value);
            } catch (sbx200n b) {
              throw new SecureBlackboxOfficedecryptorException(b);
            }
          }
        }
        

        [DefaultValue("")]
        [Description("The password used for decryption.")]
        [Browsable(true)]
        [Category("OfficeDecryptor")]
        public String Password{
          get {
            try {
              return  obj.h() ;
            } catch (sbx200n b) {
              throw new SecureBlackboxOfficedecryptorException(b);
            }
          }
          set {
            try { 
              // Password starts as an empty string because the constructor calls obj.b with "".
              obj.b(value);
            } catch (sbx200n b) {
              throw new SecureBlackboxOfficedecryptorException(b);
            }
          }
        }
        

        /// <summary>
        /// The runtime-key check runs at most once per instance before any setting is read. The
        /// exact, case-sensitive key "NodeID" is answered by sbx200d.a() without touching obj;
        /// every other string goes to obj.ce.
        /// </summary>
        public string Config(string configurationString) {
            if (!rtk_pass) {
                sbx200c.a(816, typeof(Officedecryptor), rtk);
                rtk_pass = true;
            }
            if (configurationString == "NodeID")
                return sbx200d.a();
            try {
                return obj.ce(configurationString);
            } catch (sbx200n ex) {
                throw new SecureBlackboxOfficedecryptorException(ex);
            }
        }

        /// <summary>
        /// Runs synchronously on the caller's thread. sbx200n is rethrown as
        /// SecureBlackboxOfficedecryptorException; other exception types propagate unchanged.
        /// </summary>
        public void Decrypt() {
            if (!rtk_pass) {
                sbx200c.a(816, typeof(Officedecryptor), rtk);
                rtk_pass = true;
            }
            try {
                
                obj.ad();
                
          } catch (sbx200n e) {
            throw new SecureBlackboxOfficedecryptorException (e);
          }
        }

        /// <summary>
        /// A second call is rejected while the previous task has not reached its finally block.
        /// sbx200n failures do not fault the returned Task; they reach callers only through
        /// DecryptCompleted's ErrorCode and Description, which stay 0 and null on success.
        /// asyncMethodName is cleared before the event fires, so a DecryptCompleted handler can
        /// start another DecryptAsync.
        /// </summary>
        public System.Threading.Tasks.Task DecryptAsync() {
            if (!rtk_pass) {
                sbx200c.a(816, typeof(Officedecryptor), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

            asyncMethodName = "DecryptAsync";
            return System.Threading.Tasks.Task.Factory.StartNew(() => {
                sbx200n ex = null;
                try {
                    
                    obj.ad();
                    
                } catch (sbx200n e) {
                    ex = e;
                } finally {
                    asyncMethodName = "";
                    if (DecryptCompleted != null) {
                        OfficedecryptorAsyncCompletedEventArgs e = new OfficedecryptorAsyncCompletedEventArgs();
                        // Any other exception type still runs this finally, raising
                        // DecryptCompleted with ErrorCode 0, and then faults the Task.
                        if (ex != null) {
                            e._ErrorCode = ex.a();
                            e._Description = ex.b();
                        }
                        DecryptCompleted(this, e);
                    }
                }
            });
        }

    }
}
