/*
 * Declares the exception type for Pdfdecryptor failures. The internal constructor wraps the
 * library's internal exception, and the public ones pass a message and an inner exception to the
 * base class.
 */
namespace nsoftware.SecureBlackbox {

	[System.Serializable]
	public class SecureBlackboxPdfdecryptorException : SecureBlackboxException {
		public SecureBlackboxPdfdecryptorException() { }

		public SecureBlackboxPdfdecryptorException(string msg) : base(msg) { }

		public SecureBlackboxPdfdecryptorException(string msg, System.Exception e) : base(msg, e) { }

		internal SecureBlackboxPdfdecryptorException(sbx200n e) : base(e) { }
	}

}
