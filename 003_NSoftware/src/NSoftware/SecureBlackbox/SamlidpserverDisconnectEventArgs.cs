/*
 * Identifies the disconnected connection by its 64-bit ID, which handlers can only read.
 */
using System;
using System.ComponentModel.Design;

namespace nsoftware.SecureBlackbox {
	#pragma warning disable 1591
	public class SamlidpserverDisconnectEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		public long ConnectionID { get { return _ConnectionID; } }
	}
}
