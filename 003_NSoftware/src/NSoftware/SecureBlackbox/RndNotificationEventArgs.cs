/*
 * Passes an event ID and parameter string to OnNotification handlers as read-only values that
 * Rnd.FireNotification sets internally.
 */
using System;
using System.ComponentModel.Design;

namespace nsoftware.SecureBlackbox {
	#pragma warning disable 1591
	public class RndNotificationEventArgs : EventArgs {
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;
		public string EventID { get { return _EventID; } }
		public string EventParam { get { return _EventParam; } }
	}
}
