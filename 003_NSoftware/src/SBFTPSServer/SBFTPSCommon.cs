/*
 * Holds the FTPS server's connection state and event slots, and handles commands on the control
 * channel. ReadCommandData pulls control bytes either in plaintext through FOnCmdReceive or
 * through the SSL server object. Plaintext bytes are added to FCommandSpool. ProcessCommandData
 * cuts the spool into CR/LF-terminated lines and hands each one to ProcessCommand, which splits it
 * into a command word and a parameter and calls the matching ProcessCommandXxx handler. Handlers
 * reply through SendCommandReply or SendReply, and SendReplyData passes whatever has collected in
 * FReplySpool to FOnCmdSend. FAuthenticated is set by USER and PASS and checked by SYST and PWD;
 * FUseUTF8 picks the text encoding used for parameters.
 */
using SBBaseClasses;
using System;
using SBUtils;
using SBTypes;
using SBStrUtils;
using SBSSLCommon;
using SBSSLServer;

namespace SBFTPSServer
{


public partial class TElFTPSServer : TSBControlBase
{
  #region Types

  /// <summary>
  /// FAuthenticated is cleared at the start of every USER and set only by a successful USER or
  /// PASS; SYST and PWD refuse with 530 while it is false.
  /// </summary>
  protected internal bool FDisposed,
           FActive, FAuthenticated,
           FASCIIMode,
           FCurrentASCIIMode,
           FPassiveMode, FExtPassiveOnly;

  protected internal TElFTPSServerMessageTable FMessageTable;

  /// <summary>
  /// FCommandSpool collects raw plaintext control bytes from ReadCommandData until
  /// ProcessCommandData takes out the complete lines; FReplySpool is emptied each time
  /// SendReplyData passes it on.
  /// </summary>
  protected internal byte[]
    FCommandSpool,
    FReplySpool, FReplySSLSpool,
    FDataInSpool;

  protected internal int FDataInSpoolLen;

  protected internal byte[] FDataInSSLSpool;

  protected internal int FDataInSSLSpoolLen;

  protected internal byte[] FDataOutSpool;

  protected internal int FDataOutSpoolLen;

  protected internal byte[] FDataOutSSLSpool;

  protected internal int FDataOutSSLSpoolLen;

  protected internal byte[] FTransferSpool;

  protected internal int FTransferSpoolLen;

  protected internal byte[] FTmpBuffer, FDataBlock;

  protected internal bool
    FDownloadInProgress, FUploadInProgress, FTransferAborted,
    FTransferFinished,
    FTransferDataFinished,
    FListInProgress, FListCompleted;

  protected internal bool
    FTransferSizeKnown;

  protected internal long
    FTransferSize, FAllocateSize, FTransferProgress;

  protected internal bool
    FReplySent;

  /// <summary>
  /// FLastCommand holds the upper-cased command word of the line being processed; PWD uses it to
  /// look up its message, and the unhandled-command event receives it.
  /// </summary>
  protected internal string
    FUsername, FSystemType, FLastCommand, FLastTransferCommand;

  protected internal int
    FTransferBlockSize, FTransferListItems;

  /// <summary>
  /// ProcessCommand clears FWasRNFR and FRenameFrom whenever a command other than RNTO arrives,
  /// unless FOnCommandReceived has already taken the command.
  /// </summary>
  protected internal bool FWasRNFR;

  protected internal string FRenameFrom;

  protected internal bool
    FImplicitSSL;

  /// <summary>
  /// Only bit 1 is tested here: when it is clear, USER is refused on a control channel that is not
  /// encrypted.
  /// </summary>
  protected internal int
    FSecurityOptions;

  /// <summary>
  /// ReadCommandData uses FClearingControlChannel to drop back to plaintext once the command SSL
  /// server goes inactive, and FControlChannelClosed to tear down the SSL server and close the
  /// session.
  /// </summary>
  protected internal bool FControlChannelEncrypted, FClearingControlChannel, FDataChannelEncrypted,
           FEncryptDataChannel, FControlChannelClosed;

  protected internal TSBFTPSInternalConnectionStatus FDataChannelStatus;

  protected internal TElSSLServer
    FTplServer, FCmdSSLServer, FDataSSLServer;

  protected internal int FMLSDFileAttributes;

  protected internal TElFTPSServerFileInfo FTemporaryFileInfo;

