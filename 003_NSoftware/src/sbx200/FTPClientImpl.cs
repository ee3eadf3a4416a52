/*
 * Wraps a TElSimpleFTPSClient behind an integer- and string-coded property surface and a set of
 * FTP commands. The constructor creates the client and subscribes its TLS error, progress,
 * control-channel, text-line and file-operation events. Each handler forwards to owner when owner
 * is set, translating enum values and ref flags on the way. Transfers, existence checks, size
 * queries and listings validate their arguments and the connection, bracket the client call with
 * BeginOperation and EndOperation, call a with a string and the client, and send any exception
 * through FormatErrorMessage to sbx200ki.a. Batch transfers first split the path into the shared
 * batchPath and batchMask fields, and every setting can also be read or written by name through cb
 * and cc.
 */
using System;
using System.IO;
using SBConstants;
using SBCustomCertStorage;
using SBSimpleFTPS;
using SBSSLCommon;
using SBStrUtils;
using SBTypes;
using SBUtils;
using SBX509;

namespace sbx200
{
[sbx200jc("FTPClient", 1025, "")]
public partial class FTPClientImpl : sbx200bq
{
    /// <summary>
    /// This and the following delegate fields back the add and remove accessors of the matching
    /// On... events near the end of the class, which combine and remove handlers on them.
    /// </summary>
    protected sbx200nf progressEvent;
    
    protected sbx200ng controlSendEvent;
    
    protected sbx200ng controlReceiveEvent;
    
    protected sbx200nh certificateValidateEvent;
    
    protected sbx200ni listEntryEvent;
    
    protected sbx200ng textDataLineEvent;
    
    protected sbx200nj fileOperationEvent;
    
    protected sbx200nk fileOperationResultEvent;
    
    /// <summary>
    /// Set by the constructor only when the owner object is an sbx200bu, and null otherwise. Every
    /// handler that forwards to owner tests for null first and does nothing without one.
    /// </summary>
    protected sbx200bu owner;
    
    /// <summary>
    /// Created in the constructor and holding all protocol state. Almost every public command tests
    /// client.Active before touching it. In cj the field is replaced by whatever sbx200jo.a leaves
    /// in it.
    /// </summary>
    protected TElSimpleFTPSClient client;
    
    /// <summary>
    /// ListDir fills this for one entry at a time, only while owner's FireListEntry runs, and hands
    /// it to sbx200jo.a straight after. CurrentListEntry returns whatever the field holds at the
    /// moment it is read.
    /// </summary>
    protected sbx200bw currentListEntry;
    
    /// <summary>
    /// HandleSSLError sets this to 0 for a local TLS error and 1 for a remote one. The setter path
    /// stores any int without a range check.
    /// </summary>
    protected int errorOrigin;
    
    /// <summary>
    /// HandleSSLError sets this to 2 for a fatal TLS error and 1 otherwise. A value written through
    /// the setter lasts only until the next TLS error.
    /// </summary>
    protected int errorSeverity;
    
    /// <summary>
    /// Read only by the batch UploadFiles and DownloadFiles calls. Single-file transfers pass a
    /// fixed ftmOverwrite or ftmAppendToEnd instead.
    /// </summary>
    protected TSBFileTransferMode transferMode;
    
    /// <summary>
    /// Like transferMode, copyMode, caseSensitive, caseConversion and recursive are passed only to
    /// the client's batch upload and download calls.
    /// </summary>
    protected TSBFileCopyMode copyMode;
    
    protected bool caseSensitive;
    
    protected TSBCaseConversion caseConversion;
    
    protected bool recursive;
    
    /// <summary>
    /// Offset passed to every single-file upload, append and download. It is -1 after construction
    /// and is set back to -1 after each successful one of those transfers, so a value set through
    /// RestartAt reaches only one successful transfer. After a failed transfer it keeps the value
    /// it had.
    /// </summary>
    protected long restartAt;
    
    /// <summary>
    /// Created in the constructor with byte-count callbacks that read the client's data-channel
    /// totals. UpdateDataConnectionInfo passes the data TLS connection info into it.
    /// </summary>
    protected sbx200br dataConnectionInfo;
    
    /// <summary>
    /// batchPath and batchMask are written by SplitRemotePath or SplitLocalPath just before a batch
    /// transfer reads them. They keep the last split afterwards and are not reset.
    /// </summary>
    protected string batchPath;
    
    protected string batchMask;
    
    /// <summary>
    /// Starts empty in the constructor and is only stored and returned, through TempPath and the
    /// named-property paths in cb and cc.
    /// </summary>
    protected string tempPath;
    
    /// <summary>
    /// Disconnect passes this flag to client.Close. The failed-connect path in Connect always
    /// passes true regardless of it.
    /// </summary>
    protected bool closeQuietly;
    
    /// <summary>
    /// Transcript of the control channel. It is emptied at the start of each Connect. Sent lines
    /// get a '&lt; ' prefix and received lines '&gt; ', and each line ends in CRLF. cb returns it
    /// under the name ControlChannelLog.
    /// </summary>
    protected string controlChannelLog;
    
    
    /// <summary>
    /// Sends MLST for path. Returns true only when MLST reports success and the entry's FileType,
    /// cast to int, equals 2. Any exception from the call is swallowed and yields false, so a
    /// failed MLST makes the path count as a non-directory in SplitRemotePath.
    /// </summary>
    protected bool IsRemoteDirectory(string path)
    {
        TElFTPFileInfo fileInfo;
        bool result;

        try {
            fileInfo = new TElFTPFileInfo();
            try {
                result = client.MLST(path, fileInfo);
                if (result)
                {
                    result = ((int) fileInfo.FileType == 2);
                }
            }
            finally {
                // The finally passes fileInfo to sbx200jo.a by reference and stores back what it
                // leaves, whether MLST returned or threw.
                object fileInfoObj = fileInfo;
                sbx200jo.a(ref fileInfoObj);
                fileInfo = (TElFTPFileInfo)fileInfoObj;
            }
        } catch (Exception) {
            result = false;
        }
        return result;
    }
    
    /// <summary>
    /// Splits a remote path for a batch download. A path with * or ?, or one IsRemoteDirectory
    /// accepts, is cut after its last '/': '/pub/a*.txt' gives '/pub/' and 'a*.txt', and a
    /// directory '/pub/docs' gives '/pub/' and 'docs'. With no '/', batchPath is empty and the
    /// whole path is the mask. Any other path is kept whole with mask '*', so '/pub/file.txt' gives
    /// '/pub/file.txt' and '*'.
    /// </summary>
    protected void SplitRemotePath(string path)
    {
        // || short-circuits, so a path that already contains a wildcard costs no MLST round trip.
        bool hasWildcard = (SBStrUtils.__Global.StringIndexOf(path, '*') >= 0) || (SBStrUtils.__Global.StringIndexOf(path, '?') >= 0);
        if (hasWildcard || IsRemoteDirectory(path))
        {
            int index = SBStrUtils.__Global.StringLastIndexOf(path, '/');
            if (index >= 0)
            {
                // index + 1 keeps the trailing '/' in batchPath and out of the mask. A path ending
                // in '/' therefore yields an empty mask.
                batchPath = SBStrUtils.__Global.StringSubstring(path, 0, index + 1);
                batchMask = SBStrUtils.__Global.StringSubstring(path, index + 1);
            }
            else
            {
                batchPath = "";
                batchMask = path;
            }
        }
        else
        {
            batchPath = path;
            batchMask = "*";
        }
    }
    
    /// <summary>
    /// Local counterpart of SplitRemotePath for batch uploads. It splits on backslash only and
    /// tests System.IO.File.Exists, which is true for an existing file and false for a directory.
    /// 'C:\data\*.log' gives 'C:\data\' and '*.log'. An existing 'C:\data\a.txt' gives 'C:\data\'
    /// and 'a.txt'. A directory 'C:\data' stays whole with mask '*'. A path that uses only '/' has
    /// no backslash, so its batchPath is empty and the whole path is the mask.
    /// </summary>
    protected void SplitLocalPath(string path)
    {
        bool hasWildcard = (SBStrUtils.__Global.StringIndexOf(path, '*') >= 0) || (SBStrUtils.__Global.StringIndexOf(path, '?') >= 0);
        if (hasWildcard || System.IO.File.Exists(path))
        {
            int index = SBStrUtils.__Global.StringLastIndexOf(path, '\\');
            if (index >= 0)
            {
                batchPath = SBStrUtils.__Global.StringSubstring(path, 0, index + 1);
                batchMask = SBStrUtils.__Global.StringSubstring(path, index + 1);
            }
            else
            {
                batchPath = "";
                batchMask = path;
            }
        }
        else
        {
            batchPath = path;
            batchMask = "*";
        }
    }
    
    /// <summary>
    /// Maps the client's operation enum to the integers handed to owner: download 0, upload 1,
    /// delete 2, make directory 3. Any other value calls sbx200jo.b with the unsupported-operation
    /// message, and if that call returns, the result is -1.
    /// </summary>
    protected int ConvertFileOperation(TSBFtpFileOperation operation)
    {
        int result;
        switch (operation)
        {
            case TSBFtpFileOperation.ffoDownloadFile:
                result = 0;
                break;
            
            case TSBFtpFileOperation.ffoUploadFile:
                result = 1;
                break;
            
            case TSBFtpFileOperation.ffoDeleteFile:
                result = 2;
                break;
            
            case TSBFtpFileOperation.ffoMakeDir:
                result = 3;
                break;
            
            default:
                result = -1;
                sbx200jo.b(18874369, "Unsupported file operation");
                break;
        }
        return result;
    }
    
    /// <summary>
    /// Sets bik to 0, clears big and calls ds. Each caller runs its argument and connection checks
    /// first and pairs this call with EndOperation in a finally block. Simple commands such as
    /// ChangeDir, DeleteFile, MakeDir, Rename and SendCommand do not use this bracket.
    /// </summary>
    protected void BeginOperation()
    {
        bik = 0;
        big.Clear();
        ds();
    }
    
    /// <summary>
    /// Only calls dr. Every method that calls BeginOperation reaches this from a finally block, so
    /// dr runs even when the client call throws.
    /// </summary>
    protected void EndOperation()
    {
        dr();
    }
    
