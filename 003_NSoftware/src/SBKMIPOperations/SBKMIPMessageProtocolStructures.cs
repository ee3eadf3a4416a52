/*
 * Models a KMIP message extension and the batch-item responses for Create, CreateKeyPair and
 * Certify, and converts each between its fields and a TElKMIPNode tree. Each response class
 * extends TElKMIPResponseBatchItem. Its SaveToNode checks IsSet, lets the base write the common
 * part, then adds a response payload node only when the result status is not operation-failed. Its
 * LoadFromNode checks the batch-item tag, clears the object, lets BaseLoadFromNode read the common
 * part and locate the payload, then walks the payload children by tag. Load problems go through
 * ParsingError with LiberalMode and the FLoadResult/FLoadErrorMessage fields, while bad setter
 * values, SaveToNode on an unset item and a mismatched Assign raise EElKMIPError.
 */
using System;
using SBKMIPConstants;
using SBKMIPCommon;
using SBKMIPUtils;
using SBKMIPEncodingCommon;
using SBKMIPAttributes;
using SBConstants;
using SBUtils;
using SBKMIPEncodingJSON;
using SBKMIPEncodingXML;
using SBBaseClasses;


namespace SBKMIPOperations
{
/// <summary>
/// Holds one message extension: a vendor identification, a criticality flag and raw vendor
/// extension bytes, written and read as a message-extension structure node.
/// </summary>
public class TElKMIPMessageExtension : TSBDisposableBase
{
	protected internal string FVendorIdentification;

	protected internal bool FCriticalityIndicator;

	protected internal byte[] FVendorExtension;

	/// <summary>
	/// Stores the result of CloneArray on the given array, not the caller's reference. Both the
	/// VendorExtension setter and Assign go through here.
	/// </summary>
	protected internal void SetVendorExtension(byte[] Value)
	{
		FVendorExtension = SBUtils.__Global.CloneArray(Value);
	}

	/// <summary>
	/// Resets to the state that SaveToNode treats as empty: no identification and no extension
	/// bytes. Only the criticality indicator is written for this state.
	/// </summary>
	protected internal void Clear()
	{
		FVendorIdentification = "";
		FCriticalityIndicator = false;
		FVendorExtension = SBUtils.__Global.EmptyArray();
	}

	/// <summary>
	/// Clear runs first so the extension array is never null, and then the optional identification
	/// is applied. With the default empty string, SaveToNode leaves the identification out.
	/// </summary>
	public TElKMIPMessageExtension(string VendorIdentification = "")
	{
		var self = this;
		self.Clear();
		FVendorIdentification = VendorIdentification;
	}

	/// <summary>
	/// Writes into the caller's node rather than creating one. The criticality indicator is always
	/// added. The identification is added only when it is non-empty, and the extension only when it
	/// holds at least one byte. For example, a fresh instance saves as a structure with a single
	/// child, the indicator set to false.
	/// </summary>
	public void SaveToNode(TElKMIPNode ANode)
	{
		ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MESSAGE_EXTENSION;
		ANode.TagType = TSBKMIPType.ktStructure;
		if (FVendorIdentification != "")
		{
			ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VENDOR_IDENTIFICATION, TSBKMIPType.ktTextString, FVendorIdentification));
		}

		ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRITICALITY_INDICATOR, FCriticalityIndicator));
		// Guards against a null array as well as an empty one, so a null array set directly on the
		// field is simply skipped.
		if ((FVendorExtension != null ? FVendorExtension.Length : 0) > 0)
		{
			ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VENDOR_EXTENSION, TSBKMIPType.ktStructure, FVendorExtension));
		}
	}

	/// <summary>
	/// Unlike the response classes, a wrong tag raises EElKMIPError here instead of going through
	/// ParsingError. After Clear, any child that is absent keeps its cleared default. A repeated
	/// tag overwrites the earlier value, so the last one wins, and unknown tags are ignored without
	/// error.
	/// </summary>
	public void LoadFromNode(TElKMIPNode ANode)
	{
		var self = this;
		if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MESSAGE_EXTENSION))
		{
			self.Clear();
			int i;
			var stop = default(int);
			// With no children, stop is -1, so the guard below skips the do-while body, which
			// would otherwise run once.
			stop = ANode.ChildNodesCount - 1;
			i = 0;
			if (i <= stop)
			{
				do
				{
					{
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VENDOR_IDENTIFICATION))
						{
							FVendorIdentification = ANode[i].ValueAsString;
						}

						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRITICALITY_INDICATOR))
						{
							FCriticalityIndicator = ANode[i].ValueAsBoolean;
						}

						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VENDOR_EXTENSION))
						{
							// The array is stored as ValueAsByteArray returns it, without the
							// CloneArray step that SetVendorExtension applies.
							FVendorExtension = ANode[i].ValueAsByteArray;
						}

					}

					i++;
				}
				while (!(i > stop));
			}

		}
		else
			throw new EElKMIPError("Wrong Tag Name");
	}

	/// <summary>
	/// Copies all three fields from Source. The extension bytes go through SetVendorExtension, so
	/// they pass through CloneArray as the setter does.
	/// </summary>
	public void Assign(TElKMIPMessageExtension Source)
	{
		var self = this;
		FVendorIdentification = Source.VendorIdentification;
		FCriticalityIndicator = Source.CriticalityIndicator;
		self.SetVendorExtension(Source.VendorExtension);
	}

	public string VendorIdentification
	{
		get
		{
			return FVendorIdentification;
		}
		set
		{
			FVendorIdentification = value;
		}
	}

	public bool CriticalityIndicator
	{
		get
		{
			return FCriticalityIndicator;
		}
		set
		{
			FCriticalityIndicator = value;
		}
	}

	public byte[] VendorExtension
	{
		get
		{
			return FVendorExtension;
		}
		set
		{
			var self = this;
			self.SetVendorExtension(value);
		}
	}
}

