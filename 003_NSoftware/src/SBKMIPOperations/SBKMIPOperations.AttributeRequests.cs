#pragma warning disable 1591, 1573
namespace SBKMIPOperations {
using System;
using SBUtils;
using SBStringList;
using SBKMIPCommon;
using SBKMIPConstants;
using SBKMIPTypes;
using SBKMIPAttributes;
using SBKMIPEncodingCommon;
#pragma warning disable 219

/// <summary>
/// Request for reading selected attributes of one stored object. The payload holds an optional
/// unique identifier and zero or more attribute names.
/// </summary>
public class TElKMIPGetAttributesRequest : SBKMIPOperations.TElKMIPRequestBatchItem {
	#region Fields
	protected internal string FUniqueIdentifier;
	protected internal SBStringList.TElStringList FAttributeNames;

	#endregion
	#region Property Access Methods

	protected internal string GetAttributeNames(int Index){
		string Result;
		// Only the upper bound is checked here. An index at or past Count throws with a list-index
		// message.
		if (Index < FAttributeNames.Count) Result = FAttributeNames[Index];
		else throw new SBKMIPConstants.EElKMIPError("List index out of bounds");
		return Result;
	}

	protected internal int GetAttributeNamesCount(){
		int Result = FAttributeNames.Count;
		return Result;
	}

	#endregion

	protected internal override void Clear(){
		TElKMIPGetAttributesRequest t1;
		base.Clear();
		t1 = this;
		FUniqueIdentifier = "";
		(t1).ClearAttributeNames();
	} // Clear

	/// <summary>
	/// Creates new class instance with specified properties.
	/// </summary>
	/// <param name="UniqueIdentifier">Unique identifier.</param>
	/// <param name="UniqueID">Unique batch item ID.</param>
	public TElKMIPGetAttributesRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : 
			base(11, UniqueID) {
		FUniqueIdentifier = UniqueIdentifier;
		FAttributeNames = new SBStringList.TElStringList();
	} // Create

	/// <summary>
	/// Releases all resources associated with class instance.
	/// </summary>
	public override void Destroy() {
		// The name list is freed through a reference so the field ends up null after Destroy.
		object o_t1 = FAttributeNames;
		SBUtils.__Global.FreeAndNil(ref o_t1);
		FAttributeNames = (SBStringList.TElStringList) o_t1;
		base.Destroy();
	} // Destroy

	/// <summary>
	/// Returns true if object has correct field values set. False otherwise.
	/// </summary>
	public override bool IsSet() {
		bool Result = base.IsSet();
		return Result;
	} // IsSet

