/*
 * Adds the SFTP operations for byte-range locks, closing handles, writes, text-file flushing and
 * named extension requests, plus transfer block-size selection and public state properties. Each
 * operation checks Active, sends its packet, and in SynchronousMode records the pending operation
 * in FSyncRequest. It then polls the MessageLoop handler until FSyncRequestComplete matches,
 * resets both fields to soNone and turns FLastSyncError into the result. Every *Sync wrapper
 * requires SynchronousMode, clears FLastSyncError, calls the bool method and throws an
 * EElSFTPError built from FLastSyncError and FLastSyncComment when it returns false. Most
 * extension requests serialize a parameter object to bytes and pass them through ExtensionCmd.
 */
using System;
using SBSftpCommon;

namespace SBSftp
{
	public partial class TElSftpClient : SBBaseClasses.TSBControlBase
	{
		/// <summary>
		/// Locks a byte range of an open handle; in asynchronous mode true only means the request
		/// was sent. Needs protocol version 6 or higher; below that it returns false without
		/// calling DoError and without sending anything.
		/// </summary>
		public bool Block(byte[] Handle, long Offset, long Length, int LockMask)
		{
			bool Block = false;
			if (!Active)
			{
				DoError(6, "SFTP component not connected");
				return false;
			}
			Block = true;
			if ((FSFTPVersion < 6))
			{
				return false;
			}
			SendBlock(Handle, Offset, Length, LockMask);
			// Waits for the reply here; the loop ends when the completion field matches soBlock or
			// when FMessageLoop returns false. In either case the request fields are reset so the
			// next operation starts from soNone.
			if (SynchronousMode)
			{
				FSyncRequest = TElSftpOperation.soBlock;
				while (FSyncRequestComplete != FSyncRequest)
				{
					if (!FMessageLoop())
					{
						break;
					}
					System.Threading.Thread.Sleep(0);
				}
				FSyncRequest = TElSftpOperation.soNone;
				FSyncRequestComplete = TElSftpOperation.soNone;
				// A result of true requires FLastSyncError to still be 0 after the wait, so any
				// nonzero code recorded for this request means failure.
				Block = (FLastSyncError == 0);
			}
			return Block;
		}

