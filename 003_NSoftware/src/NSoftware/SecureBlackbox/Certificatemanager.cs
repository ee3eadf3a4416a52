/*
 * Wraps an inner sbx200a3 object, kept in obj, behind a public certificate API. Each public method
 * first runs a one-time sbx200c.a check, guarded by rtk_pass, then forwards its arguments to a
 * method on obj and turns any sbx200n into SecureBlackboxCertificatemanagerException. Property
 * getters wrap the objects that obj returns in new Certificate, CertificateRequest or
 * ExternalCrypto instances, and setters pass back the unwrapped value. The Fire* methods raise the
 * events, copy values edited by handlers back through one-element arrays, and send handler
 * exceptions to OnError and obj.a. The *Async methods run the same calls on a Task;
 * asyncMethodName allows only one pending call per instance, and a matching *Completed event
 * reports the outcome.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox {
  //**************************************************************************
  //**************** Certificatemanager Class Declaration ********************
  //**************************************************************************

public class Certificatemanager : IDisposable, sbx200a2, sbx200p {
  
  /// <summary>
  /// Lock object created in the constructor and passed to sbx200a3 together with this; this class
  /// only hands it over and never locks on it itself.
  /// </summary>
  private Object syncObj;
  /// <summary>
  /// Inner object that every public member forwards to. It is created once in the constructor and
  /// disposed in MyDispose, and its ar() supplies the Charset copied into each event argument
  /// object.
  /// </summary>
  private sbx200a3 obj;


   
  
   
    
  /// <summary>
  /// Fallback for GetHttpContext; it returns null, so GetHttpContext yields null whenever httpCtx
  /// is null.
  /// </summary>
  private static object GetHttpContextBase() {
    return null;
  }

  /// <summary>
  /// Returns httpCtx when it is set and the fallback otherwise; any exception raised while doing so
  /// is swallowed and also yields null.
  /// </summary>
  private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    } catch {
      return null;
    }
  }

  /// <summary>
  /// Every constructor funnels into the (container, rtk) overload; this one passes null for both,
  /// so no container registration happens and the runtime key is left for RuntimeLicense or the
  /// first method call.
  /// </summary>
  public Certificatemanager() : this((System.ComponentModel.IContainer)null) { }

  /// <summary>
  /// A non-null key with no container takes the constructor branch that stores the key, runs
  /// sbx200c.a at once and sets rtk_pass.
  /// </summary>
  public Certificatemanager(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {
  }

  public Certificatemanager(System.ComponentModel.IContainer container) : this(container, null) { }

  /// <summary>
  /// Name of the *Async method whose task is still running, or empty when none is. Each *Async
  /// method refuses to start while it is non-empty, and each task clears it in its finally block.
  /// </summary>
  string asyncMethodName = "";
  
  /// <summary>
  /// Runs in order: container registration, then sbx200f.a(), then creation of the lock and the
  /// inner object, and finally settles the license state through one of two early returns or
  /// neither.
  /// </summary>
  public Certificatemanager(System.ComponentModel.IContainer container, string rtk) {
    // With a container, the instance is added so that disposing the container also reaches this
    // component.
    if (container != null) {
      container.Add((object)this as System.ComponentModel.IComponent);
    }
    
    sbx200f.a();
    // An sbx200n thrown while creating the lock or the inner object is caught here, so the
    // constructor still goes on to the license steps below.
    try { syncObj = new object();
      obj = new sbx200a3(this, syncObj);
    } catch (sbx200n) {}
    
    // When sbx200r.d() returns true, the check is marked done without storing any key, so later
    // method calls skip sbx200c.a entirely.
    if (sbx200r.d()) {
      rtk_pass = true;
      return;
    }
    // With neither branch taken, rtk_pass stays false, and the first public method runs sbx200c.a
    // with whatever rtk holds by then: null unless RuntimeLicense has filled it.
    if (rtk != null) {
      this.rtk = rtk;
      sbx200c.a(260, typeof(Certificatemanager), rtk);
      rtk_pass = true;
      sbx200f.a(rtk);
      return;
    }

    
  }

  /// <summary>
  /// Disposes lob and clears it, so a repeated call skips it, then disposes obj.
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





  
  private static readonly Object licenseManagerLock = new Object();

  /// <summary>
  /// Static and shared by every instance; GetHttpContext returns it when it is non-null.
  /// </summary>
  private static object httpCtx = null;

  private string rtk;
  /// <summary>
  /// Set to true once the license call has run for this instance, or once the constructor decided
  /// it need not. It is assigned only after sbx200c.a returns, so a check that throws is tried
  /// again on the next method call.
  /// </summary>
  private bool rtk_pass = false;

  
    
  [Browsable(false)]
  [Category("CertificateManager")]
  [DefaultValue("")]
  [Description("Runtime license key (derived automatically from the development license).")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public string RuntimeLicense {
    // Returns the cached key when it is non-empty. Otherwise it asks sbx200c.a for one and ignores
    // any exception. A non-empty result is passed to sbx200f.a and stays cached in rtk for later
    // reads. The getter returns "" rather than null.
    get {
      if (rtk != null && rtk.Length > 0) return rtk;
      try {
        int key_early_out = 0;
        // key_early_out is passed by reference, but the value it holds afterwards is never read.
        rtk = sbx200c.a(260, typeof(Certificatemanager), ref key_early_out);
      } catch (Exception) {
      }
      if (!String.IsNullOrEmpty(rtk)) sbx200f.a(rtk);
      if (rtk != null) return rtk;
      return "";
    }
    // The value "-" clears the key and hands sbx200f.a an empty string. Null or "" is ignored and
    // leaves the current key. The setter does not touch rtk_pass, so an instance whose check
    // already ran keeps skipping it.
    set {
      if (value == "-") {
        rtk = null;
        sbx200f.a("");
      } else if (value != null && value.Length > 0) {
        rtk = value;
        sbx200f.a(rtk);
      }
    }
  }
  
  /// <summary>
  /// Disposed and set to null in MyDispose when non-null; nothing in this class assigns it.
  /// </summary>
  private System.ComponentModel.License lob;





  

  /// <summary>
  /// Usual disposable pattern: only disposing == true, as passed by Dispose(), releases lob and
  /// obj; false does nothing here.
  /// </summary>
  protected virtual void Dispose(bool disposing)
  {
    if (disposing)
    {
      MyDispose();
    }
  }

  public void Dispose()
  {
    Dispose(true);
    // Tells the runtime that no finalization is needed for this instance once it has been disposed
    // explicitly.
    GC.SuppressFinalize(this);
  }







  
  #region Events definition
  
  public delegate void OnSupercoreInterceptHandler (object sender, CertificatemanagerSupercoreInterceptEventArgs e);

  [Description("Allows to work with underlying SBB component.")]
  public event OnSupercoreInterceptHandler OnSupercoreIntercept;
  
  public delegate void OnErrorHandler (object sender, CertificatemanagerErrorEventArgs e);

  [Description("Information about errors during certificate loading, saving or validation.")]
  public event OnErrorHandler OnError;
  
  public delegate void OnExternalSignHandler (object sender, CertificatemanagerExternalSignEventArgs e);

  [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
  public event OnExternalSignHandler OnExternalSign;
  
  public delegate void OnNotificationHandler (object sender, CertificatemanagerNotificationEventArgs e);

  [Description("This event notifies the application about an underlying control flow event.")]
  public event OnNotificationHandler OnNotification;
  
  public delegate void OnPasswordNeededHandler (object sender, CertificatemanagerPasswordNeededEventArgs e);

  [Description("This event is fired when a decryption password is needed.")]
  public event OnPasswordNeededHandler OnPasswordNeeded;
  
  /// <summary>
  /// The *Completed events below are raised from the task bodies of the matching *Async methods, on
  /// the task's thread, after asyncMethodName has been cleared.
  /// </summary>
  public delegate void OnDownloadCompletedHandler(object sender, CertificatemanagerAsyncCompletedEventArgs e);

  public event OnDownloadCompletedHandler DownloadCompleted;
  public delegate void OnGenerateCompletedHandler(object sender, CertificatemanagerAsyncCompletedEventArgs e);

  public event OnGenerateCompletedHandler GenerateCompleted;
  public delegate void OnGenerateCSRCompletedHandler(object sender, CertificatemanagerAsyncCompletedEventArgs e);

  public event OnGenerateCSRCompletedHandler GenerateCSRCompleted;
  public delegate void OnGenerateExternalCompletedHandler(object sender, CertificatemanagerAsyncCompletedEventArgs e);

  public event OnGenerateExternalCompletedHandler GenerateExternalCompleted;
  public delegate void OnGetSampleCertCompletedHandler(object sender, CertificatemanagerAsyncCompletedEventArgs e);

  public event OnGetSampleCertCompletedHandler GetSampleCertCompleted;
  public delegate void OnUpdateCompletedHandler(object sender, CertificatemanagerAsyncCompletedEventArgs e);

  public event OnUpdateCompletedHandler UpdateCompleted;
  public delegate void OnValidateCompletedHandler(object sender, CertificatemanagerAsyncCompletedEventArgs e);

  public event OnValidateCompletedHandler ValidateCompleted;
  #endregion

#region Event wrappers
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
    if (OnSupercoreIntercept != null) {
      CertificatemanagerSupercoreInterceptEventArgs e = new CertificatemanagerSupercoreInterceptEventArgs ();
      e.Charset = obj.ar();
      e._opId = opId;
      e._id = id;
      e._obj = sbbObj;
      try {
        OnSupercoreIntercept(this, e);
      }
      catch (Exception ex) {
        // A handler exception is wrapped as an sbx200n with code -1 and the original message,
        // shown to OnError when one is attached, and then handed to obj.a instead of being
        // rethrown here.
        sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
        if (OnError != null) {
          CertificatemanagerErrorEventArgs eError = new CertificatemanagerErrorEventArgs ();
          eError._ErrorCode = ex2.a();
          eError._Description = ex2.b();
          OnError(this, eError);
        }
        obj.a(ex2);
      }
      
    }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      CertificatemanagerErrorEventArgs e = new CertificatemanagerErrorEventArgs ();
      e.Charset = obj.ar();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        OnError(this, e);
      }
      catch (Exception ex) {
        sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.a(ex2);
      }
      
    }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, String[] signedData) {
    if (OnExternalSign != null) {
      CertificatemanagerExternalSignEventArgs e = new CertificatemanagerExternalSignEventArgs ();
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
        sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
        if (OnError != null) {
          CertificatemanagerErrorEventArgs eError = new CertificatemanagerErrorEventArgs ();
          eError._ErrorCode = ex2.a();
          eError._Description = ex2.b();
          OnError(this, eError);
        }
        obj.a(ex2);
      }
      // The write-back comes after the try/catch, so a value the handler set before it failed is
      // still passed back, as long as obj.a returns normally.
      signedData[0] = e._SignedData;
    }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireNotification(string eventID, string eventParam) {
    if (OnNotification != null) {
      CertificatemanagerNotificationEventArgs e = new CertificatemanagerNotificationEventArgs ();
      e.Charset = obj.ar();
      e._EventID = eventID;
      e._EventParam = eventParam;
      try {
        OnNotification(this, e);
      }
      catch (Exception ex) {
        sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
        if (OnError != null) {
          CertificatemanagerErrorEventArgs eError = new CertificatemanagerErrorEventArgs ();
          eError._ErrorCode = ex2.a();
          eError._Description = ex2.b();
          OnError(this, eError);
        }
        obj.a(ex2);
      }
      
    }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FirePasswordNeeded(string[] password, bool[] cancel) {
    if (OnPasswordNeeded != null) {
      CertificatemanagerPasswordNeededEventArgs e = new CertificatemanagerPasswordNeededEventArgs ();
      e.Charset = obj.ar();
      e._Password = password[0];
      e._Cancel = cancel[0];
      try {
        OnPasswordNeeded(this, e);
      }
      catch (Exception ex) {
        sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the PasswordNeeded event handler: " + ex.Message);
        if (OnError != null) {
          CertificatemanagerErrorEventArgs eError = new CertificatemanagerErrorEventArgs ();
          eError._ErrorCode = ex2.a();
          eError._Description = ex2.b();
          OnError(this, eError);
        }
        obj.a(ex2);
      }
      password[0] = e._Password;
      cancel[0] = e._Cancel;
    }
  }


#endregion

  /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public Object SyncRoot {
    // Reads the sync object through obj.ft(). The setter casts obj to sbx200t, so it throws
    // InvalidCastException if obj is not one.
    get {
    return this.obj.ft();
    }
    set {
    ((sbx200t)this.obj).h(value);
    }
  }

    

  /// <summary>A container for the CA certificate.</summary>
  [Browsable(false)]
  [Category("CertificateManager")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("A container for the CA certificate.")]
  public Certificate CACertificate {
      // Each read wraps the object returned by obj.g() in a new Certificate, so two reads return
      // distinct wrapper instances; a null inner object gives null.
      get {
        try {
        Certificate retVal;
        sbx200w varObj = this.obj.g();
        retVal = varObj == null ? (Certificate)null : new Certificate(varObj);
        return retVal;
        }
        catch (sbx200n ex) {
        throw new SecureBlackboxCertificatemanagerException(ex);
        }
      }
      // Stores either null or the wrapper's Unwrap() result through obj.b, while the Certificate
      // property's setter uses obj.a instead.
      set {
        try {
        this.obj.b(value == null ? null : value.Unwrap());
        }
        catch (sbx200n ex) {
        throw new SecureBlackboxCertificatemanagerException(ex);
        }
      }
  }
  
  /// <summary>
  /// Designer serialization hook found by its name; it calls the getter, so a wrapper is built only
  /// to test it for null.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeCACertificate() { return CACertificate == null ? false : true; }

  /// <summary>A container for the certificate object.</summary>
  [Browsable(false)]
  [Category("CertificateManager")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("A container for the certificate object.")]
  public Certificate Certificate {
      get {
        try {
        Certificate retVal;
        // Reads through obj.f(), whereas CACertificate reads through obj.g(); the two properties
        // are kept in separate slots on obj.
        sbx200w varObj = this.obj.f();
        retVal = varObj == null ? (Certificate)null : new Certificate(varObj);
        return retVal;
        }
        catch (sbx200n ex) {
        throw new SecureBlackboxCertificatemanagerException(ex);
        }
      }
      set {
        try {
        this.obj.a(value == null ? null : value.Unwrap());
        }
        catch (sbx200n ex) {
        throw new SecureBlackboxCertificatemanagerException(ex);
        }
      }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeCertificate() { return this.Certificate == null ? false : true; }

  /// <summary>A container for the certificate request object.</summary>
  [Browsable(false)]
  [Category("CertificateManager")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("A container for the certificate request object.")]
  public CertificateRequest CertificateRequest {
      get {
        try {
        CertificateRequest retVal;
        // The request object comes from obj.h() and is wrapped in a new CertificateRequest on each
        // read.
        sbx200a4 varObj = this.obj.h();
        retVal = varObj == null ? (CertificateRequest)null : new CertificateRequest(varObj);
        return retVal;
        }
        catch (sbx200n ex) {
        throw new SecureBlackboxCertificatemanagerException(ex);
        }
      }
      set {
        try {
        // Calls an obj.a overload, as the Certificate setter does; which overload runs depends on
        // the type returned by Unwrap().
        this.obj.a(value == null ? null : value.Unwrap());
        }
        catch (sbx200n ex) {
        throw new SecureBlackboxCertificatemanagerException(ex);
        }
      }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeCertificateRequest() { return this.CertificateRequest == null ? false : true; }

  /// <summary>Provides access to external signing and DC parameters.</summary>
  [Browsable(true)]
  [Category("CertificateManager")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description("Provides access to external signing and DC parameters.")]
  [ReadOnly(true)]
  public ExternalCrypto ExternalCrypto {
      // Read-only: there is no setter, and ShouldSerializeExternalCrypto returns false, so
      // designers never write it out even though the content visibility is set.
      get {
        try {
        ExternalCrypto retVal;
        sbx200ab varObj = this.obj.k();
        retVal = varObj == null ? (ExternalCrypto)null : new ExternalCrypto(varObj);
        return retVal;
        }
        catch (sbx200n ex) {
        throw new SecureBlackboxCertificatemanagerException(ex);
        }
      }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeExternalCrypto() { return false; }

    
  /// <summary>Sets or retrieves a configuration parameter.</summary>
  public string Config(String configurationString) {
    // One-time check repeated at the top of each public method: if neither the constructor nor an
    // earlier call completed it, sbx200c.a runs with the stored key, and the flag is set only
    // after that returns.
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
   if (configurationString == "NodeID") return sbx200d.a();
  try {
      return this.obj.ce(configurationString);
      }
      catch (sbx200n ex) {
        throw new SecureBlackboxCertificatemanagerException(ex);
      }
  }
  

  /// <summary>Downloads a certificate.</summary>
  public void Download(String URL) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      this.obj.g(URL);
    }
    catch (sbx200n ex) {
      throw new SecureBlackboxCertificatemanagerException(ex);
    }
  }
  
  /// <summary>Downloads a certificate.</summary>
  public Task DownloadAsync(String URL) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    if (!(String.IsNullOrEmpty(asyncMethodName))) {
      throw new InvalidOperationException("The previous call to \'" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "DownloadAsync";
    // The task body catches only sbx200n and reports it through DownloadCompleted's error fields;
    // with no handler attached, the error is not reported and the task completes normally. Any
    // other exception faults the task, but the finally block still clears the name and raises the
    // event with the error fields unset.
    return Task.Factory.StartNew(() => {
    sbx200n exception_out = null;
    try {
      this.obj.g(URL);
    }
    catch (sbx200n ex) {
      exception_out = ex;
    }
    finally {
      // The name is cleared before the event fires, so a completion handler may start another
      // async call on the same instance.
      asyncMethodName = "";
      if (DownloadCompleted != null) {
        CertificatemanagerAsyncCompletedEventArgs e = new CertificatemanagerAsyncCompletedEventArgs ();
        if (exception_out != null) {
          e._ErrorCode = exception_out.a();
          e._Description = exception_out.b();
        }
        DownloadCompleted(this, e);
      }
    }
      
    });
  }

  /// <summary>Exports the certificate in the requested format.</summary>
  public byte[] ExportCert(String password, int format, bool exportKey) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      return this.obj.a(password, format, exportKey);
    }
    catch (sbx200n ex) {
      throw new SecureBlackboxCertificatemanagerException(ex);
    }
  }
  

  /// <summary>Exports the certificate request in the requested format.</summary>
  public byte[] ExportCSR(int format) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      return this.obj.a(format);
    }
    catch (sbx200n ex) {
      throw new SecureBlackboxCertificatemanagerException(ex);
    }
  }
  

  /// <summary>Exports the key in the requested format.</summary>
  public byte[] ExportKey(String password, int format) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      return this.obj.a(password, format);
    }
    catch (sbx200n ex) {
      throw new SecureBlackboxCertificatemanagerException(ex);
    }
  }
  

  /// <summary>Exports the key in the requested format to a file.</summary>
  public void ExportKeyToFile(String keyFile, String password, int format) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      this.obj.a(keyFile, password, format);
    }
    catch (sbx200n ex) {
      throw new SecureBlackboxCertificatemanagerException(ex);
    }
  }
  

  /// <summary>Exports the key in the requested format to a stream.</summary>
  public void ExportKeyToStream(System.IO.Stream keyStream, String password, int format) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      this.obj.a(keyStream, password, format);
    }
    catch (sbx200n ex) {
      throw new SecureBlackboxCertificatemanagerException(ex);
    }
  }
  

  /// <summary>Saves the certificate to a file in the specified format.</summary>
  public void ExportToFile(String certFile, String password, int format, bool exportKey) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      this.obj.a(certFile, password, format, exportKey);
    }
    catch (sbx200n ex) {
      throw new SecureBlackboxCertificatemanagerException(ex);
    }
  }
  

  /// <summary>Saves the certificate to a stream in the specified format.</summary>
  public void ExportToStream(System.IO.Stream certStream, String password, int format, bool exportKey) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      this.obj.a(certStream, password, format, exportKey);
    }
    catch (sbx200n ex) {
      throw new SecureBlackboxCertificatemanagerException(ex);
    }
  }
  

  /// <summary>Generates a new key pair and a self-signed certificate for the key.</summary>
  public void Generate(int keyBits) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      this.obj.b(keyBits);
    }
    catch (sbx200n ex) {
      throw new SecureBlackboxCertificatemanagerException(ex);
    }
  }
  
  /// <summary>Generates a new key pair and a self-signed certificate for the key.</summary>
  public Task GenerateAsync(int keyBits) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    if (!(String.IsNullOrEmpty(asyncMethodName))) {
      throw new InvalidOperationException("The previous call to \'" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "GenerateAsync";
    return Task.Factory.StartNew(() => {
    sbx200n exception_out = null;
    try {
      this.obj.b(keyBits);
    }
    catch (sbx200n ex) {
      exception_out = ex;
    }
    finally {
      asyncMethodName = "";
      if (GenerateCompleted != null) {
        CertificatemanagerAsyncCompletedEventArgs e = new CertificatemanagerAsyncCompletedEventArgs ();
        if (exception_out != null) {
          e._ErrorCode = exception_out.a();
          e._Description = exception_out.b();
        }
        GenerateCompleted(this, e);
      }
    }
      
    });
  }

  /// <summary>Begins asynchronous Generate.</summary>
  public string GenerateAsyncBegin(int keyBits) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      return this.obj.d(keyBits);
      }
      catch (sbx200n ex) {
        throw new SecureBlackboxCertificatemanagerException(ex);
      }
  }
  
  /// <summary>Ends asynchronous Generate.</summary>
  public void GenerateAsyncEnd(String asyncReply) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      this.obj.h(asyncReply);
    }
    catch (sbx200n ex) {
      throw new SecureBlackboxCertificatemanagerException(ex);
    }
  }
  

  /// <summary>Generates a certificate request for the key.</summary>
  public void GenerateCSR(int keyBits) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      this.obj.e(keyBits);
    }
    catch (sbx200n ex) {
      throw new SecureBlackboxCertificatemanagerException(ex);
    }
  }
  
  /// <summary>Generates a certificate request for the key.</summary>
  public Task GenerateCSRAsync(int keyBits) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    if (!(String.IsNullOrEmpty(asyncMethodName))) {
      throw new InvalidOperationException("The previous call to \'" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "GenerateCSRAsync";
    return Task.Factory.StartNew(() => {
    sbx200n exception_out = null;
    try {
      this.obj.e(keyBits);
    }
    catch (sbx200n ex) {
      exception_out = ex;
    }
    finally {
      asyncMethodName = "";
      if (GenerateCSRCompleted != null) {
        CertificatemanagerAsyncCompletedEventArgs e = new CertificatemanagerAsyncCompletedEventArgs ();
        if (exception_out != null) {
          e._ErrorCode = exception_out.a();
          e._Description = exception_out.b();
        }
        GenerateCSRCompleted(this, e);
      }
    }
      
    });
  }

  /// <summary>Generates a new key pair and a self-signed certificate for the key, using an external crypto device.</summary>
  public void GenerateExternal(int keyBits) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      this.obj.c(keyBits);
    }
    catch (sbx200n ex) {
      throw new SecureBlackboxCertificatemanagerException(ex);
    }
  }
  
  /// <summary>Generates a new key pair and a self-signed certificate for the key, using an external crypto device.</summary>
  public Task GenerateExternalAsync(int keyBits) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    if (!(String.IsNullOrEmpty(asyncMethodName))) {
      throw new InvalidOperationException("The previous call to \'" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "GenerateExternalAsync";
    return Task.Factory.StartNew(() => {
    sbx200n exception_out = null;
    try {
      this.obj.c(keyBits);
    }
    catch (sbx200n ex) {
      exception_out = ex;
    }
    finally {
      asyncMethodName = "";
      if (GenerateExternalCompleted != null) {
        CertificatemanagerAsyncCompletedEventArgs e = new CertificatemanagerAsyncCompletedEventArgs ();
        if (exception_out != null) {
          e._ErrorCode = exception_out.a();
          e._Description = exception_out.b();
        }
        GenerateExternalCompleted(this, e);
      }
    }
      
    });
  }

  /// <summary>Obtains a sample certificate.</summary>
  public void GetSampleCert(String purpose, String subject) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      this.obj.d(purpose, subject);
    }
    catch (sbx200n ex) {
      throw new SecureBlackboxCertificatemanagerException(ex);
    }
  }
  
  /// <summary>Obtains a sample certificate.</summary>
  public Task GetSampleCertAsync(String purpose, String subject) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    if (!(String.IsNullOrEmpty(asyncMethodName))) {
      throw new InvalidOperationException("The previous call to \'" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "GetSampleCertAsync";
    return Task.Factory.StartNew(() => {
    sbx200n exception_out = null;
    try {
      this.obj.d(purpose, subject);
    }
    catch (sbx200n ex) {
      exception_out = ex;
    }
    finally {
      asyncMethodName = "";
      if (GetSampleCertCompleted != null) {
        CertificatemanagerAsyncCompletedEventArgs e = new CertificatemanagerAsyncCompletedEventArgs ();
        if (exception_out != null) {
          e._ErrorCode = exception_out.a();
          e._Description = exception_out.b();
        }
        GetSampleCertCompleted(this, e);
      }
    }
      
    });
  }

  /// <summary>Imports a certificate from an array.</summary>
  public void ImportCert(byte[] certBytes, String password) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      this.obj.a(certBytes, password);
    }
    catch (sbx200n ex) {
      throw new SecureBlackboxCertificatemanagerException(ex);
    }
  }
  

  /// <summary>Imports a certificate from a file.</summary>
  public void ImportFromFile(String path, String password) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      this.obj.b(path, password);
    }
    catch (sbx200n ex) {
      throw new SecureBlackboxCertificatemanagerException(ex);
    }
  }
  

  /// <summary>Imports a certificate from a stream.</summary>
  public void ImportFromStream(System.IO.Stream certStream, String password) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      this.obj.a(certStream, password);
    }
    catch (sbx200n ex) {
      throw new SecureBlackboxCertificatemanagerException(ex);
    }
  }
  

  /// <summary>Imports a key from an array.</summary>
  public void ImportKey(byte[] key, String password) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      this.obj.b(key, password);
    }
    catch (sbx200n ex) {
      throw new SecureBlackboxCertificatemanagerException(ex);
    }
  }
  

  /// <summary>Imports a key from a file.</summary>
  public void ImportKeyFromFile(String path, String password) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      this.obj.c(path, password);
    }
    catch (sbx200n ex) {
      throw new SecureBlackboxCertificatemanagerException(ex);
    }
  }
  

  /// <summary>Imports a key from a stream.</summary>
  public void ImportKeyFromStream(System.IO.Stream certStream, String password) {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      this.obj.b(certStream, password);
    }
    catch (sbx200n ex) {
      throw new SecureBlackboxCertificatemanagerException(ex);
    }
  }
  

  /// <summary>Processes an issued certificate.</summary>
  public void Update() {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      this.obj.r();
    }
    catch (sbx200n ex) {
      throw new SecureBlackboxCertificatemanagerException(ex);
    }
  }
  
  /// <summary>Processes an issued certificate.</summary>
  public Task UpdateAsync() {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    if (!(String.IsNullOrEmpty(asyncMethodName))) {
      throw new InvalidOperationException("The previous call to \'" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "UpdateAsync";
    return Task.Factory.StartNew(() => {
    sbx200n exception_out = null;
    try {
      this.obj.r();
    }
    catch (sbx200n ex) {
      exception_out = ex;
    }
    finally {
      asyncMethodName = "";
      if (UpdateCompleted != null) {
        CertificatemanagerAsyncCompletedEventArgs e = new CertificatemanagerAsyncCompletedEventArgs ();
        if (exception_out != null) {
          e._ErrorCode = exception_out.a();
          e._Description = exception_out.b();
        }
        UpdateCompleted(this, e);
      }
    }
      
    });
  }

  /// <summary>Validates the certificate.</summary>
  public int Validate() {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    try {
      return this.obj.p();
    }
    catch (sbx200n ex) {
      throw new SecureBlackboxCertificatemanagerException(ex);
    }
  }
  
  /// <summary>Validates the certificate.</summary>
  public Task<int> ValidateAsync() {
    if (!rtk_pass) {sbx200c.a(260, typeof(Certificatemanager), rtk); rtk_pass = true;}
    if (!(String.IsNullOrEmpty(asyncMethodName))) {
      throw new InvalidOperationException("The previous call to \'" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "ValidateAsync";
    // If the call fails, a ValidateCompleted handler gets the error fields and the task still
    // completes with 0; with no handler attached the task faults with the component's exception.
    return Task.Factory.StartNew<int>(() => {
    sbx200n exception_out = null;
    int returnValue = 0;
    try {
      returnValue = this.obj.p();
    }
    catch (sbx200n ex) {
      exception_out = ex;
    }
    finally {
      // As in every async wrapper, the name is cleared before the completion event or the rethrow,
      // so the instance accepts a new async call either way.
      asyncMethodName = "";
      if (ValidateCompleted != null) {
        CertificatemanagerAsyncCompletedEventArgs e = new CertificatemanagerAsyncCompletedEventArgs ();
        if (exception_out != null) {
          e._ErrorCode = exception_out.a();
          e._Description = exception_out.b();
        }
        ValidateCompleted(this, e);
      }
      else if (exception_out != null) {
        throw new SecureBlackboxCertificatemanagerException(exception_out);
      }
    }
      return returnValue;
    });
  }

    
}

}
