using System;
using System.Runtime.CompilerServices;
using nsoftware.async;
namespace nsoftware.SecureBlackbox  {
	#if !NET20 && !NET35
	/// <summary>
    /// The SoapclientHeadersReceivedEventArgs Class.
    /// </summary>
	#endif
	// Fired after the server response headers are parsed but before the content is received.
	public class SoapclientHeadersReceivedEventArgs : EventArgs {

		internal String Charset;
		
		/// <summary>Creates a new SoapclientHeadersReceivedEventArgs.</summary>
		public SoapclientHeadersReceivedEventArgs() {}
	} // SoapclientHeadersReceivedEventArgs Type

} // Namespace
