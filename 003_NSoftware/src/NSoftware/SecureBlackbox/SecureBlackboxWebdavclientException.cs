/*
 * Defines a serializable exception type whose constructors forward a message, an inner exception
 * or an internal sbx200n error unchanged to the matching SecureBlackboxException constructor.
 */
using System;
using sbw200;

namespace nsoftware.SecureBlackbox {
	[Serializable]
	public class SecureBlackboxWebdavclientException : SecureBlackboxException {
		public SecureBlackboxWebdavclientException() {
		}
		public SecureBlackboxWebdavclientException(string msg) : base(msg) {
		}
		public SecureBlackboxWebdavclientException(string msg, Exception e) : base(msg, e) {
		}
		internal SecureBlackboxWebdavclientException(sbx200n e) : base(e) {
		}
	}
}
