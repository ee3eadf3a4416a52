/*
 * Read-only event data carrying an event ID and a parameter string. The fields are filled from
 * inside this assembly, and Charset is not exposed publicly.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class XmlverifierNotificationEventArgs : EventArgs {
    internal String Charset;
    internal String _EventID;
    internal String _EventParam;
    public String EventID {
      get { return _EventID; }
    }
    public String EventParam {
      get { return _EventParam; }
    }
  }
}
