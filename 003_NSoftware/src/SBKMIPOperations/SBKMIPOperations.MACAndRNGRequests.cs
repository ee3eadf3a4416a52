/*
 * Builds four KMIP request batch items and converts each to and from a tree of TElKMIPNode
 * objects. Two of them carry MAC input: a unique identifier, cryptographic parameters, data, a
 * correlation value and init/final flags, and the verify variant also carries MAC data. The other
 * two are RNG requests: one carries only a requested data length, the other only a byte array.
 * Each class follows the same cycle. Clear resets it, SaveToNode refuses to write unless IsSet
 * holds, and LoadFromNode clears the object, reads the payload child found by BaseLoadFromNode,
 * then checks IsSet again. Parse problems go to ParsingError together with LiberalMode and the
 * base FLoadResult/FLoadErrorMessage fields, and Assign copies between instances of the same
 * class.
 */
using System;

namespace SBKMIPOperations
{
/// <summary>
/// Batch item whose payload holds every field as optional. An empty string, empty array, false flag
/// or null parameters object is left out when saving and stays at its Clear default when loading,
/// so such values survive a save/load round trip.
/// </summary>
public class TElKMIPMACRequest: SBKMIPOperations.TElKMIPRequestBatchItem
{
	/// <summary>
	/// An empty string here means the Unique Identifier node is not written.
	/// </summary>
	protected internal System.String FUniqueIdentifier;

	/// <summary>
	/// Owned by this object: SetCryptographicParameters, Clear and Destroy all release it, and null
	/// means the field is absent.
	/// </summary>
	protected internal SBKMIPAttributes.TElKMIPCryptographicParameters FCryptographicParameters;

	protected internal System.Byte[] FData;

	protected internal System.Byte[] FCorrelationValue;

	/// <summary>
	/// Both indicators are written only when true, so a loaded false and an absent flag cannot be
	/// told apart.
	/// </summary>
	protected internal System.Boolean FInitIndicator;

	protected internal System.Boolean FFinalIndicator;

	/// <summary>
	/// Releases any current parameters object first, then builds a new instance and calls Assign on
	/// it with Value. The field therefore never points at the caller's object, and a null Value
	/// leaves the field empty after the release.
	/// </summary>
	protected internal void SetCryptographicParameters(SBKMIPAttributes.TElKMIPCryptographicParameters Value)
	{
		if (FCryptographicParameters != null)
		{
			// The field goes through an object local because a ref argument must match the
			// parameter's declared type exactly. The cast writes back whatever FreeAndNil leaves
			// in the local.
			object obj_ = FCryptographicParameters;
			SBUtils.__Global.FreeAndNil(ref obj_);
			FCryptographicParameters = (SBKMIPAttributes.TElKMIPCryptographicParameters)obj_;
		}
		if (Value != null)
		{
			FCryptographicParameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
			FCryptographicParameters.Assign(Value);
		}
	}

	/// <summary>
	/// All byte-array setters store the result of CloneArray instead of the argument itself, so
	/// later changes to the caller's array do not go through this field directly.
	/// </summary>
	protected internal void SetData(System.Byte[] Value)
	{
		FData = SBUtils.__Global.CloneArray(Value);
	}

	protected internal void SetCorrelationValue(System.Byte[] Value)
	{
		FCorrelationValue = SBUtils.__Global.CloneArray(Value);
	}

	/// <summary>
	/// Runs base.Clear before resetting its own fields, and LoadFromNode calls it before reading,
	/// so nothing from an earlier load survives into the new one.
	/// </summary>
	protected internal override void Clear()
	{
		base.Clear();
		FUniqueIdentifier = "";
		FInitIndicator = false;
		FFinalIndicator = false;
		FData = SBUtils.__Global.EmptyArray();
		FCorrelationValue = SBUtils.__Global.EmptyArray();
		if (FCryptographicParameters != null)
		{
			object obj_ = FCryptographicParameters;
			SBUtils.__Global.FreeAndNil(ref obj_);
			FCryptographicParameters = (SBKMIPAttributes.TElKMIPCryptographicParameters)obj_;
		}
	}