    /// <summary>
    /// Shared by UploadFile (append false) and AppendFile (append true). The checks run in order:
    /// local name, remote name, connection, and each calls sbx200jo.b with its own code and
    /// message. append alone chooses the mode, so the Mode setting has no effect on single-file
    /// uploads.
    /// </summary>
    protected void DoUploadFile(string localFile, string remoteFile, bool append)
    {
        if (SBStrUtils.__Global.StringIsEmpty(localFile))
        {
            sbx200jo.b(1048577, "Local filename is empty");
        }
        if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
        {
            sbx200jo.b(1048577, "The remote filename is empty");
        }
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        BeginOperation();
        try {
            try {
                a(0, "FTPClient.BeforeUploadFile.FTPClient", client);
                if (append)
                {
                    client.UploadFile(localFile, remoteFile, TSBFileTransferMode.ftmAppendToEnd, restartAt);
                }
                else
                {
                    client.UploadFile(localFile, remoteFile, TSBFileTransferMode.ftmOverwrite, restartAt);
                }
                // Reached only when client.UploadFile returns normally. After a failure restartAt
                // keeps the offset it had.
                restartAt = -1L;
            }
            catch (Exception ex) {
                // Any exception raised in the inner try is passed on with a message from
                // FormatErrorMessage, for example 'Failed to upload the file: User not logged in'
                // for a 530 reply.
                sbx200ki.a(ex, FormatErrorMessage(ex, "Failed to upload the file"));
            }
        } finally {
            EndOperation();
        }
    }
    
    /// <summary>
    /// Stream twin of DoUploadFile, used by UploadStream, AppendStream, UploadBytes and
    /// AppendBytes. A null stream is checked first. This method does not pass localStream to
    /// sbx200jo.a; UploadBytes and AppendBytes do that themselves for the streams they create.
    /// </summary>
    protected void DoUploadStream(Stream localStream, string remoteFile, bool append)
    {
        if (localStream == null)
        {
            sbx200jo.b(1048577, "No local stream has been provided");
        }
        if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
        {
            sbx200jo.b(1048577, "The remote filename is empty");
        }
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        BeginOperation();
        try {
            try {
                a(0, "FTPClient.BeforeUploadStream.FTPClient", client);
                if (append)
                {
                    client.UploadStream(localStream, remoteFile, TSBFileTransferMode.ftmAppendToEnd, restartAt);
                }
                else
                {
                    client.UploadStream(localStream, remoteFile, TSBFileTransferMode.ftmOverwrite, restartAt);
                }
                restartAt = -1L;
            }
            catch (Exception ex) {
                sbx200ki.a(ex, FormatErrorMessage(ex, "Failed to upload the file"));
            }
        }
        finally {
            EndOperation();
        }
    }
    
    /// <summary>
    /// Forwards a certificate check to owner.FireCertificateValidate together with the accept
    /// array, so owner's handler can write into it. Without an owner the array is left exactly as
    /// the caller passed it.
    /// </summary>
    protected override void ae(string certificate, bool[] accept)
    {
        if (owner != null)
        {
            owner.FireCertificateValidate(certificate, accept);
        }
    }
    
    /// <summary>
    /// Forwards an external signing request to owner.FireExternalSign. The outcome travels back in
    /// signedData, which this method leaves untouched when owner is null.
    /// </summary>
    protected override void af(string operationId, string hashAlgorithm, string parameters, string data, string[] signedData)
    {
        if (owner != null)
        {
            owner.FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
        }
    }
    
    /// <summary>
    /// Refresh callback registered on bii in the constructor. sender is ignored and the count comes
    /// straight from the client. The next three methods do the same for received bytes and for the
    /// data-channel totals, and those two are registered on dataConnectionInfo.
    /// </summary>
    protected long GetTotalBytesSent(object sender)
    {
        long result = client.TotalBytesSent;
        return result;
    }
    
    protected long GetTotalBytesReceived(object sender)
    {
        long result = client.TotalBytesReceived;
        return result;
    }
    
    protected long GetTotalDataBytesSent(object sender)
    {
        long result = client.TotalDataBytesSent;
        return result;
    }
    
    protected long GetTotalDataBytesReceived(object sender)
    {
        long result = client.TotalDataBytesReceived;
        return result;
    }
    
    /// <summary>
    /// Appends each sent command to controlChannelLog with a '&lt; ' prefix and CRLF, then forwards
    /// it to owner. A line starting with 'PASS ' is logged as 'PASS ************' so the transcript
    /// holds no password. The text given to owner.FireControlSend is the unaltered original.
    /// </summary>
    protected void HandleControlSend(object sender, string text)
    {
        if (SBStrUtils.__Global.StringStartsWith(text, "PASS "))
        {
            controlChannelLog = controlChannelLog + "< PASS ************\r\n";
        }
        else
        {
            controlChannelLog = controlChannelLog + "< " + text + "\r\n";
        }
        if (owner != null)
        {
            owner.FireControlSend(text);
        }
    }
    
    protected void HandleControlReceive(object sender, string text)
    {
        // Replacing each inner CRLF with CRLF plus '> ' prefixes every line of a multi-line reply.
        // '230-Hi\r\n230 OK' is logged as '> 230-Hi\r\n> 230 OK\r\n'. owner still receives the raw
        // text.
        string logText = SBStrUtils.__Global.StringReplace(text, "\r\n", "\r\n> ");
        controlChannelLog = controlChannelLog + "> " + logText + "\r\n";
        if (owner != null)
        {
            owner.FireControlReceive(text);
        }
    }
    
    /// <summary>
    /// Records where a TLS error came from and how bad it was before telling owner, so owner's
    /// handler can read ErrorSeverity and ErrorOrigin. Fatal gives severity 2 and non-fatal 1;
    /// remote gives origin 1 and local 0. Only errorCode is forwarded, with an empty description.
    /// </summary>
    protected void HandleSSLError(object sender, int errorCode, bool fatal, bool remote)
    {
        if (fatal)
        {
            errorSeverity = 2;
        }
        else
        {
            errorSeverity = 1;
        }
        if (remote)
        {
            errorOrigin = 1;
        }
        else
        {
            errorOrigin = 0;
        }
        if (owner != null)
        {
            owner.FireError(errorCode, "");
        }
    }
    
    /// <summary>
    /// Forwards total and current to owner.FireProgress. cancel crosses the call as the bool[]
    /// cancelRef and is reassigned from it afterwards, which is how a change made by owner's
    /// handler reaches the client. Without an owner, cancel keeps the value the client set.
    /// </summary>
    protected void HandleProgress(object sender, long total, long current, ref bool cancel)
    {
        if (owner != null)
        {
            bool[] cancelRef = sbx200jo.b(cancel);
            owner.FireProgress(total, current, cancelRef);
            cancel = sbx200jo.a(cancelRef);
        }
    }
    
    /// <summary>
    /// Passes the client's data TLS connection info to dataConnectionInfo.a when a DataSSLClient
    /// exists. With none, dataConnectionInfo keeps its earlier content.
    /// </summary>
    protected void UpdateDataConnectionInfo(object sender)
    {
        if (client.DataSSLClient != null)
        {
            dataConnectionInfo.a(client.DataSSLClient.ConnectionInfo);
        }
    }
    
    /// <summary>
    /// Passes each line reported by the client's OnTextDataLineAsString to owner unchanged.
    /// </summary>
    protected void HandleTextDataLine(object sender, string text)
    {
        if (owner != null)
        {
            owner.FireTextDataLine(text);
        }
    }
    
    /// <summary>
    /// Forwards a file-operation event, with the operation converted by ConvertFileOperation. skip
    /// and cancel both cross FireFileOperation as bool[] and are read back afterwards, so owner's
    /// handler can change either flag. An operation outside the four mapped kinds reaches
    /// sbx200jo.b inside ConvertFileOperation before owner is called.
    /// </summary>
    protected void HandleFileOperation(object sender, TSBFtpFileOperation operation, string localPath, string remotePath, ref bool skip, ref bool cancel)
    {
        if (owner != null)
        {
            bool[] skipRef = sbx200jo.b(skip);
            bool[] cancelRef = sbx200jo.b(cancel);
            owner.FireFileOperation(ConvertFileOperation(operation), localPath, remotePath, skipRef, cancelRef);
            skip = sbx200jo.a(skipRef);
            cancel = sbx200jo.a(cancelRef);
        }
    }
    
    /// <summary>
    /// Same pattern for a per-operation result. errorCode and comment pass through untouched, and
    /// only cancel is read back from owner's handler.
    /// </summary>
    protected void HandleFileOperationResult(object sender, TSBFtpFileOperation operation, string localPath, string remotePath, int errorCode, string comment, ref bool cancel)
    {
        if (owner != null)
        {
            bool[] cancelRef = sbx200jo.b(cancel);
            owner.FireFileOperationResult(ConvertFileOperation(operation), localPath, remotePath, errorCode, comment, cancelRef);
            cancel = sbx200jo.a(cancelRef);
        }
    }
    
    /// <summary>
    /// Builds the text for a failure: message alone, or message followed by ': ' and a short reason
    /// when error is an EElFTPSUnacceptedReplyError whose SupplErrorCode is one of the listed FTP
    /// reply codes. For code 550 and 'Failed to download the file' the result is 'Failed to
    /// download the file: Action not taken due to file access error'. Other exception types, and
    /// unlisted codes such as 553, return message unchanged.
    /// </summary>
    protected string FormatErrorMessage(Exception error, string message)
    {
        string result = message;
        string details = "";
        if (error is EElFTPSUnacceptedReplyError)
        {
            int code = ((EElFTPSUnacceptedReplyError) error).SupplErrorCode;
            switch (code)
            {
                case 500:
                case 501:
                    details = "Bad command syntax";
                    break;
                
                case 202:
                case 502:
                case 504:
                    details = "Command not supported by the server";
                    break;
                
                case 421:
                    details = "Service not available";
                    break;
                
                case 425:
                    details = "Server could not open data connection";
                    break;
                
                case 426:
                    details = "Transfer aborted";
                    break;
                
                case 530:
                    details = "User not logged in";
                    break;
                
                case 532:
                    details = "Need account for storing files";
                    break;
                
                case 450:
                case 550:
                    details = "Action not taken due to file access error";
                    break;
            }
        }
        int detailsLength;
        if (details != null)
        {
            detailsLength = details.Length;
        }
        else
        {
            detailsLength = 0;
        }
        // A reason is appended only when details is non-empty, so an unmatched code never leaves a
        // trailing ': '.
        if (detailsLength > 0)
        {
            result = result + ": " + details;
        }
        return result;
    }
    
    /// <summary>
    /// Username and Password read and write the client's properties directly, with no checks here.
    /// </summary>
    public string GetUsername()
    {
        string result = client.Username;
        return result;
    }
    
    public void SetUsername(string value)
    {
        client.Username = value;
    }
    
    public string GetPassword()
    {
        string result = client.Password;
        return result;
    }
    
    public void SetPassword(string value)
    {
        client.Password = value;
    }
    
    /// <summary>
    /// PassiveMode starts true because the constructor sets it. The getter and setter are direct
    /// pass-throughs.
    /// </summary>
    public bool GetPassiveMode()
    {
        bool result = client.PassiveMode;
        return result;
    }
    
