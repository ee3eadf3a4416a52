using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.IO;
using System.Threading.Tasks;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	[System.Runtime.InteropServices.ComVisible(false)]
public class AboutXadesverifierTypeEditor: AboutTypeEditorBase {
		public AboutXadesverifierTypeEditor(): base() {
		}
	}
}
namespace nsoftware.SecureBlackbox {
  [Serializable()]  
  public class SecureBlackboxXmldecryptorException : SecureBlackboxException {
    public SecureBlackboxXmldecryptorException() {}
    public SecureBlackboxXmldecryptorException(String msg) : base(msg) {}
    public SecureBlackboxXmldecryptorException(String msg, Exception e) : base(msg, e) {}
	
    internal SecureBlackboxXmldecryptorException(CoreException e) : base(e) {}
  }
	#region Event Handler Support Classes

  /// <summary>
  /// Passed to the SupercoreIntercept event handler.
  /// <para>Provides information about an event being intercepted in the SBB class library.</para>
  /// </summary>  
	public class XmldecryptorSupercoreInterceptEventArgs : EventArgs {
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;		
    /// <summary>
    /// An operation id. Unused at the moment.
    /// </summary>
		public int OpId { get {return _opId;}}  
    /// <summary>
    /// Object ID, e.g. ocspRequest, timeStampRequest, crlRequest.
    /// </summary>
		public string Id { get {return _id;}} 
    /// <summary>
    /// An internal object that can be dynamically casted to one of the .NET SBB types.
    /// </summary>
		public object Obj { get {return _obj;}}
    /// <summary>
    /// Gets and sets the value of Charset.
    /// </summary>
    public string Charset {
      get {return _charset;}
      set {_charset = value;}
    }

    public XmldecryptorSupercoreInterceptEventArgs() : base(){
    }
  }	
  /// <summary>
  /// Passed as an argument to the SBB Xmldecryptor's DecryptionInfoNeeded Event.
  /// </summary>
	public class XmldecryptorDecryptionInfoNeededEventArgs : EventArgs {
		internal string Charset;
		internal bool _CancelDecryption;
    /// <summary>
    /// TRUE to cancel decryption.
    /// </summary>
    public bool CancelDecryption { 
			get { return _CancelDecryption; }
			set { _CancelDecryption = value; }
		}
    public XmldecryptorDecryptionInfoNeededEventArgs() : base(){
    }
  }
  /// <summary>
  /// Passed as an argument to the SBB Xmldecryptor's Error Event.
  /// </summary>
	public class XmldecryptorErrorEventArgs : EventArgs {
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;
    /// <summary>
    /// Error code.
    /// </summary>
    public int ErrorCode { 
			get { return _ErrorCode; }
		}
    /// <summary>
    /// Error description.
    /// </summary>
    public string Description { 
			get { return _Description; }
		}
    public XmldecryptorErrorEventArgs() : base(){
    }
  }
  /// <summary>
  /// Passed as an argument to the SBB Xmldecryptor's ExternalDecrypt Event.
  /// </summary>
	public class XmldecryptorExternalDecryptEventArgs : EventArgs {
		internal string Charset;
		internal string _OperationId;
		internal string _Algorithm;
		internal string _Pars;
		internal string _EncryptedData;
		internal string _Data;
    /// <summary>
    /// The unique identifier of the decryption operation.
    /// </summary>
    public string OperationId { 
			get { return _OperationId; }
		}
    /// <summary>
    /// The name of the algorithm that the data is encrypted with.
    /// </summary>
    public string Algorithm { 
			get { return _Algorithm; }
		}
    /// <summary>
    /// Additional encryption parameters.
    /// </summary>
    public string Pars { 
			get { return _Pars; }
		}
    /// <summary>
    /// Data to be decrypted (Base64-encoded).
    /// </summary>
    public string EncryptedData { 
			get { return _EncryptedData; }
		}
    /// <summary>
    /// The decrypted data. Assign a value to this parameter within the 'ExternalDecrypt' event handler.
    /// </summary>
    public string Data { 
			get { return _Data; }
			set { _Data = value; }
		}
    public XmldecryptorExternalDecryptEventArgs() : base(){
    }
  }
  /// <summary>
  /// Passed as an argument to the SBB Xmldecryptor's Notification Event.
  /// </summary>
	public class XmldecryptorNotificationEventArgs : EventArgs {
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;
    /// <summary>
    /// The ID of the event.
    /// </summary>
    public string EventID { 
			get { return _EventID; }
		}
    /// <summary>
    /// A description of the event in the human-readable form.
    /// </summary>
    public string EventParam { 
			get { return _EventParam; }
		}
    public XmldecryptorNotificationEventArgs() : base(){
    }
  }
  /// <summary>
  /// Passed as an argument to the SBB Xmldecryptor's SaveExternalData Event.
  /// </summary>
	public class XmldecryptorSaveExternalDataEventArgs : EventArgs {
		internal string Charset;
		internal byte[] _ExternalData;
    /// <summary>
    /// The external data extracted from the document.
    /// </summary>
    public byte[] ExternalData { 
			get { return _ExternalData; }
		}
    public XmldecryptorSaveExternalDataEventArgs() : base(){
    }
  }
  /// <summary>
  /// Passed as an argument to the SBB Xmldecryptor's AsyncCompleted Event.
  /// </summary>
	public class XmldecryptorAsyncCompletedEventArgs : EventArgs {
		internal int _ErrorCode;
		internal string _Description;
    /// <summary>
    /// Error code.
    /// </summary>
    public int ErrorCode { 
			get { return _ErrorCode; }
		}
    /// <summary>
    /// Error description.
    /// </summary>
    public string Description { 
			get { return _Description; }
		}
    public XmldecryptorAsyncCompletedEventArgs() : base(){
    }
  }
	#endregion

