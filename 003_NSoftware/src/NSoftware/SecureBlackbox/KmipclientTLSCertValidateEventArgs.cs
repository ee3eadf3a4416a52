/*
 * Event data naming the server by hostname and IP address; a handler sets Accept to decide the
 * outcome, and otherwise it keeps whatever value the internal field held.
 */
namespace nsoftware.SecureBlackbox {
  
  using System;

  /// <include file='KeywordsCS.xml' path='doc/descriptions/events[@name="TLSCertValidate"]/*'/>
  public class KmipclientTLSCertValidateEventArgs : System.EventArgs {

    internal string Charset;
    internal string _ServerHostname;
    internal string _ServerIP;
    internal bool _Accept;

    public string ServerHostname {
      get { return _ServerHostname; }
    }

    public string ServerIP {
      get { return _ServerIP; }
    }

    public bool Accept {
      get { return _Accept; }
      set { _Accept = value; }
    }
  }
}  
