/*
 * Holds the argument objects passed to the server component's event handlers: one class per event,
 * plus a generic intercept class and an async-completion class. Each class keeps its data in
 * internal fields, so only code in this assembly fills them, and exposes that data through public
 * properties. Most properties are read-only. The few with setters (Accept, Allow, SignedData,
 * Available, Used, PSK, Ciphersuite and the intercept Charset) are the values a handler can change
 * on the instance it receives. Every class except the async-completion one has a Charset string,
 * and only the intercept class makes it public.
 */
using System;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Generic carrier for an integer operation number, a string id and an untyped object. A handler
  /// must cast Obj itself, and Obj is null unless _obj was set before the event was raised.
  /// </summary>
  public class WebdavserverSupercoreInterceptEventArgs : EventArgs {
    /// <summary>
    /// Backs the public Charset property below, so unlike the Charset fields in the other classes,
    /// code outside the assembly can read and write it.
    /// </summary>
    internal String  _charset;

    internal int _opId;
    public int OpId { get { return _opId; } }

    internal String _id;
    public String Id { get { return _id; } }

    internal Object _obj;
    public Object Obj { get { return _obj; } }

    public String Charset {
      get { return _charset; }
      set { _charset = value; }
    }

    public WebdavserverSupercoreInterceptEventArgs() { }
  }

  /// <summary>
  /// Carries no ConnectionID, only the remote address and port. Accept is the handler's answer and
  /// reads false on a new instance unless _Accept was set first.
  /// </summary>
  public class WebdavserverAcceptEventArgs : EventArgs {
    /// <summary>
    /// Internal with no property, so handlers cannot read the charset in this class or in the
    /// classes that follow.
    /// </summary>
    internal String  Charset;

    internal String _RemoteAddress;
    public String RemoteAddress { get { return _RemoteAddress; } }

    internal int _RemotePort;
    public int RemotePort { get { return _RemotePort; } }

    internal bool _Accept;
    public bool Accept { get { return _Accept; } set { _Accept = value; } }

    public WebdavserverAcceptEventArgs() { }
  }

  /// <summary>
  /// The password reaches the handler as a plain string through a public getter. Allow is the only
  /// writable member and starts false on a new instance.
  /// </summary>
  public class WebdavserverAuthAttemptEventArgs : EventArgs {
    internal String  Charset;

    internal long _ConnectionID;
    public long ConnectionID { get { return _ConnectionID; } }

    internal String _Username;
    public String Username { get { return _Username; } }

    internal String _Password;
    public String Password { get { return _Password; } }

    internal bool _Allow;
    public bool Allow { get { return _Allow; } set { _Allow = value; } }

    public WebdavserverAuthAttemptEventArgs() { }
  }

  /// <summary>
  /// Exposes the request method and URL read-only. Only Accept can be changed, and it defaults to
  /// false.
  /// </summary>
  public class WebdavserverBeforeRequestEventArgs : EventArgs {
    internal String  Charset;

    internal long _ConnectionID;
    public long ConnectionID { get { return _ConnectionID; } }

    internal String _HTTPMethod;
    public String HTTPMethod { get { return _HTTPMethod; } }

    internal String _URL;
    public String URL { get { return _URL; } }

    internal bool _Accept;
    public bool Accept { get { return _Accept; } set { _Accept = value; } }

    public WebdavserverBeforeRequestEventArgs() { }
  }

  /// <summary>
  /// Holds nothing but the connection ID and a writable Accept flag, which starts false.
  /// </summary>
  public class WebdavserverCertificateValidateEventArgs : EventArgs {
    internal String  Charset;

    internal long _ConnectionID;
    public long ConnectionID { get { return _ConnectionID; } }

    internal bool _Accept;
    public bool Accept { get { return _Accept; } set { _Accept = value; } }

    public WebdavserverCertificateValidateEventArgs() { }
  }

  /// <summary>
  /// Pairs the connection ID with the remote endpoint, which the accept event reports without any
  /// ID.
  /// </summary>
  public class WebdavserverConnectEventArgs : EventArgs {
    internal String  Charset;

    internal long _ConnectionID;
    public long ConnectionID { get { return _ConnectionID; } }

    internal String _RemoteAddress;
    public String RemoteAddress { get { return _RemoteAddress; } }

    internal int _RemotePort;
    public int RemotePort { get { return _RemotePort; } }

    public WebdavserverConnectEventArgs() { }
  }

  /// <summary>
  /// The Buffer getter returns the array held in _Buffer, not a copy, so changing its bytes changes
  /// the field's content.
  /// </summary>
  public class WebdavserverDataEventArgs : EventArgs {
    internal String  Charset;

    internal long _ConnectionID;
    public long ConnectionID { get { return _ConnectionID; } }

    internal byte[] _Buffer;
    public byte[] Buffer { get { return _Buffer; } }

    public WebdavserverDataEventArgs() { }
  }

  public class WebdavserverDisconnectEventArgs : EventArgs {
    internal String  Charset;

    internal long _ConnectionID;
    public long ConnectionID { get { return _ConnectionID; } }

    public WebdavserverDisconnectEventArgs() { }
  }

  /// <summary>
  /// ErrorCode and Description are both read-only, so a handler can only observe the error.
  /// </summary>
  public class WebdavserverErrorEventArgs : EventArgs {
    internal String  Charset;

    internal long _ConnectionID;
    public long ConnectionID { get { return _ConnectionID; } }

    internal int _ErrorCode;
    public int ErrorCode { get { return _ErrorCode; } }

    internal String _Description;
    public String Description { get { return _Description; } }

    public WebdavserverErrorEventArgs() { }
  }

  /// <summary>
  /// Hash algorithm, parameters and data all arrive as strings. SignedData is the only settable
  /// member and stays null on a new instance until assigned.
  /// </summary>
  public class WebdavserverExternalSignEventArgs : EventArgs {
    internal String  Charset;

    internal long _ConnectionID;
    public long ConnectionID { get { return _ConnectionID; } }

    internal String _OperationId;
    public String OperationId { get { return _OperationId; } }

    internal String _HashAlgorithm;
    public String HashAlgorithm { get { return _HashAlgorithm; } }

    internal String _Pars;
    public String Pars { get { return _Pars; } }

    internal String _Data;
    public String Data { get { return _Data; } }

    internal String _SignedData;
    public String SignedData { get { return _SignedData; } set { _SignedData = value; } }

    public WebdavserverExternalSignEventArgs() { }
  }

  /// <summary>
  /// Reports the file name and an integer error code for one connection. Neither can be changed.
  /// </summary>
  public class WebdavserverFileErrorEventArgs : EventArgs {
    internal String  Charset;

    internal long _ConnectionID;
    public long ConnectionID { get { return _ConnectionID; } }

    internal String _FileName;
    public String FileName { get { return _FileName; } }

    internal int _ErrorCode;
    public int ErrorCode { get { return _ErrorCode; } }

    public WebdavserverFileErrorEventArgs() { }
  }

  /// <summary>
  /// Carries no ConnectionID, just an event ID and its parameter as strings.
  /// </summary>
  public class WebdavserverNotificationEventArgs : EventArgs {
    internal String  Charset;

    internal String _EventID;
    public String EventID { get { return _EventID; } }

    internal String _EventParam;
    public String EventParam { get { return _EventParam; } }

    public WebdavserverNotificationEventArgs() { }
  }

  /// <summary>
  /// Available and Used are settable longs that start at 0 on a new instance. The username is
  /// read-only.
  /// </summary>
  public class WebdavserverQueryQuotaEventArgs : EventArgs {
    internal String  Charset;

    internal long _ConnectionID;
    public long ConnectionID { get { return _ConnectionID; } }

    internal String _Username;
    public String Username { get { return _Username; } }

    internal long _Available;
    public long Available { get { return _Available; } set { _Available = value; } }

    internal long _Used;
    public long Used { get { return _Used; } set { _Used = value; } }

    public WebdavserverQueryQuotaEventArgs() { }
  }

  /// <summary>
  /// Holds only the connection ID, like the TLS shutdown and disconnect classes.
  /// </summary>
  public class WebdavserverTLSEstablishedEventArgs : EventArgs {
    internal String  Charset;

    internal long _ConnectionID;
    public long ConnectionID { get { return _ConnectionID; } }

    public WebdavserverTLSEstablishedEventArgs() { }
  }

  /// <summary>
  /// Identity is read-only. PSK and Ciphersuite are settable strings that stay null on a new
  /// instance until assigned.
  /// </summary>
  public class WebdavserverTLSPSKEventArgs : EventArgs {
    internal String  Charset;

    internal long _ConnectionID;
    public long ConnectionID { get { return _ConnectionID; } }

    internal String _Identity;
    public String Identity { get { return _Identity; } }

    internal String _PSK;
    public String PSK { get { return _PSK; } set { _PSK = value; } }

    internal String _Ciphersuite;
    public String Ciphersuite { get { return _Ciphersuite; } set { _Ciphersuite = value; } }

    public WebdavserverTLSPSKEventArgs() { }
  }

  public class WebdavserverTLSShutdownEventArgs : EventArgs {
    internal String  Charset;

    internal long _ConnectionID;
    public long ConnectionID { get { return _ConnectionID; } }

    public WebdavserverTLSShutdownEventArgs() { }
  }

  /// <summary>
  /// The only class here without a Charset field. It reports just an error code and a description.
  /// </summary>
  public class WebdavserverAsyncCompletedEventArgs : EventArgs {
    internal int _ErrorCode;
    public int ErrorCode { get { return _ErrorCode; } }

    internal String _Description;
    public String Description { get { return _Description; } }

    public WebdavserverAsyncCompletedEventArgs() { }
  }
}
