using SBCMS;
using SBCertValidator;
using SBX509;

namespace SBPAdES
{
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
