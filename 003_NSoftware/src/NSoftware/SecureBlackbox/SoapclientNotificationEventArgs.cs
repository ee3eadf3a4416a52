using System;
using System.Runtime.CompilerServices;
using nsoftware.async;
namespace nsoftware.SecureBlackbox  {
	#if !NET20 && !NET35
	/// <summary>
    /// The SoapclientNotificationEventArgs Class.
    /// </summary>
	#endif
	// Fired to notify the application about an event inside the component.
	public class SoapclientNotificationEventArgs : EventArgs {

		internal String Charset;
		internal String _EventID;
		internal String _EventParam;

		/// <summary>The event ID of the event.</summary>
		public string EventID {
			get { return _EventID; }
		} // EventID property

		/// <summary>The event parameter of the event.</summary>
		public string EventParam {
			get { return _EventParam; }
		} // EventParam property
		
		/// <summary>Creates a new SoapclientNotificationEventArgs.</summary>
		public SoapclientNotificationEventArgs() {}
	} // SoapclientNotificationEventArgs Type

} // Namespace
