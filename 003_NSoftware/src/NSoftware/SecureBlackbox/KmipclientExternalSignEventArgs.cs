/*
 * Event data for an external signing request: handlers read OperationId, HashAlgorithm, Pars and
 * Data, which are filled in internally, and return their result by setting SignedData, the only
 * writable property.
 */
namespace nsoftware.SecureBlackbox {
  
  using System;
  
  public class KmipclientExternalSignEventArgs : System.EventArgs {

    internal string Charset;

    internal string _OperationId;

    internal string _HashAlgorithm;

    internal string _Pars;

    internal string _Data;

    internal string _SignedData;

    public string OperationId {
      get { return _OperationId; }
    }

    public string HashAlgorithm {
      get { return _HashAlgorithm; }
    }

    public string Pars {
      get { return _Pars; }
    }

    public string Data {
      get { return _Data; }
    }

    public string SignedData {
      get { return _SignedData; }
      set { _SignedData = value; }
    }
  }
}  
