/*
 * Reports the connection ID and username of a newly established session as read-only values for
 * the handler.
 */
using System;
using System.ComponentModel.Design;

namespace nsoftware.SecureBlackbox {
	#pragma warning disable 1591
	public class SamlidpserverSessionEstablishedEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		internal string _Username;
		public long ConnectionID { get { return _ConnectionID; } }
		public string Username { get { return _Username; } }
	}
}
