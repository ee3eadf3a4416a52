/*
 * Wraps a certificate-storage core object in a .NET component: each public method checks the
 * runtime license, forwards to the core, and rethrows core failures as component exceptions. The
 * core calls back through the Fire methods, which fill event-args objects and raise the public
 * events. A handler exception becomes a pending core exception, reported through OnError first
 * except in FireError itself. OpenAsync and RefreshAsync run the same core calls on a task and
 * report the outcome through completion events, not exceptions. Both share one in-progress marker,
 * so only one async call runs at a time. Dispose releases the license object and the core.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing.Design;
using System.IO;
using System.Security;
using System.Threading.Tasks;

using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox
{
	///<summary>
	///Exception class for Certificatestorage.
	///</summary>
	[Serializable]
	public class SecureBlackboxCertificatestorageException : SecureBlackboxException 
	{

		public SecureBlackboxCertificatestorageException()
			: base() { }

		public SecureBlackboxCertificatestorageException(String msg)
			: base(msg) { }

		public SecureBlackboxCertificatestorageException(String msg, Exception e)
			: base(msg, e) { }

		/// <summary>
		/// Used by every wrapper member's catch block to turn a core failure into this
		/// component-specific exception type.
		/// </summary>
		internal SecureBlackboxCertificatestorageException(CoreException e)
			: base(e) { }

	}

	///<summary>The event args for Certificatestorage's SupercoreIntercept event.</summary>
	public class CertificatestorageSupercoreInterceptEventArgs :EventArgs
	{
		/// <summary>
		/// Filled by FireSupercoreIntercept before the handler runs; Charset comes from the core's
		/// current charset.
		/// </summary>
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;

		///<summary>Returns the internal operation ID.</summary>
		public int OpId
		{ 
			get{
				return _opId;
			} 
		}

		///<summary>Returns the identifier of the operation.</summary>
		public string Id
		{ 
			get{
				return _id;
			} 
		}

		///<summary>Returns the operation handle.</summary>
		public object Obj
		{ 
			get{
				return _obj;
			} 
		}

		///<summary>Returns and sets valid wire-format string encoding of text.</summary>
		public string Charset
		{ 
			get
			{
				return _charset;
			}
			// Unlike the other members, Charset is writable, so a handler can replace the value
			// the core supplied.
			set
			{
				_charset = value;
			}
		}

	}

	///<summary>The event args for Certificatestorage's Error event.</summary>
	public class CertificatestorageErrorEventArgs :EventArgs
	{
		internal string Charset;
		/// <summary>
		/// Set only by the Fire methods; the public properties below are read-only views of these
		/// fields.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;

		///<summary>Code of the occurred error.</summary>
		public int ErrorCode
		{ 
			get{
				return _ErrorCode;
			} 
		}

		///<summary>Textual description of the occurred error.</summary>
		public string Description
		{ 
			get{
				return _Description;
			} 
		}

	}

	///<summary>The event args for Certificatestorage's Notification event.</summary>
	public class CertificatestorageNotificationEventArgs :EventArgs
	{
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;

		///<summary>An identifier of the event.</summary>
		public string EventID
		{ 
			get{
				return _EventID;
			} 
		}

		///<summary>A parameter containing useful data associated with the event.</summary>
		public string EventParam
		{ 
			get{
				return _EventParam;
			} 
		}

	}

	///<summary>The event args for Certificatestorage's PasswordNeeded event.</summary>
	public class CertificatestoragePasswordNeededEventArgs :EventArgs
	{
		internal string Charset;
		internal string _NeededFor;
		/// <summary>
		/// Seeded from the caller's password[0] and copied back after the handler returns, so the
		/// handler's value reaches the core.
		/// </summary>
		internal string _Password;
		internal bool _Cancel;

		///<summary>A string that specifies for which operation the password is needed.</summary>
		public string NeededFor
		{ 
			get{
				return _NeededFor;
			} 
		}

		///<summary>The password.</summary>
		public string Password
		{ 
			get
			{
				return _Password;
			}
			// The handler supplies the password here; whatever is left in this field is returned
			// to the core, even when the handler throws.
			set
			{
				_Password = value;
			}
		}

		///<summary>The flag to cancel the operation.</summary>
		public bool Cancel
		{ 
			get
			{
				return _Cancel;
			}
			// Setting true is copied back to cancel[0] for the core to act on after the event.
			set
			{
				_Cancel = value;
			}
		}

	}

	///<summary>The event args for Certificatestorage's OpenCompleted event.</summary>
	public class CertificatestorageAsyncCompletedEventArgs :EventArgs
	{
		/// <summary>
		/// Left at 0 and null when the async operation caught no CoreException, so a zero code
		/// means success.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;

		///<summary>The error code (zero if the operation has completed successfully)</summary>
		public int ErrorCode
		{ 
			get{
				return _ErrorCode;
			} 
		}

		///<summary>The error message (if any)</summary>
		public string Description
		{ 
			get{
				return _Description;
			} 
		}

	}

	/// <summary>
	///  Provides unified access to a variety of different local-system certificate vaults and repositories.
	/// </summary>
	public class Certificatestorage : IDisposable, ICertificatestorageEventSink, ISupercoreInterceptSink
	{
		private static object GetHttpContextBase()
		{
			return null;
		}

		private static object GetHttpContext()
		{
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch {
				return null;
			}
		}

		/// <summary>
		/// Name of the async call currently running, or empty; shared by OpenAsync and RefreshAsync
		/// so a second call of either kind throws until the first clears it.
		/// </summary>
		string asyncMethodName = "";


		/// <summary>
		/// Core object that does the actual work; it stays null if its constructor threw a
		/// CoreException, since that exception is swallowed below.
		/// </summary>
		CertificatestorageCore obj;
		/// <summary>
		/// Lock object handed to the core at construction; SyncRoot can later replace the core's
		/// root.
		/// </summary>
		object syncObj;
		string rtk;
		/// <summary>
		/// True once licensing has passed, either at construction or after the first successful
		/// CheckKey in a method; while false, every method rechecks.
		/// </summary>
		bool rtk_pass;
		static object httpCtx = null;
		static readonly object licenseManagerLock = new object();
		/// <summary>
		/// License object disposed and cleared by MyDispose.
		/// </summary>
		System.ComponentModel.License lob = null;

		/// <summary>
		/// All shorter constructors funnel into the (container, key) constructor, passing null for
		/// whatever is omitted.
		/// </summary>
		public Certificatestorage() : this((IContainer)null, (String)null) { }

		public Certificatestorage(String rtk) : this((IContainer)null, rtk) { }

		public Certificatestorage(IContainer container) : this(container, (String)null) { }

		/// <summary>
		/// Registers with the container, resets the license store, builds the core, then settles
		/// licensing: royalty-free mode passes at once; a supplied key is checked and stored; with
		/// no key the check is deferred to the first method call.
		/// </summary>
		public Certificatestorage(IContainer container, string rtk)
		{
			if (container != null)
				container.Add(this as IComponent);

			RuntimeLicenseStore.Reset();

			try
			{
				syncObj = new object();
				// The core receives this component as its event sink, so its callbacks arrive at
				// the Fire methods below.
				obj = new CertificatestorageCore(this, syncObj);
			}
			catch (CoreException){}

		
		
			if (LicenseMode.IsRoyaltyFree())
				rtk_pass = true;	//rtfree
			else if (rtk != null) {	//valid rtk
				this.rtk = rtk;
				// If CheckKey throws, rtk_pass stays false and the exception leaves the
				// constructor after the core has already been created.
				ProductLicensing.CheckKey(262, typeof(Certificatestorage), rtk);
				rtk_pass = true;
				RuntimeLicenseStore.SetKey(rtk);
			}
			
		}

		/// <summary>
		/// Disposes the license object first, then the core if it was created; the null checks make
		/// repeated calls harmless for lob.
		/// </summary>
		void MyDispose()
		{

			if (lob != null) { lob.Dispose(); lob = null; }
			
			if (null != obj)
				obj.Dispose();
		}	

		[Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Description("Runtime license key (derived automatically from the development license)."),
		Category("CertificateStorage"),
		DefaultValue("")]
		
		public string RuntimeLicense
		{
			// A cached non-empty key is returned as is; otherwise a key is fetched from
			// ProductLicensing, with any exception ignored, and published to the store only when
			// non-empty.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
			try
			{
				int opid = 0;
				rtk = ProductLicensing.GetRuntimeKey(262, typeof(Certificatestorage), ref opid); 
				}
			catch (Exception){}
				if (!String.IsNullOrEmpty(rtk))
					RuntimeLicenseStore.SetKey(rtk);
				// The getter never returns null: a null key becomes an empty string.
				if (rtk != null)
					return rtk;
				else
				return ""; }
	
			// "-" clears both the cached key and the store; null or empty values are ignored and
			// leave the current key unchanged; anything else becomes the key and is stored.
			set
			{
				if (value == "-") {
					rtk = null;
				RuntimeLicenseStore.SetKey("");
				}
				else if (value != null && value.Length > 0) { rtk = value; RuntimeLicenseStore.SetKey(rtk); }
			}
		}
		


  /// <summary>
  /// Only the disposing path releases anything; Dispose(false) does nothing here.
  /// </summary>
  protected virtual void Dispose(bool disposing)
  {
    if (disposing)
    {
      // Dispose the managed resources.
	  MyDispose();
    }
  }


  /// <summary>
  /// Runs the full managed cleanup and tells the GC not to finalize this object.
  /// </summary>
  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
  }



                #region Events


		
		///<summary>Allows to work with underlying SBB component.</summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		///<summary>Information about errors during certificate loading or saving.</summary>
		[Description("Information about errors during certificate loading or saving.")]
		public event OnErrorHandler OnError;

		///<summary>This event notifies the application about an underlying control flow event.</summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		///<summary>This event is fired when a decryption password is needed.</summary>
		[Description("This event is fired when a decryption password is needed.")]
		public event OnPasswordNeededHandler OnPasswordNeeded;

		/// <summary>
		/// Raised from the OpenAsync task's thread, not from the thread that called OpenAsync.
		/// </summary>
		public event OnOpenCompletedHandler OpenCompleted;
		public event OnRefreshCompletedHandler RefreshCompleted;

		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot{
			// Reads the lock object from the core, so it reflects any value set below rather than
			// the local syncObj field.
			get {
				return obj.GetSyncRoot();
			}
			set {
				((ComponentCore)obj).SetSyncRoot(value);
			}
		}

		public delegate void OnErrorHandler(object sender, CertificatestorageErrorEventArgs e);
		public delegate void OnNotificationHandler(object sender, CertificatestorageNotificationEventArgs e);
		public delegate void OnOpenCompletedHandler(object sender, CertificatestorageAsyncCompletedEventArgs e);
		public delegate void OnPasswordNeededHandler(object sender, CertificatestoragePasswordNeededEventArgs e);
		public delegate void OnRefreshCompletedHandler(object sender, CertificatestorageAsyncCompletedEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, CertificatestorageSupercoreInterceptEventArgs e);

		#endregion




		#region Event firers

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj)
		{
			if (OnSupercoreIntercept != null) {			
				CertificatestorageSupercoreInterceptEventArgs oSupercoreIntercept = new CertificatestorageSupercoreInterceptEventArgs();
				oSupercoreIntercept.Charset = obj.GetCharset();
				oSupercoreIntercept._opId = opId;
				oSupercoreIntercept._id = id;
				oSupercoreIntercept._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, oSupercoreIntercept);
				}
				catch(Exception ex) {
					// A handler exception is wrapped with code -1, shown to OnError handlers, then
					// stored as the core's pending exception rather than thrown back into the
					// core.
					CoreException nsbex = new CoreException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError != null) {
						CertificatestorageErrorEventArgs error_args = new CertificatestorageErrorEventArgs();
						error_args._ErrorCode = nsbex.GetCode();
						error_args._Description = nsbex.GetDescription();
						OnError(this, error_args);
					}
					((ComponentCore)obj).SetPendingException(nsbex);
				}
			}
		}

		/// <summary>
		/// Error handlers that throw are not routed back to OnError, which avoids re-entering this
		/// same event; the failure only becomes a pending exception.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (OnError != null) {			
				CertificatestorageErrorEventArgs oError = new CertificatestorageErrorEventArgs();
				oError.Charset = obj.GetCharset();
				oError._ErrorCode = errorCode;
				oError._Description = description;
				try {
					OnError(this, oError);
				}
				catch(Exception ex) {
					CoreException nsbex = new CoreException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				((ComponentCore)obj).SetPendingException(nsbex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam)
		{
			if (OnNotification != null) {			
				CertificatestorageNotificationEventArgs oNotification = new CertificatestorageNotificationEventArgs();
				oNotification.Charset = obj.GetCharset();
				oNotification._EventID = eventID;
				oNotification._EventParam = eventParam;
				try {
					OnNotification(this, oNotification);
				}
				catch(Exception ex) {
					CoreException nsbex = new CoreException(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null) {
						CertificatestorageErrorEventArgs error_args = new CertificatestorageErrorEventArgs();
						error_args._ErrorCode = nsbex.GetCode();
						error_args._Description = nsbex.GetDescription();
						OnError(this, error_args);
					}
					((ComponentCore)obj).SetPendingException(nsbex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePasswordNeeded(string neededFor, string[] password, bool[] cancel)
		{
			if (OnPasswordNeeded != null) {			
				CertificatestoragePasswordNeededEventArgs oPasswordNeeded = new CertificatestoragePasswordNeededEventArgs();
				oPasswordNeeded.Charset = obj.GetCharset();
				oPasswordNeeded._NeededFor = neededFor;
				oPasswordNeeded._Password = password[0];
				oPasswordNeeded._Cancel = cancel[0];
				try {
					OnPasswordNeeded(this, oPasswordNeeded);
				}
				catch(Exception ex) {
					CoreException nsbex = new CoreException(ex, -1, "An unhandled error occurred in the PasswordNeeded event handler: " + ex.Message);
					if (OnError != null) {
						CertificatestorageErrorEventArgs error_args = new CertificatestorageErrorEventArgs();
						error_args._ErrorCode = nsbex.GetCode();
						error_args._Description = nsbex.GetDescription();
						OnError(this, error_args);
					}
					((ComponentCore)obj).SetPendingException(nsbex);
				}
				// Runs after the try/catch, so values the handler set before throwing are still
				// passed back.
				password[0] = oPasswordNeeded._Password;
				cancel[0] = oPasswordNeeded._Cancel;
			}
		}
		#endregion


                #region Properties

		/// <summary>A collection of certificates contained in the storage.</summary>
		[Category("CertificateStorage"),
		Description("A collection of certificates contained in the storage."),
		DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
		Browsable(false)]
		public CertificateList Certificates
		{
			// Each read wraps the core list in a new CertificateList; failures surface as the base
			// SecureBlackboxException, not the component-specific type.
			get
			{
				try {
					CoreCertificateList cb = obj.GetCertificates();
					return cb != null ? new CertificateList(cb, true, 0) : null;
				}
				catch(CoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>A pinned certificate.</summary>
		[Category("CertificateStorage"),
		Description("A pinned certificate."),
		DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public Certificate PinnedCert
		{
			// Each read returns a new Certificate wrapper around the core's pinned certificate, or
			// null when none is pinned.
			get
			{
				try {
					CoreCertificate cb = obj.GetPinnedCert();
					return cb != null ? new Certificate(cb) : null;
				}
				catch(CoreException ex) {
					throw new SecureBlackboxCertificatestorageException(ex);
				}
			}
			set
			{
				try {
					// Null clears the pin; otherwise the wrapper's underlying core certificate is
					// passed to the core.
					obj.SetPinnedCert(value != null ? ((Certificate)value).Unwrap() : null);
				}
				catch(CoreException ex) {
					throw new SecureBlackboxCertificatestorageException(ex);
				}
			}
		}

		/// <summary>
		/// Designer serialization convention: the PinnedCert value is persisted only when a
		/// certificate is pinned; reading it may throw like the getter.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePinnedCert()
		{
			return this.PinnedCert != null;
		}

		/// <summary>A collection of selected certificates.</summary>
		[Category("CertificateStorage"),
		Description("A collection of selected certificates."),
		DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
		Browsable(false)]
		public CertificateList SelectedCertificates
		{
			get
			{
				try {
					CoreCertificateList cb = obj.GetSelectedCertificates();
					return cb != null ? new CertificateList(cb, true, 0) : null;
				}
				catch(CoreException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>Indicates whether the storage is in the open state.</summary>
		[Category("CertificateStorage"),
		Description("Indicates whether the storage is in the open state."),
		DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
		DefaultValue(false),
		ReadOnly(true),
		Browsable(false)]
		public bool Opened
		{
			get
			{
				try {
					return obj.GetOpened();
				}
				catch(CoreException ex) {
					throw new SecureBlackboxCertificatestorageException(ex);
				}
			}
		}

		/// <summary>A unique identifier of this storage.</summary>
		[Category("CertificateStorage"),
		Description("A unique identifier of this storage."),
		DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
		DefaultValue(""),
		ReadOnly(true),
		Browsable(true)]
		public string StorageID
		{
			get
			{
				try {
					return obj.GetStorageID();
				}
				catch(CoreException ex) {
					throw new SecureBlackboxCertificatestorageException(ex);
				}
			}
		}

		/// <summary>Specifies the location of the currently opened storage.</summary>
		[Category("CertificateStorage"),
		Description("Specifies the location of the currently opened storage."),
		DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
		DefaultValue(""),
		ReadOnly(true),
		Browsable(true)]
		public string StorageLocation
		{
			get
			{
				try {
					return obj.GetStorageLocation();
				}
				catch(CoreException ex) {
					throw new SecureBlackboxCertificatestorageException(ex);
				}
			}
		}


                #endregion
        
                
                #region Methods

		///<summary>Adds a certificate to the storage.</summary>
		public void Add(byte[] data)
		{
			// License gate repeated in every method: checks with the cached key only until one
			// check succeeds, then is skipped for this instance.
			if (!rtk_pass) { ProductLicensing.CheckKey(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
			try {
				obj.Add(data);
			}
			catch(CoreException ex) {
				throw new SecureBlackboxCertificatestorageException(ex);
			}

		}

		///<summary>Adds a certificate from a file.</summary>
		public void AddFromFile(string filename)
		{
			if (!rtk_pass) { ProductLicensing.CheckKey(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
			try {
				obj.AddFromFile(filename);
			}
			catch(CoreException ex) {
				throw new SecureBlackboxCertificatestorageException(ex);
			}

		}

		///<summary>Adds a certificate from a stream.</summary>
		public void AddFromStream(Stream stream)
		{
			if (!rtk_pass) { ProductLicensing.CheckKey(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
			try {
				obj.AddFromStream(stream);
			}
			catch(CoreException ex) {
				throw new SecureBlackboxCertificatestorageException(ex);
			}

		}

		///<summary>Adds the pinned certificate to the storage.</summary>
		public void AddPinned()
		{
			if (!rtk_pass) { ProductLicensing.CheckKey(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
			try {
				obj.AddPinned();
			}
			catch(CoreException ex) {
				throw new SecureBlackboxCertificatestorageException(ex);
			}

		}

		///<summary>Clears the storage.</summary>
		public void Clear()
		{
			if (!rtk_pass) { ProductLicensing.CheckKey(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
			try {
				obj.Clear();
			}
			catch(CoreException ex) {
				throw new SecureBlackboxCertificatestorageException(ex);
			}

		}

		///<summary>Closes the opened certificate storage.</summary>
		public void Close(bool save)
		{
			if (!rtk_pass) { ProductLicensing.CheckKey(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
			try {
				obj.Close(save);
			}
			catch(CoreException ex) {
				throw new SecureBlackboxCertificatestorageException(ex);
			}

		}

		/// <summary>
		///  Sets or retrieves a configuration parameter of the component.
		/// </summary>
		public string Config(string configurationString)
		{
			if (!rtk_pass) { ProductLicensing.CheckKey(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
			// "NodeID" is answered locally, after the license check, and never reaches the core.
			if (configurationString == "NodeID") return NodeIdentity.GetNodeId();
			try {
				return obj.Config(configurationString);
			}
			catch(CoreException ex) {
				throw new SecureBlackboxCertificatestorageException(ex);
			}

		}

		///<summary>Creates a new storage.</summary>
		public void CreateNew(string storageLocation, string storageID)
		{
			if (!rtk_pass) { ProductLicensing.CheckKey(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
			try {
				obj.CreateNew(storageLocation, storageID);
			}
			catch(CoreException ex) {
				throw new SecureBlackboxCertificatestorageException(ex);
			}

		}

		///<summary>Opens the certificate storage for access.</summary>
		public void Open(string storageID)
		{
			if (!rtk_pass) { ProductLicensing.CheckKey(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
			try {
				obj.Open(storageID);
			}
			catch(CoreException ex) {
				throw new SecureBlackboxCertificatestorageException(ex);
			}

		}

		/// <summary>
		/// Starts Open on a task and returns immediately; the core's CoreException is captured and
		/// reported through OpenCompleted, so the returned task does not fault for it.
		/// </summary>
		public Task OpenAsync(string storageID)
		{
			if (!rtk_pass) { ProductLicensing.CheckKey(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
			// Rejects overlap with any pending async call, including a RefreshAsync still running.
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '"+asyncMethodName+"' has not yet completed.");

			asyncMethodName = "OpenAsync";

			return Task.Factory.StartNew(() => {
				CoreException ex = null;
				try {
					obj.Open(storageID);
				}
				catch(CoreException exx) {
					ex = exx;
				}
				finally
				{
					// Cleared in finally before OpenCompleted is raised, so a handler may start
					// another async call, and a non-core exception still releases the marker.
					asyncMethodName = "";
					if (this.OpenCompleted != null) {
						CertificatestorageAsyncCompletedEventArgs args = new CertificatestorageAsyncCompletedEventArgs();
						// On failure the args carry the core's code and description; on success
						// they stay 0 and null.
						if (ex != null) {
							args._ErrorCode = ex.GetCode();
							args._Description = ex.GetDescription();
						}
						this.OpenCompleted(this, args);
					}
				}
			});
		}

		///<summary>Reopens the storage to refresh the internal certificate list.</summary>
		public void Refresh()
		{
			if (!rtk_pass) { ProductLicensing.CheckKey(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
			try {
				obj.Refresh();
			}
			catch(CoreException ex) {
				throw new SecureBlackboxCertificatestorageException(ex);
			}

		}

		/// <summary>
		/// Same pattern as OpenAsync: runs Refresh on a task and reports the outcome through
		/// RefreshCompleted instead of throwing.
		/// </summary>
		public Task RefreshAsync()
		{
			if (!rtk_pass) { ProductLicensing.CheckKey(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
			// Shares asyncMethodName with OpenAsync, so e.g. calling this while OpenAsync runs
			// throws InvalidOperationException naming OpenAsync.
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '"+asyncMethodName+"' has not yet completed.");

			asyncMethodName = "RefreshAsync";

			return Task.Factory.StartNew(() => {
				CoreException ex = null;
				try {
					obj.Refresh();
				}
				catch(CoreException exx) {
					ex = exx;
				}
				finally
				{
					// Cleared before RefreshCompleted is raised, so the handler can start a new
					// async call.
					asyncMethodName = "";
					if (this.RefreshCompleted != null) {
						CertificatestorageAsyncCompletedEventArgs args = new CertificatestorageAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.GetCode();
							args._Description = ex.GetDescription();
						}
						this.RefreshCompleted(this, args);
					}
				}
			});
		}

		///<summary>Removes the certificate at the specified index.</summary>
		public void Remove(int index)
		{
			// Index range is validated only by the core; a CoreException comes back as
			// SecureBlackboxCertificatestorageException.
			if (!rtk_pass) { ProductLicensing.CheckKey(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
			try {
				obj.Remove(index);
			}
			catch(CoreException ex) {
				throw new SecureBlackboxCertificatestorageException(ex);
			}

		}

		///<summary>Selects certificates matching the specified filter expression.</summary>
		public void Select(string filter, bool privateKeyNeeded, int maxCount)
		{
			// Filter, private-key requirement and maxCount are passed to the core unchanged;
			// results are read through SelectedCertificates.
			if (!rtk_pass) { ProductLicensing.CheckKey(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
			try {
				obj.Select(filter, privateKeyNeeded, maxCount);
			}
			catch(CoreException ex) {
				throw new SecureBlackboxCertificatestorageException(ex);
			}

		}

		///<summary>Selects all certificates belonging to the chain having the specified certificate at the specified index.</summary>
		public void SelectChain(int index)
		{
			// The core resolves the chain from the certificate at this index; the selection is
			// read through SelectedCertificates.
			if (!rtk_pass) { ProductLicensing.CheckKey(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
			try {
				obj.SelectChain(index);
			}
			catch(CoreException ex) {
				throw new SecureBlackboxCertificatestorageException(ex);
			}

		}

		#endregion

	}

}
