/*
 * Carries an error code and description to OnError handlers; Charset stays internal and is not
 * exposed.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class PgpkeymanagerErrorEventArgs:EventArgs {
    internal string Charset;
    internal int _ErrorCode;
    internal string _Description;

    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }
  }
}
