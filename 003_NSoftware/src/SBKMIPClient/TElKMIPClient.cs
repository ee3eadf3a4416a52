/*
 * Builds a batched KMIP request and turns the server's answer back into per-operation events.
 * Callers start with InitRequest, which runs FMessage.Clear, and then call operation methods such
 * as CreateObject, Locate or Encrypt. Each of these appends one batch item to FMessage and stamps
 * it with a random UniqueID; if the item's IsSet check fails, the item is removed again and
 * EElKMIPError is thrown. CompleteRequest fills the caller's message from FMessage.
 * ProcessResponse keeps a copy of each response batch item in FResponses, readable through the
 * Responses indexer, and raises the handler matching each item's type; the two-argument overload
 * first checks the response against the request by count, UniqueID and operation.
 */
using System;
using SBKMIPMessage;
using SBKMIPOperations;
using SBLists;
using SBKMIPCommon;
using SBBaseClasses;
using SBUtils;
using SBKMIPConstants;
using SBRandom;
using SBKMIPAttributes;
using SBDumper;

namespace SBKMIPClient
{
	/// <summary>
	/// Holds one request batch (FMessage) and the results of one response (FResponses) at a time,
	/// and both are reused across rounds. Destroy releases them before calling the base Destroy.
	/// </summary>
	public class TElKMIPClient : TSBDisposableBase
	{
		
		/// <summary>
		/// The request being built. The constructor creates it once. InitRequest clears it, each
		/// operation method appends a batch item to it, CompleteRequest reads it and Destroy frees
		/// it. CompleteRequest does not empty it, so calling CompleteRequest again without
		/// InitRequest hands out the same batch plus anything queued since.
		/// </summary>
		protected internal TElKMIPRequestMessage FMessage;
		/// <summary>
		/// Per-item results of the last ProcessResponse call, in the response's batch order. Each
		/// entry is a new instance from TElKMIPBatchItemFactory that is filled through Assign from
		/// the incoming item, not the response message's own item object. It is cleared at the
		/// start of every ProcessResponse call.
		/// </summary>
		protected internal ArrayList FResponses;

		// Events
		protected internal TSBKMIPMessageFailedEvent FOnMessageFailed;
		/// <summary>
		/// Backing delegates for the public events at the end of the class. Each stays null until a
		/// handler is added and is invoked only through its Do method, which tests for null first.
		/// </summary>
		protected internal TSBKMIPCreateObjectCompletedEvent FOnCreateObjectCompleted;
		protected internal TSBKMIPCreateKeyPairCompletedEvent FOnCreateKeyPairCompleted;
		protected internal TSBKMIPRegisterObjectCompletedEvent FOnRegisterObjectCompleted;
		protected internal TSBKMIPRekeyCompletedEvent FOnRekeyCompleted;
		protected internal TSBKMIPRekeyKeyPairCompletedEvent FOnRekeyKeyPairCompleted;
		protected internal TSBKMIPDeriveKeyCompletedEvent FOnDeriveKeyCompleted;
		protected internal TSBKMIPCertifyCompletedEvent FOnCertifyCompleted;
		protected internal TSBKMIPReCertifyCompletedEvent FOnReCertifyCompleted;
		protected internal TSBKMIPLocateCompletedEvent FOnLocateCompleted;
		protected internal TSBKMIPCheckCompletedEvent FOnCheckCompleted;
		protected internal TSBKMIPGetObjectCompletedEvent FOnGetObjectCompleted;
		protected internal TSBKMIPGetAttributesCompletedEvent FOnGetAttributesCompleted;
		protected internal TSBKMIPGetAttributeListCompletedEvent FOnGetAttributeListCompleted;
		protected internal TSBKMIPAddAttributeCompletedEvent FOnAddAttributeCompleted;
		protected internal TSBKMIPModifyAttributeCompletedEvent FOnModifyAttributeCompleted;
		protected internal TSBKMIPDeleteAttributeCompletedEvent FOnDeleteAttributeCompleted;
		protected internal TSBKMIPObtainLeaseCompletedEvent FOnObtainLeaseCompleted;
		protected internal TSBKMIPGetUsageAllocationCompletedEvent FOnGetUsageAllocationCompleted;
		protected internal TSBKMIPActivateObjectCompletedEvent FOnActivateObjectCompleted;
		protected internal TSBKMIPRevokeObjectCompletedEvent FOnRevokeObjectCompleted;
		protected internal TSBKMIPDestroyObjectCompletedEvent FOnDestroyObjectCompleted;
		protected internal TSBKMIPArchiveObjectCompletedEvent FOnArchiveObjectCompleted;
		protected internal TSBKMIPRecoverObjectCompletedEvent FOnRecoverObjectCompleted;
		protected internal TSBKMIPValidateCompletedEvent FOnValidateCompleted;
		protected internal TSBKMIPQueryCompletedEvent FOnQueryCompleted;
		protected internal TSBKMIPDiscoverVersionsCompletedEvent FOnDiscoverVersionsCompleted;
		protected internal TSBKMIPCancelCompletedEvent FOnCancelCompleted;
		protected internal TSBKMIPEncryptCompletedEvent FOnEncryptCompleted;
		protected internal TSBKMIPDecryptCompletedEvent FOnDecryptCompleted;
		protected internal TSBKMIPSignCompletedEvent FOnSignCompleted;
		protected internal TSBKMIPSignatureVerifyCompletedEvent FOnSignatureVerifyCompleted;
		protected internal TSBKMIPMACCompletedEvent FOnMACCompleted;
		protected internal TSBKMIPMACVerifyCompletedEvent FOnMACVerifyCompleted;
		protected internal TSBKMIPRNGRetrieveCompletedEvent FOnRNGRetrieveCompleted;
		protected internal TSBKMIPRNGSeedCompletedEvent FOnRNGSeedCompleted;
		protected internal TSBKMIPHashCompletedEvent FOnHashCompleted;
		protected internal TSBKMIPCreateSplitKeyCompletedEvent FOnCreateSplitKeyCompleted;
		protected internal TSBKMIPJoinSplitKeyCompletedEvent FOnJoinSplitKeyCompleted;
		/// <summary>
		/// Raised only through DoMessageError, which takes the same TElKMIPMessageFailedResponse
		/// type as DoMessageFailed.
		/// </summary>
		protected internal TSBKMIPMessageErrorEvent FOnMessageError;
		/// <summary>
		/// Unlike the other delegates, this one passes TryContinue by reference, so a handler can
		/// let ProcessResponse move past a batch item whose type it does not recognise.
		/// </summary>
		protected internal TSBKMIPParsingErrorEvent FOnParsingError;
		
		/// <summary>
		/// Invokes the handler with this client as sender. With no handler attached nothing
		/// happens, but ProcessResponse has already stored the item's copy in FResponses by then.
		/// </summary>
		protected internal void DoMessageFailed(TElKMIPMessageFailedResponse Response)
		{
			if (FOnMessageFailed != null)
			{
				FOnMessageFailed(this, Response);
			}
		}
		
		/// <summary>
		/// Same null-check-then-invoke pattern as DoMessageFailed. ProcessResponse passes the item
		/// inside the response message, not the copy it stored in FResponses, so the handler sees
		/// the message's object.
		/// </summary>
		protected internal void DoCreateObjectCompleted(TElKMIPCreateResponse Response)
		{
			if (FOnCreateObjectCompleted != null)
			{
				FOnCreateObjectCompleted(this, Response);
			}
		}
		
		/// <summary>
		/// Called by ProcessResponse for TElKMIPCreateKeyPairResponse items; it does nothing when
		/// no handler is attached.
		/// </summary>
		protected internal void DoCreateKeyPairCompleted(TElKMIPCreateKeyPairResponse Response)
		{
			if (FOnCreateKeyPairCompleted != null)
			{
				FOnCreateKeyPairCompleted(this, Response);
			}
		}
		
		protected internal void DoRegisterObjectCompleted(TElKMIPRegisterResponse Response)
		{
			if (FOnRegisterObjectCompleted != null)
			{
				FOnRegisterObjectCompleted(this, Response);
			}
		}
		
		/// <summary>
		/// Each of the Do methods from here on follows the same pattern: one typed response, a null
		/// check on the delegate field, then an invoke with this client as sender.
		/// </summary>
		protected internal void DoRekeyCompleted(TElKMIPRekeyResponse Response)
		{
			if (FOnRekeyCompleted != null)
			{
				FOnRekeyCompleted(this, Response);
			}
		}
		
		protected internal void DoRekeyKeyPairCompleted(TElKMIPRekeyKeyPairResponse Response)
		{
			if (FOnRekeyKeyPairCompleted != null)
			{
				FOnRekeyKeyPairCompleted(this, Response);
			}
		}
		
		protected internal void DoDeriveKeyCompleted(TElKMIPDeriveKeyResponse Response)
		{
			if (FOnDeriveKeyCompleted != null)
			{
				FOnDeriveKeyCompleted(this, Response);
			}
		}
		

		protected internal void DoCertifyCompleted(TElKMIPCertifyResponse Response)
		{
			if (FOnCertifyCompleted != null)
			{
				FOnCertifyCompleted(this, Response);
			}
		}
		
		protected internal void DoReCertifyCompleted(TElKMIPReCertifyResponse Response)
		{
			if (FOnReCertifyCompleted != null)
			{
				FOnReCertifyCompleted(this, Response);
			}
		}
		
		/// <summary>
		/// Locate results reach the handler through this method; the FResponses copy made before
		/// the call is also available through the indexer while the handler runs.
		/// </summary>
		protected internal void DoLocateCompleted(TElKMIPLocateResponse Response)
		{
			if (FOnLocateCompleted != null)
			{
				FOnLocateCompleted(this, Response);
			}
		}
		
		protected internal void DoCheckCompleted(TElKMIPCheckResponse Response)
		{
			if (FOnCheckCompleted != null)
			{
				FOnCheckCompleted(this, Response);
			}
		}
		
