/*
 * Pairs OCSP response bytes, which are read-only publicly, with a URI that also has a public
 * setter. Code holding the object can replace the URI; the response bytes can only be assigned
 * inside the assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierStoreOCSPResponseEventArgs : EventArgs {
    internal string Charset;
    /// <summary>
    /// OCSPResponse returns the stored array reference rather than a copy.
    /// </summary>
    internal byte[] _OCSPResponse;
    public  byte[] OCSPResponse {
      get {
        return _OCSPResponse;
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

    public XadesverifierStoreOCSPResponseEventArgs() { }

  }

}
