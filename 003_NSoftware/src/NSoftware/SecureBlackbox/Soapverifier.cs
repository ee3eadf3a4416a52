/*
 * Wraps a single sbx200gj instance in a component that verifies signed SOAP messages and can add
 * timestamps and validation data to them. Nearly every property and method forwards straight to
 * that instance. Input is set through InputFile, InputStream or InputBytes before Verify or one of
 * the Add methods is called; the read-only result properties then read back from the same
 * instance. The public Fire methods turn calls into the component's events, and values a handler
 * may change travel back through one-element arrays. Errors of type sbx200n are rethrown as public
 * exception types, and each Async method allows one operation at a time and reports through its
 * own Completed event.
 */
using System;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using TypeInfo = System.Reflection.TypeInfo;
using IntPtr = System.IntPtr;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// The class holds almost no state of its own beyond the license fields and the async guard. Each
/// property reads or writes obj directly, so values are never cached here and always reflect obj's
/// current state.
/// </summary>
public class Soapverifier : IDisposable, sbx200gh, sbx200gi, sbx200p {
  /// <summary>
  /// Created once in the constructor with this instance and syncObj. It is never replaced
  /// afterwards, and every accessor and operation in the class goes through it.
  /// </summary>
  private sbx200gj obj;
  /// <summary>
  /// A fresh lock object per component, handed to the sbx200gj constructor. SyncRoot reads and
  /// writes through obj rather than through this field.
  /// </summary>
  private   object syncObj;
  private static readonly object licenseManagerLock = new object();
  private static object httpCtx = null;

  private static Object GetHttpContextBase(){
    return null;
  }

  private static Object GetHttpContext(){
    try {
      return (httpCtx == null) ? GetHttpContextBase() : httpCtx;
    } catch {
      return null;
    }
  }

  /// <summary>
  /// Each of these three constructors delegates to the two-argument constructor. They pass null for
  /// whichever of container or rtk they do not take, so all initialization runs in one place.
  /// </summary>
  public Soapverifier() : this((IContainer)null, (string)null) {}
  public Soapverifier(string rtk) : this((IContainer)null, rtk) {}
  public Soapverifier(System.ComponentModel.IContainer container) : this(container, (string)null) {}
  /// <summary>
  /// Holds the name of the async method that is currently running, or "" when none is running. Each
  /// Async method refuses to start while this is non-empty, and its task clears it in a finally
  /// block.
  /// </summary>
  private System.String asyncMethodName = "";

  /// <summary>
  /// Builds obj, gives it its starting property values, and then settles the license state. A null
  /// container skips registration, and a null rtk leaves rtk_pass false, so the license check is
  /// deferred to the first operation call.
  /// </summary>
  public Soapverifier(System.ComponentModel.IContainer container, string rtk) {

  // Registration with the container happens before obj exists. Nothing here depends on obj yet.
  if (container != null) container.Add(this as System.ComponentModel.IComponent);
  sbx200f.a();
  
    try {
      syncObj = new object();
      obj = new sbx200gj(this, syncObj);
      // The calls from here to obj.e("") are the same ones made by the setters of Encoding,
      // IgnoreChainValidationErrors, InputFile, OfflineMode, OutputFile, Profile, RevocationCheck,
      // SignatureIndex and ValidationMoment. Together they give those properties their starting
      // values: empty strings, false, and 0.
      obj.q("");
      obj.c(false);
      obj.p("");
      obj.a(false);
      obj.d("");
      obj.i("");
      // The RevocationCheck setter passes (int)value to obj.b, so the starting value here is
      // whichever SoapverifierRevocationChecks member has the number 1.
      obj.b(1);
      ((sbx200gk)obj).g(0);
    // An sbx200n thrown anywhere in this block is caught and ignored, so construction still
    // finishes and any later setters in the block are skipped.
    obj.e("");
    } catch (sbx200n e) {
    }

    // When sbx200r.d() is true, the license step is marked done without using rtk. Otherwise, a
    // non-null rtk is stored, passed to sbx200c.a together with 924 and this type, and given to
    // sbx200f.a before rtk_pass is set.
    if (sbx200r.d()) { rtk_pass = true; }
    else if (rtk != null) { this.rtk = rtk; sbx200c.a(924, typeof(Soapverifier), rtk); rtk_pass = true; sbx200f.a(rtk); }

  }

  /// <summary>
  /// Releases lob first and then obj. lob is set to null so that a second call does not dispose it
  /// again; obj is not cleared, so a second call reaches obj.Dispose again.
  /// </summary>
  private void MyDispose() {
    if(lob != null) {
      lob.Dispose();
      lob = null;
    }
    if(obj != null) obj.Dispose();
  }

  /// <summary>
  /// The runtime key, either supplied to the constructor, assigned through RuntimeLicense, or
  /// fetched lazily by the RuntimeLicense getter. A null value means no key is known yet.
  /// </summary>
  private string rtk = null;
  /// <summary>
  /// Becomes true once the license step has run, either in the constructor or on the first
  /// operation call. From then on, the operation methods skip sbx200c.a.
  /// </summary>
  private bool rtk_pass = false;

  private System.ComponentModel.License lob = null;

