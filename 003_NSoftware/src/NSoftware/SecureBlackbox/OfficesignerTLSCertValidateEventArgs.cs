using System;

namespace nsoftware.SecureBlackbox {
  /// <summary>Supplies supplementary information to the TLSCertValidate event.</summary>
  public class OfficesignerTLSCertValidateEventArgs : System.EventArgs {

    internal string  Charset;

    internal string _ServerHostname;
    internal string _ServerIP;
    /// <summary>
    /// Defaults to false, so a handler that never sets it leaves the server rejected.
    /// </summary>
    internal bool _Accept;

    /// <summary>The hostname of the TLS server.</summary>
    public string ServerHostname {
      get { return _ServerHostname; }
    }

    /// <summary>The IP address of the TLS server.</summary>
    public string ServerIP {
      get { return _ServerIP; }
    }

    /// <summary>Indicates whether to accept this server.</summary>
    public bool Accept {
      // Handlers set this to true to accept the server.
      get { return _Accept; }
      set { _Accept = value;}
    }

  }

}
