/*
 * Event-argument classes for the Authenticode verifier's events, one class per event, each
 * deriving from EventArgs. Every class keeps its data in internal fields, so code in the same
 * assembly fills them in while handlers mostly see read-only public properties. A few properties
 * also have setters, so a handler can write a value back onto the same object: the intercept
 * Charset, the validation flags on the two "found" events, and the TLS Accept flag. The classes
 * hold no logic beyond these accessors.
 */
using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// OpId, Id and Obj are read-only. Charset, backed by _charset, is the only member here that a
	/// handler can both read and change.
	/// </summary>
	public class AuthenticodeverifierSupercoreInterceptEventArgs : EventArgs
	{
		internal String _charset;

		internal int _opId;
		public int OpId {
			get { return _opId; }
		}
		internal String _id;
		public String Id {
			get { return _id; }
		}
		internal Object _obj;
		public Object Obj {
			get { return _obj; }
		}
		public String Charset {
			get { return _charset; }
			set { _charset = value; }
		}
	}

	/// <summary>
	/// Here Charset is an internal field with no public accessor, so handlers cannot see it. The
	/// same holds for every class below except the async-completion one, which has no Charset at
	/// all.
	/// </summary>
	public class AuthenticodeverifierChainValidatedEventArgs : EventArgs
	{
		internal String Charset;
		internal String _SubjectRDN;
		public String SubjectRDN {
			get { return _SubjectRDN; }
		}
		internal int _ValidationResult;
		public int ValidationResult {
			get { return _ValidationResult; }
		}
		internal int _ValidationDetails;
		public int ValidationDetails {
			get { return _ValidationDetails; }
		}
	}

	public class AuthenticodeverifierErrorEventArgs : EventArgs
	{
		internal String Charset;
		internal int _ErrorCode;
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal String _Description;
		public String Description {
			get { return _Description; }
		}
	}

	public class AuthenticodeverifierNotificationEventArgs : EventArgs
	{
		internal String Charset;
		internal String _EventID;
		public String EventID {
			get { return _EventID; }
		}
		internal String _EventParam;
		public String EventParam {
			get { return _EventParam; }
		}
	}

	public class AuthenticodeverifierSignatureFoundEventArgs : EventArgs
	{
		internal String Charset;
		internal String _IssuerRDN;
		public String IssuerRDN {
			get { return _IssuerRDN; }
		}
		internal byte[] _SerialNumber;
		/// <summary>
		/// The getter returns the stored array itself, not a copy, so a handler that changes its
		/// elements also changes the field. SubjectKeyID here and the byte arrays in the classes
		/// below behave the same way.
		/// </summary>
		public byte[] SerialNumber {
			get { return _SerialNumber; }
		}
		internal byte[] _SubjectKeyID;
		public byte[] SubjectKeyID {
			get { return _SubjectKeyID; }
		}
		internal bool _CertFound;
		public bool CertFound {
			get { return _CertFound; }
		}
		/// <summary>
		/// ValidateSignature and ValidateChain are the only writable members of this class, so a
		/// handler can overwrite the flags it was given.
		/// </summary>
		internal bool _ValidateSignature;
		public bool ValidateSignature {
			get { return _ValidateSignature; }
			set { _ValidateSignature = value; }
		}
		internal bool _ValidateChain;
		public bool ValidateChain {
			get { return _ValidateChain; }
			set { _ValidateChain = value; }
		}
	}

	public class AuthenticodeverifierSignatureValidatedEventArgs : EventArgs
	{
		internal String Charset;
		internal String _IssuerRDN;
		public String IssuerRDN {
			get { return _IssuerRDN; }
		}
		internal byte[] _SerialNumber;
		public byte[] SerialNumber {
			get { return _SerialNumber; }
		}
		internal byte[] _SubjectKeyID;
		public byte[] SubjectKeyID {
			get { return _SubjectKeyID; }
		}
		internal int _ValidationResult;
		public int ValidationResult {
			get { return _ValidationResult; }
		}
	}

	public class AuthenticodeverifierTimestampFoundEventArgs : EventArgs
	{
		internal String Charset;
		internal String _IssuerRDN;
		public String IssuerRDN {
			get { return _IssuerRDN; }
		}
		internal byte[] _SerialNumber;
		public byte[] SerialNumber {
			get { return _SerialNumber; }
		}
		internal byte[] _SubjectKeyID;
		public byte[] SubjectKeyID {
			get { return _SubjectKeyID; }
		}
		internal bool _CertFound;
		public bool CertFound {
			get { return _CertFound; }
		}
		/// <summary>
		/// This follows the same pattern as SignatureFound, with ValidateTimestamp in place of
		/// ValidateSignature.
		/// </summary>
		internal bool _ValidateTimestamp;
		public bool ValidateTimestamp {
			get { return _ValidateTimestamp; }
			set { _ValidateTimestamp = value; }
		}
		internal bool _ValidateChain;
		public bool ValidateChain {
			get { return _ValidateChain; }
			set { _ValidateChain = value; }
		}
	}

	public class AuthenticodeverifierTimestampValidatedEventArgs : EventArgs
	{
		internal String Charset;
		internal String _IssuerRDN;
		public String IssuerRDN {
			get { return _IssuerRDN; }
		}
		internal byte[] _SerialNumber;
		public byte[] SerialNumber {
			get { return _SerialNumber; }
		}
		internal byte[] _SubjectKeyID;
		public byte[] SubjectKeyID {
			get { return _SubjectKeyID; }
		}
		/// <summary>
		/// Time is carried as a plain string rather than a DateTime, and no format is enforced
		/// here.
		/// </summary>
		internal String _Time;
		public String Time {
			get { return _Time; }
		}
		internal int _ValidationResult;
		public int ValidationResult {
			get { return _ValidationResult; }
		}
		internal int _ChainValidationResult;
		public int ChainValidationResult {
			get { return _ChainValidationResult; }
		}
		internal int _ChainValidationDetails;
		public int ChainValidationDetails {
			get { return _ChainValidationDetails; }
		}
	}

	public class AuthenticodeverifierTLSCertValidateEventArgs : EventArgs
	{
		internal String Charset;
		internal String _ServerHostname;
		public String ServerHostname {
			get { return _ServerHostname; }
		}
		internal String _ServerIP;
		public String ServerIP {
			get { return _ServerIP; }
		}
		/// <summary>
		/// Accept is the only writable member, while ServerHostname and ServerIP stay read-only for
		/// the handler.
		/// </summary>
		internal bool _Accept;
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
	}

    /// <summary>
    /// Async completion carries only an error code and a description, with no Charset field, unlike
    /// the other classes.
    /// </summary>
    public class AuthenticodeverifierAsyncCompletedEventArgs : EventArgs
	{
		internal int _ErrorCode;
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal String _Description;
		public String Description {
			get { return _Description; }
		}
	}
}
