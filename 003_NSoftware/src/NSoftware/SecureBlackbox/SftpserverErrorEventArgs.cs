/*
 * Delivers an error code and its description as read-only values. No property has a setter, so
 * handlers only observe.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverErrorEventArgs : EventArgs {
				
		internal string Charset;
	
				
		internal int _ErrorCode;
		public int ErrorCode {
			get {return _ErrorCode;}
		}
		internal string _Description;
		public string Description {
			get {return _Description;}
		}
		
	
		public SftpserverErrorEventArgs() {}
	}

    
}
