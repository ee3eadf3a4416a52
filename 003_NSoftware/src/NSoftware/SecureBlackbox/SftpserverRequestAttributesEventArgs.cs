/*
 * Carries both a Path and a Handle as read-only strings, together with the connection ID.
 * OperationStatus is the one value a handler may set, and the assembly reads it after the handler
 * returns.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverRequestAttributesEventArgs : EventArgs {
				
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
		
	
		public SftpserverRequestAttributesEventArgs() {}
	}

    
}
