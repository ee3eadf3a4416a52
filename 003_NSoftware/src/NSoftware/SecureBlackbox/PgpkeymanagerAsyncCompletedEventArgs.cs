/*
 * Carries an async operation's outcome; ErrorCode and Description stay at their defaults, 0 and
 * null, when it succeeded.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class PgpkeymanagerAsyncCompletedEventArgs:EventArgs {
    internal int _ErrorCode;
    internal string _Description;

    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }
  }
}
