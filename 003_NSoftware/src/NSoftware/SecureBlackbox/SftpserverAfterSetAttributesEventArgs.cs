/*
 * Exposes a connection ID and path through getters alone. OperationStatus is the single property a
 * handler may overwrite to report a different status.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverAfterSetAttributesEventArgs : EventArgs {
				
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
		
	
		public SftpserverAfterSetAttributesEventArgs() {}
	}

    
}
