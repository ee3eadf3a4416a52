/*
 * Exposes an int OpId, a string Id and an untyped Obj, all read-only. Unlike the sibling argument
 * types, Charset here is a public read-write property backed by _charset.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpserverSupercoreInterceptEventArgs : EventArgs {
				
		internal string _charset;
	
		internal int _opId;
		public int OpId {
			get {return _opId;}
		}
		internal string _id;
		public string Id {
			get {return _id;}
		}
		internal object _obj;
		public object Obj {
			get {return _obj;}
		}
		public string Charset {
			get {return _charset;}
			set {_charset = value;}
		}
		
	
		public SftpserverSupercoreInterceptEventArgs() {}
	}

    
}