/// <summary>
/// Response batch item for a failed operation. The base constructor is given a fixed unknown
/// operation type and the operation-failed status, so only the result reason, the message and the
/// optional UniqueID vary, and SaveToNode in the base writes no payload for it.
/// </summary>
public class TElKMIPMessageFailedResponse : TElKMIPResponseBatchItem
{
	public TElKMIPMessageFailedResponse(int ResultReason, string ResultMessage = "", byte[] UniqueID = null) : base((int)(TSBKMIPKeyOperationType.otUnknown), (int)(TSBKMIPResultStatus.rsOperationFailed), UniqueID)
	{
		var self = this;
		// SetResultReason and FResultMessage belong to the base class. The reason is set through
		// the base setter, while the message is assigned to the field directly.
		self.SetResultReason(ResultReason);
		FResultMessage = ResultMessage;
	}

	/// <summary>
	/// Reads only what BaseLoadFromNode reads. Its returned payload index is ignored, so any
	/// payload children are not parsed. IsSet is then checked on the loaded values.
	/// </summary>
	public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
	{
		var self = this;
		if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
		{
			// Clear runs before loading so values from an earlier load or from the constructor do
			// not survive into the new result.
			Clear();
			self.BaseLoadFromNode(ANode, true);
			if (!(IsSet()))
				SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPValueParsingError.vpeSemanticError), "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
		else
			SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPValueParsingError.vpeSemanticError), "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
	}
}

/// <summary>
/// Response to a Create operation: the created object's type, its unique identifier, and an
/// optional template attribute that this object owns.
/// </summary>
public class TElKMIPCreateResponse : TElKMIPResponseBatchItem
{
	/// <summary>
	/// 0 means not set. Accepted values lie between otCertificate and otPGPKey inclusive, and IsSet
	/// requires a value above 0 for a status that is not failed.
	/// </summary>
	protected internal int FObjectType;

	protected internal string FUniqueIdentifier;

	protected internal TElKMIPTemplateAttribute FTemplateAttribute;

	/// <summary>
	/// Accepts only values in the inclusive otCertificate..otPGPKey range. On any other value it
	/// throws and leaves the field unchanged.
	/// </summary>
	protected internal void SetObjectType(int Value)
	{
		var v = Value;
		if (v >= (int)(TSBKMIPObjectType.otCertificate) && v <= (int)(TSBKMIPObjectType.otPGPKey))
		{
			FObjectType = Value;
		}
		else
			throw new EElKMIPError("Unknown Object Type");
	}

	/// <summary>
	/// base.Clear runs first, then the payload fields are reset. The template attribute is cleared
	/// in place, not replaced, so it must already exist.
	/// </summary>
	protected internal override void Clear()
	{
		base.Clear();
		FObjectType = 0;
		FUniqueIdentifier = "";
		FTemplateAttribute.Clear();
	}

