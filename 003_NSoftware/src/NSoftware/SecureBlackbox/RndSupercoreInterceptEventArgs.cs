/*
 * Delivers an operation ID, a string ID and the underlying object to OnSupercoreIntercept
 * handlers, all read-only.
 */
using System;
using System.ComponentModel.Design;

namespace nsoftware.SecureBlackbox {
	#pragma warning disable 1591
	public class RndSupercoreInterceptEventArgs : EventArgs {
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;
		public int OpId { get { return _opId; } }
		public string Id { get { return _id; } }
		public object Obj { get { return _obj; } }
		/// <summary>
		/// Charset is the only writable member, and Rnd.FireSupercoreIntercept sets it before the
		/// handler runs.
		/// </summary>
		public string Charset { get { return _charset; } set { _charset = value; } }
	}
}
