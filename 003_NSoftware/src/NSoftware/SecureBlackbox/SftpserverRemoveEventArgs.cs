/*
 * Passes a connection ID and path to a handler as read-only values. OperationStatus has a public
 * setter, so the handler can replace the status code.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverRemoveEventArgs : EventArgs {
				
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
		
	
		public SftpserverRemoveEventArgs() {}
	}

    
}
