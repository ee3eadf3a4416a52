/*
 * Event data describing one validated reference: its ID, URI, reference type, index and whether
 * its digest was valid. All five properties are read-only, and the backing fields and Charset are
 * internal and set from inside this assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class XmlverifierReferenceValidatedEventArgs : EventArgs {
    internal String Charset;
    internal String _ID;
    internal String _URI;
    internal String _RefType;
    internal int _ReferenceIndex;
    internal bool _DigestValid;
    public String ID {
      get { return _ID; }
    }
    public String URI {
      get { return _URI; }
    }
    public String RefType {
      get { return _RefType; }
    }
    public int ReferenceIndex {
      get { return _ReferenceIndex; }
    }
    public bool DigestValid {
      get { return _DigestValid; }
    }
  }
}
