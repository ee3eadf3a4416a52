/*
 * Enums for PAdES signing: which extension identifiers to write, how to size the signature space
 * in advance, and the signature kind. psesExact and psesPredefined are aliases for 2 and 3, so
 * they compare equal to the trial-timestamp and predefined-size strategies.
 */
using SBCMS;
using SBCertValidator;
using SBX509;

namespace SBPAdES
{
    public enum TSBPAdESExtensionIdentifierMode : int
    {
        peimNoExtensionIdentifier = 0,
        peimESIC = 1,
        peimADBE = 2,
        peimADBEIfNotPresent = 3,
        peimBoth = 4,
    }

    public enum TSBPAdESSignatureSizeEstimationStrategy : int
    {
        psesBasic = 0,
        psesSmart = 1,
        psesSmartAndTrialTimestamp = 2,
        psesPredefinedSize = 3,
        // other names the callers use
        psesExact = psesSmartAndTrialTimestamp,
        psesPredefined = psesPredefinedSize
    }

    public enum TSBPAdESSignatureType : int
    {
        pastBasic = 0,
        pastEnhanced = 1,
        pastDocumentTimestamp = 2,
    }
}
