using System;

namespace nsoftware.SecureBlackbox
{
  /// <summary>
  /// The set of data provided to the TLSCertValidate event handler.
  /// </summary>
  public class MessagesignerTLSCertValidateEventArgs : EventArgs
  {
    internal string Charset;
    /// <include file='DocsSbb.xml' path='docs/properties/ServerHostname.xml'/>
    public string ServerHostname { get {return _ServerHostname;} }
    internal string _ServerHostname;
    /// <include file='DocsSbb.xml' path='docs/properties/ServerIP.xml'/>
    public string ServerIP { get {return _ServerIP;} }
    internal string _ServerIP;
    /// <include file='DocsSbb.xml' path='docs/properties/Accept.xml'/>
    public bool Accept { 
      // Accept is the handler's verdict on the server certificate; the others are read-only
      // inputs.
      get {return _Accept;}
      set { _Accept = value; }
    }
    internal bool _Accept;
  }
}
