/*
 * Pairs CRL bytes, which are read-only publicly, with a URI that also has a public setter. Code
 * holding the object can therefore replace the URI while the CRL stays fixed.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierStoreCRLEventArgs : EventArgs {
    internal string Charset;
    /// <summary>
    /// CRL returns the stored array reference, not a copy.
    /// </summary>
    internal byte[] _CRL;
    public  byte[] CRL {
      get {
        return _CRL;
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

    public XadesverifierStoreCRLEventArgs() { }

  }

}
