/*
 * Declares a serializable exception type derived from SecureBlackboxException, with the three
 * usual constructors plus an internal one that wraps an sbx200n.
 */
using System;

namespace nsoftware.SecureBlackbox {
  [Serializable()]
  public class SecureBlackboxXmlverifierException : SecureBlackboxException {
    public SecureBlackboxXmlverifierException() : base() {}
    public SecureBlackboxXmlverifierException(String msg) : base (msg) {}
    public SecureBlackboxXmlverifierException(String msg, Exception e) : base (msg, e) {}
    internal SecureBlackboxXmlverifierException(sbx200n e) : base (e) {}
  }
}
