/*
 * Runs the server side of the SFTP protocol over a transport the caller supplies: OnReceive
 * supplies raw bytes, OnSend carries each reply, and every file-system action is handed to an
 * event handler. GetDataPacket reads one length-prefixed packet into FInBuffer. DispatchDataPacket
 * then picks an sftpParse* method by the type byte, and that method decodes the fields, calls the
 * matching Do* wrapper or event and answers through an sftpSend* builder, which writes the payload
 * at FOutBuffer offset 4 for SendReply to prefix with its length. Parsers branch on
 * FServerVersion, which the INIT exchange, version-select or the ServerVersion setter sets, so
 * INIT is expected first. Open files and directories live in a pool of TSBSftpHandle slots whose
 * index travels to the client as a 4-byte string, and the fields FErrorCode and FComment carry
 * each request's outcome by reference between parsers and handlers.
 */
using System;
using System.IO;
using System.Text;
using SBBaseClasses;
using SBChSConv;
using SBLists;
using SBSharedResource;
using SBSftpCommon;
using SBStringList;
using SBTypes;
using static SBUtils.__Global;
using static SBBaseClasses.__Global;
using static SBSftpCommon.__Global;
using static SBLists.__Global;
using static SBRandom.__Global;
using TSSHUtils = SBSSHUtils.__Global;
using TSSHCommon = SBSSHCommon.__Global;
using TSBUtils = SBUtils.__Global;

namespace SBSftpServer
{
	public partial class TElSFTPServer : TSBControlBase
	{
		/// <summary>
		/// Raised by DoError for framing and negotiation failures; these codes go to the host
		/// program, not to the client.
		/// </summary>
		private TSBSftpErrorEvent FOnError;
		
		/// <summary>
		/// Holds the packet being processed, starting at its type byte (offset 0), request id at
		/// offsets 1 to 4 and fields from offset 5; sized to the 132072-byte packet limit checked
		/// in GetDataPacket.
		/// </summary>
		protected byte[] FInBuffer;
		
		/// <summary>
		/// Reply assembly area: bytes 0 to 3 are filled with the length by SendReply, so every
		/// builder writes its payload from offset 4 and clamps it to 132068 bytes.
		/// </summary>
		protected byte[] FOutBuffer;
		
		/// <summary>
		/// Lock taken for writing by Open and Close around the changes to FActive, FInBufferIndex
		/// and the handle pool.
		/// </summary>
		protected TElSharedResource FSharedResource;
		
		/// <summary>
		/// Reset to 0 by Open, Close and the constructor.
		/// </summary>
		protected int FInBufferIndex;
		
		/// <summary>
		/// Set by Open, cleared by Close and exposed through the Active property.
		/// </summary>
		protected bool FActive;
		
		/// <summary>
		/// True only after a version reply for version 3 or later advertised the versions
		/// extension; sftpParseVersionSelect refuses the request and closes the session when it is
		/// false.
		/// </summary>
		protected bool FVersionSelect;
		
		/// <summary>
		/// Set only when the version reply carried the filename-charset extension (version 6 with a
		/// non-UTF-8 FilenameCharset); sftpParseFilenameTranslationControl answers code 8 while it
		/// is false.
		/// </summary>
		protected bool FFTranslationControl;
		
		/// <summary>
		/// Supported-features extension filled with defaults in the constructor and written into
		/// each version reply for version 3 or later, with its Version set to 1 below protocol 5
		/// and 2 from 5 up.
		/// </summary>
		protected TElSftpSupportedExtension FSupported;
		
		/// <summary>
		/// Newline bytes announced to the client in the version reply; CRLF unless the
		/// NewLineConvention property replaces it.
		/// </summary>
		protected byte[] FNewLineConvention;
		
		/// <summary>
		/// Charset offered in the version reply when the negotiated version is 6; an empty value or
		/// "utf8" suppresses the offer.
		/// </summary>
		protected string FFilenameCharset;
		
		/// <summary>
		/// Charset in effect for file names: "" or "utf8" after negotiation, or FFilenameCharset
		/// once the client turns translation off.
		/// </summary>
		protected string FNegotiatedCharset;
		
		protected bool FFilenameTranslation;
		
		protected TNotifyEvent FOnClose;
		
		/// <summary>
		/// Bit mask of the negotiated version (1 shl version), from versionmapping or the
		/// version-select extension; exposed as Version and passed to OnVersionChange.
		/// </summary>
		protected short FVersion;
		
		/// <summary>
		/// Bit mask of enabled protocol versions, bit n standing for version n; the default 127
		/// enables 0 through 6.
		/// </summary>
		protected short FVersions;
		
		/// <summary>
		/// Vendor-id extension last received from the client; this object owns it and frees the
		/// previous one when a new one arrives and in Destroy.
		/// </summary>
		protected TElSftpVendorIDExtension FClientVendorID;
		
		protected TElSFTPServerBlockEvent FOnBlock;
		
		protected TElSFTPServerUnblockEvent FOnUnblock;
		
		protected TElSFTPServerCloseHandleEvent FOnCloseHandle;
		
		protected TElSFTPServerCreateDirectoryEvent FOnCreateDirectory;
		
		protected TElSFTPServerCreateSymLinkEvent FOnCreateSymLink;
		
		protected TElSFTPServerCreateHardLinkEvent FOnCreateHardLink;
		
		protected TElSFTPServerFindCloseEvent FOnFindClose;
		
		protected TElSFTPServerFindFirstEvent FOnFindFirst;
		
		protected TElSFTPServerFindNextEvent FOnFindNext;
		
		protected TNotifyEvent FOnOpen;

		protected TElSFTPServerOpenFileEvent FOnOpenFile;
		
		protected TElSFTPServerReadEvent FOnReadFile;
		
		protected TElSFTPServerReadSymLinkEvent FOnReadSymLink;
		
		protected TElSFTPServerReceiveEvent FOnReceive;
		
		protected TElSFTPServerRemoveEvent FOnRemove;
		
		protected TElSFTPServerRenameFileEvent FOnRenameFile;
		
		protected TElSFTPServerRequestAbsolutePathEvent FOnRequestAbsolutePath;
		
		protected TElSFTPServerRequestAttributesEvent FOnRequestAttributes;
		
		protected TElSFTPServerRequestAttributes2Event FOnRequestAttributes2;
		
		protected TElSFTPServerSendEvent FOnSend;
		
		protected TElSFTPServerSetAttributesEvent FOnSetAttributes;
		
		protected TElSFTPServerSetAttributes2Event FOnSetAttributes2;
		
		protected TElSFTPServerTextSeekEvent FOnTextSeek;
		
		protected TElSftpServerVersionChangeEvent FOnVersionChange;
		
		protected TElSFTPServerWriteEvent FOnWriteFile;
		
		protected TElSFTPServerExtendedRequestEvent FOnExtendedRequest;
		
		protected TElSFTPServerSendVendorIDEvent FOnSendVendorID;
		
		protected TElSFTPServerRequestFileHashEvent FOnRequestFileHash;
		
		protected TElSFTPServerRequestFileHashByHandleEvent FOnRequestFileHashByHandle;
		
		protected TElSFTPServerRequestAvailableSpaceEvent FOnRequestAvailableSpace;
		
		protected TElSFTPServerRequestStatVFSEvent FonRequestStatVFS;
		
		protected TElSFTPServerRequestHomeDirectoryEvent FOnRequestHomeDirectory;
		
		protected TElSFTPServerCopyRemoteFileEvent FOnCopyRemoteFile;
		
		protected TElSFTPServerCopyRemoteDataEvent FOnCopyRemoteData;	
		
		protected TElSFTPServerReturnPathEvent FOnMakeTempFolder;	
		
		protected TElSFTPServerReturnPathEvent FOnRequestTempFolder;		
		
		/// <summary>
		/// Pool of TSBSftpHandle slots; the list index is the handle number sent to the client, so
		/// slots are reused in place and never reordered.
		/// </summary>
		protected ArrayList FHandles;

		/// <summary>
		/// 64 reusable TElSftpFileInfo objects: READDIR fills up to all of them per reply and FSTAT
		/// uses slot 0 as scratch.
		/// </summary>
		protected ArrayList FFileInfos;

		/// <summary>
		/// Version number from the client's INIT packet; also decides whether NAME replies carry
		/// the end-of-list byte.
		/// </summary>
		protected int FClientVersion;

		/// <summary>
		/// Negotiated version number (0 to 6) that selects the wire layout for attributes, names,
		/// open flags, rename flags and realpath controls.
		/// </summary>
		protected int FServerVersion;

		/// <summary>
		/// Language tag put in STATUS replies when the caller passes an empty one.
		/// </summary>
		protected string FLangTag;

		/// <summary>
		/// Status of the current request; cleared in DispatchDataPacket and passed by reference to
		/// handlers, which set a nonzero value to make the parser answer with a STATUS carrying
		/// that code.
		/// </summary>
		protected int FErrorCode;

		protected string FComment;

		/// <summary>
		/// Chooses UTF-8 for strings in EncodeString and DecodeString; sftpSendFxpVersion and
		/// sftpParseFilenameTranslationControl overwrite it during negotiation.
		/// </summary>
		protected bool FUseUTF8;

		/// <summary>
		/// When true, version 3 and lower sessions also negotiate UTF-8 names instead of leaving
		/// FUseUTF8 false.
		/// </summary>
		protected bool FUseUTF8OnSFTP3;

		/// <summary>
		/// Encoding passed to the SSH string helpers along with FUseUTF8 and the charset
		/// converters.
		/// </summary>
		protected Encoding FCustomEncoding;

		/// <summary>
		/// Name set through SetRemoteCharset; empty means no converters exist.
		/// </summary>
		protected string FRemoteCharset;

		/// <summary>
		/// The two converters are created and freed as a pair by SetRemoteCharset: ToLocal turns
		/// the remote charset into "unicode", FromLocal does the reverse.
		/// </summary>
		protected TPlConverter FRemoteEncodingToLocal;

		protected TPlConverter FRemoteEncodingFromLocal;
				
		/// <summary>
		/// Turns a string into wire bytes with the UTF-8 flag, custom encoding and outbound
		/// converter in effect at the time of the call, so replies sent before and after
		/// negotiation can encode differently.
		/// </summary>
		protected byte[] EncodeString(string S)
		{
			byte[] result;
			result = TSSHCommon.SSHEncodeString(S, FUseUTF8, FCustomEncoding, FRemoteEncodingFromLocal);
			return result;
		}


		/// <summary>
		/// Inverse of EncodeString for strings read from requests, using the inbound converter.
		/// </summary>
		protected string DecodeString(byte[] Buf)
		{
			string result;
			result = TSSHCommon.SSHDecodeString(Buf, FUseUTF8, FCustomEncoding, FRemoteEncodingToLocal);
			return result;
		}
		
		/// <summary>
		/// The Do* methods below each raise their event only when a handler is assigned; with no
		/// handler the ref ErrorCode stays as the caller left it (0 after dispatch), so an
		/// unhandled request is answered as a success.
		/// </summary>
		protected virtual void DoClose()
		{
			if (FOnClose != null)
				FOnClose(this);			
		}

		/// <summary>
		/// Used both for CLOSE of a file handle and by Close for every allocated non-directory
		/// slot.
		/// </summary>
		protected virtual void DoCloseHandle(object Data, ref int ErrorCode, ref string Comment)
		{
			if (FOnCloseHandle != null)
				FOnCloseHandle(this, Data, ref ErrorCode, ref Comment);
		}

		/// <summary>
		/// LockMask arrives here already converted from the wire lock mask by
		/// UInt32ToFileOpenAccess in sftpParseFxpBlock.
		/// </summary>
		protected virtual void DoBlock(object Data, long Offset, long Length, int LockMask, ref int ErrorCode, ref string Comment)
		{
			if (FOnBlock != null)
				FOnBlock(this, Data, Offset, Length, LockMask, ref ErrorCode, ref Comment);
		}

		protected void DoUnblock(object Data, long Offset, long Length, ref int ErrorCode, ref string Comment)
		{
			if (FOnUnblock != null)
				FOnUnblock(this, Data, Offset, Length, ref ErrorCode, ref Comment);
		}

		protected virtual void DoCreateDirectory(string Path, TElSftpFileAttributes Attributes, ref int ErrorCode, ref string Comment)
		{
			if (FOnCreateDirectory != null)
				FOnCreateDirectory(this, Path, Attributes, ref ErrorCode, ref Comment);
		}

		protected virtual void DoCreateHardLink(string NewLinkPath, string ExistingPath, ref int ErrorCode, ref string Comment)
		{
			if (FOnCreateHardLink != null)
				FOnCreateHardLink(this, NewLinkPath, ExistingPath, ref ErrorCode, ref Comment);
		}

		protected virtual void DoCreateSymLink(string LinkPath, string TargetPath, ref int ErrorCode, ref string Comment)
		{
			if (FOnCreateSymLink != null)
				FOnCreateSymLink(this, LinkPath, TargetPath, ref ErrorCode, ref Comment);
		}

		protected virtual void DoFindClose(object Data, ref int ErrorCode, ref string Comment)
		{
			if (FOnFindClose != null)
				FOnFindClose(this, Data, ref ErrorCode, ref Comment);
		}

		protected virtual void DoFindFirst(string Path, ref object Data, TElSftpFileInfo Info, ref int ErrorCode, ref string Comment)
		{
			if (FOnFindFirst != null)
				FOnFindFirst(this, Path, ref Data, Info, ref ErrorCode, ref Comment);
		}

		protected virtual void DoFindNext(object Data, TElSftpFileInfo Info, ref int ErrorCode, ref string Comment)
		{
			if (FOnFindNext != null)
				FOnFindNext(this, Data, Info, ref ErrorCode, ref Comment);
		}

		protected virtual void DoOpen()
		{
			if (FOnOpen != null)
				FOnOpen(this);
		}

		/// <summary>
		/// Modes and Access are the flag sets sftpParseFxpOpen builds from the request;
		/// DesiredAccess is the raw access mask, which stays 0 below version 5. The handler returns
		/// its own per-file object in Data, which the handle slot then keeps.
		/// </summary>
		protected virtual void DoOpenFile(string Path, int Modes, int Access, UInt32 DesiredAccess, TElSftpFileAttributes Attributes,
			ref object Data, ref int ErrorCode, ref string Comment)
		{
			if (FOnOpenFile != null)
				FOnOpenFile(this, Path, Modes, Access, DesiredAccess, Attributes, ref Data, ref ErrorCode, ref Comment);
		}

		/// <summary>
		/// Buffer is FOutBuffer and BufferOffset points just past the DATA header, so the handler
		/// writes file bytes straight into the reply and returns how many it wrote in Read.
		/// </summary>
		protected virtual void DoReadFile(object Data, long Offset, ref byte[] Buffer, int BufferOffset, int Count, ref int Read, 
			ref int ErrorCode, ref string Comment)
		{
			if (FOnReadFile != null)
				FOnReadFile(this, Data, Offset, ref Buffer, BufferOffset, Count, ref Read, ref ErrorCode, ref Comment);
		}

		protected virtual void DoReadSymLink(string Path, TElSftpFileInfo Info, ref int ErrorCode, ref string Comment)
		{
			if (FOnReadSymLink != null)
				FOnReadSymLink(this, Path, Info, ref ErrorCode, ref Comment);
		}

