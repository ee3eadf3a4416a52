/*
 * Event data for an error report: ErrorCode and Description are read-only for handlers, and
 * Charset has no public accessor.
 */
namespace nsoftware.SecureBlackbox {
  
  using System;
  
  public class KmipclientErrorEventArgs : System.EventArgs {

    internal string Charset;

    internal int _ErrorCode;

    internal string _Description;

    public int ErrorCode {
      get { return _ErrorCode; }
    }

    public string Description {
      get { return _Description; }
    }
  }
}  
