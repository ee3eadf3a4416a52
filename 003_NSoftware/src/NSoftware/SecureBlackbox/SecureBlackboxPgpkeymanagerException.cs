/*
 * Defines the exception this component throws, with three public constructors plus an internal one
 * that wraps an sbx200n caught from obj.
 */
using System;

namespace nsoftware.SecureBlackbox {
  [Serializable]
  public class SecureBlackboxPgpkeymanagerException:SecureBlackboxException {
    public SecureBlackboxPgpkeymanagerException() : base() { }
    public SecureBlackboxPgpkeymanagerException(string msg) : base(msg) { }
    public SecureBlackboxPgpkeymanagerException(string msg, System.Exception e) : base(msg, e) { }
    internal SecureBlackboxPgpkeymanagerException(sbx200n e):base(e) { }
  }
}
