    /// <summary>
    ///  Implements cross-product references.
    /// </summary>
    /// <exclude/>
    public class SSHReuseHelper {
        /// <summary>
        ///  Prepares the SSH server settings for connection.
        /// </summary>
        /// <param name="server"></param>
        /// <param name="settings"></param>
        /// <param name="keys"></param>
        /// <exclude/>
        public static void ApplySettings(SBSimpleSSHServer.TElSimpleSSHServer server, sbx200af settings, sbx200f5 keys) {
            // Only the timeout, IPv6 flag and speed limits are copied; any other setting in
            // settings is left untouched on the server.
            server.SocketTimeout = settings.Timeout;
            server.UseIPv6 = settings.UseIPv6;
            server.IncomingSpeedLimit = settings.IncomingSpeedLimit;
            server.OutgoingSpeedLimit = settings.OutgoingSpeedLimit;
            // The server's keys are replaced only when both a key list and a storage are present;
            // otherwise the old keys stay.
            if (((keys != null) && (server.KeyStorage != null))) {
                server.KeyStorage.Clear();
                int last = keys.Count - 1;
                int i = 0;
                // With an empty key list last is -1, so the loop does not run and the storage is
                // left empty after Clear.
                if (i <= last) {
                    do {
                        server.KeyStorage.Add(keys[i].NativeKey);
                        i++;
                    } while (i != last + 1);
                }
            }
        }
        /// <summary>
        ///  Applies provided server configuration settings.
        /// </summary>
        /// <param name="server"></param>
        /// <param name="config"></param>
        /// <exclude/>
        public static void ApplyConfiguration(SBSSHServer.TElSSHServer server, sbx200f1 config) {
            if (((server == null) || config == null)) {
                return;
            }
            // The shared settings are applied through config.a first, then the window sizes are
            // set directly.
            config.a((SBSSHCommon.TElSSHClass)server);
            server.DefaultWindowSize = config.DefaultWindowSize;
            server.MinWindowSize = config.MinWindowSize;
        }
    }
