/*
 * These classes carry data for the verifier's events: code in the same assembly fills the internal
 * backing fields, and outside code reads them through getters. Only a few members have setters:
 * the intercept Charset, ValidateSignature, ValidateChain, ValidateTimestamp and Accept, so these
 * are the only values a handler can change. Every class except
 * CadesverifierAsyncCompletedEventArgs also has a Charset string. No constructor or validation
 * runs, so a field the assembly never assigns reads as null, 0 or false.
 */
using System;
using System.Security.Cryptography.X509Certificates;
namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Unlike the other classes, Charset here is a public read-write property over _charset rather
	/// than an internal field. Obj is typed as object, so a handler must cast it to whatever type
	/// the sender stored.
	/// </summary>
	public class CadesverifierSupercoreInterceptEventArgs : System.EventArgs {
		internal string _charset;

		internal int _opId;
		public int OpId {
			get { return _opId; }
		}

		internal string _id;
		public string Id {
			get { return _id; }
		}

		internal object _obj;
		public object Obj {
			get { return _obj; }
		}

		public string Charset
		{
			get { return _charset; }
			set { _charset = value; }
		}
	}

	/// <summary>
	/// ValidationResult and ValidationDetails are plain ints, and this class gives them no meaning
	/// of its own, so reading them needs the assembly's code values.
	/// </summary>
	public class CadesverifierChainValidatedEventArgs : System.EventArgs {
		internal string Charset;
		internal string _SubjectRDN;
		public string SubjectRDN {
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

	public class CadesverifierCountersignatureFoundEventArgs : System.EventArgs {
		internal string Charset;
		internal string _IssuerRDN;
		public string IssuerRDN {
			get { return _IssuerRDN; }
		}

		/// <summary>
		/// The getter returns the stored array itself, not a copy, so a handler that changes its
		/// bytes changes what this object holds.
		/// </summary>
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
		/// The setter writes the backing field directly, so a handler's assignment is kept on this
		/// instance. If the assembly never set the field, it reads false.
		/// </summary>
		internal bool _ValidateSignature;
		public bool ValidateSignature
		{
			get { return _ValidateSignature; }
			set { _ValidateSignature = value; }
		}

		internal bool _ValidateChain;
		public bool ValidateChain
		{
			get { return _ValidateChain; }
			set { _ValidateChain = value; }
		}

	}

	/// <summary>
	/// Same identity fields as the found event, with one int result in place of the writable flags,
	/// so a handler can't change anything here.
	/// </summary>
	public class CadesverifierCountersignatureValidatedEventArgs : System.EventArgs {
		internal string Charset;
		internal string _IssuerRDN;
		public string IssuerRDN {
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

	/// <summary>
	/// ErrorCode and Description are read-only outside the assembly, so a handler can inspect the
	/// error but can't change it.
	/// </summary>
	public class CadesverifierErrorEventArgs : System.EventArgs {
		internal string Charset;
		internal int _ErrorCode;
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		internal string _Description;
		public string Description {
			get { return _Description; }
		}

	}

	public class CadesverifierNotificationEventArgs : System.EventArgs {
		internal string Charset;
		internal string _EventID;
		public string EventID {
			get { return _EventID; }
		}

		internal string _EventParam;
		public string EventParam {
			get { return _EventParam; }
		}

	}

	/// <summary>
	/// Same members as the countersignature found class, including the two writable flags.
	/// </summary>
	public class CadesverifierSignatureFoundEventArgs : System.EventArgs {
		internal string Charset;
		internal string _IssuerRDN;
		public string IssuerRDN {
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

		internal bool _ValidateSignature;
		public bool ValidateSignature
		{
			get { return _ValidateSignature; }
			set { _ValidateSignature = value; }
		}

		internal bool _ValidateChain;
		public bool ValidateChain
		{
			get { return _ValidateChain; }
			set { _ValidateChain = value; }
		}

	}

	public class CadesverifierSignatureValidatedEventArgs : System.EventArgs {
		internal string Charset;
		internal string _IssuerRDN;
		public string IssuerRDN {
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

	/// <summary>
	/// Matches the signature found shape, but ValidateTimestamp takes the place of
	/// ValidateSignature.
	/// </summary>
	public class CadesverifierTimestampFoundEventArgs : System.EventArgs {
		internal string Charset;
		internal string _IssuerRDN;
		public string IssuerRDN {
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

		internal bool _ValidateTimestamp;
		public bool ValidateTimestamp
		{
			get { return _ValidateTimestamp; }
			set { _ValidateTimestamp = value; }
		}

		internal bool _ValidateChain;
		public bool ValidateChain
		{
			get { return _ValidateChain; }
			set { _ValidateChain = value; }
		}

	}

	public class CadesverifierTimestampValidatedEventArgs : System.EventArgs {
		internal string Charset;
		internal string _IssuerRDN;
		public string IssuerRDN {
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
		/// The time is stored and returned as a string; this class doesn't parse or check its
		/// format.
		/// </summary>
		internal string _Time;
		public string Time {
			get { return _Time; }
		}

		internal int _ValidationResult;
		public int ValidationResult {
			get { return _ValidationResult; }
		}

		/// <summary>
		/// The chain result and details are separate from ValidationResult, so one event reports
		/// the timestamp result and the chain result apart.
		/// </summary>
		internal int _ChainValidationResult;
		public int ChainValidationResult {
			get { return _ChainValidationResult; }
		}

		internal int _ChainValidationDetails;
		public int ChainValidationDetails {
			get { return _ChainValidationDetails; }
		}

	}

	public class CadesverifierTLSCertValidateEventArgs : System.EventArgs {
		internal string Charset;
		internal string _ServerHostname;
		public string ServerHostname {
			get { return _ServerHostname; }
		}

		internal string _ServerIP;
		public string ServerIP {
			get { return _ServerIP; }
		}

		/// <summary>
		/// Accept is the only writable member in this class; its value before any handler runs is
		/// whatever the assembly stored, or false if nothing was stored.
		/// </summary>
		internal bool _Accept;
		public bool Accept
		{
			get { return _Accept; }
			set { _Accept = value; }
		}

	}

	/// <summary>
	/// Unlike the other classes, this one has no Charset member.
	/// </summary>
	public class CadesverifierAsyncCompletedEventArgs : System.EventArgs {
		internal int _ErrorCode;
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		internal string _Description;
		public string Description {
			get { return _Description; }
		}

	}

}
