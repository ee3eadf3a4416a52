/*
 * Holds an error code and description, both read-only. Only code inside the assembly can assign
 * the backing fields.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverAsyncCompletedEventArgs : EventArgs {
				
				
		internal int _ErrorCode;
		public int ErrorCode {
			get {return _ErrorCode;}
		}
		internal string _Description;
		public string Description {
			get {return _Description;}
		}
		
	
		public SftpserverAsyncCompletedEventArgs() {}
	}

    
}
