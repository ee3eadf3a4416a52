/*
 * Wraps one sbx200eh object, held in obj, as a component; its attribute texts describe it as
 * validating the signatures of a PDF document. Callers configure it through property setters, run
 * Verify, GetSignedVersion or their Async forms, and then read results back through getters.
 * Nearly all properties forward to obj and rewrap any sbx200n as a SecureBlackbox exception. obj
 * is built with a reference to this instance, and the public Fire methods turn raw callback
 * arguments into event-args objects, raise the matching event and copy handler decisions back. A
 * one-time call guarded by rtk_pass runs before the first operation, and asyncMethodName blocks a
 * second async call while one is pending.
 */
namespace nsoftware.SecureBlackbox {
using System;
using System.IO;
  using System.ComponentModel;
using System.Threading.Tasks;
using System.Web;

    /// <summary>
    /// Implements IDisposable so that obj and lob are released through Dispose. sbx200eg and
    /// sbx200p are further interfaces. The Fire methods below are public but marked
    /// EditorBrowsable(Never), so outside code can call them while code completion hides them.
    /// </summary>
    public class Pdfverifier : IDisposable  , sbx200eg, sbx200p {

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
        /// Parameterless overload. Like the other two short overloads, it forwards to the
        /// two-argument constructor and passes null for anything it does not take, so all setup
        /// happens in one place.
        /// </summary>
        public Pdfverifier() : this(null, null) {
            
        }
        
        /// <summary>
        /// With an rtk given, the main constructor caches it and makes the one-time sbx200c.a call
        /// at once, so the first operation does not need to make it.
        /// </summary>
        public Pdfverifier(String rtk) : this(null, rtk) {
            
        }
        
        /// <summary>
        /// Registers with the container but leaves rtk null. The one-time call is therefore
        /// deferred to the first operation, unless sbx200r.d() returns true during construction.
        /// </summary>
        public Pdfverifier(IContainer container) : this(container, null) {
        }
        /// <summary>
        /// Holds the name of the async method whose task is still running, or "" when none is.
        /// GetSignedVersionAsync and VerifyAsync both check and set this one field, so while either
        /// is pending, a call to either one throws InvalidOperationException.
        /// </summary>
        private string asyncMethodName = "";
        
        public Pdfverifier(IContainer container, String rtk)
        {
            // The container is optional. When it is null, the instance is simply not registered
            // anywhere, and the rest of construction is the same.
            if(container != null) {
                container.Add(this as IComponent);
            }

            // The argumentless sbx200f.a() runs before obj exists. The same name is called with a
            // string later in this constructor and in RuntimeLicense.
            sbx200f.a();
            try {
                // syncObj must exist first because it is handed to the sbx200eh constructor
                // together with this. Every property, operation and Fire method below dereferences
                // the resulting obj.
                syncObj = new object();
                // Presets obj through the same members the setters use: b(false) as
                // IgnoreChainValidationErrors, s("") as InputFile, a(false) as OfflineMode, q("")
                // as Password, b("") as Profile, b(1) as the raw RevocationCheck value and a("")
                // as ValidationMoment. Overload resolution picks each target by argument type, so
                // b(false), b("") and b(1) are three different members.
                obj = new sbx200eh(this, syncObj);obj.b(false);obj.s("");obj.a(false);obj.q("");obj.b("");obj.b(1);obj.a("");
                
            } catch (sbx200n) { }
            

            // When sbx200r.d() is true, rtk_pass is set and the constructor returns before looking
            // at rtk. Even a non-null rtk argument is then neither cached nor passed on, and no
            // deferred call happens later.
            if (sbx200r.d()) {
                rtk_pass = true;
                return;
            }
            // With an explicit rtk, the value is cached and passed to sbx200c.a together with 792
            // and this type. rtk_pass is then set so that Config, Verify and the other operations
            // skip their own call. If neither branch runs, rtk_pass stays false and the first
            // operation makes the call with the rtk field.
            if (rtk != null) {
                this.rtk = rtk;
                sbx200c.a(792, typeof(Pdfverifier), rtk);
                rtk_pass = true;
                sbx200f.a(rtk);
                return;
            }
            
        }
        
        /// <summary>
        /// Releases lob first and clears that field, then disposes obj if it was created. In this
        /// file, only Dispose(bool) calls this method, and only when disposing is true.
        /// </summary>
        private void MyDispose()
        {

            // lob is set to null after disposal, so a repeated Dispose skips this step instead of
            // disposing it again.
            if (this.lob != null) {
                this.lob.Dispose();
                this.lob = null;
            }
            if (obj != null)
                obj.Dispose();
        }

        /// <summary>
        /// Reading returns the cached rtk when it is non-empty. Otherwise the getter asks sbx200c.a
        /// for a value, swallows any exception, and caches what comes back. Writing "-" clears the
        /// cache, any other non-empty string replaces it, and null or "" leaves it unchanged.
        /// </summary>
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Description("Runtime license key (derived automatically from the development license)."),
        Category("PDFVerifier"),
        DefaultValue(""),
        Browsable(false)
        ]
        public string RuntimeLicense {
            // Fast path. Once a non-empty value is cached, sbx200c.a and sbx200f.a are not called
            // again by reads.
            get {
                if (rtk != null && rtk.Length > 0)
                    return rtk;
                // The value written into sbb_dummy_ret_val is discarded; only the returned string
                // is used. An exception here leaves rtk as it was, which at this point is null or
                // empty.
                try {
                    int sbb_dummy_ret_val = 0;
                    rtk = sbx200c.a(792, typeof(Pdfverifier), ref sbb_dummy_ret_val);
                } catch (Exception) { }
                // A newly obtained non-empty value is forwarded to sbx200f.a, just as the
                // constructor and the setter do with a known rtk.
                if (!String.IsNullOrEmpty(rtk))
                    sbx200f.a(rtk);
                // Null is turned into "" for callers. An empty string from sbx200c.a is returned
                // as is, but because the fast path needs Length > 0, the next read queries
                // sbx200c.a again.
                if (rtk != null)
                    return rtk;
                return "";
            }
            set {
                // "-" acts as a reset marker. rtk goes back to null and sbx200f.a receives "", so
                // the next read of this property queries sbx200c.a again.
                if (value == "-") {
                    rtk = null;
                    sbx200f.a("");
                    return;
                }
                // Null or empty assignments are ignored, so setting "" does not remove a stored
                // value; only "-" does.
                if (value != null && value.Length > 0) {
                    rtk = value;
                    sbx200f.a(rtk);
                }
            }
        }
        
