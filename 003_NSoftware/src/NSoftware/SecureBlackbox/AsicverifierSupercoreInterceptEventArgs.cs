using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {

/// <summary>
/// Event data for an intercepted operation; only Charset can be changed by the handler.
/// </summary>
public class AsicverifierSupercoreInterceptEventArgs : EventArgs
{
  /*
    All parameters are to be treated as read-only, except for those
    specified otherwise.
  */

  // The Charset to be used for all returned strings, string parameters and string properties of the class: either ANSI, or UTF-8.
  internal string _charset;

  /*
    OpID
  */
  internal int _opId;
  public int OpId
  {
    get
    {
      return _opId;
    }
  }
  
  /*
    The object type: OBJECT_TRANSFORM
  */
  internal String _id;
  public String Id
  {
    get
    {
      return _id;
    }
  }
  
  /*
    Custom data associated with the intercepted operation.

For OBJECT_TRANSFORM: the SCXmlTransform object.
  */
  internal Object _obj;
  /// <summary>
  /// Its runtime type depends on Id, so handlers must check Id before casting.
  /// </summary>
  public Object Obj
  {
    get
    {
      return _obj;
    }
  }
  
  /*
    The Charset to be used for all returned string, UTF-8/UTF-16 or ANSI.
  */
  public string Charset {
    get {
      return _charset;
    }
    // The only writable member here; the value is stored as given, with no check on the charset
    // name.
    set
    { 
      _charset = value;
    }
  }
}

}
