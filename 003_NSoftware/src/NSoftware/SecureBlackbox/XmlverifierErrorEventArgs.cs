/*
 * Read-only event data carrying an error code and description. Its fields, including Charset, are
 * internal, so only code in this assembly fills them.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class XmlverifierErrorEventArgs : EventArgs {
    internal String Charset;
    internal int _ErrorCode;
    internal String _Description;
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    public String Description {
      get { return _Description; }
    }
  }
}