	/// <summary>
	/// Passes the fixed code 35 and the optional UniqueID to the base constructor. The parameters
	/// object starts as null because it is created only on demand by SetCryptographicParameters or
	/// LoadFromNode.
	/// </summary>
	public TElKMIPMACRequest(System.String UniqueIdentifier = "", System.Byte[] UniqueID = null):
		base(35, UniqueID)
	{
		FCryptographicParameters = null;
		FInitIndicator = false;
		FFinalIndicator = false;
		FData = SBUtils.__Global.EmptyArray();
		FCorrelationValue = SBUtils.__Global.EmptyArray();
		FUniqueIdentifier = UniqueIdentifier;
	}

	/// <summary>
	/// Releases the owned parameters object before base.Destroy runs.
	/// </summary>
	public override void Destroy()
	{
		if (FCryptographicParameters != null)
		{
			object obj_ = FCryptographicParameters;
			SBUtils.__Global.FreeAndNil(ref obj_);
			FCryptographicParameters = (SBKMIPAttributes.TElKMIPCryptographicParameters)obj_;
		}
		base.Destroy();
	}

	/// <summary>
	/// Adds no check of its own, so a request with every payload field empty still counts as set
	/// whenever the base item does.
	/// </summary>
	public override System.Boolean IsSet()
	{
		System.Boolean Result = base.IsSet();
		return Result;
	}