		/// <summary>
		/// The handler copies up to MaxSize bytes into Buffer from index 0 and reports the count in
		/// Written; GetDataPacket treats any short count as a framing error.
		/// </summary>
		protected virtual void DoReceive(ref byte[] Buffer, int MaxSize, ref int Written)
		{
			if (FOnReceive != null)
				FOnReceive(this, ref Buffer, MaxSize, ref Written);
		}

		protected virtual void DoRemove(string Path, ref int ErrorCode, ref string Comment)
		{
			if (FOnRemove != null)
				FOnRemove(this, Path, ref ErrorCode, ref Comment);
		}

		protected virtual void DoRenameFile(string OldPath, string NewPath, int Flags, ref int ErrorCode, ref string Comment)
		{
			if (FOnRenameFile != null)
				FOnRenameFile(this, OldPath, NewPath, Flags, ref ErrorCode, ref Comment);
		}

		/// <summary>
		/// ComposePath is null below version 6; otherwise it holds the extra path parts of the
		/// request, possibly none.
		/// </summary>
		protected virtual void DoRequestAbsolutePath(string Path, ref string AbsolutePath, TSBSftpRealpathControl Control, 
			TElStringList ComposePath, ref int ErrorCode, ref string Comment)
		{
			if (FOnRequestAbsolutePath != null)
				FOnRequestAbsolutePath(this, Path, ref AbsolutePath, Control, ComposePath, ref ErrorCode, ref Comment);
		}      

		protected virtual void DoRequestAttributes(string Path, bool FollowSymLinks, TElSftpFileAttributes Attributes, 
			ref int ErrorCode, ref string Comment)
		{
			if (FOnRequestAttributes != null)
				FOnRequestAttributes(this, Path, FollowSymLinks, Attributes, ref ErrorCode, ref Comment);
		}

		protected virtual void DoRequestAttributes2(object Data, TElSftpFileAttributes Attributes, ref int ErrorCode, ref string Comment)
		{
			if (FOnRequestAttributes2 != null)
				FOnRequestAttributes2(this, Data, Attributes, ref ErrorCode, ref Comment);
		}

		/// <summary>
		/// Offset and Size cover the whole reply including its 4-byte length prefix.
		/// </summary>
		protected virtual void DoSend(byte[] Buffer, int Offset, int Size)
		{
			if (FOnSend != null)
				FOnSend(this, Buffer, Offset, Size);
		}

		protected virtual void DoSetAttributes(string Path, TElSftpFileAttributes Attributes, ref int ErrorCode, ref string Comment)
		{
			if (FOnSetAttributes != null)
				FOnSetAttributes(this, Path, Attributes, ref ErrorCode, ref Comment);
		}

		protected virtual void DoSetAttributes2(object Data, TElSftpFileAttributes Attributes, ref int ErrorCode, ref string Comment)
		{
			if (FOnSetAttributes2 != null)
				FOnSetAttributes2(this, Data, Attributes, ref ErrorCode, ref Comment);
		}

		protected virtual void DoTextSeek(object Data, long LineNumber, ref int ErrorCode, ref string Comment)
		{
			if (FOnTextSeek != null)
				FOnTextSeek(this, Data, LineNumber, ref ErrorCode, ref Comment);
		}

		protected void DoVersionChange(Int16 Version)
		{
			if (FOnVersionChange != null)
				FOnVersionChange(this, Version);
		}

		protected virtual void DoWriteFile(object Data, long Offset, byte[] Buffer, int BufferOffset, int Count, ref int ErrorCode, ref string Comment)
		{
			if (FOnWriteFile != null)
				FOnWriteFile(this, Data, Offset, Buffer, BufferOffset, Count, ref ErrorCode, ref Comment);
		}

		/// <summary>
		/// Response is a MemoryStream whose contents become the extended reply body if ErrorCode
		/// ends at 0.
		/// </summary>
		protected void DoExtendedRequest(string Request, byte[] Buffer, int BufferOffset, int Size, Stream Response, ref int ErrorCode, ref string Comment)
		{
			if (FOnExtendedRequest != null)
				FOnExtendedRequest(this, Request, Buffer, BufferOffset, Size, Response, ref ErrorCode, ref Comment);
		}
		
		/// <summary>
		/// Default language tag for STATUS replies.
		/// </summary>
		protected string LangTag 
		{ 
			get
			{
				return FLangTag;
			}
			set
			{
				FLangTag = value;
			}
		}
		
		/// <summary>
		/// Grows or shrinks the pool to exactly Count slots; slots beyond Count are freed before
		/// the list is truncated, so AllocateHandles(0) releases every handle object.
		/// </summary>
		protected void AllocateHandles(int Count)
		{
			while (FHandles.Count < Count)
				FHandles.Add(new TSBSftpHandle());
			if (FHandles.Count > Count)
			{
				for (int i = Count; i <= FHandles.Count - 1; i++)
				{
					object hi = FHandles[i] as TSBSftpHandle;
					FreeAndNil(ref hi);
				}
				SetArrayListSize(FHandles, Count);
			}
		}
		
		/// <summary>
		/// Returns the first slot whose Allocated flag is false. When none is free the pool grows
		/// by 16 up to 128 and the first new index is returned; for example, with 16 slots all in
		/// use the result is 16 and the pool becomes 32. With 128 slots all in use the result is
		/// -1.
		/// </summary>
		protected int GetNextFreeHandle()
		{
			int result = -1;
			for (int i = 0; i <= FHandles.Count - 1; i++)
				if (!(FHandles[i] as TSBSftpHandle).Allocated)
				{
					result = i;
					break;
				}
			// The slot is not marked allocated here; callers set Allocated only after the handler
			// succeeds, so a failed open leaves the slot free.
			if (result == -1 && FHandles.Count < 128)
			{
				result = FHandles.Count;
				AllocateHandles((int)Min(FHandles.Count + 16, 128));
			}
			return result;
		}
		
		/// <summary>
		/// Encodes the slot index as 4 bytes, most significant first: index 5 becomes 00 00 00 05.
		/// This byte string is what the client must send back as its handle.
		/// </summary>
		protected byte[] HandleToString(int Handle)
		{
			byte[] result = null;
			SetLength(ref result, 4);
			result[0 + 0] = (byte)(Handle >> 24);
			result[0 + 1] = ((byte)(Handle >> 16 & 255));
			result[0 + 2] = ((byte)(Handle >> 8 & 255));
			result[0 + 3] = (byte)(Handle & 255);
			return result;
		}
		
		/// <summary>
		/// A handle is usable only if its index lies inside the pool and the slot is currently
		/// allocated; a closed handle number fails this even though its slot still exists.
		/// </summary>
		protected bool IsValidHandle(int Handle)
		{
			bool result = Handle >= 0 && Handle < FHandles.Count && (FHandles[Handle] as TSBSftpHandle).FAllocated;
			return result;
		}
		
		/// <summary>
		/// Returns null rather than throwing for an out-of-range index.
		/// </summary>
		protected TSBSftpHandle GetHandle(int Index)
		{
			TSBSftpHandle result;
			if (Index < 0 || Index >= FHandles.Count)
				result = null;
			else
			
				result = FHandles[Index] as TSBSftpHandle;
			return result;
		}
		
		/// <summary>
		/// Exposes GetHandle as an indexer, so this[h] is null for an index outside the pool.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Handles")]
		protected TSBSftpHandle this[int Index]
		{
			get
			{
				return GetHandle(Index);
			}
		}
		
		/// <summary>
		/// Resets an entry so data from an earlier listing or stat cannot leak into the next reply;
		/// IncludedAttributes 0 means no attribute fields are serialised.
		/// </summary>
		protected void ClearFileInfo(TElSftpFileInfo Info)
		{
			Info.Name = "";
			Info.LongName = "";
			Info.Attributes.IncludedAttributes = 0;
			Info.Attributes.FileType = TSBSftpFileType.ftUnknown;
		}
		
		/// <summary>
		/// Returns a slot to its empty state, including dropping the handler's Data object
		/// reference and the directory and end-of-listing flags.
		/// </summary>
		protected void ClearHandleInfo(TSBSftpHandle Handle)
		{
			Handle.FAllocated = false;
			Handle.FName = "";
			ClearFileInfo(Handle.FInfo);
			Handle.FInfoUsed = false;
			Handle.FEof = false;
			Handle.FData = null;
			Handle.FDirectory = false;
		}
		
		/// <summary>
		/// Builds an attribute block with no fields: 4 zero bytes of flags, plus a fifth zero type
		/// byte from version 4 on, where the attribute layout carries a file-type byte.
		/// </summary>
		protected virtual byte[] FakeAttrs()
		{
			int i;
			int n;
			if (FServerVersion > 3)
				n = 5;
			else
			
				n = 4;
			byte[] result = new byte[n];
			for (i = 0; i <= n - 1; i++)
				result[0 + i] = (byte) 0;
			return result;
		}
		
		/// <summary>
		/// Serialises the entry's attributes in the layout of the negotiated version.
		/// </summary>
		protected virtual byte[] MakeAttrs(TElSftpFileInfo f)
		{
			byte[] result;
			result = f.Attributes.SaveToBuffer(FServerVersion);
			return result;
		}

		/// <summary>
		/// Copies the bytes from Offset up to the end of the packet into a temporary array and
		/// parses them as attributes; for Size 40 and Offset 20 the block is 20 bytes long.
		/// </summary>
		protected virtual void LoadAttrs(byte[] Buffer, int Offset, int Size, TElSftpFileAttributes Attrs)
		{
			byte[] tmp = null;
			try
			{
				SetLength(ref tmp, Size);
				SBMove(Buffer, Offset, tmp, 0, Size - Offset);
				Attrs.LoadFromBuffer(tmp, Size - Offset, FServerVersion);
			}
			finally
			{
				ReleaseArray(ref tmp);
			}
		}

		/// <summary>
		/// Reads a 4-byte length, then exactly that many bytes into FInBuffer from index 0; Size
		/// receives the payload length. Sizes outside 1 to 132072 or a short read from OnReceive
		/// report error 101 through OnError and return false without touching FInBuffer's contents.
		/// </summary>
		protected virtual bool GetDataPacket(ref byte[] Buffer, ref int Size)
		{
			bool result = false;
			byte[] BlenBuf = null;
			int PacketSize;
			try
			{
				int n = 0;
				SetLength(ref BlenBuf, 4);
				DoReceive(ref BlenBuf, 4, ref n);
				PacketSize = (int)TSSHUtils.ReadLength(BlenBuf, 0, 4);
				if (n != 4)
				{
					DoError(101, "Invalid packet size");
					result = false;
					return result;
				}
				if (PacketSize < 1 || PacketSize > 132072)
				{
					DoError(101, "Invalid packet size");
					result = false;
					return result;
				}
				DoReceive(ref FInBuffer, PacketSize, ref n);
				if (n != PacketSize)
				{
					DoError(101, "Invalid packet size");
					result = false;
					return result;
				}
				Size = PacketSize;
			}
			finally
			{
				ReleaseArray(ref BlenBuf);
			}
			result = true;
			return result;
		}

		/// <summary>
		/// Every request except INIT has a 4-byte id after the type byte, read here so each parser
		/// and the catch block can answer with it.
		/// </summary>
		protected virtual void DispatchDataPacket(int Size)
		{
			UInt32 Id = 0;
			// Cleared per packet so a code left by the previous request cannot leak into this one.
			FErrorCode = 0;
			FComment = "";
			try
			{
				// Type 1 is SSH_FXP_INIT, which has no id; its payload length excludes the type
				// byte.
				if (FInBuffer[0] == 1)
					sftpParseFxpInit(Size - 1);
				else
				{
					Id = TSSHUtils.ReadLength(FInBuffer, 1, Size);
					switch (FInBuffer[0])
					{
						// SFTP packet types: 14 MKDIR, 15 RMDIR, 16 REALPATH, 11 OPENDIR, 12
						// READDIR, 4 CLOSE, 17 STAT (follows links), 7 LSTAT, 8 FSTAT, 9 SETSTAT,
						// 10 FSETSTAT, 18 RENAME, 13 REMOVE, 3 OPEN, 5 READ, 6 WRITE, 19 READLINK,
						// 20 SYMLINK, 21 LINK, 22 BLOCK, 23 UNBLOCK, 200 EXTENDED.
						case 14: sftpParseFxpMkDir(Id, Size); break;
						case 15: sftpParseFxpRmDir(Id, Size); break;
						case 16: sftpParseFxpRealPath(Id, Size); break;
						case 11: sftpParseFxpOpenDir(Id, Size); break;
						case 12: sftpParseFxpReadDir(Id, Size); break;
						case 4: sftpParseFxpClose(Id, Size); break;
						case 17: sftpParseFxpStat(Id, Size, true); break;
						case 7: sftpParseFxpStat(Id, Size, false); break;
						case 8: sftpParseFxpFStat(Id, Size); break;
						case 9: sftpParseFxpSetStat(Id, Size); break;
						case 10: sftpParseFxpFSetStat(Id, Size); break;
						case 18: sftpParseFxpRename(Id, Size); break;
						case 13: sftpParseFxpRemove(Id, Size); break;
						case 3: sftpParseFxpOpen(Id, Size); break;
						case 5: sftpParseFxpRead(Id, Size); break;
						case 6: sftpParseFxpWrite(Id, Size); break;
						case 19: sftpParseFxpReadLink(Id, Size); break;
						case 20: sftpParseFxpSymLink(Id, Size); break;
						case 21: sftpParseFxpLink(Id, Size); break;
						case 22: sftpParseFxpBlock(Id, Size); break;
						case 23: sftpParseFxpUnblock(Id, Size); break;
						case 200: sftpParseFxpExtended(Id, Size); break;
						// Unknown types get status 8, SSH_FX_OP_UNSUPPORTED, so the session
						// continues.
						default: sftpSendFxpStatus(Id, 8, "Unsupported packet type", ""); break;
					}
				}
			}
			catch(Exception E)
			{
				// Exceptions the default handler marks for propagation are rethrown; any other
				// failure while parsing is reported to the client as status 5, SSH_FX_BAD_MESSAGE,
				// using the id if it was read (otherwise 0).
				if (DefaultExceptionHandler(E, InternalObjectID))
					throw;
				sftpSendFxpStatus(Id, 5, "Invalid packet", "");
			}
		}

		/// <summary>
		/// Size counts only the payload already placed at FOutBuffer offset 4; the length prefix is
		/// written in front of it and Size + 4 bytes are passed to OnSend.
		/// </summary>
		protected virtual void SendReply(int Size)
		{
			byte[] lenBuf = GetBytes32((uint)Size);
			try
			{
				SBMove(lenBuf, 0, FOutBuffer, 0, lenBuf == null ? 0 : (int)lenBuf.Length);
				DoSend(FOutBuffer, 0, Size + (lenBuf == null ? 0 : lenBuf.Length));
			}
			finally
			{
				ReleaseArray(ref lenBuf);
			}
		}

