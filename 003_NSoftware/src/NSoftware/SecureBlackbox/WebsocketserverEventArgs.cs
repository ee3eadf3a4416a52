using System;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// Handlers only read OpId, Id and Obj, which are set inside the library through the internal
    /// fields; Charset is the one member a handler can write.
    /// </summary>
    public class WebsocketserverSupercoreInterceptEventArgs : EventArgs {
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal Object _obj;
		
		public int OpId { get { return _opId; } }
		public string Id { get { return _id; } }
		public Object Obj { get { return _obj; } }
		
		///<summary>Represents the codepage to use for strings.</summary>
		public string Charset { get { return _charset; } set { _charset = value; } }
		
		/// <summary>
		/// The constructor sets nothing, so every field keeps its default (zero, null) until the
		/// library fills it before raising the event.
		/// </summary>
		public WebsocketserverSupercoreInterceptEventArgs() { }
	}
	

	///<summary>This event is fired when an incoming connection is established and a new socket is created.</summary>
    public class WebsocketserverAcceptEventArgs : EventArgs {
		/// <summary>
		/// Charset is an internal field here rather than a settable property, so a handler on this
		/// event cannot change it.
		/// </summary>
		internal string Charset;
		internal string _RemoteAddress;
		internal int _RemotePort;
		/// <summary>
		/// Accept is the only value a handler writes back; leaving it false after the handler
		/// returns disconnects the new socket.
		/// </summary>
		internal bool _Accept;
		
		///<summary>The address that the client is connecting from.</summary>
		public string RemoteAddress { get { return _RemoteAddress; } }
		///<summary>The port that the client is connecting from.</summary>
		public int RemotePort { get { return _RemotePort; } }
		///<summary>Set this parameter to False if you wish to disconnect the socket.</summary>
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		
		public WebsocketserverAcceptEventArgs() { }
	}
	

	///<summary>This event is fired if you have set the AuthType property to customauth to request custom authentication.</summary>
    public class WebsocketserverAuthAttemptEventArgs : EventArgs {
		/// <summary>
		/// Username and Password are read-only for the handler; only Allow carries the decision
		/// back to the server.
		/// </summary>
		internal string Charset;
		internal long _ConnectionID;
		internal string _Username;
		internal string _Password;
		/// <summary>
		/// Allow starts at false from the default constructor unless the library sets it before
		/// raising the event.
		/// </summary>
		internal bool _Allow;
		
		///<summary>Identifies the socket for which the event is fired.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		///<summary>The provided username.</summary>
		public string Username { get { return _Username; } }
		///<summary>The provided password.</summary>
		public string Password { get { return _Password; } }
		///<summary>Indicates if access should be allowed.</summary>
		public bool Allow { get { return _Allow; } set { _Allow = value; } }
		
		public WebsocketserverAuthAttemptEventArgs() { }
	}
	

	///<summary>This event is fired when part of a binary data message has been received on the server.</summary>
    public class WebsocketserverBinaryDataEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		/// <summary>
		/// Buffer holds one part of a binary message, not the whole message; collect parts per
		/// ConnectionID until Last is true.
		/// </summary>
		internal byte[] _Buffer;
		/// <summary>
		/// A message delivered in one piece arrives as a single event with Last set to true.
		/// </summary>
		internal bool _Last;
		
		///<summary>Identifies the socket for which the event is fired.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		///<summary>A block of data received on the socket.</summary>
		public byte[] Buffer { get { return _Buffer; } }
		///<summary>Indicates if this is the last part of the incoming message.</summary>
		public bool Last { get { return _Last; } }
		
		public WebsocketserverBinaryDataEventArgs() { }
	}
	

	///<summary>Fires when a client presents a TLS certificate during the TLS handshake.</summary>
    public class WebsocketserverCertificateValidateEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		/// <summary>
		/// Accept is the handler's verdict on the client certificate; no certificate data is
		/// carried on this type, only the connection ID.
		/// </summary>
		internal bool _Accept;
		
		///<summary>Identifies the socket for which the event is fired.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		///<summary>Indicates if the certificate should be accepted.</summary>
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		
		public WebsocketserverCertificateValidateEventArgs() { }
	}
	

	///<summary>This event is fired when a new socket connection is established.</summary>
    public class WebsocketserverConnectEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		internal string _RemoteAddress;
		internal int _RemotePort;
		
		///<summary>Identifies the socket for which the event is fired.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		///<summary>The address of the connected client.</summary>
		public string RemoteAddress { get { return _RemoteAddress; } }
		///<summary>The port of the client.</summary>
		public int RemotePort { get { return _RemotePort; } }
		
		public WebsocketserverConnectEventArgs() { }
	}
	

	///<summary>Carries a data packet received on a socket.</summary>
    public class WebsocketserverDataEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		/// <summary>
		/// Unlike BinaryDataEventArgs this carries no Last flag, so each Buffer stands alone as a
		/// packet.
		/// </summary>
		internal byte[] _Buffer;
		
		///<summary>Identifies the socket for which the event is fired.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		///<summary>A data packet received on the socket.</summary>
		public byte[] Buffer { get { return _Buffer; } }
		
		public WebsocketserverDataEventArgs() { }
	}
	

	///<summary>This event is fired when a connection to a client is terminated for any reason.</summary>
    public class WebsocketserverDisconnectEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		
		///<summary>Identifies the socket for which the event is fired.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		
		public WebsocketserverDisconnectEventArgs() { }
	}
	

	///<summary>This event is fired when an exception occurs on a listening socket.</summary>
    public class WebsocketserverErrorEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		/// <summary>
		/// ErrorCode and Description are set together by the library; the handler gets them
		/// read-only.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;
		
		///<summary>Identifies the socket for which the event is fired.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		///<summary>A numeric error code.</summary>
		public int ErrorCode { get { return _ErrorCode; } }
		///<summary>A description of the error.</summary>
		public string Description { get { return _Description; } }
		
		public WebsocketserverErrorEventArgs() { }
	}
	

	///<summary>This event is fired when the component requires an external signature.</summary>
    public class WebsocketserverExternalSignEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		/// <summary>
		/// OperationId, HashAlgorithm, Pars and Data are inputs; SignedData is the only output and
		/// must be the base64 signature of the decoded Data.
		/// </summary>
		internal string _OperationId;
		internal string _HashAlgorithm;
		internal string _Pars;
		internal string _Data;
		/// <summary>
		/// SignedData starts out null from the default constructor unless the library sets it
		/// before the handler runs.
		/// </summary>
		internal string _SignedData;
		
		///<summary>Identifies the socket for which the event is fired.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		///<summary>An identifier of the signing operation.</summary>
		public string OperationId { get { return _OperationId; } }
		///<summary>Specifies the hashing algorithm for which the hash is signed.</summary>
		public string HashAlgorithm { get { return _HashAlgorithm; } }
		///<summary>RSASSA-PSS signature parameters.</summary>
		public string Pars { get { return _Pars; } }
		///<summary>A base64-encoded hash to be signed.</summary>
		public string Data { get { return _Data; } }
		///<summary>A base64-encoded signature of the Data value.</summary>
		public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
		
		public WebsocketserverExternalSignEventArgs() { }
	}
	

	///<summary>This event is fired when there is a request from a standard HTTP listener which is going to be upgraded to the Websocket protocol.</summary>
    public class WebsocketserverGetRequestEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		internal string _URI;
		/// <summary>
		/// Setting Handled to true tells the server that the handler has dealt with the HTTP
		/// request itself.
		/// </summary>
		internal bool _Handled;
		
		///<summary>Identifies the socket for which the event is fired.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		///<summary>Indicates the URI that the client requested.</summary>
		public string URI { get { return _URI; } }
		///<summary>Indicates if the HTTP request is handled in a user-defined manner.</summary>
		public bool Handled { get { return _Handled; } set { _Handled = value; } }
		
		public WebsocketserverGetRequestEventArgs() { }
	}
	

	///<summary>Fires when the remote peer has responded to a KEEPALIVE message.</summary>
    public class WebsocketserverKeepAliveResponseEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		
		///<summary>Identifies the connection for which the event is fired.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		
		public WebsocketserverKeepAliveResponseEventArgs() { }
	}
	

	///<summary>An event notification was sent by a websocket server.</summary>
    public class WebsocketserverNotificationEventArgs : EventArgs {
		internal string Charset;
		/// <summary>
		/// This type has no ConnectionID, so a notification is not tied to a single socket.
		/// </summary>
		internal string _EventID;
		internal string _EventParam;
		
		///<summary>The identifier of the event.</summary>
		public string EventID { get { return _EventID; } }
		///<summary>The event parameter, if applicable.</summary>
		public string EventParam { get { return _EventParam; } }
		
		public WebsocketserverNotificationEventArgs() { }
	}
	

	///<summary>This event is fired when part of a text data message has been received on the server.</summary>
    public class WebsocketserverTextDataEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		/// <summary>
		/// Text holds one part of a text message; join the parts per ConnectionID in arrival order
		/// until Last is true.
		/// </summary>
		internal string _Text;
		internal bool _Last;
		
		///<summary>Identifies the socket for which the event is fired.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		///<summary>A block of text received on the socket.</summary>
		public string Text { get { return _Text; } }
		///<summary>Indicates if this is the last part of the incoming message.</summary>
		public bool Last { get { return _Last; } }
		
		public WebsocketserverTextDataEventArgs() { }
	}
	

	///<summary>Fires when a TLS handshake has completed successfully.</summary>
    public class WebsocketserverTLSEstablishedEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		
		///<summary>Identifies the connection for which the event is fired.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		
		public WebsocketserverTLSEstablishedEventArgs() { }
	}
	

	///<summary>Fires when a server wants to use a PSK exchange to establish a secure connection.</summary>
    public class WebsocketserverTLSPSKEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		internal string _Identity;
		/// <summary>
		/// An empty PSK marks the client identity as unknown; a non-empty value must match the key
		/// the client holds for that Identity.
		/// </summary>
		internal string _PSK;
		/// <summary>
		/// An empty Ciphersuite leaves the choice open among the available suites; a named one
		/// restricts the PSK to that suite.
		/// </summary>
		internal string _Ciphersuite;
		
		///<summary>Identifies the connection for which the event is fired.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		///<summary>Specifies a client identity.</summary>
		public string Identity { get { return _Identity; } }
		///<summary>Specifies the PSK value matching the client identity. Return an empty string here if the identity is unknown.</summary>
		public string PSK { get { return _PSK; } set { _PSK = value; } }
		///<summary>Specifies the ciphersuite that must be used with this PSK. Return an empty string here to proceed with any of the available ciphersuites.</summary>
		public string Ciphersuite { get { return _Ciphersuite; } set { _Ciphersuite = value; } }
		
		public WebsocketserverTLSPSKEventArgs() { }
	}
	

	///<summary>Fires when the underlying TLS connection is shut down or reset by the client.</summary>
    public class WebsocketserverTLSShutdownEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		
		///<summary>Identifies the socket connection for which the event is fired.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		
		public WebsocketserverTLSShutdownEventArgs() { }
	}
}