  protected internal bool FUseUTF8;

  protected internal TNotifyEvent FOnOpen;

  /// <summary>
  /// ReadCommandData calls this without a null check whenever the control channel is in plaintext,
  /// so it must be assigned before plaintext reads happen.
  /// </summary>
  protected internal TSBReceiveEvent FOnCmdReceive;

  /// <summary>
  /// SendReplyData calls this without a null check whenever FReplySpool is non-empty.
  /// </summary>
  protected internal TSBSendEvent FOnCmdSend;

  protected internal TSBReceiveEvent FOnDataReceive;

  protected internal TSBSendEvent FOnDataSend;

  protected internal TSBReceiveEvent FOnTransferDataNeeded;

  protected internal TSBSendEvent FOnTransferDataAvailable;

  protected internal TSBFTPSServerTransferProgressEvent FOnTransferProgress;

  protected internal TNotifyEvent FOnTransferCompleted;

  protected internal TNotifyEvent FOnAbortTransfer;

  protected internal TNotifyEvent FOnClose;

  protected internal TSBFTPSServerUsernameReceivedEvent FOnUsernameReceived;

  /// <summary>
  /// A handler that sets its ref flag to true stops all built-in handling of that command,
  /// including the RNFR reset.
  /// </summary>
  protected internal TSBFTPSServerCommandReceivedEvent FOnCommandReceived;

  /// <summary>
  /// Called only for command words that no built-in handler matches; if its flag stays false, the
  /// client gets 502.
  /// </summary>
  protected internal TSBFTPSServerCommandUnhandledEvent FOnCommandUnhandled;

  protected internal TSBFTPSServerCommandProcessedEvent FOnCommandProcessed;

  protected internal TSBFTPSServerPasswordAuthEvent FOnPasswordAuth;

  protected internal TSBFTPSServerBeforeSendReplyEvent FOnBeforeSendReply;

  protected internal TSBFTPSServerDirectoryRequestEvent FOnWorkingDirectoryRequest, FOnMakeDirectoryRequest, FOnRemoveDirectoryRequest,
           FOnChangeDirectoryRequest;

  protected internal TSBFTPSServerRestartTransferRequestEvent FOnRestartTransferRequest;

  protected internal TSBFTPSServerDataPortChangeEvent FOnDataPortChange;

  protected internal TSBFTPSServerPassiveModeRequestEvent FOnPassiveModeRequest;

  protected internal TSBFTPSServerDataConnectionNeededEvent FOnDataConnectionNeeded;

  protected internal TSBFTPSServerDataConnectionCloseEvent FOnDataConnectionClose;

  protected internal TSBFTPSServerDirectoryRequestEvent FOnFileListRequest;

  protected internal TSBFTPSServerFileListItemRequestEvent FOnFileListItemRequest;

  protected internal TNotifyEvent FOnFileListCompleted;

  protected internal TSBFTPSServerInformationRequestEvent FOnStatusRequest;

  protected internal TSBFTPSServerFileRequestEvent FOnFileRetrieveRequest,
           FOnFileStoreRequest,
           FOnFileAppendRequest;

  protected internal TSBFTPSServerFileAllocateEvent FOnFileAllocate;

  protected internal TSBFTPSServerFileInfoNeededEvent FOnFileInfoNeeded;

  protected internal TSBFTPSServerFileRequestEvent FOnFileRemoveRequest;

  protected internal TSBFTPSServerFileRenameRequestEvent FOnFileRenameRequest;

  protected internal TSBFTPSServerEstablishSecureConnectionEvent FOnEstablishSecureConnection;

  protected internal TSBFTPSServerHostRequestEvent FOnHostRequest;

  protected internal TSBFTPSServerExtPassiveModeRequestEvent FOnExtPassiveModeRequest;

  protected internal TSBFTPSServerSiteCommandEvent FOnSiteCommand;

  protected internal TSBFTPSServerCertificateValidateEvent FOnCertificateValidate;

  protected internal TSBSSLRemoteSignEvent FOnRemoteSign;

  protected internal TSBSSLRemoteDecryptEvent FOnRemoteDecrypt;

  #endregion
}
}

namespace SBFTPSServer
{
  public partial class TElFTPSServer : TSBControlBase
  {
    #region ProcessCommand
    /// <summary>
    /// Only the download and upload flags are checked; a listing in progress does not count as a
    /// transfer here.
    /// </summary>
    protected internal bool GetTransferInProgress()
    {
      bool result = FDownloadInProgress || FUploadInProgress;
      return result;
    }

