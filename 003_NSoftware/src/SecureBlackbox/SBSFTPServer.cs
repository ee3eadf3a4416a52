/*
 * Wraps an inner simple SFTP server as a component. The constructor subscribes a handler to each
 * of the inner server's authentication, connection, file-operation and shell events. Each handler
 * boxes the library's by-reference arguments into array wrappers, calls the matching method on the
 * owner proxy, and copies back any value the proxy changed. Sessions are identified to the proxy
 * by their session id, with 0 or -1 used when the sender is not a session thread. File data and
 * file metadata cross the proxy boundary through two keyed stores, FConnBufMgr and FFileEntryList,
 * which the public GetConnBuffer, SetConnBuffer, GetClientFileEntry and SetClientFileEntry methods
 * expose to handlers. The SFTP version range, dual-stack flag and user list are held locally and
 * only pushed into the inner server when Start runs, while most other properties read and write
 * the inner server directly.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBSftpCommon;
using SBSimpleSSHServer;
using SBSimpleSFTPServer;
using SBSharedResource;
using SBSSHCommon;
using SBSSHKeyStorage;
using SBSSHServer;
using SBTypes;
using SBStringList;
using SBRandom;

namespace SecureBlackbox
{
/// <summary>
/// Component metadata used for registration. The class adapts the inner simple SFTP server to the
/// component model, exposing its settings as properties and relaying its callbacks to the owner
/// proxy.
/// </summary>
[SBComponent("SFTPServer", 1283, "")]
public class SBSFTPServer : SBComponent
{
    /// <summary>
    /// Backing field for the public OnAuthAttempt event. The event accessors near the end of the
    /// class combine and remove delegates on this field, and every other FOn* field follows the
    /// same pattern for its own event.
    /// </summary>
    protected TSBSFTPServerAuthAttemptEvent FOnAuthAttempt;

    protected TSBSFTPServerAuthSucceededEvent FOnAuthSucceeded;

    protected TSBSFTPServerAuthFailedEvent FOnAuthFailed;

    protected TSBSFTPServerAuthPasswordEvent FOnAuthPassword;

    protected TSBSFTPServerAuthPublicKeyEvent FOnAuthPublicKey;

    protected TSBSFTPServerAcceptEvent FOnAccept;

    protected TSBSFTPServerConnectEvent FOnConnect;

    protected TSBSFTPServerSessionEstablishedEvent FOnSessionEstablished;

    protected TSBSFTPServerSessionClosedEvent FOnSessionClosed;

    protected TSBSFTPServerDisconnectEvent FOnDisconnect;

    protected TSBSFTPServerBeforeCreateDirectoryEvent FOnBeforeCreateDirectory;

    protected TSBSFTPServerBeforeUploadFileEvent FOnBeforeUploadFile;

    protected TSBSFTPServerBeforeDownloadFileEvent FOnBeforeDownloadFile;

    protected TSBSFTPServerBeforeRemoveEvent FOnBeforeRemove;

    protected TSBSFTPServerBeforeRenameFileEvent FOnBeforeRenameFile;

    protected TSBSFTPServerBeforeFindEvent FOnBeforeFind;

    protected TSBSFTPServerBeforeSetAttributesEvent FOnBeforeSetAttributes;

    protected TSBSFTPServerBeforeRequestAttributesEvent FOnBeforeRequestAttributes;

    protected TSBSFTPServerCreateDirectoryEvent FOnCreateDirectory;

    protected TSBSFTPServerOpenFileEvent FOnOpenFile;

    protected TSBSFTPServerWriteFileEvent FOnWriteFile;

    protected TSBSFTPServerReadFileEvent FOnReadFile;

    protected TSBSFTPServerCloseFileEvent FOnCloseFile;

    protected TSBSFTPServerRemoveEvent FOnRemove;

    protected TSBSFTPServerRenameFileEvent FOnRenameFile;

    protected TSBSFTPServerFindFirstEvent FOnFindFirst;

    protected TSBSFTPServerFindNextEvent FOnFindNext;

    protected TSBSFTPServerFindCloseEvent FOnFindClose;

    protected TSBSFTPServerRequestAttributesEvent FOnRequestAttributes;

    protected TSBSFTPServerSetAttributesEvent FOnSetAttributes;

    protected TSBSFTPServerAfterCreateDirectoryEvent FOnAfterCreateDirectory;

    protected TSBSFTPServerAfterRemoveEvent FOnAfterRemove;

    protected TSBSFTPServerAfterRenameFileEvent FOnAfterRenameFile;

    protected TSBSFTPServerAfterSetAttributesEvent FOnAfterSetAttributes;

    protected TSBSFTPServerAfterRequestAttributesEvent FOnAfterRequestAttributes;

    /// <summary>
    /// Owner proxy that receives the relayed callbacks. It is set only when the constructor's owner
    /// is an SBSFTPServerOwnerProxy. While it is null, most Fire* handlers return without doing
    /// anything and leave the library's values untouched.
    /// </summary>
    protected SBSFTPServerOwnerProxy FOwnPartProxy;

    /// <summary>
    /// The inner server that does the SSH and SFTP work. This class owns it: it is created and
    /// subscribed to in the constructor and freed in Destroy.
    /// </summary>
    protected SBSimpleSFTPServer.TElSimpleSFTPServer FSFTPServer;

    /// <summary>
    /// In-memory key storage that the constructor attaches to the inner server as its KeyStorage.
    /// </summary>
    protected SBSSHKeyStorage.TElSSHMemoryKeyStorage FKeyStorage;

    /// <summary>
    /// Per-connection data buffers keyed by session id and a handle or path. The write handler
    /// stores incoming data here before calling the proxy, and the read handler takes outgoing data
    /// from here after calling the proxy. Both handlers free their entry afterwards.
    /// </summary>
    protected SBSFTPConnBufMgr FConnBufMgr;

    /// <summary>
    /// Per-connection file entries keyed by session id and a handle. The find, request-attributes
    /// and set-attributes handlers use it to pass file metadata to and from the proxy.
    /// </summary>
    protected FileEntryMgr FFileEntryList;

    /// <summary>
    /// Key wrapper reused for every public-key authentication check. FCurrentKey points at it only
    /// while FKeyResource is held inside FireOnSFTPAuthPublicKey, and is null at all other times.
    /// </summary>
    protected SBSFTPServerKey FKey;

    protected SBSFTPServerKey FCurrentKey;

    /// <summary>
    /// Lock guarding FKey and FCurrentKey. Public-key checks arriving from different session
    /// threads take turns with the single FKey object.
    /// </summary>
    protected SBSharedResource.TElSharedResource FKeyResource;

    /// <summary>
    /// The component's own user list. Its OnChanged event drives UsersChanged, and Start copies
    /// every user from it into the inner server.
    /// </summary>
    protected TElSFTPUsers FUsers;

    /// <summary>
    /// The list returned by the Users property. It is normally the same object as FUsers, and
    /// becomes null after Users is set to null.
    /// </summary>
    protected TElSFTPUsers FServerUsers;

    /// <summary>
    /// Lower end of the SFTP version range. The range is only turned into the inner server's
    /// Versions when Start runs; the constructor sets it to 0 through 6.
    /// </summary>
    protected int FMinSFTPVersion;

    protected int FMaxSFTPVersion;

    /// <summary>
    /// Socket settings passed, together with FServerKeys, to InitServerParams during Start.
    /// </summary>
    protected SBSFTPSocketSettings FServerSocketSettings;

    /// <summary>
    /// Entry exchanged with handlers through the ClientFileEntry property and the
    /// GetClientFileEntry and SetClientFileEntry methods.
    /// </summary>
    protected TElSFTPFileEntry FClientFileEntry;

    protected SBSFTPExternalCrypto FExternalCrypto;

    /// <summary>
    /// Dual-stack flag. It is copied into the inner server's socket settings only during Start, so
    /// changing it while the server is active has effect only at the next start.
    /// </summary>
    protected bool FUseDualStack;

    /// <summary>
    /// Client captured by PinClient. It is replaced on each call and freed in Destroy.
    /// </summary>
    protected SBSFTPClient FPinnedClient;

    protected SBSFTPKeys FServerKeys;

    /// <summary>
    /// SSH settings whose DH groups FireOnSFTPConnect clones into each new session's SSH server.
    /// </summary>
    protected SBSFTPSettings FSSHSettings;

    /// <summary>
    /// When true, completed file open, read, write and close operations are reported to the proxy
    /// as FireNotification calls. Shell and command notifications are sent whatever its value.
    /// </summary>
    protected bool FNotifyOnFileOperations;

    /// <summary>
    /// Authentication mode, kept at 0 or 1 by SetAuthMode. In mode 1 each session tracks which of
    /// its user's configured methods are still outstanding, and further authentication is requested
    /// until none remain.
    /// </summary>
    protected int FAuthMode;

    /// <summary>
    /// Maps a single authentication type bit to the method name used in a session's
    /// RemainingAuthTypes list. 2, 4, 8 and 16 give publickey, password, hostbase and keyboard. Any
    /// other value, including a combination such as 6, gives unknown, which the mode-1 bookkeeping
    /// never adds to the list.
    /// </summary>
    protected string AuthType2Str(int AuthType)
    {
        string Result;
        switch (AuthType)
        {
            case 2:
                Result = "publickey";
                break;
            case 4:
                Result = "password";
                break;
            case 8:
                Result = "hostbase";
                break;
            case 16:
                Result = "keyboard";
                break;
            default:
                Result = "unknown";
                break;
        }
        return Result;
    }

    /// <summary>
    /// Narrows a library status code before it reaches a Before* proxy event. 2 and 3 pass through
    /// unchanged, and every other value, 0 included, becomes 1. For example, an incoming 0 reaches
    /// the proxy as 1, while an incoming 3 stays 3.
    /// </summary>
    protected int ConvertSSHStatusCode(int StatusCode)
    {
        int Result;
        switch (StatusCode)
        {
            case 2:
                Result = 2;
                break;
            case 3:
                Result = 3;
                break;
            default:
                Result = 1;
                break;
        }
        return Result;
    }

    /// <summary>
    /// Applies the same narrowing to the code a Before* proxy event leaves behind. 2 and 3 are kept
    /// and anything else returns as 1, so a 7 set by a handler comes back to the library as 1.
    /// </summary>
    protected int ConvertSFTPErrorCode(int ErrorCode)
    {
        int Result;
        switch (ErrorCode)
        {
            case 2:
                Result = 2;
                break;
            case 3:
                Result = 3;
                break;
            default:
                Result = 1;
                break;
        }
        return Result;
    }

    /// <summary>
    /// Keeps only the eleven lowest bits of an access mask, 1 through 1024, each copied to the same
    /// position; higher bits are dropped. For example, 2051 (2048 + 2 + 1) becomes 3, and 0 stays
    /// 0.
    /// </summary>
    protected int ConvertDesiredAccess(int DesiredAccess)
    {
        int Result;

        Result = 0;
        if ((Convert.ToInt32(DesiredAccess & 1)) != 0)
            Result = Result | 1;
        if ((Convert.ToInt32(DesiredAccess & 2)) != 0)
            Result = Result | 2;
        if ((Convert.ToInt32(DesiredAccess & 4)) != 0)
            Result = Result | 4;
        if ((Convert.ToInt32(DesiredAccess & 8)) != 0)
            Result = Result | 8;
        if ((Convert.ToInt32(DesiredAccess & 16)) != 0)
            Result = Result | 16;
        if ((Convert.ToInt32(DesiredAccess & 32)) != 0)
            Result = Result | 32;
        if ((Convert.ToInt32(DesiredAccess & 64)) != 0)
            Result = Result | 64;
        if ((Convert.ToInt32(DesiredAccess & 128)) != 0)
            Result = Result | 128;
        if ((Convert.ToInt32(DesiredAccess & 256)) != 0)
            Result = Result | 256;
        if ((Convert.ToInt32(DesiredAccess & 512)) != 0)
            Result = Result | 512;
        if ((Convert.ToInt32(DesiredAccess & 1024)) != 0)
            Result = Result | 1024;
        return Result;
    }

    /// <summary>
    /// Keeps only the four lowest bits, 1, 2, 4 and 8, of a flag value. For example, 13 stays 13,
    /// and 21 (16 + 4 + 1) becomes 5.
    /// </summary>
    protected int ConvertFileFlags(int FileFlags)
    {
        int Result;

        Result = 0;
        if ((Convert.ToInt32(FileFlags & 1)) != 0)
            Result = Result | 1;
        if ((Convert.ToInt32(FileFlags & 2)) != 0)
            Result = Result | 2;
        if ((Convert.ToInt32(FileFlags & 4)) != 0)
            Result = Result | 4;
        if ((Convert.ToInt32(FileFlags & 8)) != 0)
            Result = Result | 8;
        return Result;
    }

    /// <summary>
    /// Fills an SFTP file info from a stored entry. It copies the name, long name and path, then
    /// hands Dest.Attributes to the attribute overload.
    /// </summary>
    protected void ConvertFromFileEntry(TElSFTPFileEntry Src, SBSftpCommon.TElSftpFileInfo Dest)
    {
        Dest.Name = Src.Name;
        Dest.LongName = Src.LongName;
        Dest.Path = Src.Path;
        ConvertFromFileEntry(Src, Dest.Attributes);
    }

    /// <summary>
    /// Copies size, type, owner, the three times, the nine permission flags and the directory flag
    /// from an entry into library attributes. The owner is converted to UTF-8 and the times to the
    /// .NET time form through SBComponentUtils.
    /// </summary>
    protected void ConvertFromFileEntry(TElSFTPFileEntry Src, SBSftpCommon.TElSftpFileAttributes Dest)
    {
        Dest.Size = Src.Size;
        Dest.FileType = SBSFTPUtils.ConvertFileType(Src.FileType);
        Dest.Owner = SBStrUtils.__Global.StrToUTF8(Src.Owner);
        Dest.CTime = SBComponentUtils.DateTimeToDotNetTime(Src.CTime);
        Dest.ATime = SBComponentUtils.DateTimeToDotNetTime(Src.ATime);
        Dest.MTime = SBComponentUtils.DateTimeToDotNetTime(Src.MTime);
        Dest.UserRead = Src.UserRead;
        Dest.UserWrite = Src.UserWrite;
        Dest.UserExecute = Src.UserExecute;
        Dest.GroupRead = Src.GroupRead;
        Dest.GroupWrite = Src.GroupWrite;
        Dest.GroupExecute = Src.GroupExecute;
        Dest.OtherRead = Src.OtherRead;
        Dest.OtherWrite = Src.OtherWrite;
        Dest.OtherExecute = Src.OtherExecute;
        Dest.Directory = Src.Directory;
        // IncludedAttributes is set to one fixed mask rather than derived from the fields filled
        // above, so every converted entry reports the same set of attributes as present.
        Dest.IncludedAttributes = 262655;
    }

    /// <summary>
    /// Reverse of the attribute overload of ConvertFromFileEntry. It turns library attributes into
    /// an entry, reading the owner bytes back into a string with StringOfBytes and converting the
    /// times back. IncludedAttributes is not read, so every field is copied whether or not the
    /// client sent it.
    /// </summary>
    protected void ConvertToFileEntry(SBSftpCommon.TElSftpFileAttributes Src, TElSFTPFileEntry Dest)
    {
        Dest.Size = Src.Size;
        Dest.FileType = SBSFTPUtils.ConvertFileType(Src.FileType);
        Dest.Owner = SBUtils.__Global.StringOfBytes(Src.Owner);
        Dest.CTime = SBComponentUtils.DotNetTimeToDateTime(Src.CTime);
        Dest.ATime = SBComponentUtils.DotNetTimeToDateTime(Src.ATime);
        Dest.MTime = SBComponentUtils.DotNetTimeToDateTime(Src.MTime);
        Dest.UserRead = Src.UserRead;
        Dest.UserWrite = Src.UserWrite;
        Dest.UserExecute = Src.UserExecute;
        Dest.GroupRead = Src.GroupRead;
        Dest.GroupWrite = Src.GroupWrite;
        Dest.GroupExecute = Src.GroupExecute;
        Dest.OtherRead = Src.OtherRead;
        Dest.OtherWrite = Src.OtherWrite;
        Dest.OtherExecute = Src.OtherExecute;
        Dest.Directory = Src.Directory;
    }

    /// <summary>
    /// Keeps the inner server's user list in step with FUsers while the server is active. When it
    /// is inactive nothing is done, since Start rebuilds the whole list anyway. Action 0 rebuilds
    /// everything, 1 inserts at Index, 2 deletes by Name, 3 updates by Name, and any other value is
    /// ignored.
    /// </summary>
    protected void UsersChanged(object Sender, int Index, string Name, int Action)
    {
        if ((FSFTPServer != null) && FSFTPServer.Active)
        {
            switch (Action)
            {
                case 0:
                    FSFTPServer.Users.Clear();
                    for (int i = 0; i <= (FUsers.Count - 1); i++)
                        FSFTPServer.Users.AddUniversalUser(FUsers.GetUser(i).NativeUser);
                    break;
                case 1:
                    // An insert position at or past the end of the inner list becomes an append.
                    // For example, Index 5 on a list of 3 users adds the user at the end.
                    if (Index < FSFTPServer.Users.Count)
                        FSFTPServer.Users.InsertUniversalUser(Index, FUsers.GetUser(Index).NativeUser);
                    else
                        FSFTPServer.Users.AddUniversalUser(FUsers.GetUser(Index).NativeUser);
                    break;
                case 2:
                    FSFTPServer.Users.DeleteUser(Name);
                    break;
                case 3:
                    // The updated user is located by name in FUsers, and that same index is then
                    // used on the inner list, so both lists must hold their users in the same
                    // order.
                    int UserIndex = FUsers.IndexOfUser(Name);
                    FSFTPServer.Users.UpdateUniversalUser(UserIndex, FUsers.GetUser(UserIndex).NativeUser);
                    break;
            }
        }
    }

    /// <summary>
    /// Forwards an SFTP error code and its comment to the proxy unchanged.
    /// </summary>
    protected void FireOnSFTPError(object Sender, int ErrorCode, string Comment)
    {
        if (FOwnPartProxy != null)
            FOwnPartProxy.FireError(ErrorCode, Comment);
    }

    /// <summary>
    /// Relays an authentication attempt to the proxy with the session id, or 0 if the sender is not
    /// a session thread, and copies back the proxy's accept decision. In AuthMode 1 it first
    /// updates the session's RemainingAuthTypes list.
    /// </summary>
    protected void FireOnSFTPAuthAttempt(object AConnection, string AUsername, int AAuthType, ref bool Accept)
    {
        if (FOwnPartProxy != null)
        {
            // The ref flag goes into an array wrapper so the proxy can change it; BCBToBool reads
            // the possibly changed value back after the call.
            bool[] TempAccept = SBComponentUtils.BoolToBCB(Accept);
            long ID;
            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
            {
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
                // In mode 1 the method being attempted is then removed from the list before the
                // proxy decides, whatever the outcome. For example, a user with both a password
                // and a key starts with password;publickey;, and a password attempt leaves
                // publickey;.
                if (FAuthMode == 1)
                {
                    // On a session's first attempt, the marker default is replaced by the methods
                    // the user actually has: password; if a password is set, then publickey; if an
                    // SSH key is set. A user who is not found gets an empty list.
                    if (SBStrUtils.__Global.StringEquals((AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).RemainingAuthTypes, "default"))
                    {
                        (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).RemainingAuthTypes = "";
                        SBSSHCommon.TElSSHUser U;
                        U = FSFTPServer.Users.FindSSHUser(AUsername);
                        if (U != null)
                        {
                            if (!SBStrUtils.__Global.StringIsEmpty(U.Password))
                                (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).RemainingAuthTypes = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).RemainingAuthTypes + AuthType2Str(4) + ";";
                            if (U.SSHKey != null)
                                (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).RemainingAuthTypes = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).RemainingAuthTypes + AuthType2Str(2) + ";";
                        }
                    }
                    (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).RemainingAuthTypes = SBStrUtils.__Global.StringReplace((AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).RemainingAuthTypes, AuthType2Str(AAuthType) + ";", "");
                }
            }
            else
            {
                ID = 0;
            }

            // The proxy receives the library's current Accept value and may override it through
            // the wrapper.
            FOwnPartProxy.FireAuthAttempt(ID, AUsername, AAuthType, TempAccept);
            Accept = SBComponentUtils.BCBToBool(TempAccept);
        }
    }

    /// <summary>
    /// Decides whether the library asks for another method after a successful one. In AuthMode 1 it
    /// asks again while RemainingAuthTypes is not empty, for example while publickey; is still
    /// pending after a password success. Outside mode 1, or for a sender that is not a session
    /// thread, Accept stays as the library set it. The proxy is not involved either way.
    /// </summary>
    protected void FireOnSFTPFurtherAuthNeeded(object AConnection, string AUsername, ref bool Accept)
    {
        if ((FAuthMode == 1) && (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread))
            Accept = !SBStrUtils.__Global.StringIsEmpty((AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).RemainingAuthTypes);
    }

    /// <summary>
    /// Reports a failed method to the proxy, using the username held by the session's SSH server.
    /// For a sender that is not a session thread, the id is 0 and the username stays null.
    /// </summary>
    protected void FireOnSFTPAuthFailed(object AConnection, int AAuthType)
    {
        string AUsername = null;
        if (FOwnPartProxy != null)
        {
            long ID;
            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
            {
                AUsername = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SSHServer.Username;
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            }
            else
            {
                ID = 0;
            }

            FOwnPartProxy.FireAuthFailed(ID, AUsername, AAuthType);
        }
    }

    /// <summary>
    /// Same shape as FireOnSFTPAuthFailed, but reports a successful method through
    /// FireAuthSucceeded.
    /// </summary>
    protected void FireOnSFTPAuthSucceeded(object AConnection, int AAuthType)
    {
        string AUsername = null;
        if (FOwnPartProxy != null)
        {
            long ID;
            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
            {
                AUsername = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SSHServer.Username;
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            }
            else
            {
                ID = 0;
            }

            FOwnPartProxy.FireAuthSucceeded(ID, AUsername, AAuthType);
        }
    }

    /// <summary>
    /// Lets the proxy decide a password login. Accept and ChangeReq both travel as array wrappers
    /// and are read back, so a handler can refuse the login or request a password change. The
    /// session id is 0 when the sender is not a session thread.
    /// </summary>
    protected void FireOnSFTPAuthPassword(object AConnection, string AUsername, string APassword, ref bool Accept, ref bool ChangeReq)
    {
        if (FOwnPartProxy != null)
        {
            bool[] TempAccept = SBComponentUtils.BoolToBCB(Accept);
            bool[] TempChangeReq = SBComponentUtils.BoolToBCB(ChangeReq);
            long ID;
            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = 0;

            FOwnPartProxy.FireAuthPassword(ID, AUsername, APassword, TempAccept, TempChangeReq);
            Accept = SBComponentUtils.BCBToBool(TempAccept);
            ChangeReq = SBComponentUtils.BCBToBool(TempChangeReq);
        }
    }

    /// <summary>
    /// Lets the proxy decide a public-key login. The offered key is loaded into the shared FKey
    /// while FKeyResource is held for writing, so concurrent checks take turns. FCurrentKey points
    /// at the key only during the proxy call.
    /// </summary>
    protected void FireOnSFTPAuthPublicKey(object AConnection, string AUsername, SBSSHKeyStorage.TElSSHKey APublicKey, ref bool Accept)
    {
        if (FOwnPartProxy != null)
        {
            bool[] TempAccept = SBComponentUtils.BoolToBCB(Accept);
            long ID;
            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = 0;

            // Taking the write lock before SetKey prevents another session's check from
            // overwriting FKey while a handler is reading it.
            FKeyResource.WaitToWrite();
            try
            {
                FKey.SetKey(APublicKey);
                FCurrentKey = FKey;
                FOwnPartProxy.FireAuthPublicKey(ID, AUsername, TempAccept);
            }
            finally
            {
                // Cleared in finally so the key reference is dropped and the lock released even
                // when the proxy throws.
                FCurrentKey = null;
                FKeyResource.Done();
            }
            // Reached only when the proxy call returns normally. On an exception, Accept keeps the
            // library's value and the exception propagates.
            Accept = SBComponentUtils.BCBToBool(TempAccept);
        }
    }

    /// <summary>
    /// Reports that a session's SFTP subsystem has opened, with its session id or 0.
    /// </summary>
    protected void FireOnSFTPSessionEstablished(object AConnection)
    {
        if (FOwnPartProxy != null)
        {
            long ID;
            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = 0;
            FOwnPartProxy.FireSessionEstablished(ID);
        }
    }

    /// <summary>
    /// Reports that a session's SFTP subsystem has closed, with its session id or 0.
    /// </summary>
    protected void FireOnSFTPSessionClosed(object AConnection)
    {
        if (FOwnPartProxy != null)
        {
            long ID;
            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = 0;
            FOwnPartProxy.FireSessionClosed(ID);
        }
    }

    /// <summary>
    /// Asks the proxy whether a new connection from the given address and port may proceed. No
    /// session id is passed here.
    /// </summary>
    protected void FireOnSFTPAccept(object ASender, string AClientIpAddress, int AClientPort, ref bool Accept)
    {
        if (FOwnPartProxy != null)
        {
            // The flag handed to the proxy is the inverse of Accept and is inverted again on
            // return. For example, Accept true goes in as false, and if the handler sets it to
            // true the connection is refused.
            bool[] TempAccept = SBComponentUtils.BoolToBCB(!Accept);
            FOwnPartProxy.FireAccept(AClientIpAddress, AClientPort, TempAccept);
            Accept = !SBComponentUtils.BCBToBool(TempAccept);
        }
    }

    /// <summary>
    /// Runs for each new session thread. The DH groups from FSSHSettings are first cloned into the
    /// thread's SSH server, even when there is no proxy. Only then does the proxy receive the
    /// session id, remote IP address and port.
    /// </summary>
    protected void FireOnSFTPConnect(object ASender, SBSimpleSSHServer.TElSimpleSSHServerSessionThread AThread)
    {
        SBSSHServerUtils.CloneDHGroups(AThread.SSHServer, FSSHSettings);

        if (FOwnPartProxy != null)
            FOwnPartProxy.FireConnect(AThread.SessionId, AThread.Socket.RemoteIPAddress, AThread.Socket.Port);
    }

    /// <summary>
    /// Unlike the session and authentication handlers, this one reports -1 rather than 0 when the
    /// sender is not a session thread.
    /// </summary>
    protected void FireOnSFTPDisconnect(object ASender)
    {
        if (FOwnPartProxy != null)
        {
            long ID;
            if (ASender is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (ASender as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            FOwnPartProxy.FireDisconnect(ID);
        }
    }

    /// <summary>
    /// Before* handlers share one scheme. ConvertSSHStatusCode narrows the incoming status, the
    /// proxy may change it, and ConvertSFTPErrorCode narrows the result again, so when a proxy is
    /// present only 1, 2 or 3 go back to the library and no status message is set. The directory's
    /// attributes are not passed on.
    /// </summary>
    protected void FireOnSFTPBeforeCreateDirectory(object AConnection, string APath, SBSftpCommon.TElSftpFileAttributes Attributes, ref int ErrorCode)
    {
        if (FOwnPartProxy != null)
        {
            long ID;
            int[] TempErrorCode;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            TempErrorCode = SBComponentUtils.SFTPErrorToPascal(ConvertSSHStatusCode(ErrorCode));

            FOwnPartProxy.FireBeforeCreateDirectory(ID, APath, TempErrorCode);
            ErrorCode = ConvertSFTPErrorCode(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
        }
    }

    /// <summary>
    /// Chooses the proxy event from the requested access. Bit 2 fires BeforeUploadFile; otherwise
    /// bit 1 fires BeforeDownloadFile; with neither bit, no event fires but the status still goes
    /// through both narrowings. For example, access 3 counts as an upload, so a read-write open
    /// reaches only the upload handler.
    /// </summary>
    protected void FireOnSFTPBeforeOpenFile(object AConnection, string APath, int DesiredAccess, int FileAttrs, uint FileFlags, SBSftpCommon.TElSftpFileAttributes Attributes, ref object Context, ref int ErrorCode)
    {
        if (FOwnPartProxy != null)
        {
            long ID;
            int[] TempErrorCode;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            TempErrorCode = SBComponentUtils.SFTPErrorToPascal(ConvertSSHStatusCode(ErrorCode));

            if ((2 & DesiredAccess) != 0)
                FOwnPartProxy.FireBeforeUploadFile(ID, APath, TempErrorCode);
            else if ((1 & DesiredAccess) != 0)
                FOwnPartProxy.FireBeforeDownloadFile(ID, APath, TempErrorCode);
            ErrorCode = ConvertSFTPErrorCode(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
        }
    }

    /// <summary>
    /// Before-remove check using the narrowing scheme. The proxy gets the session id, or -1 outside
    /// a session thread, and the path.
    /// </summary>
    protected void FireOnSFTPBeforeRemove(object AConnection, string APath, ref int ErrorCode)
    {
        if (FOwnPartProxy != null)
        {
            long ID;
            int[] TempErrorCode;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            TempErrorCode = SBComponentUtils.SFTPErrorToPascal(ConvertSSHStatusCode(ErrorCode));

            FOwnPartProxy.FireBeforeRemove(ID, APath, TempErrorCode);
            ErrorCode = ConvertSFTPErrorCode(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
        }
    }

    /// <summary>
    /// Before-rename check passing both paths through the narrowing scheme. The Flags argument is
    /// not forwarded.
    /// </summary>
    protected void FireOnSFTPBeforeRenameFile(object AConnection, string APath, string ANewPath, int Flags, ref int ErrorCode)
    {
        if (FOwnPartProxy != null)
        {
            long ID;
            int[] TempErrorCode;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            TempErrorCode = SBComponentUtils.SFTPErrorToPascal(ConvertSSHStatusCode(ErrorCode));

            FOwnPartProxy.FireBeforeRenameFile(ID, APath, ANewPath, TempErrorCode);
            ErrorCode = ConvertSFTPErrorCode(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
        }
    }

    /// <summary>
    /// The main handlers use the full mapping instead. SFTPStatusToError converts the library
    /// status, the proxy may change it, and ErrorToSFTPStatus converts it back, while
    /// ErrorToMessage supplies the StatusMessage for the same code.
    /// </summary>
    protected void FireOnSFTPCreateDirectory(object AConnection, string APath, SBSftpCommon.TElSftpFileAttributes Attributes, ref int ErrorCode, ref string StatusMessage)
    {
        if (FOwnPartProxy != null)
        {
            long ID;
            int[] TempErrorCode;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            TempErrorCode = SBComponentUtils.SFTPErrorToPascal(SBErrorUtils.SFTPStatusToError(ErrorCode));

            FOwnPartProxy.FireCreateDirectory(ID, APath, TempErrorCode);
            ErrorCode = SBErrorUtils.ErrorToSFTPStatus(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
            StatusMessage = SBErrorUtils.ErrorToMessage(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
        }
    }

    /// <summary>
    /// Relays an open request. DesiredAccess is trimmed by ConvertDesiredAccess and FileAttrs by
    /// ConvertFileFlags, while FileFlags and Attributes are not forwarded. Handle travels as a
    /// string wrapper so the proxy can assign the handle that later read, write and close calls
    /// carry.
    /// </summary>
    protected void FireOnSFTPOpenFile(object AConnection, string APath, int DesiredAccess, int FileAttrs, uint FileFlags, SBSftpCommon.TElSftpFileAttributes Attributes, ref object Context, ref int ErrorCode, ref string StatusMessage, ref string Handle)
    {
        if (FOwnPartProxy != null)
        {
            long ID;
            int[] TempErrorCode;
            string[] TempHandle;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            TempErrorCode = SBComponentUtils.SFTPErrorToPascal(SBErrorUtils.SFTPStatusToError(ErrorCode));
            TempHandle = SBComponentUtils.StringToPascalString(Handle);

            FOwnPartProxy.FireOpenFile(ID, APath, ConvertDesiredAccess(DesiredAccess), ConvertFileFlags(FileAttrs), TempErrorCode, TempHandle);
            ErrorCode = SBErrorUtils.ErrorToSFTPStatus(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
            StatusMessage = SBErrorUtils.ErrorToMessage(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
            Handle = SBComponentUtils.PascalStringToString(TempHandle);
        }
    }

    /// <summary>
    /// Sends a FileOpen notification only when NotifyOnFileOperations is on, and leaves the status
    /// and message untouched. The parameters form a semicolon-separated key=value string. For
    /// example, ConnectionID=7;Path=/a.txt;Handle=h1;Modes=3;Access=1;DesiredAccess=0 results when
    /// the access mask is 3, FileAttrs is 1 and FileFlags is 0.
    /// </summary>
    protected void FireOnSFTPOpenFileResult(object AConnection, string APath, string Handle, int DesiredAccess, int FileAttrs, uint FileFlags, SBSftpCommon.TElSftpFileAttributes Attributes, object Context, ref int ErrorCode, ref string StatusMessage)
    {
        if (FNotifyOnFileOperations && (FOwnPartProxy != null))
        {
            long ID;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;

            string Parameters = "ConnectionID=" + SBComponentUtils.IntToStr(ID) + ";Path=" + APath + ";Handle=" + Handle + ";Modes=" + SBComponentUtils.IntToStr(ConvertDesiredAccess(DesiredAccess)) + ";Access=" + SBComponentUtils.IntToStr(ConvertFileFlags(FileAttrs)) + ";DesiredAccess=" + SBComponentUtils.IntToStr((long)FileFlags);
            FOwnPartProxy.FireNotification("FileOpen", Parameters);
        }
    }

    /// <summary>
    /// Serves a read through the proxy. After FireReadFile, the bytes stored in FConnBufMgr under
    /// the session id and APath, for instance by a handler calling SetConnBuffer, are copied into
    /// Buffer at BufferOffset, and their length becomes NumberOfBytesRead.
    /// </summary>
    protected void FireOnSFTPReadFile(object AConnection, string APath, object Context, long FileOffset, ref byte[] Buffer, int BufferOffset, int MaxNumberOfBytesToRead, ref int NumberOfBytesRead, ref int ErrorCode, ref string StatusMessage)
    {
        if (FOwnPartProxy != null)
        {
            int[] TempErrorCode;
            long ID;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            TempErrorCode = SBComponentUtils.SFTPErrorToPascal(SBErrorUtils.SFTPStatusToError(ErrorCode));

            try
            {
                FOwnPartProxy.FireReadFile(ID, APath, FileOffset, MaxNumberOfBytesToRead, TempErrorCode);

                byte[] Buf = FConnBufMgr.GetData(ID, APath);
                // The count is the stored buffer's full length, not MaxNumberOfBytesToRead, so the
                // amount a handler stores decides how many bytes are returned. When nothing is
                // stored the count is 0.
                NumberOfBytesRead = (Buf != null ? Buf.Length : 0);

                SBUtils.__Global.SBMove(Buf, 0, Buffer, BufferOffset, NumberOfBytesRead);
            }
            finally
            {
                // Freed in finally, so the stored entry is released even when the proxy call or
                // the copy throws.
                FConnBufMgr.FreeData(ID, APath);
            }
            // Status and message are mapped only after the try block completes. An exception skips
            // them and propagates to the library.
            ErrorCode = SBErrorUtils.ErrorToSFTPStatus(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
            StatusMessage = SBErrorUtils.ErrorToMessage(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
        }
    }

    /// <summary>
    /// FileRead notification, sent only when NotifyOnFileOperations is on. APath is reported under
    /// the Handle key along with offset, requested count and bytes read, for example
    /// ConnectionID=7;Handle=h1;Offset=0;Count=32768;Read=100.
    /// </summary>
    protected void FireOnSFTPReadFileResult(object AConnection, string APath, object Context, long FileOffset, byte[] Buffer, int BufferOffset, int MaxNumberOfBytesToRead, int NumberOfBytesRead, ref int ErrorCode, ref string StatusMessage)
    {
        if (FNotifyOnFileOperations && (FOwnPartProxy != null))
        {
            long ID;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;

            string Parameters = "ConnectionID=" + SBComponentUtils.IntToStr(ID) + ";Handle=" + APath + ";Offset=" + SBComponentUtils.IntToStr(FileOffset) + ";Count=" + SBComponentUtils.IntToStr(MaxNumberOfBytesToRead) + ";Read=" + SBComponentUtils.IntToStr(NumberOfBytesRead);
            FOwnPartProxy.FireNotification("FileRead", Parameters);
        }
    }

    /// <summary>
    /// Mirror of the read path. The incoming slice of Buffer is stored in FConnBufMgr under the
    /// session id and APath before FireWriteFile, so a handler can fetch it with GetConnBuffer, and
    /// it is freed afterwards in finally.
    /// </summary>
    protected void FireOnSFTPWriteFile(object AConnection, string APath, object Context, long FileOffset, byte[] Buffer, int BufferOffset, int NumberOfBytesToWrite, ref int ErrorCode, ref string StatusMessage)
    {
        if (FOwnPartProxy != null)
        {
            int[] TempErrorCode;
            long ID;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            TempErrorCode = SBComponentUtils.SFTPErrorToPascal(SBErrorUtils.SFTPStatusToError(ErrorCode));

            // This must happen before the proxy call, since a handler reads the data during that
            // call.
            FConnBufMgr.SetData(ID, APath, Buffer, BufferOffset, NumberOfBytesToWrite);
            try
            {
                FOwnPartProxy.FireWriteFile(ID, APath, FileOffset, TempErrorCode);
            }
            finally
            {
                FConnBufMgr.FreeData(ID, APath);
            }
            ErrorCode = SBErrorUtils.ErrorToSFTPStatus(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
            StatusMessage = SBErrorUtils.ErrorToMessage(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
        }
    }

    /// <summary>
    /// FileWrite notification, sent only when NotifyOnFileOperations is on. It reports the handle,
    /// the offset and the number of bytes offered for writing.
    /// </summary>
    protected void FireOnSFTPWriteFileResult(object AConnection, string APath, object Context, long FileOffset, byte[] Buffer, int BufferOffset, int NumberOfBytesToWrite, ref int ErrorCode, ref string StatusMessage)
    {
        if (FNotifyOnFileOperations && (FOwnPartProxy != null))
        {
            long ID;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;

            string Parameters = "ConnectionID=" + SBComponentUtils.IntToStr(ID) + ";Handle=" + APath + ";Offset=" + SBComponentUtils.IntToStr(FileOffset) + ";Count=" + SBComponentUtils.IntToStr(NumberOfBytesToWrite);
            FOwnPartProxy.FireNotification("FileWrite", Parameters);
        }
    }

    /// <summary>
    /// Relays a handle close to the proxy using the full status mapping, with a message.
    /// </summary>
    protected void FireOnSFTPCloseFile(object AConnection, string APath, object Context, ref int ErrorCode, ref string StatusMessage)
    {
        if (FOwnPartProxy != null)
        {
            int[] TempErrorCode;
            long ID;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            TempErrorCode = SBComponentUtils.SFTPErrorToPascal(SBErrorUtils.SFTPStatusToError(ErrorCode));

            FOwnPartProxy.FireCloseFile(ID, APath, TempErrorCode);
            ErrorCode = SBErrorUtils.ErrorToSFTPStatus(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
            StatusMessage = SBErrorUtils.ErrorToMessage(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
        }
    }

    /// <summary>
    /// FileClose notification, sent only when NotifyOnFileOperations is on. It reports the handle
    /// and the trimmed access mask under Modes.
    /// </summary>
    protected void FireOnSFTPCloseFileResult(object AConnection, string APath, int DesiredAccess, object Context, ref int ErrorCode, ref string StatusMessage)
    {
        if (FNotifyOnFileOperations && (FOwnPartProxy != null))
        {
            long ID;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;

            string Parameters = "ConnectionID=" + SBComponentUtils.IntToStr(ID) + ";Handle=" + APath + ";Modes=" + SBComponentUtils.IntToStr(ConvertDesiredAccess(DesiredAccess));
            FOwnPartProxy.FireNotification("FileClose", Parameters);
        }
    }

    /// <summary>
    /// Relays a remove request using the full status mapping.
    /// </summary>
    protected void FireOnSFTPRemove(object AConnection, string APath, ref int ErrorCode, ref string StatusMessage)
    {
        if (FOwnPartProxy != null)
        {
            long ID;
            int[] TempErrorCode;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            TempErrorCode = SBComponentUtils.SFTPErrorToPascal(SBErrorUtils.SFTPStatusToError(ErrorCode));

            FOwnPartProxy.FireRemove(ID, APath, TempErrorCode);
            ErrorCode = SBErrorUtils.ErrorToSFTPStatus(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
            StatusMessage = SBErrorUtils.ErrorToMessage(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
        }
    }

    /// <summary>
    /// Relays a rename with both the old and new paths using the full status mapping. Flags is not
    /// forwarded.
    /// </summary>
    protected void FireOnSFTPRenameFile(object AConnection, string APath, string ANewPath, int Flags, ref int ErrorCode, ref string StatusMessage)
    {
        if (FOwnPartProxy != null)
        {
            long ID;
            int[] TempErrorCode;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            TempErrorCode = SBComponentUtils.SFTPErrorToPascal(SBErrorUtils.SFTPStatusToError(ErrorCode));

            FOwnPartProxy.FireRenameFile(ID, APath, ANewPath, TempErrorCode);
            ErrorCode = SBErrorUtils.ErrorToSFTPStatus(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
            StatusMessage = SBErrorUtils.ErrorToMessage(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
        }
    }

    /// <summary>
    /// Before-find check using the narrowing scheme. Context is not touched.
    /// </summary>
    protected void FireOnSFTPBeforeFind(object AConnection, string APath, ref object Context, ref int ErrorCode)
    {
        if (FOwnPartProxy != null)
        {
            long ID;
            int[] TempErrorCode;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            TempErrorCode = SBComponentUtils.SFTPErrorToPascal(ConvertSSHStatusCode(ErrorCode));

            FOwnPartProxy.FireBeforeFind(ID, APath, TempErrorCode);
            ErrorCode = ConvertSFTPErrorCode(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
        }
    }

    /// <summary>
    /// Starts a directory listing. The proxy returns a handle through a string wrapper and must
    /// store the first entry in FFileEntryList under the session id and that handle, for example
    /// via SetClientFileEntry. On success the entry is converted into FileInfo; if no entry is
    /// stored, the status becomes 4 with the message File entry not found.
    /// </summary>
    protected void FireOnSFTPFindFirst(object AConnection, string APath, ref object Context, SBSftpCommon.TElSftpFileInfo FileInfo, ref int ErrorCode, ref string StatusMessage, ref string Handle)
    {
        if (FOwnPartProxy != null)
        {
            long ID;
            int[] TempErrorCode;
            string[] TempHandle;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            TempErrorCode = SBComponentUtils.SFTPErrorToPascal(SBErrorUtils.SFTPStatusToError(ErrorCode));
            TempHandle = SBComponentUtils.StringToPascalString(Handle);
            try
            {
                FOwnPartProxy.FireFindFirst(ID, APath, TempErrorCode, TempHandle);
                ErrorCode = SBErrorUtils.ErrorToSFTPStatus(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
                StatusMessage = SBErrorUtils.ErrorToMessage(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
                Handle = SBComponentUtils.PascalStringToString(TempHandle);
                // Only a zero status, the success value in the SFTP status scheme, triggers the
                // lookup. Any error the handler set is returned as it is.
                if (ErrorCode == 0)
                {
                    TElSFTPFileEntry Entry;
                    Entry = FFileEntryList.GetEntry(ID, Handle);
                    if (Entry != null)
                        ConvertFromFileEntry(Entry, FileInfo);
                    else
                    {
                        ErrorCode = 4;
                        StatusMessage = "File entry not found";
                    }
                }
            }
            finally
            {
                // The entry under the returned handle is freed in finally, found or not, so each
                // FindNext needs a freshly stored entry.
                FFileEntryList.FreeEntry(ID, Handle);
            }
        }
    }

    /// <summary>
    /// Continues a listing. After the proxy call, the next entry is read from FFileEntryList under
    /// the session id and APath. A missing entry after a success turns into status 4, and the entry
    /// is freed in finally either way.
    /// </summary>
    protected void FireOnSFTPFindNext(object AConnection, string APath, object Context, SBSftpCommon.TElSftpFileInfo FileInfo, ref int ErrorCode, ref string StatusMessage)
    {
        if (FOwnPartProxy != null)
        {
            long ID;
            int[] TempErrorCode;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            TempErrorCode = SBComponentUtils.SFTPErrorToPascal(SBErrorUtils.SFTPStatusToError(ErrorCode));
            try
            {
                FOwnPartProxy.FireFindNext(ID, APath, TempErrorCode);
                ErrorCode = SBErrorUtils.ErrorToSFTPStatus(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
                StatusMessage = SBErrorUtils.ErrorToMessage(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
                if (ErrorCode == 0)
                {
                    TElSFTPFileEntry Entry;
                    Entry = FFileEntryList.GetEntry(ID, APath);
                    if (Entry != null)
                        ConvertFromFileEntry(Entry, FileInfo);
                    else
                    {
                        ErrorCode = 4;
                        StatusMessage = "File entry not found";
                    }
                }
            }
            finally
            {
                FFileEntryList.FreeEntry(ID, APath);
            }
        }
    }

    /// <summary>
    /// Ends a listing. The proxy may set a status, which is mapped both ways and given a message.
    /// </summary>
    protected void FireOnSFTPFindClose(object AConnection, string APath, object Context, ref int ErrorCode, ref string StatusMessage)
    {
        if (FOwnPartProxy != null)
        {
            long ID;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            int[] TempErrorCode = SBComponentUtils.SFTPErrorToPascal(SBErrorUtils.SFTPStatusToError(ErrorCode));

            FOwnPartProxy.FireFindClose(ID, APath, TempErrorCode);
            ErrorCode = SBErrorUtils.ErrorToSFTPStatus(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
            StatusMessage = SBErrorUtils.ErrorToMessage(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
        }
    }

    /// <summary>
    /// Before-set-attributes check using the narrowing scheme. The attributes themselves are not
    /// passed.
    /// </summary>
    protected void FireOnSFTPBeforeSetAttributes(object AConnection, string APath, SBSftpCommon.TElSftpFileAttributes Attributes, ref int ErrorCode)
    {
        if (FOwnPartProxy != null)
        {
            long ID;
            int[] TempErrorCode;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            TempErrorCode = SBComponentUtils.SFTPErrorToPascal(ConvertSSHStatusCode(ErrorCode));

            FOwnPartProxy.FireBeforeSetAttributes(ID, APath, TempErrorCode);
            ErrorCode = ConvertSFTPErrorCode(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
        }
    }

    /// <summary>
    /// Hands the requested attributes to the proxy. They are converted into a temporary entry and
    /// stored under a fresh random ten-character handle, which is passed to FireSetAttributes so a
    /// handler can load it with GetClientFileEntry. In finally the stored entry is removed and the
    /// temporary object freed.
    /// </summary>
    protected void FireOnSFTPSetAttributes(object AConnection, string APath, SBSftpCommon.TElSftpFileAttributes Attributes, ref int ErrorCode, ref string StatusMessage)
    {
        if (FOwnPartProxy != null)
        {
            long ID;
            int[] TempErrorCode;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            // A new random key is drawn for each call, so the temporary entry is stored under a
            // handle specific to this request.
            string EntryHandle = SBRandom.__Global.SBRndString(10);
            TempErrorCode = SBComponentUtils.SFTPErrorToPascal(SBErrorUtils.SFTPStatusToError(ErrorCode));
            TElSFTPFileEntry Entry = new TElSFTPFileEntry();
            try
            {
                ConvertToFileEntry(Attributes, Entry);
                FFileEntryList.SetEntry(ID, EntryHandle, Entry);
                FOwnPartProxy.FireSetAttributes(ID, APath, EntryHandle, TempErrorCode);
            }
            finally
            {
                FFileEntryList.FreeEntry(ID, EntryHandle);
                object tempObject = Entry;
                SBComponentUtils.FreeAndNil(ref tempObject);
                // FreeAndNil sets the boxed copy to null; this line only stores that result back
                // into the local.
                Entry = (TElSFTPFileEntry)tempObject;
            }
            ErrorCode = SBErrorUtils.ErrorToSFTPStatus(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
            StatusMessage = SBErrorUtils.ErrorToMessage(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
        }
    }

    /// <summary>
    /// Reports a completed set-attributes to the proxy's AfterSetAttributes event. Unlike the file
    /// notifications, it does not depend on NotifyOnFileOperations, and the handler may still
    /// change the returned status.
    /// </summary>
    protected void FireOnSFTPSetAttributesResult(object AConnection, string APath, SBSftpCommon.TElSftpFileAttributes Attributes, ref int ErrorCode, ref string StatusMessage)
    {
        if (FOwnPartProxy != null)
        {
            long ID;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            int[] TempErrorCode = SBComponentUtils.SFTPErrorToPascal(SBErrorUtils.SFTPStatusToError(ErrorCode));

            FOwnPartProxy.FireAfterSetAttributes(ID, APath, TempErrorCode);
            ErrorCode = SBErrorUtils.ErrorToSFTPStatus(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
            StatusMessage = SBErrorUtils.ErrorToMessage(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
        }
    }

    /// <summary>
    /// Before-request-attributes check using the narrowing scheme. FollowSymLinks is not passed.
    /// </summary>
    protected void FireOnSFTPBeforeRequestAttributes(object AConnection, string APath, bool FollowSymLinks, ref int ErrorCode)
    {
        if (FOwnPartProxy != null)
        {
            long ID;
            int[] TempErrorCode;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            TempErrorCode = SBComponentUtils.SFTPErrorToPascal(ConvertSSHStatusCode(ErrorCode));

            FOwnPartProxy.FireBeforeRequestAttributes(ID, APath, TempErrorCode);
            ErrorCode = ConvertSFTPErrorCode(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
        }
    }

    /// <summary>
    /// Answers an attribute request by path. A random handle is generated and passed to the proxy,
    /// which must store an entry under it, for instance with SetClientFileEntry. On success the
    /// entry fills Attributes, otherwise the status becomes 4, and the key is freed in finally.
    /// </summary>
    protected void FireOnSFTPRequestAttributes(object AConnection, string APath, bool FollowSymLinks, SBSftpCommon.TElSftpFileAttributes Attributes, ref int ErrorCode, ref string StatusMessage)
    {
        if (FOwnPartProxy != null)
        {
            long ID;
            int[] TempErrorCode;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            string EntryHandle = SBRandom.__Global.SBRndString(10);
            TempErrorCode = SBComponentUtils.SFTPErrorToPascal(SBErrorUtils.SFTPStatusToError(ErrorCode));
            try
            {
                FOwnPartProxy.FireRequestAttributes(ID, APath, EntryHandle, TempErrorCode);
                ErrorCode = SBErrorUtils.ErrorToSFTPStatus(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
                StatusMessage = SBErrorUtils.ErrorToMessage(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
                if (ErrorCode == 0)
                {
                    TElSFTPFileEntry Entry;
                    Entry = FFileEntryList.GetEntry(ID, EntryHandle);
                    if (Entry != null)
                        ConvertFromFileEntry(Entry, Attributes);
                    else
                    {
                        ErrorCode = 4;
                        StatusMessage = "File entry not found";
                    }
                }
            }
            finally
            {
                FFileEntryList.FreeEntry(ID, EntryHandle);
            }
        }
    }

    /// <summary>
    /// Answers an attribute request on an open handle. The proxy receives the library's handle, and
    /// on success the entry stored under that handle fills Attributes. A missing entry gives status
    /// 4 as in the path variant.
    /// </summary>
    protected void FireOnSFTPRequestAttributes2(object AConnection, string Handle, object Context, SBSftpCommon.TElSftpFileAttributes Attributes, ref int ErrorCode, ref string StatusMessage)
    {
        if (FOwnPartProxy != null)
        {
            long ID;
            int[] TempErrorCode;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            TempErrorCode = SBComponentUtils.SFTPErrorToPascal(SBErrorUtils.SFTPStatusToError(ErrorCode));

            // The path argument is empty here, so a handler has only the handle to identify the
            // file.
            FOwnPartProxy.FireRequestAttributes(ID, "", Handle, TempErrorCode);
            ErrorCode = SBErrorUtils.ErrorToSFTPStatus(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
            StatusMessage = SBErrorUtils.ErrorToMessage(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
            if (ErrorCode == 0)
            {
                TElSFTPFileEntry Entry;
                Entry = FFileEntryList.GetEntry(ID, Handle);
                if (Entry != null)
                    ConvertFromFileEntry(Entry, Attributes);
                else
                {
                    ErrorCode = 4;
                    StatusMessage = "File entry not found";
                }
            }
        }
    }

    /// <summary>
    /// Reports a completed attribute request to the proxy's AfterRequestAttributes event with the
    /// full status mapping.
    /// </summary>
    protected void FireOnSFTPRequestAttributesResult(object AConnection, string APath, bool FollowSymLinks, SBSftpCommon.TElSftpFileAttributes Attributes, ref int ErrorCode, ref string StatusMessage)
    {
        if (FOwnPartProxy != null)
        {
            long ID;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            int[] TempErrorCode = SBComponentUtils.SFTPErrorToPascal(SBErrorUtils.SFTPStatusToError(ErrorCode));

            FOwnPartProxy.FireAfterRequestAttributes(ID, APath, TempErrorCode);
            ErrorCode = SBErrorUtils.ErrorToSFTPStatus(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
            StatusMessage = SBErrorUtils.ErrorToMessage(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
        }
    }

    /// <summary>
    /// Reports a finished directory creation to AfterCreateDirectory. The handler may still change
    /// the status the client receives.
    /// </summary>
    protected void FireOnSFTPCreateDirectoryResult(object AConnection, string APath, SBSftpCommon.TElSftpFileAttributes Attributes, ref int ErrorCode, ref string StatusMessage)
    {
        if (FOwnPartProxy != null)
        {
            long ID;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            int[] TempErrorCode = SBComponentUtils.SFTPErrorToPascal(SBErrorUtils.SFTPStatusToError(ErrorCode));

            FOwnPartProxy.FireAfterCreateDirectory(ID, APath, TempErrorCode);
            ErrorCode = SBErrorUtils.ErrorToSFTPStatus(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
            StatusMessage = SBErrorUtils.ErrorToMessage(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
        }
    }

    /// <summary>
    /// Reports a finished remove to AfterRemove with the same status mapping.
    /// </summary>
    protected void FireOnSFTPRemoveResult(object AConnection, string APath, ref int ErrorCode, ref string StatusMessage)
    {
        if (FOwnPartProxy != null)
        {
            long ID;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            int[] TempErrorCode = SBComponentUtils.SFTPErrorToPascal(SBErrorUtils.SFTPStatusToError(ErrorCode));

            FOwnPartProxy.FireAfterRemove(ID, APath, TempErrorCode);
            ErrorCode = SBErrorUtils.ErrorToSFTPStatus(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
            StatusMessage = SBErrorUtils.ErrorToMessage(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
        }
    }

    /// <summary>
    /// Reports a finished rename to AfterRenameFile with both paths and the same status mapping.
    /// </summary>
    protected void FireOnSFTPRenameFileResult(object AConnection, string APath, string ANewPath, int Flags, ref int ErrorCode, ref string StatusMessage)
    {
        if (FOwnPartProxy != null)
        {
            long ID;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;
            int[] TempErrorCode = SBComponentUtils.SFTPErrorToPascal(SBErrorUtils.SFTPStatusToError(ErrorCode));

            FOwnPartProxy.FireAfterRenameFile(ID, APath, ANewPath, TempErrorCode);
            ErrorCode = SBErrorUtils.ErrorToSFTPStatus(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
            StatusMessage = SBErrorUtils.ErrorToMessage(SBComponentUtils.PascalIntToSFTPError(TempErrorCode));
        }
    }

    /// <summary>
    /// OpenShell notification carrying the session id and the tunnel's local and remote channel
    /// numbers. It is sent whenever a proxy exists, whatever the value of NotifyOnFileOperations.
    /// </summary>
    protected void FireOnOpenShell(object AConnection, SBSSHCommon.TElSSHTunnelConnection Connection)
    {
        if (FOwnPartProxy != null)
        {
            long ID;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;

            string Parameters = "ConnectionID=" + SBComponentUtils.IntToStr(ID) + ";LocalChannel=" + SBComponentUtils.IntToStr((long)Connection.LocalChannel) + ";RemoteChannel=" + SBComponentUtils.IntToStr((long)Connection.RemoteChannel);
            FOwnPartProxy.FireNotification("OpenShell", Parameters);
        }
    }

    /// <summary>
    /// OpenCommand notification with the same channel fields plus the command text, for example
    /// ConnectionID=3;LocalChannel=0;RemoteChannel=1;Command=ls.
    /// </summary>
    protected void FireOnOpenCommand(object AConnection, SBSSHCommon.TElSSHTunnelConnection Connection, string Command)
    {
        if (FOwnPartProxy != null)
        {
            long ID;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;

            string Parameters = "ConnectionID=" + SBComponentUtils.IntToStr(ID) + ";LocalChannel=" + SBComponentUtils.IntToStr((long)Connection.LocalChannel) + ";RemoteChannel=" + SBComponentUtils.IntToStr((long)Connection.RemoteChannel) + ";Command=" + Command;
            FOwnPartProxy.FireNotification("OpenCommand", Parameters);
        }
    }

    /// <summary>
    /// CloseShell notification with the same parameters as OpenShell.
    /// </summary>
    protected void FireOnCloseShell(object AConnection, SBSSHCommon.TElSSHTunnelConnection Connection)
    {
        if (FOwnPartProxy != null)
        {
            long ID;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;

            string Parameters = "ConnectionID=" + SBComponentUtils.IntToStr(ID) + ";LocalChannel=" + SBComponentUtils.IntToStr((long)Connection.LocalChannel) + ";RemoteChannel=" + SBComponentUtils.IntToStr((long)Connection.RemoteChannel);
            FOwnPartProxy.FireNotification("CloseShell", Parameters);
        }
    }

    /// <summary>
    /// CloseCommand notification with the same parameters as OpenCommand.
    /// </summary>
    protected void FireOnCloseCommand(object AConnection, SBSSHCommon.TElSSHTunnelConnection Connection, string Command)
    {
        if (FOwnPartProxy != null)
        {
            long ID;

            if (AConnection is SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread)
                ID = (AConnection as SBSimpleSFTPServer.TElSimpleSFTPServerSessionThread).SessionId;
            else
                ID = -1;

            string Parameters = "ConnectionID=" + SBComponentUtils.IntToStr(ID) + ";LocalChannel=" + SBComponentUtils.IntToStr((long)Connection.LocalChannel) + ";RemoteChannel=" + SBComponentUtils.IntToStr((long)Connection.RemoteChannel) + ";Command=" + Command;
            FOwnPartProxy.FireNotification("CloseCommand", Parameters);
        }
    }

    /// <summary>
    /// Reads the inner server's Active flag. Most accessors from here on pass straight through to
    /// the inner server's own settings.
    /// </summary>
    public bool GetActive()
    {
        return FSFTPServer.Active;
    }

    public bool GetReadOnly()
    {
        return FSFTPServer.ReadOnly;
    }

    public void SetReadOnly(bool Value)
    {
        FSFTPServer.ReadOnly = Value;
    }

    public string GetBaseDir()
    {
        return FSFTPServer.SFTPBaseDir;
    }

    public void SetBaseDir(string Value)
    {
        FSFTPServer.SFTPBaseDir = Value;
    }

    /// <summary>
    /// These accessors only store the value. Start converts the range into the inner server's
    /// Versions, so a change applies at the next start.
    /// </summary>
    public int GetMinSFTPVersion()
    {
        return FMinSFTPVersion;
    }

    public void SetMinSFTPVersion(int Value)
    {
        FMinSFTPVersion = Value;
    }

    public int GetMaxSFTPVersion()
    {
        return FMaxSFTPVersion;
    }

    public void SetMaxSFTPVersion(int Value)
    {
        FMaxSFTPVersion = Value;
    }

    /// <summary>
    /// The shared key wrapper filled during public-key checks. It is meaningful inside an
    /// AuthPublicKey handler; at other times it still holds whatever key was loaded last.
    /// </summary>
    public SBSFTPServerKey GetKey()
    {
        return FKey;
    }

    /// <summary>
    /// Returns FServerUsers, which is FUsers unless Users was set to null.
    /// </summary>
    public TElSFTPUsers GetUsers()
    {
        return FServerUsers;
    }

    /// <summary>
    /// Keeps the component's own FUsers object and fills it from the given list with Copy, instead
    /// of storing the caller's object. Null clears FUsers and makes the getter return null.
    /// </summary>
    public void SetUsers(TElSFTPUsers Value)
    {
        if (Value != FServerUsers)
        {
            if (Value != null)
            {
                FUsers.Copy(Value);
                FServerUsers = FUsers;
            }
            else
            {
                FUsers.Clear();
                FServerUsers = null;
            }
        }
    }

    public string GetHost()
    {
        return FSFTPServer.Host;
    }

    public void SetHost(string Value)
    {
        FSFTPServer.Host = Value;
    }

    public int GetPort()
    {
        return FSFTPServer.Port;
    }

    public void SetPort(int Value)
    {
        FSFTPServer.Port = Value;
    }

    public bool GetForceCompression()
    {
        return FSFTPServer.ForceCompression;
    }

    public void SetForceCompression(bool Value)
    {
        FSFTPServer.ForceCompression = Value;
    }

    public int GetCompressionLevel()
    {
        return FSFTPServer.CompressionLevel;
    }

    public void SetCompressionLevel(int Value)
    {
        FSFTPServer.CompressionLevel = Value;
    }

    /// <summary>
    /// Reports only the authentication bits 1, 2, 4, 8, 16 and 128 from the inner server's mask.
    /// For example, an inner mask of 38 (32 + 4 + 2) is reported as 6.
    /// </summary>
    public int GetAuthTypes()
    {
        int Result = 0;
        if ((FSFTPServer.AuthenticationTypes & 1) != 0)
            Result = Result | 1;
        if ((FSFTPServer.AuthenticationTypes & 2) != 0)
            Result = Result | 2;
        if ((FSFTPServer.AuthenticationTypes & 4) != 0)
            Result = Result | 4;
        if ((FSFTPServer.AuthenticationTypes & 8) != 0)
            Result = Result | 8;
        if ((FSFTPServer.AuthenticationTypes & 16) != 0)
            Result = Result | 16;
        if ((FSFTPServer.AuthenticationTypes & 128) != 0)
            Result = Result | 128;
        return Result;
    }

    /// <summary>
    /// Applies the same filter when writing. For example, setting 255 stores 159 (128 + 16 + 8 + 4
    /// + 2 + 1), and setting 32 alone stores 0.
    /// </summary>
    public void SetAuthTypes(int Value)
    {
        int AuthTypes = 0;
        if ((Value & 1) != 0)
            AuthTypes = AuthTypes | 1;
        if ((Value & 2) != 0)
            AuthTypes = AuthTypes | 2;
        if ((Value & 4) != 0)
            AuthTypes = AuthTypes | 4;
        if ((Value & 8) != 0)
            AuthTypes = AuthTypes | 8;
        if ((Value & 16) != 0)
            AuthTypes = AuthTypes | 16;
        if ((Value & 128) != 0)
            AuthTypes = AuthTypes | 128;
        FSFTPServer.AuthenticationTypes = AuthTypes;
    }

    public bool GetUseUTF8()
    {
        return FSFTPServer.UseUTF8;
    }

    public void SetUseUTF8(bool Value)
    {
        FSFTPServer.UseUTF8 = Value;
    }

    public SBSFTPSocketSettings GetSocketSettings()
    {
        return FServerSocketSettings;
    }

    /// <summary>
    /// Returns the entry last loaded by GetClientFileEntry(ConnID, Handle) or assigned through the
    /// property.
    /// </summary>
    public TElSFTPFileEntry GetClientFileEntry()
    {
        return FClientFileEntry;
    }

    /// <summary>
    /// Frees the current entry and, for a non-null value, creates a new entry filled with Assign,
    /// so the component holds its own object. A null value leaves the property null.
    /// </summary>
    public void SetClientFileEntry(TElSFTPFileEntry Value)
    {
        object tempObject;
        tempObject = FClientFileEntry;
        SBComponentUtils.FreeAndNil(ref tempObject);
        FClientFileEntry = (TElSFTPFileEntry)tempObject;
        if (Value != null)
        {
            FClientFileEntry = new TElSFTPFileEntry();
            FClientFileEntry.Assign(Value);
        }
    }

    public SBSFTPExternalCrypto GetExternalCrypto()
    {
        return FExternalCrypto;
    }

    /// <summary>
    /// Stored only; Start copies it into the inner socket settings.
    /// </summary>
    public bool GetDualStack()
    {
        return FUseDualStack;
    }

    public void SetDualStack(bool Value)
    {
        FUseDualStack = Value;
    }

    public bool GetShellModeEnabled()
    {
        return FSFTPServer.AllowShell;
    }

    public void SetShellModeEnabled(bool Value)
    {
        FSFTPServer.AllowShell = Value;
    }

    public bool GetCommandModeEnabled()
    {
        return FSFTPServer.AllowCommand;
    }

    public void SetCommandModeEnabled(bool Value)
    {
        FSFTPServer.AllowCommand = Value;
    }

    public bool GetSFTPModeEnabled()
    {
        return FSFTPServer.AllowSftp;
    }

    public void SetSFTPModeEnabled(bool Value)
    {
        FSFTPServer.AllowSftp = Value;
    }

    public bool GetNotifyOnFileOperations()
    {
        return FNotifyOnFileOperations;
    }

    public void SetNotifyOnFileOperations(bool Value)
    {
        FNotifyOnFileOperations = Value;
    }

    /// <summary>
    /// Reports whether FUsers raises change events, which is what keeps a running server's user
    /// list current.
    /// </summary>
    public bool GetRefreshUsers()
    {
        return FUsers.UseChangedEvent;
    }

    /// <summary>
    /// Turning refresh on also triggers a full rebuild with Action 0, so edits made while it was
    /// off reach a running server. Turning it off changes nothing already applied.
    /// </summary>
    public void SetRefreshUsers(bool Value)
    {
        FUsers.UseChangedEvent = Value;
        if (Value)
            UsersChanged(FUsers, -1, "", 0);
    }

    public int GetAuthMode()
    {
        return FAuthMode;
    }

    /// <summary>
    /// Any value other than 1 selects mode 0. For example, 2 and -1 both store 0.
    /// </summary>
    public void SetAuthMode(int Value)
    {
        if (Value == 1)
            FAuthMode = 1;
        else
            FAuthMode = 0;
    }

    public SBSFTPClient GetPinnedClient()
    {
        return FPinnedClient;
    }

    public SBSFTPKeys GetServerKeys()
    {
        return FServerKeys;
    }

    /// <summary>
    /// Clones the given keys into the existing FServerKeys object instead of replacing it.
    /// </summary>
    public void SetServerKeys(SBSFTPKeys Value)
    {
        FServerKeys.CloneFrom(Value);
    }

    public SBSFTPSettings GetSSHSettings()
    {
        return FSSHSettings;
    }

    public bool GetAsyncDataWindowManagement()
    {
        return FSFTPServer.AsyncDataWindowManagement;
    }

    public void SetAsyncDataWindowManagement(bool Value)
    {
        FSFTPServer.AsyncDataWindowManagement = Value;
    }

    /// <summary>
    /// Resolves named configuration values, formatting booleans and integers through the factory,
    /// and passes unknown names to the base class. The three DH group settings read static fields
    /// of the SSH server unit, so every instance reports the same values.
    /// </summary>
    protected override string GetConfigValue(string Name)
    {
        string Result;
        if (SBStrUtils.__Global.StringEquals(Name, "DualStack", true))
            Result = Factory.Instance.BoolToStr(this.DualStack);
        else if (SBStrUtils.__Global.StringEquals(Name, "ShellModeEnabled", true))
            Result = Factory.Instance.BoolToStr(this.ShellModeEnabled);
        else if (SBStrUtils.__Global.StringEquals(Name, "CommandModeEnabled", true))
            Result = Factory.Instance.BoolToStr(this.CommandModeEnabled);
        else if (SBStrUtils.__Global.StringEquals(Name, "SFTPModeEnabled", true))
            Result = Factory.Instance.BoolToStr(this.SFTPModeEnabled);
        else if (SBStrUtils.__Global.StringEquals(Name, "NotifyOnFileOperations", true))
            Result = Factory.Instance.BoolToStr(this.NotifyOnFileOperations);
        else if (SBStrUtils.__Global.StringEquals(Name, "CustomDHGroupIndex", true))
            Result = Factory.Instance.IntToStr((long)SBSSHServer.__Global.G_CustomDHGroupIndex);
        else if (SBStrUtils.__Global.StringEquals(Name, "MinDHGroupSize", true))
            Result = Factory.Instance.IntToStr((long)SBSSHServer.__Global.G_MinDHGroupSize);
        else if (SBStrUtils.__Global.StringEquals(Name, "MaxDHGroupSize", true))
            Result = Factory.Instance.IntToStr((long)SBSSHServer.__Global.G_MaxDHGroupSize);
        else if (SBStrUtils.__Global.StringEquals(Name, "RefreshUsers", true))
            Result = Factory.Instance.BoolToStr(this.RefreshUsers);
        else if (SBStrUtils.__Global.StringEquals(Name, "AuthMode", true))
            Result = Factory.Instance.IntToStr((long)this.AuthMode);
        else if (SBStrUtils.__Global.StringEquals(Name, "AsyncDataWindowManagement", true))
            Result = Factory.Instance.BoolToStr(this.GetAsyncDataWindowManagement());
        else
            Result = base.GetConfigValue(Name);
        return Result;
    }

    /// <summary>
    /// Parses and applies named configuration values. An unparsable value falls back to the current
    /// setting, except AsyncDataWindowManagement, which falls back to false. The DH group settings
    /// write static fields, so they affect every instance.
    /// </summary>
    protected override void SetConfigValue(string Name, string Value)
    {
        if (SBStrUtils.__Global.StringEquals(Name, "DualStack", true))
            this.DualStack = Factory.Instance.StrToBoolDef(Value, this.DualStack);
        else if (SBStrUtils.__Global.StringEquals(Name, "ShellModeEnabled", true))
            this.ShellModeEnabled = Factory.Instance.StrToBoolDef(Value, this.ShellModeEnabled);
        else if (SBStrUtils.__Global.StringEquals(Name, "CommandModeEnabled", true))
            this.CommandModeEnabled = Factory.Instance.StrToBoolDef(Value, this.CommandModeEnabled);
        else if (SBStrUtils.__Global.StringEquals(Name, "SFTPModeEnabled", true))
            this.SFTPModeEnabled = Factory.Instance.StrToBoolDef(Value, this.SFTPModeEnabled);
        else if (SBStrUtils.__Global.StringEquals(Name, "NotifyOnFileOperations", true))
            this.NotifyOnFileOperations = Factory.Instance.StrToBoolDef(Value, this.NotifyOnFileOperations);
        else if (SBStrUtils.__Global.StringEquals(Name, "CustomDHGroupIndex", true))
            SBSSHServer.__Global.G_CustomDHGroupIndex = Factory.Instance.StrToIntDef(Value, SBSSHServer.__Global.G_CustomDHGroupIndex);
        else if (SBStrUtils.__Global.StringEquals(Name, "MinDHGroupSize", true))
            SBSSHServer.__Global.G_MinDHGroupSize = Factory.Instance.StrToIntDef(Value, SBSSHServer.__Global.G_MinDHGroupSize);
        else if (SBStrUtils.__Global.StringEquals(Name, "MaxDHGroupSize", true))
            SBSSHServer.__Global.G_MaxDHGroupSize = Factory.Instance.StrToIntDef(Value, SBSSHServer.__Global.G_MaxDHGroupSize);
        else if (SBStrUtils.__Global.StringEquals(Name, "RefreshUsers", true))
            this.RefreshUsers = Factory.Instance.StrToBoolDef(Value, this.RefreshUsers);
        else if (SBStrUtils.__Global.StringEquals(Name, "AuthMode", true))
            this.AuthMode = Factory.Instance.StrToIntDef(Value, this.AuthMode);
        else if (SBStrUtils.__Global.StringEquals(Name, "AsyncDataWindowManagement", true))
            this.SetAsyncDataWindowManagement(Factory.Instance.StrToBoolDef(Value, false));
        else
            base.SetConfigValue(Name, Value);
    }

    /// <summary>
    /// These protected properties back the matching names in GetConfigValue and SetConfigValue.
    /// </summary>
    [SBConfigProperty]
    protected bool DualStack
    {
        get { return GetDualStack(); }
        set { SetDualStack(value); }
    }

    [SBConfigProperty]
    protected bool ShellModeEnabled
    {
        get { return GetShellModeEnabled(); }
        set { SetShellModeEnabled(value); }
    }

    [SBConfigProperty]
    protected bool CommandModeEnabled
    {
        get { return GetCommandModeEnabled(); }
        set { SetCommandModeEnabled(value); }
    }

    [SBConfigProperty]
    protected bool SFTPModeEnabled
    {
        get { return GetSFTPModeEnabled(); }
        set { SetSFTPModeEnabled(value); }
    }

    [SBConfigProperty]
    protected bool NotifyOnFileOperations
    {
        get { return GetNotifyOnFileOperations(); }
        set { SetNotifyOnFileOperations(value); }
    }

    [SBConfigProperty]
    protected bool RefreshUsers
    {
        get { return GetRefreshUsers(); }
        set { SetRefreshUsers(value); }
    }

    /// <summary>
    /// Writes go through SetAuthMode, so any value other than 1 becomes 0.
    /// </summary>
    [SBConfigProperty]
    protected int AuthMode
    {
        get { return GetAuthMode(); }
        set { SetAuthMode(value); }
    }

    /// <summary>
    /// Builds the inner server with its own in-memory key storage, subscribes a handler to each
    /// inner event, and creates the helper objects. Defaults are SFTP versions 0 to 6, dual stack
    /// off, file notifications off and AuthMode 0. The owner becomes the proxy only if it is an
    /// SBSFTPServerOwnerProxy.
    /// </summary>
    public SBSFTPServer(object AOwner, object AOwnerStruct) : base(AOwner, AOwnerStruct)
    {
        if (AOwner is SBSFTPServerOwnerProxy)
            FOwnPartProxy = (AOwner as SBSFTPServerOwnerProxy);
        FPinnedClient = null;
        FKeyStorage = new SBSSHKeyStorage.TElSSHMemoryKeyStorage((SBBaseClasses.Component)null);
        FSFTPServer = new SBSimpleSFTPServer.TElSimpleSFTPServer(null);
        FSFTPServer.KeyStorage = FKeyStorage;
        FSFTPServer.OnSFTPError += new SBSftpCommon.TSBSftpErrorEvent(FireOnSFTPError);
        FSFTPServer.OnAuthAttempt += new SBSSHServer.TSSHAuthAttemptEvent(FireOnSFTPAuthAttempt);
        FSFTPServer.OnFurtherAuthNeeded += new SBSSHServer.TSSHFurtherAuthNeededEvent(FireOnSFTPFurtherAuthNeeded);
        FSFTPServer.OnAuthFailed += new SBSSHCommon.TSSHAuthenticationFailedEvent(FireOnSFTPAuthFailed);
        FSFTPServer.OnAuthSucceeded += new SBSSHCommon.TSSHAuthenticationSucceededEvent(FireOnSFTPAuthSucceeded);
        FSFTPServer.OnAuthPassword += new SBSSHServer.TSSHAuthPasswordEvent(FireOnSFTPAuthPassword);
        FSFTPServer.OnAuthPublicKey += new SBSSHServer.TSSHAuthPublicKeyEvent(FireOnSFTPAuthPublicKey);
        FSFTPServer.OnSFTPOpen += new SBTypes.TNotifyEvent(FireOnSFTPSessionEstablished);
        FSFTPServer.OnSFTPClose += new SBTypes.TNotifyEvent(FireOnSFTPSessionClosed);
        FSFTPServer.OnBeforeNewConnection += new SBSimpleSSHServer.TSBSimpleSSHServerBeforeNewConnectionEvent(FireOnSFTPAccept);
        FSFTPServer.OnNewConnection += new SBSimpleSSHServer.TSBSimpleSSHServerNewConnectionEvent(FireOnSFTPConnect);
        FSFTPServer.OnDisconnect += new SBSSHServer.TSSHDisconnectEvent(FireOnSFTPDisconnect);
        FSFTPServer.OnSFTPBeforeCreateDirectory += new SBSftpCommon.TElSFTPServerBeforeCreateDirectoryEvent(FireOnSFTPBeforeCreateDirectory);
        FSFTPServer.OnSFTPBeforeOpenFile += new SBSftpCommon.TElSFTPServerBeforeOpenFileEvent(FireOnSFTPBeforeOpenFile);
        FSFTPServer.OnSFTPBeforeRemove += new SBSftpCommon.TElSFTPServerBeforeRemoveEvent(FireOnSFTPBeforeRemove);
        FSFTPServer.OnSFTPBeforeRenameFile += new SBSftpCommon.TElSFTPServerBeforeRenameFileEvent(FireOnSFTPBeforeRenameFile);
        FSFTPServer.OnSFTPCreateDirectory += new SBSftpCommon.TElSFTPServerCreateDirectoryEvent(FireOnSFTPCreateDirectory);
        FSFTPServer.OnSFTPOpenFile += new SBSftpCommon.TElSFTPSimpleServerOpenFileEvent(FireOnSFTPOpenFile);
        FSFTPServer.OnSFTPOpenFileResult += new SBSftpCommon.TElSFTPServerOpenFileResultEvent(FireOnSFTPOpenFileResult);
        FSFTPServer.OnSFTPReadFile += new SBSftpCommon.TElSFTPSimpleServerReadEvent(FireOnSFTPReadFile);
        FSFTPServer.OnSFTPReadFileResult += new SBSftpCommon.TElSFTPSimpleServerReadResultEvent(FireOnSFTPReadFileResult);
        FSFTPServer.OnSFTPWriteFile += new SBSftpCommon.TElSFTPSimpleServerWriteEvent(FireOnSFTPWriteFile);
        FSFTPServer.OnSFTPWriteFileResult += new SBSftpCommon.TElSFTPSimpleServerWriteResultEvent(FireOnSFTPWriteFileResult);
        FSFTPServer.OnSFTPCloseHandle += new SBSftpCommon.TElSFTPSimpleServerCloseHandleEvent(FireOnSFTPCloseFile);
        FSFTPServer.OnSFTPCloseHandleResult += new SBSftpCommon.TElSFTPServerCloseHandleResultEvent(FireOnSFTPCloseFileResult);
        FSFTPServer.OnSFTPRemove += new SBSftpCommon.TElSFTPServerRemoveEvent(FireOnSFTPRemove);
        FSFTPServer.OnSFTPRenameFile += new SBSftpCommon.TElSFTPServerRenameFileEvent(FireOnSFTPRenameFile);
        FSFTPServer.OnSFTPBeforeFind += new SBSftpCommon.TElSFTPSimpleServerBeforeFindEvent(FireOnSFTPBeforeFind);
        FSFTPServer.OnSFTPFindFirst += new SBSftpCommon.TElSFTPSimpleServerFindFirstEvent(FireOnSFTPFindFirst);
        FSFTPServer.OnSFTPFindNext += new SBSftpCommon.TElSFTPSimpleServerFindNextEvent(FireOnSFTPFindNext);
        FSFTPServer.OnSFTPFindClose += new SBSftpCommon.TElSFTPSimpleServerFindCloseEvent(FireOnSFTPFindClose);
        FSFTPServer.OnSFTPBeforeRequestAttributes += new SBSftpCommon.TElSFTPServerBeforeRequestAttributesEvent(FireOnSFTPBeforeRequestAttributes);
        FSFTPServer.OnSFTPRequestAttributes += new SBSftpCommon.TElSFTPServerRequestAttributesEvent(FireOnSFTPRequestAttributes);
        FSFTPServer.OnSFTPRequestAttributesResult += new SBSftpCommon.TElSFTPServerRequestAttributesResultEvent(FireOnSFTPRequestAttributesResult);
        FSFTPServer.OnSFTPRequestAttributes2 += new SBSftpCommon.TElSFTPSimpleServerRequestAttributes2Event(FireOnSFTPRequestAttributes2);
        FSFTPServer.OnSFTPBeforeSetAttributes += new SBSftpCommon.TElSFTPServerBeforeSetAttributesEvent(FireOnSFTPBeforeSetAttributes);
        FSFTPServer.OnSFTPSetAttributes += new SBSftpCommon.TElSFTPServerSetAttributesEvent(FireOnSFTPSetAttributes);
        FSFTPServer.OnSFTPSetAttributesResult += new SBSftpCommon.TElSFTPServerSetAttributesResultEvent(FireOnSFTPSetAttributesResult);
        FSFTPServer.OnSFTPCreateDirectoryResult += new SBSftpCommon.TElSFTPServerCreateDirectoryResultEvent(FireOnSFTPCreateDirectoryResult);
        FSFTPServer.OnSFTPRemoveResult += new SBSftpCommon.TElSFTPServerRemoveResultEvent(FireOnSFTPRemoveResult);
        FSFTPServer.OnSFTPRenameFileResult += new SBSftpCommon.TElSFTPServerRenameFileResultEvent(FireOnSFTPRenameFileResult);
        FSFTPServer.OnOpenShell += new SBSSHServer.TSSHOpenShellEvent(FireOnOpenShell);
        FSFTPServer.OnOpenCommand += new SBSSHServer.TSSHOpenCommandEvent(FireOnOpenCommand);
        FSFTPServer.OnCloseShell += new SBSSHServer.TSSHCloseShellEvent(FireOnCloseShell);
        FSFTPServer.OnCloseCommand += new SBSSHServer.TSSHCloseCommandEvent(FireOnCloseCommand);
        // FUsers requires unique usernames, which matters because UsersChanged deletes and updates
        // inner users by name.
        FUsers = new TElSFTPUsers();
        FUsers.UniqueUsernames = true;
        FUsers.OnChanged += new TUsersChangedEvent(UsersChanged);
        FServerUsers = FUsers;
        FKey = new SBSFTPServerKey();
        FCurrentKey = null;
        FKeyResource = new SBSharedResource.TElSharedResource();
        FMinSFTPVersion = 0;
        FMaxSFTPVersion = 6;
        FUseDualStack = false;
        FServerSocketSettings = new SBSFTPSocketSettings();
        FConnBufMgr = new SBSFTPConnBufMgr();
        FFileEntryList = new FileEntryMgr();
        FExternalCrypto = new SBSFTPExternalCrypto();
        FServerKeys = new SBSFTPKeys();
        FSSHSettings = new SBSFTPSettings();
        FNotifyOnFileOperations = false;
        FAuthMode = 0;
    }

    /// <summary>
    /// Frees every helper the constructor created, the inner server included, plus any pinned
    /// client, then calls the base class.
    /// </summary>
    public override void Destroy()
    {
        object tempObject;
        tempObject = FConnBufMgr;
        SBComponentUtils.FreeAndNil(ref tempObject);
        FConnBufMgr = (SBSFTPConnBufMgr)tempObject;

        tempObject = FFileEntryList;
        SBComponentUtils.FreeAndNil(ref tempObject);
        FFileEntryList = (FileEntryMgr)tempObject;

        // The inner server is freed before the key storage it refers to.
        tempObject = FSFTPServer;
        SBComponentUtils.FreeAndNil(ref tempObject);
        FSFTPServer = (SBSimpleSFTPServer.TElSimpleSFTPServer)tempObject;

        tempObject = FKeyStorage;
        SBComponentUtils.FreeAndNil(ref tempObject);
        FKeyStorage = (SBSSHKeyStorage.TElSSHMemoryKeyStorage)tempObject;

        tempObject = FUsers;
        SBComponentUtils.FreeAndNil(ref tempObject);
        FUsers = (TElSFTPUsers)tempObject;

        tempObject = FKey;
        SBComponentUtils.FreeAndNil(ref tempObject);
        FKey = (SBSFTPServerKey)tempObject;

        tempObject = FKeyResource;
        SBComponentUtils.FreeAndNil(ref tempObject);
        FKeyResource = (SBSharedResource.TElSharedResource)tempObject;

        tempObject = FServerSocketSettings;
        SBComponentUtils.FreeAndNil(ref tempObject);
        FServerSocketSettings = (SBSFTPSocketSettings)tempObject;

        tempObject = FExternalCrypto;
        SBComponentUtils.FreeAndNil(ref tempObject);
        FExternalCrypto = (SBSFTPExternalCrypto)tempObject;

        tempObject = FPinnedClient;
        SBComponentUtils.FreeAndNil(ref tempObject);
        FPinnedClient = (SBSFTPClient)tempObject;

        tempObject = FServerKeys;
        SBComponentUtils.FreeAndNil(ref tempObject);
        FServerKeys = (SBSFTPKeys)tempObject;

        tempObject = FSSHSettings;
        SBComponentUtils.FreeAndNil(ref tempObject);
        FSSHSettings = (SBSFTPSettings)tempObject;
        base.Destroy();
    }

    /// <summary>
    /// Registers the shared factory instance with the component registry.
    /// </summary>
    public static void SBSFTPServerRegister()
    {
        RegisterClass(Factory.Instance);
    }

    public static void SBSFTPServerUnregister()
    {
        UnregisterClass(Factory.Instance);
    }

    /// <summary>
    /// Starts the server instance.
    /// </summary>
    /// <remarks>
    /// If the server is already active, Start throws an exception.
    /// </remarks>
    [SBMethod("Start")]
    public void Start()
    {
        // Calling Start on an active server raises an error instead of restarting it.
        if (FSFTPServer.Active)
            SBComponentUtils.RaiseError(1048579, "The server is already in active state");
        // The stored version range is applied here. Like the user list and dual-stack flag below,
        // it must be set before Start to take effect.
        FSFTPServer.Versions = SBSFTPUtils.GetSFTPVersions(FMinSFTPVersion, FMaxSFTPVersion);

        // Socket settings and server keys are applied to the inner server at this point.
        SBSSHServerUtils.InitServerParams(FSFTPServer, FServerSocketSettings, FServerKeys);

        FSFTPServer.SocketSettings.DualStack = FUseDualStack;
        // The inner user list is cleared and rebuilt from FUsers so that it matches exactly,
        // whatever an earlier run left there.
        FSFTPServer.Users.Clear();

        for (int i = 0; i <= (FUsers.Count - 1); i++)
        {
            FSFTPServer.Users.AddUniversalUser(FUsers.GetUser(i).NativeUser);
        }

        try
        {
            // Internal hook fired with the fully configured inner server just before activation.
            // If it throws, activation does not happen and the exception is rethrown with the
            // start-failure message.
            FireInternalEvent(0, "SFTPServer.BeforeStartServer.SFTPServer", FSFTPServer);

            FSFTPServer.Active = true;
        }
        catch (Exception E)
        {
            SBErrorUtils.RaiseFromException(E, "Failed to start the server");
        }
    }

    /// <summary>
    /// Stops the server.
    /// </summary>
    [SBMethod("Stop")]
    public void Stop()
    {
        // Stopping an inactive server does nothing. A failure while deactivating is rethrown with
        // its own message.
        if (!FSFTPServer.Active)
            return;

        try
        {
            FSFTPServer.Active = false;
        }
        catch (Exception E)
        {
            SBErrorUtils.RaiseFromException(E, "Failed to stop the server");
        }
    }

    /// <summary>
    /// Returns a buffer associated with connection.
    /// </summary>
    [SBMethod("GetConnBuffer")]
    public byte[] GetConnBuffer(long ConnID, string Handle)
    {
        // Lets a handler fetch the data the write handler stored for this connection and handle or
        // path.
        return FConnBufMgr.GetData(ConnID, Handle);
    }

    /// <summary>
    /// Sets a buffer associated with connection.
    /// </summary>
    [SBMethod("SetConnBuffer")]
    public void SetConnBuffer(long ConnID, string Handle, byte[] Value)
    {
        // Lets a read handler supply the bytes that FireOnSFTPReadFile copies back to the client.
        // The key must match the session id and path of that read.
        FConnBufMgr.SetData(ConnID, Handle, Value);
    }

    /// <summary>
    /// Loads the file entry stored for the connection and handle into ClientFileEntry.
    /// </summary>
    [SBMethod("GetClientFileEntry")]
    public void GetClientFileEntry(long ConnID, string Handle)
    {
        // Points ClientFileEntry at the entry stored for the connection and handle, such as the
        // temporary entry FireOnSFTPSetAttributes stores under its random handle.
        FClientFileEntry = FFileEntryList.GetEntry(ConnID, Handle);
    }

    /// <summary>
    /// Stores ClientFileEntry for the connection and handle.
    /// </summary>
    [SBMethod("SetClientFileEntry")]
    public void SetClientFileEntry(long ConnID, string Handle)
    {
        // Stores the current ClientFileEntry under the connection and handle. Find and attribute
        // handlers use this to supply the entry that their caller then reads.
        FFileEntryList.SetEntry(ConnID, Handle, FClientFileEntry);
    }

    /// <summary>
    /// Captures the client using the connection parameters.
    /// </summary>
    /// <remarks>
    /// If the server is not active, the method throws an exception.
    /// </remarks>
    [SBMethod("PinClient")]
    public void PinClient(long ConnID)
    {
        // Pinning requires an active server and raises an error otherwise.
        if (!FSFTPServer.Active)
            SBComponentUtils.RaiseError(1048579, "The server is not active");

        SBSimpleSSHServer.TElSimpleSSHServerConnectionInfo Info = new SBSimpleSSHServer.TElSimpleSSHServerConnectionInfo();
        object tempObject;
        try
        {
            FSFTPServer.GetConnectionInfo(ConnID, Info);
            // Any earlier pinned client is freed before the new one replaces it, so at most one is
            // held.
            if (FPinnedClient != null)
            {
                tempObject = FPinnedClient;
                SBComponentUtils.FreeAndNil(ref tempObject);
                FPinnedClient = (SBSFTPClient)tempObject;
            }
            FPinnedClient = new SBSFTPClient(ConnID, Info.Address, Info.Port);

            FPinnedClient.CloneFrom(Info);
        }
        finally
        {
            // The temporary connection info is freed in finally, also when the lookup throws.
            tempObject = Info;
            SBComponentUtils.FreeAndNil(ref tempObject);
            Info = (SBSimpleSSHServer.TElSimpleSSHServerConnectionInfo)tempObject;
        }
    }

    /// <summary>
    /// Drops the client connection.
    /// </summary>
    [SBMethod("DropClient")]
    public void DropClient(long ConnID, bool Force)
    {
        // Does nothing while the server is inactive. Failures from the inner server are rethrown
        // with the message Disconnect failed.
        if (!FSFTPServer.Active)
            return;

        try
        {
            FSFTPServer.DropClient(ConnID, Force);
        }
        catch (Exception E)
        {
            SBErrorUtils.RaiseFromException(E, "Disconnect failed");
        }
    }

    /// <summary>
    /// Returns the list of currently active client connections, one per line.
    /// </summary>
    [SBMethod("ListClients")]
    public string ListClients()
    {
        // Joins the inner server's client list into one string, with each entry followed by CRLF.
        // With no clients the result is empty; two clients give two lines, each ending in CRLF.
        string Result;

        SBStringList.TElStringList SList;
        Result = "";
        SList = new SBStringList.TElStringList();
        try
        {
            FSFTPServer.ListClients(SList);
            for (int i = 0; i <= (SList.Count - 1); i++)
                Result = Result + SList[i] + "\r\n";
        }
        finally
        {
            object tempObject;
            tempObject = SList;
            SBComponentUtils.FreeAndNil(ref tempObject);
            SList = (SBStringList.TElStringList)tempObject;
        }
        return Result;
    }

    /// <summary>
    /// Read-only view of the inner server's state. There is no setter; Start and Stop change it.
    /// </summary>
    public bool Active
    {
        get { return GetActive(); }
    }

    public bool ReadOnly
    {
        get { return GetReadOnly(); }
        set { SetReadOnly(value); }
    }

    public string BaseDir
    {
        get { return GetBaseDir(); }
        set { SetBaseDir(value); }
    }

    public int MinSFTPVersion
    {
        get { return GetMinSFTPVersion(); }
        set { SetMinSFTPVersion(value); }
    }

    public int MaxSFTPVersion
    {
        get { return GetMaxSFTPVersion(); }
        set { SetMaxSFTPVersion(value); }
    }

    public SBSFTPServerKey Key
    {
        get { return GetKey(); }
    }

    /// <summary>
    /// Assigning goes through SetUsers, which fills FUsers; reading can return null after a null
    /// assignment.
    /// </summary>
    public TElSFTPUsers Users
    {
        get { return GetUsers(); }
        set { SetUsers(value); }
    }

    /// <summary>
    /// Specifies the host name or IP address to bind the server instance to.
    /// </summary>
    public string Host
    {
        get { return GetHost(); }
        set { SetHost(value); }
    }

    public int Port
    {
        get { return GetPort(); }
        set { SetPort(value); }
    }

    public bool ForceCompression
    {
        get { return GetForceCompression(); }
        set { SetForceCompression(value); }
    }

    public int CompressionLevel
    {
        get { return GetCompressionLevel(); }
        set { SetCompressionLevel(value); }
    }

    public int AuthTypes
    {
        get { return GetAuthTypes(); }
        set { SetAuthTypes(value); }
    }

    public bool UseUTF8
    {
        get { return GetUseUTF8(); }
        set { SetUseUTF8(value); }
    }

    public SBSFTPSocketSettings SocketSettings
    {
        get { return GetSocketSettings(); }
    }

    public TElSFTPFileEntry ClientFileEntry
    {
        get { return GetClientFileEntry(); }
        set { SetClientFileEntry(value); }
    }

    public SBSFTPExternalCrypto ExternalCrypto
    {
        get { return GetExternalCrypto(); }
    }

    public SBSFTPClient PinnedClient
    {
        get { return GetPinnedClient(); }
    }

    public SBSFTPKeys ServerKeys
    {
        get { return GetServerKeys(); }
        set { SetServerKeys(value); }
    }

    public SBSFTPSettings SSHSettings
    {
        get { return GetSSHSettings(); }
    }

    /// <summary>
    /// Each event accessor combines or removes delegates on its matching FOn* field.
    /// </summary>
    [SBEvent("AuthAttempt")]
    public event TSBSFTPServerAuthAttemptEvent OnAuthAttempt
    {
        add { FOnAuthAttempt = (object)MulticastDelegate.Combine((MulticastDelegate)FOnAuthAttempt, (MulticastDelegate)value) as TSBSFTPServerAuthAttemptEvent; }
        remove { FOnAuthAttempt = (object)MulticastDelegate.Remove((MulticastDelegate)FOnAuthAttempt, (MulticastDelegate)value) as TSBSFTPServerAuthAttemptEvent; }
    }

    [SBEvent("AuthSucceeded")]
    public event TSBSFTPServerAuthSucceededEvent OnAuthSucceeded
    {
        add { FOnAuthSucceeded = (object)MulticastDelegate.Combine((MulticastDelegate)FOnAuthSucceeded, (MulticastDelegate)value) as TSBSFTPServerAuthSucceededEvent; }
        remove { FOnAuthSucceeded = (object)MulticastDelegate.Remove((MulticastDelegate)FOnAuthSucceeded, (MulticastDelegate)value) as TSBSFTPServerAuthSucceededEvent; }
    }

    [SBEvent("AuthFailed")]
    public event TSBSFTPServerAuthFailedEvent OnAuthFailed
    {
        add { FOnAuthFailed = (object)MulticastDelegate.Combine((MulticastDelegate)FOnAuthFailed, (MulticastDelegate)value) as TSBSFTPServerAuthFailedEvent; }
        remove { FOnAuthFailed = (object)MulticastDelegate.Remove((MulticastDelegate)FOnAuthFailed, (MulticastDelegate)value) as TSBSFTPServerAuthFailedEvent; }
    }

    [SBEvent("AuthPassword")]
    public event TSBSFTPServerAuthPasswordEvent OnAuthPassword
    {
        add { FOnAuthPassword = (object)MulticastDelegate.Combine((MulticastDelegate)FOnAuthPassword, (MulticastDelegate)value) as TSBSFTPServerAuthPasswordEvent; }
        remove { FOnAuthPassword = (object)MulticastDelegate.Remove((MulticastDelegate)FOnAuthPassword, (MulticastDelegate)value) as TSBSFTPServerAuthPasswordEvent; }
    }

    [SBEvent("AuthPublicKey")]
    public event TSBSFTPServerAuthPublicKeyEvent OnAuthPublicKey
    {
        add { FOnAuthPublicKey = (object)MulticastDelegate.Combine((MulticastDelegate)FOnAuthPublicKey, (MulticastDelegate)value) as TSBSFTPServerAuthPublicKeyEvent; }
        remove { FOnAuthPublicKey = (object)MulticastDelegate.Remove((MulticastDelegate)FOnAuthPublicKey, (MulticastDelegate)value) as TSBSFTPServerAuthPublicKeyEvent; }
    }

    [SBEvent("Accept")]
    public event TSBSFTPServerAcceptEvent OnAccept
    {
        add { FOnAccept = (object)MulticastDelegate.Combine((MulticastDelegate)FOnAccept, (MulticastDelegate)value) as TSBSFTPServerAcceptEvent; }
        remove { FOnAccept = (object)MulticastDelegate.Remove((MulticastDelegate)FOnAccept, (MulticastDelegate)value) as TSBSFTPServerAcceptEvent; }
    }

    [SBEvent("Connect")]
    public event TSBSFTPServerConnectEvent OnConnect
    {
        add { FOnConnect = (object)MulticastDelegate.Combine((MulticastDelegate)FOnConnect, (MulticastDelegate)value) as TSBSFTPServerConnectEvent; }
        remove { FOnConnect = (object)MulticastDelegate.Remove((MulticastDelegate)FOnConnect, (MulticastDelegate)value) as TSBSFTPServerConnectEvent; }
    }

    [SBEvent("SessionEstablished")]
    public event TSBSFTPServerSessionEstablishedEvent OnSessionEstablished
    {
        add { FOnSessionEstablished = (object)MulticastDelegate.Combine((MulticastDelegate)FOnSessionEstablished, (MulticastDelegate)value) as TSBSFTPServerSessionEstablishedEvent; }
        remove { FOnSessionEstablished = (object)MulticastDelegate.Remove((MulticastDelegate)FOnSessionEstablished, (MulticastDelegate)value) as TSBSFTPServerSessionEstablishedEvent; }
    }

    [SBEvent("SessionClosed")]
    public event TSBSFTPServerSessionClosedEvent OnSessionClosed
    {
        add { FOnSessionClosed = (object)MulticastDelegate.Combine((MulticastDelegate)FOnSessionClosed, (MulticastDelegate)value) as TSBSFTPServerSessionClosedEvent; }
        remove { FOnSessionClosed = (object)MulticastDelegate.Remove((MulticastDelegate)FOnSessionClosed, (MulticastDelegate)value) as TSBSFTPServerSessionClosedEvent; }
    }

    [SBEvent("Disconnect")]
    public event TSBSFTPServerDisconnectEvent OnDisconnect
    {
        add { FOnDisconnect = (object)MulticastDelegate.Combine((MulticastDelegate)FOnDisconnect, (MulticastDelegate)value) as TSBSFTPServerDisconnectEvent; }
        remove { FOnDisconnect = (object)MulticastDelegate.Remove((MulticastDelegate)FOnDisconnect, (MulticastDelegate)value) as TSBSFTPServerDisconnectEvent; }
    }

    [SBEvent("BeforeCreateDirectory")]
    public event TSBSFTPServerBeforeCreateDirectoryEvent OnBeforeCreateDirectory
    {
        add { FOnBeforeCreateDirectory = (object)MulticastDelegate.Combine((MulticastDelegate)FOnBeforeCreateDirectory, (MulticastDelegate)value) as TSBSFTPServerBeforeCreateDirectoryEvent; }
        remove { FOnBeforeCreateDirectory = (object)MulticastDelegate.Remove((MulticastDelegate)FOnBeforeCreateDirectory, (MulticastDelegate)value) as TSBSFTPServerBeforeCreateDirectoryEvent; }
    }

    [SBEvent("BeforeUploadFile")]
    public event TSBSFTPServerBeforeUploadFileEvent OnBeforeUploadFile
    {
        add { FOnBeforeUploadFile = (object)MulticastDelegate.Combine((MulticastDelegate)FOnBeforeUploadFile, (MulticastDelegate)value) as TSBSFTPServerBeforeUploadFileEvent; }
        remove { FOnBeforeUploadFile = (object)MulticastDelegate.Remove((MulticastDelegate)FOnBeforeUploadFile, (MulticastDelegate)value) as TSBSFTPServerBeforeUploadFileEvent; }
    }

    [SBEvent("BeforeDownloadFile")]
    public event TSBSFTPServerBeforeDownloadFileEvent OnBeforeDownloadFile
    {
        add { FOnBeforeDownloadFile = (object)MulticastDelegate.Combine((MulticastDelegate)FOnBeforeDownloadFile, (MulticastDelegate)value) as TSBSFTPServerBeforeDownloadFileEvent; }
        remove { FOnBeforeDownloadFile = (object)MulticastDelegate.Remove((MulticastDelegate)FOnBeforeDownloadFile, (MulticastDelegate)value) as TSBSFTPServerBeforeDownloadFileEvent; }
    }

    [SBEvent("BeforeRemove")]
    public event TSBSFTPServerBeforeRemoveEvent OnBeforeRemove
    {
        add { FOnBeforeRemove = (object)MulticastDelegate.Combine((MulticastDelegate)FOnBeforeRemove, (MulticastDelegate)value) as TSBSFTPServerBeforeRemoveEvent; }
        remove { FOnBeforeRemove = (object)MulticastDelegate.Remove((MulticastDelegate)FOnBeforeRemove, (MulticastDelegate)value) as TSBSFTPServerBeforeRemoveEvent; }
    }

    [SBEvent("BeforeRenameFile")]
    public event TSBSFTPServerBeforeRenameFileEvent OnBeforeRenameFile
    {
        add { FOnBeforeRenameFile = (object)MulticastDelegate.Combine((MulticastDelegate)FOnBeforeRenameFile, (MulticastDelegate)value) as TSBSFTPServerBeforeRenameFileEvent; }
        remove { FOnBeforeRenameFile = (object)MulticastDelegate.Remove((MulticastDelegate)FOnBeforeRenameFile, (MulticastDelegate)value) as TSBSFTPServerBeforeRenameFileEvent; }
    }

    [SBEvent("BeforeFind")]
    public event TSBSFTPServerBeforeFindEvent OnBeforeFind
    {
        add { FOnBeforeFind = (object)MulticastDelegate.Combine((MulticastDelegate)FOnBeforeFind, (MulticastDelegate)value) as TSBSFTPServerBeforeFindEvent; }
        remove { FOnBeforeFind = (object)MulticastDelegate.Remove((MulticastDelegate)FOnBeforeFind, (MulticastDelegate)value) as TSBSFTPServerBeforeFindEvent; }
    }

    [SBEvent("BeforeSetAttributes")]
    public event TSBSFTPServerBeforeSetAttributesEvent OnBeforeSetAttributes
    {
        add { FOnBeforeSetAttributes = (object)MulticastDelegate.Combine((MulticastDelegate)FOnBeforeSetAttributes, (MulticastDelegate)value) as TSBSFTPServerBeforeSetAttributesEvent; }
        remove { FOnBeforeSetAttributes = (object)MulticastDelegate.Remove((MulticastDelegate)FOnBeforeSetAttributes, (MulticastDelegate)value) as TSBSFTPServerBeforeSetAttributesEvent; }
    }

    [SBEvent("BeforeRequestAttributes")]
    public event TSBSFTPServerBeforeRequestAttributesEvent OnBeforeRequestAttributes
    {
        add { FOnBeforeRequestAttributes = (object)MulticastDelegate.Combine((MulticastDelegate)FOnBeforeRequestAttributes, (MulticastDelegate)value) as TSBSFTPServerBeforeRequestAttributesEvent; }
        remove { FOnBeforeRequestAttributes = (object)MulticastDelegate.Remove((MulticastDelegate)FOnBeforeRequestAttributes, (MulticastDelegate)value) as TSBSFTPServerBeforeRequestAttributesEvent; }
    }

    [SBEvent("CreateDirectory")]
    public event TSBSFTPServerCreateDirectoryEvent OnCreateDirectory
    {
        add { FOnCreateDirectory = (object)MulticastDelegate.Combine((MulticastDelegate)FOnCreateDirectory, (MulticastDelegate)value) as TSBSFTPServerCreateDirectoryEvent; }
        remove { FOnCreateDirectory = (object)MulticastDelegate.Remove((MulticastDelegate)FOnCreateDirectory, (MulticastDelegate)value) as TSBSFTPServerCreateDirectoryEvent; }
    }

    [SBEvent("OpenFile")]
    public event TSBSFTPServerOpenFileEvent OnOpenFile
    {
        add { FOnOpenFile = (object)MulticastDelegate.Combine((MulticastDelegate)FOnOpenFile, (MulticastDelegate)value) as TSBSFTPServerOpenFileEvent; }
        remove { FOnOpenFile = (object)MulticastDelegate.Remove((MulticastDelegate)FOnOpenFile, (MulticastDelegate)value) as TSBSFTPServerOpenFileEvent; }
    }

    [SBEvent("WriteFile")]
    public event TSBSFTPServerWriteFileEvent OnWriteFile
    {
        add { FOnWriteFile = (object)MulticastDelegate.Combine((MulticastDelegate)FOnWriteFile, (MulticastDelegate)value) as TSBSFTPServerWriteFileEvent; }
        remove { FOnWriteFile = (object)MulticastDelegate.Remove((MulticastDelegate)FOnWriteFile, (MulticastDelegate)value) as TSBSFTPServerWriteFileEvent; }
    }

    [SBEvent("ReadFile")]
    public event TSBSFTPServerReadFileEvent OnReadFile
    {
        add { FOnReadFile = (object)MulticastDelegate.Combine((MulticastDelegate)FOnReadFile, (MulticastDelegate)value) as TSBSFTPServerReadFileEvent; }
        remove { FOnReadFile = (object)MulticastDelegate.Remove((MulticastDelegate)FOnReadFile, (MulticastDelegate)value) as TSBSFTPServerReadFileEvent; }
    }

    [SBEvent("CloseFile")]
    public event TSBSFTPServerCloseFileEvent OnCloseFile
    {
        add { FOnCloseFile = (object)MulticastDelegate.Combine((MulticastDelegate)FOnCloseFile, (MulticastDelegate)value) as TSBSFTPServerCloseFileEvent; }
        remove { FOnCloseFile = (object)MulticastDelegate.Remove((MulticastDelegate)FOnCloseFile, (MulticastDelegate)value) as TSBSFTPServerCloseFileEvent; }
    }

    [SBEvent("Remove")]
    public event TSBSFTPServerRemoveEvent OnRemove
    {
        add { FOnRemove = (object)MulticastDelegate.Combine((MulticastDelegate)FOnRemove, (MulticastDelegate)value) as TSBSFTPServerRemoveEvent; }
        remove { FOnRemove = (object)MulticastDelegate.Remove((MulticastDelegate)FOnRemove, (MulticastDelegate)value) as TSBSFTPServerRemoveEvent; }
    }

    [SBEvent("RenameFile")]
    public event TSBSFTPServerRenameFileEvent OnRenameFile
    {
        add { FOnRenameFile = (object)MulticastDelegate.Combine((MulticastDelegate)FOnRenameFile, (MulticastDelegate)value) as TSBSFTPServerRenameFileEvent; }
        remove { FOnRenameFile = (object)MulticastDelegate.Remove((MulticastDelegate)FOnRenameFile, (MulticastDelegate)value) as TSBSFTPServerRenameFileEvent; }
    }

    [SBEvent("FindFirst")]
    public event TSBSFTPServerFindFirstEvent OnFindFirst
    {
        add { FOnFindFirst = (object)MulticastDelegate.Combine((MulticastDelegate)FOnFindFirst, (MulticastDelegate)value) as TSBSFTPServerFindFirstEvent; }
        remove { FOnFindFirst = (object)MulticastDelegate.Remove((MulticastDelegate)FOnFindFirst, (MulticastDelegate)value) as TSBSFTPServerFindFirstEvent; }
    }

    [SBEvent("FindNext")]
    public event TSBSFTPServerFindNextEvent OnFindNext
    {
        add { FOnFindNext = (object)MulticastDelegate.Combine((MulticastDelegate)FOnFindNext, (MulticastDelegate)value) as TSBSFTPServerFindNextEvent; }
        remove { FOnFindNext = (object)MulticastDelegate.Remove((MulticastDelegate)FOnFindNext, (MulticastDelegate)value) as TSBSFTPServerFindNextEvent; }
    }

    [SBEvent("FindClose")]
    public event TSBSFTPServerFindCloseEvent OnFindClose
    {
        add { FOnFindClose = (object)MulticastDelegate.Combine((MulticastDelegate)FOnFindClose, (MulticastDelegate)value) as TSBSFTPServerFindCloseEvent; }
        remove { FOnFindClose = (object)MulticastDelegate.Remove((MulticastDelegate)FOnFindClose, (MulticastDelegate)value) as TSBSFTPServerFindCloseEvent; }
    }

    [SBEvent("RequestAttributes")]
    public event TSBSFTPServerRequestAttributesEvent OnRequestAttributes
    {
        add { FOnRequestAttributes = (object)MulticastDelegate.Combine((MulticastDelegate)FOnRequestAttributes, (MulticastDelegate)value) as TSBSFTPServerRequestAttributesEvent; }
        remove { FOnRequestAttributes = (object)MulticastDelegate.Remove((MulticastDelegate)FOnRequestAttributes, (MulticastDelegate)value) as TSBSFTPServerRequestAttributesEvent; }
    }

    [SBEvent("SetAttributes")]
    public event TSBSFTPServerSetAttributesEvent OnSetAttributes
    {
        add { FOnSetAttributes = (object)MulticastDelegate.Combine((MulticastDelegate)FOnSetAttributes, (MulticastDelegate)value) as TSBSFTPServerSetAttributesEvent; }
        remove { FOnSetAttributes = (object)MulticastDelegate.Remove((MulticastDelegate)FOnSetAttributes, (MulticastDelegate)value) as TSBSFTPServerSetAttributesEvent; }
    }

    [SBEvent("AfterCreateDirectory")]
    public event TSBSFTPServerAfterCreateDirectoryEvent OnAfterCreateDirectory
    {
        add { FOnAfterCreateDirectory = (object)MulticastDelegate.Combine((MulticastDelegate)FOnAfterCreateDirectory, (MulticastDelegate)value) as TSBSFTPServerAfterCreateDirectoryEvent; }
        remove { FOnAfterCreateDirectory = (object)MulticastDelegate.Remove((MulticastDelegate)FOnAfterCreateDirectory, (MulticastDelegate)value) as TSBSFTPServerAfterCreateDirectoryEvent; }
    }

    [SBEvent("AfterRemove")]
    public event TSBSFTPServerAfterRemoveEvent OnAfterRemove
    {
        add { FOnAfterRemove = (object)MulticastDelegate.Combine((MulticastDelegate)FOnAfterRemove, (MulticastDelegate)value) as TSBSFTPServerAfterRemoveEvent; }
        remove { FOnAfterRemove = (object)MulticastDelegate.Remove((MulticastDelegate)FOnAfterRemove, (MulticastDelegate)value) as TSBSFTPServerAfterRemoveEvent; }
    }

    [SBEvent("AfterRenameFile")]
    public event TSBSFTPServerAfterRenameFileEvent OnAfterRenameFile
    {
        add { FOnAfterRenameFile = (object)MulticastDelegate.Combine((MulticastDelegate)FOnAfterRenameFile, (MulticastDelegate)value) as TSBSFTPServerAfterRenameFileEvent; }
        remove { FOnAfterRenameFile = (object)MulticastDelegate.Remove((MulticastDelegate)FOnAfterRenameFile, (MulticastDelegate)value) as TSBSFTPServerAfterRenameFileEvent; }
    }

    [SBEvent("AfterSetAttributes")]
    public event TSBSFTPServerAfterSetAttributesEvent OnAfterSetAttributes
    {
        add { FOnAfterSetAttributes = (object)MulticastDelegate.Combine((MulticastDelegate)FOnAfterSetAttributes, (MulticastDelegate)value) as TSBSFTPServerAfterSetAttributesEvent; }
        remove { FOnAfterSetAttributes = (object)MulticastDelegate.Remove((MulticastDelegate)FOnAfterSetAttributes, (MulticastDelegate)value) as TSBSFTPServerAfterSetAttributesEvent; }
    }

    [SBEvent("AfterRequestAttributes")]
    public event TSBSFTPServerAfterRequestAttributesEvent OnAfterRequestAttributes
    {
        add { FOnAfterRequestAttributes = (object)MulticastDelegate.Combine((MulticastDelegate)FOnAfterRequestAttributes, (MulticastDelegate)value) as TSBSFTPServerAfterRequestAttributesEvent; }
        remove { FOnAfterRequestAttributes = (object)MulticastDelegate.Remove((MulticastDelegate)FOnAfterRequestAttributes, (MulticastDelegate)value) as TSBSFTPServerAfterRequestAttributesEvent; }
    }

    /// <summary>
    /// Returns the singleton factory used to register and create this component.
    /// </summary>
    public override SBComponentRegistry.ClassFactory GetClassFactory()
    {
        return Factory.Instance;
    }

    public static void RegisterClass(SBComponentRegistry.ClassFactory AFactory)
    {
        SBComponentRegistry.Register(AFactory);
    }

    public static void UnregisterClass(SBComponentRegistry.ClassFactory AFactory)
    {
        SBComponentRegistry.Unregister(AFactory);
    }

    /// <summary>
    /// Singleton factory for the registry. The static constructor creates the only instance, and
    /// the protected constructor keeps outside code from creating others.
    /// </summary>
    public class Factory : SBComponent.ComponentFactory
    {
        public static readonly Factory Instance;

        protected Factory()
        {
        }

        static Factory()
        {
            Instance = new Factory();
        }

        public override Type GetComponentType()
        {
            return typeof(SBSFTPServer);
        }

        /// <summary>
        /// Creates a component with the given owner. Passing an SBSFTPServerOwnerProxy as the owner
        /// is what connects the relayed callbacks.
        /// </summary>
        public override object CreateInstance(object AOwner, object AOwnerStruct)
        {
            return new SBSFTPServer(AOwner, AOwnerStruct);
        }

        public override void Register()
        {
            SBSFTPServer.RegisterClass(this);
        }

        public override void Unregister()
        {
            SBSFTPServer.UnregisterClass(this);
        }
    }
}
}
