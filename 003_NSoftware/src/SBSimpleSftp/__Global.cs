/*
 * Holds message texts and one size constant for the simple SFTP client. The texts cover resume
 * limits, local entries that are not files, attribute reads and writes, cancelled operations and
 * command tunnel errors.
 */
using SBUtils;
using SBSocket;
using SBSftpCommon;
using SBSSHCommon;
using SBConstants;
using SBTimeValue;

namespace SBSimpleSftp
{
	public static class __Global
	{
		internal const string STextModeResumeUnsupported = "Resume is not available with ASCII transfers";
		/// <summary>
		/// %d and %s are printf-style placeholders for a number or an entry name.
		/// </summary>
		internal const string SResumeOffsetTooLarge = "Resume offset %d is too large";
		internal const string SLocalSourceNotFile = "Source entry %s exists and is not a file - can not read";
		internal const string SLocalTargetNotFile = "Destination entry %s exists and is not a file - can not override";
		internal const string SFailedToReadFileAttributes = "Failed to read file attributes";
		internal const string SFailedToWriteFileAttributes = "Failed to write file attributes";
		internal const string SMultiElementOperationCancelledIntl = "Multi-element operation cancelled (internal)";
		internal const string SSecondaryChannelError = "Command tunnel error %d";
		internal const int SB_SFTP_BLOCK_REDUCER = 1124;
	}
}
