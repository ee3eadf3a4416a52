/*
 * Describes a found signature by issuer RDN, serial number, subject key ID and a CertFound flag,
 * all read-only publicly. Its two flags, ValidateSignature and ValidateChain, also have public
 * setters, so code holding the object can change them. Every value starts at its default until
 * assigned.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierSignatureFoundEventArgs : EventArgs {
    internal string Charset;
    internal string _IssuerRDN;
    public  string IssuerRDN {
      get {
        return _IssuerRDN;
      }
    }

    internal byte[] _SerialNumber;
    /// <summary>
    /// Returns the stored array itself, not a copy, so changing its elements changes what every
    /// later reader of SerialNumber or SubjectKeyID sees.
    /// </summary>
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
    /// Unlike the read-only members, this flag and ValidateChain can be written from outside the
    /// assembly; both read false unless set.
    /// </summary>
    internal bool _ValidateSignature;
    public  bool ValidateSignature {
      get {
        return _ValidateSignature;
      }
      set {
        _ValidateSignature = value;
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

    public XadesverifierSignatureFoundEventArgs() { }

  }

}
