using System;

namespace nsoftware.SecureBlackbox {

/// <summary>
/// Read-only report of an outgoing command.
/// </summary>
public class SmtpclientCommandEventArgs : System.EventArgs {
  internal String Charset;
  internal String _Cmd;
   
    /**
    * The SMTP Command being sent to the server.
    */
    public String Cmd { 
      get { return _Cmd; }
    }
  

  public SmtpclientCommandEventArgs() {
  }
}

}
