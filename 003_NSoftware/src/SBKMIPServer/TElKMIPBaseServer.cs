/*
 * Takes a parsed KMIP request message, checks it, and passes each batch item to an abstract
 * handler that a subclass supplies, building the reply in one shared response message. InitServer
 * must run first to set the protocol version, and optionally the nonce, that the reply carries.
 * Process then resets per-call state, runs DoStartProcess, checks the load result and the major
 * version, and validates credentials through DoAuthenticationValidate. It then walks the batch,
 * copying each item into FRequests, letting DoRequest veto it, and picking a handler by the item's
 * runtime type; each handler reports through a ref success flag. The batch error continuation
 * option decides whether a failure ends the loop and whether DoUndoResponeses runs, after which
 * DoFinishProcess receives the final flag and the reply is copied out to the caller.
 */
using System;

namespace SBKMIPServer
{
  public abstract partial class TElKMIPBaseServer : SBBaseClasses.TSBComponentBase  {
    /// <summary>
    /// Passed to FailureResponse for failures that belong to the whole message rather than to one
    /// batch item.
    /// </summary>
    private const int OperationNone = 0;

    /// <summary>
    /// Result reason codes that Process passes to FailureResponse; InvalidMessage covers unparsable
    /// messages, duplicated fields, a major version mismatch and exceptions thrown while the batch
    /// is walked.
    /// </summary>
    private const int ResultReasonAuthenticationNotSuccessful = 3;

    private const int ResultReasonInvalidMessage = 4;

    private const int ResultReasonOperationNotSupported = 5;

    private const int ResultReasonInvalidField = 7;

    private const int ResultReasonPermissionDenied = 12;

    /// <summary>
    /// Compared against Request.BatchErrorContinuationOption: Continue keeps going after a failed
    /// item, Stop ends the loop, and Undo ends it and also calls DoUndoResponeses. Any other value
    /// ends the loop like Stop, because the loop test only checks for Continue.
    /// </summary>
    private const int BatchErrorContinuationOptionContinue = 1;

    private const int BatchErrorContinuationOptionStop = 2;

    private const int BatchErrorContinuationOptionUndo = 3;

    /// <summary>
    /// Values of Request.LoadResult that Process handles separately; any other value passes the
    /// load part of the check.
    /// </summary>
    private const int LoadResultProtocolMinorMismatch = 2;

    private const int LoadResultMultipleFieldsPresent = 3;

    private const int LoadResultMessageCannotBeParsed = 5;

    /// <summary>
    /// Reset to an empty string at the start of each Process call and kept across all items of that
    /// batch.
    /// </summary>
    protected internal string FIDPlaceholder;
    
    /// <summary>
    /// Set on each call. It is true only when the continuation option is Stop and BatchOrderOption
    /// is set; with Stop, any failed item ends the loop, so every item that runs comes after items
    /// that all succeeded.
    /// </summary>
    protected internal bool FCanUseIDPlaceholder;
    
    /// <summary>
    /// Copy of the incoming message's version, compared with the server's own version in Process.
    /// It is created as 0.0 and overwritten on every call.
    /// </summary>
    protected internal SBKMIPCommon.TElKMIPProtocolVersion FRequestProtocolVersion;
    
    /// <summary>
    /// The reply built during a call. The version and nonce that InitServer sets here persist
    /// across calls, while Process replaces the batch items and the timestamp each time.
    /// </summary>
    protected internal SBKMIPMessage.TElKMIPResponseMessage FResponseMessage;
    
    /// <summary>
    /// The server's own copies of the current batch items, in batch order, built by the factory in
    /// Process. The list is cleared at the start of every call, so GetRequests only ever sees the
    /// current message.
    /// </summary>
    protected internal SBLists.ArrayList FRequests;
    
    /// <summary>
    /// Setting Validate to true accepts the credentials. It enters as false, so a subclass that
    /// leaves it alone rejects every message with AuthenticationNotSuccessful.
    /// </summary>
    protected internal abstract void DoAuthenticationValidate(SBKMIPCommon.TElKMIPCredentialList Authentications, ref bool Validate);

