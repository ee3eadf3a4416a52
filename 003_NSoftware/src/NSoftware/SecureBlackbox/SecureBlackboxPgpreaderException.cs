/*
 * Exception for PGP reader failures, created empty, from a message, from a message with an inner
 * exception, or internally from an sbx200n object.
 */
namespace nsoftware.SecureBlackbox {
using System;

	/// <summary>
	/// The exception type of the PGP reader.
	/// </summary>
	[Serializable]
	public class SecureBlackboxPgpreaderException : SecureBlackboxException {
		public SecureBlackboxPgpreaderException() {
		}
		public SecureBlackboxPgpreaderException(string msg) : base(msg) {
		}
		public SecureBlackboxPgpreaderException(string msg, Exception e) : base(msg, e) {
		}
		/// <summary>
		/// Internal-only; the sbx200n object goes straight to the base constructor.
		/// </summary>
		internal SecureBlackboxPgpreaderException(sbx200n e) : base(e) {
		}
	}
}
