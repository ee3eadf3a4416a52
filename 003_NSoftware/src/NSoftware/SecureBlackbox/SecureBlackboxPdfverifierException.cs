/*
 * SecureBlackboxException subtype with the usual message and inner-exception constructors.
 */
using System;

namespace nsoftware.SecureBlackbox {
	[Serializable]
	public class SecureBlackboxPdfverifierException : SecureBlackboxException {
		public SecureBlackboxPdfverifierException() : base() {}
		public SecureBlackboxPdfverifierException(String msg) : base(msg) {}
		public SecureBlackboxPdfverifierException(String msg, Exception e) : base(msg, e) {}
    /// <summary>
    /// Internal, so only code in this assembly can build one from an sbx200n.
    /// </summary>
    internal SecureBlackboxPdfverifierException(sbx200n e) : base(e) {}
	}
}
