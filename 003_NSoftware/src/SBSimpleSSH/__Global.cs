/*
 * Holds message texts for a failed SSH tunnel open and an exceeded command timeout.
 */
using SBConstants;
using SBSocket;
using SBPublicKeyCrypto;
using SBJWA;
using SBSSHCommon;
using SBUtils;
using SBX509;

namespace SBSimpleSSH
{
	public static class __Global
	{
		internal const string SFailedToOpenTunnel = "Failed to open SSH tunnel due to error %d";
		internal const string SCommandExecutionTimeoutExceeded  = "Command execution timeout exceeded";
	}
}