		/// <summary>
		/// Raises OnError with a code and text; nothing is sent to the client from here.
		/// </summary>
		protected virtual void DoError(int ErrorCode, string Comment)
		{
			if (FOnError != null)
				FOnError(this, ErrorCode, Comment);
		}

		/// <summary>
		/// The INIT payload is the 4-byte client version read from offset 1; a wrong size is
		/// reported through OnError but the version is still read and answered.
		/// </summary>
		protected virtual void sftpParseFxpInit(int Size)
		{
			if (Size != 4)
				DoError(101, "Invalid packet size");
			FClientVersion = (int)TSSHUtils.ReadLength(FInBuffer, 1, Size + 1);
			sftpSendFxpVersion();
		}

		/// <summary>
		/// The path string sits at offset 5 with a 4-byte length, so it ends at 9 + path length;
		/// anything after that is the version 6 control byte followed by compose-path strings.
		/// </summary>
		protected virtual void sftpParseFxpRealPath(uint id, int Size)
		{
			byte[] ReqBuf = null;
			string sPath = null;
			string sComposeItem = null;
			string sRealPath = null;
			try
			{
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
				sPath = DecodeString(ReqBuf);
				int len = (ReqBuf == null ? 0 : ReqBuf.Length) + 9;
				byte control;
				TElStringList ComposePath;
				// Below version 6 the request has only the path, so control 0 is passed and
				// ComposePath stays null. In version 6 a missing control byte defaults to 1.
				if (FServerVersion > 5)
				{
					control = (byte)1;
					ComposePath = new TElStringList();
					if (len < Size)
					{
						control = FInBuffer[len];
						len++;
						// Each compose item is a length-prefixed string, so the cursor advances by
						// its length plus 4 until the packet end.
						while (len < Size)
						{
							ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, len, Size);
							sComposeItem = DecodeString(ReqBuf);
							int ReqBufLen = ReqBuf == null ? 0 : ReqBuf.Length;
							ComposePath.Add(sComposeItem);
							len += ReqBufLen + 4;
						}
					}
				}
				else
				{
					control = (byte)0;
					ComposePath = null;
				}

				try
				{
					TSBSftpRealpathControl rp_control = ByteToRealPathControl(control);
					DoRequestAbsolutePath(sPath, ref sRealPath, rp_control, ComposePath, ref FErrorCode,
						ref FComment);
					// For the stat-always and stat-if controls the resolved path is also stat'ed
					// (following links) and returned with real attributes.
					if (FErrorCode == 0 &&
						(rp_control == TSBSftpRealpathControl.rcStatAlways || rp_control == TSBSftpRealpathControl.rcStatIf))
					{
						TElSftpFileInfo info = new TElSftpFileInfo();
						try
						{
							int errCode = 0;
							string comment = null;
							DoRequestAttributes(sRealPath, true, info.Attributes, ref errCode, ref comment);
							// A successful stat clears FErrorCode and FComment, since they are
							// overwritten with the stat result.
							if (errCode == 0)
							{
								FErrorCode = errCode;
								FComment = comment;
								info.Name = sRealPath;
								sftpSendFxpName(id, info);
							}
							else
							{
								// Stat-if tolerates a failed stat and returns the name with empty
								// attributes; stat-always turns the stat error into the reply
								// status.
								if (rp_control == TSBSftpRealpathControl.rcStatIf)
									sftpSendFxpName0(id, sRealPath);
								else
								{
									FErrorCode = errCode;
									FComment = comment;
									sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
								}
							}
						}
						finally
						{
							object o = info;
							FreeAndNil(ref o);
							info = (TElSftpFileInfo)o;
						}
					}
					else
					{
						// Without a stat, the name goes back with zeroed attributes from
						// sftpSendFxpName0.
						if (FErrorCode != 0)
							sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
						else
							sftpSendFxpName0(id, sRealPath);
					}
				}
				finally
				{
					if (ComposePath != null)
					{
						object o = ComposePath;
						FreeAndNil(ref o);
						ComposePath = (TElStringList)o;
					}
				}
			}
			finally
			{
				ReleaseArray(ref ReqBuf);
				ReleaseString(ref sPath);
				ReleaseString(ref sComposeItem);
				ReleaseString(ref sRealPath);
			}
		}

		/// <summary>
		/// Serves both STAT and LSTAT; followsym is true for STAT (17) and false for LSTAT (7).
		/// </summary>
		protected virtual void sftpParseFxpStat(uint id, int Size, bool followsym)
		{
			byte[] ReqBuf = null;
			string sPath = null;
			try
			{
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
				sPath = DecodeString(ReqBuf);
				TElSftpFileInfo info = new TElSftpFileInfo();
				try
				{
					DoRequestAttributes(sPath, followsym, info.Attributes, ref FErrorCode, ref FComment);
					if (FErrorCode == 0)
						sftpSendFxpAttrs(id, info);
					else
						sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
				}
				finally
				{
					object o = info;
					FreeAndNil(ref o);
					info = (TElSftpFileInfo)o;
				}
			}
			finally
			{
				ReleaseArray(ref ReqBuf);
				ReleaseString(ref sPath);
			}
		}
		
		/// <summary>
		/// Looks up the handle and asks OnRequestAttributes2 for attributes of the handler's Data,
		/// using the shared FFileInfos[0] as a scratch entry cleared first.
		/// </summary>
		protected virtual void sftpParseFxpFStat(uint id, int Size)
		{
			byte[] ReqBuf = null;
			try
			{
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
				int h = StringToHandle(ReqBuf);
				if (IsValidHandle(h))
				{
					ClearFileInfo(FFileInfos[0] as TElSftpFileInfo);
					TSBSftpHandle handle = this[h];
					DoRequestAttributes2(handle.Data, (FFileInfos[0] as TElSftpFileInfo).Attributes, ref FErrorCode,
						ref FComment);
					if (FErrorCode == 0)
						sftpSendFxpAttrs(id, FFileInfos[0] as TElSftpFileInfo);
					else
						sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
				}
				else
				
					sftpSendFxpStatus(id, 9, FComment, "");
			}
			finally
			{
				ReleaseArray(ref ReqBuf);
			}
		}

		/// <summary>
		/// Reserves a slot and starts a listing through OnFindFirst; the first entry is cached in
		/// the slot because the OPENDIR reply itself carries only the handle.
		/// </summary>
		protected virtual void sftpParseFxpOpenDir(uint id, int Size)
		{
			byte[] ReqBuf = null;
			string sPath = null;
			try
			{
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
				sPath = DecodeString(ReqBuf);
				int h = GetNextFreeHandle();
				if (h != -1)
				{
					TSBSftpHandle handle = this[h];
					ClearHandleInfo(handle);
					object d = null;
					DoFindFirst(sPath, ref d, handle.FInfo, ref FErrorCode, ref FComment);
					// Code 1 (SSH_FX_EOF) from FindFirst means an empty directory: it is turned
					// into success with Eof set, so the handle opens and the first READDIR reports
					// end of listing because Eof is checked before the cached entry.
					if (FErrorCode == 1)
					{
						handle.Eof = true;
						handle.InfoUsed = false;
						FErrorCode = 0;
						FComment = "";
					}
					// The slot is marked allocated only on success, so a failed FindFirst leaves
					// it free for reuse.
					if (FErrorCode == 0)
					{
						handle.InfoUsed = true;
						handle.Allocated = true;
						handle.Data = d;
						handle.Directory = true;
						sftpSendFxpHandle(id, HandleToString(h));
					}
					else
					
						sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
				}
				else
				
					sftpSendFxpStatus(id, 4, "No more file handles available", "");
			}
			finally
			{
				ReleaseArray(ref ReqBuf);
				ReleaseString(ref sPath);
			}
		}

		/// <summary>
		/// Sends one batch of directory entries: the cached FindFirst entry, if still unused, goes
		/// first, then OnFindNext fills the 64 FFileInfos slots until it returns an error, the
		/// slots run out or the estimated size passes 123880 bytes.
		/// </summary>
		protected virtual void sftpParseFxpReadDir(uint id, int Size)
		{
			byte[] ReqBuf = null;
			try
			{
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
				int h = StringToHandle(ReqBuf);
				if (IsValidHandle(h))
				{
					TSBSftpHandle fh = this[h];
					// Once Eof is set every later READDIR on this handle answers status 1,
					// SSH_FX_EOF.
					if (fh.Eof)
					{
						sftpSendFxpStatus(id, 1, "No files", "");
						return;
					}
					int i;
					if (fh.InfoUsed)
					{
						fh.Info.CopyTo(FFileInfos[0] as TElSftpFileInfo);
						i = 1;
						fh.InfoUsed = false;
					}
					else
					
						i = 0;
					int FilenamesSize = 0;
					while (i < FFileInfos.Count)
					{
						DoFindNext(fh.Data, FFileInfos[i] as TElSftpFileInfo, ref FErrorCode, ref FComment);
						// Any nonzero code from FindNext ends the listing; entries gathered before
						// it are still sent, and Eof makes the next READDIR report the end.
						if (FErrorCode != 0)
						{
							fh.Eof = true;
							break;
						}
						// Size estimate per entry: encoded attribute length plus name and
						// long-name character counts plus 64 bytes of slack. Ten entries with
						// 30-byte attributes and 20-character names come to 10 × 134 = 1340.
						FilenamesSize += (MakeAttrs(FFileInfos[i] as TElSftpFileInfo) == null ? 0 : MakeAttrs(FFileInfos[i] as TElSftpFileInfo).Length) + 
							((FFileInfos[i] as TElSftpFileInfo).Name == null ? 0 : (FFileInfos[i] as TElSftpFileInfo).Name.Length) + 
							((FFileInfos[i] as TElSftpFileInfo).LongName == null ? 0 : (FFileInfos[i] as TElSftpFileInfo).LongName.Length) + 64;
						i++;
						if (FilenamesSize > 123880)
							break;
					}
					// When no entry could be gathered the reply is the handler's error status, for
					// example 1 for an exhausted directory.
					if (i > 0)
						sftpSendFxpNames(id, FFileInfos, i, fh.Eof);
					else
					
						sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
				}
				else
				
					sftpSendFxpStatus(id, 9, "Invalid handle", "");
			}
			finally
			{
				ReleaseArray(ref ReqBuf);
			}
		}

		protected virtual void sftpParseFxpMkDir(uint id, int Size)
		{
			byte[] ReqBuf = null;
			string sPath = null;
			try
			{
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
				sPath = DecodeString(ReqBuf);
				// MKDIR attributes after the path are not parsed; the handler receives null.
				DoCreateDirectory(sPath, null, ref FErrorCode, ref FComment);
				if (FErrorCode == 0)
					sftpSendFxpStatus(id, 0, "", "");
				else
					sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
			}
			finally
			{
				ReleaseArray(ref ReqBuf);
				ReleaseString(ref sPath);
			}
		}

		protected virtual void sftpParseFxpRmDir(uint id, int Size)
		{
			byte[] ReqBuf = null;
			string sPath = null;
			try
			{
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
				sPath = DecodeString(ReqBuf);
				// RMDIR goes through the same OnRemove event as REMOVE, so the handler cannot tell
				// directories from files by event.
				DoRemove(sPath, ref FErrorCode, ref FComment);
				if (FErrorCode == 0)
					sftpSendFxpStatus(id, 0, "", "");
				else
					sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
			}
			finally
			{
				ReleaseArray(ref ReqBuf);
				ReleaseString(ref sPath);
			}
		}

		/// <summary>
		/// Ends a file or directory handle with the matching handler event, replies with its
		/// outcome and frees the slot whatever the outcome.
		/// </summary>
		protected virtual void sftpParseFxpClose(uint id, int Size)
		{
			byte[] ReqBuf = null;
			try
			{
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
				int h = StringToHandle(ReqBuf);
				if (IsValidHandle(h))
				{
					TSBSftpHandle handle = this[h];
					if (!handle.Directory)
						DoCloseHandle(handle.Data, ref FErrorCode, ref FComment);
					else
					
						DoFindClose(handle.Data, ref FErrorCode, ref FComment);
					if (FErrorCode == 0)
						sftpSendFxpStatus(id, 0, "", "");
					else
						sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
					// The slot is released even when the handler failed, so the client cannot
					// retry CLOSE on the same handle.
					handle.Allocated = false;
				}
				else
				
					sftpSendFxpStatus(id, 9, "Invalid handle", "");
			}
			finally
			{
				ReleaseArray(ref ReqBuf);
			}
		}

		/// <summary>
		/// Decodes OPEN into the path, mode flags and optional access mask, passes them with the
		/// parsed attributes to OnOpenFile, and only after success reserves a slot holding the
		/// handler's Data.
		/// </summary>
		protected virtual void sftpParseFxpOpen(uint id, int Size)
		{				
			byte[] ReqBuf = null;
			if (1u - GetTimeLen() != 0u && !__Global.TickCounter())
			{
				sftpSendFxpStatus(id, 4, "No more files can not be opened due to evaluation version restrictions.", "");
				return;
			}			
			try
			{
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
				string f = DecodeString(ReqBuf);
				// len is the byte count of the path field (length + 4), so 5 + len is the offset
				// of the first 32-bit field after the path.
				int len = (ReqBuf == null ? 0 : ReqBuf.Length) + 4;
				int Modes = (int)TSSHUtils.ReadLength(FInBuffer, 5 + len, Size);
				len+=4;
				UInt32 DesiredAccess;
				TElSftpFileAttributes Attrs;
				int processedModes;
				int processedAccess;
				object Data;
				int n;
				TSBSftpHandle m;
				// Below version 5 the second field is the flag word whose bits 1, 2, 4, 8, 16, 32
				// and 64 are passed through unchanged; any other bit is dropped.
				if (FServerVersion < 5)
				{
					DesiredAccess = 0;
					processedAccess = 0;
					processedModes = 0;
					if ((Modes & 64) != 0)
						processedModes |= 64;
					if ((Modes & 4) != 0)
						processedModes |= 4;
					if ((Modes & 8) != 0)
						processedModes |= 8;
					if ((Modes & 16) != 0)
						processedModes |= 16;
					if ((Modes & 32) != 0)
						processedModes |= 32;
					if ((Modes & 1) != 0)
						processedModes |= 1;
					if ((Modes & 2) != 0)
						processedModes |= 2;
				}
				else
				{
					// From version 5 the first field is the desired-access mask and a second flag
					// word follows; its low 3 bits choose how to treat an existing or missing file
					// and are mapped to the older create/truncate bits.
					DesiredAccess = (UInt32)Modes;
					UInt32 flags = TSSHUtils.ReadLength(FInBuffer, 5 + len, Size);
					len += 4;
					processedModes = 0;
					processedAccess = 0;
					// Mapping: 0 gives 8, 1 gives 8|16, 2 adds nothing, 3 gives 128, 4 gives 16;
					// values 5 to 7 are rejected with status 8 before any handler runs.
					int access_type = (int)flags & 7;
					switch (access_type)
					{
						case 0:
							processedModes |= 8;
							break;
						case 1:
							processedModes |= 8 | 16;
							break;
						case 2:
							break;
						case 3:
							processedModes |= 128;
							break;
						case 4:
							processedModes |= 16;
							break;
						default:
							sftpSendFxpStatus(id, 8, "Unsupported value", "");
							return;
					}
					// Access bits 1, 2 and 4 map to mode bits 1, 2 and 4; flag 8 also sets mode 4.
					if ((DesiredAccess & 1) != 0)
						processedModes |= 1;
					if ((DesiredAccess & 2) != 0)
						processedModes |= 2;
					if ((DesiredAccess & 4) != 0)
						processedModes |= 4;
					if ((flags & 8) != 0)
						processedModes |= 4;
					if ((flags & 16) != 0)
						processedModes |= 256;
					if ((flags & 32) != 0)
						processedModes |= 64;
					if ((flags & 1024) != 0)
						processedModes |= 512;
					if ((flags & 2048) != 0)
						processedModes |= 1024;

					// Flag bits 64, 128, 256 and 512 become access bits 1, 2, 4 and 8 in
					// processedAccess.
					if ((flags & 64) != 0)
						processedAccess |= 1;
					if ((flags & 128) != 0)
						processedAccess |= 2;
					if ((flags & 256) != 0)
						processedAccess |= 4;
					if ((flags & 512) != 0)
						processedAccess |= 8;
				}
				// The attribute object exists only for the handler call; it is freed before the
				// reply is built.
				Attrs = new TElSftpFileAttributes();
				try
				{
					LoadAttrs(FInBuffer, 5 + len, Size, Attrs);
					Data = null;
					DoOpenFile(f, processedModes, processedAccess, DesiredAccess, Attrs, ref Data, ref FErrorCode, ref FComment);
				}
				finally
				{
					object o = Attrs;
					FreeAndNil(ref o);
					Attrs = (TElSftpFileAttributes)o;
				}
				if (FErrorCode == 0)
				{
					// The slot is reserved after the handler has opened the file, so when the pool
					// is full the handler's Data is not stored in any slot.
					n = GetNextFreeHandle();
					if (n != -1)
					{
						m = this[n];
						ClearHandleInfo(m);
						m.Allocated = true;
						m.Name = f;
						m.Data = Data;
						sftpSendFxpHandle(id, HandleToString(n));
					}
					else
					
						sftpSendFxpStatus(id, 4, "No more file handles available", "");
				}
				else
				
					sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
			}
			finally
			{
				ReleaseArray(ref ReqBuf);
			}
		}

