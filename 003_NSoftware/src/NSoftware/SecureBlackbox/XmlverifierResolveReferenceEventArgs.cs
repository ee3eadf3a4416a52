/*
 * Read-only event data naming a reference by URI and index. The fields are internal, so a handler
 * can read them but not change them.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class XmlverifierResolveReferenceEventArgs : EventArgs {
    internal String Charset;
    internal String _URI;
    internal int _ReferenceIndex;
    public String URI {
      get { return _URI; }
    }
    public int ReferenceIndex {
      get { return _ReferenceIndex; }
    }
  }
}
