using SBXMLSig;

namespace SBOfficeSecurity
{
    /// <summary>
    /// Give access to the XML signer before signing, to prepare the signature, and after signing.
    /// </summary>
    public delegate void TSBOfficeXMLAfterSignEvent(object Sender, TElXMLSigner Signer);
    public delegate void TSBOfficeXMLBeforeSignEvent(object Sender, TElXMLSigner Signer);
    public delegate void TSBOfficeXMLPrepareSignatureEvent(object Sender, TElXMLSigner Signer);
}
