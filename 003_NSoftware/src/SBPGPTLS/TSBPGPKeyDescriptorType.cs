/*
 * PGP TLS key descriptor kinds and key algorithm types, also exposed as bare-named constants.
 */
namespace SBPGPTLS
{
    public static class __Global
    {
        /// <summary>
        /// These constants refer to enums declared below; as compile-time constants they need no
        /// particular declaration order.
        /// </summary>
        public const TSBPGPKeyDescriptorType kdtFingerprint = TSBPGPKeyDescriptorType.kdtFingerprint;
        public const TSBPGPKeyDescriptorType kdtKey = TSBPGPKeyDescriptorType.kdtKey;
        public const TSBPGPKeyAlgorithmType katRSA = TSBPGPKeyAlgorithmType.katRSA;
        public const TSBPGPKeyAlgorithmType katDHE_DSS = TSBPGPKeyAlgorithmType.katDHE_DSS;
        public const TSBPGPKeyAlgorithmType katDHE_RSA = TSBPGPKeyAlgorithmType.katDHE_RSA;
    }

    public enum TSBPGPKeyDescriptorType { kdtFingerprint, kdtKey }
    public enum TSBPGPKeyAlgorithmType { katRSA, katDHE_DSS, katDHE_RSA }

}