  public class Xmldecryptor : IDisposable, IXmldecryptorEvents, ICoreComponent {
		private XmldecryptorCore obj;
		private object syncObj;
		private string rtk;
    private bool rtk_pass;
    static private readonly object licenseManagerLock = new object();
    private System.ComponentModel.License lob = null;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1801:ReviewUnusedParameters")]
    private static Object GetHttpContextBase() {
      return null;
    }
    private static Object GetHttpContext() {
      try {
        return httpCtx != null ? httpCtx : GetHttpContextBase();
      } catch {
        return null;
      }
    }
    private static Object httpCtx = null;
    #region method signatures for the Async methods

    private string asyncMethodName = "";
    #endregion

		
		// property method declarations
    
    #region Property SyncRoot Support

    [BrowsableAttribute(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      get { return obj.GetSyncRoot(); }
      set { ((ComponentCore)obj).SetSyncRoot(value);}
    }
		#endregion
	
	
    #region Events

    /// <summary>
    /// An event handler for the SupercoreIntercept event.
    /// </summary>
    public delegate void OnSupercoreInterceptHandler (object sender, XmldecryptorSupercoreInterceptEventArgs e);

    /// <summary>
    ///  Allows to work with underlying SBB component.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)] 
    public void FireSupercoreIntercept (int opId, string id, object sbbObj) {
      if (OnSupercoreIntercept != null) {
        XmldecryptorSupercoreInterceptEventArgs e = new XmldecryptorSupercoreInterceptEventArgs();
        e.Charset = obj.GetCharset();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;
        try {
          OnSupercoreIntercept(this, e);
        } catch (Exception ex) {
					CoreException coreEx = new CoreException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          if (OnError != null) {
            XmldecryptorErrorEventArgs ev = new XmldecryptorErrorEventArgs();
            ev._ErrorCode = coreEx.GetErrorCode();
            ev._Description = coreEx.GetDescription();
            OnError(this, ev);
          }
          ((ComponentCore)obj).HandleEventException(coreEx);
        }
      }
    }
    
    /// <summary>
    /// An event handler for the DecryptionInfoNeeded event.
    /// </summary>
    public delegate void OnDecryptionInfoNeededHandler (object sender, XmldecryptorDecryptionInfoNeededEventArgs e);

    /// <summary>
    ///  Requests decryption information from the application.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)] 
    public void FireDecryptionInfoNeeded (bool[] cancelDecryption) {
      if (OnDecryptionInfoNeeded != null) {
        XmldecryptorDecryptionInfoNeededEventArgs e = new XmldecryptorDecryptionInfoNeededEventArgs();
        e.Charset = obj.GetCharset();
        e._CancelDecryption = cancelDecryption[0];
        try {
          OnDecryptionInfoNeeded(this, e);
        } catch (Exception ex) {
					CoreException coreEx = new CoreException(ex, -1, "An unhandled error occurred in the DecryptionInfoNeeded event handler: " + ex.Message);
          if (OnError != null) {
            XmldecryptorErrorEventArgs ev = new XmldecryptorErrorEventArgs();
            ev._ErrorCode = coreEx.GetErrorCode();
            ev._Description = coreEx.GetDescription();
            OnError(this, ev);
          }
          ((ComponentCore)obj).HandleEventException(coreEx);
        }
        cancelDecryption[0] = e._CancelDecryption;
      }
    }
    
    /// <summary>
    /// An event handler for the Error event.
    /// </summary>
    public delegate void OnErrorHandler (object sender, XmldecryptorErrorEventArgs e);

    /// <summary>
    ///  Information about errors during signing.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)] 
    public void FireError (int errorCode, string description) {
      if (OnError != null) {
        XmldecryptorErrorEventArgs e = new XmldecryptorErrorEventArgs();
        e.Charset = obj.GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          OnError(this, e);
        } catch (Exception ex) {
					CoreException coreEx = new CoreException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          ((ComponentCore)obj).HandleEventException(coreEx);
        }
      }
    }
    
