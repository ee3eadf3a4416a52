#pragma warning disable CS1591

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox {
	public class Pop3client : IDisposable, sbx200eu, sbx200p {
		private sbx200ev obj;

		private object syncObj;

		private string asyncMethodName = "";

		private string rtk;
		private bool rtk_pass = false;
		private static readonly object licenseManagerLock = new object();
		private static object GetHttpContextBase()
		{
			return null;
		}

	private static object httpCtx = null;
	private static object GetHttpContext()
	{
	  try
	  {
		  return httpCtx == null ? GetHttpContextBase() : httpCtx;
	  }
	  catch
	  {
		  return null;
	  }
	}

		private System.ComponentModel.License lob;


		/********* LICENSING STARTS HERE *********/


		/// <summary>
		/// Initializes a new instance of the Pop3client class.
		/// </summary>
		/// <remarks>
		/// This version of the constructor assumes that a runtime 
		/// license key has been set on the class already, either through 
		/// the RuntimeLicense property or within a licenses.licx file.
		/// </remarks>
		public Pop3client() : this(null, null) {
		}

		/// <summary>
		/// Initializes a new instance of the Pop3client class.
		/// </summary>
		/// <param name="rtk">
		/// A valid runtime license key for using this class.
		/// </param>
		public Pop3client(string rtk) : this(null, rtk) {
		}

		/// <summary>
		/// Initializes a new instance of the Pop3client class.
		/// </summary>
		/// <param name="container">
		/// An instance of the container of the class (IComponent, typically).
		/// </param>
		public Pop3client(System.ComponentModel.IContainer container) : this(container, null) {
		}

		/// <summary>
		/// Initializes a new instance of the Pop3client class.
		/// </summary>
		/// <param name="container">
		/// An instance of the container of the class (IComponent, typically).
		/// </param>
		/// <param name="rtk">
		/// A valid runtime license key for using this class.
		/// </param>
		public Pop3client(System.ComponentModel.IContainer container, string rtk) {
			// Adding the component to a container ties its disposal to that container.
			if (container != null) {
				container.Add(this as System.ComponentModel.IComponent);
			}

			sbx200f.a();
			
			// Failures of type sbx200n while creating obj are swallowed, so the constructor does
			// not throw for them. If obj was never assigned, later member calls will fail instead.
			try {
				syncObj = new object();
				obj = new sbx200ev(this, syncObj);
				obj.b("");
				obj.c("");
			} catch (sbx200n ex) {
			}
			
			// When this check passes, the key check is treated as done and the rtk argument is
			// ignored.
			if (sbx200r.d()) {
				rtk_pass = true;
				return;
			}
			
			// A key passed to the constructor is stored and validated here. With no key, rtk_pass
			// stays false, and the first public method call runs the check with whatever
			// RuntimeLicense holds by then.
			if (rtk != null) {
				this.rtk = rtk;
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
				sbx200f.a(rtk);
				return;
			}
	   	}

		/// <summary>
		/// lob is released and set to null, so a second Dispose skips it; obj is disposed each time
		/// this runs, because it is not set to null afterwards.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}

			if (this.obj != null) {
				this.obj.Dispose();
			}
		}
		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
		[Browsable(false)]
		[DefaultValue("")]
		[Category("POP3Client")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// A key that is already cached is returned as is; otherwise one is looked up through
			// sbx200c, and any exception from that lookup is ignored.
			get {
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}

				try {
					int nbErrors = 0;
					rtk = sbx200c.a(303, typeof(Pop3client), ref nbErrors);
				} catch (Exception e) {
				}

				if (!String.IsNullOrEmpty(rtk)) {
					sbx200f.a(rtk);
				}

				if (rtk != null) {
					return rtk;
				}

				// The getter never returns null; when no key is found it returns an empty string.
				return "";
			}
			set {
                // Setting "-" clears the stored key. Setting null or an empty string is ignored
                // and keeps the current key.
                if (value == "-") {
                    rtk = null;
                    sbx200f.a("");
                } else if (value != null && value.Length > 0) {
                    rtk = value;
                    sbx200f.a(rtk);
                }
			}
		}
		/**********  LICENSING ENDS HERE  **********/
    


		/// <summary>
		/// Releases resources before the object is reclaimed by <see cref="GC">GC</see>.
		/// </summary>
		/// <remarks>
		/// The Dispose method leaves the Pop3client in an unusable state. After
		/// calling Dispose, you must release all references to the 
		/// Pop3client so the garbage collector can reclaim the memory that 
		/// the Pop3client was occupying.
		/// </remarks>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				this.MyDispose();
			}
		}

		public void Dispose() {
			Dispose(true);
			// No finalizer is declared here, so Dispose(false) only ever comes from subclasses and
			// does nothing in this class.
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, Pop3clientSupercoreInterceptEventArgs e);

		/// <summary>
		/// Fires before the authentication starts.
		/// </summary>
		public delegate void OnBeforeAuthHandler(object sender, Pop3clientBeforeAuthEventArgs e);

		/// <summary>
		/// Fires when the server's TLS certificate has to be validated.
		/// </summary>
		public delegate void OnCertificateValidateHandler(object sender, Pop3clientCertificateValidateEventArgs e);

		/// <summary>
		/// Reports a command sent to the server.
		/// </summary>
		public delegate void OnCommandHandler(object sender, Pop3clientCommandEventArgs e);

		/// <summary>
		/// Reports the receipt of a reply to a command.
		/// </summary>
		public delegate void OnCommandReplyHandler(object sender, Pop3clientCommandReplyEventArgs e);

		/// <summary>
		/// Returns the data that accompanies a reply to a command.
		/// </summary>
		public delegate void OnCommandReplyDataHandler(object sender, Pop3clientCommandReplyDataEventArgs e);

		/// <summary>
		/// Provides information about errors during POP3 operations.
		/// </summary>
		public delegate void OnErrorHandler(object sender, Pop3clientErrorEventArgs e);

		/// <summary>
		/// Handles remote or external signing initiated by the SignExternal method or other source.
		/// </summary>
		public delegate void OnExternalSignHandler(object sender, Pop3clientExternalSignEventArgs e);

		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		public delegate void OnNotificationHandler(object sender, Pop3clientNotificationEventArgs e);

		/// <summary>
		/// Reports the progress of the data transfer operation.
		/// </summary>
		public delegate void OnProgressHandler(object sender, Pop3clientProgressEventArgs e);
		/// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		/// <summary>
		/// Fires before the authentication starts.
		/// </summary>
		[Description("Fires before the authentication starts.")]
		public event OnBeforeAuthHandler OnBeforeAuth;

		/// <summary>
		/// Fires when the server's TLS certificate has to be validated.
		/// </summary>
		[Description("Fires when the server's TLS certificate has to be validated.")]
		public event OnCertificateValidateHandler OnCertificateValidate;

		/// <summary>
		/// Reports a command sent to the server.
		/// </summary>
		[Description("Reports a command sent to the server.")]
		public event OnCommandHandler OnCommand;

		/// <summary>
		/// Reports the receipt of a reply to a command.
		/// </summary>
		[Description("Reports the receipt of a reply to a command.")]
		public event OnCommandReplyHandler OnCommandReply;

		/// <summary>
		/// Returns the data that accompanies a reply to a command.
		/// </summary>
		[Description("Returns the data that accompanies a reply to a command.")]
		public event OnCommandReplyDataHandler OnCommandReplyData;

		/// <summary>
		/// Provides information about errors during POP3 operations.
		/// </summary>
		[Description("Provides information about errors during POP3 operations.")]
		public event OnErrorHandler OnError;

		/// <summary>
		/// Handles remote or external signing initiated by the SignExternal method or other source.
		/// </summary>
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;

		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		/// <summary>
		/// Reports the progress of the data transfer operation.
		/// </summary>
		[Description("Reports the progress of the data transfer operation.")]
		public event OnProgressHandler OnProgress;

		/// <summary>
		/// This event is fired when an async operation is complete.
		/// </summary>
		/// <remarks>
		/// The occurrence of this event means that the associated method 
		/// has finished executing.  In async methods, this event may fire 
		/// even when there is an error.  If ErrorCode is nonzero, it 
		/// indicates there was an error, with ErrorCode indicating the 
		/// nature of the error.
		/// </remarks>
		public event OnConnectCompletedHandler ConnectCompleted;

		public delegate void OnConnectCompletedHandler(object sender, Pop3clientAsyncCompletedEventArgs e);

		/// <summary>
		/// This event is fired when an async operation is complete.
		/// </summary>
		/// <remarks>
		/// The occurrence of this event means that the associated method 
		/// has finished executing.  In async methods, this event may fire 
		/// even when there is an error.  If ErrorCode is nonzero, it 
		/// indicates there was an error, with ErrorCode indicating the 
		/// nature of the error.
		/// </remarks>
		public event OnDeleteMessageCompletedHandler DeleteMessageCompleted;

		public delegate void OnDeleteMessageCompletedHandler(object sender, Pop3clientAsyncCompletedEventArgs e);

		/// <summary>
		/// This event is fired when an async operation is complete.
		/// </summary>
		/// <remarks>
		/// The occurrence of this event means that the associated method 
		/// has finished executing.  In async methods, this event may fire 
		/// even when there is an error.  If ErrorCode is nonzero, it 
		/// indicates there was an error, with ErrorCode indicating the 
		/// nature of the error.
		/// </remarks>
		public event OnDisconnectCompletedHandler DisconnectCompleted;

		public delegate void OnDisconnectCompletedHandler(object sender, Pop3clientAsyncCompletedEventArgs e);

		/// <summary>
		/// This event is fired when an async operation is complete.
		/// </summary>
		/// <remarks>
		/// The occurrence of this event means that the associated method 
		/// has finished executing.  In async methods, this event may fire 
		/// even when there is an error.  If ErrorCode is nonzero, it 
		/// indicates there was an error, with ErrorCode indicating the 
		/// nature of the error.
		/// </remarks>
		public event OnListMessagesCompletedHandler ListMessagesCompleted;

		public delegate void OnListMessagesCompletedHandler(object sender, Pop3clientAsyncCompletedEventArgs e);

		/// <summary>
		/// This event is fired when an async operation is complete.
		/// </summary>
		/// <remarks>
		/// The occurrence of this event means that the associated method 
		/// has finished executing.  In async methods, this event may fire 
		/// even when there is an error.  If ErrorCode is nonzero, it 
		/// indicates there was an error, with ErrorCode indicating the 
		/// nature of the error.
		/// </remarks>
		public event OnPingCompletedHandler PingCompleted;

		public delegate void OnPingCompletedHandler(object sender, Pop3clientAsyncCompletedEventArgs e);

		/// <summary>
		/// This event is fired when an async operation is complete.
		/// </summary>
		/// <remarks>
		/// The occurrence of this event means that the associated method 
		/// has finished executing.  In async methods, this event may fire 
		/// even when there is an error.  If ErrorCode is nonzero, it 
		/// indicates there was an error, with ErrorCode indicating the 
		/// nature of the error.
		/// </remarks>
		public event OnReceiveBytesCompletedHandler ReceiveBytesCompleted;

		public delegate void OnReceiveBytesCompletedHandler(object sender, Pop3clientAsyncCompletedEventArgs e);

		/// <summary>
		/// This event is fired when an async operation is complete.
		/// </summary>
		/// <remarks>
		/// The occurrence of this event means that the associated method 
		/// has finished executing.  In async methods, this event may fire 
		/// even when there is an error.  If ErrorCode is nonzero, it 
		/// indicates there was an error, with ErrorCode indicating the 
		/// nature of the error.
		/// </remarks>
		public event OnReceiveFileCompletedHandler ReceiveFileCompleted;

		public delegate void OnReceiveFileCompletedHandler(object sender, Pop3clientAsyncCompletedEventArgs e);

		/// <summary>
		/// This event is fired when an async operation is complete.
		/// </summary>
		/// <remarks>
		/// The occurrence of this event means that the associated method 
		/// has finished executing.  In async methods, this event may fire 
		/// even when there is an error.  If ErrorCode is nonzero, it 
		/// indicates there was an error, with ErrorCode indicating the 
		/// nature of the error.
		/// </remarks>
		public event OnReceiveMessageCompletedHandler ReceiveMessageCompleted;

		public delegate void OnReceiveMessageCompletedHandler(object sender, Pop3clientAsyncCompletedEventArgs e);

		/// <summary>
		/// This event is fired when an async operation is complete.
		/// </summary>
		/// <remarks>
		/// The occurrence of this event means that the associated method 
		/// has finished executing.  In async methods, this event may fire 
		/// even when there is an error.  If ErrorCode is nonzero, it 
		/// indicates there was an error, with ErrorCode indicating the 
		/// nature of the error.
		/// </remarks>
		public event OnReceiveStreamCompletedHandler ReceiveStreamCompleted;

		public delegate void OnReceiveStreamCompletedHandler(object sender, Pop3clientAsyncCompletedEventArgs e);

		/// <summary>
		/// This event is fired when an async operation is complete.
		/// </summary>
		/// <remarks>
		/// The occurrence of this event means that the associated method 
		/// has finished executing.  In async methods, this event may fire 
		/// even when there is an error.  If ErrorCode is nonzero, it 
		/// indicates there was an error, with ErrorCode indicating the 
		/// nature of the error.
		/// </remarks>
		public event OnUndeleteCompletedHandler UndeleteCompleted;

		public delegate void OnUndeleteCompletedHandler(object sender, Pop3clientAsyncCompletedEventArgs e);

		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			get {
				// The getter and setter go through obj; the syncObj created in the constructor is
				// handed to obj when obj is built.
				return obj.ft(); 
			}
			set {
				((sbx200t)obj).h(value);
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null) {
				Pop3clientSupercoreInterceptEventArgs e = new Pop3clientSupercoreInterceptEventArgs();
				e.Charset = obj.ar();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				
				try {
					OnSupercoreIntercept(this, e);
				} catch (Exception ex1) {
					// An exception thrown by a handler is not left to escape into the component.
					// It is wrapped with code -1, reported through OnError if anyone is
					// subscribed, and then passed to obj.
					sbx200n ex = new sbx200n(ex1, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex1.Message);
					if (OnError != null) {
						Pop3clientErrorEventArgs ex2 = new Pop3clientErrorEventArgs();
						ex2._ErrorCode = ex.a();
						ex2._Description = ex.b();
						OnError(this, ex2);
					}
					((sbx200t)obj).a(ex);
				}

			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeAuth() {
			if (OnBeforeAuth != null) {
				Pop3clientBeforeAuthEventArgs e = new Pop3clientBeforeAuthEventArgs();
				e.Charset = obj.ar();
				
				try {
					OnBeforeAuth(this, e);
				} catch (Exception ex1) {
					sbx200n ex = new sbx200n(ex1, -1, "An unhandled error occurred in the BeforeAuth event handler: " + ex1.Message);
					if (OnError != null) {
						Pop3clientErrorEventArgs ex2 = new Pop3clientErrorEventArgs();
						ex2._ErrorCode = ex.a();
						ex2._Description = ex.b();
						OnError(this, ex2);
					}
					((sbx200t)obj).a(ex);
				}

			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCertificateValidate(string address, bool[] accept) {
			if (OnCertificateValidate != null) {
				Pop3clientCertificateValidateEventArgs e = new Pop3clientCertificateValidateEventArgs();
				e.Charset = obj.ar();
				e._Address = address;
				// Only element 0 of the array is used, so the caller must pass an array of at
				// least one element.
				e._Accept = accept[0];
				
				try {
					OnCertificateValidate(this, e);
				} catch (Exception ex1) {
					sbx200n ex = new sbx200n(ex1, -1, "An unhandled error occurred in the CertificateValidate event handler: " + ex1.Message);
					if (OnError != null) {
						Pop3clientErrorEventArgs ex2 = new Pop3clientErrorEventArgs();
						ex2._ErrorCode = ex.a();
						ex2._Description = ex.b();
						OnError(this, ex2);
					}
					((sbx200t)obj).a(ex);
				}

				// The handler's decision is copied back into the one-element array, which acts as
				// an out parameter to the caller. If the handler throws, whatever Accept held at
				// that moment is still copied back; that is the incoming value unless the handler
				// changed it first.
				accept[0] = e._Accept;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCommand(string cmd) {
			if (OnCommand != null) {
				Pop3clientCommandEventArgs e = new Pop3clientCommandEventArgs();
				e.Charset = obj.ar();
				e._Cmd = cmd;
				
				try {
					OnCommand(this, e);
				} catch (Exception ex1) {
					sbx200n ex = new sbx200n(ex1, -1, "An unhandled error occurred in the Command event handler: " + ex1.Message);
					if (OnError != null) {
						Pop3clientErrorEventArgs ex2 = new Pop3clientErrorEventArgs();
						ex2._ErrorCode = ex.a();
						ex2._Description = ex.b();
						OnError(this, ex2);
					}
					((sbx200t)obj).a(ex);
				}

			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCommandReply(string cmd, string reply) {
			if (OnCommandReply != null) {
				Pop3clientCommandReplyEventArgs e = new Pop3clientCommandReplyEventArgs();
				e.Charset = obj.ar();
				e._Cmd = cmd;
				e._Reply = reply;
				
				try {
					OnCommandReply(this, e);
				} catch (Exception ex1) {
					sbx200n ex = new sbx200n(ex1, -1, "An unhandled error occurred in the CommandReply event handler: " + ex1.Message);
					if (OnError != null) {
						Pop3clientErrorEventArgs ex2 = new Pop3clientErrorEventArgs();
						ex2._ErrorCode = ex.a();
						ex2._Description = ex.b();
						OnError(this, ex2);
					}
					((sbx200t)obj).a(ex);
				}

			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCommandReplyData(string cmd, string data) {
			if (OnCommandReplyData != null) {
				Pop3clientCommandReplyDataEventArgs e = new Pop3clientCommandReplyDataEventArgs();
				e.Charset = obj.ar();
				e._Cmd = cmd;
				e._Data = data;
				
				try {
					OnCommandReplyData(this, e);
				} catch (Exception ex1) {
					sbx200n ex = new sbx200n(ex1, -1, "An unhandled error occurred in the CommandReplyData event handler: " + ex1.Message);
					if (OnError != null) {
						Pop3clientErrorEventArgs ex2 = new Pop3clientErrorEventArgs();
						ex2._ErrorCode = ex.a();
						ex2._Description = ex.b();
						OnError(this, ex2);
					}
					((sbx200t)obj).a(ex);
				}

			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				Pop3clientErrorEventArgs e = new Pop3clientErrorEventArgs();
				e.Charset = obj.ar();
				e._ErrorCode = errorCode;
				e._Description = description;
				
				try {
					OnError(this, e);
				} catch (Exception ex1) {
					// This handler cannot report its own failure through OnError, because that
					// would run the same handler again; the wrapped exception goes only to obj.
					sbx200n ex = new sbx200n(ex1, -1, "An unhandled error occurred in the Error event handler: " + ex1.Message);
					((sbx200t)obj).a(ex);
				}

			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				Pop3clientExternalSignEventArgs e = new Pop3clientExternalSignEventArgs();
				e.Charset = obj.ar();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];
				
				try {
					OnExternalSign(this, e);
				} catch (Exception ex1) {
					sbx200n ex = new sbx200n(ex1, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex1.Message);
					if (OnError != null) {
						Pop3clientErrorEventArgs ex2 = new Pop3clientErrorEventArgs();
						ex2._ErrorCode = ex.a();
						ex2._Description = ex.b();
						OnError(this, ex2);
					}
					((sbx200t)obj).a(ex);
				}

				// The signed data chosen by the handler goes back through element 0 of the
				// caller's array, the same way the accept flag does.
				signedData[0] = e._SignedData;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				Pop3clientNotificationEventArgs e = new Pop3clientNotificationEventArgs();
				e.Charset = obj.ar();
				e._EventID = eventID;
				e._EventParam = eventParam;
				
				try {
					OnNotification(this, e);
				} catch (Exception ex1) {
					sbx200n ex = new sbx200n(ex1, -1, "An unhandled error occurred in the Notification event handler: " + ex1.Message);
					if (OnError != null) {
						Pop3clientErrorEventArgs ex2 = new Pop3clientErrorEventArgs();
						ex2._ErrorCode = ex.a();
						ex2._Description = ex.b();
						OnError(this, ex2);
					}
					((sbx200t)obj).a(ex);
				}

			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long total, long current, bool[] cancel) {
			if (OnProgress != null) {
				Pop3clientProgressEventArgs e = new Pop3clientProgressEventArgs();
				e.Charset = obj.ar();
				e._Total = total;
				e._Current = current;
				e._Cancel = cancel[0];
				
				try {
					OnProgress(this, e);
				} catch (Exception ex1) {
					sbx200n ex = new sbx200n(ex1, -1, "An unhandled error occurred in the Progress event handler: " + ex1.Message);
					if (OnError != null) {
						Pop3clientErrorEventArgs ex2 = new Pop3clientErrorEventArgs();
						ex2._ErrorCode = ex.a();
						ex2._Description = ex.b();
						OnError(this, ex2);
					}
					((sbx200t)obj).a(ex);
				}

				// Cancel is copied back through element 0, so a handler sets e.Cancel to ask the
				// caller to stop the transfer.
				cancel[0] = e._Cancel;
			}
		}



		/// <summary>
		/// The certificates that must be rejected as trust anchors.
		/// </summary>
		[Browsable(false)]
		[Category("POP3Client")]
		[Description("The certificates that must be rejected as trust anchors.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList BlockedCertificates {
			get {
				try {
					sbx200u val = obj.dv();
					// Each read wraps the same underlying object in a new CertificateList, so
					// changes made through the wrapper act on the live list. A null underlying
					// object gives null rather than an empty list.
					return (val != null) ? new CertificateList(val, false, 0) : null;
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					// Assigning null is passed on as null and is not turned into an empty list.
					obj.c(value != null ? (sbx200u)value.GetUnderlyingObject() : null);
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// The TLS client certificate chain.
		/// </summary>
		[Browsable(false)]
		[Category("POP3Client")]
		[Description("The TLS client certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList ClientChain {
			get {
				try {
					sbx200u val = obj.dy();
					return (val != null) ? new CertificateList(val, false, 0) : null;
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.d(value != null ? (sbx200u)value.GetUnderlyingObject() : null);
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Returns the details of the underlying network connection.
		/// </summary>
		[Browsable(false)]
		[Category("POP3Client")]
		[Description("Returns the details of the underlying network connection.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ConnectionInfo ConnectionInfo {
			get {
				try {
					sbx200br val = obj.d3();
					return (val != null) ? new ConnectionInfo(val) : null;
				} catch (sbx200n e) {
					// These object-valued properties report failures as
					// SecureBlackboxPop3clientException, while the certificate, CRL and OCSP lists
					// use SecureBlackboxException; callers catching only one of the two types miss
					// the other.
					throw new SecureBlackboxPop3clientException(e);
				}
			}
		}

		/// <summary>
		/// Determines whether the property should be serialized.
		/// </summary>
		/// <remarks>
		/// This method is called by the design environment to determine if the property should be serialized within the control.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeConnectionInfo() {
			// Returning false keeps the designer from writing this wrapper into generated code;
			// the same applies to the other ShouldSerialize methods in this class.
			return false;
		}

		/// <summary>
		/// Provides access to external signing and DC parameters.
		/// </summary>
		[Browsable(true)]
		[Category("POP3Client")]
		[Description("Provides access to external signing and DC parameters.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public ExternalCrypto ExternalCrypto {
			get {
				try {
					sbx200ab val = obj.d4();
					return (val != null) ? new ExternalCrypto(val) : null;
				} catch (sbx200n e) {
					throw new SecureBlackboxPop3clientException(e);
				}
			}
		}

		/// <summary>
		/// Determines whether the property should be serialized.
		/// </summary>
		/// <remarks>
		/// This method is called by the design environment to determine if the property should be serialized within the control.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}

		/// <summary>
		/// Additional certificates for chain validation.
		/// </summary>
		[Browsable(false)]
		[Category("POP3Client")]
		[Description("Additional certificates for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList KnownCertificates {
			get {
				try {
					sbx200u val = obj.du();
					return (val != null) ? new CertificateList(val, false, 0) : null;
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					((sbx200bq)obj).b(value != null ? (sbx200u)value.GetUnderlyingObject() : null);
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Additional CRLs for chain validation.
		/// </summary>
		[Browsable(false)]
		[Category("POP3Client")]
		[Description("Additional CRLs for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CRLList KnownCRLs {
			get {
				try {
					sbx200ac val = obj.dw();
					return (val != null) ? new CRLList(val, false, 0) : null;
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					((sbx200bq)obj).a(value != null ? (sbx200ac)value.GetUnderlyingObject() : null);
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Additional OCSP responses for chain validation.
		/// </summary>
		[Browsable(false)]
		[Category("POP3Client")]
		[Description("Additional OCSP responses for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public OCSPResponseList KnownOCSPs {
			get {
				try {
					sbx200ad val = obj.dx();
					return (val != null) ? new OCSPResponseList(val, false, 0) : null;
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					((sbx200bq)obj).a(value != null ? (sbx200ad)value.GetUnderlyingObject() : null);
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Contains an e-mail message downloaded with ReceiveMessage call.
		/// </summary>
		[Browsable(false)]
		[Category("POP3Client")]
		[Description("Contains an e-mail message downloaded with ReceiveMessage call.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public MailMessage Message {
			get {
				try {
					sbx200ch val = obj.o();
					return (val != null) ? new MailMessage(val) : null;
				} catch (sbx200n e) {
					throw new SecureBlackboxPop3clientException(e);
				}
			}
		}

		/// <summary>
		/// Determines whether the property should be serialized.
		/// </summary>
		/// <remarks>
		/// This method is called by the design environment to determine if the property should be serialized within the control.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeMessage() {
			return false;
		}

		/// <summary>
		/// Populates a list of messages available on the server.
		/// </summary>
		[Browsable(false)]
		[Category("POP3Client")]
		[Description("Populates a list of messages available on the server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public POP3MessageInfoList Messages {
			get {
				try {
					sbx200ew val = obj.p();
					// This wrapper and the ServerChain wrapper are built with true as the second
					// argument, while the editable lists use false; these two properties have no
					// setter.
					return (val != null) ? new POP3MessageInfoList(val, true, 0) : null;
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// The proxy server settings.
		/// </summary>
		[Browsable(true)]
		[Category("POP3Client")]
		[Description("The proxy server settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public ProxySettings Proxy {
			get {
				try {
					sbx200ae val = obj.d0();
					return (val != null) ? new ProxySettings(val) : null;
				} catch (sbx200n e) {
					throw new SecureBlackboxPop3clientException(e);
				}
			}
		}

		/// <summary>
		/// Determines whether the property should be serialized.
		/// </summary>
		/// <remarks>
		/// This method is called by the design environment to determine if the property should be serialized within the control.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return false;
		}

		/// <summary>
		/// The TLS server's certificate chain.
		/// </summary>
		[Browsable(false)]
		[Category("POP3Client")]
		[Description("The TLS server's certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CertificateList ServerChain {
			get {
				try {
					sbx200u val = obj.dz();
					return (val != null) ? new CertificateList(val, true, 0) : null;
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Encapsulates information about the server.
		/// </summary>
		[Browsable(true)]
		[Category("POP3Client")]
		[Description("Encapsulates information about the server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public POP3ServerInfo ServerInfo {
			get {
				try {
					sbx200ex val = obj.s();
					return (val != null) ? new POP3ServerInfo(val) : null;
				} catch (sbx200n e) {
					throw new SecureBlackboxPop3clientException(e);
				}
			}
		}

		/// <summary>
		/// Determines whether the property should be serialized.
		/// </summary>
		/// <remarks>
		/// This method is called by the design environment to determine if the property should be serialized within the control.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeServerInfo() {
			return false;
		}

		/// <summary>
		/// Manages network connection settings.
		/// </summary>
		[Browsable(true)]
		[Category("POP3Client")]
		[Description("Manages network connection settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public SocketSettings SocketSettings {
			get {
				try {
					sbx200af val = obj.d1();
					return (val != null) ? new SocketSettings(val) : null;
				} catch (sbx200n e) {
					throw new SecureBlackboxPop3clientException(e);
				}
			}
		}

		/// <summary>
		/// Determines whether the property should be serialized.
		/// </summary>
		/// <remarks>
		/// This method is called by the design environment to determine if the property should be serialized within the control.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}

		/// <summary>
		/// Manages TLS layer settings.
		/// </summary>
		[Browsable(true)]
		[Category("POP3Client")]
		[Description("Manages TLS layer settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public TLSSettings TLSSettings {
			get {
				try {
					sbx200ag val = obj.d2();
					return (val != null) ? new TLSSettings(val) : null;
				} catch (sbx200n e) {
					throw new SecureBlackboxPop3clientException(e);
				}
			}
		}

		/// <summary>
		/// Determines whether the property should be serialized.
		/// </summary>
		/// <remarks>
		/// This method is called by the design environment to determine if the property should be serialized within the control.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
			return false;
		}

		/// <summary>
		/// A list of trusted certificates for chain validation.
		/// </summary>
		[Browsable(false)]
		[Category("POP3Client")]
		[Description("A list of trusted certificates for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList TrustedCertificates {
			get {
				try {
					sbx200u val = obj.dt();
					return (val != null) ? new CertificateList(val, false, 0) : null;
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					((sbx200bq)obj).a(value != null ? (sbx200u)value.GetUnderlyingObject() : null);
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// A password to authenticate to the POP3 server.
		/// </summary>
		[Browsable(true)]
		[Category("POP3Client")]
		[Description("A password to authenticate to the POP3 server.")]
		[DefaultValue("")]
		public string Password {
			get {
				try {
					return obj.r(); 
				} catch (sbx200n e) {
					throw new SecureBlackboxPop3clientException(e);
				}
			}
			set {
				try {
					obj.b(value); 
				} catch (sbx200n e) {
					throw new SecureBlackboxPop3clientException(e);
				}
			}
		}

		/// <summary>
		/// A username to authenticate to the POP3 server.
		/// </summary>
		[Browsable(true)]
		[Category("POP3Client")]
		[Description("A username to authenticate to the POP3 server.")]
		[DefaultValue("")]
		public string Username {
			get {
				try {
					return obj.t(); 
				} catch (sbx200n e) {
					throw new SecureBlackboxPop3clientException(e);
				}
			}
			set {
				try {
					obj.c(value); 
				} catch (sbx200n e) {
					throw new SecureBlackboxPop3clientException(e);
				}
			}
		}

		/// <summary>
		/// Returns an encapsulated configuration setting, or performs another configuration-related task.
		/// </summary>
		/// <remarks>
		/// <para>Config provides access to advanced configuration settings.  For
		/// example using Config("ProxyServer") returns the value of the ProxyServer
		/// configuration setting.  This mechanism is used to avoid cluttering the programming
		/// interface.  You can safely ignore it in most applications.</para>
		/// <para>See the product <b>docs</b> folder for more information on configuration
		/// settings.</para>
		/// </remarks>
		/// <param name="configurationString">The configuration string (e.g. "MyOption").</param>
		/// <returns>Varies.</returns>
		public string Config(string configurationString) {
			// Every public operation runs the key check lazily the first time it is used, then
			// sets rtk_pass so later calls skip the check.
			if (!rtk_pass) {
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}

			// "NodeID" is answered directly by sbx200d instead of being passed on to obj.
			if (configurationString == "NodeID") {
				return sbx200d.a();
			}
			
			try {
				return obj.ce(configurationString);
			} catch (sbx200n e) {
				throw new SecureBlackboxPop3clientException(e);
			}
		}

		/// <summary>
		/// Connects to the POP3 server.
		/// </summary>
		/// <param name="address">Address of the POP3 server.</param>
		/// <param name="port">TCP port at the POP3 server.</param>
		public void Connect(string address, int port) {
			if (!rtk_pass) {
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			
			try {
				obj.b(address, port);
			} catch (sbx200n e) {
				throw new SecureBlackboxPop3clientException(e);
			}
		}

		/// <summary>
		/// Connects to the POP3 server (async version).
		/// </summary>
		/// <param name="address">Address of the POP3 server.</param>
		/// <param name="port">TCP port at the POP3 server.</param>
		public Task ConnectAsync(string address, int port) {
			if (!rtk_pass) {
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			
			// Only one background operation may run at a time per instance; a second call while
			// asyncMethodName is non-empty throws at once, before any task is started.
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			// The marker is set on the calling thread before the task starts, so a call made right
			// after this one returns sees it as busy even if the task has not yet been scheduled.
			asyncMethodName = "ConnectAsync";
			
			// Errors of type sbx200n do not fault the returned Task; they are only reported
			// through the ErrorCode and Description of the completion event. Any other exception
			// type still faults the Task, and the finally block still clears the busy marker.
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				sbx200n ex = null;
				try {
					obj.b(address, port);
				} catch (sbx200n _ex) {
					ex = _ex;
				} finally {
					// The busy marker is cleared before the completion event is raised, so a
					// handler may start the next async call from inside the event without hitting
					// the "not yet completed" check.
					asyncMethodName = "";				if (ConnectCompleted != null) {
						Pop3clientAsyncCompletedEventArgs e = new Pop3clientAsyncCompletedEventArgs();
						if (ex != null) {
							e._ErrorCode = ex.a();
							e._Description = ex.b();
						}
						ConnectCompleted(this, e);
					}
				}
			});
		}

		/// <summary>
		/// Marks a message for deletion.
		/// </summary>
		/// <remarks>
		/// Messages marked for deletion are flagged, but not actually deleted until
		/// the Disconnect method is called. Use the undelete method to remove the deletion
		/// flag from a message.
		/// </remarks>
		/// <param name="index">Index of the message.</param>
		public void DeleteMessage(int index) {
			if (!rtk_pass) {
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			
			try {
				// DeleteMessage only marks the message. The remarks above say it is removed when
				// Disconnect runs, and Undelete can clear the mark before then.
				obj.a(index);
			} catch (sbx200n e) {
				throw new SecureBlackboxPop3clientException(e);
			}
		}

		/// <summary>
		/// Marks a message for deletion (async version).
		/// </summary>
		/// <remarks>
		/// Messages marked for deletion are flagged, but not actually deleted until
		/// the Disconnect method is called. Use the undelete method to remove the deletion
		/// flag from a message.
		/// </remarks>
		/// <param name="index">Index of the message.</param>
		public Task DeleteMessageAsync(int index) {
			if (!rtk_pass) {
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			asyncMethodName = "DeleteMessageAsync";
			
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				sbx200n ex = null;
				try {
					obj.a(index);
				} catch (sbx200n _ex) {
					ex = _ex;
				} finally {
					asyncMethodName = "";				if (DeleteMessageCompleted != null) {
						Pop3clientAsyncCompletedEventArgs e = new Pop3clientAsyncCompletedEventArgs();
						if (ex != null) {
							e._ErrorCode = ex.a();
							e._Description = ex.b();
						}
						DeleteMessageCompleted(this, e);
					}
				}
			});
		}

		/// <summary>
		/// Closes the network connection with the POP3 server.
		/// </summary>
		public void Disconnect() {
			if (!rtk_pass) {
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			
			try {
				obj.j();
			} catch (sbx200n e) {
				throw new SecureBlackboxPop3clientException(e);
			}
		}

		/// <summary>
		/// Closes the network connection with the POP3 server (async version).
		/// </summary>
		public Task DisconnectAsync() {
			if (!rtk_pass) {
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			asyncMethodName = "DisconnectAsync";
			
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				sbx200n ex = null;
				try {
					obj.j();
				} catch (sbx200n _ex) {
					ex = _ex;
				} finally {
					asyncMethodName = "";				if (DisconnectCompleted != null) {
						Pop3clientAsyncCompletedEventArgs e = new Pop3clientAsyncCompletedEventArgs();
						if (ex != null) {
							e._ErrorCode = ex.a();
							e._Description = ex.b();
						}
						DisconnectCompleted(this, e);
					}
				}
			});
		}

		/// <summary>
		/// Populates the Messages property with a list of messages available on the server.
		/// </summary>
		public void ListMessages() {
			if (!rtk_pass) {
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			
			try {
				obj.k();
			} catch (sbx200n e) {
				throw new SecureBlackboxPop3clientException(e);
			}
		}

		/// <summary>
		/// Populates the Messages property with a list of messages available on the server (async version).
		/// </summary>
		public Task ListMessagesAsync() {
			if (!rtk_pass) {
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			asyncMethodName = "ListMessagesAsync";
			
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				sbx200n ex = null;
				try {
					obj.k();
				} catch (sbx200n _ex) {
					ex = _ex;
				} finally {
					asyncMethodName = "";				if (ListMessagesCompleted != null) {
						Pop3clientAsyncCompletedEventArgs e = new Pop3clientAsyncCompletedEventArgs();
						if (ex != null) {
							e._ErrorCode = ex.a();
							e._Description = ex.b();
						}
						ListMessagesCompleted(this, e);
					}
				}
			});
		}

		/// <summary>
		/// Ensures that the network connection with the POP3 server is still functional.
		/// </summary>
		public void Ping() {
			if (!rtk_pass) {
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			
			try {
				obj.m();
			} catch (sbx200n e) {
				throw new SecureBlackboxPop3clientException(e);
			}
		}

		/// <summary>
		/// Ensures that the network connection with the POP3 server is still functional (async version).
		/// </summary>
		public Task PingAsync() {
			if (!rtk_pass) {
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			asyncMethodName = "PingAsync";
			
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				sbx200n ex = null;
				try {
					obj.m();
				} catch (sbx200n _ex) {
					ex = _ex;
				} finally {
					asyncMethodName = "";				if (PingCompleted != null) {
						Pop3clientAsyncCompletedEventArgs e = new Pop3clientAsyncCompletedEventArgs();
						if (ex != null) {
							e._ErrorCode = ex.a();
							e._Description = ex.b();
						}
						PingCompleted(this, e);
					}
				}
			});
		}

		/// <summary>
		/// Downloads the requested message and returns it as a byte array.
		/// </summary>
		/// <param name="index">Index of the message to be fetched from the mailbox.</param>
		/// <returns>The return value.</returns>
		public byte[] ReceiveBytes(int index) {
			if (!rtk_pass) {
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			
			try {
				return obj.c(index);
			} catch (sbx200n e) {
				throw new SecureBlackboxPop3clientException(e);
			}
		}

		/// <summary>
		/// Downloads the requested message and returns it as a byte array (async version).
		/// </summary>
		/// <param name="index">Index of the message to be fetched from the mailbox.</param>
		/// <returns>The return value.</returns>
		public Task<byte[]> ReceiveBytesAsync(int index) {
			if (!rtk_pass) {
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			asyncMethodName = "ReceiveBytesAsync";
			
			// If the operation fails, the Task still completes with a null result, so callers must
			// check for null or read the completion event rather than rely on an exception.
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				sbx200n ex = null;
				byte[] ___return_value = null;
				try {
					___return_value = obj.c(index);
				} catch (sbx200n _ex) {
					ex = _ex;
				} finally {
					asyncMethodName = "";				if (ReceiveBytesCompleted != null) {
						Pop3clientAsyncCompletedEventArgs e = new Pop3clientAsyncCompletedEventArgs();
						if (ex != null) {
							e._ErrorCode = ex.a();
							e._Description = ex.b();
						}
						ReceiveBytesCompleted(this, e);
					}
				}
				// This is returned after the completion event has fired, so a
				// ReceiveBytesCompleted handler runs before any awaiting code sees the bytes.
				return ___return_value;
			});
		}

		/// <summary>
		/// Downloads and writes the requested message into a local file.
		/// </summary>
		/// <param name="index">Index of the message to download.</param>
		/// <param name="filename">The target file name.</param>
		public void ReceiveFile(int index, string filename) {
			if (!rtk_pass) {
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			
			try {
				obj.a(index, filename);
			} catch (sbx200n e) {
				throw new SecureBlackboxPop3clientException(e);
			}
		}

		/// <summary>
		/// Downloads and writes the requested message into a local file (async version).
		/// </summary>
		/// <param name="index">Index of the message to download.</param>
		/// <param name="filename">The target file name.</param>
		public Task ReceiveFileAsync(int index, string filename) {
			if (!rtk_pass) {
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			asyncMethodName = "ReceiveFileAsync";
			
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				sbx200n ex = null;
				try {
					obj.a(index, filename);
				} catch (sbx200n _ex) {
					ex = _ex;
				} finally {
					asyncMethodName = "";				if (ReceiveFileCompleted != null) {
						Pop3clientAsyncCompletedEventArgs e = new Pop3clientAsyncCompletedEventArgs();
						if (ex != null) {
							e._ErrorCode = ex.a();
							e._Description = ex.b();
						}
						ReceiveFileCompleted(this, e);
					}
				}
			});
		}

		/// <summary>
		/// Downloads and parses the requested message into the MailMessage object.
		/// </summary>
		/// <param name="index">Index of the message to be fetched from the mailbox.</param>
		public void ReceiveMessage(int index) {
			if (!rtk_pass) {
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			
			try {
			// Once this succeeds, the result is read through the Message property, which wraps the
			// parsed message in a new object on each read.
			obj.b(index);
			} catch (sbx200n e) {
				throw new SecureBlackboxPop3clientException(e);
			}
		}

		/// <summary>
		/// Downloads and parses the requested message into the MailMessage object (async version).
		/// </summary>
		/// <param name="index">Index of the message to be fetched from the mailbox.</param>
		public Task ReceiveMessageAsync(int index) {
			if (!rtk_pass) {
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			asyncMethodName = "ReceiveMessageAsync";
			
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				sbx200n ex = null;
				try {
					obj.b(index);
				} catch (sbx200n _ex) {
					ex = _ex;
				} finally {
					asyncMethodName = "";				if (ReceiveMessageCompleted != null) {
						Pop3clientAsyncCompletedEventArgs e = new Pop3clientAsyncCompletedEventArgs();
						if (ex != null) {
							e._ErrorCode = ex.a();
							e._Description = ex.b();
						}
						ReceiveMessageCompleted(this, e);
					}
				}
			});
		}

		/// <summary>
		/// Downloads and writes the requested message into a provided stream.
		/// </summary>
		/// <param name="index">Index of the message to download.</param>
		/// <param name="stream">The target stream.</param>
		public void ReceiveStream(int index, System.IO.Stream stream) {
			if (!rtk_pass) {
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			
			try {
				obj.a(index, stream);
			} catch (sbx200n e) {
				throw new SecureBlackboxPop3clientException(e);
			}
		}

		/// <summary>
		/// Downloads and writes the requested message into a provided stream (async version).
		/// </summary>
		/// <param name="index">Index of the message to download.</param>
		/// <param name="stream">The target stream.</param>
		public Task ReceiveStreamAsync(int index, System.IO.Stream stream) {
			if (!rtk_pass) {
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			asyncMethodName = "ReceiveStreamAsync";
			
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				sbx200n ex = null;
				try {
					// The stream belongs to the caller and must stay open until the task has
					// finished.
					obj.a(index, stream);
				} catch (sbx200n _ex) {
					ex = _ex;
				} finally {
					asyncMethodName = "";				if (ReceiveStreamCompleted != null) {
						Pop3clientAsyncCompletedEventArgs e = new Pop3clientAsyncCompletedEventArgs();
						if (ex != null) {
							e._ErrorCode = ex.a();
							e._Description = ex.b();
						}
						ReceiveStreamCompleted(this, e);
					}
				}
			});
		}

		/// <summary>
		/// Unmarks all messages previously marked for deletion.
		/// </summary>
		public void Undelete() {
			if (!rtk_pass) {
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			
			try {
				obj.n();
			} catch (sbx200n e) {
				throw new SecureBlackboxPop3clientException(e);
			}
		}

		/// <summary>
		/// Unmarks all messages previously marked for deletion (async version).
		/// </summary>
		public Task UndeleteAsync() {
			if (!rtk_pass) {
				sbx200c.a(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			
			asyncMethodName = "UndeleteAsync";
			
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				sbx200n ex = null;
				try {
					obj.n();
				} catch (sbx200n _ex) {
					ex = _ex;
				} finally {
					asyncMethodName = "";				if (UndeleteCompleted != null) {
						Pop3clientAsyncCompletedEventArgs e = new Pop3clientAsyncCompletedEventArgs();
						if (ex != null) {
							e._ErrorCode = ex.a();
							e._Description = ex.b();
						}
						UndeleteCompleted(this, e);
					}
				}
			});
		}

    }
}
#pragma warning restore CS1591
