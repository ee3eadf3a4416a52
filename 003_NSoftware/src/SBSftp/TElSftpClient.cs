/*
 * Part of an SFTP client class that keeps per-connection state: pending request queues, per-handle
 * text-mode caches, active transfer managers and a pending removal manager. Uploads and downloads
 * are delegated to transfer managers built by PrepareTransfer. Their read and write callbacks
 * issue packets through SendRead and SendWrite. Their finish callback reports results through
 * events or, in synchronous mode, by copying FSyncRequest into FSyncRequestComplete. Text-mode
 * data passes through ConvertNewLine, which carries an incomplete newline sequence from one block
 * to the next in a per-handle cache. Tunnel callbacks attach the connection's handlers, then
 * either start the SFTP session or mark the client active.
 */
namespace SBSftp
{
    using System;
    using Array = System.Array;

    public partial class TElSftpClient : SBBaseClasses.TSBControlBase {

    protected byte[] FOutBuffer;
    protected byte[] FInBuffer;
    protected int FInBufferIndex;
    protected SBSSHCommon.TElCustomSSHTunnel FTunnel;
    protected SBSSHCommon.TElSSHTunnelConnection FTunnelConnection;
    /// <summary>
    /// Request records waiting for a reply; PopRequest finds an entry by its Id, so the list is
    /// unordered.
    /// </summary>
    protected SBLists.ArrayList FRequests;
    /// <summary>
    /// FIFO of open modes; PushOpenRequest appends and PopOpenRequest takes index 0, so the oldest
    /// pushed entry is always the one returned.
    /// </summary>
    protected SBLists.ArrayList FOpenRequests;
    /// <summary>
    /// One TSBSftpTextHandleInfo per text-mode handle, found by comparing handle bytes; each holds
    /// the raw cache, the decoded cache and the write offset.
    /// </summary>
    protected SBLists.ArrayList FTextHandles;
    /// <summary>
    /// Live transfer managers; an entry leaves the list in HandleTransferManagerFinish or when
    /// ClearTransfers terminates and frees all of them.
    /// </summary>
    protected SBLists.ArrayList FTransfers;
    protected SBSharedResource.TElSharedResource FTransferCS;
    protected SBTypes.TNotifyEvent FOnOpenConnection;
    protected SBSftpCommon.TSBSftpFileOpenEvent FOnOpenFile;
    protected SBSftpCommon.TSBSftpErrorEvent FOnError;
    protected SBSftpCommon.TSBSftpSuccessEvent FOnSuccess;
    protected SBSftpCommon.TSBSftpDirectoryListingEvent FOnDirectoryListing;
    protected SBSftpCommon.TSBSftpFileAttributesEvent FOnFileAttributes;
    protected SBSftpCommon.TSBSftpDataEvent FOnData;
    protected SBSftpCommon.TSBSftpAbsolutePathEvent FOnAbsolutePath;
    protected SBTypes.TNotifyEvent FOnCloseConnection;
    /// <summary>
    /// Its value just before SendRead is handed back to the transfer manager as the read request's
    /// Id.
    /// </summary>
    protected uint FCurrentID;
    protected short FSelectedVersion;
    /// <summary>
    /// Synchronous completion is signalled by assigning this value to FSyncRequestComplete.
    /// </summary>
    protected SBSftpCommon.TElSftpOperation FSyncRequest;
    protected SBSftpCommon.TElSftpOperation FSyncRequestComplete;
    protected SBSftpCommon.TSBSftpMessageLoopEvent FMessageLoop;
    protected SBSftpCommon.TSBSftpVersionSelectEvent FOnVersionSelect;
    protected SBSftpCommon.TSBSftpAvailableSpaceEvent FOnAvailableSpace;
    protected SBSftpCommon.TSBSftpNameEvent FOnName;
    protected SBSftpCommon.TSBSftpTransferCompletedEvent FOnTransferCompleted;
    protected SBTypes.TSBProgressEvent FOnProgress;
    protected SBSftpCommon.TSBSftpBlockTransferPreparedEvent FOnBlockTransferPrepared;
    protected SBSftpCommon.TSBSftpStatvfsEvent FOnStatVFS;
    protected uint FSFTPVersion;
    protected SBLists.ArrayList FSFTPExt;
    /// <summary>
    /// Server and local newline sequences; an empty or null array is treated as CRLF inside
    /// ConvertNewLine.
    /// </summary>
    protected byte[] FNewLineConvention;
    protected byte[] FLocalNewLineConvention;
    protected SBSftpCommon.TSBSftpDataEvent FOnExtendedReply;
    protected SBSftpCommon.TSBSftpFileHashEvent FOnFileHash;
    protected short FVersions;
    protected short FVersion;
    protected bool FActive;
    protected int FSftpBufferSize;
    protected bool FUseUTF8;
    protected bool FUseUTF8OnV3;
    protected System.Text.Encoding FCustomEncoding;
    protected string FRemoteCharset;
    protected SBChSConv.TPlConverter FRemoteEncodingToLocal;
    protected SBChSConv.TPlConverter FRemoteEncodingFromLocal;
    protected SBSftpCommon.TElSftpExtendedProperties FExtendedProperties;
    protected int FUploadBlockSize;
    protected int FDownloadBlockSize;
    protected long FReceivedSize;
    /// <summary>
    /// Used as the removal queue length only when FAutoAdjustTransferBlock is false.
    /// </summary>
    protected int FPipelineLength;
    protected bool FAutoAdjustTransferBlock;
    protected bool FOpenSSHServer;
    protected bool FFSecureServer;
    protected bool FWSFTPServer5OrHigher;
    protected bool FSSHDServer;
    protected bool FWinSSHDServer;
    protected bool FSshlibGlobalscapeServer;
    protected bool FPlainSshlibServer;
    protected bool FTitanMFTServer;
    protected bool FModSftpServer;
    protected bool FChaseHPServer;
    protected bool FMaverickServer;
    protected bool FCrushFTPSSHDServer;
    protected bool FGoAnywhere6Server;
    protected bool FSBB3Compatible;
    /// <summary>
    /// In FSBB3Compatible mode, download blocks are gathered here and delivered in a single OnData
    /// call at finish; PrepareTransfer empties it for each new transfer.
    /// </summary>
    protected byte[] FDataSpool;
    protected SBSftpCommon.TElSftpRemovalManager FRemovalManager;
    protected SBTypes.TSBOperationErrorHandling FOperationErrorHandling;
    /// <summary>
    /// Results of the last synchronous operation, set by the finish handlers in place of firing
    /// OnError.
    /// </summary>
    protected bool FSynchronousMode;
    protected string FLastSyncComment;
    protected int FLastSyncError;
    protected byte[] FLastSyncHandle;
    protected string FLastSyncText;
    protected int FLastReadCount;
    
