using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox {
  using nsoftware.SecureBlackbox.Sharp;

  public class Messagedecryptor : IDisposable, IMessagedecryptorCallbacks, IComponentCallbacks {

    private static readonly Object licenseManagerLock = new Object();

    // objects used to support ASP.NET HttpContext capability
    private static Object httpCtx = null;

    private static Object GetHttpContextBase() {
      return null;
    }

    private static Object GetHttpContext() {
      // ASP.NET support
      try
      {
        return httpCtx ?? GetHttpContextBase();
      }
      catch {
        return null;
      }
    }


  	public Messagedecryptor() : this((IContainer) null, null) { }
  	public Messagedecryptor(String rtk) : this((IContainer) null, rtk) {}
  	public Messagedecryptor(IContainer container) : this(container, null) {}

    private string asyncMethodName = "";
  	public Messagedecryptor(IContainer container, String rtk) {
  		if (container != null) container.Add(this as IComponent);

      RuntimeLicensing.Initialize();

      try {
        syncObj = new Object();
        obj = new MessagedecryptorCore(this, syncObj);
        ((ComponentCore)obj).SetInputFile("");
        ((ComponentCore)obj).SetOutputFile("");
      } catch (CoreException e) {}
      if (LicenseEnvironment.IsLicenseBypassed()) {
        rtk_pass = true;
        return;
      }
      if (rtk != null) {
        this.rtk = rtk;
        LicenseValidator.Validate(280, typeof (Messagedecryptor), rtk);
        rtk_pass = true;
        RuntimeLicensing.SetRuntimeKey(rtk);
          

		return;
      }
  	}

    private void MyDispose() {

      if (lob != null) {
        lob.Dispose();
        lob = null;
      }

			if (obj != null)
				obj.Dispose();

    }

    [ DefaultValue("") ]
    [ Description("Runtime license key (derived automatically from the development license)." ) ]
    [ Category("MessageDecryptor") ]
    [ Browsable(false) ]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      get {
        if (rtk != null && rtk.Length > 0) {
          return rtk;
        }
        try {
          int a = 0;
          rtk = LicenseValidator.GetRuntimeKey(280, typeof(Messagedecryptor), ref a);
        }
        catch (Exception e) {
        }
        if (!String.IsNullOrEmpty(rtk)) {
          RuntimeLicensing.SetRuntimeKey(rtk);
        }
        if (rtk != null) {
          return rtk;
        }
        return "";
      }
      set {
        if (value == "-") {
          rtk = null;
          RuntimeLicensing.SetRuntimeKey("");
          return;
        }
        if (value != null && value.Length > 0) {
          rtk = value;
          RuntimeLicensing.SetRuntimeKey(rtk);
        }
      }
    }

    private string rtk;
    private bool rtk_pass;

    private System.ComponentModel.License lob;

      protected virtual void Dispose(bool disposing) {
        if (disposing) {
          MyDispose();
        }
      }

      public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
      }

    private MessagedecryptorCore obj;
    private Object syncObj;

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public Object SyncRoot {
      get {
        return ((ComponentCore)obj).GetSyncRoot();
      }
      set {
        ((ComponentCore)obj).SetSyncRoot(value);
      }
    }

    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
    public delegate void OnSupercoreInterceptHandler(Object sender, MessagedecryptorSupercoreInterceptEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      if (OnSupercoreIntercept != null) {
        MessagedecryptorSupercoreInterceptEventArgs e = new MessagedecryptorSupercoreInterceptEventArgs();
        e.Charset = ((ComponentCore)obj).GetCharset();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;
        try {
          OnSupercoreIntercept(this, e);
        } catch (Exception exc) {
          exc = new CoreException(exc, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + exc.Message);
          if (OnError != null) {
            MessagedecryptorErrorEventArgs ee = new MessagedecryptorErrorEventArgs();
            ee._ErrorCode = ((CoreException)exc).GetCode();
            ee._Description = ((CoreException)exc).GetDescription();
            OnError(this, ee);
          }
          ((ComponentCore)obj).ReportError(exc);
        }
      }
    }

    [Description("Information about errors during PKCS#7 message decryption.")]
    public event OnErrorHandler OnError;
    public delegate void OnErrorHandler(Object sender, MessagedecryptorErrorEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        MessagedecryptorErrorEventArgs e = new MessagedecryptorErrorEventArgs();
        e.Charset = ((ComponentCore)obj).GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          OnError(this, e);
        } catch (Exception exc) {
          exc = new CoreException(exc, -1, "An unhandled error occurred in the Error event handler: " + exc.Message);
          ((ComponentCore)obj).ReportError(exc);
        }
      }
    }

    [Description("Handles remote or external decryption.")]
    public event OnExternalDecryptHandler OnExternalDecrypt;
    public delegate void OnExternalDecryptHandler(Object sender, MessagedecryptorExternalDecryptEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalDecrypt(string operationId, string algorithm, string pars, string encryptedData, string[] data) {
      if (OnExternalDecrypt != null) {
        MessagedecryptorExternalDecryptEventArgs e = new MessagedecryptorExternalDecryptEventArgs();
        e.Charset = ((ComponentCore)obj).GetCharset();
        e._OperationId = operationId;
        e._Algorithm = algorithm;
        e._Pars = pars;
        e._EncryptedData = encryptedData;
        e._Data = data[0];
        try {
          OnExternalDecrypt(this, e);
        } catch (Exception exc) {
          exc = new CoreException(exc, -1, "An unhandled error occurred in the ExternalDecrypt event handler: " + exc.Message);
          if (OnError != null) {
            MessagedecryptorErrorEventArgs ee = new MessagedecryptorErrorEventArgs();
            ee._ErrorCode = ((CoreException)exc).GetCode();
            ee._Description = ((CoreException)exc).GetDescription();
            OnError(this, ee);
          }
          ((ComponentCore)obj).ReportError(exc);
        }
        data[0] = e._Data;
      }
    }

    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;
    public delegate void OnNotificationHandler(Object sender, MessagedecryptorNotificationEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (OnNotification != null) {
        MessagedecryptorNotificationEventArgs e = new MessagedecryptorNotificationEventArgs();
        e.Charset = ((ComponentCore)obj).GetCharset();
        e._EventID = eventID;
        e._EventParam = eventParam;
        try {
          OnNotification(this, e);
        } catch (Exception exc) {
          exc = new CoreException(exc, -1, "An unhandled error occurred in the Notification event handler: " + exc.Message);
          if (OnError != null) {
            MessagedecryptorErrorEventArgs ee = new MessagedecryptorErrorEventArgs();
            ee._ErrorCode = ((CoreException)exc).GetCode();
            ee._Description = ((CoreException)exc).GetDescription();
            OnError(this, ee);
          }
          ((ComponentCore)obj).ReportError(exc);
        }
      }
    }

    [Description("Fires to report a message addressee parameters.")]
    public event OnRecipientFoundHandler OnRecipientFound;
    public delegate void OnRecipientFoundHandler(Object sender, MessagedecryptorRecipientFoundEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRecipientFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound) {
      if (OnRecipientFound != null) {
        MessagedecryptorRecipientFoundEventArgs e = new MessagedecryptorRecipientFoundEventArgs();
        e.Charset = ((ComponentCore)obj).GetCharset();
        e._IssuerRDN = issuerRDN;
        e._SerialNumber = serialNumber;
        e._SubjectKeyID = subjectKeyID;
        e._CertFound = certFound;
        try {
          OnRecipientFound(this, e);
        } catch (Exception exc) {
          exc = new CoreException(exc, -1, "An unhandled error occurred in the RecipientFound event handler: " + exc.Message);
          if (OnError != null) {
            MessagedecryptorErrorEventArgs ee = new MessagedecryptorErrorEventArgs();
            ee._ErrorCode = ((CoreException)exc).GetCode();
            ee._Description = ((CoreException)exc).GetDescription();
            OnError(this, ee);
          }
          ((ComponentCore)obj).ReportError(exc);
        }
      }
    }

    [Description("The certificate that was used to decrypt the message." )]
    [Category("MessageDecryptor")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [ReadOnly(true)]
    public Certificate Certificate {
      get {
        try {
          CoreCertificate val = ((ComponentCore)obj).GetCertificate();
          return val == null ? null : new Certificate(val);
        } catch (CoreException e) {
          throw new SecureBlackboxMessagedecryptorException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeCertificate() {
      return false;
    }

    [Description("A collection of certificates that can be used for message decryption." )]
    [Category("MessageDecryptor")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public CertificateList Certificates {
      get {
        try {
          CoreCertificateList val = ((ComponentCore)obj).GetCertificates();
          return val == null ? null : new CertificateList(val, false, 0);
        } catch (CoreException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          ((ComponentCore)obj).SetCertificates(value == null ? null : (CoreCertificateList) value.GetUnderlyingObject()
           );
        } catch (CoreException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [Description("Provides access to external signing and DC parameters." )]
    [Category("MessageDecryptor")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [ReadOnly(true)]
    public ExternalCrypto ExternalCrypto {
      get {
        try {
          CoreExternalCrypto val = ((ComponentCore)obj).GetExternalCrypto();
          return val == null ? null : new ExternalCrypto(val);
        } catch (CoreException e) {
          throw new SecureBlackboxMessagedecryptorException(e);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() {
      return false;
    }

    [Description("The symmetric cipher that was used to encrypt the data." )]
    [Category("MessageDecryptor")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Browsable(false)]
    [ReadOnly(true)]
    public string EncryptionAlgorithm {
      get {
        try {
          return ((ComponentCore)obj).GetEncryptionAlgorithm();
        } catch (CoreException e) {
          throw new SecureBlackboxMessagedecryptorException(e);
        }
      }
    }

    [Description("Use this property to pass the input to component in the byte array form." )]
    [Category("MessageDecryptor")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public Byte[] InputBytes {
      get {
        try {
          return ((ComponentCore)obj).GetInputBytes();
        } catch (CoreException e) {
          throw new SecureBlackboxMessagedecryptorException(e);
        }
      }
      set {
        try {
          ((ComponentCore)obj).SetInputBytes(value == null ? null : (byte[])value.Clone());
        } catch (CoreException e) {
          throw new SecureBlackboxMessagedecryptorException(e);
        }
      }
    }


    [Description("Path to the file containing the encrypted message." )]
    [Category("MessageDecryptor")]
    [DefaultValue("")]
    [Browsable(true)]
    public string InputFile {
      get {
        try {
          return ((ComponentCore)obj).GetInputFile();
        } catch (CoreException e) {
          throw new SecureBlackboxMessagedecryptorException(e);
        }
      }
      set {
        try {
          ((ComponentCore)obj).SetInputFile(value);
        } catch (CoreException e) {
          throw new SecureBlackboxMessagedecryptorException(e);
        }
      }
    }


    [Description("The stream containing the encrypted message." )]
    [Category("MessageDecryptor")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(null)]
    [Browsable(false)]
    public System.IO.Stream InputStream {
      get {
        try {
          return ((ComponentCore)obj).GetInputStream();
        } catch (CoreException e) {
          throw new SecureBlackboxMessagedecryptorException(e);
        }
      }
      set {
        try {
          ((ComponentCore)obj).SetInputStream(value);
        } catch (CoreException e) {
          throw new SecureBlackboxMessagedecryptorException(e);
        }
      }
    }


    [Description("The symmetric key to use for decryption." )]
    [Category("MessageDecryptor")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public Byte[] Key {
      get {
        try {
          return ((ComponentCore)obj).GetKey();
        } catch (CoreException e) {
          throw new SecureBlackboxMessagedecryptorException(e);
        }
      }
      set {
        try {
          ((ComponentCore)obj).SetKey(value == null ? null : (byte[])value.Clone());
        } catch (CoreException e) {
          throw new SecureBlackboxMessagedecryptorException(e);
        }
      }
    }


    [Description("Use this property to read the output the component object has produced." )]
    [Category("MessageDecryptor")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [ReadOnly(true)]
    public Byte[] OutputBytes {
      get {
        try {
          return ((ComponentCore)obj).GetOutputBytes();
        } catch (CoreException e) {
          throw new SecureBlackboxMessagedecryptorException(e);
        }
      }
    }


    [Description("Path to the file to save the decrypted data to." )]
    [Category("MessageDecryptor")]
    [DefaultValue("")]
    [Browsable(true)]
    public string OutputFile {
      get {
        try {
          return ((ComponentCore)obj).GetOutputFile();
        } catch (CoreException e) {
          throw new SecureBlackboxMessagedecryptorException(e);
        }
      }
      set {
        try {
          ((ComponentCore)obj).SetOutputFile(value);
        } catch (CoreException e) {
          throw new SecureBlackboxMessagedecryptorException(e);
        }
      }
    }


    [Description("The stream to save the decrypted data to." )]
    [Category("MessageDecryptor")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(null)]
    [Browsable(false)]
    public System.IO.Stream OutputStream {
      get {
        try {
          return ((ComponentCore)obj).GetOutputStream();
        } catch (CoreException e) {
          throw new SecureBlackboxMessagedecryptorException(e);
        }
      }
      set {
        try {
          ((ComponentCore)obj).SetOutputStream(value);
        } catch (CoreException e) {
          throw new SecureBlackboxMessagedecryptorException(e);
        }
      }
    }

    public String Config(string configurationString) 
    {            
		if (!rtk_pass) {
			LicenseValidator.Validate(280, typeof (Messagedecryptor), rtk);
			rtk_pass = true;
		}

      if (configurationString == "NodeID")
      {
        return NodeIdentity.GetNodeId();
      }
      try {
        return ((ComponentCore)obj).Config(configurationString);
      } catch (CoreException e) {
        throw new SecureBlackboxMessagedecryptorException(e);
      }
    }

    public void Decrypt() 
    {            
		if (!rtk_pass) {
			LicenseValidator.Validate(280, typeof (Messagedecryptor), rtk);
			rtk_pass = true;
		}

      try {
        ((ComponentCore)obj).Decrypt();
      } catch (CoreException e) {
        throw new SecureBlackboxMessagedecryptorException(e);
      }
    }

    public event OnDecryptCompletedHandler DecryptCompleted;
    public delegate void OnDecryptCompletedHandler(Object sender, MessagedecryptorAsyncCompletedEventArgs e);

    public Task DecryptAsync() {
      if (!rtk_pass) {
       	LicenseValidator.Validate(280, typeof (Messagedecryptor), rtk);
        rtk_pass = true;
	  }

      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }

      asyncMethodName = "DecryptAsync";

      return Task.Factory.StartNew(() => 
      {
        CoreException exc = null;
        try
        {
          ((ComponentCore)obj).Decrypt();
          return;
        }
        catch (CoreException ex)
        {
          exc = ex;
        }      
        finally
        {               
          asyncMethodName = "";
          if (DecryptCompleted != null) 
          {
            MessagedecryptorAsyncCompletedEventArgs e = new MessagedecryptorAsyncCompletedEventArgs();                
            if (exc != null)
            {
               e._ErrorCode = ((CoreException)exc).GetCode();
               e._Description = ((CoreException)exc).GetDescription();
            }
            DecryptCompleted(this, e);
          }   
        }
      });     
    }
  }
  [System.Runtime.InteropServices.ComVisible(false)]
	public class AboutMessagedecryptorTypeEditor : AboutTypeEditor {
		public AboutMessagedecryptorTypeEditor() : base() {
		}
	}

	[Serializable]
	public class SecureBlackboxMessageencryptorException : SecureBlackboxException {

		public SecureBlackboxMessageencryptorException() : base() { }

		public SecureBlackboxMessageencryptorException(string msg) : base(msg) { }

		public SecureBlackboxMessageencryptorException(string msg, Exception e) : base(msg, e) { }

		internal SecureBlackboxMessageencryptorException(CoreException e) : base(e) { }

	}

	public class MessageencryptorSupercoreInterceptEventArgs: EventArgs  {
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal Object _obj;
	    public int OpId {
	      get { return _opId; }
	    }
	    public string Id {
	      get { return _id; }
	    }
	    public Object Obj {
	      get { return _obj; }
	    }
		public string Charset {
		  get { return _charset; }
		  set { _charset = value; }
		}
	}

  public class MessageencryptorErrorEventArgs: EventArgs  {
    internal string Charset;
    internal int _ErrorCode;
    internal string _Description;
    public int ErrorCode {
      get { return _ErrorCode; }
    }

    public string Description {
      get { return _Description; }
    }

  }

  public class MessageencryptorNotificationEventArgs: EventArgs  {
    internal string Charset;
    internal string _EventID;
    internal string _EventParam;
    public string EventID {
      get { return _EventID; }
    }

    public string EventParam {
      get { return _EventParam; }
    }

  }

  public class MessageencryptorAsyncCompletedEventArgs: EventArgs  {
    internal int _ErrorCode;
    internal string _Description;
    public int ErrorCode {
      get { return _ErrorCode; }
    }

    public string Description {
      get { return _Description; }
    }

  }
}
