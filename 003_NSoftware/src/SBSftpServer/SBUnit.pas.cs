/*
 * Shared limits and message texts for the SFTP server: supported protocol versions 2 through 6,
 * buffer and handle-table sizes, reply strings, and a process-wide tick counter.
 */
using System.Runtime.CompilerServices;
using SBSftpCommon;
using SBSSHConstants;
using SBSSHTypes;
using SBSftpFileSecurityTypes;
using SBSftpLongnameFormat;
using SBSftpReceiveIOHandler;
using SBSftpSendIOHandler;
using SBSftpTransferLimits;
using SBSftpVersionAdaptor;
using SBUtils;
using SBStrUtils;
using SBVariantMap;
using SBVariantUtil;
using SBVariantMapInternals;
using SBVariantUtils2;
using SBVariantUtils;

namespace SBSftpServer
{
	public static class __Global
	{
		internal const int SFTP_MIN_VERSION = 2;
		
		internal const int SFTP_MAX_VERSION = 6;
		
		internal const int BUFFER_SIZE = 132072;
		
		internal const int DEFAULT_HANDLE_COUNT = 16;
		
		internal const int MAX_HANDLE_COUNT = 128;
		
		internal const int DEFAULT_FILELIST_COUNT = 64;
		
		internal const string SDisconnectInvalidPacketSize = "Invalid packet size";
		internal const string SNoMoreHandlesAvailable = "No more file handles available";
		internal const string SInvalidHandle = "Invalid handle";
		internal const string SInvalidPacket = "Invalid packet";
		internal const string SUnsupportedPacketType = "Unsupported packet type";
		internal const string SNoFiles = "No files";
		internal const string SSuccess = "Success";
		internal const string SUnsupportedExtension = "Unsupported extension";
		internal const string SUnsupportedValue = "Unsupported value";
		internal const string SUnsupportedVersion = "Unsupported version";

		internal static long G_TickCounter = 0;
		/// <summary>
		/// Advances the shared counter by one and always returns true, so the result carries
		/// nothing beyond the side effect.
		/// </summary>
		internal static bool TickCounter()
		{
			G_TickCounter++;
			bool result = true;
			return result;
		}
	}
}