    protected int GetSFTPExtCount()
    {
        int Result;
        
        Result = FSFTPExt.Count;
        return Result;
    }
    
    public SBSftpCommon.TSBSftpExtendedAttribute GetSFTPExt(int Index)
    {
        SBSftpCommon.TSBSftpExtendedAttribute Result;
        
        // An index outside 0..Count-1 yields null rather than an exception.
        if ((Index >= 0) & (Index < FSFTPExt.Count))
            Result = FSFTPExt[Index] as SBSftpCommon.TSBSftpExtendedAttribute;
        else
            Result = null;
        return Result;
    }
    
    private byte[] EncodeString(string S)
    {
        byte[] Result;
        
        // The UTF-8 flag, custom encoding and charset converter set by SetRemoteCharset together
        // decide the wire bytes.
        Result = SBSSHCommon.__Global.SSHEncodeString(S, FUseUTF8, FCustomEncoding, FRemoteEncodingFromLocal);
        return Result;
    }
    
    private string DecodeString(byte[] Buf)
    {
        string Result;
        
        Result = SBSSHCommon.__Global.SSHDecodeString(Buf, FUseUTF8, FCustomEncoding, FRemoteEncodingToLocal);
        return Result;
    }
    
    private void PushRequest(SBSftpCommon.TSBSftpRequestInfo Request)
    {
        FRequests.Add(Request);
    }
    
    private void PopRequest(uint Id, out SBSftpCommon.TSBSftpRequestInfo Request)
    {
        Request = null;
        // Linear search by Id; Request stays null when no entry matches.
        for (int i = 0; i < FRequests.Count; i++)
        {
            SBSftpCommon.TSBSftpRequestInfo tempReq;
            
            tempReq = FRequests[i] as SBSftpCommon.TSBSftpRequestInfo;
            if (tempReq.Id == Id)
            {
                Request = tempReq;
                FRequests.Remove(tempReq);
            }
        }
    }
    
    private void PushOpenRequest(int Modes)
    {
        TElSftpClient self = this;
        SBSftpCommon.TSBSftpOpenRequestInfo R;
        
        R = new SBSftpCommon.TSBSftpOpenRequestInfo();
        R.Modes = Modes;
        self.IntPushOpenRequest(R);
    }
    
    private void PopOpenRequest(ref int Modes)
    {
        TElSftpClient self = this;
        SBSftpCommon.TSBSftpOpenRequestInfo R;
        
        // Takes the oldest queued entry; the record is freed after its Modes are read, and Modes
        // becomes 0 when the queue is empty.
        self.IntPopOpenRequest(out R);
        if (R != null)
        {
            Modes = R.Modes;
            object Vartemp_ref_0 = R;
            SBUtils.__Global.FreeAndNil(ref Vartemp_ref_0);
            R = Vartemp_ref_0 as SBSftpCommon.TSBSftpOpenRequestInfo;
        }
        else
            Modes = 0;
    }
    
    private void IntPushOpenRequest(SBSftpCommon.TSBSftpOpenRequestInfo Request)
    {
        FOpenRequests.Add(Request);
    }
    
