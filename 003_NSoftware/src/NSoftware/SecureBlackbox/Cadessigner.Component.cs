/*
 * Exposes a CAdES signing component as a .NET class by forwarding every property, operation and
 * event to one inner object held in obj, which the constructor builds together with a lock object
 * and a set of starting values. Property accessors and operation methods turn the inner object's
 * sbx200n failures into public exception types. The public Fire methods build event arguments,
 * raise .NET events and route exceptions thrown by user handlers to OnError and to the inner
 * object. Each operation method first runs a runtime-key step that rtk_pass limits to one
 * successful run per instance. The Async variants run the same inner calls on a task, report
 * through Completed events, and share asyncMethodName so that only one runs at a time per
 * instance.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
   /// <summary>
   /// The Cadessigner class that wraps SBB Business Components with a convenient interface.
   /// </summary>
   ///
   /// <remarks>
   /// <span id="__sections"><table><tr><th colspan="2">Runtime Licensing and Trial use</th></tr><tr><td width="50%"><b>RuntimeLicense property</b></td><td>An optional run-time license key.</td></tr></table><br></span>
   /// </remarks>
   public class Cadessigner : IDisposable, sbx200aw, sbx200p {
      // mandatory fields
      private sbx200ax obj;
      /// <summary>
      /// Lock object created in the constructor and handed to the inner object when it is built;
      /// nothing else in this class reads it.
      /// </summary>
      private object syncObj;
      /// <summary>
      /// Runtime key from the constructor or the RuntimeLicense setter; it stays null until one of
      /// them supplies a value, and it is the value every operation method passes to the deferred
      /// key step.
      /// </summary>
      private string rtk;
      /// <summary>
      /// Becomes true once the runtime-key step has run or is skipped by the constructor. Operation
      /// methods test it, so the step runs once per instance; if the step throws, the flag stays
      /// false and the next call tries again.
      /// </summary>
      private bool rtk_pass;
      /// <summary>
      /// Only MyDispose touches this field, disposing it and clearing it when it is set; no code in
      /// this class assigns it.
      /// </summary>
      private System.ComponentModel.License lob;

      private static readonly object licenseManagerLock = new object();
      /// <summary>
      /// Starts as null and no code in this class assigns it, so GetHttpContext always takes its
      /// fallback branch.
      /// </summary>
      private static object httpCtx = null;

      /// <summary>
      /// Unconditionally returns null; it serves as the fallback for GetHttpContext.
      /// </summary>
      private static object GetHttpContextBase() {
         return null;
      }

      /// <summary>
      /// Returns the static httpCtx when it is set, otherwise the fallback; an exception during the
      /// lookup yields null instead of propagating. With httpCtx null, both branches give null.
      /// </summary>
      private static object GetHttpContext() {
         try {
            object ctx = Cadessigner.httpCtx;
            return ctx == null? GetHttpContextBase() : ctx;
         }
         catch {
            return null;
         }
      }


      /// <summary>
      /// Creates an instance of the class.
      /// </summary>
      public Cadessigner() : this(null, null) {
      }

      /// <summary>
      /// Creates an instance of the class.
      /// </summary>
      public Cadessigner(string rtk) : this(null, rtk) {
      }

      /// <summary>
      /// Creates an instance of the class.
      /// </summary>
      public Cadessigner(IContainer container) : this(container, null) {
      }

      /// <summary>
      /// Creates an instance of the class.
      /// </summary>
      public Cadessigner(IContainer container, string rtk) {
         // Registration with a designer container happens only when a container is given; the
         // constructors taking no argument or only a key pass null and skip it.
         if (container != null) container.Add(this as System.ComponentModel.IComponent);


         // This zero-argument overload is called before the inner object exists; the overload that
         // takes a key string is used later by this constructor and by RuntimeLicense.
         sbx200f.a();

         // An sbx200n thrown anywhere in this block is caught and dropped, so the instance is
         // still constructed; any starting values after the failing call are then not applied.
         try {
            syncObj = new System.Object();

            // The inner object receives this instance and syncObj, and every property, operation
            // and Fire path below goes through it.
            obj = new sbx200ax(this, syncObj);

            // Starting values go through the same inner calls the property setters use: p is
            // called by ClaimedSigningTime, t by DataFile, o by HashAlgorithm, v(bool) by
            // IgnoreChainValidationErrors, r by InputFile, w by OfflineMode, s by OutputFile,
            // v(string) by PolicyHash, x by PolicyHashAlgorithm, u by PolicyID, y by PolicyURI,
            // h(string) by Profile, f by RevocationCheck, a(int) by SignatureIndex and q by
            // TimestampServer. The strings, the false flags, "SHA256" and 0 match those
            // properties' DefaultValue attributes.
            obj.p("");
            obj.t("");
            obj.o("SHA256");
            obj.v(false);
            obj.r("");
            obj.w(false);
            obj.s("");
            obj.v("");
            obj.x("SHA256");
            obj.u("");
            obj.y("");
            obj.h("");
            // f(1) is the call RevocationCheck's setter makes with the enum cast to int, so that
            // property starts at whichever CadessignerRevocationChecks member has the value 1.
            obj.f(1);
            obj.a(0);
            obj.q("");
         } catch (sbx200n e) {}

         // When sbx200r.d() is true, the rtk argument is neither stored nor passed on, and
         // rtk_pass is set so the operation methods skip their deferred step as well.
         if (sbx200r.d()) {

            rtk_pass = true;
         }
         else {
            // A null rtk leaves rtk_pass false, so the first operation method runs the step with
            // whatever this.rtk holds at that moment, for example a key assigned through
            // RuntimeLicense after construction.
            if (rtk != null) {
               this.rtk = rtk;
               // The key is stored first, and rtk_pass is set only after this call returns; if the
               // call throws, the exception leaves the constructor and the last two lines do not
               // run.
               sbx200c.a(281, typeof(Cadessigner), rtk);
               rtk_pass = true;
               sbx200f.a(rtk);
            }
         }
      }

      /// <summary>
      /// Releases lob first, then the inner object. obj is disposed but not cleared, so a second
      /// Dispose reaches obj.Dispose again, and accessors used after disposal still call into the
      /// disposed object.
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

      /// <summary>
      /// Runtime license key (derived automatically from the development license).
      /// </summary>
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      [Description("Runtime license key (derived automatically from the development license).")]
      [Browsable(false)]
      [Category("CAdESSigner")]
      [DefaultValue("")]
      public string RuntimeLicense {
         // A stored non-empty key is returned unchanged. Otherwise the getter asks sbx200c.a for
         // one and keeps the result in rtk, so a later read takes this first branch whenever that
         // result is non-empty.
         get {
            if (this.rtk != null && this.rtk.Length > 0) return this.rtk;

            // Any exception from the lookup is dropped, leaving rtk as it was, and the getter
            // still goes on to return a string.
            try {
               int found = 0;
               rtk = sbx200c.a(281, typeof(Cadessigner), ref found);
            } catch (System.Exception e) {}
            if (!string.IsNullOrEmpty(rtk))
               sbx200f.a(rtk);
            // Null becomes "", so the getter never returns null.
            return rtk != null ? rtk : "";
         }
         // Three cases: "-" clears the stored key and passes "" on; any other non-empty value is
         // stored and passed on; null and "" are ignored, keeping the previous key. The setter
         // never touches rtk_pass, so once the deferred step has run, a new key is not handed to
         // sbx200c.a by the operation methods.
         set {
            if (value == "-") {
               rtk = null;
               sbx200f.a("");
            }
            else if (value != null && value.Length > 0) {
               rtk = value;
               sbx200f.a(rtk);
            }
         }
      }

      /// <summary>
      /// Only the disposing path does any work; a call with false does nothing.
      /// </summary>
      protected virtual void Dispose(bool disposing) {
         if (disposing) {
            MyDispose();

         }
      }

      /// <summary>
      /// Runs the managed cleanup and then tells the garbage collector that no finalizer call is
      /// needed for this object.
      /// </summary>
      public void Dispose() {
         Dispose(true);
         System.GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Each event has its own nested delegate type taking the sender and that event's own
      /// argument class.
      /// </summary>
      public delegate void OnSupercoreInterceptHandler(object sender, CadessignerSupercoreInterceptEventArgs e);

      /// <summary>
      /// Allows to work with underlying SBB component.
      /// </summary>
      [Description("Allows to work with underlying SBB component.")]
      public event OnSupercoreInterceptHandler OnSupercoreIntercept;

      public delegate void OnErrorHandler(object sender, CadessignerErrorEventArgs e);

      /// <summary>
      /// Information about errors during CAdES signing.
      /// </summary>
      [Description("Information about errors during CAdES signing.")]
      public event OnErrorHandler OnError;

      public delegate void OnExternalSignHandler(object sender, CadessignerExternalSignEventArgs e);

      /// <summary>
      /// Handles remote or external signing initiated by the SignExternal method or other source.
      /// </summary>
      [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
      public event OnExternalSignHandler OnExternalSign;

      public delegate void OnNotificationHandler(object sender, CadessignerNotificationEventArgs e);

      /// <summary>
      /// This event notifies the application about an underlying control flow event.
      /// </summary>
      [Description("This event notifies the application about an underlying control flow event.")]
      public event OnNotificationHandler OnNotification;

      public delegate void OnTLSCertValidateHandler(object sender, CadessignerTLSCertValidateEventArgs e);

      /// <summary>
      /// This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
      /// </summary>
      [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
      public event OnTLSCertValidateHandler OnTLSCertValidate;

      /// <summary>
      /// The Completed events have no designer description. Each is raised only from the finally
      /// block of its matching Async method, on the thread running that task.
      /// </summary>
      public delegate void OnArchiveCompletedHandler(object sender, CadessignerAsyncCompletedEventArgs e);

      public event OnArchiveCompletedHandler ArchiveCompleted;
 
      public delegate void OnCountersignCompletedHandler(object sender, CadessignerAsyncCompletedEventArgs e);

      public event OnCountersignCompletedHandler CountersignCompleted;
 
      public delegate void OnCountersignExternalCompletedHandler(object sender, CadessignerAsyncCompletedEventArgs e);

      public event OnCountersignExternalCompletedHandler CountersignExternalCompleted;
 
      public delegate void OnSignCompletedHandler(object sender, CadessignerAsyncCompletedEventArgs e);

      public event OnSignCompletedHandler SignCompleted;
 
      public delegate void OnSignExternalCompletedHandler(object sender, CadessignerAsyncCompletedEventArgs e);

      public event OnSignExternalCompletedHandler SignExternalCompleted;
 
      public delegate void OnTimestampCompletedHandler(object sender, CadessignerAsyncCompletedEventArgs e);

      public event OnTimestampCompletedHandler TimestampCompleted;
 
      public delegate void OnUpgradeCompletedHandler(object sender, CadessignerAsyncCompletedEventArgs e);

      public event OnUpgradeCompletedHandler UpgradeCompleted;
 

      /// <summary>
      /// The getter returns obj.ft() and the setter hands the value to obj.h. Because the value is
      /// typed object, the call binds to the object overload of h, not the string overload that
      /// Profile's setter reaches; the static type of the argument decides which inner setter runs.
      /// </summary>
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      [Description("Gets or sets an object that can be used to synchronize access to this component.")]
      [Browsable(false)]
      public object SyncRoot {
         get {
            return obj.ft();
         }
         set {
            obj.h(value);
         }
      }

      /// <summary>
      /// Public but hidden from editor completion. All Fire methods share this pattern: with no
      /// handler attached they do nothing; otherwise they copy the arguments, plus the inner
      /// object's ar() value as Charset, into fresh event args, call the handler, and turn any
      /// exception it throws into an sbx200n with code -1 whose message carries the handler's
      /// message.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
         if (OnSupercoreIntercept != null) {
            CadessignerSupercoreInterceptEventArgs e = new CadessignerSupercoreInterceptEventArgs();
            e.Charset = obj.ar();
            e._opId = opId;
            e._id = id;
            e._obj = sbbObj;
            try {
               OnSupercoreIntercept(this, e);
            } catch (System.Exception ex) {
               // The wrapped exception is first reported to OnError subscribers, with code and
               // description read back through ee.a() and ee.b(), and is then passed to obj.a;
               // this method does not rethrow it itself.
               sbx200n ee = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
               if (OnError != null) {
                  CadessignerErrorEventArgs err = new CadessignerErrorEventArgs();
                  err._ErrorCode = ee.a();
                  err._Description = ee.b();
                  OnError(this, err);
               }
               obj.a(ee);
            }
         }
      }

      /// <summary>
      /// Unlike the other Fire methods, a failure inside the Error handler is not sent back through
      /// OnError, which would call the same failing handler again; it goes straight to obj.a.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      public void FireError(int errorCode, string description) {
         if (OnError != null) {
            CadessignerErrorEventArgs e = new CadessignerErrorEventArgs();
            e.Charset = obj.ar();
            e._ErrorCode = errorCode;
            e._Description = description;
            try {
               OnError(this, e);
            } catch (System.Exception ex) {
               sbx200n ee = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
               obj.a(ee);
            }
         }
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
         if (OnExternalSign != null) {
            CadessignerExternalSignEventArgs e = new CadessignerExternalSignEventArgs();
            e.Charset = obj.ar();
            e._OperationId = operationId;
            e._HashAlgorithm = hashAlgorithm;
            e._Pars = pars;
            e._Data = data;
            e._SignedData = signedData[0];
            try {
               OnExternalSign(this, e);
            } catch (System.Exception ex) {
               sbx200n ee = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
               if (OnError != null) {
                  CadessignerErrorEventArgs err = new CadessignerErrorEventArgs();
                  err._ErrorCode = ee.a();
                  err._Description = ee.b();
                  OnError(this, err);
               }
               obj.a(ee);
            }
            // The write-back comes after the try/catch, so even when the handler throws, whatever
            // it had stored in SignedData before failing is copied out to the caller.
            signedData[0] = e._SignedData;
         }
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      public void FireNotification(string eventID, string eventParam) {
         // Event ID and parameter are copied as given, with no checking or translation before the
         // handler sees them.
         if (OnNotification != null) {
            CadessignerNotificationEventArgs e = new CadessignerNotificationEventArgs();
            e.Charset = obj.ar();
            e._EventID = eventID;
            e._EventParam = eventParam;
            try {
               OnNotification(this, e);
            } catch (System.Exception ex) {
               sbx200n ee = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
               if (OnError != null) {
                  CadessignerErrorEventArgs err = new CadessignerErrorEventArgs();
                  err._ErrorCode = ee.a();
                  err._Description = ee.b();
                  OnError(this, err);
               }
               obj.a(ee);
            }
         }
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      public void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept) {
         if (OnTLSCertValidate != null) {
            CadessignerTLSCertValidateEventArgs e = new CadessignerTLSCertValidateEventArgs();
            e.Charset = obj.ar();
            e._ServerHostname = serverHostname;
            e._ServerIP = serverIP;
            e._Accept = accept[0];
            try {
               OnTLSCertValidate(this, e);
            } catch (System.Exception ex) {
               sbx200n ee = new sbx200n(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
               if (OnError != null) {
                  CadessignerErrorEventArgs err = new CadessignerErrorEventArgs();
                  err._ErrorCode = ee.a();
                  err._Description = ee.b();
                  OnError(this, err);
               }
               obj.a(ee);
            }
            accept[0] = e._Accept;
         }
      }

      /// <summary>
      /// The certificates that must be rejected as trust anchors.
      /// </summary>
      [Description("The certificates that must be rejected as trust anchors.")]
      [Category("CAdESSigner")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      public CertificateList BlockedCertificates {
         // Each read builds a new wrapper around what obj.dm() returns, so two reads give two
         // different CertificateList instances, and a null from the inner object gives null. The
         // list-typed properties in this class convert sbx200n to SecureBlackboxException, while
         // all the others use SecureBlackboxCadessignerException.
         get {
            try {
               sbx200u retval = obj.dm();
               return retval == null ? null : new CertificateList(retval, false, 0);
            } catch (sbx200n e) {
               throw new SecureBlackboxException(e);
            }
         }
         // The setter unwraps the list back to its underlying object with a cast to sbx200u; null
         // passes through as null. If the underlying object is some other type, the cast throws
         // InvalidCastException, which this catch does not convert.
         set {
            try {
               obj.e(value == null ? null : (sbx200u) value.GetUnderlyingObject());
            } catch (sbx200n e) {
               throw new SecureBlackboxException(e);
            }
         }
      }

      /// <summary>
      /// Provides access to external signing and DC parameters.
      /// </summary>
      [Description("Provides access to external signing and DC parameters.")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      [Category("CAdESSigner")]
      [Browsable(true)]
      [ReadOnly(true)]
      public ExternalCrypto ExternalCrypto {
         // There is no setter; each read builds a new ExternalCrypto wrapper from obj.at(), and a
         // null result gives null.
         get {
            try {
               sbx200ab retval = obj.at();
               return retval == null ? null : new ExternalCrypto(retval);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// By the designer's ShouldSerialize convention, returning false keeps ExternalCrypto out of
      /// generated designer code despite its Content visibility. Proxy, SocketSettings and
      /// TLSSettings below do the same.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      private bool ShouldSerializeExternalCrypto() {
         return false;
      }

      /// <summary>
      /// Additional certificates for chain validation.
      /// </summary>
      [Description("Additional certificates for chain validation.")]
      [Category("CAdESSigner")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      public CertificateList KnownCertificates {
         // Same wrap and unwrap pattern as BlockedCertificates, read through dl() and written
         // through the sbx200u overload of d.
         get {
            try {
               sbx200u retval = obj.dl();
               return retval == null ? null : new CertificateList(retval, false, 0);
            } catch (sbx200n e) {
               throw new SecureBlackboxException(e);
            }
         }
         set {
            try {
               obj.d(value == null ? null : (sbx200u) value.GetUnderlyingObject());
            } catch (sbx200n e) {
               throw new SecureBlackboxException(e);
            }
         }
      }

      /// <summary>
      /// Additional CRLs for chain validation.
      /// </summary>
      [Description("Additional CRLs for chain validation.")]
      [Category("CAdESSigner")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      public CRLList KnownCRLs {
         // CRLList wraps an sbx200ac; the setter casts back to sbx200ac, so the sbx200ac overload
         // of a is the one that receives it.
         get {
            try {
               sbx200ac retval = obj.dn();
               return retval == null ? null : new CRLList(retval, false, 0);
            } catch (sbx200n e) {
               throw new SecureBlackboxException(e);
            }
         }
         set {
            try {
               obj.a(value == null ? null : (sbx200ac) value.GetUnderlyingObject());
            } catch (sbx200n e) {
               throw new SecureBlackboxException(e);
            }
         }
      }

      /// <summary>
      /// Additional OCSP responses for chain validation.
      /// </summary>
      [Description("Additional OCSP responses for chain validation.")]
      [Category("CAdESSigner")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      public OCSPResponseList KnownOCSPs {
         // @do escapes the C# keyword do so that it can be called as a member name; the setter
         // reaches the sbx200ad overload of a.
         get {
            try {
               sbx200ad retval = obj.@do();
               return retval == null ? null : new OCSPResponseList(retval, false, 0);
            } catch (sbx200n e) {
               throw new SecureBlackboxException(e);
            }
         }
         set {
            try {
               obj.a(value == null ? null : (sbx200ad) value.GetUnderlyingObject());
            } catch (sbx200n e) {
               throw new SecureBlackboxException(e);
            }
         }
      }

      /// <summary>
      /// The proxy server settings.
      /// </summary>
      [Description("The proxy server settings.")]
      [Category("CAdESSigner")]
      [Browsable(true)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      [ReadOnly(true)]
      public ProxySettings Proxy {
         // Read-only; each read wraps obj.dt() in a new ProxySettings, and a null result gives
         // null.
         get {
            try {
               sbx200ae retval = obj.dt();
               return retval == null ? null : new ProxySettings(retval);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      private bool ShouldSerializeProxy() {
         return false;
      }

      /// <summary>
      /// Custom signature attributes to be covered by the electronic signature.
      /// </summary>
      [Description("Custom signature attributes to be covered by the electronic signature.")]
      [Category("CAdESSigner")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      public SignatureAttributeList SignedAttributes {
         // Read-only: the list comes from obj.ai() on every read, and there is no setter to
         // replace it.
         get {
            try {
               sbx200az retval = obj.ai();
               return retval == null ? null : new SignatureAttributeList(retval, false, 0);
            } catch (sbx200n e) {
               throw new SecureBlackboxException(e);
            }
         }
      }

      /// <summary>
      /// The certificate to be used for signing.
      /// </summary>
      [Description("The certificate to be used for signing.")]
      [Category("CAdESSigner")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public Certificate SigningCertificate {
         // Wraps the sbx200w from the parameterless t(); the string overload t(string) is the one
         // DataFile's setter uses.
         get {
            try {
               sbx200w retval = obj.t();
               return retval == null ? null : new Certificate(retval);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
         // The setter uses Unwrap() instead of GetUnderlyingObject() with a cast, so no cast can
         // fail here; assigning null passes null to the inner object.
         set {
            try {
               obj.a(value == null ? null : value.Unwrap());
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// The designer writes SigningCertificate into generated code only while a certificate is
      /// set; this getter call can itself throw if the inner object fails.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      private bool ShouldSerializeSigningCertificate() {
         return (SigningCertificate != null);
      }

      /// <summary>
      /// The signing certificate chain.
      /// </summary>
      [Description("The signing certificate chain.")]
      [Category("CAdESSigner")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      public CertificateList SigningChain {
         // Read through u() and written through the sbx200u overload of a, following the
         // BlockedCertificates pattern.
         get {
            try {
               sbx200u retval = obj.u();
               return retval == null ? null : new CertificateList(retval, false, 0);
            } catch (sbx200n e) {
               throw new SecureBlackboxException(e);
            }
         }
         set {
            try {
               obj.a(value == null ? null : (sbx200u) value.GetUnderlyingObject());
            } catch (sbx200n e) {
               throw new SecureBlackboxException(e);
            }
         }
      }

      /// <summary>
      /// Manages network connection settings.
      /// </summary>
      [Description("Manages network connection settings.")]
      [Category("CAdESSigner")]
      [Browsable(true)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      [ReadOnly(true)]
      public SocketSettings SocketSettings {
         // Read-only; each read wraps obj.du() in a new SocketSettings, and a null result gives
         // null.
         get {
            try {
               sbx200af retval = obj.du();
               return retval == null ? null : new SocketSettings(retval);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      private bool ShouldSerializeSocketSettings() {
         return false;
      }

      /// <summary>
      /// The TLS client certificate chain.
      /// </summary>
      [Description("The TLS client certificate chain.")]
      [Category("CAdESSigner")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      public CertificateList TLSClientChain {
         // Read through dw() and written through the sbx200u overload of f; the int overload of f
         // belongs to RevocationCheck.
         get {
            try {
               sbx200u retval = obj.dw();
               return retval == null ? null : new CertificateList(retval, false, 0);
            } catch (sbx200n e) {
               throw new SecureBlackboxException(e);
            }
         }
         set {
            try {
               obj.f(value == null ? null : (sbx200u) value.GetUnderlyingObject());
            } catch (sbx200n e) {
               throw new SecureBlackboxException(e);
            }
         }
      }

      /// <summary>
      /// The TLS server's certificate chain.
      /// </summary>
      [Description("The TLS server's certificate chain.")]
      [Category("CAdESSigner")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      public CertificateList TLSServerChain {
         // Read-only, and unlike every other list getter in this class it passes true as the
         // second CertificateList constructor argument.
         get {
            try {
               sbx200u retval = obj.dx();
               return retval == null ? null : new CertificateList(retval, true, 0);
            } catch (sbx200n e) {
               throw new SecureBlackboxException(e);
            }
         }
      }

      /// <summary>
      /// Manages TLS layer settings.
      /// </summary>
      [Description("Manages TLS layer settings.")]
      [Category("CAdESSigner")]
      [Browsable(true)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      [ReadOnly(true)]
      public TLSSettings TLSSettings {
         // Read-only; each read wraps obj.dv() in a new TLSSettings, and a null result gives null.
         get {
            try {
               sbx200ag retval = obj.dv();
               return retval == null ? null : new TLSSettings(retval);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      private bool ShouldSerializeTLSSettings() {
         return false;
      }

      /// <summary>
      /// A list of trusted certificates for chain validation.
      /// </summary>
      [Description("A list of trusted certificates for chain validation.")]
      [Category("CAdESSigner")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      public CertificateList TrustedCertificates {
         // Read through dk() and written through the sbx200u overload of c; the int overload of c
         // is what Upgrade calls.
         get {
            try {
               sbx200u retval = obj.dk();
               return retval == null ? null : new CertificateList(retval, false, 0);
            } catch (sbx200n e) {
               throw new SecureBlackboxException(e);
            }
         }
         set {
            try {
               obj.c(value == null ? null : (sbx200u) value.GetUnderlyingObject());
            } catch (sbx200n e) {
               throw new SecureBlackboxException(e);
            }
         }
      }

      /// <summary>
      /// Custom unsigned attributes to be included in the electronic signature.
      /// </summary>
      [Description("Custom unsigned attributes to be included in the electronic signature.")]
      [Category("CAdESSigner")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      public SignatureAttributeList UnsignedAttributes {
         // Read-only, like SignedAttributes, but backed by obj.aj().
         get {
            try {
               sbx200az retval = obj.aj();
               return retval == null ? null : new SignatureAttributeList(retval, false, 0);
            } catch (sbx200n e) {
               throw new SecureBlackboxException(e);
            }
         }
      }


      /// <summary>
      /// The details of a certificate chain validation outcome.
      /// </summary>
      [Description("The details of a certificate chain validation outcome.")]
      [Category("CAdESSigner")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      [DefaultValue(0)]
      [ReadOnly(true)]
      public int ChainValidationDetails {
         // Returns the inner int unchanged; no decoding into flags or enum values happens here.
         get {
            try {
               return obj.ds();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.
      /// </summary>
      [Description("The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.")]
      [Category("CAdESSigner")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      [DefaultValue(CadessignerChainValidationResults.cvtValid)]
      [ReadOnly(true)]
      public CadessignerChainValidationResults ChainValidationResult {
         // The int from dr() is cast straight to the enum. C# does not check such casts, so a
         // value with no named member comes through as an unnamed enum value rather than as an
         // error.
         get {
            try {
               return (CadessignerChainValidationResults) obj.dr();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// The signing time from the signer's computer.
      /// </summary>
      [Description("The signing time from the signer's computer.")]
      [Category("CAdESSigner")]
      [Browsable(true)]
      [DefaultValue("")]
      public string ClaimedSigningTime {
         // No parsing or checking happens in this class; the string goes to obj.p exactly as given
         // and comes back from obj.w().
         get {
            try {
               return obj.w();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
         set {
            try {
               obj.p(value);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// A byte array containing the external data source.
      /// </summary>
      [Description("A byte array containing the external data source.")]
      [Category("CAdESSigner")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public byte[] DataBytes {
         // The getter returns the inner result directly, without the Clone the setter applies.
         get {
            try {
               return obj.ah();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
         set {
            try {
               // The array is cloned, so later changes to the caller's array do not reach the
               // component; null passes through as null.
               obj.b(value == null ? null : (byte[]) value.Clone());
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// A path to a file containing an external data source.
      /// </summary>
      [Description("A path to a file containing an external data source.")]
      [Category("CAdESSigner")]
      [Browsable(true)]
      [DefaultValue("")]
      public string DataFile {
         // Read through ab() and written through t(string), the call the constructor makes with ""
         // to set the starting value.
         get {
            try {
               return obj.ab();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
         set {
            try {
               obj.t(value);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// A stream containing an external data source.
      /// </summary>
      [Description("A stream containing an external data source.")]
      [Category("CAdESSigner")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      [DefaultValue(null)]
      public Stream DataStream {
         // Streams are passed by reference in both directions, unlike the byte arrays, which the
         // setters clone.
         get {
            try {
               return obj.ae();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
         set {
            try {
               obj.c(value);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// Specifies the hash algorithm to be used.
      /// </summary>
      [Description("Specifies the hash algorithm to be used.")]
      [Category("CAdESSigner")]
      [Browsable(true)]
      [DefaultValue("SHA256")]
      public string HashAlgorithm {
         // The algorithm name goes to obj.o as given; the constructor sets "SHA256" through the
         // same call.
         get {
            try {
               return obj.v();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
         set {
            try {
               obj.o(value);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// Makes the component tolerant to chain validation errors.
      /// </summary>
      [Description("Makes the component tolerant to chain validation errors.")]
      [Category("CAdESSigner")]
      [Browsable(true)]
      [DefaultValue(false)]
      public bool IgnoreChainValidationErrors {
         // Reaches the bool overload of v; PolicyHash's setter reaches the string overload of the
         // same name.
         get {
            try {
               return obj.di();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
         set {
            try {
               obj.v(value);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// Use this property to pass the input to component in the byte array form.
      /// </summary>
      [Description("Use this property to pass the input to component in the byte array form.")]
      [Category("CAdESSigner")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public byte[] InputBytes {
         get {
            try {
               // The getter returns the inner array directly; only the setter below clones.
               return obj.af();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
         set {
            try {
               // Cloned like DataBytes, and handed to the byte[] overload of a, one of several a
               // overloads chosen by argument type.
               obj.a(value == null ? null : (byte[]) value.Clone());
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// A path to a file containing the data to be signed or updated.
      /// </summary>
      [Description("A path to a file containing the data to be signed or updated.")]
      [Category("CAdESSigner")]
      [Browsable(true)]
      [DefaultValue("")]
      public string InputFile {
         // Read through z() and written through r(string), both with no path checking in this
         // class.
         get {
            try {
               return obj.z();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
         set {
            try {
               obj.r(value);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// A stream containing the data to be signed.
      /// </summary>
      [Description("A stream containing the data to be signed.")]
      [Category("CAdESSigner")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      [DefaultValue(null)]
      public Stream InputStream {
         // Read through ac() and written through the Stream overload of a; the stream is not
         // copied.
         get {
            try {
               return obj.ac();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
         set {
            try {
               obj.a(value);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// Switches the component to the offline mode.
      /// </summary>
      [Description("Switches the component to the offline mode.")]
      [Category("CAdESSigner")]
      [Browsable(true)]
      [DefaultValue(false)]
      public bool OfflineMode {
         // Reaches the bool overload of w, which the constructor calls with false.
         get {
            try {
               return obj.dj();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
         set {
            try {
               obj.w(value);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// Use this property to read the output the component object has produced.
      /// </summary>
      [Description("Use this property to read the output the component object has produced.")]
      [Category("CAdESSigner")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      [ReadOnly(true)]
      public byte[] OutputBytes {
         // Read-only; the array from obj.ag() is returned without a copy.
         get {
            try {
               return obj.ag();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// A file where the signed data is to be saved.
      /// </summary>
      [Description("A file where the signed data is to be saved.")]
      [Category("CAdESSigner")]
      [Browsable(true)]
      [DefaultValue("")]
      public string OutputFile {
         // Read through aa() and written through s(string); the one-argument string overload
         // aa(string) is what ExtractAsyncData calls.
         get {
            try {
               return obj.aa();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
         set {
            try {
               obj.s(value);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// A stream where the signed data is to be written to.
      /// </summary>
      [Description("A stream where the signed data is to be written to.")]
      [Category("CAdESSigner")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      [DefaultValue(null)]
      public Stream OutputStream {
         // Read through ad() and written through the Stream overload of b; the stream is passed by
         // reference.
         get {
            try {
               return obj.ad();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
         set {
            try {
               obj.b(value);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// The signature policy hash value.
      /// </summary>
      [Description("The signature policy hash value.")]
      [Category("CAdESSigner")]
      [Browsable(true)]
      [DefaultValue("")]
      public string PolicyHash {
         // The hash value string is passed to v(string) unchanged, with no format checking here.
         get {
            try {
               return obj.am();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
         set {
            try {
               obj.v(value);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// The algorithm that was used to calculate the signature policy hash.
      /// </summary>
      [Description("The algorithm that was used to calculate the signature policy hash.")]
      [Category("CAdESSigner")]
      [Browsable(true)]
      [DefaultValue("SHA256")]
      public string PolicyHashAlgorithm {
         // Starts at "SHA256" through the same x call the constructor makes.
         get {
            try {
               return obj.ao();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
         set {
            try {
               obj.x(value);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// The policy ID to be included into the signature.
      /// </summary>
      [Description("The policy ID to be included into the signature.")]
      [Category("CAdESSigner")]
      [Browsable(true)]
      [DefaultValue("")]
      public string PolicyID {
         // Read through al() and written through u(string).
         get {
            try {
               return obj.al();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
         set {
            try {
               obj.u(value);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// The signature policy URI to be included in the signature.
      /// </summary>
      [Description("The signature policy URI to be included in the signature.")]
      [Category("CAdESSigner")]
      [Browsable(true)]
      [DefaultValue("")]
      public string PolicyURI {
         get {
            try {
               // @as escapes the C# keyword as so that it can be called as a member name.
               return obj.@as();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
         set {
            try {
               obj.y(value);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// Specifies a pre-defined profile to apply when creating the signature.
      /// </summary>
      [Description("Specifies a pre-defined profile to apply when creating the signature.")]
      [Category("CAdESSigner")]
      [Browsable(true)]
      [DefaultValue("")]
      public string Profile {
         get {
            try {
               // Read through k() and written through the string overload of h; SyncRoot's setter
               // reaches the object overload instead.
               return obj.k();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
         set {
            try {
               obj.h(value);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// Specifies the kind(s) of revocation check to perform.
      /// </summary>
      [Description("Specifies the kind(s) of revocation check to perform.")]
      [Category("CAdESSigner")]
      [Browsable(true)]
      [DefaultValue(CadessignerRevocationChecks.crcAuto)]
      public CadessignerRevocationChecks RevocationCheck {
         get {
            try {
               // Same unchecked enum cast as ChainValidationResult; the setter casts back to int
               // for the int overload of f.
               return (CadessignerRevocationChecks) obj.dh();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
         set {
            try {
               obj.f((int) value);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// The index of the signature to update.
      /// </summary>
      [Description("The index of the signature to update.")]
      [Category("CAdESSigner")]
      [Browsable(true)]
      [DefaultValue(0)]
      public int SignatureIndex {
         get {
            try {
               // Written through the int overload of a; no range check happens in this class, so
               // negative values reach the inner object as given.
               return obj.y();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
         set {
            try {
               obj.a(value);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// The address of the timestamping server.
      /// </summary>
      [Description("The address of the timestamping server.")]
      [Category("CAdESSigner")]
      [Browsable(true)]
      [DefaultValue("")]
      public string TimestampServer {
         get {
            try {
               // The server address is passed as a plain string with no format checking here.
               return obj.x();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
         set {
            try {
               obj.q(value);
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }

      /// <summary>
      /// Contains the complete log of the certificate validation routine.
      /// </summary>
      [Description("Contains the complete log of the certificate validation routine.")]
      [Category("CAdESSigner")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      [DefaultValue("")]
      [ReadOnly(true)]
      public string ValidationLog {
         get {
            try {
               // Read-only string from obj.dq(), returned as is.
               return obj.dq();
            } catch (sbx200n e) {
               throw new SecureBlackboxCadessignerException(e);
            }
         }
      }


      /// <summary>
      /// Establishes an archival signature on the input data (T4+ level).
      /// </summary>
      public void Archive(bool baseline) {
         // Every operation method opens with this block: while the deferred step has not run, it
         // calls sbx200c.a with the stored key, which is null if none was given, and then sets
         // rtk_pass. If that call throws, the exception leaves the method before the inner call
         // and the flag stays false.
         if (!rtk_pass) {
             sbx200c.a(281, typeof(Cadessigner), this.rtk);
             rtk_pass = true;
         }
         
         
         // Returns once obj.a(baseline) returns; an sbx200n becomes
         // SecureBlackboxCadessignerException, and other exception types pass through unchanged.
         try {
            obj.a(baseline);
         } catch (sbx200n e) {
            throw new SecureBlackboxCadessignerException(e);
         }
      }

      /// <summary>
      /// Shared by every Async method: non-empty means a task is still running, and the value is
      /// that method's name, used in the busy error message.
      /// </summary>
      private string asyncMethodName = "";

      /// <summary>
      /// Runs the same inner call as Archive on a task and reports the outcome through
      /// ArchiveCompleted instead of throwing.
      /// </summary>
      public Task ArchiveAsync(bool baseline)  {
         if (!rtk_pass) {
             sbx200c.a(281, typeof(Cadessigner), this.rtk);
             rtk_pass = true;
         }

         // Any second Async call on the same instance throws InvalidOperationException while the
         // first is running. For example, if SignAsync has not finished, ArchiveAsync fails with
         // "The previous call to 'SignAsync' has not yet completed." The deferred key step above
         // has already run by then.
         if (!string.IsNullOrEmpty(asyncMethodName))
           throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

         // The name is set on the calling thread before the task is queued, so a call made right
         // after this one returns already sees the instance as busy.
         asyncMethodName = "ArchiveAsync";

         // The task starts through Task.Factory.StartNew, which schedules on the current task
         // scheduler.
         return Task.Factory.StartNew(() => {
             sbx200n exc = null;
             try {
                 obj.a(baseline);
             } catch (sbx200n e) {
                 // An sbx200n is captured instead of rethrown, so the returned Task completes
                 // without a fault and the failure shows only in ArchiveCompleted. Any other
                 // exception type faults the Task, and the event still fires with no error code
                 // set.
                 exc = e;
             } finally {
                 // Clearing the name before raising the event lets a handler start the next Async
                 // call from inside ArchiveCompleted.
                 asyncMethodName = "";
                 if (ArchiveCompleted != null) {
                    CadessignerAsyncCompletedEventArgs e = new CadessignerAsyncCompletedEventArgs();
                    // After a successful call the event args keep their default error fields.
                    if (exc != null) {
                       e._ErrorCode = exc.a();
                       e._Description = exc.b();
                    }
                    ArchiveCompleted(this, e);
                 }                 
             }
         });
      }

      /// <summary>
      /// Allows to set an additional configuration setting.
      /// </summary>
      public string Config(string configurationString) {
         // Runs the deferred key step even for the NodeID query, which never reaches the inner
         // object.
         if (!rtk_pass) {
             sbx200c.a(281, typeof(Cadessigner), this.rtk);
             rtk_pass = true;
         }

         // Only the exact, case-sensitive string "NodeID" is answered by sbx200d.a(), outside the
         // exception conversion below; any other string, such as "nodeid", goes to obj.ce.
         if (configurationString == "NodeID") {
             return sbx200d.a();
         }

         try {
            return obj.ce(configurationString);
         } catch (sbx200n e) {
            throw new SecureBlackboxCadessignerException(e);
         }
      }

      /// <summary>
      /// Countersigns the input data to bring it to the specified level.
      /// </summary>
      public void Countersign(int level, bool serialSignature) {
         // level and serialSignature go to obj.d unchanged; this class does not check the range of
         // level.
         if (!rtk_pass) {
             sbx200c.a(281, typeof(Cadessigner), this.rtk);
             rtk_pass = true;
         }
         
         
         try {
            obj.d(level, serialSignature);
         } catch (sbx200n e) {
            throw new SecureBlackboxCadessignerException(e);
         }
      }

      /// <summary>
      /// Same busy check, capture and event flow as ArchiveAsync, with the inner d call and
      /// CountersignCompleted.
      /// </summary>
      public Task CountersignAsync(int level, bool serialSignature)  {
         if (!rtk_pass) {
             sbx200c.a(281, typeof(Cadessigner), this.rtk);
             rtk_pass = true;
         }

         if (!string.IsNullOrEmpty(asyncMethodName))
           throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

         asyncMethodName = "CountersignAsync";

         return Task.Factory.StartNew(() => {
             sbx200n exc = null;
             try {
                 obj.d(level, serialSignature);
             } catch (sbx200n e) {
                 exc = e;
             } finally {
                 asyncMethodName = "";
                 if (CountersignCompleted != null) {
                    CadessignerAsyncCompletedEventArgs e = new CadessignerAsyncCompletedEventArgs();
                    if (exc != null) {
                       e._ErrorCode = exc.a();
                       e._Description = exc.b();
                    }
                    CountersignCompleted(this, e);
                 }                 
             }
         });
      }

      /// <summary>
      /// Countersigns the input data to bring it to the specified level with the signature created elsewhere.
      /// </summary>
      public void CountersignExternal(int level, bool serialSignature) {
         // Same as Countersign except that the inner call is obj.e; the arguments pass unchanged.
         if (!rtk_pass) {
             sbx200c.a(281, typeof(Cadessigner), this.rtk);
             rtk_pass = true;
         }
         
         
         try {
            obj.e(level, serialSignature);
         } catch (sbx200n e) {
            throw new SecureBlackboxCadessignerException(e);
         }
      }

      /// <summary>
      /// Same flow as ArchiveAsync, running obj.e and raising CountersignExternalCompleted.
      /// </summary>
      public Task CountersignExternalAsync(int level, bool serialSignature)  {
         if (!rtk_pass) {
             sbx200c.a(281, typeof(Cadessigner), this.rtk);
             rtk_pass = true;
         }

         if (!string.IsNullOrEmpty(asyncMethodName))
           throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

         asyncMethodName = "CountersignExternalAsync";

         return Task.Factory.StartNew(() => {
             sbx200n exc = null;
             try {
                 obj.e(level, serialSignature);
             } catch (sbx200n e) {
                 exc = e;
             } finally {
                 asyncMethodName = "";
                 if (CountersignExternalCompleted != null) {
                    CadessignerAsyncCompletedEventArgs e = new CadessignerAsyncCompletedEventArgs();
                    if (exc != null) {
                       e._ErrorCode = exc.a();
                       e._Description = exc.b();
                    }
                    CountersignExternalCompleted(this, e);
                 }                 
             }
         });
      }

      /// <summary>
      /// Extracts the relevant data from the response received from an async signer.
      /// </summary>
      public string ExtractAsyncData(string asyncReply) {
         // The reply string goes to obj.aa without a null check here, and its result is returned
         // unchanged.
         if (!rtk_pass) {
             sbx200c.a(281, typeof(Cadessigner), this.rtk);
             rtk_pass = true;
         }
         
         
         try {
            return obj.aa(asyncReply);
         } catch (sbx200n e) {
            throw new SecureBlackboxCadessignerException(e);
         }
      }

      /// <summary>
      /// Generates a CAdES signature for an external data source.
      /// </summary>
      public void Sign(int level, bool detached) {
         // Reaches the (int, bool) overload of a; level and detached are not checked in this
         // class.
         if (!rtk_pass) {
             sbx200c.a(281, typeof(Cadessigner), this.rtk);
             rtk_pass = true;
         }
         
         
         try {
            obj.a(level, detached);
         } catch (sbx200n e) {
            throw new SecureBlackboxCadessignerException(e);
         }
      }

      /// <summary>
      /// Same flow as ArchiveAsync, running obj.a(level, detached) and raising SignCompleted.
      /// </summary>
      public Task SignAsync(int level, bool detached)  {
         if (!rtk_pass) {
             sbx200c.a(281, typeof(Cadessigner), this.rtk);
             rtk_pass = true;
         }

         if (!string.IsNullOrEmpty(asyncMethodName))
           throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

         asyncMethodName = "SignAsync";

         return Task.Factory.StartNew(() => {
             sbx200n exc = null;
             try {
                 obj.a(level, detached);
             } catch (sbx200n e) {
                 exc = e;
             } finally {
                 asyncMethodName = "";
                 if (SignCompleted != null) {
                    CadessignerAsyncCompletedEventArgs e = new CadessignerAsyncCompletedEventArgs();
                    if (exc != null) {
                       e._ErrorCode = exc.a();
                       e._Description = exc.b();
                    }
                    SignCompleted(this, e);
                 }                 
             }
         });
      }

      /// <summary>
      /// Begins a signing operation using an async signer.
      /// </summary>
      public string SignAsyncBegin(int level, bool detached) {
         // Runs synchronously despite its name and does not use asyncMethodName, so it can be
         // called while a SignAsync task is still running. The string from obj.c(level, detached)
         // is returned unchanged.
         if (!rtk_pass) {
             sbx200c.a(281, typeof(Cadessigner), this.rtk);
             rtk_pass = true;
         }
         
         
         try {
            return obj.c(level, detached);
         } catch (sbx200n e) {
            throw new SecureBlackboxCadessignerException(e);
         }
      }

      /// <summary>
      /// Ends a signing operation using an async signer.
      /// </summary>
      public void SignAsyncEnd(string asyncReply) {
         // Hands the reply to obj.z and returns nothing; this class keeps no state of its own
         // between SignAsyncBegin and this call.
         if (!rtk_pass) {
             sbx200c.a(281, typeof(Cadessigner), this.rtk);
             rtk_pass = true;
         }
         
         
         try {
            obj.z(asyncReply);
         } catch (sbx200n e) {
            throw new SecureBlackboxCadessignerException(e);
         }
      }

      /// <summary>
      /// Generates a CAdES signature using an external signing provider.
      /// </summary>
      public void SignExternal(int level, bool detached) {
         // Reaches the (int, bool) overload of b; Timestamp uses the int-only overload of the same
         // name.
         if (!rtk_pass) {
             sbx200c.a(281, typeof(Cadessigner), this.rtk);
             rtk_pass = true;
         }
         
         
         try {
            obj.b(level, detached);
         } catch (sbx200n e) {
            throw new SecureBlackboxCadessignerException(e);
         }
      }

      /// <summary>
      /// Same flow as ArchiveAsync, running obj.b(level, detached) and raising
      /// SignExternalCompleted.
      /// </summary>
      public Task SignExternalAsync(int level, bool detached)  {
         if (!rtk_pass) {
             sbx200c.a(281, typeof(Cadessigner), this.rtk);
             rtk_pass = true;
         }

         if (!string.IsNullOrEmpty(asyncMethodName))
           throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

         asyncMethodName = "SignExternalAsync";

         return Task.Factory.StartNew(() => {
             sbx200n exc = null;
             try {
                 obj.b(level, detached);
             } catch (sbx200n e) {
                 exc = e;
             } finally {
                 asyncMethodName = "";
                 if (SignExternalCompleted != null) {
                    CadessignerAsyncCompletedEventArgs e = new CadessignerAsyncCompletedEventArgs();
                    if (exc != null) {
                       e._ErrorCode = exc.a();
                       e._Description = exc.b();
                    }
                    SignExternalCompleted(this, e);
                 }                 
             }
         });
      }

      /// <summary>
      /// Appends a timestamp to an existing CAdES signature.
      /// </summary>
      public void Timestamp(int tspType) {
         // tspType is passed to the int overload of b unchanged, with no check against a list of
         // allowed values here.
         if (!rtk_pass) {
             sbx200c.a(281, typeof(Cadessigner), this.rtk);
             rtk_pass = true;
         }
         
         
         try {
            obj.b(tspType);
         } catch (sbx200n e) {
            throw new SecureBlackboxCadessignerException(e);
         }
      }

      /// <summary>
      /// Same flow as ArchiveAsync, running obj.b(tspType) and raising TimestampCompleted.
      /// </summary>
      public Task TimestampAsync(int tspType)  {
         if (!rtk_pass) {
             sbx200c.a(281, typeof(Cadessigner), this.rtk);
             rtk_pass = true;
         }

         if (!string.IsNullOrEmpty(asyncMethodName))
           throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

         asyncMethodName = "TimestampAsync";

         return Task.Factory.StartNew(() => {
             sbx200n exc = null;
             try {
                 obj.b(tspType);
             } catch (sbx200n e) {
                 exc = e;
             } finally {
                 asyncMethodName = "";
                 if (TimestampCompleted != null) {
                    CadessignerAsyncCompletedEventArgs e = new CadessignerAsyncCompletedEventArgs();
                    if (exc != null) {
                       e._ErrorCode = exc.a();
                       e._Description = exc.b();
                    }
                    TimestampCompleted(this, e);
                 }                 
             }
         });
      }

      /// <summary>
      /// Upgrades a CAdES signature to the specified level.
      /// </summary>
      public void Upgrade(int toLevel) {
         // Reaches the int overload of c; SignAsyncBegin uses the (int, bool) overload, and
         // TrustedCertificates' setter the sbx200u one.
         if (!rtk_pass) {
             sbx200c.a(281, typeof(Cadessigner), this.rtk);
             rtk_pass = true;
         }
         
         
         try {
            obj.c(toLevel);
         } catch (sbx200n e) {
            throw new SecureBlackboxCadessignerException(e);
         }
      }

      /// <summary>
      /// Same flow as ArchiveAsync, running obj.c(toLevel) and raising UpgradeCompleted. As in
      /// every Async method, the busy check comes after the deferred key step.
      /// </summary>
      public Task UpgradeAsync(int toLevel)  {
         if (!rtk_pass) {
             sbx200c.a(281, typeof(Cadessigner), this.rtk);
             rtk_pass = true;
         }

         if (!string.IsNullOrEmpty(asyncMethodName))
           throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

         asyncMethodName = "UpgradeAsync";

         return Task.Factory.StartNew(() => {
             sbx200n exc = null;
             try {
                 obj.c(toLevel);
             } catch (sbx200n e) {
                 exc = e;
             } finally {
                 asyncMethodName = "";
                 if (UpgradeCompleted != null) {
                    CadessignerAsyncCompletedEventArgs e = new CadessignerAsyncCompletedEventArgs();
                    if (exc != null) {
                       e._ErrorCode = exc.a();
                       e._Description = exc.b();
                    }
                    UpgradeCompleted(this, e);
                 }                 
             }
         });
      }
   }
}
