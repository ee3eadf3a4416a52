/*
 * Builds, validates, copies and parses three KMIP request batch items: one that registers a
 * supplied object with its attributes, one that rekeys by identifier, and one that rekeys a key
 * pair. Each class owns its attribute containers from construction until Destroy. Clear resets the
 * fields before loading, and Assign copies field by field from another instance of the same class.
 * SaveToNode first requires IsSet, writes the base fields, then appends a request payload node
 * with only the fields that are present. LoadFromNode walks the payload children by tag, reporting
 * duplicate, unknown or invalid fields through ParsingError with LiberalMode and the load result
 * fields.
 */
using System;

namespace SBKMIPOperations
{
	using SBKMIP = SBKMIPCommon;
	using SBKMIPE = SBKMIPEncodingCommon;
	using SBKMIPA = SBKMIPAttributes;

	/// <summary>
	/// Describes Register operation request
	/// </summary>
	public class TElKMIPRegisterRequest : TElKMIPRequestBatchItem
	{
		/// <summary>
		/// Zero means no type has been chosen; SetObjectType and the loader only accept values 1 to
		/// 9, and IsSet treats any value of 0 or below as missing.
		/// </summary>
		protected internal int FObjectType;
		/// <summary>
		/// Contains Register request object
		/// </summary>
		protected internal SBKMIP.TElKMIPObject FRegisteredObject;
		/// <summary>
		/// Propeties of registered object
		/// </summary>
		protected internal SBKMIPA.TElKMIPTemplateAttribute FTemplateAttribute;
		/// <summary>
		/// Checks the range before storing: 0 or 10 throw EElKMIPError and leave the old value,
		/// while 1 through 9 are stored as given.
		/// </summary>
		protected internal void SetObjectType(int Value)
		{
			if (Value >= 1 && Value <= 9)
				FObjectType = Value;
			else
				throw new SBKMIPConstants.EElKMIPError("Unknown Object Type");
		}
		/// <summary>
		/// Contains Register request object
		/// </summary>
		protected internal void SetRegisteredObject(SBKMIP.TElKMIPObject Value)
		{
			// FreeAndNil takes a ref object, so each owned field is moved into an object local and
			// cast back afterwards with whatever the call leaves in it.
			SBKMIP.TElKMIPObjectFactory Generator;
			object TempObj;

			// The current object is released first, so passing null just empties the slot and the
			// request then fails IsSet.
			if (FRegisteredObject != null)
			{
				TempObj = FRegisteredObject;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FRegisteredObject = (SBKMIP.TElKMIPObject)TempObj;
			}

			if (Value != null)
			{
				// The factory is asked for an instance matching Value, and Assign then fills it
				// from Value, so FRegisteredObject is the factory's instance rather than the
				// caller's reference; the finally block releases the factory on both success and
				// failure.
				Generator = new SBKMIP.TElKMIPObjectFactory();
				try
				{
					FRegisteredObject = Generator.CreateInstance(Value);
					FRegisteredObject.Assign(Value);
				}

				catch (System.Exception)
				{
					throw;
				}
				finally
				{
					TempObj = Generator;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Generator = (SBKMIP.TElKMIPObjectFactory)TempObj;
				}
			}
		}
		/// <summary>
		/// Resets the request to its constructed state before a load. The template attribute is
		/// cleared in place rather than released, because TemplateAttribute hands out this same
		/// instance.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();

			FObjectType = 0;

			if (FRegisteredObject != null)
			{
				object TempObj = FRegisteredObject;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FRegisteredObject = (SBKMIP.TElKMIPObject)TempObj;
			}

			FTemplateAttribute.Clear();
		}


		/// <summary>
		/// The base is built with 3 and the optional UniqueID. The template attribute is created
		/// here and lives until Destroy, so the other methods can call it without null checks.
		/// </summary>
		public TElKMIPRegisterRequest(byte[] UniqueID = null) : base(3, UniqueID)
		{
			FTemplateAttribute = new SBKMIPAttributes.TElKMIPTemplateAttribute();
			FRegisteredObject = null;
			FObjectType = 0;
		}
		/// <summary>
		/// Chains to the first constructor so the template attribute exists before the setters run;
		/// an out-of-range ObjectType throws here.
		/// </summary>
		public TElKMIPRegisterRequest(int ObjectType, SBKMIP.TElKMIPObject RegisteredObject, byte[] UniqueID = null) : this(UniqueID)
		{
			TElKMIPRegisterRequest TempProgressReportVar = this;
			TempProgressReportVar.SetObjectType(ObjectType);
			TempProgressReportVar.SetRegisteredObject(RegisteredObject);
		}

