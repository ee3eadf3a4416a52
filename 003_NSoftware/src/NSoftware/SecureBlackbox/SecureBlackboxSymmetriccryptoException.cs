/*
 * Defines a serializable exception type for the Symmetriccrypto component. Its three public
 * constructors forward to the standard base forms, and the internal one builds the exception from
 * an sbx200n error.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	#pragma warning disable 1591


	/// <summary>
	/// Raised when a SecureBlackbox SymmetricCrypto error condition occurs.
	/// </summary>
	[Serializable]
	public class SecureBlackboxSymmetriccryptoException : SecureBlackboxException{
		public SecureBlackboxSymmetriccryptoException() : base() { }
		public SecureBlackboxSymmetriccryptoException(string msg) : base(msg) { }
		public SecureBlackboxSymmetriccryptoException(string msg, System.Exception e) : base(msg, e) { }
		internal SecureBlackboxSymmetriccryptoException(sbx200n e) : base(e) { }
	}


	#pragma warning restore 1591
}
