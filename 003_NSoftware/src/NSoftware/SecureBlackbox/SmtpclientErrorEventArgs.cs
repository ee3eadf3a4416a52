using System;

namespace nsoftware.SecureBlackbox {

/// <summary>
/// Error details are read-only; the args carry no field for recovering from the error.
/// </summary>
public class SmtpclientErrorEventArgs : System.EventArgs {
  internal String Charset;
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
  

  public SmtpclientErrorEventArgs() {
  }
}

}