    public void SetPassiveMode(bool value)
    {
        client.PassiveMode = value;
    }
    
    /// <summary>
    /// Returns bii itself. Connect calls ControlConnectionInfo.a with the client's control
    /// connection info right after Open and again in its finally block.
    /// </summary>
    public sbx200br GetControlConnectionInfo()
    {
        sbx200br result = bii;
        return result;
    }
    
    /// <summary>
    /// Returns the instance created in the constructor. Only UpdateDataConnectionInfo and its byte
    /// callbacks refresh it.
    /// </summary>
    public sbx200br GetDataConnectionInfo()
    {
        sbx200br result = dataConnectionInfo;
        return result;
    }
    
    /// <summary>
    /// A client value of 0 maps to 0; 1 and any other value map to 1. The result is therefore
    /// always 0 or 1.
    /// </summary>
    public int GetTransferType()
    {
        int result;

        switch ((int) client.TransferType)
        {
            case 0:
                result = 0;
                break;
            
            case 1:
                result = 1;
                break;

            default:
                result = 1;
                break;
        }
        return result;
    }
    
    /// <summary>
    /// Accepts only 0 and 1. Any other value calls sbx200jo.b and leaves the client's TransferType
    /// as it was.
    /// </summary>
    public void SetTransferType([sbx200jl("FtpTransferType")] int value)
    {
        switch (value)
        {
            case 0:
                client.TransferType = 0;
                break;
            
            case 1:
                client.TransferType = 1;
                break;
            
            default:
                sbx200jo.b(1048580, "Unsupported transfer type");
                break;
        }
    }
    
    /// <summary>
    /// EncryptDataChannel starts true from the constructor. The setter hands the value to the
    /// client unchanged.
    /// </summary>
    public bool GetEncryptDataChannel()
    {
        bool result = client.EncryptDataChannel;
        return result;
    }
    
    public void SetEncryptDataChannel(bool value)
    {
        client.EncryptDataChannel = value;
    }
    
    /// <summary>
    /// Pass-through to the client; this class sets no default for it.
    /// </summary>
    public bool GetAdjustPasvAddress()
    {
        bool result = client.AdjustPasvAddress;
        return result;
    }
    
    public void SetAdjustPasvAddress(bool value)
    {
        client.AdjustPasvAddress = value;
    }
    
    /// <summary>
    /// Reads -1 after construction or after any successful single-file transfer, otherwise the last
    /// value set.
    /// </summary>
    public long GetRestartAt()
    {
        long result = restartAt;
        return result;
    }
    
    /// <summary>
    /// Stored with no range check. The next UploadFile, UploadStream, UploadBytes, AppendFile,
    /// AppendStream, AppendBytes, DownloadFile, DownloadStream or DownloadBytes uses it. Batch
    /// transfers ignore it.
    /// </summary>
    public void SetRestartAt(long value)
    {
        restartAt = value;
    }
    
    /// <summary>
    /// Meaningful only while ListDir is inside owner.FireListEntry for an entry, because ListDir
    /// hands the field to sbx200jo.a right after that call.
    /// </summary>
    public sbx200bw GetCurrentListEntry()
    {
        sbx200bw result = currentListEntry;
        return result;
    }
    
    /// <summary>
    /// Reports client.Active, the same flag every command checks before it runs.
    /// </summary>
    public bool GetConnected()
    {
        bool result = client.Active;
        return result;
    }
    
    /// <summary>
    /// HandleSSLError overwrites this value on every TLS error, so a value written through
    /// SetErrorOrigin or SetErrorSeverity lasts only until the next one.
    /// </summary>
    public int GetErrorOrigin()
    {
        int result = errorOrigin;
        return result;
    }
    
    public void SetErrorOrigin([sbx200jl("ErrorOriginType")] int value)
    {
        errorOrigin = value;
    }
    
    public int GetErrorSeverity()
    {
        int result = errorSeverity;
        return result;
    }
    
    public void SetErrorSeverity([sbx200jl("ErrorSeverityType")] int value)
    {
        errorSeverity = value;
    }
    
    /// <summary>
    /// Maps the stored mode to an integer: ftmOverwrite 0, ftmSkip 1, ftmAppendToEnd 2, ftmResume
    /// 3, ftmOverwriteIfDiffSize 4, ftmSaveWithNewName 5, ftmRenameExistingTarget 6. Any other
    /// stored value reads as 0.
    /// </summary>
    public int GetMode()
    {
        int result;
        switch (transferMode)
        {
            case TSBFileTransferMode.ftmOverwrite:
                result = 0;
                break;
            
            case TSBFileTransferMode.ftmSkip:
                result = 1;
                break;
            
            case TSBFileTransferMode.ftmAppendToEnd:
                result = 2;
                break;
            
            case TSBFileTransferMode.ftmResume:
                result = 3;
                break;
            
            case TSBFileTransferMode.ftmOverwriteIfDiffSize:
                result = 4;
                break;
            
            case TSBFileTransferMode.ftmSaveWithNewName:
                result = 5;
                break;
            
            case TSBFileTransferMode.ftmRenameExistingTarget:
                result = 6;
                break;
            
            default:
                result = 0;
                break;
        }
        return result;
    }
    
    /// <summary>
    /// Inverse of GetMode, so 3 selects ftmResume. A value outside 0 to 6 calls sbx200jo.b and
    /// assigns nothing, so transferMode keeps its previous value.
    /// </summary>
    public void SetMode([sbx200jl("FileTransferMode")] int value)
    {
        switch (value)
        {
            case 0:
                transferMode = TSBFileTransferMode.ftmOverwrite;
                break;
            
            case 1:
                transferMode = TSBFileTransferMode.ftmSkip;
                break;
            
            case 2:
                transferMode = TSBFileTransferMode.ftmAppendToEnd;
                break;
            
            case 3:
                transferMode = TSBFileTransferMode.ftmResume;
                break;
            
            case 4:
                transferMode = TSBFileTransferMode.ftmOverwriteIfDiffSize;
                break;
            
            case 5:
                transferMode = TSBFileTransferMode.ftmSaveWithNewName;
                break;
            
            case 6:
                transferMode = TSBFileTransferMode.ftmRenameExistingTarget;
                break;
            
            default:
                sbx200jo.b(1048580, "Unsupported transfer mode");
                break;
        }
    }
    
    /// <summary>
    /// fcmCopy reads 0, fcmCopyAndDeleteImmediate 1, fcmCopyAndDeleteOnCompletion 2, and any other
    /// stored value 0.
    /// </summary>
    public int GetCopyMode()
    {
        int result;
        switch (copyMode)
        {
            case TSBFileCopyMode.fcmCopy:
                result = 0;
                break;
            
            case TSBFileCopyMode.fcmCopyAndDeleteImmediate:
                result = 1;
                break;
            
            case TSBFileCopyMode.fcmCopyAndDeleteOnCompletion:
                result = 2;
                break;
            
            default:
                result = 0;
                break;
        }
        return result;
    }
    
    /// <summary>
    /// Inverse mapping. A value outside 0 to 2 calls sbx200jo.b and leaves copyMode unchanged. Only
    /// batch transfers read it.
    /// </summary>
    public void SetCopyMode([sbx200jl("FileCopyMode")] int value)
    {
        switch (value)
        {
            case 0:
                copyMode = TSBFileCopyMode.fcmCopy;
                break;
            
            case 1:
                copyMode = TSBFileCopyMode.fcmCopyAndDeleteImmediate;
                break;
            
            case 2:
                copyMode = TSBFileCopyMode.fcmCopyAndDeleteOnCompletion;
                break;
            
            default:
                sbx200jo.b(1048580, "Unsupported copy mode");
                break;
        }
    }
    
    /// <summary>
    /// Plain flag handed to the client's batch calls. The constructor starts it false.
    /// </summary>
    public bool GetCaseSensitive()
    {
        bool result = caseSensitive;
        return result;
    }
    
    public void SetCaseSensitive(bool value)
    {
        caseSensitive = value;
    }
    
    /// <summary>
    /// sccNone reads 0, sccLower 1, sccUpper 2, and any other stored value 0.
    /// </summary>
    public int GetCaseConversion()
    {
        int result;
        switch (caseConversion)
        {
            case TSBCaseConversion.sccNone:
                result = 0;
                break;
            
            case TSBCaseConversion.sccLower:
                result = 1;
                break;
            
            case TSBCaseConversion.sccUpper:
                result = 2;
                break;
            
            default:
                result = 0;
                break;
        }
        return result;
    }
    
    /// <summary>
    /// Inverse mapping. 3 or a negative value calls sbx200jo.b and keeps the old conversion.
    /// </summary>
    public void SetCaseConversion([sbx200jl("CaseConversionType")] int value)
    {
        switch (value)
        {
            case 0:
                caseConversion = TSBCaseConversion.sccNone;
                break;
            
            case 1:
                caseConversion = TSBCaseConversion.sccLower;
                break;
            
            case 2:
                caseConversion = TSBCaseConversion.sccUpper;
                break;
            
            default:
                sbx200jo.b(1048580, "Unsupported case conversion");
                break;
        }
    }
    
    /// <summary>
    /// Stored flag forwarded to the batch UploadFiles and DownloadFiles calls. Single-file methods
    /// ignore it.
    /// </summary>
    public bool GetRecursive()
    {
        bool result = recursive;
        return result;
    }
    
    public void SetRecursive(bool value)
    {
        recursive = value;
    }
    
    /// <summary>
    /// The Ext...Supported getters report the client's own flags and have no setters. cc therefore
    /// has no branch for them, and a write under such a name falls through to base.cc.
    /// </summary>
    public bool GetExtMLSTSupported()
    {
        bool result = client.ExtMLSTSupported;
        return result;
    }
    
    public bool GetExtMDTMSupported()
    {
        bool result = client.ExtMDTMSupported;
        return result;
    }
    
    public bool GetExtMFMTSupported()
    {
        bool result = client.ExtMFMTSupported;
        return result;
    }
    
    public bool GetExtSIZESupported()
    {
        bool result = client.ExtSIZESupported;
        return result;
    }
    
    public bool GetExtRESTSupported()
    {
        bool result = client.ExtRESTSupported;
        return result;
    }
    
    public bool GetExtXCRCSupported()
    {
        bool result = client.ExtXCRCSupported;
        return result;
    }
    
    public bool GetExtXMD5Supported()
    {
        bool result = client.ExtXMD5Supported;
        return result;
    }
    
    public bool GetExtXSHA1Supported()
    {
        bool result = client.ExtXSHA1Supported;
        return result;
    }
    
    public bool GetExtOPTSUTF8Supported()
    {
        bool result = client.ExtOPTSUTF8Supported;
        return result;
    }
    
