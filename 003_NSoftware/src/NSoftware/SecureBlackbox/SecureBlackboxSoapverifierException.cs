/*
 * Exception type for this verifier that adds no members. Each constructor passes its arguments
 * straight to SecureBlackboxException, including the internal one that wraps a CoreException.
 */
using System;

namespace nsoftware.SecureBlackbox {
	[System.SerializableAttribute()]
	public class SecureBlackboxSoapverifierException : SecureBlackboxException {
		public SecureBlackboxSoapverifierException() : base() { }
		public SecureBlackboxSoapverifierException(string msg) : base(msg) { }
		public SecureBlackboxSoapverifierException(string msg, Exception e) : base(msg, e) { }
		internal SecureBlackboxSoapverifierException(CoreException e) : base(e) { }
	}
}