		/// <summary>
		/// Clearing FLastSyncError first keeps an error code left over from an earlier request from
		/// causing a failure here, and from being reported in its place.
		/// </summary>
		public void BlockSync(byte[] Handle, long Offset, long Length, int LockMask)
		{
			if (!SynchronousMode)
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
			}
			FLastSyncError = 0;
			if (!Block(Handle, Offset, Length, LockMask))
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
			}
		}
		/// <summary>
		/// Mirrors Block for releasing a lock and has the same version-6 requirement; the wait is
		/// keyed on soUnblock.
		/// </summary>
		public bool Unblock(byte[] Handle, long Offset, long Length)
		{
			bool Unblock = false;
			if (!Active)
			{
				DoError(6, "SFTP component not connected");
				return false;
			}
			Unblock = true;
			if ((FSFTPVersion < 6))
			{
				return false;
			}
			SendUnblock(Handle, Offset, Length);
			if (SynchronousMode)
			{
				FSyncRequest = TElSftpOperation.soUnblock;
				while (FSyncRequestComplete != FSyncRequest)
				{
					if (!FMessageLoop())
					{
						break;
					}
					System.Threading.Thread.Sleep(0);
				}
				FSyncRequest = TElSftpOperation.soNone;
				FSyncRequestComplete = TElSftpOperation.soNone;
				Unblock = (FLastSyncError == 0);
			}
			return Unblock;
		}
		public void UnblockSync(byte[] Handle, long Offset, long Length)
		{
			if (!SynchronousMode)
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
			}
			FLastSyncError = 0;
			if (!Unblock(Handle, Offset, Length))
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
			}
		}
		/// <summary>
		/// Removes a text-mode handle from the local text-handle list before sending the close.
		/// That step runs even if the close later fails, so after this call the handle is never
		/// treated as a text handle again.
		/// </summary>
		public bool CloseHandle(byte[] Handle)
		{
			bool CloseHandle = false;
			if (!Active)
			{
				DoError(6, "SFTP component not connected");
				return false;
			}
			if (IsTextHandle(Handle))
			{
				RemoveTextHandleFromList(Handle);
			}
			CloseHandle = true;
			SendClose(Handle);
			if (SynchronousMode)
			{
				FSyncRequest = TElSftpOperation.soCloseHandle;
				while (FSyncRequestComplete != FSyncRequest)
				{
					if (!FMessageLoop())
					{
						break;
					}
					System.Threading.Thread.Sleep(0);
				}
				FSyncRequest = TElSftpOperation.soNone;
				FSyncRequestComplete = TElSftpOperation.soNone;
				CloseHandle = (FLastSyncError == 0);
			}
			return CloseHandle;
		}
		public void CloseHandleSync(byte[] Handle)
		{
			if (!SynchronousMode)
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
			}
			FLastSyncError = 0;
			if (!CloseHandle(Handle))
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
			}
		}
		/// <summary>
		/// Uploads Buffer at Offset through a transfer manager. A null Buffer gives a length of 0.
		/// The data is cloned before PrepareTransfer, which takes the array by ref, and the clone
		/// is released in finally even when Run throws.
		/// </summary>
		public bool Write(byte[] Handle, long Offset, byte[] Buffer)
		{
			bool Write = false;
			uint Len = 0;
			byte[] TempBuffer = null;
			if (!Active)
			{
				DoError(6, "SFTP component not connected");
				return false;
			}
			try 
			{
				byte[] TempLocal_Buffer = Buffer;
				Len = (uint) ((TempLocal_Buffer != null) ? TempLocal_Buffer.Length : 0);
				TempBuffer = SBUtils.__Global.CloneArray(Buffer);
				SBSftpCommon.TElSftpTransferManager manager = PrepareTransfer(Handle, Offset, ref TempBuffer, 0, (int) Len, SBSftpCommon.TSBSftpTransferDirection.tdUpload);
				// FSyncRequest is set before manager.Run starts the transfer, which differs from
				// Block, where it is set after sending.
				if (SynchronousMode)
				{
					FSyncRequest = TElSftpOperation.soWrite;
				}
				manager.Run();
				Write = true;
				if (SynchronousMode)
				{
					// This wait loop polls FMessageLoop without the Sleep(0) that the other loops
					// in this class use.
					while (FSyncRequestComplete != FSyncRequest)
					{
						if (!FMessageLoop())
						{
							break;
						}
					}
					FSyncRequest = TElSftpOperation.soNone;
					FSyncRequestComplete = TElSftpOperation.soNone;
					Write = (FLastSyncError == 0);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TempBuffer);
			}
			return Write;
		}

		/// <summary>
		/// Copies Count bytes starting at StartIndex into a new array, then calls the
		/// three-argument Write with it. For example, StartIndex 4 and Count 10 send bytes 4 to 13
		/// of Buffer to the remote Offset.
		/// </summary>
		public bool Write(byte[] Handle, long Offset, byte[] Buffer, int StartIndex, int Count)
		{
			byte[] TempBuffer = null;
			try 
			{
				SBUtils.__Global.SetLength(ref TempBuffer, Count);
				SBUtils.__Global.SBMove(Buffer, StartIndex, TempBuffer, 0, Count);
				return Write(Handle, Offset, TempBuffer);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TempBuffer);
			}
		}

		public void WriteSync(byte[] Handle, long Offset, byte[] Buffer)
		{
			if (!SynchronousMode)
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
			}
			FLastSyncError = 0;
			if (!Write(Handle, Offset, Buffer))
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
			}
		}

		/// <summary>
		/// Same slicing as the bool overload, but delegates to WriteSync, so failures surface as
		/// exceptions and the temporary slice is still released in finally.
		/// </summary>
		public void WriteSync(byte[] Handle, long Offset, byte[] Buffer, int StartIndex, int Count)
		{
			byte[] TempBuffer = null;
			try 
			{
				SBUtils.__Global.SetLength(ref TempBuffer, Count);
				SBUtils.__Global.SBMove(Buffer, StartIndex, TempBuffer, 0, Count);
				WriteSync(Handle, Offset, TempBuffer);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TempBuffer);
			}
		}

		/// <summary>
		/// Flushes bytes cached for a text-mode handle to the server at the offset tracked for that
		/// handle. An empty cache returns true without sending, so repeated calls are harmless.
		/// </summary>
		public bool FinalizeTextWrite(byte[] Handle)
		{
			bool FinalizeTextWrite = false;
			byte[] Cache = null;
			uint ResultLen = 0;
			try 
			{
				SBUtils.__Global.SetLength(ref Cache, 0);
				if (!Active)
				{
					DoError(6, "SFTP component not connected");
					return false;
				}
				// Only handles registered as text handles carry a cache; any other handle reports
				// error 105 and returns false.
				if (!IsTextHandle(Handle))
				{
					DoError(105, "The supplied handle is not a text file handle");
					return false;
				}
				FinalizeTextWrite = true;
				Cache = GetCacheForTextHandle(Handle);
				if (((Cache != null) ? Cache.Length : 0) == 0)
				{
					return FinalizeTextWrite;
				}
				if (SynchronousMode)
				{
					FSyncRequest = TElSftpOperation.soWrite;
				}
				// The stored cache is replaced with an empty array before sending. Text written
				// after this call therefore starts a fresh cache, while the local Cache still
				// holds the bytes being sent and is released in finally.
				SetCacheForTextHandle(Handle, SBUtils.__Global.EmptyArray());
				SendWrite(Handle, GetRealOffsetForTextHandle(Handle), Cache, 0, ((Cache != null) ? Cache.Length : 0), ref ResultLen);

				if (SynchronousMode)
				{
					while (FSyncRequestComplete != FSyncRequest)
					{
						if (!FMessageLoop())
						{
							break;
						}
						System.Threading.Thread.Sleep(0);
					}
					FSyncRequest = TElSftpOperation.soNone;
					FSyncRequestComplete = TElSftpOperation.soNone;
					FinalizeTextWrite = (FLastSyncError == 0);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Cache);
			}
			return FinalizeTextWrite;
		}
		public void FinalizeTextWriteSync(byte[] Handle)
		{
			if (!SynchronousMode)
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
			}
			FLastSyncError = 0;
			if (!FinalizeTextWrite(Handle))
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
			}
		}
		/// <summary>
		/// Each overload converts its input and ends in the byte[] Extension and DataBuffer
		/// version; omitted data becomes an empty array.
		/// </summary>
		public bool ExtensionCmd(string Extension)
		{
			bool Result = ExtensionCmd(Extension, SBUtils.__Global.EmptyArray());
			return Result;
		}
		public bool ExtensionCmd(string Extension, byte[] DataBuffer)
		{
			bool Result = ExtensionCmd(SBUtils.__Global.BytesOfString(Extension), DataBuffer);
			return Result;
		}
		public bool ExtensionCmd(byte[] Extension)
		{
			bool Result = ExtensionCmd(Extension, SBUtils.__Global.EmptyArray());
			return Result;
		}
		/// <summary>
		/// Sends an SSH_FXP_EXTENDED-style request named by Extension with DataBuffer as payload.
		/// Needs version 3 or higher; below that it throws error 8 instead of calling DoError.
		/// </summary>
		public bool ExtensionCmd(byte[] Extension, byte[] DataBuffer)
		{
			byte[] TempStr = null;
			bool ExtensionCmd = false;
			if (!Active)
			{
				DoError(6, "SFTP component not connected");
				return ExtensionCmd;
			}
			if (FSFTPVersion < 3)
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(8, "Unsupported operation");
			}
			ExtensionCmd = true;
			// The name is turned back into a string and passed through EncodeString, so it is
			// encoded the same way as other strings this client sends. The encoded copy is
			// released right after sending.
			TempStr = this.EncodeString(SBUtils.__Global.StringOfBytes(Extension));
			SendExtended(TempStr, DataBuffer);
			SBUtils.__Global.ReleaseArray(ref TempStr);
			if (SynchronousMode)
			{
				FSyncRequest = TElSftpOperation.soExtension;
				// Only extension requests reset FLastSyncError inside the wait itself, so the
				// result reflects only this reply.
				FLastSyncError = 0;
				while (FSyncRequestComplete != FSyncRequest)
				{
					if (!FMessageLoop())
					{
						break;
					}
					System.Threading.Thread.Sleep(0);
				}
				FSyncRequest = TElSftpOperation.soNone;
				FSyncRequestComplete = TElSftpOperation.soNone;
				// Treats both code 0 and code 1 as success: FLastSyncError 1 returns true, while 4
				// returns false.
				ExtensionCmd = (!(FLastSyncError != 0)) || (FLastSyncError == 1);
			}
			return ExtensionCmd;
		}
		public void ExtensionCmdSync(string Extension, byte[] DataBuffer)
		{
			if (!SynchronousMode)
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
			}
			FLastSyncError = 0;
			if (!ExtensionCmd(Extension, DataBuffer))
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
			}
		}
		public void ExtensionCmdSync(string Extension)
		{
			if (!SynchronousMode)
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
			}
			FLastSyncError = 0;
			if (!ExtensionCmd(Extension))
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
			}
		}

    /// <summary>
    /// Builds the payload for the "text-seek" extension: the handle as a length-prefixed SSH
    /// string, then LineNumber as 8 bytes from GetBytes64. Needs version 4 and reports a lower
    /// version with DoError 104 rather than throwing.
    /// </summary>
    public bool TextSeek(byte[] Handle, long LineNumber)
		{
			byte[] Extended = null;
			byte[] Temp = null;
			byte[] Temp2 = null;
			bool TextSeek = false;
			if (!Active)
			{
				DoError(6, "SFTP component not connected");
				return TextSeek;
			}
			if (FSFTPVersion < 4)
			{
				DoError(104, "Unsupported operation");
				return TextSeek;
			}
			// The pieces are released as soon as they are concatenated; only the combined buffer
			// lives until the request is sent.
			Temp = SBSSHUtils.__Global.WriteString(Handle, false);
			Temp2 = SBUtils.__Global.GetBytes64(LineNumber);
			Extended = SBUtils.__Global.SBConcatArrays(Temp, Temp2);
			SBUtils.__Global.ReleaseArray(ref Temp);
			SBUtils.__Global.ReleaseArray(ref Temp2);
			try 
			{
				TextSeek = ExtensionCmd("text-seek", Extended);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Extended);
			}
			return TextSeek;
		}
		public void TextSeekSync(byte[] Handle, long LineNumber)
		{
			if (!SynchronousMode)
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
			}
			FLastSyncError = 0;
			if (!TextSeek(Handle, LineNumber))
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
			}
		}
		/// <summary>
		/// VendorID.SaveToBuffer must run first because it fills ExtType and ExtData, which are
		/// then sent. There is no Active check here; ExtensionCmd performs it.
		/// </summary>
		public bool SendVendorID(SBSftpCommon.TElSftpVendorIDExtension VendorID)
		{
			bool SendVendorID = false;
			VendorID.SaveToBuffer();
			SendVendorID = ExtensionCmd(SBUtils.__Global.StringOfBytes(VendorID.ExtType), VendorID.ExtData);
			return SendVendorID;
		}
		public void SendVendorIDSync(SBSftpCommon.TElSftpVendorIDExtension VendorID)
		{
			if (!SynchronousMode)
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
			}
			FLastSyncError = 0;
			if (!SendVendorID(VendorID))
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
			}
		}

    public bool RequestFileHash(string FileName, long StartOffset, long Length, uint BlockSize)
		{
			bool Result = RequestFileHash(FileName, StartOffset, Length, BlockSize, "");
			return Result;
		}
		/// <summary>
		/// Builds a check-file request for a path. The client's UTF-8, charset and custom-encoding
		/// settings are copied so the file name is encoded as in other requests. An empty
		/// HashAlgorithms leaves the parameter object's own default in place.
		/// </summary>
		public bool RequestFileHash(string FileName, long StartOffset, long Length, uint BlockSize, string HashAlgorithms)
		{
			bool RequestFileHash = false;
			SBSftpCommon.TElSftpCheckFileExtension Params = new SBSftpCommon.TElSftpCheckFileExtension();
			Params.UseUTF8 = FUseUTF8;
			Params.RemoteCharset = FRemoteCharset;
			Params.CustomEncoding = FCustomEncoding;
			Params.Name = FileName;
			Params.StartOffset = StartOffset;
			Params.DataLength = Length;
			Params.BlockSize = BlockSize;
			if (!SBStrUtils.__Global.StringIsEmpty(HashAlgorithms))
			{
				Params.HashAlgorithms = HashAlgorithms;
			}
			Params.SaveToBuffer();
			byte[] data = Params.ExtData;
			// The parameter object is freed before the request goes out; from this point only the
			// serialized data is used, and it is released in finally.
			object obj = Params;
			SBUtils.__Global.FreeAndNil(ref obj);
			Params = (SBSftpCommon.TElSftpCheckFileExtension) obj;

			try 
			{
				RequestFileHash = ExtensionCmd(SBUtils.__Global.StringOfBytes((byte[])SBSftpCommon.__Global.SSH_EXT_CHECK_FILE_NAME), data);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref data);
			}
			return RequestFileHash;
		}
		public void RequestFileHashSync(string FileName, long StartOffset, long Length, uint BlockSize)
		{
			RequestFileHashSync(FileName, StartOffset, Length, BlockSize, "");
		}
		public void RequestFileHashSync(string FileName, long StartOffset, long Length, uint BlockSize, string HashAlgorithms)
		{
			if (!SynchronousMode)
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
			}
			FLastSyncError = 0;
			if (!RequestFileHash(FileName, StartOffset, Length, BlockSize, HashAlgorithms))
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
			}
		}

    public bool RequestFileHashByHandle(byte[] Handle, long StartOffset, long Length, uint BlockSize)
		{
			bool Result = RequestFileHashByHandle(Handle, StartOffset, Length, BlockSize, "");
			return Result;
		}
		/// <summary>
		/// Same as RequestFileHash but names the file by an open handle. Because no path string is
		/// encoded, no charset settings are copied.
		/// </summary>
		public bool RequestFileHashByHandle(byte[] Handle, long StartOffset, long Length, uint BlockSize, string HashAlgorithms)
		{
			bool RequestFileHashByHandle = false;
			SBSftpCommon.TElSftpCheckFileExtension Params = new SBSftpCommon.TElSftpCheckFileExtension();
			Params.Handle = Handle;
			Params.StartOffset = StartOffset;
			Params.DataLength = Length;
			Params.BlockSize = BlockSize;
			if (!SBStrUtils.__Global.StringIsEmpty(HashAlgorithms))
			{
				Params.HashAlgorithms = HashAlgorithms;
			}
			Params.SaveToBuffer();
			byte[] data = Params.ExtData;
			object obj = Params;
			SBUtils.__Global.FreeAndNil(ref obj);
			Params = (SBSftpCommon.TElSftpCheckFileExtension) obj;
			try 
			{
				RequestFileHashByHandle = ExtensionCmd(SBUtils.__Global.StringOfBytes((byte[])SBSftpCommon.__Global.SSH_EXT_CHECK_FILE_HANDLE), data);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref data);
			}
			return RequestFileHashByHandle;
		}
		public void RequestFileHashByHandleSync(byte[] Handle, long StartOffset, long Length, uint BlockSize)
		{
			RequestFileHashByHandleSync(Handle, StartOffset, Length, BlockSize, "");
		}
		public void RequestFileHashByHandleSync(byte[] Handle, long StartOffset, long Length, uint BlockSize, string HashAlgorithms)
		{
			if (!SynchronousMode)
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
			}
			FLastSyncError = 0;
			if (!RequestFileHashByHandle(Handle, StartOffset, Length, BlockSize, HashAlgorithms))
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
			}
		}

    /// <summary>
    /// Sends the space-available extension for Path; in synchronous mode the outcome comes back
    /// through FLastSyncError like any other extension request.
    /// </summary>
    public bool QueryAvailableSpace(string Path)
		{
			bool TQueryAvailableSpace = false;
			SBSftpCommon.TElSftpSpaceAvailableExtension Params = new SBSftpCommon.TElSftpSpaceAvailableExtension();
			Params.UseUTF8 = FUseUTF8;
			Params.RemoteCharset = FRemoteCharset;
			Params.CustomEncoding = FCustomEncoding;
			Params.Path = Path;
			Params.SaveToBuffer();
			byte[] Data = Params.ExtData;
			object obj = Params;
			SBUtils.__Global.FreeAndNil(ref obj);
			Params = (SBSftpCommon.TElSftpSpaceAvailableExtension) obj;

			try 
			{
				TQueryAvailableSpace = ExtensionCmd(SBUtils.__Global.StringOfBytes((byte[])SBSftpCommon.__Global.SSH_EXT_SPACE_AVAILABLE), Data);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Data);
			}
			return TQueryAvailableSpace;
		}
		public void QueryAvailableSpaceSync(string Path)
		{
			if (!SynchronousMode)
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
			}
			FLastSyncError = 0;
			if (!QueryAvailableSpace(Path))
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
			}
		}
    
    /// <summary>
    /// Asks the server for the home directory of Username, with the name encoded using the client's
    /// charset settings.
    /// </summary>
    public bool QueryHomeDirectory(string Username)
		{
			bool TQueryHomeDirectory = false;
			SBSftpCommon.TElSftpHomeDirectoryExtension Params = new SBSftpCommon.TElSftpHomeDirectoryExtension();
			Params.UseUTF8 = FUseUTF8;
			Params.RemoteCharset = FRemoteCharset;
			Params.CustomEncoding = FCustomEncoding;
			Params.Username = Username;
			Params.SaveToBuffer();
			byte[] Data = Params.ExtData;
			object obj = Params;
			SBUtils.__Global.FreeAndNil(ref obj);
			Params = (SBSftpCommon.TElSftpHomeDirectoryExtension) obj;

			try 
			{
				TQueryHomeDirectory = ExtensionCmd(SBUtils.__Global.StringOfBytes((byte[])SBSftpCommon.__Global.SSH_EXT_HOME_DIRECTORY), Data);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Data);
			}
			return TQueryHomeDirectory;
		}
		public void QueryHomeDirectorySync(string Username)
		{
			if (!SynchronousMode)
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
			}
			FLastSyncError = 0;
			if (!QueryHomeDirectory(Username))
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
			}
		}

    /// <summary>
    /// Unlike the neighbouring requests, the parameter object is freed in a finally block, so it is
    /// released even when SaveToBuffer throws.
    /// </summary>
    public bool QueryStatVFS(string Path)
		{
			bool TQueryStatVFS = false;
      SBSftpCommon.TElSftpStatvfsExtension Params  = new SBSftpCommon.TElSftpStatvfsExtension();
			byte[] Data;
			try
			{
				Params.UseUTF8 = FUseUTF8;
				Params.RemoteCharset = FRemoteCharset;
				Params.CustomEncoding = FCustomEncoding;
				Params.Path = Path;
				Params.SaveToBuffer();
				Data = Params.ExtData;
      }
      finally
			{
        object obj = Params;
				SBUtils.__Global.FreeAndNil(ref obj);
        Params = (SBSftpCommon.TElSftpStatvfsExtension)obj;
			}
			try
			{
				TQueryStatVFS = ExtensionCmd(SBUtils.__Global.StringOfBytes((byte[])SBSftpCommon.__Global.SSH_EXT_STATVFS), Data);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Data);
			}
			return TQueryStatVFS;
		}
		public void QueryStatVFSSync(string Path)
		{
			if (!SynchronousMode)
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
			}
			FLastSyncError = 0;
			if (!QueryStatVFS(Path))
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
			}
		}
    
    /// <summary>
    /// Requests a server-side copy from Source to Destination; Overwrite is serialized into the
    /// request and the file data is never transferred through this client.
    /// </summary>
    public bool CopyRemoteFile(string Source, string Destination, bool Overwrite)
		{
			bool TCopyRemoteFile = false;
			SBSftpCommon.TElSftpCopyFileExtension Params = new SBSftpCommon.TElSftpCopyFileExtension();
			Params.UseUTF8 = FUseUTF8;
			Params.RemoteCharset = FRemoteCharset;
			Params.CustomEncoding = FCustomEncoding;
			Params.Source = Source;
			Params.Destination = Destination;
			Params.Overwrite = Overwrite;
			Params.SaveToBuffer();
			byte[] Data = Params.ExtData;
			object obj = Params;
			SBUtils.__Global.FreeAndNil(ref obj);
			Params = (SBSftpCommon.TElSftpCopyFileExtension) obj;
			try 
			{
				TCopyRemoteFile = ExtensionCmd(SBUtils.__Global.StringOfBytes((byte[])SBSftpCommon.__Global.SSH_EXT_COPY_FILE), Data);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Data);
			}
			return TCopyRemoteFile;
		}
		public void CopyRemoteFileSync(string Source, string Destination, bool Overwrite)
		{
			if (!SynchronousMode)
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
			}
			FLastSyncError = 0;
			if (!CopyRemoteFile(Source, Destination, Overwrite))
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
			}
		}

    /// <summary>
    /// Requests a server-side copy of DataLength bytes between two open handles. ReadFrom is read
    /// starting at ReadFromOffset and WriteTo is written starting at WriteToOffset.
    /// </summary>
    public bool CopyRemoteData(byte[] ReadFrom, long ReadFromOffset, byte[] WriteTo, long WriteToOffset, long DataLength)
		{
			bool TCopyRemoteData = false;
			SBSftpCommon.TElSftpCopyDataExtension Params  = new SBSftpCommon.TElSftpCopyDataExtension();
			Params.ReadHandle = ReadFrom;
			Params.ReadOffset = ReadFromOffset;
			Params.WriteHandle = WriteTo;
			Params.WriteOffset = WriteToOffset;
			Params.DataLength = DataLength;
			Params.SaveToBuffer();
			byte[] Data = Params.ExtData;
			object obj = Params;
			SBUtils.__Global.FreeAndNil(ref obj);
			Params = (SBSftpCommon.TElSftpCopyDataExtension) obj;
			try 
			{
				TCopyRemoteData = ExtensionCmd(SBUtils.__Global.StringOfBytes((byte[])SBSftpCommon.__Global.SSH_EXT_COPY_DATA), Data);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Data);
			}
			return TCopyRemoteData;
		}
		public void CopyRemoteDataSync(byte[] ReadFrom, long ReadFromOffset, byte[] WriteTo, long WriteToOffset, long DataLength)
		{
			if (!SynchronousMode)
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
			}
			FLastSyncError = 0;
			if (!CopyRemoteData(ReadFrom, ReadFromOffset, WriteTo, WriteToOffset, DataLength))
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
			}
		}

    /// <summary>
    /// Both temp-folder requests send an empty payload, so only the extension name distinguishes
    /// them.
    /// </summary>
    public bool RequestTempFolder()
		{
			bool RequestTempFolder = ExtensionCmd(SBUtils.__Global.StringOfBytes((byte[])SBSftpCommon.__Global.SSH_EXT_GET_TEMP_FOLDER), SBUtils.__Global.EmptyArray());
			return RequestTempFolder;
		}
		public void RequestTempFolderSync()
		{
			if (!SynchronousMode)
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
			}
			FLastSyncError = 0;
			if (!RequestTempFolder())
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
			}
		}
    
    public bool MakeTempFolder()
		{
			bool MakeTempFolder = ExtensionCmd(SBUtils.__Global.StringOfBytes((byte[])SBSftpCommon.__Global.SSH_EXT_MAKE_TEMP_FOLDER), SBUtils.__Global.EmptyArray());
			return MakeTempFolder;
		}
		public void MakeTempFolderSync()
		{
			if (!SynchronousMode)
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(-1, "SFTP Client is not in synchronous mode");
			}
			FLastSyncError = 0;
			if (!MakeTempFolder())
			{
				throw SBSftpCommon.EElSFTPError.CreateCode(FLastSyncError, FLastSyncComment);
			}
		}
		/// <summary>
		/// Picks the transfer block size and the number of requests kept in flight. When
		/// FAutoAdjustTransferBlock is set, the values come from server-type flags; otherwise they
		/// come from the configured sizes. Within each chain the first matching flag wins.
		/// </summary>
		public void GetEffectiveBlockSize(SBSftpCommon.TSBSftpTransferDirection Direction, bool TextMode, ref int BlockSize, ref int PipelineLen)
		{
			if (Direction == SBSftpCommon.TSBSftpTransferDirection.tdDownload)
			{
				if (FAutoAdjustTransferBlock)
				{
					// For example, a download from a server flagged both FWinSSHDServer and
					// FSSHDServer gets 16384 bytes with a pipeline of 4, because the WinSSHD test
					// comes first.
					if (FWinSSHDServer)
					{
						BlockSize = 16384;
						PipelineLen = 4;
					}
					else if ((FWSFTPServer5OrHigher || FSSHDServer || FTitanMFTServer || FModSftpServer || FChaseHPServer || FGoAnywhere6Server))
					{
						BlockSize = 16384;
						PipelineLen = 1;
					}
					else
					{
						BlockSize = 8192;
						PipelineLen = 32;
					}
				}
				else
				{
					BlockSize = FDownloadBlockSize;
					PipelineLen = FPipelineLength;
				}
				// Text mode always forces a single request in flight, and a configured pipeline of
				// 0 or less is raised to 1. A block size of 0 is replaced by 8192 for downloads.
				if ((TextMode || PipelineLen < 1))
				{
					PipelineLen = 1;
				}
				if (BlockSize == 0)
				{
					BlockSize = 8192;
				}
			}
			else if (Direction == SBSftpCommon.TSBSftpTransferDirection.tdUpload)
			{
				if (FAutoAdjustTransferBlock)
				{
					if (FOpenSSHServer || FWinSSHDServer || FSshlibGlobalscapeServer || FPlainSshlibServer)
					{
						// The ChaseHP check here only applies when one of the four outer flags is
						// also set; a server flagged ChaseHP alone reaches the branch further
						// down.
						if (FChaseHPServer)
						{
							BlockSize = 16384;
						}
						else if (FSshlibGlobalscapeServer || FPlainSshlibServer)
						{
							BlockSize = 32768;
						}
						else
						{
							BlockSize = __Global.G_DefOutboundBlockSize;
						}
						PipelineLen = 1;
					}
					else if ((FFSecureServer || FSSHDServer || FTitanMFTServer || FGoAnywhere6Server))
					{
						BlockSize = 32768;
						PipelineLen = 1;
					}
					else if (FChaseHPServer)
					{
						BlockSize = 16384;
						PipelineLen = 1;
					}
					else if (FModSftpServer)
					{
						BlockSize = 6144;
						PipelineLen = 1;
					}
					else if (FMaverickServer)
					{
						BlockSize = 32768;
						PipelineLen = 1;
					}
					else if (FCrushFTPSSHDServer)
					{
						BlockSize = 65536;
						PipelineLen = 2;
					}
					else
					{
						BlockSize = __Global.G_DefOutboundBlockSize;
						PipelineLen = 4;
					}
					if (TextMode)
					{
						BlockSize = 16384;
					}
          }
				else
				{
					BlockSize = FUploadBlockSize;
					PipelineLen = FPipelineLength;
				}
				if ((TextMode || PipelineLen < 1))
				{
					PipelineLen = 1;
				}
				// A configured upload size of 0 becomes 32256; any direction other than download
				// or upload also gets 32256 with a pipeline of 1.
				if (BlockSize == 0)
				{
					BlockSize = 32256;
				}
			}
			else
			{
				BlockSize = 32256;
				PipelineLen = 1;
			}
		}
		public bool Active 
		{
			get 
			{
				return GetActive();
			}
		}
		public short Version 
		{
			get 
			{
				return FVersion;
			}
		}
		public int SFTPExtCount 
		{
			get 
			{
				return GetSFTPExtCount();
			}
		}
		/// <summary>
		/// IndexerName makes the indexer appear as SFTPExt to languages that call indexers by name;
		/// each access delegates to GetSFTPExt.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("SFTPExt")]
		public SBSftpCommon.TSBSftpExtendedAttribute this[int Index] 
		{
			get
			{
				return GetSFTPExt(Index);
			}
		}
		/// <summary>
		/// Setting this goes through SetNewLineConvention, while LocalNewLineConvention stores the
		/// value directly.
		/// </summary>
		public byte[] NewLineConvention 
		{
			get 
			{
				return FNewLineConvention;
			}
			set 
			{
				SetNewLineConvention( (byte[]) value );
			}
		}
		public byte[] LocalNewLineConvention 
		{
			get 
			{
				return FLocalNewLineConvention;
			}
			set 
			{
				FLocalNewLineConvention = (byte[]) value;
			}
		}
		/// <summary>
		/// These two values are what the *Sync wrappers read to build the exception they throw.
		/// </summary>
		public string LastSyncComment 
		{
			get 
			{
				return FLastSyncComment;
			}
		}
		public int LastSyncError 
		{
			get 
			{
				return FLastSyncError;
			}
		}
		public int LastReadCount 
		{
			get 
			{
				return FLastReadCount;
			}
		}
		public bool SBB3Compatible 
		{
			get 
			{
				return FSBB3Compatible;
			}
			set 
			{
				FSBB3Compatible = value;
			}
		}

    /// <summary>
    /// Handlers are combined into FMessageLoop, which every synchronous wait calls repeatedly. With
    /// several handlers, the last one's return value decides whether the wait continues; returning
    /// false ends the wait before the reply arrives.
    /// </summary>
    public event TSBSftpMessageLoopEvent MessageLoop
    {
      add
      {
        FMessageLoop = (TSBSftpMessageLoopEvent)(System.Delegate.Combine(FMessageLoop, value));
      }

      remove
      {
        FMessageLoop = (TSBSftpMessageLoopEvent)(System.Delegate.Remove(FMessageLoop, value));
      }
    }

    /// <summary>
    /// The setter goes through SetSynchronousMode. Every *Sync method throws error -1 unless this
    /// is true.
    /// </summary>
    public bool SynchronousMode 
		{
			get 
			{
				return FSynchronousMode;
			}
			set 
			{
				SetSynchronousMode(value);
			}
		}
	}
}
