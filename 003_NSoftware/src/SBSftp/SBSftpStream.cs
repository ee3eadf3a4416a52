using System;
using System.IO;
using SBSftpTypes;
using SBSftpCommon;
using SBConstants;
using SBSftpConstants;
using SBUtils;
using SBSSHPacketList;
#pragma warning disable 1591
namespace SBSftp {
public static class __Global {

/// <summary>
/// New file size must be greater or equal than its current size
/// </summary>
public const string SResizeNotSupported = "New file size must be greater or equal than its current size";
/// <summary>
/// Optimal upload block size.
/// </summary>
public const int SFTP_OPTIMAL_UPLOAD_BLOCK_SIZE = 32512;
/// <summary>
/// Optimal download block size.
/// </summary>
public const int SFTP_OPTIMAL_DOWNLOAD_BLOCK_SIZE = 2096896;
internal const string SErrorUnsupportedVersion = "Unsupported Protocol Version";
internal const string SErrorInvalidPacket = "Invalid Packet";
internal const string SErrorTunnelError = "Tunnel Error";
internal const string SErrorConnectionClosed = "Connection closed by lower level protocol";
internal const string SErrorInvalidRequestID = "Invalid request id";
internal const string SNotInSyncMode = "SFTP Client is not in synchronous mode";
internal const string SNotConnected = "SFTP component not connected";
internal const string SRemovalAlreadyInProgress = "Removal is already in progress";
internal const string SFailedToRemoveFiles = "Failed to remove files:\r\n";
internal const string SNotATextHandle = "The supplied handle is not a text file handle";
internal const int SFTP_MAX_DOWNLOAD_BLOCK_SIZE = 8388352;

/// <summary>
/// Disables sending of oversized SFTP packets.
/// </summary>
public static bool G_DisablePacketFragmentation = true;
/// <summary>
/// Sets the block size used by the component.
/// </summary>
public static int G_DefOutboundBlockSize = 65536;

internal static long G_TickCounter = 0;

internal static void TickCounter()
{
    G_TickCounter++;
}


}

/// <summary>
/// .NET-specific implementation of a Stream exposed by <see cref="SBSftpCommon.TElSftpStreaming.OpenStream">SBSftpCommon.TElSftpStreaming.OpenStream</see>.
/// </summary>
public class TElSftpStream : Stream {

	private TElSftpClient FOwner;
	private byte[] FHandle;
	private TElSftpFileAttributes FAttributes;
	private long FPosition;
	private long FSize;
	private bool FModified;
	internal protected bool FClosed;

	void HandleAttributes(Object Sender, TElSftpFileAttributes Attributes)  {
		Attributes.CopyTo(FAttributes);
	}

	/// <summary>
	/// Returns the cached size unless a write or open has happened since the last query; FModified
	/// starts true, so the first call always asks the server.
	/// </summary>
	private long GetFileSize() {
		if (!FModified)
			return FSize;
		// Forces synchronous mode for the attribute request and restores the caller's mode in the
		// finally block, even when the request throws.
		bool oldMode = FOwner.SynchronousMode;
		FOwner.SynchronousMode = true;
		// HandleAttributes copies the reply into FAttributes; the handler is detached in finally
		// so repeated calls do not stack subscriptions.
		FOwner.OnFileAttributes += new TSBSftpFileAttributesEvent(HandleAttributes);
			try {
				try
				{
					FOwner.RequestAttributesSync(FHandle);
				}
				catch(EElSFTPError E)
				{
					System.Object tmpObject = SBDumper.__Global.Dumper;
					if (tmpObject != null && ((SBDumper.TElDumper)tmpObject).Level != SBDumper.TSBDumperDetailLevel.ddlNone)
						SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "SFTPClient", "SBSftp", "TElSftpStream", "GetFileSize", E);
					// Protocol errors surface as a plain IOException, as the Stream contract
					// expects; the original error is only logged to the dumper.
					throw new System.IO.IOException();
				}
				catch (Exception e)
				{
					throw;
				}
			}
			finally {
				FOwner.SynchronousMode = oldMode;
				FOwner.OnFileAttributes -= new TSBSftpFileAttributesEvent(HandleAttributes);
			}
		// Reached only after a successful request, so FSize and FModified are left untouched when
		// the query fails.
		FSize = FAttributes.Size;
		FModified = false;
		return FSize;
	}