    /// <summary>
    /// An event handler for the ExternalDecrypt event.
    /// </summary>
    public delegate void OnExternalDecryptHandler (object sender, XmldecryptorExternalDecryptEventArgs e);

    /// <summary>
    ///  Handles remote or external decryption.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)] 
    public void FireExternalDecrypt (string operationId, string algorithm, string pars, string encryptedData, string[] data) {
      if (OnExternalDecrypt != null) {
        XmldecryptorExternalDecryptEventArgs e = new XmldecryptorExternalDecryptEventArgs();
        e.Charset = obj.GetCharset();
        e._OperationId = operationId;
        e._Algorithm = algorithm;
        e._Pars = pars;
        e._EncryptedData = encryptedData;
        e._Data = data[0];
        try {
          OnExternalDecrypt(this, e);
        } catch (Exception ex) {
					CoreException coreEx = new CoreException(ex, -1, "An unhandled error occurred in the ExternalDecrypt event handler: " + ex.Message);
          if (OnError != null) {
            XmldecryptorErrorEventArgs ev = new XmldecryptorErrorEventArgs();
            ev._ErrorCode = coreEx.GetErrorCode();
            ev._Description = coreEx.GetDescription();
            OnError(this, ev);
          }
          ((ComponentCore)obj).HandleEventException(coreEx);
        }
        data[0] = e._Data;
      }
    }
    
    /// <summary>
    /// An event handler for the Notification event.
    /// </summary>
    public delegate void OnNotificationHandler (object sender, XmldecryptorNotificationEventArgs e);

