/*
 * Announces an encryption recipient by its hash, along with whether a matching certificate was
 * found. The getter returns the stored array itself.
 */
using System;

namespace nsoftware.SecureBlackbox {

	using nsoftware.SecureBlackbox.Base;
	using nsoftware.SecureBlackbox.Async;

	public class ArchivereaderRecipientFoundEventArgs : EventArgs {
		internal byte[] _RecipientHash;
		internal bool _CertFound;
		internal String Charset;

		public byte[] RecipientHash { get { return _RecipientHash; } }
		public bool CertFound { get { return _CertFound; } }
	}
}
