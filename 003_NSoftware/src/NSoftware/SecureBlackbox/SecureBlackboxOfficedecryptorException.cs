/*
 * Officedecryptor members throw this exception type. The internal constructor wraps an sbx200n,
 * and it is the one each property, Config and Decrypt use to convert failures.
 */
namespace nsoftware.SecureBlackbox {
  using System;
  using System.ComponentModel.Design;
  using System.ComponentModel.Design.Serialization;
  

  // This class represents exceptions thrown by the OfficeDecryptor.

  [Serializable]
  public class SecureBlackboxOfficedecryptorException : SecureBlackboxException {
    public SecureBlackboxOfficedecryptorException()
    {
    }

    public SecureBlackboxOfficedecryptorException(string msg) : base(msg)
    {
    }

    public SecureBlackboxOfficedecryptorException(string msg, Exception e)
      : base(msg, e)
    {
    }

    /// <summary>
    /// Internal, so only this assembly can wrap an sbx200n.
    /// </summary>
    internal SecureBlackboxOfficedecryptorException(sbx200n e) 
      : base(e)
    {
    }
  }
}
