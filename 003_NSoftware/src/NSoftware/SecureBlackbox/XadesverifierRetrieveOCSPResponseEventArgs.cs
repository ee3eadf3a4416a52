/*
 * Carries a single read-only URI, assigned through its internal field and null until then.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierRetrieveOCSPResponseEventArgs : EventArgs {
    internal string Charset;
    internal string _URI;
    public  string URI {
      get {
        return _URI;
      }
    }

    public XadesverifierRetrieveOCSPResponseEventArgs() { }

  }

}
