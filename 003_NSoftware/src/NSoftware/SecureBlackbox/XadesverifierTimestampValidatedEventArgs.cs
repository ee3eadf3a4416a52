/*
 * Reports a validated timestamp: the signer's issuer RDN, serial number and subject key ID, the
 * time as a string, and three integers for the timestamp result and the chain result and details.
 * Every member is read-only publicly and is assigned through internal fields by code in the same
 * assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierTimestampValidatedEventArgs : EventArgs {
    internal string Charset;
    internal string _IssuerRDN;
    public  string IssuerRDN {
      get {
        return _IssuerRDN;
      }
    }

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

    /// <summary>
    /// Time is held as a plain string, so any parsing into a date is left to the reader.
    /// </summary>
    internal string _Time;
    public  string Time {
      get {
        return _Time;
      }
    }

    internal int _ValidationResult;
    public  int ValidationResult {
      get {
        return _ValidationResult;
      }
    }

    /// <summary>
    /// The chain results are separate from ValidationResult, so each integer must be read on its
    /// own; unassigned ones read 0.
    /// </summary>
    internal int _ChainValidationResult;
    public  int ChainValidationResult {
      get {
        return _ChainValidationResult;
      }
    }

    internal int _ChainValidationDetails;
    public  int ChainValidationDetails {
      get {
        return _ChainValidationDetails;
      }
    }

    public XadesverifierTimestampValidatedEventArgs() { }

  }

}
