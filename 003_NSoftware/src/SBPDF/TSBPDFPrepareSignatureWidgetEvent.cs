/*
 * Callback for signature widget preparation; the handler may change the ref last-widget flag.
 */
namespace SBPDF
{
    public delegate void TSBPDFPrepareSignatureWidgetEvent(object Sender, TElPDFSignature Signature, ref bool IsLastSignatureWidget);
}
