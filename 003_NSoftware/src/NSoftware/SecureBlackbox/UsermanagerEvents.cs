/*
 * Holds the event argument types that Usermanager's Fire methods fill through internal fields
 * before raising an event. Handlers see read-only properties, except Charset on the intercept
 * arguments, which has a public setter. The parameterless constructors set nothing, so any value
 * the firing code does not assign keeps its default.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	public class UsermanagerSupercoreInterceptEventArgs : EventArgs {

		internal string _charset;
		public int OpId {
			get { return _opId; }
		}

		internal int _opId;
		public string Id {
			get { return _id; }
		}

		internal string _id;
		public object Obj {
			get { return _obj; }
		}

		internal object _obj;
		public string Charset { get {return _charset;} set {_charset = value;} }

		public UsermanagerSupercoreInterceptEventArgs() { }
	}

	public class UsermanagerErrorEventArgs : EventArgs {
		internal string Charset;

		internal int _ErrorCode;
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		internal string _Description;
		public string Description {
			get { return _Description; }
		}

		public UsermanagerErrorEventArgs() { }
	}

	public class UsermanagerNotificationEventArgs : EventArgs {
		internal string Charset;

		internal string _EventID;
		public string EventID {
			get { return _EventID; }
		}

		internal string _EventParam;
		public string EventParam {
			get { return _EventParam; }
		}

		public UsermanagerNotificationEventArgs() { }
	}

}
