/*
 * Defines an exception type derived from SecureBlackboxException whose constructors all just
 * forward to the base class; the internal one lets library code wrap an sbx200n value.
 */
using System;

namespace nsoftware.SecureBlackbox {
	[Serializable()]
	public class SecureBlackboxSoapquicksignerException : SecureBlackboxException
	{
		public SecureBlackboxSoapquicksignerException() : base(){}
		public SecureBlackboxSoapquicksignerException(string msg) : base(msg) {}
		public SecureBlackboxSoapquicksignerException(string msg, Exception e) : base (msg, e) {}
		internal SecureBlackboxSoapquicksignerException(sbx200n e) : base(e) {}
	}
}
