using System;

namespace nsoftware.SecureBlackbox {
  /// <summary>The error that was thrown by the component.</summary>
  [Serializable]
  public class SecureBlackboxOfficesignerException : SecureBlackboxException {

    /// <summary>Creates a new exception.</summary>
    public SecureBlackboxOfficesignerException() { }
    /// <summary>Creates a new exception with the given message.</summary>
    public SecureBlackboxOfficesignerException(string msg) : base(msg) { }
    /// <summary>Creates a new exception with the given message and inner exception.</summary>
    public SecureBlackboxOfficesignerException(string msg, Exception e) : base(msg, e) { }
    /// <summary>
    /// Internal because sbx200n is not a public type; this wraps a library error with its code and
    /// text.
    /// </summary>
    internal SecureBlackboxOfficesignerException(sbx200n e) : base(e) { }

  }
}