    /// <summary>
    ///  This event notifies the application about an underlying control flow event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)] 
    public void FireNotification (string eventID, string eventParam) {
      if (OnNotification != null) {
        XmldecryptorNotificationEventArgs e = new XmldecryptorNotificationEventArgs();
        e.Charset = obj.GetCharset();
        e._EventID = eventID;
        e._EventParam = eventParam;
        try {
          OnNotification(this, e);
        } catch (Exception ex) {
					CoreException coreEx = new CoreException(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (OnError != null) {
            XmldecryptorErrorEventArgs ev = new XmldecryptorErrorEventArgs();
            ev._ErrorCode = coreEx.GetErrorCode();
            ev._Description = coreEx.GetDescription();
            OnError(this, ev);
          }
          ((ComponentCore)obj).HandleEventException(coreEx);
        }
      }
    }
    
    /// <summary>
    /// An event handler for the SaveExternalData event.
    /// </summary>
    public delegate void OnSaveExternalDataHandler (object sender, XmldecryptorSaveExternalDataEventArgs e);

    /// <summary>
    ///  Request to save decrypted external data.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)] 
    public void FireSaveExternalData (byte[] externalData) {
      if (OnSaveExternalData != null) {
        XmldecryptorSaveExternalDataEventArgs e = new XmldecryptorSaveExternalDataEventArgs();
        e.Charset = obj.GetCharset();
        e._ExternalData = externalData;
        try {
          OnSaveExternalData(this, e);
        } catch (Exception ex) {
					CoreException coreEx = new CoreException(ex, -1, "An unhandled error occurred in the SaveExternalData event handler: " + ex.Message);
          if (OnError != null) {
            XmldecryptorErrorEventArgs ev = new XmldecryptorErrorEventArgs();
            ev._ErrorCode = coreEx.GetErrorCode();
            ev._Description = coreEx.GetDescription();
            OnError(this, ev);
          }
          ((ComponentCore)obj).HandleEventException(coreEx);
        }
      }
    }
    
    #region DecryptCompleted event delegate and event declarations
    /// <summary>
    /// An event handler for the DecryptCompleted event.
    /// </summary>
    public delegate void OnDecryptCompletedHandler(object sender, XmldecryptorAsyncCompletedEventArgs e);
    /// <summary>
    /// Passed as an argument to the DecryptCompleted event handler (<see cref="XmldecryptorAsyncCompletedEventArgs"/>).
    /// </summary>
    public event OnDecryptCompletedHandler DecryptCompleted;
    #endregion

    /// <summary>
    ///  Allows to work with underlying SBB component.
    /// </summary>
    [System.ComponentModel.Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept; 
    /// <summary>
    ///  Requests decryption information from the application.
    /// </summary>
    [System.ComponentModel.Description("Requests decryption information from the application.")]
    public event OnDecryptionInfoNeededHandler OnDecryptionInfoNeeded; 
    /// <summary>
    ///  Information about errors during signing.
    /// </summary>
    [System.ComponentModel.Description("Information about errors during signing.")]
    public event OnErrorHandler OnError; 
    /// <summary>
    ///  Handles remote or external decryption.
    /// </summary>
    [System.ComponentModel.Description("Handles remote or external decryption.")]
    public event OnExternalDecryptHandler OnExternalDecrypt; 
    /// <summary>
    ///  This event notifies the application about an underlying control flow event.
    /// </summary>
    [System.ComponentModel.Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification; 
    /// <summary>
    ///  Request to save decrypted external data.
    /// </summary>
    [System.ComponentModel.Description("Request to save decrypted external data.")]
    public event OnSaveExternalDataHandler OnSaveExternalData; 
    #endregion

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				MyDispose();
			}
		}

    public Xmldecryptor() : this(null, null) {
    }

    public Xmldecryptor(string rtk) : this(null, rtk) {
    }

    public Xmldecryptor(IContainer container) : this(container, null) {
    }


    public Xmldecryptor(IContainer container, string rtk) {
      if (container != null) container.Add(this as IComponent);
      LicenseRuntime.Initialize();
      try {
        syncObj = new object();
        obj = new XmldecryptorCore(this, syncObj);
        obj.SetEncoding("");
        obj.SetInputFile("");
        obj.SetOutputFile("");
        obj.SetXMLElement("");
      } catch (CoreException) {
      }
        

      if (LicenseContextInfo.IsPreLicensed()) {
        rtk_pass = true;
        return;
      }
      if (rtk != null) {
        this.rtk = rtk;
        LicenseValidator.Check(786, typeof(Xmldecryptor), rtk);
        rtk_pass = true;
        LicenseRuntime.SetKey(rtk);
        return;
      }


    }

    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }
		
    // Method declarations
    
    #region Method Decrypt	
	
    /// <summary>
    /// Performs decryption of the XML file.
    /// </summary>
    public void Decrypt() {
      if (!rtk_pass) {
        LicenseValidator.Check(786, typeof(Xmldecryptor), rtk);
        rtk_pass = true;
      }
      try {
        obj.Decrypt();
      } catch (CoreException ex) {
        throw new SecureBlackboxXmldecryptorException(ex);
      }
    }

	
    #endregion

    #region Async Methods

    /// <summary>
    /// Performs decryption of the XML file.
    /// </summary>
    public Task DecryptAsync() {
      if (!rtk_pass) {
        LicenseValidator.Check(786, typeof(Xmldecryptor), rtk);
        rtk_pass = true;
      }
      if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      asyncMethodName = "DecryptAsync";
      Action asyncMethod = () => {
        CoreException asyncException = null;
        try {
          obj.Decrypt();
        } 
        catch (CoreException e) {
          asyncException = e;
        } 
        finally {
          asyncMethodName = "";
          if (DecryptCompleted != null) {
            XmldecryptorAsyncCompletedEventArgs e = new XmldecryptorAsyncCompletedEventArgs();
            if (asyncException != null) {
              e._ErrorCode = asyncException.GetErrorCode();
              e._Description = asyncException.GetDescription();
            }
            DecryptCompleted(this, e);
          }
        }
        return;
      };
      return Task.Factory.StartNew(asyncMethod);
    }
    #endregion
	
    

