/*
 * Supplies the connection ID and username as read-only values. The handler replies through Accept,
 * the only writable property, which defaults to false unless assembly code sets it first.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverAuthPublicKeyEventArgs : EventArgs {
				
		internal string Charset;
	
				
		internal long _ConnectionID;
		public long ConnectionID {
			get {return _ConnectionID;}
		}
		internal string _Username;
		public string Username {
			get {return _Username;}
		}
		internal bool _Accept;
		public bool Accept {
			get {return _Accept;}
			set { _Accept = value;}
		}
		
	
		public SftpserverAuthPublicKeyEventArgs() {}
	}

    
}