    /// <summary>
    /// Called once for each item that passes CheckRequestOperation, before that item's handler.
    /// Setting Reject to true skips the handler and records PermissionDenied for the item.
    /// </summary>
    protected internal abstract void DoRequest(int Operation, SBKMIPCommon.TElKMIPCredentialList Authentications, ref bool Reject);

    /// <summary>
    /// Called only when an item fails and the option is Undo, right before the loop breaks; it
    /// receives the shared response holding the items answered so far.
    /// </summary>
    protected internal abstract void DoUndoResponeses(SBKMIPMessage.TElKMIPResponseMessage ResponseMessage);

    /// <summary>
    /// Runs once per Process call, after the per-call state is reset and before any checks, so it
    /// sees an empty FRequests and an empty response batch.
    /// </summary>
    protected internal abstract void DoStartProcess();

    /// <summary>
    /// Runs after either the batch or the single message-level failure is in place. In Continue
    /// mode Success arrives as true even if items failed, because the flag is reset after each
    /// item.
    /// </summary>
    protected internal abstract void DoFinishProcess(bool Success);

    /// <summary>
    /// Each operation handler receives its typed item and the shared success flag, which enters as
    /// true. Setting the flag to false marks the item failed, and the continuation option acts on
    /// that.
    /// </summary>
    protected internal abstract void DoCreateObject(SBKMIPOperations.TElKMIPCreateRequest Request, ref bool Success);

    protected internal abstract void DoCreateKeyPair(SBKMIPOperations.TElKMIPCreateKeyPairRequest Request, ref bool Success);

    protected internal abstract void DoRegisterObject(SBKMIPOperations.TElKMIPRegisterRequest Request, ref bool Success);

    protected internal abstract void DoRekey(SBKMIPOperations.TElKMIPRekeyRequest Request, ref bool Success);

    protected internal abstract void DoRekeyKeyPair(SBKMIPOperations.TElKMIPRekeyKeyPairRequest Request, ref bool Success);

    protected internal abstract void DoDeriveKey(SBKMIPOperations.TElKMIPDeriveKeyRequest Request, ref bool Success);

    protected internal abstract void DoCertify(SBKMIPOperations.TElKMIPCertifyRequest Request, ref bool Success);

    protected internal abstract void DoReCertify(SBKMIPOperations.TElKMIPReCertifyRequest Request, ref bool Success);

    protected internal abstract void DoLocate(SBKMIPOperations.TElKMIPLocateRequest Request, ref bool Success);

    protected internal abstract void DoCheck(SBKMIPOperations.TElKMIPCheckRequest Request, ref bool Success);

    protected internal abstract void DoGetObject(SBKMIPOperations.TElKMIPGetRequest Request, ref bool Success);

    protected internal abstract void DoGetAttributes(SBKMIPOperations.TElKMIPGetAttributesRequest Request, ref bool Success);

    protected internal abstract void DoGetAttributeList(SBKMIPOperations.TElKMIPGetAttributeListRequest Request, ref bool Success);

    protected internal abstract void DoAddAttribute(SBKMIPOperations.TElKMIPAddAttributeRequest Request, ref bool Success);

    protected internal abstract void DoModifyAttribute(SBKMIPOperations.TElKMIPModifyAttributeRequest Request, ref bool Success);

    protected internal abstract void DoDeleteAttribute(SBKMIPOperations.TElKMIPDeleteAttributeRequest Request, ref bool Success);

    protected internal abstract void DoObtainLease(SBKMIPOperations.TElKMIPObtainLeaseRequest Request, ref bool Success);

    protected internal abstract void DoGetUsageAllocation(SBKMIPOperations.TElKMIPGetUsageAllocationRequest Request, ref bool Success);

    protected internal abstract void DoActivateObject(SBKMIPOperations.TElKMIPActivateRequest Request, ref bool Success);

    protected internal abstract void DoRevokeObject(SBKMIPOperations.TElKMIPRevokeRequest Request, ref bool Success);

    protected internal abstract void DoDestroyObject(SBKMIPOperations.TElKMIPDestroyRequest Request, ref bool Success);