	/// <summary>
	/// Performs saving of the current class instance to the node specified.
	/// </summary>
	/// <param name="ANode">Node to save request to.</param>
	public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode) {
		int i;
		int Node;
		// Saving refuses an incomplete request by throwing, whereas loading one only reports a
		// parsing error.
		if (!IsSet()) throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
		base.SaveToNode(ANode);
		Node = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(
			SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
		// An empty identifier is left out of the message rather than written as an empty text
		// value. On load, a missing identifier leaves the field as "" after Clear.
		if (FUniqueIdentifier != "")
			ANode[Node].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(
				SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, 
				FUniqueIdentifier));
		// Names are written in list order, one attribute-name node each. An empty list writes a
		// payload that holds only the optional identifier.
		for (i = 0; i <= (FAttributeNames.Count - 1); i++)
			ANode[Node].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.
				SB_KMIP_TAG_ATTRIBUTE_NAME, 7, 
				FAttributeNames[i]));
	} // SaveToNode

	/// <summary>
	/// Loads object properties from the node specified.
	/// </summary>
	/// <param name="ANode">Node from which the properties should be saved</param>
	/// <param name="LiberalMode">Loading mode to use.</param>
	public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true) {
		TElKMIPGetAttributesRequest t1;
		int i;
		int Node;
		SBKMIPEncodingCommon.TElKMIPNode PayloadNode;
		bool HasUID = false;
		t1 = this;
		if (SBUtils.__Global.CompareContent(ANode.TagName,
			SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
		{
			// Clear runs before anything is read, so fields from an earlier load or from the
			// constructor never mix with the loaded values.
			Clear();

			// A value of -1 means no request payload was found. Otherwise the value is the index
			// of the payload child within ANode.
			Node = t1.BaseLoadFromNode(ANode, true);
			if (Node > -1) {
				PayloadNode = ANode[Node];
				{
					for (i = 0; i <= (PayloadNode.ChildNodesCount - 1); i++)
					{
						if (SBUtils.__Global.CompareContent(PayloadNode[i].TagName,
							SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							// A repeated unique identifier is reported as a duplicate, and the
							// later value overwrites the earlier one. Whether ParsingError stops
							// the load depends on LiberalMode.
							if (HasUID) SBKMIPCommon.__Global.ParsingError(3,
								"Message contains duplicate fields", LiberalMode, ref FLoadResult, 
								ref FLoadErrorMessage);
							else HasUID = true;
							FUniqueIdentifier = PayloadNode[i].ValueAsString;
						} else if (SBUtils.__Global.CompareContent(PayloadNode[i].TagName,
							SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_NAME))
						{
							// Attribute names may repeat. Each occurrence is appended in message
							// order, and duplicates are not reported.
							t1.AddAttributeName(PayloadNode[i].ValueAsString);
						} else SBKMIPCommon.__Global.ParsingError(2,
							"Message contains unknown field(s)", LiberalMode, ref FLoadResult, 
							ref FLoadErrorMessage);
					} // for
				}
			} else SBKMIPCommon.__Global.ParsingError(5,
				"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);

			// IsSet is checked again after parsing, so a payload that loads without per-field
			// errors can still be rejected as a whole.
			if (!IsSet()) SBKMIPCommon.__Global.ParsingError(5,
				"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		} // if
		else SBKMIPCommon.__Global.ParsingError(5,
			"Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
	} // LoadFromNode

	/// <summary>
	/// Creates new class instance with copy of properties and fields of the source class instance.
	/// </summary>
	/// <param name="Source">Source class instance.</param>
	public override void Assign(TElKMIPRequestBatchItem Source) {
		// Assign accepts only a source of the same request class. Any other batch item type throws
		// before anything is copied.
		if (!(Source is TElKMIPGetAttributesRequest)) throw new SBKMIPConstants.EElKMIPError(
			"Invalid type cast");
		base.Assign(Source);
		FUniqueIdentifier = ((TElKMIPGetAttributesRequest)Source).UniqueIdentifier;
		// The names are copied into this request's own list, so later changes to the source list
		// do not affect this request.
		FAttributeNames.Assign(((TElKMIPGetAttributesRequest)Source).FAttributeNames);
	} // Assign

	/// <summary>
	/// Removes attribute name from the attribute names list specified.
	/// </summary>
	/// <param name="Index">Index of attribute name to remove.</param>
	public void RemoveAttributeName(int Index) {
		FAttributeNames.RemoveAt(Index);
	} // RemoveAttributeName
	
	/// <summary>
	/// Adds attribute name to the attribute names list specified.
	/// </summary>
	/// <param name="AttributeName">Attribute name to add.</param>
	public int AddAttributeName(string AttributeName) {
		int Result = FAttributeNames.Add(AttributeName);
		return Result;
	} // AddAttributeName

	/// <summary>
	/// Removes all names from the attribute names list.
	/// </summary>
	public void ClearAttributeNames() {
		FAttributeNames.Clear();
	} // ClearAttributeNames

	/// <summary>
	/// Unique identifier.
	/// </summary>
	public string UniqueIdentifier {
		get { return FUniqueIdentifier; }
		set { FUniqueIdentifier = value; }
	}

	/// <summary>
	/// Array of attribute names.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("AttributeNames")]
	public string this[int Index] { 
		get { 
			TElKMIPGetAttributesRequest t1 = this;
			return t1.GetAttributeNames(Index); 
		} 
	}

	/// <summary>
	/// Number of elements in the attribute names array.
	/// </summary>
	public int AttributeNamesCount { 
		get { 
			TElKMIPGetAttributesRequest t1 = this;
			return t1.GetAttributeNamesCount(); 
		} 
	}
}

/// <summary>
/// Request for listing the attribute names of one stored object. The payload carries only an
/// optional unique identifier.
/// </summary>
public class TElKMIPGetAttributeListRequest : SBKMIPOperations.TElKMIPRequestBatchItem {
	#region Fields
	protected internal string FUniqueIdentifier;

	#endregion
	#region Property Access Methods

	#endregion

	protected internal override void Clear(){
		base.Clear();
		FUniqueIdentifier = "";
	} // Clear

	/// <summary>
	/// Creates new class instance with specified properties.
	/// </summary>
	/// <param name="UniqueIdentifier">Unique identifier.</param>
	/// <param name="UniqueID">Unique batch item ID.</param>
	public TElKMIPGetAttributeListRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : 
			base(12, UniqueID) {
		FUniqueIdentifier = UniqueIdentifier;
	} // Create

	/// <summary>
	/// Returns true if object has correct field values set. False otherwise.
	/// </summary>
	public override bool IsSet() {
		bool Result = base.IsSet();
		return Result;
	} // IsSet

	/// <summary>
	/// Performs saving of the current class instance to the node specified.
	/// </summary>
	/// <param name="ANode">Node to save request to.</param>
	public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode) {
		int Node;
		if (!IsSet()) throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
		base.SaveToNode(ANode);
		Node = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(
			SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
		if (FUniqueIdentifier != "")
			ANode[Node].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(
				SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, 
				FUniqueIdentifier));
	} // SaveToNode

	/// <summary>
	/// Loads object properties from the node specified.
	/// </summary>
	/// <param name="ANode">Node from which the properties should be saved</param>
	/// <param name="LiberalMode">Loading mode to use.</param>
	public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true) {
		TElKMIPGetAttributeListRequest t1;
		int i;
		int Node;
		SBKMIPEncodingCommon.TElKMIPNode PayloadNode;
		bool HasUID = false;
		t1 = this;
		if (SBUtils.__Global.CompareContent(ANode.TagName,
			SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
		{
			Clear();

			Node = t1.BaseLoadFromNode(ANode, true);
			if (Node > -1) {
				PayloadNode = ANode[Node];
				{
					for (i = 0; i <= (PayloadNode.ChildNodesCount - 1); i++)
					{
						if (SBUtils.__Global.CompareContent(PayloadNode[i].TagName,
							SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							// A repeated unique identifier is reported as a duplicate, and the
							// later value wins. Every other child tag is reported as unknown.
							if (HasUID) SBKMIPCommon.__Global.ParsingError(3,
								"Message contains duplicate fields", LiberalMode, ref FLoadResult, 
								ref FLoadErrorMessage);
							else HasUID = true;
							FUniqueIdentifier = PayloadNode[i].ValueAsString;
						} else SBKMIPCommon.__Global.ParsingError(2,
							"Message contains unknown field(s)", LiberalMode, ref FLoadResult, 
							ref FLoadErrorMessage);
					} // for
				}
			} else SBKMIPCommon.__Global.ParsingError(5,
				"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);

			if (!IsSet()) SBKMIPCommon.__Global.ParsingError(5,
				"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		} // if
		else SBKMIPCommon.__Global.ParsingError(5,
			"Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
	} // LoadFromNode

	/// <summary>
	/// Creates new class instance with copy of properties and fields of the source class instance.
	/// </summary>
	/// <param name="Source">Source class instance.</param>
	public override void Assign(TElKMIPRequestBatchItem Source) {
		if (!(Source is TElKMIPGetAttributeListRequest)) throw new SBKMIPConstants.EElKMIPError(
			"Invalid type cast");
		base.Assign(Source);
		FUniqueIdentifier = ((TElKMIPGetAttributeListRequest)Source).UniqueIdentifier;
	} // Assign

	/// <summary>
	/// Unique identifier.
	/// </summary>
	public string UniqueIdentifier {
		get { return FUniqueIdentifier; }
		set { FUniqueIdentifier = value; }
	}
}

/// <summary>
/// Request for adding one attribute to a stored object. It is complete only when an attribute is
/// present and that attribute reports itself as set.
/// </summary>
public class TElKMIPAddAttributeRequest : SBKMIPOperations.TElKMIPRequestBatchItem {
	#region Fields
	protected internal string FUniqueIdentifier;
	protected internal SBKMIPAttributes.TElKMIPAttribute FAttribute;

	#endregion
	#region Property Access Methods

	protected internal void SetAttribute(SBKMIPAttributes.TElKMIPAttribute Value){
		TElKMIPAttributeFactory Factory;
		object o_t1;
		if (Value == FAttribute) return;
		// Any attribute held so far is freed first, so passing null simply clears it.
		if (FAttribute != null) {
			o_t1 = FAttribute;
			SBUtils.__Global.FreeAndNil(ref o_t1);
			FAttribute = (SBKMIPAttributes.TElKMIPAttribute) o_t1;
		}
		if (Value != null) {
			Factory = new SBKMIPAttributes.TElKMIPAttributeFactory();
			try {
				// The stored attribute is a separate instance of the same concrete class, built by
				// the factory and filled through Assign. The caller keeps ownership of Value, and
				// this request owns and frees its own copy.
				FAttribute = Factory.CreateInstance(Value);
				FAttribute.Assign(Value);
			} catch {
				throw;
			} finally {
				o_t1 = Factory;
				SBUtils.__Global.FreeAndNil(ref o_t1);
				Factory = (TElKMIPAttributeFactory) o_t1;
			}
		}
	}
	#endregion

	protected internal override void Clear(){
		base.Clear();
		FUniqueIdentifier = "";
		if (FAttribute != null) {
			object o_t1 = FAttribute;
			SBUtils.__Global.FreeAndNil(ref o_t1);
			FAttribute = (SBKMIPAttributes.TElKMIPAttribute) o_t1;
		}
	} // Clear

	/// <summary>
	/// Creates new class instance with specified properties.
	/// </summary>
	/// <param name="UniqueIdentifier">Unique identifier.</param>
	/// <param name="Attribute">Attribute to add.</param>
	/// <param name="UniqueID">Unique batch item ID.</param>
	public TElKMIPAddAttributeRequest(string UniqueIdentifier = "", 
		SBKMIPAttributes.TElKMIPAttribute Attribute = null, byte[] UniqueID = null) : 
			base(13, UniqueID) {
		TElKMIPAddAttributeRequest t1;
		t1 = this;
		FUniqueIdentifier = UniqueIdentifier;
		(t1).SetAttribute(Attribute);
	} // Create

	/// <summary>
	/// Releases all resources associated with class instance.
	/// </summary>
	public override void Destroy() {
		if (FAttribute != null) {
			object o_t1 = FAttribute;
			SBUtils.__Global.FreeAndNil(ref o_t1);
			FAttribute = (SBKMIPAttributes.TElKMIPAttribute) o_t1;
		}
		base.Destroy();
	} // Destroy

	/// <summary>
	/// Returns true if object has correct field values set. False otherwise.
	/// </summary>
	public override bool IsSet() {
		// The null test must come before FAttribute.IsSet, because a request built without an
		// attribute holds null here.
		bool Result = base.IsSet() && ((FAttribute != null) && FAttribute.IsSet());
		return Result;
	} // IsSet

	/// <summary>
	/// Performs saving of the current class instance to the node specified.
	/// </summary>
	/// <param name="ANode">Node to save request to.</param>
	public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode) {
		int Node;
		TElKMIPNode AttrNode;
		if (!IsSet()) throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
		base.SaveToNode(ANode);
		Node = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(
			SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
		if (FUniqueIdentifier != "")
			ANode[Node].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(
				SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, 
				FUniqueIdentifier));
		// The attribute node is added as an empty placeholder and then filled by the attribute
		// itself, so the attribute decides its own tag and value layout. It always comes after the
		// optional unique identifier in the payload.
		AttrNode = ANode[Node][ANode[Node].AddChildNode(null)];
		// The second argument passed to the attribute's SaveToNode is always true here.
		FAttribute.SaveToNode(AttrNode, true);
	} // SaveToNode

	/// <summary>
	/// Loads object properties from the node specified.
	/// </summary>
	/// <param name="ANode">Node from which the properties should be saved</param>
	/// <param name="LiberalMode">Loading mode to use.</param>
	public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true) {
		TElKMIPAddAttributeRequest t1;
		int i;
		int Node;
		SBKMIPEncodingCommon.TElKMIPNode PayloadNode;
		TElKMIPAttributeFactory Factory;
		bool HasUID = false;
		bool HasAttr = false;
		object o_t2;
		t1 = this;
		if (SBUtils.__Global.CompareContent(ANode.TagName,
			SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
		{
			Clear();
			Node = t1.BaseLoadFromNode(ANode, true);
			if (Node > -1) {
				PayloadNode = ANode[Node];
				{
					for (i = 0; i <= (PayloadNode.ChildNodesCount - 1); i++)
					{
						if (SBUtils.__Global.CompareContent(PayloadNode[i].TagName,
							SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							if (HasUID) SBKMIPCommon.__Global.ParsingError(3,
								"Message contains duplicate fields", LiberalMode, ref FLoadResult, 
								ref FLoadErrorMessage);
							else HasUID = true;
							FUniqueIdentifier = PayloadNode[i].ValueAsString;
						} else if (SBUtils.__Global.CompareContent(PayloadNode[i].TagName,
							SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
						{
							// A second attribute node is reported as a duplicate, but it is still
							// loaded. That can replace the previously loaded attribute without
							// freeing it first.
							if (HasAttr) SBKMIPCommon.__Global.ParsingError(3,
								"Message contains duplicate fields", LiberalMode, ref FLoadResult, 
								ref FLoadErrorMessage);
							else HasAttr = true;
							// A new factory is made for each attribute node and freed in the
							// finally block, whether or not loading succeeds.
							Factory = new SBKMIPAttributes.TElKMIPAttributeFactory();
							try {
								// The factory picks the concrete attribute class from the node,
								// and LoadFromNode then fills it. If either step throws, the catch
								// frees whatever was built and records "Invalid Attribute" instead
								// of letting the exception escape. FAttribute is then left null,
								// so the IsSet check after the loop also reports the item as
								// invalid.
								FAttribute = Factory.CreateInstance(PayloadNode[i]);
								FAttribute.LoadFromNode(PayloadNode[i]);
							} catch {
								o_t2 = FAttribute;
								SBUtils.__Global.FreeAndNil(ref o_t2);
								FAttribute = (SBKMIPAttributes.TElKMIPAttribute) o_t2;
								SBKMIPCommon.__Global.ParsingError(5,
									"Invalid Attribute", LiberalMode, ref FLoadResult, 
									ref FLoadErrorMessage);
							} finally {
								o_t2 = Factory;
								SBUtils.__Global.FreeAndNil(ref o_t2);
								Factory = (TElKMIPAttributeFactory) o_t2;
							}
						} else SBKMIPCommon.__Global.ParsingError(2,
							"Message contains unknown field(s)", LiberalMode, ref FLoadResult, 
							ref FLoadErrorMessage);
					} // for
				}
			} else SBKMIPCommon.__Global.ParsingError(5,
				"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);

			if (!IsSet()) SBKMIPCommon.__Global.ParsingError(5,
				"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		} // if
		else SBKMIPCommon.__Global.ParsingError(5,
			"Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
	} // LoadFromNode

	/// <summary>
	/// Creates new class instance with copy of properties and fields of the source class instance.
	/// </summary>
	/// <param name="Source">Source class instance.</param>
	public override void Assign(TElKMIPRequestBatchItem Source) {
		TElKMIPAddAttributeRequest t1;
		t1 = this;
		if (!(Source is TElKMIPAddAttributeRequest)) throw new SBKMIPConstants.EElKMIPError(
			"Invalid type cast");
		base.Assign(Source);
		FUniqueIdentifier = ((TElKMIPAddAttributeRequest)Source).UniqueIdentifier;
		(t1).SetAttribute(((TElKMIPAddAttributeRequest)Source).Attribute);
	} // Assign

	/// <summary>
	/// Unique identifier.
	/// </summary>
	public string UniqueIdentifier {
		get { return FUniqueIdentifier; }
		set { FUniqueIdentifier = value; }
	}

	/// <summary>
	/// Attribute to add.
	/// </summary>
	public SBKMIPAttributes.TElKMIPAttribute Attribute {
		get { return FAttribute; }
		set { 
			TElKMIPAddAttributeRequest t1 = this;
			(t1).SetAttribute(value); 
		}
	}
}

/// <summary>
/// Request for changing one attribute of a stored object. Its layout and checks match the
/// add-attribute request, with a different operation code passed to the base.
/// </summary>
public class TElKMIPModifyAttributeRequest : SBKMIPOperations.TElKMIPRequestBatchItem {
	#region Fields
	protected internal string FUniqueIdentifier;
	protected internal SBKMIPAttributes.TElKMIPAttribute FAttribute;

	#endregion
	#region Property Access Methods

	protected internal void SetAttribute(SBKMIPAttributes.TElKMIPAttribute Value){
		TElKMIPAttributeFactory Factory;
		object o_t1;
		if (Value == FAttribute) return;
		// Any attribute held so far is freed first, so passing null simply clears it.
		if (FAttribute != null) {
			o_t1 = FAttribute;
			SBUtils.__Global.FreeAndNil(ref o_t1);
			FAttribute = (SBKMIPAttributes.TElKMIPAttribute) o_t1;
		}
		if (Value != null) {
			Factory = new SBKMIPAttributes.TElKMIPAttributeFactory();
			try {
				// The stored attribute is a separate instance built by the factory from Value and
				// filled through Assign. The caller keeps ownership of Value, and this request
				// owns and frees its copy.
				FAttribute = Factory.CreateInstance(Value);
				FAttribute.Assign(Value);
			} catch {
				throw;
			} finally {
				o_t1 = Factory;
				SBUtils.__Global.FreeAndNil(ref o_t1);
				Factory = (TElKMIPAttributeFactory) o_t1;
			}
		}
	} // SetAttribute

	#endregion

	protected internal override void Clear(){
		base.Clear();
		FUniqueIdentifier = "";
		if (FAttribute != null) {
			object o_t1 = FAttribute;
			SBUtils.__Global.FreeAndNil(ref o_t1);
			FAttribute = (SBKMIPAttributes.TElKMIPAttribute) o_t1;
		}
	} // Clear

	/// <summary>
	/// Creates new class instance with specified properties.
	/// </summary>
	/// <param name="UniqueIdentifier">Unique identifier.</param>
	/// <param name="Attribute">Attribute to modify.</param>
	/// <param name="UniqueID">Unique batch item ID.</param>
	public TElKMIPModifyAttributeRequest(string UniqueIdentifier = "", 
		SBKMIPAttributes.TElKMIPAttribute Attribute = null, byte[] UniqueID = null) : 
			base(14, UniqueID) {
		TElKMIPModifyAttributeRequest t1;
		t1 = this;
		FUniqueIdentifier = UniqueIdentifier;
		(t1).SetAttribute(Attribute);
	} // Create

	/// <summary>
	/// Releases all resources associated with class instance.
	/// </summary>
	public override void Destroy() {
		if (FAttribute != null) {
			object o_t1 = FAttribute;
			SBUtils.__Global.FreeAndNil(ref o_t1);
			FAttribute = (SBKMIPAttributes.TElKMIPAttribute) o_t1;
		}
		base.Destroy();
	} // Destroy

	/// <summary>
	/// Returns true if object has correct field values set. False otherwise.
	/// </summary>
	public override bool IsSet() {
		// The null test must come before FAttribute.IsSet, because a request built without an
		// attribute holds null here.
		bool Result = base.IsSet() && ((FAttribute != null) && FAttribute.IsSet());
		return Result;
	} // IsSet

	/// <summary>
	/// Performs saving of the current class instance to the node specified.
	/// </summary>
	/// <param name="ANode">Node to save request to.</param>
	public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode) {
		int Node;
		TElKMIPNode AttrNode;
		if (!IsSet()) throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
		base.SaveToNode(ANode);
		Node = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(
			SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
		if (FUniqueIdentifier != "")
			ANode[Node].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(
				SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, 
				FUniqueIdentifier));
		AttrNode = ANode[Node][ANode[Node].AddChildNode(null)];
		// The second argument passed to the attribute's SaveToNode is always true here.
		FAttribute.SaveToNode(AttrNode, true);
	} // SaveToNode

	/// <summary>
	/// Loads object properties from the node specified.
	/// </summary>
	/// <param name="ANode">Node from which the properties should be saved</param>
	/// <param name="LiberalMode">Loading mode to use.</param>
	public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true) {
		TElKMIPModifyAttributeRequest t1;
		int i;
		int Node;
		SBKMIPEncodingCommon.TElKMIPNode PayloadNode;
		TElKMIPAttributeFactory Factory;
		bool HasUID = false;
		bool HasAttr = false;
		object o_t2;
		t1 = this;
		if (SBUtils.__Global.CompareContent(ANode.TagName,
			SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
					{
			Clear();
			Node = t1.BaseLoadFromNode(ANode, true);
			if (Node > -1) {
				PayloadNode = ANode[Node];
				{
					for (i = 0; i <= (PayloadNode.ChildNodesCount - 1); i++)
					{
						if (SBUtils.__Global.CompareContent(PayloadNode[i].TagName,
							SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							if (HasUID) SBKMIPCommon.__Global.ParsingError(3,
								"Message contains duplicate fields", LiberalMode, ref FLoadResult, 
								ref FLoadErrorMessage);
							else HasUID = true;
							FUniqueIdentifier = PayloadNode[i].ValueAsString;
						} else if (SBUtils.__Global.CompareContent(PayloadNode[i].TagName,
							SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
						{
							// A second attribute node is reported as a duplicate, but it is still
							// loaded, and the later one replaces the earlier reference.
							if (HasAttr) SBKMIPCommon.__Global.ParsingError(3,
								"Message contains duplicate fields", LiberalMode, ref FLoadResult, 
								ref FLoadErrorMessage);
							else HasAttr = true;
							Factory = new SBKMIPAttributes.TElKMIPAttributeFactory();
							try {
								// The factory picks the concrete attribute class from the node,
								// and LoadFromNode then fills it. On any exception the partly
								// built attribute is freed and "Invalid Attribute" is recorded.
								// FAttribute stays null, so IsSet fails after the loop.
								FAttribute = Factory.CreateInstance(PayloadNode[i]);
								FAttribute.LoadFromNode(PayloadNode[i]);
							} catch {
								o_t2 = FAttribute;
								SBUtils.__Global.FreeAndNil(ref o_t2);
								FAttribute = (SBKMIPAttributes.TElKMIPAttribute) o_t2;
								SBKMIPCommon.__Global.ParsingError(5,
									"Invalid Attribute", LiberalMode, ref FLoadResult, 
									ref FLoadErrorMessage);
							} finally {
								o_t2 = Factory;
								SBUtils.__Global.FreeAndNil(ref o_t2);
								Factory = (TElKMIPAttributeFactory) o_t2;
							}
						} else SBKMIPCommon.__Global.ParsingError(2,
							"Message contains unknown field(s)", LiberalMode, ref FLoadResult, 
							ref FLoadErrorMessage);
					} // for
				}
			} else SBKMIPCommon.__Global.ParsingError(5,
				"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);

			if (!IsSet()) SBKMIPCommon.__Global.ParsingError(5,
				"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		} // if
		else SBKMIPCommon.__Global.ParsingError(5,
			"Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
	} // LoadFromNode

	/// <summary>
	/// Creates new class instance with copy of properties and fields of the source class instance.
	/// </summary>
	/// <param name="Source">Source class instance.</param>
	public override void Assign(TElKMIPRequestBatchItem Source) {
		TElKMIPModifyAttributeRequest t1;
		t1 = this;
		if (!(Source is TElKMIPModifyAttributeRequest)) throw new SBKMIPConstants.EElKMIPError(
			"Invalid type cast");
		base.Assign(Source);
		FUniqueIdentifier = ((TElKMIPModifyAttributeRequest)Source).UniqueIdentifier;
		(t1).SetAttribute(((TElKMIPModifyAttributeRequest)Source).Attribute);
	} // Assign

	/// <summary>
	/// Unique identifier.
	/// </summary>
	public string UniqueIdentifier {
		get { return FUniqueIdentifier; }
		set { FUniqueIdentifier = value; }
	}

	/// <summary>
	/// Attribute to modify.
	/// </summary>
	public SBKMIPAttributes.TElKMIPAttribute Attribute {
		get { return FAttribute; }
		set { 
			TElKMIPModifyAttributeRequest t1 = this;
			(t1).SetAttribute(value); 
		}
	}
}

/// <summary>
/// Request for deleting one attribute of a stored object, chosen by name and optionally by index. A
/// name is required, and the index is sent only when it has been assigned.
/// </summary>
public class TElKMIPDeleteAttributeRequest : SBKMIPOperations.TElKMIPRequestBatchItem {
	#region Fields
	protected internal string FUniqueIdentifier;
	protected internal string FAttributeName;
	protected internal int FAttributeIndex;
	protected internal bool FIsSetAttributeIndex;

	#endregion
	#region Property Access Methods
	/// <summary>
	/// Assigning any value, including 0, marks the index as present. The only way to unset it again
	/// is Clear.
	/// </summary>
	protected internal void SetAttributeIndex(int Value){
		FIsSetAttributeIndex = true;
		FAttributeIndex = Value;
	}
	#endregion

	protected internal override void Clear(){
		base.Clear();
		FUniqueIdentifier = "";
		FAttributeName = "";
		// The stored index value is kept as it is. Only the presence flag is reset, so the index
		// is not written until it is assigned again.
		FIsSetAttributeIndex = false;
	} // Clear
	
	/// <summary>
	/// Creates new class instance with specified properties.
	/// </summary>
	/// <param name="UniqueIdentifier">Unique identifier.</param>
	/// <param name="AttributeName">Attribute name.</param>
	/// <param name="UniqueID">Unique batch item ID.</param>
	public TElKMIPDeleteAttributeRequest(string UniqueIdentifier = "", string AttributeName = "", 
		byte[] UniqueID = null) : 
			base(15, UniqueID) {
		FAttributeName = AttributeName;
		FUniqueIdentifier = UniqueIdentifier;
		FIsSetAttributeIndex = false;
	} // Create

	/// <summary>
	/// Returns true if object has correct field values set. False otherwise.
	/// </summary>
	public override bool IsSet() {
		bool Result;
		// Only a non-empty attribute name is required. The identifier and the index may both be
		// absent.
		Result = base.IsSet() && (FAttributeName != "");
		return Result;
	} // IsSet

	/// <summary>
	/// Performs saving of the current class instance to the node specified.
	/// </summary>
	/// <param name="ANode">Node to save request to.</param>
	public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode) {
		int Node;
		if (!IsSet()) throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
		base.SaveToNode(ANode);
		Node = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(
			SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
		if (FUniqueIdentifier != "")
			ANode[Node].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(
				SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, 
				FUniqueIdentifier));
		// The attribute name is always written because IsSet guarantees it is not empty. The index
		// follows only when it has been assigned, so index 0 is still sent after an explicit
		// assignment.
		ANode[Node].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(
			SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_NAME, 7, 
			FAttributeName));
		if (FIsSetAttributeIndex)
			ANode[Node].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(
				SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_INDEX, 2, 
				FAttributeIndex, null));
	} // SaveToNode

	/// <summary>
	/// Loads object properties from the node specified.
	/// </summary>
	/// <param name="ANode">Node from which the properties should be saved</param>
	/// <param name="LiberalMode">Loading mode to use.</param>
	public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true) {
		TElKMIPDeleteAttributeRequest t1;
		int i;
		int Node;
		SBKMIPEncodingCommon.TElKMIPNode PayloadNode;
		bool HasUID = false;
		bool HasName = false;
		bool HasIndex = false;
		t1 = this;
		if (SBUtils.__Global.CompareContent(ANode.TagName,
			SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
		{
			Clear();

			Node = t1.BaseLoadFromNode(ANode, true);
			if (Node > -1) {
				PayloadNode = ANode[Node];
				{
					for (i = 0; i <= (PayloadNode.ChildNodesCount - 1); i++)
					{
						if (SBUtils.__Global.CompareContent(PayloadNode[i].TagName,
							SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							if (HasUID) SBKMIPCommon.__Global.ParsingError(3,
								"Message contains duplicate fields", LiberalMode, ref FLoadResult, 
								ref FLoadErrorMessage);
							else HasUID = true;
							FUniqueIdentifier = PayloadNode[i].ValueAsString;
						} else if (SBUtils.__Global.CompareContent(PayloadNode[i].TagName,
							SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_NAME))
						{
							if (HasName) SBKMIPCommon.__Global.ParsingError(3,
								"Message contains duplicate fields", LiberalMode, ref FLoadResult, 
								ref FLoadErrorMessage);
							else HasName = true;
							FAttributeName = PayloadNode[i].ValueAsString;
						} else if (SBUtils.__Global.CompareContent(PayloadNode[i].TagName,
							SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_INDEX))
						{
							if (HasIndex) SBKMIPCommon.__Global.ParsingError(3,
								"Message contains duplicate fields", LiberalMode, ref FLoadResult, 
								ref FLoadErrorMessage);
							else HasIndex = true;
							// The index goes through SetAttributeIndex, so a loaded index is
							// marked as present and will be written again on save.
							t1.SetAttributeIndex(PayloadNode[i].ValueAsInteger);
						} else SBKMIPCommon.__Global.ParsingError(2,
							"Message contains unknown field(s)", LiberalMode, ref FLoadResult, 
							ref FLoadErrorMessage);
					} // for
				}
			} else SBKMIPCommon.__Global.ParsingError(5,
				"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);

			if (!IsSet()) SBKMIPCommon.__Global.ParsingError(5,
				"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		} // if
		else SBKMIPCommon.__Global.ParsingError(5,
			"Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
	} // LoadFromNode

	/// <summary>
	/// Creates new class instance with copy of properties and fields of the source class instance.
	/// </summary>
	/// <param name="Source">Source class instance.</param>
	public override void Assign(TElKMIPRequestBatchItem Source) {
		if (!(Source is TElKMIPDeleteAttributeRequest)) throw new SBKMIPConstants.EElKMIPError(
			"Invalid type cast");
		base.Assign(Source);
		FUniqueIdentifier = ((TElKMIPDeleteAttributeRequest)Source).UniqueIdentifier;
		FAttributeName = ((TElKMIPDeleteAttributeRequest)Source).AttributeName;
		// Both the value and the presence flag are copied, so an unassigned index in the source
		// stays unassigned here.
		FAttributeIndex = ((TElKMIPDeleteAttributeRequest)Source).AttributeIndex;
		FIsSetAttributeIndex = ((TElKMIPDeleteAttributeRequest)Source).IsSetAttributeIndex;
	} // Assign

	/// <summary>
	/// Unique identifier.
	/// </summary>
	public string UniqueIdentifier {
		get { return FUniqueIdentifier; }
		set { FUniqueIdentifier = value; }
	}

	/// <summary>
	/// Attribute name.
	/// </summary>
	public string AttributeName {
		get { return FAttributeName; }
		set { FAttributeName = value; }
	}

	/// <summary>
	/// Attribute index.
	/// </summary>
	public int AttributeIndex {
		get { return FAttributeIndex; }
		set { 
			TElKMIPDeleteAttributeRequest t1 = this;
			t1.SetAttributeIndex(value); 
		}
	}

	/// <summary>
	/// True if attribute index is assigned. False otherwise.
	/// </summary>
	public bool IsSetAttributeIndex { get { return FIsSetAttributeIndex; } }
}
}

#pragma warning restore 1591
