/*
 * Exposes symmetric encryption and decryption of byte arrays, files and streams, plus
 * Init/Update/Final incremental calls, as a component whose members forward almost everything to
 * one engine object, obj. Property accessors and synchronous operations call obj directly and
 * convert any sbx200n it throws into SecureBlackboxSymmetriccryptoException. Every operation first
 * runs a one-time check on rtk, guarded by rtk_pass. The Async variants run the same obj call on a
 * task, allow only one pending call per instance through asyncMethodName, and report their outcome
 * through a Completed event instead of throwing. The public Fire* methods raise the component's
 * events.
 */
namespace nsoftware.SecureBlackbox {
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using System.ComponentModel;
    using System.Runtime.InteropServices;


    /// <summary>
    /// Disposal releases lob and obj through Dispose(bool) and MyDispose. The sbx200gq and sbx200p
    /// interfaces are implemented by members this class exposes.
    /// </summary>
    public class Symmetriccrypto : IDisposable, sbx200gq, sbx200p {
        /// <summary>
        /// Engine instance behind every property and operation. It is created once in the
        /// constructor, receiving this instance and syncObj.
        /// </summary>
        private sbx200gr obj;
        /// <summary>
        /// Lock object created in the constructor and handed to obj. SyncRoot does not read this
        /// field; it asks obj instead.
        /// </summary>
        private System.Object syncObj;
        /// <summary>
        /// Both the parameterless and single-argument constructors chain to the two-argument
        /// constructor, passing null for whatever was omitted.
        /// </summary>
        public Symmetriccrypto():this(null, null) {}
        
        public Symmetriccrypto(string rtk):this(null, rtk) {}
        
        public Symmetriccrypto(System.ComponentModel.IContainer container):this(container, null) {}
        /// <summary>
        /// Empty while no async call is pending, otherwise holds the pending method's name. One
        /// field is shared by all six Async methods, so a pending EncryptAsync also blocks
        /// DecryptFileAsync. Each task clears it in its finally block.
        /// </summary>
        private string asyncMethodName = "";
        /// <summary>
        /// The component is added to the container before anything else, and sbx200f.a() runs
        /// before obj exists. The default settings go through the same obj setters the properties
        /// use: EncryptionAlgorithm "AES256", HashAlgorithm "SHA256", InputEncoding 0,
        /// MACAlgorithm, Mode 0, OutputEncoding 0, Padding 1, PayloadSize 0 and TagSize 16. An
        /// sbx200n thrown while applying them is caught and dropped, so construction still
        /// finishes.
        /// </summary>
        public Symmetriccrypto(System.ComponentModel.IContainer container, string rtk) {
            if (container != null)
                container.Add(this as System.ComponentModel.IComponent);
            sbx200f.a();
            try {
               syncObj = new System.Object();
               obj = new sbx200gr(this, syncObj);
               obj.a("AES256");
               obj.b("SHA256");
               obj.a(0);
               obj.c("");
               obj.c(0);
               obj.b(0);
               obj.d(1);
               obj.f(0);
               obj.e(16);
            } catch (sbx200n e) {}
            // When sbx200r.d() is true, rtk_pass is set and the rtk argument is not looked at at
            // all. This covers both a null and a non-null rtk.
            if (sbx200r.d()) {
                rtk_pass = true;
                return;
            }

            // A supplied key is stored, checked once here, and rtk_pass is set so later operations
            // skip their check. With a null rtk and sbx200r.d() false, rtk_pass stays false and
            // the first operation call performs the check instead.
            if (rtk != null) {
                this.rtk = rtk;
                sbx200c.a(404, typeof (Symmetriccrypto), rtk);
                rtk_pass = true;
                sbx200f.a(rtk);
                return;
            }

        }
    
        /// <summary>
        /// Only lob is set back to null; obj keeps its reference after being disposed.
        /// </summary>
        private void MyDispose() {
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }

            if (obj != null)
                obj.Dispose();
        }

