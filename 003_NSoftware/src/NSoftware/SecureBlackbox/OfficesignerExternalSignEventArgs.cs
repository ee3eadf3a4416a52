using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  /// <summary>Supplies supplementary information to the ExternalSign event.</summary>
  public class OfficesignerExternalSignEventArgs : System.EventArgs {

    internal string  Charset;

    internal string _OperationId;
    internal string _HashAlgorithm;
    internal string _Pars;
    internal string _Data;
    /// <summary>
    /// The only settable field; the signer reads it back after the handler returns. Unchanged, it
    /// stays whatever value was passed in.
    /// </summary>
    internal string _SignedData;

    /// <summary>Associates this external signing call with a particular signing.</summary>
    public string OperationId {
      get { return _OperationId; }
    }

    /// <summary>Hashing algorithm to be used.</summary>
    public string HashAlgorithm {
      get { return _HashAlgorithm; }
    }

    /// <summary>Container for the DC/PKI parameters.</summary>
    public string Pars {
      get { return _Pars; }
    }

    /// <summary>The value to be signed using the private key.</summary>
    public string Data {
      // The value handed over for signing, hashed under HashAlgorithm.
      get { return _Data; }
    }

    /// <summary>Must be set to contain the signed value after the event has been processed.</summary>
    public string SignedData {
      get { return _SignedData; }
      set { _SignedData = value;}
    }

  }

}