    /// <summary>
    /// Encodes outgoing text as UTF-8 when FUseUTF8 is set, and in the default encoding otherwise;
    /// ConvertStringToLocal is its inverse.
    /// </summary>
    protected internal byte[] ConvertStringFromLocal(string St)
    {
      byte[] result = null;
      if (FUseUTF8)
        result = SBStrUtils.__Global.StrToUTF8(St);
      else
        result = SBStrUtils.__Global.StrToDefEncoding(St);
      return result;
    }

    /// <summary>
    /// ProcessCommand uses this to decode each parameter, so a change to FUseUTF8 affects
    /// parameters parsed after it.
    /// </summary>
    protected internal string ConvertStringToLocal(byte[] St)
    {
      string result = "";
      if (FUseUTF8)
        result = SBStrUtils.__Global.UTF8ToStr(St);
      else
        result = SBStrUtils.__Global.DefEncodingToStr(St);
      return result;
    }

    /// <summary>
    /// Builds one line of a Unix "ls -l" style listing: permissions, link count 1, fixed
    /// "user"/"group" owner fields, size right-aligned in 12 columns, month, day right-aligned in 4
    /// columns, then either the year or HH:MM, and the name. A null FileInfo yields the "total 8"
    /// header line instead.
    /// </summary>
    protected internal string ListLineForFile(TElFTPSServerFileInfo FileInfo)
    {
      string result = "";
      string[] MonthArr = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
      if (FileInfo == null)
        result = "total 8\r\n";
      else
      {
        string s = "";
        // Attribute flag 32 means real Unix permissions are supplied. Otherwise fixed defaults are
        // used: 040777 (16895) for directories and 511 for other entries.
        if (FileInfo.AttributeIncluded(32))
          result = SBFTPSCommon.__Global.UnixPermissionsToStringRwx((uint)FileInfo.UnixPermissions);
        else
        {
          if (FileInfo.FileType == TSBFTPSServerFileType.fstDirectory)
            result = SBFTPSCommon.__Global.UnixPermissionsToStringRwx(16895u);
          else
            result = SBFTPSCommon.__Global.UnixPermissionsToStringRwx(511u);
        }
        result += "    1";
        result += " user    ";
        result += " group     ";
        // Example: a size of 1234 becomes eight spaces followed by "1234" to fill 12 characters;
        // numbers longer than 12 digits are not cut.
        s = SBStrUtils.__Global.IntToStr(FileInfo.Size);
        while (s.Length < 12)
        {
          s = " " + s;
        }
        result += s + " ";
        // Month is 1 to 12, so Month - 1 indexes MonthArr from 0 to 11.
        result = result + MonthArr[FileInfo.ModificationDate.Month - 1] + " ";
        s = SBStrUtils.__Global.IntToStr(FileInfo.ModificationDate.Day);
        while (s.Length < 4)
        {
          s = " " + s;
        }
        result += s;
        // Entries modified more than 180 days before the current UTC time show the year. Newer
        // entries show the time of day instead.
        if (SBUtils.__Global.DateTimeBefore(FileInfo.ModificationDate, SBUtils.__Global.DateTimeAddDays(SBUtils.__Global.DateTimeUtcNow(), -180)))
          result += " " + SBStrUtils.__Global.IntToStr(FileInfo.ModificationDate.Year) + " ";
        else
        {
          // Hour and minute are zero-padded to two digits; for example, 9:07 becomes " 09:07 ".
          s = SBStrUtils.__Global.IntToStr(SBUtils.__Global.DateTimeGetHour(FileInfo.ModificationDate));
          while (s.Length < 2)
          {
            s = "0" + s;
          }
          result = result + " " + s;
          s = SBStrUtils.__Global.IntToStr(SBUtils.__Global.DateTimeGetMinute(FileInfo.ModificationDate));
          while (s.Length < 2)
          {
            s = "0" + s;
          }
          result = result + ":" + s + " ";
        }
        result = result + FileInfo.Name + "\r\n";
      }
      return result;
    }