        /// <summary>
        /// Key string. It stays null until it is set by the constructor, the RuntimeLicense setter,
        /// or a successful lookup in the RuntimeLicense getter.
        /// </summary>
        private string rtk;
        /// <summary>
        /// Once true, the check at the top of each operation is skipped for the rest of this
        /// instance's life. The RuntimeLicense setter does not reset it.
        /// </summary>
        private bool rtk_pass;
        
        private System.ComponentModel.License lob;

        static private readonly System.Object licenseManagerLock = new System.Object();
        
        [DefaultValue("")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        [Category("SymmetricCrypto")]

        public string RuntimeLicense {
            // A cached non-empty rtk is returned as is. Otherwise sbx200c.a is asked for one, and
            // any exception from that call is swallowed, leaving rtk null or empty. A non-empty
            // result is passed on to sbx200f.a, and a null rtk is reported as "".
            get {
                if (rtk != null && rtk.Length > 0) return rtk;
                try {
                    int rtk_check = 0;
                    rtk = sbx200c.a(404, typeof (Symmetriccrypto), ref rtk_check);
                } catch (Exception) {}

                if (! String.IsNullOrEmpty(rtk))  sbx200f.a(rtk);
                return rtk != null ? rtk : "";
            }

            // Three cases apply. The exact value "-" clears rtk and passes "" to sbx200f.a. A null
            // or empty value is ignored, keeping the previous key. Any other value replaces rtk
            // and is passed to sbx200f.a.
            set {
                if (value == "-") {
                    this.rtk = null;
                    sbx200f.a("");
                    return;
                }

                if (value != null && value.Length > 0) {
                    this.rtk = value;
                    sbx200f.a(rtk);
                }
            }
        }

        static object httpCtx = null;
        
        static object GetHttpContextBase() {
            return null;
        }

        static object GetHttpContext() {
            try {
                return httpCtx != null ? httpCtx : GetHttpContextBase();
            } catch {
                return null;
            }
        }

        /// <summary>
        /// Standard dispose pattern: resources are released only when disposing is true. A derived
        /// class can override this method to release its own resources as well.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing)
                MyDispose();
        }
    
