/*
 * Declares the exception type for the OTP server, which can wrap an internal sbx200n, and the
 * event-argument classes for its intercept, error and notification events. Their data fields are
 * internal, so only this assembly fills them. Callers get read-only properties, and only the
 * intercept arguments expose a writable Charset.
 */
using System;
using System.ComponentModel;
using nsoftware.SecureBlackbox;
namespace nsoftware.SecureBlackbox {
	[Serializable]
	public class SecureBlackboxOtpserverException : SecureBlackboxException {
		public SecureBlackboxOtpserverException() { }
		public SecureBlackboxOtpserverException(string msg) : base(msg) { }
		public SecureBlackboxOtpserverException(string msg, Exception e) : base(msg, e) { }

		/// <summary>
		/// Lets the assembly turn an internal sbx200n into this public exception type.
		/// </summary>
		internal SecureBlackboxOtpserverException(sbx200n e) : base(e) { }
	}
	public class OtpserverSupercoreInterceptEventArgs : EventArgs {

		internal string _charset;
		public int OpId { get { return _opId; } }
		internal int _opId;
		public string Id { get { return _id; } }
		internal string _id;
		public object Obj { get { return _obj; } }
		internal object _obj;

		public string Charset { get { return _charset; } set { _charset = value; } }	}

	public class OtpserverErrorEventArgs : EventArgs {

		internal string Charset;
		public int ErrorCode { get { return _ErrorCode; } }
		internal int _ErrorCode;
		public string Description { get { return _Description; } }
		internal string _Description;
	}

	public class OtpserverNotificationEventArgs : EventArgs {

		internal string Charset;
		public string EventID { get { return _EventID; } }
		internal string _EventID;
		public string EventParam { get { return _EventParam; } }
		internal string _EventParam;
	}
}
