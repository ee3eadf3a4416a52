/*
 * Reports a connection ID, username and numeric AuthType, all through getters only. Handlers
 * cannot change any value here.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverAuthSucceededEventArgs : EventArgs {
				
		internal string Charset;
	
				
		internal long _ConnectionID;
		public long ConnectionID {
			get {return _ConnectionID;}
		}
		internal string _Username;
		public string Username {
			get {return _Username;}
		}
		internal int _AuthType;
		public int AuthType {
			get {return _AuthType;}
		}
		
	
		public SftpserverAuthSucceededEventArgs() {}
	}

    
}