    /// <summary>
    /// Builds an MLST/MLSD fact line in which each fact is "name=value;", followed by a space, the
    /// file name and CRLF. Only facts whose attribute flag is set are written: 4 for type, 1 for
    /// size, 8 for modify, 16 for create, 32 for UNIX.mode. FileInfo must not be null. Example: a
    /// file with flags 1, 4 and 8 and size 10 gives "type=file;size=10;modify=...; name".
    /// </summary>
    protected internal string MListLineForFile(TElFTPSServerFileInfo FileInfo)
    {
      string result = "";
      // With flag 4 set, any file type other than directory, file or current directory writes no
      // type fact.
      if (FileInfo.AttributeIncluded(4))
      {
        if (FileInfo.FileType == TSBFTPSServerFileType.fstDirectory)
          result += "type=dir;";
        else
        {
          if (FileInfo.FileType == TSBFTPSServerFileType.fstFile)
            result += "type=file;";
          else
          {
            if (FileInfo.FileType == TSBFTPSServerFileType.fstCurrentDirectory)
              result += "type=cdir;";
          }
        }
      }
      // Size is left out for directories even when flag 1 is set; current-directory entries still
      // get it.
      if (FileInfo.AttributeIncluded(1) && (FileInfo.FileType != TSBFTPSServerFileType.fstDirectory))
      {
        result = result + "size=" + SBStrUtils.__Global.IntToStr(FileInfo.Size) + ";";
      }
      if (FileInfo.AttributeIncluded(8))
      {
        result = result + "modify=" + SBFTPSCommon.__Global.DateTimeToFTPTimeVal(FileInfo.ModificationDate) + ";";
      }
      if (FileInfo.AttributeIncluded(16))
      {
        result = result + "create=" + SBFTPSCommon.__Global.DateTimeToFTPTimeVal(FileInfo.CreationDate) + ";";
      }
      if (FileInfo.AttributeIncluded(32))
      {
        result = result + "UNIX.mode=" + SBFTPSCommon.__Global.UnixPermissionsToStringOct((uint)FileInfo.UnixPermissions) + ";";
      }
      result = result + " " + FileInfo.Name + "\r\n";
      return result;
    }

    /// <summary>
    /// Moves incoming control-channel bytes into the server. When the channel is encrypted, the
    /// bytes are handed to the command SSL server. Otherwise one read of up to 256 bytes is made
    /// through FOnCmdReceive and added to the end of FCommandSpool. If the channel has been marked
    /// closed, the session is closed at the end.
    /// </summary>
    protected internal void ReadCommandData()
    {
      var self = this;
      int currIndex = 0;
      int written = 0;
      byte[] tmpBuf = null;

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
      {
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ReadCommandData", "ControlChannelEncrypted: " + SBUtils.__Global.SBBoolToStr(FControlChannelEncrypted));
      }

      if (FControlChannelEncrypted)
      {
        object obj = null;
        // Once the SSL session used for clearing the channel (CCC) is no longer active, the SSL
        // server is freed and the channel becomes plaintext. The early return skips both
        // DataAvailable and the close check, so the first plaintext read happens on the next call.
        if ((FClearingControlChannel) && (!FCmdSSLServer.Active))
        {
          obj = FCmdSSLServer;
          SBUtils.__Global.FreeAndNil(ref obj);
          FCmdSSLServer = (TElSSLServer)obj;
          FControlChannelEncrypted = false;
          FClearingControlChannel = false;
          return;
        }
        // Lets the SSL server process pending encrypted input; FControlChannelClosed is checked
        // only afterwards, so a close found during this call takes effect right away.
        FCmdSSLServer.DataAvailable();
        if (FControlChannelClosed)
        {
          // After the SSL server is closed and freed, FControlChannelEncrypted is cleared, and the
          // check at the end of the method then closes the whole session.
          FCmdSSLServer.Close(true);
          obj = FCmdSSLServer;
          SBUtils.__Global.FreeAndNil(ref obj);
          FCmdSSLServer = (TElSSLServer)obj;
          FControlChannelEncrypted = false;
        }
      }
      else
      {
        // The value 256 is both the buffer size and the request limit passed to the handler; the
        // handler overwrites written with the count it actually delivered.
        written = 256;
        {
          int arrayLen = FCommandSpool != null ? FCommandSpool.Length : 0;
          // New data goes after the existing spool contents, so an incomplete line from the
          // previous read stays in front of it.
          currIndex = arrayLen;
          SBUtils.__Global.SetLength(ref tmpBuf, written);
          FOnCmdReceive(this, ref tmpBuf, written, out written);
          // A read of zero bytes leaves the spool as it was.
          if (written > 0)
          {
            SBUtils.__Global.SetLength(ref FCommandSpool, currIndex + written);
            SBUtils.__Global.SBMove(tmpBuf, 0, FCommandSpool, currIndex, written);
          }
          if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (written > 0))
          {
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ReadCommandData", "FTPSServer: received raw (non-SSL) CMD data: " + SBStrUtils.__Global.IntToStr(written) + " bytes");
            SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ReadCommandData", FCommandSpool, currIndex, written);
          }
        }
      }
      if (FControlChannelClosed)
      {
        self.Close();
      }
    }

