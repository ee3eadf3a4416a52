/*
 * Identifies a string handle on a connection, both read-only. The handler may set OperationStatus,
 * the only property with a public setter.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverCloseFileEventArgs : EventArgs {
				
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
		
	
		public SftpserverCloseFileEventArgs() {}
	}

    
}
