/*
 * Holds the data for a notification event as an event identifier and its parameter. Both are
 * strings and both are read-only to callers.
 */
using System;

namespace nsoftware.SecureBlackbox {

	public class AsicsignerNotificationEventArgs : EventArgs
	{
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;

		public string EventID
		{
			get { return _EventID; }
		}
		public string EventParam
		{
			get { return _EventParam; }
		}

		// Constructors
		public AsicsignerNotificationEventArgs() 
		{
		}
	}
}
