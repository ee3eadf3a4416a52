/*
 * Defines the serializable exception that Sshkeymanager throws in place of each sbx200n caught
 * from its inner object. The three public constructors forward to the standard base forms, and the
 * internal one wraps an sbx200n.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	#pragma warning disable 1591


	/// <summary>
	/// Raised when a SecureBlackbox SSHKeyManager error condition occurs.
	/// </summary>
	[Serializable]
	public class SecureBlackboxSshkeymanagerException : SecureBlackboxException{
		public SecureBlackboxSshkeymanagerException() : base() { }
		public SecureBlackboxSshkeymanagerException(string msg) : base(msg) { }
		public SecureBlackboxSshkeymanagerException(string msg, System.Exception e) : base(msg, e) { }
		internal SecureBlackboxSshkeymanagerException(sbx200n e) : base(e) { }
	}


	#pragma warning restore 1591
}
