/*
 * Defines event argument types in the same pattern as the Usermanager ones: internal fields
 * written by the firing code and public properties read by handlers. Handlers can write only three
 * properties: Accept on certificate validation, SignedData on external signing, and Cancel on
 * progress; everything else is read-only. WebdavclientAsyncCompletedEventArgs is the only type
 * here with no Charset member.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	public class WebdavclientSupercoreInterceptEventArgs : EventArgs {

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

		public WebdavclientSupercoreInterceptEventArgs() { }
	}

	public class WebdavclientCertificateValidateEventArgs : EventArgs {
		internal string Charset;

		internal string _Address;
		public string Address {
			get { return _Address; }
		}

		/// <summary>
		/// A bool field, so Accept reads false unless the firing code or a handler sets it.
		/// </summary>
		internal bool _Accept;
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}

		public WebdavclientCertificateValidateEventArgs() { }
	}

	public class WebdavclientErrorEventArgs : EventArgs {
		internal string Charset;

		internal int _ErrorCode;
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		internal string _Description;
		public string Description {
			get { return _Description; }
		}

		public WebdavclientErrorEventArgs() { }
	}

	public class WebdavclientExternalSignEventArgs : EventArgs {
		internal string Charset;

		internal string _OperationId;
		public string OperationId {
			get { return _OperationId; }
		}

		internal string _HashAlgorithm;
		public string HashAlgorithm {
			get { return _HashAlgorithm; }
		}

		internal string _Pars;
		public string Pars {
			get { return _Pars; }
		}

		internal string _Data;
		public string Data {
			get { return _Data; }
		}

		/// <summary>
		/// Holds whatever string a handler assigns; this type applies no format checks to it.
		/// </summary>
		internal string _SignedData;
		public string SignedData {
			get { return _SignedData; }
			set { _SignedData = value; }
		}

		public WebdavclientExternalSignEventArgs() { }
	}

	public class WebdavclientListEntryEventArgs : EventArgs {
		internal string Charset;

		internal string _Filename;
		public string Filename {
			get { return _Filename; }
		}

		public WebdavclientListEntryEventArgs() { }
	}

	public class WebdavclientNotificationEventArgs : EventArgs {
		internal string Charset;

		internal string _EventID;
		public string EventID {
			get { return _EventID; }
		}

		internal string _EventParam;
		public string EventParam {
			get { return _EventParam; }
		}

		public WebdavclientNotificationEventArgs() { }
	}

	public class WebdavclientOperationErrorEventArgs : EventArgs {
		internal string Charset;

		internal string _URL;
		public string URL {
			get { return _URL; }
		}

		/// <summary>
		/// Status and Error are kept as strings, so this type does no numeric conversion.
		/// </summary>
		internal string _Status;
		public string Status {
			get { return _Status; }
		}

		internal string _Error;
		public string Error {
			get { return _Error; }
		}

		internal string _Description;
		public string Description {
			get { return _Description; }
		}

		public WebdavclientOperationErrorEventArgs() { }
	}

	public class WebdavclientProgressEventArgs : EventArgs {
		internal string Charset;

		/// <summary>
		/// Total and Current are 64-bit counts. For example, Current 512 over Total 2048 gives a
		/// ratio of 0.25; divide only when Total is non-zero.
		/// </summary>
		internal long _Total;
		public long Total {
			get { return _Total; }
		}

		internal long _Current;
		public long Current {
			get { return _Current; }
		}

		/// <summary>
		/// Defaults to false; a handler may set it to true.
		/// </summary>
		internal bool _Cancel;
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}

		public WebdavclientProgressEventArgs() { }
	}

	/// <summary>
	/// Carries only an error code and a description, with no Charset, unlike the other argument
	/// types in this file.
	/// </summary>
	public class WebdavclientAsyncCompletedEventArgs : EventArgs {

		internal int _ErrorCode;
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		internal string _Description;
		public string Description {
			get { return _Description; }
		}

		public WebdavclientAsyncCompletedEventArgs() { }
	}

}