	/// <summary>
	/// Creates the owned template attribute and starts with object type 0 and an empty identifier.
	/// With these values IsSet is false unless the status is operation-failed.
	/// </summary>
	public TElKMIPCreateResponse(int ResultStatus, byte[] UniqueID = null) : base((int)(TSBKMIPKeyOperationType.otCreate), ResultStatus, UniqueID)
	{
		FTemplateAttribute = new TElKMIPTemplateAttribute();
		FObjectType = 0;
		FUniqueIdentifier = "";
	}

	/// <summary>
	/// Runs the first constructor, so the template attribute exists, and then validates ObjectType.
	/// An out-of-range value throws from the constructor.
	/// </summary>
	public TElKMIPCreateResponse(int ResultStatus, int ObjectType, string UniqueIdentifier, byte[] UniqueID = null) : this(ResultStatus, UniqueID)
	{
		var self = this;
		self.SetObjectType(ObjectType);
		FUniqueIdentifier = UniqueIdentifier;
	}

	/// <summary>
	/// The field goes through an object local because a ref argument must match the parameter type
	/// exactly. The cast back stores whatever FreeAndNil left in the local.
	/// </summary>
	public override void Destroy()
	{
		object o;
		o = FTemplateAttribute;
		SBUtils.__Global.FreeAndNil(ref o);
		FTemplateAttribute = (TElKMIPTemplateAttribute)o;
		base.Destroy();
	}

	/// <summary>
	/// A failed status needs only the base check. Any other status also needs a positive object
	/// type and a non-empty identifier. For example, a success response with ObjectType 0 is not
	/// set.
	/// </summary>
	public override bool IsSet()
	{
		var result = default(bool);
		result = base.IsSet() && (FResultStatus != (int)(TSBKMIPResultStatus.rsOperationFailed) ? FObjectType > 0 && FUniqueIdentifier != "" : true);
		return result;
	}

