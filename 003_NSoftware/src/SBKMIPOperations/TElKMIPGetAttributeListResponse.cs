/*
 * Holds a KMIP Get Attribute List response batch item: a unique identifier plus a list of
 * attribute names, which it writes to and reads from a KMIP node tree and can copy from another
 * item of the same type. SaveToNode refuses to write unless IsSet passes, and LoadFromNode ends
 * with the same IsSet check. The constructor creates the name list, Clear empties it for reuse,
 * and Destroy releases it.
 */
namespace SBKMIPOperations
{

public class TElKMIPGetAttributeListResponse : TElKMIPResponseBatchItem
{
	protected internal string FUniqueIdentifier;
	
	protected internal SBStringList.TElStringList FAttributeNames;
	
	/// <summary>
	/// Only an index at or above Count is rejected, with EElKMIPError; with two names stored, index
	/// 2 throws while index 1 returns the second name.
	/// </summary>
	protected internal string GetAttributeNames(int Index)
	{
		string result = "";
		
		if (Index < FAttributeNames.Count)
			result = FAttributeNames[Index];
		else
			throw new SBKMIPConstants.EElKMIPError("List index out of bounds");
		return result;
	}
	
	protected internal int GetAttributeNamesCount()
	{
		int result = 0;
		result = FAttributeNames.Count;
		return result;
	}
	
	protected internal override void Clear()
	{
		base.Clear();
		FUniqueIdentifier = "";
		FAttributeNames.Clear();
	}
	
	public TElKMIPGetAttributeListResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base(SBKMIPCommon.__Global.SB_KMIP_OPERATION_GET_ATTRIBUTE_LIST, ResultStatus, UniqueID)
	{
		FUniqueIdentifier = UniqueIdentifier;
		FAttributeNames = new SBStringList.TElStringList();
	}
	
	public override void Destroy()
	{
		// The field goes through an object-typed temporary because a ref argument must be a
		// variable of exactly the parameter's type; the field then takes back whatever FreeAndNil
		// left in that temporary.
		object tmpObject = FAttributeNames;
		SBUtils.__Global.FreeAndNil(ref tmpObject);
		FAttributeNames = (SBStringList.TElStringList) tmpObject;
		base.Destroy();
	}
	
	public override bool IsSet()
	{
		bool result = false;
		// A failed status needs no payload, but any other status needs both a non-empty identifier
		// and at least one name. For example, a success status with an identifier set and no names
		// gives false, so SaveToNode throws.
		result = base.IsSet() && ((FResultStatus == SBKMIPCommon.__Global.SB_KMIP_STATUS_OPERATION_FAILED) || ((FUniqueIdentifier != "") && (FAttributeNames.Count > 0)));
		return result;
	}
	
	public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
	{
		int container = 0;
		int i = 0;
		
		if (!IsSet())
			throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
		base.SaveToNode(ANode);
		// The payload container is written only for statuses other than failed: the identifier
		// comes first, then one text-string node per attribute name in list order.
		if (FResultStatus != SBKMIPCommon.__Global.SB_KMIP_STATUS_OPERATION_FAILED)
		{
			container = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
			ANode[container].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, SBKMIPCommon.__Global.SB_KMIP_TYPE_TEXT_STRING, FUniqueIdentifier));
			for (i = 0; i <= FAttributeNames.Count - 1; i++)
				ANode[container].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_NAME, SBKMIPCommon.__Global.SB_KMIP_TYPE_TEXT_STRING, FAttributeNames[i]));
		}
	}
	
	public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
	{
		int i = 0;
		int cnt = 0;
		SBKMIPEncodingCommon.TElKMIPNode child = default(SBKMIPEncodingCommon.TElKMIPNode);
		
		bool dupUnique = false;
		if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
		{
			Clear();
			// A non-negative result is used as the index of the payload child; -1 skips field
			// parsing and goes straight to the IsSet check.
			cnt = BaseLoadFromNode(ANode, true);
			if (cnt > -1)
			{
				child = ANode[cnt];
				for (i = 0; i <= child.ChildNodesCount - 1; i++)
				{
					var withBlock = child[i];
					if (SBUtils.__Global.CompareContent(withBlock.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
					{
						if (dupUnique)
							SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						else
							dupUnique = true;
						// On a repeated identifier the error is reported and the later value still
						// replaces the earlier one.
						FUniqueIdentifier = withBlock.ValueAsString;
					}
					else if (SBUtils.__Global.CompareContent(withBlock.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_NAME))
					{
						AddAttributeName(withBlock.ValueAsString);
					}
					else
					{
						SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
				}
			}
			if (!IsSet())
				SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
		else
		{
			SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
	}
	
	public override void Assign(TElKMIPResponseBatchItem Source)
	{
		// The type is checked before base.Assign, so a source of the wrong type leaves this item
		// unchanged.
		if (!(Source is TElKMIPGetAttributeListResponse))
			throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
		base.Assign(Source);
		FUniqueIdentifier = ((TElKMIPGetAttributeListResponse) Source).UniqueIdentifier;
		FAttributeNames.Assign(((TElKMIPGetAttributeListResponse) Source).FAttributeNames);
	}
	
	public void RemoveAttributeName(int Index)
	{
		FAttributeNames.RemoveAt(Index);
	}
	
	public int AddAttributeName(string AttributeName)
	{
		int result = 0;
		result = FAttributeNames.Add(AttributeName);
		return result;
	}
	
	public void ClearAttributeNames()
	{
		FAttributeNames.Clear();
	}
	
	public string UniqueIdentifier
	{
		get
		{
			return FUniqueIdentifier;
		}
		set
		{
			FUniqueIdentifier = value;
		}
	}
	
	/// <summary>
	/// IndexerName exposes this indexer as AttributeNames to other .NET languages; each read goes
	/// through the bounds check in GetAttributeNames.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("AttributeNames")]
	public string this[int Index]
	{
		get
		{
			return GetAttributeNames(Index);
		}
	}
	
	public int AttributeNamesCount
	{
		get
		{
			return GetAttributeNamesCount();
		}
	}
	
}

} // SBKMIPOperations
