/*
 * Identifies a string handle on a connection, both read-only. OperationStatus is the only property
 * a handler can set in reply.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverFindNextEventArgs : EventArgs {
				
		internal string Charset;
	
				
		internal long _ConnectionID;
		public long ConnectionID {
			get {return _ConnectionID;}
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
		
	
		public SftpserverFindNextEventArgs() {}
	}

    
}
