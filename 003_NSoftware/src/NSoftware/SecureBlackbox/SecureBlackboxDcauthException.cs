/*
 * Dcauth exception type with the standard message and inner-exception constructors, plus an
 * internal one that takes an sbx200n.
 */
namespace nsoftware.SecureBlackbox {
	using System;

	[Serializable]
	public class SecureBlackboxDcauthException : SecureBlackboxException {
		public SecureBlackboxDcauthException() {}
        public SecureBlackboxDcauthException(string msg): base(msg) {}
        public SecureBlackboxDcauthException(string msg, Exception e): base(msg, e) {}
        internal SecureBlackboxDcauthException(sbx200n e): base(e) {}
	}
}
