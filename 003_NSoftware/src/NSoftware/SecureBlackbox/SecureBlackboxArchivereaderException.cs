/*
 * Exception type for archive reader errors. It derives from SecureBlackboxException, is marked
 * serializable, and each constructor forwards its arguments to the base.
 */
using System;
using nsoftware.SecureBlackbox.Base;

namespace nsoftware.SecureBlackbox {
	[Serializable]
	public class SecureBlackboxArchivereaderException : SecureBlackboxException {
		#region Constructors
		public SecureBlackboxArchivereaderException() {}
		public SecureBlackboxArchivereaderException(string msg) : base(msg) { }
		public SecureBlackboxArchivereaderException(string msg, Exception e) : base(msg, e) { }
		/// <summary>
		/// The internal constructor takes an sbx200n value and hands it straight to the base class.
		/// </summary>
		internal SecureBlackboxArchivereaderException(sbx200n e) : base(e) {}
		#endregion
	}
}
