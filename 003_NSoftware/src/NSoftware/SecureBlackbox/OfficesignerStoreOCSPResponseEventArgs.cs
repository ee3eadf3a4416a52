using System;

namespace nsoftware.SecureBlackbox {
  /// <summary>Supplies supplementary information to the StoreOCSPResponse event.</summary>
  public class OfficesignerStoreOCSPResponseEventArgs : System.EventArgs {

    internal string  Charset;

    internal byte[] _OCSPResponse;
    internal string _URI;

    /// <summary>The OCSP response to store.</summary>
    public byte[] OCSPResponse {
      // Raw response bytes, returned without copying.
      get { return _OCSPResponse; }
    }

    /// <summary>The URI where the OCSP response was stored, if any.</summary>
    public string URI {
      // The handler fills this in; if it does not, the value stays null.
      get { return _URI; }
      set { _URI = value;}
    }

  }

}
