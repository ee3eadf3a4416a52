/*
 * Builds outgoing SFTP request packets and parses three kinds of server reply: extended,
 * attributes and data. Each Send method serializes the current request ID and its arguments, then
 * copies the bytes into FOutBuffer from offset 5. It then calls SendOnTransportLayer, which writes
 * the 4-byte big-endian length and the packet type into bytes 0-4, records a request entry under
 * FCurrentID, sends the packet and advances FCurrentID. The parsers read the request ID from the
 * start of the reply body, pop the matching entry and raise the relevant event. The extended and
 * attributes parsers then copy FSyncRequest into FSyncRequestComplete. A reply that cannot be read
 * leads to error 101 and the closing of both the session and the tunnel.
 */
using System;
using System.IO;

using SBUtils;
using SBSftpCommon;
using SBSSHCommon;
using SBStrUtils;
using SBConstants;
using SBSSHConstants;
using SBSharedResource;
using SBSSHUtils;
using SBPEM;
using SBSSHKeyStorage;
using SBSSHConnection;
using SBX509;
using SBSSHKeyMaterials;
using SBUnicode;
using SBLists;
using SBBaseClasses;
using SBSystem;
using SBDumper;

namespace SBSftp {
using TSBSftpAvailableSpaceEvent = SBSftpCommon.TSBSftpAvailableSpaceEvent;
using TSBSftpRequestInfo = SBSftpCommon.TSBSftpRequestInfo;
using TSBSftpDataEvent = SBSftpCommon.TSBSftpDataEvent;
using TSBSftpFileAttributesEvent = SBSftpCommon.TSBSftpFileAttributesEvent;
using TSBSftpFileHashEvent = SBSftpCommon.TSBSftpFileHashEvent;
using TElSftpFileAttributes = SBSftpCommon.TElSftpFileAttributes;
using TSBSftpFileType = SBSftpCommon.TSBSftpFileType;
using TElSftpOperation = SBSftpCommon.TElSftpOperation;
using TSBSftpStatvfsEvent = SBSftpCommon.TSBSftpStatvfsEvent;
using TElSftpTransferManager = SBSftpCommon.TElSftpTransferManager;
using TElSftpExtendedProperties = SBSftpCommon.TElSftpExtendedProperties;
/// <summary>
///  <para>The class is used to communicate with an SFTP server.</para>
/// </summary>
public partial class TElSftpClient
	: TSBControlBase
{
	/// <summary>
	/// Handles an extended reply whose body P holds a 4-byte request ID followed by
	/// extension-specific data. The reply carries no extension name, so the name is taken from the
	/// popped request entry. Always returns 0, including when the header cannot be read.
	/// </summary>
	protected int /* Integer */ ParseExtendedReply(byte[] P, int Size)
	{
		
		int /* Integer */ Result;
		string ExtType = "";
		TElSftpClient t = this;
		uint reqID;
		TSBSftpRequestInfo req;
		byte[] S = null;
		TElSftpCheckFileReply FileHashReply = null;
		TElSftpSpaceAvailableReply AvailableReply = null;
		TElSftpStatVFSReply VFSReply = null;
		bool ProcessDefault;
		
		try
		{
			FileHashReply = null;
			AvailableReply = null;
			VFSReply = null;
			S = null;
			if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump) SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "ParseExtendedReply", "");
			Result = 0;
			try
			{
				// A body too short to hold the ID ends in the catch below. Unless the default
				// handler rethrows, that path reports error 101 and closes the session.
				reqID = SBSSHUtils.__Global.ReadLength(P, 0, Size);
			}
			catch(Exception E)
			{
				if(SBBaseClasses.__Global.DefaultExceptionHandler(E, t.InternalObjectID)) throw;
				
				t.DoError(101, "Invalid Packet");
				t.DoCloseConnection();
				FTunnelConnection.Close(false);
				return Result;
			}
			t.PopRequest(reqID, out req);
			// An ID with no pending request entry is raised as an exception rather than reported
			// through DoError.
			if (req == null)
				throw EElSFTPError.CreateCode(5, "Invalid request id");
			ExtType = req.ExtType;
			
			// S receives everything after the request ID; for Size 20 it holds 16 bytes.
			SBUtils.__Global.SetLength(ref S, Size - 4);
			SBUtils.__Global.SBMove(P, 4, S, 0, Size - 4);
			// Stays true unless a typed handler runs, and decides whether FOnExtendedReply also
			// receives the raw bytes.
			ProcessDefault = true;
			byte[] extType_sptr = SBUtils.__Global.BytesOfString(ExtType);
			// Typed parsing happens only when the matching event is assigned; otherwise the reply
			// falls through to the generic event.
			if((SBUtils.__Global.CompareContent(extType_sptr, SBSftpCommon.__Global.SSH_EXT_CHECK_FILE_NAME) || SBUtils.__Global.CompareContent(extType_sptr, SBSftpCommon.__Global.SSH_EXT_CHECK_FILE_HANDLE)) && FOnFileHash != null)
			{
				FileHashReply = new TElSftpCheckFileReply();
				try
				{
					FileHashReply.ReplyData = S;
					if(FileHashReply.LoadFromBuffer())
					{
						ProcessDefault = false;
						// This handler can set ProcessDefault back to true so that
						// FOnExtendedReply also gets the raw bytes. The space and statvfs handlers
						// get no such choice.
						FOnFileHash(this, FileHashReply, ref ProcessDefault);
					}
					else
					{
						// On a parse failure ProcessDefault is still true, so after the session is
						// closed the generic handler below still receives the raw bytes.
						t.DoError(101, "Invalid Packet");
						t.DoCloseConnection();
						FTunnelConnection.Close(false);
					}
				}
				finally
				{
					// The reply object is freed as soon as the handler returns, so handlers must
					// copy anything they need from it.
					object ReplyObj = FileHashReply;
					SBUtils.__Global.FreeAndNil(ref ReplyObj);
					FileHashReply = (TElSftpCheckFileReply)ReplyObj;
				}
			}
			else if(SBUtils.__Global.CompareContent(extType_sptr, SBSftpCommon.__Global.SSH_EXT_SPACE_AVAILABLE) && FOnAvailableSpace != null)
			{
				AvailableReply = new TElSftpSpaceAvailableReply();
				try
				{
					AvailableReply.ReplyData = S;
					if(AvailableReply.LoadFromBuffer())
					{
						ProcessDefault = false;
						FOnAvailableSpace(this, AvailableReply);
					}
					else
					{
						t.DoError(101, "Invalid Packet");
						t.DoCloseConnection();
						FTunnelConnection.Close(false);
					}
				}
				finally
				{
					object ReplyObj = AvailableReply;
					SBUtils.__Global.FreeAndNil(ref ReplyObj);
					AvailableReply = (TElSftpSpaceAvailableReply)ReplyObj;
				}
			}
			else if (SBUtils.__Global.CompareContent(extType_sptr, SBSftpCommon.__Global.SSH_EXT_STATVFS) && FOnStatVFS != null)
			{
				VFSReply = new TElSftpStatVFSReply();
				try
				{
					VFSReply.ReplyData = S;
					if(VFSReply.LoadFromBuffer())
					{
						ProcessDefault = false;
						FOnStatVFS(this, VFSReply);
					}
					else
					{
						t.DoError(101, "Invalid Packet");
						t.DoCloseConnection();
						FTunnelConnection.Close(false);
					}
				}
				finally
				{
					object ReplyObj = VFSReply;
					SBUtils.__Global.FreeAndNil(ref ReplyObj);
					VFSReply = (TElSftpStatVFSReply)ReplyObj;
				}
			}

			if (ProcessDefault && FOnExtendedReply != null)
				FOnExtendedReply(this, S);
			
			// Also reached after a typed parse failure, but not for an unknown ID, which throws
			// above.
			FSyncRequestComplete = FSyncRequest;
		}
		finally
		{
			SBUtils.__Global.ReleaseString(ref ExtType);
			SBUtils.__Global.ReleaseArray(ref S);
		}
		return Result;
	}
	
	/// <summary>
	/// Handles an attributes reply made of a 4-byte request ID followed by an ATTRS block. The
	/// block is parsed into a fresh TElSftpFileAttributes that lives only for the FOnFileAttributes
	/// call.
	/// </summary>
	protected void ParseAttrs(byte[] P, int Size)
	{
		TElSftpClient t = this;
		uint reqID;
		TElSftpFileAttributes FileAttrs;
		byte[] S = null;
		
		try
		{
			if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump) SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "ParseAttrs", "");
			FileAttrs = new TElSftpFileAttributes();
			try
			{
				try
				{
					reqID = SBSSHUtils.__Global.ReadLength(P, 0, Size);
					// S is sized to the full Size, but only Size - 4 bytes are copied and passed
					// to ParseFileAttributes; for example, Size 40 gives 36 parsed bytes.
					SBUtils.__Global.SetLength(ref S, Size);
					SBUtils.__Global.SBMove(P, 4, S, 0, Size - 4);
					t.ParseFileAttributes(S, Size - 4, FileAttrs);
				}
				catch(Exception E1)
				{
					// Any read or parse failure ends here. The request entry then stays queued,
					// because PopRequest is only reached on success.
					if(SBBaseClasses.__Global.DefaultExceptionHandler(E1, t.InternalObjectID)) throw;
					
					t.DoError(101, "Invalid Packet");
					t.DoCloseConnection();
					FTunnelConnection.Close(false);
					return;
				}
				TSBSftpRequestInfo req;
				// The popped entry is only freed; its recorded request type is not compared with
				// this reply.
				t.PopRequest(reqID, out req);
				object ReqObj = req;
				SBUtils.__Global.FreeAndNil(ref ReqObj);
				// Handlers must not keep FileAttrs, which the finally block frees right after the
				// call.
				if(FOnFileAttributes != null)
					FOnFileAttributes(this, FileAttrs);
			}
			finally
			{
				object AttrsObj = FileAttrs;
				SBUtils.__Global.FreeAndNil(ref AttrsObj);
			}
			// Not reached on the parse-failure path, which returns early.
			FSyncRequestComplete = FSyncRequest;
		}
		finally{ SBUtils.__Global.ReleaseArray(ref S); }
	}
	
	/// <summary>
	/// Handles a data reply laid out as request ID (4 bytes), data length (4 bytes), then the data.
	/// The data goes to whichever transfer manager claims the request ID.
	/// </summary>
	protected void ParseData(byte[] P, int Size)
	{
		TElSftpClient t = this;
		if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump) SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "ParseData", "Length: " + SBStrUtils.__Global.IntToStr(Size));
		uint reqID, Length;
		try
		{
			reqID = SBSSHUtils.__Global.ReadLength(P, 0, Size);
			Length = SBSSHUtils.__Global.ReadLength(P, 4, Size);
		}
		catch(Exception E)
		{
			if(SBBaseClasses.__Global.DefaultExceptionHandler(E, t.InternalObjectID)) throw;
			
			t.DoError(101, "Invalid Packet");
			t.DoCloseConnection();
			FTunnelConnection.Close(false);
			return;
		}

		// Size < 8 is tested first so the unsigned cast of Size - 8 never wraps. For example, Size
		// 20 allows a Length of up to 12, and Length 13 is rejected.
		if ((Size < 8) || (Length > (uint)(Size - 8)))
		{
			t.DoError(101, "Invalid Packet");
			t.DoCloseConnection();
			FTunnelConnection.Close(false);
			return;
		}

		TSBSftpRequestInfo req;
		// The request entry is freed before the data is dispatched; the transfer managers match on
		// reqID alone.
		t.PopRequest(reqID, out req);
		object ReqObj = req;
		SBUtils.__Global.FreeAndNil(ref ReqObj);
		// The lock is held as a writer so the transfer list cannot change while it is scanned.
		FTransferCS.WaitToWrite();
		try
		{
			for(int i = 0; i <= FTransfers.Count-1; i ++)
			{
				// ProcessData receives the whole packet with data offset 8. The first manager that
				// returns true stops the scan, and data that no manager claims is dropped without
				// error.
				if((FTransfers[i] as TElSftpTransferManager).ProcessData(reqID, P, 8, (int)Length))
					break;
			}
		}
		finally
		{
			FTransferCS.Done();
		}
	}
	
	/// <summary>
	/// Frames a payload that the caller has already placed at FOutBuffer[5..5+Size) and sends it.
	/// Size counts only that payload.
	/// </summary>
	protected void SendOnTransportLayer(int Size, byte PacketType)
	{
		TElSftpClient t = this;
		if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump) SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "SendOnTransportLayer1", "Sending packet: " + SBStrUtils.__Global.IntToStr((int)PacketType));
		// Adds the type byte to the length. For SendFxpInit, Size 4 becomes 5, the header reads 00
		// 00 00 05, and 9 bytes are sent.
		Size ++;
		FOutBuffer[0] = (byte)(Size >> 24);
		FOutBuffer[1] = (byte)((Size >> 16) & 0xff);
		FOutBuffer[2] = (byte)((Size >> 8) & 0xff);
		FOutBuffer[3] = (byte)((Size) & 0xff);
		FOutBuffer[4] = PacketType;
		// The entry is recorded under FCurrentID, the value callers wrote as the payload's request
		// ID, so the increment must follow the send. PushRequest and PopRequest match replies by
		// this ID.
		TSBSftpRequestInfo info = new TSBSftpRequestInfo();
		info.Id = FCurrentID;
		info.Request = PacketType;
		t.PushRequest(info);
		t.DoSend(FOutBuffer, 0, Size + 4);

        // Advances after every packet, including FXP init, whose payload carries a version rather
        // than an ID.
        FCurrentID += 1;
	}
	
	/// <summary>
	/// Variant for packets whose tail sits in a separate buffer. FOutBuffer holds Size header bytes
	/// and Buffer supplies BufferSize more, so the tail is never copied into FOutBuffer.
	/// </summary>
	protected void SendOnTransportLayer(int Size, byte[] Buffer, int StartIndex, int BufferSize, byte PacketType)
	{
		TElSftpClient t = this;
		if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump) SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "SendOnTransportLayer2", "Sending packet: " + SBStrUtils.__Global.IntToStr((int)PacketType));
		Size ++;
		TSBSftpRequestInfo info;
		// The length field covers the type byte, the header payload and the tail. For example,
		// Size 12 and BufferSize 32768 give 13 + 32768 = 32781, with 17 header bytes sent from
		// FOutBuffer.
		int Size2 = Size+BufferSize;
		FOutBuffer[0] = (byte)(Size2 >> 24);
		FOutBuffer[1] = (byte)((Size2 >> 16) & 0xff);
		FOutBuffer[2] = (byte)((Size2 >> 8) & 0xff);
		FOutBuffer[3] = (byte)((Size2) & 0xff);
		FOutBuffer[4] = PacketType;
		info = new TSBSftpRequestInfo();
		info.Id = FCurrentID;
		info.Request = PacketType;
		t.PushRequest(info);
		// With fragmentation disabled both parts go through one DoSend call; otherwise they are
		// sent by two consecutive calls.
		if (__Global.G_DisablePacketFragmentation)
			t.DoSend(FOutBuffer, 0, Size + 4, Buffer, StartIndex, BufferSize);
		else
		{
			t.DoSend(FOutBuffer, 0, Size + 4);
			t.DoSend(Buffer, StartIndex, BufferSize);
		}
		FCurrentID += 1;
	}
	
	/// <summary>
	/// Writes the version word into bytes 5-8 and sends a 4-byte payload of type 1. The highest
	/// enabled bit in FVersions wins: 64 gives 6, 32 gives 5, 16 gives 4, and anything else falls
	/// back to 3. For example, FVersions 48 sends 5.
	/// </summary>
	protected void SendFxpInit()
	{
		TElSftpClient t = this;
		if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump) SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "SendFxpInit", "");
		FOutBuffer[5] = 0;
		FOutBuffer[6] = 0;
		FOutBuffer[7] = 0;
		
		if ((FVersions & 64) == 64)
			FOutBuffer[8] = 6;
		else if ((FVersions & 32) == 32)
			FOutBuffer[8] = 5;
		else if ((FVersions & 16) == 16)
			FOutBuffer[8] = 4;
		else
			FOutBuffer[8] = 3;

		
		t.SendOnTransportLayer(4, 1);
	}
	
	/// <summary>
	/// Builds an open request whose layout is ID, filename, access word, an optional flags word,
	/// then ATTRS. Modes is translated into the access word for the negotiated version. From
	/// version 5 on, a separate flags word is also built from Modes and Access.
	/// </summary>
	protected void SendOpenFile(byte[] Filename, int /* Integer */ Modes, TElSftpFileAttributes Attributes, int /* Integer */ Access)
	{
		TElSftpClient t = this;
		if (SBUtils.__Global.GetTimeLen() != 1u) __Global.TickCounter();

		if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump) SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "SendOpenFile", "File: " + SBStrUtils.__Global.UTF8ToStr(Filename));
		uint AccessUInt32;
		uint Flags;
		AccessUInt32 = (uint) 0;
		Flags = (uint) 0;
		/* SFTP v3 and v4 use a simple bit mask instead of separate flags for these two parameters */
		if (FSFTPVersion < 5u)
		{
			// Below version 5 only the access word is sent and Flags stays 0. Bits 1, 2, 4 and 8
			// copy straight across.
			if ((1 & Modes) == 1)
				AccessUInt32 |= 1u;
			if ((2 & Modes) == 2)
				AccessUInt32 |= 2u;
			if ((4 & Modes) == 4)
				AccessUInt32 |= 4u;
			// Bits 16 and 32 pass only together with bit 8, so Modes 16 alone adds nothing here.
			if ((8 & Modes) == 8)
			{ 
				AccessUInt32 |= 8u;
				if ((16 & Modes) == 16)
					AccessUInt32 |= 16u;

				if ((32 & Modes) == 32)
					AccessUInt32 |= 32u;
			}
			
			// Bit 128 also sets bit 8 in the output, so Modes 128|16 yields 8|16 = 24.
			if ((128 & Modes) == 128)
				AccessUInt32 |= 8u;
			
			// Bit 64 passes only when FVersion equals 16.
			if (FVersion == 16 && (64 & Modes) == 64)
				AccessUInt32 |= 64u;
		}
		else
		{
			// With AutoAdjustDesiredAccess off, Modes is ignored for the access word and
			// DesiredAccess is sent as is.
			if (FExtendedProperties.AutoAdjustDesiredAccess)
			{
				if ((1 & Modes) == 1)
					AccessUInt32 |= 1u;
				if ((2 & Modes) == 2)
					AccessUInt32 |= 2u;
				if ((4 & Modes) == 4)
					AccessUInt32 |= 4u;
			}
			else
				AccessUInt32 = (uint)FExtendedProperties.DesiredAccess;

			/* Flags are also different. */
			if ((128 & Modes) == 128)
			{
				// Exactly one base value is picked, checking 128, then 8, then 16. With 128, the
				// value is 1 if 16 is also set, else 3; with 8 it is 1 if 16 is set, else 0. Bit
				// 16 alone gives 4 and none of them gives 2. The bits below are then ORed on top.
				if ((16 & Modes) == 16)
					Flags = 1u;
				else
					Flags = 3u;
			}
			else if ((8 & Modes) == 8)
			{
				if ((16 & Modes) == 16)
					Flags = 1u;
				else
					Flags = 0u;
			}
			else if ((16 & Modes) == 16)
				Flags = 4u;
			else
				Flags = 2u;
			if ((1 & Access) == 1)
				Flags |= 64u;
			if ((2 & Access) == 2)
				Flags |= 128u;
			if ((4 & Access) == 4)
				Flags |= 256u;

			// Example at version 5: Modes 4 with Access 0 takes base 2, then adds 8, giving 10;
			// Modes 24 gives 1.
			if ((4 & Modes) == 4)
				Flags |= 8u;
			if ((256 & Modes) == 256)
				Flags |= 16u;

			// These three bits are added only from version 6 on.
			if (FSFTPVersion > 5u)
			{
				if ((8 & Access) == 8)
					Flags |= 512u;
				if ((512 & Modes) == 512)
					Flags |= 1024u;
				if ((1024 & Modes) == 1024)
					Flags |= 2048u;
			}
			
			if ((64 & Modes) == 64)
				Flags |= 32u;
		}
		
		/* Filename (string) */
		/* Pflags (u32) */
		/* Attrs (ATTRS)  */
		bool NeedAttrDestroy = false;
		// A null Attributes is replaced by a default set that this method frees after serializing
		// it. A caller-supplied object is kept, but its FileType is overwritten.
		if (Attributes == null)
		{
			NeedAttrDestroy = true;
			SBSftpCommon.__Global.WriteDefaultAttributes(ref Attributes);
		}
		Attributes.FileType = TSBSftpFileType.ftFile;

		// Modes is recorded before the packet goes out, ahead of the request entry that
		// SendOnTransportLayer pushes.
		t.PushOpenRequest(Modes);

		byte[] SendBuffer;

		/* actually send the packet now */
		{
			// FCurrentID is read here and again in SendOnTransportLayer. Nothing advances it in
			// between, so the payload ID matches the recorded entry.
			byte[] tmp1 = SBUtils.__Global.GetBytes32(FCurrentID);
			byte[] tmp2 = SBSSHUtils.__Global.WriteString(Filename, false);
			SendBuffer = SBUtils.__Global.SBConcatArrays(tmp1, tmp2);
			SBUtils.__Global.ReleaseArray(ref tmp1);
			SBUtils.__Global.ReleaseArray(ref tmp2);
			tmp1 = SBUtils.__Global.GetBytes32(AccessUInt32);
			SendBuffer = SBUtils.__Global.SBConcatArrays(SendBuffer, tmp1);
			SBUtils.__Global.ReleaseArray(ref tmp1);
		}
		// From version 5 on, the Flags word follows the access word.
		if (FSFTPVersion >= 5u)
		{
			byte[] tmp1 = SendBuffer;
			byte[] tmp2 = SBUtils.__Global.GetBytes32(Flags);
			SendBuffer = SBUtils.__Global.SBConcatArrays(tmp1, tmp2);
			SBUtils.__Global.ReleaseArray(ref tmp1);
			SBUtils.__Global.ReleaseArray(ref tmp2);
		}
		{
			byte[] tmp1 = SendBuffer;
			byte[] tmp2 = Attributes.SaveToBuffer((int)FSFTPVersion);
			SendBuffer = SBUtils.__Global.SBConcatArrays(tmp1, tmp2);
			SBUtils.__Global.ReleaseArray(ref tmp1);
			SBUtils.__Global.ReleaseArray(ref tmp2);
		}

		if (NeedAttrDestroy)
		{
			object AttrsObj = Attributes;
			SBUtils.__Global.FreeAndNil(ref AttrsObj);
			Attributes = (TElSftpFileAttributes)AttrsObj;
		}

		{
			int Result;
			// The payload starts at offset 5, leaving bytes 0-4 for the length and type that
			// SendOnTransportLayer writes.
			SBUtils.__Global.SBMove(SendBuffer, 0, FOutBuffer, 5, SendBuffer.Length);
			Result = SendBuffer.Length;
			SBUtils.__Global.ReleaseArray(ref SendBuffer);
			t.SendOnTransportLayer(Result, 3);
		}
	}
	
	/// <summary>
	/// Sends an open-directory request (type 11) carrying the request ID and the path.
	/// </summary>
	protected void SendOpenDir(byte[] Path)
	{
		TElSftpClient t = this;
 
		if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump) SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "SendOpenDir", "Path: " + SBStrUtils.__Global.UTF8ToStr(Path));
		/* Path (string) */
		byte[] SendBuffer;
		{
			byte[] tmp1 = SBUtils.__Global.GetBytes32(FCurrentID);
			byte[] tmp2 = SBSSHUtils.__Global.WriteString(Path, false);
			SendBuffer = SBUtils.__Global.SBConcatArrays(tmp1, tmp2);
			SBUtils.__Global.ReleaseArray(ref tmp1);
			SBUtils.__Global.ReleaseArray(ref tmp2);
		}
		{
			int Result;
			SBUtils.__Global.SBMove(SendBuffer, 0, FOutBuffer, 5, SendBuffer.Length);
			Result = SendBuffer.Length;
			SBUtils.__Global.ReleaseArray(ref SendBuffer);
			t.SendOnTransportLayer(Result, 11);
		}
	}
	
	/// <summary>
	/// Sends a read-directory request (type 12) for a handle the server returned earlier.
	/// </summary>
	protected void SendReadDir(byte[] Handle)
	{
		TElSftpClient t = this;

		/* Handle (string) */
		byte[] SendBuffer;
		{
			byte[] tmp1 = SBUtils.__Global.GetBytes32(FCurrentID);
			byte[] tmp2 = SBSSHUtils.__Global.WriteString(Handle, false);
			SendBuffer = SBUtils.__Global.SBConcatArrays(tmp1, tmp2);
			SBUtils.__Global.ReleaseArray(ref tmp1);
			SBUtils.__Global.ReleaseArray(ref tmp2);
			if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump) SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "SendReadDir", "Handle: " + SBUtils.__Global.BinaryToString(Handle));
		}
		{
			int Result;
			SBUtils.__Global.SBMove(SendBuffer, 0, FOutBuffer, 5, SendBuffer.Length);
			Result = SendBuffer.Length;
			SBUtils.__Global.ReleaseArray(ref SendBuffer);
			t.SendOnTransportLayer(Result, 12);
		} 
	}
	
	/// <summary>
	/// Sends a close request (type 4) for a file or directory handle.
	/// </summary>
	protected void SendClose(byte[] Handle)
	{
		TElSftpClient t = this;

		/* Handle (string) */
		byte[] SendBuffer;
		{
			byte[] tmp1 = SBUtils.__Global.GetBytes32(FCurrentID);
			byte[] tmp2 = SBSSHUtils.__Global.WriteString(Handle, false);
			SendBuffer = SBUtils.__Global.SBConcatArrays(tmp1, tmp2);
			SBUtils.__Global.ReleaseArray(ref tmp1);
			SBUtils.__Global.ReleaseArray(ref tmp2);
			if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump) SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "SendClose", "Handle: " + SBUtils.__Global.BinaryToString(Handle));
		}
		{
			int Result;
			SBUtils.__Global.SBMove(SendBuffer, 0, FOutBuffer, 5, SendBuffer.Length);
			Result = SendBuffer.Length;
			SBUtils.__Global.ReleaseArray(ref SendBuffer);
			t.SendOnTransportLayer(Result, 4);
		}
	}
	
	/// <summary>
	/// Sends a remove request (type 13). CurrentID returns the ID this packet will carry, read
	/// before SendOnTransportLayer advances FCurrentID, so the caller can match the reply.
	/// </summary>
	protected void SendRemoveFile(byte[] Filename, ref uint CurrentID)
	{
		TElSftpClient t = this;
 
		CurrentID = FCurrentID;
		/* Path (string) */
		byte[] SendBuffer;
		{
			byte[] tmp1 = SBUtils.__Global.GetBytes32(FCurrentID);
			byte[] tmp2 = SBSSHUtils.__Global.WriteString(Filename, false);
			SendBuffer = SBUtils.__Global.SBConcatArrays(tmp1, tmp2);
			SBUtils.__Global.ReleaseArray(ref tmp1);
			SBUtils.__Global.ReleaseArray(ref tmp2);
		}
		if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump) SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "SendRemoveFile", "File: " + SBStrUtils.__Global.UTF8ToStr(Filename));
		{
			int Result;
			SBUtils.__Global.SBMove(SendBuffer, 0, FOutBuffer, 5, SendBuffer.Length);
			Result = SendBuffer.Length;
			SBUtils.__Global.ReleaseArray(ref SendBuffer);
			t.SendOnTransportLayer(Result, 13);
		}
	}
	
	/// <summary>
	/// Sends a rename request (type 18) carrying both paths.
	/// </summary>
	protected void SendRenameFile(byte[] OldPath, byte[] NewPath)
	{
		TElSftpClient t = this;
 
		if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump) SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "SendRenameFile", "Old path: " + SBStrUtils.__Global.UTF8ToStr(OldPath) + ", new path: " + SBStrUtils.__Global.UTF8ToStr(NewPath));

		/* OldPath (string) */
		/* NewPath (string) */
		byte[] SendBuffer;
		int Result;
		{
			byte[] tmp1 = SBUtils.__Global.GetBytes32(FCurrentID);
			byte[] tmp2 = SBSSHUtils.__Global.WriteString(OldPath, false);
			byte[] tmp3 = SBSSHUtils.__Global.WriteString(NewPath, false);
			SendBuffer = SBUtils.__Global.SBConcatArrays(tmp1, tmp2, tmp3);
			SBUtils.__Global.ReleaseArray(ref tmp1);
			SBUtils.__Global.ReleaseArray(ref tmp2);
			SBUtils.__Global.ReleaseArray(ref tmp3);
			// Versions 5 and later append RenameFlagsUInt32; version 4 and below send only the two
			// paths.
			if (FSFTPVersion > 4u)
			{
				// SFTP V5b9 and later has a Flags field at the end.
				tmp1 = SendBuffer;
				tmp2 = SBUtils.__Global.GetBytes32(FExtendedProperties.RenameFlagsUInt32);
				SendBuffer = SBUtils.__Global.SBConcatArrays(tmp1, tmp2);
				SBUtils.__Global.ReleaseArray(ref tmp1);
				SBUtils.__Global.ReleaseArray(ref tmp2);
			}
		}
		SBUtils.__Global.SBMove(SendBuffer, 0, FOutBuffer, 5, SendBuffer.Length);
		Result = SendBuffer.Length;
		SBUtils.__Global.ReleaseArray(ref SendBuffer);
		t.SendOnTransportLayer(Result, 18);
	}
	
	/// <summary>
	/// Sends a make-directory request (type 14) with the path and an ATTRS block.
	/// </summary>
	protected void SendMkDir(byte[] Path, TElSftpFileAttributes Attributes)
	{
		TElSftpClient t = this;
		byte[] SendBuffer;
		if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump) SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "SendMkDir", "Path: " + SBStrUtils.__Global.UTF8ToStr(Path));
		/* Path (string) */
		/* Attributes (ATTRS) */
		bool NeedAttrDestroy = false;
		if (Attributes == null)
		{
			NeedAttrDestroy = true;
			SBSftpCommon.__Global.WriteDefaultAttributes(ref Attributes);
		}
		// Above version 3 the type byte is forced to 2 before serialization, which also changes a
		// caller-supplied object.
		if (FSFTPVersion > 3u)
			Attributes.FileTypeByte = 2;
		{
			byte[] tmp1 = SBUtils.__Global.GetBytes32(FCurrentID);
			byte[] tmp2 = SBSSHUtils.__Global.WriteString(Path, false);
			byte[] tmp3 = Attributes.SaveToBuffer((int)FSFTPVersion);
			SendBuffer = SBUtils.__Global.SBConcatArrays(tmp1, tmp2, tmp3);
			SBUtils.__Global.ReleaseArray(ref tmp1);
			SBUtils.__Global.ReleaseArray(ref tmp2);
			SBUtils.__Global.ReleaseArray(ref tmp3);
		}
		SBUtils.__Global.SBMove(SendBuffer, 0, FOutBuffer, 5, SendBuffer.Length);
		// A default attribute set can be freed here because its serialized bytes are already in
		// FOutBuffer.
		if (NeedAttrDestroy)
		{
			object AttrsObj = Attributes;
			SBUtils.__Global.FreeAndNil(ref AttrsObj);
			Attributes = (TElSftpFileAttributes)AttrsObj;
		}
		{
			int Result = SendBuffer.Length;
			SBUtils.__Global.ReleaseArray(ref SendBuffer);
			t.SendOnTransportLayer(Result, 14);
		}
	}
	
	/// <summary>
	/// Sends a remove-directory request (type 15).
	/// </summary>
	protected void SendRmDir(byte[] Path)
	{
		TElSftpClient t = this;
 
		/* Path (string) */
		byte[] SendBuffer;
		{
			byte[] tmp1 = SBUtils.__Global.GetBytes32(FCurrentID);
			byte[] tmp2 = SBSSHUtils.__Global.WriteString(Path, false);
			SendBuffer = SBUtils.__Global.SBConcatArrays(tmp1, tmp2);
			SBUtils.__Global.ReleaseArray(ref tmp1);
			SBUtils.__Global.ReleaseArray(ref tmp2);
		}
		if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump) SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "SendRmDir", "Path: " + SBStrUtils.__Global.UTF8ToStr(Path));
		{
			int Result;
			SBUtils.__Global.SBMove(SendBuffer, 0, FOutBuffer, 5, SendBuffer.Length);
			Result = SendBuffer.Length;
			SBUtils.__Global.ReleaseArray(ref SendBuffer);
			t.SendOnTransportLayer(Result, 15);
		}
	}
	
	/// <summary>
	/// Sends a stat request (type 17). Above version 3, a 4-byte attribute mask from
	/// RequestAttributesByVersion follows the path.
	/// </summary>
	protected void SendStat(byte[] Path)
	{
		TElSftpClient t = this;

		/* Path (string) */
		byte[] SendBuffer;
		{
			byte[] tmp1 = SBUtils.__Global.GetBytes32(FCurrentID);
			byte[] tmp2 = SBSSHUtils.__Global.WriteString(Path, false);
			if (FSFTPVersion > 3u)
			{
				byte[] tmp3 = SBUtils.__Global.GetBytes32(FExtendedProperties.RequestAttributesByVersion((int)FSFTPVersion));
				SendBuffer = SBUtils.__Global.SBConcatArrays(tmp1, tmp2, tmp3);
				SBUtils.__Global.ReleaseArray(ref tmp3);
			}
			else
				SendBuffer = SBUtils.__Global.SBConcatArrays(tmp1, tmp2);
			SBUtils.__Global.ReleaseArray(ref tmp1);
			SBUtils.__Global.ReleaseArray(ref tmp2);
		}
		if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump) SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "SendStat", "Path: " + SBStrUtils.__Global.UTF8ToStr(Path));
		{
			int Result;
			SBUtils.__Global.SBMove(SendBuffer, 0, FOutBuffer, 5, SendBuffer.Length);
			Result = SendBuffer.Length;
			SBUtils.__Global.ReleaseArray(ref SendBuffer);
			t.SendOnTransportLayer(Result, 17);
		}

 
	}
	
	/// <summary>
	/// Same layout and version rule as SendStat, but with packet type 7.
	/// </summary>
	protected void SendLStat(byte[] Path)
	{
		TElSftpClient t = this;
		
		/* Path (string) */
		byte[] SendBuffer;
		{
			byte[] tmp1 = SBUtils.__Global.GetBytes32(FCurrentID);
			byte[] tmp2 = SBSSHUtils.__Global.WriteString(Path, false);
			if (FSFTPVersion > 3u)
			{
				byte[] tmp3 = SBUtils.__Global.GetBytes32(FExtendedProperties.RequestAttributesByVersion((int)FSFTPVersion));
				SendBuffer = SBUtils.__Global.SBConcatArrays(tmp1, tmp2, tmp3);
				SBUtils.__Global.ReleaseArray(ref tmp3);
			}
			else
				SendBuffer = SBUtils.__Global.SBConcatArrays(tmp1, tmp2);
			SBUtils.__Global.ReleaseArray(ref tmp1);
			SBUtils.__Global.ReleaseArray(ref tmp2);
		}
		if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump) SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID, "SFTP", "SBSftp", "TElSFTPClient", "SendLStat", "Path: " + SBStrUtils.__Global.UTF8ToStr(Path));
		{
			int Result;
			SBUtils.__Global.SBMove(SendBuffer, 0, FOutBuffer, 5, SendBuffer.Length);
			Result = SendBuffer.Length;
			SBUtils.__Global.ReleaseArray(ref SendBuffer);
			t.SendOnTransportLayer(Result, 7);
		}
	}
}

}
