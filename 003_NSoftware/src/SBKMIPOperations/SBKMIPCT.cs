/*
 * Builds and parses the request payloads of the KMIP locate, check and get batch items on top of
 * TElKMIPRequestBatchItem. Each class keeps its request fields in protected members, and zero or
 * an empty string marks a field as absent. SaveToNode checks IsSet, lets the base class write the
 * common batch item data, then adds a Request Payload child holding only the fields that are set.
 * LoadFromNode goes the other way: it clears the object, asks BaseLoadFromNode for the payload's
 * index, then walks the payload's children by tag, reporting duplicates, out-of-range enumerations
 * and unknown tags through ParsingError. Assign copies one instance into another of the same
 * class.
 */
using System;

using SBKMIPCommon;
using SBKMIPEncodingCommon;
using SBKMIPAttributes;
using SBKMIPConstants;

using SBUtils;

using static SBUtils.__Global;
using static SBKMIPCommon.__Global;
using static SBKMIPEncodingCommon.__Global;

namespace SBKMIPOperations
{
	/// <summary>
	/// Locate request payload: paging limits (maximum items and offset), a storage status mask, an
	/// object group member enumeration and a list of search attributes.
	/// </summary>
	public class TElKMIPLocateRequest : TElKMIPRequestBatchItem
    {

#region Protected fields

		/// <summary>
		/// Zero means not set; SaveToNode writes Maximum Items only when this is positive.
		/// </summary>
		protected internal int FMaximumItems; // Integer
		/// <summary>
		/// Zero means not set; written only when positive.
		/// </summary>
		protected internal int FOffsetItems; // Integer
		/// <summary>
		/// Zero means not set; written only when positive.
		/// </summary>
		protected internal int FStorageStatusMask; // Integer
		/// <summary>
		/// 0 when unset; the setter keeps it within 1..2, but LoadFromNode and Assign can store
		/// other values.
		/// </summary>
		protected internal int FObjectGroupMember; // Integer
		/// <summary>
		/// Created in the constructor and owned by this object; Destroy frees it, while Clear only
		/// empties it.
		/// </summary>
		protected internal TElKMIPAttributesList FAttributes; // TElKMIPAttributesList

#endregion

#region Properties

		public int MaximumItems
		{
			get => FMaximumItems;
			set => FMaximumItems = value;
		}

		public int OffsetItems
		{
			get => FOffsetItems;
			set => FOffsetItems = value;
		}

		public int StorageStatusMask
		{
			get => FStorageStatusMask;
			set => FStorageStatusMask = value;
		}

		public int ObjectGroupMember
		{
			get => FObjectGroupMember;
			set => SetObjectGroupMember(value);
		}

		public TElKMIPAttributesList Attributes => FAttributes;

#endregion

#region Protected methods

		/// <summary>
		/// Accepts only 1 or 2; anything else, including 0, throws EElKMIPError and leaves the
		/// field unchanged. The unset value 0 is therefore reached only through the constructor,
		/// Clear, Assign or LoadFromNode.
		/// </summary>
		protected internal void SetObjectGroupMember(int Value) 
		{
			if ((Value >= 1) 
				&& (Value <= 2)) 
			{
				FObjectGroupMember = Value;
			}
			else 
			{
				throw new EElKMIPError("Unknown Object Group Member");
			}
		}

		/// <summary>
		/// Resets every field to its unset value but keeps the attribute list object, so
		/// FAttributes stays non-null for SaveToNode, LoadFromNode and Assign.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			FMaximumItems = 0;
			FOffsetItems = 0;
			FStorageStatusMask = 0;
			FObjectGroupMember = 0;
			FAttributes.Clear();
		}

#endregion

#region Public methods

		/// <summary>
		/// Passes the locate operation constant and the optional UniqueID to the base; the
		/// attribute list is created here because the other methods use it without a null check.
		/// </summary>
		public TElKMIPLocateRequest(byte[] UniqueID = null) : base (SB_KMIP_OPERATION_LOCATE, UniqueID)
		{
			FAttributes = new TElKMIPAttributesList();
			FMaximumItems = 0;
			FOffsetItems = 0;
			FStorageStatusMask = 0;
			FObjectGroupMember = 0;
		}

