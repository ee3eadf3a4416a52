using System;
using System.ComponentModel;

using nsoftware.SecureBlackbox;

#pragma warning disable 1591

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Event arguments for OnSupercoreIntercept event.
	/// </summary>
	public class MessagetimestampverifierSupercoreInterceptEventArgs : EventArgs {
		/// <summary>
		/// Handlers can only read these values. Only code in this assembly can assign the internal
		/// backing fields.
		/// </summary>
		public int OpId { get { return _opId; } }
		internal int _opId;
		public string Id { get { return _id; } }
		internal string _id;
		public object Obj { get { return _obj; } }
		internal object _obj;

		internal string _charset;
		/// <summary>
		/// Unlike the other members here, Charset has a public setter, so a handler can replace it.
		/// </summary>
		public string Charset { get { return _charset; } set { _charset = value; } }

		public MessagetimestampverifierSupercoreInterceptEventArgs() { }

	}

	/// <summary>
	/// Event arguments for OnError event.
	/// </summary>
	public class MessagetimestampverifierErrorEventArgs : EventArgs {
		public int ErrorCode { get { return _ErrorCode; } }
		internal int _ErrorCode;
		public string Description { get { return _Description; } }
		internal string _Description;

		/// <summary>
		/// Internal, so handlers cannot see or change Charset here, unlike on the intercept
		/// arguments.
		/// </summary>
		internal string Charset;
	}

	/// <summary>
	/// Event arguments for OnNotification event.
	/// </summary>
	public class MessagetimestampverifierNotificationEventArgs : EventArgs {
		public string EventID { get { return _EventID; } }
		internal string _EventID;
		public string EventParam { get { return _EventParam; } }
		internal string _EventParam;

		internal string Charset;
	}

	/// <summary>
	/// Event arguments for the completion of an asynchronous call.
	/// </summary>
	public class MessagetimestampverifierAsyncCompletedEventArgs : EventArgs {
		public int ErrorCode { get { return _ErrorCode; } }
		internal int _ErrorCode;
		public string Description { get { return _Description; } }
		internal string _Description;

	}
}
#pragma warning restore 1591
