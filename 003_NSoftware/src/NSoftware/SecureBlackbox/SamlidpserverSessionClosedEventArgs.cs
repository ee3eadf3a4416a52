/*
 * Identifies the closed session's connection by a 64-bit ID that handlers can only read.
 */
using System;
using System.ComponentModel.Design;

namespace nsoftware.SecureBlackbox {
	#pragma warning disable 1591
	public class SamlidpserverSessionClosedEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		public long ConnectionID { get { return _ConnectionID; } }
	}
}