		/// <summary>
		/// FreeAndNil takes an object reference by ref, so the field goes through a local object
		/// variable and whatever reference comes back is cast into the field. The list is freed
		/// before the base class is destroyed.
		/// </summary>
		public override void Destroy()
		{
			Object TempObject = FAttributes;
			FreeAndNil(ref TempObject);
			FAttributes = (TElKMIPAttributesList)TempObject;

			base.Destroy();
		}

		/// <summary>
		/// Adds no checks of its own, so validity rests on the base class alone; a locate request
		/// with no search fields counts as set whenever the base does.
		/// </summary>
		public override bool IsSet()
		{
			bool Result = base.IsSet();
			return Result;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			// Throws before anything is written, so ANode is left untouched when the item is not
			// set.
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Batch Item");
			}

			// The common batch item data goes in first, and the payload node is appended after it
			// as another child of ANode.
			base.SaveToNode(ANode);

			// AddChildNode returns the new child's index, which is used below to reach the payload
			// node for every field.
			int ReqID = ANode.AddChildNode(
				new TElKMIPNode(SB_KMIP_TAG_REQUEST_PAYLOAD));

			{
				// Values of zero or below count as unset and are left out; MaximumItems 10 yields
				// an integer Maximum Items node holding 10, while 0 yields none.
				if (FMaximumItems > 0)
				{
					ANode[ReqID].AddChildNode(
						new TElKMIPNode(
							SB_KMIP_TAG_MAXIMUM_ITEMS,
							SB_KMIP_TYPE_INTEGER,
							FMaximumItems));
				}

				if (FOffsetItems > 0)
				{
					ANode[ReqID].AddChildNode(
						new TElKMIPNode(
							SB_KMIP_TAG_OFFSET_ITEMS,
							SB_KMIP_TYPE_INTEGER,
							FOffsetItems));
				}

				if (FStorageStatusMask > 0)
				{
					ANode[ReqID].AddChildNode(
						new TElKMIPNode(
							SB_KMIP_TAG_STORAGE_STATUS_MASK,
							SB_KMIP_TYPE_INTEGER,
							FStorageStatusMask));
				}

				// Written with the enumeration type, not as a plain integer like the three fields
				// above.
				if (FObjectGroupMember > 0)
				{
					ANode[ReqID].AddChildNode(
						new TElKMIPNode(
							SB_KMIP_TAG_OBJECT_GROUP_MEMBER,
							SB_KMIP_TYPE_ENUMERATION,
							FObjectGroupMember));
				}

				// The list writes its entries straight into the payload node, and only when it
				// reports itself set.
				if (FAttributes.IsSet())
				{
					FAttributes.SaveToParentNode(ANode[ReqID]);
				}
			}
		}

		/// <summary>
		/// Reads a batch item node, handing each problem it finds to ParsingError together with
		/// LiberalMode and references to the inherited load result and message fields.
		/// </summary>
		public override void LoadFromNode(
			TElKMIPNode ANode, 
			bool LiberalMode = true)
		{
			TElKMIPAttributeFactory AttrFactory;
			int i, j, k;
			// Each Found flag records whether its tag has been seen already, so a second
			// occurrence is reported as a duplicate with code 3.
			bool MPFound = false;
			bool OIFound = false;
			bool SSFound = false;
			bool GMFound = false;

			// Only a Batch Item tag is accepted; any other tag is reported as a wrong tag name
			// without clearing the object.
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
			{
				// Clearing first drops values and attributes from an earlier load, so fields
				// missing from this node end up unset rather than stale.
				Clear();

				// BaseLoadFromNode reads the common batch item data and returns the position of
				// the payload child; the code treats any value above -1 as that index.
				j = BaseLoadFromNode(ANode, true);

				if (j > -1)
				{
					TElKMIPNode PayloadNode = ANode[j];
					for (i = 0; i <= PayloadNode.ChildNodesCount - 1; i++)
					{
						if (CompareContent(PayloadNode[i].TagName, SB_KMIP_TAG_MAXIMUM_ITEMS))
						{
							if (MPFound)
							{
								ParsingError(
									3, 
									"Message contains duplicate fields", 
									LiberalMode, 
									ref FLoadResult, 
									ref FLoadErrorMessage);
							}
							else
							{
								MPFound = true;
							}

							// The assignment follows the duplicate check in both branches, so the
							// value read last is the one kept.
							FMaximumItems = 
								PayloadNode[i].ValueAsInteger;
						}
						else if (CompareContent(
							PayloadNode[i].TagName, 
							SB_KMIP_TAG_OFFSET_ITEMS))
						{
							if (OIFound)
							{
								ParsingError(
									3,
									"Message contains duplicate fields", 
									LiberalMode, 
									ref FLoadResult, 
									ref FLoadErrorMessage);
							}
							else
							{
								OIFound = true;
							}

							FOffsetItems = 
								PayloadNode[i].ValueAsInteger;
						}
						else if (CompareContent(
							PayloadNode[i].TagName, 
							SB_KMIP_TAG_STORAGE_STATUS_MASK))
						{
							if (SSFound)
							{
								ParsingError(
									3, 
									"Message contains duplicate fields", 
									LiberalMode, 
									ref FLoadResult, 
									ref FLoadErrorMessage);
							}
							else
							{
								SSFound = true;
							}

							FStorageStatusMask = 
								PayloadNode[i].ValueAsInteger;
						}
						else if (CompareContent(
							PayloadNode[i].TagName, 
							SB_KMIP_TAG_OBJECT_GROUP_MEMBER))
						{
							if (GMFound)
							{
								ParsingError(
									3, 
									"Message contains duplicate fields", 
									LiberalMode, 
									ref FLoadResult, 
									ref FLoadErrorMessage);
							}
							else
							{
								GMFound = true;
							}

							// The raw value is stored before the range check, so an out-of-range
							// value stays in the field after the error is reported, whereas the
							// property setter would reject it.
							FObjectGroupMember = 
								PayloadNode[i].ValueAsInteger;

							if (!((FObjectGroupMember >= 1) 
								&& (FObjectGroupMember <= 2)))
							{
								ParsingError(
									4, 
									"Unknown Object Group Member", 
									LiberalMode, 
									ref FLoadResult, 
									ref FLoadErrorMessage);
							}
						}
						else if (CompareContent(
							PayloadNode[i].TagName, 
							SB_KMIP_TAG_ATTRIBUTE))
						{
							// A fresh factory per attribute builds an instance of the matching
							// attribute class from the node; Add returns its index k, and the
							// stored entry then loads its own content.
							AttrFactory = new TElKMIPAttributeFactory();

							try
							{
								k = FAttributes.Add(
									AttrFactory.CreateInstance(
										PayloadNode[i]));

								FAttributes[k].LoadFromNode(
									PayloadNode[i]);
							}
							catch (Exception)
							{
								// Any exception from creating or loading the attribute becomes a
								// code 5 error; if loading fails after Add, the attribute remains
								// in the list.
								ParsingError(
									5,
									"Invalid Attribute", 
									LiberalMode, 
									ref FLoadResult, 
									ref FLoadErrorMessage);
							}
							finally
							{
								// Runs whether or not the attribute parsed, so each factory is
								// freed within its own loop pass.
								Object TempObject = AttrFactory;
								FreeAndNil(ref TempObject);
								AttrFactory = (TElKMIPAttributeFactory)TempObject;
							}
						}
						else
						{
							// Unknown tags are reported with code 2 and nothing is stored for
							// them.
							ParsingError(
								2,
								"Message contains unknown field(s)", 
								LiberalMode, 
								ref FLoadResult, 
								ref FLoadErrorMessage);
						}
					}
				}
				else
				{
					// Reached when BaseLoadFromNode found no payload; the IsSet check below still
					// runs afterwards.
					ParsingError(
						5, 
						"Invalid Batch Item", 
						LiberalMode, 
						ref FLoadResult, 
						ref FLoadErrorMessage);
				}

				// Runs after every load that got past the tag check, so incomplete base data is
				// reported even when the payload parsed.
				if (!IsSet())
				{
					ParsingError(
						5, 
						"Invalid Batch Item", 
						LiberalMode, 
						ref FLoadResult, 
						ref FLoadErrorMessage);
				}
			}
			else
			{
				ParsingError(
					5, 
					"Wrong Tag Name", 
					LiberalMode, 
					ref FLoadResult, 
					ref FLoadErrorMessage);
			}
		}

		/// <summary>
		/// Rejects a source of any other class with EElKMIPError before changing this object.
		/// </summary>
		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			if (!(Source is TElKMIPLocateRequest))
			{
				throw new EElKMIPError("Invalid type cast");
			}

			base.Assign(Source);

			// The fields are written directly rather than through the properties, so no range
			// check runs; a source with ObjectGroupMember 0 copies as 0 instead of throwing.
			FMaximumItems = ((TElKMIPLocateRequest)Source).MaximumItems;
			FOffsetItems = ((TElKMIPLocateRequest)Source).OffsetItems;
			FStorageStatusMask = ((TElKMIPLocateRequest)Source).StorageStatusMask;
			FObjectGroupMember = ((TElKMIPLocateRequest)Source).ObjectGroupMember;

			// The source's entries are copied into this request's own list object through the
			// list's Assign.
			FAttributes.Assign(((TElKMIPLocateRequest)Source).Attributes);
		}

