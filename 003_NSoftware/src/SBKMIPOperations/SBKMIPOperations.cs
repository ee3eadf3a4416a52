/*
 * These are the reply objects for five KMIP operations: register, locate, get, get-attributes and
 * destroy. Each one converts between its own fields and a tree of TElKMIPNode values. A caller
 * builds a reply and calls SaveToNode, which writes the shared header through the base class and
 * then appends a Response Payload node unless the result status is "operation failed".
 * LoadFromNode reverses this. It clears the object, finds the payload through BaseLoadFromNode,
 * reads each payload child by tag, and reports malformed input through ParsingError instead of
 * stopping. IsSet is the validity rule that both directions check.
 */
using System;
using System.Collections.Generic;


using SBUtils;
using SBStringList;
using SBConstants;

using SBKMIPConstants;
using SBKMIPTypes;
using SBKMIPUtils;
using SBKMIPEncodingCommon;
using SBKMIPAttributes;
using SBKMIPCommon;

using static SBKMIPConstants.__Global;
using static SBKMIPEncodingCommon.__Global;


namespace SBKMIPOperations
{ 
	/// <summary>
	/// Reply to a register request: the identifier of the registered object plus an optional
	/// template attribute, both carried inside the payload.
	/// </summary>
	public class TElKMIPRegisterResponse : TElKMIPResponseBatchItem
	{

	/* protected */
		protected internal string FUniqueIdentifier;
		/// <summary>
		/// Created in the constructor and freed only in Destroy. Clear and Assign reuse this
		/// instance instead of replacing it, so the TemplateAttribute getter always returns the
		/// same object while the reply is alive.
		/// </summary>
		protected internal TElKMIPTemplateAttribute FTemplateAttribute;

		/// <summary>
		/// Resets to the empty state that LoadFromNode starts from; the template is emptied in
		/// place rather than released.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			FUniqueIdentifier = "";
			FTemplateAttribute.Clear();
		}

	/* public */
		public TElKMIPRegisterResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base((int)(SB_KMIP_OPERATION_REGISTER), ResultStatus, (byte[])(UniqueID))
		{
			FUniqueIdentifier = UniqueIdentifier;
			// The template always exists after construction, so SaveToNode, Clear and Assign can
			// call into it without a null check.
			FTemplateAttribute = new TElKMIPTemplateAttribute();
		}

		public override void Destroy()
		{
			// FreeAndNil takes an object reference by ref, and a ref argument must be exactly of
			// type object, so the field goes through a local and is written back as null.
			object Obj = FTemplateAttribute;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FTemplateAttribute = (TElKMIPTemplateAttribute)Obj;
			base.Destroy();
		}