    private void IntPopOpenRequest(out SBSftpCommon.TSBSftpOpenRequestInfo Request)
    {
        if (FOpenRequests.Count > 0)
        {
            Request = FOpenRequests[0] as SBSftpCommon.TSBSftpOpenRequestInfo;
            FOpenRequests.RemoveAt(0);
        }
        else
            Request = null;
    }
    
    private void AddTextHandleToList(byte[] Handle)
    {
        SBSftpCommon.TSBSftpTextHandleInfo Info;
        
        Info = new SBSftpCommon.TSBSftpTextHandleInfo();
        // The handle bytes are copied, so later changes to the caller's array do not break
        // lookups; the cache starts empty and the write offset at 0.
        Info.Handle = SBUtils.__Global.CloneArray(Handle);
        Info.Cache = SBUtils.__Global.EmptyArray();
        Info.RealOffset = 0;
        FTextHandles.Add(Info);
    }
    
    private void RemoveTextHandleFromList(byte[] Handle)
    {
        int i, Ind;
        SBSftpCommon.TSBSftpTextHandleInfo Info;
        
        Info = null;
        Ind = -1;
        // Finds the first entry whose handle bytes match; nothing happens if the handle is not a
        // text handle.
        for (i = 0; i <= FTextHandles.Count - 1; i++)
        {
            if (SBUtils.__Global.CompareContent(Handle, (FTextHandles[i] as SBSftpCommon.TSBSftpTextHandleInfo).Handle))
            {
                Ind = i;
                Info = FTextHandles[i] as SBSftpCommon.TSBSftpTextHandleInfo;
                break;
            }
        }
        if (Ind >= 0)
        {
            object Vartemp_ref_0 = Info;
            SBUtils.__Global.FreeAndNil(ref Vartemp_ref_0);
            Info = Vartemp_ref_0 as SBSftpCommon.TSBSftpTextHandleInfo;
            FTextHandles.RemoveAt(Ind);
        }
    }
    
    private bool IsTextHandle(byte[] Handle)
    {
        int i;
        bool Result;
        
        Result = false;
        for (i = 0; i <= FTextHandles.Count - 1; i++)
        {
            if (SBUtils.__Global.CompareContent(Handle, (FTextHandles[i] as SBSftpCommon.TSBSftpTextHandleInfo).Handle))
            {
                Result = true;
                break;
            }
        }
        return Result;
    }
    
    private byte[] GetCacheForTextHandle(byte[] Handle)
    {
        int i;
        byte[] Result;
        
        // Returns a copy, so the caller cannot change the stored cache; an unknown handle gives an
        // empty array.
        Result = SBUtils.__Global.EmptyArray();
        for (i = 0; i <= FTextHandles.Count - 1; i++)
        {
            if (SBUtils.__Global.CompareContent(Handle, (FTextHandles[i] as SBSftpCommon.TSBSftpTextHandleInfo).Handle))
            {
                Result = SBUtils.__Global.CloneArray((FTextHandles[i] as SBSftpCommon.TSBSftpTextHandleInfo).Cache);
                break;
            }
        }
        return Result;
    }
    
    private byte[] GetDecodedCacheForTextHandle(byte[] Handle)
    {
        int i;
        byte[] Result;
        
        Result = SBUtils.__Global.EmptyArray();
        for (i = 0; i <= FTextHandles.Count - 1; i++)
        {
            if (SBUtils.__Global.CompareContent(Handle, (FTextHandles[i] as SBSftpCommon.TSBSftpTextHandleInfo).Handle))
            {
                Result = SBUtils.__Global.CloneArray((FTextHandles[i] as SBSftpCommon.TSBSftpTextHandleInfo).DecodedCache);
                break;
            }
        }
        return Result;
    }
    
    private void AppendToTextHandleCache(byte[] Handle, byte[] Buffer, int StartIndex, int Size)
    {
        int i, Len;
        SBSftpCommon.TSBSftpTextHandleInfo Info;
        
        for (i = 0; i <= FTextHandles.Count - 1; i++)
        {
            if (SBUtils.__Global.CompareContent(Handle, (FTextHandles[i] as SBSftpCommon.TSBSftpTextHandleInfo).Handle))
            {
                Info = FTextHandles[i] as SBSftpCommon.TSBSftpTextHandleInfo;
                // Grows the cache by Size and copies Buffer[StartIndex..StartIndex+Size) onto its
                // end; an unknown handle is ignored.
                Len = Info.Cache != null ? (int)(Info.Cache.Length) : (int)(0);
                SBUtils.__Global.SetLength(ref Info.Cache, Len + Size);
                SBUtils.__Global.SBMove(Buffer, StartIndex, Info.Cache, Len, Size);
                break;
            }
        }
    }
    
