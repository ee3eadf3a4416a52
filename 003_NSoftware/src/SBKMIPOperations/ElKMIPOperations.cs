/*
 * Holds the KMIP Notify request batch item and a factory that turns an operation code into an
 * empty request or response batch item object. The Notify item keeps a unique identifier and an
 * owned attribute list. SaveToNode checks IsSet and then writes the base fields followed by a
 * request payload node. LoadFromNode clears the item, lets the base class parse the header and
 * locate the payload, then reads the payload's children by tag, reporting problems through
 * ParsingError with the LiberalMode flag. The factory's default branch handles codes it has no
 * case for, depending on LiberalMode and, for responses, on whether the status is the failure
 * status.
 */
using System;
using SBKMIPAttributes;
using SBKMIPCommon;
using SBUtils;

namespace SBKMIPOperations
{
	/// <summary>
	/// Batch item for the Notify operation. The operation code is fixed in the constructor, and the
	/// payload carries one unique identifier plus zero or more attributes.
	/// </summary>
	public class TElKMIPNotifyRequest : TElKMIPRequestBatchItem
	{
		/// <summary>
		/// Written to the payload as a text-string Unique Identifier field. The empty string counts
		/// as not set in IsSet, so an item with no identifier can't be saved.
		/// </summary>
		protected internal string FUniqueIdentifier;
		/// <summary>
		/// Attribute list owned by this item: it is created in the constructor and freed in
		/// Destroy. Assign fills this list instead of replacing the reference, so the field always
		/// points at the list this item frees.
		/// </summary>
		protected internal TElKMIPAttributesList FAttributes;
		/// <summary>
		/// Resets to the empty state. LoadFromNode calls this first because attributes are appended
		/// with Add; without it, reloading the same object would keep the attributes from the
		/// previous load.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			FUniqueIdentifier = "";
			FAttributes.Clear();
		}

		/// <summary>
		/// Passes the Notify operation code and the UniqueID byte array to the base. With the
		/// default arguments the identifier is empty, so IsSet is false until UniqueIdentifier is
		/// assigned.
		/// </summary>
		public TElKMIPNotifyRequest(string UniqueIdentifier = "", byte[] UniqueID = null): base(SBKMIPCommon.__Global.KmipOperationNotify, UniqueID)
		{
			FUniqueIdentifier = UniqueIdentifier;
			FAttributes = new TElKMIPAttributesList();
		}

		/// <summary>
		/// Frees the attribute list before the base teardown, because this item owns the list.
		/// </summary>
		public override void Destroy()
		{
			// FreeAndNil takes an object by ref, so the field goes through an object temporary and
			// the null result is cast back into FAttributes.
			object tmpObject = FAttributes;
			SBUtils.__Global.FreeAndNil(ref tmpObject);
			FAttributes = (TElKMIPAttributesList)(tmpObject);
			base.Destroy();
		}

		public string UniqueIdentifier
		{
			get { return FUniqueIdentifier; }
			set { FUniqueIdentifier = value; }
		}

		/// <summary>
		/// Read-only: callers add or change attributes in place on the owned list rather than
		/// swapping in another list.
		/// </summary>
		public TElKMIPAttributesList Attributes
		{
			get { return FAttributes; }
		}

		/// <summary>
		/// True only when the base item is set, the identifier is non-empty and the attribute list
		/// reports itself set. SaveToNode refuses to write an item for which any of the three
		/// fails.
		/// </summary>
		public override bool IsSet()
		{
			bool result;
			result = base.IsSet() && (FUniqueIdentifier != "") && FAttributes.IsSet();
			return result;
		}

		/// <summary>
		/// Serialises the item under ANode: the base fields first, then a Request Payload child
		/// that holds the Unique Identifier followed by the attributes.
		/// </summary>
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			int Index = 0;

