/*
 * Exposes the connection, username and submitted password to a handler as read-only values. Two
 * settable flags carry the reply, Accept and ForceChangePassword. Bool fields default to false, so
 * both stay false unless assembly code or the handler sets them.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverAuthPasswordEventArgs : EventArgs {
				
		internal string Charset;
	
				
		internal long _ConnectionID;
		public long ConnectionID {
			get {return _ConnectionID;}
		}
		internal string _Username;
		public string Username {
			get {return _Username;}
		}
		internal string _Password;
		public string Password {
			get {return _Password;}
		}
		internal bool _Accept;
		public bool Accept {
			get {return _Accept;}
			set { _Accept = value;}
		}
		internal bool _ForceChangePassword;
		public bool ForceChangePassword {
			get {return _ForceChangePassword;}
			set { _ForceChangePassword = value;}
		}
		
	
		public SftpserverAuthPasswordEventArgs() {}
	}

    
}