#endregion

	}

	/// <summary>
	/// Check request payload: the identifier of the object to check plus the usage limits count,
	/// cryptographic usage mask and lease time to test against it. It holds no owned objects and
	/// does not override Destroy.
	/// </summary>
	public class TElKMIPCheckRequest : TElKMIPRequestBatchItem
    {

#region Protected fields

		/// <summary>
		/// An empty string means no identifier, and SaveToNode then omits it.
		/// </summary>
		protected internal string FUniqueIdentifier; // String
		/// <summary>
		/// Stored as 64 bits and written as a KMIP long integer; zero or below is omitted.
		/// </summary>
		protected internal long FUsageLimitsCount; // Int64
		protected internal int FCryptographicUsageMask; // Integer
		/// <summary>
		/// Written with the interval type rather than as a plain integer; zero or below is omitted.
		/// </summary>
		protected internal int FLeaseTime; // Integer

#endregion

#region Properties

		public string UniqueIdentifier
		{
			get => FUniqueIdentifier;
			set => FUniqueIdentifier = value;
		}

		public long UsageLimitsCount
		{
			get => FUsageLimitsCount;
			set => FUsageLimitsCount = value;
		}

		public int CryptographicUsageMask
		{
			get => FCryptographicUsageMask;
			set => FCryptographicUsageMask = value;
		}

		public int LeaseTime
		{
			get => FLeaseTime;
			set => FLeaseTime = value;
		}

#endregion

#region Protected methods

		/// <summary>
		/// Returns every field to its unset value, as the constructor sets them.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			FUniqueIdentifier = "";
			FUsageLimitsCount = 0;
			FCryptographicUsageMask = 0;
			FLeaseTime = 0;
		}