    /// <summary>
    /// Splits FCommandSpool at each LF byte (10) and dispatches every complete line to
    /// ProcessCommand. Bytes after the last LF stay in the spool for the next call. Example: the
    /// bytes of "NOOP\r\nUS" give ProcessCommand(spool, 0, 4) for "NOOP", and the spool shrinks to
    /// "US".
    /// </summary>
    protected internal void ProcessCommandData()
    {
      int i = 0, j = 0;
      int arrayLen = 0;
      {
        arrayLen = FCommandSpool != null ? FCommandSpool.Length : 0;
        while (j < arrayLen)
        {
          if (FCommandSpool[j] == 10)
          {
            int k;
            // Walks back from the LF over trailing CR and LF bytes, but not past the line start i.
            // A line made only of CR/LF ends with k = i - 1, which gives Size 0.
            for (k = j; k >= i && (FCommandSpool[k] == 10 || FCommandSpool[k] == 13); k--) ;
            ProcessCommand(FCommandSpool, i, k - i + 1);
            // Only IsWhitespace moves j here, so the LF byte itself must count as whitespace for
            // the scan to move on. Any blanks at the start of the next line are dropped as well.
            while (j < arrayLen && SBFTPSCommon.__Global.IsWhitespace(FCommandSpool[j]))
              j++;
            i = j;
          }
          else
            j++;
        }
        // Moves the unfinished tail to the front of the spool; when every byte was consumed, i
        // equals arrayLen and the spool is cut to length 0.
        if (i < arrayLen)
          SBUtils.__Global.SBMove(FCommandSpool, i, FCommandSpool, 0, arrayLen - i);
        SBUtils.__Global.SetLength(ref FCommandSpool, arrayLen - i);
      }
    }

    /// <summary>
    /// Sends the whole pending reply buffer to FOnCmdSend in one call and then empties it; nothing
    /// is sent when the buffer is empty.
    /// </summary>
    protected internal void SendReplyData()
    {
      int outLength = 0;
      {
        int arrayLen = FReplySpool != null ? FReplySpool.Length : 0;
        outLength = arrayLen;
        if (outLength > 0)
        {
          FOnCmdSend(this, FReplySpool);
          SBUtils.__Global.SetLength(ref FReplySpool, 0);
        }
      }
    }