		public override bool IsSet()
		{
			// A failed result needs only a valid base header. Any other status also requires a
			// non-empty identifier, so a successful reply built with the default "" is not set.
			bool Result = base.IsSet() && (FResultStatus != (int)(SB_KMIP_RESULT_STATUS_OPERATION_FAILED) ? FUniqueIdentifier != "" : true);
			return Result;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			// Saving requires IsSet, so a non-failed register reply with an empty identifier
			// throws here.
			if (!IsSet())
				throw new EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			if (FResultStatus != (int)(SB_KMIP_RESULT_STATUS_OPERATION_FAILED))
			{
				// The index returned by AddChildNode is kept so the identifier and template can be
				// nested under the new payload node rather than under the batch item.
				int PayloadIndex = ANode.AddChildNode(new TElKMIPNode((byte[])(SB_KMIP_TAG_RESPONSE_PAYLOAD)));
				ANode[PayloadIndex].AddChildNode(new TElKMIPNode((byte[])(SB_KMIP_TAG_UNIQUE_IDENTIFIER), (int)(SB_KMIP_ITEM_TYPE_TEXT_STRING), FUniqueIdentifier));
				// The template is optional on the wire and is written only when it reports itself
				// set. It goes into a child that is added to the payload and addressed by the
				// index AddChildNode(null) returns.
				if (FTemplateAttribute.IsSet())
					FTemplateAttribute.SaveToNode(ANode[PayloadIndex][ANode[PayloadIndex].AddChildNode(null)], TSBKMIPTemplateAttributeType.tatDefault);
			}
		}

		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			TElKMIPRegisterResponse Self = this;
			int Index, PayloadIndex;
			bool UniqueIdentifierFound = false;
			bool TemplateAttributeFound = false;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
			{
				// Clearing first keeps values from an earlier load or Assign from leaking into the
				// result when the incoming payload omits a field.
				Clear();
				// BaseLoadFromNode reads the common header and returns the payload's child index,
				// or -1 when there is no payload. In that case the fields stay cleared and the
				// IsSet check below decides the outcome.
				PayloadIndex = Self.BaseLoadFromNode(ANode, true);
				if (PayloadIndex > (-1))
				{
					TElKMIPNode Payload = ANode[PayloadIndex];
					// The loop turns count-1 into an exclusive end before running. With 3
					// children, LastIndex goes 2 → 3 and Index visits 0, 1, 2. With 0 children,
					// LastIndex is -1 and the guard skips the loop entirely.
					int LastIndex = Payload.ChildNodesCount - 1;
					Index = 0;
					if (Index <= LastIndex)
					{
						LastIndex++;
						do
						{
							if (SBUtils.__Global.CompareContent(Payload[Index].TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
							{
								if (UniqueIdentifierFound)
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								else
									UniqueIdentifierFound = true;
								// A duplicate identifier is reported but still assigned, so the
								// last occurrence in the payload is the one kept.
								FUniqueIdentifier = Payload[Index].ValueAsString;
							}
							else
								if (SBUtils.__Global.CompareContent(Payload[Index].TagName, SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
							{
								if (TemplateAttributeFound)
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								else
									TemplateAttributeFound = true;
								// A template that fails to load is turned into a ParsingError, and
								// the loop continues with the next payload child.
								try
								{
									FTemplateAttribute.LoadFromNode(Payload[Index]);
								}
								catch (Exception )
								{
									SBKMIPCommon.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
							}
							else
								SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							Index++;
						} while (Index != LastIndex);
					}
				}
				// Validity is checked only after every child has been read, so a missing
				// identifier on a non-failed reply is reported once, here.
				if (!IsSet())
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			else
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			// The type check runs before base.Assign so a wrong source changes nothing. The
			// template is copied into the existing instance, not shared with the source.
			if (!((object)(Source) is TElKMIPRegisterResponse))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			FUniqueIdentifier = ((Source as TElKMIPRegisterResponse)).UniqueIdentifier;
			FTemplateAttribute.Assign(((Source as TElKMIPRegisterResponse)).TemplateAttribute);
		}


		public string UniqueIdentifier
		{
			get { return FUniqueIdentifier; }
			set	{ FUniqueIdentifier = value; }
		}

		public TElKMIPTemplateAttribute TemplateAttribute
		{
			get { return FTemplateAttribute; }
		}

	}



	/// <summary>
	/// Reply to a locate request: an optional located-items count and any number of matching object
	/// identifiers.
	/// </summary>
	public class TElKMIPLocateResponse : TElKMIPResponseBatchItem
	{

	/* protected */
		protected internal int FLocatedItems;
		/// <summary>
		/// Owned list of identifiers in payload order. It is created in the constructor, filled by
		/// LoadFromNode or AddUniqueIdentifier, and freed in Destroy.
		/// </summary>
		protected internal TElStringList FUniqueIdentifiers;

		protected internal string GetUniqueIdentifiers(int Index)
		{
			string Result;
			// Indexes at or past Count raise EElKMIPError("List index out of bounds") rather than
			// the list's own exception.
			if (Index < FUniqueIdentifiers.Count)
				Result = FUniqueIdentifiers[Index];
			else
				throw new EElKMIPError("List index out of bounds");
			return Result;
		}


		protected internal int GetUniqueIdentifiersCount()
		{
			int Result = FUniqueIdentifiers.Count;
			return Result;
		}

		protected internal override void Clear()
		{
			TElKMIPLocateResponse Self = this;
			base.Clear();
			FLocatedItems = 0;
			// The count returns to 0 and the list is emptied, so a reload without a Located Items
			// node leaves LocatedItems at 0.
			Self.ClearUniqueIdentifiers();
		}

	/* public */
		public TElKMIPLocateResponse(int ResultStatus, byte[] UniqueID = null) : base((int)(SB_KMIP_OPERATION_LOCATE), ResultStatus, (byte[])(UniqueID))
		{
			FUniqueIdentifiers = new TElStringList();
			FLocatedItems = 0;
		}

		public override void Destroy()
		{
			object Obj = FUniqueIdentifiers;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FUniqueIdentifiers = (TElStringList)Obj;
			base.Destroy();
		}

		public override bool IsSet()
		{
			// No field is required here: a successful locate with no identifiers and no count is
			// still valid.
			bool Result = base.IsSet();
			return Result;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			if (FResultStatus != (int)(SB_KMIP_RESULT_STATUS_OPERATION_FAILED))
			{
				int Index;
				int PayloadIndex = ANode.AddChildNode(new TElKMIPNode((byte[])(SB_KMIP_TAG_RESPONSE_PAYLOAD)));
				// A count of 0 is never written, so saving and then loading a reply whose
				// LocatedItems is 0 returns the same value.
				if (FLocatedItems > 0)
					ANode[PayloadIndex].AddChildNode(new TElKMIPNode((byte[])(SB_KMIP_TAG_LOCATED_ITEMS), (int)(SB_KMIP_ITEM_TYPE_INTEGER), FLocatedItems, (byte[])(null)));
				// The identifiers are written one Unique Identifier node each, in list order,
				// using the same exclusive-end loop as LoadFromNode. An empty list writes nothing.
				int LastIndex = FUniqueIdentifiers.Count - 1;
				Index = 0;
				if (Index <= LastIndex)
				{
					LastIndex++;
					do
					{
						ANode[PayloadIndex].AddChildNode(new TElKMIPNode((byte[])(SB_KMIP_TAG_UNIQUE_IDENTIFIER), (int)(SB_KMIP_ITEM_TYPE_TEXT_STRING), FUniqueIdentifiers[Index]));
						Index++;
					} while (Index != LastIndex);
				}
			}
		}


		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			TElKMIPLocateResponse Self = this;
			int Index, PayloadIndex;
			bool LocatedItemsFound = false;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				PayloadIndex = Self.BaseLoadFromNode(ANode, true);
				if (PayloadIndex > (-1))
				{
					TElKMIPNode Payload = ANode[PayloadIndex];
					int LastIndex = Payload.ChildNodesCount - 1;
					Index = 0;
					if (Index <= LastIndex)
					{
						LastIndex++;
						do
						{
							// Located Items is reported when duplicated, with the last value kept.
							// Unique Identifier is expected to repeat, and each occurrence is
							// appended to the list in payload order.
							if (SBUtils.__Global.CompareContent(Payload[Index].TagName, SB_KMIP_TAG_LOCATED_ITEMS))
							{
								if (LocatedItemsFound)
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								else
									LocatedItemsFound = true;
								FLocatedItems = Payload[Index].ValueAsInteger;
							}
							else
								if (SBUtils.__Global.CompareContent(Payload[Index].TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
								Self.AddUniqueIdentifier(Payload[Index].ValueAsString);
							else
								SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							Index++;
						} while (Index != LastIndex);
					}
				}
				if (!IsSet())
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			else
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			if (!((object)(Source) is TElKMIPLocateResponse))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			// The source's identifier list is copied into this object's own list, so later edits
			// to either reply do not affect the other.
			FUniqueIdentifiers.Assign(((Source as TElKMIPLocateResponse)).FUniqueIdentifiers);
			FLocatedItems = ((Source as TElKMIPLocateResponse)).LocatedItems;
		}


		public void RemoveUniqueIdentifier(int Index)
		{
			// Bounds are left to TElStringList.RemoveAt; later entries shift down by one.
			FUniqueIdentifiers.RemoveAt(Index);
		}


		/// <summary>
		/// Returns the position the list assigns, which is the index to use with the
		/// UniqueIdentifiers indexer.
		/// </summary>
		public int AddUniqueIdentifier(string UniqueIdentifier)
		{
			int Result = FUniqueIdentifiers.Add(UniqueIdentifier);
			return Result;
		}

		public void ClearUniqueIdentifiers()
		{
			FUniqueIdentifiers.Clear();
		}


		public int LocatedItems
		{
			get { return FLocatedItems; }
			set	{ FLocatedItems = value; }
		}


		[System.Runtime.CompilerServices.IndexerName("UniqueIdentifiers")]
		public string this[int Index]
		{
			// Read-only indexer exposed as UniqueIdentifiers. It goes through GetUniqueIdentifiers
			// and so inherits its out-of-bounds error.
			get { TElKMIPLocateResponse Self = this; return Self.GetUniqueIdentifiers(Index); }
		}

		public int UniqueIdentifiersCount
		{
			get { TElKMIPLocateResponse Self = this; return Self.GetUniqueIdentifiersCount(); }
		}

	}



	/// <summary>
	/// Reply to a get request: the object type, the identifier and the returned managed object,
	/// which this reply owns and frees.
	/// </summary>
	public class TElKMIPGetResponse : TElKMIPResponseBatchItem
	{

	/* protected */
		protected internal int FObjectType;
		protected internal string FUniqueIdentifier;
		protected internal TElKMIPObject FReturnedObject;


		protected internal void SetObjectType(int Value)
		{
			int TypeValue = Value;
			// Only values from the certificate constant through the PGP key constant, inclusive,
			// are accepted. Anything else throws, so the property setter cannot store an unknown
			// type, although LoadFromNode can.
			if (((TypeValue >= (int)(SB_KMIP_OBJECT_TYPE_CERTIFICATE)) && (TypeValue <= (int)(SB_KMIP_OBJECT_TYPE_PGP_KEY))))
				FObjectType = Value;
			else
				throw new EElKMIPError("Unknown Object Type");
		}


		protected internal void SetReturnedObject(TElKMIPObject Value)
		{
			TElKMIPObjectFactory Factory;
			object Obj;
			// Any current object is released first. A non-null Value is then copied into a fresh
			// instance that the factory makes to match it, so the caller keeps ownership of Value
			// and this reply owns only its copy.
			if (FReturnedObject != null)
			{
				Obj = FReturnedObject;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FReturnedObject = (TElKMIPObject)Obj;
			}
			if (Value != null)
			{
				// The factory is needed only to create the instance and is freed in the finally
				// block whether creation or Assign succeeds or throws; the catch just rethrows.
				Factory = new TElKMIPObjectFactory();
				try
				{
					try
					{
						FReturnedObject = Factory.CreateInstance(Value);
						FReturnedObject.Assign(Value);
					}
					catch (Exception )
					{
						throw;
					}
				}
				finally
				{
					Obj = Factory;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Factory = (TElKMIPObjectFactory)Obj;
				}
			}
		}

		protected internal override void Clear()
		{
			base.Clear();
			FObjectType = 0;
			FUniqueIdentifier = "";
			// The returned object is freed rather than emptied, because LoadFromNode creates a new
			// one from whichever object tag it finds.
			if (FReturnedObject != null)
			{
				object Obj = FReturnedObject;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FReturnedObject = (TElKMIPObject)Obj;
			}
		}

	/* public */
		public TElKMIPGetResponse(int ResultStatus, byte[] UniqueID = null) : base((int)(SB_KMIP_OPERATION_GET), ResultStatus, (byte[])(UniqueID))
		{
			FReturnedObject = null;
			FObjectType = 0;
			FUniqueIdentifier = "";
		}

		/// <summary>
		/// Routes the type and object through their setters, so an out-of-range type throws during
		/// construction and the object is stored as a copy.
		/// </summary>
		public TElKMIPGetResponse(int ResultStatus, int ObjectType, string UniqueIdentifier, TElKMIPObject ReturnedObject, byte[] UniqueID = null) : this(ResultStatus, UniqueID)
		{
			TElKMIPGetResponse Self = this;
			Self.SetObjectType(ObjectType);
			FUniqueIdentifier = UniqueIdentifier;
			Self.SetReturnedObject(ReturnedObject);
		}

		public override void Destroy()
		{
			if (FReturnedObject != null)
			{
				object Obj = FReturnedObject;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FReturnedObject = (TElKMIPObject)Obj;
			}
			base.Destroy();
		}

		public override bool IsSet()
		{
			// A non-failed reply needs a non-empty identifier, an object type above 0, a non-null
			// returned object and that object being set. The checks are short-circuited, so IsSet
			// is never called on a null object. A failed reply needs only the base header.
			bool Result = base.IsSet() && (FResultStatus != (int)(SB_KMIP_RESULT_STATUS_OPERATION_FAILED) ? ((FUniqueIdentifier != "" && FObjectType > 0) ? FReturnedObject != null : false) && FReturnedObject.IsSet() : true);
			return Result;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			if (FResultStatus != (int)(SB_KMIP_RESULT_STATUS_OPERATION_FAILED))
			{
				int PayloadIndex = ANode.AddChildNode(new TElKMIPNode((byte[])(SB_KMIP_TAG_RESPONSE_PAYLOAD)));
				// Object Type is written as an enumeration ahead of the identifier, followed by
				// the object's own node.
				ANode[PayloadIndex].AddChildNode(new TElKMIPNode((byte[])(SB_KMIP_TAG_OBJECT_TYPE), (int)(SB_KMIP_ITEM_TYPE_ENUMERATION), FObjectType, (byte[])(null)));
				ANode[PayloadIndex].AddChildNode(new TElKMIPNode((byte[])(SB_KMIP_TAG_UNIQUE_IDENTIFIER), (int)(SB_KMIP_ITEM_TYPE_TEXT_STRING), FUniqueIdentifier));
				// IsSet has already required a set object for non-failed replies, so this
				// condition always holds when reached.
				if (FReturnedObject != null && FReturnedObject.IsSet())
					FReturnedObject.SaveToNode(ANode[PayloadIndex][ANode[PayloadIndex].AddChildNode(null)]);
			}
		}


		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			TElKMIPGetResponse Self = this;
			int Index, PayloadIndex;
			bool UniqueIdentifierFound = false;
			bool ObjectTypeFound = false;
			bool ObjectFound = false;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				PayloadIndex = Self.BaseLoadFromNode(ANode, true);
				if (PayloadIndex > (-1))
				{
					TElKMIPObjectFactory Factory;
					TElKMIPNode Payload = ANode[PayloadIndex];
					int LastIndex = Payload.ChildNodesCount - 1;
					Index = 0;
					if (Index <= LastIndex)
					{
						LastIndex++;
						do
						{
							// Each of the three field kinds is tracked separately. A duplicate is
							// reported, but the later node still overwrites the earlier value.
							if (SBUtils.__Global.CompareContent(Payload[Index].TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
							{
								if (UniqueIdentifierFound)
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								else
									UniqueIdentifierFound = true;
								FUniqueIdentifier = Payload[Index].ValueAsString;
							}
							else
								if (SBUtils.__Global.CompareContent(Payload[Index].TagName, SB_KMIP_TAG_OBJECT_TYPE))
							{
								if (ObjectTypeFound)
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								else
									ObjectTypeFound = true;
								// The object type is stored even when it is out of range, and the
								// error is only reported. IsSet still accepts any value above 0,
								// so in liberal mode an unknown type can survive the load.
								FObjectType = Payload[Index].ValueAsInteger;
								int TypeValue = FObjectType;
								if (((TypeValue >= (int)(SB_KMIP_OBJECT_TYPE_CERTIFICATE)) && (TypeValue <= (int)(SB_KMIP_OBJECT_TYPE_PGP_KEY))))
								{
								}
								else
									SBKMIPCommon.__Global.ParsingError(4, "Unknown Object Type", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
								if (((((((SBUtils.__Global.CompareContent(Payload[Index].TagName, SB_KMIP_TAG_CERTIFICATE) || SBUtils.__Global.CompareContent(Payload[Index].TagName, SB_KMIP_TAG_SYMMETRIC_KEY)) || SBUtils.__Global.CompareContent(Payload[Index].TagName, SB_KMIP_TAG_PUBLIC_KEY)) || SBUtils.__Global.CompareContent(Payload[Index].TagName, SB_KMIP_TAG_PRIVATE_KEY)) || SBUtils.__Global.CompareContent(Payload[Index].TagName, SB_KMIP_TAG_SPLIT_KEY)) || SBUtils.__Global.CompareContent(Payload[Index].TagName, SB_KMIP_TAG_SECRET_DATA)) || SBUtils.__Global.CompareContent(Payload[Index].TagName, SB_KMIP_TAG_OPAQUE_OBJECT)) || SBUtils.__Global.CompareContent(Payload[Index].TagName, SB_KMIP_TAG_PGP_KEY))
							{
								// Any of the eight object tags counts as the returned object. A
								// second one is reported as a duplicate and replaces the first.
								if (ObjectFound)
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								else
									ObjectFound = true;
								Factory = new TElKMIPObjectFactory();
								object Obj;
								try
								{
									try
									{
										// The factory picks the concrete object class from the
										// node's tag name, and the new instance then parses that
										// same node.
										FReturnedObject = Factory.CreateInstance(Payload[Index].TagName);
										FReturnedObject.LoadFromNode(Payload[Index]);
									}
									catch (Exception )
									{
										// A failed parse frees the half-built object and leaves
										// the field null. IsSet then fails for a non-failed reply
										// and an "Invalid Batch Item" error follows after the
										// loop.
										Obj = FReturnedObject;
										SBUtils.__Global.FreeAndNil(ref Obj);
										FReturnedObject = (TElKMIPObject)Obj;
										SBKMIPCommon.__Global.ParsingError(5, "Invalid Object", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
									}
								}
								finally
								{
									Obj = Factory;
									SBUtils.__Global.FreeAndNil(ref Obj);
									Factory = (TElKMIPObjectFactory)Obj;
								}
							}
							else
								SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							Index++;
						} while (Index != LastIndex);
					}
				}
				if (!IsSet())
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			else
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			TElKMIPGetResponse Self = this;
			if (!((object)(Source) is TElKMIPGetResponse))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			FObjectType = ((Source as TElKMIPGetResponse)).ObjectType;
			FUniqueIdentifier = ((Source as TElKMIPGetResponse)).UniqueIdentifier;
			// The returned object goes through SetReturnedObject, so this reply gets its own copy
			// and any object it already held is released first.
			Self.SetReturnedObject(((Source as TElKMIPGetResponse)).ReturnedObject);
		}

	/* properties */

		public int ObjectType
		{
			get { return FObjectType; }
			// Values outside the accepted range throw from SetObjectType and leave the previous
			// type in place.
			set { TElKMIPGetResponse Self = this; Self.SetObjectType(value); }
		}

		public string UniqueIdentifier
		{
			get { return FUniqueIdentifier; }
			set	{ FUniqueIdentifier = value; }
		}


		public TElKMIPObject ReturnedObject
		{
			get { return FReturnedObject; }
			set { TElKMIPGetResponse Self = this; Self.SetReturnedObject(value); }
		}

	}



	/// <summary>
	/// Reply to a get-attributes request: an identifier plus a list of attributes, each built by a
	/// factory from its own node.
	/// </summary>
	public class TElKMIPGetAttributesResponse : TElKMIPResponseBatchItem
	{

	/* protected */
		protected internal string FUniqueIdentifier;
		protected internal TElKMIPAttributesList FAttributes;

		protected internal override void Clear()
		{
			base.Clear();
			FUniqueIdentifier = "";
			FAttributes.Clear();
		}

	/* public */
		public TElKMIPGetAttributesResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base((int)(SB_KMIP_OPERATION_GET_ATTRIBUTES), ResultStatus, (byte[])(UniqueID))
		{
			FUniqueIdentifier = UniqueIdentifier;
			FAttributes = new TElKMIPAttributesList();
		}

		public override void Destroy()
		{
			object Obj = FAttributes;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FAttributes = (TElKMIPAttributesList)Obj;
			base.Destroy();
		}

		public override bool IsSet()
		{
			// Attributes are optional: a non-failed reply needs only a non-empty identifier.
			bool Result = base.IsSet() && (FResultStatus != (int)(SB_KMIP_RESULT_STATUS_OPERATION_FAILED) ? FUniqueIdentifier != "" : true);
			return Result;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			if (FResultStatus != (int)(SB_KMIP_RESULT_STATUS_OPERATION_FAILED))
			{
				int PayloadIndex = ANode.AddChildNode(new TElKMIPNode((byte[])(SB_KMIP_TAG_RESPONSE_PAYLOAD)));
				ANode[PayloadIndex].AddChildNode(new TElKMIPNode((byte[])(SB_KMIP_TAG_UNIQUE_IDENTIFIER), (int)(SB_KMIP_ITEM_TYPE_TEXT_STRING), FUniqueIdentifier));
				// The attributes are written directly as children of the payload through
				// SaveToParentNode, with no wrapping node. This matches LoadFromNode, which finds
				// them as Attribute children of the payload.
				if (FAttributes.IsSet())
					FAttributes.SaveToParentNode(ANode[PayloadIndex]);
			}
		}


		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			TElKMIPGetAttributesResponse Self = this;
			int Index, PayloadIndex, AttributeIndex;
			TElKMIPAttributeFactory Factory;
			bool UniqueIdentifierFound = false;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				PayloadIndex = Self.BaseLoadFromNode(ANode, true);
				if (PayloadIndex > (-1))
				{
					TElKMIPNode Payload = ANode[PayloadIndex];
					int LastIndex = Payload.ChildNodesCount - 1;
					Index = 0;
					if (Index <= LastIndex)
					{
						LastIndex++;
						do
						{
							if (SBUtils.__Global.CompareContent(Payload[Index].TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
							{
								if (UniqueIdentifierFound)
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								else
									UniqueIdentifierFound = true;
								FUniqueIdentifier = Payload[Index].ValueAsString;
							}
							else
								if (SBUtils.__Global.CompareContent(Payload[Index].TagName, SB_KMIP_TAG_ATTRIBUTE))
							{
								// A new factory is made for each Attribute node and freed in
								// finally, even when creating or loading the attribute throws.
								Factory = new TElKMIPAttributeFactory();
								try
								{
									try
									{
										// The factory picks the attribute class by inspecting the
										// node, and the instance is added to the list before it
										// parses the node. A load failure inside this try becomes
										// an "Invalid Attribute" ParsingError, and the loop moves
										// on.
										AttributeIndex = FAttributes.Add(Factory.CreateInstance(Payload[Index]));
										FAttributes[AttributeIndex].LoadFromNode(Payload[Index]);
									}
									catch (Exception )
									{
										SBKMIPCommon.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
									}
								}
								finally
								{
									object Obj = Factory;
									SBUtils.__Global.FreeAndNil(ref Obj);
									Factory = (TElKMIPAttributeFactory)Obj;
								}
							}
							else
								SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							Index++;
						} while (Index != LastIndex);
					}
				}
				// Validity is checked after all attributes are read; an empty attribute list does
				// not by itself fail it.
				if (!IsSet())
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			else
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			if (!((object)(Source) is TElKMIPGetAttributesResponse))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			FUniqueIdentifier = ((Source as TElKMIPGetAttributesResponse)).UniqueIdentifier;
			FAttributes.Assign(((Source as TElKMIPGetAttributesResponse)).Attributes);
		}


		public string UniqueIdentifier
		{
			get { return FUniqueIdentifier; }
			set	{ FUniqueIdentifier = value; }
		}

		public TElKMIPAttributesList Attributes
		{
			get { return FAttributes; }
		}

	}



	/// <summary>
	/// Reply to a destroy request; its payload is just the identifier of the destroyed object.
	/// </summary>
	public class TElKMIPDestroyResponse : TElKMIPResponseBatchItem
	{

	/* protected */
		protected internal string FUniqueIdentifier;

		protected internal override void Clear()
		{
			base.Clear();
			FUniqueIdentifier = "";
		}

	/* public */
		public TElKMIPDestroyResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base((int)(SB_KMIP_OPERATION_DESTROY), ResultStatus, (byte[])(UniqueID))
		{
			FUniqueIdentifier = UniqueIdentifier;
		}

		public override bool IsSet()
		{
			// Same rule as the other identifier-carrying replies: the identifier is mandatory
			// unless the result is "operation failed".
			bool Result = base.IsSet() && (FResultStatus != (int)(SB_KMIP_RESULT_STATUS_OPERATION_FAILED) ? FUniqueIdentifier != "" : true);
			return Result;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			if (FResultStatus != (int)(SB_KMIP_RESULT_STATUS_OPERATION_FAILED))
			{
				int PayloadIndex = ANode.AddChildNode(new TElKMIPNode((byte[])(SB_KMIP_TAG_RESPONSE_PAYLOAD)));
				ANode[PayloadIndex].AddChildNode(new TElKMIPNode((byte[])(SB_KMIP_TAG_UNIQUE_IDENTIFIER), (int)(SB_KMIP_ITEM_TYPE_TEXT_STRING), FUniqueIdentifier));
			}
		}


		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			TElKMIPDestroyResponse Self = this;
			int Index, PayloadIndex;
			bool UniqueIdentifierFound = false;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				PayloadIndex = Self.BaseLoadFromNode(ANode, true);
				if (PayloadIndex > (-1))
				{
					TElKMIPNode Payload = ANode[PayloadIndex];
					int LastIndex = Payload.ChildNodesCount - 1;
					Index = 0;
					if (Index <= LastIndex)
					{
						LastIndex++;
						do
						{
							// Unique Identifier is the only payload child accepted here. Any other
							// tag is reported as unknown, and a repeated identifier is reported
							// but still overwrites the earlier one.
							if (SBUtils.__Global.CompareContent(Payload[Index].TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
							{
								if (UniqueIdentifierFound)
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								else
									UniqueIdentifierFound = true;
								FUniqueIdentifier = Payload[Index].ValueAsString;
							}
							else
								SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							Index++;
						} while (Index != LastIndex);
					}
				}
				if (!IsSet())
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			else
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			if (!((object)(Source) is TElKMIPDestroyResponse))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			FUniqueIdentifier = ((Source as TElKMIPDestroyResponse)).UniqueIdentifier;
		}


		public string UniqueIdentifier
		{
			get { return FUniqueIdentifier; }
			set	{ FUniqueIdentifier = value; }
		}

	}


} // namespace SBKMIPOperations
