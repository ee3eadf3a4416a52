using System;

namespace nsoftware.SecureBlackbox {
#pragma warning disable 1591
	/// <summary>
	/// Raised for intercepted SymmetricCrypto operations. Handlers may change only Charset.
	/// </summary>
	public class SymmetriccryptoSupercoreInterceptEventArgs : EventArgs
	{
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;

		/*<summary>Returns the operation ID.</summary>*/
		public int OpId { get { return _opId; } }
		/*<summary>Returns the identifier of the intercepted function.</summary>*/
		public string Id { get { return _id; } }
		/*<summary>Returns the object which provides the intercepted function.</summary>*/
		public object Obj { get { return _obj; } }
		/*<summary>Should the application use a specific charset or determine the one used by the underlying component automatically.</summary>*/
		public string Charset { get { return _charset; } set { _charset = value; } }

		/// <summary>
		/// Values are assigned through the internal fields after construction.
		/// </summary>
		public SymmetriccryptoSupercoreInterceptEventArgs() : base() {}

	}
#pragma warning restore 1591

}
