using System;
using System.Runtime.CompilerServices;
using nsoftware.async;
namespace nsoftware.SecureBlackbox  {
	#if !NET20 && !NET35
	/// <summary>
    /// The SoapclientCookieEventArgs Class.
    /// </summary>
	#endif
	// Fires when the client receives a cookie from the server.
	public class SoapclientCookieEventArgs : EventArgs {

		internal String Charset;
		internal String _CookieText;

		/// <summary>Contains the cookie that was sent by the server.</summary>
		public string CookieText {
			get { return _CookieText; }
		} // CookieText property
		
		/// <summary>Creates a new SoapclientCookieEventArgs.</summary>
		public SoapclientCookieEventArgs() {}
	} // SoapclientCookieEventArgs Type

} // Namespace
