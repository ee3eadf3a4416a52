/*
 * Gives connect-event handlers a connection's 64-bit ID, remote address and port, all read-only
 * and filled through internal fields.
 */
using System;
using System.ComponentModel.Design;

namespace nsoftware.SecureBlackbox {
	#pragma warning disable 1591
	public class SamlidpserverConnectEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionId;
		internal string _RemoteAddress;
		internal int _RemotePort;
		public long ConnectionId { get { return _ConnectionId; } }
		public string RemoteAddress { get { return _RemoteAddress; } }
		public int RemotePort { get { return _RemotePort; } }
	}
}
