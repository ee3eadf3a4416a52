/*
 * Defines the exception type and the event-argument classes for the XAdES signer. Each argument
 * class keeps its data in internal fields that code in this assembly fills in, and exposes them
 * through public properties. Most of those properties are read-only to outside code. A few have
 * setters, so a handler can assign a value the raising code may later read. Most of the classes
 * also carry an internal Charset string.
 */
using System;
using System.IO;

namespace nsoftware.SecureBlackbox {
	[Serializable]
	public class SecureBlackboxXadessignerException : SecureBlackboxException {
		public SecureBlackboxXadessignerException () {}
		public SecureBlackboxXadessignerException (string msg) : base(msg) {}
		public SecureBlackboxXadessignerException (string msg, Exception e) : base(msg, e) {}
		/// <summary>
		/// Hands an sbx200n instance to the matching base constructor; because it is internal, only
		/// this assembly can build the exception this way.
		/// </summary>
		internal SecureBlackboxXadessignerException (sbx200n e) : base(e) { }
	}

	/// <summary>
	/// OpId, Id and Obj are read-only to handlers, while Charset is public here and can be both
	/// read and replaced.
	/// </summary>
	public class XadessignerSupercoreInterceptEventArgs : EventArgs {
		public int OpId { get { return _opId; } }
		public string Id { get { return _id; } }
		public object Obj { get { return _obj; } }

		public string Charset { get { return _charset; } set { _charset = value; } }
		internal string _charset;

		internal int _opId;
		internal string _id;
		internal object _obj;

	}

	/// <summary>
	/// Both values are read-only outside the assembly, so a handler can inspect the error but not
	/// change it.
	/// </summary>
	public class XadessignerErrorEventArgs : EventArgs {
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
		internal string Charset;

		internal int _ErrorCode;
		internal string _Description;

	}

	/// <summary>
	/// SignedData is the only property a handler can assign; OperationId, HashAlgorithm, Pars and
	/// Data are read-only inputs.
	/// </summary>
	public class XadessignerExternalSignEventArgs : EventArgs {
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
	/// Only the two whitespace strings are writable; Level, Path and HasChildElements describe the
	/// element and cannot be changed by a handler.
	/// </summary>
	public class XadessignerFormatElementEventArgs : EventArgs {
		public string StartTagWhitespace { get { return _StartTagWhitespace; } set { _StartTagWhitespace = value; } }
		public string EndTagWhitespace { get { return _EndTagWhitespace; } set { _EndTagWhitespace = value; } }
		public int Level { get { return _Level; } }
		public string Path { get { return _Path; } }
		public bool HasChildElements { get { return _HasChildElements; } }
		internal string Charset;
		internal string _StartTagWhitespace;
		internal string _EndTagWhitespace;
		internal int _Level;
		internal string _Path;
		internal bool _HasChildElements;

	}

	/// <summary>
	/// Text is writable, while TextType is a plain integer with no named values defined in this
	/// file.
	/// </summary>
	public class XadessignerFormatTextEventArgs : EventArgs {
		public string Text { get { return _Text; } set { _Text = value; } }
		public int TextType { get { return _TextType; } }
		public int Level { get { return _Level; } }
		public string Path { get { return _Path; } }
		internal string Charset;
		internal string _Text;
		internal int _TextType;
		internal int _Level;
		internal string _Path;

	}

	public class XadessignerNotificationEventArgs : EventArgs {
		public string EventID { get { return _EventID; } }
		public string EventParam { get { return _EventParam; } }
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;

	}

	/// <summary>
	/// Both members are read-only, so a handler can only inspect the URI and the reference index.
	/// </summary>
	public class XadessignerResolveReferenceEventArgs : EventArgs {
		public string URI { get { return _URI; } }
		public int ReferenceIndex { get { return _ReferenceIndex; } }
		internal string Charset;
		internal string _URI;
		internal int _ReferenceIndex;

	}

	/// <summary>
	/// Cert returns the stored array itself, not a copy, so a handler that edits its contents
	/// changes the data this object holds; URI is writable.
	/// </summary>
	public class XadessignerStoreCertificateEventArgs : EventArgs {
		public byte[] Cert { get { return _Cert; } }
		public string URI { get { return _URI; } set { _URI = value; } }
		internal string Charset;
		internal byte[] _Cert;
		internal string _URI;

	}

	/// <summary>
	/// As with certificates, the CRL bytes are returned by reference and URI can be assigned.
	/// </summary>
	public class XadessignerStoreCRLEventArgs : EventArgs {
		public byte[] CRL { get { return _CRL; } }
		public string URI { get { return _URI; } set { _URI = value; } }
		internal string Charset;
		internal byte[] _CRL;
		internal string _URI;

	}

	/// <summary>
	/// OCSPResponse returns the array reference directly; URI is the handler-writable member.
	/// </summary>
	public class XadessignerStoreOCSPResponseEventArgs : EventArgs {
		public byte[] OCSPResponse { get { return _OCSPResponse; } }
		public string URI { get { return _URI; } set { _URI = value; } }
		internal string Charset;
		internal byte[] _OCSPResponse;
		internal string _URI;

	}

	/// <summary>
	/// A bool field defaults to false, so Accept reads false unless the creating code or a handler
	/// sets it.
	/// </summary>
	public class XadessignerTLSCertValidateEventArgs : EventArgs {
		public string ServerHostname { get { return _ServerHostname; } }
		public string ServerIP { get { return _ServerIP; } }
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		internal string Charset;
		internal string _ServerHostname;
		internal string _ServerIP;
		internal bool _Accept;

	}

	/// <summary>
	/// Unlike the other argument classes in this file, it has no Charset field, only the error code
	/// and description.
	/// </summary>
	public class XadessignerAsyncCompletedEventArgs : EventArgs {
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
		internal int _ErrorCode;
		internal string _Description;
	}

}
