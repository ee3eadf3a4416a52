/*
 * Completion delegates for the KMIP client, one per operation, each taking the sender and that
 * operation's response type from SBKMIPOperations. None returns a value or has a ref parameter, so
 * handlers can only observe results. Two error delegates share the message-failed response type.
 */
using SBKMIPOperations;

namespace SBKMIPClient
{
    public delegate void TSBKMIPActivateObjectCompletedEvent(object Sender, TElKMIPActivateResponse Response);
    public delegate void TSBKMIPAddAttributeCompletedEvent(object Sender, TElKMIPAddAttributeResponse Response);
    public delegate void TSBKMIPArchiveObjectCompletedEvent(object Sender, TElKMIPArchiveResponse Response);
    public delegate void TSBKMIPCancelCompletedEvent(object Sender, TElKMIPCancelResponse Response);
    public delegate void TSBKMIPCertifyCompletedEvent(object Sender, TElKMIPCertifyResponse Response);
    public delegate void TSBKMIPCheckCompletedEvent(object Sender, TElKMIPCheckResponse Response);
    /// <summary>
    /// Key-pair and split-key creation have their own delegates and response types, separate from
    /// the single-object create.
    /// </summary>
    public delegate void TSBKMIPCreateKeyPairCompletedEvent(object Sender, TElKMIPCreateKeyPairResponse Response);    
    public delegate void TSBKMIPCreateObjectCompletedEvent(object Sender, TElKMIPCreateResponse Response);
    public delegate void TSBKMIPCreateSplitKeyCompletedEvent(object Sender, TElKMIPCreateSplitKeyResponse Response);    
    public delegate void TSBKMIPDecryptCompletedEvent(object Sender, TElKMIPDecryptResponse Response);
    public delegate void TSBKMIPDeleteAttributeCompletedEvent(object Sender, TElKMIPDeleteAttributeResponse Response);
    public delegate void TSBKMIPDeriveKeyCompletedEvent(object Sender, TElKMIPDeriveKeyResponse Response);
    public delegate void TSBKMIPDestroyObjectCompletedEvent(object Sender, TElKMIPDestroyResponse Response);
    public delegate void TSBKMIPDiscoverVersionsCompletedEvent(object Sender, TElKMIPDiscoverVersionsResponse Response);
    public delegate void TSBKMIPEncryptCompletedEvent(object Sender, TElKMIPEncryptResponse Response);
    public delegate void TSBKMIPGetAttributeListCompletedEvent(object Sender, TElKMIPGetAttributeListResponse Response);
    public delegate void TSBKMIPGetAttributesCompletedEvent(object Sender, TElKMIPGetAttributesResponse Response);
    /// <summary>
    /// Get, Create, Destroy and Archive pair with TElKMIPGetResponse, TElKMIPCreateResponse and so
    /// on, dropping the Object word that appears in the delegate name.
    /// </summary>
    public delegate void TSBKMIPGetObjectCompletedEvent(object Sender, TElKMIPGetResponse Response);
    public delegate void TSBKMIPGetUsageAllocationCompletedEvent(object Sender, TElKMIPGetUsageAllocationResponse Response);
    public delegate void TSBKMIPHashCompletedEvent(object Sender, TElKMIPHashResponse Response);
    public delegate void TSBKMIPJoinSplitKeyCompletedEvent(object Sender, TElKMIPJoinSplitKeyResponse Response);
    public delegate void TSBKMIPLocateCompletedEvent(object Sender, TElKMIPLocateResponse Response);
    public delegate void TSBKMIPMACCompletedEvent(object Sender, TElKMIPMACResponse Response);
    public delegate void TSBKMIPMACVerifyCompletedEvent(object Sender, TElKMIPMACVerifyResponse Response);
    /// <summary>
    /// Has the same parameter list as TSBKMIPMessageFailedEvent, but as distinct delegate types an
    /// instance of one cannot be assigned to the other without wrapping.
    /// </summary>
    public delegate void TSBKMIPMessageErrorEvent(object Sender, TElKMIPMessageFailedResponse Response);
    public delegate void TSBKMIPMessageFailedEvent(object Sender, TElKMIPMessageFailedResponse Response);
    public delegate void TSBKMIPModifyAttributeCompletedEvent(object Sender, TElKMIPModifyAttributeResponse Response);
    public delegate void TSBKMIPObtainLeaseCompletedEvent(object Sender, TElKMIPObtainLeaseResponse Response);
}
