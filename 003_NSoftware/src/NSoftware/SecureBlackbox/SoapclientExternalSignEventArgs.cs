using System;
using System.Runtime.CompilerServices;
using nsoftware.async;
namespace nsoftware.SecureBlackbox  {
	#if !NET20 && !NET35
	/// <summary>
    /// The SoapclientExternalSignEventArgs Class.
    /// </summary>
	#endif
	// Signs data with the user's private key.
	public class SoapclientExternalSignEventArgs : EventArgs {

		internal String Charset;
		internal String _OperationId;
		internal String _HashAlgorithm;
		internal String _Pars;
		internal String _Data;
		internal String _SignedData;

		/// <summary>Identifies the signing operation.</summary>
		// This parameter uniquely identifies the signing operation throughout the component's lifetime.
		// This parameter can be used, for example, to index a collection of SignedInfos to retrieve the specific SignedInfo, if multiple operations are prepared in parallel.
		public string OperationId {
			get { return _OperationId; }
		} // OperationId property

		/// <summary>The name of the hash algorithm to use when signing.</summary>
		// Unless instructed otherwise, clients must use this hash algorithm when creating the signature.
		public string HashAlgorithm {
			get { return _HashAlgorithm; }
		} // HashAlgorithm property

		/// <summary>Additional hashing parameters the clients must use when generating the signature.</summary>
		public string Pars {
			get { return _Pars; }
		} // Pars property

		/// <summary>Contains the data to be signed.</summary>
		// Note that the input is passed in encoded (with BASE64 algorithm) form, this is done to ensure no data corruption during non-native invocation.
		// Use Convert.FromBase64String() to convert it back to byte array.
		public string Data {
			get { return _Data; }
		} // Data property

		/// <summary>The signed data.</summary>
		public string SignedData {
			get { return _SignedData; }
			set { _SignedData = value; }
		} // SignedData property
		
		/// <summary>Creates a new SoapclientExternalSignEventArgs.</summary>
		public SoapclientExternalSignEventArgs() {}
	} // SoapclientExternalSignEventArgs Type

} // Namespace
