/*
 * Defines a serializable XML encryptor exception whose constructors pass a message, an inner
 * exception or an internal sbx200n value straight to SecureBlackboxException.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// Exception class for XMLEncryptor.
/// </summary>
 [System.Serializable]
    public class SecureBlackboxXmlencryptorException : SecureBlackboxException
    {
      public SecureBlackboxXmlencryptorException() : base() { }

      public SecureBlackboxXmlencryptorException(string msg) : base(msg) { }

      public SecureBlackboxXmlencryptorException(string msg, Exception e) : base(msg, e) { }

      /// <summary>
      /// Internal, so only code in this assembly can build the exception from an sbx200n.
      /// </summary>
      internal SecureBlackboxXmlencryptorException(sbx200n e) : base(e) { }
    }

}
