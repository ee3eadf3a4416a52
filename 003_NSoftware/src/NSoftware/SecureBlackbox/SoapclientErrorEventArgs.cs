using System;
using System.Runtime.CompilerServices;
using nsoftware.async;
namespace nsoftware.SecureBlackbox  {
	#if !NET20 && !NET35
	/// <summary>
    /// The SoapclientErrorEventArgs Class.
    /// </summary>
	#endif
	// Information about errors during data delivery.
	public class SoapclientErrorEventArgs : EventArgs {

		internal String Charset;
		internal int _ErrorCode;
		internal String _Description;

		/// <summary>Contains the error code returned by the low level transport stack or a SecureBlackbox error code.</summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		} // ErrorCode property

		/// <summary>Contains the descriptive text message.</summary>
		public string Description {
			get { return _Description; }
		} // Description property
		
		/// <summary>Creates a new SoapclientErrorEventArgs.</summary>
		public SoapclientErrorEventArgs() {}
	} // SoapclientErrorEventArgs Type

} // Namespace
