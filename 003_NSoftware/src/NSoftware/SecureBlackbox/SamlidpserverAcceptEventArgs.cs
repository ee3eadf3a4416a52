/*
 * Reports a remote address and port to a handler for an incoming connection, along with an Accept
 * flag.
 */
using System;
using System.ComponentModel.Design;

namespace nsoftware.SecureBlackbox {
	#pragma warning disable 1591
	public class SamlidpserverAcceptEventArgs : EventArgs {
		internal string Charset;
		internal string _RemoteAddress;
		internal int _RemotePort;
		internal bool _Accept;
		public string RemoteAddress { get { return _RemoteAddress; } }
		public int RemotePort { get { return _RemotePort; } }
		/// <summary>
		/// Accept is the only property a handler can set.
		/// </summary>
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
	}
}
