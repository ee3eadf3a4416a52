/*
 * Delegate types a KMIP server raises as it handles requests. Most pass one typed request object
 * from SBKMIPOperations plus a ref bool that the handler sets to report whether it carried out the
 * operation. Others carry credentials for an accept or reject decision or the finished response
 * message, or bracket the handling with start and finish notices. All take the raising object as
 * Sender first, and none returns a value.
 */
namespace SBKMIPServer
{
    /// <summary>
    /// Every per-operation event here follows this pattern: the handler reads the request's fields
    /// and writes Success through the ref parameter. Because Success is ref, it arrives holding
    /// whatever the raising code put there, and the handler's assignment replaces that value.
    /// </summary>
    public delegate void TSBKMIPActivateObjectEvent(object Sender, SBKMIPOperations.TElKMIPActivateRequest Request, ref bool Success);
    public delegate void TSBKMIPAddAttributeEvent(object Sender, SBKMIPOperations.TElKMIPAddAttributeRequest Request, ref bool Success);
    public delegate void TSBKMIPArchiveObjectEvent(object Sender, SBKMIPOperations.TElKMIPArchiveRequest Request, ref bool Success);
    /// <summary>
    /// Receives a TElKMIPCredentialList rather than a typed request, and the decision goes back
    /// through the ref flag Validate instead of Success.
    /// </summary>
    public delegate void TSBKMIPAuthenticationValidateEvent(object Sender, SBKMIPCommon.TElKMIPCredentialList Authentications, ref bool Validate);
    public delegate void TSBKMIPCancelEvent(object Sender, SBKMIPOperations.TElKMIPCancelRequest Request, ref bool Success);
    public delegate void TSBKMIPCertifyEvent(object Sender, SBKMIPOperations.TElKMIPCertifyRequest Request, ref bool Success);
    public delegate void TSBKMIPCheckEvent(object Sender, SBKMIPOperations.TElKMIPCheckRequest Request, ref bool Success);
    public delegate void TSBKMIPCreateKeyPairEvent(object Sender, SBKMIPOperations.TElKMIPCreateKeyPairRequest Request, ref bool Success);
    public delegate void TSBKMIPCreateObjectEvent(object Sender, SBKMIPOperations.TElKMIPCreateRequest Request, ref bool Success);
    public delegate void TSBKMIPCreateSplitKeyEvent(object Sender, SBKMIPOperations.TElKMIPCreateSplitKeyRequest Request, ref bool Success);
    public delegate void TSBKMIPDecryptEvent(object Sender, SBKMIPOperations.TElKMIPDecryptRequest Request, ref bool Success);
    public delegate void TSBKMIPDeleteAttributeEvent(object Sender, SBKMIPOperations.TElKMIPDeleteAttributeRequest Request, ref bool Success);
    public delegate void TSBKMIPDeriveKeyEvent(object Sender, SBKMIPOperations.TElKMIPDeriveKeyRequest Request, ref bool Success);
    public delegate void TSBKMIPDestroyObjectEvent(object Sender, SBKMIPOperations.TElKMIPDestroyRequest Request, ref bool Success);
    public delegate void TSBKMIPDiscoverVersionsEvent(object Sender, SBKMIPOperations.TElKMIPDiscoverVersionsRequest Request, ref bool Success);
    public delegate void TSBKMIPEncryptEvent(object Sender, SBKMIPOperations.TElKMIPEncryptRequest Request, ref bool Success);
    public delegate void TSBKMIPGetAttributeListEvent(object Sender, SBKMIPOperations.TElKMIPGetAttributeListRequest Request, ref bool Success);
    public delegate void TSBKMIPGetAttributesEvent(object Sender, SBKMIPOperations.TElKMIPGetAttributesRequest Request, ref bool Success);
    public delegate void TSBKMIPGetObjectEvent(object Sender, SBKMIPOperations.TElKMIPGetRequest Request, ref bool Success);

    public delegate void TSBKMIPGetUsageAllocationEvent(object Sender, SBKMIPOperations.TElKMIPGetUsageAllocationRequest Request, ref bool Success);