			// The check comes before any write, so a rejected item throws EElKMIPError without
			// leaving a half-built payload in ANode.
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			}

			base.SaveToNode(ANode);
			// AddChildNode returns the new child's index, which is then used to reach the payload
			// node when adding its children.
			Index = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			ANode[Index].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 
				SBKMIPEncodingCommon.__Global.SBKMIP_TYPE_TEXT_STRING, FUniqueIdentifier));
			if (FAttributes.IsSet())
			{
				// Attributes go into the payload after the identifier, so the written order is the
				// identifier first and then each attribute.
				FAttributes.SaveToParentNode(ANode[Index]);
			}
		}

		/// <summary>
		/// Parses a Batch Item node into this object. Every problem goes through ParsingError with
		/// a numeric code, the message text and LiberalMode, and updates FLoadResult and
		/// FLoadErrorMessage. Whether parsing goes on after an error depends on ParsingError.
		/// </summary>
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			int Idx = 0;
			int J = 0;
			int AttributeIndex = 0;
			SBKMIPEncodingCommon.TElKMIPNode TempNode = null;
			TElKMIPAttributeFactory Attribute = null;
			bool UIDFound = false;

			// Only a node whose tag is Batch Item is parsed. Any other tag is reported and the
			// object's previous contents are left untouched.
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				// The base parses the shared batch item fields and returns the index of the
				// payload child, or a negative value when there is none, as the Idx > -1 test
				// shows.
				Idx = base.BaseLoadFromNode(ANode, true);
				if (Idx > -1)
				{
					TempNode = ANode[Idx];
					// Each payload child is matched by tag: the Unique Identifier, an Attribute,
					// or anything else, which is reported as unknown.
					for (J = 0; J <= TempNode.ChildNodesCount - 1; J++)
					{
						if (SBUtils.__Global.CompareContent(TempNode[J].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							// A second identifier is reported with code 3, but the assignment
							// below still runs. If ParsingError returns, the last one wins:
							// identifiers "a" then "b" leave FUniqueIdentifier as "b".
							if (UIDFound)
							{
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								UIDFound = true;
							}
							FUniqueIdentifier = TempNode[J].ValueAsString;
						}
						else if (SBUtils.__Global.CompareContent(TempNode[J].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
						{
							// A new factory is made for each attribute node and freed in the
							// finally block, whether creating or loading the attribute succeeded
							// or failed.
							Attribute = new TElKMIPAttributeFactory();
							try
							{
								// CreateInstance picks the attribute object from the node, and the
								// list takes it before LoadFromNode fills it. If LoadFromNode then
								// throws, the entry already added stays in the list.
								AttributeIndex = FAttributes.Add(Attribute.CreateInstance(TempNode[J]));
								FAttributes[AttributeIndex].LoadFromNode(TempNode[J]);
							}
							catch (Exception)
							{
								// Any exception from creating, adding or loading the attribute is
								// turned into a single code 5 "Invalid Attribute" report rather
								// than passed on.
								SBKMIPCommon.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							finally
							{
								object tmpObject_1 = Attribute;
								SBUtils.__Global.FreeAndNil(ref tmpObject_1);
								Attribute = (TElKMIPAttributeFactory)(tmpObject_1);
							}
						}
						else
						{
							// Tags other than Unique Identifier and Attribute are reported with
							// code 2.
							SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
				}
				else
				{
					// The base found no payload, so no identifier was read.
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
				// Final check after all children are read. For example, a payload that has
				// attributes but no Unique Identifier leaves the identifier as "" after Clear, so
				// IsSet is false and code 5 is reported.
				if (!IsSet())
				{
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}
		/// <summary>
		/// Copies another Notify request into this one: the base fields, then the identifier, then
		/// the attributes.
		/// </summary>
		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			// Any other batch item type is rejected before anything is changed, so a failed Assign
			// leaves this object as it was.
			if (!(Source is TElKMIPNotifyRequest))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}

			base.Assign(Source);
			FUniqueIdentifier = (Source as TElKMIPNotifyRequest).UniqueIdentifier;
			// Fills this item's own attribute list from the source's, keeping the field on the
			// list this item owns and frees.
			FAttributes.Assign((Source as TElKMIPNotifyRequest).Attributes);
		}
	}

	/// <summary>
	/// Turns a KMIP operation code into a new batch item object of the matching request or response
	/// class. The objects are built with empty or null arguments, ready for LoadFromNode.
	/// </summary>
	public class TElKMIPBatchItemFactory : SBBaseClasses.TSBDisposableBase
	{
	    /// <summary>
	    /// Holds no state of its own, so teardown is just the base Destroy.
	    /// </summary>
	    public override void Destroy()
	    {
	        base.Destroy();
	    }
	    /// <summary>
	    /// Returns a new request item for AOperation, which the caller then owns. Each case passes
	    /// empty strings, null or zero to the class's constructor, so the result is unset until it
	    /// is loaded or filled in.
	    /// </summary>
	    public TElKMIPRequestBatchItem CreateRequestInstance(int AOperation, bool LiberalMode = true)
	    {
	        TElKMIPRequestBatchItem result = null;
	        switch (AOperation)
	        {
	            case (int)SBKMIPCommon.__Global.KmipOperationDiscoverVersions:
	                result = new TElKMIPDiscoverVersionsRequest(null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationAddAttribute:
	                result = new TElKMIPAddAttributeRequest("", null, null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationCertify:
	                result = new TElKMIPCertifyRequest("", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationCheck:
	                result = new TElKMIPCheckRequest("", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationCreateKeyPair:
	                result = new TElKMIPCreateKeyPairRequest((byte[])null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationCreate:
	                result = new TElKMIPCreateRequest((byte[])null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationDecrypt:
	                result = new TElKMIPDecryptRequest("", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationDeleteAttribute:
	                result = new TElKMIPDeleteAttributeRequest("", "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationDeriveKey:
	                result = new TElKMIPDeriveKeyRequest((byte[])null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationEncrypt:
	                result = new TElKMIPEncryptRequest("", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationGetAttributeList:
	                result = new TElKMIPGetAttributeListRequest("", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationGet:
	                result = new TElKMIPGetRequest("", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationGetAttributes:
	                result = new TElKMIPGetAttributesRequest("", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationGetUsageAllocation:
	                result = new TElKMIPGetUsageAllocationRequest(0L, "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationHash:
	                result = new TElKMIPHashRequest(null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationJoinSplitKey:
	                result = new TElKMIPJoinSplitKeyRequest((byte[])null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationReKeyKeyPair:
	                result = new TElKMIPRekeyKeyPairRequest("", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationLocate:
	                result = new TElKMIPLocateRequest(null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationMACVerify:
	                result = new TElKMIPMACVerifyRequest("", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationMAC:
	                result = new TElKMIPMACRequest("", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationModifyAttribute:
	                result = new TElKMIPModifyAttributeRequest("", null, null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationObtainLease:
	                result = new TElKMIPObtainLeaseRequest("", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationPut:
	                result = new TElKMIPPutRequest((byte[])null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationQuery:
	                result = new TElKMIPQueryRequest(null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationReCertify:
	                result = new TElKMIPReCertifyRequest("", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationRegister:
	                result = new TElKMIPRegisterRequest((byte[])null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationRekey:
	                result = new TElKMIPRekeyRequest("", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationRNGRetrieve:
	                result = new TElKMIPRNGRetrieveRequest(0, null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationRNGSeed:
	                result = new TElKMIPRNGSeedRequest(null, null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationSignatureVerify:
	                result = new TElKMIPSignatureVerifyRequest("", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationSign:
	                result = new TElKMIPSignRequest("", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationActivate:
	                result = new TElKMIPActivateRequest("", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationCancel:
	                result = new TElKMIPCancelRequest(null, null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationDestroy:
	                result = new TElKMIPDestroyRequest("", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationArchive:
	                result = new TElKMIPArchiveRequest("", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationPoll:
	                result = new TElKMIPPollRequest(null, null);
	                break;
	            // Maps to the Notify request class defined above.
	            case (int)SBKMIPCommon.__Global.KmipOperationNotify:
	                result = new TElKMIPNotifyRequest("", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationRecover:
	                result = new TElKMIPRecoverRequest("", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationRevoke:
	                result = new TElKMIPRevokeRequest((byte[])null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationValidate:
	                result = new TElKMIPValidateRequest(null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationCreateSplitKey:
	                result = new TElKMIPCreateSplitKeyRequest((byte[])null);
	                break;
	            // Unknown operation codes: in liberal mode a generic request item carrying the raw
	            // code is returned, so parsing can go on; in strict mode EElKMIPError is thrown.
	            default:
	                if (LiberalMode)
	                {
	                    // The generic item keeps AOperation so the original code is still there
	                    // for the caller.
	                    result = new TElKMIPRequestBatchItem(AOperation, null);
	                }
	                else
	                {
	                    throw new SBKMIPConstants.EElKMIPError("Unknown Operation");
	                }
	                break;
	        }
	        return result;
	    }
	    /// <summary>
	    /// Returns a new response item for AOperation, passing AResultStatus to each constructor.
	    /// Put, Poll and Notify have no case in this switch, so they go through the default branch.
	    /// </summary>
	    public TElKMIPResponseBatchItem CreateResponseInstance(int AOperation, int AResultStatus, bool LiberalMode = true)
	    {
	        TElKMIPResponseBatchItem result = null;
	        switch (AOperation)
	        {
	            case (int)SBKMIPCommon.__Global.KmipOperationDiscoverVersions:
	                result = new TElKMIPDiscoverVersionsResponse(AResultStatus, null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationAddAttribute:
	                result = new TElKMIPAddAttributeResponse(AResultStatus, "", null, null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationCertify:
	                result = new TElKMIPCertifyResponse(AResultStatus, "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationCheck:
	                result = new TElKMIPCheckResponse(AResultStatus, "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationCreateKeyPair:
	                result = new TElKMIPCreateKeyPairResponse(AResultStatus, "", "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationCreate:
	                result = new TElKMIPCreateResponse(AResultStatus, (byte[])null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationDecrypt:
	                result = new TElKMIPDecryptResponse(AResultStatus, "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationDeleteAttribute:
	                result = new TElKMIPDeleteAttributeResponse(AResultStatus, "", null, null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationDeriveKey:
	                result = new TElKMIPDeriveKeyResponse(AResultStatus, "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationEncrypt:
	                result = new TElKMIPEncryptResponse(AResultStatus, "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationGetAttributeList:
	                result = new TElKMIPGetAttributeListResponse(AResultStatus, "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationGet:
	                result = new TElKMIPGetResponse(AResultStatus, (byte[])null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationGetAttributes:
	                result = new TElKMIPGetAttributesResponse(AResultStatus, "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationGetUsageAllocation:
	                result = new TElKMIPGetUsageAllocationResponse(AResultStatus, "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationHash:
	                result = new TElKMIPHashResponse(AResultStatus, null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationJoinSplitKey:
	                result = new TElKMIPJoinSplitKeyResponse(AResultStatus, "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationReKeyKeyPair:
	                result = new TElKMIPRekeyKeyPairResponse(AResultStatus, "", "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationLocate:
	                result = new TElKMIPLocateResponse(AResultStatus, null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationMACVerify:
	                result = new TElKMIPMACVerifyResponse(AResultStatus, (byte[])null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationMAC:
	                result = new TElKMIPMACResponse(AResultStatus, "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationModifyAttribute:
	                result = new TElKMIPModifyAttributeResponse(AResultStatus, "", null, null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationObtainLease:
	                result = new TElKMIPObtainLeaseResponse(AResultStatus, (byte[])null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationQuery:
	                result = new TElKMIPQueryResponse(AResultStatus, null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationReCertify:
	                result = new TElKMIPReCertifyResponse(AResultStatus, "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationRegister:
	                result = new TElKMIPRegisterResponse(AResultStatus, "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationRekey:
	                result = new TElKMIPRekeyResponse(AResultStatus, "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationRNGRetrieve:
	                result = new TElKMIPRNGRetrieveResponse(AResultStatus, null, null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationRNGSeed:
	                result = new TElKMIPRNGSeedResponse(AResultStatus, 0, null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationSignatureVerify:
	                result = new TElKMIPSignatureVerifyResponse(AResultStatus, (byte[])null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationSign:
	                result = new TElKMIPSignResponse(AResultStatus, "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationActivate:
	                result = new TElKMIPActivateResponse(AResultStatus, "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationCancel:
	                result = new TElKMIPCancelResponse(AResultStatus, (byte[])null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationDestroy:
	                result = new TElKMIPDestroyResponse(AResultStatus, "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationArchive:
	                result = new TElKMIPArchiveResponse(AResultStatus, "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationRecover:
	                result = new TElKMIPRecoverResponse(AResultStatus, "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationRevoke:
	                result = new TElKMIPRevokeResponse(AResultStatus, "", null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationValidate:
	                result = new TElKMIPValidateResponse(AResultStatus, (byte[])null);
	                break;
	            case (int)SBKMIPCommon.__Global.KmipOperationCreateSplitKey:
	                result = new TElKMIPCreateSplitKeyResponse(AResultStatus, null);
	                break;
	            default:
	                // The failure status is tested before LiberalMode, so a failed result for an
	                // unknown operation gives a MessageFailedResponse even in strict mode. For
	                // example, Notify with KmipRSFailure gives MessageFailedResponse; Notify with
	                // another status and LiberalMode false throws.
	                if (AResultStatus == (int)SBKMIPCommon.__Global.KmipRSFailure)
	                {
	                    result = new TElKMIPMessageFailedResponse(AResultStatus, "", null);
	                }
	                else if (LiberalMode)
	                {
	                    // Generic response that keeps both the raw operation code and the status.
	                    result = new TElKMIPResponseBatchItem(AOperation, AResultStatus, null);
	                }
	                else
	                {
	                    throw new SBKMIPConstants.EElKMIPError("Unknown Operation");
	                }
	                break;
	        }
	        return result;
	    }
	}

	/// <summary>
	/// Empty class; Unit below derives from it and adds no members.
	/// </summary>
	public class __Global
	{
	}

	public class Unit : __Global
	{
	}
}
