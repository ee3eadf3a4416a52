using System;
using System.ComponentModel;
using System.Security.Permissions;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// The <b>WebsocketclientSupercoreInterceptEventArgs</b> type exposes the following data:
	/// </summary>
	public class WebsocketclientSupercoreInterceptEventArgs : System.EventArgs {
		/// <summary>
		/// Kept separate from the other fields because the public Charset property reads and writes
		/// it directly.
		/// </summary>
		internal string _charset;
		public int OpId {
			get {
				return _opId;
			}
		}
		internal int _opId;

		public string Id {
			get {
				return _id;
			}
		}
		internal string _id;

		public object Obj {
			get {
				return _obj;
			}
		}
		internal object _obj;

		public string Charset {
			get {
				return _charset;
			}
			// Writable, unlike the other members, so a handler can change the charset the caller
			// uses afterwards.
			set {
				_charset = value;
			}
		}
	}

	/// <summary>
	/// The <b>WebsocketclientBinaryDataEventArgs</b> type exposes the following data:
	/// </summary>
	public class WebsocketclientBinaryDataEventArgs : System.EventArgs {
		internal string Charset;

		public byte[] Buffer {
			get {
				return _Buffer;
			}
		}
		internal byte[] _Buffer;

		/// <summary>
		/// False means more chunks of the same message follow; join Buffer contents until Last is
		/// true.
		/// </summary>
		public bool Last {
			get {
				return _Last;
			}
		}
		internal bool _Last;
	}

	/// <summary>
	/// The <b>WebsocketclientCertificateValidateEventArgs</b> type exposes the following data:
	/// </summary>
	public class WebsocketclientCertificateValidateEventArgs : System.EventArgs {
		internal string Charset;

		/// <summary>
		/// Address the event is fired for
		///                     </summary>
		public string Address {
			get {
				return _Address;
			}
		}
		internal string _Address;

		/// <summary>
		/// Indicates if connection can proceed
		///                     </summary>
		public bool Accept {
			get {
				return _Accept;
			}
			// Setting Accept is how a handler decides whether the connection may proceed for this
			// certificate.
			set {
				_Accept = value;
			}
		}
		internal bool _Accept;
	}

	/// <summary>
	/// The <b>WebsocketclientErrorEventArgs</b> type exposes the following data:
	/// </summary>
	public class WebsocketclientErrorEventArgs : System.EventArgs {
		internal string Charset;

		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}
		internal int _ErrorCode;

		public string Description {
			get {
				return _Description;
			}
		}
		internal string _Description;
	}

	/// <summary>
	/// The <b>WebsocketclientExternalSignEventArgs</b> type exposes the following data:
	/// </summary>
	public class WebsocketclientExternalSignEventArgs : System.EventArgs {
		internal string Charset;

		public string OperationId {
			get {
				return _OperationId;
			}
		}
		internal string _OperationId;

		public string HashAlgorithm {
			get {
				return _HashAlgorithm;
			}
		}
		internal string _HashAlgorithm;

		public string Pars {
			get {
				return _Pars;
			}
		}
		internal string _Pars;

		public string Data {
			get {
				return _Data;
			}
		}
		internal string _Data;

		public string SignedData {
			get {
				return _SignedData;
			}
			// The one writable member: the handler stores its externally produced signature here,
			// matching the request named by OperationId.
			set {
				_SignedData = value;
			}
		}
		internal string _SignedData;
	}

	/// <summary>
	/// The <b>WebsocketclientKeepAliveResponseEventArgs</b> type exposes the following data:
	/// </summary>
	public class WebsocketclientKeepAliveResponseEventArgs : System.EventArgs {
		/// <summary>
		/// Carries no public data; the event itself signals that a keep-alive reply arrived.
		/// </summary>
		internal string Charset;
	}

	/// <summary>
	/// The <b>WebsocketclientNotificationEventArgs</b> type exposes the following data:
	/// </summary>
	public class WebsocketclientNotificationEventArgs : System.EventArgs {
		internal string Charset;

		public string EventID {
			get {
				return _EventID;
			}
		}
		internal string _EventID;

		public string EventParam {
			get {
				return _EventParam;
			}
		}
		internal string _EventParam;
	}

	/// <summary>
	/// The <b>WebsocketclientTextDataEventArgs</b> type exposes the following data:
	/// </summary>
	public class WebsocketclientTextDataEventArgs : System.EventArgs {
		internal string Charset;

		public string Text {
			get {
				return _Text;
			}
		}
		internal string _Text;

		/// <summary>
		/// As with binary data, a message may arrive in pieces; text is complete only once Last is
		/// true.
		/// </summary>
		public bool Last {
			get {
				return _Last;
			}
		}
		internal bool _Last;
	}

	/// <summary>
	/// The <b>WebsocketclientAsyncCompletedEventArgs</b> type exposes the following data:
	/// </summary>
	public class WebsocketclientAsyncCompletedEventArgs : System.EventArgs {

		/// <summary>
		/// Reports the result of an asynchronous operation; read it together with Description.
		/// </summary>
		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}
		internal int _ErrorCode;

		public string Description {
			get {
				return _Description;
			}
		}
		internal string _Description;
	}
}
