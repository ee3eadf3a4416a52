// Moved, text unchanged, out of ZalreNo.NetStd.cs: the Messageverifier
// component's exception and event args, which the Messageverifier component needs.
using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Runtime.InteropServices;

namespace /*i2N*/nsoftware/*/i2N*/.SecureBlackbox{
	/// <summary>
	/// The exception that is thrown when a Messageverifier error occurs.
	/// </summary>
	/// <remarks><para>The component can throw an exception when the user attempts to perform some action invalid at the moment (i.e. call an action method when the component is in the error state or set a property to an invalid value), some event handler throws an exception during method call or there is no way to report problems using an event (i.e. problems in the method constructor). In all other cases the component return error information in <see cref="Config">Config</see> property or <see cref="FireError">Error</see> event. This page lists all known values of the Config property and all possible Error events. </para></remarks>
	[Serializable]
	public class SecureBlackboxMessageverifierException : SecureBlackboxException {
		/// <summary>
		/// These constructors mirror the base exception. The internal one wraps an sbx200n so its
		/// code and message carry through.
		/// </summary>
		public SecureBlackboxMessageverifierException() : base() {}
		public SecureBlackboxMessageverifierException(string msg) : base(msg) {}
		public SecureBlackboxMessageverifierException(string msg, Exception e) : base(msg, e) {}
		internal SecureBlackboxMessageverifierException(sbx200n e) : base(e) {}
	}
}
namespace /*i2N*/nsoftware/*/i2N*/.SecureBlackbox{

	#region Messageverifier Event Args

	/// <summary>
	/// The component fires the Error event to notify the hosting application about errors during PKCS#7 handling.
	/// </summary>
	public class MessageverifierErrorEventArgs : System.EventArgs
	{
		internal string Charset = null;

		/// <summary>
		/// The error code.
		/// </summary>
		
		internal int _ErrorCode;

		/// <summary>
		/// Read-only to handlers. The component fills the internal field before the event fires.
		/// </summary>
		public int ErrorCode
		{
			get
			{
				return _ErrorCode;
			}
		}

		/// <summary>
		/// The error description.
		/// </summary>
		
		internal string _Description;

		public string Description
		{
			get
			{
				return _Description;
			}
		}

	}
	/// <summary>
	/// Programs can use this event to observe control flow events at run time. Notifications contain internal debugging information.
	/// </summary>
	public class MessageverifierNotificationEventArgs : System.EventArgs
	{
		internal string Charset = null;

		/// <summary>
		/// Contains a numeric identifier of a control flow event.
		/// </summary>
		
		internal string _EventID;

		public string EventID
		{
			get
			{
				return _EventID;
			}
		}

		/// <summary>
		/// Contains the description of a control flow event.
		/// </summary>
		
		internal string _EventParam;

		public string EventParam
		{
			get
			{
				return _EventParam;
			}
		}

	}
	/// <summary>
	/// This event is fired when an intercepted SBB method executes.
	/// </summary>
	public class MessageverifierSupercoreInterceptEventArgs : System.EventArgs
	{
		internal string _charset = null;

		/// <summary>
		/// This parameter tells which intercepted method the SBB fires this event.
		/// </summary>
		
		internal int _opId;

		public int OpId
		{
			get
			{
				return _opId;
			}
		}

		/// <summary>
		/// Identifies the current processing stage.
		/// </summary>
		
		internal string _id;

		public string Id
		{
			get
			{
				return _id;
			}
		}

		/// <summary>
		/// Contains the implementation-specific object for current processing stage. The actual contents of this object is defined per-stage and is documented separately.
		/// </summary>
		
		internal object _obj;

		public object Obj
		{
			get
			{
				return _obj;
			}
		}

		/// <summary>
		/// This class alone exposes Charset publicly, read and write. The other args classes keep
		/// it as an internal field.
		/// </summary>
		public string Charset
		{
			get
			{
				return this._charset;
			}
			set
			{
				this._charset = value;
			}
		}

	}
	public class MessageverifierSignatureFoundEventArgs : System.EventArgs {
		internal string Charset = null;

		/// <summary>
		/// Contains the IssuerRDN of a certificate which signature has been successfully validated.
		/// </summary>
		internal string _IssuerRDN;
		public string IssuerRDN {
			get {
				return _IssuerRDN;
			}
		}

		/// <summary>
		/// Contains Serial Number of the certificate which signature has been successfully validated.
		/// </summary>
		internal byte[] _SerialNumber;
		/// <summary>
		/// The array is returned as stored, not copied, so a handler that modifies it alters the
		/// args instance.
		/// </summary>
		public byte[] SerialNumber {
			get {
				return _SerialNumber;
			}
		}

		/// <summary>
		/// Contains Subject Key ID of a certificate which signature has been successfully validated.
		/// </summary>
		internal byte[] _SubjectKeyID;
		public byte[] SubjectKeyID {
			get {
				return _SubjectKeyID;
			}
		}

		/// <summary>
		/// A value indicating whether the timestamp has been validated successfully.
		/// </summary>
		internal bool _CertFound;
		public bool CertFound {
			get {
				return _CertFound;
			}
		}

		/// <summary>
		/// Turns on/off the validation of a signature with the corresponding certificate.
		/// </summary>
		internal bool _ValidateSignature;
		/// <summary>
		/// The setter lets an event handler decide, per found signature, whether its signature is
		/// checked. The value is read back after the handler returns.
		/// </summary>
		public bool ValidateSignature {
			get {
				return _ValidateSignature;
			}

			set {
				_ValidateSignature = value;
			}
		}

