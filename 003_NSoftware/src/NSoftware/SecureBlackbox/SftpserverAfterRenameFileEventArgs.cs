/*
 * Gives handlers the connection ID with the old and new paths, all read-only outside the assembly.
 * OperationStatus is the only writable property, so a handler can substitute a status code.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverAfterRenameFileEventArgs : EventArgs {
				
		internal string Charset;
	
				
		internal long _ConnectionID;
		public long ConnectionID {
			get {return _ConnectionID;}
		}
		internal string _OldPath;
		public string OldPath {
			get {return _OldPath;}
		}
		internal string _NewPath;
		public string NewPath {
			get {return _NewPath;}
		}
		internal int _OperationStatus;
		public int OperationStatus {
			get {return _OperationStatus;}
			set { _OperationStatus = value;}
		}
		
	
		public SftpserverAfterRenameFileEventArgs() {}
	}

    
}
