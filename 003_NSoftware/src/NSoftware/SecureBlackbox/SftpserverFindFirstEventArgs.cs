/*
 * Gives a connection ID and path read-only. Two values flow back from the handler, OperationStatus
 * and a string Handle. Handle is settable here, whereas the FindNext and FindClose argument types
 * expose Handle only for reading.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverFindFirstEventArgs : EventArgs {
				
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
		internal string _Handle;
		public string Handle {
			get {return _Handle;}
			set { _Handle = value;}
		}
		
	
		public SftpserverFindFirstEventArgs() {}
	}

    
}
