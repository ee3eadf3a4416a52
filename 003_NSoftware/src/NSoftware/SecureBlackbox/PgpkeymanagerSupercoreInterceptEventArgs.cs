/*
 * Carries an operation number, an identifier and an object to SupercoreIntercept handlers; only
 * Charset can be written from outside.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class PgpkeymanagerSupercoreInterceptEventArgs:EventArgs {
    internal string _charset;
    internal int _opId;
    internal string _id;
    internal object _obj;

    public int OpId { get { return _opId; } }
    public string Id { get { return _id; } }
    public object Obj { get { return _obj; } }
    public string Charset { get { return _charset; } set { _charset = value; } }
  }
}
