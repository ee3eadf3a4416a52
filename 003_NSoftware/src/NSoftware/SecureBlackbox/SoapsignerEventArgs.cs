/*
 * Defines the argument objects passed to the signer's events, one class per event. Every field is
 * internal, so only code in this assembly fills them in, and handlers see them through public
 * properties. Most properties are read-only, but a few have setters, so a handler can change that
 * value on the object it receives: Charset on the intercept arguments, SignedData, the two
 * whitespace strings, Text, the URI of the three store events, and Accept. Every class except the
 * intercept and async-completed ones keeps its Charset as a bare internal field with no public
 * property.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SoapsignerSupercoreInterceptEventArgs: EventArgs {
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;
		/// <summary>
		/// OpId, Id and Obj have getters only, so a handler can read them but not replace them; Obj
		/// is typed object, and its concrete type is left to the raising code.
		/// </summary>
		public int OpId { get { return _opId; } }
		public string Id { get { return _id; } }
		public object Obj { get { return _obj; } }
		public string Charset { get { return _charset; } set { _charset = value; } }
	}

	public class SoapsignerErrorEventArgs: EventArgs {
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}

	public class SoapsignerExternalSignEventArgs: EventArgs {
		internal string Charset;
		internal string _OperationId;
		internal string _HashAlgorithm;
		internal string _Pars;
		internal string _Data;
		internal string _SignedData;
		public string OperationId { get { return _OperationId; } }
		public string HashAlgorithm { get { return _HashAlgorithm; } }
		public string Pars { get { return _Pars; } }
		public string Data { get { return _Data; } }
		/// <summary>
		/// Of the external-sign members only this one is writable, so a handler's output goes here
		/// while the other four stay fixed.
		/// </summary>
		public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
	}

	public class SoapsignerFormatElementEventArgs: EventArgs {
		internal string Charset;
		internal string _StartTagWhitespace;
		internal string _EndTagWhitespace;
		internal int _Level;
		internal string _Path;
		internal bool _HasChildElements;
		/// <summary>
		/// A handler can replace both whitespace strings, but Level, Path and HasChildElements only
		/// describe the element and cannot be changed.
		/// </summary>
		public string StartTagWhitespace { get { return _StartTagWhitespace; } set { _StartTagWhitespace = value; } }
		public string EndTagWhitespace { get { return _EndTagWhitespace; } set { _EndTagWhitespace = value; } }
		public int Level { get { return _Level; } }
		public string Path { get { return _Path; } }
		public bool HasChildElements { get { return _HasChildElements; } }
	}

	public class SoapsignerFormatTextEventArgs: EventArgs {
		internal string Charset;
		internal string _Text;
		internal int _TextType;
		internal int _Level;
		internal string _Path;
		public string Text { get { return _Text; } set { _Text = value; } }
		public int TextType { get { return _TextType; } }
		public int Level { get { return _Level; } }
		public string Path { get { return _Path; } }
	}

	public class SoapsignerNotificationEventArgs: EventArgs {
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;
		public string EventID { get { return _EventID; } }
		public string EventParam { get { return _EventParam; } }
	}

	public class SoapsignerResolveReferenceEventArgs: EventArgs {
		internal string Charset;
		internal string _URI;
		internal int _ReferenceIndex;
		public string URI { get { return _URI; } }
		public int ReferenceIndex { get { return _ReferenceIndex; } }
	}

	public class SoapsignerStoreCertificateEventArgs: EventArgs {
		internal string Charset;
		internal byte[] _Cert;
		internal string _URI;
		/// <summary>
		/// The getter returns the field's own array rather than a copy, so changing its bytes in a
		/// handler changes the bytes held by this object; the CRL and OCSPResponse properties below
		/// behave the same way.
		/// </summary>
		public byte[] Cert { get { return _Cert; } }
		public string URI { get { return _URI; } set { _URI = value; } }
	}

	public class SoapsignerStoreCRLEventArgs: EventArgs {
		internal string Charset;
		internal byte[] _CRL;
		internal string _URI;
		public byte[] CRL { get { return _CRL; } }
		public string URI { get { return _URI; } set { _URI = value; } }
	}

	public class SoapsignerStoreOCSPResponseEventArgs: EventArgs {
		internal string Charset;
		internal byte[] _OCSPResponse;
		internal string _URI;
		public byte[] OCSPResponse { get { return _OCSPResponse; } }
		public string URI { get { return _URI; } set { _URI = value; } }
	}

	public class SoapsignerTLSCertValidateEventArgs: EventArgs {
		internal string Charset;
		internal string _ServerHostname;
		internal string _ServerIP;
		internal bool _Accept;
		public string ServerHostname { get { return _ServerHostname; } }
		public string ServerIP { get { return _ServerIP; } }
		/// <summary>
		/// A bool field starts as false, so Accept reads false unless the raising code or a handler
		/// sets it.
		/// </summary>
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
	}

	public class SoapsignerAsyncCompletedEventArgs: EventArgs {
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}

}
