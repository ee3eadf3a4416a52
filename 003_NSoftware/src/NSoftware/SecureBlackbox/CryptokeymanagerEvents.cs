/*
 * Carries the data passed to Cryptokeymanager's event handlers. The fields are internal, so only
 * the component fills them, and handlers read them through getters. Password and Cancel in the
 * PasswordNeeded args are settable, and FirePasswordNeeded copies them back to the caller after
 * the handler returns. The async-completion args carry no charset and leave ErrorCode at 0 and
 * Description null when the operation succeeded.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class CryptokeymanagerSupercoreInterceptEventArgs : EventArgs { 
		internal string _charset;

		internal int _opId;

		public int OpId {
			get { return this._opId; }
		}
		internal string _id;

		public string Id {
			get { return this._id; }
		}
		internal Object _obj;

		public Object Obj {
			get { return this._obj; }
		}
		/// <summary>
		/// Only this args type exposes Charset publicly with a setter; the other types keep it as
		/// an internal field.
		/// </summary>
		public string Charset {
			get { return this._charset; }
			set { this._charset =  value; }
		}
	}
	public class CryptokeymanagerErrorEventArgs : EventArgs { 
		internal string Charset;

		internal int _ErrorCode;

		public int ErrorCode {
			get { return this._ErrorCode; }
		}
		internal string _Description;

		public string Description {
			get { return this._Description; }
		}
	}
	public class CryptokeymanagerNotificationEventArgs : EventArgs { 
		internal string Charset;

		internal string _EventID;

		public string EventID {
			get { return this._EventID; }
		}
		internal string _EventParam;

		public string EventParam {
			get { return this._EventParam; }
		}
	}
	public class CryptokeymanagerPasswordNeededEventArgs : EventArgs { 
		internal string Charset;

		internal string _NeededFor;

		public string NeededFor {
			get { return this._NeededFor; }
		}
		internal string _Password;

		/// <summary>
		/// Whatever a handler assigns here is copied into password[0] after the event, even if the
		/// handler throws.
		/// </summary>
		public string Password {
			get { return this._Password; }
			set { this._Password =  value; }
		}
		internal bool _Cancel;

		/// <summary>
		/// Setting this to true is returned to the caller through cancel[0].
		/// </summary>
		public bool Cancel {
			get { return this._Cancel; }
			set { this._Cancel =  value; }
		}
	}
	public class CryptokeymanagerAsyncCompletedEventArgs : EventArgs { 
	  internal int _ErrorCode;
	  public int ErrorCode { get { return this._ErrorCode; } }
	  internal string _Description;
	  public string Description { get { return this._Description; } }
	}
}
