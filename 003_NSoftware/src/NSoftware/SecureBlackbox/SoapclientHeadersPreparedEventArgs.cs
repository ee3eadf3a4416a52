using System;
using System.Runtime.CompilerServices;
using nsoftware.async;
namespace nsoftware.SecureBlackbox  {
	#if !NET20 && !NET35
	/// <summary>
    /// The SoapclientHeadersPreparedEventArgs Class.
    /// </summary>
	#endif
	// Fired before a request is sent to the server.
	public class SoapclientHeadersPreparedEventArgs : EventArgs {

		internal String Charset;
		
		/// <summary>Creates a new SoapclientHeadersPreparedEventArgs.</summary>
		public SoapclientHeadersPreparedEventArgs() {}
	} // SoapclientHeadersPreparedEventArgs Type

} // Namespace
