using System;
using System.IO;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Collections;

namespace nsoftware.SecureBlackbox {
  // Main component class.
  ///<summary>
  ///  <p>The ArchiveReader component is intended for extraction of ZIP, GZip, and TAR archives.</p>
  /// </summary>
  public class Archivereader : IDisposable, sbx200o, sbx200p {
  public delegate void OnAfterExtractFileHandler(object sender, ArchivereaderAfterExtractFileEventArgs e);										
  public delegate void OnBeforeExtractFileHandler(object sender, ArchivereaderBeforeExtractFileEventArgs e);										
  public delegate void OnDecryptionPasswordNeededHandler(object sender, ArchivereaderDecryptionPasswordNeededEventArgs e);										
  public delegate void OnErrorHandler(object sender, ArchivereaderErrorEventArgs e);										
  public delegate void OnExtractAllCompletedHandler(object sender, ArchivereaderAsyncCompletedEventArgs e);											
  public delegate void OnExtractCompletedHandler(object sender, ArchivereaderAsyncCompletedEventArgs e);											
  public delegate void OnNotificationHandler(object sender, ArchivereaderNotificationEventArgs e);										
  public delegate void OnProgressHandler(object sender, ArchivereaderProgressEventArgs e);										
  public delegate void OnRecipientFoundHandler(object sender, ArchivereaderRecipientFoundEventArgs e);										
  public delegate void OnSignatureFoundHandler(object sender, ArchivereaderSignatureFoundEventArgs e);										
  public delegate void OnSupercoreInterceptHandler(object sender, ArchivereaderSupercoreInterceptEventArgs e);										
	
  private sbx200q obj;
  private object syncObj;

  private string rtk;
  private bool rtk_pass;
	
  private static readonly object licenseManagerLock = new object();
  private License lob;
		
  private static object httpCtx = null;
		
  private static object GetHttpContextBase() {
    return null;
  }
		
