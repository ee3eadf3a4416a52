using System;

namespace nsoftware.SecureBlackbox {

/// <summary>
/// Reports the result of an asynchronous operation; unlike the other args it has no Charset field.
/// </summary>
public class SmtpclientAsyncCompletedEventArgs : System.EventArgs {
  internal int _ErrorCode;
  internal String _Description;
   
    /**
    * A numeric code identifying the particular error that occurred.
    */
    public int ErrorCode { 
      get { return _ErrorCode; }
    }
  
    /**
    * A text description of the error.
    */
    public String Description { 
      get { return _Description; }
    }
  

  public SmtpclientAsyncCompletedEventArgs() {
  }
}

}
