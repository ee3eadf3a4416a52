using System;

namespace nsoftware.SecureBlackbox {

/// <summary>
/// Pairs a command with its reply, so a reply can be matched to its request.
/// </summary>
public class SmtpclientCommandReplyEventArgs : System.EventArgs {
  internal String Charset;
  internal String _Cmd;
  internal String _Reply;
   
    /**
    * The SMTP command being sent.
    */
    public String Cmd { 
      get { return _Cmd; }
    }
  
    /**
    * The SMTP Command reply
    */
    public String Reply { 
      get { return _Reply; }
    }
  

  public SmtpclientCommandReplyEventArgs() {
  }
}

}
