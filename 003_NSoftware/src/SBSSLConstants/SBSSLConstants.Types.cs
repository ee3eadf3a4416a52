namespace SBSSLConstants
{
    /// <summary>
    /// OpenPGP certificate descriptor types.
    /// </summary>
    public enum TElOpenPGPCertDescriptorType
    {
        /// <summary>
        /// Use certificate fingerprint for passing the certificate.
        /// </summary>
        ctPGP_Cert_Fingerprint,
        /// <summary>
        /// Use full certificate for passing the certificate.
        /// </summary>
        ctPGP_Cert
    }



    /// <summary>
    /// SSL/TLS protocol version.
    /// </summary>
    public struct TSSLVersion
    {
        /// <summary>
        /// Major and Minor are the two version bytes from the record header.
        /// </summary>
        public byte Major;
        public byte Minor;
    };

    /// <summary>
    /// SSL certificate types.
    /// </summary>
    public enum TElSSLCertificateType
    {
        /// <summary>
        /// Certificate kinds usable in the handshake.
        /// </summary>
        ctX509,
        /// <summary>
        /// OpenPGP.
        /// </summary>
        ctPGP,
        /// <summary>
        /// Raw public key only.
        /// </summary>
        ctRawKey
    }

    /// <summary>
    /// Certificate type extension variant.
    /// </summary>
    public enum TSBCertificateTypeExtension
    {
        /// <summary>
        /// Auto selects which variant of the certificate type extension to use.
        /// </summary>
        cteAuto,
        /// <summary>
        /// Older form of the extension.
        /// </summary>
        cteOld,
        /// <summary>
        /// Newer form of the extension.
        /// </summary>
        cteNew
    }
}
