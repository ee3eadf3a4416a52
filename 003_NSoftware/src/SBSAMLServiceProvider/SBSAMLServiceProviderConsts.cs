/*
 * Service-provider session stages and callbacks for stage changes and NameID policy choice.
 */
namespace SBSAMLServiceProvider
{
    using SBXMLSAMLProtocol;

    public delegate void TSBSAMLChangeSPSessionStageEvent(object Sender, TElSAMLSPSession Session, TSBSAMLSPStage Stage);
    public delegate void TSBSAMLChooseNameIDPolicyEvent(object Sender, TElSAMLSPSession Session, TElSAMLNameIDPolicyElement NameIDPolicy);
    public enum TSBSAMLSPStage { spsStart, spsAuthnRequestSent, spsResponseReceived, spsResourceSupplied, spsLogoutRequestSent, spsLogoutResponseReceived, spsLogoutRequestRecv, spsLogoutResponseSent, spsArtifactResolveRecv, spsArtifactResponseSent, spsFinish,
	// other names the callers use
	spsInitial = spsStart,
	/// <summary>
	/// The aliases share values with existing stages: spsInitial is 0, spsAuthenticated is 2 and
	/// spsSessionEstablished is 3.
	/// </summary>
	spsAuthenticated = spsResponseReceived,
	spsSessionEstablished = spsResourceSupplied }
}
