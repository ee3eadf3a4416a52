/*
 * Carries only a read-only connection ID. Handlers receive it but cannot return anything.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverSessionEstablishedEventArgs : EventArgs {
				
		internal string Charset;
	
				
		internal long _ConnectionID;
		public long ConnectionID {
			get {return _ConnectionID;}
		}
		
	
		public SftpserverSessionEstablishedEventArgs() {}
	}

    
}
