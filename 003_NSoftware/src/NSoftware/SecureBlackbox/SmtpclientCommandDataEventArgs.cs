using System;

namespace nsoftware.SecureBlackbox {

/// <summary>
/// Pairs a command with its data; handlers can only read both.
/// </summary>
public class SmtpclientCommandDataEventArgs : System.EventArgs {
  internal String Charset;
  internal String _Cmd;
  internal String _Data;
   
    /**
    * The command sent to the SMTP server.
    */
    public String Cmd { 
      get { return _Cmd; }
    }
  
    /**
    * The data associated with the command.
    */
    public String Data { 
      get { return _Data; }
    }
  

  public SmtpclientCommandDataEventArgs() {
  }
}

}
