using System;

namespace nsoftware.SecureBlackbox {
		
	[Serializable()]
	public class SecureBlackboxPdfencryptorException : SecureBlackboxException {
	
		public SecureBlackboxPdfencryptorException () { }
	
		public SecureBlackboxPdfencryptorException (string msg) : base (msg) { }
		
		public SecureBlackboxPdfencryptorException (string msg, Exception e) : base (msg, e) { }
		
		internal SecureBlackboxPdfencryptorException (sbx200n e) : base (e) { }
	}
}
