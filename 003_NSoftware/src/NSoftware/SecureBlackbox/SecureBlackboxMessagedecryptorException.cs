/*
 * Exception type for message-decryptor failures, with the standard message and inner-exception
 * constructors.
 */
using System;

namespace nsoftware.SecureBlackbox {
  using CoreError = sbx200n;
  [Serializable()]
  public class SecureBlackboxMessagedecryptorException : SecureBlackboxException {   
    public SecureBlackboxMessagedecryptorException() : base() {
    }

    public SecureBlackboxMessagedecryptorException(string msg) : base(msg) {
    }

    public SecureBlackboxMessagedecryptorException(string msg, System.Exception e) : base(msg, e) {
    }

    /// <summary>
    /// Internal, so only this assembly can wrap a core error.
    /// </summary>
    internal SecureBlackboxMessagedecryptorException(CoreError e) : base (e) {
    }
  }
}
