using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

// Moved from Samlreader.cs (text unchanged): repeats of the Samlreader*EventArgs that Samlreader.Component.cs declares with the component.
namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Provides data for an intercepted internal operation.
	/// </summary>
	/// <remarks>
	///   The SamlreaderSupercoreInterceptEventArgs type exposes the following members:
	///   <list type="table">
	///     <listheader><term>Name</term><description>Description</description></listheader>
	///     <item><term>OpId</term><description>Returns the internal ID of the running operation.</description></item>
	///     <item><term>Id</term><description>Provides data associated with the interception.</description></item>
	///     <item><term>Obj</term><description>Provides data associated with the interception.</description></item>
	///     <item><term>Charset</term><description>Specifies the character set used to encode the event's string parameters.</description></item>
	///   </list>
	/// </remarks>
	public class SamlreaderSupercoreInterceptEventArgs : EventArgs {
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;

		/// <summary>
		/// OpId, Id and Obj are read-only, so a handler can inspect an intercepted operation but
		/// cannot change its data through this type.
		/// </summary>
		public int OpId { get { return _opId; } }
		public string Id { get { return _id; } }
		public object Obj { get { return _obj; } }
		/// <summary>
		/// Unlike the other event data types, the charset here is public and settable, so a handler
		/// can pick the encoding of the string parameters.
		/// </summary>
		public string Charset {
			get { return _charset; }
			set { _charset = value; }
		}

		public SamlreaderSupercoreInterceptEventArgs() {}
	}
	/// <summary>
	/// Reports an error.
	/// </summary>
	/// <remarks>
	///   The SamlreaderErrorEventArgs type exposes the following members:
	///   <list type="table">
	///     <listheader><term>Name</term><description>Description</description></listheader>
	///     <item><term>ErrorCode</term><description>Contains the error processing status code (zero if no error occurred).</description></item>
	///     <item><term>Description</term><description>Provides a human-readable description of the error condition.</description></item>
	///   </list>
	/// </remarks>
	public class SamlreaderErrorEventArgs : EventArgs {
		/// <summary>
		/// The charset is internal and has no property, so callers of this event cannot read it or
		/// change it.
		/// </summary>
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		/// <summary>
		/// Zero means no error occurred; any other value is a processing status code, and
		/// Description gives its text.
		/// </summary>
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }

		public SamlreaderErrorEventArgs() {}
	}
	/// <summary>
	/// Provides additional information on event results or lack thereof.
	/// </summary>
	/// <remarks>
	///   The SamlreaderNotificationEventArgs type exposes the following members:
	///   <list type="table">
	///     <listheader><term>Name</term><description>Description</description></listheader>
	///     <item><term>EventID</term><description>Identifier of the notification event.</description></item>
	///     <item><term>EventParam</term><description>Notification details.</description></item>
	///   </list>
	/// </remarks>
	public class SamlreaderNotificationEventArgs : EventArgs {
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;

		public string EventID { get { return _EventID; } }
		public string EventParam { get { return _EventParam; } }

		public SamlreaderNotificationEventArgs() {}
	}
	/// <summary>
	/// Reports a signature being detected.
	/// </summary>
	/// <remarks>
	///   The SamlreaderSignatureFoundEventArgs type exposes the following members:
	///   <list type="table">
	///     <listheader><term>Name</term><description>Description</description></listheader>
	///     <item><term>IssuerRDN</term><description>The distinguished name of the signing certificate.</description></item>
	///     <item><term>SerialNumber</term><description>The serial number of the signing certificate.</description></item>
	///     <item><term>SubjectKeyID</term><description>The subject key ID of the signing certificate.</description></item>
	///     <item><term>CertFound</term><description>Indicates whether or not the corresponding certificate has been found in the processed token.</description></item>
	///     <item><term>ValidateSignature</term><description>Indicates whether or not to validate the signature.</description></item>
	///     <item><term>ValidateChain</term><description>Determines whether or not to validate the certificate chain.</description></item>
	///   </list>
	/// </remarks>
	public class SamlreaderSignatureFoundEventArgs : EventArgs {
		internal string Charset;
		internal string _IssuerRDN;
		/// <summary>
		/// The getter returns this array itself rather than a copy, so a handler that writes into
		/// it changes the data other handlers see.
		/// </summary>
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal bool _CertFound;
		internal bool _ValidateSignature;
		/// <summary>
		/// Only ValidateSignature and ValidateChain have setters, so these two flags are the values
		/// a handler can pass back; every other member of this type is read-only.
		/// </summary>
		internal bool _ValidateChain;

		public string IssuerRDN { get { return _IssuerRDN; } }
		public byte[] SerialNumber { get { return _SerialNumber; } }
		public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
		/// <summary>
		/// When this is false, the signing certificate was not found in the processed token;
		/// IssuerRDN, SerialNumber and SubjectKeyID still identify it.
		/// </summary>
		public bool CertFound { get { return _CertFound; } }
		/// <summary>
		/// A handler can clear this flag to skip checking this signature; the new value is held in
		/// the instance the handler received.
		/// </summary>
		public bool ValidateSignature {
			get { return _ValidateSignature; }
			set { _ValidateSignature = value; }
		}
		/// <summary>
		/// Kept apart from ValidateSignature, so a handler can ask for the signature to be checked
		/// without checking the certificate chain.
		/// </summary>
		public bool ValidateChain {
			get { return _ValidateChain; }
			set { _ValidateChain = value; }
		}

		public SamlreaderSignatureFoundEventArgs() {}
	}
	/// <summary>
	/// Reports the result of the signature validation.
	/// </summary>
	/// <remarks>
	///   The SamlreaderSignatureValidatedEventArgs type exposes the following members:
	///   <list type="table">
	///     <listheader><term>Name</term><description>Description</description></listheader>
	///     <item><term>IssuerRDN</term><description>The distinguished name of the signing certificate.</description></item>
	///     <item><term>SerialNumber</term><description>The serial number of the signing certificate.</description></item>
	///     <item><term>SubjectKeyID</term><description>The subject key ID of the signing certificate.</description></item>
	///     <item><term>ValidationResult</term><description>Contains the validation result for the signature.</description></item>
	///   </list>
	/// </remarks>
	public class SamlreaderSignatureValidatedEventArgs : EventArgs {
		internal string Charset;
		internal string _IssuerRDN;
		/// <summary>
		/// The IssuerRDN, SerialNumber and SubjectKeyID fields repeat those of the signature-found
		/// data, so a handler can match a result to the signature it was raised for.
		/// </summary>
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal int _ValidationResult;

		public string IssuerRDN { get { return _IssuerRDN; } }
		public byte[] SerialNumber { get { return _SerialNumber; } }
		public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
		public int ValidationResult { get { return _ValidationResult; } }

		public SamlreaderSignatureValidatedEventArgs() {}
	}




}
