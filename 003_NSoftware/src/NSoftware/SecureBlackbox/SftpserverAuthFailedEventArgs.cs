/*
 * Reports a connection ID, username and numeric AuthType. Every property is getter-only, so
 * handlers can observe these values but cannot answer through this object.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverAuthFailedEventArgs : EventArgs {
				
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
		
	
		public SftpserverAuthFailedEventArgs() {}
	}

    
}