  private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    }
    catch { return null; }
  }
	
  ///<summary>Creates a new Archivereader object.</summary>
  public Archivereader() 
      : this(null, null) { }
  ///<summary>Creates a new Archivereader object.</summary>
  public Archivereader(string rtk) 
      : this(null, rtk) { }
  ///<summary>Creates a new Archivereader object.</summary>
  public Archivereader(System.ComponentModel.IContainer container)
      : this(container, null) { }

  string asyncMethodName = "";
  ///<summary>Creates a new Archivereader object.</summary>
  public Archivereader(System.ComponentModel.IContainer container, string rtk) {
    // Registering with a container lets the container dispose this component along with its other
    // parts.
    if (container != null)
      container.Add(this as IComponent);
    sbx200f.a();
    try {
      syncObj = new object();
      obj = new sbx200q(this, syncObj);
      obj.a("");
    } catch (sbx200n e) {
    }
    // When sbx200r.d() is true, or a key was given, rtk_pass is set now. Later public calls then
    // skip the sbx200c.a call.
    if (sbx200r.d()) {
      rtk_pass = true;
    } else if (rtk != null) {
      this.rtk = rtk;
      sbx200c.a(822, typeof(Archivereader), rtk);
      rtk_pass = true;
      sbx200f.a(rtk);
    }
  }
	
  void MyDispose() {
    if (lob != null)	{
      lob.Dispose(); lob = null;
    }
    if (obj != null) obj.Dispose();
  }
	
  ///<summary>Runtime license key (derived automatically from the development license).</summary>
  [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), 
   Category("ArchiveReader"), DefaultValue(""),
   System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
  public string RuntimeLicense {
    get {
      // A key already held is returned without another lookup.
      if (rtk != null && rtk.Length > 0)
        return rtk;
			
      try {
        int flags = 0;
        // Exceptions from the lookup are swallowed, and rtk keeps whatever it had. The getter then
        // reports an empty key rather than failing.
        rtk = sbx200c.a(822, typeof(Archivereader), ref flags);
      } catch (Exception e) { }
			
      // Only a non-empty result is passed to sbx200f.a.
      if (!string.IsNullOrEmpty(rtk))
        sbx200f.a(rtk);
      // Never returns null; no key gives "".
      return rtk == null ? "" : rtk;
    }
    set {
      // The value "-" clears the stored key and passes an empty string on to sbx200f.a.
      if (value == "-") {
        rtk = null;
        sbx200f.a("");
        return;
      }
      // Null or empty is ignored, so the current key stays in place.
      if (value != null && value.Length > 0) {
        rtk = value;
        sbx200f.a(rtk);
      }
    }
  }

  /// <summary>Releases the resources used by the component.</summary>
  protected virtual void Dispose(bool disposing) {
    if (disposing) MyDispose();
  }		
		
  /// <summary>Releases the resources used by the component.</summary>
  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
		
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSigningCertificate() { return false; }
	
  /// <summary>Allows to work with underlying SBB component.</summary>
  [System.ComponentModel.Description("Allows to work with underlying SBB component.")]
  public event OnSupercoreInterceptHandler OnSupercoreIntercept;

  /// <summary>Marks the completion of extraction of an archived file.</summary>
  [System.ComponentModel.Description("Marks the completion of extraction of an archived file.")]
  public event OnAfterExtractFileHandler OnAfterExtractFile;

  /// <summary>Marks the start of extraction of an archived file.</summary>
  [System.ComponentModel.Description("Marks the start of extraction of an archived file.")]
  public event OnBeforeExtractFileHandler OnBeforeExtractFile;

  /// <summary>Requests a decryption password, when needed.</summary>
  [System.ComponentModel.Description("Requests a decryption password, when needed.")]
  public event OnDecryptionPasswordNeededHandler OnDecryptionPasswordNeeded;

  /// <summary>Reports information about errors during archive processing.</summary>
  [System.ComponentModel.Description("Reports information about errors during archive processing.")]
  public event OnErrorHandler OnError;

  /// <summary>This event notifies the application about an underlying control flow event.</summary>
  [System.ComponentModel.Description("This event notifies the application about an underlying control flow event.")]
  public event OnNotificationHandler OnNotification;

  /// <summary>Reports the progress of data extraction.</summary>
  [System.ComponentModel.Description("Reports the progress of data extraction.")]
  public event OnProgressHandler OnProgress;

  /// <summary>Informs the application that an archive is encrypted with a digital certificate.</summary>
  [System.ComponentModel.Description("Informs the application that an archive is encrypted with a digital certificate.")]
  public event OnRecipientFoundHandler OnRecipientFound;

  /// <summary>Signifies the start of signature validation.</summary>
  [System.ComponentModel.Description("Signifies the start of signature validation.")]
  public event OnSignatureFoundHandler OnSignatureFound;

  /// <summary>Notifies the caller of success or failure when use of ExtractAsync completes.</summary>
  public event OnExtractCompletedHandler ExtractCompleted;

  /// <summary>Notifies the caller of success or failure when use of ExtractAllAsync completes.</summary>
  public event OnExtractAllCompletedHandler ExtractAllCompleted;


  ///<summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
  [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), 
   System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public object SyncRoot {
    // Both accessors go straight to obj, so the lock object is whatever obj holds, not the syncObj
    // passed at construction once it has been replaced.
    get { return obj.ft();}
    set { obj.h(value);}
  }
			
  /// <summary>Allows to work with underlying SBB component.</summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
    // Each Fire method does nothing without subscribers. A handler exception is turned into an
    // sbx200n with code -1, shown to OnError if present, then handed to obj instead of propagating
    // here.
    if (OnSupercoreIntercept != null) {
      ArchivereaderSupercoreInterceptEventArgs e = new ArchivereaderSupercoreInterceptEventArgs();
      e.Charset = obj.ar();
      e._opId = opId;
      e._id = id;
      e._obj = sbbObj;
      try {
        OnSupercoreIntercept(this, e);
      } catch (Exception ex) {
        sbx200n s = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
        if (OnError != null) {
          ArchivereaderErrorEventArgs errev = new ArchivereaderErrorEventArgs();
          errev._ErrorCode = s.a();
          errev._Description = s.b();
          OnError(this, errev);
        }
        ((sbx200t)obj).a(s);
      }			
    }
  }
 
  /// <summary>Marks the completion of extraction of an archived file.</summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireAfterExtractFile(string path, long fileSize, int dataSource) {
    if (OnAfterExtractFile != null) {
      ArchivereaderAfterExtractFileEventArgs e = new ArchivereaderAfterExtractFileEventArgs();
      e.Charset = obj.ar();
      e._Path = path;
      e._FileSize = fileSize;
      e._DataSource = dataSource;
      try {
        OnAfterExtractFile(this, e);
      } catch (Exception ex) {
        sbx200n s = new sbx200n(ex, -1, "An unhandled error occurred in the AfterExtractFile event handler: " + ex.Message);
        if (OnError != null) {
          ArchivereaderErrorEventArgs errev = new ArchivereaderErrorEventArgs();
          errev._ErrorCode = s.a();
          errev._Description = s.b();
          OnError(this, errev);
        }
        ((sbx200t)obj).a(s);
      }			
    }
  }
 
  /// <summary>Marks the start of extraction of an archived file.</summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireBeforeExtractFile(string path, long fileSize, int[] dataSource, string[] extractionPath, bool[] skip) {
    if (OnBeforeExtractFile != null) {
      ArchivereaderBeforeExtractFileEventArgs e = new ArchivereaderBeforeExtractFileEventArgs();
      e.Charset = obj.ar();
      e._Path = path;
      e._FileSize = fileSize;
      // Each array must hold at least one element. Element 0 carries the value in and out, so an
      // empty array throws IndexOutOfRangeException here.
      e._DataSource = dataSource[0];
      e._ExtractionPath = extractionPath[0];
      e._Skip = skip[0];
      try {
        OnBeforeExtractFile(this, e);
      } catch (Exception ex) {
        sbx200n s = new sbx200n(ex, -1, "An unhandled error occurred in the BeforeExtractFile event handler: " + ex.Message);
        if (OnError != null) {
          ArchivereaderErrorEventArgs errev = new ArchivereaderErrorEventArgs();
          errev._ErrorCode = s.a();
          errev._Description = s.b();
          OnError(this, errev);
        }
        ((sbx200t)obj).a(s);
      }			
      // Handler edits are copied back even when the handler threw. The single-element arrays act
      // as out parameters that the caller reads after this returns.
      dataSource[0] = e._DataSource;
      extractionPath[0] = e._ExtractionPath;
      skip[0] = e._Skip;
    }
  }
 
  /// <summary>Requests a decryption password, when needed.</summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireDecryptionPasswordNeeded(string passwordTarget, bool[] cancel) {
    if (OnDecryptionPasswordNeeded != null) {
      ArchivereaderDecryptionPasswordNeededEventArgs e = new ArchivereaderDecryptionPasswordNeededEventArgs();
      e.Charset = obj.ar();
      e._PasswordTarget = passwordTarget;
      e._Cancel = cancel[0];
      try {
        OnDecryptionPasswordNeeded(this, e);
      } catch (Exception ex) {
        sbx200n s = new sbx200n(ex, -1, "An unhandled error occurred in the DecryptionPasswordNeeded event handler: " + ex.Message);
        if (OnError != null) {
          ArchivereaderErrorEventArgs errev = new ArchivereaderErrorEventArgs();
          errev._ErrorCode = s.a();
          errev._Description = s.b();
          OnError(this, errev);
        }
        ((sbx200t)obj).a(s);
      }			
      // Copied back after the try, so a cancel set before the handler failed still reaches the
      // caller.
      cancel[0] = e._Cancel;
    }
  }
 
  /// <summary>Reports information about errors during archive processing.</summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      ArchivereaderErrorEventArgs e = new ArchivereaderErrorEventArgs();
      e.Charset = obj.ar();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        OnError(this, e);
      } catch (Exception ex) {
        // A failing Error handler is not reported through OnError again, since that would call the
        // same handler that just failed. The exception is only passed on to obj.
        sbx200n s = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        ((sbx200t)obj).a(s);
      }			
    }
  }
 
  /// <summary>This event notifies the application about an underlying control flow event.</summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireNotification(string eventID, string eventParam) {
    if (OnNotification != null) {
      ArchivereaderNotificationEventArgs e = new ArchivereaderNotificationEventArgs();
      e.Charset = obj.ar();
      e._EventID = eventID;
      e._EventParam = eventParam;
      try {
        OnNotification(this, e);
      } catch (Exception ex) {
        sbx200n s = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
        if (OnError != null) {
          ArchivereaderErrorEventArgs errev = new ArchivereaderErrorEventArgs();
          errev._ErrorCode = s.a();
          errev._Description = s.b();
          OnError(this, errev);
        }
        ((sbx200t)obj).a(s);
      }			
    }
  }
 
  /// <summary>Reports the progress of data extraction.</summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireProgress(long processed, long total, long overallProcessed, long overallTotal, bool[] cancel) {
    if (OnProgress != null) {
      ArchivereaderProgressEventArgs e = new ArchivereaderProgressEventArgs();
      e.Charset = obj.ar();
      e._Processed = processed;
      e._Total = total;
      e._OverallProcessed = overallProcessed;
      e._OverallTotal = overallTotal;
      e._Cancel = cancel[0];
      try {
        OnProgress(this, e);
      } catch (Exception ex) {
        sbx200n s = new sbx200n(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
        if (OnError != null) {
          ArchivereaderErrorEventArgs errev = new ArchivereaderErrorEventArgs();
          errev._ErrorCode = s.a();
          errev._Description = s.b();
          OnError(this, errev);
        }
        ((sbx200t)obj).a(s);
      }			
      // Element 0 of cancel is both the starting value and the answer. A handler that throws still
      // returns whatever Cancel it set before throwing.
      cancel[0] = e._Cancel;
    }
  }
 
  /// <summary>Informs the application that an archive is encrypted with a digital certificate.</summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireRecipientFound(byte[] recipientHash, bool certFound) {
    if (OnRecipientFound != null) {
      ArchivereaderRecipientFoundEventArgs e = new ArchivereaderRecipientFoundEventArgs();
      e.Charset = obj.ar();
      e._RecipientHash = recipientHash;
      e._CertFound = certFound;
      try {
        OnRecipientFound(this, e);
      } catch (Exception ex) {
        sbx200n s = new sbx200n(ex, -1, "An unhandled error occurred in the RecipientFound event handler: " + ex.Message);
        if (OnError != null) {
          ArchivereaderErrorEventArgs errev = new ArchivereaderErrorEventArgs();
          errev._ErrorCode = s.a();
          errev._Description = s.b();
          OnError(this, errev);
        }
        ((sbx200t)obj).a(s);
      }			
    }
  }
 
  /// <summary>Signifies the start of signature validation.</summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
    if (OnSignatureFound != null) {
      ArchivereaderSignatureFoundEventArgs e = new ArchivereaderSignatureFoundEventArgs();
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
        sbx200n s = new sbx200n(ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + ex.Message);
        if (OnError != null) {
          ArchivereaderErrorEventArgs errev = new ArchivereaderErrorEventArgs();
          errev._ErrorCode = s.a();
          errev._Description = s.b();
          OnError(this, errev);
        }
        ((sbx200t)obj).a(s);
      }			
      // Both flags return to the caller through element 0, including when the handler threw
      // partway through.
      validateSignature[0] = e._ValidateSignature;
      validateChain[0] = e._ValidateChain;
    }
  }
  ///<summary>A collection of decryption certificates.</summary>
  [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), 
   Category("ArchiveReader"), 
   System.ComponentModel.Description("A collection of decryption certificates.")]
  public CertificateList DecryptionCertificates { 
    get{
      try {
        sbx200u retObj = obj.n();
        // Returned with readOnly false, so Add, Remove and the setters on this wrapper act on the
        // list object returned by obj.n().
        return retObj == null ? null : new CertificateList(retObj, false, 0);
      } catch (sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        // Null clears the collection. A list created by Clone has no underlying object and passes
        // null here as well.
        obj.a(value == null ? null : (sbx200u)value.GetUnderlyingObject());
      } catch (sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  ///<summary>Lists all files contained in the archive.</summary>
  [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
   Category("ArchiveReader"), System.ComponentModel.Description("Lists all files contained in the archive.")]
  public ArchivedFileList Files { 
    get {
      try {
        sbx200v retObj = obj.h();
        // Null from obj.h() comes back as null, not as an empty list.
        return retObj == null ? null : new ArchivedFileList(retObj, false, 0);
      } catch (sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  ///<summary>A collection of certificates to be used for signature validation.</summary>
  [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), 
   Category("ArchiveReader"), 
   System.ComponentModel.Description("A collection of certificates to be used for signature validation.")]
  public CertificateList KnownCertificates { 
    get{
      try {
        sbx200u retObj = obj.o();
        return retObj == null ? null : new CertificateList(retObj, false, 0);
      } catch (sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        // Same rule as DecryptionCertificates: the wrapper's underlying object is handed over, or
        // null.
        obj.b(value == null ? null : (sbx200u)value.GetUnderlyingObject());
      } catch (sbx200n e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  ///<summary>The certificate of the signature creator.</summary>
  [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), 
   Category("ArchiveReader"), System.ComponentModel.Description("The certificate of the signature creator.")]
  public Certificate SigningCertificate {
    get { 
      try {
        sbx200w retval = obj.p();
        // Null means no signing certificate is available; otherwise a new Certificate wraps the
        // value on each read.
        return retval == null ? null : new Certificate(retval);
      } catch(sbx200n e) {
        throw new SecureBlackboxArchivereaderException(e);
      }
    }
  }
		
  ///<summary>The type of the archive file.</summary>
  [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), 
   Category("ArchiveReader"), DefaultValue(ArchivereaderArchiveTypes.aftUnknown),
   System.ComponentModel.Description("The type of the archive file.")]
  public ArchivereaderArchiveTypes ArchiveType { 
    get{
      try {
        return (ArchivereaderArchiveTypes)obj.f();
      } catch(sbx200n e) {
        throw new SecureBlackboxArchivereaderException(e);
      }
    }
  }	
  
  ///<summary>The decryption password.</summary>
  [Browsable(true), 
   Category("ArchiveReader"), DefaultValue(""),
   System.ComponentModel.Description("The decryption password.")]
  public string DecryptionPassword { 
    get{
      try {
        return obj.m();
      } catch(sbx200n e) {
        throw new SecureBlackboxArchivereaderException(e);
      }
    }
    set{ 
      try {
        obj.a(value);
      } catch(sbx200n e) {
        throw new SecureBlackboxArchivereaderException(e);
      }
    }
  }
  
  ///<summary>The contents of the last extracted file.</summary>
  [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), 
   Category("ArchiveReader"), 
   System.ComponentModel.Description("The contents of the last extracted file.")]
  public byte[] FileData { 
    get{ 
      try {
        // Holds the data of the last extracted file, not of any file chosen by path.
        return obj.k();
      } catch(sbx200n e) {
        throw new SecureBlackboxArchivereaderException(e);
      }
    }
    set{ 
      try {
        // A copy is stored, so changing the caller's array afterwards does not change the data
        // held by the component. Null is passed as null.
        obj.a(value == null ? null : (byte[])value.Clone());
      } catch(sbx200n e) {
        throw new SecureBlackboxArchivereaderException(e);
      }
    }
  }

  ///<summary>The stream to extract the compressed file contents to.</summary>
  [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue((object)null), 
   Category("ArchiveReader"), 
   System.ComponentModel.Description("The stream to extract the compressed file contents to.")]
  public Stream FileStream { 
    get{ 
      try {
        return obj.j();
      } catch(sbx200n e) {
        throw new SecureBlackboxArchivereaderException(e);
      }
    }
    set{ 
      try {
        obj.a(value);
      } catch(sbx200n e) {
        throw new SecureBlackboxArchivereaderException(e);
      }
    }
  }
  
  ///<summary>Returns the hash algorithm that was used to generate the signature.</summary>
  [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(""), ReadOnly(true), 
   Category("ArchiveReader"), 
   System.ComponentModel.Description("Returns the hash algorithm that was used to generate the signature.")]
  public string HashAlgorithm { 
    get{
      try {
        return obj.r();
      } catch(sbx200n e) {
        throw new SecureBlackboxArchivereaderException(e);
      }
    }
  }
  
  ///<summary>Indicates if the component is in the open state.</summary>
  [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), 
   Category("ArchiveReader"), DefaultValue(false),
   System.ComponentModel.Description("Indicates if the component is in the open state.")]
  public bool Opened { 
    get{
      try {
        return obj.g();
      } catch(sbx200n e) {
        throw new SecureBlackboxArchivereaderException(e);
      }
    }
  }

  ///<summary>The signature validation result.</summary>
  [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), 
   Category("ArchiveReader"), DefaultValue(ArchivereaderSignatureValidationResults.svtValid),
   System.ComponentModel.Description("The signature validation result.")]
  public ArchivereaderSignatureValidationResults SignatureValidationResult { 
    get{
      try {
        return (ArchivereaderSignatureValidationResults)obj.s();
      } catch(sbx200n e) {
        throw new SecureBlackboxArchivereaderException(e);
      }
    }
  }

  /// <summary>Closes the current archive file being accessed.</summary>
  public void Close() {
    // The sbx200c.a call with rtk runs at most once per instance. After the first public call sets
    // rtk_pass, every method skips it.
    if (!rtk_pass) {
      sbx200c.a(822, typeof(Archivereader), rtk);
      rtk_pass = true;
    }
    try {
      obj.x();
    } catch (sbx200n e) {
      throw new SecureBlackboxArchivereaderException(e);
    }
  }
	
  /// <summary>Provides access to the settings and configuration information.</summary>
  public string Config(string configurationString) {
    if (!rtk_pass) {
      sbx200c.a(822, typeof(Archivereader), rtk);
      rtk_pass = true;
    }
    // "NodeID" is answered by sbx200d.a() directly and never reaches obj.
    if (configurationString == "NodeID") {
      return sbx200d.a();
    }
    try {
      // Every other configuration string goes to obj, and its sbx200n errors are rethrown as the
      // component exception type.
      return obj.ce(configurationString);
    } catch (sbx200n e) {
      throw new SecureBlackboxArchivereaderException(e);
    }
  }
	
  /// <summary>Extracts a specific file from the archive.</summary>
  public void Extract(string path, string localPath, bool preserveFullPath) {
    if (!rtk_pass) {
      sbx200c.a(822, typeof(Archivereader), rtk);
      rtk_pass = true;
    }
    try {
      obj.a(path, localPath, preserveFullPath);
    } catch (sbx200n e) {
      throw new SecureBlackboxArchivereaderException(e);
    }
  }
	
  /// <summary>Extracts a specific file from the archive.</summary>
  public Task ExtractAsync(string path, string localPath, bool preserveFullPath) {
    if (!rtk_pass) {
      sbx200c.a(822, typeof(Archivereader), rtk);
      rtk_pass = true;
    }
    // Only one background extraction may run at a time. ExtractAsync and ExtractAllAsync share
    // asyncMethodName, so either one blocks the other until it finishes.
    if (!string.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    asyncMethodName = "ExtractAsync";
    return Task.Factory.StartNew(() => {
      sbx200n ex = null;
      try {
        obj.a(path, localPath, preserveFullPath);
        return;
      } catch (sbx200n e1) {
        ex = e1;
        return;
      } finally {
        // Cleared before the completion event is raised, so a completion handler can start the
        // next async call without getting InvalidOperationException.
        asyncMethodName = "";
        // Raised from finally, so it fires on every exit from the task body, not only on success
        // or sbx200n.
        if (ExtractCompleted != null) {
          ArchivereaderAsyncCompletedEventArgs args = new ArchivereaderAsyncCompletedEventArgs();
          // Error fields are filled only on failure. On success the args keep their defaults.
          if (ex != null) {
            args._ErrorCode = ex.a();
            args._Description = ex.b();
          }
          ExtractCompleted(this, args);
        }
      }
    });
  }
	
  /// <summary>Extracts all the files from the archive.</summary>
  public void ExtractAll(string outputPath) {
    if (!rtk_pass) {
      sbx200c.a(822, typeof(Archivereader), rtk);
      rtk_pass = true;
    }
    try {
      obj.d(outputPath);
    } catch (sbx200n e) {
      throw new SecureBlackboxArchivereaderException(e);
    }
  }
	
  /// <summary>Extracts all the files from the archive.</summary>
  public Task ExtractAllAsync(string outputPath) {
    if (!rtk_pass) {
      sbx200c.a(822, typeof(Archivereader), rtk);
      rtk_pass = true;
    }
    // Same single-call rule as ExtractAsync; the name of the running method goes into the message.
    if (!string.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    asyncMethodName = "ExtractAllAsync";
    return Task.Factory.StartNew(() => {
      sbx200n ex = null;
      try {
        obj.d(outputPath);
        return;
      } catch (sbx200n e1) {
        ex = e1;
        return;
      } finally {
        // Reset before ExtractAllCompleted runs so the handler may chain another async call.
        asyncMethodName = "";
        if (ExtractAllCompleted != null) {
          ArchivereaderAsyncCompletedEventArgs args = new ArchivereaderAsyncCompletedEventArgs();
          if (ex != null) {
            args._ErrorCode = ex.a();
            args._Description = ex.b();
          }
          ExtractAllCompleted(this, args);
        }
      }
    });
  }
	
  /// <summary>Opens an archive file for extraction.</summary>
  public void Open(int archiveType, string archivePath) {
    if (!rtk_pass) {
      sbx200c.a(822, typeof(Archivereader), rtk);
      rtk_pass = true;
    }
    try {
      obj.a(archiveType, archivePath);
    } catch (sbx200n e) {
      throw new SecureBlackboxArchivereaderException(e);
    }
  }
	
  /// <summary>Opens an archive for extraction from a memory buffer.</summary>
  public void OpenBytes(int archiveType, byte[] archiveBytes) {
    if (!rtk_pass) {
      sbx200c.a(822, typeof(Archivereader), rtk);
      rtk_pass = true;
    }
    try {
      obj.a(archiveType, archiveBytes);
    } catch (sbx200n e) {
      throw new SecureBlackboxArchivereaderException(e);
    }
  }
	
  /// <summary>Opens an archive for extraction from a Stream object.</summary>
  public void OpenStream(int archiveType, Stream archiveStream) {
    if (!rtk_pass) {
      sbx200c.a(822, typeof(Archivereader), rtk);
      rtk_pass = true;
    }
    try {
      obj.a(archiveType, archiveStream);
    } catch (sbx200n e) {
      throw new SecureBlackboxArchivereaderException(e);
    }
  }
	}
// Main component class ends here.

}
