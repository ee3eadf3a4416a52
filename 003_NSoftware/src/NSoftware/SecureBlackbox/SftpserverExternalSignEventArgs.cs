/*
 * Hands a handler the connection ID, operation ID, hash algorithm name, parameters and data, all
 * read-only. SignedData is the one settable property and the only path by which the handler's
 * result reaches the assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverExternalSignEventArgs : EventArgs {
				
		internal string Charset;
	
				
		internal long _ConnectionID;
		public long ConnectionID {
			get {return _ConnectionID;}
		}
		internal string _OperationId;
		public string OperationId {
			get {return _OperationId;}
		}
		internal string _HashAlgorithm;
		public string HashAlgorithm {
			get {return _HashAlgorithm;}
		}
		internal string _Pars;
		public string Pars {
			get {return _Pars;}
		}
		internal string _Data;
		public string Data {
			get {return _Data;}
		}
		internal string _SignedData;
		public string SignedData {
			get {return _SignedData;}
			set { _SignedData = value;}
		}
		
	
		public SftpserverExternalSignEventArgs() {}
	}

    
}
