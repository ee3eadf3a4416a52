/*
 * Implements the SFTP client's file and directory operations and its teardown. Nearly every
 * operation follows one pattern. It checks Active, then sends a request whose paths go through
 * EncodeString. In SynchronousMode it then stores an operation tag in FSyncRequest and pumps
 * FMessageLoop until FSyncRequestComplete shows the same tag, after which it reads FLastSyncError.
 * The ...Sync wrappers require SynchronousMode, zero FLastSyncError first, and turn a false result
 * into an EElSFTPError built from FLastSyncError and FLastSyncComment; some of them return
 * FLastSyncHandle or FLastSyncText. FSyncRequest, FSyncRequestComplete and the FLastSync fields
 * are single shared fields, so overlapping synchronous calls would overwrite each other's tag and
 * results.
 */
using System;

namespace SBSftp
{

  public partial class TElSftpClient : SBBaseClasses.TSBControlBase
  {

    /// <summary>
    /// Releases everything the client owns and calls base.Destroy last, so the base class is torn
    /// down only after these members are gone. Each FreeAndNil goes through a System.Object local
    /// because its ref parameter is typed as object; the result is cast back so that the field
    /// itself ends up null.
    /// </summary>
    public override void Destroy()
    {
      // FRequests is emptied before the list is freed; FTextHandles below is freed without a
      // Clear.
      FRequests.Clear();
      {
        var __refobj1 = (System.Object)(FRequests);
        SBUtils.__Global.FreeAndNil(ref __refobj1);
        FRequests = (SBLists.ArrayList)(__refobj1);
      }
      FOpenRequests.Clear();
      {
        var __refobj1 = (System.Object)(FOpenRequests);
        SBUtils.__Global.FreeAndNil(ref __refobj1);
        FOpenRequests = (SBLists.ArrayList)(__refobj1);
      }
      {
        var __refobj1 = (System.Object)(FTextHandles);
        SBUtils.__Global.FreeAndNil(ref __refobj1);
        FTextHandles = (SBLists.ArrayList)(__refobj1);
      }
      // ClearTransfers runs while FTransfers still exists, because the list is freed right after
      // it.
      ClearTransfers();
      {
        var __refobj1 = (System.Object)(FTransfers);
        SBUtils.__Global.FreeAndNil(ref __refobj1);
        FTransfers = (SBLists.ArrayList)(__refobj1);
      }
      {
        var __refobj1 = (System.Object)(FTransferCS);
        SBUtils.__Global.FreeAndNil(ref __refobj1);
        FTransferCS = (SBSharedResource.TElSharedResource)(__refobj1);
      }
      // FRemovalManager is assigned by RemoveFiles and can still be null here, hence the check.
      if (FRemovalManager != null)
      {
        {
          var __refobj1 = (System.Object)(FRemovalManager);
          SBUtils.__Global.FreeAndNil(ref __refobj1);
          FRemovalManager = (SBSftpCommon.TElSftpRemovalManager)(__refobj1);
        }
      }
      // The list holds TSBSftpExtendedAttribute objects, which are freed one by one here; the list
      // itself is freed only after that.
      for (var i = 0; i <= FSFTPExt.Count - 1; i++)
        (FSFTPExt[i] as SBSftpCommon.TSBSftpExtendedAttribute).Free();
      {
        var __refobj1 = (System.Object)(FSFTPExt);
        SBUtils.__Global.FreeAndNil(ref __refobj1);
        FSFTPExt = (SBLists.ArrayList)(__refobj1);
      }
      {
        var __refobj1 = (System.Object)(FExtendedProperties);
        SBUtils.__Global.FreeAndNil(ref __refobj1);
        FExtendedProperties = (SBSftpCommon.TElSftpExtendedProperties)(__refobj1);
      }
      // The two converters are handled as a pair: FRemoteEncodingFromLocal is freed only inside
      // this check on FRemoteEncodingToLocal, so both are expected to be assigned together.
      if (FRemoteEncodingToLocal != null)
      {
        {
          var __refobj1 = (System.Object)(FRemoteEncodingToLocal);
          SBUtils.__Global.FreeAndNil(ref __refobj1);
          FRemoteEncodingToLocal = (SBChSConv.TPlConverter)(__refobj1);
          var __refobj2 = (System.Object)(FRemoteEncodingFromLocal);
          SBUtils.__Global.FreeAndNil(ref __refobj2);
          FRemoteEncodingFromLocal = (SBChSConv.TPlConverter)(__refobj2);
        }
      }

      // The buffers and newline sequences are arrays, so they are released with ReleaseArray
      // rather than FreeAndNil.
      SBUtils.__Global.ReleaseArray(ref FOutBuffer);
      SBUtils.__Global.ReleaseArray(ref FInBuffer);
      SBUtils.__Global.ReleaseArray(ref FNewLineConvention);
      SBUtils.__Global.ReleaseArray(ref FLocalNewLineConvention);
      base.Destroy();
    }

