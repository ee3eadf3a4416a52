/*
 * Reports a validated signature by issuer RDN, serial number, subject key ID and an integer
 * ValidationResult. All are read-only publicly and are filled through internal fields by code in
 * the same assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierSignatureValidatedEventArgs : EventArgs {
    internal string Charset;
    internal string _IssuerRDN;
    public  string IssuerRDN {
      get {
        return _IssuerRDN;
      }
    }

    /// <summary>
    /// The getter hands out the stored array reference, so callers share and can change its
    /// contents.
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

    internal int _ValidationResult;
    public  int ValidationResult {
      get {
        return _ValidationResult;
      }
    }

    public XadesverifierSignatureValidatedEventArgs() { }

  }

}