        /// <summary>
        /// Releases through Dispose(true), then tells the runtime no finalization is needed for
        /// this instance.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;
        public delegate void OnSupercoreInterceptHandler(object sender, SymmetriccryptoSupercoreInterceptEventArgs e);
        [Description("Reports errors during encryption or decryption.")]
        public event OnErrorHandler OnError;
        public delegate void OnErrorHandler(object sender, SymmetriccryptoErrorEventArgs e);
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;
        public delegate void OnNotificationHandler(object sender, SymmetriccryptoNotificationEventArgs e);
        [Description("Reports the data encryption/decryption progress.")]
        public event OnProgressHandler OnProgress;
        public delegate void OnProgressHandler(object sender, SymmetriccryptoProgressEventArgs e);
        /// <summary>
        /// All six Completed events are raised from the finally block of the matching Async task,
        /// so they run on the task's thread. ErrorCode and Description are filled in only when obj
        /// threw an sbx200n.
        /// </summary>
        public event OnDecryptCompletedHandler DecryptCompleted;
        public delegate void OnDecryptCompletedHandler(object sender, SymmetriccryptoAsyncCompletedEventArgs e);
        public event OnDecryptFileCompletedHandler DecryptFileCompleted;
        public delegate void OnDecryptFileCompletedHandler(object sender, SymmetriccryptoAsyncCompletedEventArgs e);
        public event OnDecryptStreamCompletedHandler DecryptStreamCompleted;
        public delegate void OnDecryptStreamCompletedHandler(object sender, SymmetriccryptoAsyncCompletedEventArgs e);
        public event OnEncryptCompletedHandler EncryptCompleted;
        public delegate void OnEncryptCompletedHandler(object sender, SymmetriccryptoAsyncCompletedEventArgs e);
        public event OnEncryptFileCompletedHandler EncryptFileCompleted;
        public delegate void OnEncryptFileCompletedHandler(object sender, SymmetriccryptoAsyncCompletedEventArgs e);
        public event OnEncryptStreamCompletedHandler EncryptStreamCompleted;
        public delegate void OnEncryptStreamCompletedHandler(object sender, SymmetriccryptoAsyncCompletedEventArgs e);

        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public object SyncRoot { 
            // The getter reads obj.ft(), not the syncObj field. The setter depends on obj being an
            // sbx200t, since it casts obj before calling h.
            get { return obj.ft(); }
            set { ((sbx200t)obj).h(value); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)] 
        public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
            if (OnSupercoreIntercept != null) {
                SymmetriccryptoSupercoreInterceptEventArgs e = new SymmetriccryptoSupercoreInterceptEventArgs();
                e.Charset = obj.ar();
                e._opId = opId;
                e._id = id;
                e._obj = sbbObj;
                try {
                    OnSupercoreIntercept(this, e);
                } catch (Exception ex) {
                    sbx200n sbb_ex = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                    if (OnError != null) {
                        SymmetriccryptoErrorEventArgs err = new SymmetriccryptoErrorEventArgs();
                        err._ErrorCode = sbb_ex.a();
                        err._Description = sbb_ex.b();
                        OnError(this, err);
                    }
                    ((sbx200t)obj).a(sbb_ex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)] 
        public void FireError(int errorCode, string description) {
            if (OnError != null) {
                SymmetriccryptoErrorEventArgs e = new SymmetriccryptoErrorEventArgs();
                e.Charset = obj.ar();
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    OnError(this, e);
                } catch (Exception ex) {
                    sbx200n sbb_ex = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    ((sbx200t)obj).a(sbb_ex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)] 
        public void FireNotification(string eventID, string eventParam) {
            if (OnNotification != null) {
                SymmetriccryptoNotificationEventArgs e = new SymmetriccryptoNotificationEventArgs();
                e.Charset = obj.ar();
                e._EventID = eventID;
                e._EventParam = eventParam;
                try {
                    OnNotification(this, e);
                } catch (Exception ex) {
                    sbx200n sbb_ex = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
                    if (OnError != null) {
                        SymmetriccryptoErrorEventArgs err = new SymmetriccryptoErrorEventArgs();
                        err._ErrorCode = sbb_ex.a();
                        err._Description = sbb_ex.b();
                        OnError(this, err);
                    }
                    ((sbx200t)obj).a(sbb_ex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)] 
        public void FireProgress(long total, long current, bool[] cancel) {
            if (OnProgress != null) {
                SymmetriccryptoProgressEventArgs e = new SymmetriccryptoProgressEventArgs();
                e.Charset = obj.ar();
                e._Total = total;
                e._Current = current;
                e._Cancel = cancel[0];
                try {
                    OnProgress(this, e);
                } catch (Exception ex) {
                    sbx200n sbb_ex = new sbx200n(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
                    if (OnError != null) {
                        SymmetriccryptoErrorEventArgs err = new SymmetriccryptoErrorEventArgs();
                        err._ErrorCode = sbb_ex.a();
                        err._Description = sbb_ex.b();
                        OnError(this, err);
                    }
                    ((sbx200t)obj).a(sbb_ex);
                }
                cancel[0] = e._Cancel;
            }
        }
        
        
        [Category("SymmetricCrypto")]
        [Description("The key to use for the cryptographic operation.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CryptoKey Key {
            // Each read wraps obj's current sbx200bf in a new CryptoKey, so two reads give two
            // different wrapper objects. A null key from obj stays null.
            get {
                try {
                    sbx200bf ret = obj.z();
                    return ret != null ? new CryptoKey(ret) : null;
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        
            set {
                try {
                    // The ternary gives the argument a fixed type, so the correct obj.a overload
                    // is chosen even when value is null.
                    obj.a(value != null ? value.Unwrap() : null);
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        }
    
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeKey () {
            return Key != null;
        }

        
        [Category("SymmetricCrypto")]
        [Description("Provides Associated Data for AEAD algorithms.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public byte[] AssociatedData {
            // The getter returns obj.p() without copying it, while the setter stores a clone.
            // Later changes to the caller's array therefore do not reach obj.
            get {
                try {
                    return obj.p();
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        
            set {
                try {
                    obj.a(value != null ? (byte[])value.Clone() : null);
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        }

        
        [Category("SymmetricCrypto")]
        [ReadOnly(true)]
        [Browsable(true)]
        [Description("The block size of the chosen symmetric cipher.")]
        [DefaultValue(0)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int BlockSize {
            // Read-only and computed by obj, so the value depends on the current
            // EncryptionAlgorithm.
            get {
                try {
                    return obj.w();
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        }
        
        [Category("SymmetricCrypto")]
        [DefaultValue("AES256")]
        [Browsable(true)]
        [Description("The encryption algorithm to use for encrypting the data.")]
        public string EncryptionAlgorithm {
            get {
                try {
                    return obj.m();
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        
            set {
                try {
                    obj.a(value);
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        }

        
        [Category("SymmetricCrypto")]
        [DefaultValue("SHA256")]
        [Browsable(true)]
        [Description("The hash algorithm to use during encryption.")]
        public string HashAlgorithm {
            get {
                try {
                    return obj.n();
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        
            set {
                try {
                    obj.b(value);
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        }

        
        [Category("SymmetricCrypto")]
        [DefaultValue(SymmetriccryptoInputEncodings.cetDefault)]
        [Browsable(true)]
        [Description("The encoding to apply to the input data.")]
        public SymmetriccryptoInputEncodings InputEncoding {
            get {
                try {
                    // A plain cast in both directions with no range check here. An int outside the
                    // enum's defined names is passed through to obj unchanged, and obj decides
                    // whether to reject it.
                    return (SymmetriccryptoInputEncodings)obj.j();
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        
            set {
                try {
                    obj.a((int)value);
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        }

        
        [Category("SymmetricCrypto")]
        [DefaultValue(0)]
        [Browsable(true)]
        [ReadOnly(true)]
        [Description("Returns the cryptographic key size in bytes.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int KeySize {
            // Read-only, and like BlockSize it is reported by obj for the current algorithm.
            get {
                try {
                    return obj.x();
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        }

        
        [Category("SymmetricCrypto")]
        [DefaultValue("")]
        [Browsable(true)]
        [Description("The (H)MAC algorithm to use during encryption.")]
        public string MACAlgorithm {
            get {
                try {
                    return obj.o();
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        
            set {
                try {
                    obj.c(value);
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        }

        
        [Category("SymmetricCrypto")]
        [DefaultValue(SymmetriccryptoModes.scmDefault)]
        [Browsable(true)]
        [Description("Specifies the symmetric cipher mode of operation.")]
        public SymmetriccryptoModes Mode {
            get {
                try {
                    // Same unchecked int and enum cast as InputEncoding, using obj.r() to read and
                    // obj.c(int) to write.
                    return (SymmetriccryptoModes)obj.r();
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        
            set {
                try {
                    obj.c((int)value);
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        }

        
        [Category("SymmetricCrypto")]
        [Description("Specifies the Nonce value to employ.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public byte[] Nonce {
            get {
                try {
                    // Same ownership rule as AssociatedData: the setter clones the array, the
                    // getter returns obj's value directly.
                    return obj.t();
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        
            set {
                try {
                    obj.b(value != null ? (byte[])value.Clone() : null);
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        }

        
        [Category("SymmetricCrypto")]
        [DefaultValue(SymmetriccryptoOutputEncodings.cetDefault)]
        [Browsable(true)]
        [Description("The encoding to apply to the output data.")]
        public SymmetriccryptoOutputEncodings OutputEncoding {
            get {
                try {
                    // Unchecked enum cast over obj.k() and obj.b(int).
                    return (SymmetriccryptoOutputEncodings)obj.k();
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        
            set {
                try {
                    obj.b((int)value);
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        }

        
        [Category("SymmetricCrypto")]
        [DefaultValue(SymmetriccryptoPaddings.scpPKCS5)]
        [Browsable(true)]
        [Description("The padding type to apply to the encrypted data.")]
        public SymmetriccryptoPaddings Padding {
            get {
                try {
                    // Unchecked enum cast over obj.s() and obj.d(int). The constructor sets this
                    // to 1 through the same obj.d(int) call.
                    return (SymmetriccryptoPaddings)obj.s();
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        
            set {
                try {
                    obj.d((int)value);
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        }

        
        [Category("SymmetricCrypto")]
        [DefaultValue(0)]
        [Browsable(true)]
        [Description("Specifies the payload size, in bytes.")]
        public int PayloadSize {
            get {
                try {
                    // Forwarded to obj.v() and obj.f(int). Any range rule is enforced inside obj,
                    // not here.
                    return obj.v();
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        
            set {
                try {
                    obj.f(value);
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        }

        
        [Category("SymmetricCrypto")]
        [DefaultValue(false)]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("Returns true if the selected algorithms works as a stream cipher.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool StreamCipher {
            get {
                try {
                    // Read-only flag computed by obj for the current algorithm and mode.
                    return obj.y();
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        }

        
        [Category("SymmetricCrypto")]
        [DefaultValue(16)]
        [Browsable(true)]
        [Description("Specifies the AEAD tag size, in bytes.")]
        public int TagSize {
            get {
                try {
                    // Forwarded to obj.u() and obj.e(int). The constructor initialises it to 16
                    // through obj.e.
                    return obj.u();
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        
            set {
                try {
                    obj.e(value);
                } catch (sbx200n e) {
                    throw new SecureBlackboxSymmetriccryptoException(e);
                }
            }
        }
        
        
        /// <summary>
        /// The check on rtk runs even for configuration calls. Only the exact, case-sensitive
        /// string "NodeID" is answered by sbx200d.a() without touching obj. Any exception from that
        /// call is not wrapped. Every other string is passed to obj.ce.
        /// </summary>
        public string Config(string configurationString) { 
            if (!rtk_pass) {
                sbx200c.a(404, typeof (Symmetriccrypto), rtk);
                rtk_pass = true;
            }

            if (configurationString == "NodeID") return sbx200d.a();
            try {
                return obj.ce(configurationString); 
            } catch (sbx200n e) {
                throw new SecureBlackboxSymmetriccryptoException(e);
            }
        }
        public byte[] Decrypt(byte[] buffer) { 
            // Each operation runs this check on its first call per instance. rtk may still be null
            // here. The call sits outside the try, so an exception from it propagates unwrapped
            // and rtk_pass stays false, which means the next call tries again.
            if (!rtk_pass) {
                sbx200c.a(404, typeof (Symmetriccrypto), rtk);
                rtk_pass = true;
            }

            try {
                // One-shot decryption of the whole buffer, using the properties currently set on
                // obj.
                return obj.e(buffer); 
            } catch (sbx200n e) {
                throw new SecureBlackboxSymmetriccryptoException(e);
            }
        }
        /// <summary>
        /// The check on rtk and the busy test both run synchronously. A second call while one is
        /// pending throws InvalidOperationException before any task starts.
        /// </summary>
        public Task<byte[]> DecryptAsync(byte[] buffer) { 
            if (!rtk_pass) {
                sbx200c.a(404, typeof (Symmetriccrypto), rtk);
                rtk_pass = true;
            }

            if (!String.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
                asyncMethodName = "DecryptAsync";
                // An sbx200n from obj.e is captured, and the task completes with a null result
                // instead of faulting. The finally block clears asyncMethodName before raising
                // DecryptCompleted, so a handler can start another Async call. Any other exception
                // faults the task, but the event still fires, with no error details.
                return Task.Factory.StartNew<byte[]>(() => {
                sbx200n exception = null;
                byte[] ret = null;
                try {
                   ret = obj.e(buffer);
                   return ret;
                } catch (sbx200n ex) {
                    exception = ex;
                    return ret;
                } finally {
                    asyncMethodName = "";
                    if (this.DecryptCompleted != null) {
                        SymmetriccryptoAsyncCompletedEventArgs e = new SymmetriccryptoAsyncCompletedEventArgs();
                        if (exception != null) {
                            e._ErrorCode = exception.a();
                            e._Description = exception.b();
                        }
                        this.DecryptCompleted(this, e);
                    }
                }
            });
        }
        public void DecryptFile(string sourceFile, string destFile) { 
            if (!rtk_pass) {
                sbx200c.a(404, typeof (Symmetriccrypto), rtk);
                rtk_pass = true;
            }

            try {
                // obj.b is overloaded: this two-string form decrypts files, while obj.b(string)
                // sets HashAlgorithm and obj.b(int) sets OutputEncoding. Keep the argument types
                // exact when editing.
                obj.b(sourceFile, destFile); 
            } catch (sbx200n e) {
                throw new SecureBlackboxSymmetriccryptoException(e);
            }
        }
        public Task DecryptFileAsync(string sourceFile, string destFile) { 
            if (!rtk_pass) {
                sbx200c.a(404, typeof (Symmetriccrypto), rtk);
                rtk_pass = true;
            }

            if (!String.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
                asyncMethodName = "DecryptFileAsync";
                // Same busy-flag, capture and Completed-event pattern as DecryptAsync, with no
                // result value. A captured sbx200n leaves the task completed successfully, so
                // callers must inspect the DecryptFileCompleted args.
                return Task.Factory.StartNew(() => {
                sbx200n exception = null;
                try {
                    obj.b(sourceFile, destFile);
                    return;
                } catch (sbx200n ex) {
                    exception = ex;
                    return;
                } finally {
                    asyncMethodName = "";
                    if (this.DecryptFileCompleted != null) {
                        SymmetriccryptoAsyncCompletedEventArgs e = new SymmetriccryptoAsyncCompletedEventArgs();
                        if (exception != null) {
                            e._ErrorCode = exception.a();
                            e._Description = exception.b();
                        }
                        this.DecryptFileCompleted(this, e);
                    }
                }
            });
        }
        /// <summary>
        /// DecryptInit, DecryptUpdate and DecryptFinal are thin forwards to obj.al, obj.f(byte[])
        /// and obj.am. Any required call order and the state between the calls are kept inside obj.
        /// </summary>
        public byte[] DecryptFinal() { 
            if (!rtk_pass) {
                sbx200c.a(404, typeof (Symmetriccrypto), rtk);
                rtk_pass = true;
            }

            try {
                return obj.am(); 
            } catch (sbx200n e) {
                throw new SecureBlackboxSymmetriccryptoException(e);
            }
        }
        public void DecryptInit() { 
            if (!rtk_pass) {
                sbx200c.a(404, typeof (Symmetriccrypto), rtk);
                rtk_pass = true;
            }

            try {
                obj.al(); 
            } catch (sbx200n e) {
                throw new SecureBlackboxSymmetriccryptoException(e);
            }
        }
        public void DecryptStream(Stream sourceStream, Stream destStream) { 
            if (!rtk_pass) {
                sbx200c.a(404, typeof (Symmetriccrypto), rtk);
                rtk_pass = true;
            }

            try {
                // obj.d(Stream, Stream) decrypts streams. The same name with an int sets Padding,
                // and with a byte[] it is EncryptUpdate.
                obj.d(sourceStream, destStream); 
            } catch (sbx200n e) {
                throw new SecureBlackboxSymmetriccryptoException(e);
            }
        }
        public Task DecryptStreamAsync(Stream sourceStream, Stream destStream) { 
            if (!rtk_pass) {
                sbx200c.a(404, typeof (Symmetriccrypto), rtk);
                rtk_pass = true;
            }

            if (!String.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
                asyncMethodName = "DecryptStreamAsync";
                // Same pattern as DecryptFileAsync; the outcome is reported only through
                // DecryptStreamCompleted.
                return Task.Factory.StartNew(() => {
                sbx200n exception = null;
                try {
                    obj.d(sourceStream, destStream);
                    return;
                } catch (sbx200n ex) {
                    exception = ex;
                    return;
                } finally {
                    asyncMethodName = "";
                    if (this.DecryptStreamCompleted != null) {
                        SymmetriccryptoAsyncCompletedEventArgs e = new SymmetriccryptoAsyncCompletedEventArgs();
                        if (exception != null) {
                            e._ErrorCode = exception.a();
                            e._Description = exception.b();
                        }
                        this.DecryptStreamCompleted(this, e);
                    }
                }
            });
        }
        public byte[] DecryptUpdate(byte[] buffer) { 
            if (!rtk_pass) {
                sbx200c.a(404, typeof (Symmetriccrypto), rtk);
                rtk_pass = true;
            }

            try {
                // Returns whatever output obj.f produces for this chunk. It can differ in length
                // from the input, since obj may hold data back until DecryptFinal.
                return obj.f(buffer); 
            } catch (sbx200n e) {
                throw new SecureBlackboxSymmetriccryptoException(e);
            }
        }
        public byte[] Encrypt(byte[] buffer) { 
            if (!rtk_pass) {
                sbx200c.a(404, typeof (Symmetriccrypto), rtk);
                rtk_pass = true;
            }

            try {
                // obj.c is overloaded by argument type: byte[] encrypts here, a string sets
                // MACAlgorithm, an int sets Mode, and two Streams run EncryptStream.
                return obj.c(buffer); 
            } catch (sbx200n e) {
                throw new SecureBlackboxSymmetriccryptoException(e);
            }
        }
        public Task<byte[]> EncryptAsync(byte[] buffer) { 
            if (!rtk_pass) {
                sbx200c.a(404, typeof (Symmetriccrypto), rtk);
                rtk_pass = true;
            }

            if (!String.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
                asyncMethodName = "EncryptAsync";
                // Mirrors DecryptAsync: a captured sbx200n yields a null result and a completed
                // task. EncryptCompleted carries the error code and description.
                return Task.Factory.StartNew<byte[]>(() => {
                sbx200n exception = null;
                byte[] ret = null;
                try {
                   ret = obj.c(buffer);
                   return ret;
                } catch (sbx200n ex) {
                    exception = ex;
                    return ret;
                } finally {
                    asyncMethodName = "";
                    if (this.EncryptCompleted != null) {
                        SymmetriccryptoAsyncCompletedEventArgs e = new SymmetriccryptoAsyncCompletedEventArgs();
                        if (exception != null) {
                            e._ErrorCode = exception.a();
                            e._Description = exception.b();
                        }
                        this.EncryptCompleted(this, e);
                    }
                }
            });
        }
        public void EncryptFile(string sourceFile, string destFile) { 
            if (!rtk_pass) {
                sbx200c.a(404, typeof (Symmetriccrypto), rtk);
                rtk_pass = true;
            }

            try {
                // obj.a is the most overloaded member: a string sets EncryptionAlgorithm, an int
                // sets InputEncoding, a byte[] sets AssociatedData, the Key setter passes an
                // unwrapped key, and two strings encrypt files.
                obj.a(sourceFile, destFile); 
            } catch (sbx200n e) {
                throw new SecureBlackboxSymmetriccryptoException(e);
            }
        }
        public Task EncryptFileAsync(string sourceFile, string destFile) { 
            if (!rtk_pass) {
                sbx200c.a(404, typeof (Symmetriccrypto), rtk);
                rtk_pass = true;
            }

            if (!String.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
                asyncMethodName = "EncryptFileAsync";
                // Same busy-flag and event pattern as the other Async methods; failure from obj.a
                // is reported only through EncryptFileCompleted.
                return Task.Factory.StartNew(() => {
                sbx200n exception = null;
                try {
                    obj.a(sourceFile, destFile);
                    return;
                } catch (sbx200n ex) {
                    exception = ex;
                    return;
                } finally {
                    asyncMethodName = "";
                    if (this.EncryptFileCompleted != null) {
                        SymmetriccryptoAsyncCompletedEventArgs e = new SymmetriccryptoAsyncCompletedEventArgs();
                        if (exception != null) {
                            e._ErrorCode = exception.a();
                            e._Description = exception.b();
                        }
                        this.EncryptFileCompleted(this, e);
                    }
                }
            });
        }
        /// <summary>
        /// Forwards to obj.aj, which closes the incremental sequence started by EncryptInit
        /// (obj.ai) and fed by EncryptUpdate (obj.d(byte[])).
        /// </summary>
        public byte[] EncryptFinal() { 
            if (!rtk_pass) {
                sbx200c.a(404, typeof (Symmetriccrypto), rtk);
                rtk_pass = true;
            }

            try {
                return obj.aj(); 
            } catch (sbx200n e) {
                throw new SecureBlackboxSymmetriccryptoException(e);
            }
        }
        public void EncryptInit() { 
            if (!rtk_pass) {
                sbx200c.a(404, typeof (Symmetriccrypto), rtk);
                rtk_pass = true;
            }

            try {
                obj.ai(); 
            } catch (sbx200n e) {
                throw new SecureBlackboxSymmetriccryptoException(e);
            }
        }
        public void EncryptStream(Stream sourceStream, Stream destStream) { 
            if (!rtk_pass) {
                sbx200c.a(404, typeof (Symmetriccrypto), rtk);
                rtk_pass = true;
            }

            try {
                // Encrypts from sourceStream into destStream through obj.c(Stream, Stream);
                // positioning and closing of both streams are left to obj.
                obj.c(sourceStream, destStream); 
            } catch (sbx200n e) {
                throw new SecureBlackboxSymmetriccryptoException(e);
            }
        }
        public Task EncryptStreamAsync(Stream sourceStream, Stream destStream) { 
            if (!rtk_pass) {
                sbx200c.a(404, typeof (Symmetriccrypto), rtk);
                rtk_pass = true;
            }

            if (!String.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
                asyncMethodName = "EncryptStreamAsync";
                // Same pattern as EncryptFileAsync, reporting through EncryptStreamCompleted.
                return Task.Factory.StartNew(() => {
                sbx200n exception = null;
                try {
                    obj.c(sourceStream, destStream);
                    return;
                } catch (sbx200n ex) {
                    exception = ex;
                    return;
                } finally {
                    asyncMethodName = "";
                    if (this.EncryptStreamCompleted != null) {
                        SymmetriccryptoAsyncCompletedEventArgs e = new SymmetriccryptoAsyncCompletedEventArgs();
                        if (exception != null) {
                            e._ErrorCode = exception.a();
                            e._Description = exception.b();
                        }
                        this.EncryptStreamCompleted(this, e);
                    }
                }
            });
        }
        public byte[] EncryptUpdate(byte[] buffer) { 
            if (!rtk_pass) {
                sbx200c.a(404, typeof (Symmetriccrypto), rtk);
                rtk_pass = true;
            }

            try {
                // Returns obj's output for this chunk, which may be shorter or longer than buffer
                // depending on buffered data.
                return obj.d(buffer); 
            } catch (sbx200n e) {
                throw new SecureBlackboxSymmetriccryptoException(e);
            }
        }
    }

    [ComVisible(false)]
    public class AboutSymmetriccryptoTypeEditor : sbx200a {
        public AboutSymmetriccryptoTypeEditor() { }
    }

}
