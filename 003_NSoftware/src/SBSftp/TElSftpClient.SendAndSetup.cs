/*
 * Builds SFTP request packets, sets up and resets the client session, and performs synchronous
 * reads. Each Send method encodes FCurrentID followed by its request fields into a byte array. It
 * copies that array into FOutBuffer at offset 5 and passes the payload length and request type
 * byte to SendOnTransportLayer. Reset (called by OpenInternal before the init packet) clears the
 * shared request lists, ID counter, buffers and sync state that the Send methods and Read depend
 * on. Read drives a transfer manager and, in synchronous mode, loops on FMessageLoop until
 * FSyncRequestComplete equals FSyncRequest.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using SBUtils;
using SBStrUtils;
using SBConstants;
using SBSSHKeyStorage;
using SBSSHCommon;
using SBPublicKeyCrypto;
using SBSSHConstants;
using SBSSHKeyUtils;
using SBSftpCommon;

namespace SBSftp {
public partial class TElSftpClient  : SBBaseClasses.TSBControlBase {
	/// <summary>
	/// Sends FSTAT for an open handle: request ID, then the length-prefixed handle, then, only when
	/// FSFTPVersion is above 3, a 32-bit attribute-request word that FExtendedProperties chooses
	/// for that version. Example: a 6-byte handle gives 4 + (4 + 6) = 14 bytes on version 3 and 18
	/// bytes on version 4 or later.
	/// </summary>
	protected void SendFStat(byte[] Handle)
    {
        byte[] Req, Tmp, Tmp2;
        int QueueLen;

        Tmp = SBUtils.__Global.GetBytes32(FCurrentID);
        Tmp2 = SBSSHUtils.__Global.WriteString(Handle, false);
        if (this.FSFTPVersion > 3)
        {
            byte[] Tmp3 = SBUtils.__Global.GetBytes32(this.FExtendedProperties.RequestAttributesByVersion((int)this.FSFTPVersion));
            Req = SBUtils.__Global.SBConcatArrays(Tmp, Tmp2, Tmp3);
            SBUtils.__Global.ReleaseArray(ref Tmp3);
        }
        else
        {   
            Req = SBUtils.__Global.SBConcatArrays(Tmp, Tmp2);
        }

        SBUtils.__Global.ReleaseArray(ref Tmp);
        SBUtils.__Global.ReleaseArray(ref Tmp2);
        // Logging is skipped entirely unless a dumper exists and its level is not ddlOff, so the
        // handle is only rendered to text when it will be written.
        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient",
                "SendFStat", "Handle: " + SBUtils.__Global.BinaryToString(Handle));

        // The body starts at offset 5, so the first five bytes of FOutBuffer stay free; SFTP
        // packets begin with a 4-byte length and a 1-byte type, which SendOnTransportLayer gets as
        // QueueLen and the type argument. A null Req copies nothing and sends a zero-length body.
        SBUtils.__Global.SBMove(Req, 0, FOutBuffer, 5, Req == null ? 0 : Req.Length);
        QueueLen = Req == null ? 0 : Req.Length;
        SBUtils.__Global.ReleaseArray(ref Req);
        this.SendOnTransportLayer(QueueLen, (Byte)TSBSftpRequestType.ftSSH_FXP_FSTAT);
    }

    /// <summary>
    /// Sends SETSTAT by path: ID, length-prefixed path, then the attributes serialized by
    /// SaveToBuffer. Because the attribute layout depends on FSFTPVersion, the version has to be
    /// negotiated before this is called.
    /// </summary>
    protected void SendSetStat(byte[] Path, TElSftpFileAttributes Attributes) {
        byte[] Req, Tmp, Tmp2, Tmp3;
        int QueueLen;

        Tmp = SBUtils.__Global.GetBytes32(FCurrentID);
        Tmp2 = SBSSHUtils.__Global.WriteString(Path, false);
        Tmp3 = Attributes.SaveToBuffer((int)FSFTPVersion);
        Req = SBUtils.__Global.SBConcatArrays(Tmp, Tmp2, Tmp3);
        SBUtils.__Global.ReleaseArray(ref Tmp3);
        SBUtils.__Global.ReleaseArray(ref Tmp);
        SBUtils.__Global.ReleaseArray(ref Tmp2);
        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "SendSetStat", "Path: " + SBStrUtils.__Global.UTF8ToStr(Path));

        SBUtils.__Global.SBMove(Req, 0, FOutBuffer, 5, Req == null ? 0 : Req.Length);
        QueueLen = Req == null ? 0 : Req.Length;
        SBUtils.__Global.ReleaseArray(ref Req);
        this.SendOnTransportLayer(QueueLen, (Byte)TSBSftpRequestType.ftSSH_FXP_SETSTAT);
    }

    /// <summary>
    /// Same layout as SendSetStat, but identifies the file by an open handle and sends FSETSTAT.
    /// </summary>
    protected void SendFSetStat(byte[] Handle, TElSftpFileAttributes Attributes)
    {
        byte[] Req, Tmp, Tmp2, Tmp3;
        int QueueLen;

        Tmp = SBUtils.__Global.GetBytes32(FCurrentID);
        Tmp2 = SBSSHUtils.__Global.WriteString(Handle, false);
        Tmp3 = Attributes.SaveToBuffer((int)FSFTPVersion);
        Req = SBUtils.__Global.SBConcatArrays(Tmp, Tmp2, Tmp3);
        SBUtils.__Global.ReleaseArray(ref Tmp3);
        SBUtils.__Global.ReleaseArray(ref Tmp);
        SBUtils.__Global.ReleaseArray(ref Tmp2);
        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "SendFSetStat", "Handle: " + SBUtils.__Global.BinaryToString(Handle));

        SBUtils.__Global.SBMove(Req, 0, FOutBuffer, 5, Req == null ? 0 : Req.Length);
        QueueLen = Req == null ? 0 : Req.Length;
        SBUtils.__Global.ReleaseArray(ref Req);
        this.SendOnTransportLayer(QueueLen, (Byte)TSBSftpRequestType.ftSSH_FXP_FSETSTAT);
    }


	/// <summary>
	/// READLINK carries only the request ID and the length-prefixed path.
	/// </summary>
	protected void SendReadlink(byte[] Path)
    {
        byte[] Req, Tmp, Tmp2;
        int QueueLen;

        Tmp = SBUtils.__Global.GetBytes32(FCurrentID);
        Tmp2 = SBSSHUtils.__Global.WriteString(Path, false);
        Req = SBUtils.__Global.SBConcatArrays(Tmp, Tmp2);
        SBUtils.__Global.ReleaseArray(ref Tmp);
        SBUtils.__Global.ReleaseArray(ref Tmp2);

        SBUtils.__Global.SBMove(Req, 0, FOutBuffer, 5, Req == null ? 0 : Req.Length);
        QueueLen = Req == null ? 0 : Req.Length;
        
        SBUtils.__Global.ReleaseArray(ref Req);
        this.SendOnTransportLayer(QueueLen, (Byte)TSBSftpRequestType.ftSSH_FXP_READLINK);
    }

    /// <summary>
    /// SYMLINK writes LinkPath first and TargetPath second; the server reads them by position, so
    /// swapping the arguments changes which path becomes the link.
    /// </summary>
    protected void SendSymlink(byte[] LinkPath, byte[] TargetPath)
    {
        byte[] Req, Tmp, Tmp2, Tmp3;
        int QueueLen;

        Tmp = SBUtils.__Global.GetBytes32(FCurrentID);
        Tmp2 = SBSSHUtils.__Global.WriteString(LinkPath, false);
        Tmp3 = SBSSHUtils.__Global.WriteString(TargetPath, false);
        Req = SBUtils.__Global.SBConcatArrays(Tmp, Tmp2, Tmp3);
        SBUtils.__Global.ReleaseArray(ref Tmp3);
        SBUtils.__Global.ReleaseArray(ref Tmp);
        SBUtils.__Global.ReleaseArray(ref Tmp2);

        SBUtils.__Global.SBMove(Req, 0, FOutBuffer, 5, Req == null ? 0 : Req.Length);
        QueueLen = Req == null ? 0 : Req.Length;
        SBUtils.__Global.ReleaseArray(ref Req);
        this.SendOnTransportLayer(QueueLen, (Byte)TSBSftpRequestType.ftSSH_FXP_SYMLINK);
    }

	/// <summary>
	/// LINK carries the new link path, the existing path and a boolean that selects a symbolic or
	/// hard link. All four parts are joined in one SBConcatMultipleArrays call.
	/// </summary>
	protected void SendLink(byte[] NewLinkPath, byte[] ExistingPath, Boolean SymLink)
    {
        byte[] Req, Tmp, Tmp2, Tmp3, Tmp4;
        int QueueLen;

        Tmp = SBUtils.__Global.GetBytes32(FCurrentID);
        Tmp2 = SBSSHUtils.__Global.WriteString(NewLinkPath, false);
        Tmp3 = SBSSHUtils.__Global.WriteString(ExistingPath, false);
        Tmp4 = SBSSHUtils.__Global.WriteBoolean(SymLink);
		Req = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { Tmp, Tmp2, Tmp3, Tmp4 });

		SBUtils.__Global.ReleaseArray(ref Tmp);
		SBUtils.__Global.ReleaseArray(ref Tmp2);
		SBUtils.__Global.ReleaseArray(ref Tmp3);
		SBUtils.__Global.ReleaseArray(ref Tmp4);

        SBUtils.__Global.SBMove(Req,0,FOutBuffer,5,Req == null ? 0 : Req.Length);
        QueueLen = Req == null ? 0 : Req.Length;
        
        SBUtils.__Global.ReleaseArray(ref Req);
        this.SendOnTransportLayer(QueueLen, (Byte)TSBSftpRequestType.ftSSH_FXP_LINK);
    }

	/// <summary>
	/// Sends REALPATH. Up to version 5 the body is only ID and path. Above version 5: if
	/// ComposePath has items, a control byte is appended and then each item as a length-prefixed
	/// string. If ComposePath is empty and Control is not rcNoCheck, only the control byte is
	/// appended. With rcNoCheck and no compose items, nothing is added.
	/// </summary>
	protected void SendRealPath(byte[] Path, TSBSftpRealpathControl Control, SBStringList.TElStringList ComposePath)
    {
        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "SendRealPath", "Path: " + SBStrUtils.__Global.UTF8ToStr(Path));

        byte[] Req, Tmp, Tmp2, Tmp3;
        int QueueLen, Len, I;

        Tmp = SBUtils.__Global.GetBytes32(FCurrentID);
        Tmp2 = SBSSHUtils.__Global.WriteString(Path, false);
        Req = SBUtils.__Global.SBConcatArrays(Tmp, Tmp2);

        SBUtils.__Global.ReleaseArray(ref Tmp);
        SBUtils.__Global.ReleaseArray(ref Tmp2);

        if (FSFTPVersion > 5)
        {
            if (ComposePath != null && ComposePath.Count > 0)
            {
                // Tmp keeps the previous Req so it can be released after the concatenation builds
                // the longer array.
                Tmp = Req;
                Req = SBUtils.__Global.SBConcatArrays(Tmp, SBSftpCommon.__Global.RealPathControlToByte(Control));
                SBUtils.__Global.ReleaseArray(ref Tmp);
                Len = ComposePath.Count - 1;
                // Len is Count - 1 and the loop bound is inclusive. Example: ComposePath ["a",
                // "b"] appends the control byte, then string "a", then string "b", in list order.
                for (I = 0; I <= Len; I++)
                {
                    Tmp = Req;
                    // Each compose element goes through EncodeString, so it follows the client's
                    // encoding settings rather than the raw bytes of Path.
                    Tmp2 = EncodeString(ComposePath[I]);
                    Tmp3 = SBSSHUtils.__Global.WriteString(Tmp2, false);
                    Req = SBUtils.__Global.SBConcatArrays(Tmp, Tmp3);
                    SBUtils.__Global.ReleaseArray(ref Tmp);
                    SBUtils.__Global.ReleaseArray(ref Tmp2);
                    SBUtils.__Global.ReleaseArray(ref Tmp3);
                }
            }
            else if (Control != TSBSftpRealpathControl.rcNoCheck)
            {
                Tmp = Req;
                Req = SBUtils.__Global.SBConcatArrays(Tmp, SBSftpCommon.__Global.RealPathControlToByte(Control));
                SBUtils.__Global.ReleaseArray(ref Tmp);
            }
        }

        SBUtils.__Global.SBMove(Req, 0, FOutBuffer, 5, Req == null ? 0 : Req.Length);
        QueueLen = Req == null ? 0 : Req.Length;
        SBUtils.__Global.ReleaseArray(ref Req);
        this.SendOnTransportLayer(QueueLen, (Byte)TSBSftpRequestType.ftSSH_FXP_REALPATH);
    }

	/// <summary>
	/// CurrentID is set to FCurrentID before anything is sent, so the caller knows the ID of this
	/// WRITE. Req holds only the header: ID, handle, 64-bit Offset and 32-bit Size.
	/// </summary>
	protected void SendWrite(byte[] Handle, long Offset, byte[] Buffer, int StartIndex, int Size, ref uint CurrentID)
    {
		CurrentID = FCurrentID;

		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "SendWrite",
				"Offset: " + SBStrUtils.__Global.IntToStr(Offset) + ", length: " + SBStrUtils.__Global.IntToStr(Size));

		byte[] Req, Tmp, Tmp2, Tmp3, Tmp4;
		int QueueLen;

        Tmp = SBUtils.__Global.GetBytes32(FCurrentID);
        Tmp2 = SBSSHUtils.__Global.WriteString(Handle, false);
        Tmp3 = SBUtils.__Global.GetBytes64(Offset);
        Tmp4 = SBUtils.__Global.GetBytes32((uint)Size);
		Req = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { Tmp, Tmp2, Tmp3, Tmp4 });

		SBUtils.__Global.ReleaseArray(ref Tmp);
		SBUtils.__Global.ReleaseArray(ref Tmp2);
		SBUtils.__Global.ReleaseArray(ref Tmp3);
		SBUtils.__Global.ReleaseArray(ref Tmp4);

        SBUtils.__Global.SBMove(Req,0,FOutBuffer,5,Req == null ? 0 : Req.Length);
        QueueLen = Req == null ? 0 : Req.Length;
        
        SBUtils.__Global.ReleaseArray(ref Req);
        // The data is not copied into Req; Buffer, StartIndex and Size go to a separate
        // SendOnTransportLayer overload that adds the payload after the header.
        this.SendOnTransportLayer(QueueLen, Buffer, StartIndex, Size, (Byte)TSBSftpRequestType.ftSSH_FXP_WRITE);
    }

    /// <summary>
    /// Sends EXTENDED with the extension name as a length-prefixed string. DataBuffer is copied raw
    /// right after it, with no length prefix added here, and a null or empty DataBuffer adds
    /// nothing.
    /// </summary>
    protected void SendExtended(byte[] Extension, byte[] DataBuffer)
    {
		byte[] Req, Tmp, Tmp2;
		uint CurrentID;
		TSBSftpRequestInfo Inf;
		int QueueLen;

		Tmp = SBUtils.__Global.GetBytes32(FCurrentID);
        Tmp2 = SBSSHUtils.__Global.WriteString(Extension, false);
		Req = SBUtils.__Global.SBConcatArrays(Tmp, Tmp2);
		SBUtils.__Global.SBMove(Req, 0, FOutBuffer, 5, Req == null ? 0 : Req.Length);
		if (DataBuffer != null && DataBuffer.Length > 0) {
			SBUtils.__Global.SBMove(DataBuffer, 0, FOutBuffer, 5 + (Req == null ? 0 : Req.Length), DataBuffer == null ? 0 : DataBuffer.Length);
			QueueLen = (Req == null ? 0 : Req.Length) + (DataBuffer == null ? 0 : DataBuffer.Length);
		}
		else
			QueueLen = (Req == null ? 0 : Req.Length);
		SBUtils.__Global.ReleaseArray(ref Req);

		// The ID is captured before sending and used to pop the request record for this call. The
		// record is then pushed back with ExtType set to the extension name, so the stored request
		// names the extension.
		CurrentID = FCurrentID;
		SendOnTransportLayer(QueueLen, (Byte)TSBSftpRequestType.ftSSH_FXP_EXTENDED);
		PopRequest(CurrentID, out Inf);
		Inf.ExtType = SBUtils.__Global.StringOfBytes(Extension);
		PushRequest(Inf);
	}

	/// <summary>
	/// BLOCK layout: ID, handle, 64-bit offset, 64-bit length, then the lock mask after
	/// FileOpenAccessToUInt32 converts it to a 32-bit value.
	/// </summary>
	protected void SendBlock(byte[] Handle, long Offset, long Length, int LockMask)
    {
        byte[] TmpID, TmpHandle, TmpOff, TmpLen;
        byte[] TmpMask;
        uint TmpMask2;

        byte[] Req;
        int QueueLen;

        TmpMask2 = SBSftpCommon.__Global.FileOpenAccessToUInt32(LockMask);
        TmpID = SBUtils.__Global.GetBytes32(FCurrentID);
		TmpHandle = SBSSHUtils.__Global.WriteString(Handle, false);
        TmpOff = SBUtils.__Global.GetBytes64(Offset);
        TmpLen = SBUtils.__Global.GetBytes64(Length);
        TmpMask  = SBUtils.__Global.GetBytes32(TmpMask2);

        Req = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] {TmpID, TmpHandle, TmpOff, TmpLen, TmpMask});
        SBUtils.__Global.ReleaseArray(ref TmpID);
        SBUtils.__Global.ReleaseArray(ref TmpHandle);
        SBUtils.__Global.ReleaseArray(ref TmpOff);
        SBUtils.__Global.ReleaseArray(ref TmpLen);
        SBUtils.__Global.ReleaseArray(ref TmpMask);
        
        SBUtils.__Global.SBMove(Req, 0, FOutBuffer, 5, Req == null ? 0 : Req.Length);
        QueueLen = Req == null ? 0 : Req.Length;
        SBUtils.__Global.ReleaseArray(ref Req);
        this.SendOnTransportLayer(QueueLen, (Byte)TSBSftpRequestType.ftSSH_FXP_BLOCK);
    }
    
    /// <summary>
    /// UNBLOCK has the BLOCK layout without the mask word.
    /// </summary>
    protected void SendUnblock(byte[] Handle, long Offset, long Length)
    {
        byte[] TmpID, TmpHandle, TmpOff, TmpLen;

        byte[] Req;
        int QueueLen;

        TmpID = SBUtils.__Global.GetBytes32(FCurrentID);
        TmpHandle = SBSSHUtils.__Global.WriteString(Handle, false);
        TmpOff = SBUtils.__Global.GetBytes64(Offset);
        TmpLen = SBUtils.__Global.GetBytes64(Length);
        Req = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] {TmpID, TmpHandle, TmpOff, TmpLen});
                
        SBUtils.__Global.ReleaseArray(ref TmpID);
        SBUtils.__Global.ReleaseArray(ref TmpHandle);
        SBUtils.__Global.ReleaseArray(ref TmpOff);
        SBUtils.__Global.ReleaseArray(ref TmpLen);

        SBUtils.__Global.SBMove(Req, 0, FOutBuffer, 5, Req == null ? 0 : Req.Length);
        QueueLen = Req == null ? 0 : Req.Length;
        
        SBUtils.__Global.ReleaseArray(ref Req);
        this.SendOnTransportLayer(QueueLen, (Byte)TSBSftpRequestType.ftSSH_FXP_UNBLOCK);
    }

    /// <summary>
    /// READ header: ID, handle, 64-bit Offset and Size as a 32-bit value. The body is built only
    /// from Handle, Offset and Size.
    /// </summary>
    protected void SendRead(byte[] Handle, long Offset, long ChunkOffset, int Size, uint CurrentDataID)
    {
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "SendRead",
				"Offset: " + SBStrUtils.__Global.IntToStr(Offset) + ", length: " + SBStrUtils.__Global.IntToStr(Size));

		byte[] Req, Tmp, Tmp2, Tmp3, Tmp4;
		int QueueLen;

        Tmp = SBUtils.__Global.GetBytes32(FCurrentID);
        Tmp2 = SBSSHUtils.__Global.WriteString(Handle, false);
        Tmp3 = SBUtils.__Global.GetBytes64(Offset);
        Tmp4 = SBUtils.__Global.GetBytes32((uint)Size);
		Req = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { Tmp, Tmp2, Tmp3, Tmp4 });

		SBUtils.__Global.ReleaseArray(ref Tmp);
		SBUtils.__Global.ReleaseArray(ref Tmp2);
		SBUtils.__Global.ReleaseArray(ref Tmp3);
		SBUtils.__Global.ReleaseArray(ref Tmp4);

        SBUtils.__Global.SBMove(Req, 0, FOutBuffer, 5, Req == null ? 0 : Req.Length);
        QueueLen = Req == null ? 0 : Req.Length;

        SBUtils.__Global.ReleaseArray(ref Req);
        this.SendOnTransportLayer(QueueLen, (Byte)TSBSftpRequestType.ftSSH_FXP_READ);
    }

	/// <summary>
	/// Default message loop: it returns true while the synchronous request is still pending, so
	/// Read keeps waiting, and false once FSyncRequestComplete matches FSyncRequest, which ends the
	/// wait.
	/// </summary>
	protected Boolean IntMessageLoop() {
		return FSyncRequestComplete != FSyncRequest;
	}

	/// <summary>
	/// Reset runs before the init packet so IDs, request lists and buffers from an earlier session
	/// do not carry over. The remote newline convention returns to CRLF for the new session.
	/// </summary>
	protected void OpenInternal()
    {
        this.Reset();
        SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
        FNewLineConvention = SBConstants.__Global.CRLFByteArray;
        this.SendFxpInit();
    }

	/// <summary>
	/// Returns the client to a fresh-session state. It resizes both buffers to FSftpBufferSize,
	/// frees every pending request record and extension attribute, frees the removal manager,
	/// clears open-request and text-handle lists, sets the ID counter to 0 and the selected version
	/// to 1, and clears the spool and transfers.
	/// </summary>
	protected void Reset() {
		int I;

		SBUtils.__Global.SetLength(ref FOutBuffer, this.FSftpBufferSize);
		SBUtils.__Global.SetLength(ref FInBuffer, this.FSftpBufferSize);

		int Index1 = this.FRequests.Count - 1;
		for (I = 0; I <= Index1; I++) {
			object R;
			// FreeAndNil takes an object by ref, so each entry goes through a local; only the
			// local is set to null, and the list itself is emptied afterwards.
			R = (this.FRequests[I] as TSBSftpRequestInfo);
			SBUtils.__Global.FreeAndNil(ref R);
		}
		FRequests.Clear();

		int Index2 = this.FSFTPExt.Count - 1;
		for (I = 0; I <= Index2; I++) {
			((this.FSFTPExt[I] as TSBSftpExtendedAttribute)).Free();
		}
		FSFTPExt.Clear();

		if (this.FRemovalManager != null) {
			// The field is copied to an object local to satisfy FreeAndNil's ref parameter, and
			// the resulting null is written back to FRemovalManager.
			object Manager = this.FRemovalManager;
			SBUtils.__Global.FreeAndNil(ref Manager);
			this.FRemovalManager = (TElSftpRemovalManager)Manager;
		}
		FOpenRequests.Clear();
		FTextHandles.Clear();

		FCurrentID = 0;
		FSelectedVersion = 1;
		// Six of the server-detection flags are cleared here; the others that the constructor sets
		// keep their values across Reset.
		FOpenSSHServer = false;
		FFSecureServer = false;
		FWSFTPServer5OrHigher = false;
		FSSHDServer = false;
		FChaseHPServer = false;
		FGoAnywhere6Server = false;

		FLastReadCount = 0;
		FInBufferIndex = 0;

		SBUtils.__Global.SetLength(ref FDataSpool, 0);
		this.ClearTransfers();

		FLastSyncError = 0;
		FLastSyncComment = "";
		// Making complete equal to requested lets IntMessageLoop return false, so a synchronous
		// wait does not hang on state from before the reset.
		FSyncRequestComplete = FSyncRequest;
	}

	protected void SetTunnel(TElCustomSSHTunnel Tunnel) {
		// Handlers are detached from the old tunnel only when a different tunnel replaces it, so
		// the old tunnel stops calling into this client.
		if ((FTunnel != Tunnel) && (FTunnel != null)) {
			FTunnel.OnOpen -= this.HandleTunnelOpen;
			FTunnel.OnClose -= this.HandleTunnelClose;
			FTunnel.OnError -= this.HandleTunnelError;
		}
		FTunnel = Tunnel;
		if (Tunnel != null) {
			// Removing before adding means assigning the same tunnel twice leaves exactly one
			// subscription for each event rather than two.
			FTunnel.OnOpen -= this.HandleTunnelOpen;
			FTunnel.OnClose -= this.HandleTunnelClose;
			FTunnel.OnError -= this.HandleTunnelError;

			FTunnel.OnOpen += this.HandleTunnelOpen;
			FTunnel.OnClose += this.HandleTunnelClose;
			FTunnel.OnError += this.HandleTunnelError;
			// A subsystem tunnel is always switched to the "sftp" subsystem; other tunnel types
			// are left unchanged.
			if (FTunnel is TElSubsystemSSHTunnel)
				(FTunnel as TElSubsystemSSHTunnel).Subsystem = "sftp";
		}
	}

	protected TElCustomSSHTunnel GetTunnel() {
		TElCustomSSHTunnel Result = FTunnel;
		return Result;
	}

	protected void SetSynchronousMode(Boolean Value) {
		FSynchronousMode = Value;
	}

	protected void SetMessageLoop(TSBSftpMessageLoopEvent Value) {
		// Passing null restores IntMessageLoop, so FMessageLoop is never left null for Read to
		// call.
		if (Value == null) {
			FMessageLoop = this.IntMessageLoop;
		}
		else {
			FMessageLoop = Value;
		}
	}

	protected Boolean GetActive() {
		// Active needs both the FActive flag and a live tunnel connection; losing the connection
		// makes the client inactive even if FActive is still true.
		Boolean Result = FActive && FTunnelConnection != null;
		return Result;
	}

	protected void SetSftpBufferSize(int Value) {
		// The new size is applied only when it differs, the client is inactive and the value
		// exceeds 65535; otherwise it is ignored without an error. Example: 65536 resizes both
		// buffers, 65535 does nothing.
		if ((FSftpBufferSize != Value) && !this.Active && (Value > 65535)) {
			FSftpBufferSize = Value;
			SBUtils.__Global.SetLength(ref FInBuffer, FSftpBufferSize);
			SBUtils.__Global.SetLength(ref FOutBuffer, FSftpBufferSize);
		}
	}

	protected void SetExtendedProperties(TElSftpExtendedProperties Value) {
		// Value is passed to Assign on the existing object instead of replacing the field
		// reference.
		FExtendedProperties.Assign(Value);
	}

	protected void SetNewLineConvention(byte[] Value) {
		// The convention can be set only on protocol version 3 or lower; on later versions the
		// call is ignored.
		if (FSFTPVersion <= 3) {
			FNewLineConvention = Value;
		}
	}

	/// <summary>
	/// Returns -1 when not active, after raising error 6. In asynchronous mode it starts the
	/// transfer and returns 0 without waiting. In synchronous mode it waits for completion and
	/// returns the byte count.
	/// </summary>
	public int Read(byte[] Handle, long Offset, byte[] Buffer, int StartIndex, int Size) {
		int Result = 0;
		TElSftpTransferManager TransferManager = null;
		byte[] TmpBuf = null;
		try {
			FReceivedSize = 0;
			FLastReadCount = 0;
			if (!Active) {
				DoError(6, "SFTP component not connected");
				Result = 0 - 1;
				return Result;
			}
			TransferManager = PrepareTransfer(Handle, Offset, ref Buffer, StartIndex, Size, TSBSftpTransferDirection.tdDownload);
			if (SynchronousMode) {
				// FSyncRequest is set before the transfer starts so completion handlers can mark
				// soRead done; setting it after Run could miss a fast reply.
				FSyncRequest = TElSftpOperation.soRead;
			}
			// The transfer manager runs while FTransferCS is held for writing, and the finally
			// block releases it even if Run throws.
			this.FTransferCS.WaitToWrite();
			try {
				TransferManager.Run();
			}
			finally {
				this.FTransferCS.Done();
			}
			if (SynchronousMode) {
				// The wait ends when the read completes or when FMessageLoop returns false.
				// Sleep(0) yields the thread between polls. Both sync fields are then reset to
				// soNone.
				while (FSyncRequestComplete != FSyncRequest) {
					if (!FMessageLoop()) {
						break;
					}
					SBThreading.__Global.Sleep(0);
				}
				FSyncRequest = TElSftpOperation.soNone;
				FSyncRequestComplete = TElSftpOperation.soNone;
				// FLastReadCount records the raw received size before any text-handle decoding
				// changes the count returned.
				FLastReadCount = (int)FReceivedSize;
				if (!IsTextHandle(Handle)) {
					Result = (int)FReceivedSize;
				}
				else {
					// For text handles the result comes from the decoded cache and not from
					// FReceivedSize. The count is the smaller of Size and the cache length.
					TmpBuf = this.GetDecodedCacheForTextHandle(Handle);
					FReceivedSize = SBUtils.__Global.Min((long)Size, (long)(TmpBuf == null ? 0 : TmpBuf.Length));
					Result = (int)FReceivedSize;
					if (Buffer != null) {
						// Example: a 10-byte cache and Size 4 copy 4 bytes to Buffer, move the
						// remaining 6 to the front and shrink the cache to 6 for the next call.
						SBUtils.__Global.SBMove(TmpBuf, 0, Buffer, StartIndex, (int)FReceivedSize);
						SBUtils.__Global.SBMove(TmpBuf, (int)FReceivedSize, TmpBuf, 0, (int)((TmpBuf == null ? 0 : TmpBuf.Length) - FReceivedSize));
						SBUtils.__Global.SetLength(ref TmpBuf, (int)((TmpBuf == null ? 0 : TmpBuf.Length) - FReceivedSize));
						this.SetDecodedCacheForTextHandle(Handle, TmpBuf);
					}
					else {
						// With no Buffer, the decoded cache is discarded instead of kept.
						this.SetDecodedCacheForTextHandle(Handle, SBUtils.__Global.EmptyArray());
					}
				}
				// A zero-byte result becomes -1 only when FLastSyncError is neither 0 nor 1; with
				// either of those codes, 0 is returned as a normal result.
				if ((Result == 0)) {
					if ((FLastSyncError != 0 && FLastSyncError != 1)) {
						Result = 0 - 1;
					}
				}
			}
		}
		finally {
			SBUtils.__Global.ReleaseArray(ref TmpBuf);
		}
		return Result;
	}

	/// <summary>
	/// Reads without a destination buffer and reports success for any result of 0 or more.
	/// </summary>
	public Boolean Read(byte[] Handle, long Offset, int Size) {
		Boolean Result = this.Read(Handle, Offset, null, 0, Size) >= 0;
		return Result;
	}

	/// <summary>
	/// Fails at once outside synchronous mode. FLastSyncError is cleared first so a thrown error
	/// reflects this read only. A negative result is turned into an exception carrying the last
	/// sync error and comment.
	/// </summary>
	public int ReadSync(byte[] Handle, long Offset, byte[] Buffer, int StartIndex, int Size) {
		int Result;
		if (!this.SynchronousMode) {
			throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
		}
		FLastSyncError = 0;
		Result = this.Read(Handle, Offset, Buffer, StartIndex, Size);
		if (Result < 0) {
			throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
		}
		return Result;
	}

	/// <summary>
	/// Same checks as the buffered ReadSync, but the data is not copied to a caller buffer.
	/// </summary>
	public int ReadSync(byte[] Handle, long Offset, int Size) {
		int Result;
		if (!this.SynchronousMode) {
			throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
		}
		FLastSyncError = 0;
		Result = this.Read(Handle, Offset, null, 0, Size);
		if (Result < 0) {
			throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
		}
		return Result;
	}

	/// <summary>
	/// Sets defaults: 131072-byte in and out buffers, 32256-byte upload and 65536-byte download
	/// blocks, pipeline length 32, and IntMessageLoop as the wait loop. The transfer lock starts
	/// disabled, the local newline comes from Environment.NewLine, and the remote newline is CRLF.
	/// </summary>
	public TElSftpClient(SBBaseClasses.Component AOwner) {
		FSftpBufferSize = 131072;
		SBUtils.__Global.SetLength(ref FOutBuffer, FSftpBufferSize);
		SBUtils.__Global.SetLength(ref FInBuffer, FSftpBufferSize);
		FRequests = new SBLists.ArrayList();
		FOpenRequests = new SBLists.ArrayList();
		FTextHandles = new SBLists.ArrayList();
		FCurrentID = 0;
		FMessageLoop = this.IntMessageLoop;
		FSFTPExt = new SBLists.ArrayList();
		FVersions = 124;
		FActive = false;
		FUseUTF8 = true;
		FUseUTF8OnV3 = false;
		FCustomEncoding = null;
		FRemoteCharset = "";
		FExtendedProperties = new TElSftpExtendedProperties();
		FSelectedVersion = 1;
		FInternalFlag = false;
		FTransfers = new SBLists.ArrayList();
		FUploadBlockSize = 32256;
		FDownloadBlockSize = 65536;
		FPipelineLength = 32;
		FAutoAdjustTransferBlock = true;
		FOpenSSHServer = false;
		FFSecureServer = false;
		FWSFTPServer5OrHigher = false;
		FSSHDServer = false;
		FWinSSHDServer = false;
		FSshlibGlobalscapeServer = false;
		FPlainSshlibServer = false;
		FTitanMFTServer = false;
		FModSftpServer = false;
		FChaseHPServer = false;
		FMaverickServer = false;
		FCrushFTPSSHDServer = false;
		FGoAnywhere6Server = false;
		FTransferCS = new SBSharedResource.TElSharedResource();
		FTransferCS.Enabled = false;
		FSBB3Compatible = true;
		FRemovalManager = null;
		FLocalNewLineConvention = SBUtils.__Global.BytesOfString(System.Environment.NewLine);
		FNewLineConvention = SBConstants.__Global.CRLFByteArray;
		FOperationErrorHandling = SBTypes.TSBOperationErrorHandling.oehTryAllItems;
		FLastReadCount = 0;
		FRemoteEncodingToLocal = null;
		FRemoteEncodingFromLocal = null;
	}

	/// <summary>
	/// Delegates to the main constructor with a null owner.
	/// </summary>
	public TElSftpClient() : this((SBBaseClasses.Component)null) {
	}

}
} // namespace SBSftp
