/*
 * Kinds of PGP signature subpackets; seUndefined comes first, so a default value of 0 means none
 * is set.
 */
namespace SBPGPUtils
{
    public enum TSBPGPSignatureExtension
    {
        seUndefined,
        seCreationTime,
        seExpirationTime,
        seExportable,
        seTrust,
        seRegExp,
        seRevocable,
        seKeyExpirationTime,
        sePreferredSymAlg,
        seRevocationKey,
        seIssuerKeyID,
        seNotationData,
        sePreferredHashAlg,
        sePreferredComprAlg,
        seKeyServerPreferences,
        sePreferredKeyServer,
        sePrimaryUserID,
        sePolicyURL,
        seKeyFlags,
        seSignerUserID,
        seReasonForRevocation,
        seFeatures,
        seTarget,
        seEmbeddedSig,
        /// <summary>
        /// Members take values by position, so inserting one before this shifts every later value.
        /// </summary>
        seX509Certificate
    }
}
