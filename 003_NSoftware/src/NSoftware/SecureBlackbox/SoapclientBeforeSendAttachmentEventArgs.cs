using System;
using System.Runtime.CompilerServices;
using nsoftware.async;
namespace nsoftware.SecureBlackbox  {
	#if !NET20 && !NET35
	/// <summary>
    /// The SoapclientBeforeSendAttachmentEventArgs Class.
    /// </summary>
	#endif
	// Fired before each attachment is sent.
	public class SoapclientBeforeSendAttachmentEventArgs : EventArgs {

		internal String Charset;
		internal bool _LastAttachment;

		/// <summary>Set to True to indicate that this is the last attachment.</summary>
		public bool LastAttachment {
			get { return _LastAttachment; }
			set { _LastAttachment = value; }
		} // LastAttachment property
		
		/// <summary>Creates a new SoapclientBeforeSendAttachmentEventArgs.</summary>
		public SoapclientBeforeSendAttachmentEventArgs() {}
	} // SoapclientBeforeSendAttachmentEventArgs Type

} // Namespace