    private void SetCacheForTextHandle(byte[] Handle, byte[] Cache)
    {
        int i;
        SBSftpCommon.TSBSftpTextHandleInfo Info;
        
        for (i = 0; i <= FTextHandles.Count - 1; i++)
        {
            if (SBUtils.__Global.CompareContent(Handle, (FTextHandles[i] as SBSftpCommon.TSBSftpTextHandleInfo).Handle))
            {
                Info = FTextHandles[i] as SBSftpCommon.TSBSftpTextHandleInfo;
                // The stored cache is replaced by a copy, so the caller may release Cache
                // afterwards.
                Info.Cache = SBUtils.__Global.CloneArray(Cache);
                break;
            }
        }
    }
    
    private void SetDecodedCacheForTextHandle(byte[] Handle, byte[] Decoded)
    {
        int i;
        SBSftpCommon.TSBSftpTextHandleInfo Info;
        
        for (i = 0; i <= FTextHandles.Count - 1; i++)
        {
            if (SBUtils.__Global.CompareContent(Handle, (FTextHandles[i] as SBSftpCommon.TSBSftpTextHandleInfo).Handle))
            {
                Info = FTextHandles[i] as SBSftpCommon.TSBSftpTextHandleInfo;
                Info.DecodedCache = SBUtils.__Global.CloneArray(Decoded);
                break;
            }
        }
    }
    
    private void AppendToTextHandleDecodedCache(byte[] Handle, byte[] Buffer, int StartIndex, int Size)
    {
        int i, Len;
        SBSftpCommon.TSBSftpTextHandleInfo Info;
        
        for (i = 0; i <= FTextHandles.Count - 1; i++)
        {
            if (SBUtils.__Global.CompareContent(Handle, (FTextHandles[i] as SBSftpCommon.TSBSftpTextHandleInfo).Handle))
            {
                Info = FTextHandles[i] as SBSftpCommon.TSBSftpTextHandleInfo;
                // Same growth rule as the raw cache: the old length is kept and Size bytes are
                // appended after it.
                Len = Info.DecodedCache != null ? (int)(Info.DecodedCache.Length) : (int)(0);
                SBUtils.__Global.SetLength(ref Info.DecodedCache, Len + Size);
                SBUtils.__Global.SBMove(Buffer, StartIndex, Info.DecodedCache, Len, Size);
                break;
            }
        }
    }
    
    private long GetRealOffsetForTextHandle(byte[] Handle)
    {
        int i;
        long Result;
        
        // An unknown handle reads as offset 0.
        Result = 0;
        for (i = 0; i <= FTextHandles.Count - 1; i++)
        {
            if (SBUtils.__Global.CompareContent(Handle, (FTextHandles[i] as SBSftpCommon.TSBSftpTextHandleInfo).Handle))
            {
                Result = (FTextHandles[i] as SBSftpCommon.TSBSftpTextHandleInfo).RealOffset;
                break;
            }
        }
        return Result;
    }
    
    private void SetRealOffsetForTextHandle(byte[] Handle, long Value)
    {
        int i;
        
        for (i = 0; i <= FTextHandles.Count - 1; i++)
        {
            if (SBUtils.__Global.CompareContent(Handle, (FTextHandles[i] as SBSftpCommon.TSBSftpTextHandleInfo).Handle))
            {
                (FTextHandles[i] as SBSftpCommon.TSBSftpTextHandleInfo).RealOffset = Value;
                break;
            }
        }
    }
    
    private SBSftpCommon.TElSftpTransferManager PrepareTransfer(byte[] Handle, long Offset, ref byte[] 
        Buffer, int StartIndex, int Size, SBSftpCommon.TSBSftpTransferDirection Direction)
    {
        TElSftpClient self = this;
        int BSize, ReqQ;
        bool TM;
        SBSftpCommon.TElSftpTransferManager Result;
        
        // Text mode is decided by whether the handle was registered in FTextHandles.
        TM = self.IsTextHandle(Handle);
        // Clears data spooled by any earlier transfer so FSBB3Compatible delivery covers this
        // transfer only.
        SBUtils.__Global.SetLength(ref FDataSpool, 0);
        BSize = 0;
        ReqQ = 1;
        // Fills BSize and ReqQ for the direction and mode; ReqQ starts at 1 in case it is left
        // unchanged.
        self.GetEffectiveBlockSize(Direction, TM, ref BSize, ref ReqQ);
        if (FOnBlockTransferPrepared != null)
        {
            FOnBlockTransferPrepared(this, Offset, Size, Direction, TM, ref BSize, ref ReqQ);
            // Whatever the event returns, a text transfer or a queue below 1 is forced to one
            // outstanding request; without the event, the clamp does not run.
            if (TM || (ReqQ < 1))
                ReqQ = 1;
        }
        Result = new SBSftpCommon.TElSftpTransferManager(Handle, Offset, ref Buffer, StartIndex, Size, BSize, ReqQ, Direction, TM);
        Result.OnData += HandleTransferManagerData;
        Result.OnReadRequest += HandleTransferManagerReadRequest;
        Result.OnWriteRequest += HandleTransferManagerWriteRequest;
        Result.OnFinish += HandleTransferManagerFinish;
        Result.OnProgress += HandleTransferManagerProgress;
        // Only text transfers deliver raw bytes to the per-handle cache for later newline
        // conversion.
        if (TM)
            Result.OnASCIIData += HandleTransferManagerASCIIData;
        FTransfers.Add(Result);
        return Result;
    }
    
