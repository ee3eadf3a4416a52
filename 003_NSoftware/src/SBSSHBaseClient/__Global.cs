/*
 * Message text for SSH client errors and key validation. Public strings are usable outside the
 * assembly; the two internal ones only within it.
 */
namespace SBSSHBaseClient
{
    public static class __Global
    {
        public const string SConnFailed = "SSH connection failed due to error";
        public const string SConnError = "SSH connection error";
        public const string SNotConnected = "SSH component not connected";
        public const string SOnKeyValidateNotAssigned = "OnKeyValidate event handler is not assigned to the event";
        public const string SUnassignedValidationHandler = "Key validation handler is not assigned. Please handle the OnKeyValidate event and implement proper key validation code there.";

        /// <summary>
        /// The %d marker is printf-style; .NET composite formatting uses {0} and would leave %d
        /// unchanged.
        /// </summary>
        internal const string SFailedToOpenTunnel = "Failed to open SSH tunnel due to error %d";
        internal const string SCommandExecutionTimeoutExceeded = "Command execution timeout exceeded";
    }
}
