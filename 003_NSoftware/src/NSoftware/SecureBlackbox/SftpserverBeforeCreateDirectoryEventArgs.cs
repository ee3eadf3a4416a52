/*
 * Carries a connection ID and path as read-only values. The integer Action is the one value a
 * handler may set, and it is read back by assembly code.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverBeforeCreateDirectoryEventArgs : EventArgs {
				
		internal string Charset;
	
				
		internal long _ConnectionID;
		public long ConnectionID {
			get {return _ConnectionID;}
		}
		internal string _Path;
		public string Path {
			get {return _Path;}
		}
		internal int _Action;
		public int Action {
			get {return _Action;}
			set { _Action = value;}
		}
		
	
		public SftpserverBeforeCreateDirectoryEventArgs() {}
	}

    
}
