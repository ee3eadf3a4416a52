namespace SBDCSec
{
    /// <summary>
    /// Result of an MDC check; mdcSuccess is 0.
    /// </summary>
    public enum TSBDCMDCVerificationResult
    {
        mdcSuccess = 0x00000000,
        mdcFailure = 0x00000001,
        mdcExpired = 0x00000002,
    }
}
