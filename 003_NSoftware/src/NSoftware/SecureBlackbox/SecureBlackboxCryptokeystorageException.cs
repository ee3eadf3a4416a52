/*
 * Exception type thrown by most Cryptokeystorage members. Besides the standard constructors, an
 * internal one builds it from a caught sbx200n.
 */
namespace nsoftware.SecureBlackbox {
	using System;

	[Serializable]
	public class SecureBlackboxCryptokeystorageException : SecureBlackboxException {
		public SecureBlackboxCryptokeystorageException() {}
        public SecureBlackboxCryptokeystorageException(string msg): base(msg) {}
        public SecureBlackboxCryptokeystorageException(string msg, Exception e): base(msg, e) {}
        internal SecureBlackboxCryptokeystorageException(sbx200n e): base(e) {}
	}
}