	/// <summary>
	/// Only grows the file, by writing zeros at the end; shrinking throws NotSupportedException and
	/// an equal size does nothing.
	/// </summary>
	private void SetFileSize(long NewSize) {
		long curSize = GetFileSize();
		if (NewSize == curSize)
			return;
		if (NewSize<curSize)
			throw new NotSupportedException(__Global.SResizeNotSupported);

		// Fills the gap in 1 MiB zero blocks. Growing from 100 to 2,621,540 bytes gives n = 2 full
		// blocks and rem = 524,288 bytes.
		byte[] buf = new byte[1048576];
		long n = (NewSize - curSize)/1048576;
		long rem = (NewSize - curSize)%1048576;
		// Moves the stream position to the end as a side effect; it stays past the new end after
		// extending.
		Seek(0, SeekOrigin.End);
		for (; n > 0; n--) 
		{
			Write(buf, 0, 1048576);
		}
		if (rem>0)
			Write(buf, 0, (int)rem);
	}

	/// <summary>
	/// Closes the remote handle and frees FAttributes; a close failure is rethrown only when the
	/// default exception handler asks for it.
	/// </summary>
	private void Cleanup() {
		bool oldMode = FOwner.SynchronousMode;
		FOwner.SynchronousMode = true;
		try
		{
			try {
				FOwner.CloseHandleSync(FHandle);
			} catch (Exception e) {
			  if (SBBaseClasses.__Global.DefaultExceptionHandler(e, ""))
			    throw;
			}

				object tmpVar;
				{
					 tmpVar = FAttributes;
					SBUtils.__Global.FreeAndNil(ref tmpVar);
					FAttributes = (TElSftpFileAttributes)tmpVar;
				}
		}
		finally {
			FOwner.SynchronousMode = oldMode;
		}
	}

/// <summary>
/// Opens the file at once and in synchronous mode; a null or empty name is rejected before any
/// request is sent.
/// </summary>
internal protected TElSftpStream(TElSftpClient AOwner, string Filename, int Modes): base(){
	if (Filename == null)
		throw new System.ArgumentNullException();
	if (Filename.Length == 0)
		throw new System.ArgumentException();
	FAttributes = new TElSftpFileAttributes();
	FOwner = AOwner;
	FPosition = 0;
	FSize = 0;
	// Marks the size as unknown so the first Length or end-relative seek queries the server.
	FModified = true;
	bool oldMode = FOwner.SynchronousMode;
	FOwner.SynchronousMode = true;
		try	{
			try {
				FHandle = FOwner.OpenFileSync(Filename, Modes, null);
			} catch(EElSFTPError E)	{
				// Every protocol error while opening becomes FileNotFoundException, whatever its
				// actual cause.
				throw new System.IO.FileNotFoundException(E.Message);
			} catch (Exception e) {
			  throw;
			}
		}
		finally {
			FOwner.SynchronousMode = oldMode;
		}
}


protected override void Dispose(bool Disposing)
    {
			Destroy();
			base.Dispose(Disposing);
    }
public virtual void Destroy(){
	Cleanup();
}

	/// <summary>
	/// Specifies whether you can read data from the stream
	/// </summary>
	public override bool CanRead { get {
		  return !FClosed;
		} }

	/// <summary>
	/// Specifies whether you can perform random seek operations with the stream
	/// </summary>
	public override bool CanSeek { get {
		  return !FClosed;
		} }

	/// <summary>
	/// Specifies whether writing to the stream is possible
	/// </summary>
	public override bool CanWrite { get
      {
		  return !FClosed;
      } }

