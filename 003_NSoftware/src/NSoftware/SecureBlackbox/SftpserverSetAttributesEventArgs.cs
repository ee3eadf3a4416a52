/*
 * Carries a Path and a Handle as read-only strings alongside the connection ID. OperationStatus is
 * the only property a handler may set to report another status.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverSetAttributesEventArgs : EventArgs {
				
		internal string Charset;
	
				
		internal long _ConnectionID;
		public long ConnectionID {
			get {return _ConnectionID;}
		}
		internal string _Path;
		public string Path {
			get {return _Path;}
		}
		internal string _Handle;
		public string Handle {
			get {return _Handle;}
		}
		internal int _OperationStatus;
		public int OperationStatus {
			get {return _OperationStatus;}
			set { _OperationStatus = value;}
		}
		
	
		public SftpserverSetAttributesEventArgs() {}
	}

    
}
