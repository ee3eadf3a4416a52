/*
 * Defines the event signatures and state enumerations that an SSH server exposes to its host
 * application. Many handlers take a ref bool Accept, so the application vetoes a request by
 * clearing the flag before the call returns. The before-open events carry request details for that
 * decision, while the open and close events hand over the tunnel connection object. Enumerations
 * record how far the identification exchange has gone, which service the client has requested, the
 * channel kind and when a banner is sent.
 */
using System;
using System.Net.Sockets;

using SBStringList;
using SBUtils;
using SBSocket;

using SBSSHCommon;
using SBSSHKeyStorage;
using SBSSHTerm;

namespace SBSSHServer
{
	#region Event types

	/// <summary>
	/// The handler sets Accept to allow the forwarding and may return, through RealPort, a port
	/// number that differs from the requested Port.
	/// </summary>
	public delegate void TSSHServerForwardingRequestEvent(Object Sender, String Address, Int32 Port, ref bool Accept, ref Int32 RealPort);

	/// <summary>
	/// Notification only; nothing is written back to the caller.
	/// </summary>
	public delegate void TSSHServerForwardingCancelEvent(Object Sender, String Address, Int32 Port);

	/// <summary>
	/// Data is typed as object, so a handler must check its actual type before using it.
	/// </summary>
	public delegate void TSSHServerForwardingFailedEvent(Object Sender, object Data);

	public delegate void TSSHEnvironmentVariableReceivedEvent(object Sender, SBSSHCommon.TElSSHTunnelConnection Connection, String VarName, String VarValue);

	public delegate void TSSHOpenSessionEvent(object Sender, SBSSHCommon.TElSSHTunnelConnection Connection);

	public delegate void TSSHOpenShellEvent(object Sender, SBSSHCommon.TElSSHTunnelConnection Connection);

	public delegate void TSSHOpenCommandEvent(object Sender, SBSSHCommon.TElSSHTunnelConnection Connection, String Command);

	public delegate void TSSHOpenSubsystemEvent(object Sender, SBSSHCommon.TElSSHTunnelConnection Connection, String Subsystem);

	public delegate void TSSHOpenX11ForwardingEvent(object Sender, SBSSHCommon.TElSSHTunnelConnection Connection, String OrigIP, Int32 OrigPort);

	public delegate void TSSHOpenClientForwardingEvent(object Sender, SBSSHCommon.TElSSHTunnelConnection Connection, String DestHost, Int32 DestPort, String SrcHost, Int32 SrcPort);

	public delegate void TSSHOpenServerForwardingEvent(object Sender, SBSSHCommon.TElSSHTunnelConnection Connection);

	public delegate void TSSHCloseShellEvent(object Sender, SBSSHCommon.TElSSHTunnelConnection Connection);

	public delegate void TSSHCloseCommandEvent(object Sender, SBSSHCommon.TElSSHTunnelConnection Connection, String Command);

	public delegate void TSSHSpecialMessageEvent(object Sender, Int32 Code, Byte[] Buffer, Int32 Size);

	/// <summary>
	/// Unlike the later before-open events, this one carries no connection object, only the Accept
	/// flag.
	/// </summary>
	public delegate void TSSHBeforeOpenSessionEvent(object Sender, ref bool Accept);

	public delegate void TSSHBeforeOpenShellEvent(object Sender, SBSSHCommon.TElSSHTunnelConnection Connection, ref bool Accept);

	public delegate void TSSHBeforeOpenCommandEvent(object Sender, SBSSHCommon.TElSSHTunnelConnection Connection, String Command, ref bool Accept);

	/// <summary>
	/// The parameter order differs from its neighbours: the subsystem name comes before the
	/// connection.
	/// </summary>
	public delegate void TSSHBeforeOpenSubsystemEvent(object Sender, String Subsystem, SBSSHCommon.TElSSHTunnelConnection Connection, ref bool Accept);

	/// <summary>
	/// The X11 and client forwarding checks receive only address and port data, no connection
	/// object.
	/// </summary>
	public delegate void TSSHBeforeOpenX11ForwardingEvent(object Sender, String OrigIP, Int32 OrigPort, ref bool Accept);

	public delegate void TSSHBeforeOpenClientForwardingEvent(object Sender, String DestHost, Int32 DestPort, String SrcHost, Int32 SrcPort, ref bool Accept);

	/// <summary>
	/// Clearing Accept refuses the terminal request that Info describes.
	/// </summary>
	public delegate void TSSHTerminalRequestEvent(object Sender, SBSSHCommon.TElSSHTunnelConnection Connection, TElTerminalInfo Info, ref bool Accept);