    /// <summary>
    /// Parses one command line: bytes up to the first whitespace form the command word, which is
    /// upper-cased. After a single separator byte, the rest of the line with trailing whitespace
    /// trimmed is the parameter, decoded with ConvertStringToLocal. Example: "stor  a.txt " gives
    /// cmd "STOR" and param " a.txt"; only one separator is skipped, so the second space stays.
    /// </summary>
    protected internal virtual void ProcessCommand(byte[] Command, int Index, int Size)
    {
      TElFTPSServer self = this;
      string cmd = "", param;
      byte[] tmpBuf = null;
      int tmpBufLen = 0;

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
      {
        SBUtils.__Global.SetLength(ref tmpBuf, Size);
        SBUtils.__Global.SBMove(Command, Index, tmpBuf, 0, Size);
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommand", "Command: " + SBUtils.__Global.StringOfBytes(tmpBuf));
      }

      // Leading bytes with values of 240 or more are skipped, so they never become part of the
      // command word.
      while ((Size > 0) && (Command[Index] >= 240))
      {
        Index++;
        Size--;
      }
      while ((tmpBufLen < Size) && (!SBFTPSCommon.__Global.IsWhitespace(Command[Index + tmpBufLen])))
        tmpBufLen++;
      SBUtils.__Global.SetLength(ref tmpBuf, tmpBufLen);
      SBUtils.__Global.SBMove(Command, Index, tmpBuf, 0, tmpBufLen);
      cmd = SBUtils.__Global.StringOfBytes(tmpBuf).ToUpper();
      if (Size > tmpBufLen)
      {
        // This length is zero when the line ends with just the separator, so the parameter is an
        // empty string.
        SBUtils.__Global.SetLength(ref tmpBuf, Size - tmpBufLen - 1);
        SBUtils.__Global.SBMove(Command, Index + tmpBufLen + 1, tmpBuf, 0, Size - tmpBufLen - 1);
        {
          int arrayLen = tmpBuf != null ? tmpBuf.Length : 0;
          tmpBufLen = arrayLen;
          while ((tmpBufLen > 0) && (SBFTPSCommon.__Global.IsWhitespace(tmpBuf[tmpBufLen - 1])))
            tmpBufLen--;
          SBUtils.__Global.SetLength(ref tmpBuf, tmpBufLen);
        }
        param = self.ConvertStringToLocal(tmpBuf);
      }
      else
        param = "";
      // Reset before the event and the dispatch, so each command starts with no reply marked as
      // sent.
      FReplySent = false;
      FLastCommand = cmd;
      // notify command received
      if (FOnCommandReceived != null)
      {
        bool used = false;
        FOnCommandReceived(this, cmd, param, ref used);
        if (used)
          return;
      }
      // unset RNFR order
      if ((FWasRNFR) && (SBUtils.__Global.CompareStr(cmd, "RNTO") != 0))
      {
        FWasRNFR = false;
        FRenameFrom = "";
      }
      // switch between supported commands
      if (SBUtils.__Global.CompareStr(cmd, "CWD") == 0)
        ProcessCommandCwd(param);
      else if (SBUtils.__Global.CompareStr(cmd, "PWD") == 0)
        ProcessCommandPwd(param);
      else if (SBUtils.__Global.CompareStr(cmd, "LIST") == 0)
        ProcessCommandList(param);
      else if (SBUtils.__Global.CompareStr(cmd, "DELE") == 0)
        ProcessCommandDele(param);
      else if (SBUtils.__Global.CompareStr(cmd, "ABOR") == 0)
        ProcessCommandAbor(param);
      else if (SBUtils.__Global.CompareStr(cmd, "MDTM") == 0)
        ProcessCommandMdtm(param);
      else if (SBUtils.__Global.CompareStr(cmd, "MKD") == 0)
        ProcessCommandMkd(param);
      else if (SBUtils.__Global.CompareStr(cmd, "NLST") == 0)
        ProcessCommandNlst(param);
      else if (SBUtils.__Global.CompareStr(cmd, "MLST") == 0)
        ProcessCommandMlst(param);
      else if (SBUtils.__Global.CompareStr(cmd, "MLSD") == 0)
        ProcessCommandMlsd(param);
      else if (SBUtils.__Global.CompareStr(cmd, "PASS") == 0)
        ProcessCommandPass(param);
      else if (SBUtils.__Global.CompareStr(cmd, "PASV") == 0)
        ProcessCommandPasv(param);
      else if (SBUtils.__Global.CompareStr(cmd, "PORT") == 0)
        ProcessCommandPort(param);
      else if (SBUtils.__Global.CompareStr(cmd, "QUIT") == 0)
        ProcessCommandQuit(param);
      else if (SBUtils.__Global.CompareStr(cmd, "RETR") == 0)
        ProcessCommandRetr(param);
      else if (SBUtils.__Global.CompareStr(cmd, "RMD") == 0)
        ProcessCommandRmd(param);
      else if (SBUtils.__Global.CompareStr(cmd, "RNFR") == 0)
        ProcessCommandRnfr(param);
      else if (SBUtils.__Global.CompareStr(cmd, "RNTO") == 0)
        ProcessCommandRnto(param);
      else if (SBUtils.__Global.CompareStr(cmd, "SIZE") == 0)
        ProcessCommandSize(param);
      else if (SBUtils.__Global.CompareStr(cmd, "ALLO") == 0)
        ProcessCommandAllo(param);
      else if (SBUtils.__Global.CompareStr(cmd, "STOR") == 0)
        ProcessCommandStor(param);
      else if (SBUtils.__Global.CompareStr(cmd, "APPE") == 0)
        ProcessCommandAppe(param);
      else if (SBUtils.__Global.CompareStr(cmd, "TYPE") == 0)
        ProcessCommandType(param);
      else if (SBUtils.__Global.CompareStr(cmd, "USER") == 0)
        ProcessCommandUser(param);
      else if (SBUtils.__Global.CompareStr(cmd, "HELP") == 0)
        ProcessCommandHelp(param);
      else if (SBUtils.__Global.CompareStr(cmd, "NOOP") == 0)
        ProcessCommandNoop(param);
      else if (SBUtils.__Global.CompareStr(cmd, "CDUP") == 0)
        ProcessCommandCdup(param);
      else if (SBUtils.__Global.CompareStr(cmd, "STAT") == 0)
        ProcessCommandStat(param);
      else if (SBUtils.__Global.CompareStr(cmd, "SYST") == 0)
        ProcessCommandSyst(param);
      else if (SBUtils.__Global.CompareStr(cmd, "REST") == 0)
        ProcessCommandRest(param);
      else if (SBUtils.__Global.CompareStr(cmd, "FEAT") == 0)
        ProcessCommandFeat(param);
      else if (SBUtils.__Global.CompareStr(cmd, "HOST") == 0)
        ProcessCommandHost(param);
      else if (SBUtils.__Global.CompareStr(cmd, "OPTS") == 0)
        ProcessCommandOpts(param);
      else if (SBUtils.__Global.CompareStr(cmd, "AUTH") == 0)
        ProcessCommandAuth(param);
      else if (SBUtils.__Global.CompareStr(cmd, "PBSZ") == 0)
        ProcessCommandPbsz(param);
      else if (SBUtils.__Global.CompareStr(cmd, "PROT") == 0)
        ProcessCommandProt(param);
      else if (SBUtils.__Global.CompareStr(cmd, "CCC") == 0)
        ProcessCommandCcc(param);
      else if (SBUtils.__Global.CompareStr(cmd, "REIN") == 0)
        ProcessCommandRein(param);
      else if (SBUtils.__Global.CompareStr(cmd, "MODE") == 0)
        ProcessCommandMode(param);
      else if (SBUtils.__Global.CompareStr(cmd, "EPRT") == 0)
        ProcessCommandEPrt(param);
      else if (SBUtils.__Global.CompareStr(cmd, "EPSV") == 0)
        ProcessCommandEPsv(param);
      else if (SBUtils.__Global.CompareStr(cmd, "SITE") == 0)
        ProcessCommandSite(param);
      else
      {
        // An unknown or empty command word ends here, for example a blank line; 502 is the FTP
        // reply for a command that is not implemented.
        bool unknownUsed = false;
        if (FOnCommandUnhandled != null)
          FOnCommandUnhandled(this, FLastCommand, param, ref unknownUsed);
        if (!unknownUsed)
          self.SendCommandReply(cmd, param, 502);
      }
    }

