using System;
namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// ComVisible(false) keeps this type out of COM type libraries even if the assembly as a whole
	/// is exposed to COM. The class adds no members, so everything it does comes from
	/// AboutTypeEditorBase.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutRestclientTypeEditor : AboutTypeEditorBase {}
}
namespace nsoftware.SecureBlackbox {

	/// <summary>
	/// Marked Serializable so the exception can be carried with formatters that require the
	/// attribute. Each constructor forwards straight to the matching SecureBlackboxException
	/// constructor and adds nothing of its own.
	/// </summary>
	[System.Serializable]
	public class SecureBlackboxRestserverException : SecureBlackboxException {
		public SecureBlackboxRestserverException() : base() { }
		public SecureBlackboxRestserverException(String msg) : base(msg) { }
		public SecureBlackboxRestserverException(String msg, System.Exception e) : base(msg, e) { }
		/// <summary>
		/// This constructor is internal, so only this assembly can wrap an EngineException.
		/// Application code can only use the message-based constructors.
		/// </summary>
		internal SecureBlackboxRestserverException(EngineException e) : base(e) { }
	}}
namespace nsoftware.SecureBlackbox {

	/// <summary>
	/// Unlike the other event argument classes, this one exposes Charset as a public read-write
	/// property, so a handler may change it while the event is running. OpId, Id and Obj are
	/// read-only to handlers and are filled in only by code inside this assembly.
	/// </summary>
	public class RestserverSupercoreInterceptEventArgs : System.EventArgs {
		internal String _charset;
		internal int _opId;
		internal String _id;
		internal Object _obj;

		public int OpId { get {
			return _opId;
		} }
		public String Id { get {
			return _id;
		} }
		/// <summary>
		/// Obj is typed as Object, so the handler must cast it to the type it expects; an invalid
		/// cast throws InvalidCastException.
		/// </summary>
		public Object Obj { get {
			return _obj;
		} }
		public String Charset {
			get {
				return _charset;
			}
			set {
				_charset = value;
			}
		}

	} // class RestserverSupercoreInterceptEventArgs
	/// <summary>
	/// Every field here is internal, so only code in this assembly fills it in before the event is
	/// raised. A handler can only read RemoteAddress and RemotePort and write Accept.
	/// </summary>
	public class RestserverAcceptEventArgs : System.EventArgs {
		internal String Charset;
		internal String _RemoteAddress;
		internal int _RemotePort;
		internal bool _Accept;

		/// <summary>The IP address of the client, as seen by the server.</summary>
		/// <remarks><para>This can be used to inform the Accept handler and allow a connection based on the IP address of the remote end of the connection. If the connection appears to be proxied, this property will show the IP address of the proxy.</para></remarks>
		public string RemoteAddress {
			get {
				return _RemoteAddress;
			}
		}
		/// <summary>The port used by the client's end of the connection.</summary>
		/// <remarks><para>If the connection appears to be proxied, this property will show the port provided by the proxy.</para></remarks>
		public int RemotePort {
			get {
				return _RemotePort;
			}
		}
		/// <summary>Indicates whether the connection should be accepted.</summary>
		/// <remarks><para>In the event handler, set the Accept parameter to true if the connection should be accepted, or false if it should be rejected.</para></remarks>
		public bool Accept {
			get {
				return _Accept;
			}
			set {
				_Accept = value;
			}
		}
	} // class RestserverAcceptEventArgs
	/// <summary>
	/// Username and Password are read-only here. A handler reports its decision only through Allow,
	/// which is the one value it can change.
	/// </summary>
	public class RestserverAuthAttemptEventArgs : System.EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _Username;
		internal String _Password;
		internal bool _Allow;

