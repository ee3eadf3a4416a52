/*
 * Carries a connection ID plus old and new paths, all read-only to handlers. The settable integer
 * Action is the only value a handler can return here.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverBeforeRenameFileEventArgs : EventArgs {
				
		internal string Charset;
	
				
		internal long _ConnectionID;
		public long ConnectionID {
			get {return _ConnectionID;}
		}
		internal string _OldPath;
		public string OldPath {
			get {return _OldPath;}
		}
		internal string _NewPath;
		public string NewPath {
			get {return _NewPath;}
		}
		internal int _Action;
		public int Action {
			get {return _Action;}
			set { _Action = value;}
		}
		
	
		public SftpserverBeforeRenameFileEventArgs() {}
	}

    
}
