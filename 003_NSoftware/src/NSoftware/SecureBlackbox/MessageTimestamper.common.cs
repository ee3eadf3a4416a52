/*
 * Declares an empty type-editor subclass and a serializable exception type whose constructors all
 * pass straight to the base exception.
 */
using System;

#pragma warning disable 1591

namespace nsoftware.SecureBlackbox {
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutMessagetimestamperTypeEditor : SBTypeEditor
	{
	}

	[System.Serializable]
	public class SecureBlackboxMessagetimestampverifierException : SecureBlackboxException
	{
		public SecureBlackboxMessagetimestampverifierException() {}
		public SecureBlackboxMessagetimestampverifierException(string msg) : base(msg) {}
		public SecureBlackboxMessagetimestampverifierException(string msg, Exception e) : base(msg, e) {}
		/// <summary>
		/// Internal-only overload that lets assembly code rethrow a core SbxException as this
		/// public type.
		/// </summary>
		internal SecureBlackboxMessagetimestampverifierException(SbxException e) : base(e) {}
	}

}