		/// <summary>
		/// Reads straight into FOutBuffer: the DATA header is reserved first, OnReadFile fills the
		/// bytes after it, and the header is rewritten with the real count before sending.
		/// </summary>
		protected virtual void sftpParseFxpRead(uint id, int Size)
		{
			byte[] ReqBuf = null;
			ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
			byte[] a;
			byte[] b;
			byte[] Buffer = null;
			try
			{
				// l is the size of the handle field, so the 64-bit offset sits at 5 + l and the
				// 32-bit length right after it.
				int l = (ReqBuf == null ? 0 : ReqBuf.Length) + 4;
				long Offset = (long)TSSHUtils.ReadUINT64(FInBuffer, 5 + l, Size);
				int Length = (int)TSSHUtils.ReadLength(FInBuffer, 5 + l + 8, Size);
				// Requests above 32768 bytes are cut to 32768; clients must loop on short reads.
				if (Length > 32768)
					Length = 32768;

				int h = StringToHandle(ReqBuf);
				if (IsValidHandle(h))
				{
					int n = 0;
					a = GetBytes32(id);
					b = GetBytes32((uint)Length);
					// Header is type 103 (SSH_FXP_DATA), id and data length: 9 bytes, so the
					// handler writes from FOutBuffer offset 9 + 4 = 13, after the packet length
					// prefix.
					Buffer = SBConcatArrays((byte)103, a, b);
					ReleaseArray(ref a);
					ReleaseArray(ref b);
					DoReadFile(this[h].Data, Offset, ref FOutBuffer, (Buffer == null ? 0 : Buffer.Length) + 4, Length, ref n, 
						ref FErrorCode, ref FComment);
					if (FErrorCode == 0)
					{
						a = GetBytes32(id);
						// The header is rebuilt with the count the handler actually returned;
						// asking 32768 and reading 1000 sends a data length of 1000 and
						// SendReply(1009).
						b = GetBytes32((uint)n);
						Buffer = SBConcatArrays((byte)103, a, b);
						ReleaseArray(ref a);
						ReleaseArray(ref b);
						int bLen = Buffer == null ? 0 : Buffer.Length;
						SBMove(Buffer, 0, FOutBuffer, 4, bLen);
						SendReply(bLen + n);
					}
					else
					
						sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
				}
				else
				
					sftpSendFxpStatus(id, 9, "Invalid handle", "");
			}
			finally
			{
				ReleaseArray(ref ReqBuf);
				ReleaseArray(ref Buffer);
			}
		}

		/// <summary>
		/// After the handle come a 64-bit offset, a 32-bit length and the data, which is passed to
		/// OnWriteFile in place inside FInBuffer without copying.
		/// </summary>
		protected virtual void sftpParseFxpWrite(uint id, int Size)
		{
			byte[] ReqBuf = null;
			try
			{
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
				int len = (ReqBuf == null ? 0 : ReqBuf.Length) + 4;
				long Offset;
				int Length;
				Offset = (long)TSSHUtils.ReadUINT64(FInBuffer, 5 + len, Size);
				Length = (int)TSSHUtils.ReadLength(FInBuffer, 5 + len + 8, Size);
				int h = StringToHandle(ReqBuf);
				if (IsValidHandle(h))
				{
					// Adding the 12 bytes of offset and length makes 5 + len the first data byte;
					// with a 4-byte handle the data starts at 25, and a packet of Size 1049 allows
					// a length of up to 1024.
					len += 12;
					if (Length < 0 || Length > Size - (5 + len))
					{
						sftpSendFxpStatus(id, 5, "Invalid packet", "");
						return;
					}
					DoWriteFile(this[h].Data, Offset, FInBuffer, 5 + len, Length, ref FErrorCode, ref FComment);
					if (FErrorCode == 0)
						sftpSendFxpStatus(id, 0, "", "");
					else
						sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
				}
				else
				
					sftpSendFxpStatus(id, 9, "Invalid handle", "");
			}
			finally
			{
				ReleaseArray(ref ReqBuf);
			}
		}

