using System;
using System.ComponentModel;


// *** SecureBlackboxAuthenticodesignerException *** //

namespace nsoftware.SecureBlackbox {
	/// <summary>Signals a SecureBlackbox Authenticodesigner exception.</summary>
	[Serializable()] public class SecureBlackboxAuthenticodesignerException : SecureBlackboxException {
		/// <summary>The default constructor.</summary>
		public SecureBlackboxAuthenticodesignerException() : base() { }
	
		public SecureBlackboxAuthenticodesignerException(string msg) : base(msg) { }
	
		public SecureBlackboxAuthenticodesignerException(string msg, System.Exception e) : base(msg, e) { }
		/// <summary>
		/// Built from sbx200n errors raised inside the library, so callers see this type in place
		/// of them.
		/// </summary>
		internal SecureBlackboxAuthenticodesignerException(sbx200n e) : base(e) { }
	}

	/// <summary>
	/// Only Charset is writable; a handler can change it, while OpId, Id and Obj are filled in
	/// before the event is raised.
	/// </summary>
	public class AuthenticodesignerSupercoreInterceptEventArgs : EventArgs {
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;
		public int OpId {
			get { return _opId; }
		}
	
		public string Id {
			get { return _id; }
		}
	
		public object Obj {
			get { return _obj; }
		}
	
		public string Charset {
			get { return _charset; }
			set {
				_charset = value;
			}
		}
	
	}
	
	/// <summary>
	/// Reported in case of failure in the Authenticodesigner component.
	/// </summary>
	public class AuthenticodesignerErrorEventArgs : EventArgs {
	  /// <summary>
	  /// Charset is internal and has no public accessor, unlike in the intercept event.
	  /// </summary>
	  internal string Charset;
		internal int _ErrorCode;
		internal string _Description;
		/// <summary>
		/// An error code.
		/// </summary>
		/// <remarks>
		/// An error code describing the exception that occurred.
		/// </remarks>
		public int ErrorCode {
			get { return _ErrorCode; }
		}
	
		/// <summary>
		/// Description of the error.
		/// </summary>
		public string Description {
			get { return _Description; }
		}
	
	  }
	
	/// <summary>
	/// Fired when the component requires an external (out-of-process) signature generation.
	/// </summary>
	public class AuthenticodesignerExternalSignEventArgs : EventArgs {
	  internal string Charset;
		internal string _OperationId;
		internal string _HashAlgorithm;
		internal string _Pars;
		internal string _Data;
		/// <summary>
		/// SignedData is the only value the handler writes back; the rest describe the request and
		/// are read-only.
		/// </summary>
		internal string _SignedData;
		/// <summary>
		/// Specifies the operation to be performed.
		/// </summary>
		public string OperationId {
			get { return _OperationId; }
		}
	
		/// <summary>
		/// Specifies the hashing algorithm to use.
		/// </summary>
		public string HashAlgorithm {
			get { return _HashAlgorithm; }
		}
	
		/// <summary>
		/// Operation-specific parameters.
		/// </summary>
		public string Pars {
			get { return _Pars; }
		}
	
		/// <summary>
		/// Block of data to sign.
		/// </summary>
		public string Data {
			get { return _Data; }
		}
	
		/// <summary>
		/// The resulting signed data block.
		/// </summary>
		public string SignedData {
			get { return _SignedData; }
			set {
				_SignedData = value;
			}
		}
	
	}
	
	/// <summary>
	/// Fired to notify the custom user interface processor about various significant events.
	/// </summary>
	/// <remarks>
	/// This event is used to notify the application about various important processor events.
	/// </remarks>
	public class AuthenticodesignerNotificationEventArgs : EventArgs {
	  internal string Charset;
		internal string _EventID;
		internal string _EventParam;
		/// <summary>
		/// Specifies notification type.
		/// </summary>
		/// <remarks>
		/// Specifies notification type (event ID code).
		/// </remarks>
		public string EventID {
			get { return _EventID; }
		}
	
		/// <summary>
		/// Event-specific parameter.
		/// </summary>
		/// <remarks>
		/// Event-specific parameter, typically the additional event's details.
		/// </remarks>
		public string EventParam {
			get { return _EventParam; }
		}
	
	}
	
	/// <summary>
	///	Fired when the component is starting to generate or verify the signature.
	/// </summary>
	public class AuthenticodesignerStartEventArgs : EventArgs {
	  internal string Charset;
		internal int _SpecifiedChecksum;
		internal int _ActualChecksum;
		internal bool _IsSigned;
		/// <summary>
		/// Cancel is the only writable member; it lets the handler stop the operation after looking
		/// at the checksums and the IsSigned flag.
		/// </summary>
		internal bool _Cancel;
		/// <summary>
		///	The checksum specified in the source file.
		/// </summary>
		public int SpecifiedChecksum {
			get { return _SpecifiedChecksum; }
		}
	
		/// <summary>
		///	The actual file's checksum is computed based on the source file.
		/// </summary>
		public int ActualChecksum {
			get { return _ActualChecksum; }
		}
	
		/// <summary>
		///	True if the file already has an embedded digital signature.
		/// </summary>
		public bool IsSigned {
			get { return _IsSigned; }
		}
	
		/// <summary>
		///	Set to true to prevent the file from being signed / its signature being verified.
		/// </summary>
		public bool Cancel {
			get { return _Cancel; }
			set {
				_Cancel = value;
			}
		}
	
	}
	
	/// <summary>
	/// Reported when the component requires TLS certificate validation.
	/// </summary>
	public class AuthenticodesignerTLSCertValidateEventArgs : EventArgs {
	  internal string Charset;
		internal string _ServerHostname;
		internal string _ServerIP;
		/// <summary>
		/// Accept starts as false, the bool default, so the certificate is rejected unless a
		/// handler sets it.
		/// </summary>
		internal bool _Accept;
		/// <summary>
		/// The server's hostname.
		/// </summary>
		public string ServerHostname {
			get { return _ServerHostname; }
		}
	
		/// <summary>
		/// The server's IP address.
		/// </summary>
		public string ServerIP {
			get { return _ServerIP; }
		}
	
		/// <summary>
		/// Set this parameter to true when the certificate may be trusted. Leave as is to reject the certificate (the default).
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set {
				_Accept = value;
			}
		}
	
	}
	
	/// <summary>
	/// Fired when an asynchronous operation completes.
	/// </summary>
	public class AuthenticodesignerAsyncCompletedEventArgs : EventArgs {
		/// <summary>
		/// These arguments carry no Charset field, unlike the other event arguments here.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;
		/// <summary>
		/// An error code.
		/// </summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		}
	
		/// <summary>
		/// Contains the error description with the exception details.
		/// </summary>
		public string Description {
			get { return _Description; }
		}
	
	}

}