    private SBSftpCommon.TElSftpRemovalManager PrepareRemoval(SBStringList.TElStringList Filenames
        )
    {
        int qlen;
        SBSftpCommon.TElSftpRemovalManager Result;
        
        // With auto-adjust, certain server-kind flags give a queue of 1 and any other combination
        // gives 8. Example: only FOpenSSHServer set gives 8; FFSecureServer set gives 1.
        if (FAutoAdjustTransferBlock)
        {
            if (FOpenSSHServer && !FChaseHPServer)
                qlen = 8;
            else if (FFSecureServer || FChaseHPServer || FGoAnywhere6Server)
                qlen = 1;
            else
                qlen = 8;
        }
        else
            qlen = FPipelineLength;
        // Stop-on-failure forces one removal at a time, so no further request is in flight after a
        // failure.
        if (FOperationErrorHandling == SBTypes.TSBOperationErrorHandling.oehStopOnFailure)
            qlen = 1;
        Result = new SBSftpCommon.TElSftpRemovalManager(Filenames, qlen);
        Result.OnRemovalRequest += HandleRemovalManagerRemovalRequest;
        Result.OnFinish += HandleRemovalManagerFinish;
        Result.OnProgress += HandleRemovalManagerProgress;
        return Result;
    }
    
    private void HandleTransferManagerData(object Sender, byte[] Buffer)
    {
        // Compatible mode appends each block to FDataSpool; otherwise every block goes straight to
        // OnData.
        if (FSBB3Compatible)
        {
            int SZ;
            
            SZ = FDataSpool != null ? (int)(FDataSpool.Length) : (int)(0);
            SBUtils.__Global.SetLength(ref FDataSpool, SZ + (Buffer != null ? (int)(((Array)Buffer).LongLength) : (int)(0)));
            SBUtils.__Global.SBMove(Buffer, 0, FDataSpool, SZ, Buffer != null ? (int)(((Array)Buffer).LongLength) : (int)(0));
        }
        else
        {
            if (FOnData != null)
                FOnData(this, Buffer);
        }
    }
    
    private void HandleTransferManagerASCIIData(object Sender, byte[] Buffer)
    {
        TElSftpClient self = this;
        
        // Raw text bytes are only cached here; conversion and delivery happen in
        // HandleTransferManagerFinish.
        self.AppendToTextHandleCache((Sender as SBSftpCommon.TElSftpTransferManager).Handle, Buffer, 0
            , Buffer != null ? (int)(((Array)Buffer).LongLength) : (int)(0));
    }
    
    private void HandleRemovalManagerFinish(object Sender)
    {
        TElSftpClient self = this;
        SBStringList.TElStringList Errors;
        SBStringList.TElStringList Filenames;
        string Msg;
        string ErrText;
        int Ec = default, i;
        object Vartemp_ref_0;
        
        // In synchronous mode the waiting call is released first, before the result fields are
        // filled in below.
        if (FSynchronousMode)
            FSyncRequestComplete = FSyncRequest;
        Errors = new SBStringList.TElStringList();
        try
        {
            Filenames = new SBStringList.TElStringList();
            try
            {
                // Error texts and filenames are copied out before the manager is freed, and
                // FRemovalManager ends up null.
                Errors.AssignDeep(FRemovalManager.ErrorList);
                Filenames.Assign(FRemovalManager.ErrorFilenames);
                Vartemp_ref_0 = FRemovalManager;
                SBUtils.__Global.FreeAndNil(ref Vartemp_ref_0);
                FRemovalManager = Vartemp_ref_0 as SBSftpCommon.TElSftpRemovalManager;
                // A combined report is built only under try-all-items; with any other mode the
                // success path runs even if errors were recorded.
                if ((Errors.Count > 0) && (FOperationErrorHandling == SBTypes.TSBOperationErrorHandling.oehTryAllItems))
                {
                    Msg = "Failed to remove files:\r\n";
                    Ec = 0;
                    for (i = 0; i <= Errors.Count - 1; i++)
                    {
                        // The error code is stored as the list item's object; after the loop Ec
                        // holds the code of the last failure. Example: two failures give the
                        // header, then two lines "name (error code, text)" joined by CRLF.
                        Ec = (int)(Errors.get_Objects(i));
                        ErrText = Errors[i];
                        if (SBStrUtils.__Global.StringIsEmpty(ErrText))
                            ErrText = "no message";
                        Msg = Msg + Filenames[i] + " (error "
                            + SBStrUtils.__Global.IntToStr(Ec) + ", " + ErrText + ")";
                        if (i != Errors.Count - 1)
                            Msg = Msg + "\r\n";
                    }
                    FLastSyncError = Ec;
                    FLastSyncComment = Msg;
                    FSyncRequestComplete = FSyncRequest;
                    // Synchronous callers read FLastSyncError and FLastSyncComment instead of
                    // receiving OnError.
                    if (!self.SynchronousMode && (FOnError != null))
                        FOnError(this, Ec, Msg);
                }
                else
                    self.DoSuccess(FLastSyncComment);
            }
            finally
            {
                Vartemp_ref_0 = Filenames;
                SBUtils.__Global.FreeAndNil(ref Vartemp_ref_0);
                Filenames = Vartemp_ref_0 as SBStringList.TElStringList;
            }
        }
        finally
        {
            Vartemp_ref_0 = Errors;
            SBUtils.__Global.FreeAndNil(ref Vartemp_ref_0);
            Errors = Vartemp_ref_0 as SBStringList.TElStringList;
        }
    }
    
