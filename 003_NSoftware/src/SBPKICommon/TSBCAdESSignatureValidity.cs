/*
 * Validity outcomes for advanced CMS signatures and for basic CMS signatures.
 */
namespace SBPKICommon
{
    /// <summary>
    /// Members take values by position, so casvChainValidationFailed is 15, after casvUnknown at
    /// 14.
    /// </summary>
    public enum TSBCMSAdvancedSignatureValidity { casvValid, casvSignatureCorrupted, casvSignerNotFound, casvIncompleteChain, casvBadCountersignature, casvBadTimestamp, casvCertificateExpired, casvCertificateRevoked, casvCertificateCorrupted, casvUntrustedCA, casvRevInfoNotFound, casvTimestampInfoNotFound, casvFailure, casvCertificateMalformed, casvUnknown, casvChainValidationFailed }
    public enum TSBCMSSignatureValidity { csvValid, csvInvalid, csvSignerNotFound, csvGeneralFailure }
}