    protected internal abstract void DoArchiveObject(SBKMIPOperations.TElKMIPArchiveRequest Request, ref bool Success);

    protected internal abstract void DoRecoverObject(SBKMIPOperations.TElKMIPRecoverRequest Request, ref bool Success);

    protected internal abstract void DoValidate(SBKMIPOperations.TElKMIPValidateRequest Request, ref bool Success);

    protected internal abstract void DoQuery(SBKMIPOperations.TElKMIPQueryRequest Request, ref bool Success);

    protected internal abstract void DoPoll(SBKMIPOperations.TElKMIPPollRequest Request, ref bool Success);

    protected internal abstract void DoDiscoverVersions(SBKMIPOperations.TElKMIPDiscoverVersionsRequest Request, ref bool Success);

    protected internal abstract void DoCancel(SBKMIPOperations.TElKMIPCancelRequest Request, ref bool Success);

    protected internal abstract void DoEncrypt(SBKMIPOperations.TElKMIPEncryptRequest Request, ref bool Success);

    protected internal abstract void DoDecrypt(SBKMIPOperations.TElKMIPDecryptRequest Request, ref bool Success);

    protected internal abstract void DoSign(SBKMIPOperations.TElKMIPSignRequest Request, ref bool Success);

    protected internal abstract void DoSignatureVerify(SBKMIPOperations.TElKMIPSignatureVerifyRequest Request, ref bool Success);

    protected internal abstract void DoMAC(SBKMIPOperations.TElKMIPMACRequest Request, ref bool Success);

    protected internal abstract void DoMACVerify(SBKMIPOperations.TElKMIPMACVerifyRequest Request, ref bool Success);

    protected internal abstract void DoRNGRetrieve(SBKMIPOperations.TElKMIPRNGRetrieveRequest Request, ref bool Success);

    protected internal abstract void DoRNGSeed(SBKMIPOperations.TElKMIPRNGSeedRequest Request, ref bool Success);

    protected internal abstract void DoHash(SBKMIPOperations.TElKMIPHashRequest Request, ref bool Success);

    protected internal abstract void DoCreateSplitKey(SBKMIPOperations.TElKMIPCreateSplitKeyRequest Request, ref bool Success);

    protected internal abstract void DoJoinSplitKey(SBKMIPOperations.TElKMIPJoinSplitKeyRequest Request, ref bool Success);

    /// <summary>
    /// Returns the copied item at Index, or null when Index is at or past the end or the entry is
    /// not a batch item.
    /// </summary>
    protected internal SBKMIPOperations.TElKMIPRequestBatchItem GetRequests(int Index)
    {
      SBKMIPOperations.TElKMIPRequestBatchItem result;
      if (Index < FRequests.Count)
        result = FRequests[Index] as SBKMIPOperations.TElKMIPRequestBatchItem;
      else
        result = null;
      return result;
    }

    
    /// <summary>
    /// Empties the per-call copies; Process calls this before it builds the new batch.
    /// </summary>
    protected internal void ClearRequests()
    {
      FRequests.Clear();
    }

    
    /// <summary>
    /// Creates the three owned objects that Destroy frees; the request version starts at 0.0 until
    /// Process copies in the incoming one.
    /// </summary>
    public TElKMIPBaseServer(SBBaseClasses.TSBComponentBase AOwner) : base()
    {
      FRequestProtocolVersion = new SBKMIPCommon.TElKMIPProtocolVersion(0, 0);
      FResponseMessage = new SBKMIPMessage.TElKMIPResponseMessage();
      FRequests = new  SBLists.ArrayList();
    }

