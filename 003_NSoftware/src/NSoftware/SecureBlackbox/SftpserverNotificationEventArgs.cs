/*
 * Passes an event ID and a parameter, both strings and both read-only. It has no connection ID and
 * nothing for handlers to set.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverNotificationEventArgs : EventArgs {
				
		internal string Charset;
	
				
		internal string _EventID;
		public string EventID {
			get {return _EventID;}
		}
		internal string _EventParam;
		public string EventParam {
			get {return _EventParam;}
		}
		
	
		public SftpserverNotificationEventArgs() {}
	}

    
}
