/*
 * Exception type for the signer, with the usual empty, message and inner-exception constructors
 * plus an internal one that builds from an sbx200n value.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	[Serializable]
	public class SecureBlackboxSoapsignerException : SecureBlackboxException 
	{
		public SecureBlackboxSoapsignerException() : base() {}
		
		public SecureBlackboxSoapsignerException(string msg) : base(msg) {}

		public SecureBlackboxSoapsignerException(string msg, Exception e) : base(msg, e) {}
	
		internal SecureBlackboxSoapsignerException(sbx200n e) : base(e) {}
	}
}
