/*
 * Wraps one sbx200g6 instance, held in obj, as a WebSocket server component: every property and
 * public method forwards to a call on obj and rethrows any sbx200n as
 * SecureBlackboxWebsocketserverException or SecureBlackboxException. The constructor hands obj
 * this instance and a private sync object, then seeds the same defaults that the properties'
 * DefaultValue attributes declare. The hidden public Fire methods turn a set of raw arguments into
 * an event-args object and raise the matching event. In/out values travel through one-element
 * arrays that are copied back after the handler runs. The Async methods share one in-flight
 * marker, so only one of them can run at a time.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading.Tasks;
namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The Websocketserver component is a server-side implementation of the WebSocket protocol.
	/// </summary>
	/// <remarks>
	/// <H2>Overview</H2>
	/// Websocketserver implements the server side of the WebSocket protocol. The component can 
	/// listen to incoming connections, check user credentials and exchange data with the clients. 
	/// <H2>Configuring the server</H2> Websocket server can
	/// listen to connections either on an ordinary TCP port or a TLS-
	/// protected port. To enable TLS mode, set <B>UseTLS</B> to true, and provide the server with the 
	/// certificates it will use to identify itself to the clients via <B>ServerCertificates</B>. 
	/// 
	/// Client authentication uses the user accounts configured in <B>Users</B>. You can customize
	/// client authentication logic by handling the component's <B>OnAuthAttempt</B> event:
	/// 
	/// <code>
	/// websocketserver1.OnAuthAttempt += (sender, e) => 
	/// {
	/// 	// Grant or deny access 
	/// 	e.Allow = true;
	/// };
	/// </code>
	/// <H2>Establishing the connection</H2> Once the component is configured, start the
	/// listening process by calling <B>Start</B>. The component will start listening on the port and
	/// host specified by the <B>Port</B> and <B>Host</B> properties. Call <B>Stop</B> to stop the server.
	/// 
	/// <H2>Retrieving GET requests</H2>
	/// The component fires the <B>OnGetRequest</B> event once a GET request is received from a client.
	/// To indicate the request has been handled the application should set <B>Handled</B> to <i>true</i>.
	/// 
	/// <H2>Binary and Text Data</H2>
	/// The <B>OnBinaryData</B> event is fired once a new chunk of binary data is received from the client,
	/// along with a flag indicating the end of the message. Similarly, the <B>OnTextData</B> event
	/// delivers a string with the received text data. Use <B>SendData</B> and <B>SendText</B> to
	/// transmit data to a client.
	/// 
	/// <H2>Remote or external signing</H2>
	/// Signing operation parameters are provided to the application via the <B>OnExternalSign</B>
	/// event. The application provides the created signature value via its <B>SignedData</B> field.
	/// 
	/// <H2>Diagnostics</H2>
	/// The <B>OnError</B> event reports errors that occur during the data transfer. 
	/// The <B>OnNotification</B> event reports underlying control flow events.
	/// 
	/// </remarks>
	public class Websocketserver : IDisposable, sbx200g5, sbx200ca, sbx200p {
		private static readonly Object licenseManagerLock = new Object();
		
		// Methods and variables for obtaining HTTP context
		private static Object httpCtx = null;
		
		/// <summary>
		/// Always returns null; GetHttpContext falls back to it when httpCtx is unset.
		/// </summary>
		private static Object GetHttpContextBase() {
			return null;
		}
		/// <summary>
		/// Returns httpCtx when it is non-null and otherwise whatever GetHttpContextBase gives. Any
		/// exception on the way is swallowed and turned into null.
		/// </summary>
		private static Object GetHttpContext() {
			try {
				return httpCtx != null ? httpCtx : GetHttpContextBase();
			}
			catch {
				return null;
			}
		}

		/// <summary>
		/// The sbx200g6 instance that every property, method and Fire method here reads from or
		/// writes to. It is created once in the constructor and disposed in MyDispose.
		/// </summary>
		private sbx200g6 obj;
		/// <summary>
		/// A fresh object per component, handed to sbx200g6 at construction. SyncRoot reads and
		/// writes through obj, not through this field.
		/// </summary>
		private Object syncObj;

		/// <summary>
		/// Creates an instance of Websocketserver.
		/// </summary>
		public Websocketserver() : this(null, null) {
		}

		/// <summary>
		/// Same as the main constructor with no container, so the given rtk is stored and used
		/// straight away.
		/// </summary>
		public Websocketserver(string rtk) : this(null, rtk) {
		}

		/// <summary>
		/// Creates an instance of Websocketserver.
		/// </summary>
		/// <param name="container">An IContainer that represents the container for the component.</param>
		public Websocketserver(IContainer container) : this(container, null) {
		}

		/// <summary>
		/// The runtime key string. It is null until the constructor, the RuntimeLicense setter or
		/// the RuntimeLicense getter's lookup fills it.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Set once sbx200c.a has been called for this instance, or once sbx200r.d() reported true.
		/// Every public method checks it before doing its work.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Name of the Async method whose task has not finished yet. An empty string means none is
		/// running, and all four Async methods share it.
		/// </summary>
		private string asyncMethodName = "";
		/// <summary>
		/// Disposed and reset to null in MyDispose when it is non-null.
		/// </summary>
		private System.ComponentModel.License lob = null;
		/// <summary>
		/// Order matters: the container registration and sbx200f.a() come first, then obj is built
		/// and seeded, and only then is rtk_pass resolved. The Fire methods read obj.ar(), so obj
		/// must exist before any event can be raised.
		/// </summary>
		public Websocketserver(IContainer container, string rtk) {
			if (container != null) {
				container.Add(this as IComponent);
			}
			sbx200f.a();
			try {
				syncObj = new Object();
				// obj receives this component and syncObj; this is the only place obj is assigned.
				obj = new sbx200g6(
					this,
					syncObj
				);
				// The seed values match the DefaultValue attributes below. 20000 goes through the
				// HandshakeTimeout setter's call, 80 through the Port setter's sbx200cc route, 0
				// and 0 through the PortRange setters, 360000 through the SessionTimeout setter,
				// false through the UseTLS setter and "SecureBlackbox" through the WebsiteName
				// setter.
				obj.j(20000);
				obj.l("");
				((sbx200cc)obj).e(80);
				// obj.f and obj.l are overloaded, so the literal's type picks the target. f(0)
				// binds to the int overload that PortRangeFrom uses, while f(false) binds to the
				// bool one that UseTLS uses. In the same way, l("") matches Host and l(int)
				// matches ErrorSeverity, so changing a literal's type silently changes which
				// setting is written.
				obj.f(0);
				obj.g(0);
				obj.i(360000);
				obj.f(false);
				obj.m("SecureBlackbox");
			} catch (sbx200n) {
			}
			// Three outcomes. If sbx200r.d() is true, the flag is set with no call to sbx200c.a.
			// Otherwise a non-null rtk is stored, sbx200c.a is called at once and the key is
			// passed on to sbx200f.a. With neither, rtk_pass stays false and the call waits for
			// the first public method.
			if (sbx200r.d()) {
				rtk_pass = true;
			} else if (rtk != null) {
				this.rtk = rtk;
				sbx200c.a(879, typeof(Websocketserver), rtk);
				rtk_pass = true;
				sbx200f.a(rtk);
			}
		}

		#region IDisposable implementation

		/// <summary>
		/// Disposes lob and clears it, then disposes obj. obj itself keeps its reference, so a
		/// second Dispose reaches obj.Dispose again.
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


		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("WebSocketServer")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// Getter order: a non-empty cached rtk is returned at once. Otherwise it asks
			// sbx200c.a through a ref state variable, ignoring any exception. A non-empty result
			// is forwarded to sbx200f.a and cached in rtk. A null result comes back as "", so
			// callers never see null.
			get {
				if ((rtk != null) && (rtk.Length > 0)) {
					return rtk;
				}

				try {
					int rtk_state = 0;
					rtk = sbx200c.a(879, typeof(Websocketserver), ref rtk_state);
				} catch(Exception) {					
				}

				if (!String.IsNullOrEmpty(rtk)) {
					sbx200f.a(rtk);
				}

				if (rtk != null) {
					return rtk;
				}
				
				return "";
			}

			// The setter treats "-" as a reset: rtk becomes null and "" is forwarded to sbx200f.a.
			// Null or empty values are ignored, so assigning "" keeps the previous key. Any other
			// value replaces rtk and is forwarded.
			set {
				if (value == "-") {
					rtk = null;
					sbx200f.a("");
				}
				else if ((value != null) && (value.Length > 0)) {
					rtk = value;
					sbx200f.a(rtk);
				}
			}
		}

		/// <summary>
		/// Cleanup runs only on the disposing path. The class declares no finalizer, so the false
		/// branch does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				MyDispose();
			}
		}

		/// <summary>
		/// Suppressing finalization after Dispose(true) follows the standard IDisposable pattern.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		#region Events

		/// <summary>
		/// Each event below has its own delegate type and a matching Fire method further down that
		/// builds its args.
		/// </summary>
		public delegate void OnAcceptHandler(object sender, WebsocketserverAcceptEventArgs e);

		/// <summary>
		/// Reports an incoming connection.
		/// </summary>
		[Description("Reports an incoming connection.")]
		public event OnAcceptHandler OnAccept;


		public delegate void OnAuthAttemptHandler(object sender, WebsocketserverAuthAttemptEventArgs e);

		/// <summary>
		/// Fires when a connected client makes an authentication attempt.
		/// </summary>
		[Description("Fires when a connected client makes an authentication attempt.")]
		public event OnAuthAttemptHandler OnAuthAttempt;


		public delegate void OnBinaryDataHandler(object sender, WebsocketserverBinaryDataEventArgs e);

		/// <summary>
		/// Passes a received chunk of binary data to the application.
		/// </summary>
		[Description("Passes a received chunk of binary data to the application.")]
		public event OnBinaryDataHandler OnBinaryData;


		public delegate void OnCertificateValidateHandler(object sender, WebsocketserverCertificateValidateEventArgs e);

		/// <summary>
		/// Fires when a client certificate needs to be validated.
		/// </summary>
		[Description("Fires when a client certificate needs to be validated.")]
		public event OnCertificateValidateHandler OnCertificateValidate;


		public delegate void OnConnectHandler(object sender, WebsocketserverConnectEventArgs e);

		/// <summary>
		/// Reports an accepted connection.
		/// </summary>
		[Description("Reports an accepted connection.")]
		public event OnConnectHandler OnConnect;


		public delegate void OnDataHandler(object sender, WebsocketserverDataEventArgs e);

		/// <summary>
		/// Supplies a data chunk received within a POST or PUT upload.
		/// </summary>
		[Description("Supplies a data chunk received within a POST or PUT upload.")]
		public event OnDataHandler OnData;


		public delegate void OnDisconnectHandler(object sender, WebsocketserverDisconnectEventArgs e);

		/// <summary>
		/// Fires to report a disconnected client.
		/// </summary>
		[Description("Fires to report a disconnected client.")]
		public event OnDisconnectHandler OnDisconnect;


		public delegate void OnErrorHandler(object sender, WebsocketserverErrorEventArgs e);

		/// <summary>
		/// Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;


		public delegate void OnExternalSignHandler(object sender, WebsocketserverExternalSignEventArgs e);

		/// <summary>
		/// Handles remote or external signing initiated by the server protocol.
		/// </summary>
		[Description("Handles remote or external signing initiated by the server protocol.")]
		public event OnExternalSignHandler OnExternalSign;


		public delegate void OnGetRequestHandler(object sender, WebsocketserverGetRequestEventArgs e);

		/// <summary>
		/// Reports a GET request.
		/// </summary>
		[Description("Reports a GET request.")]
		public event OnGetRequestHandler OnGetRequest;


		public delegate void OnKeepAliveResponseHandler(object sender, WebsocketserverKeepAliveResponseEventArgs e);

		/// <summary>
		/// Reports a response to a keep-alive message.
		/// </summary>
		[Description("Reports a response to a keep-alive message.")]
		public event OnKeepAliveResponseHandler OnKeepAliveResponse;


		public delegate void OnNotificationHandler(object sender, WebsocketserverNotificationEventArgs e);

		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;


		public delegate void OnSupercoreInterceptHandler(object sender, WebsocketserverSupercoreInterceptEventArgs e);

		/// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;


		public delegate void OnTextDataHandler(object sender, WebsocketserverTextDataEventArgs e);

		/// <summary>
		/// Passes a received chunk of text data to the application.
		/// </summary>
		[Description("Passes a received chunk of text data to the application.")]
		public event OnTextDataHandler OnTextData;


		public delegate void OnTLSEstablishedHandler(object sender, WebsocketserverTLSEstablishedEventArgs e);

		/// <summary>
		/// Reports the setup of a TLS session.
		/// </summary>
		[Description("Reports the setup of a TLS session.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;


		public delegate void OnTLSPSKHandler(object sender, WebsocketserverTLSPSKEventArgs e);

		/// <summary>
		/// Requests a pre-shared key for TLS-PSK.
		/// </summary>
		[Description("Requests a pre-shared key for TLS-PSK.")]
		public event OnTLSPSKHandler OnTLSPSK;


		public delegate void OnTLSShutdownHandler(object sender, WebsocketserverTLSShutdownEventArgs e);

		/// <summary>
		/// Reports closure of a TLS session.
		/// </summary>
		[Description("Reports closure of a TLS session.")]
		public event OnTLSShutdownHandler OnTLSShutdown;

		/// <summary>
		/// The four Completed events are raised from the task started by the matching Async method,
		/// so handlers run on a thread-pool thread rather than the caller's. The args carry an
		/// error code and description only when the operation threw sbx200n.
		/// </summary>
		public delegate void OnSendDataCompletedHandler(object sender, WebsocketserverAsyncCompletedEventArgs e);
		public event OnSendDataCompletedHandler SendDataCompleted;

		public delegate void OnSendTextCompletedHandler(object sender, WebsocketserverAsyncCompletedEventArgs e);
		public event OnSendTextCompletedHandler SendTextCompleted;

		public delegate void OnStartCompletedHandler(object sender, WebsocketserverAsyncCompletedEventArgs e);
		public event OnStartCompletedHandler StartCompleted;

		public delegate void OnStopCompletedHandler(object sender, WebsocketserverAsyncCompletedEventArgs e);
		public event OnStopCompletedHandler StopCompleted;

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		public Object SyncRoot {
			// Both accessors go through obj: the getter reads ft(), and the setter goes through
			// obj's sbx200t interface.
			get { return obj.ft(); }
			set { ((sbx200t)obj).h(value); }
		}

		/// <summary>
		/// Pattern shared by every Fire method except FireError. Nothing is built when no handler
		/// is attached. A handler exception is wrapped in sbx200n with code -1 and a message naming
		/// the event. It is raised on OnError when that has a handler and then handed to obj
		/// through its sbx200t interface, so the exception never escapes to the caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, Object sbbObj) {
			if (OnSupercoreIntercept != null) {
				WebsocketserverSupercoreInterceptEventArgs e = new WebsocketserverSupercoreInterceptEventArgs();
				// Every args object gets its Charset from obj.ar() before the handler runs.
				e.Charset = obj.ar();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, e);
				} catch (Exception exception) {
					sbx200n sbbException = new sbx200n(exception, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + exception.Message);
					if (OnError != null) {
						WebsocketserverErrorEventArgs errorEvent = new WebsocketserverErrorEventArgs();
						errorEvent._ErrorCode = sbbException.a();
						errorEvent._Description = sbbException.b();
						OnError(this, errorEvent);
					}
					((sbx200t)obj).a(sbbException);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAccept(string remoteAddress, int remotePort, bool[] accept) {
			if (OnAccept != null) {
				WebsocketserverAcceptEventArgs e = new WebsocketserverAcceptEventArgs();
				e.Charset = obj.ar();
				e._RemoteAddress = remoteAddress;
				e._RemotePort = remotePort;
				e._Accept = accept[0];
				try {
					OnAccept(this, e);
				} catch (Exception exception) {
					sbx200n sbbException = new sbx200n(exception, -1, "An unhandled error occurred in the Accept event handler: " + exception.Message);
					if (OnError != null) {
						WebsocketserverErrorEventArgs errorEvent = new WebsocketserverErrorEventArgs();
						errorEvent._ErrorCode = sbbException.a();
						errorEvent._Description = sbbException.b();
						OnError(this, errorEvent);
					}
					((sbx200t)obj).a(sbbException);
				}
				// The write-back runs even after a handler threw. A handler that set Accept to
				// false and then failed still leaves accept[0] false.
				accept[0] = e._Accept;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAuthAttempt(long connectionID, string username, string password, bool[] allow) {
			if (OnAuthAttempt != null) {
				WebsocketserverAuthAttemptEventArgs e = new WebsocketserverAuthAttemptEventArgs();
				e.Charset = obj.ar();
				e._ConnectionID = connectionID;
				e._Username = username;
				e._Password = password;
				e._Allow = allow[0];
				try {
					OnAuthAttempt(this, e);
				} catch (Exception exception) {
					sbx200n sbbException = new sbx200n(exception, -1, "An unhandled error occurred in the AuthAttempt event handler: " + exception.Message);
					if (OnError != null) {
						WebsocketserverErrorEventArgs errorEvent = new WebsocketserverErrorEventArgs();
						errorEvent._ErrorCode = sbbException.a();
						errorEvent._Description = sbbException.b();
						OnError(this, errorEvent);
					}
					((sbx200t)obj).a(sbbException);
				}
				allow[0] = e._Allow;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBinaryData(long connectionID, byte[] buffer, bool last) {
			if (OnBinaryData != null) {
				WebsocketserverBinaryDataEventArgs e = new WebsocketserverBinaryDataEventArgs();
				e.Charset = obj.ar();
				e._ConnectionID = connectionID;
				e._Buffer = buffer;
				e._Last = last;
				try {
					OnBinaryData(this, e);
				} catch (Exception exception) {
					sbx200n sbbException = new sbx200n(exception, -1, "An unhandled error occurred in the BinaryData event handler: " + exception.Message);
					if (OnError != null) {
						WebsocketserverErrorEventArgs errorEvent = new WebsocketserverErrorEventArgs();
						errorEvent._ErrorCode = sbbException.a();
						errorEvent._Description = sbbException.b();
						OnError(this, errorEvent);
					}
					((sbx200t)obj).a(sbbException);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCertificateValidate(long connectionID, bool[] accept) {
			if (OnCertificateValidate != null) {
				WebsocketserverCertificateValidateEventArgs e = new WebsocketserverCertificateValidateEventArgs();
				e.Charset = obj.ar();
				e._ConnectionID = connectionID;
				e._Accept = accept[0];
				try {
					OnCertificateValidate(this, e);
				} catch (Exception exception) {
					sbx200n sbbException = new sbx200n(exception, -1, "An unhandled error occurred in the CertificateValidate event handler: " + exception.Message);
					if (OnError != null) {
						WebsocketserverErrorEventArgs errorEvent = new WebsocketserverErrorEventArgs();
						errorEvent._ErrorCode = sbbException.a();
						errorEvent._Description = sbbException.b();
						OnError(this, errorEvent);
					}
					((sbx200t)obj).a(sbbException);
				}
				accept[0] = e._Accept;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnect(long connectionID, string remoteAddress, int remotePort) {
			if (OnConnect != null) {
				WebsocketserverConnectEventArgs e = new WebsocketserverConnectEventArgs();
				e.Charset = obj.ar();
				e._ConnectionID = connectionID;
				e._RemoteAddress = remoteAddress;
				e._RemotePort = remotePort;
				try {
					OnConnect(this, e);
				} catch (Exception exception) {
					sbx200n sbbException = new sbx200n(exception, -1, "An unhandled error occurred in the Connect event handler: " + exception.Message);
					if (OnError != null) {
						WebsocketserverErrorEventArgs errorEvent = new WebsocketserverErrorEventArgs();
						errorEvent._ErrorCode = sbbException.a();
						errorEvent._Description = sbbException.b();
						OnError(this, errorEvent);
					}
					((sbx200t)obj).a(sbbException);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireData(long connectionID, byte[] buffer) {
			if (OnData != null) {
				WebsocketserverDataEventArgs e = new WebsocketserverDataEventArgs();
				e.Charset = obj.ar();
				e._ConnectionID = connectionID;
				e._Buffer = buffer;
				try {
					OnData(this, e);
				} catch (Exception exception) {
					sbx200n sbbException = new sbx200n(exception, -1, "An unhandled error occurred in the Data event handler: " + exception.Message);
					if (OnError != null) {
						WebsocketserverErrorEventArgs errorEvent = new WebsocketserverErrorEventArgs();
						errorEvent._ErrorCode = sbbException.a();
						errorEvent._Description = sbbException.b();
						OnError(this, errorEvent);
					}
					((sbx200t)obj).a(sbbException);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnect(long connectionID) {
			if (OnDisconnect != null) {
				WebsocketserverDisconnectEventArgs e = new WebsocketserverDisconnectEventArgs();
				e.Charset = obj.ar();
				e._ConnectionID = connectionID;
				try {
					OnDisconnect(this, e);
				} catch (Exception exception) {
					sbx200n sbbException = new sbx200n(exception, -1, "An unhandled error occurred in the Disconnect event handler: " + exception.Message);
					if (OnError != null) {
						WebsocketserverErrorEventArgs errorEvent = new WebsocketserverErrorEventArgs();
						errorEvent._ErrorCode = sbbException.a();
						errorEvent._Description = sbbException.b();
						OnError(this, errorEvent);
					}
					((sbx200t)obj).a(sbbException);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(long connectionID, int errorCode, string description) {
			if (OnError != null) {
				WebsocketserverErrorEventArgs e = new WebsocketserverErrorEventArgs();
				e.Charset = obj.ar();
				e._ConnectionID = connectionID;
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					OnError(this, e);
				} catch (Exception exception) {
					sbx200n sbbException = new sbx200n(exception, -1, "An unhandled error occurred in the Error event handler: " + exception.Message);
					((sbx200t)obj).a(sbbException);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				WebsocketserverExternalSignEventArgs e = new WebsocketserverExternalSignEventArgs();
				e.Charset = obj.ar();
				e._ConnectionID = connectionID;
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];
				try {
					OnExternalSign(this, e);
				} catch (Exception exception) {
					sbx200n sbbException = new sbx200n(exception, -1, "An unhandled error occurred in the ExternalSign event handler: " + exception.Message);
					if (OnError != null) {
						WebsocketserverErrorEventArgs errorEvent = new WebsocketserverErrorEventArgs();
						errorEvent._ErrorCode = sbbException.a();
						errorEvent._Description = sbbException.b();
						OnError(this, errorEvent);
					}
					((sbx200t)obj).a(sbbException);
				}
				signedData[0] = e._SignedData;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireGetRequest(long connectionID, string URI, bool[] handled) {
			if (OnGetRequest != null) {
				WebsocketserverGetRequestEventArgs e = new WebsocketserverGetRequestEventArgs();
				e.Charset = obj.ar();
				e._ConnectionID = connectionID;
				e._URI = URI;
				e._Handled = handled[0];
				try {
					OnGetRequest(this, e);
				} catch (Exception exception) {
					sbx200n sbbException = new sbx200n(exception, -1, "An unhandled error occurred in the GetRequest event handler: " + exception.Message);
					if (OnError != null) {
						WebsocketserverErrorEventArgs errorEvent = new WebsocketserverErrorEventArgs();
						errorEvent._ErrorCode = sbbException.a();
						errorEvent._Description = sbbException.b();
						OnError(this, errorEvent);
					}
					((sbx200t)obj).a(sbbException);
				}
				handled[0] = e._Handled;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireKeepAliveResponse(long connectionID) {
			if (OnKeepAliveResponse != null) {
				WebsocketserverKeepAliveResponseEventArgs e = new WebsocketserverKeepAliveResponseEventArgs();
				e.Charset = obj.ar();
				e._ConnectionID = connectionID;
				try {
					OnKeepAliveResponse(this, e);
				} catch (Exception exception) {
					sbx200n sbbException = new sbx200n(exception, -1, "An unhandled error occurred in the KeepAliveResponse event handler: " + exception.Message);
					if (OnError != null) {
						WebsocketserverErrorEventArgs errorEvent = new WebsocketserverErrorEventArgs();
						errorEvent._ErrorCode = sbbException.a();
						errorEvent._Description = sbbException.b();
						OnError(this, errorEvent);
					}
					((sbx200t)obj).a(sbbException);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				WebsocketserverNotificationEventArgs e = new WebsocketserverNotificationEventArgs();
				e.Charset = obj.ar();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					OnNotification(this, e);
				} catch (Exception exception) {
					sbx200n sbbException = new sbx200n(exception, -1, "An unhandled error occurred in the Notification event handler: " + exception.Message);
					if (OnError != null) {
						WebsocketserverErrorEventArgs errorEvent = new WebsocketserverErrorEventArgs();
						errorEvent._ErrorCode = sbbException.a();
						errorEvent._Description = sbbException.b();
						OnError(this, errorEvent);
					}
					((sbx200t)obj).a(sbbException);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTextData(long connectionID, string text, bool last) {
			if (OnTextData != null) {
				WebsocketserverTextDataEventArgs e = new WebsocketserverTextDataEventArgs();
				e.Charset = obj.ar();
				e._ConnectionID = connectionID;
				e._Text = text;
				e._Last = last;
				try {
					OnTextData(this, e);
				} catch (Exception exception) {
					sbx200n sbbException = new sbx200n(exception, -1, "An unhandled error occurred in the TextData event handler: " + exception.Message);
					if (OnError != null) {
						WebsocketserverErrorEventArgs errorEvent = new WebsocketserverErrorEventArgs();
						errorEvent._ErrorCode = sbbException.a();
						errorEvent._Description = sbbException.b();
						OnError(this, errorEvent);
					}
					((sbx200t)obj).a(sbbException);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(long connectionID) {
			if (OnTLSEstablished != null) {
				WebsocketserverTLSEstablishedEventArgs e = new WebsocketserverTLSEstablishedEventArgs();
				e.Charset = obj.ar();
				e._ConnectionID = connectionID;
				try {
					OnTLSEstablished(this, e);
				} catch (Exception exception) {
					sbx200n sbbException = new sbx200n(exception, -1, "An unhandled error occurred in the TLSEstablished event handler: " + exception.Message);
					if (OnError != null) {
						WebsocketserverErrorEventArgs errorEvent = new WebsocketserverErrorEventArgs();
						errorEvent._ErrorCode = sbbException.a();
						errorEvent._Description = sbbException.b();
						OnError(this, errorEvent);
					}
					((sbx200t)obj).a(sbbException);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite) {
			if (OnTLSPSK != null) {
				WebsocketserverTLSPSKEventArgs e = new WebsocketserverTLSPSKEventArgs();
				e.Charset = obj.ar();
				e._ConnectionID = connectionID;
				e._Identity = identity;
				e._PSK = PSK[0];
				e._Ciphersuite = ciphersuite[0];
				try {
					OnTLSPSK(this, e);
				} catch (Exception exception) {
					sbx200n sbbException = new sbx200n(exception, -1, "An unhandled error occurred in the TLSPSK event handler: " + exception.Message);
					if (OnError != null) {
						WebsocketserverErrorEventArgs errorEvent = new WebsocketserverErrorEventArgs();
						errorEvent._ErrorCode = sbbException.a();
						errorEvent._Description = sbbException.b();
						OnError(this, errorEvent);
					}
					((sbx200t)obj).a(sbbException);
				}
				PSK[0] = e._PSK;
				ciphersuite[0] = e._Ciphersuite;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(long connectionID) {
			if (OnTLSShutdown != null) {
				WebsocketserverTLSShutdownEventArgs e = new WebsocketserverTLSShutdownEventArgs();
				e.Charset = obj.ar();
				e._ConnectionID = connectionID;
				try {
					OnTLSShutdown(this, e);
				} catch (Exception exception) {
					sbx200n sbbException = new sbx200n(exception, -1, "An unhandled error occurred in the TLSShutdown event handler: " + exception.Message);
					if (OnError != null) {
						WebsocketserverErrorEventArgs errorEvent = new WebsocketserverErrorEventArgs();
						errorEvent._ErrorCode = sbbException.a();
						errorEvent._Description = sbbException.b();
						OnError(this, errorEvent);
					}
					((sbx200t)obj).a(sbbException);
				}
			}
		}

		#endregion
	
		#region Properties

		/// <summary>
		/// Provides access to external signing and DC parameters.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)][Category("WebSocketServer")]
		[Description("Provides access to external signing and DC parameters.")]
		[Browsable(true)]
		public ExternalCrypto ExternalCrypto {
			// Builds a new ExternalCrypto wrapper around obj.bc() on every read, so two reads give
			// two wrapper objects. A null result maps to null.
			get {
				try {
					sbx200ab p = obj.bc();
					return (p == null) ? null : new ExternalCrypto(p);
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}
		}
		/// <summary>
		/// ShouldSerialize plus the property name is the designer convention. Returning false keeps
		/// the designer from writing this property despite Content visibility; the same holds for
		/// the other ShouldSerialize methods below.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}


		/// <summary>
		/// Populates the pinned client details.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[ReadOnly(true)][Category("WebSocketServer")]
		[Description("Populates the pinned client details.")]
		public TLSClientEntry PinnedClient {
			// A fresh TLSClientEntry wraps obj.a9() on each read, and null stays null.
			get {
				try {
					sbx200bn p = obj.a9();
					return (p == null) ? null : new TLSClientEntry(p);
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePinnedClient() {
			return false;
		}


		/// <summary>
		/// Contains the certificate chain of the pinned client.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("WebSocketServer")]
		[Description("Contains the certificate chain of the pinned client.")]
		public CertificateList PinnedClientChain {
			// Wraps obj.bb() with true as the second constructor argument, while
			// ServerCertificates passes false. Failures here surface as SecureBlackboxException
			// rather than the Websocketserver-specific type.
			get {
				try {
					sbx200u p = obj.bb();
					return (p == null) ? null : new CertificateList(p, true, 0);
				} catch (sbx200n e) {
					throw new SecureBlackboxException((sbx200n)e);
				}
			}
		}


		/// <summary>
		/// The server's TLS certificates.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("WebSocketServer")]
		[Description("The server's TLS certificates.")]
		public CertificateList ServerCertificates {
			// Each read wraps obj.aw() in a new CertificateList.
			get {
				try {
					sbx200u p = obj.aw();
					return (p == null) ? null : new CertificateList(p, false, 0);
				} catch (sbx200n e) {
					throw new SecureBlackboxException((sbx200n)e);
				}
			}

			// The list's underlying sbx200u object is passed to obj.c rather than the wrapper; a
			// null value passes null through.
			set {
				try {
					obj.c((value == null) ? null : (sbx200u)value.GetUnderlyingObject());
				} catch (sbx200n e) {
					throw new SecureBlackboxException((sbx200n)e);
				}
			}
		}
	
	
		/// <summary>
		/// Manages network connection settings.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)][Category("WebSocketServer")]
		[Description("Manages network connection settings.")]
		[Browsable(true)]
		public SocketSettings SocketSettings {
			get {
				try {
					// A new SocketSettings wrapper around obj.a3() on each read.
					sbx200af p = obj.a3();
					return (p == null) ? null : new SocketSettings(p);
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}


		/// <summary>
		/// Manages TLS layer settings.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)][Category("WebSocketServer")]
		[Description("Manages TLS layer settings.")]
		[Browsable(true)]
		public TLSSettings TLSSettings {
			get {
				try {
					// A new TLSSettings wrapper around obj.a2() on each read.
					sbx200ag p = obj.a2();
					return (p == null) ? null : new TLSSettings(p);
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
			return false;
		}


		/// <summary>
		/// Provides a list of registered users.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("WebSocketServer")]
		[Description("Provides a list of registered users.")]
		public UserAccountList Users {
			get {
				try {
					// Each read wraps obj.y() in a new UserAccountList.
					sbx200ap p = obj.y();
					return (p == null) ? null : new UserAccountList(p, false, 0);
				} catch (sbx200n e) {
					throw new SecureBlackboxException((sbx200n)e);
				}
			}

			set {
				try {
					// Hands obj the list's underlying sbx200ap object, or null when value is null.
					obj.a((value == null) ? null : (sbx200ap)value.GetUnderlyingObject());
				} catch (sbx200n e) {
					throw new SecureBlackboxException((sbx200n)e);
				}
			}
		}
	
		/// <summary>
		/// Indicates whether the server is active and is listening to new connections.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("WebSocketServer")]
		[ReadOnly(true)]
		[Description("Indicates whether the server is active and is listening to new connections.")]
		[DefaultValue(false)]
		public bool Active {
			get {
				try {
					// Read-only: it mirrors obj.am() and has no setter.
					return obj.am();
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}
		}
	
		/// <summary>
		/// Indicates the bound listening port.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("WebSocketServer")]
		[ReadOnly(true)]
		[Description("Indicates the bound listening port.")]
		[DefaultValue(0)]
		public int BoundPort {
			get {
				try {
					// Read-only value from obj.au().
					return obj.au();
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}
		}
	
		/// <summary>
		/// Indicates the endpoint where the error originates from.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("WebSocketServer")]
		[Description("Indicates the endpoint where the error originates from.")]
		[DefaultValue(WebsocketserverErrorOrigins.eoLocal)]
		public WebsocketserverErrorOrigins ErrorOrigin {
			get {
				try {
					// The int from obj.a6() is cast straight to the enum. C# does not check enum
					// casts, so an unlisted number comes back as an unnamed enum value.
					return (WebsocketserverErrorOrigins)obj.a6();
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}

			set {
				try {
					// Writes the enum's integer value through obj.k.
					obj.k((int)value);
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}
		}
	
		/// <summary>
		/// The severity of the error that happened.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("WebSocketServer")]
		[Description("The severity of the error that happened.")]
		[DefaultValue(WebsocketserverErrorSeverities.esWarning)]
		public WebsocketserverErrorSeverities ErrorSeverity {
			get {
				try {
					// Same unchecked int-to-enum cast as ErrorOrigin, here from obj.a7().
					return (WebsocketserverErrorSeverities)obj.a7();
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}

			set {
				try {
					// obj.l(int) is a different overload from the obj.l(string) that Host writes
					// through.
					obj.l((int)value);
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}
		}
	
		/// <summary>
		/// Specifies the handshake timeout in milliseconds.
		/// </summary>
		[Browsable(true)]
		[Category("WebSocketServer")]
		[Description("Specifies the handshake timeout in milliseconds.")]
		[DefaultValue(20000)]
		public int HandshakeTimeout {
			get {
				try {
					// Reads through obj.a1(). The setter writes through obj.j, the same call the
					// constructor uses to seed 20000.
					return obj.a1();
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}

			set {
				try {
					obj.j(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}
		}
	
		/// <summary>
		/// The host to bind the listening port to.
		/// </summary>
		[Browsable(true)]
		[Category("WebSocketServer")]
		[Description("The host to bind the listening port to.")]
		[DefaultValue("")]
		public string Host {
			get {
				try {
					// Read through obj.ao() and written through obj.l(string).
					return obj.ao();
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}

			set {
				try {
					obj.l(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}
		}
	
		/// <summary>
		/// Specifies the port number to listen for connections on.
		/// </summary>
		[Browsable(true)]
		[Category("WebSocketServer")]
		[Description("Specifies the port number to listen for connections on.")]
		[DefaultValue(80)]
		public int Port {
			get {
				try {
					// Read through obj.at(). The setter goes through obj's sbx200cc view, the same
					// route the constructor takes to seed 80.
					return obj.at();
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}

			set {
				try {
					((sbx200cc)obj).e(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}
		}
	
		/// <summary>
		/// Specifies the lower limit of the listening port range for incoming connections.
		/// </summary>
		[Browsable(true)]
		[Category("WebSocketServer")]
		[Description("Specifies the lower limit of the listening port range for incoming connections.")]
		[DefaultValue(0)]
		public int PortRangeFrom {
			get {
				try {
					// Written through obj.f(int), the overload that the constructor's f(0) also
					// reaches.
					return obj.ay();
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}

			set {
				try {
					obj.f(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}
		}
	
		/// <summary>
		/// Specifies the upper limit of the listening port range for incoming connections.
		/// </summary>
		[Browsable(true)]
		[Category("WebSocketServer")]
		[Description("Specifies the upper limit of the listening port range for incoming connections.")]
		[DefaultValue(0)]
		public int PortRangeTo {
			get {
				try {
					// Written through obj.g, which the constructor also seeds with 0.
					return obj.az();
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}

			set {
				try {
					obj.g(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}
		}
	
		/// <summary>
		/// Specifies the default session timeout value in milliseconds.
		/// </summary>
		[Browsable(true)]
		[Category("WebSocketServer")]
		[Description("Specifies the default session timeout value in milliseconds.")]
		[DefaultValue(360000)]
		public int SessionTimeout {
			get {
				try {
					// Read through obj.a0() and written through obj.i, seeded with 360000 by the
					// constructor.
					return obj.a0();
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}

			set {
				try {
					obj.i(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}
		}
	
		/// <summary>
		/// Enables or disables the TLS requirement.
		/// </summary>
		[Browsable(true)]
		[Category("WebSocketServer")]
		[Description("Enables or disables the TLS requirement.")]
		[DefaultValue(false)]
		public bool UseTLS {
			get {
				try {
					// Written through obj.f(bool); only the bool argument type separates it from
					// the PortRangeFrom overload.
					return obj.ax();
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}

			set {
				try {
					obj.f(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}
		}
	
		/// <summary>
		/// Specifies the web site name to use in the certificate.
		/// </summary>
		[Browsable(true)]
		[Category("WebSocketServer")]
		[Description("Specifies the web site name to use in the certificate.")]
		[DefaultValue("SecureBlackbox")]
		public string WebsiteName {
			get {
				try {
					// @as is needed because as is a C# keyword.
					return obj.@as();
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}

			set {
				try {
					obj.m(value);
				} catch (sbx200n e) {
					throw new SecureBlackboxWebsocketserverException((sbx200n)e);
				}
			}
		}
	
		#endregion

		#region Methods

		public string Config(string configurationString) {
			// Shared gate at the start of every public method. On the first call while rtk_pass is
			// false, it calls sbx200c.a with this type and the stored rtk, which may be null, then
			// sets the flag so later calls skip it.
			if (!rtk_pass) {
				sbx200c.a(879, typeof(Websocketserver), rtk);
				rtk_pass = true;
			}

			// An exact, case-sensitive match: only "NodeID" returns sbx200d.a() without touching
			// obj. A string such as "nodeid" goes on to obj.ce like any other setting.
			if (configurationString == "NodeID") {
				return sbx200d.a();
			}

			try {
				return obj.ce(configurationString);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebsocketserverException((sbx200n)e);
			}
			
		}


		/// <summary>
		/// Disconnects a client and (optionally) terminates the underlying TCP session.
		/// </summary>
		public void DropClient(long connectionId, bool forced) {
			// connectionId and forced are passed through obj's sbx200cc view.
			if (!rtk_pass) {
				sbx200c.a(879, typeof(Websocketserver), rtk);
				rtk_pass = true;
			}
			try {
				((sbx200cc)obj).a(connectionId, forced);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebsocketserverException((sbx200n)e);
			}
		}


		/// <summary>
		/// Obtains the list of clients currently connected to the server.
		/// </summary>
		public string ListClients() {
			if (!rtk_pass) {
				sbx200c.a(879, typeof(Websocketserver), rtk);
				rtk_pass = true;
			}
			try {
				// Uses the parameterless br overload, which is separate from the br(long, byte[])
				// used by SendData.
				return obj.br();
			} catch (sbx200n e) {
				throw new SecureBlackboxWebsocketserverException((sbx200n)e);
			}
		}


		/// <summary>
		/// Pins a client.
		/// </summary>
		public void PinClient(long connectionId) {
			if (!rtk_pass) {
				sbx200c.a(879, typeof(Websocketserver), rtk);
				rtk_pass = true;
			}
			try {
				// connectionId is a long, so this binds to the long overload of obj.f, not to the
				// int or bool ones used by PortRangeFrom and UseTLS.
				obj.f(connectionId);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebsocketserverException((sbx200n)e);
			}
		}


		/// <summary>
		/// Sends raw buffers of binary data to the specific client.
		/// </summary>
		public void SendData(long connectionID, byte[] buffer) {
			if (!rtk_pass) {
				sbx200c.a(879, typeof(Websocketserver), rtk);
				rtk_pass = true;
			}
			try {
				// Sends synchronously on the calling thread. It does not check asyncMethodName, so
				// it can run while an Async call is pending.
				obj.br(connectionID, buffer);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebsocketserverException((sbx200n)e);
			}
		}

		/// <summary>
		/// The check and the assignment happen on the caller's thread before the task starts.
		/// Because the marker is shared, calling StartAsync while SendDataAsync is still running
		/// throws InvalidOperationException naming "SendDataAsync".
		/// </summary>
		public Task SendDataAsync(long connectionID, byte[] buffer) {
			if (!rtk_pass) {
				sbx200c.a(879, typeof(Websocketserver), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName))
			{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "SendDataAsync";
			// The work runs on a Task.Factory.StartNew task. Only sbx200n is caught and turned
			// into event data; any other exception faults the returned Task.
			return Task.Factory.StartNew(() => {
				sbx200n asyncException = null;
				try {
					obj.br(connectionID, buffer);
				} catch (sbx200n e) {
					asyncException = e;
				} finally {
					// The marker is cleared before SendDataCompleted fires, so a handler can start
					// another Async call. The finally also raises the event with no error data
					// when a non-sbx200n exception faulted the task.
					asyncMethodName = "";
					if (SendDataCompleted != null) {
						WebsocketserverAsyncCompletedEventArgs asyncEvent = new WebsocketserverAsyncCompletedEventArgs();
						if (asyncException != null)
						{
							asyncEvent._ErrorCode = asyncException.a();
							asyncEvent._Description = asyncException.b();
						}
						SendDataCompleted(this, asyncEvent);
					}
				}
			});
		}


		/// <summary>
		/// Sends a keep-alive message to the specified client.
		/// </summary>
		public bool SendKeepAlive(long connectionID) {
			if (!rtk_pass) {
				sbx200c.a(879, typeof(Websocketserver), rtk);
				rtk_pass = true;
			}
			try {
				// Returns obj.bs's boolean result for the given connection unchanged.
				return obj.bs(connectionID);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebsocketserverException((sbx200n)e);
			}
		}


		/// <summary>
		/// Transmits textual data to the specific client.
		/// </summary>
		public void SendText(long connectionID, string text) {
			if (!rtk_pass) {
				sbx200c.a(879, typeof(Websocketserver), rtk);
				rtk_pass = true;
			}
			try {
				// Sends text synchronously through obj.bq; it shares the gate but not the async
				// marker.
				obj.bq(connectionID, text);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebsocketserverException((sbx200n)e);
			}
		}

		/// <summary>
		/// Follows the same pattern as SendDataAsync, using the marker name "SendTextAsync" and
		/// raising SendTextCompleted.
		/// </summary>
		public Task SendTextAsync(long connectionID, string text) {
			if (!rtk_pass) {
				sbx200c.a(879, typeof(Websocketserver), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName))
			{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "SendTextAsync";
			return Task.Factory.StartNew(() => {
				sbx200n asyncException = null;
				try {
					obj.bq(connectionID, text);
				} catch (sbx200n e) {
					asyncException = e;
				} finally {
					// Cleared before SendTextCompleted fires, so a handler can queue the next
					// Async call.
					asyncMethodName = "";
					if (SendTextCompleted != null) {
						WebsocketserverAsyncCompletedEventArgs asyncEvent = new WebsocketserverAsyncCompletedEventArgs();
						if (asyncException != null)
						{
							asyncEvent._ErrorCode = asyncException.a();
							asyncEvent._Description = asyncException.b();
						}
						SendTextCompleted(this, asyncEvent);
					}
				}
			});
		}


		/// <summary>
		/// Sets the specified buffer as the response data.
		/// </summary>
		public void SetResponseBytes(long connectionId, byte[] bytes, string contentType) {
			if (!rtk_pass) {
				sbx200c.a(879, typeof(Websocketserver), rtk);
				rtk_pass = true;
			}
			try {
				// The three-argument obj.a overload, which takes the byte buffer and content type.
				obj.a(connectionId, bytes, contentType);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebsocketserverException((sbx200n)e);
			}
		}


		/// <summary>
		/// Sends an empty status response (no data).
		/// </summary>
		public void SetResponseStatus(long connectionId, int statusCode) {
			if (!rtk_pass) {
				sbx200c.a(879, typeof(Websocketserver), rtk);
				rtk_pass = true;
			}
			try {
				((sbx200cb)obj).a(connectionId, statusCode);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebsocketserverException((sbx200n)e);
			}
		}


		/// <summary>
		/// Sets the specified stream as the response data.
		/// </summary>
		public void SetResponseStream(long connectionId, Stream dataStream, bool closeStream, string contentType) {
			if (!rtk_pass) {
				sbx200c.a(879, typeof(Websocketserver), rtk);
				rtk_pass = true;
			}
			try {
				// The four-argument obj.a overload; closeStream is passed on unchanged with the
				// stream.
				obj.a(connectionId, dataStream, closeStream, contentType);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebsocketserverException((sbx200n)e);
			}
		}


		/// <summary>
		/// Sets the specified string as the response data.
		/// </summary>
		public void SetResponseString(long connectionId, string dataStr, string contentType) {
			if (!rtk_pass) {
				sbx200c.a(879, typeof(Websocketserver), rtk);
				rtk_pass = true;
			}
			try {
				// Passes the string and content type to obj.b.
				obj.b(connectionId, dataStr, contentType);
			} catch (sbx200n e) {
				throw new SecureBlackboxWebsocketserverException((sbx200n)e);
			}
		}


		/// <summary>
		/// Starts listening for incoming connections.
		/// </summary>
		public void Start() {
			if (!rtk_pass) {
				sbx200c.a(879, typeof(Websocketserver), rtk);
				rtk_pass = true;
			}
			try {
				// Runs obj.ap() synchronously on the caller's thread.
				obj.ap();
			} catch (sbx200n e) {
				throw new SecureBlackboxWebsocketserverException((sbx200n)e);
			}
		}

		/// <summary>
		/// Same single-flight rule as the other Async methods. Its marker is "StartAsync", and it
		/// raises StartCompleted.
		/// </summary>
		public Task StartAsync() {
			if (!rtk_pass) {
				sbx200c.a(879, typeof(Websocketserver), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName))
			{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "StartAsync";
			return Task.Factory.StartNew(() => {
				sbx200n asyncException = null;
				try {
					obj.ap();
				} catch (sbx200n e) {
					asyncException = e;
				} finally {
					// Clearing the marker here, before StartCompleted fires, lets a handler call
					// StopAsync or a send method at once.
					asyncMethodName = "";
					if (StartCompleted != null) {
						WebsocketserverAsyncCompletedEventArgs asyncEvent = new WebsocketserverAsyncCompletedEventArgs();
						if (asyncException != null)
						{
							asyncEvent._ErrorCode = asyncException.a();
							asyncEvent._Description = asyncException.b();
						}
						StartCompleted(this, asyncEvent);
					}
				}
			});
		}


		/// <summary>
		/// Stops the server.
		/// </summary>
		public void Stop() {
			if (!rtk_pass) {
				sbx200c.a(879, typeof(Websocketserver), rtk);
				rtk_pass = true;
			}
			try {
				// Runs obj.aq() synchronously, without checking whether an Async call is pending.
				obj.aq();
			} catch (sbx200n e) {
				throw new SecureBlackboxWebsocketserverException((sbx200n)e);
			}
		}

		/// <summary>
		/// Shares the single marker, so StopAsync throws InvalidOperationException while
		/// StartAsync's task is still running.
		/// </summary>
		public Task StopAsync() {
			if (!rtk_pass) {
				sbx200c.a(879, typeof(Websocketserver), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName))
			{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "StopAsync";
			return Task.Factory.StartNew(() => {
				sbx200n asyncException = null;
				try {
					obj.aq();
				} catch (sbx200n e) {
					asyncException = e;
				} finally {
					// Cleared before StopCompleted fires, so a handler may start the server again
					// asynchronously.
					asyncMethodName = "";
					if (StopCompleted != null) {
						WebsocketserverAsyncCompletedEventArgs asyncEvent = new WebsocketserverAsyncCompletedEventArgs();
						if (asyncException != null)
						{
							asyncEvent._ErrorCode = asyncException.a();
							asyncEvent._Description = asyncException.b();
						}
						StopCompleted(this, asyncEvent);
					}
				}
			});
		}
		#endregion

	

	}

}
