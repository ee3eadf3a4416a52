/*
 * Passes an operation number, an identifier and an arbitrary object to an intercept handler.
 * Unlike the other args, Charset here is a public read-write property backed by _charset.
 */
using System;

namespace nsoftware.SecureBlackbox {

	using nsoftware.SecureBlackbox.Base;
	using nsoftware.SecureBlackbox.Async;

	public class ArchivereaderSupercoreInterceptEventArgs : EventArgs {
		internal int _opId;
		internal string _id;
		internal Object _obj;
		internal String _charset;

		public int OpId { get { return _opId; } }
		public string Id { get { return _id; } }
		public Object Obj { get { return _obj; } }
		public String Charset { get { return _charset; } set { _charset = value; } }
	}
}
