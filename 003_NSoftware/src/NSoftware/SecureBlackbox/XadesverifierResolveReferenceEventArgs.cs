/*
 * Carries the URI and integer index of a reference to resolve. Both can only be read publicly and
 * are assigned through internal fields within the assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierResolveReferenceEventArgs : EventArgs {
    internal string Charset;
    internal string _URI;
    public  string URI {
      get {
        return _URI;
      }
    }

    internal int _ReferenceIndex;
    public  int ReferenceIndex {
      get {
        return _ReferenceIndex;
      }
    }

    public XadesverifierResolveReferenceEventArgs() { }

  }

}
