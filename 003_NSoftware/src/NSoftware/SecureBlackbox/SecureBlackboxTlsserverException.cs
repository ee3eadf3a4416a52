using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// The exception that is thrown when a component error occurs.
	/// <remarks>The SecureBlackboxException is thrown by any SecureBlackbox component when
	/// it experiences an error condition.</remarks>
	/// </summary>
	[Serializable()]
	public class SecureBlackboxTlsserverException: SecureBlackboxException {
		/// <summary>
		/// Creates a new exception with no message and no base exception.
		/// </summary>
		public SecureBlackboxTlsserverException() { }

		/// <summary>
		/// Creates a new exception with the given message.
		/// </summary>
		/// <param name='msg'>The message for the exception.</param>
		public SecureBlackboxTlsserverException(string msg) : base(msg) { }

		/// <summary>
		/// Creates a new exception with the given message and base exception.
		/// </summary>
		/// <param name='msg'>The message for the exception.</param>
		/// <param name='e'>A previous exception saved for reference.</param>
		public SecureBlackboxTlsserverException(string msg, Exception e) : base(msg, e) { }

		/// <summary>
		/// Internal only, so callers cannot build this exception from an sbx200n value; the value
		/// goes straight to the base constructor.
		/// </summary>
		internal SecureBlackboxTlsserverException(sbx200n e) : base(e) { }
	}
}
