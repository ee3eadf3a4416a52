/*
 * Defines the exception type for the verifier. Its public constructors pass a message and an
 * optional inner exception to SecureBlackboxException, and an internal constructor wraps an
 * sbx200n value.
 */
using System;

namespace nsoftware.SecureBlackbox {
  [Serializable()]
  public class SecureBlackboxXadesverifierException: SecureBlackboxException {
    public SecureBlackboxXadesverifierException() {}
    public SecureBlackboxXadesverifierException(string msg) : base(msg) {}
    public SecureBlackboxXadesverifierException(string msg, Exception e) : base(msg, e) {}
    internal SecureBlackboxXadesverifierException(sbx200n e): base(e) {}

  }
}
