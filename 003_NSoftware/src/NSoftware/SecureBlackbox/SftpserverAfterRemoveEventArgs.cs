/*
 * Hands a handler the connection ID and path as read-only values. OperationStatus alone has a
 * public setter, letting the handler substitute another status code.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverAfterRemoveEventArgs : EventArgs {
				
		internal string Charset;
	
				
		internal long _ConnectionID;
		public long ConnectionID {
			get {return _ConnectionID;}
		}
		internal string _Path;
		public string Path {
			get {return _Path;}
		}
		internal int _OperationStatus;
		public int OperationStatus {
			get {return _OperationStatus;}
			set { _OperationStatus = value;}
		}
		
	
		public SftpserverAfterRemoveEventArgs() {}
	}

    
}
