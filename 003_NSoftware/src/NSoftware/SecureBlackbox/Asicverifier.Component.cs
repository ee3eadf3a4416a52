using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox
{
  /// <summary>
  ///   The Asicverifier component verifies AdES signatures made within an ASiC container.
  /// </summary>
  /// <remarks>
  ///   <para> The class Asicverifier implements an AdES signature verifier for ASiC containers. The component accepts ASiC containers in
  /// the form of in-memory arrays, local files, or streams. It can optionally extract files from the container as it verifies the signatures. </para>
  /// <para> Asicverifier can validate ASiC containers of any supported type and with any number of files or signatures into them. This allows
  /// users to process input that contains multiple signatures, invalid signatures, or non-signature data. The component allows to
  /// select what exactly should happen with the input container; the user can choose to only verify signatures, only extract files,
  /// or do both simultaneously. </para>
  /// </remarks>
  public class Asicverifier : IDisposable, sbx200ah, sbx200p
  {
    static private readonly object licenseManagerLock = new object();
    private sbx200ai obj;
    private static object GetHttpContextBase()
    {
      return null;
    }
    static object httpCtx = null;
    private static object GetHttpContext()
    {
      try
      {
        // A value stored in httpCtx takes priority. Otherwise the base lookup is used, and it
        // always returns null.
        return httpCtx == null ? GetHttpContextBase() : httpCtx;
      }
      catch
      {
        return null;
      }
    }

    private object syncObj;
    private string rtk;
    private bool rtk_pass = false;
    private System.ComponentModel.License lob;

    /// <summary>
    ///   Creates an instance of Asicverifier.
    /// </summary>
    public Asicverifier () : this((IContainer) null, null) {

    }

    /// <summary>
    ///   Creates an instance of Asicverifier with a runtime license.
    /// </summary>
    public Asicverifier (string rtk) : this((IContainer) null, rtk) {

    }

    /// <summary>
    ///   Creates an instance of Asicverifier with a container, i.e. Form, Frame, Panel, etc.
    /// </summary>
    public Asicverifier (IContainer container) : this(container, null) {

    }

    private String asyncMethodName = "";

    /// <summary>
    ///   Creates an instance of Asicverifier with a container, i.e. Form, Frame, Panel, etc and with a runtime license.
    /// </summary>
    public Asicverifier (IContainer container, string rtk) {
      // The instance joins the designer container before any other setup, so it is registered even
      // if a later step fails.
      if (container != null) {
        container.Add(this as IComponent);
      }

      // This runs before the inner object is created, and it runs even when no license key is
      // given.
      sbx200f.a();
      // Initial property values are pushed into the inner object here. An sbx200n thrown by any of
      // them is swallowed, so construction still succeeds, and the values set after the failing
      // call are skipped.
      try {
        syncObj = new object();
        obj = new sbx200ai(this, syncObj);
        obj.a(0);
        obj.c(false);
        obj.d((string) "");
        obj.a(false);
        obj.e((string) "");
        obj.h((string) "");
        obj.c(1);
        obj.g((string) "");
      } catch (sbx200n ex) {
      }

      // When this check passes, the rtk argument is ignored and is not stored.
      if (sbx200r.d()) {
        rtk_pass = true;
        return;
      }
      // With neither the check above nor a key passing, rtk_pass stays false. The license step is
      // then deferred to the first Config, Verify or VerifyAsync call.
      if (rtk != null) {
        this.rtk = rtk;
        sbx200c.a(912, typeof(Asicverifier), rtk);
        rtk_pass = true;
        sbx200f.a(rtk);
        return;
      }
    }

    /// <summary>
    /// lob is disposed and then nulled, so a repeated Dispose does not touch it again. obj is not
    /// nulled, so every Dispose call reaches obj.Dispose.
    /// </summary>
    private void MyDispose()
    {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    /// <summary>
    ///   Runtime license key (derived automatically from the development license).
    /// </summary>
    [DefaultValue("")]
    [Category("ASiCVerifier")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // A non-empty key, given or already derived, is returned without repeating the derivation.
      get {
        if (rtk != null && rtk.Length > 0) {
          return rtk;
        }
        // If derivation fails, the exception is dropped and the getter falls through and returns
        // the empty string.
        try {
          int rtkFlag = 0;
          rtk = sbx200c.a(912, typeof(Asicverifier), ref rtkFlag);
        } catch (Exception) {
        }
        if (!String.IsNullOrEmpty(rtk))
        {
          sbx200f.a(rtk);
        }
        // Callers never get null from this getter; an unset key is reported as "".
        if (rtk == null) return "";
        return rtk;
      }
      set {
        // "-" is the reset value. It clears the stored key and passes an empty string on, unlike
        // null or "", which are ignored below and leave the current key in place.
        if (value == "-") {
          rtk = null;
          sbx200f.a("");
          return;
        }
        if (value != null && value.Length > 0) {
          rtk = (string) value;
          sbx200f.a(rtk);
        }
      }
    }

    /// <summary>
    /// Only managed cleanup happens here. With disposing false (the finalizer path) nothing is
    /// released.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        MyDispose();
      }
    }

    /// <summary>
    /// Suppressing finalization after the explicit cleanup follows the standard IDisposable
    /// pattern.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>    Allows to work with the underlying component.  </summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;

    /// <summary>
    ///   Reports the completion of a certificate chain validation.
    /// </summary>
    /// <remarks>
    ///   The event is fired when a certificate chain validation routine has completed, informing the user about the outcome of
    /// the validation. The user can access more information about the validation by accessing the SigningCertificate and the
    /// Certificates collection. The ValidationResult and ValidationDetails parameters indicate the general validation outcome - success or
    /// failure - and the reasons behind the failure.
    /// </remarks>
    [Description("Reports the completion of a certificate chain validation.")]
    public event OnChainValidatedHandler OnChainValidated;

    /// <summary>
    ///   Information about errors during ASiC signature verification.
    /// </summary>
    /// <remarks>
    ///   The event is fired in case of exceptional conditions occur during ASiC signature verification. This might relate to
    /// network failures, missing keys, or other important issues.
    /// </remarks>
    [Description("Information about errors during ASiC signature verification.")]
    public event OnErrorHandler OnError;

    /// <summary>
    ///   Signifies the start of a file extraction process.
    /// </summary>
    /// <remarks>
    ///   The event is fired by the component when a file extraction process is started. The use can cancel the extraction process by setting the
    /// DestFile parameter to an empty string.
    /// </remarks>
    [Description("Signifies the start of a file extraction process.")]
    public event OnFileExtractionStartHandler OnFileExtractionStart;

    /// <summary>
    ///   This event notifies the application about an underlying control flow event.
    /// </summary>
    /// <remarks>
    /// <para> Examine the EventID and EventParam parameters to see the underlying event and its details. </para>
    /// </remarks>
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    /// <summary>
    ///   This event is fired when a certificate should be retrieved.
    /// </summary>
    /// <remarks>
    ///   This event is fired when validating a signature when a certificate should be retrieved, from a Lightweight Directory Access Protocol (LDAP) v.3 service or from a web server, if the URI scheme is http or https. The component then waits for the user to return the certificate into the Cert parameter.
    /// </remarks>
    [Description("This event is fired when a certificate should be retrieved.")]
    public event OnRetrieveCertificateHandler OnRetrieveCertificate;

    /// <summary>
    ///   This event is fired when a CRL should be retrieved.
    /// </summary>
    /// <remarks>
    ///   This event is fired when validating a signature when a Certificate Revocation List (CRL) should be retrieved, from a Lightweight Directory Access Protocol (LDAP) v.3 service or from a web server, if the URI scheme is http or https. The component then waits for the user to return the CRL into the CRL parameter.
    /// </remarks>
    [Description("This event is fired when a CRL should be retrieved.")]
    public event OnRetrieveCRLHandler OnRetrieveCRL;

    /// <summary>
    ///   This event is fired when a OCSP Response should be retrieved.
    /// </summary>
    /// <remarks>
    ///   This event is fired when validating a signature when a OCSP Response should be retrieved, from a Lightweight Directory Access Protocol (LDAP) v.3 service or from a web server, if the URI scheme is http or https. The component then waits for the user to return the OCSP Response into the Response parameter.
    /// </remarks>
    [Description("This event is fired when a OCSP Response should be retrieved.")]
    public event OnRetrieveOCSPResponseHandler OnRetrieveOCSPResponse;

    /// <summary>
    ///   Signifies the start of signature validation.
    /// </summary>
    /// <remarks>
    ///   The event is fired by the component when a signature validation routine has started.
    /// </remarks>
    [Description("Signifies the start of signature validation.")]
    public event OnSignatureFoundHandler OnSignatureFound;

    /// <summary>
    ///   Marks the completion of the signature validation routine.
    /// </summary>
    /// <remarks>
    ///   The event is fired by the component when a signature validation routine has completed. The ValidationResult parameter indicates the outcome of the validation.
    /// </remarks>
    [Description("Marks the completion of the signature validation routine.")]
    public event OnSignatureValidatedHandler OnSignatureValidated;

    /// <summary>
    ///   This event is fired when a certificate should be stored along with a signature.
    /// </summary>
    /// <remarks>
    ///   The event is fired when validating a signature when a certificate should be stored along with the signature. This happens when a signature is validated with revocation checks, and certificate path construction or revocation check results cannot be stored inside the signature.
    /// </remarks>
    [Description("This event is fired when a certificate should be stored along with a signature.")]
    public event OnStoreCertificateHandler OnStoreCertificate;

    /// <summary>
    ///   This event is fired when a CRL should be stored along with a signature.
    /// </summary>
    /// <remarks>
    ///   This event is fired when validating a signature when a Certificate Revocation List (CRL) should be stored along with the signature. This happens when a signature is validated with revocation checks, and revocation check result cannot be stored inside the signature.
    /// </remarks>
    [Description("This event is fired when a CRL should be stored along with a signature.")]
    public event OnStoreCRLHandler OnStoreCRL;

    /// <summary>
    ///   This event is fired when a OCSP Response should be stored along with a signature.
    /// </summary>
    /// <remarks>
    ///   This event is fired when validating a signature when an OCSP Response should be stored along with the signature. This happens when a signature is validated with revocation checks, and revocation check result cannot be stored inside the signature.
    /// </remarks>
    [Description("This event is fired when a OCSP Response should be stored along with a signature.")]
    public event OnStoreOCSPResponseHandler OnStoreOCSPResponse;

    /// <summary>
    ///   Signifies the start of a timestamp validation routine.
    /// </summary>
    /// <remarks>
    ///   The event is fired by the component when a timestamp is being validated. The user can control certificate chain
    /// validation routine by changing the value of the ValidateSignature and ValidateChain parameters. If both booleans
    /// are left as is, the component will validate the certificate chain of the signing certificate. Once the
    /// signing certificate parameters are communicated to the caller, the related OnSignatureFound event is fired.
    /// </remarks>
    [Description("Signifies the start of a timestamp validation routine.")]
    public event OnTimestampFoundHandler OnTimestampFound;

    /// <summary>
    ///   Reports the completion of the timestamp validation routine.
    /// </summary>
    /// <remarks>
    ///   The event is fired by the component once a timestamp has been validated. The user can consult the
    /// OnSignatureValidated event for the validation outcome of the timestamp's signature.
    /// </remarks>
    [Description("Reports the completion of the timestamp validation routine.")]
    public event OnTimestampValidatedHandler OnTimestampValidated;

    /// <summary>
    ///   This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
    /// </summary>
    /// <remarks>
    ///   The event is fired when the server's certificate has been received and validated by the TLS (SSL) layer. The built-in validation results are passed in ValidationResult and ValidationDetails. Use the Accept parameter to override the validation outcome (i.e., to accept the rejected certificate or vice-versa).
    /// </remarks>
    [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
    public event OnTLSCertValidateHandler OnTLSCertValidate;

    /// <summary>
    /// The Fire* methods are called back by the inner object during processing. Each one does
    /// nothing unless a handler is attached, and in that case any in/out array arguments are left
    /// exactly as passed in.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(Int32 opId, string id, object sbbObj)
    {
      if (OnSupercoreIntercept != null) {
        AsicverifierSupercoreInterceptEventArgs e = new AsicverifierSupercoreInterceptEventArgs();
        e.Charset = obj.ar();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;
        // A handler exception does not propagate to the caller. It is wrapped with error code -1
        // and a message naming the event, shown to OnError if that has a handler, and then passed
        // to obj.a. The same pattern is repeated in every Fire* method below.
        try {
          OnSupercoreIntercept(this, e);
        }
        catch (Exception ex) {
          sbx200n exc  = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          if (OnError != null) {
            AsicverifierErrorEventArgs error = new AsicverifierErrorEventArgs();
            error._ErrorCode = exc.a();
            error._Description = exc.b();
            OnError(this, error);
          }
          obj.a(exc);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireChainValidated(String subjectRDN, Int32 validationResult, Int32 validationDetails)
    {
      if (OnChainValidated != null) {
        AsicverifierChainValidatedEventArgs e = new AsicverifierChainValidatedEventArgs();
        e.Charset = obj.ar();
        e._SubjectRDN = subjectRDN;
        e._ValidationResult = validationResult;
        e._ValidationDetails = validationDetails;
        try {
          OnChainValidated(this, e);
        }
        catch (Exception ex) {
          sbx200n exc  = new sbx200n(ex, -1, "An unhandled error occurred in the ChainValidated event handler: " + ex.Message);
          if (OnError != null) {
            AsicverifierErrorEventArgs error = new AsicverifierErrorEventArgs();
            error._ErrorCode = exc.a();
            error._Description = exc.b();
            OnError(this, error);
          }
          obj.a(exc);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(Int32 errorCode, string description)
    {
      if (OnError != null) {
        AsicverifierErrorEventArgs e = new AsicverifierErrorEventArgs();
        e.Charset = obj.ar();
        e._ErrorCode = errorCode;
        e._Description = description;
        // A failing OnError handler is not reported to OnError again, which avoids recursing into
        // the same handler. It goes straight to obj.a.
        try {
          OnError(this, e);
        }
        catch (Exception ex) {
          sbx200n exc  = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.a(exc);
        }
      }
    }

    /// <summary>
    /// destFile is a one-element array used as an in/out slot. Element 0 carries the proposed
    /// destination in and the handler's choice back out. An empty string returned here cancels
    /// extraction of this file, as the event documentation states.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFileExtractionStart(String fileName, Int64 fileSize, String modDate, String[] destFile)
    {
      if (OnFileExtractionStart != null) {
        AsicverifierFileExtractionStartEventArgs e = new AsicverifierFileExtractionStartEventArgs();
        e.Charset = obj.ar();
        e._FileName = fileName;
        e._FileSize = fileSize;
        e._ModDate = modDate;
        e._DestFile = destFile[0];
        try {
          OnFileExtractionStart(this, e);
        }
        catch (Exception ex) {
          sbx200n exc  = new sbx200n(ex, -1, "An unhandled error occurred in the FileExtractionStart event handler: " + ex.Message);
          if (OnError != null) {
            AsicverifierErrorEventArgs error = new AsicverifierErrorEventArgs();
            error._ErrorCode = exc.a();
            error._Description = exc.b();
            OnError(this, error);
          }
          obj.a(exc);
        }
        // The write-back comes after the try/catch, so a value the handler set before it threw is
        // still returned to the caller.
        destFile[0] = e._DestFile;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam)
    {
      if (OnNotification != null) {
        AsicverifierNotificationEventArgs e = new AsicverifierNotificationEventArgs();
        e.Charset = obj.ar();
        e._EventID = eventID;
        e._EventParam = eventParam;
        try {
          OnNotification(this, e);
        }
        catch (Exception ex) {
          sbx200n exc  = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (OnError != null) {
            AsicverifierErrorEventArgs error = new AsicverifierErrorEventArgs();
            error._ErrorCode = exc.a();
            error._Description = exc.b();
            OnError(this, error);
          }
          obj.a(exc);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRetrieveCertificate(String URI)
    {
      if (OnRetrieveCertificate != null) {
        AsicverifierRetrieveCertificateEventArgs e = new AsicverifierRetrieveCertificateEventArgs();
        e.Charset = obj.ar();
        e._URI = URI;
        try {
          OnRetrieveCertificate(this, e);
        }
        catch (Exception ex) {
          sbx200n exc  = new sbx200n(ex, -1, "An unhandled error occurred in the RetrieveCertificate event handler: " + ex.Message);
          if (OnError != null) {
            AsicverifierErrorEventArgs error = new AsicverifierErrorEventArgs();
            error._ErrorCode = exc.a();
            error._Description = exc.b();
            OnError(this, error);
          }
          obj.a(exc);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRetrieveCRL(String URI)
    {
      if (OnRetrieveCRL != null) {
        AsicverifierRetrieveCRLEventArgs e = new AsicverifierRetrieveCRLEventArgs();
        e.Charset = obj.ar();
        e._URI = URI;
        try {
          OnRetrieveCRL(this, e);
        }
        catch (Exception ex) {
          sbx200n exc  = new sbx200n(ex, -1, "An unhandled error occurred in the RetrieveCRL event handler: " + ex.Message);
          if (OnError != null) {
            AsicverifierErrorEventArgs error = new AsicverifierErrorEventArgs();
            error._ErrorCode = exc.a();
            error._Description = exc.b();
            OnError(this, error);
          }
          obj.a(exc);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRetrieveOCSPResponse(String URI)
    {
      if (OnRetrieveOCSPResponse != null) {
        AsicverifierRetrieveOCSPResponseEventArgs e = new AsicverifierRetrieveOCSPResponseEventArgs();
        e.Charset = obj.ar();
        e._URI = URI;
        try {
          OnRetrieveOCSPResponse(this, e);
        }
        catch (Exception ex) {
          sbx200n exc  = new sbx200n(ex, -1, "An unhandled error occurred in the RetrieveOCSPResponse event handler: " + ex.Message);
          if (OnError != null) {
            AsicverifierErrorEventArgs error = new AsicverifierErrorEventArgs();
            error._ErrorCode = exc.a();
            error._Description = exc.b();
            OnError(this, error);
          }
          obj.a(exc);
        }
      }
    }

    /// <summary>
    /// validateSignature and validateChain are one-element in/out slots. The handler's changes are
    /// copied back only when a handler is attached.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignatureFound(String issuerRDN, Byte[] serialNumber, Byte[] subjectKeyID, Boolean certFound, Boolean[] validateSignature, Boolean[] validateChain)
    {
      if (OnSignatureFound != null) {
        AsicverifierSignatureFoundEventArgs e = new AsicverifierSignatureFoundEventArgs();
        e.Charset = obj.ar();
        e._IssuerRDN = issuerRDN;
        e._SerialNumber = serialNumber;
        e._SubjectKeyID = subjectKeyID;
        e._CertFound = certFound;
        e._ValidateSignature = validateSignature[0];
        e._ValidateChain = validateChain[0];
        try {
          OnSignatureFound(this, e);
        }
        catch (Exception ex) {
          sbx200n exc  = new sbx200n(ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + ex.Message);
          if (OnError != null) {
            AsicverifierErrorEventArgs error = new AsicverifierErrorEventArgs();
            error._ErrorCode = exc.a();
            error._Description = exc.b();
            OnError(this, error);
          }
          obj.a(exc);
        }
        // As with the other out slots, these values are copied back even when the handler threw
        // partway through.
        validateSignature[0] = e._ValidateSignature;
        validateChain[0] = e._ValidateChain;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignatureValidated(String issuerRDN, Byte[] serialNumber, Byte[] subjectKeyID, Int32 validationResult)
    {
      if (OnSignatureValidated != null) {
        AsicverifierSignatureValidatedEventArgs e = new AsicverifierSignatureValidatedEventArgs();
        e.Charset = obj.ar();
        e._IssuerRDN = issuerRDN;
        e._SerialNumber = serialNumber;
        e._SubjectKeyID = subjectKeyID;
        e._ValidationResult = validationResult;
        try {
          OnSignatureValidated(this, e);
        }
        catch (Exception ex) {
          sbx200n exc  = new sbx200n(ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ex.Message);
          if (OnError != null) {
            AsicverifierErrorEventArgs error = new AsicverifierErrorEventArgs();
            error._ErrorCode = exc.a();
            error._Description = exc.b();
            OnError(this, error);
          }
          obj.a(exc);
        }
      }
    }

    /// <summary>
    /// URI is a one-element in/out slot. The handler may change where the certificate is stored,
    /// and the change is copied back after the call.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStoreCertificate(Byte[] cert, String[] URI)
    {
      if (OnStoreCertificate != null) {
        AsicverifierStoreCertificateEventArgs e = new AsicverifierStoreCertificateEventArgs();
        e.Charset = obj.ar();
        e._Cert = cert;
        e._URI = URI[0];
        try {
          OnStoreCertificate(this, e);
        }
        catch (Exception ex) {
          sbx200n exc  = new sbx200n(ex, -1, "An unhandled error occurred in the StoreCertificate event handler: " + ex.Message);
          if (OnError != null) {
            AsicverifierErrorEventArgs error = new AsicverifierErrorEventArgs();
            error._ErrorCode = exc.a();
            error._Description = exc.b();
            OnError(this, error);
          }
          obj.a(exc);
        }
        URI[0] = e._URI;
      }
    }

    /// <summary>
    /// URI is a one-element in/out slot, written back after the handler runs just as in
    /// FireStoreCertificate.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStoreCRL(Byte[] CRL, String[] URI)
    {
      if (OnStoreCRL != null) {
        AsicverifierStoreCRLEventArgs e = new AsicverifierStoreCRLEventArgs();
        e.Charset = obj.ar();
        e._CRL = CRL;
        e._URI = URI[0];
        try {
          OnStoreCRL(this, e);
        }
        catch (Exception ex) {
          sbx200n exc  = new sbx200n(ex, -1, "An unhandled error occurred in the StoreCRL event handler: " + ex.Message);
          if (OnError != null) {
            AsicverifierErrorEventArgs error = new AsicverifierErrorEventArgs();
            error._ErrorCode = exc.a();
            error._Description = exc.b();
            OnError(this, error);
          }
          obj.a(exc);
        }
        URI[0] = e._URI;
      }
    }

    /// <summary>
    /// URI is a one-element in/out slot, written back after the handler runs just as in
    /// FireStoreCertificate.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStoreOCSPResponse(Byte[] OCSPResponse, String[] URI)
    {
      if (OnStoreOCSPResponse != null) {
        AsicverifierStoreOCSPResponseEventArgs e = new AsicverifierStoreOCSPResponseEventArgs();
        e.Charset = obj.ar();
        e._OCSPResponse = OCSPResponse;
        e._URI = URI[0];
        try {
          OnStoreOCSPResponse(this, e);
        }
        catch (Exception ex) {
          sbx200n exc  = new sbx200n(ex, -1, "An unhandled error occurred in the StoreOCSPResponse event handler: " + ex.Message);
          if (OnError != null) {
            AsicverifierErrorEventArgs error = new AsicverifierErrorEventArgs();
            error._ErrorCode = exc.a();
            error._Description = exc.b();
            OnError(this, error);
          }
          obj.a(exc);
        }
        URI[0] = e._URI;
      }
    }

    /// <summary>
    /// validateTimestamp and validateChain are one-element in/out slots, copied back after the
    /// handler runs even if it threw.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTimestampFound(String issuerRDN, Byte[] serialNumber, Byte[] subjectKeyID, Boolean certFound, Boolean[] validateTimestamp, Boolean[] validateChain)
    {
      if (OnTimestampFound != null) {
        AsicverifierTimestampFoundEventArgs e = new AsicverifierTimestampFoundEventArgs();
        e.Charset = obj.ar();
        e._IssuerRDN = issuerRDN;
        e._SerialNumber = serialNumber;
        e._SubjectKeyID = subjectKeyID;
        e._CertFound = certFound;
        e._ValidateTimestamp = validateTimestamp[0];
        e._ValidateChain = validateChain[0];
        try {
          OnTimestampFound(this, e);
        }
        catch (Exception ex) {
          sbx200n exc  = new sbx200n(ex, -1, "An unhandled error occurred in the TimestampFound event handler: " + ex.Message);
          if (OnError != null) {
            AsicverifierErrorEventArgs error = new AsicverifierErrorEventArgs();
            error._ErrorCode = exc.a();
            error._Description = exc.b();
            OnError(this, error);
          }
          obj.a(exc);
        }
        validateTimestamp[0] = e._ValidateTimestamp;
        validateChain[0] = e._ValidateChain;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTimestampValidated(String issuerRDN, Byte[] serialNumber, Byte[] subjectKeyID, String time, Int32 validationResult, Int32 chainValidationResult, Int32 chainValidationDetails)
    {
      if (OnTimestampValidated != null) {
        AsicverifierTimestampValidatedEventArgs e = new AsicverifierTimestampValidatedEventArgs();
        e.Charset = obj.ar();
        e._IssuerRDN = issuerRDN;
        e._SerialNumber = serialNumber;
        e._SubjectKeyID = subjectKeyID;
        e._Time = time;
        e._ValidationResult = validationResult;
        e._ChainValidationResult = chainValidationResult;
        e._ChainValidationDetails = chainValidationDetails;
        try {
          OnTimestampValidated(this, e);
        }
        catch (Exception ex) {
          sbx200n exc  = new sbx200n(ex, -1, "An unhandled error occurred in the TimestampValidated event handler: " + ex.Message);
          if (OnError != null) {
            AsicverifierErrorEventArgs error = new AsicverifierErrorEventArgs();
            error._ErrorCode = exc.a();
            error._Description = exc.b();
            OnError(this, error);
          }
          obj.a(exc);
        }
      }
    }

    /// <summary>
    /// accept is a one-element in/out slot. Element 0 carries the built-in verdict in, and the
    /// handler can overturn it in either direction.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertValidate(string serverHostname, string serverIP, Boolean[] accept)
    {
      if (OnTLSCertValidate != null) {
        AsicverifierTLSCertValidateEventArgs e = new AsicverifierTLSCertValidateEventArgs();
        e.Charset = obj.ar();
        e._ServerHostname = serverHostname;
        e._ServerIP = serverIP;
        e._Accept = accept[0];
        try {
          OnTLSCertValidate(this, e);
        }
        catch (Exception ex) {
          sbx200n exc  = new sbx200n(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
          if (OnError != null) {
            AsicverifierErrorEventArgs error = new AsicverifierErrorEventArgs();
            error._ErrorCode = exc.a();
            error._Description = exc.b();
            OnError(this, error);
          }
          obj.a(exc);
        }
        // The handler's verdict replaces the built-in one. With no handler attached, the original
        // value is kept.
        accept[0] = e._Accept;
      }
    }

    /// <summary>
    ///   Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      // The lock object lives in the inner object, so reads return whatever was last assigned
      // there and not the syncObj created in the constructor.
      get {
        return obj.ft();
      }
      set {
        obj.h(value);
      }
    }


    public delegate void OnVerifyCompletedHandler(object sender, AsicverifierAsyncCompletedEventArgs e);
    public event OnVerifyCompletedHandler VerifyCompleted;

    /// <summary>
    ///   The certificates that must be rejected as trust anchors.
    /// </summary>
    /// <remarks>
    ///   The codetitle{Blocked Certificates} collection is used for sharing CA certificates among different components and is generally
    /// optional unless you are implementing special functionality like blocked certificates management. The codetitle{Asicverifier} component
    /// assumes that every certificate in the codetitle{Blocked Certificates} list is revoked and prohibits certificate chains that end
    /// at these certificates. Use it to implement more sophisticated trust models.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("ASiCVerifier")]
    [Description("The certificates that must be rejected as trust anchors.")]
    public CertificateList BlockedCertificates {
      get {
        try {
          sbx200u retVal_ = obj.ai();
          // The settable collections (BlockedCertificates, KnownCertificates, KnownCRLs,
          // KnownOCSPs, TLSClientChain, TrustedCertificates) are wrapped with false as the second
          // argument. The read-only result collections (Certificates, CRLs, OCSPs, Signatures,
          // TLSServerChain) pass true. Keep this pairing when adding a property.
          return retVal_ == null ? null : new CertificateList(retVal_, false, 0);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          // Assigning null passes null to the inner object instead of an empty list. Otherwise the
          // list's underlying object is handed over.
          obj.c(value == null ? null : (sbx200u) value.GetUnderlyingObject());
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    ///   A collection of certificates included in the electronic signature.
    /// </summary>
    /// <remarks>
    ///   A signature typically contains a certificate of the signer embedded and optionally the whole chain of certificates leading to the signer's certificate. In some cases, adversaries can attach arbitrary certificates so that naive processing of the input may cause a security issue. To prevent this use the codetitle{SignerChainValidationResult} and codetitle{SignerChainValidationDetails} properties to check chain validity.
    /// </remarks>
    [Description("A collection of certificates included in the electronic signature.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    [Category("ASiCVerifier")]
    public CertificateList Certificates {
      get {
        try {
          // A new wrapper is created on every read, so two reads give distinct wrapper objects.
          // Null is returned when the inner object has no list.
          sbx200u retVal_ = obj.a0();
          return retVal_ == null ? null : new CertificateList(retVal_, true, 0);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    ///   A collection of certificate revocation lists embedded into the signature by the signer.
    /// </summary>
    /// <remarks>
    ///   Some electronic signatures embed additional revocation data into the signature to speed up the chain validation process. These revocation entries can found in the codetitle{CRLs} and codetitle{OCSPs} properties. Examine codetitle{CRLs} if the component validated the input using the method.
    /// </remarks>
    [Category("ASiCVerifier")]
    [Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    public CRLList CRLs {
      get {
        try {
          sbx200ac retVal_ = obj.a1();
          return retVal_ == null ? null : new CRLList(retVal_, true, 0);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    ///   Additional certificates for chain validation.
    /// </summary>
    /// <remarks>
    ///   The codetitle{Known Certificates} collection is used for storing a list of certificates the signature was made with. Unless
    /// otherwise proven to be revoked, certificates stored into this collection are assumed to be secure and are used when
    /// constructing the certificate chains.
    /// </remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("ASiCVerifier")]
    [Description("Additional certificates for chain validation.")]
    public CertificateList KnownCertificates {
      get {
        try {
          sbx200u retVal_ = obj.ah();
          return retVal_ == null ? null : new CertificateList(retVal_, false, 0);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.b(value == null ? null : (sbx200u) value.GetUnderlyingObject());
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    ///   Additional CRLs for chain validation.
    /// </summary>
    /// <remarks>
    ///   Use this collection for storing untrusted revocation entries that are unlikely embedded into the signature. These revocation entries are used for chain validation only.
    /// </remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("ASiCVerifier")]
    [Description("Additional CRLs for chain validation.")]
    public CRLList KnownCRLs {
      get {
        try {
          sbx200ac retVal_ = obj.aj();
          return retVal_ == null ? null : new CRLList(retVal_, false, 0);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.a(value == null ? null : (sbx200ac) value.GetUnderlyingObject());
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    ///   Additional OCSP responses for chain validation.
    /// </summary>
    /// <remarks>
    ///   Use this collection for storing untrusted revocation entries that are unlikely embedded into the signature. These revocation entries are used for chain validation only.
    /// </remarks>
    [Description("Additional OCSP responses for chain validation.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("ASiCVerifier")]
    public OCSPResponseList KnownOCSPs {
      get {
        try {
          sbx200ad retVal_ = obj.al();
          return retVal_ == null ? null : new OCSPResponseList(retVal_, false, 0);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.a(value == null ? null : (sbx200ad) value.GetUnderlyingObject());
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    ///   A collection of OCSP responses embedded into the signature.
    /// </summary>
    /// <remarks>
    ///   Some electronic signatures embed additional revocation data into the signature to speed up the chain validation process. These revocation entries can found in the CRLs and OCSPs properties. Examine OCSPs if the component validated the input using the method.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    [Description("A collection of OCSP responses embedded into the signature.")]
    [Category("ASiCVerifier")]
    public OCSPResponseList OCSPs {
      get {
        try {
          sbx200ad retVal_ = obj.a2();
          return retVal_ == null ? null : new OCSPResponseList(retVal_, true, 0);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    ///   Contains details of the signature that is being verified.
    /// </summary>
    /// <remarks>
    ///   Use this property to find out what signatures have been discovered in the input ASiC container.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Contains details of the signature that is being verified.")]
    [ReadOnly(true)]
    [Category("ASiCVerifier")]
    public ASiCSignature Signature {
      get {
        try {
          sbx200aj retVal_ = obj.v();
          return retVal_ == null ? null : new ASiCSignature(retVal_);
        }
        catch (sbx200n ex) {
          // Signature, SigningCertificate, SocketSettings, Timestamp, TSACertificate, TLSSettings
          // and the scalar properties rethrow as SecureBlackboxAsicverifierException. The
          // collection properties rethrow as the general SecureBlackboxException, so callers
          // catching only one of the two types miss the other.
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    /// This returns false, so the designer never writes Signature into generated code. The other
    /// ShouldSerialize methods below do the same for their properties.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSignature() { return false; }

    /// <summary>
    ///   Contains the list of signatures included in the ASiC container.
    /// </summary>
    /// <remarks>
    ///   Use this list to learn details about all signatures processed by the component during verification.
    /// </remarks>
    [Category("ASiCVerifier")]
    [Description("Contains the list of signatures included in the ASiC container.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    public ASiCSignatureList Signatures {
      get {
        try {
          sbx200ak retVal_ = obj.u();
          return retVal_ == null ? null : new ASiCSignatureList(retVal_, true, 0);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    ///   The certificate of the signature creator.
    /// </summary>
    /// <remarks>
    ///   Use this field to find out the credentials of the signer.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("The certificate of the signature creator.")]
    [ReadOnly(true)]
    [Category("ASiCVerifier")]
    public Certificate SigningCertificate {
      get {
        try {
          sbx200w retVal_ = obj.x();
          return retVal_ == null ? null : new Certificate(retVal_);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSigningCertificate() { return false; }

    /// <summary>
    ///   Manages network connection settings.
    /// </summary>
    /// <remarks>
    ///   Use this property to configure the behavior of native socket object.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("ASiCVerifier")]
    [Browsable(true)]
    [Description("Manages network connection settings.")]
    [ReadOnly(true)]
    public SocketSettings SocketSettings {
      // Each read wraps the inner settings object anew. Settings made through one wrapper are
      // therefore stored in the inner object, not in the wrapper.
      get {
        try {
          sbx200af retVal_ = obj.br();
          return retVal_ == null ? null : new SocketSettings(retVal_);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings() { return false; }

    /// <summary>
    ///   Contains the timestamp which is being validated.
    /// </summary>
    /// <remarks>
    ///   This property contains any timestamp included in the signature, so effort can be made to validate the timestamp. You can examine this property upon the codetitle{OnTimestampFound} event to validate the timestamp's validity and the signature of the timestamp but some users prefer to wait till the codetitle{OnSignatureFound} event has fired. Use the related codetitle{ValidateTimestamp} property to control what checks should the component perform on the timestamp before handing it off for validation. Upon validation, examine the codetitle{TimestampValidationResult} property to get the timestamp's validation result. Consult the codetitle{TimestampValidationLog} property for details about the validation outcome.
    /// </remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Contains the timestamp which is being validated.")]
    [ReadOnly(true)]
    [Category("ASiCVerifier")]
    public TimestampInfo Timestamp {
      get {
        try {
          sbx200al retVal_ = obj.a7();
          return retVal_ == null ? null : new TimestampInfo(retVal_);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTimestamp() { return false; }

    /// <summary>
    ///   The TLS client certificate chain.
    /// </summary>
    /// <remarks>
    ///   Returns the TLS client certificate validation chain.
    /// </remarks>
    [Category("ASiCVerifier")]
    [Description("The TLS client certificate chain.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public CertificateList TLSClientChain {
      get {
        try {
          sbx200u retVal_ = obj.bt();
          return retVal_ == null ? null : new CertificateList(retVal_, false, 0);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.d(value == null ? null : (sbx200u) value.GetUnderlyingObject());
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    ///   The TLS server's certificate chain.
    /// </summary>
    /// <remarks>
    ///   Returns the TLS server certificate validation chain.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    [Description("The TLS server's certificate chain.")]
    [Category("ASiCVerifier")]
    public CertificateList TLSServerChain {
      get {
        try {
          sbx200u retVal_ = obj.bw();
          return retVal_ == null ? null : new CertificateList(retVal_, true, 0);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    ///   Manages TLS layer settings.
    /// </summary>
    /// <remarks>
    ///   Use this property to configure the behavior of native TLS object.
    /// </remarks>
    [Category("ASiCVerifier")]
    [Browsable(true)]
    [Description("Manages TLS layer settings.")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public TLSSettings TLSSettings {
      get {
        try {
          sbx200ag retVal_ = obj.bs();
          return retVal_ == null ? null : new TLSSettings(retVal_);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings() { return false; }

    /// <summary>
    ///   A list of trusted certificates for chain validation.
    /// </summary>
    /// <remarks>
    ///   The codetitle{Trusted Certificates} collection is used to supplement and relax the certificate trust model: all the certificates in
    /// this collection (and only they) are trusted by the component regardless of their actual credentials. Use it to implement more
    /// sophisticated trust models.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("ASiCVerifier")]
    [Description("A list of trusted certificates for chain validation.")]
    [Browsable(false)]
    public CertificateList TrustedCertificates {
      get {
        try {
          sbx200u retVal_ = obj.ag();
          return retVal_ == null ? null : new CertificateList(retVal_, false, 0);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.a(value == null ? null : (sbx200u) value.GetUnderlyingObject());
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    ///   The certificate of the Time Stamping Authority.
    /// </summary>
    /// <remarks>
    ///   Examine this property when handling the codetitle{OnTimestampFound} event.
    /// </remarks>
    [Description("The certificate of the Time Stamping Authority.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Category("ASiCVerifier")]
    public Certificate TSACertificate {
      get {
        try {
          sbx200w retVal_ = obj.a3();
          return retVal_ == null ? null : new Certificate(retVal_);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTSACertificate() { return false; }

    /// <summary>
    ///   The cumulative validity of all signatures.
    /// </summary>
    /// <remarks>
    ///   Use this property to determine if all of the signatures in the input container are valid.
    /// </remarks>
    [Browsable(false)]
    [Description("The cumulative validity of all signatures.")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("ASiCVerifier")]
    [DefaultValue(false)]
    public bool AllSignaturesValid {
      get {
        try {
          return obj.y();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   The details of a certificate chain validation outcome.
    /// </summary>
    /// <remarks>
    ///   Examine this property to learn about the details of the certificate validation chain. To learn about it in more details,
    /// consult the ChainValidationLog property.
    /// </remarks>
    [Description("The details of a certificate chain validation outcome.")]
    [DefaultValue(0)]
    [Category("ASiCVerifier")]
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int ChainValidationDetails {
      get {
        try {
          return obj.ay();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.
    /// </summary>
    /// <remarks>
    /// <para> Use this property to examign the general outcome of a certificate validation chain. Further details are available in the ChainValidationDetails property. </para>
    /// </remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [DefaultValue(AsicverifierChainValidationResults.cvtValid)]
    [Description("The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.")]
    [Category("ASiCVerifier")]
    public AsicverifierChainValidationResults ChainValidationResult {
      get {
        try {
          // The raw integer is cast to the enum without a range check, so a value the enum does
          // not name is passed through unchanged.
          return (AsicverifierChainValidationResults) obj.ax();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   Returns a signature's claimed signing time.
    /// </summary>
    /// <remarks>
    ///   Returns the claimed signing time of the signature being verified,if included in the signature by the
    /// signing tool. Prefer to use the value of ValidatedSigningTime to the claimed signing time value and check the
    /// ClaimedSigningTime only for informational purposes.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Returns a signature's claimed signing time.")]
    [DefaultValue("")]
    [Category("ASiCVerifier")]
    [ReadOnly(true)]
    public string ClaimedSigningTime {
      get {
        try {
          return obj.at();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   Returns the content type attribute of the container.
    /// </summary>
    /// <remarks>
    ///   Use this property to find out the container type as the component parsed it.
    /// </remarks>
    [Category("ASiCVerifier")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Returns the content type attribute of the container.")]
    public string ContentType {
      get {
        try {
          return obj.t();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   Specifies which entries should be extracted from the container upon verification.
    /// </summary>
    /// <remarks>
    ///   Use this property to specify what files should be extracted from the input and written into the codetitle{Output Path}
    /// directory. The property allows specifying both signature files (in any form, including .p7s, .sgn, .xml), data files,
    /// and any other entries in the archive.
    /// </remarks>
    [Category("ASiCVerifier")]
    [DefaultValue(AsicverifierExtractionModes.aemNone)]
    [Description("Specifies which entries should be extracted from the container upon verification.")]
    [Browsable(true)]
    public AsicverifierExtractionModes ExtractionMode {
      get {
        try {
          return (AsicverifierExtractionModes) obj.p();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
      set {
        try {
          // The enum is sent to the inner object as its integer value, and a value outside the
          // defined members is passed along as is.
          obj.a((Int32) value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   Returns the hash algorithm that was used to generate the signature.
    /// </summary>
    /// <remarks>
    ///   Use this property to get the credentials of the hash algorithm used in a signature.
    /// </remarks>
    [Browsable(false)]
    [Category("ASiCVerifier")]
    [Description("Returns the hash algorithm that was used to generate the signature.")]
    [DefaultValue("")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string HashAlgorithm {
      get {
        try {
          return obj.s();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   Makes the component tolerant to chain validation errors.
    /// </summary>
    /// <remarks>
    /// <para> Use this property allow the component to continue processing if the signature chain validation routing has failed. If the property is not set, the component will refuse signature processing if the input signature's chain is invalid. If the property is set to true, the component will attempt to process the signature nonetheless. </para>
    /// <para> When this property is set, the component will process a signature even if it is invalid. Similarly, when this property is set, the component will validate a signature beyond the preset ValidationMoment. The upshot of the above is that the component will validate the input signature and show whether it's valid or not and why but it will not stop processing in the case of a failed signature. </para>
    /// <para> Unless this property is set, the component will refuse processing a signature with invalid chain and report the corresponding error to the user. The library includes two possible causes of signature chain validation failure: - the signature chain is indeed invalid and must not be trusted; - the signature format is corrupted and does not allow AdES signature validation. To distinguish these cases, we recommend validating the signature once without setting this property, and then examine the parsed input (instead of validating the file again) by accessing the Signature, Timestamp and related properties. If one or both of these properties are available, the signature must be valid and only chain validation has failed. </para>
    /// <para> Security note: Setting this property allows the component to operate with compromised (i.e. invalid and potentially forged) signatures. Apply caution when using this property. </para>
    /// </remarks>
    [DefaultValue(false)]
    [Browsable(true)]
    [Description("Makes the component tolerant to chain validation errors.")]
    [Category("ASiCVerifier")]
    public bool IgnoreChainValidationErrors {
      get {
        try {
          return obj.ae();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
      set {
        try {
          obj.c(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   Use this property to pass the input to component in the byte array form.
    /// </summary>
    /// <remarks>
    ///   Set this property if the input is already loaded into memory in form of a byte array. A copy of the array is stored to
    /// optimize subsequent accesses.
    /// </remarks>
    [Category("ASiCVerifier")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Use this property to pass the input to component in the byte array form.")]
    public byte[] InputBytes {
      get {
        try {
          return obj.m();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
      set {
        try {
          // The array is cloned before it is stored, so later changes to the caller's array do not
          // alter the input. Null is passed on as null, without a clone.
          obj.a(value == null ? null : (byte[]) value.Clone());
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   A path to the ASiC container to process.
    /// </summary>
    [DefaultValue("")]
    [Category("ASiCVerifier")]
    [Browsable(true)]
    [Description("A path to the ASiC container to process.")]
    public string InputFile {
      get {
        try {
          return obj.g();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
      set {
        try {
          obj.d(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   A stream containing ASiC data.
    /// </summary>
    /// <remarks>
    ///   The component allows setting streams as input and output for working with data in memory.
    /// </remarks>
    [Category("ASiCVerifier")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(null)]
    [Browsable(false)]
    [Description("A stream containing ASiC data.")]
    public System.IO.Stream InputStream {
      get {
        try {
          return obj.h();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
      set {
        try {
          obj.a(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   Specifies the signature's AdES conformance level.
    /// </summary>
    /// <remarks>
    ///   Examine this property after an input signature has processed to learn its conformance level.
    /// </remarks>
    [Category("ASiCVerifier")]
    [DefaultValue(AsicverifierLevels.aslUnknown)]
    [Description("Specifies the signature's AdES conformance level.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Browsable(false)]
    public AsicverifierLevels Level {
      get {
        try {
          return (AsicverifierLevels) obj.r();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   Switches the component to the offline mode.
    /// </summary>
    /// <remarks>
    /// <para> Set this property to true to freeze the library - disable all network connectivity. If code codetitle(true) is passed to the property, the component will not be processing input requiring any network connectivity. This has to be configured if network connectivity is not available, or if the calling application wants to avoid potentially slow network operations. Note that **any** connection is curtailed: will not contact OCSP responders, not connect to the TSA, and will also refuse to proceed with fetching remote certificates and CRLs. This setting also affects certificate and revocation status checks, including those executed by the library in the background when validating input signatures. </para>
    /// <para> Security-sensitive applications should define some acceptable revocation freshness period and process this period accordingly when in offline mode, as this setting enables the OCSP service extension (see the example below). This way, the library will report the certificate status as valid only if its validity is confirmed by some valid OCSP response that isn't older than a given period. If no such response is available, the certificate status is reported as unknown and the signature must be processed on cautionary basis. In online mode (the OfflineMode property set to codetitle(false), which is the default), this setting is not necessary and is disregarded silently if set. </para>
    /// </remarks>
    [Browsable(true)]
    [Description("Switches the component to the offline mode.")]
    [Category("ASiCVerifier")]
    [DefaultValue(false)]
    public bool OfflineMode {
      get {
        try {
          return obj.aa();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
      set {
        try {
          obj.a(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   Use this property to read the output the component object has produced.
    /// </summary>
    /// <remarks>
    ///   This property stores the output as an in-memory array, allowing accessing the data quickly. Prefer this property
    /// to the file name property Output File if the processing is done in memory by setting the Input Bytes or Input Stream
    /// before the component would process the input instead of accessing the file when it exists.
    /// </remarks>
    [Description("Use this property to read the output the component object has produced.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("ASiCVerifier")]
    [Browsable(false)]
    [ReadOnly(true)]
    public byte[] OutputBytes {
      get {
        try {
          return obj.n();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   A local path to extract the files to.
    /// </summary>
    /// <remarks>
    ///   Use this property to specify a directory in which all the files from the input ASiC container should be extracted.
    /// </remarks>
    [Browsable(true)]
    [Description("A local path to extract the files to.")]
    [Category("ASiCVerifier")]
    [DefaultValue("")]
    public string OutputPath {
      get {
        try {
          return obj.k();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
      set {
        try {
          obj.e(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   The stream where the file is to be extracted.
    /// </summary>
    /// <remarks>
    ///   Set this property if you need to have the file extracted into a .NET stream.
    /// </remarks>
    [Description("The stream where the file is to be extracted.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("ASiCVerifier")]
    [DefaultValue(null)]
    public System.IO.Stream OutputStream {
      get {
        try {
          return obj.j();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
      set {
        try {
          obj.b(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   The signature policy hash value.
    /// </summary>
    /// <remarks>
    ///   This property returns the hash value of a signature policy file. You should use the codetitle{PolicyHashAlgorithm}
    /// property to see with what algorithm the codetitle{PolicyHash} value was calculated. Once the policy hash is known,
    /// examine codetitle{PolicyURI} to find out where the corresponding policy file can be acquired from, and if the two
    /// values do not match then it is likely that the signature does not satisfy its policy.
    /// </remarks>
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Description("The signature policy hash value.")]
    [Category("ASiCVerifier")]
    public string PolicyHash {
      get {
        try {
          return obj.bc();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   The algorithm that was used to calculate the signature policy hash.
    /// </summary>
    /// <remarks>
    ///   Examine this algorithm along with the content of file at the codetitle{Policy URI} to verify that the policy has been followed.
    /// </remarks>
    [ReadOnly(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("The algorithm that was used to calculate the signature policy hash.")]
    [Category("ASiCVerifier")]
    public string PolicyHashAlgorithm {
      get {
        try {
          return obj.bd();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   The policy ID that was included into the signature.
    /// </summary>
    /// <remarks>
    ///   IDs are not being used in the current versions of the AdES standards. To specify a policy in the current versions of the AdES standards, use Policy URI.
    /// </remarks>
    [Category("ASiCVerifier")]
    [ReadOnly(true)]
    [Description("The policy ID that was included into the signature.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Browsable(false)]
    public string PolicyID {
      get {
        try {
          return obj.bb();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   The signature policy URI that was included in the signature.
    /// </summary>
    /// <remarks>
    ///   The URI can be used to verify that the signature indeed has been made within the policy boundaries. It is not recommended to perform signing or signature verification without the policy file at its URI specified in the codetitle{Policy URI} property of the signature.
    /// </remarks>
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Description("The signature policy URI that was included in the signature.")]
    [Category("ASiCVerifier")]
    public string PolicyURI {
      get {
        try {
          return obj.be();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   Specifies a pre-defined profile to apply when creating the signature.
    /// </summary>
    [Description("Specifies a pre-defined profile to apply when creating the signature.")]
    [Browsable(true)]
    [Category("ASiCVerifier")]
    [DefaultValue("")]
    public string Profile {
      get {
        try {
          return obj.b1();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
      set {
        try {
          obj.h(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   Indicates a qualified electronic signature.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("ASiCVerifier")]
    [ReadOnly(true)]
    [DefaultValue(AsicverifierQualifieds.sqsUnknown)]
    [Description("Indicates a qualified electronic signature.")]
    public AsicverifierQualifieds Qualified {
      get {
        try {
          return (AsicverifierQualifieds) obj.az();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   Specifies the kind(s) of revocation check to perform.
    /// </summary>
    /// <remarks>
    /// <para> Use the RevocationCheck property to control the types of status checks to be performed upon validating the input certificate chain. Multiple runtime behaviors can be enabled at the same time by joining the values using the or operator. </para>
    /// </remarks>
    [Description("Specifies the kind(s) of revocation check to perform.")]
    [Browsable(true)]
    [DefaultValue(AsicverifierRevocationChecks.crcAuto)]
    [Category("ASiCVerifier")]
    public AsicverifierRevocationChecks RevocationCheck {
      get {
        try {
          return (AsicverifierRevocationChecks) obj.ad();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
      set {
        try {
          // Flags may be combined with the or operator. The combined integer is sent unchanged.
          obj.c((Int32) value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   The signature validation result.
    /// </summary>
    /// <remarks>
    ///   Examine this property after the input signature has been processed to learn the parsing and validation results.
    /// </remarks>
    [DefaultValue(AsicverifierSignatureValidationResults.svtValid)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("ASiCVerifier")]
    [Description("The signature validation result.")]
    [ReadOnly(true)]
    public AsicverifierSignatureValidationResults SignatureValidationResult {
      get {
        try {
          return (AsicverifierSignatureValidationResults) obj.w();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   Indicates whether or not the signature is timestamped.
    /// </summary>
    /// <remarks>
    ///   Examine this property to find out if the signature is timestamped.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Browsable(false)]
    [Description("Indicates whether or not the signature is timestamped.")]
    [DefaultValue(false)]
    [Category("ASiCVerifier")]
    public bool Timestamped {
      get {
        try {
          return obj.a6();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   Contains the certified signing time.
    /// </summary>
    /// <remarks>
    ///   Examine this property after verifying an input signature to learn what time can be trusted as the
    /// signing time for a given signature.
    /// </remarks>
    [Category("ASiCVerifier")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Description("Contains the certified signing time.")]
    public string ValidatedSigningTime {
      get {
        try {
          return obj.au();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   Contains the complete log of the certificate validation routine.
    /// </summary>
    [Browsable(false)]
    [DefaultValue("")]
    [ReadOnly(true)]
    [Category("ASiCVerifier")]
    [Description("Contains the complete log of the certificate validation routine.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string ValidationLog {
      get {
        try {
          return obj.aw();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>
    ///   The time point at which signature validity is to be established.
    /// </summary>
    /// <remarks>
    /// <para> Set this property to a non-empty string to verify the input signature as if validation was executed at the given point in time. No setting will cause the component to validate the signature as of the current time. Use this when the input is no longer timestamped and you need to validate its chain as o fthe time when the signature was created. </para>
    /// </remarks>
    [Description("The time point at which signature validity is to be established.")]
    [Category("ASiCVerifier")]
    [DefaultValue("")]
    [Browsable(true)]
    public string ValidationMoment {
      get {
        try {
          return obj.z();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
      set {
        try {
          obj.g(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxAsicverifierException(ex);
        }
      }
    }

    /// <summary>    Sets or retrieves a configuration setting.  </summary>
    public string Config(string configurationString)
    {
      if (!rtk_pass) {
        sbx200c.a(912, typeof(Asicverifier), rtk);
        rtk_pass = true;
      }
      // "NodeID" is answered here and never reaches the inner object's configuration handling.
      if (configurationString == "NodeID") {
        return sbx200d.a();
      }
      try {
        // Other configuration strings go to the inner object. Its sbx200n failures are rethrown as
        // the component-specific exception type.
        return (string) obj.ce(configurationString);
      } catch (sbx200n ex) {
        throw new SecureBlackboxAsicverifierException(ex);
      }
    }

    /// <summary>    Verifies a signature within an ASiC container.  </summary>
    public void Verify()
    {
      // Runs the license step once per instance, on the first call that needs it, when the
      // constructor did not already mark it passed. Config, Verify and VerifyAsync share the
      // rtk_pass flag, so whichever of them runs first does the step.
      if (!rtk_pass) {
        sbx200c.a(912, typeof(Asicverifier), rtk);
        rtk_pass = true;
      }
      try {
        obj.ch();
      } catch (sbx200n ex) {
        throw new SecureBlackboxAsicverifierException(ex);
      }
    }

    /// <summary>    Verifies a signature within an ASiC container.  </summary>
    public System.Threading.Tasks.Task VerifyAsync()
    {
      if (!rtk_pass) {
        sbx200c.a(912, typeof(Asicverifier), rtk);
        rtk_pass = true;
      }
      // An empty asyncMethodName means no background call is running. A second VerifyAsync while
      // one is pending throws at once, before any task is started.
      if (!String.IsNullOrEmpty(asyncMethodName))
      {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      // This is set before the task starts, so the guard above already sees the call as running by
      // the time this method returns.
      asyncMethodName = "VerifyAsync";

      // The work runs on a thread-pool task, so the event handlers and VerifyCompleted are raised
      // on that task's thread, not on the caller's. Only sbx200n failures are caught and turned
      // into completion data. Any other exception ends the task as faulted, which the returned
      // Task reports.
      return System.Threading.Tasks.Task.Factory.StartNew(delegate {
        sbx200n verifyError = null;
        try {
          obj.ch();
        } catch (sbx200n ex) {
          verifyError = ex;
        }
        finally {
          // The busy marker is cleared before VerifyCompleted is raised, so a VerifyCompleted
          // handler can start another VerifyAsync without getting the "not yet completed" error.
          asyncMethodName = "";
          if (VerifyCompleted != null) {
            AsicverifierAsyncCompletedEventArgs args = new AsicverifierAsyncCompletedEventArgs();
            // On success the args keep their defaults, an error code of 0 and a null description.
            // A completion handler can tell success from failure only by these fields.
            if (verifyError != null) {
              args._ErrorCode = verifyError.a();
              args._Description = verifyError.b();
            }
            VerifyCompleted(this, args);
          }
        }
      });
    }

    /// <summary>
    /// Every event uses the (sender, args) delegate shape, with the component itself passed as
    /// sender by the Fire* methods.
    /// </summary>
    public delegate void OnChainValidatedHandler(object sender, AsicverifierChainValidatedEventArgs e);
    public delegate void OnErrorHandler(object sender, AsicverifierErrorEventArgs e);
    public delegate void OnFileExtractionStartHandler(object sender, AsicverifierFileExtractionStartEventArgs e);
    public delegate void OnNotificationHandler(object sender, AsicverifierNotificationEventArgs e);
    public delegate void OnRetrieveCRLHandler(object sender, AsicverifierRetrieveCRLEventArgs e);
    public delegate void OnRetrieveCertificateHandler(object sender, AsicverifierRetrieveCertificateEventArgs e);
    public delegate void OnRetrieveOCSPResponseHandler(object sender, AsicverifierRetrieveOCSPResponseEventArgs e);
    public delegate void OnSignatureFoundHandler(object sender, AsicverifierSignatureFoundEventArgs e);
    public delegate void OnSignatureValidatedHandler(object sender, AsicverifierSignatureValidatedEventArgs e);
    public delegate void OnStoreCRLHandler(object sender, AsicverifierStoreCRLEventArgs e);
    public delegate void OnStoreCertificateHandler(object sender, AsicverifierStoreCertificateEventArgs e);
    public delegate void OnStoreOCSPResponseHandler(object sender, AsicverifierStoreOCSPResponseEventArgs e);
    public delegate void OnSupercoreInterceptHandler(object sender, AsicverifierSupercoreInterceptEventArgs e);
    public delegate void OnTLSCertValidateHandler(object sender, AsicverifierTLSCertValidateEventArgs e);
    public delegate void OnTimestampFoundHandler(object sender, AsicverifierTimestampFoundEventArgs e);
    public delegate void OnTimestampValidatedHandler(object sender, AsicverifierTimestampValidatedEventArgs e);
  }

  /// <summary>  The event data passed to the OnSupercoreIntercept event handler.</summary>
  /// <remarks> This event handler is not intended for the public use and is reserved for compatibility with other SecureBlackbox editions. </remarks>
  [Browsable(false)]
  
  public class AsicverifierSupercoreInterceptEventArgs: EventArgs
  {
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Int32 _opId;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _id;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public object _obj;
    /// <summary>
    /// Charset is filled by the Fire* methods from the inner object before the handler runs. The
    /// same field appears on every event args class below.
    /// </summary>
    private string Charset_;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string Charset { get { return this.Charset_; } set { this.Charset_  = value; } }
  }



  /// <summary>  The event data passed to the OnChainValidated event handler.</summary>
  /// <remarks> <para>The event is fired when a certificate chain validation routine has completed, informing the user about the outcome of the validation. The user can access more information about the validation by accessing the SigningCertificate and the Certificates collection. The ValidationResult and ValidationDetails parameters indicate the general validation outcome - success or failure - and the reasons behind the failure. </para></remarks>
  [Browsable(false)]
  
  public class AsicverifierChainValidatedEventArgs: EventArgs
  {
    /// <summary>  The subject RDN of the certificate being validated.</summary>
    /// <remarks> Use this parameter to tell the certificate to be validated. </remarks>
    public string SubjectRDN  { get { return _SubjectRDN; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _SubjectRDN;

    /// <summary>  The general result of certificate chain validation.</summary>
    /// <remarks> Use this parameter to learn whether or not the chain was validated successfully. </remarks>
    public Int32 ValidationResult  { get { return _ValidationResult; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Int32 _ValidationResult;

    /// <summary>  Details on certificate chain validation.</summary>
    /// <remarks> Use this parameter to learn more about the certificate chain validation outcome and problems that lead to validation failure (if so). </remarks>
    public Int32 ValidationDetails  { get { return _ValidationDetails; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Int32 _ValidationDetails;
    private string Charset_;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string Charset { get { return this.Charset_; } set { this.Charset_  = value; } }
  }



  /// <summary>  The event data passed to the OnError event handler.</summary>
  /// <remarks> The event is fired in case of exceptional conditions occur during ASiC signature verification. This might relate to network failures, missing keys, or other important issues. </remarks>
  [Browsable(false)]
  
  public class AsicverifierErrorEventArgs: EventArgs
  {
    /// <summary>  The code of an error which has occurred.</summary>
    public Int32 ErrorCode  { get { return _ErrorCode; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Int32 _ErrorCode;

    /// <summary>  The description of an error which has occurred.</summary>
    public string Description  { get { return _Description; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _Description;
    private string Charset_;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string Charset { get { return this.Charset_; } set { this.Charset_  = value; } }
  }



  /// <summary>  The event data passed to the OnFileExtractionStart event handler.</summary>
  /// <remarks> <para>The event is fired by the component when a file extraction process is started. The use can cancel the extraction process by setting the DestFile parameter to an empty string. </para></remarks>
  [Browsable(false)]
  
  public class AsicverifierFileExtractionStartEventArgs: EventArgs
  {
    /// <summary>  The name of the file being extracted.</summary>
    public string FileName  { get { return _FileName; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _FileName;

    /// <summary>  The size of the file being extracted.</summary>
    public Int64 FileSize  { get { return _FileSize; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Int64 _FileSize;

    /// <summary>  The modification time of the file being extracted.</summary>
    public string ModDate  { get { return _ModDate; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _ModDate;

    /// <summary>  The path at which the file will be stored upon extraction.</summary>
    /// <remarks> Use this parameter to tell the component where the file should be stored. </remarks>
    public string DestFile  { get { return _DestFile; } set { _DestFile = value; } }
    /// <summary>
    /// This is the only field of this class the handler may change. It is read back into the
    /// caller's array after the handler returns.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _DestFile;
    private string Charset_;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string Charset { get { return this.Charset_; } set { this.Charset_  = value; } }
  }



  /// <summary>  The event data passed to the OnNotification event handler.</summary>
  /// <remarks> <para>Examine the EventID and EventParam parameters to see the underlying event and its details. </para></remarks>
  [Browsable(false)]
  
  public class AsicverifierNotificationEventArgs: EventArgs
  {
    /// <summary>  The ID of the event being logged.</summary>
    public string EventID  { get { return _EventID; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _EventID;

    /// <summary>  The free form text that accompanies the event.</summary>
    public string EventParam  { get { return _EventParam; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _EventParam;
    private string Charset_;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string Charset { get { return this.Charset_; } set { this.Charset_  = value; } }
  }



  /// <summary>  The event data passed to the OnRetrieveCertificate event handler.</summary>
  /// <remarks> <para>This event is fired when validating a signature when a certificate should be retrieved, from a Lightweight Directory Access Protocol (LDAP) v.3 service or from a web server, if the URI scheme is http or https. The component then waits for the user to return the certificate into the Cert parameter. </para></remarks>
  [Browsable(false)]
  
  public class AsicverifierRetrieveCertificateEventArgs: EventArgs
  {
    /// <summary>  The URL of the certificate to be downloaded.</summary>
    public string URI  { get { return _URI; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _URI;
    private string Charset_;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string Charset { get { return this.Charset_; } set { this.Charset_  = value; } }
  }



  /// <summary>  The event data passed to the OnRetrieveCRL event handler.</summary>
  /// <remarks> <para>This event is fired when validating a signature when a Certificate Revocation List (CRL) should be retrieved, from a Lightweight Directory Access Protocol (LDAP) v.3 service or from a web server, if the URI scheme is http or https. The component then waits for the user to return the CRL into the CRL parameter. </para></remarks>
  [Browsable(false)]
  
  public class AsicverifierRetrieveCRLEventArgs: EventArgs
  {
    /// <summary>  The URL of the CRL to be downloaded.</summary>
    public string URI  { get { return _URI; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _URI;
    private string Charset_;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string Charset { get { return this.Charset_; } set { this.Charset_  = value; } }
  }



  /// <summary>  The event data passed to the OnRetrieveOCSPResponse event handler.</summary>
  /// <remarks> <para>This event is fired when validating a signature when a OCSP Response should be retrieved, from a Lightweight Directory Access Protocol (LDAP) v.3 service or from a web server, if the URI scheme is http or https. The component then waits for the user to return the OCSP Response into the Response parameter. </para></remarks>
  [Browsable(false)]
  
  public class AsicverifierRetrieveOCSPResponseEventArgs: EventArgs
  {
    /// <summary>  The URL of the OCSP Response to be downloaded.</summary>
    public string URI  { get { return _URI; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _URI;
    private string Charset_;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string Charset { get { return this.Charset_; } set { this.Charset_  = value; } }
  }



  /// <summary>  The event data passed to the OnSignatureFound event handler.</summary>
  /// <remarks> <para>The event is fired by the component when a signature validation routine has started. </para></remarks>
  [Browsable(false)]
  
  public class AsicverifierSignatureFoundEventArgs: EventArgs
  {
    /// <summary>  Issuer RDN of certificate.</summary>
    public string IssuerRDN  { get { return _IssuerRDN; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _IssuerRDN;

    /// <summary>  Serial number of certificate.</summary>
    public Byte[] SerialNumber  { get { return _SerialNumber; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Byte[] _SerialNumber;

    /// <summary>  SubjectKeyId of certificate.</summary>
    public Byte[] SubjectKeyID  { get { return _SubjectKeyID; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Byte[] _SubjectKeyID;

    /// <summary>  Indicates whether the certificate is contained within the signature's embedded certificates collection.</summary>
    public Boolean CertFound  { get { return _CertFound; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Boolean _CertFound;

    /// <summary>  Tells the component to validate the signature.</summary>
    /// <remarks> Change this parameter to control signature validation flow. </remarks>
    public Boolean ValidateSignature  { get { return _ValidateSignature; } set { _ValidateSignature = value; } }
    /// <summary>
    /// The value comes in holding the component's default and is read back after the handler, so
    /// leaving it unchanged keeps the default behaviour.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Boolean _ValidateSignature;

    /// <summary>  Tells the component to validate the signing certificate's chain.</summary>
    /// <remarks> Change this parameter to control signature validation flow. </remarks>
    public Boolean ValidateChain  { get { return _ValidateChain; } set { _ValidateChain = value; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Boolean _ValidateChain;
    private string Charset_;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string Charset { get { return this.Charset_; } set { this.Charset_  = value; } }
  }



  /// <summary>  The event data passed to the OnSignatureValidated event handler.</summary>
  /// <remarks> <para>The event is fired by the component when a signature validation routine has completed. The ValidationResult parameter indicates the outcome of the validation. </para></remarks>
  [Browsable(false)]
  
  public class AsicverifierSignatureValidatedEventArgs: EventArgs
  {
    /// <summary>  IssuerRDN of certificate.</summary>
    public string IssuerRDN  { get { return _IssuerRDN; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _IssuerRDN;

    /// <summary>  Serial number of certificate.</summary>
    public Byte[] SerialNumber  { get { return _SerialNumber; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Byte[] _SerialNumber;

    /// <summary>  SubjectKeyId of certificate.</summary>
    public Byte[] SubjectKeyID  { get { return _SubjectKeyID; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Byte[] _SubjectKeyID;

    /// <summary>  The signature validation result (svtValid, svtInvalid, svtSignatureNotFound).</summary>
    public Int32 ValidationResult  { get { return _ValidationResult; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Int32 _ValidationResult;
    private string Charset_;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string Charset { get { return this.Charset_; } set { this.Charset_  = value; } }
  }



  /// <summary>  The event data passed to the OnStoreCertificate event handler.</summary>
  /// <remarks> The event is fired when validating a signature when a certificate should be stored along with the signature. This happens when a signature is validated with revocation checks, and certificate path construction or revocation check results cannot be stored inside the signature. </remarks>
  [Browsable(false)]
  
  public class AsicverifierStoreCertificateEventArgs: EventArgs
  {
    /// <summary>  The contents of the certificate to be stored.</summary>
    public Byte[] Cert  { get { return _Cert; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Byte[] _Cert;

    /// <summary>  The URI to store the certificate at.</summary>
    /// <remarks> Examine this parameter when storing the certificate. </remarks>
    public string URI  { get { return _URI; } set { _URI = value; } }
    /// <summary>
    /// It is writable so the handler can redirect where the data is stored, and the new value is
    /// copied back to the caller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _URI;
    private string Charset_;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string Charset { get { return this.Charset_; } set { this.Charset_  = value; } }
  }



  /// <summary>  The event data passed to the OnStoreCRL event handler.</summary>
  /// <remarks> This event is fired when validating a signature when a Certificate Revocation List (CRL) should be stored along with the signature. This happens when a signature is validated with revocation checks, and revocation check result cannot be stored inside the signature. </remarks>
  [Browsable(false)]
  
  public class AsicverifierStoreCRLEventArgs: EventArgs
  {
    /// <summary>  The contents of the CRL to be stored.</summary>
    public Byte[] CRL  { get { return _CRL; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Byte[] _CRL;

    /// <summary>  The URI to store the CRL at.</summary>
    /// <remarks> Examine this parameter when storing the CRL. </remarks>
    public string URI  { get { return _URI; } set { _URI = value; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _URI;
    private string Charset_;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string Charset { get { return this.Charset_; } set { this.Charset_  = value; } }
  }



  /// <summary>  The event data passed to the OnStoreOCSPResponse event handler.</summary>
  /// <remarks> This event is fired when validating a signature when an OCSP Response should be stored along with the signature. This happens when a signature is validated with revocation checks, and revocation check result cannot be stored inside the signature. </remarks>
  [Browsable(false)]
  
  public class AsicverifierStoreOCSPResponseEventArgs: EventArgs
  {
    /// <summary>  The contents of the OCSP Response to be stored.</summary>
    public Byte[] OCSPResponse  { get { return _OCSPResponse; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Byte[] _OCSPResponse;

    /// <summary>  The URI to store the OCSP Response at.</summary>
    /// <remarks> Examine this parameter when storing the OCSP Response. </remarks>
    public string URI  { get { return _URI; } set { _URI = value; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _URI;
    private string Charset_;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string Charset { get { return this.Charset_; } set { this.Charset_  = value; } }
  }



  /// <summary>  The event data passed to the OnTimestampFound event handler.</summary>
  /// <remarks> <para>The event is fired by the component when a timestamp is being validated. The user can control certificate chain validation routine by changing the value of the ValidateSignature and ValidateChain parameters. If both booleans are left as is, the component will validate the certificate chain of the signing certificate. Once the signing certificate parameters are communicated to the caller, the related OnSignatureFound event is fired. </para></remarks>
  [Browsable(false)]
  
  public class AsicverifierTimestampFoundEventArgs: EventArgs
  {
    /// <summary>  Issuer RDN of certificate.</summary>
    public string IssuerRDN  { get { return _IssuerRDN; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _IssuerRDN;

    /// <summary>  Serial number of certificate.</summary>
    public Byte[] SerialNumber  { get { return _SerialNumber; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Byte[] _SerialNumber;

    /// <summary>  SubjectKeyId of certificate.</summary>
    public Byte[] SubjectKeyID  { get { return _SubjectKeyID; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Byte[] _SubjectKeyID;

    /// <summary>  Indicates whether the certificate is contained within the signature's embedded certificates collection.</summary>
    public Boolean CertFound  { get { return _CertFound; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Boolean _CertFound;

    /// <summary>  Tells the component to validate the signature.</summary>
    /// <remarks> Change this parameter to control signature validation flow. </remarks>
    public Boolean ValidateTimestamp  { get { return _ValidateTimestamp; } set { _ValidateTimestamp = value; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Boolean _ValidateTimestamp;

    /// <summary>  Tells the component to validate the signing certificate's chain.</summary>
    /// <remarks> Change this parameter to control signature validation flow. </remarks>
    public Boolean ValidateChain  { get { return _ValidateChain; } set { _ValidateChain = value; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Boolean _ValidateChain;
    private string Charset_;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string Charset { get { return this.Charset_; } set { this.Charset_  = value; } }
  }



  /// <summary>  The event data passed to the OnTimestampValidated event handler.</summary>
  /// <remarks> The event is fired by the component once a timestamp has been validated. The user can consult the OnSignatureValidated event for the validation outcome of the timestamp's signature. </remarks>
  [Browsable(false)]
  
  public class AsicverifierTimestampValidatedEventArgs: EventArgs
  {
    /// <summary>  The issuer DN of the validated timestamp's certificate.</summary>
    public string IssuerRDN  { get { return _IssuerRDN; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _IssuerRDN;

    /// <summary>  The serial number of the validated timestamp's signing certificate.</summary>
    public Byte[] SerialNumber  { get { return _SerialNumber; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Byte[] _SerialNumber;

    /// <summary>  The subject key ID of the validated timestamp's signing certificate.</summary>
    /// <remarks> The value of this parameter can be used to locate the signing certificate in the timestamp. </remarks>
    public Byte[] SubjectKeyID  { get { return _SubjectKeyID; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Byte[] _SubjectKeyID;

    /// <summary>  The signature creation time.</summary>
    public string Time  { get { return _Time; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _Time;

    /// <summary>  The general result of timestamp validation.</summary>
    /// <remarks> Examine this parameter to find out if the timestamp's signature is valid. Use ChainValidationResult to find out the outcome of the timestamp's certificate chain validation routine, see the cbtxsApplicationDetailsAreOnlyAvailableInSecureBlackbox_TimestampServerValidationDetails documentation for a description of possible outcomes. </remarks>
    public Int32 ValidationResult  { get { return _ValidationResult; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Int32 _ValidationResult;

    /// <summary>  The general validation outcome of the TSS certificate.</summary>
    /// <remarks> Use this parameter to understand whether or not the timestamp's certificate chain is valid. Examine ChainValidationDetails for further information about the validation outcome. </remarks>
    public Int32 ChainValidationResult  { get { return _ChainValidationResult; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Int32 _ChainValidationResult;

    /// <summary>  Details on the chain validation outcome.</summary>
    /// <remarks> <para>Check this parameter to find out all details about the chain validation routine. The parameter's value is a combination of the following flags:</para> <para><table> <tr> <th> <b>Flag</b> </th> <th> <b>Explanation</b> </th> </tr> <tr> <td data-th="Flag"viewProperty="Value">0x00000001</td> <td data-th="Explanation">Trusted self-signed certificate</td> </tr> <tr> <td data-th="Flag"viewProperty="Value">0x00000002</td> <td data-th="Explanation">Certificate found in Trusted list</td> </tr> <tr> <td data-th="Flag"viewProperty="Value">0x00040000</td> <td data-th="Explanation">Certificate issued by a trusted CA</td> </tr> <tr> <td data-th="Flag"viewProperty="Value">0x00000004</td> <td data-th="Explanation">CA identified by AuthorityKeyID and SerialNumber</td> </tr> <tr> <td data-th="Flag"viewProperty="Value">0x00000008</td> <td data-th="Explanation">CA identified by AuthorityKeyID and SubjectDN</td> </tr> <tr> <td data-th="Flag"viewProperty="Value">0x00000010</td> <td data-th="Explanation">CA identified by AuthorityKeyID</td> </tr> <tr> <td data-th="Flag"viewProperty="Value">0x00080000</td> <td data-th="Explanation">Certificate issued by a known issuer in the chain</td> </tr> <tr> <td data-th="Flag"viewProperty="Value">0x00000020</td> <td data-th="Explanation">Issuer certificate identified by AuthorityKeyID and SerialNumber</td> </tr> <tr> <td data-th="Flag"viewProperty="Value">0x00000040</td> <td data-th="Explanation">Issuer certificate identified by AuthorityKeyID and SubjectDN</td> </tr> <tr> <td data-th="Flag"viewProperty="Value">0x00000080</td> <td data-th="Explanation">Issuer certificate identified by AuthorityKeyID</td> </tr> <tr> <td data-th="Flag"viewProperty="Value">0x00000100</td> <td data-th="Explanation">Issuer certificate identified by IssuerDN</td> </tr> <tr> <td data-th="Flag"viewProperty="Value">0x00000200</td> <td data-th="Explanation">Issuer certificate identified by IssuerDN and SerialNumber</td> </tr> <tr> <td data-th="Flag"viewProperty="Value">0x00001000</td> <td data-th="Explanation">Chain constructed fully, root reached</td> </tr> <tr> <td data-th="Flag"viewProperty="Value">0x00002000</td> <td data-th="Explanation">Chain constructed fully, root not reached</td> </tr> <tr> <td data-th="Flag"viewProperty="Value">0x00010000</td> <td data-th="Explanation">Revocation check performed</td> </tr> <tr> <td data-th="Flag"viewProperty="Value">0x00004000</td> <td data-th="Explanation">Certificate valid</td> </tr> <tr> <td data-th="Flag"viewProperty="Value">0x00008000</td> <td data-th="Explanation">Certificate not valid</td> </tr> <tr> <td data-th="Flag"viewProperty="Value">0x00020000</td> <td data-th="Explanation">Expired certificate but otherwise valid</td> </tr> </table></para></remarks>
    public Int32 ChainValidationDetails  { get { return _ChainValidationDetails; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Int32 _ChainValidationDetails;
    private string Charset_;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string Charset { get { return this.Charset_; } set { this.Charset_  = value; } }
  }



  /// <summary>  The event data passed to the OnTLSCertValidate event handler.</summary>
  /// <remarks> The event is fired when the server's certificate has been received and validated by the TLS (SSL) layer. The built-in validation results are passed in ValidationResult and ValidationDetails. Use the Accept parameter to override the validation outcome (i.e., to accept the rejected certificate or vice-versa). </remarks>
  [Browsable(false)]
  
  public class AsicverifierTLSCertValidateEventArgs: EventArgs
  {
    /// <summary>  The hostname of the server being connected to. </summary>
    public string ServerHostname  { get { return _ServerHostname; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _ServerHostname;

    /// <summary>  The IP address of the server being connected to.</summary>
    public string ServerIP  { get { return _ServerIP; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _ServerIP;

    /// <summary>  Accepts the certificate despite the potential validation errors.</summary>
    /// <remarks> <para>The parameter accepts the value of true (accept the server's certificate) or false (refuse the server's certificate).</para><para>If the parameter accepts a valid server certificate, the TLS (SSL) handshake will continue as normal.</para><para>If the parameter rejects an acceptable (valid) server certificate, an error will be returned back to the TLS layer that will trigger a protocol failure.</para></remarks>
    public Boolean Accept  { get { return _Accept; } set { _Accept = value; } }
    /// <summary>
    /// It starts with the TLS layer's own verdict, and whatever value it holds after the handler is
    /// the verdict used.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Boolean _Accept;
    private string Charset_;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string Charset { get { return this.Charset_; } set { this.Charset_  = value; } }
  }

  /// <summary>
  /// Completion data for VerifyAsync. A status code of 0 with a null description means the
  /// background verification raised no sbx200n.
  /// </summary>
  public class AsicverifierAsyncCompletedEventArgs : EventArgs
  {
    /// <summary>
    /// These are methods, not properties, unlike the other event args classes.
    /// </summary>
    public Int32 StatusCode() { return this._ErrorCode; }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Int32 _ErrorCode;
    public string Description() { return this._Description; }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string _Description;
  }
}