#endregion

#region Public methods

		/// <summary>
		/// Both parameters are optional: the identifier defaults to empty, which SaveToNode omits,
		/// and UniqueID goes to the base along with the check operation constant.
		/// </summary>
		public TElKMIPCheckRequest(string UniqueIdentifier = "", byte[] UniqueID  = null) : base(SB_KMIP_OPERATION_CHECK, UniqueID)
		{
			FUniqueIdentifier = UniqueIdentifier;
			FUsageLimitsCount = 0;
			FCryptographicUsageMask = 0;
			FLeaseTime = 0;
		}

	    /// <summary>
	    /// No checks beyond the base class; the payload fields may all be unset.
	    /// </summary>
	    public override bool IsSet()
		{
			bool Result = base.IsSet();
			return Result;
		}
		
		/// <summary>
		/// Same order as the locate request: IsSet check, base data, then a payload holding only
		/// the fields that are set.
		/// </summary>
		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Batch Item");
			}

			base.SaveToNode(ANode);

			int ReqID = ANode.AddChildNode(
				new TElKMIPNode(SB_KMIP_TAG_REQUEST_PAYLOAD));

			{
				if (FUniqueIdentifier != "")
				{
					ANode[ReqID].AddChildNode(
						new TElKMIPNode(
							SB_KMIP_TAG_UNIQUE_IDENTIFIER, 
							SB_KMIP_TYPE_TEXT_STRING, 
							FUniqueIdentifier));
				}

				// A count of zero or below counts as unset, so a limit of 0 can't be sent.
				if (FUsageLimitsCount > 0)
				{
					ANode[ReqID].AddChildNode(
						new TElKMIPNode(
							SB_KMIP_TAG_USAGE_LIMITS_COUNT, 
							SB_KMIP_TYPE_LONG_INTEGER, 
							FUsageLimitsCount));
				}

				if (FCryptographicUsageMask > 0)
				{
					ANode[ReqID].AddChildNode(
						new TElKMIPNode(
							SB_KMIP_TAG_CRYPTOGRAPHIC_USAGE_MASK, 
							SB_KMIP_TYPE_INTEGER, 
							FCryptographicUsageMask));
				}

				if (FLeaseTime > 0)
				{
					ANode[ReqID].AddChildNode(
						new TElKMIPNode(
							SB_KMIP_TAG_LEASE_TIME, 
							SB_KMIP_TYPE_INTERVAL, 
							FLeaseTime));
				}
			}
		}

		/// <summary>
		/// Same flow as the locate loader without attributes or range checks; each value is read
		/// with the accessor for its wire type, ValueAsInt64 for the usage limits count.
		/// </summary>
		public override void LoadFromNode(
			TElKMIPNode ANode, 
			bool LiberalMode = true)
		{
			int i, j;
			bool UIFound = false;
			bool ULCFound = false;
			bool CUMFound = false;
			bool LTFound = false;

			if (CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();

				j = BaseLoadFromNode(ANode, true);

				if (j > -1)
				{
					TElKMIPNode PayloadNode = ANode[j];
					for (i = 0; i <= PayloadNode.ChildNodesCount - 1; i++)
					{
						if (CompareContent(
							PayloadNode[i].TagName, 
							SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							if (UIFound)
							{
								ParsingError(
									3, 
									"Message contains duplicate fields", 
									LiberalMode, 
									ref FLoadResult, 
									ref FLoadErrorMessage);
							}
							else
							{
								UIFound = true;
							}

							FUniqueIdentifier = 
								PayloadNode[i].ValueAsString;
						}
						else if (CompareContent(
							PayloadNode[i].TagName, 
							SB_KMIP_TAG_USAGE_LIMITS_COUNT))
						{
							if (ULCFound)
							{
								ParsingError(
									3, 
									"Message contains duplicate fields", 
									LiberalMode, 
									ref FLoadResult, 
									ref FLoadErrorMessage);
							}
							else
							{
								ULCFound = true;
							}

							// Read as 64 bits to match the long integer written by SaveToNode.
							FUsageLimitsCount = 
								PayloadNode[i].ValueAsInt64;
						}
						else if (CompareContent(
							PayloadNode[i].TagName, 
							SB_KMIP_TAG_CRYPTOGRAPHIC_USAGE_MASK))
						{
							if (CUMFound)
							{
								ParsingError(
									3,
									"Message contains duplicate fields", 
									LiberalMode, 
									ref FLoadResult, 
									ref FLoadErrorMessage);
							}
							else
							{
								CUMFound = true;
							}

							FCryptographicUsageMask = 
								PayloadNode[i].ValueAsInteger;
						}
						else if (CompareContent(
							PayloadNode[i].TagName, 
							SB_KMIP_TAG_LEASE_TIME))
						{
							if (LTFound)
							{
								ParsingError(
									3,
									"Message contains duplicate fields", 
									LiberalMode, 
									ref FLoadResult, 
									ref FLoadErrorMessage);
							}
							else
							{
								LTFound = true;
							}

							FLeaseTime = 
								PayloadNode[i].ValueAsInteger;
						}
						else
						{
							// Unknown tags are reported with code 2 and nothing is stored for
							// them.
							ParsingError(
								2, 
								"Message contains unknown field(s)", 
								LiberalMode, 
								ref FLoadResult, 
								ref FLoadErrorMessage);
						}
					}
				}
				else
				{
					ParsingError(
						5, 
						"Invalid Batch Item", 
						LiberalMode, 
						ref FLoadResult, 
						ref FLoadErrorMessage);
				}

				// Checked after the payload loop so incomplete base data is reported even when
				// every payload field parsed.
				if (!IsSet())
				{
					ParsingError(
						5,
						"Invalid Batch Item", 
						LiberalMode, 
						ref FLoadResult, 
						ref FLoadErrorMessage);
				}
			}
			else
			{
				ParsingError(
					5, 
					"Wrong Tag Name", 
					LiberalMode, 
					ref FLoadResult, 
					ref FLoadErrorMessage);
			}
		}

		/// <summary>
		/// Copies all four fields directly; none of them need range checks or ownership handling.
		/// </summary>
		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			if (!(Source is TElKMIPCheckRequest))
			{
				throw new EElKMIPError("Invalid type cast");
			}

			base.Assign(Source);

			FUniqueIdentifier = ((TElKMIPCheckRequest)Source).UniqueIdentifier;
			FUsageLimitsCount = ((TElKMIPCheckRequest)Source).UsageLimitsCount;
			FCryptographicUsageMask = ((TElKMIPCheckRequest)Source).CryptographicUsageMask;
			FLeaseTime = ((TElKMIPCheckRequest)Source).LeaseTime;
		}

