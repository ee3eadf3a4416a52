/*
 * Event-argument classes each carry the values of one server event in internal fields, which code
 * in the same assembly fills and handlers read through get-only properties. Three properties also
 * have setters: Charset on the intercept args, Accept, and SignedData. A handler can therefore
 * write a value back into the same object it received. Every class except the async-completed one
 * holds an internal charset string, but only the intercept args expose it publicly. None of the
 * classes declares a constructor or any logic beyond field access.
 */
using System;
namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// Obj is typed object, so a handler must cast it to whatever the operation identified by OpId
    /// and Id supplies.
    /// </summary>
    public class SamlspserverSupercoreInterceptEventArgs : System.EventArgs {
        internal string _charset;
        public int OpId { get { return _opId; } }
        internal int _opId;
        public string Id { get { return _id; } }
        internal string _id;
        public object Obj { get { return _obj; } }
        internal object _obj;
        /// <summary>
        /// Public read-write wrapper over the internal _charset field, unlike the other classes,
        /// which keep Charset internal.
        /// </summary>
        public string Charset { get { return _charset; } set { _charset = value; } }
    }
    public class SamlspserverAcceptEventArgs : System.EventArgs {
        internal string Charset;
        public string RemoteAddress { get { return _RemoteAddress; } }
        internal string _RemoteAddress;
        public int RemotePort { get { return _RemotePort; } }
        internal int _RemotePort;
        /// <summary>
        /// The bool field defaults to false, so a connection stays refused unless assembly code or
        /// a handler sets Accept to true.
        /// </summary>
        public bool Accept { get { return _Accept; } set { _Accept = value; } }
        internal bool _Accept;
    }
    public class SamlspserverConnectEventArgs : System.EventArgs {
        internal string Charset;
        public long ConnectionId { get { return _ConnectionId; } }
        internal long _ConnectionId;
        public string RemoteAddress { get { return _RemoteAddress; } }
        internal string _RemoteAddress;
        public int RemotePort { get { return _RemotePort; } }
        internal int _RemotePort;
    }
    public class SamlspserverDisconnectEventArgs : System.EventArgs {
        internal string Charset;
        /// <summary>
        /// Spelled ConnectionID here but ConnectionId in the connect args, so callers must use each
        /// class's own casing.
        /// </summary>
        public long ConnectionID { get { return _ConnectionID; } }
        internal long _ConnectionID;
    }
    public class SamlspserverErrorEventArgs : System.EventArgs {
        internal string Charset;
        public int ErrorCode { get { return _ErrorCode; } }
        internal int _ErrorCode;
        public string Description { get { return _Description; } }
        internal string _Description;
    }
    public class SamlspserverExternalSignEventArgs : System.EventArgs {
        internal string Charset;
        public long ConnectionID { get { return _ConnectionID; } }
        internal long _ConnectionID;
        public string OperationId { get { return _OperationId; } }
        internal string _OperationId;
        public string HashAlgorithm { get { return _HashAlgorithm; } }
        internal string _HashAlgorithm;
        public string Pars { get { return _Pars; } }
        internal string _Pars;
        public string Data { get { return _Data; } }
        internal string _Data;
        /// <summary>
        /// The only writable member here; the other five properties carry inputs that a handler can
        /// read but not replace.
        /// </summary>
        public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
        internal string _SignedData;
    }
    public class SamlspserverNotificationEventArgs : System.EventArgs {
        internal string Charset;
        public string EventID { get { return _EventID; } }
        internal string _EventID;
        public string EventParam { get { return _EventParam; } }
        internal string _EventParam;
    }
    public class SamlspserverSessionClosedEventArgs : System.EventArgs {
        internal string Charset;
        public long ConnectionID { get { return _ConnectionID; } }
        internal long _ConnectionID;
    }
    public class SamlspserverSessionEstablishedEventArgs : System.EventArgs {
        internal string Charset;
        public long ConnectionID { get { return _ConnectionID; } }
        internal long _ConnectionID;
        public string Username { get { return _Username; } }
        internal string _Username;
    }
    /// <summary>
    /// Unlike the other argument classes, this one has no Charset field, only an error code and a
    /// description.
    /// </summary>
    public class SamlspserverAsyncCompletedEventArgs : System.EventArgs
    {
        public int ErrorCode { get { return _ErrorCode; } }
        internal int _ErrorCode;
        public string Description { get { return _Description; } }
        internal string _Description;
    }
}