    public bool GetExtHOSTSupported()
    {
        bool result = client.ExtHOSTSupported;
        return result;
    }
    
    /// <summary>
    /// Returns the client's array. The setter gives the client SBUtils CloneArray of value rather
    /// than value itself.
    /// </summary>
    public byte[] GetLocalNewLineConvention()
    {
        byte[] result = client.LocalNewLineConvention;
        return result;
    }
    
    public void SetLocalNewLineConvention(byte[] value)
    {
        client.LocalNewLineConvention = SBUtils.__Global.CloneArray(value);
    }
    
    /// <summary>
    /// Values 0 to 4 pass through unchanged. Any other client value reads as 0.
    /// </summary>
    public int GetAuthCmd()
    {
        int result;
        short authCmd = client.AuthCmd;

        switch (authCmd)
        {
            case 0:
                result = 0;
                break;
            
            case 1:
                result = 1;
                break;
            
            case 2:
                result = 2;
                break;
            
            case 3:
                result = 3;
                break;
            
            case 4:
                result = 4;
                break;
            
            default:
                result = 0;
                break;
        }
        return result;
    }
    
    /// <summary>
    /// Only 0 to 4 reach the client. Other values call sbx200jo.b and leave AuthCmd as it was.
    /// </summary>
    public void SetAuthCmd([sbx200jl("FtpAuthCmd")] int value)
    {
        switch (value)
        {
            case 0:
                client.AuthCmd = 0;
                break;
            
            case 1:
                client.AuthCmd = 1;
                break;
            
            case 2:
                client.AuthCmd = 2;
                break;
            
            case 3:
                client.AuthCmd = 3;
                break;
            
            case 4:
                client.AuthCmd = 4;
                break;
            
            default:
                sbx200jo.b(1048580, "Unsupported auth command");
                break;
        }
    }
    
    /// <summary>
    /// Pass-through to the client. cc sets it through ClassInfo.Instance.b rather than the a
    /// overload used for most settings.
    /// </summary>
    public string GetAccountInfo()
    {
        string result = client.AccountInfo;
        return result;
    }
    
    public void SetAccountInfo(string value)
    {
        client.AccountInfo = value;
    }
    
    /// <summary>
    /// Pass-through of the client's ModeZ flag, which cb and cc also reach by name.
    /// </summary>
    public bool GetModeZ()
    {
        bool result = client.ModeZ;
        return result;
    }
    
    public void SetModeZ(bool value)
    {
        client.ModeZ = value;
    }
    
    /// <summary>
    /// This and the following buffer, timeout and concurrency accessors are unchecked pass-throughs
    /// to the client. No range check happens here.
    /// </summary>
    public int GetFTPBufferSize()
    {
        int result = client.FTPBufferSize;
        return result;
    }
    
    public void SetFTPBufferSize(int value)
    {
        client.FTPBufferSize = value;
    }
    
    public int GetFTPTextBufferSize()
    {
        int result = client.FTPTextBufferSize;
        return result;
    }
    
    public void SetFTPTextBufferSize(int value)
    {
        client.FTPTextBufferSize = value;
    }
    
    public int GetListenTimeout()
    {
        int result = client.ListenTimeout;
        return result;
    }
    
    public void SetListenTimeout(int value)
    {
        client.ListenTimeout = value;
    }
    
    public int GetTransferTimeout()
    {
        int result = client.TransferTimeout;
        return result;
    }
    
    public void SetTransferTimeout(int value)
    {
        client.TransferTimeout = value;
    }
    
    public int GetConcurrentConnections()
    {
        int result = client.ConcurrentConnections;
        return result;
    }
    
    public void SetConcurrentConnections(int value)
    {
        client.ConcurrentConnections = value;
    }
    
    public long GetMinSizeForConcurrentDownload()
    {
        long result = client.MinSizeForConcurrentDownload;
        return result;
    }
    
    public void SetMinSizeForConcurrentDownload(long value)
    {
        client.MinSizeForConcurrentDownload = value;
    }
    
    /// <summary>
    /// Returns client.Options widened to int, including bit 32 that the TLSLayerKeepAlives name
    /// sets in cc.
    /// </summary>
    public int GetOptions()
    {
        int result = client.Options;
        return result;
    }
    
    /// <summary>
    /// Copies bits 1, 2, 4, 8 and 16 of value into a new short and drops every other bit. For value
    /// 35 (32 + 2 + 1) the client receives 3. Setting Options therefore clears the bit 32 that
    /// TLSLayerKeepAlives writes, so set TLSLayerKeepAlives after Options to keep it.
    /// </summary>
    public void SetOptions(int value)
    {
        short options = (short) 0;
        if ((value & 1) != 0)
        {
            options = (short) (options | 1);
        }
        if ((value & 2) != 0)
        {
            options = (short) (options | 2);
        }
        if ((value & 4) != 0)
        {
            options = (short) (options | 4);
        }
        if ((value & 8) != 0)
        {
            options = (short) (options | 8);
        }
        if ((value & 16) != 0)
        {
            options = (short) (options | 16);
        }
        client.Options = options;
    }
    
    public bool GetUseProxySettingsForDataChannel()
    {
        bool result = client.UseProxySettingsForDataChannel;
        return result;
    }
    
    public void SetUseProxySettingsForDataChannel(bool value)
    {
        client.UseProxySettingsForDataChannel = value;
    }
    
    /// <summary>
    /// Stored here only. The constructor starts it as an empty string.
    /// </summary>
    public string GetTempPath()
    {
        string result = tempPath;
        return result;
    }
    
    public void SetTempPath(string value)
    {
        tempPath = value;
    }
    
    /// <summary>
    /// Read by Disconnect as the argument to client.Close.
    /// </summary>
    public bool GetCloseQuietly()
    {
        bool result = closeQuietly;
        return result;
    }
    
    public void SetCloseQuietly(bool value)
    {
        closeQuietly = value;
    }
    
    /// <summary>
    /// Returns a setting by name as a string through ClassInfo.Instance.a. It reads through the
    /// properties, so the same mappings apply; Mode, for instance, reads 0 to 6. Some names go to
    /// the client directly: TransferKeepAliveInterval, TLSLayerKeepAlives (bit 32 of
    /// client.Options) and EventOrigin. Names not handled here are passed to base.cb.
    /// </summary>
    protected override string cb(string name)
    {
        string result;

        if (SBStrUtils.__Global.StringEquals(name, "ErrorOrigin", true))
        {
            result = ClassInfo.Instance.a((long) ErrorOrigin);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ErrorSeverity", true))
        {
            result = ClassInfo.Instance.a((long) ErrorSeverity);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "Mode", true))
        {
            result = ClassInfo.Instance.a((long) Mode);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CopyMode", true))
        {
            result = ClassInfo.Instance.a((long) CopyMode);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CaseSensitive", true))
        {
            result = ClassInfo.Instance.a(CaseSensitive);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CaseConversion", true))
        {
            result = ClassInfo.Instance.a((long) CaseConversion);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "Recursive", true))
        {
            result = ClassInfo.Instance.a(Recursive);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ExtMLSTSupported", true))
        {
            result = ClassInfo.Instance.a(ExtMLSTSupported);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ExtMDTMSupported", true))
        {
            result = ClassInfo.Instance.a(ExtMDTMSupported);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ExtMFMTSupported", true))
        {
            result = ClassInfo.Instance.a(ExtMFMTSupported);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ExtSIZESupported", true))
        {
            result = ClassInfo.Instance.a(ExtSIZESupported);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ExtRESTSupported", true))
        {
            result = ClassInfo.Instance.a(ExtRESTSupported);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ExtXCRCSupported", true))
        {
            result = ClassInfo.Instance.a(ExtXCRCSupported);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ExtXMD5Supported", true))
        {
            result = ClassInfo.Instance.a(ExtXMD5Supported);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ExtXSHA1Supported", true))
        {
            result = ClassInfo.Instance.a(ExtXSHA1Supported);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ExtOPTSUTF8Supported", true))
        {
            result = ClassInfo.Instance.a(ExtOPTSUTF8Supported);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ExtHOSTSupported", true))
        {
            result = ClassInfo.Instance.a(ExtHOSTSupported);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "LocalNewLineConvention", true))
        {
            result = ClassInfo.Instance.a(LocalNewLineConvention);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "AuthCmd", true))
        {
            result = ClassInfo.Instance.a((long) AuthCmd);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "AccountInfo", true))
        {
            result = ClassInfo.Instance.a(AccountInfo);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ModeZ", true))
        {
            result = ClassInfo.Instance.a(ModeZ);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "FTPBufferSize", true))
        {
            result = ClassInfo.Instance.a((long) FTPBufferSize);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "FTPTextBufferSize", true))
        {
            result = ClassInfo.Instance.a((long) FTPTextBufferSize);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ListenTimeout", true))
        {
            result = ClassInfo.Instance.a((long) ListenTimeout);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "TransferTimeout", true))
        {
            result = ClassInfo.Instance.a((long) TransferTimeout);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "TransferKeepAliveInterval", true))
        {
            result = ClassInfo.Instance.a((long) client.TransferKeepAliveInterval);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "TLSLayerKeepAlives", true))
        {
            // True exactly when bit 32 is set: Options 35 gives true and 3 gives false.
            result = ClassInfo.Instance.a((32 & client.Options) == 32);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ConcurrentConnections", true))
        {
            result = ClassInfo.Instance.a((long) ConcurrentConnections);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "MinSizeForConcurrentDownload", true))
        {
            result = ClassInfo.Instance.a(MinSizeForConcurrentDownload);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "Options", true))
        {
            result = ClassInfo.Instance.a((long) Options);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "UseProxySettingsForDataChannel", true))
        {
            result = ClassInfo.Instance.a(UseProxySettingsForDataChannel);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
        {
            result = ClassInfo.Instance.a(TempPath);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CloseQuietly"))
        {
            result = ClassInfo.Instance.a(CloseQuietly);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "EventOrigin", true))
        {
            // Yields 2 when client.EvtOriginatesFromDataChannel is true, 1 when it is false, and 0
            // when there is no client object.
            if (client != null)
            {
                if (client.EvtOriginatesFromDataChannel)
                {
                    result = ClassInfo.Instance.a(2L);
                }
                else
                {
                    result = ClassInfo.Instance.a(1L);
                }
            }
            else
            {
                result = ClassInfo.Instance.a(0L);
            }
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ControlChannelLog"))
        {
            // Returns the whole transcript built by HandleControlSend and HandleControlReceive
            // since the last Connect.
            result = ClassInfo.Instance.a(controlChannelLog);
        }
        else
        {
            // Any other name, including those defined by the base class, is resolved by base.cb.
            result = base.cb(name);
        }
        return result;
    }
    
    /// <summary>
    /// Writes a setting by name. Most values are parsed with ClassInfo.Instance.a, with the current
    /// value as the second argument; AccountInfo and TempPath use ClassInfo.Instance.b. Assignments
    /// go through the properties, so an out-of-range Mode, CopyMode, CaseConversion or AuthCmd
    /// reaches the same sbx200jo.b call as a direct set. Read-only names such as the
    /// Ext...Supported flags, EventOrigin and ControlChannelLog have no branch and go to base.cc.
    /// </summary>
    protected override void cc(string name, string value)
    {
        if (SBStrUtils.__Global.StringEquals(name, "ErrorOrigin", true))
        {
            ErrorOrigin = ClassInfo.Instance.a(value, ErrorOrigin);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ErrorSeverity", true))
        {
            ErrorSeverity = ClassInfo.Instance.a(value, ErrorSeverity);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "Mode", true))
        {
            Mode = ClassInfo.Instance.a(value, Mode);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CopyMode", true))
        {
            CopyMode = ClassInfo.Instance.a(value, CopyMode);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CaseSensitive", true))
        {
            CaseSensitive = ClassInfo.Instance.a(value, CaseSensitive);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CaseConversion", true))
        {
            CaseConversion = ClassInfo.Instance.a(value, CaseConversion);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "Recursive", true))
        {
            Recursive = ClassInfo.Instance.a(value, Recursive);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "LocalNewLineConvention", true))
        {
            LocalNewLineConvention = ClassInfo.Instance.a(value, LocalNewLineConvention);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "AuthCmd", true))
        {
            AuthCmd = ClassInfo.Instance.a(value, AuthCmd);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "AccountInfo", true))
        {
            AccountInfo = ClassInfo.Instance.b(value);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ModeZ", true))
        {
            ModeZ = ClassInfo.Instance.a(value, ModeZ);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "FTPBufferSize", true))
        {
            FTPBufferSize = ClassInfo.Instance.a(value, FTPBufferSize);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "FTPTextBufferSize", true))
        {
            FTPTextBufferSize = ClassInfo.Instance.a(value, FTPTextBufferSize);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ListenTimeout", true))
        {
            ListenTimeout = ClassInfo.Instance.a(value, ListenTimeout);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "TransferTimeout", true))
        {
            TransferTimeout = ClassInfo.Instance.a(value, TransferTimeout);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "TransferKeepAliveInterval", true))
        {
            // TransferKeepAliveInterval has no property of its own and is read and written on the
            // client directly.
            client.TransferKeepAliveInterval = ClassInfo.Instance.a(value, client.TransferKeepAliveInterval);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "TLSLayerKeepAlives", true))
        {
            // Changes one bit in place. | 32 sets it, and & -33, which is ~32, clears it. Options
            // 3 becomes 35 and back again, and the other bits survive, unlike a write through
            // SetOptions.
            if (ClassInfo.Instance.a(value, false))
            {
                client.Options = (short) (client.Options | 32);
            }
            else
            {
                client.Options = (short) (client.Options & -33);
            }
        }
        else if (SBStrUtils.__Global.StringEquals(name, "ConcurrentConnections", true))
        {
            ConcurrentConnections = ClassInfo.Instance.a(value, ConcurrentConnections);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "MinSizeForConcurrentDownload", true))
        {
            MinSizeForConcurrentDownload = ClassInfo.Instance.a(value, MinSizeForConcurrentDownload);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "Options", true))
        {
            Options = ClassInfo.Instance.a(value, Options);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
        {
            TempPath = ClassInfo.Instance.b(value);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "UseProxySettingsForDataChannel", true))
        {
            UseProxySettingsForDataChannel = ClassInfo.Instance.a(value, UseProxySettingsForDataChannel);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "CloseQuietly"))
        {
            CloseQuietly = ClassInfo.Instance.a(value, CloseQuietly);
        }
        else
        {
            base.cc(name, value);
        }
    }
    
