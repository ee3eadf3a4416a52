using System;
using System.Runtime.CompilerServices;
using nsoftware.async;
namespace nsoftware.SecureBlackbox  {
	#if !NET20 && !NET35
	/// <summary>
    /// The SoapclientProgressEventArgs Class.
    /// </summary>
	#endif
	// Gives the current status of a data transfer operation.
	public class SoapclientProgressEventArgs : EventArgs {

		internal String Charset;
		internal long _Total;
		internal long _Current;
		internal bool _Cancel;

		/// <summary>The total number of bytes to transfer.</summary>
		public long Total {
			get { return _Total; }
		} // Total property

		/// <summary>The current number of bytes transferred.</summary>
		public long Current {
			get { return _Current; }
		} // Current property

		/// <summary>Set this to True to cancel the operation.</summary>
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		} // Cancel property
		
		/// <summary>Creates a new SoapclientProgressEventArgs.</summary>
		public SoapclientProgressEventArgs() {}
	} // SoapclientProgressEventArgs Type

} // Namespace