		/// <summary>Identifies the connection the authentication attempt belongs to.</summary>
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}
		/// <summary>User name for HTTP authentication.</summary>
		public string Username {
			get {
				return _Username;
			}
		}
		/// <summary>Password for HTTP authentication.</summary>
		public string Password {
			get {
				return _Password;
			}
		}
		/// <summary>Indicates whether the authentication attempt is allowed.</summary>
		/// <remarks><para>In the event handler, set the Allow parameter to True if the attempt should be allowed, or False if it should be rejected.</para></remarks>
		public bool Allow {
			get {
				return _Allow;
			}
			set {
				_Allow = value;
			}
		}
	} // class RestserverAuthAttemptEventArgs
	public class RestserverCertificateValidateEventArgs : System.EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal bool _Accept;

		/// <summary>Identifies the client.</summary>
		/// <remarks><para>The ConnectionID parameter identifies the connection to the client.</para></remarks>
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}
		/// <summary>Indicates whether the certificate used by the client is considered valid by the server.</summary>
		public bool Accept {
			get {
				return _Accept;
			}
			set {
				_Accept = value;
			}
		}
	} // class RestserverCertificateValidateEventArgs
	public class RestserverConnectEventArgs : System.EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _RemoteAddress;
		internal int _RemotePort;

		/// <summary>The id of the new connection.</summary>
		/// <remarks><para>This has an ID that can be used to reference the connection in events fired anywhere in the component.</para></remarks>
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}
		/// <summary>The IP address of the client, as seen by the server.</summary>
		/// <remarks><para>This can be used to accept or reject a connection based on the IP address of the remote end of the connection. Note that if connection appears to be proxied, RemoteAddress will return the address of the proxy.</para></remarks>
		public string RemoteAddress {
			get {
				return _RemoteAddress;
			}
		}
		/// <summary>The port of the new connection.</summary>
		/// <remarks><para>If connection appears to be proxied, RemotePort will return the port given by the proxy.</para></remarks>
		public int RemotePort {
			get {
				return _RemotePort;
			}
		}
	} // class RestserverConnectEventArgs
	/// <summary>
	/// This class is shared by request kinds that have no dedicated event. HTTPMethod carries the
	/// method name as a string, so comparisons against it depend on the case the client sent unless
	/// the handler normalises it.
	/// </summary>
	public class RestserverCustomRequestEventArgs : System.EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _URI;
		internal String _HTTPMethod;
		internal bool _Handled;

		/// <summary>The ConnectionID of the connection receiving the request.</summary>
		/// <remarks><para>This parameter uniquely identifies the connection that received this request.</para></remarks>
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}
		/// <summary>The requested URI.</summary>
		public string URI {
			get {
				return _URI;
			}
		}
		/// <summary>HTTP method name.</summary>
		/// <remarks><para>This parameter indicates HTTP method name, such as GET, POST, PATCH, PUT, etc.</para></remarks>
		public string HTTPMethod {
			get {
				return _HTTPMethod;
			}
		}
		/// <summary>Indicates whether the request was handled or not.</summary>
		/// <remarks><para>This parameter is expected to be set to true by the event handler if default restserver behaviors for handling HTTP methods (such as streaming back a local file for static HTTP GET requests) are undesirable, or if the server application wants to take care of the request on its own.</para></remarks>
		public bool Handled {
			get {
				return _Handled;
			}
			set {
				_Handled = value;
			}
		}
	} // class RestserverCustomRequestEventArgs
	/// <summary>
	/// The Buffer array is handed out as the same reference the event holds, not a copy. A handler
	/// that writes into it changes the bytes every other holder of that reference sees, so copy it
	/// before keeping or changing it.
	/// </summary>
	public class RestserverDataEventArgs : System.EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal byte[] _Buffer;

		///<summary>The id of the connection the data was received on.</summary>
		/// <remarks><para>This identifies the client the data was sent by. To respond to this data the Send method can be called, using this ID.</para></remarks>
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}
		///<summary>The data received from the client.</summary>
		/// <remarks><para>This parameter contains the traffic sent by the client.</para></remarks>
		public byte[] Buffer {
			get {
				return _Buffer;
			}
		}
	} // class RestserverDataEventArgs
	public class RestserverDeleteRequestEventArgs : System.EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _URI;
		internal bool _Handled;

		/// <summary>The ConnectionID of the connection with the event pending.</summary>
		/// <remarks><para>This parameter uniquely identifies the connection that received this request.</para></remarks>
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}
		/// <summary>The URI requested by the client.</summary>
		/// <remarks><para>This parameter indicates the full URI requested by the client, including query string.</para></remarks>
		public string URI {
			get {
				return _URI;
			}
		}
		/// <summary>Indicates whether the request was handled or not.</summary>
		/// <remarks><para>This parameter is expected to be set to true by the event handler if default restserver behaviors for handling HTTP DELETE method (deletion of a local file) is undesirable, or if the server application wants to take care of the request on its own.</para></remarks>
		public bool Handled {
			get {
				return _Handled;
			}
			set {
				_Handled = value;
			}
		}
	} // class RestserverDeleteRequestEventArgs
	/// <summary>
	/// The ConnectionID carried here matches the one given in RestserverConnectEventArgs. Once this
	/// event has been raised, the identifier should not be used for further sends.
	/// </summary>
	public class RestserverDisconnectEventArgs : System.EventArgs {
		internal String Charset;
		internal long _ConnectionID;

		/// <summary>The id of the connection that was disconnected.</summary>
		/// <remarks><para>This identifies the client that was disconnected. The id corresponds to the one given by the TRestserver::Connect event.</para></remarks>
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}
	} // class RestserverDisconnectEventArgs
	/// <summary>
	/// This class names its identifier ConnectionId, while the other event arguments use
	/// ConnectionID. Code that reaches these properties by name, such as reflection or data
	/// binding, must use this exact casing.
	/// </summary>
	public class RestserverErrorEventArgs : System.EventArgs {
		internal String Charset;
		internal long _ConnectionId;
		internal int _ErrorCode;
		internal String _Description;

		/// <summary>The ConnectionID of the Restserver session the error occured on.</summary>
		public long ConnectionId {
			get {
				return _ConnectionId;
			}
		}
		/// <summary>The code associated with this error.</summary>
		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}
		/// <summary>A description of the error.</summary>
		public string Description {
			get {
				return _Description;
			}
		}
	} // class RestserverErrorEventArgs
	/// <summary>
	/// Only SignedData can be written. ConnectionID, OperationId, HashAlgorithm, Pars and Data are
	/// set inside this assembly, and the handler answers by assigning SignedData.
	/// </summary>
	public class RestserverExternalSignEventArgs : System.EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _OperationId;
		internal String _HashAlgorithm;
		internal String _Pars;
		internal String _Data;
		internal String _SignedData;

		/// <summary>The ID of the connection this handshake event pertains to.</summary>
		/// <remarks><para>The ConnectionID parameter identifies the connection this event belongs to, and it corresponds to the value of the ID parameter provided by the TRestserver::Connect event.</para></remarks>
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}
		/// <summary>Unique id of the produced signature.</summary>
		/// <remarks><para>This parameter contains a Base64-encoded unique identifier of the signing session this call belongs to. It is guaranteed to be unique for every signing session, and it is stable throughout the session.</para></remarks>
		public string OperationId {
			get {
				return _OperationId;
			}
		}
		/// <summary>Preferred hash algorithm.</summary>
		/// <remarks><para>The HashAlgorithm parameter indicates the preferred hash algorithm that should be used during signing operation.</para></remarks>
		public string HashAlgorithm {
			get {
				return _HashAlgorithm;
			}
		}
		/// <summary>Signature parameters.</summary>
		public string Pars {
			get {
				return _Pars;
			}
		}
		/// <summary>The data to be signed.</summary>
		public string Data {
			get {
				return _Data;
			}
		}
		/// <summary>The produced signature.</summary>
		/// <remarks><para>In this parameter, the event handler should pass back a signature that corresponds to the supplied signing parameters and data.</para></remarks>
		public string SignedData {
			get {
				return _SignedData;
			}
			set {
				_SignedData = value;
			}
		}
	} // class RestserverExternalSignEventArgs
	/// <summary>
	/// ErrorCode here is a separate field from the one in RestserverErrorEventArgs; the two classes
	/// share no state.
	/// </summary>
	public class RestserverFileErrorEventArgs : System.EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _FileName;
		internal int _ErrorCode;

		/// <summary>Identifies the client.</summary>
		/// <remarks><para>The ConnectionID parameter identifies the connection to the client.</para></remarks>
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}
		/// <summary>Name of the file that could not be accessed.</summary>
		public string FileName {
			get {
				return _FileName;
			}
		}
		/// <summary>File operation code.</summary>
		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}
	} // class RestserverFileErrorEventArgs
	public class RestserverGetRequestEventArgs : System.EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _URI;
		internal bool _Handled;

		/// <summary>The ConnectionID of the connection receiving the request.</summary>
		/// <remarks><para>This parameter uniquely identifies the connection that received this request.</para></remarks>
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}
		/// <summary>The requested item.</summary>
		/// <remarks><para>This parameter indicates the full URI requested by the client, including query string. </para></remarks>
		public string URI {
			get {
				return _URI;
			}
		}
		/// <summary>Indicates whether the request was handled or not.</summary>
		/// <remarks><para>This parameter is expected to be set to true by the event handler if default restserver behaviors for handling HTTP GET method (serving a local file) are undesirable, or if the server application wants to take care of the request on its own.</para></remarks>
		public bool Handled {
			get {
				return _Handled;
			}
			set {
				_Handled = value;
			}
		}
	} // class RestserverGetRequestEventArgs
	public class RestserverHeadRequestEventArgs : System.EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _URI;
		internal bool _Handled;

		/// <summary>The ConnectionID of the connection receiving the request.</summary>
		/// <remarks><para>This parameter uniquely identifies the connection that received this request.</para></remarks>
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}
		/// <summary>The requested URI.</summary>
		/// <remarks><para>This parameter indicates the full URI requested by the client, including query string. </para></remarks>
		public string URI {
			get {
				return _URI;
			}
		}
		/// <summary>Indicates whether the request was handled or not.</summary>
		/// <remarks><para>This parameter is expected to be set to true by the event handler if default restserver behaviors for handling HTTP HEAD method (file stats) are undesirable, or if the server application wants to take care of the request on its own.</para></remarks>
		public bool Handled {
			get {
				return _Handled;
			}
			set {
				_Handled = value;
			}
		}
	} // class RestserverHeadRequestEventArgs
	/// <summary>
	/// EventID and EventParam are both strings set by the raiser. EventParam may be empty or null
	/// when the notification has no parameter.
	/// </summary>
	public class RestserverNotificationEventArgs : System.EventArgs {
		internal String Charset;
		internal String _EventID;
		internal String _EventParam;

		/// <summary>The ID of the notification.</summary>
		/// <remarks><para>This parameter identifies the particular notification being sent out.</para></remarks>
		public string EventID {
			get {
				return _EventID;
			}
		}
		/// <summary>The parameter of the event.</summary>
		/// <remarks><para>This parameter contains the parameter of the event if it is relevant.</para></remarks>
		public string EventParam {
			get {
				return _EventParam;
			}
		}
	} // class RestserverNotificationEventArgs
	public class RestserverOptionsRequestEventArgs : System.EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _URI;
		internal bool _Handled;

		/// <summary>The ConnectionID of the connection receiving the request.</summary>
		/// <remarks><para>This parameter uniquely identifies the connection that received this request.</para></remarks>
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}
		/// <summary>The requested URI.</summary>
		/// <remarks><para>This parameter indicates the full URI requested by the client, including query string. </para></remarks>
		public string URI {
			get {
				return _URI;
			}
		}
		/// <summary>Indicates whether the request was handled or not.</summary>
		/// <remarks><para>This parameter is expected to be set to true by the event handler if default restserver behaviors for handling HTTP OPTIONS method (static file or resource listing) are undesirable, or if the server application wants to take care of the request on its own.</para></remarks>
		public bool Handled {
			get {
				return _Handled;
			}
			set {
				_Handled = value;
			}
		}
	} // class RestserverOptionsRequestEventArgs
	public class RestserverPatchRequestEventArgs : System.EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _URI;
		internal bool _Handled;

		/// <summary>The ConnectionID of the connection receiving the request.</summary>
		/// <remarks><para>This parameter uniquely identifies the connection that received this request.</para></remarks>
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}
		/// <summary>The requested URI.</summary>
		/// <remarks><para>This parameter indicates the full URI requested by the client, including query string. </para></remarks>
		public string URI {
			get {
				return _URI;
			}
		}
		/// <summary>Indicates whether the request was handled or not.</summary>
		/// <remarks><para>This parameter is expected to be set to true by the event handler if default restserver behaviors for handling HTTP PATCH method are undesirable, or if the server application wants to take care of the request on its own.</para></remarks>
		public bool Handled {
			get {
				return _Handled;
			}
			set {
				_Handled = value;
			}
		}
	} // class RestserverPatchRequestEventArgs
	public class RestserverPostRequestEventArgs : System.EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _URI;
		internal bool _Handled;

		/// <summary>The ConnectionID of the connection receiving the request.</summary>
		/// <remarks><para>This parameter uniquely identifies the connection that received this request.</para></remarks>
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}
		/// <summary>The requested URI.</summary>
		/// <remarks><para>This parameter indicates the full URI requested by the client, including query string. </para></remarks>
		public string URI {
			get {
				return _URI;
			}
		}
		/// <summary>Indicates whether the request was handled or not.</summary>
		/// <remarks><para>This parameter is expected to be set to true by the event handler if default restserver behaviors for handling HTTP POST method are undesirable, or if the server application wants to take care of the request on its own.</para></remarks>
		public bool Handled {
			get {
				return _Handled;
			}
			set {
				_Handled = value;
			}
		}
	} // class RestserverPostRequestEventArgs
	public class RestserverPutRequestEventArgs : System.EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _URI;
		internal bool _Handled;

		/// <summary>The ConnectionID of the connection receiving the request.</summary>
		/// <remarks><para>This parameter uniquely identifies the connection that received this request.</para></remarks>
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}
		/// <summary>The requested URI.</summary>
		/// <remarks><para>This parameter indicates the full URI requested by the client, including query string. </para></remarks>
		public string URI {
			get {
				return _URI;
			}
		}
		/// <summary>Indicates whether the request was handled or not.</summary>
		/// <remarks><para>This parameter is expected to be set to true by the event handler if default restserver behaviors for handling HTTP PUT method are undesirable, or if the server application wants to take care of the request on its own.</para></remarks>
		public bool Handled {
			get {
				return _Handled;
			}
			set {
				_Handled = value;
			}
		}
	} // class RestserverPutRequestEventArgs
	public class RestserverTLSEstablishedEventArgs : System.EventArgs {
		internal String Charset;
		internal long _ConnectionID;

		///<summary>The id of the connection the event is firing on.</summary>
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}
	} // class RestserverTLSEstablishedEventArgs
	/// <summary>
	/// Both PSK and Ciphersuite can be written, so a handler can supply the secret and also replace
	/// the proposed cipher suite. Identity stays read-only.
	/// </summary>
	public class RestserverTLSPSKEventArgs : System.EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _Identity;
		internal String _PSK;
		internal String _Ciphersuite;

		/// <summary>The ID of the connection this handshake event pertains to.</summary>
		/// <remarks><para>The ConnectionID parameter identifies the connection this event belongs to, and it corresponds to the value of the ID parameter provided by the TRestserver::Connect event.</para></remarks>
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}
		/// <summary>The identity of the client, associated with the PSK secret.</summary>
		/// <remarks><para>This parameter contains the name of the pre-shared key (PSK) secret that will be used by the client during the key agreement in form of a hint. If the name is recognized and has a secret associated with it, the event handler should populate the PSK parameter with the corresponding PSK value.</para></remarks>
		public string Identity {
			get {
				return _Identity;
			}
		}
		/// <summary>The pre-shared key associated with the client's identity.</summary>
		/// <remarks><para>If the Identity is recognized, the event handler should provide the corresponding pre-shared key (PSK) secret in this parameter.</para></remarks>
		public string PSK {
			get {
				return _PSK;
			}
			set {
				_PSK = value;
			}
		}
		/// <summary>The cipher suite the client has proposed.</summary>
		/// <remarks><para>This parameter indicates the cipher suite that was proposed by the client for PSK key agreement.</para></remarks>
		public string Ciphersuite {
			get {
				return _Ciphersuite;
			}
			set {
				_Ciphersuite = value;
			}
		}
	} // class RestserverTLSPSKEventArgs
	public class RestserverTLSShutdownEventArgs : System.EventArgs {
		internal String Charset;
		internal long _ConnectionID;

		///<summary>The id of the connection the event is firing on.</summary>
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}
	} // class RestserverTLSShutdownEventArgs
	public class RestserverTraceRequestEventArgs : System.EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal String _URI;
		internal bool _Handled;

		/// <summary>The ConnectionID of the connection receiving the request.</summary>
		/// <remarks><para>This parameter uniquely identifies the connection that received this request.</para></remarks>
		public long ConnectionID {
			get {
				return _ConnectionID;
			}
		}
		/// <summary>The requested URI.</summary>
		/// <remarks><para>This parameter indicates the full URI requested by the client, including query string. </para></remarks>
		public string URI {
			get {
				return _URI;
			}
		}
		/// <summary>Indicates whether the request was handled or not.</summary>
		/// <remarks><para>This parameter is expected to be set to true by the event handler if default restserver behaviors for handling HTTP TRACE method are undesirable, or if the server application wants to take care of the request on its own.</para></remarks>
		public bool Handled {
			get {
				return _Handled;
			}
			set {
				_Handled = value;
			}
		}
	} // class RestserverTraceRequestEventArgs
	/// <summary>
	/// This class has no Charset field, unlike the other event arguments in this file.
	/// </summary>
	public class RestserverAsyncCompletedEventArgs : System.EventArgs {
		internal int _ErrorCode;
		internal String _Description;

		/// <summary>The code associated with this asynchronous operation.</summary>
		/// <remarks><para>This parameter indicates the code of operation completion. Zero value indicates success, non-zero indicates error.</para></remarks>
		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}
		/// <summary>A description of the error that has occurred during asynchronous operation.</summary>
		/// <remarks><para>This parameter contains a user-friendly status description (including process statistics, if applicable) if the operation has completed succesfully, or the error information otherwise.</para></remarks>
		public string Description {
			get {
				return _Description;
			}
		}
	} // class RestserverAsyncCompletedEventArgs
}
