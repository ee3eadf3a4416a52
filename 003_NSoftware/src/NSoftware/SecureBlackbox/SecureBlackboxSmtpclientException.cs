/*
 * Exception type for the SMTP client with no members of its own; each constructor forwards to the
 * base, including one that takes an sbx200n.
 */
using System;

namespace nsoftware.SecureBlackbox {
[System.SerializableAttribute()]
public class SecureBlackboxSmtpclientException : SecureBlackboxException
{

  public SecureBlackboxSmtpclientException() : base() {}
  public SecureBlackboxSmtpclientException(String msg) : base(msg) {}
  public SecureBlackboxSmtpclientException(String msg, Exception e) : base(msg, e) {}
  internal SecureBlackboxSmtpclientException(sbx200n e) : base (e) {}
}

}
