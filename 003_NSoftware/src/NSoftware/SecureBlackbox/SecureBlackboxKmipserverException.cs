/*
 * Exception type for the KMIP server component, derived from SecureBlackboxException; each
 * constructor passes its arguments straight to the base, including an internal one that takes a
 * CoreException.
 */
namespace nsoftware.SecureBlackbox {
  using System;

  /// <summary>
  ///   Thrown when the component reports error condition.
  /// </summary>
  [Serializable]
	public class SecureBlackboxKmipserverException : SecureBlackboxException {
    public SecureBlackboxKmipserverException()
      : base() {
    }
            
    public SecureBlackboxKmipserverException(string msg)
      : base(msg) {
    }

    public SecureBlackboxKmipserverException(string msg, Exception e)
      : base(msg, e) {
    }

    internal SecureBlackboxKmipserverException(CoreException e)
      : base(e) {
    }

  }
}
