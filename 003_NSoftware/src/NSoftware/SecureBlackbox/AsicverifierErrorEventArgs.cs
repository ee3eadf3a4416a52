using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {

/// <summary>
/// Event data for a verifier error; both values are set internally, and callers can only read them.
/// </summary>
public class AsicverifierErrorEventArgs : EventArgs
{
  /*
    All parameters are to be treated as read-only, except for those
    specified otherwise.
  */

  // The Charset to be used for all returned strings, string parameters and string properties of the class: either ANSI, or UTF-8.
  internal string Charset;

  /*
    Error code
  */
  internal int _ErrorCode;
  /// <summary>
  /// Read-only to handlers, since only the internal field is assigned within the library.
  /// </summary>
  public int ErrorCode
  {
    get
    {
      return _ErrorCode;
    }
  }
  
  /*
    Textual description of the error
  */
  internal String _Description;
  public String Description
  {
    get
    {
      return _Description;
    }
  }
}

}
