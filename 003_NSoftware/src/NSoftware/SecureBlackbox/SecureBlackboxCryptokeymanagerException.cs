/*
 * Wraps failures from Cryptokeymanager members; the internal constructor turns sbx200n into this
 * public exception type.
 */
using System;
using System.Security.Permissions;


namespace nsoftware.SecureBlackbox {
	[Serializable]
	public class SecureBlackboxCryptokeymanagerException : SecureBlackboxException
	{
		public SecureBlackboxCryptokeymanagerException () : base () {}

		public SecureBlackboxCryptokeymanagerException (string msg) : base (msg) {}

		public SecureBlackboxCryptokeymanagerException (string msg, Exception e) : base (msg, e) {}

		/// <summary>
		/// Every wrapper member in Cryptokeymanager uses this constructor when it rethrows an
		/// sbx200n.
		/// </summary>
		internal SecureBlackboxCryptokeymanagerException (sbx200n e) : base (e) {}
	}
}
