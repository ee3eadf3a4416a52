/*
 * Passes an event ID and its parameter string to notification handlers as read-only values set
 * through internal fields.
 */
using System;
using System.ComponentModel.Design;

namespace nsoftware.SecureBlackbox {
	#pragma warning disable 1591
	public class SamlidpserverNotificationEventArgs : EventArgs {
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;
		public string EventID { get { return _EventID; } }
		public string EventParam { get { return _EventParam; } }
	}
}