        /// <summary>
        /// disposing is true when called from Dispose(), and in that case MyDispose releases the
        /// owned objects; with false nothing is released. An override that does not call this base
        /// method skips MyDispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                MyDispose();

        }
        
        /// <summary>
        /// Runs Dispose(true), then tells the garbage collector not to run a finalizer for this
        /// instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Has an effect only when a handler is attached, because FireSupercoreIntercept, like
        /// every Fire method here, checks its event for null before building any arguments.
        /// </summary>
        [
        Description("Allows to work with underlying SBB component.")
        ] public event OnSupercoreInterceptHandler OnSupercoreIntercept;
        
        /// <summary>
        /// This event and the ones after it up to OnTLSCertValidate are raised by the Fire method
        /// of the same name. An exception from any of their handlers is caught, reported through
        /// OnError when subscribed, and handed to obj.a.
        /// </summary>
        [
        Description("Reports the completion of a certificate chain validation.")
        ] public event OnChainValidatedHandler OnChainValidated;
        
        [
        Description("Requests decryption information during decryption, signing, or validation.")
        ] public event OnDecryptionInfoNeededHandler OnDecryptionInfoNeeded;
        
        /// <summary>
        /// Raised directly by FireError. It is also raised by every other Fire method when that
        /// method's own handler throws, with ErrorCode and Description taken from the wrapping
        /// sbx200n.
        /// </summary>
        [
        Description("Information about errors during signing/validation.")
        ] public event OnErrorHandler OnError;
        
        [
        Description("This event notifies the application about an underlying control flow event.")
        ] public event OnNotificationHandler OnNotification;
        
        [
        Description("Provides recipient certificate details to the application.")
        ] public event OnRecipientFoundHandler OnRecipientFound;
        
        [
        Description("Signifies the start of signature validation.")
        ] public event OnSignatureFoundHandler OnSignatureFound;
        
        [
        Description("Marks the completion of the signature validation routine.")
        ] public event OnSignatureValidatedHandler OnSignatureValidated;
        
        [
        Description("Signifies the start of a timestamp validation routine.")
        ] public event OnTimestampFoundHandler OnTimestampFound;
        
        [
        Description("Reports the completion of the timestamp validation routine.")
        ] public event OnTimestampValidatedHandler OnTimestampValidated;
        
        [
        Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")
        ] public event OnTLSCertValidateHandler OnTLSCertValidate;
        
        /// <summary>
        /// Raised only at the end of GetSignedVersionAsync's task body. The synchronous
        /// GetSignedVersion never raises it.
        /// </summary>
        public event OnGetSignedVersionCompletedHandler GetSignedVersionCompleted;
          
        /// <summary>
        /// Raised only at the end of VerifyAsync's task body. The synchronous Verify never raises
        /// it.
        /// </summary>
        public event OnVerifyCompletedHandler VerifyCompleted;

        
        /// <summary>
        /// Neither accessor reads the syncObj field directly. The getter returns whatever obj.ft()
        /// gives, and the setter passes the value to obj through its sbx200t view.
        /// </summary>
        [
        Description("Gets or sets an object that can be used to synchronize access to this component."),
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public object SyncRoot {
            get {
                return (object) obj.ft();
            }
            // The cast needs obj's runtime type to be an sbx200t; otherwise the cast throws
            // InvalidCastException before h is reached.
            set {
                ((sbx200t)obj).h(value);            
            }
        }

    
        /// <summary>
        /// Builds the args with Charset from obj.ar() and copies opId, id and sbbObj unchanged. If
        /// the handler throws, the exception is wrapped in an sbx200n with code -1 and a message
        /// naming this event. It is then reported through OnError when subscribed, passed to obj.a,
        /// and not rethrown here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
            if (OnSupercoreIntercept != null) {
                PdfverifierSupercoreInterceptEventArgs e = new PdfverifierSupercoreInterceptEventArgs();
                e.Charset = obj.ar();e._opId = opId;e._id = id;e._obj = sbbObj;        
                try {
                    OnSupercoreIntercept(this, e);
                }
                catch (Exception e_) {
                    // e_ is kept as the inner source of s_. The -1 and the message go into s_, and
                    // the OnError args below copy their ErrorCode and Description from s_.a() and
                    // s_.b().
                    sbx200n s_ = new sbx200n(e_, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e_.Message);
                    if (OnError != null) {
                        PdfverifierErrorEventArgs e2_ = new PdfverifierErrorEventArgs();
                        e2_._ErrorCode = s_.a();e2_._Description = s_.b();
                        // OnError is called outside any try here. If an OnError handler throws,
                        // that exception leaves this method before obj.a(s_) runs.
                        OnError(this, e2_);
                    }
                    // The wrapped error goes back to obj after the OnError notification. Every
                    // Fire method except FireError uses this same two-step order.
                    obj.a(s_);
                }
            }
        }

        
        /// <summary>
        /// Follows the FireSupercoreIntercept pattern. The subject RDN and the two integer results
        /// are copied into the args as raw values, with no mapping or checks.
        /// </summary>
        [
          EditorBrowsable(EditorBrowsableState.Never)
        ]
        public void FireChainValidated(string subjectRDN, int validationResult, int validationDetails) {
            if (OnChainValidated != null) {
                PdfverifierChainValidatedEventArgs e = new PdfverifierChainValidatedEventArgs();
                e.Charset = obj.ar();e._SubjectRDN = subjectRDN;e._ValidationResult = validationResult;e._ValidationDetails = validationDetails;        
                try {
                    OnChainValidated(this, e);
                }
                catch (Exception e_) {
                    sbx200n s_ = new sbx200n(e_, -1, "An unhandled error occurred in the ChainValidated event handler: " + e_.Message);
                    if (OnError != null) {
                        PdfverifierErrorEventArgs e2_ = new PdfverifierErrorEventArgs();
                        e2_._ErrorCode = s_.a();e2_._Description = s_.b();
                        OnError(this, e2_);
                    }
                    obj.a(s_);
                }
            }
        }
        /// <summary>
        /// cancelDecryption is a one-element array used as an in/out flag: element 0 seeds the
        /// args, and afterwards it receives the args' final value. With a handler attached, an
        /// empty array throws IndexOutOfRangeException. With no handler, the array is neither read
        /// nor written.
        /// </summary>
        [
          EditorBrowsable(EditorBrowsableState.Never)
        ]
        public void FireDecryptionInfoNeeded(bool[] cancelDecryption) {
            if (OnDecryptionInfoNeeded != null) {
                PdfverifierDecryptionInfoNeededEventArgs e = new PdfverifierDecryptionInfoNeededEventArgs();
                e.Charset = obj.ar();e._CancelDecryption = cancelDecryption[0];        
                try {
                    OnDecryptionInfoNeeded(this, e);
                }
                catch (Exception e_) {
                    sbx200n s_ = new sbx200n(e_, -1, "An unhandled error occurred in the DecryptionInfoNeeded event handler: " + e_.Message);
                    if (OnError != null) {
                        PdfverifierErrorEventArgs e2_ = new PdfverifierErrorEventArgs();
                        e2_._ErrorCode = s_.a();e2_._Description = s_.b();
                        OnError(this, e2_);
                    }
                    obj.a(s_);
                }
                // The write-back comes after the try/catch, so it also happens when the handler
                // threw. For example, with {false} passed in and _CancelDecryption changed to true
                // before the throw, the caller sees {true} while the error is still reported.
                cancelDecryption[0] = e._CancelDecryption;
            }
        }
        /// <summary>
        /// Raises OnError with the given code and description. Its catch does not raise OnError
        /// again, so a throwing error handler cannot recurse; the wrapped exception only goes to
        /// obj.a.
        /// </summary>
        [
          EditorBrowsable(EditorBrowsableState.Never)
        ]
        public void FireError(int errorCode, string description) {
            if (OnError != null) {
                PdfverifierErrorEventArgs e = new PdfverifierErrorEventArgs();
                e.Charset = obj.ar();e._ErrorCode = errorCode;e._Description = description;        
                try {
                    OnError(this, e);
                }
                catch (Exception e_) {
                    sbx200n s_ = new sbx200n(e_, -1, "An unhandled error occurred in the Error event handler: " + e_.Message);
                    obj.a(s_);
                }
            }
        }
        /// <summary>
        /// eventID and eventParam pass through as plain strings. Handler failures take the usual
        /// wrap, report and forward path.
        /// </summary>
        [
          EditorBrowsable(EditorBrowsableState.Never)
        ]
        public void FireNotification(string eventID, string eventParam) {
            if (OnNotification != null) {
                PdfverifierNotificationEventArgs e = new PdfverifierNotificationEventArgs();
                e.Charset = obj.ar();e._EventID = eventID;e._EventParam = eventParam;        
                try {
                    OnNotification(this, e);
                }
                catch (Exception e_) {
                    sbx200n s_ = new sbx200n(e_, -1, "An unhandled error occurred in the Notification event handler: " + e_.Message);
                    if (OnError != null) {
                        PdfverifierErrorEventArgs e2_ = new PdfverifierErrorEventArgs();
                        e2_._ErrorCode = s_.a();e2_._Description = s_.b();
                        OnError(this, e2_);
                    }
                    obj.a(s_);
                }
            }
        }
        /// <summary>
        /// The byte arrays are placed in the args by reference, not copied. A handler that changes
        /// their contents changes the caller's arrays too.
        /// </summary>
        [
          EditorBrowsable(EditorBrowsableState.Never)
        ]
        public void FireRecipientFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound) {
            if (OnRecipientFound != null) {
                PdfverifierRecipientFoundEventArgs e = new PdfverifierRecipientFoundEventArgs();
                e.Charset = obj.ar();e._IssuerRDN = issuerRDN;e._SerialNumber = serialNumber;e._SubjectKeyID = subjectKeyID;e._CertFound = certFound;        
                try {
                    OnRecipientFound(this, e);
                }
                catch (Exception e_) {
                    sbx200n s_ = new sbx200n(e_, -1, "An unhandled error occurred in the RecipientFound event handler: " + e_.Message);
                    if (OnError != null) {
                        PdfverifierErrorEventArgs e2_ = new PdfverifierErrorEventArgs();
                        e2_._ErrorCode = s_.a();e2_._Description = s_.b();
                        OnError(this, e2_);
                    }
                    obj.a(s_);
                }
            }
        }
        /// <summary>
        /// Carries two independent in/out flags, each in a one-element array, seeded and copied
        /// back like in FireDecryptionInfoNeeded. For example, {true} and {true} come in; the
        /// handler leaves _ValidateSignature true and sets _ValidateChain false; after return the
        /// arrays hold {true} and {false}.
        /// </summary>
        [
          EditorBrowsable(EditorBrowsableState.Never)
        ]
        public void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
            if (OnSignatureFound != null) {
                PdfverifierSignatureFoundEventArgs e = new PdfverifierSignatureFoundEventArgs();
                e.Charset = obj.ar();e._IssuerRDN = issuerRDN;e._SerialNumber = serialNumber;e._SubjectKeyID = subjectKeyID;e._CertFound = certFound;e._ValidateSignature = validateSignature[0];e._ValidateChain = validateChain[0];        
                try {
                    OnSignatureFound(this, e);
                }
                catch (Exception e_) {
                    sbx200n s_ = new sbx200n(e_, -1, "An unhandled error occurred in the SignatureFound event handler: " + e_.Message);
                    if (OnError != null) {
                        PdfverifierErrorEventArgs e2_ = new PdfverifierErrorEventArgs();
                        e2_._ErrorCode = s_.a();e2_._Description = s_.b();
                        OnError(this, e2_);
                    }
                    obj.a(s_);
                }
                // Both flags are copied back after the catch, so decisions made before a handler
                // failure still reach the caller.
                validateSignature[0] = e._ValidateSignature;
                validateChain[0] = e._ValidateChain;
            }
        }
        /// <summary>
        /// Report-only event. Nothing flows back to the caller, and the byte arrays are shared by
        /// reference as in FireRecipientFound.
        /// </summary>
        [
          EditorBrowsable(EditorBrowsableState.Never)
        ]
        public void FireSignatureValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult) {
            if (OnSignatureValidated != null) {
                PdfverifierSignatureValidatedEventArgs e = new PdfverifierSignatureValidatedEventArgs();
                e.Charset = obj.ar();e._IssuerRDN = issuerRDN;e._SerialNumber = serialNumber;e._SubjectKeyID = subjectKeyID;e._ValidationResult = validationResult;        
                try {
                    OnSignatureValidated(this, e);
                }
                catch (Exception e_) {
                    sbx200n s_ = new sbx200n(e_, -1, "An unhandled error occurred in the SignatureValidated event handler: " + e_.Message);
                    if (OnError != null) {
                        PdfverifierErrorEventArgs e2_ = new PdfverifierErrorEventArgs();
                        e2_._ErrorCode = s_.a();e2_._Description = s_.b();
                        OnError(this, e2_);
                    }
                    obj.a(s_);
                }
            }
        }
        /// <summary>
        /// Same in/out pair as FireSignatureFound, with validateTimestamp in place of
        /// validateSignature. Both arrays must have at least one element when a handler is
        /// attached.
        /// </summary>
        [
          EditorBrowsable(EditorBrowsableState.Never)
        ]
        public void FireTimestampFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain) {
            if (OnTimestampFound != null) {
                PdfverifierTimestampFoundEventArgs e = new PdfverifierTimestampFoundEventArgs();
                e.Charset = obj.ar();e._IssuerRDN = issuerRDN;e._SerialNumber = serialNumber;e._SubjectKeyID = subjectKeyID;e._CertFound = certFound;e._ValidateTimestamp = validateTimestamp[0];e._ValidateChain = validateChain[0];        
                try {
                    OnTimestampFound(this, e);
                }
                catch (Exception e_) {
                    sbx200n s_ = new sbx200n(e_, -1, "An unhandled error occurred in the TimestampFound event handler: " + e_.Message);
                    if (OnError != null) {
                        PdfverifierErrorEventArgs e2_ = new PdfverifierErrorEventArgs();
                        e2_._ErrorCode = s_.a();e2_._Description = s_.b();
                        OnError(this, e2_);
                    }
                    obj.a(s_);
                }
                // Copied back after the catch in the same order as the seeding, whether or not the
                // handler threw.
                validateTimestamp[0] = e._ValidateTimestamp;
                validateChain[0] = e._ValidateChain;
            }
        }
        /// <summary>
        /// time arrives as a string and is stored unparsed. The result and the two chain values are
        /// copied as raw integers.
        /// </summary>
        [
          EditorBrowsable(EditorBrowsableState.Never)
        ]
        public void FireTimestampValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails) {
            if (OnTimestampValidated != null) {
                PdfverifierTimestampValidatedEventArgs e = new PdfverifierTimestampValidatedEventArgs();
                e.Charset = obj.ar();e._IssuerRDN = issuerRDN;e._SerialNumber = serialNumber;e._SubjectKeyID = subjectKeyID;e._Time = time;e._ValidationResult = validationResult;e._ChainValidationResult = chainValidationResult;e._ChainValidationDetails = chainValidationDetails;        
                try {
                    OnTimestampValidated(this, e);
                }
                catch (Exception e_) {
                    sbx200n s_ = new sbx200n(e_, -1, "An unhandled error occurred in the TimestampValidated event handler: " + e_.Message);
                    if (OnError != null) {
                        PdfverifierErrorEventArgs e2_ = new PdfverifierErrorEventArgs();
                        e2_._ErrorCode = s_.a();e2_._Description = s_.b();
                        OnError(this, e2_);
                    }
                    obj.a(s_);
                }
            }
        }
        /// <summary>
        /// accept is a one-element in/out flag. With no handler attached, accept[0] keeps whatever
        /// the caller put there, so the decision then stays with the caller's default.
        /// </summary>
        [
          EditorBrowsable(EditorBrowsableState.Never)
        ]
        public void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept) {
            if (OnTLSCertValidate != null) {
                PdfverifierTLSCertValidateEventArgs e = new PdfverifierTLSCertValidateEventArgs();
                e.Charset = obj.ar();e._ServerHostname = serverHostname;e._ServerIP = serverIP;e._Accept = accept[0];        
                try {
                    OnTLSCertValidate(this, e);
                }
                catch (Exception e_) {
                    sbx200n s_ = new sbx200n(e_, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + e_.Message);
                    if (OnError != null) {
                        PdfverifierErrorEventArgs e2_ = new PdfverifierErrorEventArgs();
                        e2_._ErrorCode = s_.a();e2_._Description = s_.b();
                        OnError(this, e2_);
                    }
                    obj.a(s_);
                }
                // The handler's final choice is copied back even when the handler threw after
                // changing it.
                accept[0] = e._Accept;
            }
        }

