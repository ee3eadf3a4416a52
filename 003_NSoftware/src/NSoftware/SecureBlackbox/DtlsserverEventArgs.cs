/*
 * Holds the data handed to the server's event handlers, one EventArgs subclass per event kind.
 * Every field is internal, so only code inside this assembly can fill them, and handlers read them
 * through getters. A handful of properties also have setters (Accept, SignedData, PSK, Ciphersuite
 * and the intercept Charset), which lets a handler write a value back onto the same instance. Each
 * constructor takes no arguments and leaves fields at their defaults: null strings and arrays,
 * zero numbers and false flags.
 */
namespace nsoftware.SecureBlackbox {
    using System;
    using System.ComponentModel;

    #region DtlsserverSupercoreInterceptEventArgs
	/// <summary>
	/// Generic interception record made of an integer operation code, a string id and an untyped
	/// object, plus a charset that a handler may read or replace.
	/// </summary>
	public class DtlsserverSupercoreInterceptEventArgs: EventArgs {
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;

		public int OpId {
			get { return _opId; }
		}
		public string Id {
			get { return _id; }
		}
		public object Obj {
			get { return _obj; }
		}
		/// <summary>
		/// The other classes keep Charset as a bare internal field, but this one exposes it
		/// publicly with a setter.
		/// </summary>
		public string Charset {
			get { return _charset; }
			set { _charset = value; }
		}
		public DtlsserverSupercoreInterceptEventArgs() {}
	}
    #endregion

    #region DtlsserverAcceptEventArgs
	/// <summary>
	/// Carries no ConnectionID, so the peer is identified only by its address and port.
	/// </summary>
	public class DtlsserverAcceptEventArgs: EventArgs {
		internal string Charset;
		internal string _RemoteAddress;
		internal int _RemotePort;
		internal bool _Accept;
		public string RemoteAddress {
			get { return (string)_RemoteAddress; }
		}
		public int RemotePort {
			get { return (int)_RemotePort; }
		}
		/// <summary>
		/// Starts as false after construction, so a handler that never sets it leaves the value
		/// false.
		/// </summary>
		public bool Accept {
			get { return (bool)_Accept; }
			set { _Accept = value; }
		}
        public DtlsserverAcceptEventArgs() { }
	}
    #endregion

    #region DtlsserverCertificateValidateEventArgs
	/// <summary>
	/// The only data is the connection id and a writable Accept flag, and that flag also defaults
	/// to false.
	/// </summary>
	public class DtlsserverCertificateValidateEventArgs: EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		internal bool _Accept;
		public long ConnectionID {
			get { return (long)_ConnectionID; }
		}
		public bool Accept {
			get { return (bool)_Accept; }
			set { _Accept = value; }
		}
        public DtlsserverCertificateValidateEventArgs() { }
	}
    #endregion

    #region DtlsserverDataEventArgs
	public class DtlsserverDataEventArgs: EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		internal byte[] _Buffer;
		public long ConnectionID {
			get { return (long)_ConnectionID; }
		}
		/// <summary>
		/// Returns the stored array itself rather than a copy, so changing its bytes changes the
		/// value held by this instance.
		/// </summary>
		public byte[] Buffer {
			get { return (byte[])_Buffer; }
		}
        public DtlsserverDataEventArgs() { }
	}
    #endregion

    #region DtlsserverErrorEventArgs
	public class DtlsserverErrorEventArgs: EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		internal int _ErrorCode;
		internal string _Description;
		public long ConnectionID {
			get { return (long)_ConnectionID; }
		}
		public int ErrorCode {
			get { return (int)_ErrorCode; }
		}
		public string Description {
			get { return (string)_Description; }
		}
        public DtlsserverErrorEventArgs() { }
	}
    #endregion

    #region DtlsserverExternalSignEventArgs
	/// <summary>
	/// Every input describing the signing request is read-only, and SignedData is the single member
	/// a handler can write.
	/// </summary>
	public class DtlsserverExternalSignEventArgs: EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		internal string _OperationId;
		internal string _HashAlgorithm;
		internal string _Pars;
		internal string _Data;
		internal string _SignedData;
		public long ConnectionID {
			get { return (long)_ConnectionID; }
		}
		public string OperationId {
			get { return (string)_OperationId; }
		}
		public string HashAlgorithm {
			get { return (string)_HashAlgorithm; }
		}
		public string Pars {
			get { return (string)_Pars; }
		}
		public string Data {
			get { return (string)_Data; }
		}
		/// <summary>
		/// Remains null unless a handler assigns it.
		/// </summary>
		public string SignedData {
			get { return (string)_SignedData; }
			set { _SignedData = value; }
		}
        public DtlsserverExternalSignEventArgs() { }
	}
    #endregion

    #region DtlsserverNotificationEventArgs
	/// <summary>
	/// Not tied to a connection: it holds only two opaque strings, an event id and its parameter.
	/// </summary>
	public class DtlsserverNotificationEventArgs: EventArgs {
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;
		public string EventID {
			get { return (string)_EventID; }
		}
		public string EventParam {
			get { return (string)_EventParam; }
		}
        public DtlsserverNotificationEventArgs() { }
	}
    #endregion

    #region DtlsserverTLSEstablishedEventArgs
	public class DtlsserverTLSEstablishedEventArgs: EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		public long ConnectionID {
			get { return (long)_ConnectionID; }
		}
        public DtlsserverTLSEstablishedEventArgs() { }
	}
    #endregion

    #region DtlsserverTLSPSKEventArgs
	/// <summary>
	/// Identity is read-only, while PSK and Ciphersuite both have setters and start as null.
	/// </summary>
	public class DtlsserverTLSPSKEventArgs: EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		internal string _Identity;
		internal string _PSK;
		internal string _Ciphersuite;
		public long ConnectionID {
			get { return (long)_ConnectionID; }
		}
		public string Identity {
			get { return (string)_Identity; }
		}
		public string PSK {
			get { return (string)_PSK; }
			set { _PSK = value; }
		}
		public string Ciphersuite {
			get { return (string)_Ciphersuite; }
			set { _Ciphersuite = value; }
		}
        public DtlsserverTLSPSKEventArgs() { }
	}
    #endregion

    #region DtlsserverTLSShutdownEventArgs
	public class DtlsserverTLSShutdownEventArgs: EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		public long ConnectionID {
			get { return (long)_ConnectionID; }
		}
        public DtlsserverTLSShutdownEventArgs() { }
	}
    #endregion

    #region DtlsserverAsyncCompletedEventArgs
	/// <summary>
	/// Unlike the other classes, this one has no Charset field and no connection id; it holds only
	/// an error code and a description.
	/// </summary>
	public class DtlsserverAsyncCompletedEventArgs: EventArgs {
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode {
			get { return (int)_ErrorCode; }
		}
		public string Description {
			get { return (string)_Description; }
		}
        public DtlsserverAsyncCompletedEventArgs() { }
	}
    #endregion
}