#endregion

	}

	/// <summary>
	/// Get request payload: the identifier of the object to fetch, the requested key format and
	/// compression types, and an optional key wrapping specification.
	/// </summary>
	public class TElKMIPGetRequest : TElKMIPRequestBatchItem
    {

#region Protected fields

		protected internal string FUniqueIdentifier; // String
		protected internal int FKeyFormatType; // Integer
		protected internal int FKeyCompressionType; // Integer
		/// <summary>
		/// Null when absent. This object owns the instance: the setter stores its own copy, and the
		/// setter, Clear and Destroy free it.
		/// </summary>
		protected internal TELKMPKeyWrappingSpecification FKeyWrappingSpecification; // TELKMPKeyWrappingSpecification

#endregion

#region Properties

		public string UniqueIdentifier
		{
			get => FUniqueIdentifier;
			set => FUniqueIdentifier = value;
		}

		public int KeyFormatType
		{
			get => FKeyFormatType;
			set => SetKeyFormatType(value);
		}

		public int KeyCompressionType
		{
			get => FKeyCompressionType;
			set => SetKeyCompressionType(value);
		}

		public TELKMPKeyWrappingSpecification KeyWrappingSpecification
		{
			get => FKeyWrappingSpecification;
			set => SetKeyWrappingSpecification(value);
		}

#endregion

#region Protected methods

		/// <summary>
		/// Accepts 1 through 21 only; 0 or any value outside that range throws EElKMIPError and
		/// keeps the old value.
		/// </summary>
		protected internal void SetKeyFormatType(int Value) 
		{
			if ((Value >= 1) 
				&& (Value <= 21)) 
			{
				FKeyFormatType = Value;
			}
			else 
			{
				throw new EElKMIPError("Unknown Key Format Type");
			}
		}

		/// <summary>
		/// Accepts 1 through 4 only; anything else throws EElKMIPError and keeps the old value.
		/// </summary>
		protected internal void SetKeyCompressionType(int Value)
		{
			if ((Value >= 1) 
				&& (Value <= 4)) 
			{
				FKeyCompressionType = Value;
			}
			else 
			{
				throw new EElKMIPError("Unknown Key Compression Type");
			}
		}

		/// <summary>
		/// Frees any current specification, then for a non-null Value creates a new instance and
		/// copies Value into it with Assign. The caller keeps its own object, and passing null
		/// simply clears the field.
		/// </summary>
		protected internal void SetKeyWrappingSpecification(
			TELKMPKeyWrappingSpecification Value)
		{
			if (FKeyWrappingSpecification != null)
			{
				Object TempObject = FKeyWrappingSpecification;
				FreeAndNil(ref TempObject);
				FKeyWrappingSpecification = (TELKMPKeyWrappingSpecification)TempObject;
			}

			if (Value != null)
			{
				FKeyWrappingSpecification = new TELKMPKeyWrappingSpecification();
				FKeyWrappingSpecification.Assign(Value);
			}
		}

		/// <summary>
		/// Unlike the locate Clear, which keeps its list, this frees the wrapping specification,
		/// since the field may be null when unset.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			FUniqueIdentifier = "";
			FKeyFormatType = 0;
			FKeyCompressionType = 0;

			if (FKeyWrappingSpecification != null)
			{
				Object TempObject = FKeyWrappingSpecification;
				FreeAndNil(ref TempObject);
				FKeyWrappingSpecification = (TELKMPKeyWrappingSpecification)TempObject;
			}
		}