    /// <summary>
    /// The protected properties from here on wrap the Get and Set methods and are what cb and cc
    /// use. Each carries sbx200ji, and the int-coded ones also carry sbx200jl naming their value
    /// set.
    /// </summary>
    [sbx200ji]
    [sbx200jl("ErrorOriginType")]
    protected int ErrorOrigin
    {
        get
        {
            return GetErrorOrigin();
        }
        set
        {
            SetErrorOrigin(value);
        }
    }
    
    [sbx200ji]
    [sbx200jl("ErrorSeverityType")]
    protected int ErrorSeverity
    {
        get
        {
            return GetErrorSeverity();
        }
        set
        {
            SetErrorSeverity(value);
        }
    }
    
    [sbx200ji]
    [sbx200jl("FileTransferMode")]
    protected int Mode
    {
        get
        {
            return GetMode();
        }
        set
        {
            SetMode(value);
        }
    }
    
    [sbx200ji]
    [sbx200jl("FileCopyMode")]
    protected int CopyMode
    {
        get
        {
            return GetCopyMode();
        }
        set
        {
            SetCopyMode(value);
        }
    }
    
    [sbx200ji]
    protected bool CaseSensitive
    {
        get
        {
            return GetCaseSensitive();
        }
        set
        {
            SetCaseSensitive(value);
        }
    }
    
    [sbx200ji]
    [sbx200jl("CaseConversionType")]
    protected int CaseConversion
    {
        get
        {
            return GetCaseConversion();
        }
        set
        {
            SetCaseConversion(value);
        }
    }
    
    [sbx200ji]
    protected bool Recursive
    {
        get
        {
            return GetRecursive();
        }
        set
        {
            SetRecursive(value);
        }
    }
    
    [sbx200ji]
    protected bool ExtMLSTSupported
    {
        get
        {
            return GetExtMLSTSupported();
        }
    }
    
    [sbx200ji]
    protected bool ExtMDTMSupported
    {
        get
        {
            return GetExtMDTMSupported();
        }
    }
    
    [sbx200ji]
    protected bool ExtMFMTSupported
    {
        get
        {
            return GetExtMFMTSupported();
        }
    }
    
    [sbx200ji]
    protected bool ExtSIZESupported
    {
        get
        {
            return GetExtSIZESupported();
        }
    }
    
    [sbx200ji]
    protected bool ExtRESTSupported
    {
        get
        {
            return GetExtRESTSupported();
        }
    }
    
    [sbx200ji]
    protected bool ExtXCRCSupported
    {
        get
        {
            return GetExtXCRCSupported();
        }
    }
    
    [sbx200ji]
    protected bool ExtXMD5Supported
    {
        get
        {
            return GetExtXMD5Supported();
        }
    }
    
    [sbx200ji]
    protected bool ExtXSHA1Supported
    {
        get
        {
            return GetExtXSHA1Supported();
        }
    }
    
    [sbx200ji]
    protected bool ExtOPTSUTF8Supported
    {
        get
        {
            return GetExtOPTSUTF8Supported();
        }
    }
    
    [sbx200ji]
    protected bool ExtHOSTSupported
    {
        get
        {
            return GetExtHOSTSupported();
        }
    }
    
    /// <summary>
    /// cc assigns through this setter, so a value written by name also goes through CloneArray.
    /// </summary>
    [sbx200ji]
    protected byte[] LocalNewLineConvention
    {
        get
        {
            return GetLocalNewLineConvention();
        }
        set
        {
            SetLocalNewLineConvention(value);
        }
    }
    
    [sbx200ji]
    [sbx200jl("FtpAuthCmd")]
    protected int AuthCmd
    {
        get
        {
            return GetAuthCmd();
        }
        set
        {
            SetAuthCmd(value);
        }
    }
    
    [sbx200ji]
    protected string AccountInfo
    {
        get
        {
            return GetAccountInfo();
        }
        set
        {
            SetAccountInfo(value);
        }
    }
    
    [sbx200ji]
    protected bool ModeZ
    {
        get
        {
            return GetModeZ();
        }
        set
        {
            SetModeZ(value);
        }
    }
    
    [sbx200ji]
    protected int FTPBufferSize
    {
        get
        {
            return GetFTPBufferSize();
        }
        set
        {
            SetFTPBufferSize(value);
        }
    }
    
    [sbx200ji]
    protected int FTPTextBufferSize
    {
        get
        {
            return GetFTPTextBufferSize();
        }
        set
        {
            SetFTPTextBufferSize(value);
        }
    }
    
    [sbx200ji]
    protected int ListenTimeout
    {
        get
        {
            return GetListenTimeout();
        }
        set
        {
            SetListenTimeout(value);
        }
    }
    
    [sbx200ji]
    protected int TransferTimeout
    {
        get
        {
            return GetTransferTimeout();
        }
        set
        {
            SetTransferTimeout(value);
        }
    }
    
    [sbx200ji]
    protected int ConcurrentConnections
    {
        get
        {
            return GetConcurrentConnections();
        }
        set
        {
            SetConcurrentConnections(value);
        }
    }
    
    [sbx200ji]
    protected long MinSizeForConcurrentDownload
    {
        get
        {
            return GetMinSizeForConcurrentDownload();
        }
        set
        {
            SetMinSizeForConcurrentDownload(value);
        }
    }
    
    /// <summary>
    /// cc's Options branch assigns here, so a named write of Options also drops bit 32. The
    /// TLSLayerKeepAlives branch bypasses this property.
    /// </summary>
    [sbx200ji]
    protected int Options
    {
        get
        {
            return GetOptions();
        }
        set
        {
            SetOptions(value);
        }
    }
    
    [sbx200ji]
    protected bool UseProxySettingsForDataChannel
    {
        get
        {
            return GetUseProxySettingsForDataChannel();
        }
        set
        {
            SetUseProxySettingsForDataChannel(value);
        }
    }
    
    [sbx200ji]
    protected string TempPath
    {
        get
        {
            return GetTempPath();
        }
        set
        {
            SetTempPath(value);
        }
    }
    
    [sbx200ji]
    protected bool CloseQuietly
    {
        get
        {
            return GetCloseQuietly();
        }
        set
        {
            SetCloseQuietly(value);
        }
    }
    
