using System;

namespace nsoftware.SecureBlackbox {

/// <summary>
/// A handler decides acceptance by setting Accept; Address is read-only.
/// </summary>
public class SmtpclientCertificateValidateEventArgs : System.EventArgs {
  internal String Charset;
  internal String _Address;
  internal bool _Accept;
    /**
    * The address of the server.
    */
    public String Address { 
      get { return _Address; }
    }
  
    /**
    * Indicates whether the server certificate should be accepted.
    * 
    * Enter True to accept the certificate, or False otherwise.
    */
    public bool Accept {
      get {return _Accept;}     
      // Whatever value remains after the handlers run is the one the client acts on.
      set {_Accept = value;}
    }  

  public SmtpclientCertificateValidateEventArgs() {
  }
}

}