	/// <summary>
	/// Throws before writing anything when IsSet is false. Otherwise the base writes the common
	/// children first, and the payload is appended after them.
	/// </summary>
	public override void SaveToNode(TElKMIPNode ANode)
	{
		int i;
		if (!(IsSet()))
			throw new EElKMIPError("Invalid Batch Item");
		base.SaveToNode(ANode);
		if (FResultStatus != (int)(TSBKMIPResultStatus.rsOperationFailed))
		{
			// AddChildNode returns the index of the new child, and that index is used to reach the
			// payload node and fill it.
			i = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
			// The null byte-array cast picks the node constructor that takes an integer
			// enumeration value.
			ANode[i].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OBJECT_TYPE, TSBKMIPType.ktEnumeration, FObjectType, (byte[])null));
			ANode[i].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, TSBKMIPType.ktTextString, FUniqueIdentifier));
			if (FTemplateAttribute.IsSet())
			{
				// Added only when the attribute reports IsSet. AddChildNode(null) returns the
				// index of a new child, and the entry at that index is passed to the attribute's
				// SaveToNode with the default template kind.
				FTemplateAttribute.SaveToNode(ANode[i][ANode[i].AddChildNode(null)], TSBKMIPTemplateAttributeType.tatDefault);
			}

		}

	}

	/// <summary>
	/// Walks the payload children and accepts object type, unique identifier and template
	/// attribute. Unknown, duplicate or invalid children are reported through ParsingError with
	/// LiberalMode, and IsSet is checked at the end.
	/// </summary>
	public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
	{
		var self = this;
		var i = default(int);
		int itemIndex;
		bool foundObjectType, foundUniqueIdentifier, foundTemplateAttribute;
		// These flags last only for this call and are used only to detect a tag that appears twice
		// in one payload.
		foundObjectType = false;
		foundUniqueIdentifier = false;
		foundTemplateAttribute = false;
		if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
		{
			Clear();
			itemIndex = self.BaseLoadFromNode(ANode, true);
			// An index above -1 is taken as the payload's position in ANode. Without a payload,
			// the fields stay cleared, so the IsSet check below fails for any status that is not
			// operation-failed.
			if (itemIndex > -1)
			{
				var SBRemoteINode = ANode[itemIndex];
				var stop = SBRemoteINode.ChildNodesCount - 1;
				i = 0;
				if (i <= stop)
				{
					do
					{
						{
							if (SBUtils.__Global.CompareContent(SBRemoteINode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OBJECT_TYPE))
							{
								// A duplicate is reported but its value is still read, so the last
								// occurrence wins.
								if (foundObjectType)
									SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPEncodingStructureParsingError.eseDuplicateItem), "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								else
									foundObjectType = true;
								// The value is stored before the range check, so an out-of-range
								// type stays in FObjectType after the error is reported.
								// SetObjectType would throw instead.
								FObjectType = SBRemoteINode[i].ValueAsInteger;
								var v = FObjectType;
								if (!(v >= (int)(TSBKMIPObjectType.otCertificate) && v <= (int)(TSBKMIPObjectType.otPGPKey)))
									SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPEncodingStructureParsingError.eseMandatoryItemMissing), "Unknown Object Type", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
								if (SBUtils.__Global.CompareContent(SBRemoteINode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
							{
								if (foundUniqueIdentifier)
									SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPEncodingStructureParsingError.eseDuplicateItem), "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								else
									foundUniqueIdentifier = true;
								FUniqueIdentifier = SBRemoteINode[i].ValueAsString;
							}
							else
								if (SBUtils.__Global.CompareContent(SBRemoteINode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
							{
								if (foundTemplateAttribute)
									SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPEncodingStructureParsingError.eseDuplicateItem), "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								else
									foundTemplateAttribute = true;
								// An exception from the attribute loader is caught here and turned
								// into a ParsingError call under LiberalMode instead of leaving
								// this method directly.
								try
								{
									FTemplateAttribute.LoadFromNode(SBRemoteINode[i]);
								}
								catch (Exception)
								{
									SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPValueParsingError.vpeSemanticError), "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}

							}
							else
								SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPEncodingStructureParsingError.eseUnknownItem), "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}

						i++;
					}
					while (!(i > stop));
				}

			}

			// Runs whether or not a payload was found. For a non-failed status, it reports a
			// missing object type or identifier.
			if (!(IsSet()))
				SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPValueParsingError.vpeSemanticError), "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
		else
			SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPValueParsingError.vpeSemanticError), "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
	}

	/// <summary>
	/// Rejects any Source that is not a TElKMIPCreateResponse before anything is copied. The base
	/// fields are assigned first, then the payload fields.
	/// </summary>
	public override void Assign(TElKMIPResponseBatchItem Source)
	{
		object o;
		o = Source;
		if (!(o is TElKMIPCreateResponse))
			throw new EElKMIPError("Invalid type cast");
		base.Assign(Source);
		FObjectType = (o as TElKMIPCreateResponse).ObjectType;
		FUniqueIdentifier = (o as TElKMIPCreateResponse).UniqueIdentifier;
		// Copies into the existing owned attribute instead of sharing Source's instance, so
		// Destroy on each object frees only its own attribute.
		FTemplateAttribute.Assign((o as TElKMIPCreateResponse).TemplateAttribute);
	}

	public int ObjectType
	{
		get
		{
			return FObjectType;
		}
		set
		{
			var self = this;
			self.SetObjectType(value);
		}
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
	/// Read-only: callers change the template by working on the owned instance.
	/// </summary>
	public TElKMIPTemplateAttribute TemplateAttribute
	{
		get
		{
			return FTemplateAttribute;
		}
	}
}

/// <summary>
/// Response to a CreateKeyPair operation: unique identifiers for the private and public keys, and
/// one owned template attribute for each.
/// </summary>
public class TElKMIPCreateKeyPairResponse : TElKMIPResponseBatchItem
{
	protected internal string FPrivateKeyUniqueIdentifier;

	protected internal string FPublicKeyUniqueIdentifier;

	protected internal TElKMIPTemplateAttribute FPrivateKeyTemplateAttribute;

	protected internal TElKMIPTemplateAttribute FPublicKeyTemplateAttribute;

	protected internal override void Clear()
	{
		base.Clear();
		FPrivateKeyUniqueIdentifier = "";
		FPublicKeyUniqueIdentifier = "";
		FPrivateKeyTemplateAttribute.Clear();
		FPublicKeyTemplateAttribute.Clear();
	}

