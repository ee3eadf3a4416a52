using System;
using System.Runtime.CompilerServices;
using nsoftware.async;
namespace nsoftware.SecureBlackbox  {
	#if !NET20 && !NET35
	/// <summary>
    /// The SoapclientRedirectionEventArgs Class.
    /// </summary>
	#endif
	// Fired when the server suggests redirection to another location.
	public class SoapclientRedirectionEventArgs : EventArgs {

		internal String Charset;
		internal String _OldURL;
		internal String _NewURL;
		internal bool _AllowRedirection;

		/// <summary>The URL request will be redirected from.</summary>
		public string OldURL {
			get { return _OldURL; }
		} // OldURL property

		/// <summary>The URL request will be redirected to.</summary>
		public string NewURL {
			get { return _NewURL; }
			set { _NewURL = value; }
		} // NewURL property

		/// <summary>Set this parameter to false to stop redirection attempt.</summary>
		public bool AllowRedirection {
			get { return _AllowRedirection; }
			set { _AllowRedirection = value; }
		} // AllowRedirection property
		
		/// <summary>Creates a new SoapclientRedirectionEventArgs.</summary>
		public SoapclientRedirectionEventArgs() {}
	} // SoapclientRedirectionEventArgs Type

} // Namespace
