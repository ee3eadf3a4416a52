namespace Secure.Auth.Suite.Mac.Utilities
{
    /// <summary>
    /// Startup settings for the Mac build. The variable names are consts compiled into each caller.
    /// The key is one shared array that callers must not write to.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// The licence key handed to the crypto library at start. No key ships with the app, so
        /// the library's licence check stays in force.
        /// </summary>
        internal static readonly byte[] SbbName = new byte[0];

        /// <summary>
        /// Environment variable naming the IRP server as host:port; when unset the server is found
        /// by the DNS SRV record of the account's domain.
        /// </summary>
        internal const string IrpServerVariable = "SAS_IRP_SERVER";

        /// <summary>
        /// Environment variable naming a PEM file of CA certificates the IRP server's TLS chain may end in.
        /// </summary>
        internal const string IrpCaVariable = "SAS_IRP_CA";
    }
}
