/*
 * Wraps an FTP client engine object, held in obj, behind a component-style surface of properties,
 * synchronous methods, Task-returning *Async variants and events. Each method first runs a
 * per-instance key check through sbx200c.a, tracked by rtk_pass. It then forwards its arguments to
 * obj and turns sbx200n into SecureBlackboxFtpclientException. The *Async variants make the same
 * call on a worker task and allow one pending call at a time through asyncMethodName. They report
 * failures through a per-method Completed event instead of faulting the Task. The public Fire*
 * methods raise the On* events, copy single-element array arguments in and back out so handlers
 * can return values, and send handler exceptions to OnError and then to obj.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.IO;
	using System.ComponentModel;
	using System.Threading.Tasks;

	/// <summary>
	/// Besides IDisposable, the class implements sbx200bu and sbx200p. The constructor hands this
	/// instance to the engine object, so obj holds a reference back to its wrapper.
	/// </summary>
	public class Ftpclient : IDisposable, sbx200bu, sbx200p {
		/// <summary>
		/// The engine instance behind every property, method and Fire* helper in this class. It is
		/// created once in the constructor and released by MyDispose.
		/// </summary>
		private sbx200bv obj;
		/// <summary>
		/// Lock object created in the constructor and passed to obj along with this instance.
		/// SyncRoot reads and writes through obj rather than through this field, so setting
		/// SyncRoot leaves this field as it was.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// The key string passed to each key check. It is set from the constructor argument or the
		/// RuntimeLicense setter, or filled lazily by the RuntimeLicense getter; it stays null when
		/// no key was given.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Becomes true once the key check has run for this instance, or when sbx200r.d() returned
		/// true at construction. Each method in the Methods region tests it first, so later calls
		/// on the same instance skip the check.
		/// </summary>
		private Boolean rtk_pass;
		System.ComponentModel.License lob;

		/// <summary>
		/// Holds the name of the *Async method whose task is still running, or an empty string when
		/// none is pending. It is set on the caller's thread and cleared in the worker's finally
		/// block. Only the *Async methods consult it; synchronous calls ignore it.
		/// </summary>
		private string asyncMethodName = "";
    
	  private static readonly object licenseManagerLock = new object();

		private static object GetHttpContextBase() { return null;   }
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}
		static object httpCtx = null;

		/// <summary>
		/// The three shorter constructors forward to the (container, rtk) overload. Passing no key
		/// leaves the check for the first method call.
		/// </summary>
		public Ftpclient() : this(null, null) { }
		public Ftpclient(string rtk) : this(null, rtk) { }
		public Ftpclient(IContainer container) : this(container, null) { }
		public Ftpclient(IContainer container, string rtk) {
			if (container != null) container.Add(this as IComponent);
			sbx200f.a();
			try {
				syncObj = new object();
				// obj receives this instance and the lock object, so it can reach back into the
				// wrapper.
				obj = new sbx200bv(this, syncObj);
				// These seven setter calls are the same ones that AdjustPasvAddress,
				// EncryptDataChannel, PassiveMode, Password, RestartAt, TransferType and Username
				// use. The values true, true, true, empty, -1L and empty match those properties'
				// DefaultValue attributes, so a fresh instance reads as unchanged to the designer.
				// TransferType receives 1 through its int setter.
				obj.c(true);
				obj.b(true);
				obj.a(true);
				obj.e("");
				obj.a(-1L);
				obj.a(1);
				obj.d("");
			} catch (sbx200n ex) { }
			// When sbx200r.d() is true, the check is marked as done and the rtk argument is not
			// stored. rtk then stays null until the RuntimeLicense getter fetches a value.
			if (sbx200r.d()) {
				rtk_pass = true;
				return;
			}
			// A supplied key is stored and checked right away instead of on the first call. With a
			// null key, rtk_pass stays false and the first method call runs the check with rtk
			// still null.
			if (rtk != null) {
				this.rtk = rtk;
				sbx200c.a(701, typeof(Ftpclient), rtk);
				rtk_pass = true;
				// The key also goes to sbx200f.a, the same call the RuntimeLicense accessors make
				// whenever they change rtk.
				sbx200f.a(rtk);
				return;
			}
		}
		/// <summary>
		/// Releases lob if present and then obj. Within this class it is reached through
		/// Dispose(true) alone.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

	/// <summary>
	/// Runtime license key (derived automatically from the development license).
	/// </summary>
	[Browsable(false), DefaultValue("")]
	[Category("FTPClient"), Description("Runtime license key (derived automatically from the development license).")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public string RuntimeLicense {
		// A stored non-empty key is returned as is. Otherwise a key is requested from the ref
		// overload of sbx200c.a with the same 701 and type arguments as the check, and cached in
		// rtk. Any exception from that lookup is swallowed, so a failed lookup returns an empty
		// string. A non-empty result is pushed to sbx200f.a, as the setter does.
		get {
			if (rtk != null && rtk.Length > 0) return rtk;
			try {
				int res = 0;
				rtk = sbx200c.a(701, typeof(Ftpclient), ref res);
			} catch (Exception e) { }
			if (!String.IsNullOrEmpty(rtk))
				sbx200f.a(rtk);
			if (rtk != null) return rtk;
			return "";
		}
		set {
			// The string "-" is the one way to clear the key: rtk becomes null and sbx200f.a
			// receives an empty string. A null or empty value is ignored and the old key stays.
			// Setting a key does not reset rtk_pass, so a check that already ran is not repeated
			// with the new key.
			if (value == "-") {
				rtk = null;
				sbx200f.a("");
			}
			else if (value != null && value.Length > 0) {
				rtk = value;
				sbx200f.a(rtk);
			}
		}
	} 

		/// <summary>
		/// Standard disposal hook. With disposing false nothing is released here, and derived
		/// classes can override this to release their own resources.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				MyDispose();
			}
		}		

		/// <summary>
		/// Releases the engine through Dispose(true), then tells the GC that no finalizer needs to
		/// run for this instance.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>Allows to work with underlying SBB component.</summary>
		[Description("Allows to work with underlying SBB component.")]
		public event Ftpclient.OnSupercoreInterceptHandler OnSupercoreIntercept;

		/// <summary>Fires when the server's TLS certificate has to be validated.</summary>
		[Description("Fires when the server's TLS certificate has to be validated.")]
		public event Ftpclient.OnCertificateValidateHandler OnCertificateValidate;

		/// <summary>Fires when data is received via the control channel.</summary>
		[Description("Fires when data is received via the control channel.")]
		public event Ftpclient.OnControlReceiveHandler OnControlReceive;

		/// <summary>Fires when data is about to be set via the control channel.</summary>
		[Description("Fires when data is about to be set via the control channel.")]
		public event Ftpclient.OnControlSendHandler OnControlSend;

		/// <summary>Information about errors during data delivery.</summary>
		[Description("Information about errors during data delivery.")]
		public event Ftpclient.OnErrorHandler OnError;

		/// <summary>Handles remote or external signing initiated by the SignExternal method or other source.</summary>
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event Ftpclient.OnExternalSignHandler OnExternalSign;

		/// <summary>Marks the start of a file transfer.</summary>
		[Description("Marks the start of a file transfer.")]
		public event Ftpclient.OnFileOperationHandler OnFileOperation;

		/// <summary>Reports the result of a file transfer operation.</summary>
		[Description("Reports the result of a file transfer operation.")]
		public event Ftpclient.OnFileOperationResultHandler OnFileOperationResult;

		/// <summary>Reports a single entry from the requested directory listing.</summary>
		[Description("Reports a single entry from the requested directory listing.")]
		public event Ftpclient.OnListEntryHandler OnListEntry;

		/// <summary>This event notifies the application about an underlying control flow event.</summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event Ftpclient.OnNotificationHandler OnNotification;

		/// <summary>Reports the data transfer progress.</summary>
		[Description("Reports the data transfer progress.")]
		public event Ftpclient.OnProgressHandler OnProgress;

		/// <summary>Reports next transferred data line.</summary>
		[Description("Reports next transferred data line.")]
		public event Ftpclient.OnTextDataLineHandler OnTextDataLine;

		/// <summary>
		/// There is one Completed event per *Async method. Each is raised on the worker thread from
		/// the task's finally block after the engine call returns. ErrorCode and Description are
		/// filled only when the call ended in sbx200n.
		/// </summary>
		public event Ftpclient.OnAbortCompletedHandler AbortCompleted;
		public event Ftpclient.OnAcctCompletedHandler AcctCompleted;
		public event Ftpclient.OnAppendBytesCompletedHandler AppendBytesCompleted;
		public event Ftpclient.OnAppendFileCompletedHandler AppendFileCompleted;
		public event Ftpclient.OnAppendStreamCompletedHandler AppendStreamCompleted;
		public event Ftpclient.OnChangeDirCompletedHandler ChangeDirCompleted;
		public event Ftpclient.OnClearCommandChannelCompletedHandler ClearCommandChannelCompleted;
		public event Ftpclient.OnConnectCompletedHandler ConnectCompleted;
		public event Ftpclient.OnDeleteDirCompletedHandler DeleteDirCompleted;
		public event Ftpclient.OnDeleteFileCompletedHandler DeleteFileCompleted;
		public event Ftpclient.OnDirExistsCompletedHandler DirExistsCompleted;
		public event Ftpclient.OnDisconnectCompletedHandler DisconnectCompleted;
		public event Ftpclient.OnDownloadBytesCompletedHandler DownloadBytesCompleted;
		public event Ftpclient.OnDownloadFileCompletedHandler DownloadFileCompleted;
		public event Ftpclient.OnDownloadFilesCompletedHandler DownloadFilesCompleted;
		public event Ftpclient.OnDownloadStreamCompletedHandler DownloadStreamCompleted;
		public event Ftpclient.OnFileExistsCompletedHandler FileExistsCompleted;
		public event Ftpclient.OnGetCurrentDirCompletedHandler GetCurrentDirCompleted;
		public event Ftpclient.OnGetFileSizeCompletedHandler GetFileSizeCompleted;
		public event Ftpclient.OnListDirCompletedHandler ListDirCompleted;
		public event Ftpclient.OnMakeDirCompletedHandler MakeDirCompleted;
		public event Ftpclient.OnNoopCompletedHandler NoopCompleted;
		public event Ftpclient.OnRenameCompletedHandler RenameCompleted;
		public event Ftpclient.OnSendCommandCompletedHandler SendCommandCompleted;
		public event Ftpclient.OnUploadBytesCompletedHandler UploadBytesCompleted;
		public event Ftpclient.OnUploadFileCompletedHandler UploadFileCompleted;
		public event Ftpclient.OnUploadFilesCompletedHandler UploadFilesCompleted;
		public event Ftpclient.OnUploadStreamCompletedHandler UploadStreamCompleted;

		/// <summary>
		/// All Completed delegates share FtpclientAsyncCompletedEventArgs, and no result value is
		/// placed in those args. Callers of value-returning *Async methods read the result from the
		/// returned Task.
		/// </summary>
		public delegate void OnAbortCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnAcctCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnAppendBytesCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnAppendFileCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnAppendStreamCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnChangeDirCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnClearCommandChannelCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnConnectCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnDeleteDirCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnDeleteFileCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnDirExistsCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnDisconnectCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnDownloadBytesCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnDownloadFileCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnDownloadFilesCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnDownloadStreamCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnFileExistsCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnGetCurrentDirCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnGetFileSizeCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnListDirCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnMakeDirCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnNoopCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnRenameCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnSendCommandCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnUploadBytesCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnUploadFileCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnUploadFilesCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);
		public delegate void OnUploadStreamCompletedHandler(object sender, FtpclientAsyncCompletedEventArgs e);

	/// <summary>
	/// Gets or sets an object that can be used to synchronize access to this component.
	/// </summary>
	[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	public object SyncRoot {
		// Both accessors go straight to obj. The setter goes through the sbx200t view of obj, and
		// the getter returns whatever obj.ft() holds.
		get {return obj.ft();}
		set {((sbx200t)obj).h(value);}
	} 

	public delegate void OnSupercoreInterceptHandler(object sender, FtpclientSupercoreInterceptEventArgs e);
	/// <summary>
	/// Raises OnSupercoreIntercept with opId, id and the raw sbbObj. Nothing is copied back, but a
	/// handler can still change the object sbbObj refers to. With no subscribers the call does
	/// nothing.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
		if (OnSupercoreIntercept != null) {
			FtpclientSupercoreInterceptEventArgs e = new FtpclientSupercoreInterceptEventArgs();
			// Each Fire* helper copies obj.ar() into the args' Charset before setting the event
			// fields.
			e.Charset = obj.ar();
			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;

			try {
				OnSupercoreIntercept(this, e);
			} catch (Exception ex) {
				// The handler's exception is wrapped with code -1 and a message naming the event,
				// so it travels the same path as engine errors.
				sbx200n tex = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
				// OnError is invoked directly with the wrapper's code and description instead of
				// through FireError, so this err object gets no Charset. If the Error handler
				// throws here, that exception leaves the catch block before tex is handed to obj.
				if (OnError != null) {
					FtpclientErrorEventArgs err = new FtpclientErrorEventArgs();
					err._ErrorCode = tex.a();
					err._Description = tex.b();
					OnError(this, err);
				}
				((sbx200t)obj).a(tex);
			}
		}
	}


	public delegate void OnCertificateValidateHandler(object sender, FtpclientCertificateValidateEventArgs e);
	/// <summary>
	/// accept works as a one-element in/out slot. accept[0] seeds Accept, and the handler's final
	/// value is written back. For example, accept[0]=false plus a handler that sets Accept to true
	/// leaves accept[0]==true for the caller. With no subscribers accept[0] is left as it was.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireCertificateValidate(string address, bool[] accept) {
		if (OnCertificateValidate != null) {
			FtpclientCertificateValidateEventArgs e = new FtpclientCertificateValidateEventArgs();
			e.Charset = obj.ar();
			e._Address = address;
			e._Accept = accept[0];

			try {
				OnCertificateValidate(this, e);
			} catch (Exception ex) {
				sbx200n tex = new sbx200n(ex, -1, "An unhandled error occurred in the CertificateValidate event handler: " + ex.Message);
				if (OnError != null) {
					FtpclientErrorEventArgs err = new FtpclientErrorEventArgs();
					err._ErrorCode = tex.a();
					err._Description = tex.b();
					OnError(this, err);
				}
				((sbx200t)obj).a(tex);
			}
			// This write-back comes after the catch, so a handler that changed Accept and then
			// threw still passes that change to the caller.
			accept[0] = e._Accept;
		}
	}


	public delegate void OnControlReceiveHandler(object sender, FtpclientControlReceiveEventArgs e);
	/// <summary>
	/// Hands one received control-channel line to OnControlReceive. The call is one-way and nothing
	/// flows back to the caller.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireControlReceive(string textLine) {
		if (OnControlReceive != null) {
			FtpclientControlReceiveEventArgs e = new FtpclientControlReceiveEventArgs();
			e.Charset = obj.ar();
			e._TextLine = textLine;

			try {
				OnControlReceive(this, e);
			} catch (Exception ex) {
				sbx200n tex = new sbx200n(ex, -1, "An unhandled error occurred in the ControlReceive event handler: " + ex.Message);
				if (OnError != null) {
					FtpclientErrorEventArgs err = new FtpclientErrorEventArgs();
					err._ErrorCode = tex.a();
					err._Description = tex.b();
					OnError(this, err);
				}
				((sbx200t)obj).a(tex);
			}
		}
	}


	public delegate void OnControlSendHandler(object sender, FtpclientControlSendEventArgs e);
	/// <summary>
	/// Exposes an outgoing control line to OnControlSend. No field is copied back, so a handler
	/// cannot change textLine through this method.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireControlSend(string textLine) {
		if (OnControlSend != null) {
			FtpclientControlSendEventArgs e = new FtpclientControlSendEventArgs();
			e.Charset = obj.ar();
			e._TextLine = textLine;

			try {
				OnControlSend(this, e);
			} catch (Exception ex) {
				sbx200n tex = new sbx200n(ex, -1, "An unhandled error occurred in the ControlSend event handler: " + ex.Message);
				if (OnError != null) {
					FtpclientErrorEventArgs err = new FtpclientErrorEventArgs();
					err._ErrorCode = tex.a();
					err._Description = tex.b();
					OnError(this, err);
				}
				((sbx200t)obj).a(tex);
			}
		}
	}


	public delegate void OnErrorHandler(object sender, FtpclientErrorEventArgs e);
	/// <summary>
	/// Raises OnError with the given code and description. The catch handlers of the other Fire*
	/// methods do not come through here.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		if (OnError != null) {
			FtpclientErrorEventArgs e = new FtpclientErrorEventArgs();
			e.Charset = obj.ar();
			e._ErrorCode = errorCode;
			e._Description = description;

			try {
				OnError(this, e);
			} catch (Exception ex) {
				// A throwing Error handler is wrapped and passed only to obj. OnError is not
				// raised again, which keeps the same handler from being re-entered.
				sbx200n tex = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				((sbx200t)obj).a(tex);
			}
		}
	}


	public delegate void OnExternalSignHandler(object sender, FtpclientExternalSignEventArgs e);
	/// <summary>
	/// operationId, hashAlgorithm, pars and data go in as read-only values, and signedData[0] is
	/// the one value that comes back. For example, if the handler sets SignedData to s, the caller
	/// finds s in signedData[0] after the call.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
		if (OnExternalSign != null) {
			FtpclientExternalSignEventArgs e = new FtpclientExternalSignEventArgs();
			e.Charset = obj.ar();
			e._OperationId = operationId;
			e._HashAlgorithm = hashAlgorithm;
			e._Pars = pars;
			e._Data = data;
			e._SignedData = signedData[0];

			try {
				OnExternalSign(this, e);
			} catch (Exception ex) {
				sbx200n tex = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
				if (OnError != null) {
					FtpclientErrorEventArgs err = new FtpclientErrorEventArgs();
					err._ErrorCode = tex.a();
					err._Description = tex.b();
					OnError(this, err);
				}
				((sbx200t)obj).a(tex);
			}
			// The write-back comes after the catch, so a throwing handler still returns whatever
			// SignedData held when it threw.
			signedData[0] = e._SignedData;
		}
	}


	public delegate void OnFileOperationHandler(object sender, FtpclientFileOperationEventArgs e);
	/// <summary>
	/// skip and cancel are one-element in/out flags, both seeded into the args and both copied
	/// back. For example, skip[0]=false and cancel[0]=false with a handler that sets Skip to true
	/// return skip[0]=true and cancel[0]=false.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireFileOperation(int operation, string remotePath, string localPath, bool[] skip, bool[] cancel) {
		if (OnFileOperation != null) {
			FtpclientFileOperationEventArgs e = new FtpclientFileOperationEventArgs();
			e.Charset = obj.ar();
			e._Operation = operation;
			e._RemotePath = remotePath;
			e._LocalPath = localPath;
			e._Skip = skip[0];
			e._Cancel = cancel[0];

			try {
				OnFileOperation(this, e);
			} catch (Exception ex) {
				sbx200n tex = new sbx200n(ex, -1, "An unhandled error occurred in the FileOperation event handler: " + ex.Message);
				if (OnError != null) {
					FtpclientErrorEventArgs err = new FtpclientErrorEventArgs();
					err._ErrorCode = tex.a();
					err._Description = tex.b();
					OnError(this, err);
				}
				((sbx200t)obj).a(tex);
			}
			skip[0] = e._Skip;
			cancel[0] = e._Cancel;
		}
	}


	public delegate void OnFileOperationResultHandler(object sender, FtpclientFileOperationResultEventArgs e);
	/// <summary>
	/// operation, both paths, errorCode and comment are read-only inputs. cancel[0] is the one
	/// value seeded and copied back after the handler, including one that threw.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireFileOperationResult(int operation, string remotePath, string localPath, int errorCode, string comment, bool[] cancel) {
		if (OnFileOperationResult != null) {
			FtpclientFileOperationResultEventArgs e = new FtpclientFileOperationResultEventArgs();
			e.Charset = obj.ar();
			e._Operation = operation;
			e._RemotePath = remotePath;
			e._LocalPath = localPath;
			e._ErrorCode = errorCode;
			e._Comment = comment;
			e._Cancel = cancel[0];

			try {
				OnFileOperationResult(this, e);
			} catch (Exception ex) {
				sbx200n tex = new sbx200n(ex, -1, "An unhandled error occurred in the FileOperationResult event handler: " + ex.Message);
				if (OnError != null) {
					FtpclientErrorEventArgs err = new FtpclientErrorEventArgs();
					err._ErrorCode = tex.a();
					err._Description = tex.b();
					OnError(this, err);
				}
				((sbx200t)obj).a(tex);
			}
			cancel[0] = e._Cancel;
		}
	}


	public delegate void OnListEntryHandler(object sender, FtpclientListEntryEventArgs e);
	/// <summary>
	/// Passes one filename to OnListEntry. Nothing returns to the caller.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireListEntry(string filename) {
		if (OnListEntry != null) {
			FtpclientListEntryEventArgs e = new FtpclientListEntryEventArgs();
			e.Charset = obj.ar();
			e._Filename = filename;

			try {
				OnListEntry(this, e);
			} catch (Exception ex) {
				sbx200n tex = new sbx200n(ex, -1, "An unhandled error occurred in the ListEntry event handler: " + ex.Message);
				if (OnError != null) {
					FtpclientErrorEventArgs err = new FtpclientErrorEventArgs();
					err._ErrorCode = tex.a();
					err._Description = tex.b();
					OnError(this, err);
				}
				((sbx200t)obj).a(tex);
			}
		}
	}


	public delegate void OnNotificationHandler(object sender, FtpclientNotificationEventArgs e);
	/// <summary>
	/// Forwards eventID and eventParam unchanged to OnNotification. The call is one-way.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireNotification(string eventID, string eventParam) {
		if (OnNotification != null) {
			FtpclientNotificationEventArgs e = new FtpclientNotificationEventArgs();
			e.Charset = obj.ar();
			e._EventID = eventID;
			e._EventParam = eventParam;

			try {
				OnNotification(this, e);
			} catch (Exception ex) {
				sbx200n tex = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
				if (OnError != null) {
					FtpclientErrorEventArgs err = new FtpclientErrorEventArgs();
					err._ErrorCode = tex.a();
					err._Description = tex.b();
					OnError(this, err);
				}
				((sbx200t)obj).a(tex);
			}
		}
	}


	public delegate void OnProgressHandler(object sender, FtpclientProgressEventArgs e);
	/// <summary>
	/// total and current go in as 64-bit values, and only cancel[0] comes back. For example,
	/// total=1000 and current=250 with a handler that sets Cancel leave cancel[0]=true.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireProgress(Int64 total, Int64 current, bool[] cancel) {
		if (OnProgress != null) {
			FtpclientProgressEventArgs e = new FtpclientProgressEventArgs();
			e.Charset = obj.ar();
			e._Total = total;
			e._Current = current;
			e._Cancel = cancel[0];

			try {
				OnProgress(this, e);
			} catch (Exception ex) {
				sbx200n tex = new sbx200n(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
				if (OnError != null) {
					FtpclientErrorEventArgs err = new FtpclientErrorEventArgs();
					err._ErrorCode = tex.a();
					err._Description = tex.b();
					OnError(this, err);
				}
				((sbx200t)obj).a(tex);
			}
			cancel[0] = e._Cancel;
		}
	}


	public delegate void OnTextDataLineHandler(object sender, FtpclientTextDataLineEventArgs e);
	/// <summary>
	/// Passes one transferred data line to OnTextDataLine. No value is copied back.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTextDataLine(string textLine) {
		if (OnTextDataLine != null) {
			FtpclientTextDataLineEventArgs e = new FtpclientTextDataLineEventArgs();
			e.Charset = obj.ar();
			e._TextLine = textLine;

			try {
				OnTextDataLine(this, e);
			} catch (Exception ex) {
				sbx200n tex = new sbx200n(ex, -1, "An unhandled error occurred in the TextDataLine event handler: " + ex.Message);
				if (OnError != null) {
					FtpclientErrorEventArgs err = new FtpclientErrorEventArgs();
					err._ErrorCode = tex.a();
					err._Description = tex.b();
					OnError(this, err);
				}
				((sbx200t)obj).a(tex);
			}
		}
	}
	#region Properties
    
	/// <summary>
	/// The certificates that must be rejected as trust anchors.
	/// </summary>
	[Browsable(false)]
	[Category("FTPClient"), Description("The certificates that must be rejected as trust anchors.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public CertificateList BlockedCertificates {
		// Each read wraps obj's current list in a new CertificateList built with false and 0, and
		// a null list stays null. This group of list properties converts sbx200n to
		// SecureBlackboxException, unlike the scalar properties below.
		get {
			try {
				sbx200u val = obj.dv();
				return (val != null) ? new CertificateList(val, false, 0) : null;
			} catch (sbx200n ex) { throw new SecureBlackboxException(ex); }
		}
		// The wrapper's underlying object is passed to the sbx200bq view of obj, and a null value
		// passes through as null.
		set {
			try {
				((sbx200bq)obj).c((value != null) ? ((sbx200u)value.GetUnderlyingObject()) : null);
			} catch (sbx200n ex) { throw new SecureBlackboxException(ex); }
		}
	}

	/// <summary>
	/// The TLS client certificate chain.
	/// </summary>
	[Browsable(false)]
	[Category("FTPClient"), Description("The TLS client certificate chain.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public CertificateList ClientChain {
		// Same pattern as BlockedCertificates, reading through obj.dy() and writing through the
		// sbx200bq d overload.
		get {
			try {
				sbx200u val = obj.dy();
				return (val != null) ? new CertificateList(val, false, 0) : null;
			} catch (sbx200n ex) { throw new SecureBlackboxException(ex); }
		}
		set {
			try {
				((sbx200bq)obj).d((value != null) ? ((sbx200u)value.GetUnderlyingObject()) : null);
			} catch (sbx200n ex) { throw new SecureBlackboxException(ex); }
		}
	}

	/// <summary>
	/// Returns the details of the control connection setup.
	/// </summary>
	[Browsable(true)]
	[Category("FTPClient"), Description("Returns the details of the control connection setup.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[ReadOnly(true)]
	public ConnectionInfo ControlConnectionInfo {
		// Read-only. Each read builds a new ConnectionInfo around obj.m(), so two reads return two
		// wrapper objects.
		get {
			try {
				sbx200br val = obj.m();
				return (val != null) ? new ConnectionInfo(val) : null;
			} catch (sbx200n ex) {  throw new SecureBlackboxFtpclientException(ex); }
		}
	}

	/// <summary>
	/// ComponentModel finds ShouldSerialize&lt;Property&gt; methods by reflection, including
	/// private ones. Returning false keeps the designer from persisting this read-only value even
	/// though its visibility is Content.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeControlConnectionInfo() { return false; }

	/// <summary>
	/// Contains the details of the file entry reported by ListEntry.
	/// </summary>
	[Browsable(false)]
	[Category("FTPClient"), Description("Contains the details of the file entry reported by ListEntry .")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[ReadOnly(true)]
	public FTPListEntry CurrentListEntry {
		// Each read builds a new FTPListEntry around obj.t() at the time of the read, and null
		// stays null.
		get {
			try {
				sbx200bw val = obj.t();
				return (val != null) ? new FTPListEntry(val) : null;
			} catch (sbx200n ex) {  throw new SecureBlackboxFtpclientException(ex); }
		}
	}

	/// <summary>
	/// Returns false, so the designer never writes this hidden read-only value.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeCurrentListEntry() { return false; }

	/// <summary>
	/// Returns the details of the data connection setup.
	/// </summary>
	[Browsable(true)]
	[Category("FTPClient"), Description("Returns the details of the data connection setup.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[ReadOnly(true)]
	public ConnectionInfo DataConnectionInfo {
		// Same pattern as ControlConnectionInfo, reading obj.n() instead of obj.m().
		get {
			try {
				sbx200br val = obj.n();
				return (val != null) ? new ConnectionInfo(val) : null;
			} catch (sbx200n ex) {  throw new SecureBlackboxFtpclientException(ex); }
		}
	}

	/// <summary>
	/// Keeps the designer from serializing the data connection details.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeDataConnectionInfo() { return false; }

	/// <summary>
	/// Provides access to external signing and DC parameters.
	/// </summary>
	[Browsable(true)]
	[Category("FTPClient"), Description("Provides access to external signing and DC parameters.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[ReadOnly(true)]
	public ExternalCrypto ExternalCrypto {
		// Each read builds a new ExternalCrypto around obj.d4(). There is no setter, so settings
		// change through the returned object.
		get {
			try {
				sbx200ab val = obj.d4();
				return (val != null) ? new ExternalCrypto(val) : null;
			} catch (sbx200n ex) {  throw new SecureBlackboxFtpclientException(ex); }
		}
	}

	/// <summary>
	/// Returns false, so ExternalCrypto is not persisted by the designer.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeExternalCrypto() { return false; }

	/// <summary>
	/// Additional certificates for chain validation.
	/// </summary>
	[Browsable(false)]
	[Category("FTPClient"), Description("Additional certificates for chain validation.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public CertificateList KnownCertificates {
		// Reads through obj.du() and writes through the sbx200bq b overload. Null handling matches
		// the other certificate lists.
		get {
			try {
				sbx200u val = obj.du();
				return (val != null) ? new CertificateList(val, false, 0) : null;
			} catch (sbx200n ex) { throw new SecureBlackboxException(ex); }
		}
		set {
			try {
				((sbx200bq)obj).b((value != null) ? ((sbx200u)value.GetUnderlyingObject()) : null);
			} catch (sbx200n ex) { throw new SecureBlackboxException(ex); }
		}
	}

	/// <summary>
	/// Additional CRLs for chain validation.
	/// </summary>
	[Browsable(false)]
	[Category("FTPClient"), Description("Additional CRLs for chain validation.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public CRLList KnownCRLs {
		// Each read wraps obj.dw() in a new CRLList built with false and 0.
		get {
			try {
				sbx200ac val = obj.dw();
				return (val != null) ? new CRLList(val, false, 0) : null;
			} catch (sbx200n ex) { throw new SecureBlackboxException(ex); }
		}
		// KnownCRLs, KnownOCSPs and TrustedCertificates all call a method named a on sbx200bq. The
		// cast to sbx200ac, sbx200ad or sbx200u picks which overload runs, so changing a cast
		// changes which list is set.
		set {
			try {
				((sbx200bq)obj).a((value != null) ? ((sbx200ac)value.GetUnderlyingObject()) : null);
			} catch (sbx200n ex) { throw new SecureBlackboxException(ex); }
		}
	}

	/// <summary>
	/// Additional OCSP responses for chain validation.
	/// </summary>
	[Browsable(false)]
	[Category("FTPClient"), Description("Additional OCSP responses for chain validation.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public OCSPResponseList KnownOCSPs {
		// Each read wraps obj.dx() in a new OCSPResponseList built with false and 0.
		get {
			try {
				sbx200ad val = obj.dx();
				return (val != null) ? new OCSPResponseList(val, false, 0) : null;
			} catch (sbx200n ex) { throw new SecureBlackboxException(ex); }
		}
		// The sbx200ad cast selects the OCSP overload of sbx200bq.a.
		set {
			try {
				((sbx200bq)obj).a((value != null) ? ((sbx200ad)value.GetUnderlyingObject()) : null);
			} catch (sbx200n ex) { throw new SecureBlackboxException(ex); }
		}
	}

	/// <summary>
	/// The proxy server settings.
	/// </summary>
	[Browsable(true)]
	[Category("FTPClient"), Description("The proxy server settings.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[ReadOnly(true)]
	public nsoftware.SecureBlackbox.ProxySettings Proxy {
		// Read-only reference. Proxy settings change through the returned ProxySettings, which is
		// built anew around obj.d0() on each read.
		get {
			try {
				sbx200ae val = obj.d0();
				return (val != null) ? new ProxySettings(val) : null;
			} catch (sbx200n ex) {  throw new SecureBlackboxFtpclientException(ex); }
		}
	}

	/// <summary>
	/// Returns false, so the designer does not persist the proxy object.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeProxy() { return false; }

	/// <summary>
	/// The TLS server's certificate chain.
	/// </summary>
	[Browsable(false)]
	[Category("FTPClient"), Description("The TLS server's certificate chain.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public CertificateList ServerChain {
		// Read-only, with no setter. The wrapper is built with true as its second argument, where
		// the other certificate lists pass false.
		get {
			try {
				sbx200u val = obj.dz();
				return (val != null) ? new CertificateList(val, true, 0) : null;
			} catch (sbx200n ex) { throw new SecureBlackboxException(ex); }
		}
	}

	/// <summary>
	/// Manages network connection settings.
	/// </summary>
	[Browsable(true)]
	[Category("FTPClient"), Description("Manages network connection settings.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[ReadOnly(true)]
	public SocketSettings SocketSettings {
		// Each read builds a new SocketSettings around obj.d1(). Changes go through the returned
		// object.
		get {
			try {
				sbx200af val = obj.d1();
				return (val != null) ? new SocketSettings(val) : null;
			} catch (sbx200n ex) {  throw new SecureBlackboxFtpclientException(ex); }
		}
	}

	/// <summary>
	/// Returns false, so SocketSettings is never serialized by the designer.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSocketSettings() { return false; }

	/// <summary>
	/// Manages TLS layer settings.
	/// </summary>
	[Browsable(true)]
	[Category("FTPClient"), Description("Manages TLS layer settings.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[ReadOnly(true)]
	public TLSSettings TLSSettings {
		// Each read builds a new TLSSettings around obj.d2(). Changes go through the returned
		// object.
		get {
			try {
				sbx200ag val = obj.d2();
				return (val != null) ? new TLSSettings(val) : null;
			} catch (sbx200n ex) {  throw new SecureBlackboxFtpclientException(ex); }
		}
	}

	/// <summary>
	/// Returns false, so TLSSettings is never serialized by the designer.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeTLSSettings() { return false; }

	/// <summary>
	/// A list of trusted certificates for chain validation.
	/// </summary>
	[Browsable(false)]
	[Category("FTPClient"), Description("A list of trusted certificates for chain validation.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public CertificateList TrustedCertificates {
		// Reads through obj.dt(). Null handling matches the other certificate lists.
		get {
			try {
				sbx200u val = obj.dt();
				return (val != null) ? new CertificateList(val, false, 0) : null;
			} catch (sbx200n ex) { throw new SecureBlackboxException(ex); }
		}
		// The sbx200u cast selects the certificate-list overload of sbx200bq.a rather than the CRL
		// or OCSP one.
		set {
			try {
				((sbx200bq)obj).a((value != null) ? ((sbx200u)value.GetUnderlyingObject()) : null);
			} catch (sbx200n ex) { throw new SecureBlackboxException(ex); }
		}
	}

	/// <summary>
	/// Enables or disables automatic adjustment of passive-mode addresses.
	/// </summary>
	[Category("FTPClient"), Description("Enables or disables automatic adjustment of passive-mode addresses.")]
	[DefaultValue(true)]
	[Browsable(true)]
	public bool AdjustPasvAddress {
		// The getter reads obj.r() and the setter calls obj.c(bool), the same call the constructor
		// makes with true.
		get {
			try {
				return obj.r();
			} catch (sbx200n ex) { throw new SecureBlackboxFtpclientException(ex); }
		}
		set {
			try {
				obj.c(value);
			} catch (sbx200n ex) { throw new SecureBlackboxFtpclientException(ex); }
		}
	}

	/// <summary>
	/// Indicates whether the component is connected to the server.
	/// </summary>
	[Browsable(false)]
	[Category("FTPClient"), Description("Indicates whether the component is connected to the server.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[ReadOnly(true)]
	[DefaultValue(false)]
	public bool Connected {
		// Read-only. It reflects obj.u() at the moment of the read, so the value can change
		// between reads.
		get {
			try {
				return obj.u();
			} catch (sbx200n ex) { throw new SecureBlackboxFtpclientException(ex); }
		}
	}

	/// <summary>
	/// Enables or disables data channel encryption.
	/// </summary>
	[Category("FTPClient"), Description("Enables or disables data channel encryption.")]
	[DefaultValue(true)]
	[Browsable(true)]
	public bool EncryptDataChannel {
		// The getter reads obj.p() and the setter calls obj.b(bool). The constructor sets it to
		// true through that same call.
		get {
			try {
				return obj.p();
			} catch (sbx200n ex) { throw new SecureBlackboxFtpclientException(ex); }
		}
		set {
			try {
				obj.b(value);
			} catch (sbx200n ex) { throw new SecureBlackboxFtpclientException(ex); }
		}
	}

	/// <summary>
	/// Enables or disables passive transfer mode.
	/// </summary>
	[Browsable(true)]
	[Category("FTPClient"), Description("Enables or disables passive transfer mode.")]
	[DefaultValue(true)]
	public bool PassiveMode {
		// The getter reads obj.k() and the setter calls obj.a(bool). The constructor sets it to
		// true.
		get {
			try {
				return obj.k();
			} catch (sbx200n ex) { throw new SecureBlackboxFtpclientException(ex); }
		}
		set {
			try {
				obj.a(value);
			} catch (sbx200n ex) { throw new SecureBlackboxFtpclientException(ex); }
		}
	}

	/// <summary>
	/// The connecting user's authentication password.
	/// </summary>
	[Browsable(true)]
	[Category("FTPClient"), Description("The connecting user's authentication password.")]
	[DefaultValue("")]
	public string Password {
		// Held by obj. The getter returns obj.j() and the setter calls obj.e(string), which the
		// constructor calls with an empty string.
		get {
			try {
				return obj.j();
			} catch (sbx200n ex) { throw new SecureBlackboxFtpclientException(ex); }
		}
		set {
			try {
				obj.e(value);
			} catch (sbx200n ex) { throw new SecureBlackboxFtpclientException(ex); }
		}
	}

	/// <summary>
	/// The offset to restart the file transfer from.
	/// </summary>
	[Browsable(true)]
	[Category("FTPClient"), Description("The offset to restart the file transfer from.")]
	[DefaultValue(-1L)]
	public long RestartAt {
		// A 64-bit value stored in obj. The constructor writes -1L, matching DefaultValue, and the
		// getter returns obj.s() unchanged.
		get {
			try {
				return obj.s();
			} catch (sbx200n ex) { throw new SecureBlackboxFtpclientException(ex); }
		}
		set {
			try {
				obj.a(value);
			} catch (sbx200n ex) { throw new SecureBlackboxFtpclientException(ex); }
		}
	}

	/// <summary>
	/// Sets the file transfer mode.
	/// </summary>
	[Browsable(true)]
	[Category("FTPClient"), Description("Sets the file transfer mode.")]
	[DefaultValue(FtpclientTransferTypes.cttBinary)]
	public FtpclientTransferTypes TransferType {
		// The value converts to and from int with plain casts. An int from obj outside the enum's
		// named members still casts without error.
		get {
			try {
				return (FtpclientTransferTypes)obj.o();
			} catch (sbx200n ex) { throw new SecureBlackboxFtpclientException(ex); }
		}
		// Any enum value, named or not, reaches obj as its int. The constructor uses this same
		// overload with 1.
		set {
			try {
				obj.a((int)value);
			} catch (sbx200n ex) { throw new SecureBlackboxFtpclientException(ex); }
		}
	}

	/// <summary>
	/// The connecting user's username (login name).
	/// </summary>
	[Browsable(true)]
	[Category("FTPClient"), Description("The connecting user's username (login name).")]
	[DefaultValue("")]
	public string Username {
		// The getter reads obj.h() and the setter calls obj.d(string). The constructor sets it to
		// an empty string.
		get {
			try {
				return obj.h();
			} catch (sbx200n ex) { throw new SecureBlackboxFtpclientException(ex); }
		}
		set {
			try {
				obj.d(value);
			} catch (sbx200n ex) { throw new SecureBlackboxFtpclientException(ex); }
		}
	}
 
	#endregion
	#region Methods
	
	
	///<summary>Tries to abort current file transfer.</summary>
	public void Abort() {
		// Runs the key check on first use, then calls obj.cu(). sbx200n becomes
		// SecureBlackboxFtpclientException, and other exception types pass through unwrapped.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			obj.cu();
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// AbortAsync is bound by the same one-pending-call guard. Calling it while another *Async task
	/// runs throws InvalidOperationException instead of aborting that task. The synchronous Abort
	/// does not look at asyncMethodName.
	/// </summary>
	public Task AbortAsync() {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		// A non-empty name means a task is still in flight, and the message names it, for example
		// "The previous call to 'ConnectAsync' has not yet completed."
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		// Set on the caller's thread before the task is queued, so a second *Async call made right
		// after this one returns already sees it.
		this.asyncMethodName = "AbortAsync";
		
		// The body runs on the default scheduler. Because sbx200n is caught inside, the returned
		// Task completes normally even when the engine call fails.
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			try {
				obj.cu();
				return;
			} catch (sbx200n ex) {
				obErr = ex;
				return;
			} finally {
				// Cleared before the Completed event fires, so a Completed handler can start the
				// next *Async call. A non-sbx200n exception also reaches this finally, but obErr
				// stays null and the Completed args show no error.
				this.asyncMethodName = "";
				// Raised on the worker thread before the Task is marked complete, so handlers run
				// before awaiting code resumes. An exception thrown by a handler faults the
				// returned Task.
				if(AbortCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					AbortCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Sends another accounting information to the server.</summary>
	public void Acct(string acctInfo) {
		// Forwards acctInfo to obj.r(string) after the one-time key check.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			obj.r(acctInfo);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// Same pattern as AbortAsync. acctInfo is captured by the lambda and read when the worker
	/// runs.
	/// </summary>
	public Task AcctAsync(string acctInfo) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "AcctAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			try {
				obj.r(acctInfo);
				return;
			} catch (sbx200n ex) {
				obErr = ex;
				return;
			} finally {
				this.asyncMethodName = "";
				if(AcctCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					AcctCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Appends a byte array to the given remote file.</summary>
	public void AppendBytes(byte[] bytes, string remoteFile) {
		// Sends bytes and remoteFile to obj.b(byte[], string). UploadBytes uses obj.a with the
		// same parameter types instead.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			obj.b(bytes, remoteFile);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// This method keeps a reference to bytes rather than a copy, so changes to the array made
	/// before the worker calls obj affect what obj receives.
	/// </summary>
	public Task AppendBytesAsync(byte[] bytes, string remoteFile) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "AppendBytesAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			try {
				obj.b(bytes, remoteFile);
				return;
			} catch (sbx200n ex) {
				obErr = ex;
				return;
			} finally {
				this.asyncMethodName = "";
				if(AppendBytesCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					AppendBytesCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Appends the given local file to the given remote file.</summary>
	public void AppendFile(string localFile, string remoteFile) {
		// Passes localFile and remoteFile, in that order, to obj.c(string, string). DownloadFile
		// takes its paths in the opposite order.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			obj.c(localFile, remoteFile);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// A failure shows up only in AppendFileCompleted's ErrorCode and Description, because the Task
	/// itself finishes normally.
	/// </summary>
	public Task AppendFileAsync(string localFile, string remoteFile) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "AppendFileAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			try {
				obj.c(localFile, remoteFile);
				return;
			} catch (sbx200n ex) {
				obErr = ex;
				return;
			} finally {
				this.asyncMethodName = "";
				if(AppendFileCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					AppendFileCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Appends the given local stream to the given remote file.</summary>
	public void AppendStream(Stream localStream, string remoteFile) {
		// Hands localStream to obj.b(Stream, string) as is. This method neither positions nor
		// closes it.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			obj.b(localStream, remoteFile);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// The stream is used on the worker thread, so the caller's own reads or writes to it would
	/// overlap the transfer until the task or AppendStreamCompleted reports the end.
	/// </summary>
	public Task AppendStreamAsync(Stream localStream, string remoteFile) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "AppendStreamAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			try {
				obj.b(localStream, remoteFile);
				return;
			} catch (sbx200n ex) {
				obErr = ex;
				return;
			} finally {
				this.asyncMethodName = "";
				if(AppendStreamCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					AppendStreamCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Changes the current remote directory.</summary>
	public void ChangeDir(string remoteDir) {
		// Forwards remoteDir to obj.k(string). No path check happens here.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			obj.k(remoteDir);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// Marks the client busy until obj.k returns, and reports through ChangeDirCompleted.
	/// </summary>
	public Task ChangeDirAsync(string remoteDir) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "ChangeDirAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			try {
				obj.k(remoteDir);
				return;
			} catch (sbx200n ex) {
				obErr = ex;
				return;
			} finally {
				this.asyncMethodName = "";
				if(ChangeDirCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					ChangeDirCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Clears the command SSL channel.</summary>
	public void ClearCommandChannel(bool gracefulSSLClosure) {
		// Forwards gracefulSSLClosure unchanged to obj.n(bool).
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			obj.n(gracefulSSLClosure);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// Same worker pattern. The flag is captured when the task is created.
	/// </summary>
	public Task ClearCommandChannelAsync(bool gracefulSSLClosure) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "ClearCommandChannelAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			try {
				obj.n(gracefulSSLClosure);
				return;
			} catch (sbx200n ex) {
				obErr = ex;
				return;
			} finally {
				this.asyncMethodName = "";
				if(ClearCommandChannelCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					ClearCommandChannelCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Sets or retrieves a component configuration setting.</summary>
	public string Config(string configurationString) {
		// Config has no *Async variant and does not consult asyncMethodName, so it can run while
		// an *Async task is pending.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		// Only the exact, case-sensitive string "NodeID" is answered by sbx200d.a(), and obj never
		// sees it. A variant such as "nodeid" goes on to obj.
		if (configurationString == "NodeID") {
			return sbx200d.a();
		}
		// All other strings go to obj.ce. An exception from sbx200d.a above lies outside this try
		// and is not converted.
		try {
			return obj.ce(configurationString);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	///<summary>Connects to the specified server.</summary>
	public void Connect(string address, int port) {
		// Forwards address and port to obj.a(string, int) with no range check here, so values such
		// as 0 or -1 reach obj unchanged.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			obj.a(address, port);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// Until the connection attempt ends, no other *Async call is accepted, DisconnectAsync
	/// included.
	/// </summary>
	public Task ConnectAsync(string address, int port) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "ConnectAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			try {
				obj.a(address, port);
				return;
			} catch (sbx200n ex) {
				obErr = ex;
				return;
			} finally {
				this.asyncMethodName = "";
				if(ConnectCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					ConnectCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Deletes the given remote directory.</summary>
	public void DeleteDir(string remoteDir) {
		// Forwards remoteDir to obj.m(string). Failures surface as
		// SecureBlackboxFtpclientException.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			obj.m(remoteDir);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// Same worker pattern, reporting through DeleteDirCompleted.
	/// </summary>
	public Task DeleteDirAsync(string remoteDir) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "DeleteDirAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			try {
				obj.m(remoteDir);
				return;
			} catch (sbx200n ex) {
				obErr = ex;
				return;
			} finally {
				this.asyncMethodName = "";
				if(DeleteDirCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					DeleteDirCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Deletes the given remote file.</summary>
	public void DeleteFile(string remoteFile) {
		// Forwards remoteFile to obj.l(string).
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			obj.l(remoteFile);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// Same worker pattern, reporting through DeleteFileCompleted.
	/// </summary>
	public Task DeleteFileAsync(string remoteFile) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "DeleteFileAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			try {
				obj.l(remoteFile);
				return;
			} catch (sbx200n ex) {
				obErr = ex;
				return;
			} finally {
				this.asyncMethodName = "";
				if(DeleteFileCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					DeleteFileCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Returns true if the given directory exists and false otherwise.</summary>
	public bool DirExists(string remoteDir) {
		// Returns obj.n(string) directly. An engine failure throws rather than returning false.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			return obj.n(remoteDir);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// If the call fails, the task's result is default(bool), false, which looks like "does not
	/// exist". DirExistsCompleted's ErrorCode tells the two apart.
	/// </summary>
	public Task<bool> DirExistsAsync(string remoteDir) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "DirExistsAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			bool val = default(bool);
			try {
				val = obj.n(remoteDir);
				return val;
			} catch (sbx200n ex) {
				obErr = ex;
				return val;
			} finally {
				this.asyncMethodName = "";
				if(DirExistsCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					DirExistsCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Disconnects from the server.</summary>
	public void Disconnect() {
		// Calls obj.cs() after the key check. It does not wait for or cancel a pending *Async
		// task.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			obj.cs();
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// DisconnectAsync is refused while another *Async call is pending, the connect that may still
	/// be running included.
	/// </summary>
	public Task DisconnectAsync() {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "DisconnectAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			try {
				obj.cs();
				return;
			} catch (sbx200n ex) {
				obErr = ex;
				return;
			} finally {
				this.asyncMethodName = "";
				if(DisconnectCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					DisconnectCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Retrieves remote file into a memory buffer.</summary>
	public byte[] DownloadBytes(string remoteFile) {
		// Returns the byte array from obj.j(string) as is.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			return obj.j(remoteFile);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// A failed download yields a null array as the task result, with the error details in
	/// DownloadBytesCompleted.
	/// </summary>
	public Task<byte[]> DownloadBytesAsync(string remoteFile) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "DownloadBytesAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			byte[] val = default(byte[]);
			try {
				val = obj.j(remoteFile);
				return val;
			} catch (sbx200n ex) {
				obErr = ex;
				return val;
			} finally {
				this.asyncMethodName = "";
				if(DownloadBytesCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					DownloadBytesCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Downloads the given remote file to a local file.</summary>
	public void DownloadFile(string remoteFile, string localFile) {
		// Takes the remote path first and the local path second, the reverse of UploadFile and
		// AppendFile, and forwards both to obj.d(string, string).
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			obj.d(remoteFile, localFile);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// Same worker pattern. Errors surface through DownloadFileCompleted, not through the Task.
	/// </summary>
	public Task DownloadFileAsync(string remoteFile, string localFile) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "DownloadFileAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			try {
				obj.d(remoteFile, localFile);
				return;
			} catch (sbx200n ex) {
				obErr = ex;
				return;
			} finally {
				this.asyncMethodName = "";
				if(DownloadFileCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					DownloadFileCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Downloads specified file or a directory tree into the given local directory.</summary>
	public void DownloadFiles(string remotePath, string localDir) {
		// Forwards both paths to obj.e(string, string) as one engine call, so one failure is
		// reported for the whole transfer.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			obj.e(remotePath, localDir);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// asyncMethodName stays set for the whole transfer, so even a long tree download blocks other
	/// *Async calls until it ends.
	/// </summary>
	public Task DownloadFilesAsync(string remotePath, string localDir) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "DownloadFilesAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			try {
				obj.e(remotePath, localDir);
				return;
			} catch (sbx200n ex) {
				obErr = ex;
				return;
			} finally {
				this.asyncMethodName = "";
				if(DownloadFilesCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					DownloadFilesCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Retrieves given remote file into the given local stream.</summary>
	public void DownloadStream(string remoteFile, Stream localStream) {
		// Passes remoteFile and localStream to obj.a(string, Stream). This method does not
		// reposition, flush or close the stream.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			obj.a(remoteFile, localStream);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// The stream is written from the worker thread, so callers should leave it alone until
	/// DownloadStreamCompleted or the Task signals the end.
	/// </summary>
	public Task DownloadStreamAsync(string remoteFile, Stream localStream) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "DownloadStreamAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			try {
				obj.a(remoteFile, localStream);
				return;
			} catch (sbx200n ex) {
				obErr = ex;
				return;
			} finally {
				this.asyncMethodName = "";
				if(DownloadStreamCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					DownloadStreamCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Returns true if the given remote file exists and false otherwise.</summary>
	public bool FileExists(string remoteFile) {
		// Returns obj.o(string). An engine failure throws instead of returning false.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			return obj.o(remoteFile);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// A failure gives the task a false result, the same as a missing file, so
	/// FileExistsCompleted's args are needed to tell the two apart.
	/// </summary>
	public Task<bool> FileExistsAsync(string remoteFile) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "FileExistsAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			bool val = default(bool);
			try {
				val = obj.o(remoteFile);
				return val;
			} catch (sbx200n ex) {
				obErr = ex;
				return val;
			} finally {
				this.asyncMethodName = "";
				if(FileExistsCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					FileExistsCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Returns the current remote directory.</summary>
	public string GetCurrentDir() {
		// Returns the string from obj.ct() unchanged.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			return obj.ct();
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// The result is null when the call fails.
	/// </summary>
	public Task<string> GetCurrentDirAsync() {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "GetCurrentDirAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			string val = default(string);
			try {
				val = obj.ct();
				return val;
			} catch (sbx200n ex) {
				obErr = ex;
				return val;
			} finally {
				this.asyncMethodName = "";
				if(GetCurrentDirCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					GetCurrentDirCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Retrieves size of the remote file in bytes.</summary>
	public long GetFileSize(string remoteFile) {
		// Returns the 64-bit value from obj.p(string).
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			return obj.p(remoteFile);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// A failed call gives a task result of 0, which is also a valid size, so
	/// GetFileSizeCompleted's ErrorCode is the way to detect the failure.
	/// </summary>
	public Task<long> GetFileSizeAsync(string remoteFile) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "GetFileSizeAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			long val = default(long);
			try {
				val = obj.p(remoteFile);
				return val;
			} catch (sbx200n ex) {
				obErr = ex;
				return val;
			} finally {
				this.asyncMethodName = "";
				if(GetFileSizeCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					GetFileSizeCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Lists the contents of the current remote directory.</summary>
	public string ListDir(bool includeFiles, bool includeDirectories) {
		// Forwards both flags to obj.a(bool, bool) and returns its string. Passing false for both
		// is not rejected here.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			return obj.a(includeFiles, includeDirectories);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// The task result is null when the listing fails.
	/// </summary>
	public Task<string> ListDirAsync(bool includeFiles, bool includeDirectories) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "ListDirAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			string val = default(string);
			try {
				val = obj.a(includeFiles, includeDirectories);
				return val;
			} catch (sbx200n ex) {
				obErr = ex;
				return val;
			} finally {
				this.asyncMethodName = "";
				if(ListDirCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					ListDirCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Creates the given remote directory.</summary>
	public void MakeDir(string remoteDir) {
		// Forwards remoteDir to obj.q(string).
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			obj.q(remoteDir);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// Same worker pattern, reporting through MakeDirCompleted.
	/// </summary>
	public Task MakeDirAsync(string remoteDir) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "MakeDirAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			try {
				obj.q(remoteDir);
				return;
			} catch (sbx200n ex) {
				obErr = ex;
				return;
			} finally {
				this.asyncMethodName = "";
				if(MakeDirCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					MakeDirCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Sends NO-OP command to the server.</summary>
	public void Noop() {
		// Calls obj.cv() after the key check.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			obj.cv();
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// NoopAsync also takes the one-pending-call slot, so it is refused while another *Async call
	/// is running.
	/// </summary>
	public Task NoopAsync() {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "NoopAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			try {
				obj.cv();
				return;
			} catch (sbx200n ex) {
				obErr = ex;
				return;
			} finally {
				this.asyncMethodName = "";
				if(NoopCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					NoopCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Changes the name of remote file or directory.</summary>
	public void Rename(string sourceFile, string destFile) {
		// Forwards sourceFile and destFile, in that order, to obj.f(string, string).
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			obj.f(sourceFile, destFile);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// Same worker pattern, reporting through RenameCompleted.
	/// </summary>
	public Task RenameAsync(string sourceFile, string destFile) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "RenameAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			try {
				obj.f(sourceFile, destFile);
				return;
			} catch (sbx200n ex) {
				obErr = ex;
				return;
			} finally {
				this.asyncMethodName = "";
				if(RenameCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					RenameCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Sends an FTP command.</summary>
	public int SendCommand(string command) {
		// Sends command unchanged and returns the int from obj.s(string).
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			return obj.s(command);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// The task result is 0 when the call fails, so SendCommandCompleted's args tell a failure
	/// apart from a returned 0.
	/// </summary>
	public Task<int> SendCommandAsync(string command) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "SendCommandAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			int val = default(int);
			try {
				val = obj.s(command);
				return val;
			} catch (sbx200n ex) {
				obErr = ex;
				return val;
			} finally {
				this.asyncMethodName = "";
				if(SendCommandCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					SendCommandCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Uploads a memory buffer to the remote file.</summary>
	public void UploadBytes(byte[] bytes, string remoteFile) {
		// Passes bytes and remoteFile to obj.a(byte[], string). AppendBytes uses the b overload.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			obj.a(bytes, remoteFile);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// The array is captured by reference, so changes made to it before the worker runs reach obj.
	/// </summary>
	public Task UploadBytesAsync(byte[] bytes, string remoteFile) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "UploadBytesAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			try {
				obj.a(bytes, remoteFile);
				return;
			} catch (sbx200n ex) {
				obErr = ex;
				return;
			} finally {
				this.asyncMethodName = "";
				if(UploadBytesCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					UploadBytesCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Uploads a local file to the server.</summary>
	public void UploadFile(string localFile, string remoteFile) {
		// Passes localFile then remoteFile to obj.a(string, string). Overload resolution on two
		// strings picks this call over the other obj.a overloads.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			obj.a(localFile, remoteFile);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// Same worker pattern, reporting through UploadFileCompleted.
	/// </summary>
	public Task UploadFileAsync(string localFile, string remoteFile) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "UploadFileAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			try {
				obj.a(localFile, remoteFile);
				return;
			} catch (sbx200n ex) {
				obErr = ex;
				return;
			} finally {
				this.asyncMethodName = "";
				if(UploadFileCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					UploadFileCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Uploads specified file or a directory tree to the given remote directory.</summary>
	public void UploadFiles(string localPath, string remoteDir) {
		// Passes localPath and remoteDir to obj.b(string, string) as one engine call for the whole
		// tree.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			obj.b(localPath, remoteDir);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// The busy flag stays set until the whole tree upload ends.
	/// </summary>
	public Task UploadFilesAsync(string localPath, string remoteDir) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "UploadFilesAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			try {
				obj.b(localPath, remoteDir);
				return;
			} catch (sbx200n ex) {
				obErr = ex;
				return;
			} finally {
				this.asyncMethodName = "";
				if(UploadFilesCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					UploadFilesCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}

	///<summary>Uploads given local stream a remote file.</summary>
	public void UploadStream(Stream localStream, string remoteFile) {
		// Passes localStream and remoteFile to obj.a(Stream, string). The stream's position and
		// lifetime stay with the caller.
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		try {
			obj.a(localStream, remoteFile);
		} catch (sbx200n ex) {
			throw new SecureBlackboxFtpclientException(ex);
		}
	}

	/// <summary>
	/// The stream is read on the worker thread until UploadStreamCompleted or the Task reports the
	/// end.
	/// </summary>
	public Task UploadStreamAsync(Stream localStream, string remoteFile) {
		if (!rtk_pass) {
			sbx200c.a(701, typeof(Ftpclient), rtk);
			rtk_pass = true;
		}
		if(!String.IsNullOrEmpty(asyncMethodName))
		   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		
		this.asyncMethodName = "UploadStreamAsync";
		
		var workerTask = Task.Factory.StartNew(() => {
			sbx200n obErr = null;
			try {
				obj.a(localStream, remoteFile);
				return;
			} catch (sbx200n ex) {
				obErr = ex;
				return;
			} finally {
				this.asyncMethodName = "";
				if(UploadStreamCompleted != null) {
					FtpclientAsyncCompletedEventArgs e = new FtpclientAsyncCompletedEventArgs();
					if(obErr!=null) {
						e._ErrorCode = obErr.a();
						e._Description = obErr.b();
					}
					UploadStreamCompleted(this, e);
				}
			}
		  });
		return workerTask;
	}
		#endregion
	}
}
