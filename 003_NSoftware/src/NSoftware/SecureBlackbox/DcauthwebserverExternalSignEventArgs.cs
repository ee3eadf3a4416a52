namespace nsoftware.SecureBlackbox {

	using System;

	///<summary>The event arguments for the <see cref="M:nsoftware.SecureBlackbox.Dcauthwebserver.FireExternalSign"/>.</summary>
	public class DcauthwebserverExternalSignEventArgs : System.EventArgs {

        #region Private Variables
		// Backing fields for each event property.

		internal string Charset;
		internal long _ConnectionID;
		/// <summary>
		/// Matches this call to other events of the same operation; pass it along unchanged.
		/// </summary>
		internal string _OperationId;
		internal string _HashAlgorithm;
		internal string _Pars;
		/// <summary>
		/// Base64 text, not raw bytes; decode it before hashing or signing.
		/// </summary>
		internal string _Data;
		/// <summary>
		/// The handler must return the signature here as base64. If it is left unset, the value
		/// supplied before the event is kept.
		/// </summary>
		internal string _SignedData;

		/// <summary>
		/// The ID of the connection on which the event has occurred.
		/// </summary>
		public long ConnectionID { 
			get { return _ConnectionID;  } 
		}

		/// <summary>
		/// An opaque identifier to be used when handling events.
		/// </summary>
		/// <remarks>
		/// A unique identifier of the operation used when matching events.
		/// </remarks>
		public string OperationId { 
			get { return _OperationId;  } 
		}

		/// <summary>
		/// The name of the hash algorithm to use during signing.
		/// </summary>
		/// <remarks>
		/// Specifies the name of the hash algorithm to use when signing the hash.
		/// </remarks>
		public string HashAlgorithm { 
			get { return _HashAlgorithm;  } 
		}

		/// <summary>
		/// The cryptographic parameters of the signature.
		/// </summary>
		/// <remarks>
		/// Specifies additional cryptographic parameters of the signature. The list of available parameters is defined by the applied underlying cryptographic protocol.
		/// </remarks>
		public string Pars { 
			get { return _Pars;  } 
		}

		/// <summary>
		/// The data to sign.
		/// </summary>
		/// <remarks>
		/// Specifies the data to be signed as a base64-encoded string.
		/// </remarks>
		public string Data { 
			get { return _Data;  } 
		}

		/// <summary>
		/// The produced signature.
		/// </summary>
		/// <remarks>
		/// Signature, produced by an external signing agent, as a base64-encoded string.
		/// </remarks>
		public string SignedData {
			get { return _SignedData; }
			set { _SignedData = value; }
		}
		#endregion
	}
}
