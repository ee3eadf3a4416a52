/*
 * Connection states, file kinds and the set of event delegates through which an FTPS server hands
 * decisions to its host. Most delegates return their answer through ref parameters such as Abort,
 * Allow, Success, Ignore, ErrorCode or Status, which the handler writes and the raising code reads
 * after the call; with several handlers attached, each sees the value the previous one left.
 */
namespace SBFTPSServer
{
    public enum TSBFTPSConnectionStatus
    {
        fcsDisconnected = 0,
        fcsPending = 1,
        fcsConnected = 2,
    }

    /// <summary>
    /// Finer than TSBFTPSConnectionStatus, with separate stages for establishing and shutting down
    /// SSL between pending and disconnected.
    /// </summary>
    public enum TSBFTPSInternalConnectionStatus
    {
        fcisNotConnected = 0,
        fcisPending = 1,
        fcisEstablishingSSL = 2,
        fcisConnected = 3,
        fcisShuttingDownSSL = 4,
        fcisDisconnected = 5,
    }

    public delegate void TSBFTPSServerBeforeDirectoryRequestEvent(object Sender, string Directory, ref bool Abort);
    public delegate void TSBFTPSServerBeforeFileRenameRequestEvent(object Sender, string OldName, string NewName, ref bool Abort);
    public delegate void TSBFTPSServerBeforeFileRequestEvent(object Sender, string Path, ref bool Abort);
    /// <summary>
    /// Code and Reply are both ref, so a handler can replace the numeric reply code and its text;
    /// Command is passed by value.
    /// </summary>
    public delegate void TSBFTPSServerBeforeSendReplyEvent(object Sender, ref int Code, ref string Reply, string Command);
    /// <summary>
    /// IsDataChanel is an input flag; Validity and Reason are ref and carry the handler's verdict
    /// back.
    /// </summary>
    public delegate void TSBFTPSServerCertificateValidateEvent(object Sender, SBX509.TElX509Certificate X509Certificate, bool IsDataChanel, ref SBX509.TSBCertificateValidity Validity, ref int Reason);
    public delegate void TSBFTPSServerCommandProcessedEvent(object Sender, string Command, int ReplyCode);
    public delegate void TSBFTPSServerCommandReceivedEvent(object Sender, string Command, string Parameters, ref bool Ignore);
    public delegate void TSBFTPSServerCommandUnhandledEvent(object Sender, string Command, string Parameters, ref bool Ignore);
    public delegate void TSBFTPSServerDataConnectionCloseEvent(object Sender);
    public delegate void TSBFTPSServerDataConnectionNeededEvent(object Sender, ref TSBFTPSConnectionStatus Status);
    public delegate void TSBFTPSServerDataPortChangeEvent(object Sender, string Address, int Port, ref bool Success);
    /// <summary>
    /// Directory is ref, so the handler can substitute a different path as well as report an
    /// ErrorCode.
    /// </summary>
    public delegate void TSBFTPSServerDirectoryRequestEvent(object Sender, ref string Directory, ref int ErrorCode);
    public delegate void TSBFTPSServerEstablishSecureConnectionEvent(object Sender, SBSSLServer.TElSSLServer Server);
    public delegate void TSBFTPSServerExtPassiveModeRequestEvent(object Sender, string Protocol, ref int Port, ref bool Success);
    public delegate void TSBFTPSServerFileAllocateEvent(object Sender, long Size, ref bool Success);
    /// <summary>
    /// Info is not ref, so the handler cannot swap in a different object; only ErrorCode comes back
    /// by ref.
    /// </summary>
    public delegate void TSBFTPSServerFileInfoNeededEvent(object Sender, string Path, TElFTPSServerFileInfo Info, ref int ErrorCode);
    public delegate void TSBFTPSServerFileListItemRequestEvent(object Sender, TElFTPSServerFileInfo Item, ref int ErrorCode);
    public delegate void TSBFTPSServerFileRenameRequestEvent(object Sender, string OldName, string NewName, ref int ErrorCode);
    public delegate void TSBFTPSServerFileRequestEvent(object Sender, string Path, ref int ErrorCode);

    public enum TSBFTPSServerFileType
    {
        fstFile = 0,
        fstDirectory = 1,
        fstCurrentDirectory = 2,
    }

    public delegate void TSBFTPSServerHostRequestEvent(object Sender, string Host, ref int ErrorCode);
    public delegate void TSBFTPSServerInformationRequestEvent(object Sender, ref string Information);
    public delegate void TSBFTPSServerPassiveModeRequestEvent(object Sender, ref string Address, ref int Port, ref bool Success);
    public delegate void TSBFTPSServerPasswordAuthEvent(object Sender, string Login, string Password, ref bool Allow);
    public delegate void TSBFTPSServerRestartTransferRequestEvent(object Sender, long Offset, ref bool Success);
    public delegate void TSBFTPSServerSiteCommandEvent(object Sender, string Parameters, ref int ErrorCode, ref string Response);
    public delegate void TSBFTPSServerTransferProgressEvent(object Sender, long Progress, long Total, ref bool Abort);
    /// <summary>
    /// Allow and NeedsPassword are both ref, letting one handler accept the login and state whether
    /// a password is still needed.
    /// </summary>
    public delegate void TSBFTPSServerUsernameReceivedEvent(object Sender, string Login, ref bool Allow, ref bool NeedsPassword);
}
