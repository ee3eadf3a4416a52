/*
 * Defines the event argument classes for a TLS server component, one per event, each holding the
 * values of one raised event. Values come in through internal fields that only code in the same
 * assembly can assign, and go out through public read-only properties. A few properties also have
 * setters: Charset on the intercept class, Accept, SignedData, PSK and Ciphersuite. These are the
 * only members a handler outside the assembly can write. Every class except the async-completed
 * one carries a Charset string; here only the intercept class exposes it publicly, while the
 * others keep it as an internal field with no property.
 */
using System;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Carries an operation number, an id string and an untyped object, all read-only outside the
  /// assembly, plus a Charset that a handler may read or replace.
  /// </summary>
  public class TlsserverSupercoreInterceptEventArgs : EventArgs {
    internal string _charset;
    internal int _opId;

    public string Charset {
      get { return _charset; }
      set { _charset = value; }
    }

    internal string _id;
    public int OpId {
      get { return _opId; }
    }

    public string Id {
      get { return _id; }
    }

    internal System.Object _obj;
    public System.Object Obj {
      get { return _obj; }
    }
  }
 

      /// <summary>
      /// Describes an incoming remote endpoint by address and port, before any connection number
      /// exists.
      /// </summary>
      public class TlsserverAcceptEventArgs : EventArgs {
        internal string Charset;
        internal string _RemoteAddress;
      public string RemoteAddress {
        get { return _RemoteAddress; }
      }

      internal int _RemotePort;
      public int RemotePort {
        get { return _RemotePort; }
      }

      /// <summary>
      /// The only writable value here, so a handler can leave the default in place or assign a new
      /// one; whatever it holds after the handler returns is what the raising code can read back.
      /// </summary>
      internal bool _Accept;
      public bool Accept {
        get { return _Accept; }
        set { _Accept = value; }
      }
    }
 

      /// <summary>
      /// Unlike the accept arguments, this one is tied to an existing connection through its 64-bit
      /// number rather than a remote address.
      /// </summary>
      public class TlsserverCertificateValidateEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
      public long ConnectionID {
        get { return _ConnectionID; }
      }

      internal bool _Accept;
      public bool Accept {
        get { return _Accept; }
        set { _Accept = value; }
      }
    }
 

      public class TlsserverConnectEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
      public long ConnectionID {
        get { return _ConnectionID; }
      }

      internal string _RemoteAddress;
      public string RemoteAddress {
        get { return _RemoteAddress; }
      }

      internal int _RemotePort;
      public int RemotePort {
        get { return _RemotePort; }
      }
    }
 

      public class TlsserverDataEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
      public long ConnectionID {
        get { return _ConnectionID; }
      }

      /// <summary>
      /// The getter hands out the field's own array rather than a copy, so writes into it through
      /// Buffer also change the array held by these arguments.
      /// </summary>
      internal byte[] _Buffer;
      public byte[] Buffer {
        get { return _Buffer; }
      }
    }
 

      public class TlsserverDisconnectEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
      public long ConnectionID {
        get { return _ConnectionID; }
      }
    }
 

      public class TlsserverErrorEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
      public long ConnectionID {
        get { return _ConnectionID; }
      }

      internal int _ErrorCode;
      public int ErrorCode {
        get { return _ErrorCode; }
      }

      internal string _Description;
      public string Description {
        get { return _Description; }
      }
    }
 

      /// <summary>
      /// Every member except SignedData is read-only, so a handler can only read the inputs and
      /// assign SignedData.
      /// </summary>
      public class TlsserverExternalSignEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
      public long ConnectionID {
        get { return _ConnectionID; }
      }

      internal string _OperationId;
      public string OperationId {
        get { return _OperationId; }
      }

      internal string _HashAlgorithm;
      public string HashAlgorithm {
        get { return _HashAlgorithm; }
      }

      internal string _Pars;
      public string Pars {
        get { return _Pars; }
      }

      internal string _Data;
      public string Data {
        get { return _Data; }
      }

      /// <summary>
      /// Starts as whatever the raising code put in _SignedData, which is null unless that code
      /// sets it.
      /// </summary>
      internal string _SignedData;
      public string SignedData {
        get { return _SignedData; }
        set { _SignedData = value; }
      }
    }
 

      public class TlsserverNotificationEventArgs : EventArgs {
        internal string Charset;
        internal string _EventID;
      public string EventID {
        get { return _EventID; }
      }

      internal string _EventParam;
      public string EventParam {
        get { return _EventParam; }
      }
    }
 

      public class TlsserverTLSEstablishedEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
      public long ConnectionID {
        get { return _ConnectionID; }
      }
    }
 

      /// <summary>
      /// Of the four values, Identity and ConnectionID are read-only, while PSK and Ciphersuite can
      /// both be read and replaced by a handler.
      /// </summary>
      public class TlsserverTLSPSKEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
      public long ConnectionID {
        get { return _ConnectionID; }
      }

      internal string _Identity;
      public string Identity {
        get { return _Identity; }
      }

      internal string _PSK;
      public string PSK {
        get { return _PSK; }
        set { _PSK = value; }
      }

      internal string _Ciphersuite;
      public string Ciphersuite {
        get { return _Ciphersuite; }
        set { _Ciphersuite = value; }
      }
    }
 

      public class TlsserverTLSShutdownEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
      public long ConnectionID {
        get { return _ConnectionID; }
      }
    }
 

      /// <summary>
      /// The only class here with no Charset field; it holds just an integer error code and a
      /// description.
      /// </summary>
      public class TlsserverAsyncCompletedEventArgs : EventArgs {
        internal int _ErrorCode;
      public int ErrorCode {
        get { return _ErrorCode; }
      }

      internal string _Description;
      public string Description {
        get { return _Description; }
      }
    }
}
