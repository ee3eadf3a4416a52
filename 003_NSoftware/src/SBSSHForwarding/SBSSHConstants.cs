namespace SBSSHForwarding
{
    /// <summary>
    /// SSH tunnel type.
    /// </summary>
    public enum TSBSSHForwardingType
    {
        /// Local tunnel.
        sftLocal = 0,
        /// Remote tunnel.
        sftRemote = 1,
        /// Dynamic tunnel.
        sftDynamic = 2,
    }

    /// <summary>
    /// SSH tunnel packet filtering action.
    /// </summary>
    public enum TSBSSHForwardingPriority
    {
        /// Low priority.
        sfpLow = 0,
        /// Normal priority.
        sfpNormal = 1,
        /// High priority.
        sfpHigh = 2,
    }


    /// <summary>
    /// SSH tunnel state.
    /// </summary>
    public enum TSBSSHForwardingChannelState
    {
        /// The tunnel is establishing.
        fcsEstablishing = 0,
        /// The tunnel is active.
        fcsActive = 1,
        /// The tunnel is closing.
        fcsClosing = 2,
        /// The tunnel is closed.
        fcsClosed = 3,
    }


    /// <summary>
    /// The state of the local forwarding socket.
    /// </summary>
    public enum TSBSSHForwardingSocketState
    {
        /// The tunnel is establishing.
        fssEstablishing = 0,
        /// The tunnel is active.
        fssActive = 1,
        /// The tunnel is closing.
        fssClosing = 2,
        /// The tunnel is closed.
        fssClosed = 3,
    }

    /// <summary>
    /// Event handler type.
    /// </summary>
    public delegate void TSBSSHForwardingOpenEvent(object Sender);

    /// <summary>
    /// Event handler type.
    /// </summary>
    public delegate void TSBSSHForwardingCloseEvent(object Sender);

    /// <summary>
    /// Event handler type.
    /// </summary>
    /// <param name="Sender"></param>
    /// <param name="Conn">The connection originator.</param>
    /// <param name="AuthMethods">The array of indices of authentication methods the client supports.</param>
    /// <param name="AuthMethod">Authentication method index selected to be used.</param>
    /// <param name="Cancel">True to indicate that the tunnel must be aborted.</param>
    public delegate void TSBSSHSocksAuthMethodChooseEvent(object Sender, TElSSHForwardedConnection Conn, int[] AuthMethods, ref int AuthMethod, ref bool Cancel);

    /// <summary>
    /// Event handler type.
    /// </summary>
    /// <param name="Sender"></param>
    /// <param name="Conn">The connection originator.</param>
    /// <param name="Username">Username from the request.</param>
    /// <param name="Password">Password from the request.</param>
    /// <param name="Accept">Set Accept to true (default) if the password/username pair is accepted, otherwise set it to false.</param>
    public delegate void TSBSSHSocksAuthPasswordEvent(object Sender, TElSSHForwardedConnection Conn, string Username, string Password, ref bool Accept);

    /// <summary>
    /// Event handler type.
    /// </summary>
    /// <param name="Sender"></param>
    /// <param name="Conn">The connection originator.</param>
    /// <param name="DestHost">Destination host as reported by the client.</param>
    /// <param name="DestPort">Destination port on the destination host.</param>
    /// <param name="Allow">Set Allow to true (default) to allow TCP connection establishment, otherwise set it to false.</param>
    public delegate void TSBSSHSocksConnectEvent(object Sender, TElSSHForwardedConnection Conn, string DestHost, int DestPort, ref bool Allow);

    /// <summary>
    /// Event handler type.
    /// </summary>
    public delegate void TSBSSHForwardingCiphersNegotiatedEvent(object Sender);

    /// <summary>
    /// Event handler type.
    /// </summary>
    /// <param name="Sender"></param>
    /// <param name="Tunnel"></param>
    public delegate void TSBSSHTunnelOpenEvent(object Sender, TElSSHForwardingTunnel Tunnel);

    /// <summary>
    /// Event handler type.
    /// </summary>
    /// <param name="Sender"></param>
    /// <param name="Tunnel"></param>
    public delegate void TSBSSHTunnelCloseEvent(object Sender, TElSSHForwardingTunnel Tunnel);

    /// <summary>
    /// Event handler type.
    /// </summary>
    /// <param name="Sender"></param>
    /// <param name="Socket"></param>
    /// <param name="Reject"></param>
    public delegate void TSBSSHSocketAcceptEvent(object Sender, SBSocket.TElSocket Socket, ref bool Reject);
    /// <summary>
    /// Event handler type.
    /// </summary>
    /// <param name="Sender"></param>
    /// <param name="Client"></param>
    /// <param name="Socket"></param>
    public delegate void TSBSSHBeforeConnectingEvent(object Sender, SBSSHClient.TElSSHClient Client, SBSocket.TElSocket Socket);

    /// <summary>
    /// Event handler type.
    /// </summary>
    /// <param name="Sender"></param>
    /// <param name="Socket"></param>
    public delegate void TSBSSHLPFAcceptEvent(object Sender, SBSocket.TElSocket Socket);

    /// <summary>
    /// Event handler type.
    /// </summary>
    /// <param name="Sender"></param>
    /// <param name="Conn"></param>
    public delegate void TSBSSHConnectionEvent(object Sender, TElSSHForwardedConnection Conn);

    /// <summary>
    /// Event handler type.
    /// </summary>
    /// <param name="Sender"></param>
    /// <param name="Conn"></param>
    /// <param name="ErrorCode"></param>
    public delegate void TSBSSHConnectionErrorEvent(object Sender, TElSSHForwardedConnection Conn, int ErrorCode);
}
