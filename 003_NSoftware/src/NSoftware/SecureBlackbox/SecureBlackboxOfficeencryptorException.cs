/*
 * Exception type for OfficeEncryptor failures. Its constructors mirror the decryptor exception,
 * including an internal one that wraps an sbx200n through the SecureBlackboxException base.
 */
namespace nsoftware.SecureBlackbox {
  using System;
  using System.ComponentModel.Design;
  using System.ComponentModel.Design.Serialization;
  

  // This class represents exceptions thrown by the OfficeEncryptor.

  [Serializable]
  public class SecureBlackboxOfficeencryptorException : SecureBlackboxException {
    public SecureBlackboxOfficeencryptorException()
    {
    }

    public SecureBlackboxOfficeencryptorException(string msg) : base(msg)
    {
    }

    public SecureBlackboxOfficeencryptorException(string msg, Exception e)
      : base(msg, e)
    {
    }

    /// <summary>
    /// Internal, so only this assembly can wrap an sbx200n.
    /// </summary>
    internal SecureBlackboxOfficeencryptorException(sbx200n e) 
      : base(e)
    {
    }
  }
}