		/// <summary>
		/// Releases both owned objects before base.Destroy; the template attribute is released
		/// unconditionally because the constructor always creates it.
		/// </summary>
		public override void Destroy()
		{
			object TempObj;
			if (FRegisteredObject != null)
			{
				TempObj = FRegisteredObject;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FRegisteredObject = (SBKMIP.TElKMIPObject)TempObj;
			}
			TempObj = FTemplateAttribute;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FTemplateAttribute = (SBKMIPAttributes.TElKMIPTemplateAttribute)TempObj;
			base.Destroy();
		}

		public override bool IsSet()
		{
			// All five conditions must hold. For example, a request with type 2 and an object but
			// an empty template attribute returns false, and SaveToNode then throws.
			bool Result = base.IsSet() && FObjectType > 0 && FRegisteredObject != null && FRegisteredObject.IsSet() && FTemplateAttribute.IsSet();
			return Result;
		}

		/// <summary>
		/// Payload children are written in a fixed order: Object Type (written with encoding 5),
		/// then the template attribute, then the registered object. AddChildNode(null) returns the
		/// index of a new empty child, and each writer fills that child.
		/// </summary>
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");

			base.SaveToNode(ANode);

			int TempNode = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			ANode[TempNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OBJECT_TYPE, 5, FObjectType));
			FTemplateAttribute.SaveToNode(ANode[TempNode][ANode[TempNode].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatDefault);
			FRegisteredObject.SaveToNode(ANode[TempNode][ANode[TempNode].AddChildNode(null)]);
		}

		/// <summary>
		/// Parsing starts from a cleared request, so fields that are missing from the node stay at
		/// their reset values and make the final IsSet check fail.
		/// </summary>
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			TElKMIPRegisterRequest TempProgressReportVar = this;

			int i;
			int NodeIdx;

			bool ObjectTypeSet = false;
			bool ObjectSet = false;
			bool TemplateSet = false;



			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				// BaseLoadFromNode reads the shared batch item fields and returns the index of the
				// child whose children are parsed below as payload fields; -1 means none was
				// found.
				NodeIdx = TempProgressReportVar.BaseLoadFromNode(ANode, true);
				if (NodeIdx > -1)
				{
					var TempNode = ANode[NodeIdx];

					for (i = 0; i < TempNode.ChildNodesCount; i++)
					{
						if (SBUtils.__Global.CompareContent(TempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OBJECT_TYPE))
						{
							// A duplicate is reported, but the later value still overwrites. For
							// example, Object Type nodes holding 2 and then 5 leave FObjectType at
							// 5 and record error 3.
							if (ObjectTypeSet)
								SBKMIP.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								ObjectTypeSet = true;
							// The value is stored before the range check, so an out-of-range type
							// such as 12 stays in the field after error 4 is reported.
							FObjectType = TempNode[i].ValueAsInteger;
							if (FObjectType < 1 || FObjectType > 9)
								SBKMIP.__Global.ParsingError(4, "Unknown Object Type", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
						else if (SBUtils.__Global.CompareContent(TempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CERTIFICATE)
							|| SBUtils.__Global.CompareContent(TempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SYMMETRIC_KEY)
							|| SBUtils.__Global.CompareContent(TempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_KEY)
							|| SBUtils.__Global.CompareContent(TempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY)
							|| SBUtils.__Global.CompareContent(TempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SPLIT_KEY)
							|| SBUtils.__Global.CompareContent(TempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SECRET_DATA)
							|| SBUtils.__Global.CompareContent(TempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OPAQUE_OBJECT)
							|| SBUtils.__Global.CompareContent(TempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PGP_KEY))
						{
							// Each accepted object tag is handled the same way: the factory builds
							// an instance from the tag name, and that instance loads itself from
							// the node.
							if (ObjectSet)
								SBKMIP.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								ObjectSet = true;
							var Generator = new SBKMIP.TElKMIPObjectFactory();
							object TempObj;

							try
							{
								FRegisteredObject = Generator.CreateInstance(TempNode[i].TagName);
								FRegisteredObject.LoadFromNode(TempNode[i]);
							}
							catch (System.Exception)
							{
								// If creating or loading the object fails, the partly built object
								// is released and error 5 is reported, so FRegisteredObject ends
								// up empty and IsSet fails later.
								TempObj = FRegisteredObject;
								SBUtils.__Global.FreeAndNil(ref TempObj);
								FRegisteredObject = (SBKMIP.TElKMIPObject)TempObj;
								SBKMIP.__Global.ParsingError(5, "Invalid Object", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							finally
							{
								TempObj = Generator;
								SBUtils.__Global.FreeAndNil(ref TempObj);
								Generator = (SBKMIP.TElKMIPObjectFactory)TempObj;
							}
						}
						else if (SBUtils.__Global.CompareContent(TempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
						{
							if (TemplateSet)
								SBKMIP.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								TemplateSet = true;
							try
							{
								// Attribute load failures are caught and turned into error 5
								// instead of escaping, so the remaining payload fields are still
								// visited.
								FTemplateAttribute.LoadFromNode(TempNode[i]);
							}
							catch (System.Exception)
							{
								SBKMIP.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else
							SBKMIP.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
				}
				else
					SBKMIP.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				// Runs after the loop even when the payload was missing, so an incomplete request
				// also records error 5.
				if (!IsSet())
					SBKMIP.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			else
				SBKMIP.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

		/// <summary>
		/// Rejects any source that is not a register request. The object type is copied straight
		/// into the field without the 1 to 9 check, the object goes through SetRegisteredObject,
		/// and the template attribute is filled in place.
		/// </summary>
		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			TElKMIPRegisterRequest TempProgressReportVar = this;
			if (!(Source is TElKMIPRegisterRequest))
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");

			base.Assign(Source);
			FObjectType = (Source as SBKMIPOperations.TElKMIPRegisterRequest).ObjectType;
			TempProgressReportVar.SetRegisteredObject((Source as SBKMIPOperations.TElKMIPRegisterRequest).RegisteredObject);
			FTemplateAttribute.Assign((Source as SBKMIPOperations.TElKMIPRegisterRequest).TemplateAttribute);
		}


		/// <summary>
		/// Contains value for Object Type field.
		/// </summary>
		public int ObjectType
		{
			get { return FObjectType; }
			set { TElKMIPRegisterRequest TempValue = this; TempValue.SetObjectType(value); }
		}

		/// <summary>
		/// Contains Register request object
		/// </summary>
		public SBKMIP.TElKMIPObject RegisteredObject
		{
			get { return FRegisteredObject; }
			set { TElKMIPRegisterRequest TempValue = this; TempValue.SetRegisteredObject(value); }
		}

		/// <summary>
		/// Propeties of registered object
		/// </summary>
		public SBKMIPA.TElKMIPTemplateAttribute TemplateAttribute
		{
			get { return FTemplateAttribute; }
		}
	}


	/// <summary>
	/// Describes Rekey operation request
	/// </summary>
	public class TElKMIPRekeyRequest : TElKMIPRequestBatchItem
	{
		/// <summary>
		/// An empty string means no identifier, and then SaveToNode writes no Unique Identifier
		/// node.
		/// </summary>
		protected internal string FUniqueIdentifier;

		/// <summary>
		/// Contains value for Offset field.
		/// </summary>
		protected internal int FOffset;

		/// <summary>
		/// Created in the constructor and released only in Destroy; it is written only when it
		/// reports IsSet.
		/// </summary>
		protected internal SBKMIPA.TElKMIPTemplateAttribute FTemplateAttribute;
		/// <summary>
		/// Returns the identifier to "", the offset to 0 and the template to empty, which are the
		/// values SaveToNode treats as absent.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();

			FUniqueIdentifier = "";
			FOffset = 0;
			FTemplateAttribute.Clear();
		}

		/// <summary>
		/// The base is built with 4 and the optional UniqueID; the identifier defaults to "",
		/// meaning it is omitted on save.
		/// </summary>
		public TElKMIPRekeyRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(4, UniqueID)
		{
			FUniqueIdentifier = UniqueIdentifier;
			FOffset = 0;
			FTemplateAttribute = new SBKMIPA.TElKMIPTemplateAttribute();
		}

		public override void Destroy()
		{
			object TempObj = FTemplateAttribute;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FTemplateAttribute = (SBKMIPAttributes.TElKMIPTemplateAttribute)TempObj;
			base.Destroy();
		}

		/// <summary>
		/// Only the base fields are checked here, so a request with no identifier, offset or
		/// attributes still passes and saves an empty payload.
		/// </summary>
		public override bool IsSet()
		{
			bool Result = base.IsSet();
			return Result;
		}

		/// <summary>
		/// Each payload field is optional. For example, an identifier of "" with an offset of 0 or
		/// -5 writes neither node, while an offset of 30 writes an Offset node with encoding 10.
		/// </summary>
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");

			base.SaveToNode(ANode);

			int PayloadNode = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			if (FUniqueIdentifier != "")
				ANode[PayloadNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, FUniqueIdentifier));
			if (FOffset > 0)
				ANode[PayloadNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OFFSET, 10, FOffset));
			if (FTemplateAttribute.IsSet())
				FTemplateAttribute.SaveToNode(ANode[PayloadNode][ANode[PayloadNode].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatDefault);
		}

		/// <summary>
		/// Follows the register loader: start from a cleared state, locate the payload through
		/// BaseLoadFromNode, then dispatch on each child's tag.
		/// </summary>
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			TElKMIPRekeyRequest TempProgressReportVar = this;

			int i;
			int NodeIdx;

			bool UniqueIdentifierSet = false;
			bool OffsetSet = false;
			bool TemplateSet = false;



			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				NodeIdx = TempProgressReportVar.BaseLoadFromNode(ANode, true);
				if (NodeIdx > -1)
				{
					var TempNode = ANode[NodeIdx];

					for (i = 0; i < TempNode.ChildNodesCount; i++)
					{
						if (SBUtils.__Global.CompareContent(TempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							// As in the other loaders, a repeated identifier reports error 3, and
							// the later value wins.
							if (UniqueIdentifierSet)
								SBKMIP.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								UniqueIdentifierSet = true;
							FUniqueIdentifier = TempNode[i].ValueAsString;
						}
						else if (SBUtils.__Global.CompareContent(TempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OFFSET))
						{
							if (OffsetSet)
								SBKMIP.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								OffsetSet = true;
							// The offset is taken as read, with no range check, so a negative
							// value loads but SaveToNode will not write it back.
							FOffset = TempNode[i].ValueAsInteger;
						}
						else if (SBUtils.__Global.CompareContent(TempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
						{
							if (TemplateSet)
								SBKMIP.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								TemplateSet = true;
							try
							{
								// The template attribute loads into the existing instance; a
								// failure is reported as error 5 and the loop continues.
								FTemplateAttribute.LoadFromNode(TempNode[i]);
							}
							catch (System.Exception)
							{
								SBKMIP.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else
							SBKMIP.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
				}
				else
					SBKMIP.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				// Because IsSet checks only the base here, this mostly catches a failed base load.
				if (!IsSet())
					SBKMIP.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			else
				SBKMIP.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

		/// <summary>
		/// Requires a source of exactly this request family. The string and offset are copied by
		/// value, and the template attribute is filled through Assign so this request keeps its own
		/// instance.
		/// </summary>
		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			if (!(Source is TElKMIPRekeyRequest))
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");

			base.Assign(Source);
			FUniqueIdentifier = (Source as SBKMIPOperations.TElKMIPRekeyRequest).UniqueIdentifier;
			FOffset = (Source as SBKMIPOperations.TElKMIPRekeyRequest).Offset;
			FTemplateAttribute.Assign((Source as SBKMIPOperations.TElKMIPRekeyRequest).TemplateAttribute);
		}


		public string UniqueIdentifier
		{
			get { return FUniqueIdentifier; }
			set { FUniqueIdentifier = value; }
		}

		/// <summary>
		/// Contains value for Offset field
		/// </summary>
		public int Offset
		{
			get { return FOffset; }
			set { FOffset = value; }
		}

		/// <summary>
		/// Operation attributes
		/// </summary>
		public SBKMIPA.TElKMIPTemplateAttribute TemplateAttribute
		{
			get { return FTemplateAttribute; }
		}
	}


	/// <summary>
	/// Rekey Key Pair request
	/// </summary>
	public class TElKMIPRekeyKeyPairRequest : TElKMIPRequestBatchItem
	{
		/// <summary>
		/// An empty string means no private key identifier was given, and SaveToNode then writes no
		/// node for it.
		/// </summary>
		protected internal string FPrivateKeyUniqueIdentifier;
		/// <summary>
		/// Values of 0 or below count as absent when saving.
		/// </summary>
		protected internal int FOffSet;
		/// <summary>
		/// The three attribute sets are separate instances, each written with its own template
		/// kind: common, private or public.
		/// </summary>
		protected internal SBKMIPA.TElKMIPTemplateAttribute FCommonTemplateAttribute;
		protected internal SBKMIPA.TElKMIPTemplateAttribute FPrivateKeyTemplateAttribute;
		protected internal SBKMIPA.TElKMIPTemplateAttribute FPublicKeyTemplateAttribute;
		/// <summary>
		/// Clears each attribute set in place, because the properties expose these same instances
		/// to callers.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();

			FPrivateKeyUniqueIdentifier = "";
			FOffSet = 0;
			FCommonTemplateAttribute.Clear();
			FPrivateKeyTemplateAttribute.Clear();
			FPublicKeyTemplateAttribute.Clear();
		}

		/// <summary>
		/// The base is built with 29 and the optional UniqueID. All three attribute sets are
		/// created here, so the other methods can use them without null checks.
		/// </summary>
		public TElKMIPRekeyKeyPairRequest(string PrivateKeyUniqueIdentifier = "", byte[] UniqueID = null) : base(29, UniqueID)
		{
			FPrivateKeyUniqueIdentifier = PrivateKeyUniqueIdentifier;
			FOffSet = 0;
			FCommonTemplateAttribute = new SBKMIPA.TElKMIPTemplateAttribute();
			FPrivateKeyTemplateAttribute = new SBKMIPA.TElKMIPTemplateAttribute();
			FPublicKeyTemplateAttribute = new SBKMIPA.TElKMIPTemplateAttribute();
		}

		/// <summary>
		/// Releases the three attribute sets in a fixed order before the base is destroyed.
		/// </summary>
		public override void Destroy()
		{
			object TempObj = FCommonTemplateAttribute;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FCommonTemplateAttribute = (SBKMIPAttributes.TElKMIPTemplateAttribute)TempObj;
			TempObj = FPrivateKeyTemplateAttribute;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FPrivateKeyTemplateAttribute = (SBKMIPAttributes.TElKMIPTemplateAttribute)TempObj;
			TempObj = FPublicKeyTemplateAttribute;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FPublicKeyTemplateAttribute = (SBKMIPAttributes.TElKMIPTemplateAttribute)TempObj;
			base.Destroy();
		}

		/// <summary>
		/// Only the base fields are checked, so every payload field of this request is optional.
		/// </summary>
		public override bool IsSet()
		{
			bool Result = base.IsSet();
			return Result;
		}

		/// <summary>
		/// The payload keeps a fixed order: identifier, offset, then the common, private and public
		/// attribute sets, each written only when present. For example, with only the public set
		/// filled, the payload holds a single attribute child written as tatPublic.
		/// </summary>
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");

			base.SaveToNode(ANode);

			int PayloadNode = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			if (FPrivateKeyUniqueIdentifier != "")
				ANode[PayloadNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY_UNIQUE_IDENTIFIER, 7, FPrivateKeyUniqueIdentifier));
			if (FOffSet > 0)
				ANode[PayloadNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OFFSET, 10, FOffSet));
			if (FCommonTemplateAttribute.IsSet())
				FCommonTemplateAttribute.SaveToNode(ANode[PayloadNode][ANode[PayloadNode].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatCommon);
			if (FPrivateKeyTemplateAttribute.IsSet())
				FPrivateKeyTemplateAttribute.SaveToNode(ANode[PayloadNode][ANode[PayloadNode].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatPrivate);
			if (FPublicKeyTemplateAttribute.IsSet())
				FPublicKeyTemplateAttribute.SaveToNode(ANode[PayloadNode][ANode[PayloadNode].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatPublic);
		}

		/// <summary>
		/// Each of the five payload tags has its own seen-flag, so a repeat of one tag reports
		/// error 3 without affecting the others.
		/// </summary>
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			TElKMIPRekeyKeyPairRequest TempProgressReportVar = this;

			int i;
			int NodeIdx;

			bool PrivateKeyUniqueIdentifierSet = false;
			bool OffsetSet = false;
			bool CommonTemplateSet = false;
			bool PrivateKeyTemplateSet = false;
			bool PublicKeyTemplateSet = false;



			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				NodeIdx = TempProgressReportVar.BaseLoadFromNode(ANode, true);
				if (NodeIdx > -1)
				{
					var TempNode = ANode[NodeIdx];

					for (i = 0; i < TempNode.ChildNodesCount; i++)
					{
						if (SBUtils.__Global.CompareContent(TempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY_UNIQUE_IDENTIFIER))
						{
							if (PrivateKeyUniqueIdentifierSet)
								SBKMIP.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								PrivateKeyUniqueIdentifierSet = true;
							FPrivateKeyUniqueIdentifier = TempNode[i].ValueAsString;
						}
						else if (SBUtils.__Global.CompareContent(TempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OFFSET))
						{
							if (OffsetSet)
								SBKMIP.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								OffsetSet = true;
							// The raw integer is kept, and SaveToNode decides whether it is
							// written.
							FOffSet = TempNode[i].ValueAsInteger;
						}
						else if (SBUtils.__Global.CompareContent(TempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_COMMON_TEMPLATE_ATTRIBUTE))
						{
							if (CommonTemplateSet)
								SBKMIP.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								CommonTemplateSet = true;
							try
							{
								// Each attribute set loads from its own tag, so the common,
								// private and public sets cannot overwrite one another.
								FCommonTemplateAttribute.LoadFromNode(TempNode[i]);
							}
							catch (System.Exception)
							{
								SBKMIP.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else if (SBUtils.__Global.CompareContent(TempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY_TEMPLATE_ATTRIBUTE))
						{
							if (PrivateKeyTemplateSet)
								SBKMIP.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								PrivateKeyTemplateSet = true;
							try
							{
								FPrivateKeyTemplateAttribute.LoadFromNode(TempNode[i]);
							}
							catch (System.Exception)
							{
								SBKMIP.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else if (SBUtils.__Global.CompareContent(TempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_KEY_TEMPLATE_ATTRIBUTE))
						{
							if (PublicKeyTemplateSet)
								SBKMIP.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								PublicKeyTemplateSet = true;
							try
							{
								FPublicKeyTemplateAttribute.LoadFromNode(TempNode[i]);
							}
							catch (System.Exception)
							{
								SBKMIP.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else
							SBKMIP.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
				}
				else
					SBKMIP.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				// With IsSet limited to the base, this reports error 5 only when the shared batch
				// fields are incomplete.
				if (!IsSet())
					SBKMIP.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			else
				SBKMIP.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

		/// <summary>
		/// Throws for any other batch item type, then copies the scalar fields and assigns each
		/// attribute set into this request's own instance.
		/// </summary>
		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			if (!(Source is TElKMIPRekeyKeyPairRequest))
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");

			base.Assign(Source);
			FPrivateKeyUniqueIdentifier = (Source as SBKMIPOperations.TElKMIPRekeyKeyPairRequest).PrivateKeyUniqueIdentifier;
			FOffSet = (Source as SBKMIPOperations.TElKMIPRekeyKeyPairRequest).OffSet;
			FCommonTemplateAttribute.Assign((Source as SBKMIPOperations.TElKMIPRekeyKeyPairRequest).CommonTemplateAttribute);
			FPrivateKeyTemplateAttribute.Assign((Source as SBKMIPOperations.TElKMIPRekeyKeyPairRequest).PrivateKeyTemplateAttribute);
			FPublicKeyTemplateAttribute.Assign((Source as SBKMIPOperations.TElKMIPRekeyKeyPairRequest).PublicKeyTemplateAttribute);
		}


		public string PrivateKeyUniqueIdentifier
		{
			get { return FPrivateKeyUniqueIdentifier; }
			set { FPrivateKeyUniqueIdentifier = value; }
		}

		/// <summary>
		/// Plain accessor without validation; values of 0 or below are skipped on save.
		/// </summary>
		public int OffSet
		{
			get { return FOffSet; }
			set { FOffSet = value; }
		}

		/// <summary>
		/// Read-only; callers fill the returned instance directly, and it is written only once it
		/// reports IsSet.
		/// </summary>
		public SBKMIPA.TElKMIPTemplateAttribute CommonTemplateAttribute
		{
			get { return FCommonTemplateAttribute; }
		}

		public SBKMIPA.TElKMIPTemplateAttribute PrivateKeyTemplateAttribute
		{
			get { return FPrivateKeyTemplateAttribute; }
		}

		public SBKMIPA.TElKMIPTemplateAttribute PublicKeyTemplateAttribute
		{
			get { return FPublicKeyTemplateAttribute; }
		}
	}

}
