#region

using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

#endregion

namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// Hidden from COM. The class adds nothing, so all behaviour comes from AboutTypeEditorBase.
    /// </summary>
    [ComVisible(false)]
    public class AboutHttpclientTypeEditor : AboutTypeEditorBase
    {

    }

    #region Exception
    /// <summary>
    /// HTTPServer exception, inherit from SecureBlackboxException.
    /// </summary>
    [global::System.Serializable]
    public class SecureBlackboxHttpserverException : SecureBlackboxException
    {
        /// <summary>
        /// The constructors only forward to SecureBlackboxException. The message, the inner
        /// exception and any error code all live in the base class.
        /// </summary>
        public SecureBlackboxHttpserverException() { }
        public SecureBlackboxHttpserverException(string msg) : base(msg) { }
        public SecureBlackboxHttpserverException(string msg, System.Exception e) : base(msg, e) { }
        /// <summary>
        /// Internal, so only the component can build an exception from a core error. The base class
        /// decides which error data is carried over.
        /// </summary>
        internal SecureBlackboxHttpserverException(CoreException e) : base(e) { }
    }
    #endregion

    #region Event Args Interface

    ///<summary>
    /// Provides data for the SupercoreIntercept event.
    ///</summary>
    ///<remarks>
    /// Use this event to intercept core class operation at a very low level. Although most developers won't need this 
    /// power, it is available to specialized applications that can take advantage of certain core functions like the
    /// receipt of certain protocol message.
    /// 
    /// Interior details of running SecureBlackbox core are passed through this mechanism. Most applications won't need 
    /// these details. In those that do, it is important to understand the implications before altering any of the parameters. 
    /// Parameters can invalidate pointers, structures, and other important run-time details. Please read documentation carefully 
    /// before using.  
    /// We recommend the following:
    /// - Use only when necessary. SecureBlackbox operates well it all default operation. 
    /// - Read all documentation regarding this event before use. 
    /// - Test thoroughly in a debug environment before using in a production environment.
    /// - Protect your application from exposure to this interface. Malicious code can do nasty things with this opportunity.
    /// - Handle all exceptions in this event. Unhandled exceptions thrown in this event can cause your application to lock up.
    ///</remarks>
    public class HttpserverSupercoreInterceptEventArgs : EventArgs
    {

     
        /// <summary>
        /// This is the only Charset field with a public accessor, and the handler may overwrite it.
        /// The other event args keep Charset internal.
        /// </summary>
        internal string _charset;

        /// <summary>
        /// Starts at 0 until the component fills it in. The handler can only read it.
        /// </summary>
        internal int _opId = 0;

        internal string _id;

        /// <summary>
        /// Stays null until the component assigns it. The handler sees this object by reference,
        /// since Obj returns the field itself.
        /// </summary>
        internal object _obj = null;

        public int OpId
        {
            get { return _opId; }
        }

        public string Id
        {
            get { return _id; }
        }

        public object Obj
        {
            get { return _obj; }
        }

        /// <summary>
        /// This is a read-write property, unlike OpId, Id and Obj, so a handler's change is visible
        /// to whoever reads these args afterwards.
        /// </summary>
        public string Charset
        {
            get { return _charset; }
            set { _charset = value; }
        }
        


        public HttpserverSupercoreInterceptEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the Accept event.
    /// </summary>
    /// <remarks>
    /// The Accept event is fired when a new client attempts to connect to the server. The
    /// RemoteAddress and RemotePort parameters can be used to identify the client, the Accept
    /// parameter controls the connection acceptance.
    /// 
    /// </remarks>
    public class HttpserverAcceptEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        /// <summary>
        /// Filled in by the component before the event is raised. Handlers get read-only access.
        /// </summary>
        internal string _RemoteAddress;

        internal int _RemotePort;

        /// <summary>
        /// This is the one output of the event. It is the only field with a public setter, and its
        /// value after the handler returns is what the component can act on.
        /// </summary>
        internal bool _Accept;

        /// <summary>
        /// The IP address of the remote client.
        /// </summary>
        /// <remarks>
        /// This parameter specifies the IP address of the remote client. The client can be identified by its IP
        /// address and port.
        /// 
        /// </remarks>
        public string RemoteAddress
        {
            get { return _RemoteAddress; }
        }

        /// <summary>
        /// The port of the remote client.
        /// </summary>
        /// <remarks>
        /// This parameter specifies the port of the remote client. The client can be identified by its IP
        /// address and port.
        /// 
        /// </remarks>
        public int RemotePort
        {
            get { return _RemotePort; }
        }

        /// <summary>
        /// Controls whether the connection is accepted.
        /// </summary>
        /// <remarks>
        /// By setting this parameter to &lt;i&gt;False&lt;/i&gt; the component can be told to reject the connection before
        /// any data is exchanged with the client. If this parameter is set to &lt;i&gt;True&lt;/i&gt; (the default) the
        /// connection is established and the communication can be continued with the ConnectionReceived event.
        /// 
        /// </remarks>
        public bool Accept
        {
            // The getter returns whatever the component stored before raising the event. A bare
            // new instance holds false, the default for bool.
            get { return _Accept; }
            set { _Accept = value; }
        }

        /// <summary>
        /// Creates a new HttpserverAcceptEventArgs.
        /// </summary>
        public HttpserverAcceptEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the AuthAttempt event.
    /// </summary>
    /// <remarks>
    /// [HTTPS server only] This event is fired in response to the client's attempt to authenticate itself.
    /// The Username and Password parameters can be used to verify
    /// the client identity. 
    /// If the Allow parameter is set to true, the login operation will be allowed and
    /// the authentication will be considered successful.
    /// 
    /// </remarks>
    public class HttpserverAuthAttemptEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        /// <summary>
        /// 64-bit, so IDs are compared as long values.
        /// </summary>
        internal long _ConnectionID;

        internal string _Username;

        /// <summary>
        /// Kept as plain string text for the lifetime of this object, and readable by any handler.
        /// </summary>
        internal string _Password;

        /// <summary>
        /// This is the handler's decision. A bare new instance holds false, so Allow is false
        /// unless someone sets it.
        /// </summary>
        internal bool _Allow;

        /// <summary>
        /// The ID of the connection which the event is fired for.
        /// </summary>
        /// <remarks>
        /// The ConnectionID uniquely identifies connections in the case when the component is engaged in
        /// handling multiple connections. The ConnectionID parameter will contain the ID of the
        /// connection which the authentication attempt has occurred on. See the description of the
        /// ConnectionChanged event for more information.
        /// 
        /// </remarks>
        public long ConnectionID
        {
            get { return _ConnectionID; }
        }

        /// <summary>
        /// The user name supplied to the server.
        /// </summary>
        /// <remarks>
        /// This parameter contains the user name supplied to the server. The Login and Password properties can be used to determine whether or not the authentication attempt should succeed (see the description of the
        /// &lt;link HttpServer.TLSServerCert.Login, Login&gt; and &lt;link HttpServer.TLSServerCert.Password,
        /// Password&gt; properties).
        /// 
        /// </remarks>
        public string Username
        {
            get { return _Username; }
        }

        /// <summary>
        /// The password supplied to the server.
        /// </summary>
        /// <remarks>
        /// This parameter contains the password supplied to the server. The Login and Password properties can be used to determine whether or not the authentication attempt should succeed (see the description of the
        /// &lt;link HttpServer.TLSServerCert.Login, Login&gt; and &lt;link HttpServer.TLSServerCert.Password,
        /// Password&gt; properties).
        /// 
        /// </remarks>
        public string Password
        {
            get { return _Password; }
        }

        /// <summary>
        /// Whether the client should be granted access to the server.
        /// </summary>
        /// <remarks>
        /// This parameter controls whether the remote client should be granted access to the server. If this
        /// parameter is set to true, the login operation will be allowed and the
        /// authentication will be considered successful.
        /// 
        /// </remarks>
        public bool Allow
        {
            // The value the component reads back after the handler returns decides the login.
            get { return _Allow; }
            set { _Allow = value; }
        }

        /// <summary>
        /// Creates a new HttpserverAuthAttemptEventArgs.
        /// </summary>
        public HttpserverAuthAttemptEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the CertificateValidate event.
    /// </summary>
    /// <remarks>
    /// [HTTPS server only] This event is fired when a TLS-encrypted HTTPS request is about to be
    /// processed by the server.
    /// The event handler can inspect the client's certificate and accept or reject it by setting the
    /// Accept parameter to True or False.
    /// 
    /// </remarks>
    public class HttpserverCertificateValidateEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        internal long _ConnectionID;

        /// <summary>
        /// The component may preset this from its own chain check. The handler overrides it by
        /// assigning a value.
        /// </summary>
        internal bool _Accept;

        /// <summary>
        /// The ID of the connection which the event is fired for.
        /// </summary>
        /// <remarks>
        /// The ConnectionID uniquely identifies connections in the case when the component is engaged in
        /// handling multiple connections. The ConnectionID parameter will contain the ID of the
        /// connection which the certificate validation has occurred on. See the description of the ConnectionChanged event for more information.
        /// 
        /// </remarks>
        public long ConnectionID
        {
            get { return _ConnectionID; }
        }

        /// <summary>
        /// Whether the certificate is accepted.
        /// </summary>
        /// <remarks>
        /// This parameter controls whether the certificate received from the remote client should be accepted
        /// or discarded. By default this parameter will contain True if the certificate chain validated
        /// successfully, and False otherwise. Your code can examine the returned certificate chain and
        /// reject it by assigning False to the Accept parameter.
        /// 
        /// </remarks>
        public bool Accept
        {
            // Returns the preset or overridden value. A bare new instance holds false.
            get { return _Accept; }
            set { _Accept = value; }
        }

        /// <summary>
        /// Creates a new HttpserverCertificateValidateEventArgs.
        /// </summary>
        public HttpserverCertificateValidateEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the Connect event.
    /// </summary>
    /// <remarks> 
    /// The Connect event is fired when a new HTTP or HTTPS connection is accepted by the server, and before
    /// it goes through the handshake stage. The ConnectionID, RemoteAddress and RemotePort parameters will contain the
    /// ID of the newly connected client, and its address and port, respectively.
    /// 
    /// </remarks>
    public class HttpserverConnectEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        /// <summary>
        /// Every property on this class is read-only, so the handler cannot change how the
        /// connection proceeds through these args.
        /// </summary>
        internal long _ConnectionID;

        /// <summary>
        /// Text form of the client address, as the component supplied it.
        /// </summary>
        internal string _RemoteAddress;

        /// <summary>
        /// Stored as int. The type does not limit the range, so values outside 0 to 65535 are not
        /// rejected here.
        /// </summary>
        internal int _RemotePort;

        /// <summary>
        /// The ID of the connection which the event is fired for.
        /// </summary>
        /// <remarks>
        /// The ConnectionID is used to identify the client the event was fired for. The component
        /// periodically polls for new events from its encapsulated TCP server, and re-throws them as .NET
        /// events in the context of the caller thread. In practice this means that when the event is fired
        /// multiple connections may be in various conditions. The ConnectionID parameter stores the ID
        /// of the connection, the event is now fired for. See the description of the
        /// &lt;link HttpServer.HttpServer.ConnectionChanged, ConnectionChanged&gt; event for more
        /// information.
        /// 
        /// </remarks>
        public long ConnectionID
        {
            get { return _ConnectionID; }
        }

        /// <summary>
        /// The IP address of the remote client.
        /// </summary>
        /// <remarks>
        /// This parameter contains the IP address supplied by the remote client.
        /// 
        /// </remarks>
        public string RemoteAddress
        {
            get { return _RemoteAddress; }
        }

        /// <summary>
        /// The port of the remote client.
        /// </summary>
        /// <remarks>
        /// This parameter contains the port of the remote client.
        /// 
        /// </remarks>
        public int RemotePort
        {
            get { return _RemotePort; }
        }

        /// <summary>
        /// Creates a new HttpserverConnectEventArgs.
        /// </summary>
        public HttpserverConnectEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the CustomRequest event.
    /// </summary>
    /// <remarks>
    /// This event is fired whenever a request is received that does not belong to any of the types of requests
    /// defined in HTTP standard. Normally this should never happen, but if the clients works with a
    /// server that is known to do something wrong, or supports extended features, this event is that way
    /// to extend the tiny server's functionality limits.
    /// 
    /// </remarks>
    public class HttpserverCustomRequestEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        internal long _ConnectionID;

        internal string _URI;

        /// <summary>
        /// The method text as received. No check here limits it to a known set of methods.
        /// </summary>
        internal string _HTTPMethod;

        /// <summary>
        /// This is the only field the handler can change. A bare new instance holds false.
        /// </summary>
        internal bool _Handled;

        /// <summary>
        /// The ID of the connection which the event is fired for.
        /// </summary>
        /// <remarks>
        /// The ConnectionID uniquely identifies connections in the case when the component is engaged in
        /// handling multiple connections. The ConnectionID parameter will contain the ID of the
        /// connection which the custom HTTP request has been received on. See the description of the
        /// ConnectionChanged event for more information.
        /// 
        /// </remarks>
        public long ConnectionID
        {
            get { return _ConnectionID; }
        }

        /// <summary>
        /// The URI of the received request.
        /// </summary>
        /// <remarks>
        /// This parameter contains the Uniform Resource Identifier specified in the received request.
        /// 
        /// </remarks>
        public string URI
        {
            get { return _URI; }
        }

        /// <summary>
        /// The HTTP method name in the request.
        /// </summary>
        /// <remarks>
        /// This parameter contains the clarifying HTTP method name that was specified by the client in the
        /// request.
        /// 
        /// </remarks>
        public string HTTPMethod
        {
            get { return _HTTPMethod; }
        }

        /// <summary>
        /// Controls whether the request has been fully handled by the event code.
        /// </summary>
        /// <remarks>
        /// If the response to the request has been set in an application in a raised event, this parameter
        /// should be set to true and the response to the client will be sent immediately.
        /// Otherwise, by default, the server will use the settings from
        /// &lt;link HttpServer.HttpServer.AllowedMethods, AllowedMethods&gt; property and automatically respond
        /// to client with corresponding status.
        /// 
        /// </remarks>
        public bool Handled
        {
            // Read back after the handler returns to decide whether the component still has to
            // answer.
            get { return _Handled; }
            set { _Handled = value; }
        }

        /// <summary>
        /// Creates a new HttpserverCustomRequestEventArgs.
        /// </summary>
        public HttpserverCustomRequestEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the Data event.
    /// </summary>
    /// <remarks>
    /// This event is fired when the component receives request body data from remote client. Generally,
    /// body can contain any data that was sent with it, there are no limitations on that.
    /// </remarks>
    public class HttpserverDataEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        internal long _ConnectionID;

        /// <summary>
        /// Stays null until the component assigns it.
        /// </summary>
        internal byte[] _Buffer;

        /// <summary>
        /// The ID of the connection which the event is fired for.
        /// </summary>
        /// <remarks>
        /// The ConnectionID uniquely identifies connections in the case when the component is engaged in
        /// handling multiple connections. The ConnectionID parameter will contain the ID of the
        /// connection on which the decrypted data has arrived. 
        /// See the description of
        /// the &lt;link HttpServer.HttpServer.ConnectionChanged, ConnectionChanged&gt; event for more
        /// information.
        /// 
        /// </remarks>
        public long ConnectionID
        {
            get { return _ConnectionID; }
        }

        /// <summary>
        /// The data received from the remote client.
        /// </summary>
        /// <remarks>
        /// This parameter contains the data received from the remote client.
        /// 
        /// </remarks>
        public byte[] Buffer
        {
            // Returns the stored array itself, not a copy, so changes a handler makes to its
            // elements show through this object. Handlers should expect null on a bare instance.
            get { return _Buffer; }
        }

        /// <summary>
        /// Creates a new HttpserverDataEventArgs.
        /// </summary>
        public HttpserverDataEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the DeleteRequest event.
    /// </summary>
    /// <remarks>
    /// The component fires this event when it receives a DELETE request. The 
    /// Handled parameter can be used to signal whether the query has been processed and a response 
    /// has been sent to the browser.
    /// 
    /// </remarks>
    public class HttpserverDeleteRequestEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        internal long _ConnectionID;

        internal string _URI;

        /// <summary>
        /// This is the handler's output. It stays false unless set.
        /// </summary>
        internal bool _Handled;

        /// <summary>
        /// The ID of the connection which the event is fired for.
        /// </summary>
        /// <remarks>
        /// The ConnectionID uniquely identifies connections in the case when the component is engaged in
        /// handling multiple connections. The ConnectionID parameter will contain the ID of the
        /// connection which the HTTP request has been received on. See the description of the
        /// ConnectionChanged event for more information.
        /// 
        /// </remarks>
        public long ConnectionID
        {
            get { return _ConnectionID; }
        }

        /// <summary>
        /// The URI that the server should delete.
        /// </summary>
        /// <remarks>
        /// This parameter contains the Uniform Resource Identifier that the client is requesting be deleted.
        /// 
        /// </remarks>
        public string URI
        {
            get { return _URI; }
        }

        /// <summary>
        /// Controls whether the request has been fully handled by the event code.
        /// </summary>
        /// <remarks>
        /// This parameter needs to be set to True after the request has been handled and the appropriate
        /// response has been sent to the client. This tells the component that the request was dealt with and
        /// a response was sent. If this parameter is set to False (the default), the server will use the
        /// value of AllowedMethods property setting to respond to the client.
        /// 
        /// </remarks>
        public bool Handled
        {
            // Read back after the handler returns.
            get { return _Handled; }
            set { _Handled = value; }
        }

        /// <summary>
        /// Creates a new HttpserverDeleteRequestEventArgs.
        /// </summary>
        public HttpserverDeleteRequestEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the Disconnect event.
    /// </summary>
    /// <remarks>
    /// The Disconnect event (if any handler is assigned) is fired when a remote client drops a connection.
    /// A connection can be closed by the client explicitly as well as by a network failure.
    /// 
    /// </remarks>
    public class HttpserverDisconnectEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        /// <summary>
        /// This is the only data carried by this event, and handlers cannot change it.
        /// </summary>
        internal long _ConnectionID;

        /// <summary>
        /// The ID of the connection which the event is fired for.
        /// </summary>
        /// <remarks>
        /// The ConnectionID uniquely identifies connections in the case when the component is engaged in
        /// handling multiple connections. The ConnectionID parameter will contain the ID of the
        /// connection that was closed. See the description of the
        /// &lt;link HttpServer.HttpServer.ConnectionChanged, ConnectionChanged&gt; event for more
        /// information.
        /// 
        /// </remarks>
        public long ConnectionID
        {
            get { return _ConnectionID; }
        }

        /// <summary>
        /// Creates a new HttpserverDisconnectEventArgs.
        /// </summary>
        public HttpserverDisconnectEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the Error event.
    /// </summary>
    /// <remarks>
    /// The Error event is fired in case of exceptional condition occurrence inside the encapsulated TCP
    /// server. ErrorCode and Description contain detailed information about the error. ErrorCode 
    /// separately looks like IPPort errors list
    /// </remarks>
    public class HttpserverErrorEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        /// <summary>
        /// Filled in by the component. A bare instance holds 0.
        /// </summary>
        internal long _ConnectionID;

        /// <summary>
        /// An int code with no mapping in this class. Its meaning comes from the component's error
        /// list.
        /// </summary>
        internal int _ErrorCode;

        /// <summary>
        /// Stays null until the component assigns it.
        /// </summary>
        internal string _Description;

        /// <summary>
        /// The ID of the connection which the event is fired for.
        /// </summary>
        /// <remarks>
        /// The ConnectionID uniquely identifies connections in the case when the component is engaged in
        /// handling multiple connections. The ConnectionID parameter will contain the ID of the
        /// connection on which the error has occurred. See the description of the
        /// &lt;link HttpServer.HttpServer.ConnectionChanged, ConnectionChanged&gt; event for more
        /// information.
        /// 
        /// </remarks>
        public long ConnectionID
        {
            get { return _ConnectionID; }
        }

        /// <summary>
        /// Provides errors list.
        /// </summary>
        /// <remarks>
        /// See errors list.
        /// 
        /// </remarks>
        public int ErrorCode
        {
            get { return _ErrorCode; }
        }

        /// <summary>
        /// Description of the error.
        /// </summary>
        /// <remarks>
        /// This parameter contains the textual description of the occurred error. See the
        /// &lt;link HttpServer.HttpServer.ErrorCode, ErrorCode&gt; property for system error codes.
        /// 
        /// </remarks>
        public string Description
        {
            get { return _Description; }
        }

        /// <summary>
        /// Creates a new HttpserverErrorEventArgs.
        /// </summary>
        public HttpserverErrorEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the ExternalSign event.
    /// </summary>
    /// <remarks>
    /// This event is fired in response to possible usage of external DER signatures in 
    /// the client's connection.
    /// 
    /// Whenever the OperationId parameter contains "ExSign" value, the component needs a signature
    /// of the HashAlgorithm hash appropriately encoded (Pars parameter contains padding related parameter list) 
    /// to be placed to SignedData parameter. 
    /// The data to be signed is provided in Data parameter.
    /// If no SignedData parameter is set, the signature operation is treated by the component as failed.
    /// 
    /// </remarks>
    public class HttpserverExternalSignEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        internal long _ConnectionID;

        /// <summary>
        /// Handlers should check this value before acting, since it names the requested operation.
        /// </summary>
        internal string _OperationId;

        internal string _HashAlgorithm;

        /// <summary>
        /// Passed on as one string. This class does not parse it into separate pairs.
        /// </summary>
        internal string _Pars;

        /// <summary>
        /// Carried as a string, not bytes. Its encoding is whatever the component chose.
        /// </summary>
        internal string _Data;

        /// <summary>
        /// This is the handler's result. It stays null unless set, and the component then treats
        /// the signing as failed.
        /// </summary>
        internal string _SignedData;

        /// <summary>
        /// The ID of the connection which the event is fired for.
        /// </summary>
        /// <remarks>
        /// The ConnectionID uniquely identifies connections in the case when the component is engaged in
        /// handling multiple connections. The ConnectionID parameter will contain the ID of the
        /// connection which the signature operation is performed on.
        /// 
        /// </remarks>
        public long ConnectionID
        {
            get { return _ConnectionID; }
        }

        /// <summary>
        /// The type of the operation performed.
        /// </summary>
        /// <remarks>
        /// This parameter contains the type of the requested cryptographic operation. Currently, the operation type will always be "ExSign".
        /// 
        /// </remarks>
        public string OperationId
        {
            get { return _OperationId; }
        }

        /// <summary>
        /// The algorithm used in the operation.
        /// </summary>
        /// <remarks>
        /// This parameter contains the name of the algorithm used in the operation. Currently the algorithm name will always be "", which means "hash only".
        /// 
        /// </remarks>
        public string HashAlgorithm
        {
            get { return _HashAlgorithm; }
        }

        /// <summary>
        /// The parameters used with the operation.
        /// </summary>
        /// <remarks>
        /// This parameter contains the name-value pair array listing the extra parameters and padding type
        /// used in this operation.
        /// 
        /// </remarks>
        public string Pars
        {
            get { return _Pars; }
        }

        /// <summary>
        /// Data to be hashed.
        /// </summary>
        /// <remarks>
        /// This parameter contains the data to be hashed.
        /// 
        /// </remarks>
        public string Data
        {
            get { return _Data; }
        }

        /// <summary>
        /// Signature performed by the function.
        /// </summary>
        /// <remarks>
        /// This parameter contains the signature performed by the function.
        /// 
        /// </remarks>
        public string SignedData
        {
            // The component reads this back after the handler returns.
            get { return _SignedData; }
            set { _SignedData = value; }
        }

        /// <summary>
        /// Creates a new HttpserverExternalSignEventArgs.
        /// </summary>
        public HttpserverExternalSignEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the FileError event.
    /// </summary>
    /// <remarks>
    /// This event is fired in response to a file-access error.
    /// </remarks>
    public class HttpserverFileErrorEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        internal long _ConnectionID;

        /// <summary>
        /// The path as the component reported it. Handlers can only read it.
        /// </summary>
        internal string _FileName;

        /// <summary>
        /// An int code with no mapping in this class.
        /// </summary>
        internal int _ErrorCode;

        /// <summary>
        /// The ID of the connection which the event is fired for.
        /// </summary>
        /// <remarks>
        /// The ConnectionID uniquely identifies connections in the case when the component is engaged in
        /// handling multiple connections. The ConnectionID parameter will contain the ID of the
        /// connection which the file error occurred on. See the description of the
        /// ConnectionChanged event for more information.
        /// 
        /// </remarks>
        public long ConnectionID
        {
            get { return _ConnectionID; }
        }

        /// <summary>
        /// The name of the file that caused the error.
        /// </summary>
        /// <remarks>
        /// This parameter contains the full path and filename which caused the error event to fire.
        /// 
        /// </remarks>
        public string FileName
        {
            get { return _FileName; }
        }

        /// <summary>
        /// The type of file error that was reported.
        /// </summary>
        /// <remarks>
        /// This parameter describes the details of the file error that occurred.
        /// 
        /// </remarks>
        public int ErrorCode
        {
            get { return _ErrorCode; }
        }

        /// <summary>
        /// Creates a new HttpserverFileErrorEventArgs.
        /// </summary>
        public HttpserverFileErrorEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the GetRequest event.
    /// </summary>
    /// <remarks>
    /// The component fires this event when it receives a GET request. The 
    /// Handled parameter can be used to signal whether the query has been processed and a response 
    /// has been sent to the browser.
    /// 
    /// </remarks>
    public class HttpserverGetRequestEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        internal long _ConnectionID;

        /// <summary>
        /// The URI as received. This class does not decode or normalise it.
        /// </summary>
        internal string _URI;

        /// <summary>
        /// This is the handler's output. It stays false unless set.
        /// </summary>
        internal bool _Handled;

        /// <summary>
        /// The ID of the connection which the event is fired for.
        /// </summary>
        /// <remarks>
        /// The ConnectionID uniquely identifies connections in the case when the component is engaged in
        /// handling multiple connections. The ConnectionID parameter will contain the ID of the
        /// connection which the HTTP request has been received on. See the description of the
        /// ConnectionChanged event for more information.
        /// 
        /// </remarks>
        public long ConnectionID
        {
            get { return _ConnectionID; }
        }

        /// <summary>
        /// The URI for which the server should return a document.
        /// </summary>
        /// <remarks>
        /// This parameter contains the Uniform Resource Identifier that the client is requesting a document
        /// for.
        /// 
        /// </remarks>
        public string URI
        {
            get { return _URI; }
        }

        /// <summary>
        /// Controls whether the request has been fully handled by the event code.
        /// </summary>
        /// <remarks>
        /// This parameter needs to be set to True after the request has been handled and the appropriate
        /// response has been sent to the client. This tells the component that the request was dealt with and
        /// a response was sent. If this parameter is set to False (the default), the server will use the
        /// value of the &lt;link HttpServer.HttpServer.AllowedMethods, AllowedMethods&gt; property setting
        /// to respond to the client.
        /// 
        /// </remarks>
        public bool Handled
        {
            // Read back after the handler returns. If it is false, the component answers the
            // request itself.
            get { return _Handled; }
            set { _Handled = value; }
        }

        /// <summary>
        /// Creates a new HttpserverGetRequestEventArgs.
        /// </summary>
        public HttpserverGetRequestEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the HeadRequest event.
    /// </summary>
    /// <remarks>
    /// The component fires this event when it receives a HEAD request. The 
    /// Handled parameter can be used to signal whether the query has been processed and a response 
    /// has been sent to the browser.
    /// 
    /// </remarks>
    public class HttpserverHeadRequestEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        internal long _ConnectionID;

        internal string _URI;

        /// <summary>
        /// This is the handler's output. It stays false unless set.
        /// </summary>
        internal bool _Handled;

        /// <summary>
        /// The ID of the connection which the event is fired for.
        /// </summary>
        /// <remarks>
        /// The ConnectionID uniquely identifies connections in the case when the component is engaged in
        /// handling multiple connections. The ConnectionID parameter will contain the ID of the
        /// connection which the HTTP request has been received on. See the description of the
        /// ConnectionChanged event for more information.
        /// 
        /// </remarks>
        public long ConnectionID
        {
            get { return _ConnectionID; }
        }

        /// <summary>
        /// The URI that the server should return the header for.
        /// </summary>
        /// <remarks>
        /// This parameter contains the Uniform Resource Identifier that the client is requesting the header
        /// for.
        /// 
        /// </remarks>
        public string URI
        {
            get { return _URI; }
        }

        /// <summary>
        /// Controls whether the request has been fully handled by the event code.
        /// </summary>
        /// <remarks>
        /// This parameter needs to be set to True after the request has been handled and the appropriate
        /// response has been sent to the client. This tells the component that the request was dealt with and
        /// a response was sent. If this parameter is set to False (the default), the server will use the
        /// value of AllowedMethods property setting to respond to the client.
        /// 
        /// </remarks>
        public bool Handled
        {
            // Read back after the handler returns.
            get { return _Handled; }
            set { _Handled = value; }
        }

        /// <summary>
        /// Creates a new HttpserverHeadRequestEventArgs.
        /// </summary>
        public HttpserverHeadRequestEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the Notification event.
    /// </summary>
    /// <remarks>
    /// This event is fired when a notification comes from the server.
    /// </remarks>
    public class HttpserverNotificationEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        /// <summary>
        /// This event has no ConnectionID, so a notification is not tied to one connection through
        /// these args.
        /// </summary>
        internal string _EventID;

        /// <summary>
        /// Free text with no structure imposed by this class.
        /// </summary>
        internal string _EventParam;

        /// <summary>
        /// The unique notification ID.
        /// </summary>
        /// <remarks>
        /// This value is unique identifier of the certain notification.
        /// 
        /// </remarks>
        public string EventID
        {
            get { return _EventID; }
        }

        /// <summary>
        /// Notification text value.
        /// </summary>
        /// <remarks>
        /// This text value describes the certain notification.
        /// 
        /// </remarks>
        public string EventParam
        {
            get { return _EventParam; }
        }

        /// <summary>
        /// Creates a new HttpserverNotificationEventArgs.
        /// </summary>
        public HttpserverNotificationEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the OptionsRequest event.
    /// </summary>
    /// <remarks>
    /// The component fires this event when it receives a OPTIONS request. The 
    /// Handled parameter can be used to signal whether the query has been processed and a response 
    /// has been sent to the browser.
    /// 
    /// </remarks>
    public class HttpserverOptionsRequestEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        internal long _ConnectionID;

        internal string _URI;

        /// <summary>
        /// This is the handler's output. It stays false unless set.
        /// </summary>
        internal bool _Handled;

        /// <summary>
        /// The ID of the connection which the event is fired for.
        /// </summary>
        /// <remarks>
        /// The ConnectionID uniquely identifies connections in the case when the component is engaged in
        /// handling multiple connections. The ConnectionID parameter will contain the ID of the
        /// connection which the HTTP request has been received on. See the description of the
        /// ConnectionChanged event for more information.
        /// 
        /// </remarks>
        public long ConnectionID
        {
            get { return _ConnectionID; }
        }

        /// <summary>
        /// The URI that the client is making an options request for.
        /// </summary>
        /// <remarks>
        /// This parameter contains the URI given in the request by the client.
        /// 
        /// </remarks>
        public string URI
        {
            get { return _URI; }
        }

        /// <summary>
        /// Controls whether the request has been fully handled by the event code.
        /// </summary>
        /// <remarks>
        /// This parameter needs to be set to True after the request has been handled and the appropriate
        /// response has been sent to the client. This tells the component that the request was dealt with and
        /// a response was sent. If this parameter is set to False (the default), the server will send
        /// values of AllowedMethods property to the client.
        /// 
        /// </remarks>
        public bool Handled
        {
            // Read back after the handler returns.
            get { return _Handled; }
            set { _Handled = value; }
        }

        /// <summary>
        /// Creates a new HttpserverOptionsRequestEventArgs.
        /// </summary>
        public HttpserverOptionsRequestEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the PatchRequest event.
    /// </summary>
    /// <remarks>
    /// The component fires this event when it receives a PATCH request. The 
    /// Handled parameter can be used to signal whether the query has been processed and a response 
    /// has been sent to the browser.
    /// 
    /// </remarks>
    public class HttpserverPatchRequestEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        internal long _ConnectionID;

        internal string _URI;

        /// <summary>
        /// This is the handler's output. It stays false unless set.
        /// </summary>
        internal bool _Handled;

        /// <summary>
        /// The ID of the connection which the event is fired for.
        /// </summary>
        /// <remarks>
        /// The ConnectionID uniquely identifies connections in the case when the component is engaged in
        /// handling multiple connections. The ConnectionID parameter will contain the ID of the
        /// connection which the HTTP request has been received on. See the description of the
        /// ConnectionChanged event for more information.
        /// 
        /// </remarks>
        public long ConnectionID
        {
            get { return _ConnectionID; }
        }

        /// <summary>
        /// The URI that the client is making a patch request for.
        /// </summary>
        /// <remarks>
        /// This parameter contains the URI given in the request by the client.
        /// 
        /// </remarks>
        public string URI
        {
            get { return _URI; }
        }

        /// <summary>
        /// Controls whether the request has been fully handled by the event code.
        /// </summary>
        /// <remarks>
        /// This parameter needs to be set to True after the request has been handled and the appropriate
        /// response has been sent to the client. This tells the component that the request was dealt with and
        /// a response was sent. If this parameter is set to False (the default), the server will use the
        /// value of AllowedMethods property setting to respond to the client.
        /// 
        /// </remarks>
        public bool Handled
        {
            // Read back after the handler returns.
            get { return _Handled; }
            set { _Handled = value; }
        }

        /// <summary>
        /// Creates a new HttpserverPatchRequestEventArgs.
        /// </summary>
        public HttpserverPatchRequestEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the PostRequest event.
    /// </summary>
    /// <remarks>
    /// The component fires this event when it receives a POST request. The 
    /// Handled parameter can be used to signal whether the query has been processed and a response 
    /// has been sent to the browser.
    /// 
    /// </remarks>
    public class HttpserverPostRequestEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        internal long _ConnectionID;

        internal string _URI;

        /// <summary>
        /// This is the handler's output. It stays false unless set.
        /// </summary>
        internal bool _Handled;

        /// <summary>
        /// The ID of the connection which the event is fired for.
        /// </summary>
        /// <remarks>
        /// The ConnectionID uniquely identifies connections in the case when the component is engaged in
        /// handling multiple connections. The ConnectionID parameter will contain the ID of the
        /// connection which the HTTP request has been received on. See the description of the
        /// ConnectionChanged event for more information.
        /// 
        /// </remarks>
        public long ConnectionID
        {
            get { return _ConnectionID; }
        }

        /// <summary>
        /// The URI that the client is sending data to.
        /// </summary>
        /// <remarks>
        /// This parameter contains the name of the fill-out form or CGI script who's URI the client is posting
        /// data to. The server can process this data and return a response.
        /// 
        /// </remarks>
        public string URI
        {
            get { return _URI; }
        }

        /// <summary>
        /// Controls whether the request has been fully handled by the event code.
        /// </summary>
        /// <remarks>
        /// This parameter needs to be set to True after the request has been handled and the appropriate
        /// response has been sent to the client. This tells the component that the request was dealt with and
        /// a response was sent. If this parameter is set to False (the default), the server will use the
        /// value of AllowedMethods property setting to respond to the client.
        /// 
        /// </remarks>
        public bool Handled
        {
            // Read back after the handler returns.
            get { return _Handled; }
            set { _Handled = value; }
        }

        /// <summary>
        /// Creates a new HttpserverPostRequestEventArgs.
        /// </summary>
        public HttpserverPostRequestEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the PutRequest event.
    /// </summary>
    /// <remarks>
    /// The component fires this event when it receives a PUT request. The 
    /// Handled parameter can be used to signal whether the query has been processed and a response 
    /// has been sent to the browser.
    /// 
    /// </remarks>
    public class HttpserverPutRequestEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        internal long _ConnectionID;

        internal string _URI;

        /// <summary>
        /// This is the handler's output. It stays false unless set.
        /// </summary>
        internal bool _Handled;

        /// <summary>
        /// The ID of the connection which the event is fired for.
        /// </summary>
        /// <remarks>
        /// The ConnectionID uniquely identifies connections in the case when the component is engaged in
        /// handling multiple connections. The ConnectionID parameter will contain the ID of the
        /// connection which the HTTP request has been received on. See the description of the
        /// ConnectionChanged event for more information.
        /// 
        /// </remarks>
        public long ConnectionID
        {
            get { return _ConnectionID; }
        }

        /// <summary>
        /// The URI that the client is sending data to.
        /// </summary>
        /// <remarks>
        /// This parameter contains the Uniform Resource Identifier that the client is sending data to, the
        /// server can process this data and return a response.
        /// 
        /// </remarks>
        public string URI
        {
            get { return _URI; }
        }

        /// <summary>
        /// Controls whether the request has been fully handled by the event code.
        /// </summary>
        /// <remarks>
        /// This parameter needs to be set to True after the request has been handled and the appropriate
        /// response has been sent to the client. This tells the component that the request was dealt with and
        /// a response was sent. If this parameter is set to False (the default), the server will use the
        /// value of AllowedMethods property setting to respond to the client.
        /// 
        /// </remarks>
        public bool Handled
        {
            // Read back after the handler returns.
            get { return _Handled; }
            set { _Handled = value; }
        }

        /// <summary>
        /// Creates a new HttpserverPutRequestEventArgs.
        /// </summary>
        public HttpserverPutRequestEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the TLSEstablished event.
    /// </summary>
    /// <remarks>
    /// [HTTPS server only] The event is generated when the server successfully completes TLS
    /// handshake with a remote client.
    /// 
    /// </remarks>
    public class HttpserverTLSEstablishedEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        /// <summary>
        /// This is the only data carried by this event, and handlers cannot change it.
        /// </summary>
        internal long _ConnectionID;

        /// <summary>
        /// The ID of the connection which the event is fired for.
        /// </summary>
        /// <remarks>
        /// The ConnectionID uniquely identifies connections in the case when the component is engaged in
        /// handling multiple connections. The ConnectionID parameter will contain the ID of the
        /// connection on which the TLS session has been established. See the description of the
        /// ConnectionChanged event for more information.
        /// 
        /// </remarks>
        public long ConnectionID
        {
            get { return _ConnectionID; }
        }

        /// <summary>
        /// Creates a new HttpserverTLSEstablishedEventArgs.
        /// </summary>
        public HttpserverTLSEstablishedEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the TLSPSK event.
    /// </summary>
    /// <remarks>
    /// [HTTPS server only] The server fires this event once it receives a client hello message with a 
    /// PSK identity populated.
    /// 
    /// The identity string is available in the Identity parameter, a PSK that matches it must be placed 
    /// in the PSK parameter as a hex string. 
    /// Upon connecting the application can optionally lock the usage of PSK ciphersuite by setting the 
    /// Ciphersuite parameter to an acceptable SecureBlackbox ciphersuite value.
    ///</remarks>
    public class HttpserverTLSPSKEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        internal long _ConnectionID;

        /// <summary>
        /// The identity as received from the client. Handlers can only read it.
        /// </summary>
        internal string _Identity;

        /// <summary>
        /// This is the handler's output, a hex string. It stays null unless set. This class does
        /// not check that the text is valid hex.
        /// </summary>
        internal string _PSK;

        /// <summary>
        /// This is an optional output. It is not checked here against known ciphersuite names.
        /// </summary>
        internal string _Ciphersuite;

        /// <summary>
        /// The ID of the connection which the event is fired for.
        /// </summary>
        /// <remarks>
        /// The ConnectionID uniquely identifies connections in the case when the component is engaged in
        /// handling multiple connections. The ConnectionID parameter will contain the ID of the
        /// connection which the PSK session is being established on. See the description of the
        /// ConnectionChanged event for more information.
        /// 
        /// </remarks>
        public long ConnectionID
        {
            get { return _ConnectionID; }
        }

        /// <summary>
        /// The identity string of the client.
        /// </summary>
        /// <remarks>
        /// This parameter contains the identity string supplied by the remote client.
        /// 
        /// </remarks>
        public string Identity
        {
            get { return _Identity; }
        }

        /// <summary>
        /// The PSK used with ciphersuite in a hexademical format.
        /// </summary>
        /// <remarks>
        /// This parameter contains the key supplied by the application. It can be used by the
        /// server in the ciphersuite.
        /// 
        /// </remarks>
        public string PSK
        {
            // The component reads this back after the handler returns.
            get { return _PSK; }
            set { _PSK = value; }
        }

        /// <summary>
        /// The ciphersuite to be used with this PSK.
        /// </summary>
        /// <remarks>
        /// This parameter contains the ciphersuite to be used with this PSK and identity.
        /// 
        /// </remarks>
        public string Ciphersuite
        {
            // The component reads this back after the handler returns, if the handler set it.
            get { return _Ciphersuite; }
            set { _Ciphersuite = value; }
        }

        /// <summary>
        /// Creates a new HttpserverTLSPSKEventArgs.
        /// </summary>
        public HttpserverTLSPSKEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the TLSShutdown event.
    /// </summary>
    /// <remarks>
    /// [HTTPS server only] The event is generated when the server receives the TLS session termination
    /// notification from the remote client.
    /// 
    /// </remarks>
    public class HttpserverTLSShutdownEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        /// <summary>
        /// This is the only data carried by this event, and handlers cannot change it.
        /// </summary>
        internal long _ConnectionID;

        /// <summary>
        /// The ID of the connection which the event is fired for.
        /// </summary>
        /// <remarks>
        /// The ConnectionID uniquely identifies connections in the case when the component is engaged in
        /// handling multiple connections. The ConnectionID parameter will contain the ID of the
        /// connection on which the TLS session has been shut down. See the description of the
        /// ConnectionChanged event for more information.
        /// 
        /// </remarks>
        public long ConnectionID
        {
            get { return _ConnectionID; }
        }

        /// <summary>
        /// Creates a new HttpserverTLSShutdownEventArgs.
        /// </summary>
        public HttpserverTLSShutdownEventArgs()
            : base()
        {
        }


    }

    /// <summary>
    /// Provides data for the TraceRequest event.
    /// </summary>
    /// <remarks>
    /// The component fires this event when it receives a TRACE request. The 
    /// Handled parameter can be used to signal whether the query has been processed and a response 
    /// has been sent to the browser.
    /// 
    /// </remarks>
    public class HttpserverTraceRequestEventArgs : EventArgs
    {

        /// <summary>
        /// Internal and never exposed, so handlers cannot see the charset for this event.
        /// </summary>
        internal string Charset;

        internal long _ConnectionID;

        internal string _URI;

        /// <summary>
        /// This is the handler's output. It stays false unless set.
        /// </summary>
        internal bool _Handled;

        /// <summary>
        /// The ID of the connection which the event is fired for.
        /// </summary>
        /// <remarks>
        /// The ConnectionID uniquely identifies connections in the case when the component is engaged in
        /// handling multiple connections. The ConnectionID parameter will contain the ID of the
        /// connection which the HTTP request has been received on. See the description of the
        /// ConnectionChanged event for more information.
        /// 
        /// </remarks>
        public long ConnectionID
        {
            get { return _ConnectionID; }
        }

        /// <summary>
        /// The URI that the client is making a trace request for.
        /// </summary>
        /// <remarks>
        /// This parameter contains the URI given in the request by the client.
        /// 
        /// </remarks>
        public string URI
        {
            get { return _URI; }
        }

        /// <summary>
        /// Controls whether the request has been fully handled by the event code.
        /// </summary>
        /// <remarks>
        /// This parameter needs to be set to True after the request has been handled and the appropriate
        /// response has been sent to the client. This tells the component that the request was dealt with and
        /// a response was sent. If this parameter is set to False (the default), the server will use the
        /// HttpResponseMessage to send a response to the client containing the request headers in the message.
        /// 
        /// </remarks>
        public bool Handled
        {
            // Read back after the handler returns. If it is false, the component builds the echo
            // response itself.
            get { return _Handled; }
            set { _Handled = value; }
        }

        /// <summary>
        /// Creates a new HttpserverTraceRequestEventArgs.
        /// </summary>
        public HttpserverTraceRequestEventArgs()
            : base()
        {
        }


    }

	/// <summary>
	/// Provides data for the AsyncCompleted event.
	/// </summary>
	public class HttpserverAsyncCompletedEventArgs : EventArgs
	{
		/// <summary>
		/// This class has no Charset or ConnectionID, so the result is not tied to one connection
		/// through these args.
		/// </summary>
		internal int _ErrorCode;
		/// <summary>
		/// Stays null until the component assigns it.
		/// </summary>
		internal string _Description;

		/// <summary>
		/// Status code message.
		/// </summary>
		public int ErrorCode 
		{
			// Read-only for handlers. A bare instance holds 0.
			get { return this._ErrorCode; }
		}

		/// <summary>
		/// The description of the status code received from the remote host.
		/// </summary>
		public string Description 
		{
			get { return this._Description; }
		}
		

		/// <summary>
		/// Creates a new HttpserverAsyncCompletedEventArgs.
		/// </summary>
		public HttpserverAsyncCompletedEventArgs() : base() {
		}

	}
	#endregion
}