    private void HandleTransferManagerFinish(object Sender)
    {
        TElSftpClient self = this;
        SBSftpCommon.TSBSftpTransferDirection dir;
        bool tm;
        byte[] h, buf = null, nc = null;
        int err;
        string cmt = default;
        object Vartemp_ref_0;
        
        try
        {
            // All manager state is read into locals before the manager is removed and freed,
            // because the branches below still need it.
            FReceivedSize = (Sender as SBSftpCommon.TElSftpTransferManager).Received;
            dir = (Sender as SBSftpCommon.TElSftpTransferManager).Direction;
            tm = (Sender as SBSftpCommon.TElSftpTransferManager).TextMode;
            h = (Sender as SBSftpCommon.TElSftpTransferManager).Handle;
            err = (Sender as SBSftpCommon.TElSftpTransferManager).LastError;
            cmt = (Sender as SBSftpCommon.TElSftpTransferManager).LastComment;
            FTransfers.Remove(Sender);
            Vartemp_ref_0 = Sender;
            SBUtils.__Global.FreeAndNil(ref Vartemp_ref_0);
            Sender = (object)Vartemp_ref_0;
            // Compatible mode: a download delivers the whole spool, or the converted cache for
            // text, in one OnData call; an upload reports success.
            if (FSBB3Compatible)
            {
                if ((dir == SBSftpCommon.TSBSftpTransferDirection.tdDownload) && (FOnData != null))
                {
                    if (!tm)
                        FOnData(this, FDataSpool);
                    else
                    {
                        // Converts the entire cached text; the tail that could be the start of a
                        // newline stays in the cache for a later call.
                        self.ConvertNewLine(FNewLineConvention, FLocalNewLineConvention, self.GetCacheForTextHandle(h), null, 0, 0, ref buf, ref nc);
                        self.SetCacheForTextHandle(h, nc);
                        if (FOnData != null)
                            FOnData(this, buf);
                    }
                }
                else if (dir == SBSftpCommon.TSBSftpTransferDirection.tdUpload)
                    self.DoSuccess(FLastSyncComment);
                if (FSynchronousMode)
                    FSyncRequestComplete = FSyncRequest;
            }
            else
            {
                // Text downloads are converted once at finish; the converted bytes are also
                // appended to the decoded cache.
                if (tm && (dir == SBSftpCommon.TSBSftpTransferDirection.tdDownload))
                {
                    self.ConvertNewLine(FNewLineConvention, FLocalNewLineConvention, self.GetCacheForTextHandle(h), null, 0, 0, ref buf, ref nc);
                    self.SetCacheForTextHandle(h, nc);
                    self.AppendToTextHandleDecodedCache(h, buf, 0, buf != null ? (int)(((Array)buf).LongLength) : (int)(0));
                    if (FOnData != null)
                        FOnData(this, buf);
                }
                
                // Only a nonzero error overwrites the last sync error and comment, so a success
                // leaves earlier values in place.
                if (err != 0)
                {
                    FLastSyncError = err;
                    FLastSyncComment = cmt;
                }
                
                if (FSynchronousMode)
                    FSyncRequestComplete = FSyncRequest;
                else if (FOnTransferCompleted != null)
                    FOnTransferCompleted(this, (int)FReceivedSize);
            }
        }
        finally
        {
            // The converted buffer and the leftover cache copy are released here on both normal
            // and exceptional exit.
            SBUtils.__Global.ReleaseArray(ref nc);
            SBUtils.__Global.ReleaseArray(ref buf);
            SBUtils.__Global.ReleaseString(ref cmt);
        }
    }
    
    private void HandleTransferManagerProgress(object Sender, long Total, long Current, ref bool
        Cancel)
    {
        // Without a handler, the transfer is never cancelled.
        if (FOnProgress != null)
            FOnProgress(this, Total, Current, ref Cancel);
        else
            Cancel = false;
    }
    
    private void HandleRemovalManagerProgress(object Sender, long Total, long Current, ref bool
        Cancel)
    {
        // Unlike the transfer handler, Cancel is passed through unchanged when no handler is set.
        if (FOnProgress != null)
            FOnProgress(this, Total, Current, ref Cancel);
    }
    