#region Events convenience artifacts

        /// <summary>
        /// In this file, each Fire method passes this component as sender. The two Completed
        /// delegates share PdfverifierAsyncCompletedEventArgs.
        /// </summary>
        public delegate void OnChainValidatedHandler(object sender, PdfverifierChainValidatedEventArgs e);
        public delegate void OnDecryptionInfoNeededHandler(object sender, PdfverifierDecryptionInfoNeededEventArgs e);
        public delegate void OnErrorHandler(object sender, PdfverifierErrorEventArgs e);
        public delegate void OnNotificationHandler(object sender, PdfverifierNotificationEventArgs e);
        public delegate void OnRecipientFoundHandler(object sender, PdfverifierRecipientFoundEventArgs e);
        public delegate void OnSignatureFoundHandler(object sender, PdfverifierSignatureFoundEventArgs e);
        public delegate void OnSignatureValidatedHandler(object sender, PdfverifierSignatureValidatedEventArgs e);
        public delegate void OnSupercoreInterceptHandler(object sender, PdfverifierSupercoreInterceptEventArgs e);
        public delegate void OnTLSCertValidateHandler(object sender, PdfverifierTLSCertValidateEventArgs e);
        public delegate void OnTimestampFoundHandler(object sender, PdfverifierTimestampFoundEventArgs e);
        public delegate void OnTimestampValidatedHandler(object sender, PdfverifierTimestampValidatedEventArgs e);
        public delegate void OnGetSignedVersionCompletedHandler (object sender, PdfverifierAsyncCompletedEventArgs e);  
        public delegate void OnVerifyCompletedHandler (object sender, PdfverifierAsyncCompletedEventArgs e);  