    /// <summary>
    /// Wraps a remote file in a TElSftpStream bound to this client, passing Modes straight through;
    /// no Active check is made here.
    /// </summary>
    public TElSftpStream OpenStream(System.String Filename, System.Int32 Modes)
    {
      var result = new TElSftpStream(this, Filename, Modes);
      return result;
    }

    /// <summary>
    /// Starts the SFTP session over an already active connection and, in SynchronousMode, blocks
    /// until the exchange tagged soVersion completes. Unlike the other operations, it checks the
    /// license first and refuses to run at all outside SynchronousMode.
    /// </summary>
    public System.Boolean Open()
    {
      // When a license key is set, it must include package 15; otherwise EElLicenseError is thrown
      // before any traffic is sent.
      SBUtils.__Global.CheckLicenseKey();
      if (SBUtils.__Global.SwSLicenseKeySet() && (!SBUtils.__Global.SwSPackageIncluded(15)))
        throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
      // Logging happens only when a dumper is installed and its level is not ddlError.
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlError))
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SFTP", "SBSimpleSFTP", "TElSimpleSFTPClient", "Open", "Initiating SFTP communication");
      if (SynchronousMode)
      {
        if (!Active)
        {
          DoError(6, "SFTP component not connected");
          return false;
        }
        // OpenInternal is called before the tag is set, which is the same order the Send calls
        // follow in the other methods.
        OpenInternal();
        {
          FSyncRequest = SBSftpCommon.TElSftpOperation.soVersion;
          // FMessageLoop is pumped until FSyncRequestComplete matches the tag. A false return from
          // it ends the wait early, and the outcome is then whatever FLastSyncError holds at that
          // point. Sleep(0) yields the thread between iterations.
          while (FSyncRequestComplete != FSyncRequest)
          {
            if (!FMessageLoop())
              break;
            SBThreading.__Global.Sleep(0);
          }
          // Both tags go back to soNone so the next call starts clean: if FSyncRequestComplete
          // kept soVersion, a later wait for the same tag would end at once without any reply.
          FSyncRequest = SBSftpCommon.TElSftpOperation.soNone;
          FSyncRequestComplete = SBSftpCommon.TElSftpOperation.soNone;
        }
        bool ok;
        // Code 1 is accepted as success alongside 0 here, as in ReadDirectory.
        if (FLastSyncError == 0)
          ok = true;
        else
          ok = FLastSyncError == 1;
        return ok;
      }
      else
      {
        // Outside SynchronousMode, Open does not send anything; it reports -1 through DoError and
        // returns false.
        DoError(-1, "SFTP Client is not in synchronous mode");
        return false;
      }
    }

    /// <summary>
    /// FLastSyncError is zeroed first because Open reads it after the wait and never resets it
    /// itself, so a code left over from an earlier failed call would otherwise decide this result.
    /// </summary>
    public void OpenSync()
    {
      if (!SynchronousMode)
        throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
      FLastSyncError = 0;
      if (!Open())
        throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
    }

    public System.Boolean CreateFile(System.String Filename)
    {
      System.Boolean result;
      System.Int32 flags;
      // Every operation checks Active first; when not connected it reports code 6 through DoError
      // and returns false without sending anything.
      if (!Active)
      {
        DoError(6, "SFTP component not connected");
        return false;
      }
      result = true;
      // WRITE|CREAT|TRUNC makes the server create the file when it is absent and truncate it when
      // it exists. For example, a 10 KB remote file becomes 0 bytes once this call succeeds.
      flags = SBSftpCommon.__Global.SSH_FXF_WRITE | SBSftpCommon.__Global.SSH_FXF_CREAT | SBSftpCommon.__Global.SSH_FXF_TRUNC;
      // No attributes (null) and access 0 are sent; CreateFileSync reads the resulting handle from
      // FLastSyncHandle after the wait.
      SendOpenFile(EncodeString(Filename), flags, null, 0);
      // Outside SynchronousMode the method returns true as soon as the request is sent, and that
      // true says nothing about the server's answer.
      if (SynchronousMode)
      {
        FSyncRequest = SBSftpCommon.TElSftpOperation.soCreateFile;
        while (FSyncRequestComplete != FSyncRequest)
        {
          if (!FMessageLoop())
            break;
          SBThreading.__Global.Sleep(0);
        }
        FSyncRequest = SBSftpCommon.TElSftpOperation.soNone;
        FSyncRequestComplete = SBSftpCommon.TElSftpOperation.soNone;
        // Only code 0 counts as success here, unlike Open and ReadDirectory.
        result = FLastSyncError == 0;
      }
      return result;
    }

    /// <summary>
    /// On success returns the handle bytes left in FLastSyncHandle by the wait; handle-based calls
    /// such as RequestAttributes(Handle) and SetAttributesByHandle take such a handle.
    /// </summary>
    public System.Byte[] CreateFileSync(System.String Filename)
    {
      System.Byte[] result;
      if (!SynchronousMode)
        throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
      FLastSyncError = 0;
      if (CreateFile(Filename))
        result = FLastSyncHandle;
      else
        throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
      return result;
    }

    /// <summary>
    /// Opens a file with caller-chosen Modes flags and optional Attributes; this overload sends
    /// Access as 0.
    /// </summary>
    public System.Boolean OpenFile(System.String Filename, System.Int32 Modes, SBSftpCommon.TElSftpFileAttributes Attributes)
    {
      System.Boolean result;
      if (!Active)
      {
        DoError(6, "SFTP component not connected");
        return false;
      }
      result = true;
      // Modes is sent exactly as given; no flags are added, unlike CreateFile.
      SendOpenFile(EncodeString(Filename), Modes, Attributes, 0);
      if (SynchronousMode)
      {
        FSyncRequest = SBSftpCommon.TElSftpOperation.soOpenFile;
        while (FSyncRequestComplete != FSyncRequest)
        {
          if (!FMessageLoop())
            break;
          SBThreading.__Global.Sleep(0);
        }
        FSyncRequest = SBSftpCommon.TElSftpOperation.soNone;
        FSyncRequestComplete = SBSftpCommon.TElSftpOperation.soNone;
        result = FLastSyncError == 0;
      }
      return result;
    }

    /// <summary>
    /// Same as the three-argument overload, except that Access is forwarded into the open request.
    /// </summary>
    public System.Boolean OpenFile(System.String Filename, System.Int32 Modes, System.Int32 Access, SBSftpCommon.TElSftpFileAttributes Attributes)
    {
      System.Boolean result;
      if (!Active)
      {
        DoError(6, "SFTP component not connected");
        return false;
      }
      result = true;
      SendOpenFile(EncodeString(Filename), Modes, Attributes, Access);
      if (SynchronousMode)
      {
        FSyncRequest = SBSftpCommon.TElSftpOperation.soOpenFile;
        while (FSyncRequestComplete != FSyncRequest)
        {
          if (!FMessageLoop())
            break;
          SBThreading.__Global.Sleep(0);
        }
        FSyncRequest = SBSftpCommon.TElSftpOperation.soNone;
        FSyncRequestComplete = SBSftpCommon.TElSftpOperation.soNone;
        result = FLastSyncError == 0;
      }
      return result;
    }

    /// <summary>
    /// Like CreateFileSync, returns FLastSyncHandle on success.
    /// </summary>
    public System.Byte[] OpenFileSync(System.String Filename, System.Int32 Modes, SBSftpCommon.TElSftpFileAttributes Attributes)
    {
      System.Byte[] result;
      if (!SynchronousMode)
        throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
      FLastSyncError = 0;
      if (OpenFile(Filename, Modes, Attributes))
        result = FLastSyncHandle;
      else
        throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
      return result;
    }

    /// <summary>
    /// Access overload of OpenFileSync; also returns FLastSyncHandle on success.
    /// </summary>
    public System.Byte[] OpenFileSync(System.String Filename, System.Int32 Modes, System.Int32 Access, SBSftpCommon.TElSftpFileAttributes Attributes)
    {
      System.Byte[] result;
      if (!SynchronousMode)
        throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
      FLastSyncError = 0;
      if (OpenFile(Filename, Modes, Access, Attributes))
        result = FLastSyncHandle;
      else
        throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
      return result;
    }

    /// <summary>
    /// Opens a directory for listing; the handle obtained from it is what ReadDirectory takes.
    /// </summary>
    public System.Boolean OpenDirectory(System.String Path)
    {
      System.Boolean result;
      if (!Active)
      {
        DoError(6, "SFTP component not connected");
        return false;
      }
      result = true;
      SendOpenDir(EncodeString(Path));
      if (SynchronousMode)
      {
        FSyncRequest = SBSftpCommon.TElSftpOperation.soOpenDirectory;
        while (FSyncRequestComplete != FSyncRequest)
        {
          if (!FMessageLoop())
            break;
          SBThreading.__Global.Sleep(0);
        }
        FSyncRequest = SBSftpCommon.TElSftpOperation.soNone;
        FSyncRequestComplete = SBSftpCommon.TElSftpOperation.soNone;
        result = FLastSyncError == 0;
      }
      return result;
    }

    /// <summary>
    /// Returns the directory handle from FLastSyncHandle, as OpenFileSync does for files.
    /// </summary>
    public System.Byte[] OpenDirectorySync(System.String Path)
    {
      System.Byte[] result;
      if (!SynchronousMode)
        throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
      FLastSyncError = 0;
      if (OpenDirectory(Path))
        result = FLastSyncHandle;
      else
        throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
      return result;
    }

    /// <summary>
    /// Requests the next batch of entries for a directory handle obtained from OpenDirectory.
    /// </summary>
    public System.Boolean ReadDirectory(System.Byte[] Handle)
    {
      System.Boolean result;
      if (!Active)
      {
        DoError(6, "SFTP component not connected");
        return false;
      }
      result = true;
      // The handle is sent as given and is not passed through EncodeString, since in SFTP it is
      // the server's opaque byte string.
      SendReadDir(Handle);
      if (SynchronousMode)
      {
        FSyncRequest = SBSftpCommon.TElSftpOperation.soReadDirectory;
        while (FSyncRequestComplete != FSyncRequest)
        {
          if (!FMessageLoop())
            break;
          SBThreading.__Global.Sleep(0);
        }
        FSyncRequest = SBSftpCommon.TElSftpOperation.soNone;
        FSyncRequestComplete = SBSftpCommon.TElSftpOperation.soNone;
        // Code 1 is also accepted as success, so a reply carrying that code makes this method
        // return true instead of reporting failure.
        result = FLastSyncError == 0 || FLastSyncError == 1;
      }
      return result;
    }

    /// <summary>
    /// Throws only for codes other than 0 and 1. It returns true for 0 and false for 1, so a caller
    /// can keep calling while the result is true and stop on false.
    /// </summary>
    public System.Boolean ReadDirectorySync(System.Byte[] Handle)
    {
      System.Boolean result;
      if (!SynchronousMode)
        throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
      FLastSyncError = 0;
      if (ReadDirectory(Handle))
        result = FLastSyncError == 0;
      else
        throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
      return result;
    }

    public System.Boolean RemoveFile(System.String Filename)
    {
      System.Boolean result;
      // SendRemoveFile writes into this ref argument, and the value is then ignored.
      System.UInt32 dummy = 0;
      if (!Active)
      {
        DoError(6, "SFTP component not connected");
        return false;
      }
      result = true;
      SendRemoveFile(EncodeString(Filename), ref dummy);
      if (SynchronousMode)
      {
        FSyncRequest = SBSftpCommon.TElSftpOperation.soRemoveFile;
        while (FSyncRequestComplete != FSyncRequest)
        {
          if (!FMessageLoop())
            break;
          SBThreading.__Global.Sleep(0);
        }
        FSyncRequest = SBSftpCommon.TElSftpOperation.soNone;
        FSyncRequestComplete = SBSftpCommon.TElSftpOperation.soNone;
        result = FLastSyncError == 0;
      }
      return result;
    }

    public void RemoveFileSync(System.String Filename)
    {
      if (!SynchronousMode)
        throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
      FLastSyncError = 0;
      if (!RemoveFile(Filename))
        throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
    }

    /// <summary>
    /// Removes a list of files through a TElSftpRemovalManager built by PrepareRemoval, instead of
    /// one request per call.
    /// </summary>
    public System.Boolean RemoveFiles(SBStringList.TElStringList Filenames)
    {
      System.Boolean result;
      if (!Active)
      {
        DoError(6, "SFTP component not connected");
        return false;
      }
      // Only one removal may run at a time: while FRemovalManager is assigned, a second call
      // throws instead of replacing it.
      if (FRemovalManager != null)
        throw new SBSftpCommon.EElSFTPError("Removal is already in progress");
      FRemovalManager = PrepareRemoval(Filenames);
      // Here the tag is set before Run, whereas the single-request methods set it after sending.
      if (SynchronousMode)
        FSyncRequest = SBSftpCommon.TElSftpOperation.soRemoveFile;
      // In SynchronousMode, the loop below waits for soRemoveFile, the same tag that RemoveFile
      // uses.
      FRemovalManager.Run();
      if (SynchronousMode)
      {
        while (FSyncRequestComplete != FSyncRequest)
        {
          if (!FMessageLoop())
            break;
          SBThreading.__Global.Sleep(0);
        }
        FSyncRequest = SBSftpCommon.TElSftpOperation.soNone;
        FSyncRequestComplete = SBSftpCommon.TElSftpOperation.soNone;
        result = FLastSyncError == 0;
      }
      else
        result = true;
      return result;
    }

    /// <summary>
    /// With oehIgnoreErrors a false result is swallowed; under any other error-handling mode it
    /// becomes an exception.
    /// </summary>
    public void RemoveFilesSync(SBStringList.TElStringList Filenames)
    {
      if (!SynchronousMode)
        throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
      FLastSyncError = 0;
      if (!RemoveFiles(Filenames) && (FOperationErrorHandling != SBTypes.TSBOperationErrorHandling.oehIgnoreErrors))
        throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
    }

    public System.Boolean RenameFile(System.String OldPath, System.String NewPath)
    {
      System.Boolean result;
      if (!Active)
      {
        DoError(6, "SFTP component not connected");
        return false;
      }
      result = true;
      // Both paths are encoded separately and sent in a single rename request.
      SendRenameFile(EncodeString(OldPath), EncodeString(NewPath));
      if (SynchronousMode)
      {
        FSyncRequest = SBSftpCommon.TElSftpOperation.soRenameFile;
        while (FSyncRequestComplete != FSyncRequest)
        {
          if (!FMessageLoop())
            break;
          SBThreading.__Global.Sleep(0);
        }
        FSyncRequest = SBSftpCommon.TElSftpOperation.soNone;
        FSyncRequestComplete = SBSftpCommon.TElSftpOperation.soNone;
        result = FLastSyncError == 0;
      }
      return result;
    }

    public void RenameFileSync(System.String OldPath, System.String NewPath)
    {
      if (!SynchronousMode)
        throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
      FLastSyncError = 0;
      if (!RenameFile(OldPath, NewPath))
        throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
    }

    public System.Boolean MakeDirectory(System.String Path, SBSftpCommon.TElSftpFileAttributes Attributes)
    {
      System.Boolean result;
      if (!Active)
      {
        DoError(6, "SFTP component not connected");
        return false;
      }
      result = true;
      // Attributes are sent together with the mkdir request for the new directory.
      SendMkDir(EncodeString(Path), Attributes);
      if (SynchronousMode)
      {
        FSyncRequest = SBSftpCommon.TElSftpOperation.soMakeDirectory;
        while (FSyncRequestComplete != FSyncRequest)
        {
          if (!FMessageLoop())
            break;
          SBThreading.__Global.Sleep(0);
        }
        FSyncRequest = SBSftpCommon.TElSftpOperation.soNone;
        FSyncRequestComplete = SBSftpCommon.TElSftpOperation.soNone;
        result = FLastSyncError == 0;
      }
      return result;
    }

    public void MakeDirectorySync(System.String Path, SBSftpCommon.TElSftpFileAttributes Attributes)
    {
      if (!SynchronousMode)
        throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
      FLastSyncError = 0;
      if (!MakeDirectory(Path, Attributes))
        throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
    }

    public System.Boolean RemoveDirectory(System.String Path)
    {
      System.Boolean result;
      if (!Active)
      {
        DoError(6, "SFTP component not connected");
        return false;
      }
      result = true;
      // Sends a single rmdir request for the encoded path and waits on soRemoveDirectory.
      SendRmDir(EncodeString(Path));
      if (SynchronousMode)
      {
        FSyncRequest = SBSftpCommon.TElSftpOperation.soRemoveDirectory;
        while (FSyncRequestComplete != FSyncRequest)
        {
          if (!FMessageLoop())
            break;
          SBThreading.__Global.Sleep(0);
        }
        FSyncRequest = SBSftpCommon.TElSftpOperation.soNone;
        FSyncRequestComplete = SBSftpCommon.TElSftpOperation.soNone;
        result = FLastSyncError == 0;
      }
      return result;
    }

    public void RemoveDirectorySync(System.String Path)
    {
      if (!SynchronousMode)
        throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
      FLastSyncError = 0;
      if (!RemoveDirectory(Path))
        throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
    }

    public System.Boolean RequestAttributes(System.String Path, System.Boolean FollowSymLinks)
    {
      System.Boolean result;
      if (!Active)
      {
        DoError(6, "SFTP component not connected");
        return false;
      }
      result = true;
      // FollowSymLinks picks the request: SendStat when true, SendLStat when false, so with false
      // the attributes of a link itself are asked for rather than those of its target.
      if (FollowSymLinks)
        SendStat(EncodeString(Path));
      else
        SendLStat(EncodeString(Path));
      if (SynchronousMode)
      {
        FSyncRequest = SBSftpCommon.TElSftpOperation.soRequestAttributes;
        while (FSyncRequestComplete != FSyncRequest)
        {
          if (!FMessageLoop())
            break;
          SBThreading.__Global.Sleep(0);
        }
        FSyncRequest = SBSftpCommon.TElSftpOperation.soNone;
        FSyncRequestComplete = SBSftpCommon.TElSftpOperation.soNone;
        result = FLastSyncError == 0;
      }
      return result;
    }

    public System.Boolean RequestAttributes(System.Byte[] Handle)
    {
      System.Boolean result;
      if (!Active)
      {
        DoError(6, "SFTP component not connected");
        return false;
      }
      result = true;
      // The handle-based variant uses SendFStat; both overloads wait on the same
      // soRequestAttributes tag.
      SendFStat(Handle);
      if (SynchronousMode)
      {
        FSyncRequest = SBSftpCommon.TElSftpOperation.soRequestAttributes;
        while (FSyncRequestComplete != FSyncRequest)
        {
          if (!FMessageLoop())
            break;
          SBThreading.__Global.Sleep(0);
        }
        FSyncRequest = SBSftpCommon.TElSftpOperation.soNone;
        FSyncRequestComplete = SBSftpCommon.TElSftpOperation.soNone;
        result = FLastSyncError == 0;
      }
      return result;
    }

    /// <summary>
    /// Returns nothing; only success or an exception is reported.
    /// </summary>
    public void RequestAttributesSync(System.String Path, System.Boolean FollowSymLinks)
    {
      if (!SynchronousMode)
        throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
      FLastSyncError = 0;
      if (!RequestAttributes(Path, FollowSymLinks))
        throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
    }

    public void RequestAttributesSync(System.Byte[] Handle)
    {
      if (!SynchronousMode)
        throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
      FLastSyncError = 0;
      if (!RequestAttributes(Handle))
        throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
    }

    public System.Boolean SetAttributes(System.String Path, SBSftpCommon.TElSftpFileAttributes Attributes)
    {
      System.Boolean result;
      if (!Active)
      {
        DoError(6, "SFTP component not connected");
        return false;
      }
      result = true;
      // SetAttributesByHandle below does the same work through SendFSetStat and shares the
      // soSetAttributes tag.
      SendSetStat(EncodeString(Path), Attributes);
      if (SynchronousMode)
      {
        FSyncRequest = SBSftpCommon.TElSftpOperation.soSetAttributes;
        while (FSyncRequestComplete != FSyncRequest)
        {
          if (!FMessageLoop())
            break;
          SBThreading.__Global.Sleep(0);
        }
        FSyncRequest = SBSftpCommon.TElSftpOperation.soNone;
        FSyncRequestComplete = SBSftpCommon.TElSftpOperation.soNone;
        result = FLastSyncError == 0;
      }
      return result;
    }

    public void SetAttributesSync(System.String Path, SBSftpCommon.TElSftpFileAttributes Attributes)
    {
      if (!SynchronousMode)
        throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
      FLastSyncError = 0;
      if (!SetAttributes(Path, Attributes))
        throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
    }

    public System.Boolean SetAttributesByHandle(System.Byte[] Handle, SBSftpCommon.TElSftpFileAttributes Attributes)
    {
      System.Boolean result;
      if (!Active)
      {
        DoError(6, "SFTP component not connected");
        return false;
      }
      result = true;
      SendFSetStat(Handle, Attributes);
      if (SynchronousMode)
      {
        FSyncRequest = SBSftpCommon.TElSftpOperation.soSetAttributes;
        while (FSyncRequestComplete != FSyncRequest)
        {
          if (!FMessageLoop())
            break;
          SBThreading.__Global.Sleep(0);
        }
        FSyncRequest = SBSftpCommon.TElSftpOperation.soNone;
        FSyncRequestComplete = SBSftpCommon.TElSftpOperation.soNone;
        result = FLastSyncError == 0;
      }
      return result;
    }

    public void SetAttributesByHandleSync(System.Byte[] Handle, SBSftpCommon.TElSftpFileAttributes Attributes)
    {
      if (!SynchronousMode)
        throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
      FLastSyncError = 0;
      if (!SetAttributesByHandle(Handle, Attributes))
        throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
    }

    public System.Boolean ReadSymLink(System.String Path)
    {
      System.Boolean result;
      if (!Active)
      {
        DoError(6, "SFTP component not connected");
        return false;
      }
      result = true;
      // Sends a readlink request for the encoded path; ReadSymLinkSync returns nothing beyond
      // success or an exception.
      SendReadlink(EncodeString(Path));
      if (SynchronousMode)
      {
        FSyncRequest = SBSftpCommon.TElSftpOperation.soReadSymLink;
        while (FSyncRequestComplete != FSyncRequest)
        {
          if (!FMessageLoop())
            break;
          SBThreading.__Global.Sleep(0);
        }
        FSyncRequest = SBSftpCommon.TElSftpOperation.soNone;
        FSyncRequestComplete = SBSftpCommon.TElSftpOperation.soNone;
        result = FLastSyncError == 0;
      }
      return result;
    }

    public void ReadSymLinkSync(System.String Path)
    {
      if (!SynchronousMode)
        throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
      FLastSyncError = 0;
      if (!ReadSymLink(Path))
        throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
    }

    public System.Boolean CreateSymLink(System.String LinkPath, System.String TargetPath)
    {
      System.Boolean result;
      if (!Active)
      {
        DoError(6, "SFTP component not connected");
        return false;
      }
      result = true;
      // Above version 5 the generic SendLink is used, with true marking a symbolic link; at
      // version 5 or below SendSymlink is used. For example, version 6 calls SendLink(..., true),
      // while version 5 calls SendSymlink.
      if (FSFTPVersion > 5)
        SendLink(EncodeString(LinkPath), EncodeString(TargetPath), true);
      else
        SendSymlink(EncodeString(LinkPath), EncodeString(TargetPath));
      if (SynchronousMode)
      {
        FSyncRequest = SBSftpCommon.TElSftpOperation.soCreateSymLink;
        while (FSyncRequestComplete != FSyncRequest)
        {
          if (!FMessageLoop())
            break;
          SBThreading.__Global.Sleep(0);
        }
        FSyncRequest = SBSftpCommon.TElSftpOperation.soNone;
        FSyncRequestComplete = SBSftpCommon.TElSftpOperation.soNone;
        result = FLastSyncError == 0;
      }
      return result;
    }

    public void CreateSymLinkSync(System.String LinkPath, System.String TargetPath)
    {
      if (!SynchronousMode)
        throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
      FLastSyncError = 0;
      if (!CreateSymLink(LinkPath, TargetPath))
        throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
    }

    public System.Boolean CreateHardLink(System.String LinkPath, System.String TargetPath)
    {
      System.Boolean result;
      if (!Active)
      {
        DoError(6, "SFTP component not connected");
        return false;
      }
      result = true;
      // Hard links need version 5 or higher. Below that, the method returns false without sending
      // anything, without DoError and without touching FLastSyncError. Version 5 qualifies here,
      // though CreateSymLink uses SendLink only above 5.
      if (FSFTPVersion < 5)
      {
        result = false;
        return result;
      }
      // false selects a hard link in the same SendLink request that CreateSymLink uses with true.
      SendLink(EncodeString(LinkPath), EncodeString(TargetPath), false);
      if (SynchronousMode)
      {
        FSyncRequest = SBSftpCommon.TElSftpOperation.soCreateHardLink;
        while (FSyncRequestComplete != FSyncRequest)
        {
          if (!FMessageLoop())
            break;
          SBThreading.__Global.Sleep(0);
        }
        FSyncRequest = SBSftpCommon.TElSftpOperation.soNone;
        FSyncRequestComplete = SBSftpCommon.TElSftpOperation.soNone;
        result = FLastSyncError == 0;
      }
      return result;
    }

    /// <summary>
    /// When the version is too low, CreateHardLink leaves FLastSyncError at the 0 set here, so the
    /// exception raised carries code 0.
    /// </summary>
    public void CreateHardLinkSync(System.String LinkPath, System.String TargetPath)
    {
      if (!SynchronousMode)
        throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
      FLastSyncError = 0;
      if (!CreateHardLink(LinkPath, TargetPath))
        throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
    }

    public System.Boolean RequestAbsolutePath(System.String Path)
    {
      System.Boolean result;
      if (!Active)
      {
        DoError(6, "SFTP component not connected");
        return false;
      }
      result = true;
      // Resolves the path with rcNoCheck and no compose list; RequestAbsolutePathEx lets the
      // caller choose both.
      SendRealPath(EncodeString(Path), SBSftpCommon.TSBSftpRealpathControl.rcNoCheck, null);
      if (SynchronousMode)
      {
        FSyncRequest = SBSftpCommon.TElSftpOperation.soRequestAbsolutePath;
        while (FSyncRequestComplete != FSyncRequest)
        {
          if (!FMessageLoop())
            break;
          SBThreading.__Global.Sleep(0);
        }
        FSyncRequest = SBSftpCommon.TElSftpOperation.soNone;
        FSyncRequestComplete = SBSftpCommon.TElSftpOperation.soNone;
        result = FLastSyncError == 0;
      }
      return result;
    }

    /// <summary>
    /// Returns FLastSyncText, which holds the resolved path after a successful wait.
    /// </summary>
    public System.String RequestAbsolutePathSync(System.String Path)
    {
      System.String result;
      if (!SynchronousMode)
        throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
      FLastSyncError = 0;
      if (RequestAbsolutePath(Path))
        result = FLastSyncText;
      else
        throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
      return result;
    }

    public System.Boolean RequestAbsolutePathEx(System.String Path, SBSftpCommon.TSBSftpRealpathControl Control, SBStringList.TElStringList ComposePath)
    {
      System.Boolean result;
      if (!Active)
      {
        DoError(6, "SFTP component not connected");
        return false;
      }
      result = true;
      // Control and ComposePath are forwarded unchanged to SendRealPath; the wait and the result
      // check match RequestAbsolutePath.
      SendRealPath(EncodeString(Path), Control, ComposePath);
      if (SynchronousMode)
      {
        FSyncRequest = SBSftpCommon.TElSftpOperation.soRequestAbsolutePath;
        while (FSyncRequestComplete != FSyncRequest)
        {
          if (!FMessageLoop())
            break;
          SBThreading.__Global.Sleep(0);
        }
        FSyncRequest = SBSftpCommon.TElSftpOperation.soNone;
        FSyncRequestComplete = SBSftpCommon.TElSftpOperation.soNone;
        result = FLastSyncError == 0;
      }
      return result;
    }

    /// <summary>
    /// Like RequestAbsolutePathSync, returns FLastSyncText on success and throws otherwise.
    /// </summary>
    public System.String RequestAbsolutePathExSync(System.String Path, SBSftpCommon.TSBSftpRealpathControl Control, SBStringList.TElStringList ComposePath)
    {
      System.String result;
      if (!SynchronousMode)
        throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
      FLastSyncError = 0;
      if (RequestAbsolutePathEx(Path, Control, ComposePath))
        result = FLastSyncText;
      else
        throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
      return result;
    }
  }

  
}
