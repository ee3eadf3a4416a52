/*
 * Exception type for the CAdES signer, adding only constructors over SecureBlackboxException.
 */
using System;

namespace nsoftware.SecureBlackbox {
	[Serializable()]
	public class SecureBlackboxCadessignerException : SecureBlackboxException
	{
	#region Constructors
		public SecureBlackboxCadessignerException(): base () { }
		public SecureBlackboxCadessignerException(String msg): base (msg) { }
		public SecureBlackboxCadessignerException(String msg, Exception e): base (msg, e) { }
		
		/// <summary>
		/// Only code in this assembly can build it from an sbx200n, which goes straight to the base
		/// constructor.
		/// </summary>
		internal SecureBlackboxCadessignerException(sbx200n e) : base (e) {}
	#endregion
	}
}
