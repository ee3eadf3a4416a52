/*
 * Carries an integer OpId, a string Id and an untyped object, all read-only publicly. Charset here
 * is a public read-write property, unlike the internal Charset field of the sibling argument
 * types.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierSupercoreInterceptEventArgs : EventArgs {
    internal int _opId;
    public  int OpId {
      get {
        return _opId;
      }
    }

    internal string _id;
    public  string Id {
      get {
        return _id;
      }
    }

    /// <summary>
    /// Obj is typed as object, so readers must cast it themselves.
    /// </summary>
    internal object _obj;
    public  object Obj {
      get {
        return _obj;
      }
    }

    /// <summary>
    /// Starts null; any code holding the object can read or replace it.
    /// </summary>
    internal string _charset;
    public  string Charset {
      get {
        return _charset;
      }
      set {
        _charset = value;
      }
    }

    public XadesverifierSupercoreInterceptEventArgs() { 
    }

  }

}