		protected internal void DoGetObjectCompleted(TElKMIPGetResponse Response)
		{
			if (FOnGetObjectCompleted != null)
			{
				FOnGetObjectCompleted(this, Response);
			}
		}
		
		protected internal void DoGetAttributesCompleted(TElKMIPGetAttributesResponse Response)
		{
			if (FOnGetAttributesCompleted != null)
			{
				FOnGetAttributesCompleted(this, Response);
			}
		}
		
		protected internal void DoGetAttributeListCompleted(TElKMIPGetAttributeListResponse Response)
		{
			if (FOnGetAttributeListCompleted != null)
			{
				FOnGetAttributeListCompleted(this, Response);
			}
		}
		
		protected internal void DoAddAttributeCompleted(TElKMIPAddAttributeResponse Response)
		{
			if (FOnAddAttributeCompleted != null)
			{
				FOnAddAttributeCompleted(this, Response);
			}
		}
		
		protected internal void DoModifyAttributeCompleted(TElKMIPModifyAttributeResponse Response)
		{
			if (FOnModifyAttributeCompleted != null)
			{
				FOnModifyAttributeCompleted(this, Response);
			}
		}
		
		protected internal void DoDeleteAttributeCompleted(TElKMIPDeleteAttributeResponse Response)
		{
			if (FOnDeleteAttributeCompleted != null)
			{
				FOnDeleteAttributeCompleted(this, Response);
			}
		}
		
		protected internal void DoObtainLeaseCompleted(TElKMIPObtainLeaseResponse Response)
		{
			if (FOnObtainLeaseCompleted != null)
			{
				FOnObtainLeaseCompleted(this, Response);
			}
		}
		
		protected internal void DoGetUsageAllocationCompleted(TElKMIPGetUsageAllocationResponse Response)
		{
			if (FOnGetUsageAllocationCompleted != null)
			{
				FOnGetUsageAllocationCompleted(this, Response);
			}
		}
		
		protected internal void DoActivateObjectCompleted(TElKMIPActivateResponse Response)
		{
			if (FOnActivateObjectCompleted != null)
			{
				FOnActivateObjectCompleted(this, Response);
			}
		}
		
		protected internal void DoRevokeObjectCompleted(TElKMIPRevokeResponse Response)
		{
			if (FOnRevokeObjectCompleted != null)
			{
				FOnRevokeObjectCompleted(this, Response);
			}
		}
		
		protected internal void DoDestroyObjectCompleted(TElKMIPDestroyResponse Response)
		{
			if (FOnDestroyObjectCompleted != null)
			{
				FOnDestroyObjectCompleted(this, Response);
			}
		}
		
		protected internal void DoArchiveObjectCompleted(TElKMIPArchiveResponse Response)
		{
			if (FOnArchiveObjectCompleted != null)
			{
				FOnArchiveObjectCompleted(this, Response);
			}
		}
		
		protected internal void DoRecoverObjectCompleted(TElKMIPRecoverResponse Response)
		{
			if (FOnRecoverObjectCompleted != null)
			{
				FOnRecoverObjectCompleted(this, Response);
			}
		}
		
		protected internal void DoValidateCompleted(TElKMIPValidateResponse Response)
		{
			if (FOnValidateCompleted != null)
			{
				FOnValidateCompleted(this, Response);
			}
		}
		
		protected internal void DoQueryCompleted(TElKMIPQueryResponse Response)
		{
			if (FOnQueryCompleted != null)
			{
				FOnQueryCompleted(this, Response);
			}
		}
		
		protected internal void DoDiscoverVersionsCompleted(TElKMIPDiscoverVersionsResponse Response)
		{
			if (FOnDiscoverVersionsCompleted != null)
			{
				FOnDiscoverVersionsCompleted(this, Response);
			}
		}
		
		protected internal void DoCancelCompleted(TElKMIPCancelResponse Response)
		{
			if (FOnCancelCompleted != null)
			{
				FOnCancelCompleted(this, Response);
			}
		}
		
		/// <summary>
		/// The cryptographic results (encrypt, decrypt, sign, verify, MAC, hash) are dispatched
		/// like the management ones, one handler call per batch item.
		/// </summary>
		protected internal void DoEncryptCompleted(TElKMIPEncryptResponse Response)
		{
			if (FOnEncryptCompleted != null)
			{
				FOnEncryptCompleted(this, Response);
			}
		}
		
		protected internal void DoDecryptCompleted(TElKMIPDecryptResponse Response)
		{
			if (FOnDecryptCompleted != null)
			{
				FOnDecryptCompleted(this, Response);
			}
		}
		
		protected internal void DoSignCompleted(TElKMIPSignResponse Response)
		{
			if (FOnSignCompleted != null)
			{
				FOnSignCompleted(this, Response);
			}
		}
		
		protected internal void DoSignatureVerifyCompleted(TElKMIPSignatureVerifyResponse Response)
		{
			if (FOnSignatureVerifyCompleted != null)
			{
				FOnSignatureVerifyCompleted(this, Response);
			}
		}
		
		protected internal void DoMACCompleted(TElKMIPMACResponse Response)
		{
			if (FOnMACCompleted != null)
			{
				FOnMACCompleted(this, Response);
			}
		}
		
		protected internal void DoMACVerifyCompleted(TElKMIPMACVerifyResponse Response)
		{
			if (FOnMACVerifyCompleted != null)
			{
				FOnMACVerifyCompleted(this, Response);
			}
		}
		
		protected internal void DoRNGRetrieveCompleted(TElKMIPRNGRetrieveResponse Response)
		{
			if (FOnRNGRetrieveCompleted != null)
			{
				FOnRNGRetrieveCompleted(this, Response);
			}
		}
		
		protected internal void DoRNGSeedCompleted(TElKMIPRNGSeedResponse Response)
		{
			if (FOnRNGSeedCompleted != null)
			{
				FOnRNGSeedCompleted(this, Response);
			}
		}
		
		protected internal void DoHashCompleted(TElKMIPHashResponse Response)
		{
			if (FOnHashCompleted != null)
			{
				FOnHashCompleted(this, Response);
			}
		}
		
		protected internal void DoCreateSplitKeyCompleted(TElKMIPCreateSplitKeyResponse Response)
		{
			if (FOnCreateSplitKeyCompleted != null)
			{
				FOnCreateSplitKeyCompleted(this, Response);
			}
		}
		
		protected internal void DoJoinSplitKeyCompleted(TElKMIPJoinSplitKeyResponse Response)
		{
			if (FOnJoinSplitKeyCompleted != null)
			{
				FOnJoinSplitKeyCompleted(this, Response);
			}
		}
		
		/// <summary>
		/// Takes the same response type as DoMessageFailed but invokes FOnMessageError instead of
		/// FOnMessageFailed.
		/// </summary>
		protected internal void DoMessageError(TElKMIPMessageFailedResponse Response)
		{
			if (FOnMessageError != null)
			{
				FOnMessageError(this, Response);
			}
		}
		
		/// <summary>
		/// Reports an item that ProcessResponse could not match to any known response type. The
		/// caller's flag is overwritten before the handler runs, so its incoming value is ignored.
		/// </summary>
		protected internal void DoMessageParsingError(string ErrorMessage, ref bool TryContinue)
		{
			// The default is to stop: unless a handler sets TryContinue to true, ProcessResponse
			// breaks out of its loop after the unknown item. Items before it remain in FResponses,
			// and their events have already fired.
			TryContinue = false;
			if (FOnParsingError != null)
			{
				FOnParsingError(this, ErrorMessage, ref TryContinue);
			}
		}
		
		/// <summary>
		/// Returns the stored copy at Index, or null once Index reaches Count. For example, with
		/// three stored items, Index 2 returns the last item and Index 3 returns null instead of
		/// throwing.
		/// </summary>
		protected internal TElKMIPResponseBatchItem GetResponses(int Index)
		{
			TElKMIPResponseBatchItem ElKMIPResponsesResult;
			
			if (Index < FResponses.Count)
			{
				// The as cast also gives null if an entry is not a TElKMIPResponseBatchItem;
				// ProcessResponse only adds factory instances to the list.
				ElKMIPResponsesResult = FResponses[Index] as TElKMIPResponseBatchItem;
			}
			else
			{
				ElKMIPResponsesResult = null;
			}
			return ElKMIPResponsesResult;
		}

		/// <summary>
		/// Removes the references from the list. No Free call is made on the items here.
		/// </summary>
		protected internal void ClearResponses()
		{
			FResponses.Clear();
		}
		
		/// <summary>
		/// Creates the two objects this client owns for its whole life; neither field is replaced
		/// afterwards except by Destroy.
		/// </summary>
		public TElKMIPClient() : base()
		{
			FMessage = new TElKMIPRequestMessage();
			FResponses = new ArrayList();
		}
		
		public override void Destroy()
		{
			object temp;
			
			// FreeAndNil takes an object by reference, so the typed field is copied into temp,
			// passed in, and then reassigned from temp to reflect what FreeAndNil left there.
			temp = FMessage;
			SBUtils.__Global.FreeAndNil(ref temp);
			FMessage = (TElKMIPRequestMessage) temp;
			// The list is emptied before the list object itself is released; the Count test only
			// skips the call when nothing is stored.
			if (FResponses.Count > 0)
			{
				ClearResponses();
			}
			temp = FResponses;
			SBUtils.__Global.FreeAndNil(ref temp);
			FResponses = (ArrayList) temp;
			// The base cleanup runs after this class has released its own two fields.
			base.Destroy();
		}
		
