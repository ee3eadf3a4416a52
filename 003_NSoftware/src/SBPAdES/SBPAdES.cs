using SBCMS;
using SBCertValidator;
using SBX509;

namespace SBPAdES
{
    /// <summary>
    /// Which extension identifier is written into the signature.
    /// </summary>
    public enum TSBPAdESExtensionIdentifierMode : int
    {
        peimNoExtensionIdentifier = 0,
        peimESIC = 1,
        peimADBE = 2,
        peimADBEIfNotPresent = 3,
        peimBoth = 4,
    }

    /// <summary>
    /// How the space reserved for the signature is sized; the trial-timestamp choice also requests
    /// a timestamp to measure it.
    /// </summary>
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

    /// <summary>
    /// Basic, enhanced, or document timestamp signatures.
    /// </summary>
    public enum TSBPAdESSignatureType : int
    {
        pastBasic = 0,
        pastEnhanced = 1,
        pastDocumentTimestamp = 2,
    }

    /// <summary>
    /// Give access to the CMS message before and after signing.
    /// </summary>
    public delegate void TSBPDFAfterSignEvent(object Sender, TElSignedCMSMessage CMS);

    public delegate void TSBPDFBeforeSignEvent(object Sender, TElSignedCMSMessage CMS);

    /// <summary>
    /// Reports the final validity and reason for one certificate.
    /// </summary>
    public delegate void TSBPDFCertValidatorFinishedEvent(object Sender, TElX509CertificateValidator CertValidator, TElX509Certificate Cert,
		TSBCertificateValidity Validity, int Reason);

    /// <summary>
    /// Handler may replace or adjust the validator by ref before it runs.
    /// </summary>
    public delegate void TSBPDFCertValidatorPreparedEvent(object Sender, ref TElX509CertificateValidator CertValidator, TElX509Certificate Cert);

    /// <summary>
    /// Handler signs Hash elsewhere and returns the result in SignedHash.
    /// </summary>
    public delegate void TSBPDFRemoteSignEvent(object Sender, byte[] Hash, ref byte[] SignedHash);
}
