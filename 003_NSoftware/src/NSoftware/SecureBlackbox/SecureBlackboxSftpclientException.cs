/*
 * Serializable exception type that adds no members and passes each constructor's arguments to
 * SecureBlackboxException.
 */
using System;

namespace nsoftware.SecureBlackbox {
	[Serializable] public class SecureBlackboxSftpclientException : SecureBlackboxException {
		public SecureBlackboxSftpclientException() : base() { }
		public SecureBlackboxSftpclientException(string msg) : base(msg) { }
		public SecureBlackboxSftpclientException(string msg, Exception e) : base(msg, e) { }
		/// <summary>
		/// Internal, so only code in this assembly can wrap a CoreException.
		/// </summary>
		internal SecureBlackboxSftpclientException(CoreException e) : base(e) { }
	}
}