	/// <summary>
	/// Writes the base item content into ANode first, then appends a Request Payload child and
	/// fills it in a fixed order: identifier, parameters, data, correlation value, init flag, final
	/// flag.
	/// </summary>
	public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
	{
		// Saving an incomplete item throws instead of producing a partial node.
		if (!IsSet())
		{
			throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
		}
		base.SaveToNode(ANode);
		// AddChildNode returns the index of the new child, and every payload field is added
		// beneath ANode[req].
		System.Int32 req = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
		if (FUniqueIdentifier != "")
		{
			ANode[req].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, FUniqueIdentifier));
		}
		if (FCryptographicParameters != null)
		{
			// AddChildNode(null) appends an empty slot and returns its index. The parameters
			// object then writes itself into that slot, so it appears as a nested child of the
			// payload.
			FCryptographicParameters.SaveToNode(ANode[req][ANode[req].AddChildNode(null)], false);
		}
		// Treats a null array as length 0, so null and empty data both skip the Data node.
		if ((FData != null ? ((FData != null) ? ((Array)FData).Length : 0) : 0) > 0)
		{
			ANode[req].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA, 8, FData));
		}
		if ((FCorrelationValue != null ? ((FCorrelationValue != null) ? ((Array)FCorrelationValue).Length : 0) : 0) > 0)
		{
			ANode[req].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE, 8, FCorrelationValue));
		}
		if (FInitIndicator)
		{
			ANode[req].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INIT_INDICATOR, FInitIndicator));
		}
		if (FFinalIndicator)
		{
			ANode[req].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FINAL_INDICATOR, FFinalIndicator));
		}
	}

	/// <summary>
	/// Decodes a Batch Item node. Any other tag is reported as "Wrong Tag Name", and in that case
	/// the object is not cleared.
	/// </summary>
	public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, System.Boolean LiberalMode = true)
	{
		TElKMIPMACRequest _self = this;
		System.Int32 index, i;
		System.Boolean FoundUniqueIdentifier = false;
		System.Boolean FoundCryptographicParameters = false;
		System.Boolean FoundData = false;
		System.Boolean FoundCorrelationValue = false;
		System.Boolean FoundInitIndicator = false;
		System.Boolean FoundFinalIndicator = false;
		if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
		{
			Clear();
			// The result is the index of the payload child inside ANode. A result of -1 or less
			// skips field parsing and reports "Invalid Batch Item".
			i = _self.BaseLoadFromNode(ANode, true);
			if (i > -1)
			{
				SBKMIPEncodingCommon.TElKMIPNode item = ANode[i];
				// Walks the payload children from 0 to ChildNodesCount-1. With three children,
				// last starts at 2, is raised to 3, and index takes the values 0, 1 and 2. With
				// zero children, last is -1, the index <= last test fails and the loop never runs.
				var last = item.ChildNodesCount - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if (SBUtils.__Global.CompareContent(item[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							// The Found flags track whether a tag was already seen, not whether a
							// value was non-default, so a second occurrence is reported even if
							// the first held an empty value. When ParsingError returns instead of
							// throwing, the later value overwrites the earlier one.
							if (FoundUniqueIdentifier)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FoundUniqueIdentifier = true;
							}
							FUniqueIdentifier = item[index].ValueAsString;
						}
						else if (SBUtils.__Global.CompareContent(item[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS))
						{
							if (FoundCryptographicParameters)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FoundCryptographicParameters = true;
							}
							// A fresh parameters object is created for each Cryptographic
							// Parameters node, including a duplicate one.
							FCryptographicParameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
							try
							{
								FCryptographicParameters.LoadFromNode(item[index], false);
							}
							catch (System.Exception)
							{
								object obj_ = FCryptographicParameters;
								SBUtils.__Global.FreeAndNil(ref obj_);
								FCryptographicParameters = (SBKMIPAttributes.TElKMIPCryptographicParameters)obj_;
								SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsInvalidMessage, "Invalid Cryptographic Parameters", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else if (SBUtils.__Global.CompareContent(item[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA))
						{
							if (FoundData)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FoundData = true;
							}
							FData = item[index].ValueAsByteArray;
						}
						else if (SBUtils.__Global.CompareContent(item[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE))
						{
							if (FoundCorrelationValue)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FoundCorrelationValue = true;
							}
							FCorrelationValue = item[index].ValueAsByteArray;
						}
						else if (SBUtils.__Global.CompareContent(item[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INIT_INDICATOR))
						{
							if (FoundInitIndicator)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FoundInitIndicator = true;
							}
							FInitIndicator = item[index].ValueAsBoolean;
						}
						else if (SBUtils.__Global.CompareContent(item[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FINAL_INDICATOR))
						{
							if (FoundFinalIndicator)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FoundFinalIndicator = true;
							}
							FFinalIndicator = item[index].ValueAsBoolean;
						}
						else
						{
							// Any tag not matched above goes to ParsingError as an unknown field,
							// and the loop goes on to the next child.
							SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsUnknownField, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
						index = index + 1;
					} while (index != last);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsInvalidMessage, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			// Runs after parsing, and also after a failed payload lookup, so an item that is
			// incomplete at the base level is reported even when every payload field parsed.
			if (!IsSet())
			{
				SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsInvalidMessage, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}
		else
		{
			SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsInvalidMessage, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
	}

	/// <summary>
	/// Copies another MAC request. Any other batch-item type throws "Invalid type cast", and so
	/// does a null Source, because a null reference never passes an is test.
	/// </summary>
	public override void Assign(TElKMIPRequestBatchItem Source)
	{
		TElKMIPMACRequest _self = this;
		if (!(Source is TElKMIPMACRequest))
		{
			throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
		}
		base.Assign(Source);
		FUniqueIdentifier = (Source as TElKMIPMACRequest).UniqueIdentifier;
		// Goes through the setters so that arrays are passed through CloneArray and the parameters
		// object is rebuilt, not shared with Source.
		_self.SetData((Source as TElKMIPMACRequest).Data);
		_self.SetCorrelationValue((Source as TElKMIPMACRequest).CorrelationValue);
		FInitIndicator = (Source as TElKMIPMACRequest).InitIndicator;
		FFinalIndicator = (Source as TElKMIPMACRequest).FinalIndicator;
		_self.SetCryptographicParameters((Source as TElKMIPMACRequest).CryptographicParameters);
	}

	/// <summary>
	/// The setter stores the string as given, with no copy or check.
	/// </summary>
	public System.String UniqueIdentifier
	{
		get { return FUniqueIdentifier; }
		set { FUniqueIdentifier = value; }
	}

	public SBKMIPAttributes.TElKMIPCryptographicParameters CryptographicParameters
	{
		get { return FCryptographicParameters; }
		set
		{
			TElKMIPMACRequest _self = this;
			_self.SetCryptographicParameters(value);
		}
	}

	/// <summary>
	/// The getter returns the stored array reference itself, while the setter stores the result of
	/// CloneArray.
	/// </summary>
	public System.Byte[] Data
	{
		get { return FData; }
		set
		{
			TElKMIPMACRequest _self = this;
			_self.SetData(value);
		}
	}

	public System.Byte[] CorrelationValue
	{
		get { return FCorrelationValue; }
		set
		{
			TElKMIPMACRequest _self = this;
			_self.SetCorrelationValue(value);
		}
	}

	public System.Boolean InitIndicator
	{
		get { return FInitIndicator; }
		set { FInitIndicator = value; }
	}

	public System.Boolean FinalIndicator
	{
		get { return FFinalIndicator; }
		set { FFinalIndicator = value; }
	}
}

/// <summary>
/// Batch item with the same optional-field layout, save order and load rules as the MAC request,
/// plus a MAC Data field. It passes code 36 to the base constructor.
/// </summary>
public class TElKMIPMACVerifyRequest: SBKMIPOperations.TElKMIPRequestBatchItem
{
	protected internal System.String FUniqueIdentifier;

	protected internal SBKMIPAttributes.TElKMIPCryptographicParameters FCryptographicParameters;

	protected internal System.Byte[] FData;

	/// <summary>
	/// Byte array written as its own MAC Data node after Data and before the correlation value. An
	/// empty or null array is omitted.
	/// </summary>
	protected internal System.Byte[] FMacData;

	protected internal System.Byte[] FCorrelationValue;

	protected internal System.Boolean FInitIndicator;

	protected internal System.Boolean FFinalIndicator;

	protected internal void SetCryptographicParameters(SBKMIPAttributes.TElKMIPCryptographicParameters Value)
	{
		if (FCryptographicParameters != null)
		{
			object obj_ = FCryptographicParameters;
			SBUtils.__Global.FreeAndNil(ref obj_);
			FCryptographicParameters = (SBKMIPAttributes.TElKMIPCryptographicParameters)obj_;
		}
		if (Value != null)
		{
			FCryptographicParameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
			FCryptographicParameters.Assign(Value);
		}
	}

	protected internal void SetData(System.Byte[] Value)
	{
		FData = SBUtils.__Global.CloneArray(Value);
	}

	/// <summary>
	/// Stores the result of CloneArray for Value, the same way the other byte setters do.
	/// </summary>
	protected internal void SetMacData(System.Byte[] Value)
	{
		FMacData = SBUtils.__Global.CloneArray(Value);
	}

	protected internal void SetCorrelationValue(System.Byte[] Value)
	{
		FCorrelationValue = SBUtils.__Global.CloneArray(Value);
	}

	/// <summary>
	/// Also resets MacData to an empty array, so a load that finds no MAC Data node leaves it empty
	/// instead of keeping an older value.
	/// </summary>
	protected internal override void Clear()
	{
		base.Clear();
		FUniqueIdentifier = "";
		FInitIndicator = false;
		FFinalIndicator = false;
		FData = SBUtils.__Global.EmptyArray();
		FMacData = SBUtils.__Global.EmptyArray();
		FCorrelationValue = SBUtils.__Global.EmptyArray();
		if (FCryptographicParameters != null)
		{
			object obj_ = FCryptographicParameters;
			SBUtils.__Global.FreeAndNil(ref obj_);
			FCryptographicParameters = (SBKMIPAttributes.TElKMIPCryptographicParameters)obj_;
		}
	}

	/// <summary>
	/// Every array field starts empty and the parameters object starts as null, so a new instance
	/// saves only the fields the caller sets.
	/// </summary>
	public TElKMIPMACVerifyRequest(System.String UniqueIdentifier = "", System.Byte[] UniqueID = null):
		base(36, UniqueID)
	{
		FCryptographicParameters = null;
		FInitIndicator = false;
		FFinalIndicator = false;
		FData = SBUtils.__Global.EmptyArray();
		FMacData = SBUtils.__Global.EmptyArray();
		FCorrelationValue = SBUtils.__Global.EmptyArray();
		FUniqueIdentifier = UniqueIdentifier;
	}

	public override void Destroy()
	{
		if (FCryptographicParameters != null)
		{
			object obj_ = FCryptographicParameters;
			SBUtils.__Global.FreeAndNil(ref obj_);
			FCryptographicParameters = (SBKMIPAttributes.TElKMIPCryptographicParameters)obj_;
		}
		base.Destroy();
	}

	/// <summary>
	/// Like the MAC request, this adds no checks beyond base.IsSet, so it does not require Data or
	/// MacData.
	/// </summary>
	public override System.Boolean IsSet()
	{
		System.Boolean Result = base.IsSet();
		return Result;
	}

	/// <summary>
	/// Same payload layout as the MAC request, with the MAC Data node placed between Data and
	/// Correlation Value.
	/// </summary>
	public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
	{
		if (!IsSet())
		{
			throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
		}
		base.SaveToNode(ANode);
		System.Int32 req = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
		if (FUniqueIdentifier != "")
		{
			ANode[req].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, FUniqueIdentifier));
		}
		if (FCryptographicParameters != null)
		{
			// Appends an empty child and lets the parameters object fill it, so the parameters sit
			// nested inside the payload.
			FCryptographicParameters.SaveToNode(ANode[req][ANode[req].AddChildNode(null)], false);
		}
		if ((FData != null ? ((FData != null) ? ((Array)FData).Length : 0) : 0) > 0)
		{
			ANode[req].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA, 8, FData));
		}
		if ((FMacData != null ? ((FMacData != null) ? ((Array)FMacData).Length : 0) : 0) > 0)
		{
			ANode[req].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MAC_DATA, 8, FMacData));
		}
		if ((FCorrelationValue != null ? ((FCorrelationValue != null) ? ((Array)FCorrelationValue).Length : 0) : 0) > 0)
		{
			ANode[req].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE, 8, FCorrelationValue));
		}
		if (FInitIndicator)
		{
			ANode[req].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INIT_INDICATOR, FInitIndicator));
		}
		if (FFinalIndicator)
		{
			ANode[req].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FINAL_INDICATOR, FFinalIndicator));
		}
	}

	/// <summary>
	/// Same parsing rules as the MAC request: clear first, report duplicates while keeping the last
	/// value, report unknown tags, then check IsSet.
	/// </summary>
	public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, System.Boolean LiberalMode = true)
	{
		TElKMIPMACVerifyRequest _self = this;
		System.Int32 index, i;
		System.Boolean FoundUniqueIdentifier = false;
		System.Boolean FoundCryptographicParameters = false;
		System.Boolean FoundData = false;
		System.Boolean FoundMacData = false;
		System.Boolean FoundCorrelationValue = false;
		System.Boolean FoundInitIndicator = false;
		System.Boolean FoundFinalIndicator = false;
		if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
		{
			Clear();
			i = _self.BaseLoadFromNode(ANode, true);
			if (i > -1)
			{
				SBKMIPEncodingCommon.TElKMIPNode item = ANode[i];
				var last = item.ChildNodesCount - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if (SBUtils.__Global.CompareContent(item[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							if (FoundUniqueIdentifier)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FoundUniqueIdentifier = true;
							}
							FUniqueIdentifier = item[index].ValueAsString;
						}
						else if (SBUtils.__Global.CompareContent(item[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS))
						{
							if (FoundCryptographicParameters)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FoundCryptographicParameters = true;
							}
							FCryptographicParameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
							try
							{
								FCryptographicParameters.LoadFromNode(item[index], false);
							}
							catch (System.Exception)
							{
								object obj_ = FCryptographicParameters;
								SBUtils.__Global.FreeAndNil(ref obj_);
								FCryptographicParameters = (SBKMIPAttributes.TElKMIPCryptographicParameters)obj_;
								SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsInvalidMessage, "Invalid Cryptographic Parameters", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else if (SBUtils.__Global.CompareContent(item[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA))
						{
							if (FoundData)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FoundData = true;
							}
							FData = item[index].ValueAsByteArray;
						}
						else if (SBUtils.__Global.CompareContent(item[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MAC_DATA))
						{
							// MAC Data follows the same duplicate rule as the other fields:
							// reported once seen, but still overwritten by the later occurrence.
							if (FoundMacData)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FoundMacData = true;
							}
							FMacData = item[index].ValueAsByteArray;
						}
						else if (SBUtils.__Global.CompareContent(item[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE))
						{
							if (FoundCorrelationValue)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FoundCorrelationValue = true;
							}
							FCorrelationValue = item[index].ValueAsByteArray;
						}
						else if (SBUtils.__Global.CompareContent(item[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INIT_INDICATOR))
						{
							if (FoundInitIndicator)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FoundInitIndicator = true;
							}
							FInitIndicator = item[index].ValueAsBoolean;
						}
						else if (SBUtils.__Global.CompareContent(item[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FINAL_INDICATOR))
						{
							if (FoundFinalIndicator)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FoundFinalIndicator = true;
							}
							FFinalIndicator = item[index].ValueAsBoolean;
						}
						else
						{
							SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsUnknownField, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
						index = index + 1;
					} while (index != last);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsInvalidMessage, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			if (!IsSet())
			{
				SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsInvalidMessage, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}
		else
		{
			SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsInvalidMessage, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
	}

	/// <summary>
	/// Copies every field, including MacData, through the setters. A Source of a different type, or
	/// null, throws before base.Assign runs.
	/// </summary>
	public override void Assign(TElKMIPRequestBatchItem Source)
	{
		TElKMIPMACVerifyRequest _self = this;
		if (!(Source is TElKMIPMACVerifyRequest))
		{
			throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
		}
		base.Assign(Source);
		FUniqueIdentifier = (Source as TElKMIPMACVerifyRequest).UniqueIdentifier;
		_self.SetData((Source as TElKMIPMACVerifyRequest).Data);
		_self.SetMacData((Source as TElKMIPMACVerifyRequest).MacData);
		_self.SetCorrelationValue((Source as TElKMIPMACVerifyRequest).CorrelationValue);
		FInitIndicator = (Source as TElKMIPMACVerifyRequest).InitIndicator;
		FFinalIndicator = (Source as TElKMIPMACVerifyRequest).FinalIndicator;
		_self.SetCryptographicParameters((Source as TElKMIPMACVerifyRequest).CryptographicParameters);
	}

	public System.String UniqueIdentifier
	{
		get { return FUniqueIdentifier; }
		set { FUniqueIdentifier = value; }
	}

	public SBKMIPAttributes.TElKMIPCryptographicParameters CryptographicParameters
	{
		get { return FCryptographicParameters; }
		set
		{
			TElKMIPMACVerifyRequest _self = this;
			_self.SetCryptographicParameters(value);
		}
	}

	public System.Byte[] Data
	{
		get { return FData; }
		set
		{
			TElKMIPMACVerifyRequest _self = this;
			_self.SetData(value);
		}
	}

	/// <summary>
	/// The getter returns the stored array itself, not a copy.
	/// </summary>
	public System.Byte[] MacData
	{
		get { return FMacData; }
		set
		{
			TElKMIPMACVerifyRequest _self = this;
			_self.SetMacData(value);
		}
	}

	public System.Byte[] CorrelationValue
	{
		get { return FCorrelationValue; }
		set
		{
			TElKMIPMACVerifyRequest _self = this;
			_self.SetCorrelationValue(value);
		}
	}

	public System.Boolean InitIndicator
	{
		get { return FInitIndicator; }
		set { FInitIndicator = value; }
	}

	public System.Boolean FinalIndicator
	{
		get { return FFinalIndicator; }
		set { FFinalIndicator = value; }
	}
}

/// <summary>
/// Batch item whose payload is one Data Length integer. It passes code 37 to the base constructor.
/// </summary>
public class TElKMIPRNGRetrieveRequest: SBKMIPOperations.TElKMIPRequestBatchItem
{
	/// <summary>
	/// The requested length. IsSet accepts only values above zero.
	/// </summary>
	protected internal System.Int32 FDataLength;

	protected internal override void Clear()
	{
		base.Clear();
		FDataLength = 0;
	}

	/// <summary>
	/// With the default DataLength of 0 the item is not yet set, so SaveToNode throws until a
	/// positive length is assigned.
	/// </summary>
	public TElKMIPRNGRetrieveRequest(System.Int32 DataLength = 0, System.Byte[] UniqueID = null):
		base(37, UniqueID)
	{
		FDataLength = DataLength;
	}

	/// <summary>
	/// Requires a strictly positive length. Both 0 and negative values make the item invalid.
	/// </summary>
	public override System.Boolean IsSet()
	{
		System.Boolean Result = base.IsSet() && FDataLength > 0;
		return Result;
	}

	public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
	{
		if (!IsSet())
		{
			throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
		}
		base.SaveToNode(ANode);
		System.Int32 req = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
		// The Data Length node is always written, because IsSet has already ensured the value is
		// positive.
		ANode[req].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA_LENGTH, 2, FDataLength, null));
	}

	/// <summary>
	/// Accepts only Data Length children and reports any other tag as unknown.
	/// </summary>
	public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, System.Boolean LiberalMode = true)
	{
		TElKMIPRNGRetrieveRequest _self = this;
		System.Int32 index, i;
		System.Boolean FoundDataLength = false;
		if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
		{
			Clear();
			i = _self.BaseLoadFromNode(ANode, true);
			if (i > -1)
			{
				SBKMIPEncodingCommon.TElKMIPNode item = ANode[i];
				var last = item.ChildNodesCount - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if (SBUtils.__Global.CompareContent(item[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA_LENGTH))
						{
							if (FoundDataLength)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FoundDataLength = true;
							}
							// A duplicate Data Length is reported, yet its value replaces the
							// first one whenever ParsingError returns.
							FDataLength = item[index].ValueAsInteger;
						}
						else
						{
							SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsUnknownField, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
						index = index + 1;
					} while (index != last);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsInvalidMessage, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			// A missing Data Length leaves the Clear value of 0, so this check reports it as
			// "Invalid Batch Item". A non-positive value is reported the same way.
			if (!IsSet())
			{
				SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsInvalidMessage, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}
		else
		{
			SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsInvalidMessage, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
	}

	/// <summary>
	/// Copies the length after base.Assign. Source must be this exact family of type, and a null
	/// Source throws.
	/// </summary>
	public override void Assign(TElKMIPRequestBatchItem Source)
	{
		if (!(Source is TElKMIPRNGRetrieveRequest))
		{
			throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
		}
		base.Assign(Source);
		FDataLength = (Source as TElKMIPRNGRetrieveRequest).DataLength;
	}

	/// <summary>
	/// The setter does no range check; an invalid value is caught only by IsSet when saving or
	/// loading.
	/// </summary>
	public System.Int32 DataLength
	{
		get { return FDataLength; }
		set { FDataLength = value; }
	}
}

/// <summary>
/// Batch item whose payload is a single Data byte array, which must be non-empty. It passes code 38
/// to the base constructor.
/// </summary>
public class TElKMIPRNGSeedRequest: SBKMIPOperations.TElKMIPRequestBatchItem
{
	protected internal System.Byte[] FData;

	/// <summary>
	/// Stores the result of CloneArray for Value, the same way as the MAC request setters.
	/// </summary>
	protected internal void SetData(System.Byte[] Value)
	{
		FData = SBUtils.__Global.CloneArray(Value);
	}

	protected internal override void Clear()
	{
		base.Clear();
		FData = SBUtils.__Global.EmptyArray();
	}

	/// <summary>
	/// Runs the constructor argument through CloneArray. With the default null argument, IsSet
	/// stays false until non-empty data is assigned.
	/// </summary>
	public TElKMIPRNGSeedRequest(System.Byte[] Data = null, System.Byte[] UniqueID = null):
		base(38, UniqueID)
	{
		FData = SBUtils.__Global.CloneArray(Data);
	}

	/// <summary>
	/// Counts null as length 0, so both null and empty data make the item unset.
	/// </summary>
	public override System.Boolean IsSet()
	{
		System.Boolean Result = base.IsSet() && (FData != null ? ((FData != null) ? ((Array)FData).Length : 0) : 0) > 0;
		return Result;
	}

	public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
	{
		if (!IsSet())
		{
			throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
		}
		base.SaveToNode(ANode);
		System.Int32 req = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
		// Data is written on every save, unlike the optional Data field of the MAC requests,
		// because IsSet guarantees it is non-empty.
		ANode[req].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA, 8, FData));
	}

	/// <summary>
	/// Reads only Data children. After the loop, IsSet reports an item whose Data is missing or
	/// empty.
	/// </summary>
	public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, System.Boolean LiberalMode = true)
	{
		TElKMIPRNGSeedRequest _self = this;
		System.Int32 index, i;
		System.Boolean FoundData = false;
		if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
		{
			Clear();
			i = _self.BaseLoadFromNode(ANode, true);
			if (i > -1)
			{
				SBKMIPEncodingCommon.TElKMIPNode item = ANode[i];
				var last = item.ChildNodesCount - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if (SBUtils.__Global.CompareContent(item[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA))
						{
							if (FoundData)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsDuplicateField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FoundData = true;
							}
							// The array is taken from the node as it is, not passed through
							// SetData, and a duplicate overwrites the earlier one when
							// ParsingError returns.
							FData = item[index].ValueAsByteArray;
						}
						else
						{
							SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsUnknownField, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
						index = index + 1;
					} while (index != last);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsInvalidMessage, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			if (!IsSet())
			{
				SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsInvalidMessage, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}
		else
		{
			SBKMIPCommon.__Global.ParsingError(SBKMIPEnumerations.TElKMIPResultStatus.rsInvalidMessage, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
	}

	/// <summary>
	/// Copies Data through SetData after base.Assign. A null Source, or any other request type,
	/// throws "Invalid type cast".
	/// </summary>
	public override void Assign(TElKMIPRequestBatchItem Source)
	{
		TElKMIPRNGSeedRequest _self = this;
		if (!(Source is TElKMIPRNGSeedRequest))
		{
			throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
		}
		base.Assign(Source);
		_self.SetData((Source as TElKMIPRNGSeedRequest).Data);
	}

	/// <summary>
	/// The getter returns the stored array reference, and the setter stores the result of
	/// CloneArray.
	/// </summary>
	public System.Byte[] Data
	{
		get { return FData; }
		set
		{
			TElKMIPRNGSeedRequest _self = this;
			_self.SetData(value);
		}
	}
}

}
