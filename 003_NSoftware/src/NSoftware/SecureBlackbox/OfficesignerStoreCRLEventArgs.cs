using System;

namespace nsoftware.SecureBlackbox {
  /// <summary>Supplies supplementary information to the StoreCRL event.</summary>
  public class OfficesignerStoreCRLEventArgs : System.EventArgs {

    internal string  Charset;

    internal byte[] _CRL;
    internal string _URI;

    /// <summary>The CRL to store.</summary>
    public byte[] CRL {
      // Returned without copying, so changes by the handler affect the shared array.
      get { return _CRL; }
    }

    /// <summary>The URI where the CRL was stored, if any.</summary>
    public string URI {
      // Set by the handler; it stays null if nothing is stored.
      get { return _URI; }
      set { _URI = value;}
    }

  }

}
