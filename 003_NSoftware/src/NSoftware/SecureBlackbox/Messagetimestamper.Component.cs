/*
 * Exposes a message timestamping component as a thin facade over a MessagetimestamperImpl core
 * that holds all the state. The constructor builds the core with a shared lock object and seeds it
 * with empty or false defaults. Every property and operation then forwards to the core and
 * rethrows SbxException as SecureBlackboxMessagetimestamperException. The Fire* methods raise the
 * public events and turn exceptions from handlers into OnError calls and core error reports.
 * Operations register the runtime license key before their first use, and TimestampAsync runs
 * Timestamp on a background task, allowing only one such call at a time.
 */
using System;
using System.ComponentModel;
using System.IO;
using nsoftware.SecureBlackbox;


#pragma warning disable 1591

namespace nsoftware.SecureBlackbox {
	public class Messagetimestamper: System.IDisposable, ISbxComponent, ISbxEventSource {
		/// <summary>
		/// Core object that every property, Config and Timestamp delegate to; disposed by
		/// MyDispose.
		/// </summary>
		private MessagetimestamperImpl obj;
		/// <summary>
		/// Lock object handed to the core at construction; SyncRoot reads and replaces it through
		/// the core, not through this field.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// True once the license is known to be initialized or a runtime key was given; while
		/// false, Config, Timestamp and TimestampAsync register rtk on their first call and then
		/// set it.
		/// </summary>
		private bool rtk_pass;
		public Messagetimestamper() : this(null, null) {}
		public Messagetimestamper(String rtk) : this(null, rtk) {}
		public Messagetimestamper(System.ComponentModel.IContainer container) : this(container, null) {}
		/// <summary>
		/// Holds the running async method's name; an empty string means no async call is in flight,
		/// and anything else makes TimestampAsync refuse a second call.
		/// </summary>
		private string asyncMethodName = "";
		public Messagetimestamper(System.ComponentModel.IContainer container, String rtk) {
			if (container != null)
				container.Add(this as System.ComponentModel.IComponent);
			// The license is checked before the core is created, so an unlicensed setup fails
			// before any core state exists.
			LicenseGuard.Check();
			try {
				this.syncObj = new Object();
				this.obj = new MessagetimestamperImpl(this, syncObj);
			
				// These defaults match the DefaultValue attributes on the properties, so the
				// designer treats a fresh instance as unchanged.
				this.obj.SetDataFileName("");
				this.obj.SetDataURI("");
				this.obj.SetDetached(false);
				this.obj.SetInputFile("");
				this.obj.SetOutputFile("");
				this.obj.SetTimestampServer("");
			}
			catch (SbxException) {}
			// With no initialized license and no key, rtk_pass stays false and registration is
			// deferred to the first operation call; with a key, it is stored under the same id and
			// type that RuntimeLicense reads back.
			if (LicenseStatus.IsInitialized())
				rtk_pass = true;
			else if (rtk != null)
				{this.rtk = rtk; RuntimeLicenseStore.Set(273, typeof(Messagetimestamper), rtk); rtk_pass = true; LicenseGuard.Check(rtk);}
		}
		/// <summary>
		/// Releases the license object first, then the core; lob is nulled so a second call skips
		/// it.
		/// </summary>
		private void  MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
				obj.Dispose();
		}
		private string rtk = null;
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("MessageTimestamper")]
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// A non-empty cached key is returned without another store lookup; otherwise the store
			// is queried, any lookup exception is ignored, and a null result is reported as "".
			get { 
				if (rtk != null && rtk.Length > 0) return rtk;
				try
				{
					int len = 0;
					rtk = RuntimeLicenseStore.Get(273, typeof(Messagetimestamper), ref len);
				}
				catch (Exception)
				{
				}
				if (!String.IsNullOrEmpty(rtk))
					LicenseGuard.Check(rtk);
				return rtk == null ? "" : rtk;
			}
			// "-" clears the key and rechecks with an empty string, null or "" is ignored and
			// leaves the current key, and any other value is cached and checked; e.g. setting ""
			// after "-" keeps rtk null.
			set { if (value == "-") {rtk = null; LicenseGuard.Check("");} else if (value != null && value.Length > 0) { rtk = value; LicenseGuard.Check(rtk);} }
		}
		
		/// <summary>
		/// Resources are released only on the explicit Dispose path (disposing true).
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				MyDispose();
			}
		}
		public void Dispose() {
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		
		private static readonly Object licenseManagerLock = new Object();
		
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		public delegate void
			OnSupercoreInterceptHandler(
			Object sender,
			MessagetimestamperSupercoreInterceptEventArgs e
		);
		
		
		[Description("Information about errors during PKCS#7 message encryption.")]
		public event OnErrorHandler OnError;
		public delegate void
			OnErrorHandler(
			Object sender,
			MessagetimestamperErrorEventArgs e
		);
		
		
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		public delegate void
			OnNotificationHandler(
			Object sender,
			MessagetimestamperNotificationEventArgs e
		);
		
		
		/// <summary>
		/// Raised from the background task started by TimestampAsync, so handlers run on that
		/// task's thread, not the caller's.
		/// </summary>
		public event OnTimestampCompletedHandler TimestampCompleted;
		public delegate void OnTimestampCompletedHandler(object sender, MessagetimestamperAsyncCompletedEventArgs e);
		
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// The getter asks the core and the setter goes through ISbxCore, so the lock stays
			// owned by the core.
			get { return obj.GetSyncRoot(); }
				set { ((ISbxCore)obj).SetSyncRoot(value); } 
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (this.OnSupercoreIntercept != null) {
				MessagetimestamperSupercoreInterceptEventArgs e = new MessagetimestamperSupercoreInterceptEventArgs();
				#pragma warning disable 0219
				// Copies the core's current charset into the args.
				e.Charset = obj.GetCharset();
				#pragma warning restore 0219
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try { this.OnSupercoreIntercept(this, e); }
				catch (Exception ex) { 
					SbxException err = new SbxException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: "+ex.Message);
					if (this.OnError != null)
					{
						MessagetimestamperErrorEventArgs errArgs = new MessagetimestamperErrorEventArgs();
						errArgs._ErrorCode = err.Code();
						errArgs._Description = err.Message;
						this.OnError(this, errArgs);
					}
					((ISbxCore)obj).ReportError(err);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (this.OnError != null) {
				MessagetimestamperErrorEventArgs e = new MessagetimestamperErrorEventArgs();
				#pragma warning disable 0219
				e.Charset = obj.GetCharset();
				#pragma warning restore 0219
				e._ErrorCode = errorCode;
				e._Description = description;
				try { this.OnError(this, e); }
				catch (Exception ex) { 
					SbxException err = new SbxException(ex, -1, "An unhandled error occurred in the Error event handler: "+ex.Message);
					((ISbxCore)obj).ReportError((Exception)err);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (this.OnNotification != null) {
				MessagetimestamperNotificationEventArgs e = new MessagetimestamperNotificationEventArgs();
				#pragma warning disable 0219
				e.Charset = obj.GetCharset();
				#pragma warning restore 0219
				e._EventID = eventID;
				e._EventParam = eventParam;
				try { this.OnNotification(this, e); }
				catch (Exception ex) { 
					SbxException err = new SbxException(ex, -1, "An unhandled error occurred in the Notification event handler: "+ex.Message);
					if (this.OnError != null)
					{
						MessagetimestamperErrorEventArgs errArgs = new MessagetimestamperErrorEventArgs();
						errArgs._ErrorCode = err.Code();
						errArgs._Description = err.Message;
						this.OnError(this, errArgs);
					}
					((ISbxCore)obj).ReportError(err);
				}
			}
		}

		#pragma warning disable 1591
		
		[Description("A file name to be saved together with the timestamped data.")]
		[Category("MessageTimestamper")]
		[DefaultValue("")]
		[Browsable(true)]
		public string DataFileName {
			// Each property accessor from here on forwards to the core, and only SbxException is
			// converted; other exceptions pass through unchanged.
			get { 
				try {
					return obj.GetDataFileName();
				} catch (SbxException e) {
					throw new SecureBlackboxMessagetimestamperException(e);
				}
			}
			set { 
				try {
					obj.SetDataFileName(value);
				} catch (SbxException e) {
					throw new SecureBlackboxMessagetimestamperException(e);
				}
			}
		}
		[Browsable(true)]
		[Description("The URI to be included with the timestamped data.")]
		[Category("MessageTimestamper")]
		[DefaultValue("")]
		public string DataURI {
			get { 
				try {
					return obj.GetDataURI();
				} catch (SbxException e) {
					throw new SecureBlackboxMessagetimestamperException(e);
				}
			}
			set { 
				try {
					obj.SetDataURI(value);
				} catch (SbxException e) {
					throw new SecureBlackboxMessagetimestamperException(e);
				}
			}
		}
		[Description("Specifies whether a detached timestamp should be produced.")]
		[Category("MessageTimestamper")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool Detached {
			get { 
				try {
					return obj.GetDetached();
				} catch (SbxException e) {
					throw new SecureBlackboxMessagetimestamperException(e);
				}
			}
			set { 
				try {
					obj.SetDetached(value);
				} catch (SbxException e) {
					throw new SecureBlackboxMessagetimestamperException(e);
				}
			}
		}
		[Description("Use this property to pass the input to component in the byte array form.")]
		[Category("MessageTimestamper")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] InputBytes {
			get { 
				try {
					// Returns the core's array directly; unlike the setter, no copy is made here.
					return obj.GetInputBytes();
				} catch (SbxException e) {
					throw new SecureBlackboxMessagetimestamperException(e);
				}
			}
			set { 
				try {
					// The caller's array is cloned before it is handed to the core, so later edits
					// to that array do not change the input; null is passed as null.
					obj.SetInputBytes((byte[])(value == null ? null : value.Clone()));
				} catch (SbxException e) {
					throw new SecureBlackboxMessagetimestamperException(e);
				}
			}
		}
		[Browsable(true)]
		[Description("A path to the source file.")]
		[Category("MessageTimestamper")]
		[DefaultValue("")]
		public string InputFile {
			get { 
				try {
					return obj.GetInputFile();
				} catch (SbxException e) {
					throw new SecureBlackboxMessagetimestamperException(e);
				}
			}
			set { 
				try {
					obj.SetInputFile(value);
				} catch (SbxException e) {
					throw new SecureBlackboxMessagetimestamperException(e);
				}
			}
		}
		[Description("A stream containing the data to be timestamped.")]
		[Category("MessageTimestamper")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		public Stream InputStream {
			get { 
				try {
					return obj.GetInputStream();
				} catch (SbxException e) {
					throw new SecureBlackboxMessagetimestamperException(e);
				}
			}
			set { 
				try {
					obj.SetInputStream(value);
				} catch (SbxException e) {
					throw new SecureBlackboxMessagetimestamperException(e);
				}
			}
		}
		[Description("Use this property to read the output the component object has produced.")]
		[Category("MessageTimestamper")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public byte[] OutputBytes {
			get { 
				try {
					return obj.GetOutputBytes();
				} catch (SbxException e) {
					throw new SecureBlackboxMessagetimestamperException(e);
				}
			}
		}
		[Browsable(true)]
		[Description("A path to the output file.")]
		[Category("MessageTimestamper")]
		[DefaultValue("")]
		public string OutputFile {
			get { 
				try {
					return obj.GetOutputFile();
				} catch (SbxException e) {
					throw new SecureBlackboxMessagetimestamperException(e);
				}
			}
			set { 
				try {
					obj.SetOutputFile(value);
				} catch (SbxException e) {
					throw new SecureBlackboxMessagetimestamperException(e);
				}
			}
		}
		[Browsable(false)]
		[Description("A stream where the timestamped data should be written.")]
		[Category("MessageTimestamper")]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Stream OutputStream {
			get { 
				try {
					return obj.GetOutputStream();
				} catch (SbxException e) {
					throw new SecureBlackboxMessagetimestamperException(e);
				}
			}
			set { 
				try {
					obj.SetOutputStream(value);
				} catch (SbxException e) {
					throw new SecureBlackboxMessagetimestamperException(e);
				}
			}
		}
		[Description("The address of the timestamping server.")]
		[Category("MessageTimestamper")]
		[DefaultValue("")]
		[Browsable(true)]
		public string TimestampServer {
			get { 
				try {
					return obj.GetTimestampServer();
				} catch (SbxException e) {
					throw new SecureBlackboxMessagetimestamperException(e);
				}
			}
			set { 
				try {
					obj.SetTimestampServer(value);
				} catch (SbxException e) {
					throw new SecureBlackboxMessagetimestamperException(e);
				}
			}
		}
		#pragma warning restore 1591
		
		/// <summary>
		/// Registers the pending runtime key first if needed, the same step Timestamp and
		/// TimestampAsync take.
		/// </summary>
		public string Config(string configurationString) {
			if (!rtk_pass) {RuntimeLicenseStore.Set(273, typeof(Messagetimestamper), rtk); rtk_pass = true;}
			// An exact, case-sensitive "NodeID" is answered locally and never reaches the core;
			// e.g. "nodeid" is passed to obj.Config.
			if (configurationString == "NodeID") {
				return NodeInfo.GetNodeID();
			}
			try {
				return obj.Config(configurationString);
			} catch (SbxException e) {
				throw new SecureBlackboxMessagetimestamperException(e);
			}
		}
		/// <summary>
		/// Runs synchronously on the caller's thread using whatever input, output and server
		/// settings the core holds.
		/// </summary>
		public void Timestamp() {
			if (!rtk_pass) {RuntimeLicenseStore.Set(273, typeof(Messagetimestamper), rtk); rtk_pass = true;}
			try {
				obj.Timestamp();
			} catch (SbxException e) {
				throw new SecureBlackboxMessagetimestamperException(e);
			}
		}
		
		public System.Threading.Tasks.Task TimestampAsync() {
			if (!rtk_pass) {RuntimeLicenseStore.Set(273, typeof(Messagetimestamper), rtk); rtk_pass = true;}
			// Rejects a call while an earlier TimestampAsync is still running, naming the pending
			// method in the message.
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			// The flag is set before the task starts, so a call made right after this one returns
			// sees it and throws.
			asyncMethodName = "TimestampAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				SbxException asyncException = null;
				try {
					obj.Timestamp();
				}
				catch (SbxException e) {
					asyncException = e;
				}
				finally {
					// The flag is cleared before TimestampCompleted fires, so a completion handler
					// may start another TimestampAsync.
					asyncMethodName = "";
					if ( this.TimestampCompleted != null ) {
						MessagetimestamperAsyncCompletedEventArgs retArgs = new MessagetimestamperAsyncCompletedEventArgs();
						// On success ErrorCode stays 0 and Description stays null; on an
						// SbxException both are copied from it.
						if (asyncException != null) {
							retArgs._ErrorCode = asyncException.Code();
							retArgs._Description = asyncException.Message;
						}
						this.TimestampCompleted(this, retArgs);
					}
				}
				// With a TimestampCompleted subscriber, a failure is reported only through the
				// event args and the task completes normally; without one, the task faults with
				// the wrapped exception.
				if (asyncException != null && this.TimestampCompleted == null)
					throw new SecureBlackboxMessagetimestamperException(asyncException);
			});
		}
		#pragma warning disable 0169
		#pragma warning disable 0649
		
		/// <summary>
		/// License object released in MyDispose.
		/// </summary>
		private System.ComponentModel.License lob;
		private static Object httpCtx;
		private static object GetHttpContextBase()
		{
			return null;
		}
		/// <summary>
		/// Returns the static httpCtx when set, otherwise GetHttpContextBase's result, which is
		/// null; any exception also yields null.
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
	}
}