    // property accessors

    #region Property RuntimeLicense Support
		
    /// <summary>
    /// A design-time placeholder for a royalty key.
    /// </summary> 
    [Browsable(false)]
    [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [System.ComponentModel.Category("XMLDecryptor")]
    public string RuntimeLicense {
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int pos = 0;
          rtk = LicenseValidator.GetRuntimeKey(786, typeof(Xmldecryptor), ref pos);
        } catch (Exception) {
        }
        if (!String.IsNullOrEmpty(rtk))
          LicenseRuntime.SetKey(rtk);
        if (rtk != null)  return rtk;
        return "";
      }
      set {
        if (value == "-") {
          rtk = null;
          LicenseRuntime.SetKey("");
          return;
        }
        if (value != null && value.Length > 0) {
          rtk = value;
          LicenseRuntime.SetKey(rtk);
        }
      }
    }
    #endregion


    #region Config Method Support
		
    /// <summary>Provides access to configuration settings.</summary>
    public string Config(string configurationString) {
      if (!rtk_pass) {
        LicenseValidator.Check(786, typeof(Xmldecryptor), rtk);
        rtk_pass = true;
      }
      if (configurationString == "NodeID")
        return NodeInfo.GetNodeId();
      try {
        return obj.Config(configurationString);
      } catch (CoreException ex) {
        throw new SecureBlackboxXmldecryptorException(ex);
      }
    }
    #endregion


    #region Property ExternalCrypto Support		
	
