/*
 * Identifies a read by handle, a long Offset and an int Size, all read-only for one connection.
 * Only OperationStatus is settable. Offset is 64-bit, so positions past 2 GiB fit, while Size
 * cannot exceed int.MaxValue.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverReadFileEventArgs : EventArgs {
				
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
		internal int _Size;
		public int Size {
			get {return _Size;}
		}
		internal int _OperationStatus;
		public int OperationStatus {
			get {return _OperationStatus;}
			set { _OperationStatus = value;}
		}
		
	
		public SftpserverReadFileEventArgs() {}
	}

    
}