		/// <summary>
		/// Turns on/off the validation of a certificate trust chain.
		/// </summary>
		internal bool _ValidateChain;
		/// <summary>
		/// Settable by the handler so that chain validation can be turned off for this signature
		/// alone.
		/// </summary>
		public bool ValidateChain {
			get {
				return _ValidateChain;
			}

			set {
				_ValidateChain = value;
			}
		}

	}
	public class MessageverifierSignatureValidatedEventArgs : System.EventArgs {
		internal string Charset = null;

		/// <summary>
		/// Contains the IssuerRDN of a certificate which signature has been successfully validated.
		/// </summary>
		internal string _IssuerRDN;
		public string IssuerRDN {
			get {
				return _IssuerRDN;
			}
		}

		/// <summary>
		/// Contains Serial Number of the certificate which signature has been successfully validated.
		/// </summary>
		internal byte[] _SerialNumber;
		public byte[] SerialNumber {
			get {
				return _SerialNumber;
			}
		}

		/// <summary>
		/// Contains Subject Key ID of a certificate which signature has been successfully validated.
		/// </summary>
		internal byte[] _SubjectKeyID;
		public byte[] SubjectKeyID {
			get {
				return _SubjectKeyID;
			}
		}

		/// <summary>
		/// Signature validation result.
		/// </summary>
		internal int _ValidationResult;
		public int ValidationResult {
			get {
				return _ValidationResult;
			}
		}

	}
	public class MessageverifierTimestampFoundEventArgs : System.EventArgs {
		internal string Charset = null;

		/// <summary>
		/// Contains the IssuerRDN of a certificate which signature has been successfully validated.
		/// </summary>
		internal string _IssuerRDN;
		public string IssuerRDN {
			get {
				return _IssuerRDN;
			}
		}

		/// <summary>
		/// Contains Serial Number of the certificate which signature has been successfully validated.
		/// </summary>
		internal byte[] _SerialNumber;
		public byte[] SerialNumber {
			get {
				return _SerialNumber;
			}
		}

		/// <summary>
		/// Contains Subject Key ID of a certificate which signature has been successfully validated.
		/// </summary>
		internal byte[] _SubjectKeyID;
		public byte[] SubjectKeyID {
			get {
				return _SubjectKeyID;
			}
		}

		/// <summary>
		/// A value indicating whether the timestamp has been validated successfully.
		/// </summary>
		internal bool _CertFound;
		public bool CertFound {
			get {
				return _CertFound;
			}
		}

		/// <summary>
		/// Turns on/off the validation of a timestamp with the corresponding certificate.
		/// </summary>
		internal bool _ValidateTimestamp;
		/// <summary>
		/// Settable by the handler, so a found timestamp can be skipped from validation case by
		/// case.
		/// </summary>
		public bool ValidateTimestamp {
			get {
				return _ValidateTimestamp;
			}

			set {
				_ValidateTimestamp = value;
			}
		}

		/// <summary>
		/// Turns on/off the validation of a certificate trust chain.
		/// </summary>
		internal bool _ValidateChain;
		/// <summary>
		/// Settable by the handler to control trust-chain validation for this timestamp alone.
		/// </summary>
		public bool ValidateChain {
			get {
				return _ValidateChain;
			}

			set {
				_ValidateChain = value;
			}
		}

	}
	public class MessageverifierTimestampValidatedEventArgs : System.EventArgs {
		internal string Charset = null;

		/// <summary>
		/// Contains the IssuerRDN of a certificate which used to create timestamp.
		/// </summary>
		internal string _IssuerRDN;
		public string IssuerRDN {
			get {
				return _IssuerRDN;
			}
		}

		/// <summary>
		/// Contains Serial Number of the certificate which used to create timestamp.
		/// </summary>
		internal byte[] _SerialNumber;
		public byte[] SerialNumber {
			get {
				return _SerialNumber;
			}
		}

		/// <summary>
		/// Contains Subject Key ID of a certificate which used to create timestamp.
		/// </summary>
		internal byte[] _SubjectKeyID;
		public byte[] SubjectKeyID {
			get {
				return _SubjectKeyID;
			}
		}

		/// <summary>
		/// Contains certified signing time.
		/// </summary>
		internal string _Time;
		public string Time {
			get {
				return _Time;
			}
		}

		/// <summary>
		/// Signature validation result.
		/// </summary>
		internal int _ValidationResult;
		/// <summary>
		/// The raw integer is exposed as it stands, with no enum mapping, unlike
		/// SignatureValidationResult on the component.
		/// </summary>
		public int ValidationResult {
			get {
				return _ValidationResult;
			}
		}

		/// <summary>
		/// Timestamp chain validation result.
		/// </summary>
		internal int _ChainValidationResult;
		public int ChainValidationResult {
			get {
				return _ChainValidationResult;
			}
		}

		/// <summary>
		/// Timestamp chain validation details.
		/// </summary>
		internal int _ChainValidationDetails;
		public int ChainValidationDetails {
			get {
				return _ChainValidationDetails;
			}
		}

	}
	/// <summary>
	/// This class is used for providing information about the success or failure of an async operation.
	/// </summary>
	public class MessageverifierAsyncCompletedEventArgs : System.EventArgs
	{

		/// <summary>
		/// The error code.
		/// </summary>
		internal int _ErrorCode;

		/// <summary>
		/// This stays 0 when the async operation succeeded, because only a caught exception sets
		/// it.
		/// </summary>
		public int ErrorCode
		{
			get
			{
				return _ErrorCode;
			}
		}

		/// <summary>
		/// The error description.
		/// </summary>
		internal string _Description;

		/// <summary>
		/// This stays null on success.
		/// </summary>
		public string Description
		{
			get
			{
				return _Description;
			}
		}

	}

	#endregion
}
