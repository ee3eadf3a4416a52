/*
 * Declares callbacks for a new SSH server session and for an incoming connection that may be
 * rejected.
 */
using System;
using SBUtils;
using SBSocket;
using SBSSHCommon;
using SBConstants;
using SBSSHServer;
using SBPublicKeyCrypto;
using SBX509;

namespace SBSimpleSSHServer
{
	public delegate void TSBSimpleSSHServerNewConnectionEvent(System.Object Sender, TElSimpleSSHServerSessionThread Session);
	/// <summary>
	/// The handler sees only the remote IP and port, and sets Reject to refuse the connection.
	/// </summary>
	public delegate void TSBSimpleSSHServerBeforeNewConnectionEvent(System.Object Sender, String RemoteIP, Int32 RemotePort, ref Boolean Reject);
} // namespace SBSimpleSSHServer
