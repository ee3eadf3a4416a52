using System;
using System.Runtime.CompilerServices;
using nsoftware.async;
namespace nsoftware.SecureBlackbox  {
	#if !NET20 && !NET35
	/// <summary>
    /// The SoapclientAsyncCompletedEventArgs Class.
    /// </summary>
	#endif
	// Indicates that the asynchronous transaction has ended.
	public class SoapclientAsyncCompletedEventArgs : EventArgs {

		internal int _ErrorCode;
		internal String _Description;

		/// <summary>Indicates the current status of the asynchronous operation.</summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		} // ErrorCode property

		/// <summary>The description of the current status of the asynchronous operation.</summary>
		public string Description {
			get { return _Description; }
		} // Description property
		
		/// <summary>Creates a new SoapclientAsyncCompletedEventArgs.</summary>
		public SoapclientAsyncCompletedEventArgs() {}
	} // SoapclientAsyncCompletedEventArgs Type

} // Namespace
