using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	///   The AboutSamlidpserverTypeEditor type editor.
	/// </summary>
	/// <remarks>
	///   The AboutSamlidpserverTypeEditor type editor.
	/// </remarks>
	[ComVisible(false)]
	public class AboutSamlidpserverTypeEditor : AboutTypeEditorBase {
		public AboutSamlidpserverTypeEditor() { }
	}






/* The exception that is thrown when an error occurs. 
 */
	[Serializable]
	public class SecureBlackboxSamlreaderException : SecureBlackboxException {
		public SecureBlackboxSamlreaderException() { }
		public SecureBlackboxSamlreaderException(string msg) : base(msg) { }
		public SecureBlackboxSamlreaderException(string msg, Exception e) : base(msg, e) { }
		/// <summary>
		/// This constructor is internal, so only the library can wrap its own internal exceptions;
		/// callers use the message-based constructors.
		/// </summary>
		internal SecureBlackboxSamlreaderException(InternalException e) : base(e) { }
	}



}
