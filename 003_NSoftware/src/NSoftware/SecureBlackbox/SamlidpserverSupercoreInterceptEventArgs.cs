/*
 * Delivers an operation ID, a string ID and the underlying object to intercept handlers; all of
 * these are read-only, and only Charset has a public setter.
 */
using System;
using System.ComponentModel.Design;

namespace nsoftware.SecureBlackbox {
	#pragma warning disable 1591
	public class SamlidpserverSupercoreInterceptEventArgs : EventArgs {
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;
		public int OpId { get { return _opId; } }
		public string Id { get { return _id; } }
		public object Obj { get { return _obj; } }
		public string Charset { get { return _charset; } set { _charset = value; } }
	}
}
