/*
 * Event-argument classes, each a plain data holder deriving from EventArgs. Values sit in internal
 * fields, which only code in the same assembly can write, and handlers read them through read-only
 * public properties. A few properties also have setters, so a handler can change them on the
 * instance it is given. None of the classes does any work of its own. Each constructor is empty,
 * so every field keeps its type's default until assembly code fills it.
 */
using System;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Unlike the other classes here, Charset is a public property with a setter rather than an
  /// internal field.
  /// </summary>
  public class PdfverifierSupercoreInterceptEventArgs : EventArgs {
    internal string _charset;
    internal int _opId;
    internal string _id;
    internal Object _obj;
    public int OpId {
      get { return _opId;}
    }
    public string Id {
      get { return _id;}
    }
    public Object Obj {
      get { return _obj;}
    }
    public String Charset {
      get {return _charset;}
      set {_charset = value;}
    }
    public PdfverifierSupercoreInterceptEventArgs() {}
  }

  public class PdfverifierChainValidatedEventArgs : EventArgs {
    internal String Charset;
    internal String _SubjectRDN;
    internal int _ValidationResult;
    internal int _ValidationDetails;
    public String SubjectRDN {
      get { return _SubjectRDN;}
    }
    public int ValidationResult {
      get { return _ValidationResult;}
    }
    public int ValidationDetails {
      get { return _ValidationDetails;}
    }
    public PdfverifierChainValidatedEventArgs() {}
  }

  public class PdfverifierDecryptionInfoNeededEventArgs : EventArgs {
    internal String Charset;
    internal bool _CancelDecryption;
    /// <summary>
    /// This is the class's only member a handler can set; it is false unless assigned.
    /// </summary>
    public bool CancelDecryption {
      get { return _CancelDecryption;}
      set {_CancelDecryption = value;}
    }
    public PdfverifierDecryptionInfoNeededEventArgs() {}
  }

  public class PdfverifierErrorEventArgs : EventArgs {
    internal String Charset;
    internal int _ErrorCode;
    internal String _Description;
    public int ErrorCode {
      get { return _ErrorCode;}
    }
    public String Description {
      get { return _Description;}
    }
    public PdfverifierErrorEventArgs() {}
  }

  public class PdfverifierNotificationEventArgs : EventArgs {
    internal String Charset;
    internal String _EventID;
    internal String _EventParam;
    public String EventID {
      get { return _EventID;}
    }
    public String EventParam {
      get { return _EventParam;}
    }
    public PdfverifierNotificationEventArgs() {}
  }

  public class PdfverifierRecipientFoundEventArgs : EventArgs {
    internal String Charset;
    internal String _IssuerRDN;
    internal byte[] _SerialNumber;
    internal byte[] _SubjectKeyID;
    internal bool _CertFound;
    public String IssuerRDN {
      get { return _IssuerRDN;}
    }
    /// <summary>
    /// The SerialNumber and SubjectKeyID getters hand out the stored array itself, not a copy, so a
    /// handler that edits the bytes changes the event's data.
    /// </summary>
    public byte[] SerialNumber {
      get { return _SerialNumber;}
    }
    public byte[] SubjectKeyID {
      get { return _SubjectKeyID;}
    }
    public bool CertFound {
      get { return _CertFound;}
    }
    public PdfverifierRecipientFoundEventArgs() {}
  }

  public class PdfverifierSignatureFoundEventArgs : EventArgs {
    internal String Charset;
    internal String _IssuerRDN;
    internal byte[] _SerialNumber;
    internal byte[] _SubjectKeyID;
    internal bool _CertFound;
    internal bool _ValidateSignature;
    internal bool _ValidateChain;
    public String IssuerRDN {
      get { return _IssuerRDN;}
    }
    public byte[] SerialNumber {
      get { return _SerialNumber;}
    }
    public byte[] SubjectKeyID {
      get { return _SubjectKeyID;}
    }
    public bool CertFound {
      get { return _CertFound;}
    }
    /// <summary>
    /// ValidateSignature and ValidateChain are writable, so a handler can change them on the
    /// instance it receives; both start false because the constructor sets nothing.
    /// </summary>
    public bool ValidateSignature {
      get {return _ValidateSignature;}
      set {_ValidateSignature = value;}
    }
    public bool ValidateChain {
      get {return _ValidateChain;}
      set {_ValidateChain = value;}
    }
    public PdfverifierSignatureFoundEventArgs() {}
  }
}
