/*
 * Implements the KMIP Locate and Check operations for the built-in server. DoLocate merges the
 * request attributes into a list of search parameters and queries up to three object lists (kinds
 * 1, 0 and 2) with GetObjectList. It turns the matching indices into Unique Identifier strings,
 * applies the offset and maximum, and replies through Locate. DoCheck resolves one identifier and
 * rejects missing or archived objects. It compares the object's usage mask, usage limits and lease
 * time with the request, then replies through Check with status 1 if any comparison fails, else 0.
 */
using System;
using SBKMIPServer;
using SBKMIPOperations;
using SBKMIPAttributes;
using SBDumper;
using SBUtils;
namespace SBKMIPBuiltInServer
{
	public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
	{
		/// <summary>
		/// Success starts false, so every early FailureResponse return leaves it false. It becomes
		/// true only after the Locate reply is sent at the end.
		/// </summary>
		protected internal override void DoLocate(TElKMIPLocateRequest RequestOperation, ref bool Success)
		{
			int i = 0;
			int j = 0;
			int k = 0;
			int[] OIDs = null;
			int[] Offs = null;
			int[] Archs = null;
			TElKMIPAttribute Attr = null;
			int ObjType = 0;
			short StorageStatus = 0;
			bool GroupMember = false;
			string[] StringIDs = null;
			bool Found = false;
			SBLists.ArrayList SearchParams = null;
			TElKMIPSearchParam SearchParam = null;
			// Request fields are logged only when a dumper exists and its level is not disabled,
			// so logging costs nothing otherwise.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlDisabled)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoLocate", "Execution of the request to search for one or more Managed Objects, depending on the attributes specified in the request");
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoLocate", "Maximum Items: " + SBStrUtils.__Global.IntToStr(RequestOperation.MaximumItems));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoLocate", "Offset Items: " + SBStrUtils.__Global.IntToStr(RequestOperation.OffsetItems));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoLocate", "Storage Status Mask: " + SBStrUtils.__Global.IntToStr(RequestOperation.StorageStatusMask));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoLocate", "Object Group Member: " + SBStrUtils.__Global.IntToStr(RequestOperation.ObjectGroupMember));
				if (RequestOperation.Attributes.Count > 0)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoLocate", "Attributes:");
					for (int AttrIndex = 0; AttrIndex < RequestOperation.Attributes.Count; AttrIndex++)
						SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoLocate", RequestOperation.Attributes[AttrIndex]);
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoLocate", "Attributes: empty");
				}
			}
			Success = false;
			// Only the first Object Type attribute (index 0) is used. If it is missing, ObjType
			// stays 0, which later falls into the default branch that searches all three lists.
			Attr = RequestOperation.Attributes.GetItemByName("Object Type", 0) as TElKMIPObjectTypeAttribute;
			if (Attr != null)
				ObjType = (Attr as TElKMIPObjectTypeAttribute).Value;
			else
				ObjType = 0;
			// Storage status is derived from bits 1 and 2 of the mask. Mask 3 gives 0, mask 2
			// gives 2, and mask 1 or 0 gives 1.
			if (((RequestOperation.StorageStatusMask & 1) != 0) && ((RequestOperation.StorageStatusMask & 2) != 0))
				StorageStatus = 0;
			else if ((RequestOperation.StorageStatusMask & 2) != 0)
				StorageStatus = 2;
			else
				StorageStatus = 1;
			// Only an ObjectGroupMember value of exactly 1 turns group membership on; any other
			// value leaves it off.
			GroupMember = RequestOperation.ObjectGroupMember == 1;
			SearchParams = new SBLists.ArrayList();
			try
			{
				// Attributes with the same name fold into one search parameter. A name may repeat
				// only for integer or date-time attributes, and only once, which forms a range.
				// Integers 10 then 5 give Min 5 and Max 10, while 10 then 20 give Min 10 and Max
				// 20.
				for (int AttrIndex = 0; AttrIndex < RequestOperation.Attributes.Count; AttrIndex++)
				{
					Found = false;
					// A name is added to SearchParams only when no match exists, so at most one
					// entry can match here.
					for (int ParamIndex = 0; ParamIndex < SearchParams.Count; ParamIndex++)
					{
						SearchParam = SearchParams[ParamIndex] as TElKMIPSearchParam;
						if (SBStrUtils.__Global.StringEquals(RequestOperation.Attributes[AttrIndex].Name, SearchParam.Name))
						{
							Found = true;
							// A repeated string, boolean or byte attribute, or a third occurrence
							// of an integer or date-time name, fails with code 7. The return still
							// runs the finally block, so SearchParams is freed.
							if ((SearchParam.DataType == 0) || (SearchParam.DataType == 3) || (SearchParam.DataType == 4) || ((SearchParam.Count == 2) && ((SearchParam.DataType == 1) || (SearchParam.DataType == 2))))
							{
								FailureResponse(RequestOperation.Operation, 7, "Incorrect attributes for search", RequestOperation.UniqueID, null);
								return;
							}
							// A smaller value lowers the minimum; otherwise the value becomes the
							// maximum. Because a second repeat is rejected above, each range is
							// built from exactly two values.
							if (SearchParam.DataType == 1)
							{
								if (SearchParam.MinIntValue > (RequestOperation.Attributes[AttrIndex] as TElKMIPIntegerAttribute).Value)
									SearchParam.MinIntValue = (RequestOperation.Attributes[AttrIndex] as TElKMIPIntegerAttribute).Value;
								else
									SearchParam.MaxIntValue = (RequestOperation.Attributes[AttrIndex] as TElKMIPIntegerAttribute).Value;
							}
							else
							{
								if (SBUtils.__Global.DateTimeAfter(SearchParam.MinDateTimeValue, (RequestOperation.Attributes[AttrIndex] as TElKMIPDateTimeAttribute).Value))
									SearchParam.MinDateTimeValue = (RequestOperation.Attributes[AttrIndex] as TElKMIPDateTimeAttribute).Value;
								else
									SearchParam.MaxDateTimeValue = (RequestOperation.Attributes[AttrIndex] as TElKMIPDateTimeAttribute).Value;
							}
							// Count rises to 2 here, so a further occurrence of the same name hits
							// the rejection above.
							SearchParam.Count = SearchParam.Count + 1;
						}
					}
					if (!Found)
					{
						// A new parameter takes its data type from the attribute class, checked in
						// order: string 0, integer 1, date-time 2, boolean 3. Any other attribute
						// is stored as bytes with type 4.
						j = SearchParams.Add(new TElKMIPSearchParam());
						SearchParam = SearchParams[j] as TElKMIPSearchParam;
						SearchParam.Name = RequestOperation.Attributes[AttrIndex].Name;
						SearchParam.Count = 1;
						SearchParam.Multiple = RequestOperation.Attributes[AttrIndex].Multiple;
						if (RequestOperation.Attributes[AttrIndex] is TElKMIPStringAttribute)
						{
							SearchParam.DataType = 0;
							SearchParam.StringValue = (RequestOperation.Attributes[AttrIndex] as TElKMIPStringAttribute).Value;
						}
						else
						{
							if (RequestOperation.Attributes[AttrIndex] is TElKMIPIntegerAttribute)
							{
								SearchParam.DataType = 1;
								SearchParam.MinIntValue = (RequestOperation.Attributes[AttrIndex] as TElKMIPIntegerAttribute).Value;
								// Min and Max start equal, so a single integer attribute searches
								// for that exact value.
								SearchParam.MaxIntValue = SearchParam.MinIntValue;
							}
							else
							{
								if (RequestOperation.Attributes[AttrIndex] is TElKMIPDateTimeAttribute)
								{
									SearchParam.DataType = 2;
									SearchParam.MinDateTimeValue = (RequestOperation.Attributes[AttrIndex] as TElKMIPDateTimeAttribute).Value;
									SearchParam.MaxDateTimeValue = SearchParam.MinDateTimeValue;
								}
								else
								{
									if (RequestOperation.Attributes[AttrIndex] is TElKMIPBooleanAttribute)
									{
										SearchParam.DataType = 3;
										SearchParam.BoolValue = (RequestOperation.Attributes[AttrIndex] as TElKMIPBooleanAttribute).Value;
									}
									else
									{
										SearchParam.DataType = 4;
										SearchParam.ByteValue = AttributeValueAsByteArray(RequestOperation.Attributes[AttrIndex]);
									}
								}
							}
						}
					}
				}
				// Object type 1 searches list 0 only, and types 2 to 4 search list 1 only. Any
				// other value, including the absent case 0, searches lists 1, 0 and 2. Arrays that
				// were not searched get length 0, so the counting below works.
				switch (ObjType)
				{
					case 1:
						GetObjectList(0, StorageStatus, GroupMember, SearchParams, ref Offs);
						SBUtils.__Global.SetLength(ref OIDs, 0);
						SBUtils.__Global.SetLength(ref Archs, 0);
						break;
					case 2:
					case 3:
					case 4:
						GetObjectList(1, StorageStatus, GroupMember, SearchParams, ref OIDs);
						SBUtils.__Global.SetLength(ref Offs, 0);
						SBUtils.__Global.SetLength(ref Archs, 0);
						break;
					default:
						GetObjectList(1, StorageStatus, GroupMember, SearchParams, ref OIDs);
						GetObjectList(0, StorageStatus, GroupMember, SearchParams, ref Offs);
						GetObjectList(2, StorageStatus, GroupMember, SearchParams, ref Archs);
						break;
				}

			}
			finally
			{
				// The finally block frees the parameter list whether the search completes, throws,
				// or returns early after a failure response.
				object ParamsObj = SearchParams;
				SBUtils.__Global.FreeAndNil(ref ParamsObj);
				SearchParams = null;
			}
			// StringIDs is sized to the total number of matches. It is filled in the order OIDs,
			// Offs, Archs, with k as the running write position. Each entry is the object's first
			// Unique Identifier attribute converted from bytes to a string.
			SBUtils.__Global.SetLength(ref StringIDs, ((OIDs == null) ? (0) : (OIDs.Length)) + ((Offs == null) ? (0) : (Offs.Length)) + ((Archs == null) ? (0) : (Archs.Length)));
			k = 0;
			if (OIDs != null)
				for (i = 0; i < OIDs.Length; i++)
				{
					StringIDs[k] = SBUtils.__Global.StringOfBytes(GetAttributeValue(1, OIDs[i], "Unique Identifier", 0)); k++;
				}

			if (Offs != null)
				for (i = 0; i < Offs.Length; i++)
				{
					StringIDs[k] = SBUtils.__Global.StringOfBytes(GetAttributeValue(0, Offs[i], "Unique Identifier", 0)); k++;
				}

			if (Archs != null)
				for (i = 0; i < Archs.Length; i++)
				{
					StringIDs[k] = SBUtils.__Global.StringOfBytes(GetAttributeValue(2, Archs[i], "Unique Identifier", 0)); k++;
				}

			// The offset shifts the remaining IDs to the front, then the array is truncated. With
			// 5 IDs and offset 2, entries 2 to 4 move to 0 to 2 and the length becomes 3. With
			// offset 7, nothing moves and the length clamps to 0.
			if (RequestOperation.OffsetItems > 0)
			{
				for (i = RequestOperation.OffsetItems; i <= ((StringIDs == null) ? (0) : (StringIDs.Length)) - 1; i++)
					StringIDs[i - RequestOperation.OffsetItems] = StringIDs[i];
				int Remaining = ((StringIDs == null) ? (0) : (StringIDs.Length)) - RequestOperation.OffsetItems;
				SBUtils.__Global.SetLength(ref StringIDs, (Remaining > 0) ? Remaining : 0);
			}
			// A maximum of 0 or less means no limit. It applies after the offset, so offset 2 and
			// maximum 2 over 5 IDs return the original third and fourth.
			if ((RequestOperation.MaximumItems > 0) && (RequestOperation.MaximumItems < ((StringIDs == null) ? (0) : (StringIDs.Length))))
				SBUtils.__Global.SetLength(ref StringIDs, RequestOperation.MaximumItems);
			// The count passed to Locate is the total number of matches before offset and maximum
			// were applied, while StringIDs holds only the trimmed page.
			Locate(0, ((OIDs == null) ? (0) : (OIDs.Length)) + ((Offs == null) ? (0) : (Offs.Length)) + ((Archs == null) ? (0) : (Archs.Length)), StringIDs, RequestOperation.UniqueID, null, null);
			Success = true;
		}


		/// <summary>
		/// Success becomes true only when every check passes and a status 0 reply is sent. A status
		/// 1 reply or a failure response leaves it false.
		/// </summary>
		protected internal override void DoCheck(TElKMIPCheckRequest RequestOperation, ref bool Success)
		{
			string ID;
			int Obj;
			short ObjType = 0;
			int Offline = 0;
			TElKMIPAttribute Attr = null;
			long ResultUsageLimits = 0L;
			int ResultCryptUsageMask = 0;
			int leaseTime = 0;
			int Decipher = 0;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlDisabled)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCheck", "Execution of the request to check for the use of a Managed Object according to values specified in the request");
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCheck", "UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCheck", "Usage Limits Count: " + SBStrUtils.__Global.IntToStr(RequestOperation.UsageLimitsCount));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCheck", "Cryptographic Usage Mask: " + SBStrUtils.__Global.IntToStr(RequestOperation.CryptographicUsageMask));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCheck", "Lease Time: " + SBStrUtils.__Global.IntToStr(RequestOperation.LeaseTime));
			}
			Success = false;
			ID = RequestOperation.UniqueIdentifier;
			// An empty identifier is replaced by FIDPlaceholder when placeholders are allowed. If
			// it is still empty afterward, the request fails with code 1.
			if ((ID == "") && FCanUseIDPlaceholder)
				ID = FIDPlaceholder;
			if (ID == "")
			{
				FailureResponse(RequestOperation.Operation, 1, "UniqueIdentifier is empty", RequestOperation.UniqueID, null);
				return;
			}
			// FindObject returns the object's index, or -1, and sets ObjType, which all later
			// attribute reads use.
			Obj = FindObject(ID, ref ObjType);
			if (Obj == -1)
			{
				FailureResponse(RequestOperation.Operation, 1, "Object not found", RequestOperation.UniqueID, null);
				return;
			}
			// Archived objects fail with code 13 before any usage comparison is made.
			if (ObjectIsArchived(ObjType, Obj))
			{
				FailureResponse(RequestOperation.Operation, 13, "Object is archived", RequestOperation.UniqueID, null);
				return;
			}
			// Only the bits from 1 through 524288 (the low 20) are compared. If the request asks
			// for any of them that the object's mask lacks, the whole requested mask is echoed
			// back. For example, a request of 12 against an object mask of 4 is missing bit 8, so
			// the result is 12.
			if (RequestOperation.CryptographicUsageMask > 0)
				try
				{
					Decipher = GetIntegerValue(GetAttributeValue(ObjType, Obj, "Cryptographic Usage Mask", 0));
					if (((1 & RequestOperation.CryptographicUsageMask) != 0) && ((1 & Decipher) == 0) || ((2 & RequestOperation.CryptographicUsageMask) != 0) && ((2 & Decipher) == 0) || ((4 & RequestOperation.CryptographicUsageMask) != 0) && ((4 & Decipher) == 0) || ((8 & RequestOperation.CryptographicUsageMask) != 0) && ((8 & Decipher) == 0) || ((16 & RequestOperation.CryptographicUsageMask) != 0) && ((16 & Decipher) == 0) || ((32 & RequestOperation.CryptographicUsageMask) != 0) && ((32 & Decipher) == 0) || ((64 & RequestOperation.CryptographicUsageMask) != 0) && ((64 & Decipher) == 0) || ((128 & RequestOperation.CryptographicUsageMask) != 0) && ((128 & Decipher) == 0) || ((256 & RequestOperation.CryptographicUsageMask) != 0) && ((256 & Decipher) == 0) || ((512 & RequestOperation.CryptographicUsageMask) != 0) && ((512 & Decipher) == 0) || ((1024 & RequestOperation.CryptographicUsageMask) != 0) && ((1024 & Decipher) == 0) || ((2048 & RequestOperation.CryptographicUsageMask) != 0) && ((2048 & Decipher) == 0) || ((4096 & RequestOperation.CryptographicUsageMask) != 0) && ((4096 & Decipher) == 0) || ((8192 & RequestOperation.CryptographicUsageMask) != 0) && ((8192 & Decipher) == 0) || ((16384 & RequestOperation.CryptographicUsageMask) != 0) && ((16384 & Decipher) == 0) || ((32768 & RequestOperation.CryptographicUsageMask) != 0) && ((32768 & Decipher) == 0) || ((65536 & RequestOperation.CryptographicUsageMask) != 0) && ((65536 & Decipher) == 0) || ((131072 & RequestOperation.CryptographicUsageMask) != 0) && ((131072 & Decipher) == 0) || ((262144 & RequestOperation.CryptographicUsageMask) != 0) && ((262144 & Decipher) == 0) || ((524288 & RequestOperation.CryptographicUsageMask) != 0) && ((524288 & Decipher) == 0))
						ResultCryptUsageMask = RequestOperation.CryptographicUsageMask;
				}
				catch (System.Exception)
				{
					// If the object's mask cannot be read, the check is treated as failed and the
					// requested mask is reported.
					ResultCryptUsageMask = RequestOperation.CryptographicUsageMask;
				}

			if (RequestOperation.UsageLimitsCount > 0)
			{
				// The check fails only when the object has a Usage Limits attribute with ULTotal
				// above 0 and ULCount below the requested count. For example, ULCount 3 against a
				// request of 5 reports 5.
				Attr = AttributeFromByteArray("Usage Limits", GetAttributeValue(ObjType, Obj, "Usage Limits", 0), 0);
				if ((Attr != null) && (Attr is TElKMIPUsageLimitsAttribute) && ((Attr as TElKMIPUsageLimitsAttribute).ULTotal > 0) && ((Attr as TElKMIPUsageLimitsAttribute).ULCount < RequestOperation.UsageLimitsCount))
					ResultUsageLimits = RequestOperation.UsageLimitsCount;
			}
			if (RequestOperation.LeaseTime > 0)
			{
				try
				{
					// The check fails only when the object's lease is positive and shorter than
					// the requested lease. For example, an object lease of 60 against a request of
					// 120 sets Offline to 120. A read error leaves Offline at 0, so the lease
					// check passes.
					leaseTime = GetIntegerValue(GetAttributeValue(ObjType, Obj, "Lease Time", 0));
					if ((leaseTime > 0) && (leaseTime < RequestOperation.LeaseTime))
						Offline = RequestOperation.LeaseTime;
				}
				catch (System.Exception)
				{
					// Ignore
				}
			}
			// Any nonzero result sends a status 1 reply carrying the failing values. Otherwise a
			// plain status 0 reply is sent.
			if ((ResultCryptUsageMask != 0) || (Offline != 0) || (ResultUsageLimits != 0))
				Check(1, ID, ResultCryptUsageMask, ResultUsageLimits, Offline, RequestOperation.UniqueID, null, null);
			else
			{
				Check(0, ID, RequestOperation.UniqueID, null, null);
				Success = true;
			}
		}

	}
}
