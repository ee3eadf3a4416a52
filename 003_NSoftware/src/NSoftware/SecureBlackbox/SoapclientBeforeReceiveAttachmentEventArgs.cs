using System;
using System.Runtime.CompilerServices;
using nsoftware.async;
namespace nsoftware.SecureBlackbox  {
	#if !NET20 && !NET35
	/// <summary>
    /// The SoapclientBeforeReceiveAttachmentEventArgs Class.
    /// </summary>
	#endif
	// Fired just before an incoming attachment header is received.
	public class SoapclientBeforeReceiveAttachmentEventArgs : EventArgs {

		internal String Charset;
		
		/// <summary>Creates a new SoapclientBeforeReceiveAttachmentEventArgs.</summary>
		public SoapclientBeforeReceiveAttachmentEventArgs() {}
	} // SoapclientBeforeReceiveAttachmentEventArgs Type

} // Namespace
