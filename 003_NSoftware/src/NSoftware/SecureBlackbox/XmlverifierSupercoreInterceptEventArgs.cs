/*
 * Event data holding an operation ID, a string ID and an arbitrary object, all read-only. Unlike
 * the other event data classes, Charset here is a public read-write property backed by an internal
 * field.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class XmlverifierSupercoreInterceptEventArgs : EventArgs {
    internal String _charset;
    internal int _opId;
    internal String _id;
    internal object _obj;
    public int OpId {
      get { return _opId; }
    }
    public String Id {
      get { return _id; }
    }
    public object Obj {
      get { return _obj; }
    }
    public String Charset {
      get { return _charset; }
      set { _charset = value; }
    }
  }
}
