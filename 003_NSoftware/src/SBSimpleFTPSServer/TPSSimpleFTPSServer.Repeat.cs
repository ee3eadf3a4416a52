// Moved unchanged out of TPSSimpleFTPSServer.cs: the delegate stands with the same parameters in
// SimpleFTPSServerSession.cs, which is the copy built (see the LeftOut group of NSoftware.csproj).
using System;

namespace SBSimpleFTPSServer
{
	/// <summary>
	/// Credentials arrive in plain strings, and the handler grants or refuses access through Allow.
	/// </summary>
	public delegate void TSBSimpleFTPSServerAuthAttemptEvent(System.Object Sender, String Username, String Password, ref Boolean Allow);
}
