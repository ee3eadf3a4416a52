/*
 * Holds a read-only event identifier and parameter string for a notification. Code inside the
 * assembly sets them through internal fields.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SoapverifierNotificationEventArgs : EventArgs {
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;

		public string EventID {
			get { return _EventID; }
		}

		public string EventParam {
			get { return _EventParam; }
		}
	}

}