		/// <summary>
		/// FMessage.Clear runs first, so this call marks the start of a batch. Call it before the
		/// operation methods, because items queued earlier would otherwise face that Clear. The
		/// version numbers, flags and BatchErrorContinuationOption are written into the header as
		/// given; the default of 2 is passed through unchanged.
		/// </summary>
		public void InitRequest(int MajorProtocolVersion, int MinorProtocolVersion, bool AsynchronousIndicator = false, bool AttestationCapableIndicator = false, int BatchErrorContinuationOption = 2, bool BatchOrderOption = false)
		{
			FMessage.Clear();
			FMessage.ProtocolVersion.Major = MajorProtocolVersion;
			FMessage.ProtocolVersion.Minor = MinorProtocolVersion;
			FMessage.AsynchronousIndicator = AsynchronousIndicator;
			FMessage.AttestationCapableIndicator = AttestationCapableIndicator;
			FMessage.BatchErrorContinuationOption = BatchErrorContinuationOption;
			FMessage.BatchOrderOption = BatchOrderOption;
		}
		
		/// <summary>
		/// Calls the other overload first and sets TimeStamp afterwards. That overload begins with
		/// FMessage.Clear, so setting the stamp before it would expose the stamp to that Clear.
		/// </summary>
		public void InitRequest(int MajorProtocolVersion, int MinorProtocolVersion, System.DateTime TimeStamp, bool AsynchronousIndicator = false, bool AttestationCapableIndicator = false, int BatchErrorContinuationOption = 2, bool BatchOrderOption = false)
		{
			InitRequest(MajorProtocolVersion, MinorProtocolVersion, AsynchronousIndicator, AttestationCapableIndicator, BatchErrorContinuationOption, BatchOrderOption);
			FMessage.TimeStamp = TimeStamp;
		}
		
		/// <summary>
		/// Writes to the request header in FMessage, not to a batch item, so the value covers the
		/// whole batch.
		/// </summary>
		public void AddAttestationType(int AttestationType)
		{
			FMessage.AddAttestationType(AttestationType);
		}
		
		/// <summary>
		/// Adds a new credential of the same CredentialType to the header's Authentications list
		/// and then fills it through Assign from the argument, so the argument object itself is not
		/// placed in the list. A null argument fails at CredentialType with a
		/// NullReferenceException before anything is added.
		/// </summary>
		public void AddAuthentication(TElKMIPCredential Authentication)
		{
			(FMessage.Authentications[FMessage.Authentications.Add(Authentication.CredentialType)] as TElKMIPCredential).Assign(Authentication);
		}
		
		/// <summary>
		/// Acts on the header only; queued batch items are untouched.
		/// </summary>
		public void ClearAttestationTypes()
		{
			FMessage.ClearAttestationTypes();
		}
		
		/// <summary>
		/// Empties the header's credential list; it affects later CompleteRequest calls but not
		/// messages already filled by earlier ones.
		/// </summary>
		public void ClearAuthentications()
		{
			FMessage.Authentications.Clear();
		}
		