    private void HandleTransferManagerReadRequest(object Sender, byte[] Handle, long Offset, int 
        Size, ref uint Id)
    {
        TElSftpClient self = this;
        
        Id = FCurrentID;
        // Reads Size bytes at Offset for the manager; reply matching relies on the Id captured
        // just above.
        self.SendRead(Handle, Offset, 0, Size, 0);
    }
    
    /// <summary>
    /// For text-mode handles with differing conventions, the converted data can be longer or
    /// shorter than the source. So the write goes to the offset tracked per handle, not to the
    /// caller's Offset. That offset then advances by the converted length.
    /// </summary>
    private void HandleTransferManagerWriteRequest(object Sender, byte[] Handle, byte[] Buffer,
        int StartIndex, long Offset, int Size, ref uint Id, bool Last)
    {
        TElSftpClient self = this;
        byte[] nbuf = null, nc = null;
        
        try
        {
            // When the newline sequences are equal, text data is sent unchanged at the caller's
            // offset, just as binary data is.
            if (((Sender as SBSftpCommon.TElSftpTransferManager).TextMode) && !(SBUtils.__Global.CompareContent(FNewLineConvention, FLocalNewLineConvention)))
            {
                // A partial newline at the block's end is kept in the handle cache and prefixed to
                // the next block.
                self.ConvertNewLine(FLocalNewLineConvention, FNewLineConvention, self.GetCacheForTextHandle(Handle), Buffer, StartIndex, Size, ref nbuf, ref nc);
                self.SetCacheForTextHandle(Handle, nc);
                long ra;
                
                ra = self.GetRealOffsetForTextHandle(Handle);
                self.SendWrite(Handle, ra, nbuf, 0, nbuf != null ? (int)(((Array)nbuf).LongLength) : (int)(0), ref Id);
                self.SetRealOffsetForTextHandle(Handle, ra + (nbuf != null ? (int)(((Array)nbuf).LongLength) : (int)(0)));
            }
            else
                self.SendWrite(Handle, Offset, Buffer, StartIndex, Size, ref Id);
        }
        finally
        {
            SBUtils.__Global.ReleaseArray(ref nbuf);
            SBUtils.__Global.ReleaseArray(ref nc);
        }
    }
    
    private void HandleRemovalManagerRemovalRequest(object Sender, string Name, ref uint Id)
    {
        TElSftpClient self = this;
        
        // The filename is encoded with the connection's string rules before the remove request is
        // sent.
        self.SendRemoveFile(self.EncodeString(Name), ref Id);
    }
    
    private void ClearTransfers()
    {
        int i;
        
        // Each manager is terminated before it is freed, and the list is then emptied.
        for (i = 0; i <= FTransfers.Count - 1; i++)
        {
            (FTransfers[i] as SBSftpCommon.TElSftpTransferManager).Terminate();
            (FTransfers[i] as SBSftpCommon.TElSftpTransferManager).Free();
        }
        FTransfers.Clear();
    }
    
    /// <summary>
    /// Replaces every SrcNewLine in Cache+Buffer with DestNewLine. Bytes at the end that match a
    /// prefix of SrcNewLine go to NewCache rather than Converted.
    /// </summary>
    private void ConvertNewLine(byte[] SrcNewLine, byte[] DestNewLine, byte[] Cache, byte[] Buffer,
        int StartIndex, int Size, ref byte[] Converted, ref byte[] NewCache)
    {
        byte[] snl, dnl, cb = null;
        int snll, dnll, i, j, CachedLen;
        
        try
        {
            snl = SrcNewLine;
            dnl = DestNewLine;
            snll = snl != null ? (int)(((Array)snl).LongLength) : (int)(0);
            dnll = dnl != null ? (int)(((Array)dnl).LongLength) : (int)(0);
            // An empty convention means CRLF on either side.
            if (snll == 0)
            {
                snl = (byte[])SBConstants.__Global.CRLFByteArray;
                snll = 2;
            }
            if (dnll == 0)
            {
                dnl = (byte[])SBConstants.__Global.CRLFByteArray;
                dnll = 2;
            }
            // The cached tail goes first, so a newline split across two blocks is matched whole.
            cb = SBUtils.__Global.CloneArray(Cache);
            CachedLen = cb != null ? (int)(cb.Length) : (int)(0);
            SBUtils.__Global.SetLength(ref cb, CachedLen + Size);
            SBUtils.__Global.SBMove(Buffer, StartIndex, cb, CachedLen, Size);
            Size += CachedLen;
            // Upper bound on output: Size when the output sequence is not longer, Size*dnll/snll
            // when every source byte is part of a newline.
            SBUtils.__Global.SetLength(ref Converted, (int)(SBUtils.__Global.Max((long)(Size), (long)(Size * dnll / snll))));
            i = 0;
            j = 0;
            // Scans only start positions where a full source sequence still fits. Example: CRLF to
            // LF, empty cache, Buffer "a\r\nb\r", Size 5: the loop stops at i=4 with output
            // "a\nb".
            while (i < Size - snll + 1)
            {
                if (SBUtils.__Global.CompareMem(cb, i, snl, 0, snll))
                {
                    SBUtils.__Global.SBMove(dnl, 0, Converted, j, dnll);
                    j += dnll;
                    i += snll;
                }
                else
                {
                    Converted[j] = cb[i];
                    j++;
                    i++;
                }
            }
            int k, ncs;
            
            // ncs bytes remain unscanned; in the example ncs=1 and the single "\r" matches the
            // first byte of CRLF.
            ncs = Size - i;
            SBUtils.__Global.SetLength(ref NewCache, 0);
            if (ncs > 0)
            {
                for (k = 0; k <= ncs - 1; k++)
                {
                    // The first suffix position that matches the start of the source sequence is
                    // saved as the new cache; bytes before it are emitted. In the example NewCache
                    // is "\r" and Converted is "a\nb", length 3.
                    if (SBUtils.__Global.CompareMem(cb, i + k, snl, 0, ncs - k))
                    {
                        SBUtils.__Global.SetLength(ref NewCache, ncs - k);
                        SBUtils.__Global.SBMove(cb, i + k, NewCache, 0, NewCache != null ? (int)(((Array)NewCache).LongLength) : (int)(0));
                        break;
                    }
                    else
                    {
                        Converted[j] = cb[i + k];
                        j++;
                    }
                }
            }
            // Trims the output to the bytes actually written.
            SBUtils.__Global.SetLength(ref Converted, j);
        }
        finally
        {
            SBUtils.__Global.ReleaseArray(ref cb);
        }
    }
    