	/// <summary>
	/// Both identifiers default to empty, so IsSet stays false for a non-failed status until both
	/// are supplied.
	/// </summary>
	public TElKMIPCreateKeyPairResponse(int ResultStatus, string PrivateKeyUniqueIdentifier = "", string PublicKeyUniqueIdentifier = "", byte[] UniqueID = null) : base((int)(TSBKMIPKeyOperationType.otCreateKeyPair), ResultStatus, UniqueID)
	{
		FPrivateKeyUniqueIdentifier = PrivateKeyUniqueIdentifier;
		FPublicKeyUniqueIdentifier = PublicKeyUniqueIdentifier;
		FPrivateKeyTemplateAttribute = new TElKMIPTemplateAttribute();
		FPublicKeyTemplateAttribute = new TElKMIPTemplateAttribute();
	}

	/// <summary>
	/// Frees both owned template attributes, using an object local as Create's Destroy does, before
	/// calling the base.
	/// </summary>
	public override void Destroy()
	{
		object o;
		o = FPrivateKeyTemplateAttribute;
		SBUtils.__Global.FreeAndNil(ref o);
		FPrivateKeyTemplateAttribute = (TElKMIPTemplateAttribute)o;
		o = FPublicKeyTemplateAttribute;
		SBUtils.__Global.FreeAndNil(ref o);
		FPublicKeyTemplateAttribute = (TElKMIPTemplateAttribute)o;
		base.Destroy();
	}

	/// <summary>
	/// A non-failed status needs both identifiers to be non-empty. If either is missing, saving
	/// throws and loading reports an invalid batch item.
	/// </summary>
	public override bool IsSet()
	{
		var result = default(bool);
		var self = this;
		result = base.IsSet() && (FResultStatus != (int)(TSBKMIPResultStatus.rsOperationFailed) ? self.PrivateKeyUniqueIdentifier != "" && self.PublicKeyUniqueIdentifier != "" : true);
		return result;
	}

