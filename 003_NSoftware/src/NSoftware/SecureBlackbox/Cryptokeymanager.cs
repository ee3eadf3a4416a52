/*
 * Exposes key generation, key derivation, import, export and key-parameter access as a disposable
 * component that forwards every call to one inner sbx200be object. Each public method starts with
 * the same guard: if rtk_pass is still false, it calls sbx200c.a with code 401 and the stored rtk,
 * then sets the flag. After that it calls obj and rethrows sbx200n as
 * SecureBlackboxCryptokeymanagerException. Events run the other way: each Fire method builds event
 * args, copies in obj's charset and sends handler exceptions to OnError and to obj. The two async
 * methods share asyncMethodName, so only one of them can run at a time on an instance.
 */
using nsoftware;

using System;
using System.ComponentModel;
using System.IO;
using System.Security;
using System.Threading.Tasks;
namespace nsoftware.SecureBlackbox {
	public class Cryptokeymanager: IDisposable, sbx200bd, sbx200p {
		
	    [Description("Runtime license key (derived automatically from the development license).")]
	    [Category("CryptoKeyManager")]
	    [Browsable(false)]
	    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	    [DefaultValueAttribute("")]
	    public string RuntimeLicense { 
	      // Returns the cached rtk when it is non-empty. Otherwise it asks sbx200c.a for a value,
	      // ignoring any exception, and passes a non-empty result to sbx200f.a. It returns ""
	      // rather than null, so callers never see null.
	      get { 
	        if (rtk != null && rtk.Length > 0) 
	          return rtk; 
	        try {
	          int nid = 0;
	          // nid is required by the ref signature, but its value is never read afterwards.
	          rtk = sbx200c.a(401, typeof(Cryptokeymanager), ref nid);
	        } catch (Exception) {}
	        if (!String.IsNullOrEmpty(rtk))
	          sbx200f.a(rtk);

	        return rtk == null ? "" : rtk; 
	      } 

	      // The exact string "-" clears rtk and passes "" to sbx200f.a. Null or empty input is
	      // ignored and leaves rtk unchanged. Any other value is stored and passed on. None of
	      // these branches touches rtk_pass.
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
	    /// Each handler type matches one event below, and the two Completed handlers share the same
	    /// async-completion args type.
	    /// </summary>
	    public delegate void OnSupercoreInterceptHandler(object sender, CryptokeymanagerSupercoreInterceptEventArgs e);
	    public delegate void OnErrorHandler(object sender, CryptokeymanagerErrorEventArgs e);
	    public delegate void OnNotificationHandler(object sender, CryptokeymanagerNotificationEventArgs e);
	    public delegate void OnPasswordNeededHandler(object sender, CryptokeymanagerPasswordNeededEventArgs e);
	    public delegate void OnDeriveKeyCompletedHandler(object sender, CryptokeymanagerAsyncCompletedEventArgs e);
	    public delegate void OnGenerateCompletedHandler(object sender, CryptokeymanagerAsyncCompletedEventArgs e);
			
	    private static readonly Object licenseManagerLock = new Object( );
	    private static Object httpCtx = (object)null;
    
	    private static object GetHttpContextBase()
	    {
		    return null;
	    }

	    private static object GetHttpContext()
	    {
		    try
		    {
			    // GetHttpContextBase always returns null, so this returns httpCtx when it is set
			    // and null otherwise.
			    return Cryptokeymanager.httpCtx != null ? Cryptokeymanager.httpCtx : Cryptokeymanager.GetHttpContextBase();
		    }
		    catch
		    {
			    return (object)null;
		    }
	    }

	    /// <summary>
	    /// Every property and method forwards to this object, which receives this instance and
	    /// syncObj. If its construction throws sbx200n, the constructor swallows the error and obj
	    /// stays null.
	    /// </summary>
	    private sbx200be obj;
	    private Object syncObj;

	    /// <summary>
	    /// Holds the runtime license string passed to the constructor or set through
	    /// RuntimeLicense.
	    /// </summary>
	    private String rtk;
	    /// <summary>
	    /// Becomes true once the code-401 call has run or sbx200r.d() has returned true. Every
	    /// public method checks it before calling obj.
	    /// </summary>
	    private bool rtk_pass;

	    private System.ComponentModel.License lob;

	    /// <summary>
	    /// Empty when no async call is pending; otherwise it holds the name of the running async
	    /// method.
	    /// </summary>
	    private string asyncMethodName = "";

			/// <summary>
			/// All three convenience constructors delegate to the (container, rtk) constructor,
			/// passing null for whatever they do not take.
			/// </summary>
			public Cryptokeymanager() : this((IContainer)null, (String)null) {}

	    public Cryptokeymanager(String rtk) : this((IContainer)null, rtk) {}

	    public Cryptokeymanager(IContainer container) : this(container, (String)null) {}

	    /// <summary>
	    /// Runs in a fixed order: register with the container, call sbx200f.a(), create syncObj and
	    /// obj, then handle the license. If neither branch below applies, rtk_pass stays false and
	    /// the first method call performs the code-401 call instead.
	    /// </summary>
	    public Cryptokeymanager(IContainer container, String rtk)
	    {
        if (container != null)
          container.Add(this as IComponent);

		    sbx200f.a();

	      try {
	        syncObj = new Object();
	        obj = new sbx200be(this, syncObj);
	      } catch (sbx200n) {
	      }

	      // When sbx200r.d() is true, the rtk argument is ignored entirely and is neither stored
	      // nor registered.
	      if (sbx200r.d())
	      {
	        rtk_pass = true;
	        return;
	      }

	      // A non-null rtk, including an empty one, is stored and registered here so later method
	      // calls skip their own code-401 call.
	      if (rtk != null)
	      {
	        this.rtk = rtk;
	        sbx200c.a(401, typeof (Cryptokeymanager), (object) rtk);
	        rtk_pass = true;
	        sbx200f.a(rtk);
	        return;
	      }
			}
	    
	    /// <summary>
	    /// lob is disposed and cleared, but obj is only disposed, so a second Dispose call reaches
	    /// obj.Dispose again.
	    /// </summary>
	    private void MyDispose()
	    {
        if (lob != null)
        {
          lob.Dispose();
          lob = null;
        }
        if (obj != null)
          obj.Dispose();

	    }

	    /// <summary>
	    /// With disposing false nothing is released. The public Dispose passes true and then
	    /// suppresses finalization.
	    /// </summary>
	    protected virtual void Dispose(bool disposing)
	    {
		    if (!disposing)
			    return;

		    MyDispose();
	    }
			
	    public void Dispose()
	    {
		    this.Dispose(true);
		    GC.SuppressFinalize((object) this);
	    }
			[Description("Allows to work with underlying SBB component.")]
			public event OnSupercoreInterceptHandler OnSupercoreIntercept;
			[Description("Informs about an error during an operation.")]
			public event OnErrorHandler OnError;
			[Description("This event notifies the application about an underlying control flow event.")]
			public event OnNotificationHandler OnNotification;
			[Description("This event is fired when a decryption password is needed.")]
			public event OnPasswordNeededHandler OnPasswordNeeded;
			public event OnDeriveKeyCompletedHandler DeriveKeyCompleted;
			public event OnGenerateCompletedHandler GenerateCompleted;

			[Description("Gets or sets an object that can be used to synchronize access to this component.")]
			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			public Object SyncRoot { 
				// Both accessors forward to obj, so the lock object actually in use lives there
				// rather than in syncObj.
				get { return obj.ft(); } 
				set { obj.h(value); }
			}
			 
			[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null)
			{
				CryptokeymanagerSupercoreInterceptEventArgs e = new CryptokeymanagerSupercoreInterceptEventArgs();
				e.Charset = obj.ar(); 
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try
				{
					OnSupercoreIntercept(this, e);
				}
				catch(Exception ex)
				{
					sbx200n eex = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError != null) {
						CryptokeymanagerErrorEventArgs err = new CryptokeymanagerErrorEventArgs();
						err._ErrorCode = eex.a();
						err._Description = eex.b();
						// OnError is raised directly here rather than through FireError, so an
						// exception from the OnError handler is not caught by this block.
						OnError(this, err);
					}
					obj.a(eex);
				}
			}
      }		 
			[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null)
			{
				CryptokeymanagerErrorEventArgs e = new CryptokeymanagerErrorEventArgs();
				e.Charset = obj.ar(); 
				e._ErrorCode = errorCode;
				e._Description = description;
				try
				{
					OnError(this, e);
				}
				catch(Exception ex)
				{
					sbx200n eex = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.a(eex);
				}
			}
      }		 
			[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null)
			{
				CryptokeymanagerNotificationEventArgs e = new CryptokeymanagerNotificationEventArgs();
				e.Charset = obj.ar(); 
				e._EventID = eventID;
				e._EventParam = eventParam;
				try
				{
					OnNotification(this, e);
				}
				catch(Exception ex)
				{
					sbx200n eex = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null) {
						CryptokeymanagerErrorEventArgs err = new CryptokeymanagerErrorEventArgs();
						err._ErrorCode = eex.a();
						err._Description = eex.b();
						OnError(this, err);
					}
					obj.a(eex);
				}
			}
      }		 
			[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePasswordNeeded(string neededFor, string[] password, bool[] cancel) {
			if (OnPasswordNeeded != null)
			{
				CryptokeymanagerPasswordNeededEventArgs e = new CryptokeymanagerPasswordNeededEventArgs();
				e.Charset = obj.ar(); 
				e._NeededFor = neededFor;
				e._Password = password[0];
				e._Cancel = cancel[0];
				try
				{
					OnPasswordNeeded(this, e);
				}
				catch(Exception ex)
				{
					sbx200n eex = new sbx200n(ex, -1, "An unhandled error occurred in the PasswordNeeded event handler: " + ex.Message);
					if (OnError != null) {
						CryptokeymanagerErrorEventArgs err = new CryptokeymanagerErrorEventArgs();
						err._ErrorCode = eex.a();
						err._Description = eex.b();
						OnError(this, err);
					}
					obj.a(eex);
				}
				// The values are written back even when the handler threw. For example, a handler
				// that sets Password to "p" and then throws still returns "p" in password[0].
				password[0] = e._Password;
				cancel[0] = e._Cancel;
			}
    }

    /* Property Certificate*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("A container for the certificate object.")]
    [Category("CryptoKeyManager")]
    [Browsable(false)]
    public  Certificate Certificate
    {      
      get
      {
        try 
        {  
          // Each read wraps a non-null result in a new Certificate, so two reads return distinct
          // wrapper objects.
          sbx200w ret = obj.h();
          return (ret != null ? new Certificate(ret) : null);
        }
        catch(sbx200n ex)
        {
          throw new SecureBlackboxCryptokeymanagerException(ex);
        }
      }
      set
      {
        try
        {
            // Assigning null passes null to obj.a rather than skipping the call.
            obj.a(value != null ? value.Unwrap() : null);
        }
        catch (sbx200n ex)
        {
            throw new SecureBlackboxCryptokeymanagerException(ex);
        }
      }
    }
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCertificate() {
			return this.Certificate != null;
		}

    /* Property Key*/
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The key object that the manager is currently working with.")]
    [Category("CryptoKeyManager")]
    [Browsable(false)]
    public  CryptoKey Key
    {      
      get
      {
        try 
        {  
          // Each read builds a fresh CryptoKey around the object obj returns, and null stays null.
          sbx200bf ret = obj.g();
          return (ret != null ? new CryptoKey(ret) : null);
        }
        catch(sbx200n ex)
        {
          throw new SecureBlackboxCryptokeymanagerException(ex);
        }
      }
      set
      {
        try
        {
            // The setter call resolves to a different obj.a overload than Certificate's setter
            // because the argument types differ.
            obj.a(value != null ? value.Unwrap() : null);
        }
        catch (sbx200n ex)
        {
            throw new SecureBlackboxCryptokeymanagerException(ex);
        }
      }
    }
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeKey() {
			return this.Key != null;
		}

    #region Methods

    public string Config(string configurationString)
    {
	    // This guard, repeated in every method below, runs the code-401 call at most once per
	    // instance. A constructor rtk or a true sbx200r.d() result skips it entirely.
	    if (!this.rtk_pass)
	    {
		    sbx200c.a(401, typeof (Cryptokeymanager), (object) this.rtk);
		    this.rtk_pass = true;
	    }
	    // Matches only the exact, case-sensitive string "NodeID", which is answered by sbx200d.a
	    // without calling obj.
	    if (configurationString == "NodeID")
		    return sbx200d.a();
	    try
	    {
		    return this.obj.ce(configurationString);
	    }
	    catch (sbx200n ex)
	    {
		    throw new SecureBlackboxCryptokeymanagerException(ex);
	    }
    }

    /// <summary>
    /// Runs synchronously on the calling thread, and an sbx200n failure is rethrown as the
    /// component's exception type.
    /// </summary>
    public void DeriveKey(int keyBits, string password, string salt)
    {
	    if (!this.rtk_pass)
	    {
		    sbx200c.a(401, typeof (Cryptokeymanager), (object) this.rtk);
		    this.rtk_pass = true;
	    }
	    try
	    {
							this.obj.a(keyBits, password, salt);
	    }
	    catch (sbx200n ex)
	    {
		    throw new SecureBlackboxCryptokeymanagerException(ex);
	    }
    }

	  /// <summary>
	  /// The busy check is shared with GenerateAsync. For example, calling GenerateAsync while this
	  /// call is pending throws InvalidOperationException naming "DeriveKeyAsync". The synchronous
	  /// methods do not check the flag.
	  /// </summary>
	  public Task DeriveKeyAsync(int keyBits, string password, string salt)
	  {
		  if (!this.rtk_pass)
		  {
			  sbx200c.a(401, typeof (Cryptokeymanager), (object) this.rtk);
			  this.rtk_pass = true;
		  }
		  if (!String.IsNullOrEmpty(asyncMethodName))
			  throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		  this.asyncMethodName = "DeriveKeyAsync";
		  // sbx200n failures are not thrown from the task. They are caught and reported through
		  // DeriveKeyCompleted, so the task still completes normally.
		  return Task.Factory.StartNew((Action) (() =>
		  {
			  sbx200n eex = (sbx200n) null;
			  try
			  {
								this.obj.a(keyBits, password, salt);
				  
			  }
			  catch (sbx200n ex)
			  {
				  eex = ex;
			  }
			  finally
			  {
				  // The flag is cleared before the event is raised, so a completion handler can
				  // start another async call.
				  this.asyncMethodName = "";
				  if (this.DeriveKeyCompleted != null)
				  {
					  CryptokeymanagerAsyncCompletedEventArgs e = new CryptokeymanagerAsyncCompletedEventArgs();
					  // On success, ErrorCode stays 0 and Description stays null, which is how a
					  // handler tells success from failure.
					  if (eex != null)
					  {
						  e._ErrorCode = eex.a();
						  e._Description = eex.b();
					  }
					  this.DeriveKeyCompleted((object) this, e);
				  }
			  }
		  }));
	  }

    /// <summary>
    /// Returns whatever byte array obj.b produces for the given format and keyType codes.
    /// </summary>
    public byte[] ExportBytes(int format, int keyType)
    {
	    if (!this.rtk_pass)
	    {
		    sbx200c.a(401, typeof (Cryptokeymanager), (object) this.rtk);
		    this.rtk_pass = true;
	    }
	    try
	    {
		    return this.obj.b(format, keyType);
	    }
	    catch (sbx200n ex)
	    {
		    throw new SecureBlackboxCryptokeymanagerException(ex);
	    }
    }

    /// <summary>
    /// Takes no arguments and acts only on state already held by obj.
    /// </summary>
    public void ExportToCert()
    {
	    if (!this.rtk_pass)
	    {
		    sbx200c.a(401, typeof (Cryptokeymanager), (object) this.rtk);
		    this.rtk_pass = true;
	    }
	    try
	    {
		    this.obj.z();
	    }
	    catch (sbx200n ex)
	    {
		    throw new SecureBlackboxCryptokeymanagerException(ex);
	    }
    }

    /// <summary>
    /// ExportToFile and ExportToStream pass the same format and keyType codes to two different
    /// obj.a overloads.
    /// </summary>
    public void ExportToFile(string filename, int format, int keyType)
    {
	    if (!this.rtk_pass)
	    {
		    sbx200c.a(401, typeof (Cryptokeymanager), (object) this.rtk);
		    this.rtk_pass = true;
	    }
	    try
	    {
		    this.obj.a(filename, format, keyType);
	    }
	    catch (sbx200n ex)
	    {
		    throw new SecureBlackboxCryptokeymanagerException(ex);
	    }
    }

    public void ExportToStream(Stream stream, int format, int keyType)
    {
	    if (!this.rtk_pass)
	    {
		    sbx200c.a(401, typeof (Cryptokeymanager), (object) this.rtk);
		    this.rtk_pass = true;
	    }
	    try
	    {
		    this.obj.a(stream, format, keyType);
	    }
	    catch (sbx200n ex)
	    {
		    throw new SecureBlackboxCryptokeymanagerException(ex);
	    }
    }

    /// <summary>
    /// The synchronous counterpart of GenerateAsync; it ignores asyncMethodName, so it can run
    /// while an async call is pending.
    /// </summary>
    public void Generate(string keyAlgorithm, string scheme, string schemeParams, int keyBits)
    {
	    if (!this.rtk_pass)
	    {
		    sbx200c.a(401, typeof (Cryptokeymanager), (object) this.rtk);
		    this.rtk_pass = true;
	    }
	    try
	    {
		    this.obj.a(keyAlgorithm, scheme, schemeParams, keyBits);
	    }
	    catch (sbx200n ex)
	    {
		    throw new SecureBlackboxCryptokeymanagerException(ex);
	    }
    }

	  /// <summary>
	  /// Shares the asyncMethodName guard with DeriveKeyAsync and, like it, reports sbx200n
	  /// failures through a completion event instead of the task.
	  /// </summary>
	  public Task GenerateAsync(string keyAlgorithm, string scheme, string schemeParams, int keyBits)
	  {
		  if (!this.rtk_pass)
		  {
			  sbx200c.a(401, typeof (Cryptokeymanager), (object) this.rtk);
			  this.rtk_pass = true;
		  }
		  if (!String.IsNullOrEmpty(asyncMethodName))
			  throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		  this.asyncMethodName = "GenerateAsync";
		  return Task.Factory.StartNew((Action) (() =>
		  {
			  sbx200n eex = (sbx200n) null;
			  try
			  {
								this.obj.a(keyAlgorithm, scheme, schemeParams, keyBits);
				  
			  }
			  catch (sbx200n ex)
			  {
				  eex = ex;
			  }
			  finally
			  {
				  // Cleared in finally so the guard reopens even when generation fails.
				  this.asyncMethodName = "";
				  if (this.GenerateCompleted != null)
				  {
					  CryptokeymanagerAsyncCompletedEventArgs e = new CryptokeymanagerAsyncCompletedEventArgs();
					  if (eex != null)
					  {
						  e._ErrorCode = eex.a();
						  e._Description = eex.b();
					  }
					  this.GenerateCompleted((object) this, e);
				  }
			  }
		  }));
	  }

    /// <summary>
    /// The byte form of the key-parameter lookup; GetKeyParamStr returns the same kind of lookup
    /// through obj.j.
    /// </summary>
    public byte[] GetKeyParam(string name)
    {
	    if (!this.rtk_pass)
	    {
		    sbx200c.a(401, typeof (Cryptokeymanager), (object) this.rtk);
		    this.rtk_pass = true;
	    }
	    try
	    {
		    return this.obj.i(name);
	    }
	    catch (sbx200n ex)
	    {
		    throw new SecureBlackboxCryptokeymanagerException(ex);
	    }
    }

    public string GetKeyParamStr(string name)
    {
	    if (!this.rtk_pass)
	    {
		    sbx200c.a(401, typeof (Cryptokeymanager), (object) this.rtk);
		    this.rtk_pass = true;
	    }
	    try
	    {
		    return this.obj.j(name);
	    }
	    catch (sbx200n ex)
	    {
		    throw new SecureBlackboxCryptokeymanagerException(ex);
	    }
    }

    /// <summary>
    /// The three Import methods take the same format, algorithm, scheme and keyType arguments and
    /// differ only in the source: a byte array, a file name or a stream.
    /// </summary>
    public void ImportBytes(byte[] value, int format, string keyAlgorithm, string scheme, string schemeParams, int keyType)
    {
	    if (!this.rtk_pass)
	    {
		    sbx200c.a(401, typeof (Cryptokeymanager), (object) this.rtk);
		    this.rtk_pass = true;
	    }
	    try
	    {
		    this.obj.a(value, format, keyAlgorithm, scheme, schemeParams, keyType);
	    }
	    catch (sbx200n ex)
	    {
		    throw new SecureBlackboxCryptokeymanagerException(ex);
	    }
    }

    /// <summary>
    /// Takes no arguments; like ExportToCert, it works on state held by obj.
    /// </summary>
    public void ImportFromCert()
    {
	    if (!this.rtk_pass)
	    {
		    sbx200c.a(401, typeof (Cryptokeymanager), (object) this.rtk);
		    this.rtk_pass = true;
	    }
	    try
	    {
		    this.obj.aa();
	    }
	    catch (sbx200n ex)
	    {
		    throw new SecureBlackboxCryptokeymanagerException(ex);
	    }
    }

    public void ImportFromFile(string filename, int format, string keyAlgorithm, string scheme, string schemeParams, int keyType)
    {
	    if (!this.rtk_pass)
	    {
		    sbx200c.a(401, typeof (Cryptokeymanager), (object) this.rtk);
		    this.rtk_pass = true;
	    }
	    try
	    {
		    this.obj.a(filename, format, keyAlgorithm, scheme, schemeParams, keyType);
	    }
	    catch (sbx200n ex)
	    {
		    throw new SecureBlackboxCryptokeymanagerException(ex);
	    }
    }

    public void ImportFromStream(Stream stream, int format, string keyAlgorithm, string scheme, string schemeParams, int keyType)
    {
	    if (!this.rtk_pass)
	    {
		    sbx200c.a(401, typeof (Cryptokeymanager), (object) this.rtk);
		    this.rtk_pass = true;
	    }
	    try
	    {
		    this.obj.a(stream, format, keyAlgorithm, scheme, schemeParams, keyType);
	    }
	    catch (sbx200n ex)
	    {
		    throw new SecureBlackboxCryptokeymanagerException(ex);
	    }
    }

    /// <summary>
    /// SetKeyParam and SetKeyParamStr reach different obj.a overloads only because value is byte[]
    /// in one and string in the other.
    /// </summary>
    public void SetKeyParam(string name, byte[] value)
    {
	    if (!this.rtk_pass)
	    {
		    sbx200c.a(401, typeof (Cryptokeymanager), (object) this.rtk);
		    this.rtk_pass = true;
	    }
	    try
	    {
		    this.obj.a(name, value);
	    }
	    catch (sbx200n ex)
	    {
		    throw new SecureBlackboxCryptokeymanagerException(ex);
	    }
    }

    public void SetKeyParamStr(string name, string valueStr)
    {
	    if (!this.rtk_pass)
	    {
		    sbx200c.a(401, typeof (Cryptokeymanager), (object) this.rtk);
		    this.rtk_pass = true;
	    }
	    try
	    {
		    this.obj.a(name, valueStr);
	    }
	    catch (sbx200n ex)
	    {
		    throw new SecureBlackboxCryptokeymanagerException(ex);
	    }
		}
		#endregion
  }
}
