/*
 * Declares TCP server callbacks for accepting, connecting, disconnecting and internal exceptions,
 * plus two error texts.
 */
using System;
using SBUtils;
using SBSocket;

namespace SBTCPServer
{
	/// <summary>
	/// Accept is by ref, so the handler can refuse a new socket.
	/// </summary>
	public delegate void TSBTCPServerAcceptEvent(Object Sender, TElSocket NewSocket, ref Boolean Accept);
	public delegate void TSBTCPServerConnectEvent(Object Sender, Int64 ThreadId, TElSocket NewSocket);
	public delegate void TSBTCPServerDisconnectEvent(Object Sender);
	public delegate void TSBTCPServerInternalExceptionEvent(Object Sender, System.Exception Ex);

	public static class __Global
	{
		internal const string SUnsupportedFunction = "Unsupported";
		internal const String SFailedBindSocket = "Failed to bind server socket";
	}
}