#endregion

#region Public methods

		/// <summary>
		/// The wrapping specification starts null; only the setter, Assign or LoadFromNode create
		/// one.
		/// </summary>
		public TElKMIPGetRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(SB_KMIP_OPERATION_GET, UniqueID)
		{
			FUniqueIdentifier = UniqueIdentifier;
			FKeyWrappingSpecification = null;
			FKeyFormatType = 0;
			FKeyCompressionType = 0;
		}

	    /// <summary>
	    /// Frees the owned wrapping specification, if any, before the base class is destroyed.
	    /// </summary>
	    public override void Destroy()
	    {
			if (FKeyWrappingSpecification != null)
			{
				Object TempObject = FKeyWrappingSpecification;
				FreeAndNil(ref TempObject);
				FKeyWrappingSpecification = (TELKMPKeyWrappingSpecification)TempObject;
			}

			base.Destroy();
		}

		/// <summary>
		/// No checks beyond the base class; all payload fields are optional here.
		/// </summary>
		public override bool IsSet()
		{
			bool Result = base.IsSet();
			return Result;
		}
		
		/// <summary>
		/// Same order as the other requests: IsSet check, base data, then a payload holding only
		/// the set fields.
		/// </summary>
		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Batch Item");
			}

			base.SaveToNode(ANode);

			int ReqID = ANode.AddChildNode(
				new TElKMIPNode(SB_KMIP_TAG_REQUEST_PAYLOAD));

			{
				if (FUniqueIdentifier != "")
				{
					ANode[ReqID].AddChildNode(
						new TElKMIPNode(
							SB_KMIP_TAG_UNIQUE_IDENTIFIER, 
							SB_KMIP_TYPE_TEXT_STRING, 
							FUniqueIdentifier));
				}

				// Zero means unset, so only a format set through the setter or loaded from a node
				// is written, as an enumeration.
				if (FKeyFormatType > 0)
				{
					ANode[ReqID].AddChildNode(
						new TElKMIPNode(
							SB_KMIP_TAG_KEY_FORMAT_TYPE, 
							SB_KMIP_TYPE_ENUMERATION, 
							FKeyFormatType));
				}

				if (FKeyCompressionType > 0)
				{
					ANode[ReqID].AddChildNode(
						new TElKMIPNode(
							SB_KMIP_TAG_KEY_COMPRESSION_TYPE, 
							SB_KMIP_TYPE_ENUMERATION, 
							FKeyCompressionType));
				}

				// Written only when present and reporting itself set. AddChildNode(null) appends a
				// child to the payload and returns its index, and the node at that index is handed
				// to the specification's SaveToNode to fill in.
				if (FKeyWrappingSpecification != null && FKeyWrappingSpecification.IsSet())
				{
					FKeyWrappingSpecification.SaveToNode(
						ANode[ReqID][ANode[ReqID].AddChildNode(null)]);
				}
			}
		}

		/// <summary>
		/// Same pattern as the other loaders, adding range checks for the two enumerations and a
		/// nested load for the wrapping specification.
		/// </summary>
		public override void LoadFromNode(
			TElKMIPNode ANode, 
			bool LiberalMode = true)
		{
			int i, j;
			bool UIFound = false;
			bool KFTFound = false;
			bool KCTFound = false;
			bool KWSFound = false;

			if (CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();

				j = BaseLoadFromNode(ANode, true);

				if (j > -1)
				{
					TElKMIPNode PayloadNode = ANode[j];
					for (i = 0; i <= PayloadNode.ChildNodesCount - 1; i++)
					{
						if (CompareContent(
							PayloadNode[i].TagName, 
							SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							if (UIFound)
							{
								ParsingError(
									3, 
									"Message contains duplicate fields", 
									LiberalMode, 
									ref FLoadResult, 
									ref FLoadErrorMessage);
							}
							else
							{
								UIFound = true;
							}

							FUniqueIdentifier = 
								PayloadNode[i].ValueAsString;
						}
						else if (CompareContent(
							PayloadNode[i].TagName, 
							SB_KMIP_TAG_KEY_FORMAT_TYPE))
						{
							if (KFTFound)
							{
								ParsingError(
									3, 
									"Message contains duplicate fields", 
									LiberalMode, 
									ref FLoadResult, 
									ref FLoadErrorMessage);
							}
							else
							{
								KFTFound = true;
							}

							// Stored before the 1..21 check, so a reported bad value such as 30
							// still remains in the field.
							FKeyFormatType = 
								PayloadNode[i].ValueAsInteger;

							if(!((FKeyFormatType >= 1) 
								&& (FKeyFormatType <= 21)))
							{
								ParsingError(
									4, 
									"Unknown Key Format Type", 
									LiberalMode, 
									ref FLoadResult, 
									ref FLoadErrorMessage);
							}
						}
						else if (CompareContent(
							PayloadNode[i].TagName, 
							SB_KMIP_TAG_KEY_COMPRESSION_TYPE))
						{
							if (KCTFound)
							{
								ParsingError(
									3, 
									"Message contains duplicate fields", 
									LiberalMode, 
									ref FLoadResult,
									ref FLoadErrorMessage);
							}
							else
							{
								KCTFound = true;
							}

							// Stored before the 1..4 check, so an out-of-range value remains after
							// the error is reported.
							FKeyCompressionType = 
								PayloadNode[i].ValueAsInteger;

							if (!((FKeyCompressionType >= 1) 
								&& (FKeyCompressionType <= 4)))
							{
								ParsingError(
									4, 
									"Unknown Key Compression Type", 
									LiberalMode, 
									ref FLoadResult, 
									ref FLoadErrorMessage);
							}
						}
						else if (CompareContent(
							PayloadNode[i].TagName, 
							SB_KMIP_TAG_KEY_WRAPPING_SPECIFICATION))
						{
							if (KWSFound)
							{
								ParsingError(
									3, 
									"Message contains duplicate fields", 
									LiberalMode, 
									ref FLoadResult, 
									ref FLoadErrorMessage);
							}
							else
							{
								KWSFound = true;
							}

							// A new specification is created for this child and loads itself from
							// the child node.
							FKeyWrappingSpecification = 
								new TELKMPKeyWrappingSpecification();

							try
							{
								FKeyWrappingSpecification.LoadFromNode(
									PayloadNode[i]);
							}
							catch (Exception)
							{
								{
									// On failure the partly loaded specification is passed to
									// FreeAndNil before the error is reported with code 5.
									Object TempObject = FKeyWrappingSpecification;
									FreeAndNil(ref TempObject);
									FKeyWrappingSpecification = (TELKMPKeyWrappingSpecification)TempObject;
								}

								ParsingError(
									5, 
									"Invalid Key Wrapping Specification", 
									LiberalMode, 
									ref FLoadResult, 
									ref FLoadErrorMessage);
							}
						}
						else
						{
							ParsingError(
								2, 
								"Message contains unknown field(s)", 
								LiberalMode, 
								ref FLoadResult, 
								ref FLoadErrorMessage);
						}
					}
				}
				else
				{
					ParsingError(
						5, 
						"Invalid Batch Item", 
						LiberalMode, 
						ref FLoadResult, 
						ref FLoadErrorMessage);
				}

				// Runs after the payload loop, so missing base data is reported even when the
				// payload parsed.
				if (!IsSet())
				{
					ParsingError(
						5, 
						"Invalid Batch Item", 
						LiberalMode, 
						ref FLoadResult, 
						ref FLoadErrorMessage);
				}
			}
			else
			{
				ParsingError(
					5, 
					"Wrong Tag Name", 
					LiberalMode, 
					ref FLoadResult, 
					ref FLoadErrorMessage);
			}
		}

		/// <summary>
		/// Scalar fields go straight into the fields, skipping the setters' range checks, so a
		/// source holding 0 copies without throwing.
		/// </summary>
		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			if (!(Source is TElKMIPGetRequest))
			{
				throw new EElKMIPError("Invalid type cast");
			}

			base.Assign(Source);

			FUniqueIdentifier = ((TElKMIPGetRequest)Source).UniqueIdentifier;
			FKeyFormatType = ((TElKMIPGetRequest)Source).KeyFormatType;
			FKeyCompressionType = ((TElKMIPGetRequest)Source).KeyCompressionType;

			// The wrapping specification goes through the setter, so this request gets its own
			// copy instead of sharing the source's object.
			SetKeyWrappingSpecification(((TElKMIPGetRequest)Source).KeyWrappingSpecification);
		}

#endregion

	}

}
