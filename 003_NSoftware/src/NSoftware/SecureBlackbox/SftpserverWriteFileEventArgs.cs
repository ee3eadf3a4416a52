/*
 * Identifies a write by handle and a 64-bit Offset on one connection, all read-only.
 * OperationStatus is the settable reply. Unlike the ReadFile argument type, no Size is exposed.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverWriteFileEventArgs : EventArgs {
				
		internal string Charset;
	
				
		internal long _ConnectionID;
		public long ConnectionID {
			get {return _ConnectionID;}
		}
		internal string _Handle;
		public string Handle {
			get {return _Handle;}
		}
		internal long _Offset;
		public long Offset {
			get {return _Offset;}
		}
		internal int _OperationStatus;
		public int OperationStatus {
			get {return _OperationStatus;}
			set { _OperationStatus = value;}
		}
		
	
		public SftpserverWriteFileEventArgs() {}
	}

    
}
