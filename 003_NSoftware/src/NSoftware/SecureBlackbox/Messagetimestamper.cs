/*
 * Event-argument classes for the timestamper's events. Firing code fills their internal fields,
 * and they expose those values as read-only properties. The one exception is the intercept args'
 * Charset, which also has a public setter. The async-completed args keep ErrorCode 0 and
 * Description null unless an error is assigned.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class MessagetimestamperSupercoreInterceptEventArgs : System.EventArgs
	{
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;
		public int OpId {
			get { return _opId; }
		}
		public string Id {
			get { return _id; }
		}
		public object Obj {
			get { return _obj; }
		}
		public string Charset {
			get { return _charset; }
			set { _charset = value; }
		}
	}
	/// <summary>
	/// Here Charset is an internal field with no public accessor, unlike the Charset property on
	/// the intercept args.
	/// </summary>
	public class MessagetimestamperErrorEventArgs : System.EventArgs
	{
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		public string Description {
			get { return _Description; }
		}
	}
	public class MessagetimestamperNotificationEventArgs : System.EventArgs
	{
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;
		public string EventID {
			get { return _EventID; }
		}
		public string EventParam {
			get { return _EventParam; }
		}
	}
	public class MessagetimestamperAsyncCompletedEventArgs : System.EventArgs
	{
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		public string Description {
			get { return _Description; }
		}
	}
}
