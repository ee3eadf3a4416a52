/*
 * Carries an event identifier and parameter string to OnNotification handlers; Charset stays
 * internal.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class PgpkeymanagerNotificationEventArgs:EventArgs {
    internal string Charset;
    internal string _EventID;
    internal string _EventParam;

    public string EventID { get { return _EventID; } }
    public string EventParam { get { return _EventParam; } }
  }
}
