/*
 * Exception type thrown by most Pgpkeyring members on failure; each constructor only forwards its
 * arguments to SecureBlackboxException.
 */
using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>Provides information about the exception.</summary>
	[Serializable]
	public class SecureBlackboxPgpkeyringException : SecureBlackboxException {
		
	public SecureBlackboxPgpkeyringException() {
		
	}

	public SecureBlackboxPgpkeyringException(string msg) : base(msg) {
		
	}

	public SecureBlackboxPgpkeyringException(string msg, Exception e) : base(msg, e) {
		
	}

	/// <summary>
	/// Internal, so only library code can use it; Pgpkeyring wraps caught sbx200n errors through
	/// this overload.
	/// </summary>
	internal SecureBlackboxPgpkeyringException(sbx200n e) : base(e) {
		
	}
	}

}