   /// <summary>
   /// Hidden from the property grid but still serialized by the designer. The getter can fill rtk
   /// as a side effect, and the setter has a special value "-" that clears the key.
   /// </summary>
   [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), DefaultValue("")]
  [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
	public string RuntimeLicense {
    get {
      // A non-empty cached key is returned immediately, so sbx200c.a and sbx200f.a run only while
      // no key is cached.
      if(rtk != null && rtk.Length > 0) return rtk;
      try {
        int _d = 0;
        // The ref argument _d is a local whose result is discarded. Any exception from this call
        // is swallowed, which leaves rtk as it was, null or empty.
        rtk = sbx200c.a(924, typeof(Soapverifier), ref _d);
      } catch (Exception) { }
      if (!string.IsNullOrEmpty(rtk)) { sbx200f.a(rtk); }
      // Callers never see null. For example, if rtk is still null after the lookup, the getter
      // returns "".
      if(rtk != null) return rtk;      else return "";
    }
    set {
      // Assigning "-" clears the key and passes "" to sbx200f.a. A null or empty value is ignored
      // and leaves the key unchanged. Any other string replaces rtk and is passed on. For example,
      // setting "" after "abc" still returns "abc".
      if(value == "-") { rtk = null; sbx200f.a(""); }
      else if(value != null && value.Length > 0) { rtk = value; sbx200f.a(rtk); }
    }
  }



  /// <summary>
  /// Resources are released only when disposing is true. The class declares no finalizer, so
  /// Dispose() is the only caller shown that passes true.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    if (disposing) MyDispose();
  }

  /// <summary>
  /// Follows the standard IDisposable pattern: it releases through Dispose(true) and then tells the
  /// garbage collector that finalization is not needed.
  /// </summary>
  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Each of these events is raised only by its matching Fire method. When an event has no
  /// subscriber, that Fire method does nothing at all.
  /// </summary>
  [System.ComponentModel.Description("Allows to work with underlying SBB component.")]
  public event OnSupercoreInterceptHandler OnSupercoreIntercept;
  [System.ComponentModel.Description("Reports the end of the validation process.")]
  public event OnChainValidatedHandler OnChainValidated;
  [System.ComponentModel.Description("Information about errors during signature verification.")]
  public event OnErrorHandler OnError;
  [System.ComponentModel.Description("This event notifies the application about an underlying control flow event.")]
  public event OnNotificationHandler OnNotification;
  [System.ComponentModel.Description("Marks the end of a reference validation.")]
  public event OnReferenceValidatedHandler OnReferenceValidated;
  [System.ComponentModel.Description("Asks the application to resolve a reference.")]
  public event OnResolveReferenceHandler OnResolveReference;
  [System.ComponentModel.Description("This event is fired when a certificate should be retrieved.")]
  public event OnRetrieveCertificateHandler OnRetrieveCertificate;
  [System.ComponentModel.Description("This event is fired when a CRL should be retrieved.")]
  public event OnRetrieveCRLHandler OnRetrieveCRL;
  [System.ComponentModel.Description("This event is fired when a OCSP Response should be retrieved.")]
  public event OnRetrieveOCSPResponseHandler OnRetrieveOCSPResponse;
  [System.ComponentModel.Description("Signifies the start of signature validation.")]
  public event OnSignatureFoundHandler OnSignatureFound;
  [System.ComponentModel.Description("Reports the signature validation result.")]
  public event OnSignatureValidatedHandler OnSignatureValidated;
  [System.ComponentModel.Description("This event is fired when a certificate should be stored along with a signature.")]
  public event OnStoreCertificateHandler OnStoreCertificate;
  [System.ComponentModel.Description("This event is fired when a CRL should be stored along with a signature.")]
  public event OnStoreCRLHandler OnStoreCRL;
  [System.ComponentModel.Description("This event is fired when a OCSP Response should be stored along with a signature.")]
  public event OnStoreOCSPResponseHandler OnStoreOCSPResponse;
  [System.ComponentModel.Description("Signifies the start of a timestamp validation routine.")]
  public event OnTimestampFoundHandler OnTimestampFound;
  [System.ComponentModel.Description("Reports the completion of the timestamp validation routine.")]
  public event OnTimestampValidatedHandler OnTimestampValidated;
  [System.ComponentModel.Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
  public event OnTLSCertValidateHandler OnTLSCertValidate;

  /// <summary>
  /// Raised from the finally block of the matching Async method's task, on the pool thread. The
  /// args carry an error code and description only when obj threw an sbx200n.
  /// </summary>
  public event OnAddTimestampCompletedHandler AddTimestampCompleted;
  public event OnAddTimestampValidationDataCompletedHandler AddTimestampValidationDataCompleted;
  public event OnAddValidationDataRefsCompletedHandler AddValidationDataRefsCompleted;
  public event OnAddValidationDataValuesCompletedHandler AddValidationDataValuesCompleted;
  public event OnVerifyCompletedHandler VerifyCompleted;

    /// <summary>
    /// Both directions pass through obj: the getter calls obj.ft(), and the setter calls the h
    /// method of sbx200t on the same instance. The syncObj field is not consulted here.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public object SyncRoot {
    get {
      return obj.ft();
    }
    set {
      ((sbx200t)obj).h(value);
    }
  }

  /// <summary>
  /// Sets the pattern that every Fire method repeats. It builds event args that take Charset from
  /// obj.ar(), then calls the handler. If the handler throws, the exception is wrapped in an
  /// sbx200n with code -1, reported to OnError when that has a subscriber, and finally handed to
  /// obj through sbx200t.a. The handler's exception is never rethrown from here.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSupercoreIntercept(int opId, string id, object sbbObj)
  {
    if(OnSupercoreIntercept != null) {
      // The sbbObj argument is passed through unchanged as _obj, so the handler receives the same
      // reference it was given.
      SoapverifierSupercoreInterceptEventArgs e = new SoapverifierSupercoreInterceptEventArgs();      e.Charset = obj.ar();      e._opId = opId;      e._id = id;      e._obj = sbbObj;
       try {
        OnSupercoreIntercept(this, e);
      } catch (Exception ex) {
        // The message prefix names the event whose handler threw, and ex is kept as the inner
        // cause. For example, an exception with message "boom" becomes "An unhandled error
        // occurred in the SupercoreIntercept event handler: boom".
        sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
        if(OnError != null) {
          // These error args take their code and text from the wrapping exception, -1 and the
          // prefixed message, and Charset is not set on them. OnError is raised before the
          // exception is passed to obj.
          SoapverifierErrorEventArgs e1 = new SoapverifierErrorEventArgs();          e1._ErrorCode = exc.a();          e1._Description = exc.b();          OnError(this, e1);
          
        }
        ((sbx200t)obj).a(exc);
      }
  
    }
  }
  /// <summary>
  /// Passes the three values through to the handler unchanged. Nothing is read back after the
  /// handler returns, so changes the handler makes to the args have no effect.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireChainValidated(string subjectRDN, int validationResult, int validationDetails)
  {
    if(OnChainValidated != null) {
      SoapverifierChainValidatedEventArgs e = new SoapverifierChainValidatedEventArgs();      e.Charset = obj.ar();      e._SubjectRDN = subjectRDN;      e._ValidationResult = validationResult;      e._ValidationDetails = validationDetails;
       try {
        OnChainValidated(this, e);
      } catch (Exception ex) {
        sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the ChainValidated event handler: " + ex.Message);
        if(OnError != null) {
          SoapverifierErrorEventArgs e1 = new SoapverifierErrorEventArgs();          e1._ErrorCode = exc.a();          e1._Description = exc.b();          OnError(this, e1);
          
        }
        ((sbx200t)obj).a(exc);
      }
  
    }
  }
  /// <summary>
  /// Unlike the other Fire methods, a throwing OnError handler is not reported to OnError again.
  /// That keeps a handler that always throws from raising the event recursively; its exception goes
  /// only to obj.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description)
  {
    if(OnError != null) {
      SoapverifierErrorEventArgs e = new SoapverifierErrorEventArgs();      e.Charset = obj.ar();      e._ErrorCode = errorCode;      e._Description = description;
       try {
        OnError(this, e);
      } catch (Exception ex) {
        sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        ((sbx200t)obj).a(exc);
      }
  
    }
  }
  /// <summary>
  /// Forwards eventID and eventParam to the handler. Nothing flows back from the args after the
  /// call.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireNotification(string eventID, string eventParam)
  {
    if(OnNotification != null) {
      SoapverifierNotificationEventArgs e = new SoapverifierNotificationEventArgs();      e.Charset = obj.ar();      e._EventID = eventID;      e._EventParam = eventParam;
       try {
        OnNotification(this, e);
      } catch (Exception ex) {
        sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
        if(OnError != null) {
          SoapverifierErrorEventArgs e1 = new SoapverifierErrorEventArgs();          e1._ErrorCode = exc.a();          e1._Description = exc.b();          OnError(this, e1);
          
        }
        ((sbx200t)obj).a(exc);
      }
  
    }
  }
  /// <summary>
  /// Reports one reference's outcome to the handler. referenceIndex and digestValid are passed
  /// through as given.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireReferenceValidated(string ID, string URI, string refType, int referenceIndex, bool digestValid)
  {
    if(OnReferenceValidated != null) {
      SoapverifierReferenceValidatedEventArgs e = new SoapverifierReferenceValidatedEventArgs();      e.Charset = obj.ar();      e._ID = ID;      e._URI = URI;      e._RefType = refType;      e._ReferenceIndex = referenceIndex;      e._DigestValid = digestValid;
       try {
        OnReferenceValidated(this, e);
      } catch (Exception ex) {
        sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the ReferenceValidated event handler: " + ex.Message);
        if(OnError != null) {
          SoapverifierErrorEventArgs e1 = new SoapverifierErrorEventArgs();          e1._ErrorCode = exc.a();          e1._Description = exc.b();          OnError(this, e1);
          
        }
        ((sbx200t)obj).a(exc);
      }
  
    }
  }
  /// <summary>
  /// Only URI and referenceIndex reach the handler, and nothing from the args is written back here
  /// after it returns.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireResolveReference(string URI, int referenceIndex)
  {
    if(OnResolveReference != null) {
      SoapverifierResolveReferenceEventArgs e = new SoapverifierResolveReferenceEventArgs();      e.Charset = obj.ar();      e._URI = URI;      e._ReferenceIndex = referenceIndex;
       try {
        OnResolveReference(this, e);
      } catch (Exception ex) {
        sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the ResolveReference event handler: " + ex.Message);
        if(OnError != null) {
          SoapverifierErrorEventArgs e1 = new SoapverifierErrorEventArgs();          e1._ErrorCode = exc.a();          e1._Description = exc.b();          OnError(this, e1);
          
        }
        ((sbx200t)obj).a(exc);
      }
  
    }
  }
  /// <summary>
  /// Like the RetrieveCRL and RetrieveOCSPResponse methods below, this passes only the URI. Nothing
  /// from the args is copied back after the handler returns.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireRetrieveCertificate(string URI)
  {
    if(OnRetrieveCertificate != null) {
      SoapverifierRetrieveCertificateEventArgs e = new SoapverifierRetrieveCertificateEventArgs();      e.Charset = obj.ar();      e._URI = URI;
       try {
        OnRetrieveCertificate(this, e);
      } catch (Exception ex) {
        sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the RetrieveCertificate event handler: " + ex.Message);
        if(OnError != null) {
          SoapverifierErrorEventArgs e1 = new SoapverifierErrorEventArgs();          e1._ErrorCode = exc.a();          e1._Description = exc.b();          OnError(this, e1);
          
        }
        ((sbx200t)obj).a(exc);
      }
  
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireRetrieveCRL(string URI)
  {
    if(OnRetrieveCRL != null) {
      SoapverifierRetrieveCRLEventArgs e = new SoapverifierRetrieveCRLEventArgs();      e.Charset = obj.ar();      e._URI = URI;
       try {
        OnRetrieveCRL(this, e);
      } catch (Exception ex) {
        sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the RetrieveCRL event handler: " + ex.Message);
        if(OnError != null) {
          SoapverifierErrorEventArgs e1 = new SoapverifierErrorEventArgs();          e1._ErrorCode = exc.a();          e1._Description = exc.b();          OnError(this, e1);
          
        }
        ((sbx200t)obj).a(exc);
      }
  
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireRetrieveOCSPResponse(string URI)
  {
    if(OnRetrieveOCSPResponse != null) {
      SoapverifierRetrieveOCSPResponseEventArgs e = new SoapverifierRetrieveOCSPResponseEventArgs();      e.Charset = obj.ar();      e._URI = URI;
       try {
        OnRetrieveOCSPResponse(this, e);
      } catch (Exception ex) {
        sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the RetrieveOCSPResponse event handler: " + ex.Message);
        if(OnError != null) {
          SoapverifierErrorEventArgs e1 = new SoapverifierErrorEventArgs();          e1._ErrorCode = exc.a();          e1._Description = exc.b();          OnError(this, e1);
          
        }
        ((sbx200t)obj).a(exc);
      }
  
    }
  }
  /// <summary>
  /// validateSignature and validateChain are one-element arrays used as in-out flags. Element 0 is
  /// read into the args before the handler runs and written back afterwards, so the caller sees the
  /// handler's choice. Passing an empty array throws IndexOutOfRangeException here, before the
  /// handler runs.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain)
  {
    if(OnSignatureFound != null) {
      // Only element 0 of each flag array is read. For example, validateSignature = {true, false}
      // puts true into _ValidateSignature.
      SoapverifierSignatureFoundEventArgs e = new SoapverifierSignatureFoundEventArgs();      e.Charset = obj.ar();      e._IssuerRDN = issuerRDN;      e._SerialNumber = serialNumber;      e._SubjectKeyID = subjectKeyID;      e._CertFound = certFound;      e._ValidateSignature = (validateSignature[0]);      e._ValidateChain = (validateChain[0]);
       try {
        OnSignatureFound(this, e);
      } catch (Exception ex) {
        sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + ex.Message);
        if(OnError != null) {
          SoapverifierErrorEventArgs e1 = new SoapverifierErrorEventArgs();          e1._ErrorCode = exc.a();          e1._Description = exc.b();          OnError(this, e1);
          
        }
        ((sbx200t)obj).a(exc);
      }
  
      // The write-back sits outside the try, so it happens even when the handler threw. If the
      // handler set _ValidateChain to false before throwing, validateChain[0] becomes false.
      validateSignature[0] = e._ValidateSignature;      validateChain[0] = e._ValidateChain;
    }
  }
  /// <summary>
  /// Only passes information to the handler, with the integer validationResult as given. No array
  /// arguments are involved and nothing is copied back.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSignatureValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult)
  {
    if(OnSignatureValidated != null) {
      SoapverifierSignatureValidatedEventArgs e = new SoapverifierSignatureValidatedEventArgs();      e.Charset = obj.ar();      e._IssuerRDN = issuerRDN;      e._SerialNumber = serialNumber;      e._SubjectKeyID = subjectKeyID;      e._ValidationResult = validationResult;
       try {
        OnSignatureValidated(this, e);
      } catch (Exception ex) {
        sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ex.Message);
        if(OnError != null) {
          SoapverifierErrorEventArgs e1 = new SoapverifierErrorEventArgs();          e1._ErrorCode = exc.a();          e1._Description = exc.b();          OnError(this, e1);
          
        }
        ((sbx200t)obj).a(exc);
      }
  
    }
  }
  /// <summary>
  /// URI is a one-element in-out slot. The handler sees URI[0] as _URI and may replace it, and the
  /// replacement is copied back after the call.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStoreCertificate(byte[] cert, string[] URI)
  {
    if(OnStoreCertificate != null) {
      SoapverifierStoreCertificateEventArgs e = new SoapverifierStoreCertificateEventArgs();      e.Charset = obj.ar();      e._Cert = cert;      e._URI = URI[0];
       try {
        OnStoreCertificate(this, e);
      } catch (Exception ex) {
        sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the StoreCertificate event handler: " + ex.Message);
        if(OnError != null) {
          SoapverifierErrorEventArgs e1 = new SoapverifierErrorEventArgs();          e1._ErrorCode = exc.a();          e1._Description = exc.b();          OnError(this, e1);
          
        }
        ((sbx200t)obj).a(exc);
      }
  
      // Runs whether or not the handler threw. It is skipped when no handler is subscribed, in
      // which case URI[0] keeps the caller's value.
      URI[0] = e._URI;
    }
  }
  /// <summary>
  /// Same in-out handling of URI[0] as FireStoreCertificate, with the CRL bytes passed through
  /// unchanged.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStoreCRL(byte[] CRL, string[] URI)
  {
    if(OnStoreCRL != null) {
      SoapverifierStoreCRLEventArgs e = new SoapverifierStoreCRLEventArgs();      e.Charset = obj.ar();      e._CRL = CRL;      e._URI = URI[0];
       try {
        OnStoreCRL(this, e);
      } catch (Exception ex) {
        sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the StoreCRL event handler: " + ex.Message);
        if(OnError != null) {
          SoapverifierErrorEventArgs e1 = new SoapverifierErrorEventArgs();          e1._ErrorCode = exc.a();          e1._Description = exc.b();          OnError(this, e1);
          
        }
        ((sbx200t)obj).a(exc);
      }
  
      // Copies the handler's _URI back into the caller's array. Because this follows the
      // try/catch, a handler that threw still has its last assignment applied.
      URI[0] = e._URI;
    }
  }
  /// <summary>
  /// Same in-out handling of URI[0] as the other Store methods, with the response bytes passed
  /// through unchanged.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStoreOCSPResponse(byte[] OCSPResponse, string[] URI)
  {
    if(OnStoreOCSPResponse != null) {
      SoapverifierStoreOCSPResponseEventArgs e = new SoapverifierStoreOCSPResponseEventArgs();      e.Charset = obj.ar();      e._OCSPResponse = OCSPResponse;      e._URI = URI[0];
       try {
        OnStoreOCSPResponse(this, e);
      } catch (Exception ex) {
        sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the StoreOCSPResponse event handler: " + ex.Message);
        if(OnError != null) {
          SoapverifierErrorEventArgs e1 = new SoapverifierErrorEventArgs();          e1._ErrorCode = exc.a();          e1._Description = exc.b();          OnError(this, e1);
          
        }
        ((sbx200t)obj).a(exc);
      }
  
      // Without a subscribed handler this line is never reached, and URI[0] keeps its original
      // value.
      URI[0] = e._URI;
    }
  }
  /// <summary>
  /// Same in-out flag handling as FireSignatureFound, with validateTimestamp in place of
  /// validateSignature. Element 0 of each array is read before the handler runs and written back
  /// after it.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTimestampFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain)
  {
    if(OnTimestampFound != null) {
      SoapverifierTimestampFoundEventArgs e = new SoapverifierTimestampFoundEventArgs();      e.Charset = obj.ar();      e._IssuerRDN = issuerRDN;      e._SerialNumber = serialNumber;      e._SubjectKeyID = subjectKeyID;      e._CertFound = certFound;      e._ValidateTimestamp = (validateTimestamp[0]);      e._ValidateChain = (validateChain[0]);
       try {
        OnTimestampFound(this, e);
      } catch (Exception ex) {
        sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the TimestampFound event handler: " + ex.Message);
        if(OnError != null) {
          SoapverifierErrorEventArgs e1 = new SoapverifierErrorEventArgs();          e1._ErrorCode = exc.a();          e1._Description = exc.b();          OnError(this, e1);
          
        }
        ((sbx200t)obj).a(exc);
      }
  
      // Both flags are written back after the handler, and this happens even when the handler
      // threw.
      validateTimestamp[0] = e._ValidateTimestamp;      validateChain[0] = e._ValidateChain;
    }
  }
  /// <summary>
  /// The time value is passed as a string exactly as received. The three integer results are passed
  /// through unchanged, and nothing is copied back.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTimestampValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails)
  {
    if(OnTimestampValidated != null) {
      SoapverifierTimestampValidatedEventArgs e = new SoapverifierTimestampValidatedEventArgs();      e.Charset = obj.ar();      e._IssuerRDN = issuerRDN;      e._SerialNumber = serialNumber;      e._SubjectKeyID = subjectKeyID;      e._Time = time;      e._ValidationResult = validationResult;      e._ChainValidationResult = chainValidationResult;      e._ChainValidationDetails = chainValidationDetails;
       try {
        OnTimestampValidated(this, e);
      } catch (Exception ex) {
        sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the TimestampValidated event handler: " + ex.Message);
        if(OnError != null) {
          SoapverifierErrorEventArgs e1 = new SoapverifierErrorEventArgs();          e1._ErrorCode = exc.a();          e1._Description = exc.b();          OnError(this, e1);
          
        }
        ((sbx200t)obj).a(exc);
      }
  
    }
  }
  /// <summary>
  /// accept is a one-element in-out flag. The handler sees accept[0] as _Accept, and whatever it
  /// leaves there becomes the caller's answer.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept)
  {
    if(OnTLSCertValidate != null) {
      // The starting value of _Accept is the caller's accept[0], so a handler that does not touch
      // it keeps the caller's default.
      SoapverifierTLSCertValidateEventArgs e = new SoapverifierTLSCertValidateEventArgs();      e.Charset = obj.ar();      e._ServerHostname = serverHostname;      e._ServerIP = serverIP;      e._Accept = (accept[0]);
       try {
        OnTLSCertValidate(this, e);
      } catch (Exception ex) {
        sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
        if(OnError != null) {
          SoapverifierErrorEventArgs e1 = new SoapverifierErrorEventArgs();          e1._ErrorCode = exc.a();          e1._Description = exc.b();          OnError(this, e1);
          
        }
        ((sbx200t)obj).a(exc);
      }
  
      // Written back even when the handler threw. When no handler is subscribed, accept[0] is left
      // unchanged.
      accept[0] = e._Accept;
    }
  }

   /// <summary>
   /// Settable collection properties, like this one, wrap obj's list with false as the second
   /// argument. The read-only collections Certificates, CRLs, OCSPs, References and TLSServerChain
   /// pass true instead.
   /// </summary>
   [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Description("The certificates that must be rejected as trust anchors.")]
  public CertificateList BlockedCertificates {
    get {
      try {
            sbx200u retVal = obj.s();
        // A new wrapper is created on every read, so two reads return different CertificateList
        // objects over whatever obj returned. A null from obj gives null.
        return retVal != null ? new CertificateList(retVal, false, 0) : null;
      } catch(sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        // The list's underlying object is handed to obj, so obj's own value is assigned rather
        // than the wrapper. Assigning null passes null through.
        obj.c(value != null ? (sbx200u)value.GetUnderlyingObject() : null);
      } catch(sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

   /// <summary>
   /// Read-only, with no setter. Failures surface as the general exception wrapper, whereas scalar
   /// properties use the verifier-specific one.
   /// </summary>
   [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [System.ComponentModel.Description("A collection of certificates included in the electronic signature.")]
  public CertificateList Certificates {
    get {
      try {
            sbx200u retVal = obj.af();
        return retVal != null ? new CertificateList(retVal, true, 0) : null;
      } catch(sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

   /// <summary>
   /// Follows the same read-only pattern as Certificates, but wraps the sbx200ac returned by
   /// obj.ag().
   /// </summary>
   [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [System.ComponentModel.Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
  public CRLList CRLs {
    get {
      try {
            sbx200ac retVal = obj.ag();
        return retVal != null ? new CRLList(retVal, true, 0) : null;
      } catch(sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

   /// <summary>
   /// Works like BlockedCertificates but over obj.r() and obj.b(). The setter's argument is
   /// unwrapped to its underlying sbx200u.
   /// </summary>
   [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Description("Additional certificates for chain validation.")]
  public CertificateList KnownCertificates {
    get {
      try {
            sbx200u retVal = obj.r();
        return retVal != null ? new CertificateList(retVal, false, 0) : null;
      } catch(sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.b(value != null ? (sbx200u)value.GetUnderlyingObject() : null);
      } catch(sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

   /// <summary>
   /// The setter's overload of obj.a is chosen by the sbx200ac cast. That is what separates it from
   /// the KnownOCSPs, TrustedCertificates and XPathNamespaces setters, which also call obj.a.
   /// </summary>
   [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Description("Additional CRLs for chain validation.")]
  public CRLList KnownCRLs {
    get {
      try {
            sbx200ac retVal = obj.t();
        return retVal != null ? new CRLList(retVal, false, 0) : null;
      } catch(sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.a(value != null ? (sbx200ac)value.GetUnderlyingObject() : null);
      } catch(sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

   /// <summary>
   /// The cast to sbx200ad selects which obj.a overload receives the list.
   /// </summary>
   [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Description("Additional OCSP responses for chain validation.")]
  public OCSPResponseList KnownOCSPs {
    get {
      try {
            sbx200ad retVal = obj.u();
        return retVal != null ? new OCSPResponseList(retVal, false, 0) : null;
      } catch(sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.a(value != null ? (sbx200ad)value.GetUnderlyingObject() : null);
      } catch(sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

   /// <summary>
   /// Read-only wrapper over obj.ah(). It gives null when obj has none.
   /// </summary>
   [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [System.ComponentModel.Description("A collection of OCSP responses embedded into the signature.")]
  public OCSPResponseList OCSPs {
    get {
      try {
            sbx200ad retVal = obj.ah();
        return retVal != null ? new OCSPResponseList(retVal, true, 0) : null;
      } catch(sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

   /// <summary>
   /// Shown in the property grid but read-only. The designer expands its contents instead of
   /// replacing the object, and any error surfaces as the verifier-specific exception.
   /// </summary>
   [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(true)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Description("The proxy server settings.")]
  public ProxySettings Proxy {
    get {
      try {
            sbx200ae retVal = obj.a3();
        return retVal != null ? new ProxySettings(retVal) : null;
      } catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
    }
  }
  /// <summary>
  /// A private ShouldSerializeProxy is still found by the designer through the .NET ShouldSerialize
  /// naming convention. Returning false keeps it from writing Proxy into generated code, despite
  /// the Content attribute.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeProxy() {
return false;
}
   /// <summary>
   /// Read-only wrapper over obj.dv(). It is a new XMLReferenceList object on each read.
   /// </summary>
   [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [System.ComponentModel.Description("References covered by the signature.")]
  public XMLReferenceList References {
    get {
      try {
            sbx200gd retVal = obj.dv();
        return retVal != null ? new XMLReferenceList(retVal, true, 0) : null;
      } catch(sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

   /// <summary>
   /// A new Certificate wrapper is built on each read. It is null when obj.@do() returns null.
   /// </summary>
   [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [System.ComponentModel.Description("The certificate of the signature creator.")]
  public Certificate SigningCertificate {
    get {
      try {
            sbx200w retVal = obj.@do();
        return retVal != null ? new Certificate(retVal) : null;
      } catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
    }
  }
  /// <summary>
  /// Always false, so the designer never writes SigningCertificate into generated code.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSigningCertificate() {
return false;
}
   /// <summary>
   /// The same read-only, designer-expandable pattern as Proxy, over obj.a6(). Its ShouldSerialize
   /// method below also returns false.
   /// </summary>
   [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(true)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Description("Manages network connection settings.")]
  public SocketSettings SocketSettings {
    get {
      try {
            sbx200af retVal = obj.a6();
        return retVal != null ? new SocketSettings(retVal) : null;
      } catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSocketSettings() {
return false;
}
   /// <summary>
   /// Returns null when obj.al() has nothing. Otherwise it wraps the value in a new TimestampInfo
   /// on each read.
   /// </summary>
   [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [System.ComponentModel.Description("Contains the timestamp which is being validated.")]
  public TimestampInfo Timestamp {
    get {
      try {
            sbx200al retVal = obj.al();
        return retVal != null ? new TimestampInfo(retVal) : null;
      } catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeTimestamp() {
return false;
}
   /// <summary>
   /// A settable list, so it passes false to the wrapper. The setter goes to obj.d with the
   /// underlying sbx200u.
   /// </summary>
   [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Description("The TLS client certificate chain.")]
  public CertificateList TLSClientChain {
    get {
      try {
            sbx200u retVal = obj.a9();
        return retVal != null ? new CertificateList(retVal, false, 0) : null;
      } catch(sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.d(value != null ? (sbx200u)value.GetUnderlyingObject() : null);
      } catch(sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

   /// <summary>
   /// Read-only counterpart of TLSClientChain, wrapped with true.
   /// </summary>
   [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [System.ComponentModel.Description("The TLS server's certificate chain.")]
  public CertificateList TLSServerChain {
    get {
      try {
            sbx200u retVal = obj.bb();
        return retVal != null ? new CertificateList(retVal, true, 0) : null;
      } catch(sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

   /// <summary>
   /// Read-only in the grid but expandable, so individual settings are edited through the returned
   /// object. Its ShouldSerialize method below returns false.
   /// </summary>
   [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(true)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Description("Manages TLS layer settings.")]
  public TLSSettings TLSSettings {
    get {
      try {
            sbx200ag retVal = obj.a7();
        return retVal != null ? new TLSSettings(retVal) : null;
      } catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeTLSSettings() {
return false;
}
   /// <summary>
   /// The setter unwraps to sbx200u and goes to the obj.a overload for that type.
   /// </summary>
   [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Description("A list of trusted certificates for chain validation.")]
  public CertificateList TrustedCertificates {
    get {
      try {
            sbx200u retVal = obj.p();
        return retVal != null ? new CertificateList(retVal, false, 0) : null;
      } catch(sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.a(value != null ? (sbx200u)value.GetUnderlyingObject() : null);
      } catch(sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

   /// <summary>
   /// A new Certificate wrapper is created on each read, or null is returned. The designer neither
   /// shows nor serializes it.
   /// </summary>
   [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [System.ComponentModel.Description("The certificate of the Time Stamping Authority.")]
  public Certificate TSACertificate {
    get {
      try {
            sbx200w retVal = obj.ai();
        return retVal != null ? new Certificate(retVal) : null;
      } catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeTSACertificate() {
return false;
}
   /// <summary>
   /// Namespace list passed through to obj. Assigning null passes null to obj.a.
   /// </summary>
   [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Description("Specifies namespaces for an XPath expression.")]
  public XMLNamespaceList XPathNamespaces {
    get {
      try {
            sbx200ge retVal = obj.dz();
        return retVal != null ? new XMLNamespaceList(retVal, false, 0) : null;
      } catch(sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.a(value != null ? (sbx200ge)value.GetUnderlyingObject() : null);
      } catch(sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

    /// <summary>
    /// Read-only result read straight from obj.dx(). Any sbx200n it throws surfaces as the
    /// verifier-specific exception.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(false)]
  [System.ComponentModel.Description("The cumulative validity of all signatures.")]
  public bool AllSignaturesValid{
		get {
      try {
        return obj.dx();
      }catch (sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
	}

    /// <summary>
    /// The integer from obj.dq() is cast without a range check. A number with no named member still
    /// comes back as that raw enum value.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(SoapverifierCanonicalizationMethods.cxcmNone)]
  [System.ComponentModel.Description("The XML canonicalization method that was used for signing.")]
  public SoapverifierCanonicalizationMethods CanonicalizationMethod{
		get {
      try {
        return (SoapverifierCanonicalizationMethods) obj.dq();
      }catch (sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
	}

    /// <summary>
    /// A raw integer with no enum wrapping. Its value is whatever obj.ad() reports.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(0)]
  [System.ComponentModel.Description("The details of a certificate chain validation outcome.")]
  public int ChainValidationDetails{
		get {
      try {
        return obj.ad();
      }catch (sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
	}

    /// <summary>
    /// A plain integer-to-enum cast over obj.ac(). The DefaultValue attribute only affects the
    /// designer, not what is returned.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(SoapverifierChainValidationResults.cvtValid)]
  [System.ComponentModel.Description("The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.")]
  public SoapverifierChainValidationResults ChainValidationResult{
		get {
      try {
        return (SoapverifierChainValidationResults) obj.ac();
      }catch (sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
	}

   /// <summary>
   /// The time comes back as a string from obj.y(), and nothing here parses it.
   /// </summary>
   [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
  [System.ComponentModel.Description("Returns a signature's claimed signing time.")]
  public string ClaimedSigningTime{
		get {
      try {
        return obj.y();
      }catch (sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
	}

    /// <summary>
    /// Its setter is the same obj.q call the constructor makes with "" to set the starting value.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(true)]
    [DefaultValue("")]
  [System.ComponentModel.Description("Specifies XML encoding.")]
  public string Encoding{
		get {
			try {
        return obj.dn();
      }catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
		set {
			try {
        obj.q(value);
			}catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
			}
		}
	}

   /// <summary>
   /// The DefaultValue of "Unknown" is a designer hint only. The getter returns whatever obj.ds()
   /// gives.
   /// </summary>
   [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("Unknown")]
  [System.ComponentModel.Description("The hash algorithm used for signing.")]
  public string HashAlgorithm{
		get {
      try {
        return obj.ds();
      }catch (sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
	}

    /// <summary>
    /// The constructor starts this at false through obj.c(false), the same call this setter makes.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(true)]
    [DefaultValue(false)]
  [System.ComponentModel.Description("Makes the component tolerant to chain validation errors.")]
  public bool IgnoreChainValidationErrors{
		get {
			try {
        return obj.o();
      }catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
		set {
			try {
        obj.c(value);
			}catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
			}
		}
	}

    /// <summary>
    /// The setter stores a clone, so later changes to the caller's array do not reach obj.
    /// Assigning null passes null.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [System.ComponentModel.Description("Use this property to pass the input to component in the byte array form.")]
  public byte[] InputBytes{
		get {
			try {
        return obj.dm();
      }catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
		set {
			try {
        // Array.Clone makes a shallow copy, which is a full copy for a byte array.
        obj.a(value != null ? (byte[])value.Clone() : null);
			}catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
			}
		}
	}

    /// <summary>
    /// Writes go through obj.p, the same call the constructor makes with "".
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(true)]
    [DefaultValue("")]
  [System.ComponentModel.Description("A path to the signed SOAP message.")]
  public string InputFile{
		get {
			try {
        return obj.dk();
      }catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
		set {
			try {
        obj.p(value);
			}catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
			}
		}
	}

    /// <summary>
    /// Hidden from the designer, since a stream cannot be serialized into code. Reads and writes go
    /// directly to obj.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [DefaultValue(null)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [System.ComponentModel.Description("Stream containing the signed SOAP message.")]
  public Stream InputStream{
		get {
			try {
        return obj.dl();
      }catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
		set {
			try {
        obj.c(value);
			}catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
			}
		}
	}

    /// <summary>
    /// The string comes from obj.aa() unchanged.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
  [System.ComponentModel.Description("Indicates the most recent archival time of an archived signature.")]
  public string LastArchivalTime{
		get {
			try {
        return obj.aa();
      }catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
	}

    /// <summary>
    /// Starts false through the constructor's obj.a(false), which is the bool overload this setter
    /// uses.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(true)]
    [DefaultValue(false)]
  [System.ComponentModel.Description("Switches the component to the offline mode.")]
  public bool OfflineMode{
		get {
			try {
        return obj.j();
      }catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
		set {
			try {
        obj.a(value);
			}catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
			}
		}
	}

    /// <summary>
    /// Read-only in code as well as in the designer. There is no setter, only the getter over
    /// obj.g().
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [System.ComponentModel.Description("Use this property to read the output the component object has produced.")]
  public byte[] OutputBytes{
		get {
			try {
        return obj.g();
      }catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
	}

    /// <summary>
    /// Starts as "" through the constructor's obj.d(""), which is the same call this setter makes.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(true)]
    [DefaultValue("")]
  [System.ComponentModel.Description("A file where the extracted SOAP message is to be saved.")]
  public string OutputFile{
		get {
			try {
        return obj.e();
      }catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
		set {
			try {
        obj.d(value);
			}catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
			}
		}
	}

    /// <summary>
    /// The setter's obj.a(value) picks the Stream overload by the static type of value.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [DefaultValue(null)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [System.ComponentModel.Description("The stream where the modified SOAP message should be saved.")]
  public Stream OutputStream{
		get {
			try {
        return obj.f();
      }catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
		set {
			try {
        obj.a(value);
			}catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
			}
		}
	}

    /// <summary>
    /// Starts as "" through the constructor's obj.i(""), which is the same call this setter makes.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(true)]
    [DefaultValue("")]
  [System.ComponentModel.Description("Specifies a pre-defined profile to apply when creating the signature.")]
  public string Profile{
		get {
			try {
        return obj.bc();
      }catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
		set {
			try {
        obj.i(value);
			}catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
			}
		}
	}

    /// <summary>
    /// The integer from obj.ae() is cast to the enum without checks.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(SoapverifierQualifieds.sqsUnknown)]
  [System.ComponentModel.Description("Indicates a qualified electronic signature.")]
  public SoapverifierQualifieds Qualified{
		get {
      try {
        return (SoapverifierQualifieds) obj.ae();
      }catch (sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
	}

    /// <summary>
    /// Stored in obj as an integer. The constructor's obj.b(1) sets the starting value to the
    /// member numbered 1.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(true)]
    [DefaultValue(SoapverifierRevocationChecks.crcAuto)]
  [System.ComponentModel.Description("Specifies the kind(s) of revocation check to perform.")]
  public SoapverifierRevocationChecks RevocationCheck{
		get {
			try {
        return (SoapverifierRevocationChecks) obj.n();
      }catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
		set {
			try {
        // The cast to int selects the integer overload of obj.b. The other obj.b overload takes a
        // certificate list.
        obj.b((int)value);
			}catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
			}
		}
	}

    /// <summary>
    /// Writes go through the g method of sbx200gk, the same call the constructor makes with 0.
    /// Reads come from obj.dy().
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(true)]
    [DefaultValue(0)]
  [System.ComponentModel.Description("The index of the signature to update.")]
  public int SignatureIndex{
		get {
			try {
        return obj.dy();
      }catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
		set {
			try {
        ((sbx200gk)obj).g(value);
			}catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
			}
		}
	}

    /// <summary>
    /// The integer from obj.dp() is cast to the enum without a range check.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(SoapverifierSignatureTypes.sstUnknown)]
  [System.ComponentModel.Description("The signature type that was used to sign the SOAP message.")]
  public SoapverifierSignatureTypes SignatureType{
		get {
      try {
        return (SoapverifierSignatureTypes) obj.dp();
      }catch (sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
	}

    /// <summary>
    /// The integer from obj.dw() is cast without a range check.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(SoapverifierSignatureValidationResults.xsvValid)]
  [System.ComponentModel.Description("Contains the signature validation result.")]
  public SoapverifierSignatureValidationResults SignatureValidationResult{
		get {
      try {
        return (SoapverifierSignatureValidationResults) obj.dw();
      }catch (sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
	}

    /// <summary>
    /// Read straight from obj.aj(), with no caching here.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(false)]
  [System.ComponentModel.Description("Indicates whether or not the signature is timestamped.")]
  public bool Timestamped{
		get {
      try {
        return obj.aj();
      }catch (sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
	}

    /// <summary>
    /// Returned as the string obj.z() gives, with no parsing.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
  [System.ComponentModel.Description("Contains the certified signing time.")]
  public string ValidatedSigningTime{
		get {
      try {
        return obj.z();
      }catch (sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
	}

    /// <summary>
    /// Read straight from obj.ab().
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
  [System.ComponentModel.Description("Contains the complete log of the certificate validation routine.")]
  public string ValidationLog{
		get {
      try {
        return obj.ab();
      }catch (sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
	}

    /// <summary>
    /// Starts as "" through the constructor's obj.e(""), which is the same call this setter makes.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(true)]
    [DefaultValue("")]
  [System.ComponentModel.Description("The time point at which signature validity is to be established.")]
  public string ValidationMoment{
		get {
			try {
        return obj.h();
      }catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
		set {
			try {
        obj.e(value);
			}catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
			}
		}
	}

    /// <summary>
    /// Read straight from obj.v().
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(false)]
  [System.ComponentModel.Description("Specifies whether the document contains an advanced signature (XAdES).")]
  public bool XAdESEnabled{
		get {
      try {
        return obj.v();
      }catch (sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
	}

    /// <summary>
    /// The integer from obj.x() is cast to the enum without a range check.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(SoapverifierXAdESForms.xafUnknown)]
  [System.ComponentModel.Description("Specifies which form of XAdES has been used.")]
  public SoapverifierXAdESForms XAdESForm{
		get {
      try {
        return (SoapverifierXAdESForms) obj.x();
      }catch (sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
	}

    /// <summary>
    /// Unlike XAdESForm, this one is writable. The setter passes (int)value to the integer overload
    /// of obj.c.
    /// </summary>
    [System.ComponentModel.Category("SOAPVerifier")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(SoapverifierXAdESVersions.xavUnknown)]
  [System.ComponentModel.Description("Specifies XAdES version.")]
  public SoapverifierXAdESVersions XAdESVersion{
		get {
			try {
        return (SoapverifierXAdESVersions) obj.w();
      }catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
      }
		}
		set {
			try {
        obj.c((int)value);
			}catch(sbx200n e) {
        throw new SecureBlackboxSoapverifierException(e);
			}
		}
	}

   /// <summary>
   /// Every operation method starts with the same lazy license step, then forwards to obj and
   /// converts sbx200n into the verifier-specific exception. Any other exception type passes
   /// through unwrapped.
   /// </summary>
   public void AddTimestamp(int timestampType, string timestampServer) {
    // Runs only while rtk_pass is false. rtk may still be null at this point, and if sbx200c.a
    // throws, rtk_pass stays false and the step is retried on the next call.
    if(!rtk_pass) { sbx200c.a(924, typeof(Soapverifier), rtk); rtk_pass = true; }
    try {
      obj.a(timestampType, timestampServer);
    } catch (sbx200n e) {
      throw new SecureBlackboxSoapverifierException(e);
    }
  }

  /// <summary>
  /// Runs obj.a on a pool thread through Task.Factory.StartNew. The returned task completes
  /// normally even when obj throws sbx200n; that error is reported only through
  /// AddTimestampCompleted.
  /// </summary>
  public System.Threading.Tasks.Task AddTimestampAsync(int timestampType, string timestampServer) {
    if(!rtk_pass) { sbx200c.a(924, typeof(Soapverifier), rtk); rtk_pass = true; }
    // The guard is checked on the caller's thread, so a second call made while any Async method is
    // running throws here synchronously and never creates a task. For example, calling VerifyAsync
    // during AddTimestampAsync throws.
    if (!string.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    asyncMethodName = "AddTimestampAsync";
    // The lambda captures the method's parameters, so the values passed in are the ones used even
    // though the work runs later.
    return Task.Factory.StartNew(() => {
      sbx200n ex = null;
      try {
    obj.a(timestampType, timestampServer);
        return;
      } catch(sbx200n e) {
        ex = e;
        return;
      } finally {
        // The name is cleared before the Completed event fires, so a handler can start another
        // Async call from inside it. This happens in finally and so runs even for non-sbx200n
        // exceptions, which instead fault the task.
        asyncMethodName = "";
        if(AddTimestampCompleted != null) {
          // With no sbx200n caught, the args carry no error code or description, and that is how a
          // handler tells success from failure.
          SoapverifierAsyncCompletedEventArgs e = new SoapverifierAsyncCompletedEventArgs();          if(ex != null) {
            e._ErrorCode = ex.a();
            e._Description = ex.b();
          }

          AddTimestampCompleted(this, e);
        }
      }
    });
  }
   /// <summary>
   /// Synchronous form: it runs obj.ci() on the caller's thread and rethrows sbx200n as the
   /// verifier-specific exception.
   /// </summary>
   public void AddTimestampValidationData() {
    if(!rtk_pass) { sbx200c.a(924, typeof(Soapverifier), rtk); rtk_pass = true; }
    try {
      obj.ci();
    } catch (sbx200n e) {
      throw new SecureBlackboxSoapverifierException(e);
    }
  }

  /// <summary>
  /// Follows the same single-operation guard and completion pattern as AddTimestampAsync, but runs
  /// obj.ci().
  /// </summary>
  public System.Threading.Tasks.Task AddTimestampValidationDataAsync() {
    if(!rtk_pass) { sbx200c.a(924, typeof(Soapverifier), rtk); rtk_pass = true; }
    if (!string.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    asyncMethodName = "AddTimestampValidationDataAsync";
    return Task.Factory.StartNew(() => {
      sbx200n ex = null;
      try {
    obj.ci();
        return;
      } catch(sbx200n e) {
        ex = e;
        return;
      } finally {
        asyncMethodName = "";
        if(AddTimestampValidationDataCompleted != null) {
          SoapverifierAsyncCompletedEventArgs e = new SoapverifierAsyncCompletedEventArgs();          if(ex != null) {
            e._ErrorCode = ex.a();
            e._Description = ex.b();
          }

          AddTimestampValidationDataCompleted(this, e);
        }
      }
    });
  }
   /// <summary>
   /// Synchronous form over obj.cg(), with the same license step and exception conversion as the
   /// other operation methods.
   /// </summary>
   public void AddValidationDataRefs() {
    if(!rtk_pass) { sbx200c.a(924, typeof(Soapverifier), rtk); rtk_pass = true; }
    try {
      obj.cg();
    } catch (sbx200n e) {
      throw new SecureBlackboxSoapverifierException(e);
    }
  }

  /// <summary>
  /// Async form of obj.cg(). It reports through AddValidationDataRefsCompleted and shares the one
  /// asyncMethodName guard with every other Async method.
  /// </summary>
  public System.Threading.Tasks.Task AddValidationDataRefsAsync() {
    if(!rtk_pass) { sbx200c.a(924, typeof(Soapverifier), rtk); rtk_pass = true; }
    if (!string.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    asyncMethodName = "AddValidationDataRefsAsync";
    return Task.Factory.StartNew(() => {
      sbx200n ex = null;
      try {
    obj.cg();
        return;
      } catch(sbx200n e) {
        ex = e;
        return;
      } finally {
        asyncMethodName = "";
        if(AddValidationDataRefsCompleted != null) {
          SoapverifierAsyncCompletedEventArgs e = new SoapverifierAsyncCompletedEventArgs();          if(ex != null) {
            e._ErrorCode = ex.a();
            e._Description = ex.b();
          }

          AddValidationDataRefsCompleted(this, e);
        }
      }
    });
  }
   /// <summary>
   /// Synchronous form over obj.ch().
   /// </summary>
   public void AddValidationDataValues() {
    if(!rtk_pass) { sbx200c.a(924, typeof(Soapverifier), rtk); rtk_pass = true; }
    try {
      obj.ch();
    } catch (sbx200n e) {
      throw new SecureBlackboxSoapverifierException(e);
    }
  }

  /// <summary>
  /// Async form of obj.ch(). It reports through AddValidationDataValuesCompleted.
  /// </summary>
  public System.Threading.Tasks.Task AddValidationDataValuesAsync() {
    if(!rtk_pass) { sbx200c.a(924, typeof(Soapverifier), rtk); rtk_pass = true; }
    if (!string.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    asyncMethodName = "AddValidationDataValuesAsync";
    return Task.Factory.StartNew(() => {
      sbx200n ex = null;
      try {
    obj.ch();
        return;
      } catch(sbx200n e) {
        ex = e;
        return;
      } finally {
        asyncMethodName = "";
        if(AddValidationDataValuesCompleted != null) {
          SoapverifierAsyncCompletedEventArgs e = new SoapverifierAsyncCompletedEventArgs();          if(ex != null) {
            e._ErrorCode = ex.a();
            e._Description = ex.b();
          }

          AddValidationDataValuesCompleted(this, e);
        }
      }
    });
  }
   /// <summary>
   /// Runs the license step first, then passes any setting string other than "NodeID" to obj.ce and
   /// returns its result.
   /// </summary>
   public string Config(string configurationString) {
    if(!rtk_pass) { sbx200c.a(924, typeof(Soapverifier), rtk); rtk_pass = true; }
    // An exact, case-sensitive match. This one value is answered by sbx200d.a() without reaching
    // obj, so "nodeid" goes to obj.ce instead.
    if(configurationString == "NodeID") {
      return sbx200d.a();
    }
    try {
      return obj.ce(configurationString);
    } catch (sbx200n e) {
      throw new SecureBlackboxSoapverifierException(e);
    }
  }
   /// <summary>
   /// Runs obj.d7() on the caller's thread. The outcome is read afterwards from the result
   /// properties, and any sbx200n surfaces as the verifier-specific exception.
   /// </summary>
   public void Verify() {
    if(!rtk_pass) { sbx200c.a(924, typeof(Soapverifier), rtk); rtk_pass = true; }
    try {
      obj.d7();
    } catch (sbx200n e) {
      throw new SecureBlackboxSoapverifierException(e);
    }
  }

  /// <summary>
  /// Async form of Verify. It is blocked while any other Async method is running, and it reports
  /// through VerifyCompleted, with errors only in the event args.
  /// </summary>
  public System.Threading.Tasks.Task VerifyAsync() {
    if(!rtk_pass) { sbx200c.a(924, typeof(Soapverifier), rtk); rtk_pass = true; }
    if (!string.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    asyncMethodName = "VerifyAsync";
    return Task.Factory.StartNew(() => {
      sbx200n ex = null;
      try {
    obj.d7();
        return;
      } catch(sbx200n e) {
        ex = e;
        return;
      } finally {
        asyncMethodName = "";
        if(VerifyCompleted != null) {
          SoapverifierAsyncCompletedEventArgs e = new SoapverifierAsyncCompletedEventArgs();          if(ex != null) {
            e._ErrorCode = ex.a();
            e._Description = ex.b();
          }

          VerifyCompleted(this, e);
        }
      }
    });
  }

/// <summary>
/// Handler types nested in the class. The five Completed delegates all share the same async
/// completion args type, while each other event has its own args type.
/// </summary>
public delegate void OnAddTimestampCompletedHandler(object sender, SoapverifierAsyncCompletedEventArgs e);

public delegate void OnAddTimestampValidationDataCompletedHandler(object sender, SoapverifierAsyncCompletedEventArgs e);

public delegate void OnAddValidationDataRefsCompletedHandler(object sender, SoapverifierAsyncCompletedEventArgs e);

public delegate void OnAddValidationDataValuesCompletedHandler(object sender, SoapverifierAsyncCompletedEventArgs e);

public delegate void OnChainValidatedHandler(object sender, SoapverifierChainValidatedEventArgs e);

public delegate void OnErrorHandler(object sender, SoapverifierErrorEventArgs e);

public delegate void OnNotificationHandler(object sender, SoapverifierNotificationEventArgs e);

public delegate void OnReferenceValidatedHandler(object sender, SoapverifierReferenceValidatedEventArgs e);

public delegate void OnResolveReferenceHandler(object sender, SoapverifierResolveReferenceEventArgs e);

public delegate void OnRetrieveCRLHandler(object sender, SoapverifierRetrieveCRLEventArgs e);

public delegate void OnRetrieveCertificateHandler(object sender, SoapverifierRetrieveCertificateEventArgs e);

public delegate void OnRetrieveOCSPResponseHandler(object sender, SoapverifierRetrieveOCSPResponseEventArgs e);

public delegate void OnSignatureFoundHandler(object sender, SoapverifierSignatureFoundEventArgs e);

public delegate void OnSignatureValidatedHandler(object sender, SoapverifierSignatureValidatedEventArgs e);

public delegate void OnStoreCRLHandler(object sender, SoapverifierStoreCRLEventArgs e);

public delegate void OnStoreCertificateHandler(object sender, SoapverifierStoreCertificateEventArgs e);

public delegate void OnStoreOCSPResponseHandler(object sender, SoapverifierStoreOCSPResponseEventArgs e);

public delegate void OnSupercoreInterceptHandler(object sender, SoapverifierSupercoreInterceptEventArgs e);

public delegate void OnTLSCertValidateHandler(object sender, SoapverifierTLSCertValidateEventArgs e);

public delegate void OnTimestampFoundHandler(object sender, SoapverifierTimestampFoundEventArgs e);

public delegate void OnTimestampValidatedHandler(object sender, SoapverifierTimestampValidatedEventArgs e);

public delegate void OnVerifyCompletedHandler(object sender, SoapverifierAsyncCompletedEventArgs e);
}
}
