/*
 * Exception type that Ocspmanager's single-object properties and methods throw; the internal
 * constructor wraps an sbx200n caught from the inner object.
 */
using System;

namespace nsoftware.SecureBlackbox {
	[Serializable]
	public class SecureBlackboxOcspmanagerException : SecureBlackboxException {

		public SecureBlackboxOcspmanagerException() : base() { }

		public SecureBlackboxOcspmanagerException(string msg) : base(msg) { }

		public SecureBlackboxOcspmanagerException(string msg, Exception e) : base(msg, e) { }

		internal SecureBlackboxOcspmanagerException(sbx200n e)
			: base(e) { }

	}
}
