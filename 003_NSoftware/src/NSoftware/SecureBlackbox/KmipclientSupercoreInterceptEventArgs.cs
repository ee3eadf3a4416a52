/*
 * Event data holding an operation number, an identifier string and an arbitrary object, all
 * read-only for handlers; Charset is the one value a handler can also overwrite through its public
 * setter.
 */
namespace nsoftware.SecureBlackbox {
  
  using System;

  /// <include file='KeywordsCS.xml' path='doc/descriptions/events[@name="SupercoreIntercept"]/*'/>
  public class KmipclientSupercoreInterceptEventArgs : System.EventArgs {

    internal string _charset;
    internal int _opId;
    internal string _id;
    internal object _obj;

    public int OpId {
      get { return _opId; }
    }

    public string Id {
      get { return _id; }
    }

    public object Obj {
      get { return _obj; }
    }

    public string Charset {
      get { return _charset; }
      set { _charset = value; }
    }
  }
}  
