using System;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// <p>The TSPServer component fires this event when a proxied function or self-tuning
	/// method is called inside the component.  This allows developers using the integration
	/// libraries included with the toolkit to tunnel the invocation to another component or
	/// other program element.</p>
	/// </summary>
	public class TspserverSupercoreInterceptEventArgs: EventArgs 
	{
		/// <summary>
		/// Returns the opId, or DoMethod command code in decimal.  <p> The SuperCore will execute the action
		/// indicated by this parameter.  All passed parameters can be accessed, modified, added and new
		/// parameters or events called via the SuperCore <i>doMethod</i> method. </p>
		/// </summary>
		public int OpId
		{
			get { return _opId; }
		}
		/// <summary>
		/// Assigned inside the assembly before the event is raised; public callers can only read it
		/// through OpId.
		/// </summary>
		internal int _opId;
		/// <summary>
		/// Returns the SuperCore event id in string format, if the interceptor is event specific.
		/// </summary>
		public string Id
		{
			get { return _id; }
		}
		/// <summary>
		/// Set only when the interceptor is tied to a specific event; treat it as possibly null for
		/// method-level interception.
		/// </summary>
		internal string _id;
		/// <summary>
		/// Returns the object associated with the intercepted call.
		/// </summary>
		public object Obj
		{
			get { return _obj; }
		}
		/// <summary>
		/// Kept as object so any target can be passed through; the handler has to cast it to
		/// whatever the intercepted call uses.
		/// </summary>
		internal object _obj;
		/// <summary>
		/// The SuperCore will send and interpret Strings using this charset.
		/// </summary>
		public string Charset
		{
			get { return _charset; }
			// Writable so the handler can switch the encoding used for string parameters passed
			// back to the SuperCore.
			set { _charset = value; }
		}
		/// <summary>
		/// No default is assigned here, so it stays null until the component or the handler sets
		/// it.
		/// </summary>
		internal string _charset;		
	}

	/// <summary>
	/// <p>Notifies the application about a new connection request.</p>
	/// <p><b>Description</b></p>
	/// <p>The component fires this event to notify the application that a new incoming connection request is
	/// received.</p>
	/// </summary>
	public class TspserverAcceptEventArgs: EventArgs 
	{
		/// <summary>
		/// Returns the remote host IP address.
		/// </summary>
		public string RemoteAddress
		{
			get { return _RemoteAddress; }
		}
		internal string _RemoteAddress;
		/// <summary>
		/// Returns the remote host TCP port.
		/// </summary>
		public int RemotePort
		{
			get { return _RemotePort; }
		}
		internal int _RemotePort;
		/// <summary>
		/// Returns True if the connection is accepted by the server.
		/// </summary>
		public bool Accept
		{
			get { return _Accept; }
			// Handlers set this to decide whether the incoming connection is kept; whatever value
			// is left after the handler returns is what the component sees.
			set { _Accept = value; }
		}
		internal bool _Accept;
		/// <summary>
		/// Internal and unexposed, unlike SupercoreIntercept's public Charset; it records the
		/// string encoding for this event's data.
		/// </summary>
		internal string Charset;
	}

	/// <summary>
	/// <p>Fires when a client has to authenticate itself.</p>
	/// <p><b>Description</b></p>
	/// <p>The component fires this event when the connecting client has the need to authenticate itself (the
	/// AuthorizationRequired property is true).  Use this event to inform the component whether the
	/// authentication can succeed.</p>
	/// </summary>
	public class TspserverAuthAttemptEventArgs: EventArgs 
	{
		/// <summary>
		/// Returns the internal ID of the connection.
		/// </summary>
		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		internal long _ConnectionID;
		/// <summary>
		/// Returns the username the client is authenticated with.
		/// </summary>
		public string Username
		{
			get { return _Username; }
		}
		internal string _Username;
		/// <summary>
		/// Returns the password the client is authenticated with.
		/// </summary>
		public string Password
		{
			get { return _Password; }
		}
		internal string _Password;
		/// <summary>
		/// Allows or disallows the client to authenticate with the provided username and password. If
		/// set to <i>false</i>, the authentication attempt will be rejected
		/// </summary>
		public bool Allow
		{
			get { return _Allow; }
			// The component reads this after the handler returns; leaving it false rejects the
			// username and password pair.
			set { _Allow = value; }
		}
		/// <summary>
		/// A bool field defaults to false, so an unset value means a rejection unless the raising
		/// code initialises it first.
		/// </summary>
		internal bool _Allow;
		internal string Charset;
	}

	/// <summary>
	/// <p>Fires when the client certificate is received as part of the TLS handshake.</p>
	/// <p><b>Description</b></p>
	/// <p>The component fires this event when the client certificate is received as part of the TLS handshake.
	/// The <i>accept</i> parameter can be set to control whether the authentication is to be continued or not.
	/// The client certificate can be inspected in this event handler.</p>
	/// </summary>
	public class TspserverCertificateValidateEventArgs: EventArgs 
	{
		/// <summary>
		/// Returns the internal ID of the connection.
		/// </summary>
		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		internal long _ConnectionID;
		/// <summary>
		/// Returns True if the connection is accepted by the server.
		/// </summary>
		public bool Accept
		{
			get { return _Accept; }
			// Set to false to stop the handshake after inspecting the client certificate.
			set { _Accept = value; }
		}
		internal bool _Accept;
		internal string Charset;
	}

	/// <summary>
	/// <p>Notifies the application about an established connection.</p>
	/// <p><b>Description</b></p>
	/// <p>The component fires the event to notify the application that a connection has been set up.</p>
	/// </summary>
	public class TspserverConnectEventArgs: EventArgs 
	{
		/// <summary>
		/// Returns the internal ID of the connection.
		/// </summary>
		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		internal long _ConnectionID;
		/// <summary>
		/// Returns the remote host IP address.
		/// </summary>
		public string RemoteAddress
		{
			get { return _RemoteAddress; }
		}
		internal string _RemoteAddress;
		/// <summary>
		/// Returns the remote host TCP port.
		/// </summary>
		public int RemotePort
		{
			get { return _RemotePort; }
		}
		internal int _RemotePort;
		internal string Charset;
	}

	/// <summary>
	/// <p>Notifies the application about a connection drop.</p>
	/// <p><b>Description</b></p>
	/// <p>The component fires the event to notify the application that a connection is closed.</p>
	/// </summary>
	public class TspserverDisconnectEventArgs: EventArgs 
	{
		/// <summary>
		/// Returns the internal ID of the connection.
		/// </summary>
		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		internal long _ConnectionID;
		internal string Charset;
	}

	/// <summary>
	/// Information about errors during data delivery.
	/// <p><b>Description</b></p>
	/// <p>The component fires this event when a run-time error occurs during TSP session initiation or operation
	/// (such as, a network error). Typically, the error is also reported by the function's return value.</p>
	/// </summary>
	public class TspserverErrorEventArgs: EventArgs 
	{
		/// <summary>
		/// Returns the internal ID of the connection in which the error occurred.
		/// </summary>
		public long ConnectionId
		{
			// Spelled ConnectionId here, while most other event classes use ConnectionID; handlers
			// have to match the exact casing for each class.
			get { return _ConnectionId; }
		}
		internal long _ConnectionId;
		/// <summary>
		/// Returns the error code.
		/// </summary>
		public int ErrorCode
		{
			// An integer code for the failure; Description carries the matching text.
			get { return _ErrorCode; }
		}
		internal int _ErrorCode;
		/// <summary>
		/// Returns the textual description of the error code.
		/// </summary>
		public string Description
		{
			get { return _Description; }
		}
		internal string _Description;
		internal string Charset;
	}

	/// <summary>
	/// <p>Information about the progress of the operation.</p>
	/// <p><b>Description</b></p>
	/// <p>The component fires this event to notify the application about the progress of the signing operation.
	/// Use this event to redirect the signing procedure to a custom remote signing service.</p>
	/// </summary>
	public class TspserverExternalSignEventArgs: EventArgs 
	{
		/// <summary>
		/// Returns the internal client ID.
		/// </summary>
		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		internal long _ConnectionID;
		/// <summary>
		/// Remote signature handle.
		/// </summary>
		public string OperationId
		{
			get { return _OperationId; }
		}
		internal string _OperationId;
		/// <summary>
		/// Returns the hash algorithm.
		/// </summary>
		public string HashAlgorithm
		{
			get { return _HashAlgorithm; }
		}
		internal string _HashAlgorithm;
		/// <summary>
		/// Returns hash algorithm parameters, such as OID, Value, or Critical Bit.
		/// </summary>
		public string Pars
		{
			get { return _Pars; }
		}
		internal string _Pars;
		/// <summary>
		/// Returns the data descriptor in Base64 format, signed using the RSA key specified.
		/// </summary>
		public string Data
		{
			// Base64 text, so the handler has to decode it before passing raw bytes to a signing
			// service.
			get { return _Data; }
		}
		internal string _Data;
		/// <summary>
		/// Remote signed data.
		/// </summary>
		public string SignedData
		{
			get { return _SignedData; }
			// The handler fills this with the signature returned by the remote signer; it is the
			// only writable member of this class.
			set { _SignedData = value; }
		}
		internal string _SignedData;
		internal string Charset;
	}

	/// <summary>
	/// <p>Fires as a reaction to server-side event.</p>
	/// <p><b>Description</b></p>
	/// <p>The event is fired whenever an event is received on a notification address. The event notifies the
	/// component about server-side events that it requested to receive notifications on. The event is fired if
	/// the event ID is in the AddressEventFilter list, provided this list is instantiated and non-empty.</p>
	/// </summary>
	public class TspserverNotificationEventArgs: EventArgs 
	{
		/// <summary>
		/// Returns the event identifier.
		/// </summary>
		public string EventID
		{
			get { return _EventID; }
		}
		internal string _EventID;
		/// <summary>
		/// Returns the event parameters provided with the event for those systems that support event management.
		/// </summary>
		public string EventParam
		{
			get { return _EventParam; }
		}
		internal string _EventParam;
		internal string Charset;
	}

	/// <summary>
	/// <p>Notifies the application about a timestamping request.</p>
	/// <p><b>Description</b></p>
	/// <p>The component fires this event to notify the application that a new timestamping request has been
	/// received from a remote client. The timestamp server may process the request and generate a response
	/// immediately or may choose to use some other means to generate timestamp token later (for example, obtain
	/// a timestamp from upstream server or from an inhouse timestamping module). In the latter case, the server
	/// should use the Delay property to specify the time it takes to generate a token and then return, leaving
	/// the Selector property empty. The server code should record the necessary information and generate a
	/// timestamp asynchronously, later on using the UpdateTimestampRequest method.</p>
	/// </summary>
	public class TspserverTimestampRequestEventArgs: EventArgs 
	{
		/// <summary>
		/// Returns the internal ID of the connection.
		/// </summary>
		public long ConnectionId
		{
			get { return _ConnectionId; }
		}
		internal long _ConnectionId;
		/// <summary>
		/// Returns the hashing algorithm used.
		/// </summary>
		public string HashAlgorithm
		{
			get { return _HashAlgorithm; }
		}
		internal string _HashAlgorithm;
		/// <summary>
		/// Returns the hashed data.
		/// </summary>
		public byte[] MessageImprint
		{
			// Exposes the array as it is stored, so changes made through it affect the same array
			// the component holds.
			get { return _MessageImprint; }
		}
		internal byte[] _MessageImprint;
		/// <summary>
		/// Specifies the time that should be added to the timestamp token.
		/// </summary>
		public string Time
		{
			get { return _Time; }
			// Writable so the handler can choose the time recorded in the token rather than
			// relying on a default.
			set { _Time = value; }
		}
		internal string _Time;
		/// <summary>
		/// If set to True, the request is accepted by the server.
		/// </summary>
		public bool Accept
		{
			get { return _Accept; }
			// Setting this to false refuses the request; a deferred request is described
			// separately through Delay and UpdateTimestampRequest.
			set { _Accept = value; }
		}
		internal bool _Accept;
		internal string Charset;
	}

	/// <summary>
	/// <p>Fires when the TLS handshake completes successfully and a secure connection is established with
	/// a client.</p>
	/// <p><b>Description</b></p>
	/// <p>The component fires this event when the TLS handshake completes successfully and a secure connection
	/// is established with a client.</p>
	/// </summary>
	public class TspserverTLSEstablishedEventArgs: EventArgs 
	{
		/// <summary>
		/// Returns the internal ID of the connection.
		/// </summary>
		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		internal long _ConnectionID;
		internal string Charset;
	}

	/// <summary>
	/// <p>Queries the application for the PSK that is being used to establish the connection.</p>
	/// <p><b>Description</b></p>
	/// <p>The component fires this event when there is a need to retrieve the PSK that is being used to
	/// establish the connection.</p>
	/// </summary>
	public class TspserverTLSPSKEventArgs: EventArgs 
	{
		/// <summary>
		/// Returns the internal ID of the connection.
		/// </summary>
		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		internal long _ConnectionID;
		/// <summary>
		/// Returns the identity provided by the client (usually, the name of the user this connection has been
		/// initiated for).
		/// </summary>
		public string Identity
		{
			get { return _Identity; }
		}
		internal string _Identity;
		/// <summary>
		/// The PSK (pre-shared key) to be used for this connection.  Set this parameter to provide the PSK to use
		/// for this connection.  The PSK should be encoded as a hex string with no prefixes.
		/// </summary>
		public string PSK
		{
			get { return _PSK; }
			// Must be hex text with no prefix such as 0x, for example "0A1B2C"; a prefix or
			// non-hex characters would not match the stated format.
			set { _PSK = value; }
		}
		internal string _PSK;
		/// <summary>
		/// Specifies the ciphersuite to be used for this PSK connection.
		/// </summary>
		public string Ciphersuite
		{
			get { return _Ciphersuite; }
			// Lets the handler choose the ciphersuite for this one connection together with its
			// PSK.
			set { _Ciphersuite = value; }
		}
		internal string _Ciphersuite;
		internal string Charset;
	}

	/// <summary>
	/// Notifies the application that the client initiates TLS shutdown.
	/// <p><b>Description</b></p>
	/// <p>The component fires this event when a TLS termination handshake is requested by a client.</p>
	/// </summary>
	public class TspserverTLSShutdownEventArgs: EventArgs 
	{
		/// <summary>
		/// Returns the internal ID of the connection.
		/// </summary>
		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		internal long _ConnectionID;
		internal string Charset;
	}

	/// <summary>
	/// Indicates that async method succesfully finished. (uses thread-local ErrorCode and Description)
	/// Description
	/// This event fires when an asynchronous method invoked with a NULL callback address successfully
	/// completes. The component gets the operation-specific information from the other event parameters and
	/// from the object properties. These property and parameter values correspond to the parameter values of the
	/// member that was invoked asynchronously.
	/// </summary>
	public class TspserverAsyncCompletedEventArgs : EventArgs
	{
		/// <summary>
		/// Returns the error code of the async operation.  <p> This can be interpreted with reference to the error code directory.  Zero indicates no error has occurred.</p>
		/// </summary>
		public int ErrorCode
		{
			get { return _ErrorCode; }
		}
		/// <summary>
		/// Zero means success; a non-zero value means Description holds the matching error text.
		/// </summary>
		internal int _ErrorCode = 0;

		/// <summary>
		/// Returns the description of the async error. <p> This is a textual description of ErrorCode.  If no error has occurred this field returns NULL.</p>
		/// </summary>
		public string Description
		{
			get { return _Description; }
		}
		/// <summary>
		/// Remains null on success, so check ErrorCode before relying on it.
		/// </summary>
		internal string _Description = null;
	}
}
