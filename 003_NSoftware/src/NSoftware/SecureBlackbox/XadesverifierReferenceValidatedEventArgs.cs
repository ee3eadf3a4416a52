/*
 * Describes one validated reference: its ID, URI and RefType strings, its integer index, and
 * whether its digest is valid. Every member is read-only publicly and is filled through internal
 * fields by code in the same assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierReferenceValidatedEventArgs : EventArgs {
    internal string Charset;
    internal string _ID;
    public  string ID {
      get {
        return _ID;
      }
    }

    internal string _URI;
    public  string URI {
      get {
        return _URI;
      }
    }

    internal string _RefType;
    public  string RefType {
      get {
        return _RefType;
      }
    }

    internal int _ReferenceIndex;
    public  int ReferenceIndex {
      get {
        return _ReferenceIndex;
      }
    }

    /// <summary>
    /// A bool field defaults to false, so DigestValid reads false until assembly code assigns it.
    /// </summary>
    internal bool _DigestValid;
    public  bool DigestValid {
      get {
        return _DigestValid;
      }
    }

    public XadesverifierReferenceValidatedEventArgs() { }

  }

}
