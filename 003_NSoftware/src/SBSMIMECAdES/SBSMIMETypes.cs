/*
 * Callbacks that expose the CAdES signature processor during S/MIME signing and validation.
 */
namespace SBSMIMECAdES
{
    using SBCAdES;

    public delegate void TSBSMimeCAdESSign(object Sender, TElCAdESSignatureProcessor Processor);
    public delegate void TSBSMimeCAdESValidate(object Sender, TElCAdESSignatureProcessor Processor);
}
