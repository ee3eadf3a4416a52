/*
 * Exposes a WebDAV client as a .NET component by forwarding every property, operation and event to
 * one inner object, `obj`. The constructor builds `obj` around a per-instance lock object, pushes
 * the initial property values into it, then settles the runtime-key state kept in `rtk` and
 * `rtk_pass`. Each public operation first runs the key check if `rtk_pass` is still false, then
 * forwards its arguments to `obj`, rethrowing `sbx200n` as a SecureBlackbox exception type. The
 * public `Fire*` methods turn plain arguments into event-args objects and run the application's
 * handlers. Handler exceptions are reported through `OnError` and `obj.a`, and out-values travel
 * back through one-element arrays. The Task-returning variants share the `asyncMethodName` field,
 * which refuses a new async call while a previous one is marked pending.
 */
using System;
using System.ComponentModel;
using nsoftware.SecureBlackbox;
using System.IO;
using System.Threading.Tasks;
namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The instance passes itself as the first argument when it builds `sbx200gz`. The `Fire*`
	/// methods are public but hidden from editors, so code holding a reference to this instance can
	/// raise its events.
	/// </summary>
	public class Webdavclient :  IDisposable, sbx200gy, sbx200p
	{
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Created in the constructor and disposed by `MyDispose`. Every property getter and
		/// setter, every operation and the `Charset` of every event-args object goes through this
		/// field.
		/// </summary>
		private sbx200gz obj;
		/// <summary>
		/// Created per instance before `obj`, because `sbx200gz` takes it as a constructor
		/// argument. `SyncRoot` does not read this field; it asks `obj`.
		/// </summary>
		private object syncObj;
		
		/// <summary>
		/// Cached runtime key. It is null when no key has been given or fetched. It is filled by
		/// the constructor argument, the `RuntimeLicense` setter, or a lazy fetch in the
		/// `RuntimeLicense` getter.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Once true, operations and `Config` skip the `sbx200c.a(704, ...)` call. The constructor
		/// sets it on both of its early-return paths. Otherwise the first operation called sets it,
		/// after making the call with whatever `rtk` holds at that moment.
		/// </summary>
		private bool rtk_pass = false;

		/// <summary>
		/// `MyDispose` disposes this license object and clears it to null when it is set, so a
		/// repeated dispose skips it.
		/// </summary>
		private System.ComponentModel.License lob = null;
		/// <summary>
		/// Static, so it is shared by every instance. `GetHttpContext` returns it when it is
		/// non-null.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Always returns null, so `GetHttpContext` yields null whenever `httpCtx` is null.
		/// </summary>
		private static object GetHttpContextBase()
		{
			return null;
		}

		/// <summary>
		/// Returns `httpCtx` or, failing that, the result of `GetHttpContextBase`, which is null.
		/// Any exception thrown along the way is swallowed and also gives null, so callers never
		/// see this method throw.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return httpCtx ?? GetHttpContextBase();
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// These three convenience constructors fill the missing container or key with null and
		/// defer all work to the two-argument constructor.
		/// </summary>
		public Webdavclient() : this(null, null) {}
		public Webdavclient(string rtk) : this(null, rtk) {}
		public Webdavclient(IContainer container) : this(container, null) {}

		/// <summary>
		/// The order of steps matters. The instance is first registered with the container, then
		/// `sbx200f.a()` runs, then the inner object is built and seeded, and only then is the
		/// runtime key settled. The key step can return early, so nothing placed after it runs on
		/// those paths.
		/// </summary>
		public Webdavclient(System.ComponentModel.IContainer container, string rtk)
		{
			// Registration happens only when a container is supplied. The instance is added cast
			// to IComponent.
			if (container != null)
				container.Add(this as IComponent);

			sbx200f.a();

			try
			{
				// `syncObj` must exist before `obj` because it is handed to the `sbx200gz`
				// constructor on the next line.
				syncObj = new object();
				obj = new sbx200gz(this, syncObj);
				// These are the same calls the property setters use, so they set the starting
				// values: `CurrentLocks` "", `EncodeURL` true, `LockTimeout` 1000000,
				// `MoveToRename` true, `OverwriteOnCopy` and `OverwriteOnMove` false, and
				// `Password`, `ResourceOwner` and `Username` "". Each matches the property's
				// `DefaultValue` attribute.
				obj.f("");
				obj.a(true);
				obj.e(1000000);
				obj.b(true);
				// `c`, `d` and `e` are overloaded on `obj`. Here a bool argument reaches the
				// `OverwriteOnCopy` and `OverwriteOnMove` setters, while the string versions below
				// reach `Username`, `Password` and `ResourceOwner`. Changing an argument's type
				// would silently route it to a different property.
				obj.c(false);
				obj.d(false);
				obj.d("");
				obj.e("");
				obj.c("");
			}
			catch (sbx200n)
			{
			}

			// When `sbx200r.d()` is true, the key step is skipped entirely: `rtk` stays null and
			// `rtk_pass` becomes true, so no later operation makes the key call either.
			if (sbx200r.d())
			{
				rtk_pass = true;
				return;
			}

			// A supplied key is cached in `rtk`, passed to `sbx200c.a` with 704 and this type,
			// then passed to `sbx200f.a`. `rtk_pass` is set so operations do not repeat the call.
			// With neither early return taken, `rtk_pass` stays false and the first operation
			// makes the call instead, with `rtk` possibly still null.
			if (rtk != null)
			{
				this.rtk = rtk;
				sbx200c.a(704, typeof(Webdavclient), rtk);
				rtk_pass = true; sbx200f.a(rtk);
				return;
			}

			
			
		}

		/// <summary>
		/// Releases `lob` and then `obj`. `lob` is nulled afterwards, while `obj` keeps its
		/// reference, so it is disposed again on every call to this method.
		/// </summary>
		private void MyDispose()
		{
			
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}

			if (obj != null) obj.Dispose();
		}
		
		/// <summary>
		/// Hidden from the property browser. `DefaultValue("")` matches the getter, which never
		/// returns null.
		/// </summary>
		[Category("WebDAVClient")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
			get
			{
				// A cached non-empty key is returned at once, with no call into `sbx200c` or
				// `sbx200f`.
				if (rtk != null && rtk.Length > 0) return rtk;
				// Otherwise the key is fetched from `sbx200c.a` with 704 and this type. Any
				// exception is swallowed and leaves `rtk` as it was. `rtkLen` is not read after
				// the call.
				try {
					int rtkLen = 0;
					rtk = sbx200c.a(704, typeof(Webdavclient), ref rtkLen);
				} catch (Exception) {}
				
				if (!string.IsNullOrEmpty(rtk)) sbx200f.a(rtk);
				// The null case falls through to "", so callers always get a string. For example,
				// a fetch that threw while `rtk` was null yields "".
				if (rtk != null) return rtk;

				return "";
			}
			set
			{
				// The value "-" clears the key. `rtk` becomes null and `sbx200f.a` receives "", so
				// the next get fetches the key again.
				if (value == "-") {
					rtk = null;
					sbx200f.a("");
					return;
				}

				// A null or empty value is ignored and keeps the current key. Only a non-empty
				// value other than "-" replaces `rtk` and is passed to `sbx200f.a`.
				if (value != null && value.Length > 0)
				{
					rtk = value; sbx200f.a(rtk);
				}

					
			}
		}

		/// <summary>
		/// Only the `disposing` path releases anything. No finalizer is declared, so in practice
		/// this runs only through `Dispose()`.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				MyDispose();
		}

		/// <summary>
		/// Releases the inner object and suppresses finalization for this instance.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Raised by `FireSupercoreIntercept`. Its args carry the operation id, an id string and a
		/// raw object.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		public delegate void OnSupercoreInterceptHandler(object sender, WebdavclientSupercoreInterceptEventArgs e);

		/// <summary>
		/// Raised by `FireCertificateValidate`. The handler's final `Accept` value is written back
		/// to the caller's array.
		/// </summary>
		[Description("Fires when the server's TLS certificate has to be validated.")]
		public event OnCertificateValidateHandler OnCertificateValidate;
		public delegate void OnCertificateValidateHandler(object sender, WebdavclientCertificateValidateEventArgs e);

		/// <summary>
		/// Also raised by the other `Fire*` methods, except `FireError`, when their own handler
		/// throws. In that case the error code is -1 and the description carries the handler's
		/// message.
		/// </summary>
		[Description("Information about connection and request errors.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, WebdavclientErrorEventArgs e);

		/// <summary>
		/// Raised by `FireExternalSign`. The handler's `SignedData` is copied back into the
		/// caller's array.
		/// </summary>
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
		public delegate void OnExternalSignHandler(object sender, WebdavclientExternalSignEventArgs e);

		/// <summary>
		/// Raised by `FireListEntry` with only a file name. `CurrentListEntry` reads the entry's
		/// details from `obj`.
		/// </summary>
		[Description("Passes the next directory listing entry to the application.")]
		public event OnListEntryHandler OnListEntry;
		public delegate void OnListEntryHandler(object sender, WebdavclientListEntryEventArgs e);

		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		public delegate void OnNotificationHandler(object sender, WebdavclientNotificationEventArgs e);

		/// <summary>
		/// Raised by `FireOperationError` with the URL, status, error and description strings.
		/// </summary>
		[Description("Reports a protocol error.")]
		public event OnOperationErrorHandler OnOperationError;
		public delegate void OnOperationErrorHandler(object sender, WebdavclientOperationErrorEventArgs e);

		/// <summary>
		/// Raised by `FireProgress`. The handler can set `Cancel`, which is written back to the
		/// caller's array.
		/// </summary>
		[Description("Fires periodically during the data transfer.")]
		public event OnProgressHandler OnProgress;
		public delegate void OnProgressHandler(object sender, WebdavclientProgressEventArgs e);

		/// <summary>
		/// Each `...Completed` event is raised from inside its async method's task, on the task's
		/// thread, after `asyncMethodName` has been cleared. The error code and description in the
		/// args are filled only when the operation threw `sbx200n`.
		/// </summary>
		public event OnConnectCompletedHandler ConnectCompleted;
		public delegate void OnConnectCompletedHandler(object sender, WebdavclientAsyncCompletedEventArgs e);

		public event OnCopyCompletedHandler CopyCompleted;
		public delegate void OnCopyCompletedHandler(object sender, WebdavclientAsyncCompletedEventArgs e);

		public event OnCustomRequestCompletedHandler CustomRequestCompleted;
		public delegate void OnCustomRequestCompletedHandler(object sender, WebdavclientAsyncCompletedEventArgs e);

		public event OnDeleteDirCompletedHandler DeleteDirCompleted;
		public delegate void OnDeleteDirCompletedHandler(object sender, WebdavclientAsyncCompletedEventArgs e);

		public event OnDeleteFileCompletedHandler DeleteFileCompleted;
		public delegate void OnDeleteFileCompletedHandler(object sender, WebdavclientAsyncCompletedEventArgs e);

		public event OnDirExistsCompletedHandler DirExistsCompleted;
		public delegate void OnDirExistsCompletedHandler(object sender, WebdavclientAsyncCompletedEventArgs e);

		public event OnDisconnectCompletedHandler DisconnectCompleted;
		public delegate void OnDisconnectCompletedHandler(object sender, WebdavclientAsyncCompletedEventArgs e);

		public event OnDownloadFileCompletedHandler DownloadFileCompleted;
		public delegate void OnDownloadFileCompletedHandler(object sender, WebdavclientAsyncCompletedEventArgs e);

		public event OnDownloadStreamCompletedHandler DownloadStreamCompleted;
		public delegate void OnDownloadStreamCompletedHandler(object sender, WebdavclientAsyncCompletedEventArgs e);

		public event OnFileExistsCompletedHandler FileExistsCompleted;
		public delegate void OnFileExistsCompletedHandler(object sender, WebdavclientAsyncCompletedEventArgs e);

		public event OnGetFileSizeCompletedHandler GetFileSizeCompleted;
		public delegate void OnGetFileSizeCompletedHandler(object sender, WebdavclientAsyncCompletedEventArgs e);

		public event OnListDirCompletedHandler ListDirCompleted;
		public delegate void OnListDirCompletedHandler(object sender, WebdavclientAsyncCompletedEventArgs e);

		public event OnListDirRecursiveCompletedHandler ListDirRecursiveCompleted;
		public delegate void OnListDirRecursiveCompletedHandler(object sender, WebdavclientAsyncCompletedEventArgs e);

		public event OnLockCompletedHandler LockCompleted;
		public delegate void OnLockCompletedHandler(object sender, WebdavclientAsyncCompletedEventArgs e);

		public event OnMakeDirCompletedHandler MakeDirCompleted;
		public delegate void OnMakeDirCompletedHandler(object sender, WebdavclientAsyncCompletedEventArgs e);

		public event OnMoveFileCompletedHandler MoveFileCompleted;
		public delegate void OnMoveFileCompletedHandler(object sender, WebdavclientAsyncCompletedEventArgs e);

		public event OnRefreshLockCompletedHandler RefreshLockCompleted;
		public delegate void OnRefreshLockCompletedHandler(object sender, WebdavclientAsyncCompletedEventArgs e);

		public event OnRenameCompletedHandler RenameCompleted;
		public delegate void OnRenameCompletedHandler(object sender, WebdavclientAsyncCompletedEventArgs e);

		public event OnUnlockCompletedHandler UnlockCompleted;
		public delegate void OnUnlockCompletedHandler(object sender, WebdavclientAsyncCompletedEventArgs e);

		public event OnUploadFileCompletedHandler UploadFileCompleted;
		public delegate void OnUploadFileCompletedHandler(object sender, WebdavclientAsyncCompletedEventArgs e);

		public event OnUploadStreamCompletedHandler UploadStreamCompleted;
		public delegate void OnUploadStreamCompletedHandler(object sender, WebdavclientAsyncCompletedEventArgs e);


		/// <summary>
		/// The getter and setter reach `obj` through different members. The setter first casts
		/// `obj` to `sbx200t`, so that cast must hold for the assignment to work.
		/// </summary>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot
		{
			get{ return obj.ft(); }
			set{ ((sbx200t)obj).h(value); }
		}


		/// <summary>
		/// Every `Fire*` method follows this shape. It does nothing when no handler is attached,
		/// copies `obj`'s charset and the arguments into a fresh args object, and runs the handler.
		/// If the handler throws, the exception is wrapped in an `sbx200n` with code -1, reported
		/// through `OnError`, and handed to `obj.a`. It is not rethrown, so the caller continues.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj)
		{
			if (OnSupercoreIntercept != null)
			{
				WebdavclientSupercoreInterceptEventArgs e = new WebdavclientSupercoreInterceptEventArgs();
				e.Charset = obj.ar();
				e._opId = opId;e._id = id;e._obj = sbbObj;
				try
				{
					OnSupercoreIntercept(this,e);
				}
				catch (Exception ex)
				{
					// The wrapper keeps the original exception and prefixes its message. Example:
					// a handler throwing "boom" produces "An unhandled error occurred in the
					// SupercoreIntercept event handler: boom".
					sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError != null)
					{
						WebdavclientErrorEventArgs ee = new WebdavclientErrorEventArgs();
						ee._ErrorCode = se.a();ee._Description = se.b();
						OnError(this, ee);
					}
					
					obj.a(se);
				}

			}
		}

		/// <summary>
		/// `accept` is a one-element in/out array. The handler starts with `accept[0]` in
		/// `e.Accept`, and whatever `e._Accept` holds afterwards is written back. This happens even
		/// when the handler threw, since the write-back follows the catch. With no handler,
		/// `accept[0]` is left untouched.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCertificateValidate(string address, bool[] accept)
		{
			if (OnCertificateValidate != null)
			{
				WebdavclientCertificateValidateEventArgs e = new WebdavclientCertificateValidateEventArgs();
				e.Charset = obj.ar();
				e._Address = address;e._Accept = accept[0];
				try
				{
					OnCertificateValidate(this,e);
				}
				catch (Exception ex)
				{
					sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the CertificateValidate event handler: " + ex.Message);
					if (OnError != null)
					{
						WebdavclientErrorEventArgs ee = new WebdavclientErrorEventArgs();
						ee._ErrorCode = se.a();ee._Description = se.b();
						OnError(this, ee);
					}
					
					obj.a(se);
				}
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		/// Unlike the other `Fire*` methods, a throwing `OnError` handler is not reported through
		/// `OnError` again, which would re-enter this same handler. The wrapped exception goes only
		/// to `obj.a`.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (OnError != null)
			{
				WebdavclientErrorEventArgs e = new WebdavclientErrorEventArgs();
				e.Charset = obj.ar();
				e._ErrorCode = errorCode;e._Description = description;
				try
				{
					OnError(this,e);
				}
				catch (Exception ex)
				{
					sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
obj.a(se);
				}

			}
		}

		/// <summary>
		/// `signedData` is a one-element in/out array. The handler sees the incoming
		/// `signedData[0]`, and its `e._SignedData` is copied back after the handler returns or
		/// throws.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			if (OnExternalSign != null)
			{
				WebdavclientExternalSignEventArgs e = new WebdavclientExternalSignEventArgs();
				e.Charset = obj.ar();
				e._OperationId = operationId;e._HashAlgorithm = hashAlgorithm;e._Pars = pars;e._Data = data;e._SignedData = signedData[0];
				try
				{
					OnExternalSign(this,e);
				}
				catch (Exception ex)
				{
					sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
					if (OnError != null)
					{
						WebdavclientErrorEventArgs ee = new WebdavclientErrorEventArgs();
						ee._ErrorCode = se.a();ee._Description = se.b();
						OnError(this, ee);
					}
					
					obj.a(se);
				}
				signedData[0] = e._SignedData;
			}
		}

		/// <summary>
		/// Only the file name travels with the event. `CurrentListEntry` builds its details from
		/// `obj.t()` when read.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireListEntry(string filename)
		{
			if (OnListEntry != null)
			{
				WebdavclientListEntryEventArgs e = new WebdavclientListEntryEventArgs();
				e.Charset = obj.ar();
				e._Filename = filename;
				try
				{
					OnListEntry(this,e);
				}
				catch (Exception ex)
				{
					sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the ListEntry event handler: " + ex.Message);
					if (OnError != null)
					{
						WebdavclientErrorEventArgs ee = new WebdavclientErrorEventArgs();
						ee._ErrorCode = se.a();ee._Description = se.b();
						OnError(this, ee);
					}
					
					obj.a(se);
				}

			}
		}

		/// <summary>
		/// The event ID and parameter strings are passed through unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam)
		{
			if (OnNotification != null)
			{
				WebdavclientNotificationEventArgs e = new WebdavclientNotificationEventArgs();
				e.Charset = obj.ar();
				e._EventID = eventID;e._EventParam = eventParam;
				try
				{
					OnNotification(this,e);
				}
				catch (Exception ex)
				{
					sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null)
					{
						WebdavclientErrorEventArgs ee = new WebdavclientErrorEventArgs();
						ee._ErrorCode = se.a();ee._Description = se.b();
						OnError(this, ee);
					}
					
					obj.a(se);
				}

			}
		}

		/// <summary>
		/// The four protocol-error strings are copied into the args unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireOperationError(string URL, string status, string error, string description)
		{
			if (OnOperationError != null)
			{
				WebdavclientOperationErrorEventArgs e = new WebdavclientOperationErrorEventArgs();
				e.Charset = obj.ar();
				e._URL = URL;e._Status = status;e._Error = error;e._Description = description;
				try
				{
					OnOperationError(this,e);
				}
				catch (Exception ex)
				{
					sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the OperationError event handler: " + ex.Message);
					if (OnError != null)
					{
						WebdavclientErrorEventArgs ee = new WebdavclientErrorEventArgs();
						ee._ErrorCode = se.a();ee._Description = se.b();
						OnError(this, ee);
					}
					
					obj.a(se);
				}

			}
		}

		/// <summary>
		/// `cancel` is a one-element in/out array. Example: `cancel[0]` is false, the handler sets
		/// `e.Cancel` to true, and after return `cancel[0]` is true for the caller to read. A
		/// handler that throws still gets its current `Cancel` value written back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long total, long current, bool[] cancel)
		{
			if (OnProgress != null)
			{
				WebdavclientProgressEventArgs e = new WebdavclientProgressEventArgs();
				e.Charset = obj.ar();
				e._Total = total;e._Current = current;e._Cancel = cancel[0];
				try
				{
					OnProgress(this,e);
				}
				catch (Exception ex)
				{
					sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
					if (OnError != null)
					{
						WebdavclientErrorEventArgs ee = new WebdavclientErrorEventArgs();
						ee._ErrorCode = se.a();ee._Description = se.b();
						OnError(this, ee);
					}
					
					obj.a(se);
				}
				cancel[0] = e._Cancel;
			}
		}


		/// <summary>
		/// Each read wraps `obj`'s current list in a new `CertificateList`, or returns null if
		/// `obj` has none. Assigning null passes null to `obj`. Errors here and in the other
		/// certificate, CRL and OCSP list properties surface as `SecureBlackboxException`, not the
		/// WebDAV-specific type.
		/// </summary>
		[Browsable(false)]
		[Description("The TLS client certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WebDAVClient")]
		public CertificateList ClientChain
		{
			get {
				try {
				
					sbx200u retval = obj.dy();
					return (retval == null) ? null : new CertificateList(retval, false, 0);
				} catch (sbx200n e) { throw new SecureBlackboxException(e); } 
			}
			set {
				try {
					obj.d((value == null) ? null : (sbx200u) value.GetUnderlyingObject());
				} catch (sbx200n e) { throw new SecureBlackboxException(e); }
			}
		}
		
		/// <summary>
		/// Read-only, and a new `ConnectionInfo` wrapper is built on every read.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("WebDAVClient")]
		[Description("Returns the details of the underlying network connection.")]
		[ReadOnly(true)]
		public ConnectionInfo ConnectionInfo
		{
			get {
				try {
				
					sbx200br retval = obj.d3();
					return (retval == null) ? null : new ConnectionInfo(retval);
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		/// <summary>
		/// The designer looks up `ShouldSerialize` plus the property name by convention. Returning
		/// false keeps this property out of generated designer code even though it has a getter.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeConnectionInfo() { return false; }
		
		/// <summary>
		/// Built anew from `obj.t()` on each read, or null when `obj` returns none.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("WebDAVClient")]
		[Description("Populates the details of a list entry.")]
		[ReadOnly(true)]
		public WebDAVListEntry CurrentListEntry
		{
			get {
				try {
				
					sbx200g0 retval = obj.t();
					return (retval == null) ? null : new WebDAVListEntry(retval);
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCurrentListEntry() { return false; }
		
		/// <summary>
		/// Shown in the property browser but read-only, and kept out of designer serialization by
		/// `ShouldSerializeExternalCrypto`.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WebDAVClient")]
		[Description("Provides access to external signing and DC parameters.")]
		[ReadOnly(true)]
		public ExternalCrypto ExternalCrypto
		{
			get {
				try {
				
					sbx200ab retval = obj.d4();
					return (retval == null) ? null : new ExternalCrypto(retval);
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() { return false; }
		
		/// <summary>
		/// Both directions go through the list's underlying object. A list assigned here is passed
		/// by its underlying object, not copied by this wrapper.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WebDAVClient")]
		[Description("Additional certificates for chain validation.")]
		public CertificateList KnownCertificates
		{
			get {
				try {
				
					sbx200u retval = obj.du();
					return (retval == null) ? null : new CertificateList(retval, false, 0);
				} catch (sbx200n e) { throw new SecureBlackboxException(e); } 
			}
			set {
				try {
					obj.b((value == null) ? null : (sbx200u) value.GetUnderlyingObject());
				} catch (sbx200n e) { throw new SecureBlackboxException(e); }
			}
		}
		
		/// <summary>
		/// Same wrapping as the certificate lists, with the CRL list type and `obj.a` overloaded on
		/// that type.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WebDAVClient")]
		[Description("Additional CRLs for chain validation.")]
		public CRLList KnownCRLs
		{
			get {
				try {
				
					sbx200ac retval = obj.dw();
					return (retval == null) ? null : new CRLList(retval, false, 0);
				} catch (sbx200n e) { throw new SecureBlackboxException(e); } 
			}
			set {
				try {
					obj.a((value == null) ? null : (sbx200ac) value.GetUnderlyingObject());
				} catch (sbx200n e) { throw new SecureBlackboxException(e); }
			}
		}
		
		/// <summary>
		/// Same wrapping as the certificate lists, with the OCSP response list type.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WebDAVClient")]
		[Description("Additional OCSP responses for chain validation.")]
		public OCSPResponseList KnownOCSPs
		{
			get {
				try {
				
					sbx200ad retval = obj.dx();
					return (retval == null) ? null : new OCSPResponseList(retval, false, 0);
				} catch (sbx200n e) { throw new SecureBlackboxException(e); } 
			}
			set {
				try {
					obj.a((value == null) ? null : (sbx200ad) value.GetUnderlyingObject());
				} catch (sbx200n e) { throw new SecureBlackboxException(e); }
			}
		}
		
		/// <summary>
		/// Read-only. A new `ProxySettings` wrapper is built on each read, so settings are changed
		/// through the returned object.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WebDAVClient")]
		[Description("The proxy server settings.")]
		[ReadOnly(true)]
		public ProxySettings Proxy
		{
			get {
				try {
				
					sbx200ae retval = obj.d0();
					return (retval == null) ? null : new ProxySettings(retval);
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() { return false; }
		
		/// <summary>
		/// Getter only. The `CertificateList` is built with `true` as its second argument, where
		/// every other list here passes false.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("WebDAVClient")]
		[Description("The TLS server's certificate chain.")]
		public CertificateList ServerChain
		{
			get {
				try {
				
					sbx200u retval = obj.dz();
					return (retval == null) ? null : new CertificateList(retval, true, 0);
				} catch (sbx200n e) { throw new SecureBlackboxException(e); } 
			}
		}
		
		/// <summary>
		/// Read-only, returning a new wrapper over `obj`'s socket settings on every read.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WebDAVClient")]
		[Description("Manages network connection settings.")]
		[ReadOnly(true)]
		public SocketSettings SocketSettings
		{
			get {
				try {
				
					sbx200af retval = obj.d1();
					return (retval == null) ? null : new SocketSettings(retval);
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() { return false; }
		
		/// <summary>
		/// Read-only, returning a new wrapper over `obj`'s TLS settings on every read.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WebDAVClient")]
		[Description("Manages TLS layer settings.")]
		[ReadOnly(true)]
		public TLSSettings TLSSettings
		{
			get {
				try {
				
					sbx200ag retval = obj.d2();
					return (retval == null) ? null : new TLSSettings(retval);
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() { return false; }
		
		/// <summary>
		/// The setter reaches `obj.a` with a `sbx200u` argument, an overload distinct from the CRL
		/// and OCSP setters above.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WebDAVClient")]
		[Description("A list of trusted certificates for chain validation.")]
		public CertificateList TrustedCertificates
		{
			get {
				try {
				
					sbx200u retval = obj.dt();
					return (retval == null) ? null : new CertificateList(retval, false, 0);
				} catch (sbx200n e) { throw new SecureBlackboxException(e); } 
			}
			set {
				try {
					obj.a((value == null) ? null : (sbx200u) value.GetUnderlyingObject());
				} catch (sbx200n e) { throw new SecureBlackboxException(e); }
			}
		}
		
		/// <summary>
		/// Read straight from `obj` on each access. It has no setter here.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("WebDAVClient")]
		[Description("The base URL.")]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string BaseURL
		{
			get {
				try {
					return obj.n();
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		
		/// <summary>
		/// Read from `obj` on every access, so it reflects the connection state at that moment.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("WebDAVClient")]
		[Description("Indicates whether the connection is active.")]
		[ReadOnly(true)]
		[DefaultValue(false)]
		public bool Connected
		{
			get {
				try {
					return obj.u();
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		
		/// <summary>
		/// A plain string passed to and from `obj`. The constructor seeds it with "" through the
		/// same setter call.
		/// </summary>
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("The list of current object locks.")]
		[DefaultValue("")]
		public string CurrentLocks
		{
			get {
				try {
					return obj.s();
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
			set {
				try {
					obj.f(value);
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		
		/// <summary>
		/// The constructor's `obj.a(true)` makes true the starting value, matching
		/// `DefaultValue(true)`.
		/// </summary>
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("Enables or disables URL encoding.")]
		[DefaultValue(true)]
		public bool EncodeURL
		{
			get {
				try {
					return obj.y();
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
			set {
				try {
					obj.a(value);
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		
		/// <summary>
		/// `obj` returns a number, which is cast to the enum without a range check.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("WebDAVClient")]
		[Description("Specifies the depth of the current lock.")]
		[ReadOnly(true)]
		[DefaultValue(WebdavclientLockDepths.cwddZero)]
		public WebdavclientLockDepths LockDepth
		{
			get {
				try {
					return (WebdavclientLockDepths) obj.p();
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		
		/// <summary>
		/// Also a plain numeric cast from `obj`'s value to the enum.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("WebDAVClient")]
		[Description("Specifies the scope of the current lock.")]
		[ReadOnly(true)]
		[DefaultValue(WebdavclientLockScopes.cwlsExclusive)]
		public WebdavclientLockScopes LockScope
		{
			get {
				try {
					return (WebdavclientLockScopes) obj.o();
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		
		/// <summary>
		/// Seeded with 1000000 by the constructor through the same `obj.e` call.
		/// </summary>
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("Specifies the timeout of the current lock.")]
		[DefaultValue(1000000)]
		public int LockTimeout
		{
			get {
				try {
					return obj.r();
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
			set {
				try {
					obj.e(value);
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		
		/// <summary>
		/// Seeded to true by the constructor's `obj.b(true)`.
		/// </summary>
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("Enables move-to-rename operation handling mode.")]
		[DefaultValue(true)]
		public bool MoveToRename
		{
			get {
				try {
					return obj.z();
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
			set {
				try {
					obj.b(value);
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		
		/// <summary>
		/// Seeded to false by the constructor's `obj.c(false)`.
		/// </summary>
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("Enables overwriting on copy.")]
		[DefaultValue(false)]
		public bool OverwriteOnCopy
		{
			get {
				try {
					return obj.aa();
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
			set {
				try {
					obj.c(value);
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		
		/// <summary>
		/// Seeded to false by the constructor's `obj.d(false)`.
		/// </summary>
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("Enables overwriting on move.")]
		[DefaultValue(false)]
		public bool OverwriteOnMove
		{
			get {
				try {
					return obj.ab();
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
			set {
				try {
					obj.d(value);
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		
		/// <summary>
		/// Stored in `obj` as given. The getter returns it back as a plain string.
		/// </summary>
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("A password to authenticate to the server.")]
		[DefaultValue("")]
		public string Password
		{
			get {
				try {
					return obj.k();
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
			set {
				try {
					obj.d(value);
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		
		/// <summary>
		/// Seeded to "" by the constructor's `obj.e("")`.
		/// </summary>
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("Indicates the resource owner.")]
		[DefaultValue("")]
		public string ResourceOwner
		{
			get {
				try {
					return obj.m();
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
			set {
				try {
					obj.e(value);
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}
		
		/// <summary>
		/// Seeded to "" by the constructor's `obj.c("")`.
		/// </summary>
		[Browsable(true)]
		[Category("WebDAVClient")]
		[Description("A username to authenticate to the server.")]
		[DefaultValue("")]
		public string Username
		{
			get {
				try {
					return obj.j();
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
			set {
				try {
					obj.c(value);
				} catch (sbx200n e) { throw new SecureBlackboxWebdavclientException(e); }
			}
		}


		/// <summary>
		/// The key check runs first, as in every operation. The exact, case-sensitive string
		/// "NodeID" is answered by `sbx200d.a()` without touching `obj`, and any other string goes
		/// to `obj.ce`.
		/// </summary>
		public string Config(string configurationString) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			if (configurationString == "NodeID") {
				return sbx200d.a();
			}
			try {
				return obj.ce(configurationString);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// The synchronous shape shared by every operation below: run the key check once, forward
		/// the arguments to `obj` on the caller's thread, and rethrow `sbx200n` as
		/// `SecureBlackboxWebdavclientException`.
		/// </summary>
		public void Connect(string URL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			try {
				obj.i(URL);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// Shared by all the async methods. A non-empty value names the async call still marked
		/// pending. It is set on the caller's thread before the task starts and cleared in each
		/// task's finally block.
		/// </summary>
		private string asyncMethodName = "";
		/// <summary>
		/// A second async call made while this field is set throws `InvalidOperationException`.
		/// Example: calling `CopyAsync` while `ConnectAsync` runs gives "The previous call to
		/// 'ConnectAsync' has not yet completed."
		/// </summary>
		public Task ConnectAsync(string URL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "ConnectAsync";
			
			// The work runs on a task started with `Task.Factory.StartNew`. Only `sbx200n` is
			// caught, so such a failure leaves the returned Task completed normally and is visible
			// only through `ConnectCompleted`. Any other exception faults the Task.
			return Task.Factory.StartNew(() =>
			{
				sbx200n ex = null;
				try
				{
					obj.i(URL);
					
				}
				catch (sbx200n e)
				{ ex = e; }
				finally
				{
					// The field is cleared before the completed event is raised, so a
					// `ConnectCompleted` handler may start another async call without being
					// refused.
					asyncMethodName = "";
					if (ConnectCompleted != null) {
						WebdavclientAsyncCompletedEventArgs args = new WebdavclientAsyncCompletedEventArgs();
						// The args carry the error code and description only on failure. On
						// success they are left at their defaults.
						if (ex != null) {
							args._ErrorCode = ex.a();
							args._Description = ex.b();
						}
						ConnectCompleted(this, args);
					}
				}
			}
			);
			
		}
		
		/// <summary>
		/// Forwards source then destination unchanged. Whether an existing destination is replaced
		/// is left to `OverwriteOnCopy`, which is stored in `obj`.
		/// </summary>
		public void Copy(string sourceURL, string destURL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			try {
				obj.f(sourceURL, destURL);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// Same pending-call guard and completion pattern as `ConnectAsync`, raising
		/// `CopyCompleted`.
		/// </summary>
		public Task CopyAsync(string sourceURL, string destURL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "CopyAsync";
			
			return Task.Factory.StartNew(() =>
			{
				sbx200n ex = null;
				try
				{
					obj.f(sourceURL, destURL);
					
				}
				catch (sbx200n e)
				{ ex = e; }
				finally
				{
					asyncMethodName = "";
					if (CopyCompleted != null) {
						WebdavclientAsyncCompletedEventArgs args = new WebdavclientAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.a();
							args._Description = ex.b();
						}
						CopyCompleted(this, args);
					}
				}
			}
			);
			
		}
		
		/// <summary>
		/// The three strings go to `obj.a` as they are, and its string result is returned.
		/// </summary>
		public string CustomRequest(string URL, string method, string properties) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			try {
				return obj.a(URL, method, properties);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// The task returns from inside the try, but the finally block still clears
		/// `asyncMethodName` and raises `CustomRequestCompleted` first.
		/// </summary>
		public Task<string> CustomRequestAsync(string URL, string method, string properties) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "CustomRequestAsync";
			
			return Task.Factory.StartNew(() =>
			{
				sbx200n ex = null;
				string funcRetval = null;
				try
				{
					funcRetval = obj.a(URL, method, properties);
					return funcRetval;
				}
				catch (sbx200n e)
				{ ex = e; }
				finally
				{
					asyncMethodName = "";
					if (CustomRequestCompleted != null) {
						WebdavclientAsyncCompletedEventArgs args = new WebdavclientAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.a();
							args._Description = ex.b();
						}
						CustomRequestCompleted(this, args);
					}
				}
				// Reached only after `sbx200n` was caught. `funcRetval` is still null, so the
				// Task's result is null and the error appears only in the completed event's args.
				return funcRetval;
			}
			);
			
		}
		
		/// <summary>
		/// The URL is forwarded to `obj.k` as given.
		/// </summary>
		public void DeleteDir(string URL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			try {
				obj.k(URL);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// Same guard and completion pattern, raising `DeleteDirCompleted`.
		/// </summary>
		public Task DeleteDirAsync(string URL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "DeleteDirAsync";
			
			return Task.Factory.StartNew(() =>
			{
				sbx200n ex = null;
				try
				{
					obj.k(URL);
					
				}
				catch (sbx200n e)
				{ ex = e; }
				finally
				{
					asyncMethodName = "";
					if (DeleteDirCompleted != null) {
						WebdavclientAsyncCompletedEventArgs args = new WebdavclientAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.a();
							args._Description = ex.b();
						}
						DeleteDirCompleted(this, args);
					}
				}
			}
			);
			
		}
		
		/// <summary>
		/// The URL is forwarded to `obj.j` as given.
		/// </summary>
		public void DeleteFile(string URL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			try {
				obj.j(URL);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// Same guard and completion pattern, raising `DeleteFileCompleted`.
		/// </summary>
		public Task DeleteFileAsync(string URL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "DeleteFileAsync";
			
			return Task.Factory.StartNew(() =>
			{
				sbx200n ex = null;
				try
				{
					obj.j(URL);
					
				}
				catch (sbx200n e)
				{ ex = e; }
				finally
				{
					asyncMethodName = "";
					if (DeleteFileCompleted != null) {
						WebdavclientAsyncCompletedEventArgs args = new WebdavclientAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.a();
							args._Description = ex.b();
						}
						DeleteFileCompleted(this, args);
					}
				}
			}
			);
			
		}
		
		/// <summary>
		/// Returns `obj`'s answer directly. A failure throws instead of returning false.
		/// </summary>
		public bool DirExists(string URL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			try {
				return obj.l(URL);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// The Task result is false both when `obj.l` returns false and when it throws `sbx200n`.
		/// Only `DirExistsCompleted`'s args tell these two cases apart.
		/// </summary>
		public Task<bool> DirExistsAsync(string URL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "DirExistsAsync";
			
			return Task.Factory.StartNew(() =>
			{
				sbx200n ex = null;
				bool funcRetval = false;
				try
				{
					funcRetval = obj.l(URL);
					return funcRetval;
				}
				catch (sbx200n e)
				{ ex = e; }
				finally
				{
					asyncMethodName = "";
					if (DirExistsCompleted != null) {
						WebdavclientAsyncCompletedEventArgs args = new WebdavclientAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.a();
							args._Description = ex.b();
						}
						DirExistsCompleted(this, args);
					}
				}
				return funcRetval;
			}
			);
			
		}
		
		/// <summary>
		/// Takes no arguments. Only the key check and the exception wrapping surround the forward
		/// to `obj.af`.
		/// </summary>
		public void Disconnect() {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			try {
				obj.af();
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// Same guard and completion pattern, raising `DisconnectCompleted`.
		/// </summary>
		public Task DisconnectAsync() {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "DisconnectAsync";
			
			return Task.Factory.StartNew(() =>
			{
				sbx200n ex = null;
				try
				{
					obj.af();
					
				}
				catch (sbx200n e)
				{ ex = e; }
				finally
				{
					asyncMethodName = "";
					if (DisconnectCompleted != null) {
						WebdavclientAsyncCompletedEventArgs args = new WebdavclientAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.a();
							args._Description = ex.b();
						}
						DisconnectCompleted(this, args);
					}
				}
			}
			);
			
		}
		
		/// <summary>
		/// The argument order is remote then local. `UploadFile` uses the opposite order, local
		/// then remote.
		/// </summary>
		public void DownloadFile(string remoteFile, string localFile) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			try {
				obj.d(remoteFile, localFile);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// Same guard and completion pattern, raising `DownloadFileCompleted`.
		/// </summary>
		public Task DownloadFileAsync(string remoteFile, string localFile) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "DownloadFileAsync";
			
			return Task.Factory.StartNew(() =>
			{
				sbx200n ex = null;
				try
				{
					obj.d(remoteFile, localFile);
					
				}
				catch (sbx200n e)
				{ ex = e; }
				finally
				{
					asyncMethodName = "";
					if (DownloadFileCompleted != null) {
						WebdavclientAsyncCompletedEventArgs args = new WebdavclientAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.a();
							args._Description = ex.b();
						}
						DownloadFileCompleted(this, args);
					}
				}
			}
			);
			
		}
		
		/// <summary>
		/// The caller's stream object itself is passed to `obj`.
		/// </summary>
		public void DownloadStream(string remoteFile, System.IO.Stream localStream) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			try {
				obj.a(remoteFile, localStream);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// The lambda captures `localStream`, which is used on the task's thread. The caller must
		/// keep the stream usable until the Task finishes.
		/// </summary>
		public Task DownloadStreamAsync(string remoteFile, System.IO.Stream localStream) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "DownloadStreamAsync";
			
			return Task.Factory.StartNew(() =>
			{
				sbx200n ex = null;
				try
				{
					obj.a(remoteFile, localStream);
					
				}
				catch (sbx200n e)
				{ ex = e; }
				finally
				{
					asyncMethodName = "";
					if (DownloadStreamCompleted != null) {
						WebdavclientAsyncCompletedEventArgs args = new WebdavclientAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.a();
							args._Description = ex.b();
						}
						DownloadStreamCompleted(this, args);
					}
				}
			}
			);
			
		}
		
		/// <summary>
		/// Like `DirExists`, a failure throws rather than returning false.
		/// </summary>
		public bool FileExists(string URL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			try {
				return obj.m(URL);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// The Task result is false both when the file is absent and when `obj.m` throws `sbx200n`.
		/// `FileExistsCompleted` carries the difference.
		/// </summary>
		public Task<bool> FileExistsAsync(string URL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "FileExistsAsync";
			
			return Task.Factory.StartNew(() =>
			{
				sbx200n ex = null;
				bool funcRetval = false;
				try
				{
					funcRetval = obj.m(URL);
					return funcRetval;
				}
				catch (sbx200n e)
				{ ex = e; }
				finally
				{
					asyncMethodName = "";
					if (FileExistsCompleted != null) {
						WebdavclientAsyncCompletedEventArgs args = new WebdavclientAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.a();
							args._Description = ex.b();
						}
						FileExistsCompleted(this, args);
					}
				}
				return funcRetval;
			}
			);
			
		}
		
		/// <summary>
		/// The size comes straight from `obj.n` as a long.
		/// </summary>
		public long GetFileSize(string URL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			try {
				return obj.n(URL);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// A caught failure leaves `funcRetval` at 0, so the Task result is 0 and the error is
		/// reported only through `GetFileSizeCompleted`.
		/// </summary>
		public Task<long> GetFileSizeAsync(string URL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "GetFileSizeAsync";
			
			return Task.Factory.StartNew(() =>
			{
				sbx200n ex = null;
				long funcRetval = 0;
				try
				{
					funcRetval = obj.n(URL);
					return funcRetval;
				}
				catch (sbx200n e)
				{ ex = e; }
				finally
				{
					asyncMethodName = "";
					if (GetFileSizeCompleted != null) {
						WebdavclientAsyncCompletedEventArgs args = new WebdavclientAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.a();
							args._Description = ex.b();
						}
						GetFileSizeCompleted(this, args);
					}
				}
				return funcRetval;
			}
			);
			
		}
		
		/// <summary>
		/// Both flags are passed through unchanged to `obj.a`, and the listing comes back as one
		/// string.
		/// </summary>
		public string ListDir(string URL, bool includeFiles, bool includeDirectories) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			try {
				return obj.a(URL, includeFiles, includeDirectories);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// On a caught failure the Task result is null rather than a listing.
		/// </summary>
		public Task<string> ListDirAsync(string URL, bool includeFiles, bool includeDirectories) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "ListDirAsync";
			
			return Task.Factory.StartNew(() =>
			{
				sbx200n ex = null;
				string funcRetval = null;
				try
				{
					funcRetval = obj.a(URL, includeFiles, includeDirectories);
					return funcRetval;
				}
				catch (sbx200n e)
				{ ex = e; }
				finally
				{
					asyncMethodName = "";
					if (ListDirCompleted != null) {
						WebdavclientAsyncCompletedEventArgs args = new WebdavclientAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.a();
							args._Description = ex.b();
						}
						ListDirCompleted(this, args);
					}
				}
				return funcRetval;
			}
			);
			
		}
		
		/// <summary>
		/// Differs from `ListDir` only in calling `obj.b` instead of `obj.a`, with the same
		/// arguments.
		/// </summary>
		public string ListDirRecursive(string URL, bool includeFiles, bool includeDirectories) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			try {
				return obj.b(URL, includeFiles, includeDirectories);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// Same pattern as `ListDirAsync`, raising `ListDirRecursiveCompleted` and yielding null on
		/// a caught failure.
		/// </summary>
		public Task<string> ListDirRecursiveAsync(string URL, bool includeFiles, bool includeDirectories) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "ListDirRecursiveAsync";
			
			return Task.Factory.StartNew(() =>
			{
				sbx200n ex = null;
				string funcRetval = null;
				try
				{
					funcRetval = obj.b(URL, includeFiles, includeDirectories);
					return funcRetval;
				}
				catch (sbx200n e)
				{ ex = e; }
				finally
				{
					asyncMethodName = "";
					if (ListDirRecursiveCompleted != null) {
						WebdavclientAsyncCompletedEventArgs args = new WebdavclientAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.a();
							args._Description = ex.b();
						}
						ListDirRecursiveCompleted(this, args);
					}
				}
				return funcRetval;
			}
			);
			
		}
		
		/// <summary>
		/// Returns the string produced by `obj.p`. `RefreshLock` and `Unlock` take a lock string as
		/// their second argument.
		/// </summary>
		public string Lock(string URL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			try {
				return obj.p(URL);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// On a caught failure the Task result is null, and the error is reported through
		/// `LockCompleted`.
		/// </summary>
		public Task<string> LockAsync(string URL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "LockAsync";
			
			return Task.Factory.StartNew(() =>
			{
				sbx200n ex = null;
				string funcRetval = null;
				try
				{
					funcRetval = obj.p(URL);
					return funcRetval;
				}
				catch (sbx200n e)
				{ ex = e; }
				finally
				{
					asyncMethodName = "";
					if (LockCompleted != null) {
						WebdavclientAsyncCompletedEventArgs args = new WebdavclientAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.a();
							args._Description = ex.b();
						}
						LockCompleted(this, args);
					}
				}
				return funcRetval;
			}
			);
			
		}
		
		/// <summary>
		/// The URL is forwarded to `obj.o` as given.
		/// </summary>
		public void MakeDir(string URL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			try {
				obj.o(URL);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// Same guard and completion pattern, raising `MakeDirCompleted`.
		/// </summary>
		public Task MakeDirAsync(string URL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "MakeDirAsync";
			
			return Task.Factory.StartNew(() =>
			{
				sbx200n ex = null;
				try
				{
					obj.o(URL);
					
				}
				catch (sbx200n e)
				{ ex = e; }
				finally
				{
					asyncMethodName = "";
					if (MakeDirCompleted != null) {
						WebdavclientAsyncCompletedEventArgs args = new WebdavclientAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.a();
							args._Description = ex.b();
						}
						MakeDirCompleted(this, args);
					}
				}
			}
			);
			
		}
		
		/// <summary>
		/// Source then destination go to `obj.g`. `OverwriteOnMove` and `MoveToRename` are held in
		/// `obj`, not checked here.
		/// </summary>
		public void MoveFile(string sourceURL, string destURL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			try {
				obj.g(sourceURL, destURL);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// Same guard and completion pattern, raising `MoveFileCompleted`.
		/// </summary>
		public Task MoveFileAsync(string sourceURL, string destURL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "MoveFileAsync";
			
			return Task.Factory.StartNew(() =>
			{
				sbx200n ex = null;
				try
				{
					obj.g(sourceURL, destURL);
					
				}
				catch (sbx200n e)
				{ ex = e; }
				finally
				{
					asyncMethodName = "";
					if (MoveFileCompleted != null) {
						WebdavclientAsyncCompletedEventArgs args = new WebdavclientAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.a();
							args._Description = ex.b();
						}
						MoveFileCompleted(this, args);
					}
				}
			}
			);
			
		}
		
		/// <summary>
		/// Both the URL and the lock string are forwarded unchanged to `obj.i`, an overload
		/// distinct from `Connect`'s one-argument `obj.i`.
		/// </summary>
		public void RefreshLock(string URL, string lockStr) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			try {
				obj.i(URL, lockStr);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// Same guard and completion pattern, raising `RefreshLockCompleted`.
		/// </summary>
		public Task RefreshLockAsync(string URL, string lockStr) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "RefreshLockAsync";
			
			return Task.Factory.StartNew(() =>
			{
				sbx200n ex = null;
				try
				{
					obj.i(URL, lockStr);
					
				}
				catch (sbx200n e)
				{ ex = e; }
				finally
				{
					asyncMethodName = "";
					if (RefreshLockCompleted != null) {
						WebdavclientAsyncCompletedEventArgs args = new WebdavclientAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.a();
							args._Description = ex.b();
						}
						RefreshLockCompleted(this, args);
					}
				}
			}
			);
			
		}
		
		/// <summary>
		/// Forwards to `obj.e` with two strings, a different overload from the `ResourceOwner` and
		/// `LockTimeout` setters.
		/// </summary>
		public void Rename(string sourceURL, string destURL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			try {
				obj.e(sourceURL, destURL);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// Same guard and completion pattern, raising `RenameCompleted`.
		/// </summary>
		public Task RenameAsync(string sourceURL, string destURL) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "RenameAsync";
			
			return Task.Factory.StartNew(() =>
			{
				sbx200n ex = null;
				try
				{
					obj.e(sourceURL, destURL);
					
				}
				catch (sbx200n e)
				{ ex = e; }
				finally
				{
					asyncMethodName = "";
					if (RenameCompleted != null) {
						WebdavclientAsyncCompletedEventArgs args = new WebdavclientAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.a();
							args._Description = ex.b();
						}
						RenameCompleted(this, args);
					}
				}
			}
			);
			
		}
		
		/// <summary>
		/// The URL and lock string go to `obj.h` unchanged.
		/// </summary>
		public void Unlock(string URL, string lockStr) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			try {
				obj.h(URL, lockStr);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// Same guard and completion pattern, raising `UnlockCompleted`.
		/// </summary>
		public Task UnlockAsync(string URL, string lockStr) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "UnlockAsync";
			
			return Task.Factory.StartNew(() =>
			{
				sbx200n ex = null;
				try
				{
					obj.h(URL, lockStr);
					
				}
				catch (sbx200n e)
				{ ex = e; }
				finally
				{
					asyncMethodName = "";
					if (UnlockCompleted != null) {
						WebdavclientAsyncCompletedEventArgs args = new WebdavclientAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.a();
							args._Description = ex.b();
						}
						UnlockCompleted(this, args);
					}
				}
			}
			);
			
		}
		
		/// <summary>
		/// The argument order is local then remote, the reverse of `DownloadFile`.
		/// </summary>
		public void UploadFile(string localFile, string remoteFile) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			try {
				obj.c(localFile, remoteFile);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// Same guard and completion pattern, raising `UploadFileCompleted`.
		/// </summary>
		public Task UploadFileAsync(string localFile, string remoteFile) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "UploadFileAsync";
			
			return Task.Factory.StartNew(() =>
			{
				sbx200n ex = null;
				try
				{
					obj.c(localFile, remoteFile);
					
				}
				catch (sbx200n e)
				{ ex = e; }
				finally
				{
					asyncMethodName = "";
					if (UploadFileCompleted != null) {
						WebdavclientAsyncCompletedEventArgs args = new WebdavclientAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.a();
							args._Description = ex.b();
						}
						UploadFileCompleted(this, args);
					}
				}
			}
			);
			
		}
		
		/// <summary>
		/// The caller's stream object itself is passed to `obj`, ahead of the remote name.
		/// </summary>
		public void UploadStream(System.IO.Stream localStream, string remoteFile) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			try {
				obj.a(localStream, remoteFile);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebdavclientException(e);
			}
		}
		
		/// <summary>
		/// The captured stream is read on the task's thread, so it must stay open and positioned
		/// until the Task completes. Failures surface through `UploadStreamCompleted`.
		/// </summary>
		public Task UploadStreamAsync(System.IO.Stream localStream, string remoteFile) {
			if (!rtk_pass) { sbx200c.a(704, typeof(Webdavclient), rtk); rtk_pass = true; }
			
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "UploadStreamAsync";
			
			return Task.Factory.StartNew(() =>
			{
				sbx200n ex = null;
				try
				{
					obj.a(localStream, remoteFile);
					
				}
				catch (sbx200n e)
				{ ex = e; }
				finally
				{
					asyncMethodName = "";
					if (UploadStreamCompleted != null) {
						WebdavclientAsyncCompletedEventArgs args = new WebdavclientAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.a();
							args._Description = ex.b();
						}
						UploadStreamCompleted(this, args);
					}
				}
			}
			);
			
		}
	}
}
