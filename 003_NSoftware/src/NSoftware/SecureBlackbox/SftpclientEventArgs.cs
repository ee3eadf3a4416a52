/*
 * Defines the event-data classes for the Sftpclient events, each deriving from EventArgs. Values
 * sit in internal fields, so only code in this assembly can fill them, while public getters expose
 * them read-only to handlers. A few properties also have setters (Skip, Cancel, SignedData,
 * NewPassword, Action), letting a handler write an answer into the same field that assembly code
 * can then read. Every class except the intercept one carries an internal Charset field with no
 * public accessor.
 */
using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Unlike the other classes, Charset here is a public read-write property, and Obj is typed as
	/// object, so a handler must cast it itself.
	/// </summary>
	public class SftpclientSupercoreInterceptEventArgs : EventArgs {
		public int OpId { get { return _opId; } }
		public string Id { get { return _id; } }
		public object Obj { get { return _obj; } }
		public string Charset { get { return _charset;  } set { _charset = value; } }
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;
	}

	public class SftpclientAuthAttemptEventArgs : EventArgs {
		public int AuthType { get { return _AuthType; } }
		internal string Charset;
		internal int _AuthType;
	}

	/// <summary>
	/// Same shape as the attempt args; AuthType is a plain int with no named constants defined
	/// alongside it.
	/// </summary>
	public class SftpclientAuthFailedEventArgs : EventArgs {
		public int AuthType { get { return _AuthType; } }
		internal string Charset;
		internal int _AuthType;
	}

	/// <summary>
	/// Carries no public data, only the internal Charset, so the event being raised is the whole
	/// signal.
	/// </summary>
	public class SftpclientAuthSucceededEventArgs : EventArgs {
		internal string Charset;
	}

	/// <summary>
	/// The getters hand back the stored arrays themselves, so a handler that changes an element
	/// changes the field; decoding the bytes is left to the handler.
	/// </summary>
	public class SftpclientBannerEventArgs : EventArgs {
		public byte[] Text { get { return _Text; } }
		public byte[] Language { get { return _Language; } }
		internal string Charset;
		internal byte[] _Text;
		internal byte[] _Language;
	}

	public class SftpclientDisconnectEventArgs : EventArgs {
		public int CloseReason { get { return _CloseReason; } }
		internal string Charset;
		internal int _CloseReason;
	}

	public class SftpclientErrorEventArgs : EventArgs {
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;
	}

	/// <summary>
	/// All inputs are read-only strings; SignedData is the only writable property, where a handler
	/// places its result for assembly code to read from _SignedData.
	/// </summary>
	public class SftpclientExternalSignEventArgs : EventArgs {
		public string OperationId { get { return _OperationId; } }
		public string HashAlgorithm { get { return _HashAlgorithm; } }
		public string Pars { get { return _Pars; } }
		public string Data { get { return _Data; } }
		public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
		internal string Charset;
		internal string _OperationId;
		internal string _HashAlgorithm;
		internal string _Pars;
		internal string _Data;
		internal string _SignedData;
	}

	/// <summary>
	/// Skip and Cancel start from whatever the internal fields hold, false unless assembly code
	/// sets them, and a handler may overwrite either.
	/// </summary>
	public class SftpclientFileOperationEventArgs : EventArgs {
		public int Operation { get { return _Operation; } }
		public string RemotePath { get { return _RemotePath; } }
		public string LocalPath { get { return _LocalPath; } }
		public bool Skip { get { return _Skip; } set { _Skip = value; } }
		public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
		internal string Charset;
		internal int _Operation;
		internal string _RemotePath;
		internal string _LocalPath;
		internal bool _Skip;
		internal bool _Cancel;
	}

	/// <summary>
	/// Reports an operation's outcome through ErrorCode and Comment; only Cancel is writable.
	/// </summary>
	public class SftpclientFileOperationResultEventArgs : EventArgs {
		public int Operation { get { return _Operation; } }
		public string RemotePath { get { return _RemotePath; } }
		public string LocalPath { get { return _LocalPath; } }
		public int ErrorCode { get { return _ErrorCode; } }
		public string Comment { get { return _Comment; } }
		public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
		internal string Charset;
		internal int _Operation;
		internal string _RemotePath;
		internal string _LocalPath;
		internal int _ErrorCode;
		internal string _Comment;
		internal bool _Cancel;
	}

	public class SftpclientKnownKeyReceivedEventArgs : EventArgs {
		public string Algorithm { get { return _Algorithm; } }
		public int Bits { get { return _Bits; } }
		public string FingerprintSHA256 { get { return _FingerprintSHA256; } }
		internal string Charset;
		internal string _Algorithm;
		internal int _Bits;
		internal string _FingerprintSHA256;
	}

	public class SftpclientListEntryEventArgs : EventArgs {
		public string Filename { get { return _Filename; } }
		internal string Charset;
		internal string _Filename;
	}

	public class SftpclientNotificationEventArgs : EventArgs {
		public string EventID { get { return _EventID; } }
		public string EventParam { get { return _EventParam; } }
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;
	}

	/// <summary>
	/// NewPassword and Cancel are both writable, so a handler can answer the Prompt with a value or
	/// decline it.
	/// </summary>
	public class SftpclientPasswordChangeRequestEventArgs : EventArgs {
		public string Prompt { get { return _Prompt; } }
		public string NewPassword { get { return _NewPassword; } set { _NewPassword = value; } }
		public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
		internal string Charset;
		internal string _Prompt;
		internal string _NewPassword;
		internal bool _Cancel;
	}

	/// <summary>
	/// Skip is the only public member and the only one a handler can set.
	/// </summary>
	public class SftpclientPrivateKeyNeededEventArgs : EventArgs {
		public bool Skip { get { return _Skip; } set { _Skip = value; } }
		internal string Charset;
		internal bool _Skip;
	}

	/// <summary>
	/// Total and Current are long, so counts beyond int range fit; Current 512 of Total 2048 gives
	/// 512/2048 = 25 percent, and a handler computing that must handle Total 0.
	/// </summary>
	public class SftpclientProgressEventArgs : EventArgs {
		public long Total { get { return _Total; } }
		public long Current { get { return _Current; } }
		public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
		internal string Charset;
		internal long _Total;
		internal long _Current;
		internal bool _Cancel;
	}

	/// <summary>
	/// Same data as the known-key args plus a writable int Action for the handler's answer; it
	/// stays 0 unless assembly code set _Action first or the handler writes it.
	/// </summary>
	public class SftpclientUnknownKeyReceivedEventArgs : EventArgs {
		public string Algorithm { get { return _Algorithm; } }
		public int Bits { get { return _Bits; } }
		public string FingerprintSHA256 { get { return _FingerprintSHA256; } }
		public int Action { get { return _Action; } set { _Action = value; } }
		internal string Charset;
		internal string _Algorithm;
		internal int _Bits;
		internal string _FingerprintSHA256;
		internal int _Action;
	}
}
