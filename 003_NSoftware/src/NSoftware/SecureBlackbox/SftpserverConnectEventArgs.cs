/*
 * Gives handlers a connection ID plus a remote address and port. All three are getter-only, so
 * nothing flows back from a handler through this object.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverConnectEventArgs : EventArgs {
				
		internal string Charset;
	
				
		internal long _ConnectionID;
		public long ConnectionID {
			get {return _ConnectionID;}
		}
		internal string _RemoteAddress;
		public string RemoteAddress {
			get {return _RemoteAddress;}
		}
		internal int _RemotePort;
		public int RemotePort {
			get {return _RemotePort;}
		}
		
	
		public SftpserverConnectEventArgs() {}
	}

    
}
