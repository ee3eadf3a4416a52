using System;
using System.Runtime.CompilerServices;
using nsoftware.async;
namespace nsoftware.SecureBlackbox  {
	#if !NET20 && !NET35
	/// <summary>
    /// The SoapclientDocumentEndEventArgs Class.
    /// </summary>
	#endif
	// Fired when the client reaches the end of the server's reply.
	public class SoapclientDocumentEndEventArgs : EventArgs {

		internal String Charset;
		
		/// <summary>Creates a new SoapclientDocumentEndEventArgs.</summary>
		public SoapclientDocumentEndEventArgs() {}
	} // SoapclientDocumentEndEventArgs Type

} // Namespace
