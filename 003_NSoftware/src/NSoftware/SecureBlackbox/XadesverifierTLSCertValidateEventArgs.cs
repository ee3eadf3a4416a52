/*
 * Carries the server hostname and IP as read-only strings, plus a publicly writable Accept flag.
 * Code holding the object can change Accept, while the strings are assigned only inside the
 * assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierTLSCertValidateEventArgs : EventArgs {
    internal string Charset;
    internal string _ServerHostname;
    public  string ServerHostname {
      get {
        return _ServerHostname;
      }
    }

    internal string _ServerIP;
    public  string ServerIP {
      get {
        return _ServerIP;
      }
    }

    /// <summary>
    /// Accept reads false until something sets it, because the constructor assigns nothing.
    /// </summary>
    internal bool _Accept;
    public  bool Accept {
      get {
        return _Accept;
      }
      set {
        _Accept = value;
      }
    }

    public XadesverifierTLSCertValidateEventArgs() { }

  }

}