    /// <summary>
    /// Replies 200 whatever the login state, and the parameter is ignored.
    /// </summary>
    protected internal virtual void ProcessCommandNoop(string Param)
    {
      TElFTPSServer self = this;

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
      {
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandNoop", "Param: " + Param);
      }

      self.SendCommandReply("NOOP", Param, 200);
    }

    /// <summary>
    /// Handles the username step of login. An empty name gets 332. On a plaintext channel, the name
    /// is refused with 534 unless bit 1 of FSecurityOptions allows it. Otherwise
    /// FOnUsernameReceived decides whether the account exists and whether a password is needed.
    /// </summary>
    protected internal virtual void ProcessCommandUser(string Param)
    {
      TElFTPSServer self = this;

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
      {
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandUser", "Param: " + Param);
      }

      if (string.IsNullOrEmpty(Param))
      {
        self.SendCommandReply("USER", Param, 332);
        return;
      }

      if ((!FControlChannelEncrypted) && ((FSecurityOptions & 1) == 0))
      {
        self.SendCommandReply("USER", Param, 534);
        return;
      }
      // Clearing the flag before asking the handler means any USER command logs out the current
      // session, even when the new name is rejected.
      FAuthenticated = false;
      bool hasaccount = false;
      bool passwordrequired = true;
      // With no handler assigned, hasaccount stays false and the name is treated as unknown.
      if (FOnUsernameReceived != null)
        FOnUsernameReceived(this, Param, ref hasaccount, ref passwordrequired);

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
      {
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandUser", "Allow: " + SBUtils.__Global.SBBoolToStr(hasaccount));
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandUser", "NeedsPassword: " + SBUtils.__Global.SBBoolToStr(passwordrequired));
      }

      if (hasaccount)
      {
        if (!passwordrequired)
        {
          // An account that needs no password is logged in straight away with 230.
          self.SendCommandReply("USER", Param, 230);
          FAuthenticated = true;
        }
        else
          self.SendCommandReply("USER", Param, 331);
        FUsername = Param;
      }
      else
      {
        // Unknown names get the same 331 as known ones. Because FUsername is cleared, a following
        // PASS is answered with 503.
        self.SendCommandReply("USER", Param, 331);
        FUsername = "";
      }
    }

