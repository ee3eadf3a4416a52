/*
 * Exception type built on SecureBlackboxException, with public constructors that pass their
 * arguments straight to the base.
 */
namespace nsoftware.SecureBlackbox {
    using System;

    [Serializable]
	public class SecureBlackboxDtlsserverException : SecureBlackboxException {
		public SecureBlackboxDtlsserverException(): base() { }
		public SecureBlackboxDtlsserverException(string msg): base(msg) { }
		public SecureBlackboxDtlsserverException(string msg, Exception e): base(msg, e) { }

		/// <summary>
		/// Internal, so only code in this assembly can build one from an sbx200n value.
		/// </summary>
		internal SecureBlackboxDtlsserverException(sbx200n e) : base(e) { }
	}
}