    /// <summary>
    /// owner is captured only when ownerObject is an sbx200bu. The client is created and passed to
    /// base.b, then its events are wired to this object's handlers. Defaults are passive mode and
    /// data encryption on, ftmOverwrite, fcmCopy, case-insensitive, no conversion, not recursive,
    /// restartAt -1, and empty batch fields, temp path and log.
    /// </summary>
    public FTPClientImpl(object ownerObject, object data) : base(ownerObject, data)
    {
        if (ownerObject is sbx200bu)
        {
            owner = (sbx200bu) ownerObject;
        }
        client = new TElSimpleFTPSClient();
        base.b(client);
        client.OnSSLError += new TSBErrorEvent(this.HandleSSLError);
        client.OnProgress += new TSBProgressEvent(this.HandleProgress);
        client.OnControlSendAsString += new TSBFTPSTextDataAsStringEvent(this.HandleControlSend);
        client.OnControlReceiveAsString += new TSBFTPSTextDataAsStringEvent(this.HandleControlReceive);
        client.OnTextDataLineAsString += new TSBFTPSTextDataAsStringEvent(this.HandleTextDataLine);
        client.OnFileOperation += new TSBFTPFileOperationEvent(this.HandleFileOperation);
        client.OnFileOperationResult += new TSBFTPFileOperationResultEvent(this.HandleFileOperationResult);
        client.PassiveMode = true;
        client.EncryptDataChannel = true;
        // bii's byte counters are refreshed from the client's control totals, and the new
        // dataConnectionInfo's from the data totals, through the GetTotal... callbacks above.
        bii.OnRefreshBytesSent += new sbx200mk(this.GetTotalBytesSent);
        bii.OnRefreshBytesReceived += new sbx200mk(this.GetTotalBytesReceived);
        dataConnectionInfo = new sbx200br();
        dataConnectionInfo.OnRefreshBytesSent += new sbx200mk(this.GetTotalDataBytesSent);
        dataConnectionInfo.OnRefreshBytesReceived += new sbx200mk(GetTotalDataBytesReceived);
        transferMode = TSBFileTransferMode.ftmOverwrite;
        copyMode = TSBFileCopyMode.fcmCopy;
        caseSensitive = false;
        caseConversion = TSBCaseConversion.sccNone;
        recursive = false;
        restartAt = -1L;
        batchPath = "";
        batchMask = "";
        tempPath = "";
        closeQuietly = false;
        controlChannelLog = "";
    }
    
    /// <summary>
    /// Passes client and then dataConnectionInfo to sbx200jo.a by reference, storing back what it
    /// leaves in each field, and calls base.cj last.
    /// </summary>
    public override void cj()
    {
        object disposable = client;
        sbx200jo.a(ref disposable);
        client = (TElSimpleFTPSClient) disposable;
        disposable = dataConnectionInfo;
        sbx200jo.a(ref disposable);
        dataConnectionInfo = (sbx200br) disposable;
        base.cj();
    }
    
    /// <summary>
    /// The parameterless overloads register and unregister this class's ClassInfo singleton through
    /// the overloads that take an sbx200t.lj.
    /// </summary>
    public static void RegisterClass()
    {
        RegisterClass(ClassInfo.Instance);
    }
    
    public static void UnregisterClass()
    {
        UnregisterClass(ClassInfo.Instance);
    }
    
    /// <summary>
    /// Checks the address and that the client is not already active, passes the client to base.a
    /// and calls ds. It then sets TLS from bic.TLSMode: 2 selects explicit TLS, 3 implicit, and 0,
    /// 1 or any other value leave UseSSL false. Inside the try, Open, then Login, then big.Clear
    /// run in that order.
    /// </summary>
    [sbx200jg("Connect")]
    public void Connect(string address, int port)
    {
        if (SBStrUtils.__Global.StringIsEmpty(address))
        {
            sbx200jo.b(1048577, "No address specified");
        }
        if (client.Active)
        {
            sbx200jo.b(1048579, "The component is already connected");
        }
        base.a(client);
        ds();
        string message;
        int tlsMode = bic.TLSMode;
        switch (tlsMode)
        {
            case 0:
                client.UseSSL = false;
                break;
            
            case 1:
                client.UseSSL = false;
                break;
            
            case 2:
                client.UseSSL = true;
                client.SSLMode = TSBSSLMode.smExplicit;
                break;
            
            case 3:
                client.UseSSL = true;
                client.SSLMode = TSBSSLMode.smImplicit;
                break;
            
            default:
                client.UseSSL = false;
                break;
        }
        client.Address = address;
        // Port 0 means choose a default. TLSMode 3 with port 0 connects to 990, and TLSMode 2 or a
        // plain connection with port 0 connects to 21. Any non-zero port is used as given.
        if (port == 0)
        {
            if (client.UseSSL)
            {
                if (client.SSLMode == TSBSSLMode.smImplicit)
                {
                    client.Port = 990;
                }
                else
                {
                    client.Port = 21;
                }
            }
            else
            {
                client.Port = 21;
            }
        }
        else
        {
            client.Port = port;
        }
        // Cleared before Open, so the transcript holds only this connection's exchange, login
        // commands included.
        controlChannelLog = "";
        try {
            try {
                a(0, "FTPClient.BeforeOpenConnection.FTPClient", client);
                client.Open();
                // ControlConnectionInfo.a receives the client's connection info right after Open,
                // before Login. The finally block calls it again, on success and on failure alike.
                ControlConnectionInfo.a(client.ControlConnectionInfo);
                client.Login();
                big.Clear();
            }
            catch (Exception ex) {
                // The message is built before Close is tried, and any exception from Close(true)
                // is discarded. The exception handed to sbx200ki.a is therefore the original open
                // or login failure.
                message = FormatErrorMessage(ex, "Connection failed");
                try {
                    client.Close(true);
                }
                catch (Exception) {
                }
                sbx200ki.a(ex, message);
            }
        } finally {
            // Runs whether the connection succeeded or not. When bia.ProxyType is 3, the client's
            // web tunnel response headers and body are stored on bia.
            if (bia.ProxyType == 3)
            {
                bia.ResponseHeaders = client.WebTunnelResponseHeaders.Text;
                bia.ResponseBody = client.WebTunnelResponseBody;
            }
            ControlConnectionInfo.a(client.ControlConnectionInfo);
        }
    }
    
    /// <summary>
    /// Does nothing when the client is not active. Otherwise it closes with the CloseQuietly
    /// setting. Any exception goes to sbx200ki.a with a fixed message and does not pass through
    /// FormatErrorMessage.
    /// </summary>
    [sbx200jg("Disconnect")]
    public void Disconnect()
    {
        if (client.Active)
        {
            try {
                client.Close(closeQuietly);
            }
            catch (Exception ex) {
                sbx200ki.a(ex, "Disconnect failed");
            }
        }
    }
    
    /// <summary>
    /// UploadFile and UploadStream are the overwrite entry points into DoUploadFile and
    /// DoUploadStream.
    /// </summary>
    [sbx200jg("UploadFile")]
    public void UploadFile(string localFile, string remoteFile)
    {
        DoUploadFile(localFile, remoteFile, false);
    }
    
    [sbx200jg("UploadStream")]
    public void UploadStream(Stream localStream, string remoteFile)
    {
        DoUploadStream(localStream, remoteFile, false);
    }
    
    /// <summary>
    /// Wraps bytes in the stream that sbx200ki.a returns and uploads it through DoUploadStream in
    /// overwrite mode. The stream is passed to sbx200jo.a in the finally, whether or not the upload
    /// threw.
    /// </summary>
    [sbx200jg("UploadBytes")]
    public void UploadBytes(byte[] bytes, string remoteFile)
    {
        Stream stream = sbx200ki.a(bytes);
        try {
            DoUploadStream(stream, remoteFile, false);
        }
        finally {
            object streamObj = stream;
            sbx200jo.a(ref streamObj);
            stream = (Stream)streamObj;
        }
    }
    
    /// <summary>
    /// Batch upload. After the usual checks and BeginOperation, SplitLocalPath fills batchPath and
    /// batchMask, and the client uploads the matching local files to remoteDir using the Mode,
    /// CopyMode, CaseSensitive, CaseConversion and Recursive settings. The split sits inside the
    /// outer try, so EndOperation still runs if it throws. restartAt is neither used nor reset
    /// here.
    /// </summary>
    [sbx200jg("UploadFiles")]
    public void UploadFiles(string localPath, string remoteDir)
    {
        if (SBStrUtils.__Global.StringIsEmpty(localPath))
        {
            sbx200jo.b(1048577, "Local path is empty");
        }
        if (SBStrUtils.__Global.StringIsEmpty(remoteDir))
        {
            sbx200jo.b(1048577, "The remote directory is empty");
        }
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        BeginOperation();
        try {
            SplitLocalPath(localPath);
            try {
                a(0, "FTPClient.BeforeUploadFiles.FTPClient", client);
                client.UploadFiles(batchPath, batchMask, remoteDir, transferMode, copyMode, caseSensitive, caseConversion, recursive);
            }
            catch (Exception ex) {
                sbx200ki.a(ex, FormatErrorMessage(ex, "Failed to upload the files"));
            }
        } finally {
            EndOperation();
        }
    }
    
    /// <summary>
    /// Same path as UploadFile with append true, so the client gets ftmAppendToEnd. restartAt still
    /// applies and is reset on success.
    /// </summary>
    [sbx200jg("AppendFile")]
    public void AppendFile(string localFile, string remoteFile)
    {
        DoUploadFile(localFile, remoteFile, true);
    }
    
    [sbx200jg("AppendStream")]
    public void AppendStream(Stream localStream, string remoteFile)
    {
        DoUploadStream(localStream, remoteFile, true);
    }
    
    /// <summary>
    /// Mirrors UploadBytes with append true, including passing the created stream to sbx200jo.a in
    /// finally.
    /// </summary>
    [sbx200jg("AppendBytes")]
    public void AppendBytes(byte[] bytes, string remoteFile)
    {
        Stream stream = sbx200ki.a(bytes);
        try {
            DoUploadStream(stream, remoteFile, true);
        }
        finally {
            object streamObj = stream;
            sbx200jo.a(ref streamObj);
            stream = (Stream)streamObj;
        }
    }
    
    /// <summary>
    /// Checks the local name, then the remote name, then the connection. It always passes
    /// ftmOverwrite, so the Mode setting does not apply, and resets restartAt to -1 only after a
    /// successful download.
    /// </summary>
    [sbx200jg("DownloadFile")]
    public void DownloadFile(string remoteFile, string localFile)
    {
        if (SBStrUtils.__Global.StringIsEmpty(localFile))
        {
            sbx200jo.b(1048577, "Local filename is empty");
        }
        if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
        {
            sbx200jo.b(1048577, "The remote filename is empty");
        }
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        BeginOperation();
        try {
            try {
                a(0, "FTPClient.BeforeDownloadFile.FTPClient", client);
                client.DownloadFile(remoteFile, localFile, TSBFileTransferMode.ftmOverwrite, restartAt);
                restartAt = -1L;
            }
            catch (Exception ex) {
                sbx200ki.a(ex, FormatErrorMessage(ex, "Failed to download the file"));
            }
        } finally {
            EndOperation();
        }
    }
    