    /// <summary>
    /// Checks the password for the name stored by USER through FOnPasswordAuth. With no handler,
    /// allowed stays false and the reply is 530.
    /// </summary>
    protected internal virtual void ProcessCommandPass(string Param)
    {
      TElFTPSServer self = this;

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
      {
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPass", "Param: ***");
      }

      // PASS without a stored username, either because USER was never sent or because it named an
      // unknown account, gets 503.
      if (string.IsNullOrEmpty(FUsername))
      {
        self.SendCommandReply("PASS", "", 503);
        return;
      }
      bool allowed = false;
      if (FOnPasswordAuth != null)
        FOnPasswordAuth(this, FUsername, Param, ref allowed);

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
      {
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPass", "Allow: " + SBUtils.__Global.SBBoolToStr(allowed));
      }

      if (allowed)
      {
        FAuthenticated = true;
        self.SendCommandReply("PASS", "", 230);
      }
      else
      {
        // A failed password clears the stored name, so the client must send USER again before
        // retrying.
        FUsername = "";
        self.SendCommandReply("PASS", "", 530);
      }
    }

    /// <summary>
    /// Requires login and no parameter, then replies 215 with FSystemType followed by " Type: L8";
    /// an empty FSystemType leaves only the suffix.
    /// </summary>
    protected internal virtual void ProcessCommandSyst(string Param)
    {
      TElFTPSServer self = this;

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
      {
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandSyst", "Param: " + Param);
      }

      if (!FAuthenticated)
      {
        self.SendCommandReply("SYST", "", 530);
        return;
      }
      if (!string.IsNullOrEmpty(Param))
      {
        self.SendCommandReply("SYST", "", 501);
        return;
      }
      string msg = FSystemType + " Type: L8";
      self.SendReply(215, msg, "SYST", false);
    }

    /// <summary>
    /// Requires login and no parameter, asks FOnWorkingDirectoryRequest for the current directory,
    /// and replies 257 with the message template for the last command.
    /// </summary>
    protected internal virtual void ProcessCommandPwd(string Param)
    {
      TElFTPSServer self = this;

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
      {
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPwd", "Param: " + Param);
      }

      if (!FAuthenticated)
      {
        self.SendCommandReply("PWD", "", 530);
        return;
      }
      if (!string.IsNullOrEmpty(Param))
      {
        self.SendCommandReply("PWD", "", 501);
        return;
      }

      string curDir = "";
      string msg;
      // The starting error code is non-zero, so with no handler, or one that leaves it as it is,
      // PWD fails with the code VFSCodeToFTPCode maps it to. A handler must set it to 0 to
      // succeed.
      int error = 104448;
      if (FOnWorkingDirectoryRequest != null)
        FOnWorkingDirectoryRequest(this, ref curDir, ref error);

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
      {
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPwd", "ErrorCode: " + SBStrUtils.__Global.IntToStr(error));
      }

      if (error != 0)
      {
        self.SendCommandReply("PWD", "", self.VFSCodeToFTPCode(error));
      }
      else
      {
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPwd", "LastCommand: " + FLastCommand);
        }

        // The message is looked up with FLastCommand, which is "PWD" here, so the template can
        // differ from command to command.
        msg = FMessageTable.GetMessage(257, FLastCommand);

        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPwd", "Msg: " + msg);
        }

        // Every "%dir%" in the template is replaced with the directory from the handler; a
        // template without that placeholder is sent without the directory.
        if (SBStrUtils.__Global.StringIndexOf(msg, "%dir%") >= 0)
          msg = msg.Replace("%dir%", curDir);
        self.SendReply(257, msg, FLastCommand, false);
      }
    }
    #endregion
  }

}
