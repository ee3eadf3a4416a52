using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Describes one attempt by connection ID, username and numeric AuthType, all read-only. The
	/// handler's answer returns through Accept, the single settable property.
	/// </summary>
	public class SftpserverAuthAttemptEventArgs : EventArgs {
				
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
		internal bool _Accept;
		public bool Accept {
			get {return _Accept;}
			set { _Accept = value;}
		}
		
	
		public SftpserverAuthAttemptEventArgs() {}
	}

    
}
