using System;
using System.Runtime.CompilerServices;
using nsoftware.async;
namespace nsoftware.SecureBlackbox  {
	#if !NET20 && !NET35
	/// <summary>
    /// The SoapclientCertificateValidateEventArgs Class.
    /// </summary>
	#endif
	// Fired when the server certificate is available and is about to be validated.
	public class SoapclientCertificateValidateEventArgs : EventArgs {

		internal String Charset;
		internal String _Address;
		internal bool _Accept;

		/// <summary>The IP address of the host.</summary>
		public string Address {
			get { return _Address; }
		} // Address property

		/// <summary>If you set this parameter to true (the default value), SOAPClient will perform further validation of the certificate and establish SSL connection only if the certificate is deemed authentic. Set it to false to cancel further validation and close connection with the server.</summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		} // Accept property
		
		/// <summary>Creates a new SoapclientCertificateValidateEventArgs.</summary>
		public SoapclientCertificateValidateEventArgs() {}
	} // SoapclientCertificateValidateEventArgs Type

} // Namespace
