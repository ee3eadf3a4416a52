/*
 * Presents a path and the integer Modes and Access values, all read-only, for one connection. The
 * handler replies through two setters, OperationStatus and a string Handle. By contrast, the
 * ReadFile, WriteFile and CloseFile argument types expose Handle read-only.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverOpenFileEventArgs : EventArgs {
				
		internal string Charset;
	
				
		internal long _ConnectionID;
		public long ConnectionID {
			get {return _ConnectionID;}
		}
		internal string _Path;
		public string Path {
			get {return _Path;}
		}
		internal int _Modes;
		public int Modes {
			get {return _Modes;}
		}
		internal int _Access;
		public int Access {
			get {return _Access;}
		}
		internal int _OperationStatus;
		public int OperationStatus {
			get {return _OperationStatus;}
			set { _OperationStatus = value;}
		}
		internal string _Handle;
		public string Handle {
			get {return _Handle;}
			set { _Handle = value;}
		}
		
	
		public SftpserverOpenFileEventArgs() {}
	}

    
}