		/// <summary>
		/// Queues a create item whose template holds just the algorithm and usage mask given here.
		/// The two numbers are added as passed, with no range check in this method.
		/// </summary>
		public void CreateObject(int ObjectType, int CryptographicAlgorithm, int CryptographicUsageMask, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			// AddBatchItem picks the request class from the operation code and returns the new
			// item's index. The casts below expect this code to yield a TElKMIPCreateRequest; a
			// mismatched cast gives null and fails at its first member access.
			Index = FMessage.AddBatchItem(1);
			// A value from SBRndGenerate, converted to bytes by GetBytes32, becomes the item's
			// UniqueID. The two-argument ProcessResponse uses it to pair this item with its
			// answer.
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPCreateRequest).ObjectType = ObjectType;
			(FMessage[Index] as TElKMIPCreateRequest).TemplateAttribute.AddCryptographicAlgorithm(CryptographicAlgorithm);
			(FMessage[Index] as TElKMIPCreateRequest).TemplateAttribute.AddCryptographicUsageMask(CryptographicUsageMask);
			// The extension is set only when one is given, so a null argument leaves whatever the
			// new item started with.
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			// IsSet decides whether the required fields are present. On failure the item is
			// removed before throwing, so a rejected call adds nothing to the batch, while items
			// queued earlier stay. Every operation method below ends with this same check.
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Takes a whole template instead of two values. A null template leaves the item's template
		/// as created, and IsSet then decides whether the item is complete enough.
		/// </summary>
		public void CreateObject(int ObjectType, TElKMIPTemplateAttribute TemplateAttribute, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(1);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPCreateRequest).ObjectType = ObjectType;
			if (TemplateAttribute != null)
			{
				(FMessage[Index] as TElKMIPCreateRequest).TemplateAttribute.Assign(TemplateAttribute);
			}
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Puts the algorithm and usage mask into the common template only; the private-key and
		/// public-key templates stay as the new item created them.
		/// </summary>
		public void CreateKeyPair(int CryptographicAlgorithm, int CryptographicUsageMask, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			// The casts below expect this operation code to produce a TElKMIPCreateKeyPairRequest.
			Index = FMessage.AddBatchItem(2);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPCreateKeyPairRequest).CommonTemplateAttribute.AddCryptographicAlgorithm(CryptographicAlgorithm);
			(FMessage[Index] as TElKMIPCreateKeyPairRequest).CommonTemplateAttribute.AddCryptographicUsageMask(CryptographicUsageMask);
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Each of the three templates is optional and is passed through Assign into the item's own
		/// template object only when non-null. With all three null, only IsSet stands between the
		/// call and an item with empty templates.
		/// </summary>
		public void CreateKeyPair(TElKMIPTemplateAttribute CommonTemplateAttribute, TElKMIPTemplateAttribute PrivateKeyTemplateAttribute, TElKMIPTemplateAttribute PublicKeyTemplateAttribute, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(2);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			if (CommonTemplateAttribute != null)
			{
				(FMessage[Index] as TElKMIPCreateKeyPairRequest).CommonTemplateAttribute.Assign(CommonTemplateAttribute);
			}
			if (PrivateKeyTemplateAttribute != null)
			{
				(FMessage[Index] as TElKMIPCreateKeyPairRequest).PrivateKeyTemplateAttribute.Assign(PrivateKeyTemplateAttribute);
			}
			if (PublicKeyTemplateAttribute != null)
			{
				(FMessage[Index] as TElKMIPCreateKeyPairRequest).PublicKeyTemplateAttribute.Assign(PublicKeyTemplateAttribute);
			}
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// ObjectType and RegisteredObject are handed to the item's property setters directly. The
		/// template goes through Assign into the item's own template object instead.
		/// </summary>
		public void RegisterObject(int ObjectType, TElKMIPObject RegisteredObject, TElKMIPTemplateAttribute TemplateAttribute, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(3);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPRegisterRequest).ObjectType = ObjectType;
			(FMessage[Index] as TElKMIPRegisterRequest).RegisteredObject = RegisteredObject;
			// With a null template, the item keeps the template it was created with.
			if (TemplateAttribute != null)
			{
				(FMessage[Index] as TElKMIPRegisterRequest).TemplateAttribute.Assign(TemplateAttribute);
			}
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Every parameter has a default, so a bare Rekey() queues an item with an empty identifier
		/// and an Offset of 0, provided IsSet accepts it.
		/// </summary>
		public void Rekey(string UniqueIdentifier = "", int Offset = 0, TElKMIPTemplateAttribute TemplateAttribute = null, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(4);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPRekeyRequest).UniqueIdentifier = UniqueIdentifier;
			(FMessage[Index] as TElKMIPRekeyRequest).Offset = Offset;
			if (TemplateAttribute != null)
			{
				(FMessage[Index] as TElKMIPRekeyRequest).TemplateAttribute.Assign(TemplateAttribute);
			}
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Same shape as Rekey but for key pairs, with three optional templates. The request
		/// property is spelled OffSet, and the parameter keeps that spelling.
		/// </summary>
		public void RekeyKeyPair(string PrivateKeyUniqueIdentifier = "", int OffSet = 0, TElKMIPTemplateAttribute CommonTemplateAttribute = null, TElKMIPTemplateAttribute PrivateKeyTemplateAttribute = null, TElKMIPTemplateAttribute PublicKeyTemplateAttribute = null, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(29);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPRekeyKeyPairRequest).PrivateKeyUniqueIdentifier = PrivateKeyUniqueIdentifier;
			(FMessage[Index] as TElKMIPRekeyKeyPairRequest).OffSet = OffSet;
			if (CommonTemplateAttribute != null)
			{
				(FMessage[Index] as TElKMIPRekeyKeyPairRequest).CommonTemplateAttribute.Assign(CommonTemplateAttribute);
			}
			if (PrivateKeyTemplateAttribute != null)
			{
				(FMessage[Index] as TElKMIPRekeyKeyPairRequest).PrivateKeyTemplateAttribute.Assign(PrivateKeyTemplateAttribute);
			}
			if (PublicKeyTemplateAttribute != null)
			{
				(FMessage[Index] as TElKMIPRekeyKeyPairRequest).PublicKeyTemplateAttribute.Assign(PublicKeyTemplateAttribute);
			}
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// The single identifier goes through AddUniqueIdentifier unconditionally, so an empty
		/// string is still added as one entry.
		/// </summary>
		public void DeriveKey(int ObjectType, string UniqueIdentifier, int DerivationMethod, TElKMIPDerivationParameters DerivationParameters, TElKMIPTemplateAttribute TemplateAttribute, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(5);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPDeriveKeyRequest).ObjectType = ObjectType;
			(FMessage[Index] as TElKMIPDeriveKeyRequest).DerivationMethod = DerivationMethod;
			(FMessage[Index] as TElKMIPDeriveKeyRequest).AddUniqueIdentifier(UniqueIdentifier);
			// Derivation parameters and template are passed through Assign only when given;
			// otherwise the item keeps its own objects as created.
			if (DerivationParameters != null)
			{
				(FMessage[Index] as TElKMIPDeriveKeyRequest).DerivationParameters.Assign(DerivationParameters);
			}
			if (TemplateAttribute != null)
			{
				(FMessage[Index] as TElKMIPDeriveKeyRequest).TemplateAttribute.Assign(TemplateAttribute);
			}
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Identifiers are added in array order. A null array adds none, and an empty array
		/// likewise adds none, which differs from the single-string overload that always adds one.
		/// </summary>
		public void DeriveKey(int ObjectType, string[] UniqueIdentifiers, int DerivationMethod, TElKMIPDerivationParameters DerivationParameters, TElKMIPTemplateAttribute TemplateAttribute, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			int i;

			Index = FMessage.AddBatchItem(5);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPDeriveKeyRequest).ObjectType = ObjectType;
			(FMessage[Index] as TElKMIPDeriveKeyRequest).DerivationMethod = DerivationMethod;
			if (UniqueIdentifiers != null)
			{
				for (i = 0; i < UniqueIdentifiers.Length; i++)
				{
					(FMessage[Index] as TElKMIPDeriveKeyRequest).AddUniqueIdentifier(UniqueIdentifiers[i]);
				}
			}
			if (DerivationParameters != null)
			{
				(FMessage[Index] as TElKMIPDeriveKeyRequest).DerivationParameters.Assign(DerivationParameters);
			}
			if (TemplateAttribute != null)
			{
				(FMessage[Index] as TElKMIPDeriveKeyRequest).TemplateAttribute.Assign(TemplateAttribute);
			}
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Writes only the identifier and optional template; CertificateRequestType and
		/// CertificateRequest keep the item's defaults. Use the next overload to supply them.
		/// </summary>
		public void Certify(string UniqueIdentifier = "", TElKMIPTemplateAttribute TemplateAttribute = null, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(6);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPCertifyRequest).UniqueIdentifier = UniqueIdentifier;
			if (TemplateAttribute != null)
			{
				(FMessage[Index] as TElKMIPCertifyRequest).TemplateAttribute.Assign(TemplateAttribute);
			}
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// The request bytes are handed to the setter as the array reference given; a null array
		/// reaches the setter as null.
		/// </summary>
		public void Certify(string UniqueIdentifier, int CertificateRequestType, byte[] CertificateRequest, TElKMIPTemplateAttribute TemplateAttribute = null, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(6);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPCertifyRequest).UniqueIdentifier = UniqueIdentifier;
			(FMessage[Index] as TElKMIPCertifyRequest).CertificateRequestType = CertificateRequestType;
			(FMessage[Index] as TElKMIPCertifyRequest).CertificateRequest = CertificateRequest;
			if (TemplateAttribute != null)
			{
				(FMessage[Index] as TElKMIPCertifyRequest).TemplateAttribute.Assign(TemplateAttribute);
			}
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Like Rekey, every argument has a default, including an Offset of 0.
		/// </summary>
		public void ReCertify(string UniqueIdentifier = "", int Offset = 0, TElKMIPTemplateAttribute TemplateAttribute = null, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;

			Index = FMessage.AddBatchItem(7);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPReCertifyRequest).UniqueIdentifier = UniqueIdentifier;
			(FMessage[Index] as TElKMIPReCertifyRequest).Offset = Offset;
			if (TemplateAttribute != null)
			{
				(FMessage[Index] as TElKMIPReCertifyRequest).TemplateAttribute.Assign(TemplateAttribute);
			}
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Combines the certificate-request fields of the second Certify overload with ReCertify's
		/// Offset.
		/// </summary>
		public void ReCertify(string UniqueIdentifier, int CertificateRequestType, byte[] CertificateRequest, int Offset = 0, TElKMIPTemplateAttribute TemplateAttribute = null, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;

			Index = FMessage.AddBatchItem(7);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPReCertifyRequest).UniqueIdentifier = UniqueIdentifier;
			(FMessage[Index] as TElKMIPReCertifyRequest).CertificateRequestType = CertificateRequestType;
			(FMessage[Index] as TElKMIPReCertifyRequest).CertificateRequest = CertificateRequest;
			(FMessage[Index] as TElKMIPReCertifyRequest).Offset = Offset;
			if (TemplateAttribute != null)
			{
				(FMessage[Index] as TElKMIPReCertifyRequest).TemplateAttribute.Assign(TemplateAttribute);
			}
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// MaximumItems and OffsetItems default to 0 and StorageStatusMask to 1. All three are
		/// written even at these defaults, while ObjectGroupMember is treated differently below.
		/// </summary>
		public void Locate(TElKMIPAttributesList Attributes, int MaximumItems = 0, int OffsetItems = 0, int StorageStatusMask = 1, int ObjectGroupMember = 0, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			int i;

			Index = FMessage.AddBatchItem(8);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPLocateRequest).MaximumItems = MaximumItems;
			(FMessage[Index] as TElKMIPLocateRequest).OffsetItems = OffsetItems;
			(FMessage[Index] as TElKMIPLocateRequest).StorageStatusMask = StorageStatusMask;
			// ObjectGroupMember is written only when positive; 0 or a negative value leaves the
			// item's own value in place.
			if (ObjectGroupMember > 0)
			{
				(FMessage[Index] as TElKMIPLocateRequest).ObjectGroupMember = ObjectGroupMember;
			}
			if (Attributes != null)
			{
				// Each entry of the caller's list is added to the request's list in order. The
				// loop bound Count - 1 makes an empty list add nothing, and a null list is skipped
				// by the check above.
				for (i = 0; i <= Attributes.Count - 1; i++)
				{
					(FMessage[Index] as TElKMIPLocateRequest).Attributes.Add(Attributes[i]);
				}
			}
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// All four fields are written unconditionally, so a UsageLimitsCount, mask or LeaseTime of
		/// 0 is stored in the item as 0 rather than left alone.
		/// </summary>
		public void Check(string UniqueIdentifier = "", long UsageLimitsCount = 0L, int CryptographicUsageMask = 0, int LeaseTime = 0, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(9);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPCheckRequest).UniqueIdentifier = UniqueIdentifier;
			(FMessage[Index] as TElKMIPCheckRequest).UsageLimitsCount = UsageLimitsCount;
			(FMessage[Index] as TElKMIPCheckRequest).CryptographicUsageMask = CryptographicUsageMask;
			(FMessage[Index] as TElKMIPCheckRequest).LeaseTime = LeaseTime;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// The three GetObject overloads differ only in how many of KeyFormatType and
		/// KeyCompressionType they set. A field that is not set keeps the item's default.
		/// </summary>
		public void GetObject(string UniqueIdentifier = "", TELKMPKeyWrappingSpecification KeyWrappingSpecification = null, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(10);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPGetRequest).UniqueIdentifier = UniqueIdentifier;
			// The wrapping specification reaches the setter only when non-null; here it is set by
			// assignment, not through Assign.
			if (KeyWrappingSpecification != null)
			{
				(FMessage[Index] as TElKMIPGetRequest).KeyWrappingSpecification = KeyWrappingSpecification;
			}
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Adds KeyFormatType to the first overload; the value is written as given, without a check
		/// in this method.
		/// </summary>
		public void GetObject(string UniqueIdentifier, int KeyFormatType, TELKMPKeyWrappingSpecification KeyWrappingSpecification = null, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(10);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPGetRequest).UniqueIdentifier = UniqueIdentifier;
			(FMessage[Index] as TElKMIPGetRequest).KeyFormatType = KeyFormatType;
			if (KeyWrappingSpecification != null)
			{
				(FMessage[Index] as TElKMIPGetRequest).KeyWrappingSpecification = KeyWrappingSpecification;
			}
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Sets both format and compression type; the next line onwards mirrors the two-field
		/// overload plus KeyCompressionType.
		/// </summary>
		public void GetObject(string UniqueIdentifier, int KeyFormatType, int KeyCompressionType, TELKMPKeyWrappingSpecification KeyWrappingSpecification = null, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(10);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPGetRequest).UniqueIdentifier = UniqueIdentifier;
			(FMessage[Index] as TElKMIPGetRequest).KeyFormatType = KeyFormatType;
			(FMessage[Index] as TElKMIPGetRequest).KeyCompressionType = KeyCompressionType;
			if (KeyWrappingSpecification != null)
			{
				(FMessage[Index] as TElKMIPGetRequest).KeyWrappingSpecification = KeyWrappingSpecification;
			}
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Attribute names are added one at a time in array order; a null array adds none, which
		/// leaves the item without name entries.
		/// </summary>
		public void GetAttributes(string UniqueIdentifier = "", string[] AttributeNames = null, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			int i;

			Index = FMessage.AddBatchItem(11);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPGetAttributesRequest).UniqueIdentifier = UniqueIdentifier;
			if (AttributeNames != null)
			{
				for (i = 0; i < AttributeNames.Length; i++)
				{
					(FMessage[Index] as TElKMIPGetAttributesRequest).AddAttributeName(AttributeNames[i]);
				}
			}
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Carries only an identifier; with the default empty string, whether the item is kept
		/// rests on IsSet.
		/// </summary>
		public void GetAttributeList(string UniqueIdentifier = "", TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(12);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPGetAttributeListRequest).UniqueIdentifier = UniqueIdentifier;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// The attribute comes first because it is the only required argument; the identifier
		/// defaults to an empty string.
		/// </summary>
		public void AddAttribute(TElKMIPAttribute Attribute, string UniqueIdentifier = "", TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(13);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPAddAttributeRequest).UniqueIdentifier = UniqueIdentifier;
			(FMessage[Index] as TElKMIPAddAttributeRequest).Attribute = Attribute;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Mirrors AddAttribute with a different operation code and request class.
		/// </summary>
		public void ModifyAttribute(TElKMIPAttribute Attribute, string UniqueIdentifier = "", TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(14);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPModifyAttributeRequest).UniqueIdentifier = UniqueIdentifier;
			(FMessage[Index] as TElKMIPModifyAttributeRequest).Attribute = Attribute;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Sets the name and identifier only; AttributeIndex keeps the item's default.
		/// </summary>
		public void DeleteAttribute(string AttributeName, string UniqueIdentifier = "", TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(15);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPDeleteAttributeRequest).UniqueIdentifier = UniqueIdentifier;
			(FMessage[Index] as TElKMIPDeleteAttributeRequest).AttributeName = AttributeName;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Adds an explicit AttributeIndex to the plain DeleteAttribute; the index is written as
		/// given, including 0.
		/// </summary>
		public void DeleteAttribute(string AttributeName, int AttributeIndex, string UniqueIdentifier = "", TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(15);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPDeleteAttributeRequest).UniqueIdentifier = UniqueIdentifier;
			(FMessage[Index] as TElKMIPDeleteAttributeRequest).AttributeName = AttributeName;
			(FMessage[Index] as TElKMIPDeleteAttributeRequest).AttributeIndex = AttributeIndex;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// The lifecycle methods from here to RecoverObject each write a single identifier and then
		/// run the shared extension and IsSet steps.
		/// </summary>
		public void ObtainLease(string UniqueIdentifier = "", TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(16);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPObtainLeaseRequest).UniqueIdentifier = UniqueIdentifier;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// UsageLimitsCount is a long, like in Check, and is written even when it is 0.
		/// </summary>
		public void GetUsageAllocation(long UsageLimitsCount, string UniqueIdentifier = "", TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(17);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPGetUsageAllocationRequest).UniqueIdentifier = UniqueIdentifier;
			(FMessage[Index] as TElKMIPGetUsageAllocationRequest).UsageLimitsCount = UsageLimitsCount;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// With the default empty identifier, the item is kept only if IsSet accepts it.
		/// </summary>
		public void ActivateObject(string UniqueIdentifier = "", TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(18);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPActivateRequest).UniqueIdentifier = UniqueIdentifier;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// The reason code and message go into the item's RevocationReason object, which is
		/// dereferenced directly; the message defaults to an empty string and is always written.
		/// </summary>
		public void RevokeObject(int RevocationReasonCode, string RevocationMessage = "", string UniqueIdentifier = "", TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(19);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPRevokeRequest).UniqueIdentifier = UniqueIdentifier;
			(FMessage[Index] as TElKMIPRevokeRequest).RevocationReason.ReasonCode = RevocationReasonCode;
			(FMessage[Index] as TElKMIPRevokeRequest).RevocationReason.Message = RevocationMessage;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Same as the first RevokeObject overload, plus the compromise date written onto the item.
		/// </summary>
		public void RevokeObject(int RevocationReasonCode, System.DateTime CompromiseOccurrenceDate, string RevocationMessage = "", string UniqueIdentifier = "", TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(19);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPRevokeRequest).UniqueIdentifier = UniqueIdentifier;
			(FMessage[Index] as TElKMIPRevokeRequest).RevocationReason.ReasonCode = RevocationReasonCode;
			(FMessage[Index] as TElKMIPRevokeRequest).RevocationReason.Message = RevocationMessage;
			(FMessage[Index] as TElKMIPRevokeRequest).CompromiseOccurrenceDate = CompromiseOccurrenceDate;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Same single-identifier shape as ActivateObject, with its own operation code and request
		/// class.
		/// </summary>
		public void DestroyObject(string UniqueIdentifier = "", TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(20);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPDestroyRequest).UniqueIdentifier = UniqueIdentifier;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Same single-identifier shape, with its own operation code and request class.
		/// </summary>
		public void ArchiveObject(string UniqueIdentifier = "", TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(21);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPArchiveRequest).UniqueIdentifier = UniqueIdentifier;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Same single-identifier shape, with its own operation code and request class.
		/// </summary>
		public void RecoverObject(string UniqueIdentifier = "", TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(22);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPRecoverRequest).UniqueIdentifier = UniqueIdentifier;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Both certificates and identifiers are optional. With neither given, the item's IsSet
		/// result alone decides whether the call throws.
		/// </summary>
		public void Validate(TElKMIPCertificateList Certificates = null, string[] UniqueIdentifiers = null, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			int i;

			Index = FMessage.AddBatchItem(23);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			// The certificate list is passed through Assign into the item's own list only when
			// non-null.
			if (Certificates != null)
			{
				(FMessage[Index] as TElKMIPValidateRequest).Certificates.Assign(Certificates);
			}
			if (UniqueIdentifiers != null)
			{
				for (i = 0; i < UniqueIdentifiers.Length; i++)
				{
					(FMessage[Index] as TElKMIPValidateRequest).AddUniqueIdentifier(UniqueIdentifiers[i]);
				}
			}
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Same as the other Validate overload, plus ValidityDate, which is written after the
		/// identifiers and before the IsSet check.
		/// </summary>
		public void Validate(System.DateTime ValidityDate, TElKMIPCertificateList Certificates = null, string[] UniqueIdentifiers = null, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			int i;

			Index = FMessage.AddBatchItem(23);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			if (Certificates != null)
			{
				(FMessage[Index] as TElKMIPValidateRequest).Certificates.Assign(Certificates);
			}
			if (UniqueIdentifiers != null)
			{
				for (i = 0; i < UniqueIdentifiers.Length; i++)
				{
					(FMessage[Index] as TElKMIPValidateRequest).AddUniqueIdentifier(UniqueIdentifiers[i]);
				}
			}
			(FMessage[Index] as TElKMIPValidateRequest).ValidityDate = ValidityDate;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Query functions are added in array order. A null array leaves the item with no
		/// functions, and IsSet then decides whether that is accepted.
		/// </summary>
		public void Query(int[] QueryFunctions, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			int i;

			Index = FMessage.AddBatchItem(24);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			if (QueryFunctions != null)
			{
				for (i = 0; i < QueryFunctions.Length; i++)
				{
					(FMessage[Index] as TElKMIPQueryRequest).AddQueryFunction(QueryFunctions[i]);
				}
			}
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// The argument is passed through Assign into the item's ProtocolVersions list, without the
		/// null test that the other methods place around their Assign calls.
		/// </summary>
		public void DiscoverVersions(TElKMIPProtocolVersionList ProtocolVersions = null, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(30);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPDiscoverVersionsRequest).ProtocolVersions.Assign(ProtocolVersions);
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Carries only the correlation value that identifies the earlier asynchronous operation;
		/// the array is handed to the setter as given.
		/// </summary>
		public void Cancel(byte[] AsynchronousCorrelationValue, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(25);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPCancelRequest).AsyncCorrelationValue = AsynchronousCorrelationValue;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Poll items are queued with operation code 26. This is the one request operation that the
		/// two-argument ProcessResponse lets pair with a response item of any operation.
		/// </summary>
		public void Poll(byte[] AsynchronousCorrelationValue, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(26);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPPollRequest).AsyncCorrelationValue = AsynchronousCorrelationValue;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Every field is written as passed, including null arrays and false flags.
		/// CryptographicParameters is set by assignment here, whereas Hash passes its parameters
		/// through Assign.
		/// </summary>
		public void Encrypt(string UniqueIdentifier = "", TElKMIPCryptographicParameters CryptographicParameters = null, byte[] Data = null, byte[] IVCounterNonce = null, byte[] CorrelationValue = null, bool InitIndicator = false, bool FinalIndicator = false, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(31);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPEncryptRequest).UniqueIdentifier = UniqueIdentifier;
			(FMessage[Index] as TElKMIPEncryptRequest).CryptographicParameters = CryptographicParameters;
			(FMessage[Index] as TElKMIPEncryptRequest).Data = Data;
			(FMessage[Index] as TElKMIPEncryptRequest).IVCounterNonce = IVCounterNonce;
			(FMessage[Index] as TElKMIPEncryptRequest).CorrelationValue = CorrelationValue;
			(FMessage[Index] as TElKMIPEncryptRequest).InitIndicator = InitIndicator;
			(FMessage[Index] as TElKMIPEncryptRequest).FinalIndicator = FinalIndicator;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Mirrors Encrypt field for field, with its own operation code and request class.
		/// </summary>
		public void Decrypt(string UniqueIdentifier = "", TElKMIPCryptographicParameters CryptographicParameters = null, byte[] Data = null, byte[] IVCounterNonce = null, byte[] CorrelationValue = null, bool InitIndicator = false, bool FinalIndicator = false, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(32);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPDecryptRequest).UniqueIdentifier = UniqueIdentifier;
			(FMessage[Index] as TElKMIPDecryptRequest).CryptographicParameters = CryptographicParameters;
			(FMessage[Index] as TElKMIPDecryptRequest).Data = Data;
			(FMessage[Index] as TElKMIPDecryptRequest).IVCounterNonce = IVCounterNonce;
			(FMessage[Index] as TElKMIPDecryptRequest).CorrelationValue = CorrelationValue;
			(FMessage[Index] as TElKMIPDecryptRequest).InitIndicator = InitIndicator;
			(FMessage[Index] as TElKMIPDecryptRequest).FinalIndicator = FinalIndicator;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Like Encrypt but without an IV, counter or nonce; all six fields are written as passed.
		/// </summary>
		public void Sign(string UniqueIdentifier = "", TElKMIPCryptographicParameters CryptographicParameters = null, byte[] Data = null, byte[] CorrelationValue = null, bool InitIndicator = false, bool FinalIndicator = false, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(33);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPSignRequest).UniqueIdentifier = UniqueIdentifier;
			(FMessage[Index] as TElKMIPSignRequest).CryptographicParameters = CryptographicParameters;
			(FMessage[Index] as TElKMIPSignRequest).Data = Data;
			(FMessage[Index] as TElKMIPSignRequest).CorrelationValue = CorrelationValue;
			(FMessage[Index] as TElKMIPSignRequest).InitIndicator = InitIndicator;
			(FMessage[Index] as TElKMIPSignRequest).FinalIndicator = FinalIndicator;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Adds SignatureData to the Sign fields; as elsewhere, null arrays are stored as null.
		/// </summary>
		public void SignatureVerify(string UniqueIdentifier = "", TElKMIPCryptographicParameters CryptographicParameters = null, byte[] Data = null, byte[] SignatureData = null, byte[] CorrelationValue = null, bool InitIndicator = false, bool FinalIndicator = false, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(34);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPSignatureVerifyRequest).UniqueIdentifier = UniqueIdentifier;
			(FMessage[Index] as TElKMIPSignatureVerifyRequest).CryptographicParameters = CryptographicParameters;
			(FMessage[Index] as TElKMIPSignatureVerifyRequest).Data = Data;
			(FMessage[Index] as TElKMIPSignatureVerifyRequest).SignatureData = SignatureData;
			(FMessage[Index] as TElKMIPSignatureVerifyRequest).CorrelationValue = CorrelationValue;
			(FMessage[Index] as TElKMIPSignatureVerifyRequest).InitIndicator = InitIndicator;
			(FMessage[Index] as TElKMIPSignatureVerifyRequest).FinalIndicator = FinalIndicator;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Same field set as Sign under its own operation code and request class.
		/// </summary>
		public void MAC(string UniqueIdentifier = "", TElKMIPCryptographicParameters CryptographicParameters = null, byte[] Data = null, byte[] CorrelationValue = null, bool InitIndicator = false, bool FinalIndicator = false, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(35);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPMACRequest).UniqueIdentifier = UniqueIdentifier;
			(FMessage[Index] as TElKMIPMACRequest).CryptographicParameters = CryptographicParameters;
			(FMessage[Index] as TElKMIPMACRequest).Data = Data;
			(FMessage[Index] as TElKMIPMACRequest).CorrelationValue = CorrelationValue;
			(FMessage[Index] as TElKMIPMACRequest).InitIndicator = InitIndicator;
			(FMessage[Index] as TElKMIPMACRequest).FinalIndicator = FinalIndicator;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Adds MacData to the MAC fields.
		/// </summary>
		public void MACVerify(string UniqueIdentifier = "", TElKMIPCryptographicParameters CryptographicParameters = null, byte[] Data = null, byte[] MacData = null, byte[] CorrelationValue = null, bool InitIndicator = false, bool FinalIndicator = false, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(36);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPMACVerifyRequest).UniqueIdentifier = UniqueIdentifier;
			(FMessage[Index] as TElKMIPMACVerifyRequest).CryptographicParameters = CryptographicParameters;
			(FMessage[Index] as TElKMIPMACVerifyRequest).Data = Data;
			(FMessage[Index] as TElKMIPMACVerifyRequest).MacData = MacData;
			(FMessage[Index] as TElKMIPMACVerifyRequest).CorrelationValue = CorrelationValue;
			(FMessage[Index] as TElKMIPMACVerifyRequest).InitIndicator = InitIndicator;
			(FMessage[Index] as TElKMIPMACVerifyRequest).FinalIndicator = FinalIndicator;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Only the requested length is written; the value goes in as given, including 0 or
		/// negative values, with no check in this method.
		/// </summary>
		public void RNGRetrieve(int DataLength, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(37);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPRNGRetrieveRequest).DataLength = DataLength;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// The seed bytes are handed to the setter as the array given.
		/// </summary>
		public void RNGSeed(byte[] Data, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(38);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPRNGSeedRequest).Data = Data;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// CryptographicParameters is the one required argument, but a null value only skips the
		/// Assign and leaves the item's own parameters object; IsSet then judges the result.
		/// </summary>
		public void Hash(TElKMIPCryptographicParameters CryptographicParameters, byte[] Data = null, byte[] CorrelationValue = null, bool InitIndicator = false, bool FinalIndicator = false, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(39);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			if (CryptographicParameters != null)
			{
				(FMessage[Index] as TElKMIPHashRequest).CryptographicParameters.Assign(CryptographicParameters);
			}
			(FMessage[Index] as TElKMIPHashRequest).Data = Data;
			(FMessage[Index] as TElKMIPHashRequest).CorrelationValue = CorrelationValue;
			(FMessage[Index] as TElKMIPHashRequest).InitIndicator = InitIndicator;
			(FMessage[Index] as TElKMIPHashRequest).FinalIndicator = FinalIndicator;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// SplitKeyParts, SplitKeyThreshold and SplitKeyMethod are stored as given. This method
		/// does not relate parts to threshold, for example 3 parts with a threshold of 5; that is
		/// left to IsSet.
		/// </summary>
		public void CreateSplitKey(int ObjectType, int SplitKeyParts, int SplitKeyThreshold, int SplitKeyMethod, TElKMIPTemplateAttribute TemplateAttribute, string UniqueIdentifier = "", byte[] PrimeFieldSize = null, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			
			Index = FMessage.AddBatchItem(40);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPCreateSplitKeyRequest).ObjectType = ObjectType;
			(FMessage[Index] as TElKMIPCreateSplitKeyRequest).SplitKeyParts = SplitKeyParts;
			(FMessage[Index] as TElKMIPCreateSplitKeyRequest).SplitKeyThreshold = SplitKeyThreshold;
			(FMessage[Index] as TElKMIPCreateSplitKeyRequest).SplitKeyMethod = SplitKeyMethod;
			if (TemplateAttribute != null)
			{
				(FMessage[Index] as TElKMIPCreateSplitKeyRequest).TemplateAttribute.Assign(TemplateAttribute);
			}
			(FMessage[Index] as TElKMIPCreateSplitKeyRequest).UniqueIdentifier = UniqueIdentifier;
			(FMessage[Index] as TElKMIPCreateSplitKeyRequest).PrimeFieldSize = PrimeFieldSize;
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Adds the listed identifiers in order and leaves SecretDataType and the template at the
		/// item's defaults.
		/// </summary>
		public void JoinSplitKey(int ObjectType, string[] UniqueIdentifiers, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			int i;

			Index = FMessage.AddBatchItem(41);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPJoinSplitKeyRequest).ObjectType = ObjectType;
			if (UniqueIdentifiers != null)
			{
				for (i = 0; i < UniqueIdentifiers.Length; i++)
				{
					(FMessage[Index] as TElKMIPJoinSplitKeyRequest).AddUniqueIdentifier(UniqueIdentifiers[i]);
				}
			}
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Same as the plain JoinSplitKey, plus SecretDataType and an optional template passed
		/// through Assign.
		/// </summary>
		public void JoinSplitKey(int ObjectType, string[] UniqueIdentifiers, int SecretDataType, TElKMIPTemplateAttribute TemplateAttribute, TElKMIPMessageExtension MessageExtension = null)
		{
			int Index;
			int i;

			Index = FMessage.AddBatchItem(41);
			FMessage[Index].UniqueID = SBUtils.__Global.GetBytes32(SBRandom.__Global.SBRndGenerate(0));
			(FMessage[Index] as TElKMIPJoinSplitKeyRequest).ObjectType = ObjectType;
			if (UniqueIdentifiers != null)
			{
				for (i = 0; i < UniqueIdentifiers.Length; i++)
				{
					(FMessage[Index] as TElKMIPJoinSplitKeyRequest).AddUniqueIdentifier(UniqueIdentifiers[i]);
				}
			}
			(FMessage[Index] as TElKMIPJoinSplitKeyRequest).SecretDataType = SecretDataType;
			if (TemplateAttribute != null)
			{
				(FMessage[Index] as TElKMIPJoinSplitKeyRequest).TemplateAttribute.Assign(TemplateAttribute);
			}
			if (MessageExtension != null)
			{
				FMessage[Index].MessageExtension = MessageExtension;
			}
			if (!FMessage[Index].IsSet())
			{
				FMessage.RemoveBatchItem(Index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Fills the caller's message from the batch through Request.Assign(FMessage). The ref is
		/// never reassigned, so a null argument just returns, and the caller must create the
		/// message beforehand. FMessage keeps its items afterwards.
		/// </summary>
		public void CompleteRequest(ref TElKMIPRequestMessage Request)
		{
			if (Request != null)
			{
				Request.Assign(FMessage);
			}
		}
		
		/// <summary>
		/// Rebuilds FResponses from Response and raises one handler per batch item in batch order.
		/// The first type test that matches decides which single handler runs. The dispatch uses
		/// the item in Response itself, while FResponses gets a factory-made copy.
		/// </summary>
		public void ProcessResponse(TElKMIPResponseMessage Response)
		{
			int i;
			TElKMIPBatchItemFactory Factory;
			// Only read after DoMessageParsingError, which overwrites it before any handler sees
			// it.
			bool TryContinue = false;

			// Results from a previous call are dropped first, so after this method the indexer
			// reflects only this response.
			ClearResponses();
			// The factory lives only for this call and is freed in the finally block on both
			// normal and exceptional exit.
			Factory = new TElKMIPBatchItemFactory();
			try
			{
				// A response with BatchCount 0 runs no iterations and leaves FResponses empty.
				for (i = 0; i <= Response.BatchCount - 1; i++)
				{
					// The factory creates an empty instance for the item's Operation and
					// ResultStatus. ArrayList.Add returns its index, GetResponses fetches it back,
					// and Assign fills it from the incoming item. If the factory gives an instance
					// that is not a TElKMIPResponseBatchItem, GetResponses returns null and the
					// Assign call throws.
					GetResponses(FResponses.Add(Factory.CreateResponseInstance(Response[i].Operation, Response[i].ResultStatus, true))).Assign(Response[i]);
					// The failed-message type is tested first, so a failure item raises
					// OnMessageFailed regardless of the operation it names.
					if (Response[i] is TElKMIPMessageFailedResponse)
					{
						DoMessageFailed(Response[i] as TElKMIPMessageFailedResponse);
					}
					else if (Response[i] is TElKMIPCreateResponse)
					{
						DoCreateObjectCompleted(Response[i] as TElKMIPCreateResponse);
					}
					else if (Response[i] is TElKMIPCreateKeyPairResponse)
					{
						DoCreateKeyPairCompleted(Response[i] as TElKMIPCreateKeyPairResponse);
					}
					else if (Response[i] is TElKMIPRegisterResponse)
					{
						DoRegisterObjectCompleted(Response[i] as TElKMIPRegisterResponse);
					}
					else if (Response[i] is TElKMIPRekeyResponse)
					{
						DoRekeyCompleted(Response[i] as TElKMIPRekeyResponse);
					}
					else if (Response[i] is TElKMIPRekeyKeyPairResponse)
					{
						DoRekeyKeyPairCompleted(Response[i] as TElKMIPRekeyKeyPairResponse);
					}
					else if (Response[i] is TElKMIPDeriveKeyResponse)
					{
						DoDeriveKeyCompleted(Response[i] as TElKMIPDeriveKeyResponse);
					}
					else if (Response[i] is TElKMIPCertifyResponse)
					{
						DoCertifyCompleted(Response[i] as TElKMIPCertifyResponse);
					}
					else if (Response[i] is TElKMIPReCertifyResponse)
					{
						DoReCertifyCompleted(Response[i] as TElKMIPReCertifyResponse);
					}
					else if (Response[i] is TElKMIPLocateResponse)
					{
						DoLocateCompleted(Response[i] as TElKMIPLocateResponse);
					}
					else if (Response[i] is TElKMIPCheckResponse)
					{
						DoCheckCompleted(Response[i] as TElKMIPCheckResponse);
					}
					else if (Response[i] is TElKMIPGetResponse)
					{
						DoGetObjectCompleted(Response[i] as TElKMIPGetResponse);
					}
					else if (Response[i] is TElKMIPGetAttributesResponse)
					{
						DoGetAttributesCompleted(Response[i] as TElKMIPGetAttributesResponse);
					}
					else if (Response[i] is TElKMIPGetAttributeListResponse)
					{
						DoGetAttributeListCompleted(Response[i] as TElKMIPGetAttributeListResponse);
					}
					else if (Response[i] is TElKMIPAddAttributeResponse)
					{
						DoAddAttributeCompleted(Response[i] as TElKMIPAddAttributeResponse);
					}
					else if (Response[i] is TElKMIPModifyAttributeResponse)
					{
						DoModifyAttributeCompleted(Response[i] as TElKMIPModifyAttributeResponse);
					}
					else if (Response[i] is TElKMIPDeleteAttributeResponse)
					{
						DoDeleteAttributeCompleted(Response[i] as TElKMIPDeleteAttributeResponse);
					}
					else if (Response[i] is TElKMIPObtainLeaseResponse)
					{
						DoObtainLeaseCompleted(Response[i] as TElKMIPObtainLeaseResponse);
					}
					else if (Response[i] is TElKMIPGetUsageAllocationResponse)
					{
						DoGetUsageAllocationCompleted(Response[i] as TElKMIPGetUsageAllocationResponse);
					}
					else if (Response[i] is TElKMIPActivateResponse)
					{
						DoActivateObjectCompleted(Response[i] as TElKMIPActivateResponse);
					}
					else if (Response[i] is TElKMIPRevokeResponse)
					{
						DoRevokeObjectCompleted(Response[i] as TElKMIPRevokeResponse);
					}
					else if (Response[i] is TElKMIPDestroyResponse)
					{
						DoDestroyObjectCompleted(Response[i] as TElKMIPDestroyResponse);
					}
					else if (Response[i] is TElKMIPArchiveResponse)
					{
						DoArchiveObjectCompleted(Response[i] as TElKMIPArchiveResponse);
					}
					else if (Response[i] is TElKMIPRecoverResponse)
					{
						DoRecoverObjectCompleted(Response[i] as TElKMIPRecoverResponse);
					}
					else if (Response[i] is TElKMIPValidateResponse)
					{
						DoValidateCompleted(Response[i] as TElKMIPValidateResponse);
					}
					else if (Response[i] is TElKMIPQueryResponse)
					{
						DoQueryCompleted(Response[i] as TElKMIPQueryResponse);
					}
					else if (Response[i] is TElKMIPDiscoverVersionsResponse)
					{
						DoDiscoverVersionsCompleted(Response[i] as TElKMIPDiscoverVersionsResponse);
					}
					else if (Response[i] is TElKMIPCancelResponse)
					{
						DoCancelCompleted(Response[i] as TElKMIPCancelResponse);
					}
					else if (Response[i] is TElKMIPEncryptResponse)
					{
						DoEncryptCompleted(Response[i] as TElKMIPEncryptResponse);
					}
					else if (Response[i] is TElKMIPDecryptResponse)
					{
						DoDecryptCompleted(Response[i] as TElKMIPDecryptResponse);
					}
					else if (Response[i] is TElKMIPSignResponse)
					{
						DoSignCompleted(Response[i] as TElKMIPSignResponse);
					}
					else if (Response[i] is TElKMIPSignatureVerifyResponse)
					{
						DoSignatureVerifyCompleted(Response[i] as TElKMIPSignatureVerifyResponse);
					}
					else if (Response[i] is TElKMIPMACResponse)
					{
						DoMACCompleted(Response[i] as TElKMIPMACResponse);
					}
					else if (Response[i] is TElKMIPMACVerifyResponse)
					{
						DoMACVerifyCompleted(Response[i] as TElKMIPMACVerifyResponse);
					}
					else if (Response[i] is TElKMIPRNGRetrieveResponse)
					{
						DoRNGRetrieveCompleted(Response[i] as TElKMIPRNGRetrieveResponse);
					}
					else if (Response[i] is TElKMIPRNGSeedResponse)
					{
						DoRNGSeedCompleted(Response[i] as TElKMIPRNGSeedResponse);
					}
					else if (Response[i] is TElKMIPHashResponse)
					{
						DoHashCompleted(Response[i] as TElKMIPHashResponse);
					}
					else if (Response[i] is TElKMIPCreateSplitKeyResponse)
					{
						DoCreateSplitKeyCompleted(Response[i] as TElKMIPCreateSplitKeyResponse);
					}
					else if (Response[i] is TElKMIPJoinSplitKeyResponse)
					{
						DoJoinSplitKeyCompleted(Response[i] as TElKMIPJoinSplitKeyResponse);
					}
					else if (Response[i] is TElKMIPMessageFailedResponse)
					{
						DoMessageError(Response[i] as TElKMIPMessageFailedResponse);
					}
					else
					{
						// Reached for an item of none of the tested types. Its copy was already
						// added to FResponses above, so even a stopped loop leaves it in the list.
						DoMessageParsingError("Unknown Operation", ref TryContinue);
						// A handler that sets TryContinue lets the loop go on to the next item;
						// otherwise the break leaves later items unstored and their events
						// unraised.
						if (!TryContinue)
						{
							break;
						}
					}
				}
			}
			catch (System.Exception E)
			{
				// The exception is logged only when a dumper exists and its level is non-zero,
				// then rethrown unchanged. Items processed before the failure stay in FResponses.
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPClient", "SBKMIPClient", "TElKMIPClient", "ProcessResponse", E.Message);
				}
				// A bare throw keeps the original exception and its stack trace for the caller.
				throw;
			}
			finally
			{
				// FreeAndNil needs an object by reference, hence the round trip through _obj.
				object _obj = Factory;
				SBUtils.__Global.FreeAndNil(ref _obj);
				Factory = (TElKMIPBatchItemFactory)_obj;
			}
		}
		
		/// <summary>
		/// Checks that Response answers Request before dispatching anything. Equal counts are
		/// required; then each request item must find a response item with the same UniqueID and a
		/// matching operation. Any violation throws EElKMIPError before a single event is raised or
		/// FResponses is touched.
		/// </summary>
		public void ProcessResponse(TElKMIPRequestMessage Request, TElKMIPResponseMessage Response)
		{
			int i;
			int j;
			bool Found;

			// Example: a request of 3 items against a response of 2 fails here, even if the 2
			// items match.
			if (Request.BatchCount != Response.BatchCount)
			{
				throw new EElKMIPError("Invalid Message");
			}
			// For each request item, the inner loop scans the response from the start, so the
			// order of response items does not matter; a response may list the items in any order.
			for (i = 0; i <= Request.BatchCount - 1; i++)
			{
				Found = false;
				for (j = 0; j <= Response.BatchCount - 1; j++)
				{
					// CompareContent compares the UniqueID bytes. The first response item with
					// equal bytes is taken as the partner, and the break below stops the scan
					// there.
					if (SBUtils.__Global.CompareContent(Request[i].UniqueID, Response[j].UniqueID))
					{
						// A Poll request (code 26) accepts a partner of any operation. For
						// example, Poll item P and Get item G against response items G' and P'
						// with an operation other than 26 still pass, provided the UniqueIDs
						// match.
						if ((Request[i].Operation == Response[j].Operation) || Request[i].Operation == 26)
						{
							Found = true;
						}
						else
						{
							// A UniqueID match with the wrong operation fails at once rather than
							// searching on for another item with the same UniqueID.
							throw new EElKMIPError("Invalid Message");
						}
						break;
					}
				}
				// Raised when no response item carries this request item's UniqueID.
				if (!Found)
				{
					throw new EElKMIPError("Invalid Message");
				}
			}
			// Only after every request item has found its partner does the regular single-argument
			// processing run, with its clearing of FResponses and its events.
			ProcessResponse(Response);
		}

		/// <summary>
		/// IndexerName makes the indexer appear as Responses to languages that use named indexed
		/// properties. Reads go through GetResponses, so an index at or past Count yields null.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Responses")]
		public TElKMIPResponseBatchItem this[int Index]
		{
			get
			{
				return GetResponses(Index);
			}
		}

		/// <summary>
		/// The event accessors combine and remove handlers on the backing delegate fields with +=
		/// and -=, so several handlers can share one event and run in the order they were added.
		/// </summary>
		public event TSBKMIPMessageFailedEvent OnMessageFailed
		{
			add
			{
				FOnMessageFailed += value;
			}
			remove
			{
				FOnMessageFailed -= value;
			}
		}
		
		public event TSBKMIPCreateObjectCompletedEvent OnCreateObjectCompleted
		{
			add
			{
				FOnCreateObjectCompleted += value;
			}
			remove
			{
				FOnCreateObjectCompleted -= value;
			}
		}
		
		public event TSBKMIPCreateKeyPairCompletedEvent OnCreateKeyPairCompleted
		{
			add
			{
				FOnCreateKeyPairCompleted += value;
			}
			remove
			{
				FOnCreateKeyPairCompleted -= value;
			}
		}
		
		public event TSBKMIPRegisterObjectCompletedEvent OnRegisterObjectCompleted
		{
			add
			{
				FOnRegisterObjectCompleted += value;
			}
			remove
			{
				FOnRegisterObjectCompleted -= value;
			}
		}
		
		public event TSBKMIPRekeyCompletedEvent OnRekeyCompleted
		{
			add
			{
				FOnRekeyCompleted += value;
			}
			remove
			{
				FOnRekeyCompleted -= value;
			}
		}
		
		public event TSBKMIPRekeyKeyPairCompletedEvent OnRekeyKeyPairCompleted
		{
			add
			{
				FOnRekeyKeyPairCompleted += value;
			}
			remove
			{
				FOnRekeyKeyPairCompleted -= value;
			}
		}
		
		public event TSBKMIPDeriveKeyCompletedEvent OnDeriveKeyCompleted
		{
			add
			{
				FOnDeriveKeyCompleted += value;
			}
			remove
			{
				FOnDeriveKeyCompleted -= value;
			}
		}
		
		public event TSBKMIPCertifyCompletedEvent OnCertifyCompleted
		{
			add
			{
				FOnCertifyCompleted += value;
			}
			remove
			{
				FOnCertifyCompleted -= value;
			}
		}
		
		public event TSBKMIPReCertifyCompletedEvent OnReCertifyCompleted
		{
			add
			{
				FOnReCertifyCompleted += value;
			}
			remove
			{
				FOnReCertifyCompleted -= value;
			}
		}
		
		public event TSBKMIPLocateCompletedEvent OnLocateCompleted
		{
			add
			{
				FOnLocateCompleted += value;
			}
			remove
			{
				FOnLocateCompleted -= value;
			}
		}
		
		public event TSBKMIPCheckCompletedEvent OnCheckCompleted
		{
			add
			{
				FOnCheckCompleted += value;
			}
			remove
			{
				FOnCheckCompleted -= value;
			}
		}
		
		public event TSBKMIPGetObjectCompletedEvent OnGetObjectCompleted
		{
			add
			{
				FOnGetObjectCompleted += value;
			}
			remove
			{
				FOnGetObjectCompleted -= value;
			}
		}
		
		public event TSBKMIPGetAttributesCompletedEvent OnGetAttributesCompleted
		{
			add
			{
				FOnGetAttributesCompleted += value;
			}
			remove
			{
				FOnGetAttributesCompleted -= value;
			}
		}
		
		public event TSBKMIPGetAttributeListCompletedEvent OnGetAttributeListCompleted
		{
			add
			{
				FOnGetAttributeListCompleted += value;
			}
			remove
			{
				FOnGetAttributeListCompleted -= value;
			}
		}
		
		public event TSBKMIPAddAttributeCompletedEvent OnAddAttributeCompleted
		{
			add
			{
				FOnAddAttributeCompleted += value;
			}
			remove
			{
				FOnAddAttributeCompleted -= value;
			}
		}
		
		public event TSBKMIPModifyAttributeCompletedEvent OnModifyAttributeCompleted
		{
			add
			{
				FOnModifyAttributeCompleted += value;
			}
			remove
			{
				FOnModifyAttributeCompleted -= value;
			}
		}
		
		public event TSBKMIPDeleteAttributeCompletedEvent OnDeleteAttributeCompleted
		{
			add
			{
				FOnDeleteAttributeCompleted += value;
			}
			remove
			{
				FOnDeleteAttributeCompleted -= value;
			}
		}
		
		public event TSBKMIPObtainLeaseCompletedEvent OnObtainLeaseCompleted
		{
			add
			{
				FOnObtainLeaseCompleted += value;
			}
			remove
			{
				FOnObtainLeaseCompleted -= value;
			}
		}
		
		public event TSBKMIPGetUsageAllocationCompletedEvent OnGetUsageAllocationCompleted
		{
			add
			{
				FOnGetUsageAllocationCompleted += value;
			}
			remove
			{
				FOnGetUsageAllocationCompleted -= value;
			}
		}
		
		public event TSBKMIPActivateObjectCompletedEvent OnActivateObjectCompleted
		{
			add
			{
				FOnActivateObjectCompleted += value;
			}
			remove
			{
				FOnActivateObjectCompleted -= value;
			}
		}

		public event TSBKMIPRevokeObjectCompletedEvent OnRevokeObjectCompleted
		{
			add
			{
				FOnRevokeObjectCompleted += value;
			}
			remove
			{
				FOnRevokeObjectCompleted -= value;
			}
		}
		
		public event TSBKMIPDestroyObjectCompletedEvent OnDestroyObjectCompleted
		{
			add
			{
				FOnDestroyObjectCompleted += value;
			}
			remove
			{
				FOnDestroyObjectCompleted -= value;
			}
		}
		
		public event TSBKMIPArchiveObjectCompletedEvent OnArchiveObjectCompleted
		{
			add
			{
				FOnArchiveObjectCompleted += value;
			}
			remove
			{
				FOnArchiveObjectCompleted -= value;
			}
		}
		
		public event TSBKMIPRecoverObjectCompletedEvent OnRecoverObjectCompleted
		{
			add
			{
				FOnRecoverObjectCompleted += value;
			}
			remove
			{
				FOnRecoverObjectCompleted -= value;
			}
		}
		
		public event TSBKMIPValidateCompletedEvent OnValidateCompleted
		{
			add
			{
				FOnValidateCompleted += value;
			}
			remove
			{
				FOnValidateCompleted -= value;
			}
		}
		
		public event TSBKMIPQueryCompletedEvent OnQueryCompleted
		{
			add
			{
				FOnQueryCompleted += value;
			}
			remove
			{
				FOnQueryCompleted -= value;
			}
		}
		
		public event TSBKMIPDiscoverVersionsCompletedEvent OnDiscoverVersionsCompleted
		{
			add
			{
				FOnDiscoverVersionsCompleted += value;
			}
			remove
			{
				FOnDiscoverVersionsCompleted -= value;
			}
		}
		
		public event TSBKMIPCancelCompletedEvent OnCancelCompleted
		{
			add
			{
				FOnCancelCompleted += value;
			}
			remove
			{
				FOnCancelCompleted -= value;
			}
		}
		
		public event TSBKMIPEncryptCompletedEvent OnEncryptCompleted
		{
			add
			{
				FOnEncryptCompleted += value;
			}
			remove
			{
				FOnEncryptCompleted -= value;
			}
		}
		
		public event TSBKMIPDecryptCompletedEvent OnDecryptCompleted
		{
			add
			{
				FOnDecryptCompleted += value;
			}
			remove
			{
				FOnDecryptCompleted -= value;
			}
		}
		
		public event TSBKMIPSignCompletedEvent OnSignCompleted
		{
			add
			{
				FOnSignCompleted += value;
			}
			remove
			{
				FOnSignCompleted -= value;
			}
		}
		
		public event TSBKMIPSignatureVerifyCompletedEvent OnSignatureVerifyCompleted
		{
			add
			{
				FOnSignatureVerifyCompleted += value;
			}
			remove
			{
				FOnSignatureVerifyCompleted -= value;
			}
		}
		
		public event TSBKMIPMACCompletedEvent OnMACCompleted
		{
			add
			{
				FOnMACCompleted += value;
			}
			remove
			{
				FOnMACCompleted -= value;
			}
		}
		
		public event TSBKMIPMACVerifyCompletedEvent OnMACVerifyCompleted
		{
			add
			{
				FOnMACVerifyCompleted += value;
			}
			remove
			{
				FOnMACVerifyCompleted -= value;
			}
		}
		
		public event TSBKMIPRNGRetrieveCompletedEvent OnRNGRetrieveCompleted
		{
			add
			{
				FOnRNGRetrieveCompleted += value;
			}
			remove
			{
				FOnRNGRetrieveCompleted -= value;
			}
		}
		
		public event TSBKMIPRNGSeedCompletedEvent OnRNGSeedCompleted
		{
			add
			{
				FOnRNGSeedCompleted += value;
			}
			remove
			{
				FOnRNGSeedCompleted -= value;
			}
		}
		
		public event TSBKMIPHashCompletedEvent OnHashCompleted
		{
			add
			{
				FOnHashCompleted += value;
			}
			remove
			{
				FOnHashCompleted -= value;
			}
		}
		
		public event TSBKMIPCreateSplitKeyCompletedEvent OnCreateSplitKeyCompleted
		{
			add
			{
				FOnCreateSplitKeyCompleted += value;
			}
			remove
			{
				FOnCreateSplitKeyCompleted -= value;
			}
		}
		
		public event TSBKMIPJoinSplitKeyCompletedEvent OnJoinSplitKeyCompleted
		{
			add
			{
				FOnJoinSplitKeyCompleted += value;
			}
			remove
			{
				FOnJoinSplitKeyCompleted -= value;
			}
		}
		
		/// <summary>
		/// FOnMessageError gets its public accessor here, while FOnParsingError is reached only
		/// through the protected internal field.
		/// </summary>
		public event TSBKMIPMessageErrorEvent OnMessageError
		{
			add
			{
				FOnMessageError += value;
			}
			remove
			{
				FOnMessageError -= value;
			}
		}
	}
}
