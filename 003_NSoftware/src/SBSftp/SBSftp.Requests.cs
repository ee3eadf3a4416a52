using System;

namespace SBSftp
{
	/// <summary>
	/// SFTP packet types the client sends, by the names its senders use; the values are the
	/// SSH_FXP_* numbers of SBSftpCommon (draft-ietf-secsh-filexfer).
	/// </summary>
	public enum TSBSftpRequestType : byte
	{
		ftSSH_FXP_INIT = SBSftpCommon.__Global.SSH_FXP_INIT,
		ftSSH_FXP_OPEN = SBSftpCommon.__Global.SSH_FXP_OPEN,
		ftSSH_FXP_CLOSE = SBSftpCommon.__Global.SSH_FXP_CLOSE,
		ftSSH_FXP_READ = SBSftpCommon.__Global.SSH_FXP_READ,
		ftSSH_FXP_WRITE = SBSftpCommon.__Global.SSH_FXP_WRITE,
		ftSSH_FXP_LSTAT = SBSftpCommon.__Global.SSH_FXP_LSTAT,
		ftSSH_FXP_FSTAT = SBSftpCommon.__Global.SSH_FXP_FSTAT,
		ftSSH_FXP_SETSTAT = SBSftpCommon.__Global.SSH_FXP_SETSTAT,
		ftSSH_FXP_FSETSTAT = SBSftpCommon.__Global.SSH_FXP_FSETSTAT,
		ftSSH_FXP_OPENDIR = SBSftpCommon.__Global.SSH_FXP_OPENDIR,
		ftSSH_FXP_READDIR = SBSftpCommon.__Global.SSH_FXP_READDIR,
		ftSSH_FXP_REMOVE = SBSftpCommon.__Global.SSH_FXP_REMOVE,
		ftSSH_FXP_MKDIR = SBSftpCommon.__Global.SSH_FXP_MKDIR,
		ftSSH_FXP_RMDIR = SBSftpCommon.__Global.SSH_FXP_RMDIR,
		ftSSH_FXP_REALPATH = SBSftpCommon.__Global.SSH_FXP_REALPATH,
		ftSSH_FXP_STAT = SBSftpCommon.__Global.SSH_FXP_STAT,
		ftSSH_FXP_RENAME = SBSftpCommon.__Global.SSH_FXP_RENAME,
		ftSSH_FXP_READLINK = SBSftpCommon.__Global.SSH_FXP_READLINK,
		ftSSH_FXP_SYMLINK = SBSftpCommon.__Global.SSH_FXP_SYMLINK,
		ftSSH_FXP_LINK = SBSftpCommon.__Global.SSH_FXP_LINK,
		ftSSH_FXP_BLOCK = SBSftpCommon.__Global.SSH_FXP_BLOCK,
		ftSSH_FXP_UNBLOCK = SBSftpCommon.__Global.SSH_FXP_UNBLOCK,
		ftSSH_FXP_EXTENDED = SBSftpCommon.__Global.SSH_FXP_EXTENDED
	}

	/// <summary>
	/// The synchronous operations DoError/DoSuccess tell apart, as values of the operation the
	/// client waits for (FSyncRequest). A batch removal waits as soRemoveFile. Change-directory and
	/// internal real-path steps are not operations of TElSftpOperation and this client never waits
	/// for them, so they stand for values outside the enum that FSyncRequest never holds.
	/// </summary>
	public static class TSftpRequest
	{
		public const SBSftpCommon.TElSftpOperation sftpRemove = SBSftpCommon.TElSftpOperation.soRemoveFile;
		public const SBSftpCommon.TElSftpOperation sftpChangeDir = (SBSftpCommon.TElSftpOperation)(-1);
		public const SBSftpCommon.TElSftpOperation sftpRealPath = (SBSftpCommon.TElSftpOperation)(-2);
	}

	public partial class TElSftpClient
	{
		protected bool FInternalFlag;

		/// <summary>
		/// The server's version is one this client is not set to speak: the same end as an
		/// unknown version.
		/// </summary>
		protected void RejectVersion()
		{
			TerminateOnUnsupportedVersion();
		}

		/// <summary>
		/// Takes every complete SFTP packet (uint32 length, then type byte and body) off the
		/// front of FInBuffer and hands it to ParseOnTransportLayer; a partial packet stays for the
		/// next data. Each packet leaves the buffer before it is parsed, so a handler that waits for
		/// more replies (synchronous mode) finds the buffer consistent.
		/// </summary>
		protected void AnalizeBuffer()
		{
			while (FInBuffer != null && FInBufferIndex >= 4)
			{
				uint len = ((uint)FInBuffer[0] << 24) | ((uint)FInBuffer[1] << 16) | ((uint)FInBuffer[2] << 8) | FInBuffer[3];
				if (len == 0 || len > int.MaxValue - 4)
				{
					FInBufferIndex = 0;
					DoError(101, "Invalid Packet");
					DoCloseConnection();
					if (FTunnelConnection != null)
						FTunnelConnection.Close(false);
					return;
				}
				if (FInBufferIndex - 4 < (long)len)
					return;
				int size = (int)len;
				byte[] packet = new byte[size];
				System.Buffer.BlockCopy(FInBuffer, 4, packet, 0, size);
				int rest = FInBufferIndex - 4 - size;
				if (rest > 0)
					System.Buffer.BlockCopy(FInBuffer, 4 + size, FInBuffer, 0, rest);
				FInBufferIndex = rest;
				ParseOnTransportLayer(packet, size);
			}
		}
	}
}
