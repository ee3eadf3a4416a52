/*
 * Carries an error code and its description as read-only public values. Code in the same assembly
 * assigns the internal fields after the empty constructor runs.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierErrorEventArgs : EventArgs {
    internal string Charset;
    internal int _ErrorCode;
    public  int ErrorCode {
      get {
        return _ErrorCode;
      }
    }

    internal string _Description;
    public  string Description {
      get {
        return _Description;
      }
    }

    public XadesverifierErrorEventArgs() { }

  }

}