    private void AdjustServerNewLineConvention()
    {
        // For protocol version 3 or lower the server convention is set to a single LF byte.
        if (FSFTPVersion <= 3)
            FNewLineConvention = SBUtils.__Global.GetByteArrayFromByte(10);
    }
    
    private void SetRemoteCharset(string Value)
    {
        string charset;
        
        charset = Value;
        // An empty charset frees both converters and clears the name; encoding then falls back to
        // the UTF-8 or custom encoding settings.
        if ((charset != null ? charset.Length : 0) == 0)
        {
            if (FRemoteEncodingToLocal != null)
            {
                object Vartemp_ref_0;
                
                Vartemp_ref_0 = FRemoteEncodingToLocal;
                SBUtils.__Global.FreeAndNil(ref Vartemp_ref_0);
                FRemoteEncodingToLocal = Vartemp_ref_0 as SBChSConv.TPlConverter;
                Vartemp_ref_0 = FRemoteEncodingFromLocal;
                SBUtils.__Global.FreeAndNil(ref Vartemp_ref_0);
                FRemoteEncodingFromLocal = Vartemp_ref_0 as SBChSConv.TPlConverter;
            }
            FRemoteCharset = "";
        }
        else
        {
            // Both converters are created together, so checking one is enough; the local side is
            // always "unicode".
            if (FRemoteEncodingToLocal == null)
            {
                FRemoteEncodingToLocal = new SBChSConv.TPlConverter();
                FRemoteEncodingFromLocal = new SBChSConv.TPlConverter();
                FRemoteEncodingToLocal.DstCharsetName = "unicode";
                FRemoteEncodingFromLocal.SrcCharsetName = "unicode";
            }
            FRemoteCharset = Value;
            // Only the remote side of each converter changes when the charset changes.
            FRemoteEncodingToLocal.SrcCharsetName = Value;
            FRemoteEncodingFromLocal.DstCharsetName = Value;
        }
    }

    protected void HandleTunnelOpen(object Sender, 
        SBSSHCommon.TElSSHTunnelConnection TunnelConnection)
    {
        TElSftpClient self = this;

        // The connection is stored as a client tunnel connection, and its data, error and close
        // handlers are attached before any SFTP traffic starts.
        FTunnelConnection = TunnelConnection as SBSSHClient.TElSSHClientTunnelConnection;
        FTunnelConnection.OnData += HandleTunnelConnectionData;
        FTunnelConnection.OnExtendedData += HandleTunnelConnectionExtendedData;
        FTunnelConnection.OnError += HandleTunnelConnectionError;
        FTunnelConnection.OnClose += HandleTunnelConnectionClose;

        // Asynchronous mode starts the session at once. Synchronous mode only marks the client
        // active and fires OnOpenConnection.
        if (!self.SynchronousMode)
            self.OpenInternal();
        else
        {
            FActive = true;
            if (FOnOpenConnection != null)
                FOnOpenConnection(this);
        }
    }

    protected void HandleTunnelClose(object Sender,
        SBSSHCommon.TElSSHTunnelConnection TunnelConnection)
    {
        TElSftpClient self = this;

        self.DoCloseConnection();
    }

    protected void HandleTunnelError(object Sender, int Error, object Data)
    {
        TElSftpClient self = this;

        // The error is reported before the connection is closed, so OnError handlers still see an
        // open client.
        self.DoError(102, "Tunnel Error");
        self.DoCloseConnection();
    }
    }
}