    /// <summary>
    /// Form used without an owner component.
    /// </summary>
    public TElKMIPBaseServer() : this((SBBaseClasses.TSBComponentBase)null)
    {
    }

    
    /// <summary>
    /// Each owned object is freed through a local of type object because FreeAndNil takes an object
    /// by ref. The cast back leaves each field null, so any later Process call would meet null
    /// fields.
    /// </summary>
    public override void Destroy()
    {
      object protocolVersion = FRequestProtocolVersion;
      SBUtils.__Global.FreeAndNil(ref protocolVersion);
      FRequestProtocolVersion = protocolVersion as SBKMIPCommon.TElKMIPProtocolVersion;
      object responseMessage = FResponseMessage;
      SBUtils.__Global.FreeAndNil(ref responseMessage);
      FResponseMessage = responseMessage as SBKMIPMessage.TElKMIPResponseMessage;
      object requests = FRequests;
      SBUtils.__Global.FreeAndNil(ref requests);
      FRequests = requests as SBLists.ArrayList;
      base.Destroy();
    }

    
    /// <summary>
    /// Must run before Process, which throws while the response version is unset. The version set
    /// here is what every later reply reports. A given nonce is copied into the response and stays
    /// until replaced, and a null nonce leaves any earlier one in place.
    /// </summary>
    public virtual void InitServer(int MajorProtocolVersion, int MinorProtocolVersion, SBKMIPCommon.TElKMIPNonce Nonce = null)
    {
      // Logging is guarded so nothing is formatted when no dumper exists or its level is none; the
      // same guard recurs throughout Process.
      if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
      {
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "InitServer", "Initialization of the server");
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "InitServer", "Protocol Version: " + SBStrUtils.__Global.IntToStr(MajorProtocolVersion) + "." + SBStrUtils.__Global.IntToStr(MinorProtocolVersion));
        if (Nonce != null)
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "InitServer", "Nonce ID:");
          // A null ID or Value is logged with a length of 0 instead of being dereferenced.
          SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "InitServer", Nonce.ID, 0, Nonce.ID != null ? Nonce.ID.Length : 0);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "InitServer", "Nonce Value:");
          SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "InitServer", Nonce.Value, 0, Nonce.Value != null ? Nonce.Value.Length : 0);
        }
      }
      // Written into the response object itself, so later Process calls compare incoming versions
      // against these values.
      FResponseMessage.ProtocolVersion.Major = MajorProtocolVersion;
      FResponseMessage.ProtocolVersion.Minor = MinorProtocolVersion;
      if (Nonce != null)
        FResponseMessage.Nonce.Assign(Nonce);
    }

    
    /// <summary>
    /// Handles one request message. Response must already be an object, because the reply is copied
    /// into it with Assign; a null Response gets nothing back, while FResponseMessage still holds
    /// the reply.
    /// </summary>
    public virtual void Process(SBKMIPMessage.TElKMIPRequestMessage Request, ref SBKMIPMessage.TElKMIPResponseMessage Response)
    {
      int i = 0;
      int j = 0;

      if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
      {
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Process request from client");
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "TimeStamp: " + SBUtils.__Global.DateTimeToString(Request.TimeStamp));
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Load Result: " + SBStrUtils.__Global.IntToStr(Request.LoadResult));
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Load Error Message: " + Request.LoadErrorMessage);
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Maximum Response Size: " + SBStrUtils.__Global.IntToStr(Request.MaximumResponseSize));
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Asynchronous Indicator: " + SBUtils.__Global.SBBoolToStr(Request.AsynchronousIndicator));
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Attestation Capable Indicator: " + SBUtils.__Global.SBBoolToStr(Request.AttestationCapableIndicator));
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Batch Error Continuation Option: " + SBStrUtils.__Global.IntToStr(Request.BatchErrorContinuationOption));
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Batch Order Option: " + SBUtils.__Global.SBBoolToStr(Request.BatchOrderOption));
        SBKMIPCommon.__Global.DumperKMIPCredentials(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", Request.Authentications);
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Batch Count: " + SBStrUtils.__Global.IntToStr(Request.BatchCount));
      }
      // Until InitServer has set the version this check reads, the call throws before any state
      // changes or any hook runs.
      if (!FResponseMessage.ProtocolVersion.IsSet())
        throw new SBKMIPConstants.EElKMIPError("Server must be initialized");
      bool success = true;
      // Per-call resets: the response's batch items and timestamp are replaced, while its version
      // and nonce from InitServer are kept.
      FIDPlaceholder = "";
      FCanUseIDPlaceholder = (Request.BatchErrorContinuationOption == BatchErrorContinuationOptionStop) && Request.BatchOrderOption;
      FResponseMessage.ClearBatchItems();
      FResponseMessage.TimeStamp = SBUtils.__Global.DateTimeNow();
      ClearRequests();
      // The incoming version is copied into a server-owned object so the test below, and any
      // subclass, compare against a stable value.
      FRequestProtocolVersion.Assign(Request.ProtocolVersion);
      if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Calling DoStartProcess");
      DoStartProcess();
      // Continues only when the message parsed, no field was duplicated and the major versions
      // match, with a further test tied to the minor-mismatch load result. Any other outcome goes
      // to the else branch, which adds a single message-level failure. For example, with a server
      // at 1.4 and a parsed request at 2.0, the major test fails and the reply says "Protocol
      // major version mismatch".
      if (Request.LoadResult != LoadResultMessageCannotBeParsed && Request.LoadResult != LoadResultMultipleFieldsPresent && FRequestProtocolVersion.Major == FResponseMessage.ProtocolVersion.Major && (Request.LoadResult != LoadResultProtocolMinorMismatch || FRequestProtocolVersion.Minor != FResponseMessage.ProtocolVersion.Minor))
      {
        if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Calling DoAuthenticationValidate");
        // Starts false, so validation has to opt in.
        bool validated = false;
        DoAuthenticationValidate(Request.Authentications, ref validated);
        if (validated)
        {
          // The factory builds an empty request object of the matching class for each operation
          // code. It is freed in the finally block even if an item throws.
          SBKMIPOperations.TElKMIPBatchItemFactory factory = new SBKMIPOperations.TElKMIPBatchItemFactory();
          try
          {
            try
            {
              // The bound j is pushed one past the last index so the do-while stops when i reaches
              // it. With BatchCount 3, j goes from 2 to 3 and items 0, 1 and 2 run; with
              // BatchCount 0, j is -1 and the loop is skipped.
              i = 0;
              j = Request.BatchCount - 1;
              if (i <= j)
              {
              j++;
              do
              {
                // Adds a fresh instance for this item's operation, fetches it back by the index
                // that Add returns, and copies the incoming item into it. FRequests therefore
                // holds copies in batch order, including items that later fail.
                GetRequests(FRequests.Add(factory.CreateRequestInstance(Request[i].Operation, true))).Assign(Request[i]);
                // An item that fails this check gets neither DoRequest nor a handler; success is
                // simply set to false.
                if (CheckRequestOperation(Request[i]))
                {
                  if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Calling DoRequest");

                  // A rejection adds a PermissionDenied failure and counts as a failure. So
                  // with Stop or Undo, a rejected item ends the batch.
                  bool rejected = false;
                  // Receives the message-level credentials that DoAuthenticationValidate already
                  // saw, together with this item's operation.
                  DoRequest(Request[i].Operation, Request.Authentications, ref rejected);
                  if (rejected)
                  {
                    FailureResponse(Request[i].Operation, ResultReasonPermissionDenied, "Rejected by user", null, null);
                    success = false;
                  }
                  else if (Request[i] is SBKMIPOperations.TElKMIPCreateRequest)
                    DoCreateObject(Request[i] as SBKMIPOperations.TElKMIPCreateRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPCreateKeyPairRequest)
                    DoCreateKeyPair(Request[i] as SBKMIPOperations.TElKMIPCreateKeyPairRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPRegisterRequest)
                    DoRegisterObject(Request[i] as SBKMIPOperations.TElKMIPRegisterRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPRekeyRequest)
                    DoRekey(Request[i] as SBKMIPOperations.TElKMIPRekeyRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPRekeyKeyPairRequest)
                    DoRekeyKeyPair(Request[i] as SBKMIPOperations.TElKMIPRekeyKeyPairRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPDeriveKeyRequest)
                    DoDeriveKey(Request[i] as SBKMIPOperations.TElKMIPDeriveKeyRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPCertifyRequest)
                    DoCertify(Request[i] as SBKMIPOperations.TElKMIPCertifyRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPReCertifyRequest)
                    DoReCertify(Request[i] as SBKMIPOperations.TElKMIPReCertifyRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPLocateRequest)
                    DoLocate(Request[i] as SBKMIPOperations.TElKMIPLocateRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPCheckRequest)
                    DoCheck(Request[i] as SBKMIPOperations.TElKMIPCheckRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPGetRequest)
                    DoGetObject(Request[i] as SBKMIPOperations.TElKMIPGetRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPGetAttributesRequest)
                    DoGetAttributes(Request[i] as SBKMIPOperations.TElKMIPGetAttributesRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPGetAttributeListRequest)
                    DoGetAttributeList(Request[i] as SBKMIPOperations.TElKMIPGetAttributeListRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPAddAttributeRequest)
                    DoAddAttribute(Request[i] as SBKMIPOperations.TElKMIPAddAttributeRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPModifyAttributeRequest)
                    DoModifyAttribute(Request[i] as SBKMIPOperations.TElKMIPModifyAttributeRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPDeleteAttributeRequest)
                    DoDeleteAttribute(Request[i] as SBKMIPOperations.TElKMIPDeleteAttributeRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPObtainLeaseRequest)
                    DoObtainLease(Request[i] as SBKMIPOperations.TElKMIPObtainLeaseRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPGetUsageAllocationRequest)
                    DoGetUsageAllocation(Request[i] as SBKMIPOperations.TElKMIPGetUsageAllocationRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPActivateRequest)
                    DoActivateObject(Request[i] as SBKMIPOperations.TElKMIPActivateRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPRevokeRequest)
                    DoRevokeObject(Request[i] as SBKMIPOperations.TElKMIPRevokeRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPDestroyRequest)
                    DoDestroyObject(Request[i] as SBKMIPOperations.TElKMIPDestroyRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPArchiveRequest)
                    DoArchiveObject(Request[i] as SBKMIPOperations.TElKMIPArchiveRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPRecoverRequest)
                    DoRecoverObject(Request[i] as SBKMIPOperations.TElKMIPRecoverRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPValidateRequest)
                    DoValidate(Request[i] as SBKMIPOperations.TElKMIPValidateRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPQueryRequest)
                    DoQuery(Request[i] as SBKMIPOperations.TElKMIPQueryRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPDiscoverVersionsRequest)
                    DoDiscoverVersions(Request[i] as SBKMIPOperations.TElKMIPDiscoverVersionsRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPCancelRequest)
                    DoCancel(Request[i] as SBKMIPOperations.TElKMIPCancelRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPPollRequest)
                    DoPoll(Request[i] as SBKMIPOperations.TElKMIPPollRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPEncryptRequest)
                    DoEncrypt(Request[i] as SBKMIPOperations.TElKMIPEncryptRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPDecryptRequest)
                    DoDecrypt(Request[i] as SBKMIPOperations.TElKMIPDecryptRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPSignRequest)
                    DoSign(Request[i] as SBKMIPOperations.TElKMIPSignRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPSignatureVerifyRequest)
                    DoSignatureVerify(Request[i] as SBKMIPOperations.TElKMIPSignatureVerifyRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPMACRequest)
                    DoMAC(Request[i] as SBKMIPOperations.TElKMIPMACRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPMACVerifyRequest)
                    DoMACVerify(Request[i] as SBKMIPOperations.TElKMIPMACVerifyRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPRNGRetrieveRequest)
                    DoRNGRetrieve(Request[i] as SBKMIPOperations.TElKMIPRNGRetrieveRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPRNGSeedRequest)
                    DoRNGSeed(Request[i] as SBKMIPOperations.TElKMIPRNGSeedRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPHashRequest)
                    DoHash(Request[i] as SBKMIPOperations.TElKMIPHashRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPCreateSplitKeyRequest)
                    DoCreateSplitKey(Request[i] as SBKMIPOperations.TElKMIPCreateSplitKeyRequest, ref success);
                  else if (Request[i] is SBKMIPOperations.TElKMIPJoinSplitKeyRequest)
                    DoJoinSplitKey(Request[i] as SBKMIPOperations.TElKMIPJoinSplitKeyRequest, ref success);
                  else
                  {
                    // The chain above tests runtime types in order and the first match wins, so a
                    // request class derived from one listed earlier would reach the earlier
                    // handler. A type that matches none of them ends here as
                    // OperationNotSupported.
                    FailureResponse(Request[i].Operation, ResultReasonOperationNotSupported, "Unknown Operation", null, null);
                    success = false;
                  }
                }
                else
                  success = false;
                // With Continue, the flag is reset to true so every handler starts from true. With
                // Stop, Undo or any other value, the first failure ends the loop and leaves
                // success false for DoFinishProcess. For example, with Stop and items [ok, fail,
                // ok], items 0 and 1 run, and item 2 is never copied or handled.
                if (!success && (Request.BatchErrorContinuationOption != BatchErrorContinuationOptionContinue))
                {
                  // Undo runs after the failed item's own failure response is already in the
                  // reply.
                  if (Request.BatchErrorContinuationOption == BatchErrorContinuationOptionUndo)
                    DoUndoResponeses(FResponseMessage);
                  break;
                }
                else
                  success = true;
                i++;
              }
              while (i != j);
              }
            }
            catch (System.Exception ex)
            {
              // An exception from the factory, from Assign or from any handler ends the whole
              // batch.
              if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", ex.Message);
              // Adds one message-level InvalidMessage entry carrying the exception text. Success
              // is not changed here, so DoFinishProcess may still receive true.
              FailureResponse(OperationNone, ResultReasonInvalidMessage, ex.Message, null, null);
            }
          }
          finally
          {
            // Same free-through-object pattern as in Destroy.
            object factoryObject = factory;
            SBUtils.__Global.FreeAndNil(ref factoryObject);
            factory = factoryObject as SBKMIPOperations.TElKMIPBatchItemFactory;
          }
        }
        else
        {
          // Failed authentication adds one message-level failure, and no batch item is copied or
          // handled.
          FailureResponse(OperationNone, ResultReasonAuthenticationNotSuccessful, "Error checking authentication", null, null);
          success = false;
        }
      }
      else
      {
        // The order of these tests decides which reason is reported when several apply: a parse
        // failure comes before a duplicated field, and both come before any version problem.
        if (Request.LoadResult == LoadResultMessageCannotBeParsed)
          FailureResponse(OperationNone, ResultReasonInvalidMessage, "Message cannot be parsed", null, null);
        else
          if (Request.LoadResult == LoadResultMultipleFieldsPresent)
          FailureResponse(OperationNone, ResultReasonInvalidMessage, "The same field is contained in a header/batch item/payload more than once", null, null);
        else
          if (Request.LoadResult == LoadResultProtocolMinorMismatch)
          FailureResponse(OperationNone, ResultReasonInvalidField, Request.LoadErrorMessage, null, null);
        else
          FailureResponse(OperationNone, ResultReasonInvalidMessage, "Protocol major version mismatch", null, null);
        // Every early rejection reaches DoFinishProcess with false.
        success = false;
      }
      if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Calling DoFinishProcess with Success = " + SBUtils.__Global.SBBoolToStr(success));
      // Reached after both the batch path and the early-failure path, so a subclass can finish or
      // roll back its work using the final flag.
      DoFinishProcess(success);
      if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
      {
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Response message:");
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "TimeStamp: " + SBUtils.__Global.DateTimeToString(FResponseMessage.TimeStamp));
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Nonce ID:");
        SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", FResponseMessage.Nonce.ID, 0, FResponseMessage.Nonce.ID != null ? FResponseMessage.Nonce.ID.Length : 0);
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Nonce Value:");
        SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", FResponseMessage.Nonce.Value, 0, FResponseMessage.Nonce.Value != null ? FResponseMessage.Nonce.Value.Length : 0);
        // Logs the request's batch count, not the number of items in the response.
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Batch Count: " + SBStrUtils.__Global.IntToStr(Request.BatchCount));
      }
      // Assign copies the reply into the caller's object. FResponseMessage stays with the server
      // and is cleared on the next call.
      if (Response != null)
        Response.Assign(FResponseMessage);
    }
  }
}
