namespace IRP.Common.Enumerator
{
    /// <summary>
    /// Each value is a distinct power of two, so a server's offered features combine into one
    /// bitwise OR; a new member must take the next unused bit, 512.
    /// </summary>
    public enum ServerCapabilities
    {
        /// <summary>
        /// Server supports TLS
        /// </summary>
        TLS = 1,
        /// <summary>
        /// SCA and UPA keep bits 2 and 4 like the other flags.
        /// </summary>
        SCA = 2,
        UPA = 4,
        /// <summary>
        /// GSuite polices available
        /// </summary>
        GSUITE = 8,
        /// <summary>
        /// Server supports Azure active directory
        /// </summary>
        AAD = 16,
        /// <summary>
        /// Server supports OpenId Connect
        /// </summary>
        OIDC = 32,

        /// <summary>
        /// Server supports key escrow
        /// </summary>
        KEYESCROW = 64,

        /// <summary>
        /// Server supports key recovery
        /// </summary>
        KEYRECOVERY = 128,

        /// <summary>
        /// Server supports dual key pairs
        /// </summary>
        DUALKEYPAIR = 256
    }
}
