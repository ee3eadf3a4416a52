/*
 * Defines the exception type for the Sshclient component and a set of event-argument classes that
 * carry event data to handlers. Each args class keeps its values in internal fields. Only code in
 * the same assembly can fill those fields, and handlers read them through read-only public
 * properties. A few properties have setters, so a handler can write a value back into the args
 * object, such as a signed result, a new password or a cancel flag. Most args classes also hold an
 * internal Charset, which Banner uses to turn its raw byte fields into strings.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.Security.Permissions;
	using System.Text;
	/// <summary>
	/// Marked serializable for runtime serialization. The public constructors forward to
	/// SecureBlackboxException with no message, with a message, or with a message and an inner
	/// exception.
	/// </summary>
	[Serializable]
		/// <summary>
		///  The exception that is thrown when a SecureBlackbox Sshclient component error occurs.
		/// </summary>
		public class SecureBlackboxSshclientException : SecureBlackboxException {
			
			/// <summary>
			///  Default exception constructor.
			/// </summary>
			public SecureBlackboxSshclientException() : base() { }
			
			/// <summary>
			///  Exception constructor with message.
			/// </summary>
			public SecureBlackboxSshclientException(String msg) : base(msg) { }
			
			/// <summary>
			///  Exception constructor.
			/// </summary>
			public SecureBlackboxSshclientException(String msg, System.Exception e) : base(msg, e) { }
			
			/// <summary>
			/// This constructor is internal, so only this assembly can build the exception from its
			/// own InternalError, which is passed straight to the base constructor.
			/// </summary>
			internal SecureBlackboxSshclientException(InternalError e) : base(e) { }
			
		}

}

namespace nsoftware.SecureBlackbox {
	using System;
	
	using System.Security.Permissions;
	using System.Text;
	
	

	public class SshclientSupercoreInterceptEventArgs : System.EventArgs {
		/// <summary>
		/// Unlike the other args classes, this one exposes its charset through the public Charset
		/// property below, so a handler can read or replace it.
		/// </summary>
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

		public string Charset {
			get { return _charset; }
			set { _charset = value; }
		}
	}

	public class SshclientAuthAttemptEventArgs : System.EventArgs {

		internal string Charset;		public int AuthType {
			get { return _AuthType; }
		}
		internal int _AuthType;

	}

	public class SshclientAuthFailedEventArgs : System.EventArgs {

		internal string Charset;		public int AuthenticationType {
			get { return _AuthenticationType; }
		}
		internal int _AuthenticationType;

	}

	public class SshclientAuthSucceededEventArgs : System.EventArgs {

		internal string Charset;	}

	public class SshclientBannerEventArgs : System.EventArgs {

		/// <summary>
		/// This Charset field feeds the Text and Language getters below.
		/// </summary>
		internal string Charset;		public byte[] TextB {
			get { return _TextB; }
		}
		internal byte[] _TextB;
		/// <summary>
		/// Nothing is cached: each read decodes TextB again with CharsetDecoder and the current
		/// Charset, so reading it twice decodes twice.
		/// </summary>
		public string Text {
			get { return CharsetDecoder.GetString(this.TextB, Charset);}
		}

		public byte[] LanguageB {
			get { return _LanguageB; }
		}
		internal byte[] _LanguageB;
		/// <summary>
		/// Uses the same decoding as Text, applied to LanguageB.
		/// </summary>
		public string Language {
			get { return CharsetDecoder.GetString(this.LanguageB, Charset);}
		}

	}

	public class SshclientCommandCompletedEventArgs : System.EventArgs {

		internal string Charset;		public string Command {
			get { return _Command; }
		}
		internal string _Command;

		public int ExitStatus {
			get { return _ExitStatus; }
		}
		internal int _ExitStatus;

		public string ExitMessage {
			get { return _ExitMessage; }
		}
		internal string _ExitMessage;

		public string ExitSignal {
			get { return _ExitSignal; }
		}
		internal string _ExitSignal;

	}

	public class SshclientCommandStartEventArgs : System.EventArgs {

		internal string Charset;		public string Command {
			get { return _Command; }
		}
		internal string _Command;

	}

	public class SshclientConnectEventArgs : System.EventArgs {

		internal string Charset;	}

	public class SshclientDataReceivedEventArgs : System.EventArgs {

		internal string Charset;		public int Channel {
			get { return _Channel; }
		}
		internal int _Channel;

		public int BytesReceived {
			get { return _BytesReceived; }
		}
		internal int _BytesReceived;

		public int TotalBytesPending {
			get { return _TotalBytesPending; }
		}
		internal int _TotalBytesPending;

	}

	public class SshclientDataSentEventArgs : System.EventArgs {

		internal string Charset;		public int BytesSent {
			get { return _BytesSent; }
		}
		internal int _BytesSent;

		public int BytesPending {
			get { return _BytesPending; }
		}
		internal int _BytesPending;

	}

	public class SshclientDisconnectEventArgs : System.EventArgs {

		internal string Charset;		public int CloseReason {
			get { return _CloseReason; }
		}
		internal int _CloseReason;

	}

	public class SshclientErrorEventArgs : System.EventArgs {

		internal string Charset;		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal int _ErrorCode;

		public string Description {
			get { return _Description; }
		}
		internal string _Description;

	}

	public class SshclientExternalSignEventArgs : System.EventArgs {

		internal string Charset;		public string OperationId {
			get { return _OperationId; }
		}
		internal string _OperationId;

		public string HashAlgorithm {
			get { return _HashAlgorithm; }
		}
		internal string _HashAlgorithm;

		public string Pars {
			get { return _Pars; }
		}
		internal string _Pars;

		public string Data {
			get { return _Data; }
		}
		internal string _Data;

		/// <summary>
		/// This is the only writable property in the class, so a handler can put its signature
		/// result into the args object. It stays null, a string field's default, until something
		/// sets it.
		/// </summary>
		public string SignedData {
			get { return _SignedData; }
			set { _SignedData = value; }
		}
		internal string _SignedData;

	}

	public class SshclientKnownKeyReceivedEventArgs : System.EventArgs {

		internal string Charset;		public int Algorithm {
			get { return _Algorithm; }
		}
		internal int _Algorithm;

		public int Bits {
			get { return _Bits; }
		}
		internal int _Bits;

		public string FingerprintSHA256 {
			get { return _FingerprintSHA256; }
		}
		internal string _FingerprintSHA256;

	}

	public class SshclientNotificationEventArgs : System.EventArgs {

		internal string Charset;		public string EventID {
			get { return _EventID; }
		}
		internal string _EventID;

		public string EventParam {
			get { return _EventParam; }
		}
		internal string _EventParam;

	}

	public class SshclientPasswordChangeRequestEventArgs : System.EventArgs {

		internal string Charset;		public string Prompt {
			get { return _Prompt; }
		}
		internal string _Prompt;

		/// <summary>
		/// NewPassword and Cancel are both writable. They start as null and false until a handler
		/// sets them.
		/// </summary>
		public string NewPassword {
			get { return _NewPassword; }
			set { _NewPassword = value; }
		}
		internal string _NewPassword;

		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}
		internal bool _Cancel;

	}

	public class SshclientPrivateKeyNeededEventArgs : System.EventArgs {

		/// <summary>
		/// Skip starts false, a bool's default, until a handler sets it.
		/// </summary>
		internal string Charset;		public bool Skip {
			get { return _Skip; }
			set { _Skip = value; }
		}
		internal bool _Skip;

	}

	public class SshclientUnknownKeyReceivedEventArgs : System.EventArgs {

		internal string Charset;		public int Algorithm {
			get { return _Algorithm; }
		}
		internal int _Algorithm;

		public int Bits {
			get { return _Bits; }
		}
		internal int _Bits;

		public string FingerprintSHA256 {
			get { return _FingerprintSHA256; }
		}
		internal string _FingerprintSHA256;

		/// <summary>
		/// Action is the only member that sets this class apart from the known-key args. It starts
		/// at 0 until a handler sets it.
		/// </summary>
		public int Action {
			get { return _Action; }
			set { _Action = value; }
		}
		internal int _Action;
	}

	/// <summary>
	/// Unlike the other args classes here, this one has no Charset field and holds only an error
	/// code and a description.
	/// </summary>
	public class SshclientAsyncCompletedEventArgs : System.EventArgs {

		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal int _ErrorCode;

		public string Description {
			get { return _Description; }
		}
		internal string _Description;
	}
}
