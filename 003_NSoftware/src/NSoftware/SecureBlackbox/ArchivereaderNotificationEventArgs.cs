/*
 * Delivers a general notification as an event identifier string and a parameter string, both set
 * internally and read-only.
 */
using System;

namespace nsoftware.SecureBlackbox {

	using nsoftware.SecureBlackbox.Base;
	using nsoftware.SecureBlackbox.Async;

	public class ArchivereaderNotificationEventArgs : EventArgs {
		internal string _EventID;
		internal string _EventParam;
		internal String Charset;

		public string EventID { get { return _EventID; } }
		public string EventParam { get { return _EventParam; } }
	}
}
