using System; using System.Collections;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace nsoftware.SecureBlackbox {
  public class Messageverifier : IDisposable, sbx200dc, sbx200p { 
    private sbx200dd obj;
    private object syncObj;
    private static readonly object licenseManagerLock = new object();
    private string rtk;
    private bool rtk_pass;
    private License lob;
  
    private static object GetHttpContextBase() { return null; }
    private static object GetHttpContext() {
    	try {
      return httpCtx ?? GetHttpContextBase();
    	} catch {
    	return null;
    	}
    }

    private static object httpCtx = null;

    public Messageverifier() : this(null, null) { }
    public Messageverifier(string rtk) : this(null, rtk) { }

    public Messageverifier(IContainer container) : this(container, null) { }
    private string asyncMethodName = "";
    public Messageverifier(IContainer container, string rtk) {    
      if(container != null) {
        container.Add(this as IComponent);
      }

      global::nsoftware.SecureBlackbox.sbx200f.a();
      try {
        syncObj = new object();
        obj = new sbx200dd(this, syncObj);
        obj.d("");
        obj.a("");
        obj.b("");
        obj.c("");
      } catch (sbx200n) {
        //Currently Ignored
      }

      if (sbx200r.d()) {
        rtk_pass = true;
        return;
      } else if (rtk != null) {
        this.rtk = rtk;
        global::nsoftware.SecureBlackbox.sbx200c.a(278, typeof(Messageverifier), rtk);
        rtk_pass = true;
        sbx200f.a(rtk);
        return;
      }
    }

    private void MyDispose() {
      if(lob != null) {
        lob.Dispose();
        lob = null;
      }
        
      if(obj != null) {
        obj.Dispose();
      }
    }

    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    [Browsable(false)]
    [Category("MessageVerifier")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      get { 
          if (rtk != null && rtk.Length > 0)
          {
              return rtk;
          }

          try {
              int flags = 0;
              rtk = sbx200c.a(278, typeof(Messageverifier), ref flags);
          } catch(Exception){}

          if(!String.IsNullOrEmpty(rtk)) {
              global::nsoftware.SecureBlackbox.sbx200f.a(rtk);
          }

          if (rtk != null)
          {
              return rtk;
          }

          return ""; 
      }
      set { 
          if(value == "-") {
            rtk = null;
            sbx200f.a("");
          } else if(value != null && value.Length > 0) {
            rtk = value;
            sbx200f.a(rtk);
          }
      }
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
        MyDispose();
    }

    public void Dispose() {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
    public delegate void OnSupercoreInterceptHandler(object sender, MessageverifierSupercoreInterceptEventArgs e);

    [Description("Information about errors during PKCS#7 message verification.")]
    public event OnErrorHandler OnError;
    public delegate void OnErrorHandler(object sender, MessageverifierErrorEventArgs e);

    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;
    public delegate void OnNotificationHandler(object sender, MessageverifierNotificationEventArgs e);

    [Description("Signifies the start of signature validation.")]
    public event OnSignatureFoundHandler OnSignatureFound;
    public delegate void OnSignatureFoundHandler(object sender, MessageverifierSignatureFoundEventArgs e);

    [Description("Marks the completion of the signature validation routine.")]
    public event OnSignatureValidatedHandler OnSignatureValidated;
    public delegate void OnSignatureValidatedHandler(object sender, MessageverifierSignatureValidatedEventArgs e);

    [Description("Signifies the start of a timestamp validation routine.")]
    public event OnTimestampFoundHandler OnTimestampFound;
    public delegate void OnTimestampFoundHandler(object sender, MessageverifierTimestampFoundEventArgs e);

    [Description("Reports the completion of the timestamp validation routine.")]
    public event OnTimestampValidatedHandler OnTimestampValidated;
    public delegate void OnTimestampValidatedHandler(object sender, MessageverifierTimestampValidatedEventArgs e);



    public event OnGetSignatureTypeCompletedHandler GetSignatureTypeCompleted;
    public delegate void OnGetSignatureTypeCompletedHandler(object sender, MessageverifierAsyncCompletedEventArgs e);

    public event OnVerifyCompletedHandler VerifyCompleted;
    public delegate void OnVerifyCompletedHandler(object sender, MessageverifierAsyncCompletedEventArgs e);

    public event OnVerifyDetachedCompletedHandler VerifyDetachedCompleted;
    public delegate void OnVerifyDetachedCompletedHandler(object sender, MessageverifierAsyncCompletedEventArgs e);


    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot { get { return obj.ft(); } set { ((sbx200t)obj).h(value); } }
  
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
        if (OnSupercoreIntercept != null) {
            MessageverifierSupercoreInterceptEventArgs e = new MessageverifierSupercoreInterceptEventArgs();
            
            e.Charset = obj.ar();
            e._opId = opId; 
            e._id = id; 
            e._obj = sbbObj; 

            try {
                OnSupercoreIntercept(this, e);
            } catch (Exception ex) {
                sbx200n err = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
  
                if (OnError != null) {
                    MessageverifierErrorEventArgs errorArgs = new MessageverifierErrorEventArgs();
                    errorArgs._ErrorCode = err.a();
                    errorArgs._Description = err.b();
                    OnError(this, errorArgs);
                }
  
                ((sbx200t)obj).a(err);
            }
      }
    }
  
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
        if (OnError != null) {
            MessageverifierErrorEventArgs e = new MessageverifierErrorEventArgs();
            
            e.Charset = obj.ar();
            e._ErrorCode = errorCode; 
            e._Description = description; 

            try {
                OnError(this, e);
            } catch (Exception ex) {
                sbx200n err = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                
                ((sbx200t)obj).a(err);
            }
      }
    }
  
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
        if (OnNotification != null) {
            MessageverifierNotificationEventArgs e = new MessageverifierNotificationEventArgs();
            
            e.Charset = obj.ar();
            e._EventID = eventID; 
            e._EventParam = eventParam; 

            try {
                OnNotification(this, e);
            } catch (Exception ex) {
                sbx200n err = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
  
                if (OnError != null) {
                    MessageverifierErrorEventArgs errorArgs = new MessageverifierErrorEventArgs();
                    errorArgs._ErrorCode = err.a();
                    errorArgs._Description = err.b();
                    OnError(this, errorArgs);
                }
  
                ((sbx200t)obj).a(err);
            }
      }
    }
  
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
        if (OnSignatureFound != null) {
            MessageverifierSignatureFoundEventArgs e = new MessageverifierSignatureFoundEventArgs();
            
            e.Charset = obj.ar();
            e._IssuerRDN = issuerRDN; 
            e._SerialNumber = serialNumber; 
            e._SubjectKeyID = subjectKeyID; 
            e._CertFound = certFound; 
            e._ValidateSignature = validateSignature[0]; 
            e._ValidateChain = validateChain[0]; 

            try {
                OnSignatureFound(this, e);
            } catch (Exception ex) {
                sbx200n err = new sbx200n(ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + ex.Message);
  
                if (OnError != null) {
                    MessageverifierErrorEventArgs errorArgs = new MessageverifierErrorEventArgs();
                    errorArgs._ErrorCode = err.a();
                    errorArgs._Description = err.b();
                    OnError(this, errorArgs);
                }
  
                ((sbx200t)obj).a(err);
            }
              validateSignature[0] = e._ValidateSignature; 
              validateChain[0] = e._ValidateChain; 
      }
    }
  
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignatureValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult) {
        if (OnSignatureValidated != null) {
            MessageverifierSignatureValidatedEventArgs e = new MessageverifierSignatureValidatedEventArgs();
            
            e.Charset = obj.ar();
            e._IssuerRDN = issuerRDN; 
            e._SerialNumber = serialNumber; 
            e._SubjectKeyID = subjectKeyID; 
            e._ValidationResult = validationResult; 

            try {
                OnSignatureValidated(this, e);
            } catch (Exception ex) {
                sbx200n err = new sbx200n(ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ex.Message);
  
                if (OnError != null) {
                    MessageverifierErrorEventArgs errorArgs = new MessageverifierErrorEventArgs();
                    errorArgs._ErrorCode = err.a();
                    errorArgs._Description = err.b();
                    OnError(this, errorArgs);
                }
  
                ((sbx200t)obj).a(err);
            }
      }
    }
  
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTimestampFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain) {
        if (OnTimestampFound != null) {
            MessageverifierTimestampFoundEventArgs e = new MessageverifierTimestampFoundEventArgs();
            
            e.Charset = obj.ar();
            e._IssuerRDN = issuerRDN; 
            e._SerialNumber = serialNumber; 
            e._SubjectKeyID = subjectKeyID; 
            e._CertFound = certFound; 
            e._ValidateTimestamp = validateTimestamp[0]; 
            e._ValidateChain = validateChain[0]; 

            try {
                OnTimestampFound(this, e);
            } catch (Exception ex) {
                sbx200n err = new sbx200n(ex, -1, "An unhandled error occurred in the TimestampFound event handler: " + ex.Message);
  
                if (OnError != null) {
                    MessageverifierErrorEventArgs errorArgs = new MessageverifierErrorEventArgs();
                    errorArgs._ErrorCode = err.a();
                    errorArgs._Description = err.b();
                    OnError(this, errorArgs);
                }
  
                ((sbx200t)obj).a(err);
            }
              validateTimestamp[0] = e._ValidateTimestamp; 
              validateChain[0] = e._ValidateChain; 
      }
    }
  
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTimestampValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails) {
        if (OnTimestampValidated != null) {
            MessageverifierTimestampValidatedEventArgs e = new MessageverifierTimestampValidatedEventArgs();
            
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
            } catch (Exception ex) {
                sbx200n err = new sbx200n(ex, -1, "An unhandled error occurred in the TimestampValidated event handler: " + ex.Message);
  
                if (OnError != null) {
                    MessageverifierErrorEventArgs errorArgs = new MessageverifierErrorEventArgs();
                    errorArgs._ErrorCode = err.a();
                    errorArgs._Description = err.b();
                    OnError(this, errorArgs);
                }
  
                ((sbx200t)obj).a(err);
            }
      }
    }
  
    [Description("A collection of certificates included in the electronic signature.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("MessageVerifier")]
    public CertificateList Certificates { 
      get { 
        try {
          sbx200u objResult = obj.p();
          return objResult == null ? null : new CertificateList(objResult, true, 0); 
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [Category("MessageVerifier")]
    [Browsable(false)]
    [Description("Additional certificates for chain validation.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList KnownCertificates { 
      get { 
        try {
          sbx200u objResult = obj.ag();
          return objResult == null ? null : new CertificateList(objResult, false, 0); 
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set { 
        try {
          obj.a(value == null ? null : (sbx200u)value.GetUnderlyingObject());
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [Description("Custom signature attributes that are covered by the electronic signature.")]
    [Browsable(false)]
    [Category("MessageVerifier")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public SignatureAttributeList SignedAttributes { 
      get { 
        try {
          sbx200az objResult = obj.r();
          return objResult == null ? null : new SignatureAttributeList(objResult, true, 0); 
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("MessageVerifier")]
    [ReadOnly(true)]
    [Description("The certificate that was used to create the signature.")]
    [Browsable(false)]
    public Certificate SigningCertificate { 
      get { 
        try {
          sbx200w objResult = obj.ah();
          return objResult == null ? null : new Certificate(objResult); 
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSigningCertificate() { return false; }

    [Category("MessageVerifier")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Contains the timestamp which is being validated.")]
    [Browsable(false)]
    [ReadOnly(true)]
    public TimestampInfo Timestamp { 
      get { 
        try {
          sbx200al objResult = obj.al();
          return objResult == null ? null : new TimestampInfo(objResult); 
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTimestamp() { return false; }

    [Category("MessageVerifier")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("The certificate of the Time Stamping Authority.")]
    public Certificate TSACertificate { 
      get { 
        try {
          sbx200w objResult = obj.ai();
          return objResult == null ? null : new Certificate(objResult); 
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTSACertificate() { return false; }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("MessageVerifier")]
    [Description("Custom unsigned attributes included in the electronic signature.")]
    public SignatureAttributeList UnsignedAttributes { 
      get { 
        try {
          sbx200az objResult = obj.s();
          return objResult == null ? null : new SignatureAttributeList(objResult, true, 0); 
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [Browsable(false)]
    [Category("MessageVerifier")]
    [Description("Returns a signature's claimed signing time.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [ReadOnly(true)]
    public string ClaimedSigningTime { 
      get {
        try {
          return obj.v();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
    }

    [Browsable(false)]
    [Category("MessageVerifier")]
    [DefaultValue("")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("A content type property of the signed message.")]
    public string ContentType { 
      get {
        try {
          return obj.u();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
    }

    [Description("Use this property to pass the original signed data to component in the byte array form.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("MessageVerifier")]
    public byte[] DataBytes { 
      get {
        try {
          return obj.af();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
      set {
        try {
          obj.b(value == null ? null : (byte[])value.Clone());
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
    }

    [Browsable(true)]
    [DefaultValue("")]
    [Description("The name of the file containing the original signed data.")]
    [Category("MessageVerifier")]
    public string DataFile { 
      get {
        try {
          return obj.z();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
      set {
        try {
          obj.d(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
    }

    [Category("MessageVerifier")]
    [DefaultValue(null)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("A stream containing the originally signed data.")]
    public System.IO.Stream DataStream { 
      get {
        try {
          return obj.ac();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
      set {
        try {
          obj.d(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
    }

    [Browsable(true)]
    [Description("Hash algorithm which was used to calculate the signature.")]
    [Category("MessageVerifier")]
    [DefaultValue("")]
    public string HashAlgorithm { 
      get {
        try {
          return obj.t();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
      set {
        try {
          obj.a(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
    }

    [Category("MessageVerifier")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Use this property to pass the input to component in the byte array form.")]
    [Browsable(false)]
    public byte[] InputBytes { 
      get {
        try {
          return obj.ad();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
      set {
        try {
          obj.a(value == null ? null : (byte[])value.Clone());
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
    }

    [Category("MessageVerifier")]
    [Description("Path to the file containing the signed message.")]
    [Browsable(true)]
    [DefaultValue("")]
    public string InputFile { 
      get {
        try {
          return obj.x();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
      set {
        try {
          obj.b(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
    }

    [Browsable(false)]
    [Category("MessageVerifier")]
    [DefaultValue(null)]
    [Description("The stream containing the signed message.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public System.IO.Stream InputStream { 
      get {
        try {
          return obj.aa();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
      set {
        try {
          obj.b(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("MessageVerifier")]
    [ReadOnly(true)]
    [Description("Use this property to read the output the component object has produced.")]
    public byte[] OutputBytes { 
      get {
        try {
          return obj.ae();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
    }

    [Browsable(true)]
    [Description("Path to the file to save the extracted data to.")]
    [DefaultValue("")]
    [Category("MessageVerifier")]
    public string OutputFile { 
      get {
        try {
          return obj.y();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
      set {
        try {
          obj.c(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The stream to save the extracted data to.")]
    [Category("MessageVerifier")]
    [Browsable(false)]
    [DefaultValue(null)]
    public System.IO.Stream OutputStream { 
      get {
        try {
          return obj.ab();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
      set {
        try {
          obj.c(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
    }

    [Browsable(false)]
    [DefaultValue(MessageverifierSignatureValidationResults.svtValid)]
    [Category("MessageVerifier")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Description("The signature validation result.")]
    public MessageverifierSignatureValidationResults SignatureValidationResult { 
      get {
        try {
          return (MessageverifierSignatureValidationResults) obj.o();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
    }

    [Description("Indicates whether or not the signature is timestamped.")]
    [Browsable(false)]
    [DefaultValue(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("MessageVerifier")]
    public bool Timestamped { 
      get {
        try {
          return obj.aj();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
    }

    [Browsable(false)]
    [Description("Contains the certified signing time.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("MessageVerifier")]
    [DefaultValue("")]
    [ReadOnly(true)]
    public string ValidatedSigningTime { 
      get {
        try {
          return obj.w();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
    }

    /*
     * Config settings
     *
     */
    public string Config(string configurationString) {
      if (!rtk_pass) {
        sbx200c.a(278, typeof(Messageverifier), this.rtk);
        this.rtk_pass = true;
      }

      if (configurationString == "NodeID") {
        return sbx200d.a();
      } else {
        try {
          return obj.ce(configurationString);
        } catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      }
      
    }

    /*
     * Methods
     *
     */
    public int GetSignatureType() {
      if (!rtk_pass) {
        sbx200c.a(278, typeof(Messageverifier), this.rtk);
        this.rtk_pass = true;
      }

      try {
      return obj.au();
      }
      catch (sbx200n ex) {
        throw new SecureBlackboxMessageverifierException(ex);
      }
    }

    public Task<int> GetSignatureTypeAsync() {
      if (!rtk_pass) {
        sbx200c.a(278, typeof(Messageverifier), this.rtk);
        this.rtk_pass = true;
      }

      if (!string.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            asyncMethodName = "GetSignatureTypeAsync";
      return Task.Factory.StartNew(() => {
        sbx200n err = null;
        int result = 0;
        try {
            result = obj.au();
            return result;
        }
        catch (sbx200n ex) {
          err = ex;
          return result;
        }
        finally {
          asyncMethodName = "";
          
      if (GetSignatureTypeCompleted != null) {
        MessageverifierAsyncCompletedEventArgs e = new MessageverifierAsyncCompletedEventArgs();
        
        if (err != null) {
          e._ErrorCode = err.a();
          e._Description = err.b();
        }

        GetSignatureTypeCompleted(this, e);
      }
          
        }
      });
    }

    public void Verify() {
      if (!rtk_pass) {
        sbx200c.a(278, typeof(Messageverifier), this.rtk);
        this.rtk_pass = true;
      }

      
        try {
        obj.@as();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      
      
    }

    public Task VerifyAsync() {
      if (!rtk_pass) {
        sbx200c.a(278, typeof(Messageverifier), this.rtk);
        this.rtk_pass = true;
      }

      if (!string.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            asyncMethodName = "VerifyAsync";
      return Task.Factory.StartNew(() => {
        sbx200n err = null;
        try {
           obj.@as();
           return;
        }
        catch (sbx200n ex) {
          err = ex;
          return;
        }
        finally {
          asyncMethodName = "";
          
      if (VerifyCompleted != null) {
        MessageverifierAsyncCompletedEventArgs e = new MessageverifierAsyncCompletedEventArgs();
        
        if (err != null) {
          e._ErrorCode = err.a();
          e._Description = err.b();
        }

        VerifyCompleted(this, e);
      }
          
        }
      });
    }

    public void VerifyDetached() {
      if (!rtk_pass) {
        sbx200c.a(278, typeof(Messageverifier), this.rtk);
        this.rtk_pass = true;
      }

      
        try {
        obj.at();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxMessageverifierException(ex);
        }
      
      
    }

    public Task VerifyDetachedAsync() {
      if (!rtk_pass) {
        sbx200c.a(278, typeof(Messageverifier), this.rtk);
        this.rtk_pass = true;
      }

      if (!string.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            asyncMethodName = "VerifyDetachedAsync";
      return Task.Factory.StartNew(() => {
        sbx200n err = null;
        try {
           obj.at();
           return;
        }
        catch (sbx200n ex) {
          err = ex;
          return;
        }
        finally {
          asyncMethodName = "";
          
      if (VerifyDetachedCompleted != null) {
        MessageverifierAsyncCompletedEventArgs e = new MessageverifierAsyncCompletedEventArgs();
        
        if (err != null) {
          e._ErrorCode = err.a();
          e._Description = err.b();
        }

        VerifyDetachedCompleted(this, e);
      }
          
        }
      });
    }


  }

}
