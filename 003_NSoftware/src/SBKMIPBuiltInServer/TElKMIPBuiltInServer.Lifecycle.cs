using System;
using SBKMIPAttributes;
using SBKMIPCommon;
using SBKMIPOperations;
using SBKMIPServer;
using SBStringList;
using static SBUtils.__Global;
using K = SBKMIPConstants.__Global;

namespace SBKMIPBuiltInServer
{
	/// <summary>
	/// Get, attribute and life-cycle operations of the built-in server, on the objects its storage
	/// keeps (attributes stored per object under "Name:Index", listed in "Attribute List").
	/// </summary>
	public partial class TElKMIPBuiltInServer
	{
		protected internal override void DoGetObject(TElKMIPGetRequest RequestOperation, ref bool Success)
		{
			string ID = "";
			short Kind = 0;
			Success = false;
			int Index = FindRequestObject(RequestOperation, RequestOperation.UniqueIdentifier, true, ref ID, ref Kind);
			if (Index == -1)
				return;
			int State = ObjectIntegerAttribute(Kind, Index, "State", 0);
			if (State == TElKMIPObjectState.osDestroyed || State == TElKMIPObjectState.osDestroyedCompromised)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_PERMISSION_DENIED, "Object is destroyed", RequestOperation.UniqueID, null);
				return;
			}
			if (RequestOperation.KeyWrappingSpecification != null && RequestOperation.KeyWrappingSpecification.IsSet())
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_FEATURE_NOT_SUPPORTED, "Key wrapping not supported", RequestOperation.UniqueID, null);
				return;
			}
			int ObjectType = ObjectIntegerAttribute(Kind, Index, "Object Type", 0);
			TElKMIPObject Obj;
			try
			{
				Obj = StoredObjectAsKMIP(Kind, Index, ObjectType);
			}
			catch (Exception E)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_CRYPTOGRAPHIC_FAILURE, E.Message, RequestOperation.UniqueID, null);
				return;
			}
			// A requested key format is served only when it is the one the key is kept in.
			TElKMIPKeyBlock Block = (Obj is TElKMIPSymmetricKeyObject) ? ((TElKMIPSymmetricKeyObject)Obj).KeyBlock :
				(Obj is TElKMIPPublicKeyObject) ? ((TElKMIPPublicKeyObject)Obj).KeyBlock :
				(Obj is TElKMIPPrivateKeyObject) ? ((TElKMIPPrivateKeyObject)Obj).KeyBlock : null;
			if (RequestOperation.KeyFormatType > 0 && (Block == null || Block.KeyFormatType != RequestOperation.KeyFormatType))
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_KEY_FORMAT_TYPE_NOT_SUPPORTED, "Key format type not supported", RequestOperation.UniqueID, null);
				return;
			}
			if (RequestOperation.KeyCompressionType > 0)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_KEY_COMPRESSION_TYPE_NOT_SUPPORTED, "Key compression type not supported", RequestOperation.UniqueID, null);
				return;
			}
			GetObject(0, ObjectType, ID, Obj, RequestOperation.UniqueID, null, null);
			Success = true;
		}

		protected internal override void DoGetAttributes(TElKMIPGetAttributesRequest RequestOperation, ref bool Success)
		{
			string ID = "";
			short Kind = 0;
			Success = false;
			int Index = FindRequestObject(RequestOperation, RequestOperation.UniqueIdentifier, false, ref ID, ref Kind);
			if (Index == -1)
				return;
			string[] Names = new string[RequestOperation.AttributeNamesCount];
			for (int i = 0; i < Names.Length; i++)
				Names[i] = RequestOperation[i];
			TElKMIPAttributesList List = new TElKMIPAttributesList();
			try
			{
				ReadAttributes(Kind, Index, Names, List);
				GetAttributes(0, ID, List, RequestOperation.UniqueID, null, null);
				Success = true;
			}
			finally
			{
				object Tmp = List;
				FreeAndNil(ref Tmp);
			}
		}

		protected internal override void DoGetAttributeList(TElKMIPGetAttributeListRequest RequestOperation, ref bool Success)
		{
			string ID = "";
			short Kind = 0;
			Success = false;
			int Index = FindRequestObject(RequestOperation, RequestOperation.UniqueIdentifier, false, ref ID, ref Kind);
			if (Index == -1)
				return;
			TElStringList Stored = GetAttributeNames(Kind, Index);
			System.Collections.Generic.List<string> Names = new System.Collections.Generic.List<string>();
			try
			{
				for (int i = 0; i < Stored.Count; i++)
				{
					int AttrIndex = 0;
					string Name = KMIPAttributeName(Stored[i], ref AttrIndex);
					if (!Names.Contains(Name))
						Names.Add(Name);
				}
			}
			finally
			{
				object Tmp = Stored;
				FreeAndNil(ref Tmp);
			}
			GetAttributeList(0, ID, Names.ToArray(), RequestOperation.UniqueID, null, null);
			Success = true;
		}

		/// <summary>
		/// Adds a client-settable attribute: a multi-valued one at the first index its name does not
		/// use yet, a single-valued one only when the object has none.
		/// </summary>
		protected internal override void DoAddAttribute(TElKMIPAddAttributeRequest RequestOperation, ref bool Success)
		{
			string ID = "";
			short Kind = 0;
			Success = false;
			int Index = FindRequestObject(RequestOperation, RequestOperation.UniqueIdentifier, true, ref ID, ref Kind);
			if (Index == -1)
				return;
			TElKMIPAttribute Attr = RequestOperation.Attribute;
			if (Attr == null)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_MISSING_DATA, "Attribute is not set", RequestOperation.UniqueID, null);
				return;
			}
			if (Attr.ReadOnly)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_PERMISSION_DENIED, "Attribute is read-only", RequestOperation.UniqueID, null);
				return;
			}
			if (Attr.Name == "Name" && !CheckObjectNames(OneAttribute(Attr)))
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, "Object with the same Name attribute value already exists", RequestOperation.UniqueID, null);
				return;
			}
			int NewIndex = 0;
			if (Attr.Multiple)
			{
				while (GetAttributeNameIndex(Kind, Index, StorageAttributeName(Attr.Name, NewIndex)) > -1)
					NewIndex++;
			}
			else if (GetAttributeNameIndex(Kind, Index, StorageAttributeName(Attr.Name, 0)) > -1)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, "Attribute already exists", RequestOperation.UniqueID, null);
				return;
			}
			TElKMIPAttribute Added = CopyOfAttribute(Attr);
			Added.Index = NewIndex;
			PutAttribute(Kind, Index, Added);
			PutDateAttribute(Kind, Index, "Last Change Date", DateTimeNow());
			AddAttribute(0, ID, Added, RequestOperation.UniqueID, null, null);
			Success = true;
		}

		protected internal override void DoModifyAttribute(TElKMIPModifyAttributeRequest RequestOperation, ref bool Success)
		{
			string ID = "";
			short Kind = 0;
			Success = false;
			int Index = FindRequestObject(RequestOperation, RequestOperation.UniqueIdentifier, true, ref ID, ref Kind);
			if (Index == -1)
				return;
			TElKMIPAttribute Attr = RequestOperation.Attribute;
			if (Attr == null)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_MISSING_DATA, "Attribute is not set", RequestOperation.UniqueID, null);
				return;
			}
			if (Attr.ReadOnly)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_PERMISSION_DENIED, "Attribute is read-only", RequestOperation.UniqueID, null);
				return;
			}
			if (GetAttributeNameIndex(Kind, Index, StorageAttributeName(Attr.Name, Attr.Index)) == -1)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_ITEM_NOT_FOUND, "Attribute not found", RequestOperation.UniqueID, null);
				return;
			}
			PutAttribute(Kind, Index, Attr);
			PutDateAttribute(Kind, Index, "Last Change Date", DateTimeNow());
			ModifyAttribute(0, ID, Attr, RequestOperation.UniqueID, null, null);
			Success = true;
		}

		protected internal override void DoDeleteAttribute(TElKMIPDeleteAttributeRequest RequestOperation, ref bool Success)
		{
			string ID = "";
			short Kind = 0;
			Success = false;
			int Index = FindRequestObject(RequestOperation, RequestOperation.UniqueIdentifier, true, ref ID, ref Kind);
			if (Index == -1)
				return;
			string Name = RequestOperation.AttributeName;
			int AttrIndex = RequestOperation.AttributeIndex;
			TElKMIPAttribute Attr = null;
			if (GetAttributeNameIndex(Kind, Index, StorageAttributeName(Name, AttrIndex)) > -1)
				Attr = AttributeFromByteArray(Name, GetAttributeValue(Kind, Index, Name, AttrIndex), AttrIndex);
			if (Attr == null)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_ITEM_NOT_FOUND, "Attribute not found", RequestOperation.UniqueID, null);
				return;
			}
			if (Attr.ReadOnly)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_PERMISSION_DENIED, "Attribute is read-only", RequestOperation.UniqueID, null);
				return;
			}
			RemoveAttribute(Kind, Index, Name, AttrIndex);
			PutDateAttribute(Kind, Index, "Last Change Date", DateTimeNow());
			DeleteAttribute(0, ID, Attr, RequestOperation.UniqueID, null, null);
			Success = true;
		}

		protected internal override void DoObtainLease(TElKMIPObtainLeaseRequest RequestOperation, ref bool Success)
		{
			string ID = "";
			short Kind = 0;
			Success = false;
			int Index = FindRequestObject(RequestOperation, RequestOperation.UniqueIdentifier, true, ref ID, ref Kind);
			if (Index == -1)
				return;
			if (ObjectIntegerAttribute(Kind, Index, "State", 0) != TElKMIPObjectState.osActive)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_PERMISSION_DENIED, "Object is not active", RequestOperation.UniqueID, null);
				return;
			}
			DateTime LastChange;
			try
			{
				LastChange = GetDateTimeValue(GetAttributeValue(Kind, Index, "Last Change Date", 0));
			}
			catch (Exception)
			{
				LastChange = DateTimeNow();
			}
			ObtainLease(0, ID, ObjectIntegerAttribute(Kind, Index, "Lease Time", 0), LastChange, RequestOperation.UniqueID, null, null);
			Success = true;
		}

		/// <summary>Usage allocation is not among the operations Query reports for this server.</summary>
		protected internal override void DoGetUsageAllocation(TElKMIPGetUsageAllocationRequest RequestOperation, ref bool Success)
		{
			Success = false;
			FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_OPERATION_NOT_SUPPORTED, "Operation not supported", RequestOperation.UniqueID, null);
		}

		/// <summary>A Pre-Active object becomes Active with its activation date set to now.</summary>
		protected internal override void DoActivateObject(TElKMIPActivateRequest RequestOperation, ref bool Success)
		{
			string ID = "";
			short Kind = 0;
			Success = false;
			int Index = FindRequestObject(RequestOperation, RequestOperation.UniqueIdentifier, true, ref ID, ref Kind);
			if (Index == -1)
				return;
			if (!CanBeActivated(ObjectIntegerAttribute(Kind, Index, "Object Type", 0)) || ObjectIntegerAttribute(Kind, Index, "State", 0) != TElKMIPObjectState.osPreActive)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_PERMISSION_DENIED, "Object is not pre-active", RequestOperation.UniqueID, null);
				return;
			}
			DateTime Now = DateTimeNow();
			PutIntegerAttribute(Kind, Index, "State", TElKMIPObjectState.osActive);
			PutDateAttribute(Kind, Index, "Activation Date", Now);
			PutDateAttribute(Kind, Index, "Last Change Date", Now);
			ActivateObject(0, ID, RequestOperation.UniqueID, null, null);
			Success = true;
		}

		/// <summary>
		/// Key or CA compromise makes the object Compromised (Destroyed Compromised when it was
		/// destroyed) and records the compromise dates; any other reason deactivates it now.
		/// </summary>
		protected internal override void DoRevokeObject(TElKMIPRevokeRequest RequestOperation, ref bool Success)
		{
			string ID = "";
			short Kind = 0;
			Success = false;
			int Index = FindRequestObject(RequestOperation, RequestOperation.UniqueIdentifier, true, ref ID, ref Kind);
			if (Index == -1)
				return;
			if (!CanBeRevoked(ObjectIntegerAttribute(Kind, Index, "Object Type", 0)) || RequestOperation.RevocationReason == null || RequestOperation.RevocationReason.ReasonCode == 0)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, "Revocation reason is not set", RequestOperation.UniqueID, null);
				return;
			}
			int State = ObjectIntegerAttribute(Kind, Index, "State", 0);
			int Reason = RequestOperation.RevocationReason.ReasonCode;
			DateTime Now = DateTimeNow();
			TElKMIPTemplateAttribute Attrs = new TElKMIPTemplateAttribute();
			try
			{
				Attrs.AddRevocationReason(Reason, RequestOperation.RevocationReason.Message);
				if (Reason == K.SB_KMIP_REVOCATION_REASON_CODE_KEY_COMPROMISE || Reason == K.SB_KMIP_REVOCATION_REASON_CODE_CA_COMPROMISE)
				{
					Attrs.AddState((State == TElKMIPObjectState.osDestroyed) ? TElKMIPObjectState.osDestroyedCompromised : TElKMIPObjectState.osCompromised);
					Attrs.AddCompromiseDate(Now);
					Attrs.AddCompromiseOccurrenceDate(RequestOperation.IsSetCompromiseOccurrenceDate ? RequestOperation.CompromiseOccurrenceDate : Now);
				}
				else
				{
					if (State != TElKMIPObjectState.osActive && State != TElKMIPObjectState.osPreActive)
					{
						FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_PERMISSION_DENIED, "Object is not active", RequestOperation.UniqueID, null);
						return;
					}
					Attrs.AddState(TElKMIPObjectState.osDeactive);
					Attrs.AddDeactivationDate(Now);
				}
				Attrs.AddLastChangeDate(Now);
				if (!SaveAtributes(Kind, Index, Attrs))
				{
					FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_GENERAL_FAILURE, "Error saving data", RequestOperation.UniqueID, null);
					return;
				}
			}
			finally
			{
				object Tmp = Attrs;
				FreeAndNil(ref Tmp);
			}
			RevokeObject(0, ID, RequestOperation.UniqueID, null, null);
			Success = true;
		}

		/// <summary>
		/// An Active object is refused. OnDestroyAction decides whether the object leaves the storage
		/// (the default) or stays as a Destroyed (Destroyed Compromised) record.
		/// </summary>
		protected internal override void DoDestroyObject(TElKMIPDestroyRequest RequestOperation, ref bool Success)
		{
			string ID = "";
			short Kind = 0;
			Success = false;
			int Index = FindRequestObject(RequestOperation, RequestOperation.UniqueIdentifier, true, ref ID, ref Kind);
			if (Index == -1)
				return;
			int State = ObjectIntegerAttribute(Kind, Index, "State", 0);
			if (State == TElKMIPObjectState.osActive)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_PERMISSION_DENIED, "Object is active", RequestOperation.UniqueID, null);
				return;
			}
			bool Remove = true;
			DoDestroyAction(ID, ObjectIntegerAttribute(Kind, Index, "Object Type", 0), State, ref Remove);
			if (Remove)
				RemoveObject(Kind, Index);
			else
			{
				DateTime Now = DateTimeNow();
				PutIntegerAttribute(Kind, Index, "State", (State == TElKMIPObjectState.osCompromised) ? TElKMIPObjectState.osDestroyedCompromised : TElKMIPObjectState.osDestroyed);
				PutDateAttribute(Kind, Index, "Destroy Date", Now);
				PutDateAttribute(Kind, Index, "Last Change Date", Now);
			}
			DestroyObject(0, ID, RequestOperation.UniqueID, null, null);
			Success = true;
		}

		/// <summary>Archiving stamps the Archive Date that ObjectIsArchived reads.</summary>
		protected internal override void DoArchiveObject(TElKMIPArchiveRequest RequestOperation, ref bool Success)
		{
			string ID = "";
			short Kind = 0;
			Success = false;
			int Index = FindRequestObject(RequestOperation, RequestOperation.UniqueIdentifier, true, ref ID, ref Kind);
			if (Index == -1)
				return;
			DateTime Now = DateTimeNow();
			PutDateAttribute(Kind, Index, "Archive Date", Now);
			PutDateAttribute(Kind, Index, "Last Change Date", Now);
			ArchiveObject(0, ID, RequestOperation.UniqueID, null, null);
			Success = true;
		}

		protected internal override void DoRecoverObject(TElKMIPRecoverRequest RequestOperation, ref bool Success)
		{
			string ID = "";
			short Kind = 0;
			Success = false;
			int Index = FindRequestObject(RequestOperation, RequestOperation.UniqueIdentifier, false, ref ID, ref Kind);
			if (Index == -1)
				return;
			if (ObjectIsArchived(Kind, Index))
			{
				RemoveAttribute(Kind, Index, "Archive Date", 0);
				PutDateAttribute(Kind, Index, "Last Change Date", DateTimeNow());
			}
			RecoverObject(0, ID, RequestOperation.UniqueID, null, null);
			Success = true;
		}

		protected internal TElKMIPAttribute CopyOfAttribute(TElKMIPAttribute Source)
		{
			TElKMIPAttributeFactory F = new TElKMIPAttributeFactory();
			try
			{
				TElKMIPAttribute Result = F.CreateInstance(Source);
				Result.Assign(Source);
				return Result;
			}
			finally
			{
				object Tmp = F;
				FreeAndNil(ref Tmp);
			}
		}

		protected internal TElKMIPTemplateAttribute OneAttribute(TElKMIPAttribute Attr)
		{
			TElKMIPTemplateAttribute Result = new TElKMIPTemplateAttribute();
			Result.Add(Attr);
			return Result;
		}
	}
}
