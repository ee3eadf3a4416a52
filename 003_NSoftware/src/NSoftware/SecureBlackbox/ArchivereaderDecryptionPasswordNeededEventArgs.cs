/*
 * Raised when a decryption password is needed, with PasswordTarget saying what it is for. A
 * handler may set Cancel.
 */
using System;

namespace nsoftware.SecureBlackbox {

	using nsoftware.SecureBlackbox.Base;
	using nsoftware.SecureBlackbox.Async;

	public class ArchivereaderDecryptionPasswordNeededEventArgs : EventArgs {
		internal bool _Cancel;
		internal string _PasswordTarget;
		internal String Charset;

		public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
		public string PasswordTarget { get { return _PasswordTarget; } }
	}
}
