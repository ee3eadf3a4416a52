using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  /// <summary>Supplies supplementary information to the Error event.</summary>
  public class OfficesignerErrorEventArgs : System.EventArgs {

    internal string  Charset;

    internal int _ErrorCode;
    internal string _Description;

    /// <summary>Error code (see descriptions below).</summary>
    public int ErrorCode {
      // Zero unless the failure set a code. Interceptor handler failures use -1.
      get { return _ErrorCode; }
    }

    /// <summary>Error description.</summary>
    public string Description {
      get { return _Description; }
    }

  }

}