	public override void SaveToNode(TElKMIPNode ANode)
	{
		int i;
		if (!(IsSet()))
			throw new EElKMIPError("Invalid Batch Item");
		base.SaveToNode(ANode);
		if (FResultStatus != (int)(TSBKMIPResultStatus.rsOperationFailed))
		{
			i = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
			ANode[i].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY_UNIQUE_IDENTIFIER, TSBKMIPType.ktTextString, FPrivateKeyUniqueIdentifier));
			ANode[i].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_KEY_UNIQUE_IDENTIFIER, TSBKMIPType.ktTextString, FPublicKeyUniqueIdentifier));
			if (FPrivateKeyTemplateAttribute.IsSet())
			{
				// The private attribute is written with the private template kind and the public
				// one with the public kind, and each is written only when it is set.
				FPrivateKeyTemplateAttribute.SaveToNode(ANode[i][ANode[i].AddChildNode(null)], TSBKMIPTemplateAttributeType.tatPrivate);
			}

			if (FPublicKeyTemplateAttribute.IsSet())
			{
				FPublicKeyTemplateAttribute.SaveToNode(ANode[i][ANode[i].AddChildNode(null)], TSBKMIPTemplateAttributeType.tatPublic);
			}

		}

	}

	/// <summary>
	/// Accepts four payload tags, each with its own duplicate flag. A duplicate is reported but
	/// overwrites the earlier value, and a failing attribute load is routed through ParsingError as
	/// in Create.
	/// </summary>
	public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
	{
		var self = this;
		var i = default(int);
		int itemIndex;
		bool foundPrivateKeyUniqueIdentifier, foundPublicKeyUniqueIdentifier, foundPrivateKeyTemplateAttribute, foundPublicKeyTemplateAttribute;
		foundPrivateKeyUniqueIdentifier = false;
		foundPublicKeyUniqueIdentifier = false;
		foundPrivateKeyTemplateAttribute = false;
		foundPublicKeyTemplateAttribute = false;
		if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
		{
			Clear();
			itemIndex = self.BaseLoadFromNode(ANode, true);
			if (itemIndex > -1)
			{
				var SBRemoteINode = ANode[itemIndex];
				var stop = SBRemoteINode.ChildNodesCount - 1;
				i = 0;
				if (i <= stop)
				{
					do
					{
						{
							if (SBUtils.__Global.CompareContent(SBRemoteINode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY_UNIQUE_IDENTIFIER))
							{
								if (foundPrivateKeyUniqueIdentifier)
									SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPEncodingStructureParsingError.eseDuplicateItem), "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								else
									foundPrivateKeyUniqueIdentifier = true;
								FPrivateKeyUniqueIdentifier = SBRemoteINode[i].ValueAsString;
							}
							else
								if (SBUtils.__Global.CompareContent(SBRemoteINode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_KEY_UNIQUE_IDENTIFIER))
							{
								if (foundPublicKeyUniqueIdentifier)
									SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPEncodingStructureParsingError.eseDuplicateItem), "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								else
									foundPublicKeyUniqueIdentifier = true;
								FPublicKeyUniqueIdentifier = SBRemoteINode[i].ValueAsString;
							}
							else
								if (SBUtils.__Global.CompareContent(SBRemoteINode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY_TEMPLATE_ATTRIBUTE))
							{
								if (foundPrivateKeyTemplateAttribute)
									SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPEncodingStructureParsingError.eseDuplicateItem), "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								else
									foundPrivateKeyTemplateAttribute = true;
								try
								{
									FPrivateKeyTemplateAttribute.LoadFromNode(SBRemoteINode[i]);
								}
								catch (Exception)
								{
									SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPValueParsingError.vpeSemanticError), "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}

							}
							else
								if (SBUtils.__Global.CompareContent(SBRemoteINode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_KEY_TEMPLATE_ATTRIBUTE))
							{
								if (foundPublicKeyTemplateAttribute)
									SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPEncodingStructureParsingError.eseDuplicateItem), "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								else
									foundPublicKeyTemplateAttribute = true;
								try
								{
									FPublicKeyTemplateAttribute.LoadFromNode(SBRemoteINode[i]);
								}
								catch (Exception)
								{
									SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPValueParsingError.vpeSemanticError), "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}

							}
							else
								SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPEncodingStructureParsingError.eseUnknownItem), "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}

						i++;
					}
					while (!(i > stop));
				}

			}

			if (!(IsSet()))
				SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPValueParsingError.vpeSemanticError), "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
		else
			SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPValueParsingError.vpeSemanticError), "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
	}

	/// <summary>
	/// Same type check as Create. Both identifiers are copied, and both template attributes are
	/// filled in place so each object keeps its own instances.
	/// </summary>
	public override void Assign(TElKMIPResponseBatchItem Source)
	{
		object o;
		o = Source;
		if (!(o is TElKMIPCreateKeyPairResponse))
			throw new EElKMIPError("Invalid type cast");
		base.Assign(Source);
		FPrivateKeyUniqueIdentifier = (o as TElKMIPCreateKeyPairResponse).PrivateKeyUniqueIdentifier;
		FPublicKeyUniqueIdentifier = (o as TElKMIPCreateKeyPairResponse).PublicKeyUniqueIdentifier;
		FPrivateKeyTemplateAttribute.Assign((o as TElKMIPCreateKeyPairResponse).PrivateKeyTemplateAttribute);
		FPublicKeyTemplateAttribute.Assign((o as TElKMIPCreateKeyPairResponse).PublicKeyTemplateAttribute);
	}

	public string PrivateKeyUniqueIdentifier
	{
		get
		{
			return FPrivateKeyUniqueIdentifier;
		}
		set
		{
			FPrivateKeyUniqueIdentifier = value;
		}
	}

	public string PublicKeyUniqueIdentifier
	{
		get
		{
			return FPublicKeyUniqueIdentifier;
		}
		set
		{
			FPublicKeyUniqueIdentifier = value;
		}
	}

	public TElKMIPTemplateAttribute PrivateKeyTemplateAttribute
	{
		get
		{
			return FPrivateKeyTemplateAttribute;
		}
	}

	public TElKMIPTemplateAttribute PublicKeyTemplateAttribute
	{
		get
		{
			return FPublicKeyTemplateAttribute;
		}
	}
}

/// <summary>
/// Response to a Certify operation: the unique identifier and an optional template attribute owned
/// by this object.
/// </summary>
public class TElKMIPCertifyResponse : TElKMIPResponseBatchItem
{
	protected internal string FUniqueIdentifier;

	protected internal TElKMIPTemplateAttribute FTemplateAttribute;

