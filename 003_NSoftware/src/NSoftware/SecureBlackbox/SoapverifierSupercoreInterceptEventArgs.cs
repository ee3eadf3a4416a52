/*
 * Holds a read-only operation number, string id and untyped object. Unlike in the other event
 * classes here, Charset is a public property that can be set.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SoapverifierSupercoreInterceptEventArgs : EventArgs {
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal Object _obj; 

		public int OpId {
			get { return _opId; }
		}

		public string Id {
			get { return _id; }
		}

		public Object Obj {
			get { return _obj; }
		}

		public string Charset {
			get { return _charset; }
			set { _charset = value; }
		}
	}

}
