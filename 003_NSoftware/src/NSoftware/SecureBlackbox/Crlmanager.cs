/*
 * Exposes a component that forwards nearly all of its properties and methods to one inner sbx200ba
 * object, wrapping results in public types and rethrowing sbx200n errors as
 * SecureBlackboxCrlmanagerException. Before doing its work, each operation method makes a deferred
 * runtime-key call, guarded by rtk_pass. The public Fire methods put their arguments into the
 * event-argument classes declared here; an exception from a handler goes to OnError and then to
 * obj. Each XxxAsync method runs its synchronous counterpart's call on a task, allows one pending
 * call per instance through asyncMethodName, and reports the outcome through a matching Completed
 * event.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

using System.IO;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox
{
	#pragma warning disable 1591

	#region CrlmanagerSupercoreInterceptEventArgs

	/// <summary>
	/// Carries one SupercoreIntercept callback to handlers. FireSupercoreIntercept fills the
	/// internal fields, and Charset is the one member with a public setter.
	/// </summary>
	public class CrlmanagerSupercoreInterceptEventArgs : EventArgs
	{
		internal string _charset = null;
        public string Charset { get { return _charset; } set { _charset = value; } }

		internal int _opId;
		public int OpId { get { return _opId; } }

		internal string _id;
		public string Id { get { return _id; } }

		internal object _obj;
		public object Obj { get { return _obj; } }

	}

	#endregion

	#region CrlmanagerErrorEventArgs

	/// <summary>
	/// Error details for OnError. FireError fills them from its own arguments. The other Fire
	/// methods fill them from the sbx200n that wraps an exception thrown by a handler.
	/// </summary>
	public class CrlmanagerErrorEventArgs : EventArgs
	{
		internal string Charset;

		internal int _ErrorCode;
		public int ErrorCode { get { return _ErrorCode; } }

		internal string _Description;
		public string Description { get { return _Description; } }


	}

	#endregion

	#region CrlmanagerExternalSignEventArgs

	/// <summary>
	/// Request handed to an ExternalSign handler. SignedData is its one writable member, and
	/// whatever the handler leaves there is copied back into the caller's signedData array by
	/// FireExternalSign.
	/// </summary>
	public class CrlmanagerExternalSignEventArgs : EventArgs
	{
		internal string Charset;

		internal string _OperationId;
		public string OperationId { get { return _OperationId; } }

		internal string _HashAlgorithm;
		public string HashAlgorithm { get { return _HashAlgorithm; } }

		internal string _Pars;
		public string Pars { get { return _Pars; } }

		internal string _Data;
		public string Data { get { return _Data; } }

		internal string _SignedData;
		public string SignedData { get { return _SignedData; } set { _SignedData = value; } }

	}

	#endregion

	#region CrlmanagerNotificationEventArgs

	/// <summary>
	/// Event data for OnNotification; both values come straight from FireNotification's arguments.
	/// </summary>
	public class CrlmanagerNotificationEventArgs : EventArgs
	{
		internal string Charset;

		internal string _EventID;
		public string EventID { get { return _EventID; } }

		internal string _EventParam;
		public string EventParam { get { return _EventParam; } }


	}

	#endregion

	#region CrlmanagerAsyncCompletedEventArgs

	/// <summary>
	/// Outcome of an XxxAsync call. After success ErrorCode stays 0 and Description stays null,
	/// because nothing assigns them. After a caught sbx200n, both come from that exception.
	/// </summary>
	public class CrlmanagerAsyncCompletedEventArgs : EventArgs
	{
		internal int _ErrorCode;
		public int ErrorCode { get { return _ErrorCode; } }

		internal string _Description;
		public string Description { get { return _Description; } }
	} 

	#endregion

	/// <summary>
	/// The operation methods below share one shape: run the runtime-key call if rtk_pass is false,
	/// call the matching member of obj, and rethrow any sbx200n as
	/// SecureBlackboxCrlmanagerException so callers see one public exception type.
	/// </summary>
	public class Crlmanager : IDisposable, sbx200a9, sbx200p {
		#region Crlmanager

		/// <summary>
		/// Inner object that the properties and methods forward to. It is created once in the
		/// constructor, receiving this component and syncObj.
		/// </summary>
		sbx200ba obj;
		/// <summary>
		/// Lock object handed to obj at construction. The SyncRoot setter passes its value to obj
		/// and does not update this field.
		/// </summary>
		object syncObj;
		/// <summary>
		/// Set to true once the runtime-key call has returned without throwing, or has been skipped
		/// because sbx200r.d() returned true. While it is false, every operation method repeats
		/// that call, so a call that throws leaves the flag false and the next method tries again.
		/// </summary>
		bool rtk_pass;
		/// <summary>
		/// Key given to the constructor or through RuntimeLicense. It may stay null, and the
		/// deferred runtime-key call then receives null.
		/// </summary>
		string rtk;
		System.ComponentModel.License lob;
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Name of the XxxAsync call in flight, or empty when none is pending. It limits each
		/// instance to one outstanding async call and is reset in the task's finally block.
		/// </summary>
		private string asyncMethodName = "";



		private static Object httpCtx = null;
		private static Object GetHttpContextBase()
		{
			return null;
		}

		private static Object GetHttpContext()
		{
			try {
				return httpCtx != null ? httpCtx : GetHttpContextBase();
			}
			catch {
				return null;
			}
		}



		/// <summary>
		/// These three overloads funnel into the (container, rtk) constructor, passing null for
		/// whatever the caller omits.
		/// </summary>
		public Crlmanager() : this((IContainer) null, (string) null) { }

		public Crlmanager(string rtk) : this((IContainer) null, rtk) { }

		public Crlmanager(IContainer container) : this(container, (string) null) { }

		public Crlmanager(IContainer container, string rtk)
		{
			if (container != null) {
				container.Add(this as IComponent);
			}

			sbx200f.a();

			// An sbx200n thrown while building the inner object is swallowed here, so obj can
			// remain null. MyDispose checks for that case.
			try {
				syncObj = new object();
				obj = new sbx200ba(this, syncObj);
			}
			catch(sbx200n) 	{ }

			// rtk_pass starts true when sbx200r.d() returns true, or when a key is passed in and
			// the runtime-key call returns. If that call throws, the constructor throws. With no
			// key and sbx200r.d() false, the first operation method makes the call instead.
			if (sbx200r.d()) {    
				this.rtk_pass = true;
			} else if(rtk != null) {
				this.rtk = rtk;
				sbx200c.a(266, typeof(Crlmanager), rtk);
				this.rtk_pass = true;
				sbx200f.a(rtk);
			}
		}

		/// <summary>
		/// Runs only for Dispose(true). lob is set to null after disposal, while obj keeps its
		/// reference.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) 
				obj.Dispose();
		}

		[BrowsableAttribute(false), CategoryAttribute("CRLManager"), DefaultValueAttribute(""), DescriptionAttribute("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense 
		{
			// Returns the stored key when it is non-empty. Otherwise it asks sbx200c.a(266, ...)
			// for one and ignores any exception. It stores the result in rtk, hands a non-empty
			// result to sbx200f.a, and returns "" rather than null.
			get 
			{
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				} else {
					try
					{
						int code = 0;
						rtk = sbx200c.a(266, typeof(Crlmanager), ref code);
					}
					catch (Exception){}
					if (!string.IsNullOrEmpty(rtk)) {
						sbx200f.a(rtk);
					}
					return rtk != null ? rtk : "";
				}

			}
			// The value "-" clears the key and passes an empty string to sbx200f.a. A null or ""
			// value is ignored, so assigning "" does not clear an existing key. Setting the key
			// never changes rtk_pass.
			set
			{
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
		/// With disposing false, nothing is released.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing) {
				MyDispose();
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}


		#endregion

		#region Events
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		public delegate void OnSupercoreInterceptHandler(object sender, CrlmanagerSupercoreInterceptEventArgs e);

		[Description("Information about errors during CRL management.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, CrlmanagerErrorEventArgs e);

		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
		public delegate void OnExternalSignHandler(object sender, CrlmanagerExternalSignEventArgs e);

		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		public delegate void OnNotificationHandler(object sender, CrlmanagerNotificationEventArgs e);


		/// <summary>
		/// The nine Completed events are raised only inside the matching XxxAsync task, on the
		/// task's thread, after asyncMethodName has been reset. The synchronous methods never raise
		/// them.
		/// </summary>
		public event OnDownloadCompletedHandler DownloadCompleted;
		public delegate void OnDownloadCompletedHandler(object sender, CrlmanagerAsyncCompletedEventArgs e);

		public event OnLoadCompletedHandler LoadCompleted;
		public delegate void OnLoadCompletedHandler(object sender, CrlmanagerAsyncCompletedEventArgs e);

		public event OnLoadFromFileCompletedHandler LoadFromFileCompleted;
		public delegate void OnLoadFromFileCompletedHandler(object sender, CrlmanagerAsyncCompletedEventArgs e);

		public event OnLoadFromStreamCompletedHandler LoadFromStreamCompleted;
		public delegate void OnLoadFromStreamCompletedHandler(object sender, CrlmanagerAsyncCompletedEventArgs e);

		public event OnSaveCompletedHandler SaveCompleted;
		public delegate void OnSaveCompletedHandler(object sender, CrlmanagerAsyncCompletedEventArgs e);

		public event OnSaveToFileCompletedHandler SaveToFileCompleted;
		public delegate void OnSaveToFileCompletedHandler(object sender, CrlmanagerAsyncCompletedEventArgs e);

		public event OnSaveToStreamCompletedHandler SaveToStreamCompleted;
		public delegate void OnSaveToStreamCompletedHandler(object sender, CrlmanagerAsyncCompletedEventArgs e);

		public event OnSelectEntryCompletedHandler SelectEntryCompleted;
		public delegate void OnSelectEntryCompletedHandler(object sender, CrlmanagerAsyncCompletedEventArgs e);

		public event OnValidateCompletedHandler ValidateCompleted;
		public delegate void OnValidateCompletedHandler(object sender, CrlmanagerAsyncCompletedEventArgs e);

		#endregion

		#region ComponentObject

		/// <summary>
		/// Both accessors go straight to obj. After a set, the value read back here comes from obj,
		/// and the syncObj field is left unchanged.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot 
		{
			get { return obj.ft(); }
			set { obj.h (value); }
		}

		#endregion

		#region FireEvents

		/// <summary>
		/// Returns at once when no handler is attached. A throwing handler is wrapped in an sbx200n
		/// with code -1 and a prefixed message, reported to OnError if one is attached, and then
		/// passed to obj.a. The catch itself does not rethrow.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, Object sbbObj) {
			if (OnSupercoreIntercept != null) {
				CrlmanagerSupercoreInterceptEventArgs e = new CrlmanagerSupercoreInterceptEventArgs();
				e.Charset = obj.ar();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, e);
				} catch(Exception ex) {
					sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError != null) {
						CrlmanagerErrorEventArgs eError = new CrlmanagerErrorEventArgs();
						eError._ErrorCode = se.a();
						eError._Description = se.b();
						OnError(this, eError);
					}
					obj.a(se);
				}
			}
   
		}

		/// <summary>
		/// Unlike the other Fire methods, this one does not report a throwing Error handler back to
		/// OnError, which avoids re-entering the same failing handler. The wrapped exception goes
		/// to obj.a alone.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				CrlmanagerErrorEventArgs e = new CrlmanagerErrorEventArgs();
				e.Charset = obj.ar();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					OnError(this, e);
				} catch(Exception ex) {
					sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.a(se);
				}
			}
   
		}

		/// <summary>
		/// signedData is an in/out slot: element 0 seeds SignedData and afterwards receives the
		/// handler's value. For example, a handler that sets SignedData to "abc" leaves
		/// signedData[0] equal to "abc". When a handler is attached the array must hold at least
		/// one element. With no handler attached, the array is not touched.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				CrlmanagerExternalSignEventArgs e = new CrlmanagerExternalSignEventArgs();
				e.Charset = obj.ar();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];
				try {
					OnExternalSign(this, e);
				} catch(Exception ex) {
					sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
					if (OnError != null) {
						CrlmanagerErrorEventArgs eError = new CrlmanagerErrorEventArgs();
						eError._ErrorCode = se.a();
						eError._Description = se.b();
						OnError(this, eError);
					}
					obj.a(se);
				}
				// This copy runs after the catch block, so a value the handler set before throwing
				// is still returned to the caller.
				signedData[0] = e._SignedData;
			}
   
		}

		/// <summary>
		/// Follows the same reporting path as FireSupercoreIntercept, and builds no argument object
		/// when no handler is attached.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				CrlmanagerNotificationEventArgs e = new CrlmanagerNotificationEventArgs();
				e.Charset = obj.ar();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					OnNotification(this, e);
				} catch(Exception ex) {
					sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null) {
						CrlmanagerErrorEventArgs eError = new CrlmanagerErrorEventArgs();
						eError._ErrorCode = se.a();
						eError._Description = se.b();
						OnError(this, eError);
					}
					obj.a(se);
				}
			}
   
		}

		#endregion


		#region Config Properties

		/// <summary>
		/// Each get wraps obj's current value in a new Certificate, so two reads return different
		/// wrapper instances. A set passes the unwrapped inner object to obj, or passes null
		/// through.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("CRLManager")]
		[Description("The CA certificate that issues this CRL.")]
		public nsoftware.SecureBlackbox.Certificate CACertificate
		{
			get {
              try { sbx200w na = obj.f(); return na == null ? null : new Certificate(na); } catch(sbx200n e) { throw new SecureBlackboxCrlmanagerException(e); }
			} 
			set {
              try { obj.a(value == null ? null : value.Unwrap()); } catch(sbx200n e) { throw new SecureBlackboxCrlmanagerException(e); }
			} 
		}

		/// <summary>
		/// The designer serializes CACertificate only when the getter returns non-null. This check
		/// builds a wrapper each time it runs.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCACertificate()
		{
			return (CACertificate != null);
		}


		/// <summary>
		/// Uses the same wrapping as CACertificate: a fresh CRL wrapper on each read, null passed
		/// through in both directions, and sbx200n rethrown as SecureBlackboxCrlmanagerException.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("CRLManager")]
		[Description("Provides access to general properties of the CRL.")]
		public nsoftware.SecureBlackbox.CRL CRL
		{
			get {
              try { sbx200bb na = obj.g(); return na == null ? null : new CRL(na); } catch(sbx200n e) { throw new SecureBlackboxCrlmanagerException(e); }
			} 
			set {
              try { obj.a(value == null ? null : value.Unwrap()); } catch(sbx200n e) { throw new SecureBlackboxCrlmanagerException(e); }
			} 
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCRL()
		{
			return (this.CRL != null);
		}

		/// <summary>
		/// Read-only; each read wraps obj's current value in a new CRLEntryInfo, or returns null.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("CRLManager")]
		[ReadOnlyAttribute(true), Description("Revocation details of the selected certificate status entry.")]
		public nsoftware.SecureBlackbox.CRLEntryInfo EntryInfo
		{
			get {
              try { sbx200bc na = obj.j(); return na == null ? null : new CRLEntryInfo(na); } catch(sbx200n e) { throw new SecureBlackboxCrlmanagerException(e); }
			} 
		}

		/// <summary>
		/// Returns false, so the designer never writes EntryInfo, which has no setter.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeEntryInfo()
		{
			return false;
		}

		/// <summary>
		/// Read-only; each read wraps obj's current value in a new ExternalCrypto instance.
		/// </summary>
		[ReadOnlyAttribute(true)][Category("CRLManager")][Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Provides access to external signing and DC parameters.")]
		public nsoftware.SecureBlackbox.ExternalCrypto ExternalCrypto
		{
			get {
              try { sbx200ab na = obj.k(); return na == null ? null : new ExternalCrypto(na); } catch(sbx200n e) { throw new SecureBlackboxCrlmanagerException(e); }
			} 
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto()
		{
			return false;
		}
		/// <summary>
		/// Read from obj on every access; this class caches nothing.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("CRLManager")]
		[ReadOnlyAttribute(true), DefaultValueAttribute(0), Description("The number of items in the CRL.")]
		public int EntryCount
		{
			get
			{
				try { return obj.h(); } catch(sbx200n e) { throw new SecureBlackboxCrlmanagerException(e); }
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Arguments go to obj unchanged, and its int result is returned as is. This wrapper
		/// performs no checks on the serial number, the date text or the reason.
		/// </summary>
		public int Add(byte[] serialNumber, string revocationDate, int revocationReason) {
			// Deferred runtime-key call. It receives rtk even when rtk is null and sets rtk_pass
			// only after returning without an exception. Every operation method below repeats this
			// guard.
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}
           
            try { return obj.a(serialNumber, revocationDate, revocationReason); } catch(sbx200n e) { throw new SecureBlackboxCrlmanagerException(e); }
		}
		
		public void Clear() {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}
           
            try { obj.m(); } catch(sbx200n e) { throw new SecureBlackboxCrlmanagerException(e); }
		}

		public String Config(string configurationString) {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}
            // Only an exact, case-sensitive "NodeID" is answered by sbx200d.a() without reaching
            // obj. Any other string, including null, is passed to obj.
            if (configurationString == "NodeID") {
            	return sbx200d.a();
            }
            try { return obj.ce(configurationString); } catch(sbx200n e) { throw new SecureBlackboxCrlmanagerException(e); }
		}
		
		public void Download(string URL) {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}
           
            try { obj.a(URL); } catch(sbx200n e) { throw new SecureBlackboxCrlmanagerException(e); }
		}
		/// <summary>
		/// The pending-call check runs on the calling thread, so starting a second async call while
		/// one is pending throws InvalidOperationException at once rather than through the task.
		/// Inside the task, an sbx200n is caught and reported through DownloadCompleted's ErrorCode
		/// and Description, so the task does not fault. Any other exception still passes through
		/// finally, which clears asyncMethodName and raises the event, and then faults the task.
		/// </summary>
		public Task DownloadAsync(string URL) {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}

			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "DownloadAsync";
		   
			return Task.Factory.StartNew(() => {
				sbx200n taskException = null;
				try {
					obj.a(URL);
					return;
				}
				catch(sbx200n e) {
					taskException = e;
					return;
				} finally {
                    // Cleared before the Completed event fires, so a handler may start the next
                    // async call from inside the event.
                    asyncMethodName = "";
					if (DownloadCompleted != null) {
						CrlmanagerAsyncCompletedEventArgs e = new CrlmanagerAsyncCompletedEventArgs();
						if (taskException != null) {
						    e._ErrorCode = taskException.a();
						    e._Description = taskException.b();
						}
						DownloadCompleted(this, e);
					}
				}
			});
		}
       
		
		/// <summary>
		/// Passes the serial number to obj and returns its int unchanged. The wrapper does no
		/// lookup of its own.
		/// </summary>
		public int GetCertEntryIndex(byte[] serialNumber) {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}
           
            try { return obj.a(serialNumber); } catch(sbx200n e) { throw new SecureBlackboxCrlmanagerException(e); }
		}
		
		public void Load(byte[] bytes) {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}
           
            try { obj.b(bytes); } catch(sbx200n e) { throw new SecureBlackboxCrlmanagerException(e); }
		}
		/// <summary>
		/// Follows the same pattern as DownloadAsync. The task reads the bytes array only when it
		/// runs, so changes made to the array before then affect what obj receives.
		/// </summary>
		public Task LoadAsync(byte[] bytes) {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}

			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "LoadAsync";
		   
			return Task.Factory.StartNew(() => {
				sbx200n taskException = null;
				try {
					obj.b(bytes);
					return;
				}
				catch(sbx200n e) {
					taskException = e;
					return;
				} finally {
                    asyncMethodName = "";
					if (LoadCompleted != null) {
						CrlmanagerAsyncCompletedEventArgs e = new CrlmanagerAsyncCompletedEventArgs();
						if (taskException != null) {
						    e._ErrorCode = taskException.a();
						    e._Description = taskException.b();
						}
						LoadCompleted(this, e);
					}
				}
			});
		}
       
		
		public void LoadFromFile(string path) {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}
           
            try { obj.b(path); } catch(sbx200n e) { throw new SecureBlackboxCrlmanagerException(e); }
		}
		/// <summary>
		/// The task captures path and uses it later; the outcome is reported through
		/// LoadFromFileCompleted.
		/// </summary>
		public Task LoadFromFileAsync(string path) {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}

			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "LoadFromFileAsync";
		   
			return Task.Factory.StartNew(() => {
				sbx200n taskException = null;
				try {
					obj.b(path);
					return;
				}
				catch(sbx200n e) {
					taskException = e;
					return;
				} finally {
                    asyncMethodName = "";
					if (LoadFromFileCompleted != null) {
						CrlmanagerAsyncCompletedEventArgs e = new CrlmanagerAsyncCompletedEventArgs();
						if (taskException != null) {
						    e._ErrorCode = taskException.a();
						    e._Description = taskException.b();
						}
						LoadFromFileCompleted(this, e);
					}
				}
			});
		}
       
		
		public void LoadFromStream(Stream stream) {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}
           
            try { obj.a(stream); } catch(sbx200n e) { throw new SecureBlackboxCrlmanagerException(e); }
		}
		/// <summary>
		/// The stream is used on the task's thread, so the caller should leave it alone until the
		/// task ends or LoadFromStreamCompleted fires.
		/// </summary>
		public Task LoadFromStreamAsync(Stream stream) {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}

			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "LoadFromStreamAsync";
		   
			return Task.Factory.StartNew(() => {
				sbx200n taskException = null;
				try {
					obj.a(stream);
					return;
				}
				catch(sbx200n e) {
					taskException = e;
					return;
				} finally {
                    asyncMethodName = "";
					if (LoadFromStreamCompleted != null) {
						CrlmanagerAsyncCompletedEventArgs e = new CrlmanagerAsyncCompletedEventArgs();
						if (taskException != null) {
						    e._ErrorCode = taskException.a();
						    e._Description = taskException.b();
						}
						LoadFromStreamCompleted(this, e);
					}
				}
			});
		}
       
		
		/// <summary>
		/// index goes to obj unchanged; this wrapper does no range check.
		/// </summary>
		public void Remove(int index) {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}
           
            try { obj.a(index); } catch(sbx200n e) { throw new SecureBlackboxCrlmanagerException(e); }
		}
		
		public byte[] Save() {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}
           
            try { return obj.n(); } catch(sbx200n e) { throw new SecureBlackboxCrlmanagerException(e); }
		}
		/// <summary>
		/// Unlike the void variants, this task returns the bytes. If obj throws sbx200n, the task
		/// still completes, with a null result, and the error details reach SaveCompleted alone.
		/// With no handler attached, a null result carries no error information.
		/// </summary>
		public Task<byte[]> SaveAsync() {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}

			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "SaveAsync";
		   
			return Task.Factory.StartNew(() => {
				sbx200n taskException = null;
				byte[] rv = null;
				try {
					rv = obj.n();
				}
				catch(sbx200n e) {
					taskException = e;
				} finally {
                    asyncMethodName = "";
					if (SaveCompleted != null) {
						CrlmanagerAsyncCompletedEventArgs e = new CrlmanagerAsyncCompletedEventArgs();
						if (taskException != null) {
						    e._ErrorCode = taskException.a();
						    e._Description = taskException.b();
						}
						SaveCompleted(this, e);
					}
				}
				// Reached after the finally block; rv is still null if obj.n threw an sbx200n.
				return rv;
			});
		}
       
		
		public void SaveToFile(string path) {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}
           
            try { obj.c(path); } catch(sbx200n e) { throw new SecureBlackboxCrlmanagerException(e); }
		}
		public Task SaveToFileAsync(string path) {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}

			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "SaveToFileAsync";
		   
			return Task.Factory.StartNew(() => {
				sbx200n taskException = null;
				try {
					obj.c(path);
					return;
				}
				catch(sbx200n e) {
					taskException = e;
					return;
				} finally {
                    asyncMethodName = "";
					if (SaveToFileCompleted != null) {
						CrlmanagerAsyncCompletedEventArgs e = new CrlmanagerAsyncCompletedEventArgs();
						if (taskException != null) {
						    e._ErrorCode = taskException.a();
						    e._Description = taskException.b();
						}
						SaveToFileCompleted(this, e);
					}
				}
			});
		}
       
		
		public void SaveToStream(Stream stream) {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}
           
            try { obj.b(stream); } catch(sbx200n e) { throw new SecureBlackboxCrlmanagerException(e); }
		}
		/// <summary>
		/// The stream is written on the task's thread, so the caller should not use it until the
		/// task or SaveToStreamCompleted signals completion.
		/// </summary>
		public Task SaveToStreamAsync(Stream stream) {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}

			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "SaveToStreamAsync";
		   
			return Task.Factory.StartNew(() => {
				sbx200n taskException = null;
				try {
					obj.b(stream);
					return;
				}
				catch(sbx200n e) {
					taskException = e;
					return;
				} finally {
                    asyncMethodName = "";
					if (SaveToStreamCompleted != null) {
						CrlmanagerAsyncCompletedEventArgs e = new CrlmanagerAsyncCompletedEventArgs();
						if (taskException != null) {
						    e._ErrorCode = taskException.a();
						    e._Description = taskException.b();
						}
						SaveToStreamCompleted(this, e);
					}
				}
			});
		}
       
		
		/// <summary>
		/// index is passed to obj unchanged, with no check in this wrapper.
		/// </summary>
		public void SelectEntry(int index) {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}
           
            try { obj.b(index); } catch(sbx200n e) { throw new SecureBlackboxCrlmanagerException(e); }
		}
		public Task SelectEntryAsync(int index) {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}

			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "SelectEntryAsync";
		   
			return Task.Factory.StartNew(() => {
				sbx200n taskException = null;
				try {
					obj.b(index);
					return;
				}
				catch(sbx200n e) {
					taskException = e;
					return;
				} finally {
                    asyncMethodName = "";
					if (SelectEntryCompleted != null) {
						CrlmanagerAsyncCompletedEventArgs e = new CrlmanagerAsyncCompletedEventArgs();
						if (taskException != null) {
						    e._ErrorCode = taskException.a();
						    e._Description = taskException.b();
						}
						SelectEntryCompleted(this, e);
					}
				}
			});
		}
       
		
		/// <summary>
		/// Returns obj's int result as is; this wrapper does not interpret it.
		/// </summary>
		public int Validate() {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}
           
            try { return obj.o(); } catch(sbx200n e) { throw new SecureBlackboxCrlmanagerException(e); }
		}
		/// <summary>
		/// After an sbx200n, the task result is 0, the initial value of rv, and the error appears
		/// only in ValidateCompleted's arguments. A caller that reads only the task result cannot
		/// tell this failure from a genuine 0.
		/// </summary>
		public Task<int> ValidateAsync() {
			if (!rtk_pass) {
				sbx200c.a(266, typeof(Crlmanager), rtk); rtk_pass = true;
			}

			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "ValidateAsync";
		   
			return Task.Factory.StartNew(() => {
				sbx200n taskException = null;
				int rv = 0;
				try {
					rv = obj.o();
				}
				catch(sbx200n e) {
					taskException = e;
				} finally {
                    asyncMethodName = "";
					if (ValidateCompleted != null) {
						CrlmanagerAsyncCompletedEventArgs e = new CrlmanagerAsyncCompletedEventArgs();
						if (taskException != null) {
						    e._ErrorCode = taskException.a();
						    e._Description = taskException.b();
						}
						ValidateCompleted(this, e);
					}
				}
				return rv;
			});
		}
       
		#endregion


	}

}
