using System;
using System.Runtime.CompilerServices;
using nsoftware.async;
namespace nsoftware.SecureBlackbox  {
	#if !NET20 && !NET35
	/// <summary>
    /// The SoapclientDocumentBeginEventArgs Class.
    /// </summary>
	#endif
	// Fired when the client receives the beginning of a new server reply.
	public class SoapclientDocumentBeginEventArgs : EventArgs {

		internal String Charset;
		
		/// <summary>Creates a new SoapclientDocumentBeginEventArgs.</summary>
		public SoapclientDocumentBeginEventArgs() {}
	} // SoapclientDocumentBeginEventArgs Type

} // Namespace
