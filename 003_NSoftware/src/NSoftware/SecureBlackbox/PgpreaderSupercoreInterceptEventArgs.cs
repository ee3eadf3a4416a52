namespace nsoftware.SecureBlackbox {
	using System;
	/// <summary>
	/// Event data carrying a raw message object; Charset alone can be set by the handler.
	/// </summary>
	public class PgpreaderSupercoreInterceptEventArgs : System.EventArgs {
		internal string _charset; /* String */
		/// <summary>
		/// Integer id of the operation the message belongs to.
		/// </summary>
		internal int _opId; /* int */
		internal string _id; /* String */
		/// <summary>
		/// Type is given by Id, so a handler checks Id before casting.
		/// </summary>
		internal object _obj; /* object */

		/// <summary>
		/// Operation ID.
		/// </summary>
		public int OpId {
			get {
				return _opId;
			}
		}

		/// <summary>
		/// Message ID. This field defines the type of the message in the obj field.
		/// </summary>
		public string Id {
			get {
				return _id;
			}
		}

		/// <summary>
		/// Message object.
		/// </summary>
		public object Obj {
			get {
				return _obj;
			}
		}

		/// <summary>
		/// Character set.
		/// </summary>
		public string Charset {
			get {
				return _charset;
			}
			set {
				_charset = value;
			}
		}

		public PgpreaderSupercoreInterceptEventArgs() {
		}
	}
}
