/*
 * Defines a serializable exception that the Usermanager methods throw when obj reports a sbx200n
 * failure. Each constructor hands its message, inner exception or sbx200n straight to
 * SecureBlackboxException.
 */
using System;
using sbw200;

namespace nsoftware.SecureBlackbox {
	[Serializable]
	public class SecureBlackboxUsermanagerException : SecureBlackboxException {
		public SecureBlackboxUsermanagerException() {
		}
		public SecureBlackboxUsermanagerException(string msg) : base(msg) {
		}
		public SecureBlackboxUsermanagerException(string msg, Exception e) : base(msg, e) {
		}
		/// <summary>
		/// Internal, so only this assembly can build the exception from a sbx200n, as the
		/// Usermanager methods do.
		/// </summary>
		internal SecureBlackboxUsermanagerException(sbx200n e) : base(e) {
		}
	}
}
