/*
 * An exception type for the Authenticode verifier whose constructors each pass their arguments
 * straight to SecureBlackboxException.
 */
using System;

namespace nsoftware.SecureBlackbox {
    
	[Serializable]
	public class SecureBlackboxAuthenticodeverifierException : SecureBlackboxException
	{
		public SecureBlackboxAuthenticodeverifierException() 
			: base() {}

		public SecureBlackboxAuthenticodeverifierException(String msg)
			: base(msg) {}
			
		public SecureBlackboxAuthenticodeverifierException(String msg, Exception e) 
			: base(msg, e) {}

		/// <summary>
		/// This constructor is internal, so only this assembly can build the exception from an
		/// sbx200n value.
		/// </summary>
		internal SecureBlackboxAuthenticodeverifierException(sbx200n e)
			: base(e) {}
	}
}
