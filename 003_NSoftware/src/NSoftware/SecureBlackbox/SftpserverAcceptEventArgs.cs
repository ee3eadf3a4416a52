/*
 * Carries a remote address and port to handlers as read-only values; Accept is the one property a
 * handler can write back.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverAcceptEventArgs : EventArgs {
				
		internal string Charset;
	
				
		internal string _RemoteAddress;
		public string RemoteAddress {
			get {return _RemoteAddress;}
		}
		internal int _RemotePort;
		public int RemotePort {
			get {return _RemotePort;}
		}
		internal bool _Accept;
		public bool Accept {
			get {return _Accept;}
			set { _Accept = value;}
		}
		
	
		public SftpserverAcceptEventArgs() {}
	}

    
}
