/*
 * Describes a found timestamp by issuer RDN, serial number, subject key ID and a CertFound flag,
 * all read-only publicly. ValidateTimestamp and ValidateChain also have public setters, so code
 * holding the object can change them. Every value keeps its default until assigned.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierTimestampFoundEventArgs : EventArgs {
    internal string Charset;
    internal string _IssuerRDN;
    public  string IssuerRDN {
      get {
        return _IssuerRDN;
      }
    }

    /// <summary>
    /// The array getters return stored references, so element changes are shared with later
    /// readers.
    /// </summary>
    internal byte[] _SerialNumber;
    public  byte[] SerialNumber {
      get {
        return _SerialNumber;
      }
    }

    internal byte[] _SubjectKeyID;
    public  byte[] SubjectKeyID {
      get {
        return _SubjectKeyID;
      }
    }

    internal bool _CertFound;
    public  bool CertFound {
      get {
        return _CertFound;
      }
    }

    /// <summary>
    /// This flag and ValidateChain are the only writable members; both read false unless set.
    /// </summary>
    internal bool _ValidateTimestamp;
    public  bool ValidateTimestamp {
      get {
        return _ValidateTimestamp;
      }
      set {
        _ValidateTimestamp = value;
      }
    }

    internal bool _ValidateChain;
    public  bool ValidateChain {
      get {
        return _ValidateChain;
      }
      set {
        _ValidateChain = value;
      }
    }

    public XadesverifierTimestampFoundEventArgs() { }

  }

}
