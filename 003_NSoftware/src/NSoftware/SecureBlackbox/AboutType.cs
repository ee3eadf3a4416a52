/*
 * Defines the office verifier's exception type and the argument objects passed to its events. Each
 * argument class keeps its data in internal fields, which code in this assembly fills before
 * raising the event. Public properties expose those fields, and most of them are read-only. A few
 * properties also have setters, so a handler can write a choice or a value back into the same
 * object. Every class has only a parameterless constructor, so nothing is checked on creation and
 * fields start at the language defaults: null, zero or false.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The three public constructors pass only their message and inner exception through to
	/// SecureBlackboxException.
	/// </summary>
	[System.Serializable]
	public class SecureBlackboxOfficeverifierException : nsoftware.SecureBlackbox.SecureBlackboxException
	{
		public SecureBlackboxOfficeverifierException() : base() { }
		public SecureBlackboxOfficeverifierException(String msg) : base(msg) { }
		public SecureBlackboxOfficeverifierException(String msg, System.Exception e) : base(msg, e) { }
		/// <summary>
		/// Being internal, this constructor can only be called from this assembly; it hands the
		/// sbx200n unchanged to the base constructor.
		/// </summary>
		internal SecureBlackboxOfficeverifierException(sbx200n e) : base(e) { }
	}

	/// <summary>
	/// Unlike the other argument classes, this one exposes Charset as a public read-write property,
	/// so a handler may replace it, while OpId, Id and Obj stay read-only.
	/// </summary>
	public class OfficeverifierSupercoreInterceptEventArgs : EventArgs
	{
		internal string _charset;
		internal int _opId;
		internal string _id;
		/// <summary>
		/// Typed as plain Object, so a handler must cast it to whatever type the raiser stored in
		/// it.
		/// </summary>
		internal Object _obj;
		
		public int OpId { get { return _opId; } }
		public string Id { get { return _id; } }
		public Object Obj { get { return _obj; } }
		public string Charset { get { return _charset; } set { _charset = value; } }
		public OfficeverifierSupercoreInterceptEventArgs() { }
	}

	public class OfficeverifierChainValidatedEventArgs : EventArgs
	{
		/// <summary>
		/// Here and in the classes below, Charset is an internal field with no property, so
		/// handlers can neither read nor set it.
		/// </summary>
		internal string Charset;
		internal string _SubjectRDN;
		/// <summary>
		/// Kept as raw integers with no enum, so their meaning comes only from the code that fills
		/// them.
		/// </summary>
		internal int _ValidationResult;
		internal int _ValidationDetails;

		public string SubjectRDN { get { return _SubjectRDN; } }
		public int ValidationResult { get { return _ValidationResult; } }
		public int ValidationDetails { get { return _ValidationDetails; } }

		public OfficeverifierChainValidatedEventArgs() { }
	}

	public class OfficeverifierErrorEventArgs : EventArgs
	{
		internal string Charset;
		/// <summary>
		/// Both values are read-only for handlers, so a handler can report or log the error but
		/// cannot alter it.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
		public OfficeverifierErrorEventArgs() { }
	}

	public class OfficeverifierNotificationEventArgs : EventArgs
	{
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;

		public string EventID { get { return _EventID; } }
		public string EventParam { get { return _EventParam; } }
		public OfficeverifierNotificationEventArgs() { }
	}

	/// <summary>
	/// The Retrieve argument classes carry only a read-only URI and offer no member through which a
	/// handler could hand data back.
	/// </summary>
	public class OfficeverifierRetrieveCertificateEventArgs : EventArgs
	{
		internal string Charset;
		internal string _URI;

		public string URI { get { return _URI; } }
		public OfficeverifierRetrieveCertificateEventArgs() { }
	}

	public class OfficeverifierRetrieveCRLEventArgs : EventArgs
	{
		internal string Charset;
		internal string _URI;

		public string URI { get { return _URI; } }
		public OfficeverifierRetrieveCRLEventArgs() { }
	}

	public class OfficeverifierRetrieveOCSPResponseEventArgs : EventArgs
	{
		internal string Charset;
		internal string _URI;

		public string URI { get { return _URI; } }
		public OfficeverifierRetrieveOCSPResponseEventArgs() { }
	}

	public class OfficeverifierSignatureFoundEventArgs : EventArgs
	{
		internal string Charset;
		internal string _IssuerRDN;
		/// <summary>
		/// These array getters return the stored reference rather than a copy, so a handler that
		/// edits the array changes the field itself.
		/// </summary>
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal bool _CertFound;
		/// <summary>
		/// ValidateSignature and ValidateChain are the only writable members here; each starts as
		/// whatever the raiser assigned, or false if nothing was assigned.
		/// </summary>
		internal bool _ValidateSignature;
		internal bool _ValidateChain;

		public string IssuerRDN { get { return _IssuerRDN; } }
		public byte[] SerialNumber { get { return _SerialNumber; } }
		public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
		public bool CertFound { get { return _CertFound; } }
		public bool ValidateSignature { get { return _ValidateSignature; } set { _ValidateSignature = value; } }
		public bool ValidateChain { get { return _ValidateChain; } set { _ValidateChain = value; } }

		public OfficeverifierSignatureFoundEventArgs() { }
	}

	public class OfficeverifierSignatureValidatedEventArgs : EventArgs
	{
		internal string Charset;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal int _ValidationResult;

		public string IssuerRDN { get { return _IssuerRDN; } }
		public byte[] SerialNumber { get { return _SerialNumber; } }
		public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
		public int ValidationResult { get { return _ValidationResult; } }

		public OfficeverifierSignatureValidatedEventArgs() { }
	}

	/// <summary>
	/// In the Store classes the data array is read-only while URI has a setter, so a handler may
	/// overwrite the URI held in the object.
	/// </summary>
	public class OfficeverifierStoreCertificateEventArgs : EventArgs
	{
		internal string Charset;
		internal byte[] _Cert;
		internal string _URI;

		public byte[] Cert { get { return _Cert; } }
		public string URI { get { return _URI; } set { _URI = value; } }
		public OfficeverifierStoreCertificateEventArgs() { }
	}

	public class OfficeverifierStoreCRLEventArgs : EventArgs
	{
		internal string Charset;
		internal byte[] _CRL;
		internal string _URI;

		public byte[] CRL { get { return _CRL; } }
		public string URI { get { return _URI; } set { _URI = value; } }
		public OfficeverifierStoreCRLEventArgs() { }
	}

	public class OfficeverifierStoreOCSPResponseEventArgs : EventArgs
	{
		internal string Charset;
		internal byte[] _OCSPResponse;
		internal string _URI;

		public byte[] OCSPResponse { get { return _OCSPResponse; } }
		public string URI { get { return _URI; } set { _URI = value; } }
		public OfficeverifierStoreOCSPResponseEventArgs() { }
	}

	/// <summary>
	/// Mirrors the signature-found arguments, with ValidateTimestamp taking the place of
	/// ValidateSignature.
	/// </summary>
	public class OfficeverifierTimestampFoundEventArgs : EventArgs
	{
		internal string Charset;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal bool _CertFound;
		internal bool _ValidateTimestamp;
		internal bool _ValidateChain;

		public string IssuerRDN { get { return _IssuerRDN; } }
		public byte[] SerialNumber { get { return _SerialNumber; } }
		public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
		public bool CertFound { get { return _CertFound; } }
		public bool ValidateTimestamp { get { return _ValidateTimestamp; } set { _ValidateTimestamp = value; } }
		public bool ValidateChain { get { return _ValidateChain; } set { _ValidateChain = value; } }

		public OfficeverifierTimestampFoundEventArgs() { }
	}

	public class OfficeverifierTimestampValidatedEventArgs : EventArgs
	{
		internal string Charset;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		/// <summary>
		/// Time is stored as a string, so no parsing or time zone handling happens in this class.
		/// </summary>
		internal string _Time;
		internal int	_ValidationResult;
		/// <summary>
		/// The chain result and chain details are raw integers, kept separate from the timestamp's
		/// own ValidationResult.
		/// </summary>
		internal int	_ChainValidationResult;
		internal int	_ChainValidationDetails;

		public string IssuerRDN { get { return _IssuerRDN; } }
		public byte[] SerialNumber { get { return _SerialNumber; } }
		public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
		public string Time { get { return _Time; } }
		public int ValidationResult { get { return _ValidationResult; } }
		public int ChainValidationResult { get { return _ChainValidationResult; } }
		public int ChainValidationDetails { get { return _ChainValidationDetails; } }

		public OfficeverifierTimestampValidatedEventArgs() { }
	}

	public class OfficeverifierTLSCertValidateEventArgs : EventArgs
	{
		internal string Charset;
		internal string _ServerHostname;
		internal string _ServerIP;
		/// <summary>
		/// Accept is the only value a handler can change; it starts as whatever the raiser set, or
		/// false by default.
		/// </summary>
		internal bool	_Accept;

		public string ServerHostname { get { return _ServerHostname; } }
		public string ServerIP { get { return _ServerIP; } }
		public bool Accept { get { return _Accept; } set { _Accept = value; } }

		public OfficeverifierTLSCertValidateEventArgs() { }
	}
	
	/// <summary>
	/// Unlike every other argument class here, this one has no Charset; it carries just an error
	/// code and a description.
	/// </summary>
	public class OfficeverifierAsyncCompletedEventArgs : EventArgs
	{
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
		public OfficeverifierAsyncCompletedEventArgs() { }
	}
}