    public delegate void TSBKMIPHashEvent(object Sender, SBKMIPOperations.TElKMIPHashRequest Request, ref bool Success);
    public delegate void TSBKMIPJoinSplitKeyEvent(object Sender, SBKMIPOperations.TElKMIPJoinSplitKeyRequest Request, ref bool Success);
    public delegate void TSBKMIPLocateEvent(object Sender, SBKMIPOperations.TElKMIPLocateRequest Request, ref bool Success);
    public delegate void TSBKMIPMACEvent(object Sender, SBKMIPOperations.TElKMIPMACRequest Request, ref bool Success);
    public delegate void TSBKMIPMACVerifyEvent(object Sender, SBKMIPOperations.TElKMIPMACVerifyRequest Request, ref bool Success);
    public delegate void TSBKMIPModifyAttributeEvent(object Sender, SBKMIPOperations.TElKMIPModifyAttributeRequest Request, ref bool Success);
    public delegate void TSBKMIPObtainLeaseEvent(object Sender, SBKMIPOperations.TElKMIPObtainLeaseRequest Request, ref bool Success);
    public delegate void TSBKMIPPollEvent(object Sender, SBKMIPOperations.TElKMIPPollRequest Request, ref bool Success);
    public delegate void TSBKMIPQueryEvent(object Sender, SBKMIPOperations.TElKMIPQueryRequest Request, ref bool Success);
    public delegate void TSBKMIPRNGRetrieveEvent(object Sender, SBKMIPOperations.TElKMIPRNGRetrieveRequest Request, ref bool Success);
    public delegate void TSBKMIPRNGSeedEvent(object Sender, SBKMIPOperations.TElKMIPRNGSeedRequest Request, ref bool Success);
    public delegate void TSBKMIPReCertifyEvent(object Sender, SBKMIPOperations.TElKMIPReCertifyRequest Request, ref bool Success);
    public delegate void TSBKMIPRecoverObjectEvent(object Sender, SBKMIPOperations.TElKMIPRecoverRequest Request, ref bool Success);
    public delegate void TSBKMIPRegisterObjectEvent(object Sender, SBKMIPOperations.TElKMIPRegisterRequest Request, ref bool Success);
    public delegate void TSBKMIPRekeyEvent(object Sender, SBKMIPOperations.TElKMIPRekeyRequest Request, ref bool Success);
    public delegate void TSBKMIPRekeyKeyPairEvent(object Sender, SBKMIPOperations.TElKMIPRekeyKeyPairRequest Request, ref bool Success);
    /// <summary>
    /// Unlike the per-operation events, this one names the operation only by an int code and passes
    /// the credentials with it. Its ref flag is named Reject, so true here has the opposite sense
    /// to Success in the other delegates.
    /// </summary>
    public delegate void TSBKMIPRequestEvent(object Sender, int Operation, SBKMIPCommon.TElKMIPCredentialList Authentications, ref bool Reject);
    public delegate void TSBKMIPRevokeObjectEvent(object Sender, SBKMIPOperations.TElKMIPRevokeRequest Request, ref bool Success);
    public delegate void TSBKMIPSignEvent(object Sender, SBKMIPOperations.TElKMIPSignRequest Request, ref bool Success);
    public delegate void TSBKMIPSignatureVerifyEvent(object Sender, SBKMIPOperations.TElKMIPSignatureVerifyRequest Request, ref bool Success);
    /// <summary>
    /// Has no ref flag, so a handler cannot return an outcome through this delegate. It receives
    /// the whole TElKMIPResponseMessage rather than a single operation's request.
    /// </summary>
    public delegate void TSBKMIPUndoResponesesEvent(object Sender, SBKMIPMessage.TElKMIPResponseMessage ResponseMessage);
    public delegate void TSBKMIPValidateEvent(object Sender, SBKMIPOperations.TElKMIPValidateRequest Request, ref bool Success);

    /// <summary>
    /// Takes only Sender. The finish delegate below adds a bool Seccess passed by value, so a
    /// handler there can read the outcome but cannot change it for the raiser.
    /// </summary>
    public delegate void TSBKMIPStartProcessEvent(object Sender);
    public delegate void TSBKMIPFinishProcessEvent(object Sender, bool Seccess);
}
