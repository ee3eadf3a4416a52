/*
 * Holds an error code and description that callers can only read. Only code in the same assembly
 * can set them, through the internal fields.
 */
using System;
#pragma warning disable 1591

namespace nsoftware.SecureBlackbox {
	public class SymmetriccryptoAsyncCompletedEventArgs : EventArgs
	{
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }

		public SymmetriccryptoAsyncCompletedEventArgs() : base() {}

	}
	#pragma warning restore 1591
}
