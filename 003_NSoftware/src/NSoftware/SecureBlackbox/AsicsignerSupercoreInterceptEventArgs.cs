/*
 * Holds an operation number, an id string and an untyped object, which handlers can only read.
 * Charset is the exception: it is public here, so handlers can read and replace it.
 */
using System;

namespace nsoftware.SecureBlackbox {

	public class AsicsignerSupercoreInterceptEventArgs : EventArgs
	{
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal Object _obj;

		public int OpId
		{
			get { return _opId; }
		}
		public string Id
		{
			get { return _id; }
		}
		public Object Obj
		{
			get { return _obj; }
		}

		public string Charset
		{
			get { return _charset; }
			set { _charset = value; }
		}

		// Constructors
		public AsicsignerSupercoreInterceptEventArgs() 
		{
		}
	}
}
