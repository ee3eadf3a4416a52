/*
 * Event-argument types for a message decryptor's events. Each public property reads an internal
 * field that code in this assembly fills before the event is raised, so handlers can read the
 * values but mostly not change them.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class MessagedecryptorSupercoreInterceptEventArgs : EventArgs {
    internal string _charset;
    public Int32 OpId {
      get {
        return _opId; 
      }
    }
    internal Int32 _opId;
    public string Id {
      get {
        return _id; 
      }
    }
    internal string _id;
    public Object Obj {
      get {
        return _obj; 
      }
    }
    internal Object _obj;

    /// <summary>
    /// Unlike the other types here, Charset is a public read-write property, so a handler can both
    /// read and replace it.
    /// </summary>
    public string Charset { get { return _charset; } set { _charset = value; } }
  }
  public class MessagedecryptorErrorEventArgs : EventArgs {
    internal string Charset;
    public Int32 ErrorCode {
      get {
        return _ErrorCode; 
      }
    }
    internal Int32 _ErrorCode;
    public string Description {
      get {
        return _Description; 
      }
    }
    internal string _Description;
  }
  public class MessagedecryptorExternalDecryptEventArgs : EventArgs {
    internal string Charset;
    public string OperationId {
      get {
        return _OperationId; 
      }
    }
    internal string _OperationId;
    public string Algorithm {
      get {
        return _Algorithm; 
      }
    }
    internal string _Algorithm;
    public string Pars {
      get {
        return _Pars; 
      }
    }
    internal string _Pars;
    public string EncryptedData {
      get {
        return _EncryptedData; 
      }
    }
    internal string _EncryptedData;
    /// <summary>
    /// Data is the one settable property in these types: a handler writes a value here, and the
    /// code that raised the event can read it once the handler returns.
    /// </summary>
    public string Data {
      get {
        return _Data; 
      }
      set {
        _Data = value;
      }
    }
    internal string _Data;
  }
  public class MessagedecryptorNotificationEventArgs : EventArgs {
    internal string Charset;
    public string EventID {
      get {
        return _EventID; 
      }
    }
    internal string _EventID;
    public string EventParam {
      get {
        return _EventParam; 
      }
    }
    internal string _EventParam;
  }
  public class MessagedecryptorRecipientFoundEventArgs : EventArgs {
    internal string Charset;
    public string IssuerRDN {
      get {
        return _IssuerRDN; 
      }
    }
    internal string _IssuerRDN;
    /// <summary>
    /// SerialNumber and SubjectKeyID return the stored arrays themselves, not copies, so a handler
    /// that changes an element changes what these args hold.
    /// </summary>
    public byte[] SerialNumber {
      get {
        return _SerialNumber; 
      }
    }
    internal byte[] _SerialNumber;
    public byte[] SubjectKeyID {
      get {
        return _SubjectKeyID; 
      }
    }
    internal byte[] _SubjectKeyID;
    public bool CertFound {
      get {
        return _CertFound; 
      }
    }
    internal bool _CertFound;
  }

  /// <summary>
  /// This type has no Charset. When no error is recorded, ErrorCode keeps its default of 0 and
  /// Description stays null.
  /// </summary>
  public class MessagedecryptorAsyncCompletedEventArgs : EventArgs {
    public Int32 ErrorCode {
      get {
        return _ErrorCode; 
      }
    }
    internal Int32 _ErrorCode;
    public string Description {
      get {
        return _Description; 
      }
    }
    internal string _Description;
  }
}
