/*
 * Exposes XML signing as a component that wraps an sbx200ha object, which is built with this
 * instance and a private lock object. Properties forward to sbx200ha getters and setters, turn
 * sbx200n into the library's public exception types, and build a fresh wrapper on each read of a
 * list or certificate. Each public operation first runs a one-time sbx200c.a step, unless the
 * constructor already marked it done, and then delegates to sbx200ha. The public Fire methods
 * raise the events and send handler exceptions to Error and then to obj.a. SignAsync and
 * SignExternalAsync share one name field, so only one of them can be pending at a time.
 */
using System;

using System.ComponentModel;
using System.ComponentModel.Design;

using System.IO;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox {
  public class Xmlsigner : IDisposable, sbx200g8, sbx200p
  {
    private static object GetHttpContextBase() {
      return null;
    }

    private static readonly 
      object licenseManagerLock = new Object();
    private static object httpCtx = null;
    private static object GetHttpContext() {
      try {
        return httpCtx != null ? httpCtx : GetHttpContextBase();
      }
      catch {
        return null;
      }
    }
    /// <summary>
    /// Every property and operation below works through this object. It stays null if its own
    /// construction throws sbx200n, because the constructor swallows that exception, and MyDispose
    /// checks for null.
    /// </summary>
    private sbx200ha obj;
    /// <summary>
    /// Private lock object handed to sbx200ha when it is created; the SyncRoot accessors go through
    /// sbx200ha and never touch this field.
    /// </summary>
    private Object syncObj;
    private String rtk;
    /// <summary>
    /// Records whether the sbx200c.a step has run for this instance. While it is false, the next
    /// public operation runs that step with the current rtk and then sets the flag, so the
    /// operations run it only once between them.
    /// </summary>
    private bool rtk_pass = false;
    private System.ComponentModel.License lob;
    public Xmlsigner() : this(null, null) {}
    public Xmlsigner(String rtk) : this(null, rtk) {}
    public Xmlsigner(System.ComponentModel.IContainer container) : this(container, null) {}
    /// <summary>
    /// Name of the asynchronous method whose task is still running, or empty when none is.
    /// SignAsync and SignExternalAsync both check and set it, and each task clears it in its
    /// finally block.
    /// </summary>
    private System.String asyncMethodName = "";
    /// <summary>
    /// All the other constructors chain here, passing null for the missing container or rtk.
    /// </summary>
    public Xmlsigner(System.ComponentModel.IContainer container, String rtk) {
      if (container != null)
        container.Add(this as IComponent);
      sbx200f.a();
      // Sets the initial values through the same sbx200ha members that the CanonicalizationMethod,
      // Encoding, HashAlgorithm, InputFile, OutputFile, SignatureType and XMLElement setters call,
      // so reading those properties right after construction returns these values. An sbx200n
      // thrown here is swallowed and the constructor carries on.
      try {
        syncObj = new Object();
        obj = new sbx200ha(this, syncObj);
        obj.m(1);
        obj.aw("");
        obj.ay("SHA256");
        obj.au("");
        obj.av("");
        obj.l(4);
        obj.ax("");
      } catch (sbx200n) {
      }
      // When sbx200r.d() is true, the deferred sbx200c.a step is skipped for good. Otherwise a
      // non-null rtk is stored, run through sbx200c.a and sbx200f.a at once, and the flag is set.
      // With a null rtk the flag stays false, and the first public operation runs sbx200c.a with
      // whatever rtk holds by then, which the RuntimeLicense setter can change.
      if (sbx200r.d()) {
        rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        sbx200c.a(781, typeof(nsoftware.SecureBlackbox.Xmlsigner), rtk);
        rtk_pass = true;
        sbx200f.a(rtk);
      }
    }

    /// <summary>
    /// Releases lob and the wrapped sbx200ha. lob is set to null so that a second call skips it,
    /// while obj stays assigned and is disposed again on a repeated call.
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

    [DefaultValue("")]
    [Category("XMLSigner")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public String RuntimeLicense {
      // Returns a cached non-empty rtk at once. Otherwise it asks sbx200c.a for a value and
      // ignores any exception that call throws. It returns that value, or an empty string when the
      // value is null, so callers never receive null.
      get {
        try {
          if (rtk != null && rtk.Length > 0) {
            return rtk;
          }
          int l = 0;
          // The ref argument l goes in as 0, and the value it comes back with is not used.
          rtk = 
            sbx200c.a(781, 
            typeof(nsoftware.SecureBlackbox.Xmlsigner), ref l);
        }
        catch (Exception) {
        }
        // Reached only when rtk was null or empty on entry, so sbx200f.a is called when a value is
        // fetched, never on a cached read.
        if (! String.IsNullOrEmpty(rtk)) {
          sbx200f.a(rtk);
        }
        if (rtk != null) return rtk;
        return "";
      }

      // The value "-" clears rtk and passes an empty string to sbx200f.a. Null and empty values
      // are ignored and leave rtk unchanged, and any other value is stored and forwarded. Setting
      // a value here does not change rtk_pass.
      set {
        if (value == "-") {
          rtk = null;
          sbx200f.a("");
          return;
        }
        if (value != null && value.Length > 0)
        {
          rtk = value;
          sbx200f.a(rtk);
        }
      }
    }

    /// <summary>
    /// Only the disposing path releases anything; a call with false does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        MyDispose();
      }
    }

    /// <summary>
    /// Releases resources through Dispose(true) and then tells the garbage collector not to run a
    /// finalizer for this instance.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    [Description("Allows to work with underlying SBB component.")]
    public event
      nsoftware.SecureBlackbox.Xmlsigner.OnSupercoreInterceptHandler OnSupercoreIntercept;

    public delegate void OnSupercoreInterceptHandler(
      object sender, XmlsignerSupercoreInterceptEventArgs e);
    [Description("Reports the details of signing errors.")]
    public event nsoftware.SecureBlackbox.Xmlsigner.OnErrorHandler OnError;

    public delegate void OnErrorHandler(
      object sender, XmlsignerErrorEventArgs e);
    [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
    public event
      nsoftware.SecureBlackbox.Xmlsigner.OnExternalSignHandler OnExternalSign;

    public delegate void OnExternalSignHandler(
      object sender, XmlsignerExternalSignEventArgs e);
    [Description("Reports the XML element that is currently being processed.")]
    public event
      nsoftware.SecureBlackbox.Xmlsigner.OnFormatElementHandler OnFormatElement;

    public delegate void OnFormatElementHandler(
      object sender, XmlsignerFormatElementEventArgs e);
    [Description("Reports XML text that is currently being processed.")]
    public event
      nsoftware.SecureBlackbox.Xmlsigner.OnFormatTextHandler OnFormatText;

    public delegate void OnFormatTextHandler(
      object sender, XmlsignerFormatTextEventArgs e);
    [Description("This event notifies the application about an underlying control flow event.")]
    public event
      nsoftware.SecureBlackbox.Xmlsigner.OnNotificationHandler OnNotification;

    public delegate void OnNotificationHandler(
      object sender, XmlsignerNotificationEventArgs e);
    [Description("Asks the application to resolve a reference.")]
    public event
      nsoftware.SecureBlackbox.Xmlsigner.OnResolveReferenceHandler OnResolveReference;

    public delegate void OnResolveReferenceHandler(
      object sender, XmlsignerResolveReferenceEventArgs e);
    public event
      nsoftware.SecureBlackbox.Xmlsigner.OnSignCompletedHandler SignCompleted;

    public delegate void OnSignCompletedHandler(
      object sender, XmlsignerAsyncCompletedEventArgs e);
    public event
      nsoftware.SecureBlackbox.Xmlsigner.OnSignExternalCompletedHandler SignExternalCompleted;

    public delegate void OnSignExternalCompletedHandler(
      object sender, XmlsignerAsyncCompletedEventArgs e);

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [Browsable(false)]
    public object SyncRoot {
      // Both accessors delegate to sbx200ha and never read or write the syncObj field.
      get { return obj.ft(); }
      set { obj.h(value); }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, String id, object sbbObj) {
      if (OnSupercoreIntercept != null) {
        var args = new XmlsignerSupercoreInterceptEventArgs();
        args.Charset = obj.ar();
        args._opId = opId;
        args._id = id;
        args._obj = sbbObj;
        try {
          OnSupercoreIntercept(this, args);
        } catch (Exception e) {
          // The sbx200n is built from the handler's exception, code -1 and a message naming the
          // event. errArgs then copies that sbx200n's a() and b() values into ErrorCode and
          // Description.
          sbx200n ex = new sbx200n(e, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e.Message);
          if (OnError != null) {
            XmlsignerErrorEventArgs errArgs = new XmlsignerErrorEventArgs();
            errArgs._ErrorCode = ex.a();
            errArgs._Description = ex.b();
            OnError(this, errArgs);
          }
          // Called after the Error report, so an Error handler sees the failure before sbx200ha
          // receives it.
          obj.a(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, String description) {
      if (OnError != null) {
        var args = new XmlsignerErrorEventArgs();
        args.Charset = obj.ar();
        args._ErrorCode = errorCode;
        args._Description = description;
        try {
          OnError(this, args);
        } catch (Exception e) {
          sbx200n ex = new sbx200n(e, -1, "An unhandled error occurred in the Error event handler: " + e.Message);
          obj.a(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(
      String operationId, String hashAlgorithm, String pars, 
      String data, String[] signedData) {
      if (OnExternalSign != null) {
        var args = new XmlsignerExternalSignEventArgs();
        args.Charset = obj.ar();
        args._OperationId = operationId;
        args._HashAlgorithm = hashAlgorithm;
        args._Pars = pars;
        args._Data = data;
        args._SignedData = signedData[0];
        try {
          OnExternalSign(this, args);
        } catch (Exception e) {
          sbx200n ex = new sbx200n(e, -1, "An unhandled error occurred in the ExternalSign event handler: " + e.Message);
          if (OnError != null) {
            XmlsignerErrorEventArgs errArgs = new XmlsignerErrorEventArgs();
            errArgs._ErrorCode = ex.a();
            errArgs._Description = ex.b();
            OnError(this, errArgs);
          }
          obj.a(ex);
        }
        // The write-back comes after the try/catch, so a value the handler set before throwing is
        // still returned, as long as obj.a(ex) returns normally. Without a handler the slot is
        // left untouched.
        signedData[0] = args._SignedData;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFormatElement(
      String[] startTagWhitespace, String[] endTagWhitespace, 
      int level, String path, bool hasChildElements) {
      if (OnFormatElement != null) {
        var args = new XmlsignerFormatElementEventArgs();
        args.Charset = obj.ar();
        args._StartTagWhitespace = startTagWhitespace[0];
        args._EndTagWhitespace = endTagWhitespace[0];
        args._Level = level;
        args._Path = path;
        args._HasChildElements = hasChildElements;
        try {
          OnFormatElement(this, args);
        } catch (Exception e) {
          sbx200n ex = new sbx200n(e, -1, "An unhandled error occurred in the FormatElement event handler: " + e.Message);
          if (OnError != null) {
            XmlsignerErrorEventArgs errArgs = new XmlsignerErrorEventArgs();
            errArgs._ErrorCode = ex.a();
            errArgs._Description = ex.b();
            OnError(this, errArgs);
          }
          obj.a(ex);
        }
        startTagWhitespace[0] = args._StartTagWhitespace;
        endTagWhitespace[0] = args._EndTagWhitespace;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFormatText(
      String[] text, int textType, int level, String path) {
      if (OnFormatText != null) {
        var args = new XmlsignerFormatTextEventArgs();
        args.Charset = obj.ar();
        args._Text = text[0];
        args._TextType = textType;
        args._Level = level;
        args._Path = path;
        try {
          OnFormatText(this, args);
        } catch (Exception e) {
          sbx200n ex = new sbx200n(e, -1, "An unhandled error occurred in the FormatText event handler: " + e.Message);
          if (OnError != null) {
            XmlsignerErrorEventArgs errArgs = new XmlsignerErrorEventArgs();
            errArgs._ErrorCode = ex.a();
            errArgs._Description = ex.b();
            OnError(this, errArgs);
          }
          obj.a(ex);
        }
        text[0] = args._Text;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(String eventID, String eventParam) {
      if (OnNotification != null) {
        var args = new XmlsignerNotificationEventArgs();
        args.Charset = obj.ar();
        args._EventID = eventID;
        args._EventParam = eventParam;
        try {
          OnNotification(this, args);
        } catch (Exception e) {
          sbx200n ex = new sbx200n(e, -1, "An unhandled error occurred in the Notification event handler: " + e.Message);
          if (OnError != null) {
            XmlsignerErrorEventArgs errArgs = new XmlsignerErrorEventArgs();
            errArgs._ErrorCode = ex.a();
            errArgs._Description = ex.b();
            OnError(this, errArgs);
          }
          obj.a(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireResolveReference(String URI, int referenceIndex) {
      if (OnResolveReference != null) {
        var args = new XmlsignerResolveReferenceEventArgs();
        args.Charset = obj.ar();
        args._URI = URI;
        args._ReferenceIndex = referenceIndex;
        try {
          OnResolveReference(this, args);
        } catch (Exception e) {
          sbx200n ex = new sbx200n(e, -1, "An unhandled error occurred in the ResolveReference event handler: " + e.Message);
          if (OnError != null) {
            XmlsignerErrorEventArgs errArgs = new XmlsignerErrorEventArgs();
            errArgs._ErrorCode = ex.a();
            errArgs._Description = ex.b();
            OnError(this, errArgs);
          }
          obj.a(ex);
        }
      }
    }
    [Category("XMLSigner")]
    [Description("Provides access to external signing and DC parameters.")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    public ExternalCrypto ExternalCrypto {
      // Read-only. Each read builds a new ExternalCrypto around the object sbx200ha returns, or
      // gives null when that object is null, so two reads yield different wrapper instances.
      get {try { sbx200ab iv = obj.ds(); return iv == null ? null : new ExternalCrypto(iv); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException(e); }}
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeExternalCrypto() {return false;}

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("XMLSigner")]
    [Browsable(false)]
    [Description("A list of references to the data to be signed.")]
  public XMLReferenceList References {
      // Failures here surface as SecureBlackboxException, not as the Xmlsigner-specific type most
      // other members use; SigningChain and XPathNamespaces do the same. A new list wrapper, built
      // with false and 0, is created on each read.
      get {try { sbx200gd iv = obj.dr(); return iv == null ? null : new XMLReferenceList(iv, false, 0); } catch (sbx200n e) { throw new SecureBlackboxException(e); }}
      // Null is passed through as null. Otherwise the list's underlying object is cast to
      // sbx200gd, so a list backed by any other type throws InvalidCastException.
      set {try { obj.a(value == null ? null : (sbx200gd)value.GetUnderlyingObject()); } catch (sbx200n e) { throw new SecureBlackboxException(e); }}
    }
    [Browsable(false)]
    [Description("The certificate to be used for signing.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("XMLSigner")]
  public Certificate SigningCertificate {
      // Each read wraps the stored object in a new Certificate, or returns null when nothing is
      // stored.
      get {try { sbx200w iv = obj.dm(); return iv == null ? null : new Certificate(iv); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException(e); }}
      // Unwrap supplies the object that sbx200ha stores; null passes through as null.
      set {try { obj.a(value == null ? null : ((Certificate)value).Unwrap()); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException((sbx200n)e); }}
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeSigningCertificate() {return SigningCertificate != null;}

    [Description("The signing certificate chain.")]
    [Category("XMLSigner")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public CertificateList SigningChain {
      get {try { sbx200u iv = obj.dn(); return iv == null ? null : new CertificateList(iv, false, 0); } catch (sbx200n e) { throw new SecureBlackboxException(e); }}
      set {try { obj.i(value == null ? null : (sbx200u)value.GetUnderlyingObject()); } catch (sbx200n e) { throw new SecureBlackboxException(e); }}
    }
    [Category("XMLSigner")]
    [Browsable(false)]
    [Description("Specifies namespaces for the XPath expression.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public XMLNamespaceList XPathNamespaces {
      get {try { sbx200ge iv = obj.dk(); return iv == null ? null : new XMLNamespaceList(iv, false, 0); } catch (sbx200n e) { throw new SecureBlackboxException(e); }}
      set {try { obj.a(value == null ? null : (sbx200ge)value.GetUnderlyingObject()); } catch (sbx200n e) { throw new SecureBlackboxException(e); }}
    }
    [Browsable(true)]
    [DefaultValue((XmlsignerCanonicalizationMethods)XmlsignerCanonicalizationMethods.cxcmCanon)]
    [Description("Specifies XML canonicalization method to use.")]
    [Category("XMLSigner")]
  public XmlsignerCanonicalizationMethods CanonicalizationMethod {
      // The integer from sbx200ha is cast straight to the enum, so a value with no named member
      // comes back as a plain number instead of failing.
      get {try { return (XmlsignerCanonicalizationMethods)obj.@do(); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException(e); }}
      set {try { obj.m((int)value); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException((sbx200n)e); }}
    }
    [Category("XMLSigner")]
    [Browsable(true)]
    [DefaultValue("")]
    [Description("Specifies XML encoding.")]
  public String Encoding {
      get {try { return obj.di(); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException(e); }}
      set {try { obj.aw(value); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException((sbx200n)e); }}
    }
    [DefaultValue("SHA256")]
    [Category("XMLSigner")]
    [Browsable(true)]
    [Description("Specifies the hash algorithm to be used.")]
  public String HashAlgorithm {
      get {try { return obj.dp(); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException(e); }}
      set {try { obj.ay(value); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException((sbx200n)e); }}
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("XMLSigner")]
    [Description("Use this property to pass the input to component in the byte array form.")]
  public byte[] InputBytes {
      get {try { return obj.dg(); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException(e); }}
      // The array is cloned before it is handed over, so later changes to the caller's array do
      // not alter the input; null clears it.
      set {try { obj.d(value == null ? null : (byte[])value.Clone()); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException((sbx200n)e); }}
    }
    [DefaultValue("")]
    [Browsable(true)]
    [Description("Specifies the XML document to be signed.")]
    [Category("XMLSigner")]
  public String InputFile {
      get {try { return obj.dc(); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException(e); }}
      set {try { obj.au(value); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException((sbx200n)e); }}
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(null)]
    [Browsable(false)]
    [Category("XMLSigner")]
    [Description("A stream containing the document to be signed.")]
  public Stream InputStream {
      get {try { return obj.de(); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException(e); }}
      set {try { obj.a(value); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException((sbx200n)e); }}
    }
    [Description("Use this property to read the output the component object has produced.")]
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("XMLSigner")]
  public byte[] OutputBytes {
      get {try { return obj.dh(); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException(e); }}
    }
    [Browsable(true)]
    [DefaultValue("")]
    [Description("A file where the signed document is to be saved.")]
    [Category("XMLSigner")]
  public String OutputFile {
      get {try { return obj.dd(); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException(e); }}
      set {try { obj.av(value); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException((sbx200n)e); }}
    }
    [Category("XMLSigner")]
    [DefaultValue((object)null)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("The stream where the signed document is saved.")]
  public Stream OutputStream {
      get {try { return obj.df(); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException(e); }}
      set {try { obj.b(value); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException((sbx200n)e); }}
    }
    [Category("XMLSigner")]
    [DefaultValue((XmlsignerSignatureTypes)XmlsignerSignatureTypes.cxstEnveloped)]
    [Browsable(true)]
    [Description("The signature type to employ when signing the document.")]
  public XmlsignerSignatureTypes SignatureType {
      // As with CanonicalizationMethod, the stored integer is cast straight to the enum without a
      // range check.
      get {try { return (XmlsignerSignatureTypes)obj.dl(); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException(e); }}
      set {try { obj.l((int)value); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException((sbx200n)e); }}
    }
    [Category("XMLSigner")]
    [DefaultValue("")]
    [Browsable(true)]
    [Description("Specifies the XML element where to save the signature data.")]
  public String XMLElement {
      get {try { return obj.dj(); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException(e); }}
      set {try { obj.ax(value); } catch (sbx200n e) { throw new SecureBlackboxXmlsignerException((sbx200n)e); }}
    }
    public void AddDataReference(String dataURI, byte[] data) {
      // Every public operation starts with this step. If neither the constructor nor an earlier
      // operation has run sbx200c.a, it runs now with the current rtk. If it throws, the flag
      // stays false and the step repeats on the next call.
      if (! rtk_pass) { sbx200c.a(781, typeof(nsoftware.SecureBlackbox.Xmlsigner), rtk); rtk_pass = true; }
      try { obj.a(dataURI, data); }      catch(sbx200n e) { throw new SecureBlackboxXmlsignerException(e); }
    }

    public void AddReference(String targetXmlElement, String customId, bool autoGenerateId) {
      if (! rtk_pass) { sbx200c.a(781, typeof(nsoftware.SecureBlackbox.Xmlsigner), rtk); rtk_pass = true; }
      try { obj.a(targetXmlElement, customId, autoGenerateId); }      catch(sbx200n e) { throw new SecureBlackboxXmlsignerException(e); }
    }

    public String Config(String configurationString) {
      if (! rtk_pass) { sbx200c.a(781, typeof(nsoftware.SecureBlackbox.Xmlsigner), rtk); rtk_pass = true; }
      // Only the exact, case-sensitive string "NodeID" is answered by sbx200d.a() without reaching
      // sbx200ha; every other string, including null, goes to obj.ce.
      if (configurationString == "NodeID") {
        return sbx200d.a();
      }
      try { return obj.ce(configurationString); }      catch(sbx200n e) { throw new SecureBlackboxXmlsignerException(e); }
    }

    public String ExtractAsyncData(String asyncReply) {
      if (! rtk_pass) { sbx200c.a(781, typeof(nsoftware.SecureBlackbox.Xmlsigner), rtk); rtk_pass = true; }
      try { return obj.by(asyncReply); }      catch(sbx200n e) { throw new SecureBlackboxXmlsignerException(e); }
    }

    public void Sign() {
      if (! rtk_pass) { sbx200c.a(781, typeof(nsoftware.SecureBlackbox.Xmlsigner), rtk); rtk_pass = true; }
      // Runs on the calling thread and does not look at asyncMethodName.
      try { obj.ex(); }      catch(sbx200n e) { throw new SecureBlackboxXmlsignerException(e); }
    }

    public System.Threading.Tasks.Task SignAsync() {
      if (! rtk_pass) { sbx200c.a(781, typeof(nsoftware.SecureBlackbox.Xmlsigner), rtk); rtk_pass = true; }
      // Rejects a new call while a task from SignAsync or SignExternalAsync is still running, and
      // names the pending method in the message.
      if (!System.String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException(
          "The previous call to '" + asyncMethodName +
          "' has not yet completed.");
      }
      asyncMethodName = "SignAsync";
      // The work runs through the default task factory. The returned Task lets callers wait for
      // completion, while error details arrive through SignCompleted.
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        sbx200n asyncSBException = null;
        try { obj.ex(); }
        catch(sbx200n e) { asyncSBException = e; }
        finally {
          // Cleared before SignCompleted is raised, so a completion handler may start another
          // asynchronous call. It is also cleared when the task faults.
          asyncMethodName = "";
          if (SignCompleted != null) {
            nsoftware.SecureBlackbox.XmlsignerAsyncCompletedEventArgs e =
              new nsoftware.SecureBlackbox.XmlsignerAsyncCompletedEventArgs();
            // On success, ErrorCode and Description keep their defaults of 0 and null; after an
            // sbx200n they take that exception's a() and b() values.
            if (asyncSBException != null) {
              e._ErrorCode = asyncSBException.a();
              e._Description = asyncSBException.b();
            }
            SignCompleted(this, e);
          }
        }
      });
    }

    public String SignAsyncBegin() {
      if (! rtk_pass) { sbx200c.a(781, typeof(nsoftware.SecureBlackbox.Xmlsigner), rtk); rtk_pass = true; }
      try { return obj.ez(); }      catch(sbx200n e) { throw new SecureBlackboxXmlsignerException(e); }
    }

    public void SignAsyncEnd(String asyncReply) {
      if (! rtk_pass) { sbx200c.a(781, typeof(nsoftware.SecureBlackbox.Xmlsigner), rtk); rtk_pass = true; }
      try { obj.bx(asyncReply); }      catch(sbx200n e) { throw new SecureBlackboxXmlsignerException(e); }
    }

    public void SignExternal() {
      if (! rtk_pass) { sbx200c.a(781, typeof(nsoftware.SecureBlackbox.Xmlsigner), rtk); rtk_pass = true; }
      try { obj.ey(); }      catch(sbx200n e) { throw new SecureBlackboxXmlsignerException(e); }
    }

    public System.Threading.Tasks.Task SignExternalAsync() {
      if (! rtk_pass) { sbx200c.a(781, typeof(nsoftware.SecureBlackbox.Xmlsigner), rtk); rtk_pass = true; }
      // Uses the same guard and field as SignAsync, so a running SignAsync also blocks this call,
      // and the other way round.
      if (!System.String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException(
          "The previous call to '" + asyncMethodName +
          "' has not yet completed.");
      }
      asyncMethodName = "SignExternalAsync";
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        sbx200n asyncSBException = null;
        try { obj.ey(); }
        catch(sbx200n e) { asyncSBException = e; }
        finally {
          // Follows the same clear-then-notify order as SignAsync, but raises
          // SignExternalCompleted.
          asyncMethodName = "";
          if (SignExternalCompleted != null) {
            nsoftware.SecureBlackbox.XmlsignerAsyncCompletedEventArgs e =
              new nsoftware.SecureBlackbox.XmlsignerAsyncCompletedEventArgs();
            if (asyncSBException != null) {
              e._ErrorCode = asyncSBException.a();
              e._Description = asyncSBException.b();
            }
            SignExternalCompleted(this, e);
          }
        }
      });
    }
  }
  /// <summary>
  /// Empty subclass of sbx200a, hidden from COM by ComVisible(false).
  /// </summary>
  [ComVisible(false)]
  public class AboutXmlsignerTypeEditor : sbx200a {}
}