		/// <summary>
		/// Reads old and new paths as consecutive length-prefixed strings; only version 6 and later
		/// carry a flags word after them, which UInt32ToRenameFlags converts for the handler.
		/// </summary>
		protected virtual void sftpParseFxpRename(uint id, int Size)
		{
			byte[] ReqBuf = null;
			string sOldName = null, sNewName = null;
			try
			{
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
				int len = (ReqBuf == null ? 0 : ReqBuf.Length) + 4;
				sOldName = DecodeString(ReqBuf);
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5 + len, Size);
				len += (ReqBuf == null ? 0 : ReqBuf.Length) + 4;
				sNewName = DecodeString(ReqBuf);
				UInt32 flags;
				if (FServerVersion > 5)
				
					flags = TSSHUtils.ReadLength(FInBuffer, 5 + len, Size);
				else
				
					flags = 0;
				DoRenameFile(sOldName, sNewName, UInt32ToRenameFlags(flags), ref FErrorCode, ref FComment);
				if (FErrorCode == 0)
					sftpSendFxpStatus(id, 0, "", "");
				else
					sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
			}
			finally
			{
				ReleaseArray(ref ReqBuf);
				ReleaseString(ref sOldName);
				ReleaseString(ref sNewName);
			}
		}

		/// <summary>
		/// REMOVE and RMDIR share OnRemove.
		/// </summary>
		protected virtual void sftpParseFxpRemove(uint id, int Size)
		{
			byte[] ReqBuf = null;
			string sFilename = null;
			try
			{
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
				sFilename = DecodeString(ReqBuf);
				DoRemove(sFilename, ref FErrorCode, ref FComment);
				if (FErrorCode == 0)
					sftpSendFxpStatus(id, 0, "", "");
				else
					sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
			}
			finally
			{
				ReleaseArray(ref ReqBuf);
				ReleaseString(ref sFilename);
			}
		}

		/// <summary>
		/// The attribute block follows the path and runs to the packet end; it is parsed with the
		/// negotiated version's layout.
		/// </summary>
		protected virtual void sftpParseFxpSetStat(uint id, int Size)
		{
			byte[] ReqBuf = null;
			try
			{
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
				string sFilename = DecodeString(ReqBuf);
				TElSftpFileAttributes attrs;
				int len = (ReqBuf == null ? 0 : ReqBuf.Length) + 4;
				attrs = new TElSftpFileAttributes();
				try
				{
					LoadAttrs(FInBuffer, 5 + len, Size, attrs);
					DoSetAttributes(sFilename, attrs, ref FErrorCode, ref FComment);
				}
				finally
				{
					object o = attrs;
					FreeAndNil(ref o);
					attrs = (TElSftpFileAttributes)o;
				}
				if (FErrorCode == 0)
					sftpSendFxpStatus(id, 0, "", "");
				else
					sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
			}
			finally
			{
				ReleaseArray(ref ReqBuf);
			}
		}
		/// <summary>
		/// Same as SETSTAT but addressed by handle; the attributes are parsed before the handle is
		/// checked, so a bad attribute block throws even for an unknown handle.
		/// </summary>
		protected virtual void sftpParseFxpFSetStat(uint id, int Size)
		{
			byte[] ReqBuf = null;
			TElSftpFileAttributes attrs;
			try
			{
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
				int len = (ReqBuf == null ? 0 : ReqBuf.Length) + 4;
				attrs = new TElSftpFileAttributes();
				try
				{
					LoadAttrs(FInBuffer, 5 + len, Size, attrs);
					int h = StringToHandle(ReqBuf);
					if (IsValidHandle(h))
					{
						DoSetAttributes2(this[h].Data, attrs, ref FErrorCode, ref FComment);
						if (FErrorCode == 0)
							sftpSendFxpStatus(id, 0, "", "");
						else
							sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
					}
					else
					
						sftpSendFxpStatus(id, 9, "Invalid handle", "");
				}
				finally
				{
					object o = attrs;
					FreeAndNil(ref o);
					attrs = (TElSftpFileAttributes)o;
				}
			}
			finally
			{
				ReleaseArray(ref ReqBuf);
			}
		}

		/// <summary>
		/// The handler fills FileInfo with the link target, which goes back as a one-entry NAME
		/// reply.
		/// </summary>
		protected virtual void sftpParseFxpReadLink(uint id, int Size)
		{
			byte[] ReqBuf = null;
			string sPath = null;
			try
			{
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
				sPath = DecodeString(ReqBuf);
				TElSftpFileInfo FileInfo = new TElSftpFileInfo();
				try
				{
					DoReadSymLink(sPath, FileInfo, ref FErrorCode, ref FComment);
					if (FErrorCode == 0)
						sftpSendFxpName(id, FileInfo);
					else
						sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
				}
				finally
				{
					object o = FileInfo;
					FreeAndNil(ref o);
					FileInfo = (TElSftpFileInfo)o;
				}
			}
			finally
			{
				ReleaseArray(ref ReqBuf);
				ReleaseString(ref sPath);
			}
		}

		/// <summary>
		/// SSH_FXP_SYMLINK carries the link path first and the target second, passed to the handler
		/// in that order.
		/// </summary>
		protected virtual void sftpParseFxpSymLink(uint id, int Size)
		{
			string sLinkPath = null, sTargetPath = null;
			int len;
			byte[] ReqBuf = null;
			try
			{
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
				sLinkPath = DecodeString(ReqBuf);
				len = (ReqBuf == null ? 0 : ReqBuf.Length) + 4;
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5 + len, Size);
				sTargetPath = DecodeString(ReqBuf);
				DoCreateSymLink(sLinkPath, sTargetPath, ref FErrorCode, ref FComment);
				if (FErrorCode == 0)
					sftpSendFxpStatus(id, 0, "Success", "");
				else
					sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
			}
			finally
			{
				ReleaseString(ref sLinkPath);
				ReleaseString(ref sTargetPath);
				ReleaseArray(ref ReqBuf);
			}
		}
		
		/// <summary>
		/// SSH_FXP_LINK carries the new link path, the existing path and a boolean choosing a
		/// symbolic (true) or hard (false) link.
		/// </summary>
		protected virtual void sftpParseFxpLink(uint id, int Size)
		{
			byte[] ReqBuf = null;
			string sNewLinkPath = null, sExistingPath = null;
			try
			{
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
				int len = (ReqBuf == null ? 0 : ReqBuf.Length) + 4;
				sNewLinkPath = DecodeString(ReqBuf);
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5 + len, Size);
				len += (ReqBuf == null ? 0 : ReqBuf.Length) + 4;
				sExistingPath = DecodeString(ReqBuf);
				bool symlink = TSSHUtils.ReadBoolean(FInBuffer, 5 + len, Size);
				if (symlink)
					DoCreateSymLink(sNewLinkPath, sExistingPath, ref FErrorCode, ref FComment);
				else
					DoCreateHardLink(sNewLinkPath, sExistingPath, ref FErrorCode, ref FComment);
				if (FErrorCode == 0)
					sftpSendFxpStatus(id, 0, "Success", "");
				else
					sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
			}
			finally
			{
				ReleaseArray(ref ReqBuf);
				ReleaseString(ref sNewLinkPath);
				ReleaseString(ref sExistingPath);
			}
		}
		
		/// <summary>
		/// After the handle come a 64-bit offset at len + 5, a 64-bit length at len + 13 and a
		/// 32-bit lock mask at len + 21.
		/// </summary>
		protected virtual void sftpParseFxpBlock(uint id, int Size)
		{
			byte[] ReqBuf = null;
			try
			{
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
				int len = (ReqBuf == null ? 0 : ReqBuf.Length) + 4;
				long Offset = (long)TSSHUtils.ReadUINT64(FInBuffer, len + 5, Size);
				long Length = (long)TSSHUtils.ReadUINT64(FInBuffer, len + 13, Size);
				UInt32 lockMask = TSSHUtils.ReadLength(FInBuffer, len + 21, Size);
				int h = StringToHandle(ReqBuf);
				if (IsValidHandle(h))
				{
					TSBSftpHandle handle = this[h];
					DoBlock(handle.Data, Offset, Length, UInt32ToFileOpenAccess(lockMask), ref FErrorCode, ref FComment);
					if (FErrorCode == 0)
						sftpSendFxpStatus(id, 0, "", "");
					else
						sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
				}
				else
				
					sftpSendFxpStatus(id, 9, FComment, "");
			}
			finally
			{
				ReleaseArray(ref ReqBuf);
			}
		}

		/// <summary>
		/// Same layout as BLOCK without the lock mask.
		/// </summary>
		protected virtual void sftpParseFxpUnblock(uint id, int Size)
		{
			byte[] ReqBuf = null;
			try
			{
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
				int len = (ReqBuf == null ? 0 : ReqBuf.Length) + 4;
				long Offset = (long)TSSHUtils.ReadUINT64(FInBuffer, len + 5, Size);
				long Length = (long)TSSHUtils.ReadUINT64(FInBuffer, len + 13, Size);
				int h = StringToHandle(ReqBuf);
				if (IsValidHandle(h))
				{
					TSBSftpHandle handle = this[h];
					DoUnblock(handle.Data, Offset, Length, ref FErrorCode, ref FComment);
					if (FErrorCode == 0)
						sftpSendFxpStatus(id, 0, "", "");
					else
						sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
				}
				else
				
					sftpSendFxpStatus(id, 9, FComment, "");
			}
			finally
			{
				ReleaseArray(ref ReqBuf);
			}
		}

		/// <summary>
		/// The extension name is matched against the known names in order; each specialised parser
		/// sets Cont to true when it has no handler for the request, and control then falls through
		/// to the generic OnExtendedRequest path below.
		/// </summary>
		protected virtual void sftpParseFxpExtended(uint id, int Size)
		{
			byte[] ReqBuf = null;
			byte[] FullExtData = null;
			MemoryStream ms;
			int extDataStart;
			byte[] Buffer = null;
			bool Cont;
			string path = null;
			try
			{
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
				// extDataStart = 5 + 4 + name length, the first byte after the name string.
				extDataStart = (int)(TSSHUtils.ReadLength(FInBuffer, 5, Size) + 9);
				SetLength(ref FullExtData, Size - extDataStart + 5);
				SBMove(FInBuffer, extDataStart, FullExtData, 0, Size - extDataStart + 5);
				if (CompareContent(ReqBuf, SSH_EXT_TEXTSEEK))
				{
					// The text-seek parser rereads everything from FInBuffer and does not use
					// FullExtData.
					sftpParseFxpTextSeek(id, Size);
					return;
				}
				else
				if (CompareContent(ReqBuf, SSH_EXT_VERSION_SELECT))
				{
					Cont = false;
					sftpParseVersionSelect(id, ReqBuf, FullExtData, ref Cont);
					if (!Cont)
						return;
				}
				else
				if (CompareContent(ReqBuf, SSH_EXT_FILENAME_TRANSLATION_CONTROL))
				{
					Cont = false;
					sftpParseFilenameTranslationControl(id, ReqBuf, FullExtData, ref Cont);
					if (!Cont)
						return;
				}
				else
				if (CompareContent(ReqBuf, SSH_EXT_VENDOR_ID))
				{
					Cont = false;
					sftpParseVendorID(id, ReqBuf, FullExtData, ref Cont);
					if (!Cont)
						return;
				}
				else
				if (CompareContent(ReqBuf, SSH_EXT_CHECK_FILE_NAME) || CompareContent(ReqBuf, SSH_EXT_CHECK_FILE_HANDLE))
				{
					Cont = false;
					sftpParseCheckFile(id, ReqBuf, FullExtData, ref Cont);
					if (!Cont)
						return;
				}
				else
				if (CompareContent(ReqBuf, SSH_EXT_SPACE_AVAILABLE))
				{
					Cont = false;
					sftpParseSpaceAvailable(id, ReqBuf, FullExtData, ref Cont);
					if (!Cont)
						return;
				}
				else
				if (CompareContent(ReqBuf, SSH_EXT_STATVFS))
				{
					Cont = false;
					sftpParseStatVFS(id, ReqBuf, FullExtData, ref Cont);
					if (!Cont)
						return;
				}
				else
				if (CompareContent(ReqBuf, SSH_EXT_COPY_FILE))
				{
					Cont = false;
					sftpParseCopyRemoteFile(id, ReqBuf, FullExtData, ref Cont);
					if (!Cont)
						return;
				}
				else
				if (CompareContent(ReqBuf, SSH_EXT_COPY_DATA))
				{
					Cont = false;
					sftpParseCopyRemoteData(id, ReqBuf, FullExtData, ref Cont);
					if (!Cont)
						return;
				}
				else
				if (CompareContent(ReqBuf, SSH_EXT_HOME_DIRECTORY))
				{
					Cont = false;
					sftpParseHomeDirectory(id, ReqBuf, FullExtData, ref Cont);
					if (!Cont)
						return;
				}
				else
				if (CompareContent(ReqBuf, SSH_EXT_GET_TEMP_FOLDER))
				{
					// Temp-folder requests with no handler fall through to the generic path
					// instead of being answered here.
					if (FOnRequestTempFolder != null)
					{
						FOnRequestTempFolder(this, ref path, ref FErrorCode, ref FComment);

						if (FErrorCode == 0) sftpSendFxpName0(id, path);
						else sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
						return;
					}
				}
				else
				if (CompareContent(ReqBuf, SSH_EXT_MAKE_TEMP_FOLDER))
				{
					if (FOnMakeTempFolder != null)
					{
						FOnMakeTempFolder(this, ref path, ref FErrorCode, ref FComment);

						if (FErrorCode == 0) sftpSendFxpName0(id, path);
						else sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
						return;
					}
				}
				// Recomputes the data start and shrinks Size by the name field, so Size - 5 is the
				// extension data length: for Size 30 and a 10-byte name the data starts at 19 and
				// is 11 bytes long.
				extDataStart = 9 + (ReqBuf == null ? 0 : ReqBuf.Length);
				Size -= (ReqBuf == null ? 0 : ReqBuf.Length) + 4;
				ms = new MemoryStream();
				try
				{
					// Preset so that with no OnExtendedRequest handler, or a handler that leaves
					// the code alone, the client gets status 8, SSH_FX_OP_UNSUPPORTED.
					FErrorCode = 8; FComment = "Unsupported extension";
					DoExtendedRequest(StringOfBytes(ReqBuf), FInBuffer, extDataStart, Size - 5, ms, ref FErrorCode, ref FComment);
					if (FErrorCode != 0)
						sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
					else
					{
						// Whatever the handler wrote to the stream becomes the body of an
						// SSH_FXP_EXTENDED_REPLY.
						SetLength(ref Buffer, (int)ms.Length);
						ms.Position = 0;
						ms.Read(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
						sftpSendFxpExtendedReply(id, Buffer, 0, Buffer == null ? 0 : Buffer.Length);
					}
				}
				finally
				{
					object o = ms;
					FreeAndNil(ref o);
					ms = (MemoryStream)o;
				}
			}
			finally
			{
				ReleaseArray(ref ReqBuf);
				ReleaseArray(ref FullExtData);
				ReleaseArray(ref Buffer);
			}
		}

		/// <summary>
		/// Negotiates the version and sends SSH_FXP_VERSION with its extensions, then raises
		/// OnOpen. It also fixes the session's string encoding and enables or disables the later
		/// version-select and filename-translation requests.
		/// </summary>
		protected virtual void sftpSendFxpVersion()
		{
			byte[] Buffer = null;
			byte[] AuxBuffer;
			byte[] BufToSend;
			int ServerVersion;
			TElSftpNewlineExtension Newline;
			TElSftpVersionsExtension versions;
			TElSftpFilenameCharsetExtension Extension;
			TElSftpVendorIDExtension VendorID;
			bool exec;
			// Entry n is the bit for version n in FVersions, so versions 0 to 6 map to masks 1 to
			// 64.
			short[] versionmapping = new short[] { 1, 2, 4, 8, 16, 32, 64 };
			try
			{
				// Takes the highest enabled version not above the client's. Client 6 with
				// FVersions 15 (versions 0 to 3): 6, 5 and 4 are not enabled, so 3 is chosen and
				// FVersion becomes 8. If no bit at or below the client's version is enabled,
				// OnError and OnClose fire and no reply is sent.
				ServerVersion = FClientVersion;
				if (ServerVersion > versionmapping.Length - 1)
					ServerVersion = versionmapping.Length - 1;
				while(ServerVersion >= 0 && ((FVersions & versionmapping[ServerVersion]) == 0))
					ServerVersion--;
				if (ServerVersion < 0)
				{
					DoError(100, "Unsupported version");
					DoClose();
					return;
				}
				FServerVersion = ServerVersion;
				FVersion = versionmapping[FServerVersion];
				AuxBuffer = GetBytes32((uint)FServerVersion);
				// Reply starts with type 2 (SSH_FXP_VERSION) and the chosen version number.
				Buffer = SBConcatArrays((byte)2, AuxBuffer);
				ReleaseArray(ref AuxBuffer);

				// Extensions are only sent from version 3 up.
				if (FServerVersion >= 3)
				{
					Newline = new TElSftpNewlineExtension();
					Newline.Newline = FNewLineConvention;
					AuxBuffer = Buffer;
					BufToSend = Newline.Write();
					Buffer = SBConcatArrays(AuxBuffer, BufToSend);
					ReleaseArray(ref AuxBuffer);
					ReleaseArray(ref BufToSend);
					{ object o_ = Newline; FreeAndNil(ref o_); Newline = (TElSftpNewlineExtension)o_; };
				}
				if (FServerVersion >= 3)
				{
					if (FServerVersion < 5)
						FSupported.Version = 1;
					else
						FSupported.Version = 2;
					AuxBuffer = Buffer;
					BufToSend = FSupported.Write();
					Buffer = SBConcatArrays(AuxBuffer, BufToSend);
					ReleaseArray(ref AuxBuffer);
					ReleaseArray(ref BufToSend);
				}
				// Version-select is honoured only if the versions extension was advertised here.
				FVersionSelect = false;
				if (FServerVersion >= 3)
				{
					versions = new TElSftpVersionsExtension();
					versions.Versions = FVersions;
					AuxBuffer = Buffer;
					BufToSend = versions.Write();
					Buffer = SBConcatArrays(AuxBuffer, BufToSend);
					ReleaseArray(ref AuxBuffer);
					ReleaseArray(ref BufToSend);
					{ object o_ = versions; FreeAndNil(ref o_); versions = (TElSftpVersionsExtension)o_; };
					FVersionSelect = true;
				}

				// Version 3 and below use the local encoding unless UseUTF8OnSFTP3 is set; higher
				// versions use UTF-8. This overwrites any UseUTF8 value set before INIT.
				FFTranslationControl = false;
				if ((FServerVersion <= 3) && (!FUseUTF8OnSFTP3))
				{ 
					FNegotiatedCharset = "";
					FUseUTF8 = false;
				}
				else 
				{
					FNegotiatedCharset = "utf8";
					FUseUTF8 = true;
				}
				
				// A custom filename charset is offered only in version 6 and only if it is not
				// empty and not "utf8"; offering it is what permits the client's later
				// filename-translation-control request.
				if (((FServerVersion >= 6) && ((FFilenameCharset == null ? 0 : FFilenameCharset.Length) > 0)) && (FFilenameCharset != "utf8"))
				{
					Extension = new TElSftpFilenameCharsetExtension();
					try
					{
						Extension.Charset = FFilenameCharset;
						AuxBuffer = Buffer;
						BufToSend = Extension.Write();
						Buffer = SBConcatArrays(AuxBuffer, BufToSend);
						ReleaseArray(ref AuxBuffer);
						ReleaseArray(ref BufToSend);
					}
					finally
					{
						object o = Extension;
						FreeAndNil(ref o);
						Extension = (TElSftpFilenameCharsetExtension)o;
					}
					FFTranslationControl = true;
				}

				if (FServerVersion >= 3)
				{
					VendorID = new TElSftpVendorIDExtension();
					VendorID.UseUTF8 = FUseUTF8;
					// OnSendVendorID may edit the vendor-id extension or return false in exec to
					// leave it out of the reply.
					if (FOnSendVendorID != null)
					
						FOnSendVendorID(this, VendorID, out exec);
					else
						exec = true;
						
					if (exec)
					{
						AuxBuffer = Buffer;
						BufToSend = VendorID.Write();
						Buffer = SBConcatArrays(AuxBuffer, BufToSend);
						ReleaseArray(ref AuxBuffer);
						ReleaseArray(ref BufToSend);
					}
					{ object o_ = VendorID; FreeAndNil(ref o_); VendorID = (TElSftpVendorIDExtension)o_; };
				}
				// OnOpen is raised only after the version reply has gone out.
				SBMove(Buffer, 0, FOutBuffer, 4, Buffer == null ? 0 : Buffer.Length);
				SendReply(Buffer == null ? 0 : Buffer.Length);
				DoOpen();
			}
			finally
			{
				ReleaseArray(ref Buffer);
			}
		}

		/// <summary>
		/// Sends SSH_FXP_NAME (104) with count 1, the given name and zeroed attributes. Below
		/// version 4 the name is written twice because that layout also needs a long name.
		/// </summary>
		protected virtual void sftpSendFxpName0(uint id, string name)
		{
			byte[] Buffer;
			byte[] nameBuf = EncodeString(name);
			int BufLen;
			byte[] s = GetByteArrayFromByte((byte)104);
			byte[] b1 = GetBytes32(id);

			byte[] b2 = GetBytes32(1);
			byte[] sLen = TSSHUtils.WriteString(nameBuf, false);
			byte[] attrs = FakeAttrs();

			if (FServerVersion < 4)
				Buffer = SBConcatMultipleArrays(new byte[][] {s, b1, b2, sLen, sLen, attrs});
			else
				Buffer = SBConcatMultipleArrays(new byte[][] { s, b1, b2, sLen, attrs });
			ReleaseArray(ref s);
			ReleaseArray(ref b1);
			ReleaseArray(ref b2);
			ReleaseArray(ref sLen);
			ReleaseArray(ref attrs);
			// Payload is clamped to 132068 bytes, the out buffer size less the length prefix.
			BufLen = (int)TSBUtils.Min(Buffer == null ? 0 : (int)Buffer.Length, 132068);
			SBMove(Buffer, 0, FOutBuffer, 4, BufLen);
			ReleaseArray(ref Buffer);
			ReleaseArray(ref nameBuf);
			SendReply(BufLen);
		}

		/// <summary>
		/// Like sftpSendFxpName0 but with the entry's long name (below version 4) and its real
		/// attributes from MakeAttrs.
		/// </summary>
		protected virtual void sftpSendFxpName(uint id, TElSftpFileInfo name)
		{
			byte[] Buffer;
			byte[] nameBuf = null;
			byte[] s;
			byte[] b1;
			byte[] b2;
			byte[] sLen;
			byte[] longnameBuf = null;
			nameBuf = EncodeString(name.Name);
			s = GetByteArrayFromByte((byte)104);
			b1 = GetBytes32(id);
			b2 = GetBytes32(1);
			sLen = TSSHUtils.WriteString(nameBuf, false);
			if (FServerVersion < 4)
			{
				nameBuf = EncodeString(name.LongName);
				longnameBuf = TSSHUtils.WriteString(nameBuf, false);
			}
			byte[] attrs = MakeAttrs(name);
			if (FServerVersion < 4)
			{
				Buffer = SBConcatMultipleArrays(new byte[][] { s, b1, b2, sLen, longnameBuf, attrs });
				ReleaseArray(ref longnameBuf);
			}
			else
				Buffer = SBConcatMultipleArrays(new byte[][] { s, b1, b2, sLen, attrs });
			ReleaseArray(ref s);
			ReleaseArray(ref b1);
			ReleaseArray(ref b2);
			ReleaseArray(ref sLen);
			ReleaseArray(ref attrs);
			int BufLen = (int)TSBUtils.Min(Buffer == null ? 0 : Buffer.Length, 132068);
			SBMove(Buffer, 0, FOutBuffer, 4, Buffer == null ? 0 : Buffer.Length);
			ReleaseArray(ref Buffer);
			ReleaseArray(ref nameBuf);
			SendReply(BufLen);
		}

		/// <summary>
		/// Builds one NAME reply with Count entries from the list: type 104, id, count, then for
		/// each entry the name, the long name below version 4, and the attributes.
		/// </summary>
		protected virtual void sftpSendFxpNames(uint id, ArrayList names, int Count, bool LastNames)
		{
			byte[] Buffer;
			byte[] nameBuf = null;
			TElSftpFileInfo name;
			int BufLen;
			byte[] a;
			byte[] b1 = GetBytes32(id);
			byte[] b2 = GetBytes32((uint)Count);
			Buffer = SBConcatArrays((byte)104, b1, b2);
			ReleaseArray(ref b1);
			ReleaseArray(ref b2);
			for (int i = 0; i <= Count - 1; i++)
			{
				name = names[i] as TElSftpFileInfo;
				nameBuf = EncodeString(name.Name);
				a = Buffer;
				byte[] tmp = TSSHUtils.WriteString(nameBuf, false);
				ReleaseArray(ref nameBuf);
				Buffer = SBConcatArrays(a, tmp);
				ReleaseArray(ref a);
				ReleaseArray(ref tmp);
				if (FServerVersion < 4)
				{
					nameBuf = EncodeString(name.LongName);
					a = Buffer;
					tmp = TSSHUtils.WriteString(nameBuf, false);
					ReleaseArray(ref nameBuf);
					Buffer = SBConcatArrays(a, tmp);
					ReleaseArray(ref a);
					ReleaseArray(ref tmp);
				}
				a = Buffer;
				tmp = MakeAttrs(name);
				Buffer = SBConcatArrays(a, tmp);
				ReleaseArray(ref a);
				ReleaseArray(ref tmp);
			}
			// Entries beyond 132068 bytes are cut off, though Count is unchanged; READDIR's
			// 123880-byte estimate keeps batches below that.
			BufLen = (int)TSBUtils.Min(Buffer == null ? 0 : Buffer.Length, 132068);
			SBMove(Buffer, 0, FOutBuffer, 4, BufLen);
			// A client that sent version 6 gets a trailing end-of-list byte, 1 when the listing
			// has hit its end and 0 otherwise.
			if (FClientVersion == 6)
			{
				if (LastNames)
					FOutBuffer[4 + BufLen] = 1;
				else
					FOutBuffer[4 + BufLen] = 0;
				BufLen++;
			}
			SendReply(BufLen);
		}

		/// <summary>
		/// SSH_FXP_ATTRS reply: type 105, id and the attributes in the negotiated layout.
		/// </summary>
		protected virtual void sftpSendFxpAttrs(uint id, TElSftpFileInfo inf)
		{
			byte[] Buffer;
			byte[] b = GetBytes32(id);
			byte[] attrs = MakeAttrs(inf);
			Buffer = SBConcatArrays((byte)105, b, attrs);
			ReleaseArray(ref b);
			ReleaseArray(ref attrs);
			int BufLen = (int)TSBUtils.Min(Buffer == null ? 0 : Buffer.Length, 132068);
			SBMove(Buffer, 0, FOutBuffer, 4, BufLen);
			ReleaseArray(ref Buffer);
			SendReply(BufLen);
		}

		/// <summary>
		/// SSH_FXP_STATUS reply: type 101, id, code, message and language tag, the last two as
		/// length-prefixed strings encoded like other strings; an empty lng falls back to LangTag.
		/// </summary>
		protected virtual void sftpSendFxpStatus(uint id, uint code, string msg, string lng)
		{
			byte[] Buffer;
			byte[] a = GetByteArrayFromByte((byte)101);
			byte[] b = GetBytes32(id);
			byte[] c = GetBytes32(code);
			byte[] d;
			if ((msg == null ? 0 : msg.Length) > 0)
			
				d = EncodeString(msg);
			else
			
				d = EmptyArray();
			byte[] e = TSSHUtils.WriteString(d, false);
			byte[] f;
			if ((lng == null ? 0 : lng.Length) == 0)
			{
				if ((FLangTag == null ? 0 : FLangTag.Length) > 0)
				
					f = EncodeString(FLangTag);
				else
				
					f = EmptyArray();
			}
			else
			{
				if ((lng == null ? 0 : lng.Length) > 0)
				
					f = EncodeString(lng);
				else
				
					f = EmptyArray();
			}
			byte[] g = TSSHUtils.WriteString(f, false);

			Buffer = SBConcatMultipleArrays(new byte[][] {a, b, c, e, g});
			ReleaseArray(ref a);
			ReleaseArray(ref b);
			ReleaseArray(ref c);
			ReleaseArray(ref d);
			ReleaseArray(ref e);
			ReleaseArray(ref f);
			ReleaseArray(ref g);
			int BufLen = (int)TSBUtils.Min(Buffer == null ? 0 : Buffer.Length, 132068);
			SBMove(Buffer, 0, FOutBuffer, 4, BufLen);
			ReleaseArray(ref Buffer);
			SendReply(BufLen);
		}

		/// <summary>
		/// SSH_FXP_HANDLE reply: type 102, id and the handle bytes as a length-prefixed string.
		/// </summary>
		protected virtual void sftpSendFxpHandle(uint id, byte[] handle)
		{
			byte[] Buffer;
			byte[] b = GetBytes32(id);
			byte[] sLen = TSSHUtils.WriteString(handle, false);
			Buffer = SBConcatArrays((byte)102, b, sLen);
			ReleaseArray(ref b);
			ReleaseArray(ref sLen);
			int BufLen = Buffer == null ? 0 : Buffer.Length;
			SBMove(Buffer, 0, FOutBuffer, 4, BufLen);
			ReleaseArray(ref Buffer);
			SendReply(BufLen);
		}

		/// <summary>
		/// SSH_FXP_EXTENDED_REPLY: type 201 and id, followed by the raw body, which is cut so the
		/// whole reply fits in 132068 bytes.
		/// </summary>
		protected virtual void sftpSendFxpExtendedReply(uint id, byte[] Buffer, int Offset, int Size)
		{
			byte[] TBuffer;
			int i1;
			int i2;
			byte[] b = GetBytes32(id);
			TBuffer = SBConcatArrays((byte)201, b);
			ReleaseArray(ref b);
			i1 = TBuffer == null ? 0 : TBuffer.Length;
			SBMove(TBuffer, 0, FOutBuffer, 4, i1);
			ReleaseArray(ref TBuffer);
			i2 = (int)TSBUtils.Min(Size, 132068 - i1);
			SBMove(Buffer, Offset, FOutBuffer, 4 + i1, i2);
			SendReply(i1 + i2);
		}

		/// <summary>
		/// Reached from the extended dispatcher; the name is compared again, then the handle string
		/// follows the name and a 64-bit line number follows the handle.
		/// </summary>
		protected virtual void sftpParseFxpTextSeek(uint id, int Size)
		{
			byte[] ReqBuf = null, handle = null;
			int h, len;
			try
			{
				ReqBuf = TSSHUtils.ReadBuffer(FInBuffer, 5, Size);
				if (!CompareContent(ReqBuf, SSH_EXT_TEXTSEEK))
					return;
				len = 5 + 4 + (ReqBuf == null ? 0 : ReqBuf.Length);
				handle = TSSHUtils.ReadBuffer(FInBuffer, len, Size);

				len += (handle == null ? 0 : handle.Length) + 4;
				long linenum = (long)TSSHUtils.ReadUINT64(FInBuffer, len, Size);

				h = StringToHandle(handle);
				if (IsValidHandle(h))
				{
					TSBSftpHandle handle_ = this[h];
					// Directory handles are refused with status 3 without calling OnTextSeek.
					if (!handle_.Directory)
						DoTextSeek(handle_.FData, linenum, ref FErrorCode, ref FComment);
					else
					{
						FErrorCode = 3;
						FComment = "Cannot seek directory";
					}
					if (FErrorCode == 0)
						sftpSendFxpStatus(id, 0, "", "");
					else
						sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
				}
				else
				
					sftpSendFxpStatus(id, 9, "Invalid handle", "");
			}
			finally
			{
				ReleaseArray(ref ReqBuf);
				ReleaseArray(ref handle);
			}
		}

		/// <summary>
		/// Switches the session to the version the client selects; it is accepted only if the
		/// versions extension was offered and the version's bit is set in FVersions. Any refusal or
		/// bad payload replies with an error and then closes the whole session through Close.
		/// </summary>
		protected virtual void sftpParseVersionSelect(uint id, byte[] ExtName, byte[] ExtData, ref bool Cont)
		{
			TElSftpVersionSelectExtension proc;
			Cont = false;
			if (FVersionSelect)
			{
				proc = new TElSftpVersionSelectExtension();
				proc.ExtType = ExtName;
				proc.ExtData = ExtData;
				try
				{
					if (!proc.LoadFromBuffer())
					{
						FErrorCode = 101;
						FComment = "Invalid packet";
						sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
						Close();
						return;
					}
					if ((proc.Version & FVersions) != 0)
					{
						// FVersion takes the selected bit mask and FServerVersion its number, so
						// all later packets use the new layout; the OK status is sent first, then
						// OnVersionChange.
						FVersion = proc.Version;
						FServerVersion = proc.VersionInt;
						sftpSendFxpStatus(id, 0, "", "");
						DoVersionChange(FVersion);
					}
					else
					{
						FErrorCode = 100;
						FComment = "Unsupported version";
						sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
						Close();
					}
				}
				finally
				{
					object o = proc;
					FreeAndNil(ref o);
					proc = (TElSftpVersionSelectExtension)o;
				}
			}
			else
			{
				FErrorCode = 101;
				FComment = "Invalid packet";
				sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
				Close();
			}
		}

		/// <summary>
		/// Answers the client's choice between the offered filename charset and UTF-8; only valid
		/// after the charset extension was sent.
		/// </summary>
		protected virtual void sftpParseFilenameTranslationControl(uint id, byte[] ExtName, byte[] ExtData, ref bool Cont)
		{
			TElSftpFilenameTranslationExtension msg;
			
			Cont = false;
			if (!FFTranslationControl)
			{
				FErrorCode = 8;
				FComment = "Unsupported extension";
				sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
				return;
			}
			msg = new TElSftpFilenameTranslationExtension();
			msg.ExtType = ExtName;
			msg.ExtData = ExtData;
			try
			{
				if (!msg.LoadFromBuffer())
				{
					FErrorCode = 101;
					FComment = "Invalid packet";
					sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
					Close();
					return;
				}
				sftpSendFxpStatus(id, 0, "", "");
				// Translation off switches to the offered FilenameCharset with UTF-8 disabled;
				// translation on keeps UTF-8 names.
				if (!msg.DoTranslate)
				{
					FNegotiatedCharset = FFilenameCharset;
					FUseUTF8 = false;
				}
				else
				{
					FNegotiatedCharset = "utf8";
					FUseUTF8 = true;
				}
			}
			finally
			{
				object o = msg;
				FreeAndNil(ref o);
				msg = (TElSftpFilenameTranslationExtension)o;
			}
		}

		/// <summary>
		/// Parses the client's vendor-id extension and keeps it in FClientVendorID, freeing any
		/// earlier one; Cont stays false, so it is never passed to OnExtendedRequest.
		/// </summary>
		protected virtual void sftpParseVendorID(uint id, byte[] ExtName, byte[] ExtData, ref bool Cont)
		{
			TElSftpVendorIDExtension msg;
			
			Cont = false;
			msg = new TElSftpVendorIDExtension();
			msg.UseUTF8 = FUseUTF8;
			
			msg.ExtType = ExtName;
			msg.ExtData = ExtData;
			try
			{
				if (!msg.LoadFromBuffer())
				{
					FErrorCode = 101;
					FComment = "Invalid packet";
					sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
					{object oo = msg;FreeAndNil(ref oo);msg = (TElSftpVendorIDExtension)oo;};
					return;
				}
				if (FClientVendorID != null)
				{
					object o = FClientVendorID;
					FreeAndNil(ref o);
					FClientVendorID = (TElSftpVendorIDExtension)o;
				}
				// Ownership of msg passes to the server here, so it is not freed on the success
				// path.
				FClientVendorID = msg;
				sftpSendFxpStatus(id, 0, "", "");
			}
			catch(Exception E)
			{
				if (DefaultExceptionHandler(E, InternalObjectID))
					throw;
				{
					object o = msg;
					FreeAndNil(ref o);
					msg = (TElSftpVendorIDExtension)o;
				}
			}
		}

		/// <summary>
		/// Serves a file-hash request by name through OnRequestFileHash or by handle through
		/// OnRequestFileHashByHandle; with neither an applicable field nor a handler, Cont is set
		/// so the request falls through to OnExtendedRequest.
		/// </summary>
		protected virtual void sftpParseCheckFile(uint id, byte[] ExtName, byte[] ExtData, ref bool Cont)
		{
			TElSftpCheckFileExtension msg;
			TElSftpCheckFileReply Reply;
			Cont = false;
			msg = new TElSftpCheckFileExtension();
			msg.UseUTF8 = FUseUTF8;

			msg.ExtType = ExtName;
			msg.ExtData = ExtData;
			Reply = new TElSftpCheckFileReply();
			Cont = false;
			try
			{
				if (!msg.LoadFromBuffer())
				{
					FErrorCode = 101;
					FComment = "Invalid packet";
					sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
					Close();
					return;
				}
				if ((msg.Name == null ? 0 : msg.Name.Length) > 0 && FOnRequestFileHash != null)
				{
					FOnRequestFileHash(this, msg, Reply, ref FErrorCode, ref FComment);
				}
				else if ((msg.Handle == null ? 0 : msg.Handle.Length) > 0 && FOnRequestFileHashByHandle != null)
				{
					// By-handle requests need an allocated non-directory handle: an unknown handle
					// gets status 9, a directory handle 24 (SSH_FX_FILE_IS_A_DIRECTORY).
					if (!IsValidHandle(StringToHandle(msg.Handle)))
					{
						FErrorCode = 9;
						FComment = "Invalid handle";
					}
					else
					{
						TSBSftpHandle handle = this[StringToHandle(msg.Handle)];
						if (handle == null)
						{
							FErrorCode = 9;
							FComment = "Invalid handle";
						}
						else if (handle.Directory)
						{
							FErrorCode = 24;
							FComment = "Invalid handle";
						}
						else
							FOnRequestFileHashByHandle(this, handle.Data, msg, Reply, ref FErrorCode, ref FComment);
					}
				}
				else
				{
					Cont = true;
					return;
				}

				if (FErrorCode == 0)
				{
					Reply.SaveToBuffer();
					// A handler that reports success but produces no hash data is answered with
					// status 4.
					if ((Reply.ReplyData == null ? 0 : Reply.ReplyData.Length) == 0)
					{
						FErrorCode = 4;
						FComment = "Unsupported value";
						sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
						return;
					}
					sftpSendFxpExtendedReply(id, Reply.ReplyData, 0, Reply.ReplyData == null ? 0 : Reply.ReplyData.Length);
				}
				else
				{
					sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
					return;
				}
			}
			finally
			{
				object o = msg;
				FreeAndNil(ref o);
				msg = (TElSftpCheckFileExtension)o;
				o = Reply;
				FreeAndNil(ref o);
				Reply = (TElSftpCheckFileReply)o;
			}
		}

		/// <summary>
		/// Reads a path from the extension data and asks OnRequestAvailableSpace to fill the reply.
		/// A path that fails to decode counts as empty and is answered with code 101; a non-empty
		/// path with no handler sets Cont for the generic path.
		/// </summary>
		protected virtual void sftpParseSpaceAvailable(uint id, byte[] ExtName, byte[] ExtData, ref bool Cont)
		{
			TElSftpSpaceAvailableReply Reply;
			byte[] name = null;
			Cont = false;
			string sPath=null;
			try
			{
				try
				{
					name = TSSHUtils.ReadBuffer(ExtData, 0, ExtData == null ? 0 :ExtData.Length);
					sPath = DecodeString(name);
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E, InternalObjectID))
						throw;
					sPath = "";
				}
				Reply = new TElSftpSpaceAvailableReply();
				try
				{
					if ((sPath == null ? 0 : sPath.Length) > 0)
					{
						if (FOnRequestAvailableSpace == null)
						{
							Cont = true;
							return;
						}
						FOnRequestAvailableSpace(this, sPath, Reply, ref FErrorCode, ref FComment);
					}
					else
					{
						FErrorCode = 101;
						FComment = "Invalid packet";
					}
					if (FErrorCode == 0)
					{
						Reply.SaveToBuffer();
						sftpSendFxpExtendedReply(id, Reply.ReplyData, 0, Reply.ReplyData == null ? 0 : Reply.ReplyData.Length);
					}
					else
					{
						sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
						return;
					}
				}
				finally
				{
					object o = Reply;
					FreeAndNil(ref o);
					Reply = (TElSftpSpaceAvailableReply)o;
				}
			}
			finally
			{
				ReleaseArray(ref name);
				ReleaseString(ref sPath);
				
			}
		}

		/// <summary>
		/// Same flow as sftpParseSpaceAvailable, using the statvfs reply and OnRequestStatVFS.
		/// </summary>
		protected virtual void sftpParseStatVFS(uint id, byte[] ExtName, byte[] ExtData, ref bool Cont)
		{
			TElSftpStatVFSReply Reply;
			byte[] name = null;
			Cont = false;
			string sPath=null;
			try
			{
				try
				{
					name = TSSHUtils.ReadBuffer(ExtData, 0, ExtData ==null? 0: ExtData.Length);
					sPath = DecodeString(name);
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E, InternalObjectID))
						throw;
					sPath = "";
				}
				Reply = new TElSftpStatVFSReply();
				try
				{
					if ((sPath == null ? 0 : sPath.Length) > 0)
					{
						if (FonRequestStatVFS == null)
						{
							Cont = true;
							return;
						}
						FonRequestStatVFS(this, sPath, Reply, ref FErrorCode, ref FComment);
					}
					else
					{
						FErrorCode = 101;
						FComment = "Invalid packet";
					}
					if (FErrorCode == 0)
					{
						Reply.SaveToBuffer();
						sftpSendFxpExtendedReply(id, Reply.ReplyData, 0, Reply.ReplyData == null ? 0 : Reply.ReplyData.Length);
					}
					else
					{
						sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
						return;
					}
				}
				finally
				{
					object o = Reply;
					FreeAndNil(ref o);
					Reply = (TElSftpStatVFSReply)o;
				}
			}
			finally
			{
				ReleaseArray(ref name);
				ReleaseString(ref sPath);

			}			
		}

		/// <summary>
		/// Resolves a home directory for the name in the extension data through
		/// OnRequestHomeDirectory and returns the path as a one-entry NAME reply with zeroed
		/// attributes; empty or undecodable names get code 101.
		/// </summary>
		protected virtual void sftpParseHomeDirectory(uint id, byte[] ExtName, byte[] ExtData, ref Boolean Cont)
		{			
			string name_ = null;
			byte[] name = null;
			string path = null;
			Cont = false;
			try
			{
				try
				{
					
					name = TSSHUtils.ReadBuffer(ExtData, 0, ExtData == null ? 0 : ExtData.Length);
					name_ = DecodeString(name);
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E, InternalObjectID))
						throw;
					name_ = "";
				}
				if ((name_ == null ? 0 : name_.Length) > 0)
				{
					if (FOnRequestHomeDirectory == null)
					{
						Cont = true;
						return;
					}
					FOnRequestHomeDirectory(this, name_, ref path, ref FErrorCode, ref FComment);
				}
				else
				{
					FErrorCode = 101;
					FComment = "Invalid packet";
				}
				if (FErrorCode == 0)
				{
					sftpSendFxpName0(id, path);
				}
				else
				{
					sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
					return;
				}
			}
			finally
			{
				ReleaseString(ref name_);
				ReleaseArray(ref name);
			}		
		}

		/// <summary>
		/// Parses source, destination and overwrite flag and hands them to OnCopyRemoteFile; with
		/// no handler Cont is set so OnExtendedRequest can take the request.
		/// </summary>
		protected virtual void sftpParseCopyRemoteFile(uint id, byte[] ExtName, byte[] ExtData, ref bool Cont)
		{
			Cont = false;
			TElSftpCopyFileExtension proc = new TElSftpCopyFileExtension();
			proc.UseUTF8 = FUseUTF8;
			proc.ExtType = ExtName;
			proc.ExtData = ExtData;
			try
			{
				if (!proc.LoadFromBuffer())
				{
					FErrorCode = 101;
					FComment = "Invalid packet";
					sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
					return;
				}
				if (FOnCopyRemoteFile != null)
				{
					FOnCopyRemoteFile(this, proc.Source, proc.Destination, proc.Overwrite, ref FErrorCode, ref FComment);
					if (FErrorCode == 0)
						sftpSendFxpStatus(id, 0, "", "");
					else
						sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
				}
				else
				
					Cont = true;
			}
			finally
			{
				object o = proc;
				FreeAndNil(ref o);
				proc = (TElSftpCopyFileExtension)o;
			}
		}

		/// <summary>
		/// Resolves the read and write handle strings to slots and hands their Data objects,
		/// offsets and length to OnCopyRemoteData; with no handler Cont is set.
		/// </summary>
		protected virtual void sftpParseCopyRemoteData(uint id, byte[] ExtName, byte[] ExtData, ref bool Cont)
		{
			Cont = false;
			TElSftpCopyDataExtension proc = new TElSftpCopyDataExtension();
			proc.ExtType = ExtName;
			proc.ExtData = ExtData;
			try
			{
				if (!proc.LoadFromBuffer())
				{
					FErrorCode = 101;
					FComment = "Invalid packet";
					sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
					return;
				}
				if (FOnCopyRemoteData != null)
				{
					int readHandle, writeHandle;
					readHandle = StringToHandle(proc.ReadHandle);
					writeHandle = StringToHandle(proc.WriteHandle);
					TSBSftpHandle rHandle = this[readHandle];
					TSBSftpHandle wHandle = this[writeHandle];
					// The check only rejects indexes outside the pool; the slots' Allocated flags
					// are not consulted here.
					if (readHandle == -1 || writeHandle == -1 || rHandle == null || wHandle == null)
					{
						FErrorCode = 9;
						FComment = "Invalid handle";
						sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
						return;
					}
					FOnCopyRemoteData(this, rHandle.Data, proc.ReadOffset, wHandle.Data, proc.WriteOffset, proc.DataLength, ref FErrorCode, ref FComment);
					if (FErrorCode == 0)
						sftpSendFxpStatus(id, 0, "", "");
					else
						sftpSendFxpStatus(id, (uint)FErrorCode, FComment, "");
				}
				else
				
					Cont = true;
			}
			finally
			{
				object o = proc;
				FreeAndNil(ref o);
				proc = (TElSftpCopyDataExtension)o;
			}
		}

		/// <summary>
		/// An empty value frees both converters and clears the name; otherwise the pair is created
		/// on first use and retargeted to the new charset. Both converters exist or neither does,
		/// so checking FRemoteEncodingToLocal is enough.
		/// </summary>
		protected void SetRemoteCharset(string Value)
		{
			if ((Value == null ? 0 : Value.Length) == 0)
			{
				if (FRemoteEncodingToLocal != null)
				{
					object o = FRemoteEncodingToLocal;
					FreeAndNil(ref o);
					FRemoteEncodingToLocal = (TPlConverter)o;
					o = FRemoteEncodingFromLocal;
					FreeAndNil(ref o);
					FRemoteEncodingFromLocal = (TPlConverter)o;
				}
				FRemoteCharset = "";
				return;
			}
			if (FRemoteEncodingToLocal == null)
			{
				FRemoteEncodingToLocal = new TPlConverter();
				FRemoteEncodingFromLocal = new TPlConverter();
				FRemoteEncodingToLocal.DstCharsetName = "unicode";
				FRemoteEncodingFromLocal.SrcCharsetName = "unicode";
			}
			FRemoteCharset = Value;
			FRemoteEncodingToLocal.SrcCharsetName = Value;
			FRemoteEncodingFromLocal.DstCharsetName = Value;
		}
		
		/// <summary>
		/// Starts with 16 handle slots, 64 directory-entry slots, all versions 0 to 6 enabled, CRLF
		/// newlines and UTF-8 strings; AOwner is not used by this constructor.
		/// </summary>
		public TElSFTPServer(SBBaseClasses.Component AOwner) : 
			base()
		{
			FHandles = new ArrayList();
			FInBuffer = new byte[132072];
			FOutBuffer = new byte[132072];
			FNewLineConvention = (byte[])SBConstants.__Global.CRLFByteArray;
			FFilenameCharset = "";
			FNegotiatedCharset = "";
			AllocateHandles(16);
			FFileInfos = new ArrayList();
			for (int i = 0; i <= 63; i++)
				FFileInfos.Add(new TElSftpFileInfo());
			FVersions = 127;
			FInBufferIndex = 0;
			FLangTag = "";
			FVersionSelect = false;
			FSupported = new SBSftpCommon.TElSftpSupportedExtension();
			FSupported.FillDefault();
			FClientVendorID = null;
			FUseUTF8 = true;
			FUseUTF8OnSFTP3 = false;
			FCustomEncoding = null;
			FRemoteCharset = "";
			FRemoteEncodingToLocal = null;
			FRemoteEncodingFromLocal = null;
			FSharedResource = new TElSharedResource();
		}

		public TElSFTPServer() : this(null) { }
		
		/// <summary>
		/// Frees every handle slot, entry slot and owned extension or converter, then releases the
		/// buffers; handler Data objects in open slots are not closed here.
		/// </summary>
		public override void Destroy()
		{
			int i;
			TElSftpFileInfo inf;
			AllocateHandles(0);
			{ object o_ = FHandles; FreeAndNil(ref o_); FHandles = (ArrayList)o_; };
			for (i = 0; i <= FFileInfos.Count - 1; i++)
			{
				inf = FFileInfos[i] as TElSftpFileInfo;
				{ object o_ = inf; FreeAndNil(ref o_); inf = (TElSftpFileInfo)o_; };
			}
			{ object o_ = FSharedResource; FreeAndNil(ref o_); FSharedResource = (TElSharedResource)o_; };
			{ object o_ = FFileInfos; FreeAndNil(ref o_); FFileInfos = (ArrayList)o_; };
			{ object o_ = FSupported; FreeAndNil(ref o_); FSupported = (TElSftpSupportedExtension)o_; };
			if (FClientVendorID != null)
			{
				object o = FClientVendorID;
				FreeAndNil(ref o);
				FClientVendorID = (TElSftpVendorIDExtension)o;
			}
			if (FRemoteEncodingToLocal != null)
			{
				object o = FRemoteEncodingToLocal;	
				FreeAndNil(ref o);
				FRemoteEncodingToLocal = (TPlConverter)o;
				o = FRemoteEncodingFromLocal;	
				FreeAndNil(ref o);	
				FRemoteEncodingFromLocal = (TPlConverter)o;
			}
			ReleaseArray(ref FInBuffer);
			ReleaseArray(ref FOutBuffer);
			ReleaseArray(ref FNewLineConvention);
			ReleaseString(ref FFilenameCharset);
			ReleaseString(ref FNegotiatedCharset);
			base.Destroy();
		}
		
		/// <summary>
		/// Under the write lock, ends every allocated handle through OnCloseHandle or OnFindClose
		/// (their error results are ignored), marks the slots free, raises OnClose and clears
		/// FActive. sftpParseVersionSelect and sftpParseCheckFile also call it when they reject a
		/// request.
		/// </summary>
		public void Close()
		{
			int i;
			int tmp = 0;
			string msg = null;
			FSharedResource.WaitToWrite();
			try
			{
				TSBSftpHandle handle;
				for (i = 0; i <= FHandles.Count - 1; i++)
				{
					handle = this[i];
					if (handle.Allocated)
					{
						if (!handle.Directory)
							DoCloseHandle(handle.Data, ref tmp, ref msg);
						else
						
							DoFindClose(handle.Data, ref tmp, ref msg);
						handle.Allocated = false;
					}
				}
				DoClose();
				FInBufferIndex = 0;
				FActive = false;
			}
			finally
			{
				FSharedResource.Done();
			}	
		}
		
		/// <summary>
		/// Checks the license, seeds the random generator and marks the server active under the
		/// write lock; buffers and handles are not reset here.
		/// </summary>
		public void Open()
		{
			CheckLicenseKey();
			if (SwSLicenseKeySet() && !SwSPackageIncluded(16)) 
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			SBRndSeed(EmptyArray());
			FSharedResource.WaitToWrite();
			try
			{
				FInBufferIndex = 0;
				FActive = true;
			}
			finally
			{
				FSharedResource.Done();
			}	
		}
		
		public bool Active
		{
			get
			{
				return FActive;
			}
		}
		
		/// <summary>
		/// Setting this overrides the negotiated layout for all later packets without changing
		/// Version.
		/// </summary>
		public int ServerVersion
		{
			get
			{
				return FServerVersion;
			}
			set
			{
				FServerVersion = value;
			}
		}
		
		/// <summary>
		/// Read by sftpSendFxpVersion, so a change applies only to versions negotiated afterwards.
		/// </summary>
		public byte[] NewLineConvention
		{
			get
			{
				return FNewLineConvention;
			}
			set
			{
				FNewLineConvention = value;
			}
		}
		
		public string NegotiatedCharset
		{
			get
			{
				return FNegotiatedCharset;
			}
		}
		
		public short Version
		{
			get
			{
				return FVersion;
			}
		}
		
		/// <summary>
		/// Overwritten during version negotiation and filename-translation control, so a value set
		/// before INIT does not last.
		/// </summary>
		public bool UseUTF8
		{
		  get
		  {
		    return FUseUTF8;
		  }
		  set
		  {
		    FUseUTF8 = value;
		  }
		}

		public bool UseUTF8OnSFTP3
		{
		  get
		  {
		    return FUseUTF8OnSFTP3;
		  }
		  set
		  {
		    FUseUTF8OnSFTP3 = value;
		  }
		}

		public Encoding CustomEncoding
		{
		  get
		  {
		    return FCustomEncoding;
		  }
		  set
		  {
		    FCustomEncoding = value;
		  }
		}

		/// <summary>
		/// Routes through SetRemoteCharset so the converter pair is created, retargeted or freed
		/// together.
		/// </summary>
		public string RemoteCharset
		{
			get
			{
				return FRemoteCharset;
			}
			set
			{
				SetRemoteCharset(value);
			}
		}

		public TElSftpSupportedExtension Supported
		{
		  get
		  {
		    return FSupported;
		  }
		}

		public TElSftpVendorIDExtension ClientVendorID
		{
			get
			{
				return FClientVendorID;
			}
		}
		/// <summary>
		/// Must be set before INIT to be offered; only version 6 sessions see it.
		/// </summary>
		public string FilenameCharset
		{
			get
			{
				return FFilenameCharset;
			}
			set
			{
				FFilenameCharset = value;
			}
		}
		
		/// <summary>
		/// Bit n enables protocol version n; it is read at INIT and on version-select.
		/// </summary>
		public Int16 Versions
		{
			get
			{
				return FVersions;
			}
			set
			{
				FVersions = value;
			}
		}
		
		/// <summary>
		/// Each event keeps a multicast delegate; with several handlers attached, ref parameters
		/// such as ErrorCode pass through them in order and the last handler's values decide the
		/// reply.
		/// </summary>
		public event TElSFTPServerBlockEvent OnBlock
		{
			add
			{
				FOnBlock = (TElSFTPServerBlockEvent) Delegate.Combine(FOnBlock, value);
			}
			remove { FOnBlock = (TElSFTPServerBlockEvent) Delegate.Remove(FOnBlock, value); }
		}
		public event TElSFTPServerUnblockEvent OnUnblock
		{
			add
			{
				FOnUnblock = (TElSFTPServerUnblockEvent) Delegate.Combine(FOnUnblock, value);
			}
			remove { FOnUnblock = (TElSFTPServerUnblockEvent) Delegate.Remove(FOnUnblock, value); }
		}
		public event TNotifyEvent OnClose
		{
			add
			{
				FOnClose = (TNotifyEvent) Delegate.Combine(FOnClose, value);
			}
			remove { FOnClose = (TNotifyEvent) Delegate.Remove(FOnClose, value); }
		}
		public event TElSFTPServerCloseHandleEvent OnCloseHandle
		{
			add
			{
				FOnCloseHandle = (TElSFTPServerCloseHandleEvent) Delegate.Combine(FOnCloseHandle, value);
			}
			remove { FOnCloseHandle = (TElSFTPServerCloseHandleEvent) Delegate.Remove(FOnCloseHandle, value); }
		}
		public event TElSFTPServerCreateDirectoryEvent OnCreateDirectory
		{
			add
			{
				FOnCreateDirectory = (TElSFTPServerCreateDirectoryEvent) Delegate.Combine(FOnCreateDirectory, value);
			}
			remove { FOnCreateDirectory = (TElSFTPServerCreateDirectoryEvent) Delegate.Remove(FOnCreateDirectory, value); }
		}
		public event TElSFTPServerCreateHardLinkEvent OnCreateHardLink
		{
			add
			{
				FOnCreateHardLink = (TElSFTPServerCreateHardLinkEvent) Delegate.Combine(FOnCreateHardLink, value);
			}
			remove { FOnCreateHardLink = (TElSFTPServerCreateHardLinkEvent) Delegate.Remove(FOnCreateHardLink, value); }
		}
		public event TElSFTPServerCreateSymLinkEvent OnCreateSymLink
		{
			add
			{
				FOnCreateSymLink = (TElSFTPServerCreateSymLinkEvent) Delegate.Combine(FOnCreateSymLink, value);
			}
			remove { FOnCreateSymLink = (TElSFTPServerCreateSymLinkEvent) Delegate.Remove(FOnCreateSymLink, value); }
		}
		public event TSBSftpErrorEvent OnError
		{
			add
			{
				FOnError = (TSBSftpErrorEvent) Delegate.Combine(FOnError, value);
			}
			remove { FOnError = (TSBSftpErrorEvent) Delegate.Remove(FOnError, value); }
		}
		public event TElSFTPServerFindCloseEvent OnFindClose
		{
			add
			{
				FOnFindClose = (TElSFTPServerFindCloseEvent) Delegate.Combine(FOnFindClose, value);
			}
			remove { FOnFindClose = (TElSFTPServerFindCloseEvent) Delegate.Remove(FOnFindClose, value); }
		}
		public event TElSFTPServerFindFirstEvent OnFindFirst
		{
			add
			{
				FOnFindFirst = (TElSFTPServerFindFirstEvent) Delegate.Combine(FOnFindFirst, value);
			}
			remove { FOnFindFirst = (TElSFTPServerFindFirstEvent) Delegate.Remove(FOnFindFirst, value); }
		}
		public event TElSFTPServerFindNextEvent OnFindNext
		{
			add
			{
				FOnFindNext = (TElSFTPServerFindNextEvent) Delegate.Combine(FOnFindNext, value);
			}
			remove { FOnFindNext = (TElSFTPServerFindNextEvent) Delegate.Remove(FOnFindNext, value); }
		}
		public event TNotifyEvent OnOpen
		{
			add
			{
				FOnOpen = (TNotifyEvent) Delegate.Combine(FOnOpen, value);
			}
			remove { FOnOpen = (TNotifyEvent) Delegate.Remove(FOnOpen, value); }
		}
		public event TElSFTPServerOpenFileEvent OnOpenFile
		{
			add
			{
				FOnOpenFile = (TElSFTPServerOpenFileEvent) Delegate.Combine(FOnOpenFile, value);
			}
			remove { FOnOpenFile = (TElSFTPServerOpenFileEvent) Delegate.Remove(FOnOpenFile, value); }
		}
		public event TElSFTPServerReadEvent OnReadFile
		{
			add
			{
				FOnReadFile = (TElSFTPServerReadEvent) Delegate.Combine(FOnReadFile, value);
			}
			remove { FOnReadFile = (TElSFTPServerReadEvent) Delegate.Remove(FOnReadFile, value); }
		}
		public event TElSFTPServerReadSymLinkEvent OnReadSymLink
		{
			add
			{
				FOnReadSymLink = (TElSFTPServerReadSymLinkEvent) Delegate.Combine(FOnReadSymLink, value);
			}
			remove { FOnReadSymLink = (TElSFTPServerReadSymLinkEvent) Delegate.Remove(FOnReadSymLink, value); }
		}
		public event TElSFTPServerReceiveEvent OnReceive
		{
			add
			{
				FOnReceive = (TElSFTPServerReceiveEvent) Delegate.Combine(FOnReceive, value);
			}
			remove { FOnReceive = (TElSFTPServerReceiveEvent) Delegate.Remove(FOnReceive, value); }
		}
		public event TElSFTPServerRemoveEvent OnRemove
		{
			add
			{
				FOnRemove = (TElSFTPServerRemoveEvent) Delegate.Combine(FOnRemove, value);
			}
			remove { FOnRemove = (TElSFTPServerRemoveEvent) Delegate.Remove(FOnRemove, value); }
		}
		public event TElSFTPServerRenameFileEvent OnRenameFile
		{
			add
			{
				FOnRenameFile = (TElSFTPServerRenameFileEvent) Delegate.Combine(FOnRenameFile, value);
			}
			remove { FOnRenameFile = (TElSFTPServerRenameFileEvent) Delegate.Remove(FOnRenameFile, value); }
		}
		public event TElSFTPServerRequestAbsolutePathEvent OnRequestAbsolutePath
		{
			add
			{
				FOnRequestAbsolutePath = (TElSFTPServerRequestAbsolutePathEvent) Delegate.Combine(FOnRequestAbsolutePath, value);
			}
			remove { FOnRequestAbsolutePath = (TElSFTPServerRequestAbsolutePathEvent) Delegate.Remove(FOnRequestAbsolutePath, value); }
		}
		public event TElSFTPServerRequestAttributesEvent OnRequestAttributes
		{
			add
			{
				FOnRequestAttributes = (TElSFTPServerRequestAttributesEvent) Delegate.Combine(FOnRequestAttributes, value);
			}
			remove { FOnRequestAttributes = (TElSFTPServerRequestAttributesEvent) Delegate.Remove(FOnRequestAttributes, value); }
		}
		public event TElSFTPServerRequestAttributes2Event OnRequestAttributes2
		{
			add
			{
				FOnRequestAttributes2 = (TElSFTPServerRequestAttributes2Event) Delegate.Combine(FOnRequestAttributes2, value);
			}
			remove { FOnRequestAttributes2 = (TElSFTPServerRequestAttributes2Event) Delegate.Remove(FOnRequestAttributes2, value); }
		}
		public event TElSFTPServerSendEvent OnSend
		{
			add
			{
				FOnSend = (TElSFTPServerSendEvent) Delegate.Combine(FOnSend, value);
			}
			remove { FOnSend = (TElSFTPServerSendEvent) Delegate.Remove(FOnSend, value); }
		}
		public event TElSFTPServerSetAttributesEvent OnSetAttributes
		{
			add
			{
				FOnSetAttributes = (TElSFTPServerSetAttributesEvent) Delegate.Combine(FOnSetAttributes, value);
			}
			remove { FOnSetAttributes = (TElSFTPServerSetAttributesEvent) Delegate.Remove(FOnSetAttributes, value); }
		}
		public event TElSFTPServerSetAttributes2Event OnSetAttributes2
		{
			add
			{
				FOnSetAttributes2 = (TElSFTPServerSetAttributes2Event) Delegate.Combine(FOnSetAttributes2, value);
			}
			remove { FOnSetAttributes2 = (TElSFTPServerSetAttributes2Event) Delegate.Remove(FOnSetAttributes2, value); }
		}
		public event TElSFTPServerTextSeekEvent OnTextSeek
		{
			add
			{
				FOnTextSeek = (TElSFTPServerTextSeekEvent) Delegate.Combine(FOnTextSeek, value);
			}
			remove { FOnTextSeek = (TElSFTPServerTextSeekEvent) Delegate.Remove(FOnTextSeek, value); }
		}
		public event TElSFTPServerWriteEvent OnWriteFile
		{
			add
			{
				FOnWriteFile = (TElSFTPServerWriteEvent) Delegate.Combine(FOnWriteFile, value);
			}
			remove { FOnWriteFile = (TElSFTPServerWriteEvent) Delegate.Remove(FOnWriteFile, value); }
		}
		public event TElSFTPServerExtendedRequestEvent OnExtendedRequest
		{
			add
			{
				FOnExtendedRequest = (TElSFTPServerExtendedRequestEvent) Delegate.Combine(FOnExtendedRequest, value);
			}
			remove { FOnExtendedRequest = (TElSFTPServerExtendedRequestEvent) Delegate.Remove(FOnExtendedRequest, value); }
		}
		public event TElSftpServerVersionChangeEvent OnVersionChange
		{
			add
			{
				FOnVersionChange = (TElSftpServerVersionChangeEvent) Delegate.Combine(FOnVersionChange, value);
			}
			remove { FOnVersionChange = (TElSftpServerVersionChangeEvent) Delegate.Remove(FOnVersionChange, value); }
		}
		public event TElSFTPServerSendVendorIDEvent OnSendVendorID
		{
			add
			{
				FOnSendVendorID = (TElSFTPServerSendVendorIDEvent) Delegate.Combine(FOnSendVendorID, value);
			}
			remove { FOnSendVendorID = (TElSFTPServerSendVendorIDEvent) Delegate.Remove(FOnSendVendorID, value); }
		}
		public event TElSFTPServerRequestFileHashEvent OnRequestFileHash
		{
			add
			{
				FOnRequestFileHash = (TElSFTPServerRequestFileHashEvent) Delegate.Combine(FOnRequestFileHash, value);
			}
			remove { FOnRequestFileHash = (TElSFTPServerRequestFileHashEvent) Delegate.Remove(FOnRequestFileHash, value); }
		}
		public event TElSFTPServerRequestFileHashByHandleEvent OnRequestFileHashByHandle
		{
			add
			{
				FOnRequestFileHashByHandle = (TElSFTPServerRequestFileHashByHandleEvent) Delegate.Combine(FOnRequestFileHashByHandle, value);
			}
			remove { FOnRequestFileHashByHandle = (TElSFTPServerRequestFileHashByHandleEvent) Delegate.Remove(FOnRequestFileHashByHandle, value); }
		}
		public event TElSFTPServerRequestAvailableSpaceEvent OnRequestAvailableSpace
		{
			add
			{
				FOnRequestAvailableSpace = (TElSFTPServerRequestAvailableSpaceEvent) Delegate.Combine(FOnRequestAvailableSpace, value);
			}
			remove { FOnRequestAvailableSpace = (TElSFTPServerRequestAvailableSpaceEvent) Delegate.Remove(FOnRequestAvailableSpace, value); }
		}
		public event TElSFTPServerRequestHomeDirectoryEvent OnRequestHomeDirectory
		{
			add
			{
				FOnRequestHomeDirectory = (TElSFTPServerRequestHomeDirectoryEvent)Delegate.Combine(FOnRequestHomeDirectory, value);
			}
			remove { FOnRequestHomeDirectory = (TElSFTPServerRequestHomeDirectoryEvent)Delegate.Remove(FOnRequestHomeDirectory, value); }
		}
		
		public event TElSFTPServerRequestStatVFSEvent OnRequestStatVFS
		{
			add
			{
				FonRequestStatVFS = (TElSFTPServerRequestStatVFSEvent) Delegate.Combine(FonRequestStatVFS, value);
			}
			remove { FonRequestStatVFS = (TElSFTPServerRequestStatVFSEvent) Delegate.Remove(FonRequestStatVFS, value); }
		}
		public event TElSFTPServerCopyRemoteFileEvent OnCopyRemoteFile
		{
			add
			{
				FOnCopyRemoteFile = (TElSFTPServerCopyRemoteFileEvent) Delegate.Combine(FOnCopyRemoteFile, value);
			}
			remove { FOnCopyRemoteFile = (TElSFTPServerCopyRemoteFileEvent) Delegate.Remove(FOnCopyRemoteFile, value); }
		}
		public event TElSFTPServerCopyRemoteDataEvent OnCopyRemoteData
		{
			add
			{
				FOnCopyRemoteData = (TElSFTPServerCopyRemoteDataEvent) Delegate.Combine(FOnCopyRemoteData, value);
			}
			remove { FOnCopyRemoteData = (TElSFTPServerCopyRemoteDataEvent) Delegate.Remove(FOnCopyRemoteData, value); }
		}
		public event TElSFTPServerReturnPathEvent OnMakeTempFolder
		{
			add
			{
				FOnMakeTempFolder = (TElSFTPServerReturnPathEvent)Delegate.Combine(FOnMakeTempFolder, value);
			}
			remove { FOnMakeTempFolder = (TElSFTPServerReturnPathEvent)Delegate.Remove(FOnMakeTempFolder, value); }
		}
		public event TElSFTPServerReturnPathEvent OnRequestTempFolder
		{
			add
			{
				FOnRequestTempFolder = (TElSFTPServerReturnPathEvent)Delegate.Combine(FOnRequestTempFolder, value);
			}
			remove { FOnRequestTempFolder = (TElSFTPServerReturnPathEvent)Delegate.Remove(FOnRequestTempFolder, value); }
		}

	}	
}