    /// <summary> An external cryptography provider object. </summary>
    /// <remarks>Use an <see cref="ExternalCrypto"/> object to configure Xmldecryptor's cryptographic operations. See 
    /// <see cref="ExternalCrypto"/> for information about how to configure this parameter and what events are fired by the class.</remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [System.ComponentModel.Description("Provides access to external signing and DC parameters.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    [Browsable(true)]
    [ReadOnly(true)]
    public ExternalCrypto ExternalCrypto { 
      get {
        try {
	        ExternalCryptoCore val = obj.GetExternalCrypto();
          return (val == null) ? null : new ExternalCrypto(val);
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
    }
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() {
      return false;
    }
    #endregion

		
    #region Property KeyDecryptionCertificate Support		
	
    /// <summary> The certificate used to decrypt a session key. </summary>
    /// <remarks>This is a run-time only property.</remarks>
    ///
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Description("The certificate used to decrypt a session key.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    public Certificate KeyDecryptionCertificate {
      get {
        try {
	        CertificateCore val = obj.GetKeyDecryptionCertificate();
          return (val == null) ? null : new Certificate(val);
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
		
      set {
        try {
	        obj.SetKeyDecryptionCertificate(value != null ? value.Unwrap() : null);
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
    }
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeKeyDecryptionCertificate() {
      return KeyDecryptionCertificate != null;
    }
    #endregion    
    

		
    #region Property KeyInfo Support		
    /// <summary> A collection of KeyInfo items found in the KeyInfo element. </summary>
    ///
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    [System.ComponentModel.Description("A collection of KeyInfo items found in the KeyInfo element.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    public XMLKeyInfoItemList KeyInfo {
      get {
        try {
          XMLKeyInfoItemListCore val;
          val = obj.GetKeyInfo();
          return (val == null) ? null : new XMLKeyInfoItemList(val, true, 0);
        }
        catch (CoreException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    #endregion
    
		

		
    #region Property KeyInfoCertificates Support		
    /// <summary> A collection of certificates found in the KeyInfo element. </summary>
    ///
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    [System.ComponentModel.Description("A collection of certificates found in the KeyInfo element.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    public CertificateList KeyInfoCertificates {
      get {
        try {
          CertificateListCore val;
          val = obj.GetKeyInfoCertificates();
          return (val == null) ? null : new CertificateList(val, true, 0);
        }
        catch (CoreException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    #endregion
    
		

		
    #region Property XPathNamespaces Support		
	
    /// <summary> Specifies namespaces for XPath expressions. </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [System.ComponentModel.Description("Specifies namespaces for XPath expressions.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    [Browsable(true)]
    public XMLNamespaceList XPathNamespaces {
      get {
        try {
	        XMLNamespaceListCore val = obj.GetXPathNamespaces();
          return (val == null) ? null : new XMLNamespaceList(val, false, 0);
        }
        catch(CoreException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
		
      set {
        try {
	        obj.SetXPathNamespaces(value != null ? (XMLNamespaceListCore) value.GetUnderlyingObject() : null);
        }
        catch(CoreException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeXPathNamespaces() {
      return false;
    }
    #endregion
    

		
    #region Property DecryptionKey Support		
	
    /// <summary> The symmetric (session) key used to encrypt the data. </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [System.ComponentModel.Description("The symmetric (session) key used to encrypt the data.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    public byte[] DecryptionKey {
      get {
        try {
          return (byte[]) obj.GetDecryptionKey();
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
		
      set {
        try {
          obj.SetDecryptionKey(value != null ? (byte[]) value.Clone() : null);
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
    }
    #endregion
		

		
    #region Property Encoding Support		
	
    /// <summary> Specifies XML encoding. </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [System.ComponentModel.Description("Specifies XML encoding.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    public string Encoding {
      get {
        try {
          return (string) obj.GetEncoding();
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
		
      set {
        try {
          obj.SetEncoding((string) value);
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
    }
    #endregion

		

		
    #region Property EncryptedDataType Support		
    /// <summary> Defines the type of data being encrypted. </summary>
    /// <remarks>A read-only property.</remarks>
    [DefaultValue(XmldecryptorEncryptedDataTypes.cxedtElement)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Description("Defines the type of data being encrypted.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    [ReadOnly(true)]
    public XmldecryptorEncryptedDataTypes EncryptedDataType {
      get {
        try {
          return (XmldecryptorEncryptedDataTypes) obj.GetEncryptedDataType();
        }
        catch (CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
		
    }
    #endregion
    

		
    #region Property EncryptionMethod Support		
    /// <summary> The encryption method used to encrypt the document. </summary>
    /// <remarks>A read-only property.</remarks>
    [DefaultValue("AES256")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Description("The encryption method used to encrypt the document.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    [ReadOnly(true)]
    public string EncryptionMethod {
      get {
        try {
          return (string) obj.GetEncryptionMethod();
        }
        catch (CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
		
    }
    #endregion
    

		
    #region Property EncryptKey Support		
	
    /// <summary> Specifies if the encryption key is encrypted. </summary>
    [DefaultValue(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Description("Specifies if the encryption key is encrypted.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    [ReadOnly(true)]
    public bool EncryptKey {
      get {
        try {
          return (bool) obj.GetEncryptKey();
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
		
    }
    #endregion
    

		
    #region Property ExternalData Support		
	
    /// <summary> The data that should be encrypted. </summary>
    /// <remarks>Use the <see cref="ExternalData"/> property to pass the data to the component in the byte[] form.
    ///  It is otherwise similar to <see cref="InputStream"/>.</remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [System.ComponentModel.Description("The data that should be encrypted.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    public byte[] ExternalData {
      get {
        try {
          return (byte[]) obj.GetExternalData();
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
		
      set {
        try {
          obj.SetExternalData(value != null ? (byte[]) value.Clone() : null);
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
    }
    #endregion
		

		
    #region Property InputBytes Support		
    /// <summary> Use this property to pass the input to component in the byte array form. </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [System.ComponentModel.Description("Use this property to pass the input to component in the byte array form.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    public byte[] InputBytes {
      get {
        try {
          return (byte[]) obj.GetInputBytes();
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
		
      set {
        try {
          obj.SetInputBytes(value != null ? (byte[]) value.Clone() : null);
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
    }
    #endregion
    

		
    #region Property InputFile Support		
	
    /// <summary> The XML file to be decrypted. </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [System.ComponentModel.Description("The XML file to be decrypted.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    public string InputFile {
      get {
        try {
          return (string) obj.GetInputFile();
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
		
      set {
        try {
          obj.SetInputFile((string) value);
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
    }
    #endregion
    

		
    #region Property InputStream Support		
    /// <summary> Stream containing the XML document. </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(null)]
    [Browsable(false)]
    [System.ComponentModel.Description("Stream containing the XML document.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    public Stream InputStream {
      get {
        try {
          return (Stream) obj.GetInputStream();
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
		
      set {
        try {
          obj.SetInputStream(value);
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
    }
    #endregion

		
    #region Property KeyDecryptionKey Support		
	
    /// <summary> The symmetric key used to decrypt a session key. </summary>
    /// <remarks>This property is used to decrypt a session key that was encrypted using a shared (secret) symmetric key.</remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [System.ComponentModel.Description("The symmetric key used to decrypt a session key.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    public byte[] KeyDecryptionKey {
      get {
        try {
          return (byte[]) obj.GetKeyDecryptionKey();
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
		
      set {
        try {
          obj.SetKeyDecryptionKey(value != null ? (byte[]) value.Clone() : null);
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
    }
    #endregion
		

		
    #region Property KeyEncryptionType Support		
    /// <summary> Defines how the session key is encrypted. </summary>
    /// <remarks>A read-only property.</remarks>
    [DefaultValue(XmldecryptorKeyEncryptionTypes.cxetKeyTransport)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Description("Defines how the session key is encrypted.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    [ReadOnly(true)]
    public XmldecryptorKeyEncryptionTypes KeyEncryptionType {
      get {
        try {
          return (XmldecryptorKeyEncryptionTypes) obj.GetKeyEncryptionType();
        }
        catch (CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
		
    }
    #endregion
    

		
    #region Property KeyTransportMethod Support		
    /// <summary> Defines how the session key is encrypted. </summary>
    /// <remarks>A read-only property.</remarks>
    [DefaultValue(XmldecryptorKeyTransportMethods.cxktRSA15)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Description("Defines how the session key is encrypted.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    [ReadOnly(true)]
    public XmldecryptorKeyTransportMethods KeyTransportMethod {
      get {
        try {
          return (XmldecryptorKeyTransportMethods) obj.GetKeyTransportMethod();
        }
        catch (CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
		
    }
    #endregion
    

		
    #region Property KeyWrapMethod Support		
	
    /// <summary> The key wrap method used to encrypt the session key. </summary>
    /// <remarks>A read-only property.</remarks>
    [DefaultValue("Cammelia256")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Description("The key wrap method used to encrypt the session key.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    [ReadOnly(true)]
    public string KeyWrapMethod {
      get {
        try {
          return (string) obj.GetKeyWrapMethod();
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
		
    }
    #endregion
		

		
    #region Property OutputBytes Support		
	
    /// <summary> Use this property to read the output the component object has produced. </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [System.ComponentModel.Description("Use this property to read the output the component object has produced.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    [ReadOnly(true)]
    public byte[] OutputBytes {
      get {
        try {
          return (byte[]) obj.GetOutputBytes();
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
		
    }
    #endregion
    

		
    #region Property OutputFile Support		
	
    /// <summary> Defines where to save the decrypted XML document. </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [System.ComponentModel.Description("Defines where to save the decrypted XML document.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    public string OutputFile {
      get {
        try {
          return (string) obj.GetOutputFile();
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
		
      set {
        try {
          obj.SetOutputFile((string) value);
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
    }
    #endregion
    

		
    #region Property OutputStream Support		
    /// <summary> The stream where to write the decrypted XML document to. </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(null)]
    [Browsable(false)]
    [System.ComponentModel.Description("The stream where to write the decrypted XML document to.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    public Stream OutputStream {
      get {
        try {
          return (Stream) obj.GetOutputStream();
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
		
      set {
        try {
          obj.SetOutputStream(value);
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
    }
    #endregion

		
    #region Property UseGCM Support		
	
    /// <summary> Indicates if GCM mode was enabled. </summary>
    [DefaultValue(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Description("Indicates if GCM mode was enabled.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    [ReadOnly(true)]
    public bool UseGCM {
      get {
        try {
          return (bool) obj.GetUseGCM();
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
		
    }
    #endregion
    

		
    #region Property XMLElement Support		
	
    /// <summary> Defines the XML element to decrypt. </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [System.ComponentModel.Description("Defines the XML element to decrypt.")]
    [System.ComponentModel.Category("XMLDecryptor")]
    public string XMLElement {
      get {
        try {
          return (string) obj.GetXMLElement();
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
		
      set {
        try {
          obj.SetXMLElement((string) value);
        }
        catch(CoreException ex) {
          throw new SecureBlackboxXmldecryptorException(ex);
        }
      }
    }
    #endregion
  }
}
