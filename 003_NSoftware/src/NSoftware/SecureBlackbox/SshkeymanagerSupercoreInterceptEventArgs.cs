using System;

namespace nsoftware.SecureBlackbox {
#pragma warning disable 1591
	/// <summary>
	/// Passed to OnSupercoreIntercept. Only Charset is writable by the handler. The other values
	/// are filled in by the component before the event is raised.
	/// </summary>
	public class SshkeymanagerSupercoreInterceptEventArgs : EventArgs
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
		/// Fields are assigned after construction by the raising code, not through this
		/// constructor.
		/// </summary>
		public SshkeymanagerSupercoreInterceptEventArgs() : base() {}

	}
#pragma warning restore 1591

}
