/*
 * Event data holding an error code and a description, both filled in internally and read-only for
 * handlers.
 */
namespace nsoftware.SecureBlackbox {
  
  using System;
  
  public class KmipclientAsyncCompletedEventArgs :  System.EventArgs {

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