	protected internal override void Clear()
	{
		base.Clear();
		FUniqueIdentifier = "";
		FTemplateAttribute.Clear();
	}

	public TElKMIPCertifyResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base((int)(TSBKMIPKeyOperationType.otCertify), ResultStatus, UniqueID)
	{
		FUniqueIdentifier = UniqueIdentifier;
		FTemplateAttribute = new TElKMIPTemplateAttribute();
	}

	public override void Destroy()
	{
		object o;
		o = FTemplateAttribute;
		SBUtils.__Global.FreeAndNil(ref o);
		FTemplateAttribute = (TElKMIPTemplateAttribute)o;
		base.Destroy();
	}

	/// <summary>
	/// For a status that is not operation-failed, only a non-empty unique identifier is needed
	/// besides the base check.
	/// </summary>
	public override bool IsSet()
	{
		var result = default(bool);
		result = base.IsSet() && (FResultStatus != (int)(TSBKMIPResultStatus.rsOperationFailed) ? FUniqueIdentifier != "" : true);
		return result;
	}

	public override void SaveToNode(TElKMIPNode ANode)
	{
		int i;
		if (!(IsSet()))
			throw new EElKMIPError("Invalid Batch Item");
		base.SaveToNode(ANode);
		if (FResultStatus != (int)(TSBKMIPResultStatus.rsOperationFailed))
		{
			i = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
			ANode[i].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, TSBKMIPType.ktTextString, FUniqueIdentifier));
			if (FTemplateAttribute.IsSet())
			{
				FTemplateAttribute.SaveToNode(ANode[i][ANode[i].AddChildNode(null)], TSBKMIPTemplateAttributeType.tatDefault);
			}

		}

	}

	/// <summary>
	/// Accepts only the unique identifier and template attribute tags in the payload. Any other
	/// child is reported as unknown, and duplicates follow the last-one-wins behaviour of the other
	/// responses.
	/// </summary>
	public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
	{
		var self = this;
		var i = default(int);
		int itemIndex;
		bool foundUniqueIdentifier, foundTemplateAttribute;
		foundUniqueIdentifier = false;
		foundTemplateAttribute = false;
		if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
		{
			Clear();
			itemIndex = self.BaseLoadFromNode(ANode, true);
			if (itemIndex > -1)
			{
				var SBRemoteINode = ANode[itemIndex];
				var stop = SBRemoteINode.ChildNodesCount - 1;
				i = 0;
				if (i <= stop)
				{
					do
					{
						{
							if (SBUtils.__Global.CompareContent(SBRemoteINode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
							{
								if (foundUniqueIdentifier)
									SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPEncodingStructureParsingError.eseDuplicateItem), "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								else
									foundUniqueIdentifier = true;
								FUniqueIdentifier = SBRemoteINode[i].ValueAsString;
							}
							else
								if (SBUtils.__Global.CompareContent(SBRemoteINode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
							{
								if (foundTemplateAttribute)
									SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPEncodingStructureParsingError.eseDuplicateItem), "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								else
									foundTemplateAttribute = true;
								try
								{
									FTemplateAttribute.LoadFromNode(SBRemoteINode[i]);
								}
								catch (Exception)
								{
									SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPValueParsingError.vpeSemanticError), "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}

							}
							else
								SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPEncodingStructureParsingError.eseUnknownItem), "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}

						i++;
					}
					while (!(i > stop));
				}

			}

			if (!(IsSet()))
				SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPValueParsingError.vpeSemanticError), "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
		else
			SBKMIPCommon.__Global.ParsingError((int)(TSBKMIPValueParsingError.vpeSemanticError), "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
	}

	/// <summary>
	/// Throws for a Source of another response type. The base fields are copied first, then the
	/// identifier, and the template attribute is filled in place.
	/// </summary>
	public override void Assign(TElKMIPResponseBatchItem Source)
	{
		object o;
		o = Source;
		if (!(o is TElKMIPCertifyResponse))
			throw new EElKMIPError("Invalid type cast");
		base.Assign(Source);
		FUniqueIdentifier = (o as TElKMIPCertifyResponse).UniqueIdentifier;
		FTemplateAttribute.Assign((o as TElKMIPCertifyResponse).TemplateAttribute);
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

	public TElKMIPTemplateAttribute TemplateAttribute
	{
		get
		{
			return FTemplateAttribute;
		}
	}
}

}
