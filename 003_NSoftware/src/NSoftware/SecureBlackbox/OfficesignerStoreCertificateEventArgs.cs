using System;

namespace nsoftware.SecureBlackbox {
  /// <summary>Supplies supplementary information to the StoreCertificate event.</summary>
  public class OfficesignerStoreCertificateEventArgs : System.EventArgs {

    internal string  Charset;

    internal byte[] _Cert;
    internal string _URI;

    /// <summary>The certificate to store.</summary>
    public byte[] Cert {
      // The raw certificate bytes. The array is returned as is, not copied.
      get { return _Cert; }
    }

    /// <summary>The URI where the certificate was stored, if any.</summary>
    public string URI {
      // The handler may set this to report where the certificate was stored.
      get { return _URI; }
      set { _URI = value;}
    }

  }

}
