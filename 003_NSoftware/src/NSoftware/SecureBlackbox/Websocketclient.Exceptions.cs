using System;


using System.Security.Permissions;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	///  The exception that is thrown when a SecureBlackbox WebsocketClient component encounters an error.
	/// </summary>
	[Serializable]
	public class SecureBlackboxWebsocketclientException : SecureBlackboxException
	{
		public SecureBlackboxWebsocketclientException() { }

		public SecureBlackboxWebsocketclientException(string msg) : base(msg) {}

		public SecureBlackboxWebsocketclientException(string msg, Exception e) : base(msg, e) {}

		/// <summary>
		/// Wraps the library's internal error object so internal failures surface as this public
		/// exception type.
		/// </summary>
		internal SecureBlackboxWebsocketclientException(sbx200n e) : base(e) {}
	}
}
