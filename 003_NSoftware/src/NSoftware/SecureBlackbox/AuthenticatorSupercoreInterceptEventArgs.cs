/*
 * Exposes an operation number, an ID and an object as read-only values. Unlike the sibling event
 * args, Charset here is public and settable.
 */
namespace nsoftware.SecureBlackbox
{

	using System;

	public class AuthenticatorSupercoreInterceptEventArgs : System.EventArgs
	{
		internal string _charset;
		internal int _opId;
		public int OpId { get { return _opId; } }
		internal string _id;
		public string Id { get { return _id; } }
		internal object _obj;
		public object Obj { get { return _obj; } }
		public string Charset { get { return _charset; } set { _charset = value; } }
	}

}
