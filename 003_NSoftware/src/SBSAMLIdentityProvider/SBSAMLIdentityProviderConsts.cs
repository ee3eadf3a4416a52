/*
 * SAML identity-provider session stages and the callbacks raised through sign-in, logout, artifact
 * and attribute exchanges.
 */
namespace SBSAMLIdentityProvider
{
    using System;
    using SBHTTPSServer;
    using SBXMLSAMLProtocol;
    using SBXMLSAMLCore;

    public delegate void TSBSAMLChangeIDPSessionStageEvent(object Sender, TElSAMLIDPSession Session, TSBSAMLIDPStage Stage);
    public delegate void TSBSAMLChooseAuthnContext(object Sender, TElSAMLAuthnRequestElement Request, ref string AuthnContextClassRef);
    public delegate void TSBSAMLChooseNameIDPolicyFormatEvent(object Sender, TElSAMLIDPSession Session, ref string NameIDPolicy);
    /// <summary>
    /// Res is not ref here, so the Get handler can only fill the object it is given; the Set
    /// handler instead returns its answer through ref bool Res.
    /// </summary>
    public delegate void TSBSAMLIDPGetAttributeEvent(object Sender, string ID, string Format, TElSAMLAttributeElement Attribute, TElSAMLAttributeElement Res);
    public delegate void TSBSAMLIDPSetAttributeEvent(object Sender, string ID, string Format, TElSAMLAttributeElement Attribute, ref bool Res);
    public enum TSBSAMLIDPStage { idpsStart, idpsIdPSSORecv, idpsAuthnRequestRecv, idpsChallengeSent, idpsCredentialsRecv, idpsResponseSent, idpsLoggedIn, idpsLogoutRequestRecv, idpsLogoutResponseSent, idpsArtifactResolveRecv, idpsArtifactResponseSent, idpsAttributeQueryRecv, idpsAttributeResponseSent, idpsFinish }
    /// <summary>
    /// Content and Size are both ref, so the handler can replace the page body and state how many
    /// of its bytes count.
    /// </summary>
    public delegate void TSBSAMLPageContentEvent(object Sender, TElHTTPServerRequestParams Request, TElHTTPServerResponseParams Response, ref byte[] Content, ref int Size);
}
