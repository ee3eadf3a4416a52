/*
 * Defines a serializable exception derived from SecureBlackboxException whose four constructors
 * pass nothing, a message, a message with an inner exception, or an sbx200n value to the matching
 * base constructor.
 */
using System;

namespace nsoftware.SecureBlackbox {
  [Serializable]
  public class SecureBlackboxWebdavserverException : SecureBlackboxException {
    public SecureBlackboxWebdavserverException() : base() { }
    public SecureBlackboxWebdavserverException(String msg) : base(msg) { }
    public SecureBlackboxWebdavserverException(String msg, Exception e) : base(msg, e) { }
    internal SecureBlackboxWebdavserverException(sbx200n e) : base(e) { }
  }
}