    /// <summary>
    /// Stream version of DownloadFile, with the null-stream check first. localStream is not passed
    /// to sbx200jo.a here, unlike the stream that DownloadBytes creates. It passes the same
    /// BeforeDownloadFile string to a as DownloadFile and DownloadBytes.
    /// </summary>
    [sbx200jg("DownloadStream")]
    public void DownloadStream(string remoteFile, Stream localStream)
    {
        if (localStream == null)
        {
            sbx200jo.b(1048577, "No local stream has been provided");
        }
        if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
        {
            sbx200jo.b(1048577, "The remote filename is empty");
        }
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        BeginOperation();
        try {
            try {
                a(0, "FTPClient.BeforeDownloadFile.FTPClient", client);
                client.DownloadStream(remoteFile, localStream, TSBFileTransferMode.ftmOverwrite, restartAt);
                restartAt = -1L;
            }
            catch (Exception ex) {
                sbx200ki.a(ex, FormatErrorMessage(ex, "Failed to download the file"));
            }
        }
        finally {
            EndOperation();
        }
    }
    
    /// <summary>
    /// Downloads into a new MemoryStream and converts it with sbx200ki.b once DownloadStream
    /// returns. restartAt is reset only after that conversion. The stream goes to sbx200jo.a in the
    /// inner finally, before EndOperation in the outer one. If the catch path returns normally, the
    /// method returns null.
    /// </summary>
    [sbx200jg("DownloadBytes")]
    public byte[] DownloadBytes(string remoteFile)
    {
        if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
        {
            sbx200jo.b(1048577, "The remote filename is empty");
        }
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        BeginOperation();
        Stream stream;
        byte[] result = null;
        try {
            stream = new MemoryStream();
            try {
                try {
                    a(0, "FTPClient.BeforeDownloadFile.FTPClient", client);
                    client.DownloadStream(remoteFile, stream, TSBFileTransferMode.ftmOverwrite, restartAt);
                    result = sbx200ki.b(stream);
                    restartAt = -1L;
                }
                catch (Exception ex) {
                    sbx200ki.a(ex, FormatErrorMessage(ex, "Failed to download the file"));
                }
            } finally {
                object streamObj = stream;
                sbx200jo.a(ref streamObj);
                stream = (Stream)streamObj;
            }
        }
        finally {
            EndOperation();
        }
        return result;
    }
    
    /// <summary>
    /// Batch download, checking localDir before remotePath. SplitRemotePath runs inside the
    /// operation bracket and, for a path with no wildcard, sends MLST on the live connection before
    /// the download starts. The split and the Mode, CopyMode, CaseSensitive, CaseConversion and
    /// Recursive settings go to the client. restartAt is not used.
    /// </summary>
    [sbx200jg("DownloadFiles")]
    public void DownloadFiles(string remotePath, string localDir)
    {
        if (SBStrUtils.__Global.StringIsEmpty(localDir))
        {
            sbx200jo.b(1048577, "Local directory name is empty");
        }
        if (SBStrUtils.__Global.StringIsEmpty(remotePath))
        {
            sbx200jo.b(1048577, "The remote path is empty");
        }
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        BeginOperation();
        try {
            SplitRemotePath(remotePath);
            try {
                a(0, "FTPClient.BeforeDownloadFiles.FTPClient", client);
                client.DownloadFiles(batchPath, batchMask, localDir, transferMode, copyMode, caseSensitive, caseConversion, recursive);
            }
            catch (Exception ex) {
                sbx200ki.a(ex, FormatErrorMessage(ex, "Failed to download the files"));
            }
        } finally {
            EndOperation();
        }
    }
    
    /// <summary>
    /// remoteDir is not checked for emptiness and no BeginOperation bracket is used. The path goes
    /// to client.Cwd exactly as given.
    /// </summary>
    [sbx200jg("ChangeDir")]
    public void ChangeDir(string remoteDir)
    {
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        try {
            a(0, "FTPClient.BeforeChangeDir.FTPClient", client);
            client.Cwd(remoteDir);
        }
        catch (Exception ex) {
            sbx200ki.a(ex, FormatErrorMessage(ex, "Change directory operation failed"));
        }
    }
    
    /// <summary>
    /// Single-command methods like this one check arguments and connection, call a and then the
    /// client, and route failures through FormatErrorMessage, for example 'Delete file operation
    /// failed: Action not taken due to file access error' for a 550 reply. They do not use
    /// BeginOperation or EndOperation.
    /// </summary>
    [sbx200jg("DeleteFile")]
    public void DeleteFile(string remoteFile)
    {
        if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
        {
            sbx200jo.b(1048577, "The remote filename is empty");
        }
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        try {
            a(0, "FTPClient.BeforeDeleteFile.FTPClient", client);
            client.Delete(remoteFile);
        }
        catch (Exception ex) {
            sbx200ki.a(ex, FormatErrorMessage(ex, "Delete file operation failed"));
        }
    }
    
    /// <summary>
    /// Removes remoteDir with client.RemoveDir, with the same checks and error path as DeleteFile.
    /// </summary>
    [sbx200jg("DeleteDir")]
    public void DeleteDir(string remoteDir)
    {
        if (SBStrUtils.__Global.StringIsEmpty(remoteDir))
        {
            sbx200jo.b(1048577, "The remote directory is empty");
        }
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        try {
            a(0, "FTPClient.BeforeDeleteDir.FTPClient", client);
            client.RemoveDir(remoteDir);
        }
        catch (Exception ex) {
            sbx200ki.a(ex, FormatErrorMessage(ex, "Delete directory operation failed"));
        }
    }
    
    /// <summary>
    /// result starts as null and is returned unchanged if the catch block returns normally.
    /// </summary>
    [sbx200jg("GetCurrentDir")]
    public string GetCurrentDir()
    {
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        string result = null;
        try {
            a(0, "FTPClient.BeforeGetCurrentDir.FTPClient", client);
            result = client.GetCurrentDir();
        }
        catch (Exception ex) {
            sbx200ki.a(ex, FormatErrorMessage(ex, "Get current directory operation failed"));
        }
        return result;
    }
    
    /// <summary>
    /// Assigning false in the catch keeps result definitely assigned, as C# requires for the return
    /// after the try. That false is what the caller gets if sbx200ki.a returns. The check runs
    /// inside the operation bracket.
    /// </summary>
    [sbx200jg("DirExists")]
    public bool DirExists(string remoteDir)
    {
        if (SBStrUtils.__Global.StringIsEmpty(remoteDir))
        {
            sbx200jo.b(1048577, "The remote directory is empty");
        }
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        BeginOperation();
        bool result;
        try {
            try {
                a(0, "FTPClient.BeforeDirExists.FTPClient", client);
                result = client.DirectoryExists(remoteDir);
            }
            catch (Exception ex) {
                result = false;
                sbx200ki.a(ex, FormatErrorMessage(ex, "Directory exists operation failed"));
            }
        }
        finally {
            EndOperation();
        }
        return result;
    }
    
    /// <summary>
    /// Same pattern as DirExists: false on the catch path, and the bracket closed in finally.
    /// </summary>
    [sbx200jg("FileExists")]
    public bool FileExists(string remoteFile)
    {
        if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
        {
            sbx200jo.b(1048577, "The remote filename is empty");
        }
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        BeginOperation();
        bool result;
        try {
            try {
                a(0, "FTPClient.BeforeFileExists.FTPClient", client);
                result = client.FileExists(remoteFile);
            }
            catch (Exception ex) {
                result = false;
                sbx200ki.a(ex, FormatErrorMessage(ex, "File exists operation failed"));
            }
        }
        finally {
            EndOperation();
        }
        return result;
    }
    
    /// <summary>
    /// -1 is returned when the catch block completes normally. Otherwise the size is whatever
    /// client.GetFileSize reports.
    /// </summary>
    [sbx200jg("GetFileSize")]
    public long GetFileSize(string remoteFile)
    {
        if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
        {
            sbx200jo.b(1048577, "The remote filename is empty");
        }
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        BeginOperation();
        long result;
        try {
            try {
                a(0, "FTPClient.BeforeGetFileSize.FTPClient", client);
                result = client.GetFileSize(remoteFile);
            }
            catch (Exception ex) {
                result = -1L;
                sbx200ki.a(ex, FormatErrorMessage(ex, "Get file size operation failed"));
            }
        }
        finally {
            EndOperation();
        }
        return result;
    }
    
    /// <summary>
    /// Lists entries through client.ListDirectory with an empty path, mask '*' and false as the
    /// fourth argument, filtered by includeFiles and includeDirectories. Names are joined by CRLF
    /// with no trailing separator: 'a', 'b', 'c' give 'a\r\nb\r\nc', and no entries give an empty
    /// string. With an owner, each entry is also wrapped in a new sbx200bw and exposed as
    /// CurrentListEntry while FireListEntry runs.
    /// </summary>
    [sbx200jg("ListDir")]
    public string ListDir(bool includeFiles, bool includeDirectories)
    {
        SBLists.ArrayList entries;
        TElFTPFileInfo entry;
        string result = "";
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        BeginOperation();
        entries = new SBLists.ArrayList();
        object disposable;
        try {
            try {
                a(0, "FTPClient.BeforeListDirectory.FTPClient", client);
                client.ListDirectory("", entries, "*", false, includeFiles, includeDirectories);
                int count = entries.Count;
                for (int i = 0; i < count; i++)
                {
                    entry = entries[i] as TElFTPFileInfo;
                    result = result + entry.Name;
                    // Comparing with Count - 1 leaves out the CRLF after the last name.
                    if (i < entries.Count - 1)
                    {
                        result = result + "\r\n";
                    }
                    if (owner != null)
                    {
                        currentListEntry = new sbx200bw(entry.Name, entry.Path, entry.Size, entry.FileType, entry.FileDate, entry.EntryFormat, entry.RawData);
                        // The finally passes currentListEntry to sbx200jo.a even when owner's
                        // handler throws, before that exception reaches the outer catch.
                        try {
                            owner.FireListEntry(currentListEntry.Name);
                        }
                        finally {
                            disposable = currentListEntry;
                            sbx200jo.a(ref disposable);
                            currentListEntry = (sbx200bw)disposable;
                        }
                    }
                }
            }
            catch (Exception ex) {
                sbx200ki.a(ex, FormatErrorMessage(ex, "List directory operation failed"));
            }
        }
        finally {
            // entries goes to sbx200jo.a before EndOperation, on success and failure alike.
            disposable = entries;
            sbx200jo.a(ref disposable);
            entries = (SBLists.ArrayList)disposable;
            EndOperation();
        }
        return result;
    }
    
