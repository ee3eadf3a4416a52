/*
 * Carries the outcome of GenerateAsync to GenerateCompleted handlers. On success ErrorCode stays 0
 * and Description stays null, because they are set only from a caught sbx200n.
 */
using System;
#pragma warning disable 1591

namespace nsoftware.SecureBlackbox {
	public class SshkeymanagerAsyncCompletedEventArgs : EventArgs
	{
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }

		public SshkeymanagerAsyncCompletedEventArgs() : base() {}

	}
	#pragma warning restore 1591
}
