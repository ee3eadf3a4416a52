/*
 * Event data for a found signature: the issuer RDN, serial number and subject key ID that identify
 * a certificate, plus whether that certificate was found. ValidateSignature and ValidateChain are
 * the only writable properties, so a handler can change just those two flags. The byte arrays are
 * returned as stored, not copied.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class XmlverifierSignatureFoundEventArgs : EventArgs {
    internal String Charset;
    internal String _IssuerRDN;
    internal Byte[] _SerialNumber;
    internal Byte[] _SubjectKeyID;
    internal bool _CertFound;
    internal bool _ValidateSignature;
    internal bool _ValidateChain;
    public String IssuerRDN {
      get { return _IssuerRDN; }
    }
    public Byte[] SerialNumber {
      get { return _SerialNumber; }
    }
    public Byte[] SubjectKeyID {
      get { return _SubjectKeyID; }
    }
    public bool CertFound {
      get { return _CertFound; }
    }
    public bool ValidateSignature {
      get { return _ValidateSignature; }
      set { _ValidateSignature = value; }
    }
    public bool ValidateChain {
      get { return _ValidateChain; }
      set { _ValidateChain = value; }
    }
  }
}
