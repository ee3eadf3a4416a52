/*
 * Defines the exception that Passwordvault members throw and the argument objects passed to its
 * event handlers. Each Fire method in Passwordvault fills the internal fields, including Charset,
 * before it invokes the handler. Handlers read those values through getters. Only Cancel can be
 * written back, and the firing method copies it into the caller's one-element array.
 */
namespace nsoftware.SecureBlackbox {

	[System.Serializable]
	public class SecureBlackboxPasswordvaultException : SecureBlackboxException {
		public SecureBlackboxPasswordvaultException() { }

		public SecureBlackboxPasswordvaultException(string msg) : base(msg) { }

		public SecureBlackboxPasswordvaultException(string msg, System.Exception e) : base(msg, e) { }

		/// <summary>
		/// Passwordvault's methods and properties use this constructor to rethrow failures caught
		/// from the underlying object.
		/// </summary>
		internal SecureBlackboxPasswordvaultException(sbx200n e) : base(e) { }
	}

	public class PasswordvaultSupercoreInterceptEventArgs : System.EventArgs {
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

	public class PasswordvaultEntryKeyNeededEventArgs : System.EventArgs {
		internal string Charset;
		internal string _EntryName;
		internal bool _Cancel;

		public string EntryName {
			get { return _EntryName; }
		}

		/// <summary>
		/// Starts as cancel[0]. The firing method copies it back after the handler runs, even when
		/// the handler threw.
		/// </summary>
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}

	public class PasswordvaultErrorEventArgs : System.EventArgs {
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

	public class PasswordvaultKeyNeededEventArgs : System.EventArgs {
		internal string Charset;
		internal bool _Cancel;

		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}

	public class PasswordvaultNotificationEventArgs : System.EventArgs {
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
	
}
