/*
 * Carries a connection ID and a path, both read-only outside the assembly. A handler states its
 * choice through the settable integer Action.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverBeforeRequestAttributesEventArgs : EventArgs {
				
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
		
	
		public SftpserverBeforeRequestAttributesEventArgs() {}
	}

    
}
