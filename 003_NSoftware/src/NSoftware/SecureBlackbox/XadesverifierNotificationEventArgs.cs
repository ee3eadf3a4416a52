/*
 * Carries an event identifier string and a parameter string. Both can only be read publicly and
 * stay null until assembly code assigns their internal fields.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierNotificationEventArgs : EventArgs {
    internal string Charset;
    internal string _EventID;
    public  string EventID {
      get {
        return _EventID;
      }
    }

    internal string _EventParam;
    public  string EventParam {
      get {
        return _EventParam;
      }
    }

    public XadesverifierNotificationEventArgs() { }

  }

}