	public delegate void TSSHX11ForwardingRequestEvent(object Sender, bool SingleConnection, String AuthProtocol, String AuthCookie, Int32 ScreenNumber, ref bool Accept);

	/// <summary>
	/// Pairs a 64-bit SessionId with the newly accepted socket.
	/// </summary>
	public delegate void TSSHConnectEvent(Object Sender, Int64 SessionId, TElSocket NewSocket);

	/// <summary>
	/// The handler sets Needed to demand another authentication step for Username.
	/// </summary>
	public delegate void TSSHFurtherAuthNeededEvent(Object Sender, String Username, ref bool Needed);

	public delegate void TSSHAcceptEvent(Object Sender, TElSocket NewSocket, ref bool Accept);

	public delegate void TSSHAuthAttemptEvent(Object Sender, String Username, Int32 AuthType, ref bool Accept);

	/// <summary>
	/// Requests and Echoes are objects the handler fills in place, while Name and Instruction come
	/// back through ref.
	/// </summary>
	public delegate void TSSHAuthKeyboardEvent(object Sender, string Username, TElStringList Submethods, ref string Name, ref string Instruction, TElStringList Requests, TElBits Echoes);

	/// <summary>
	/// Gets the earlier Requests with the client's Responses; besides setting Accept, the handler
	/// may fill NewRequests and Echoes and reset Name and Instruction.
	/// </summary>
	public delegate void TSSHAuthKeyboardResponseEvent(object Sender, TElStringList Requests, TElStringList Responses, ref string Name, ref string Instruction, TElStringList NewRequests, TElBits Echoes, ref bool Accept);

	/// <summary>
	/// Banner and LanguageTag are both ref, so the handler can replace the text and its language
	/// tag for the given user and AuthType.
	/// </summary>
	public delegate void TSSHAuthBannerEvent(Object Sender, String Username, Int32 AuthType, ref String Banner, ref Byte[] LanguageTag);

	/// <summary>
	/// ForceChangePassword is a second output besides Accept, written back to the caller.
	/// </summary>
	public delegate void TSSHAuthPasswordEvent(Object Sender, String Username, String Password, ref bool Accept, ref bool ForceChangePassword);

	public delegate void TSSHAuthPasswordChangeEvent(Object Sender, String Username, String OldPassword, String NewPassword, ref Boolean Accept);

	public delegate void TSSHAuthPublicKeyEvent(Object Sender, String Username, TElSSHKey Key, ref bool Accept);

	/// <summary>
	/// Gets the client-side user and host names together with the Key, and answers through Accept.
	/// </summary>
	public delegate void TSSHAuthHostbasedEvent(Object Sender, String Username, String ClientUsername, String ClientHostname, TElSSHKey Key, ref bool Accept);

	public delegate void TSSHDisconnectEvent(Object Sender);

	/// <summary>
	/// SSH channel types.
	/// </summary>
	public enum TSSHChannelType
	{
		/// <summary>
		/// Shell.
		/// </summary>
		ctShell,
		/// <summary>
		/// Command execution.
		/// </summary>
		ctCommand,
		/// <summary>
		/// Subsystem invocation.
		/// </summary>
		ctSubsystem,
		/// <summary>
		/// Undefined.
		/// </summary>
		ctNone
	}

	/// <summary>
	/// SSH server flag.
	/// </summary>
	public enum TSSHServerState
	{
		/// <summary>
		/// These are implicit ordinals 0 to 2, so a zero-initialised state field reads as ssBefore.
		/// </summary>
		ssBefore,
		ssIdentificationLineSent,
		ssIdentificationLineReceived
	}

    /// <summary>
    /// Banner Send Stage.
    /// </summary>
    public enum TSBSSHBannerSendStage
    {
        /// <summary>
        /// Before authentication.
        /// </summary>
        bssBeforeAuth,

        /// <summary>
        /// After successful authentication.
        /// </summary>
        bssAfterSuccess
    };

    /// <summary>
    /// spsNone has the value 0, so a default-initialised field means that no service has been
    /// requested yet.
    /// </summary>
    public enum TSSHServerProtService
    {
        /// <summary>
        /// Nothing. 
        /// </summary>
        spsNone,

        /// <summary>
        /// User authentication protocol. Client has already requested ssh-userauth service.
        /// </summary>
        spsAuth,

        /// <summary>
        /// Connection protocol. Client has already requested ssh-connection service.
        /// </summary>
        spsConn
    };
	#endregion
}