	/// <summary>
	/// Size of the file on remote server
	/// </summary>
	public override long Length { get {
		  return GetFileSize();
		} }

	/// <summary>
	/// Specifies the current position the stream is at
	/// </summary>
	public override long Position { get {
		  return FPosition;
		} set {
		  // Sets the position locally without contacting the server; the next read or write uses
		  // it as the offset.
		  FPosition = value;
		} }

	/// <summary>
	/// Not implemented
	/// </summary>
	public override void Flush()
    {
    }
    
    /// <summary>
    /// Closes the handle and frees up all resources allocated for this class instance.
    /// </summary>
    public override void Close() {
        try
        {
            Cleanup();
        }
        finally
        {
            FClosed = true;
        }
    }

	/// <summary>
	/// Attempts to extend the file on the server to the required size
	/// </summary>
	public override void SetLength(long Value)
    {
      SetFileSize(Value);
    }

	/// <summary>
	/// Use Seek to adjust the position the stream is at; the position parameter is used the
  /// same as in the TElSFTPClient methods.
	/// </summary>
	public override long Seek(long Offset, SeekOrigin Origin)
	{
		// Any position is accepted, including past the end or below zero, and an unlisted Origin
		// leaves the position unchanged.
		switch( Origin ) {
      
		case SeekOrigin.Begin: 
        FPosition = Offset;
			break;
      
		case SeekOrigin.Current:
        FPosition += Offset;
			break;
      
		case SeekOrigin.End:
        // Needs a server round trip when the file may have changed since the last size query.
        FPosition = GetFileSize() + Offset;
			break;
      
		}

		return FPosition;
	}

	/// <summary>
	/// Reads directly from the SFTP server
	/// </summary>
	public override int Read(byte[] Buffer, int Offset, int Count)
    {
		int Result;
		bool oldMode = FOwner.SynchronousMode;
		FOwner.SynchronousMode = true;

		try
		{
			try {
				// The position advances by the bytes actually returned, which may be fewer than
				// Count.
				Result = FOwner.ReadSync(FHandle, FPosition, Buffer, Offset, Count);
				FPosition += Result;
			} catch(EElSFTPError E) {
					System.Object tmpObject1 = SBDumper.__Global.Dumper;
					if (tmpObject1 != null && ((SBDumper.TElDumper)tmpObject1).Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					  SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "SFTPClient", "SBSftp", "TElSftpStream", "Read", E);
					throw new System.IO.IOException();
				}
			catch (Exception e) {
			  if (SBBaseClasses.__Global.DefaultExceptionHandler(e, ""))
			    throw;
			  // When the default handler swallows the error, the read reports 0 bytes, which
			  // callers read as end of stream.
			  Result = 0;
			}
		}
		finally {
			FOwner.SynchronousMode = oldMode;
		}
		return Result;
     }

	/// <summary>
	/// Overridden method from the base class; writes bytes directly to the SFTP server.
	/// </summary>
	public override void Write(byte[] Buffer, int Offset, int Count)
    {
		  bool oldMode = FOwner.SynchronousMode;
		  FOwner.SynchronousMode = true;
		  try
		  {
			  try {
				  FOwner.WriteSync(FHandle, FPosition, Buffer, Offset, Count);
				  // Advances by the full Count, since WriteSync returns no byte count.
				  FPosition += Count;
			  } catch(EElSFTPError E)	{
					System.Object tmpObject2 = SBDumper.__Global.Dumper;
					if (tmpObject2 != null && ((SBDumper.TElDumper)tmpObject2).Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					  SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "SFTPClient", "SBSftp", "TElSftpStream", "Write", E);
					throw new System.IO.IOException();
				}
		  }
		  finally {
			  FOwner.SynchronousMode = oldMode;
			  // Set in finally so even a failed write invalidates the cached size.
			  FModified = true;
		  }
     }

	/// <summary>
	/// Returns the associated file handle
	/// </summary>
	public byte[] Handle { get {
		  return FHandle;
		} }
}
}