    /// <summary>
    /// Creates remoteDir with client.MakeDir, with the same checks and error path as DeleteFile.
    /// </summary>
    [sbx200jg("MakeDir")]
    public void MakeDir(string remoteDir)
    {
        if (SBStrUtils.__Global.StringIsEmpty(remoteDir))
        {
            sbx200jo.b(1048577, "The remote directory is empty");
        }
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        try {
            a(0, "FTPClient.BeforeMakeDir.FTPClient", client);
            client.MakeDir(remoteDir);
        }
        catch (Exception ex) {
            sbx200ki.a(ex, FormatErrorMessage(ex, "Make directory operation failed"));
        }
    }
    
    /// <summary>
    /// Only the connection is checked, since there is no argument. A failure is reported with the
    /// 'Abort operation failed' prefix.
    /// </summary>
    [sbx200jg("Abort")]
    public void Abort()
    {
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        try {
            a(0, "FTPClient.BeforeAbort.FTPClient", client);
            client.Abort();
        }
        catch (Exception ex) {
            sbx200ki.a(ex, FormatErrorMessage(ex, "Abort operation failed"));
        }
    }
    
    /// <summary>
    /// Sends accountInfo through client.Acct without an emptiness check.
    /// </summary>
    [sbx200jg("Acct")]
    public void Acct(string accountInfo)
    {
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        try {
            a(0, "FTPClient.BeforeAcct.FTPClient", client);
            client.Acct(accountInfo);
        }
        catch (Exception ex) {
            sbx200ki.a(ex, FormatErrorMessage(ex, "Acct operation failed"));
        }
    }
    
    /// <summary>
    /// gracefulSSLClosure is handed to client.ClearCommandChannel unchanged. Failures get the 'CCC
    /// operation failed' prefix.
    /// </summary>
    [sbx200jg("ClearCommandChannel")]
    public void ClearCommandChannel(bool gracefulSSLClosure)
    {
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        try {
            a(0, "FTPClient.BeforeClearCommandChannel.FTPClient", client);
            client.ClearCommandChannel(gracefulSSLClosure);
        }
        catch (Exception ex) {
            sbx200ki.a(ex, FormatErrorMessage(ex, "CCC operation failed"));
        }
    }
    
    /// <summary>
    /// Checks only the connection before calling client.NOOP.
    /// </summary>
    [sbx200jg("Noop")]
    public void Noop()
    {
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        try {
            a(0, "FTPClient.BeforeNoop.FTPClient", client);
            client.NOOP();
        }
        catch (Exception ex) {
            sbx200ki.a(ex, FormatErrorMessage(ex, "NOOP operation failed"));
        }
    }
    
    /// <summary>
    /// Checks the source, then the destination, then the connection, in that order, before
    /// client.Rename.
    /// </summary>
    [sbx200jg("Rename")]
    public void Rename(string sourceFile, string destFile)
    {
        if (SBStrUtils.__Global.StringIsEmpty(sourceFile))
        {
            sbx200jo.b(1048577, "The source filename is empty");
        }
        if (SBStrUtils.__Global.StringIsEmpty(destFile))
        {
            sbx200jo.b(1048577, "The destination filename is not set");
        }
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        try {
            a(0, "FTPClient.BeforeRenameFile.FTPClient", client);
            client.Rename(sourceFile, destFile);
        }
        catch (Exception ex) {
            sbx200ki.a(ex, FormatErrorMessage(ex, "Rename operation failed"));
        }
    }
    
    /// <summary>
    /// Sends command through client.SendCmd with an empty short array as the second argument and
    /// returns the client's int result. -1 is assigned on the catch path and returned if sbx200ki.a
    /// returns.
    /// </summary>
    [sbx200jg("SendCommand")]
    public int SendCommand(string command)
    {
        if (SBStrUtils.__Global.StringIsEmpty(command))
        {
            sbx200jo.b(1048577, "No command was supplied");
        }
        if (!client.Active)
        {
            sbx200jo.b(1048579, "The client is not connected");
        }
        int result;
        try {
            a(0, "FTPClient.BeforeSendCommand.FTPClient", client);
            result = client.SendCmd(command, new short[0]);
        }
        catch (Exception ex) {
            result = -1;
            sbx200ki.a(ex, FormatErrorMessage(ex, "Operation failed"));
        }
        return result;
    }
    
    /// <summary>
    /// The public properties from here on wrap the Get and Set methods. Unlike the protected ones,
    /// they carry no sbx200ji attribute, and cb and cc handle none of their names, so those fall
    /// through to the base class.
    /// </summary>
    public string Username
    {
        get
        {
            return GetUsername();
        }
        set
        {
            SetUsername(value);
        }
    }
    
    public string Password
    {
        get
        {
            return GetPassword();
        }
        set
        {
            SetPassword(value);
        }
    }
    
    public bool PassiveMode
    {
        get
        {
            return GetPassiveMode();
        }
        set
        {
            SetPassiveMode(value);
        }
    }
    
    public long RestartAt
    {
        get
        {
            return GetRestartAt();
        }
        set
        {
            SetRestartAt(value);
        }
    }
    
    public sbx200br ControlConnectionInfo
    {
        get
        {
            return GetControlConnectionInfo();
        }
    }
    
    public sbx200br DataConnectionInfo
    {
        get
        {
            return GetDataConnectionInfo();
        }
    }
    
    /// <summary>
    /// Reads back only 0 or 1 and accepts only 0 or 1, through GetTransferType and SetTransferType.
    /// </summary>
    [sbx200jl("FtpTransferType")]
    public int TransferType
    {
        get
        {
            return GetTransferType();
        }
        set
        {
            SetTransferType(value);
        }
    }
    
    public bool EncryptDataChannel
    {
        get
        {
            return GetEncryptDataChannel();
        }
        set
        {
            SetEncryptDataChannel(value);
        }
    }
    
    public bool AdjustPasvAddress
    {
        get
        {
            return GetAdjustPasvAddress();
        }
        set
        {
            SetAdjustPasvAddress(value);
        }
    }
    
    public sbx200bw CurrentListEntry
    {
        get
        {
            return GetCurrentListEntry();
        }
    }
    
    /// <summary>
    /// Read-only view of client.Active.
    /// </summary>
    public bool Connected
    {
        get
        {
            return GetConnected();
        }
    }
    
    /// <summary>
    /// Each event accessor combines or removes the handler on its backing field with
    /// Delegate.Combine and Delegate.Remove. Removing a handler that is not attached leaves the
    /// field unchanged, and removing the last one leaves it null.
    /// </summary>
    [sbx200jj("Progress")]
    public event sbx200nf OnProgress
    {
        add
        {
            progressEvent = (sbx200nf)System.Delegate.Combine(progressEvent, value);
        }
        remove
        {
            progressEvent = (sbx200nf)System.Delegate.Remove(progressEvent, value);
        }
    }
    
    [sbx200jj("ControlSend")]
    public event sbx200ng OnControlSend
    {
        add
        {
            controlSendEvent = (sbx200ng)System.Delegate.Combine(controlSendEvent, value);
        }
        remove
        {
            controlSendEvent = (sbx200ng)System.Delegate.Remove(controlSendEvent, value);
        }
    }
    
    [sbx200jj("Redirection")]
    public event sbx200ng OnControlReceive
    {
        add
        {
            controlReceiveEvent = (sbx200ng)System.Delegate.Combine(controlReceiveEvent, value);
        }
        remove
        {
            controlReceiveEvent = (sbx200ng)System.Delegate.Remove(controlReceiveEvent, value);
        }
    }
    
    [sbx200jj("CertificateValidate")]
    public event sbx200nh OnCertificateValidate
    {
        add
        {
            certificateValidateEvent = (sbx200nh)System.Delegate.Combine(certificateValidateEvent, value);
        }
        remove
        {
            certificateValidateEvent = (sbx200nh)System.Delegate.Remove(certificateValidateEvent, value);
        }
    }
    
    [sbx200jj("ListEntry")]
    public event sbx200ni OnListEntry
    {
        add
        {
            listEntryEvent = (sbx200ni)System.Delegate.Combine(listEntryEvent, value);
        }
        remove
        {
            listEntryEvent = (sbx200ni)System.Delegate.Remove(listEntryEvent, value);
        }
    }
    
    [sbx200jj("TextDataLine")]
    public event sbx200ng OnTextDataLine
    {
        add
        {
            textDataLineEvent = (sbx200ng)System.Delegate.Combine(textDataLineEvent, value);
        }
        remove
        {
            textDataLineEvent = (sbx200ng)System.Delegate.Remove(textDataLineEvent, value);
        }
    }
    
    [sbx200jj("FileOperation")]
    public event sbx200nj OnFileOperation
    {
        add
        {
            fileOperationEvent = (sbx200nj)System.Delegate.Combine(fileOperationEvent, value);
        }
        remove
        {
            fileOperationEvent = (sbx200nj)System.Delegate.Remove(fileOperationEvent, value);
        }
    }
    
    [sbx200jj("FileOperationResult")]
    public event sbx200nk OnFileOperationResult
    {
        add
        {
            fileOperationResultEvent = (sbx200nk)System.Delegate.Combine(fileOperationResultEvent, value);
        }
        remove
        {
            fileOperationResultEvent = (sbx200nk)System.Delegate.Remove(fileOperationResultEvent, value);
        }
    }
    
    /// <summary>
    /// Returns the shared ClassInfo singleton, the same object that cb and cc use for string
    /// conversion.
    /// </summary>
    public override sbx200t.lj cd()
    {
        return ClassInfo.Instance;
    }
    
    /// <summary>
    /// Registration passes the given class info to sbx200bq.b, and unregistration passes it to
    /// sbx200bq.a.
    /// </summary>
    public static void RegisterClass(sbx200t.lj classInfo)
    {
        sbx200bq.b(classInfo);
    }
    
    public static void UnregisterClass(sbx200t.lj classInfo)
    {
        sbx200bq.a(classInfo);
    }
    
    /// <summary>
    /// Singleton created once by the static constructor. The protected constructor stops code
    /// outside this type and its subclasses from creating more. ce reports FTPClientImpl as the
    /// type, cf builds a new instance from owner and data, and cg and ch call RegisterClass and
    /// UnregisterClass with this instance.
    /// </summary>
    public class ClassInfo : sbx200bq.ml
    {
        public static readonly ClassInfo Instance;
        
        protected ClassInfo()
        {
        }
        
        static ClassInfo()
        {
            Instance = new ClassInfo();
        }
        
        public override System.Type ce()
        {
            return typeof(FTPClientImpl);
        }
        
        public override object cf(object ownerObject, object data)
        {
            return new FTPClientImpl(ownerObject, data);
        }
        
        public override void cg()
        {
            FTPClientImpl.RegisterClass(this);
        }
        
        public override void ch()
        {
            FTPClientImpl.UnregisterClass(this);
        }
    }
}
}