#endregion  

        
        /// <summary>
        /// The getter builds a new CertificateList around obj.p() on each read, or returns null if
        /// obj has none, so two reads give distinct wrappers. The list properties throw
        /// SecureBlackboxException, while the single-object and scalar ones throw
        /// SecureBlackboxPdfverifierException.
        /// </summary>
        [
        Description("The certificates that must be rejected as trust anchors."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Browsable( false )
        ]
        public CertificateList BlockedCertificates {
            get {
                try {
                    sbx200u expObj = obj.p();
                    return expObj == null ? null : new CertificateList(expObj, false, 0);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    // Passes the list's underlying object cast to sbx200u, or null for a null
                    // list. If GetUnderlyingObject returns another type, the cast throws
                    // InvalidCastException, which this catch does not handle.
                    obj.c((((value == null ? null : (sbx200u)value.GetUnderlyingObject()))));
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
        
        /// <summary>
        /// Getter-only. Its wrapper gets true as second argument, as do the other getter-only lists
        /// (CRLs, OCSPs, Signatures, TLSServerChain); the settable lists pass false.
        /// </summary>
        [
        Description("A collection of certificates included in the electronic signature."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Browsable( false )
        ]
        public CertificateList Certificates {
            get {
                try {
                    sbx200u expObj = obj.ag();
                    return expObj == null ? null : new CertificateList(expObj, true, 0);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
        /// <summary>
        /// Same shape as Certificates, but builds a CRLList over the sbx200ac that obj.ah()
        /// returns.
        /// </summary>
        [
        Description("A collection of certificate revocation lists embedded into the signature by the signer."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Browsable( false )
        ]
        public CRLList CRLs {
            get {
                try {
                    sbx200ac expObj = obj.ah();
                    return expObj == null ? null : new CRLList(expObj, true, 0);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
        
        /// <summary>
        /// Wraps obj.de() in a new Certificate on each read. The setter passes value.Unwrap(), or
        /// null for null. The name c is also used by the BlockedCertificates and InputStream
        /// setters, and the argument's static type decides which member runs.
        /// </summary>
        [
        Description("A decryption certificate."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable( false )
        ]
        public Certificate DecryptionCertificate {
            get {
                try {
                    sbx200w expObj = obj.de();
                    return expObj == null ? null : new Certificate(expObj);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
            set {
                try {
                    obj.c((value == null ? null : value.Unwrap()));
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        /// <summary>
        /// The designer serializes this property only while it is non-null. The check goes through
        /// the getter, so it can throw SecureBlackboxPdfverifierException.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeDecryptionCertificate() {  return DecryptionCertificate != null; }

        
        /// <summary>
        /// Settable list backed by obj.df() for reads and obj.k for writes, with the same null and
        /// cast rules as BlockedCertificates.
        /// </summary>
        [
        Description("A collection of decryption certificates."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Browsable( false )
        ]
        public CertificateList DecryptionCertificates {
            get {
                try {
                    sbx200u expObj = obj.df();
                    return expObj == null ? null : new CertificateList(expObj, false, 0);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.k((((value == null ? null : (sbx200u)value.GetUnderlyingObject()))));
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
        
        /// <summary>
        /// Reads obj.o() and writes through obj.b with an sbx200u. That b is a different overload
        /// from the bool, string and int forms used elsewhere.
        /// </summary>
        [
        Description("Additional certificates for chain validation."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Browsable( false )
        ]
        public CertificateList KnownCertificates {
            get {
                try {
                    sbx200u expObj = obj.o();
                    return expObj == null ? null : new CertificateList(expObj, false, 0);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.b((((value == null ? null : (sbx200u)value.GetUnderlyingObject()))));
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
        /// <summary>
        /// Reads obj.r() and writes through obj.a with an sbx200ac. Overload resolution on the cast
        /// keeps this apart from the other a members.
        /// </summary>
        [
        Description("Additional CRLs for chain validation."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Browsable( false )
        ]
        public CRLList KnownCRLs {
            get {
                try {
                    sbx200ac expObj = obj.r();
                    return expObj == null ? null : new CRLList(expObj, false, 0);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.a((((value == null ? null : (sbx200ac)value.GetUnderlyingObject()))));
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
        /// <summary>
        /// obj.s() with no argument reads this list. The one-argument s(string) used by InputFile
        /// is a different member, and writes here go to obj.a with an sbx200ad.
        /// </summary>
        [
        Description("Additional OCSP responses for chain validation."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Browsable( false )
        ]
        public OCSPResponseList KnownOCSPs {
            get {
                try {
                    sbx200ad expObj = obj.s();
                    return expObj == null ? null : new OCSPResponseList(expObj, false, 0);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.a((((value == null ? null : (sbx200ad)value.GetUnderlyingObject()))));
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
        /// <summary>
        /// Getter-only list over obj.ai(), wrapped with true like the other getter-only lists.
        /// </summary>
        [
        Description("A collection of OCSP responses embedded into the signature."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Browsable( false )
        ]
        public OCSPResponseList OCSPs {
            get {
                try {
                    sbx200ad expObj = obj.ai();
                    return expObj == null ? null : new OCSPResponseList(expObj, true, 0);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
        
        /// <summary>
        /// A new PDFPermissions wrapper is made on each read, and null is returned when obj.dc()
        /// has none. There is no setter.
        /// </summary>
        [
        Description("Contains the document permissions associated with the encryption."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable( false ),
        ReadOnly( true )
        ]
        public PDFPermissions Permissions {
            get {
                try {
                    sbx200ea expObj = obj.dc();
                    return expObj == null ? null : new PDFPermissions(expObj);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        /// <summary>
        /// Returning false means the designer never writes this value into generated code. The
        /// other ShouldSerialize methods below that return false do the same for their properties.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializePermissions() {  return false; }

        
        /// <summary>
        /// Getter-only, so the ProxySettings object cannot be replaced. It is still Browsable with
        /// Content visibility, while ShouldSerializeProxy returns false.
        /// </summary>
        [
        Description("The proxy server settings."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Browsable( true ),
        ReadOnly( true )
        ]
        public ProxySettings Proxy {
            get {
                try {
                    sbx200ae expObj = obj.am();
                    return expObj == null ? null : new ProxySettings(expObj);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeProxy() {  return false; }

        
        /// <summary>
        /// A new PDFSignature is wrapped around obj.u() on each read, and null is returned when obj
        /// has none.
        /// </summary>
        [
        Description("Contains the details of the signature that is currently being validated."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable( false ),
        ReadOnly( true )
        ]
        public PDFSignature Signature {
            get {
                try {
                    sbx200ef expObj = obj.u();
                    return expObj == null ? null : new PDFSignature(expObj);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSignature() {  return false; }

        
        /// <summary>
        /// Getter-only list over obj.t(). Each read yields a new PDFSignatureList wrapper.
        /// </summary>
        [
        Description("Provides details of all signatures found in the PDF document."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Browsable( false )
        ]
        public PDFSignatureList Signatures {
            get {
                try {
                    sbx200ei expObj = obj.t();
                    return expObj == null ? null : new PDFSignatureList(expObj, true, 0);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
        
        /// <summary>
        /// Wraps obj.af() on each read and returns null when obj gives none. There is no setter.
        /// </summary>
        [
        Description("The certificate of the signature creator."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable( false ),
        ReadOnly( true )
        ]
        public Certificate SigningCertificate {
            get {
                try {
                    sbx200w expObj = obj.af();
                    return expObj == null ? null : new Certificate(expObj);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSigningCertificate() {  return false; }

        
        /// <summary>
        /// Getter-only wrapper around obj.ao(), exposed in the property grid but never serialized.
        /// </summary>
        [
        Description("Manages network connection settings."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Browsable( true ),
        ReadOnly( true )
        ]
        public SocketSettings SocketSettings {
            get {
                try {
                    sbx200af expObj = obj.ao();
                    return expObj == null ? null : new SocketSettings(expObj);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSocketSettings() {  return false; }

        
        /// <summary>
        /// Wraps obj.w() in a new TimestampInfo on each read, or returns null.
        /// </summary>
        [
        Description("Contains the timestamp which is being validated."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable( false ),
        ReadOnly( true )
        ]
        public TimestampInfo Timestamp {
            get {
                try {
                    sbx200al expObj = obj.w();
                    return expObj == null ? null : new TimestampInfo(expObj);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeTimestamp() {  return false; }

        
        /// <summary>
        /// Settable list: reads obj.at() and writes through obj.d with an sbx200u, or with null for
        /// a null list.
        /// </summary>
        [
        Description("The TLS client certificate chain."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Browsable( false )
        ]
        public CertificateList TLSClientChain {
            get {
                try {
                    sbx200u expObj = obj.at();
                    return expObj == null ? null : new CertificateList(expObj, false, 0);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.d((((value == null ? null : (sbx200u)value.GetUnderlyingObject()))));
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
        
        /// <summary>
        /// Getter-only list over obj.au(), wrapped with true like the other getter-only lists.
        /// </summary>
        [
        Description("The TLS server's certificate chain."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Browsable( false )
        ]
        public CertificateList TLSServerChain {
            get {
                try {
                    sbx200u expObj = obj.au();
                    return expObj == null ? null : new CertificateList(expObj, true, 0);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
        
        [
        Description("Manages TLS layer settings."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Browsable( true ),
        ReadOnly( true )
        ]
        public TLSSettings TLSSettings {
            get {
                try {
                    // The @ prefix allows the C# keyword as to be used as a member name, so this
                    // calls obj's member named as.
                    sbx200ag expObj = obj.@as();
                    return expObj == null ? null : new TLSSettings(expObj);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeTLSSettings() {  return false; }

        
        /// <summary>
        /// Reads obj.n() and writes through obj.a with an sbx200u cast, which is yet another
        /// overload of a.
        /// </summary>
        [
        Description("A list of trusted certificates for chain validation."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Browsable( false )
        ]
        public CertificateList TrustedCertificates {
            get {
                try {
                    sbx200u expObj = obj.n();
                    return expObj == null ? null : new CertificateList(expObj, false, 0);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.a((((value == null ? null : (sbx200u)value.GetUnderlyingObject()))));
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
        /// <summary>
        /// Wraps obj.v() on each read and returns null when none is present.
        /// </summary>
        [
        Description("The certificate of the Time Stamping Authority."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable( false ),
        ReadOnly( true )
        ]
        public Certificate TSACertificate {
            get {
                try {
                    sbx200w expObj = obj.v();
                    return expObj == null ? null : new Certificate(expObj);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeTSACertificate() {  return false; }

        
        /// <summary>
        /// Passes obj.y() through unchanged. Like every scalar getter below, it only rewraps
        /// sbx200n.
        /// </summary>
        [
        Description("The cumulative validity of all signatures."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable( false ),
        ReadOnly( true ),
        DefaultValue( false )
        ]
        public bool AllSignaturesValid {
            get {
                try {
                    return obj.y();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        /// <summary>
        /// Raw integer from obj.ae(); no decoding happens here.
        /// </summary>
        [
        Description("The details of a certificate chain validation outcome."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable( false ),
        ReadOnly( true ),
        DefaultValue( 0 )
        ]
        public int ChainValidationDetails {
            get {
                try {
                    return obj.ae();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        /// <summary>
        /// The int from obj.ad() is cast without a range check. A number that matches no named
        /// member still comes back as that numeric value.
        /// </summary>
        [
        Description("The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable( false ),
        ReadOnly( true ),
        DefaultValue( PdfverifierChainValidationResults.cvtValid )
        ]
        public PdfverifierChainValidationResults ChainValidationResult {
            get {
                try {
                    return (PdfverifierChainValidationResults) obj.ad();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        /// <summary>
        /// The string from obj.aa() is returned as obj formats it; nothing here parses it.
        /// </summary>
        [
        Description("Returns a signature's claimed signing time."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable( false ),
        ReadOnly( true ),
        DefaultValue( "" )
        ]
        public String ClaimedSigningTime {
            get {
                try {
                    return obj.aa();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        /// <summary>
        /// Straight pass-through of obj.c5().
        /// </summary>
        [
        Description("Indicates if the PDF document is encrypted."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable( false ),
        ReadOnly( true ),
        DefaultValue( false )
        ]
        public bool Encrypted {
            get {
                try {
                    return obj.c5();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        /// <summary>
        /// Straight pass-through of obj.c7().
        /// </summary>
        [
        Description("The symmetric algorithm used to encrypt the document."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable( false ),
        ReadOnly( true ),
        DefaultValue( "" )
        ]
        public String EncryptionAlgorithm {
            get {
                try {
                    return obj.c7();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        /// <summary>
        /// Unchecked cast of obj.c6(), as with the other enum getters.
        /// </summary>
        [
        Description("The document encryption type."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable( false ),
        ReadOnly( true ),
        DefaultValue( PdfverifierEncryptionTypes.petPassword )
        ]
        public PdfverifierEncryptionTypes EncryptionType {
            get {
                try {
                    return (PdfverifierEncryptionTypes) obj.c6();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        /// <summary>
        /// The constructor presets obj.b(false), which agrees with DefaultValue(false).
        /// </summary>
        [
        Description("Makes the component tolerant to chain validation errors."),
        Category("PDFVerifier"),
        Browsable( true ),
        DefaultValue( false )
        ]
        public bool IgnoreChainValidationErrors {
            get {
                try {
                    return obj.m();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
            set {
                try {
                    obj.b((value));
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        /// <summary>
        /// The getter returns obj.dz() directly. The setter stores a copy of the caller's array.
        /// </summary>
        [
        Description("Use this property to pass the input to component in the byte array form."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable( false )
        ]
        public byte[] InputBytes {
            get {
                try {
                    return obj.dz();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
            // Clone copies the array, so edits the caller makes after assigning do not reach obj;
            // null passes through as null. The cast to sbx200j7.sbx200d8 selects the b overload
            // that takes the bytes.
            set {
                try {
                    ((sbx200j7.sbx200d8)obj).b((value == null ? null : (byte[])(value.Clone())));
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        /// <summary>
        /// Backed by obj.dx() and obj.s(string); the constructor presets "".
        /// </summary>
        [
        Description("A path to the signed PDF file."),
        Category("PDFVerifier"),
        Browsable( true ),
        DefaultValue( "" )
        ]
        public String InputFile {
            get {
                try {
                    return obj.dx();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
            set {
                try {
                    obj.s((value));
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        /// <summary>
        /// The same Stream object is handed to obj.c. Nothing in this class disposes it or changes
        /// its position.
        /// </summary>
        [
        Description("A stream containing the PDF document to be verified."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable( false ),
        DefaultValue( null )
        ]
        public Stream InputStream {
            get {
                try {
                    return obj.dy();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
            set {
                try {
                    obj.c(((value)));
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        /// <summary>
        /// Straight pass-through of obj.c8().
        /// </summary>
        [
        Description("Indicates if the document metadata is encrypted."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable( false ),
        ReadOnly( true ),
        DefaultValue( true )
        ]
        public bool MetadataEncrypted {
            get {
                try {
                    return obj.c8();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        /// <summary>
        /// Backed by obj.h() and obj.a(bool); the constructor presets false.
        /// </summary>
        [
        Description("Switches the component to the offline mode."),
        Category("PDFVerifier"),
        Browsable( true ),
        DefaultValue( false )
        ]
        public bool OfflineMode {
            get {
                try {
                    return obj.h();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
            set {
                try {
                    obj.a(value);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        /// <summary>
        /// Backed by obj.dd() and obj.q(string); the constructor presets "".
        /// </summary>
        [
        Description("The decryption password."),
        Category("PDFVerifier"),
        Browsable( true ),
        DefaultValue( "" )
        ]
        public String Password {
            get {
                try {
                    return obj.dd();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
            set {
                try {
                    obj.q((value));
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        /// <summary>
        /// Backed by obj.av() and obj.b(string); the constructor presets "".
        /// </summary>
        [
        Description("Specifies a pre-defined profile to apply when creating the signature."),
        Category("PDFVerifier"),
        Browsable( true ),
        DefaultValue( "" )
        ]
        public String Profile {
            get {
                try {
                    return obj.av();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
            set {
                try {
                    obj.b((value));
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        /// <summary>
        /// Unchecked cast of obj.al(), so values outside the named members pass through.
        /// </summary>
        [
        Description("Indicates a qualified electronic signature."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable( false ),
        ReadOnly( true ),
        DefaultValue( PdfverifierQualifieds.sqsUnknown )
        ]
        public PdfverifierQualifieds Qualified {
            get {
                try {
                    return (PdfverifierQualifieds) obj.al();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        /// <summary>
        /// The setter converts the enum to int for obj.b(int), the same member the constructor
        /// calls with 1. The getter casts obj.k() back without checking.
        /// </summary>
        [
        Description("Specifies the kind(s) of revocation check to perform."),
        Category("PDFVerifier"),
        Browsable( true ),
        DefaultValue( PdfverifierRevocationChecks.crcAuto )
        ]
        public PdfverifierRevocationChecks RevocationCheck {
            get {
                try {
                    return (PdfverifierRevocationChecks) obj.k();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
            set {
                try {
                    obj.b(((int)value));
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        /// <summary>
        /// Unchecked cast of obj.x().
        /// </summary>
        [
        Description("The signature validation result."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable( false ),
        ReadOnly( true ),
        DefaultValue( PdfverifierSignatureValidationResults.svtValid )
        ]
        public PdfverifierSignatureValidationResults SignatureValidationResult {
            get {
                try {
                    return (PdfverifierSignatureValidationResults) obj.x();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        /// <summary>
        /// Straight pass-through of obj.ac().
        /// </summary>
        [
        Description("Indicates whether or not the signature is timestamped."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable( false ),
        ReadOnly( true ),
        DefaultValue( false )
        ]
        public bool Timestamped {
            get {
                try {
                    return obj.ac();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        /// <summary>
        /// Returns obj.ab() as an unparsed string.
        /// </summary>
        [
        Description("Contains the certified signing time."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable( false ),
        ReadOnly( true ),
        DefaultValue( "" )
        ]
        public String ValidatedSigningTime {
            get {
                try {
                    return obj.ab();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        /// <summary>
        /// Returns obj.z() as one string.
        /// </summary>
        [
        Description("Contains the complete log of the certificate validation routine."),
        Category("PDFVerifier"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable( false ),
        ReadOnly( true ),
        DefaultValue( "" )
        ]
        public String ValidationLog {
            get {
                try {
                    return obj.z();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }
        
        /// <summary>
        /// Backed by obj.g() and obj.a(string); the constructor presets "".
        /// </summary>
        [
        Description("The time point at which signature validity is to be established."),
        Category("PDFVerifier"),
        Browsable( true ),
        DefaultValue( "" )
        ]
        public String ValidationMoment {
            get {
                try {
                    return obj.g();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
            set {
                try {
                    obj.a((value));
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfverifierException(ex);
                }
            }
        }

        
        /// <summary>
        /// Makes the deferred one-time call first. The exact string "NodeID" is answered by
        /// sbx200d.a() without reaching obj, and because == compares ordinally, "nodeid" goes on to
        /// obj.ce like any other string.
        /// </summary>
        public String Config(String configurationString) {
            // Same guard as at the top of each operation: if neither the constructor nor an
            // earlier call made it, sbx200c.a runs once with the current rtk, and rtk_pass then
            // stays true.
            if (!rtk_pass) {
                sbx200c.a(792, typeof(Pdfverifier), rtk);
                rtk_pass = true;
            }
            if (configurationString == "NodeID") return sbx200d.a();
            try {
                return obj.ce(configurationString);
            }
            catch (sbx200n e) {
                throw new SecureBlackboxPdfverifierException(e);
            }
        }
        
        
        /// <summary>
        /// Passes sigIndex and filename to obj.a(int, string) without checks of its own; any
        /// sbx200n comes back as SecureBlackboxPdfverifierException.
        /// </summary>
        public void GetSignedVersion(int sigIndex, String filename) {
            if (!rtk_pass) {
                sbx200c.a(792, typeof(Pdfverifier), rtk);
                rtk_pass = true;
            }
            try {
                obj.a(sigIndex, (filename));
            }
            catch (sbx200n e) {
                throw new SecureBlackboxPdfverifierException(e);
            }
        }
        /// <summary>
        /// The sbx200n failures are caught inside the task, so the returned Task still completes
        /// normally. The error code and description reach the caller only through
        /// GetSignedVersionCompleted.
        /// </summary>
        public Task GetSignedVersionAsync(int sigIndex, String filename) {
            if (!rtk_pass) {
                sbx200c.a(792, typeof(Pdfverifier), rtk);
                rtk_pass = true;
            }
            // The check and the assignment happen on the calling thread before the task starts. A
            // second call made after this method returns, and before the task body clears the
            // name, throws.
            if (asyncMethodName != "") {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "GetSignedVersionAsync";
            // Other exception types are not caught. The finally block still clears the name and
            // raises the event with no error fields, and the exception then faults the returned
            // Task.
            return Task.Factory.StartNew(() => {
            sbx200n exc = null;
            try {
                obj.a(sigIndex, (filename));
                
                }
            catch (sbx200n e) {
                exc = e;
                
            }
            finally {
                // The name is cleared before the completion event fires, so a handler may start
                // another async call from inside the event.
                asyncMethodName = "";
                if (GetSignedVersionCompleted != null) {
                    PdfverifierAsyncCompletedEventArgs e2 = new PdfverifierAsyncCompletedEventArgs();
                    // Error fields are filled only when an sbx200n was caught; on success they
                    // keep the args' defaults.
                    if (exc != null) {
                        e2._ErrorCode = exc.a();
                        e2._Description = exc.b();
                    }
                    GetSignedVersionCompleted(this, e2);
                }
            }
            });
        }
        
        /// <summary>
        /// Runs obj.ax() on the calling thread. The result properties are getters on obj, so
        /// afterwards they reflect whatever obj holds.
        /// </summary>
        public void Verify() {
            if (!rtk_pass) {
                sbx200c.a(792, typeof(Pdfverifier), rtk);
                rtk_pass = true;
            }
            try {
                obj.ax();
            }
            catch (sbx200n e) {
                throw new SecureBlackboxPdfverifierException(e);
            }
        }
        /// <summary>
        /// Mirrors GetSignedVersionAsync but runs obj.ax() and raises VerifyCompleted. Because both
        /// methods share asyncMethodName, a pending call to either one blocks the other.
        /// </summary>
        public Task VerifyAsync() {
            if (!rtk_pass) {
                sbx200c.a(792, typeof(Pdfverifier), rtk);
                rtk_pass = true;
            }
            // Rejects the call while any async operation of this instance is still pending, and
            // names that operation in the message.
            if (asyncMethodName != "") {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "VerifyAsync";
            return Task.Factory.StartNew(() => {
            sbx200n exc = null;
            try {
                obj.ax();
                
                }
            catch (sbx200n e) {
                exc = e;
                
            }
            finally {
                // Cleared before VerifyCompleted fires, so the handler can start another async
                // call.
                asyncMethodName = "";
                if (VerifyCompleted != null) {
                    PdfverifierAsyncCompletedEventArgs e2 = new PdfverifierAsyncCompletedEventArgs();
                    if (exc != null) {
                        e2._ErrorCode = exc.a();
                        e2._Description = exc.b();
                    }
                    VerifyCompleted(this, e2);
                }
            }
            });
        }


  

            /// <summary>
            /// Created once in the constructor and used by nearly every member: the properties
            /// forward to it, the Fire methods take Charset and hand errors to it, and MyDispose
            /// disposes it.
            /// </summary>
            private sbx200eh obj;
      /// <summary>
      /// Created in the constructor only to be passed to sbx200eh.
      /// </summary>
      private object syncObj;
      /// <summary>
      /// Cached string for RuntimeLicense. It is also what the deferred one-time call passes, and
      /// it may be null.
      /// </summary>
      private string rtk;
      /// <summary>
      /// Becomes true once the constructor or the first operation has made the one-time sbx200c.a
      /// call, or when sbx200r.d() was true; it is never reset to false.
      /// </summary>
      private bool rtk_pass;
      /// <summary>
      /// In this file lob is only disposed and cleared by MyDispose.
      /// </summary>
      private System.ComponentModel.License lob;
      private static readonly object licenseManagerLock = new object();
      private static object httpCtx = null;
      
    }
}
