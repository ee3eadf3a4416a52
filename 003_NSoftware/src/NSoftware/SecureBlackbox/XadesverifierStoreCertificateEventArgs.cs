/*
 * Pairs certificate bytes, which are read-only publicly, with a URI that also has a public setter.
 * Code holding the object can therefore replace the URI while the certificate bytes stay fixed.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierStoreCertificateEventArgs : EventArgs {
    internal string Charset;
    /// <summary>
    /// Cert returns the stored array reference, so its contents can be altered by callers.
    /// </summary>
    internal byte[] _Cert;
    public  byte[] Cert {
      get {
        return _Cert;
      }
    }

    internal string _URI;
    public  string URI {
      get {
        return _URI;
      }
      set {
        _URI = value;
      }
    }

    public XadesverifierStoreCertificateEventArgs() { }

  }

}
