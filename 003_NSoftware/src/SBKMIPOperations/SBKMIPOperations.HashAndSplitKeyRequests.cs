/*
 * Builds, writes and parses two KMIP request batch items, a hash request and a create-split-key
 * request, each keeping its payload fields and converting them to and from a TElKMIPNode tree.
 * Both classes follow the same path. Setters and constructors fill fields, and IsSet decides
 * whether the required ones are present. SaveToNode refuses an incomplete item, and otherwise lets
 * the base write its part and then appends a request-payload child holding one node per present
 * field. LoadFromNode clears the item, lets the base class read its part, walks the payload
 * children by tag and reports problems through ParsingError with FLoadResult, FLoadErrorMessage
 * and the LiberalMode flag.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using SBUtils;
using SBConstants;
using SBBinaryTreeUtils;
using SBSocket;
using SBKMIPCommon;
using SBKMIPConstants;
using SBKMIPConnection;
using SBKMIPAttributes;
using SBKMIPEncodingCommon;

namespace SBKMIPOperations
{
	/* TElKMIPHashRequest */



	public class TElKMIPHashRequest : TElKMIPRequestBatchItem
	{
		/// <summary>
		/// Owned nested object created in the constructor, replaced on load and freed in Destroy;
		/// IsSet requires it to report IsSet, so it is the one payload field a hash request cannot
		/// leave out.
		/// </summary>
		protected internal SBKMIPAttributes.TElKMIPCryptographicParameters FCryptographicParameters;
		/// <summary>
		/// Byte payload fields where an empty array means absent and is left out by SaveToNode; the
		/// setters and Assign store CloneArray results, while LoadFromNode stores the node's
		/// ValueAsByteArray directly.
		/// </summary>
		protected internal byte[] FData;
		protected internal byte[] FCorrelationValue;
		/// <summary>
		/// Written only when true, so a false flag and a missing tag both load back as false.
		/// </summary>
		protected internal bool FInitIndicator;
		protected internal bool FFinalIndicator;
		protected internal void SetData(byte[] Value)
		{
			FData = SBUtils.__Global.CloneArray(Value);
		}
		protected internal void SetCorrelationValue(byte[] Value)
		{
			FCorrelationValue = SBUtils.__Global.CloneArray(Value);
		}
		/// <summary>
		/// Resets every payload field to its absent state so LoadFromNode starts from a blank item;
		/// the nested parameters object is cleared in place rather than replaced.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			FData = SBUtils.__Global.EmptyArray();
			FCorrelationValue = SBUtils.__Global.EmptyArray();
			FInitIndicator = false;
			FFinalIndicator = false;
			FCryptographicParameters.Clear();
		}
		/// <summary>
		/// Fields start absent, so the item cannot be saved until CryptographicParameters reports
		/// IsSet.
		/// </summary>
		public TElKMIPHashRequest(byte[] UniqueID = null) : base(39, UniqueID)
		{
			FCryptographicParameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
			FData = SBUtils.__Global.EmptyArray();
			FCorrelationValue = SBUtils.__Global.EmptyArray();
			FInitIndicator = false;
			FFinalIndicator = false;
		}
		/// <summary>
		/// FreeAndNil takes an object by ref, so the field goes through a local and the result is
		/// cast back before the base teardown runs.
		/// </summary>
		public override void Destroy()
		{
			object ParamsObj = FCryptographicParameters;
			SBUtils.__Global.FreeAndNil(ref ParamsObj);
			FCryptographicParameters = (SBKMIPAttributes.TElKMIPCryptographicParameters)(ParamsObj);
			base.Destroy();
		}
		/// <summary>
		/// Data, correlation value and both indicators are optional and play no part in this check.
		/// </summary>
		public override bool IsSet()
		{
			bool Result = base.IsSet() && FCryptographicParameters.IsSet();
			return Result;
		}
		/// <summary>
		/// Throws rather than writing an incomplete item; the base writes its nodes first, then a
		/// request-payload child is appended, and the index AddChildNode returns is how CPNode
		/// addresses that child afterwards.
		/// </summary>
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			}
			base.SaveToNode(ANode);
			int CPNode = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			if (FCryptographicParameters != null)
			{
				// An empty child is added to the payload and handed to the parameters object to
				// fill, with false as its second argument.
				FCryptographicParameters.SaveToNode(ANode[CPNode][ANode[CPNode].AddChildNode(null)], false);
			}
			{
				byte[] DataValue = FData;
				// A null array counts as length 0, so null and empty data are both omitted.
				if ((((DataValue == null) ? 0 : DataValue.Length) > 0))
				{
					ANode[CPNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA, 8, FData));
				}
			}
			{
				byte[] CorrelationValueData = FCorrelationValue;
				if ((((CorrelationValueData == null) ? 0 : CorrelationValueData.Length) > 0))
				{
					ANode[CPNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE, 8, FCorrelationValue));
				}
			}
			if (FInitIndicator)
			{
				ANode[CPNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INIT_INDICATOR, FInitIndicator));
			}
			if (FFinalIndicator)
			{
				ANode[CPNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FINAL_INDICATOR, FFinalIndicator));
			}
		}
		/// <summary>
		/// Accepts only a batch-item node. BaseLoadFromNode reads the base part and returns the
		/// index of the child whose children are read here as payload fields, or a negative value.
		/// Each payload child is matched by tag name, and problems are passed to ParsingError along
		/// with LiberalMode instead of being thrown here.
		/// </summary>
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			int i;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				// Clearing first means fields absent from the message keep their defaults instead
				// of values left from an earlier load.
				Clear();
				int I = BaseLoadFromNode(ANode, true);
				if (I > - 1)
				{
					SBKMIPEncodingCommon.TElKMIPNode BINode = ANode[I];
					int LastIndex = BINode.ChildNodesCount - 1;
					i = 0;
					// The do-while body runs only when the payload has at least one child; an
					// empty payload skips it and falls through to the IsSet check below, which
					// then reports an invalid item.
					if (i <= LastIndex)
					{
						int Count = LastIndex + 1;
						bool CPExists = false;
						bool DataExists = false;
						bool CorrelationValueExists = false;
						bool InitIndicatorExists = false;
						// One flag per known tag detects repeats; a repeat is reported with code 3
						// but its value is still read, so if parsing continues the later
						// occurrence replaces the earlier one.
						bool FinalIndicatorExists = false;
						do
						{
							if (SBUtils.__Global.CompareContent(BINode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS))
							{
								if (CPExists)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									CPExists = true;
								}
								// A fresh object is created for each occurrence, so a repeated tag
								// does not merge into the parameters read before it.
								FCryptographicParameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
								try
								{
									FCryptographicParameters.LoadFromNode(BINode[i], false);
								}
								catch (System.Exception)
								{
									// A partly loaded parameters object is dropped and replaced by
									// an empty one, so the field never holds half-parsed data; the
									// IsSet check below then reports the item as well.
									object ParamsObj = FCryptographicParameters;
									SBUtils.__Global.FreeAndNil(ref ParamsObj);
									FCryptographicParameters = new SBKMIPAttributes.TElKMIPCryptographicParameters();
									SBKMIPCommon.__Global.ParsingError(5, "Invalid Cryptographic Parameters", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
							}
							else
							{
								if (SBUtils.__Global.CompareContent(BINode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA))
								{
									if (DataExists)
									{
										SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
									}
									else
									{
										DataExists = true;
									}
									FData = BINode[i].ValueAsByteArray;
								}
								else
								{
									if (SBUtils.__Global.CompareContent(BINode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE))
									{
										if (CorrelationValueExists)
										{
											SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
										}
										else
										{
											CorrelationValueExists = true;
										}
										FCorrelationValue = BINode[i].ValueAsByteArray;
									}
									else
									{
										if (SBUtils.__Global.CompareContent(BINode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INIT_INDICATOR))
										{
											if (InitIndicatorExists)
											{
												SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
											}
											else
											{
												InitIndicatorExists = true;
											}
											FInitIndicator = BINode[i].ValueAsBoolean;
										}
										else
										{
											if (SBUtils.__Global.CompareContent(BINode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FINAL_INDICATOR))
											{
												if (FinalIndicatorExists)
												{
													SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
												}
												else
												{
													FinalIndicatorExists = true;
												}
												FFinalIndicator = BINode[i].ValueAsBoolean;
											}
											else
											{
												// Any other tag is reported with code 2 and skipped.
												SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
											}
										}
									}
								}
							}
							i++;
						}
						while(i != Count);
					}
				}
				else
				{
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
				// Runs even after the loop succeeds, so a payload without usable cryptographic
				// parameters is reported as an invalid batch item.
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
		/// Throws on a source of another class; otherwise copies the base state, then the
		/// parameters through their own Assign and the byte arrays through the setters.
		/// </summary>
		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			if (!((Source is SBKMIPOperations.TElKMIPHashRequest)))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			FCryptographicParameters.Assign((Source as SBKMIPOperations.TElKMIPHashRequest).CryptographicParameters);
			SetData((Source as SBKMIPOperations.TElKMIPHashRequest).Data);
			SetCorrelationValue((Source as SBKMIPOperations.TElKMIPHashRequest).CorrelationValue);
			FInitIndicator = (Source as SBKMIPOperations.TElKMIPHashRequest).InitIndicator;
			FFinalIndicator = (Source as SBKMIPOperations.TElKMIPHashRequest).FinalIndicator;
		}
		public SBKMIPAttributes.TElKMIPCryptographicParameters CryptographicParameters
		{
			get
			{
				return FCryptographicParameters;
			}
		}
		public byte[] Data
		{
			get
			{
				return FData;
			}
			set
			{
				SetData(value);
			}
		}
		public byte[] CorrelationValue
		{
			get
			{
				return FCorrelationValue;
			}
			set
			{
				SetCorrelationValue(value);
			}
		}
		public bool InitIndicator
		{
			get
			{
				return FInitIndicator;
			}
			set
			{
				FInitIndicator = value;
			}
		}
		public bool FinalIndicator
		{
			get
			{
				return FFinalIndicator;
			}
			set
			{
				FFinalIndicator = value;
			}
		}
	}

	/* TElKMIPCreateSplitKeyRequest */

	public class TElKMIPCreateSplitKeyRequest : TElKMIPRequestBatchItem
	{
		/// <summary>
		/// Zero means unset; SetObjectType accepts only 1 to 9, and IsSet requires a value above 0.
		/// </summary>
		protected internal int FObjectType;
		protected internal string FUniqueIdentifier;
		/// <summary>
		/// Zero is a legal number for the parts count and threshold, so the two flags below record
		/// whether they were set, and IsSet requires both flags.
		/// </summary>
		protected internal int FSplitKeyParts;
		protected internal int FSplitKeyThreshold;
		/// <summary>
		/// Zero means unset; SetSplitKeyMethod accepts only 1 to 4.
		/// </summary>
		protected internal int FSplitKeyMethod;
		/// <summary>
		/// Empty means absent; SaveToNode writes it only when non-empty.
		/// </summary>
		protected internal byte[] FPrimeFieldSize;
		/// <summary>
		/// Owned nested object; IsSet requires it to report IsSet as well.
		/// </summary>
		protected internal SBKMIPAttributes.TElKMIPTemplateAttribute FTemplateAttribute;
		protected internal bool FIsSetSplitKeyParts;
		protected internal bool FIsSetSplitKeyThreshold;
		/// <summary>
		/// Throws rather than storing a value outside 1 to 9, such as 10; LoadFromNode and Assign
		/// write the field directly and do not pass through here.
		/// </summary>
		protected internal void SetObjectType(int Value)
		{
			int ObjectTypeValue = Value;
			if ((ObjectTypeValue >= 1 && ObjectTypeValue <= 9))
			{
				FObjectType = Value;
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Unknown Object Type");
			}
		}
		/// <summary>
		/// Setting the flag is what makes the value count for IsSet, even when the value is 0.
		/// </summary>
		protected internal void SetSplitKeyParts(int Value)
		{
			FIsSetSplitKeyParts = true;
			FSplitKeyParts = Value;
		}
		protected internal void SetSplitKeyThreshold(int Value)
		{
			FIsSetSplitKeyThreshold = true;
			FSplitKeyThreshold = Value;
		}
		protected internal void SetSplitKeyMethod(int Value)
		{
			int MethodValue = Value;
			if ((MethodValue >= 1 && MethodValue <= 4))
			{
				FSplitKeyMethod = Value;
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Unknown Split Key Method");
			}
		}
		protected internal void SetPrimeFieldSize(byte[] Value)
		{
			FPrimeFieldSize = SBUtils.__Global.CloneArray(Value);
		}
		/// <summary>
		/// The flags are reset but the parts and threshold numbers are not; the old numbers do not
		/// count because IsSet looks only at the flags.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			FObjectType = 0;
			FSplitKeyMethod = 0;
			FUniqueIdentifier = "";
			FIsSetSplitKeyParts = false;
			FIsSetSplitKeyThreshold = false;
			FPrimeFieldSize = SBUtils.__Global.EmptyArray();
			FTemplateAttribute.Clear();
		}
		public TElKMIPCreateSplitKeyRequest(byte[] UniqueID = null) : base(40, UniqueID)
		{
			FTemplateAttribute = new SBKMIPAttributes.TElKMIPTemplateAttribute();
			FObjectType = 0;
			FSplitKeyMethod = 0;
			FUniqueIdentifier = "";
			FIsSetSplitKeyParts = false;
			FIsSetSplitKeyThreshold = false;
			FPrimeFieldSize = SBUtils.__Global.EmptyArray();
		}
		/// <summary>
		/// Runs the parameterless constructor, then the four setters, so an out-of-range object
		/// type or method throws here; IsSet also depends on TemplateAttribute, so this constructor
		/// alone does not make the item saveable.
		/// </summary>
		public TElKMIPCreateSplitKeyRequest(int ObjectType, int SplitKeyParts, int SplitKeyThreshold, int SplitKeyMethod, byte[] UniqueID = null) : this(UniqueID)
		{
			SetObjectType(ObjectType);
			SetSplitKeyParts(SplitKeyParts);
			SetSplitKeyThreshold(SplitKeyThreshold);
			SetSplitKeyMethod(SplitKeyMethod);
		}
		public override void Destroy()
		{
			object TemplateObj = FTemplateAttribute;
			SBUtils.__Global.FreeAndNil(ref TemplateObj);
			FTemplateAttribute = (SBKMIPAttributes.TElKMIPTemplateAttribute)(TemplateObj);
			base.Destroy();
		}
		/// <summary>
		/// Prime field size and unique identifier are optional and play no part here.
		/// </summary>
		public override bool IsSet()
		{
			bool Result = base.IsSet() && FObjectType > 0 && FIsSetSplitKeyParts && FIsSetSplitKeyThreshold && FSplitKeyMethod > 0 && FTemplateAttribute.IsSet();
			return Result;
		}
		/// <summary>
		/// After the IsSet check the required fields are written unconditionally, in this order:
		/// object type, optional unique identifier, parts, threshold, method, optional prime field
		/// size, then the template attribute.
		/// </summary>
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			}
			base.SaveToNode(ANode);
			int CPNode = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			ANode[CPNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OBJECT_TYPE, 5, FObjectType, (byte[])null));
			// An empty identifier is left out of the payload.
			if (FUniqueIdentifier != "")
			{
				ANode[CPNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, FUniqueIdentifier));
			}
			ANode[CPNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SPLIT_KEY_PARTS, 2, FSplitKeyParts, (byte[])null));
			ANode[CPNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SPLIT_KEY_THRESHOLD, 2, FSplitKeyThreshold, (byte[])null));
			ANode[CPNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SPLIT_KEY_METHOD, 5, FSplitKeyMethod, (byte[])null));
			{
				byte[] PrimeFieldSizeValue = FPrimeFieldSize;
				if ((((PrimeFieldSizeValue == null) ? 0 : PrimeFieldSizeValue.Length) > 0))
				{
					ANode[CPNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIME_FIELD_SIZE, 8, FPrimeFieldSize));
				}
			}
			if (FTemplateAttribute.IsSet())
			{
				// Filled into a newly added empty child with the default template attribute type.
				FTemplateAttribute.SaveToNode(ANode[CPNode][ANode[CPNode].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatDefault);
			}
		}
		/// <summary>
		/// Same structure as the hash request loader: batch-item tag check, Clear, base header,
		/// then a walk over the payload children with a flag per tag for the seven known tags.
		/// </summary>
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			int i;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				int I = BaseLoadFromNode(ANode, true);
				if (I > - 1)
				{
					SBKMIPEncodingCommon.TElKMIPNode BINode = ANode[I];
					int LastIndex = BINode.ChildNodesCount - 1;
					i = 0;
					if (i <= LastIndex)
					{
						int Count = LastIndex + 1;
						bool OTExists = false;
						bool UIDExists = false;
						bool SKPExists = false;
						bool SKTExists = false;
						bool SKMExists = false;
						bool PFSExists = false;
						bool TAExists = false;
						do
						{
							int j;
							if (SBUtils.__Global.CompareContent(BINode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OBJECT_TYPE))
							{
								if (OTExists)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									OTExists = true;
								}
								// The value is stored before its range is checked, so an
								// out-of-range object type such as 12 stays in the field after
								// code 4 is reported, and since IsSet only needs a value above 0
								// it then passes that check.
								FObjectType = BINode[i].ValueAsInteger;
								j = FObjectType;
								if (!(j >= 1 && j <= 9))
								{
									SBKMIPCommon.__Global.ParsingError(4, "Unknown Object Type", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
							}
							else
							{
								if (SBUtils.__Global.CompareContent(BINode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
								{
									if (UIDExists)
									{
										SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
									}
									else
									{
										UIDExists = true;
									}
									// The unique identifier is optional; a message without it
									// leaves the empty string set by Clear.
									FUniqueIdentifier = BINode[i].ValueAsString;
								}
								else
								{
									if (SBUtils.__Global.CompareContent(BINode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SPLIT_KEY_PARTS))
									{
										if (SKPExists)
										{
											SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
										}
										else
										{
											SKPExists = true;
										}
										// Going through the setter marks the flag, so a loaded
										// part count of 0 still counts as present.
										SetSplitKeyParts(BINode[i].ValueAsInteger);
									}
									else
									{
										if (SBUtils.__Global.CompareContent(BINode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SPLIT_KEY_THRESHOLD))
										{
											if (SKTExists)
											{
												SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
											}
											else
											{
												SKTExists = true;
											}
											SetSplitKeyThreshold(BINode[i].ValueAsInteger);
										}
										else
										{
											if (SBUtils.__Global.CompareContent(BINode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SPLIT_KEY_METHOD))
											{
												if (SKMExists)
												{
													SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
												}
												else
												{
													SKMExists = true;
												}
												// As with the object type, a method outside 1 to 4
												// is stored and then reported with code 4.
												FSplitKeyMethod = BINode[i].ValueAsInteger;
												j = FSplitKeyMethod;
												if (!(j >= 1 && j <= 4))
												{
													SBKMIPCommon.__Global.ParsingError(4, "Unknown Split Key Method", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
												}
											}
											else
											{
												if (SBUtils.__Global.CompareContent(BINode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIME_FIELD_SIZE))
												{
													if (PFSExists)
													{
														SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
													}
													else
													{
														PFSExists = true;
													}
													FPrimeFieldSize = BINode[i].ValueAsByteArray;
												}
												else
												{
													if (SBUtils.__Global.CompareContent(BINode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
													{
														if (TAExists)
														{
															SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
														}
														else
														{
															TAExists = true;
														}
														try
														{
															// The existing template object is loaded in place;
															// on an exception it is kept rather than replaced,
															// code 5 is reported, and the final IsSet check
															// decides whether the item is usable.
															FTemplateAttribute.LoadFromNode(BINode[i]);
														}
														catch (System.Exception)
														{
															SBKMIPCommon.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
														}
													}
													else
													{
														SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
													}
												}
											}
										}
									}
								}
							}
							i++;
						}
						while(i != Count);
					}
				}
				else
				{
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
				// Reports a missing required field; for example, a payload without a split key
				// threshold tag leaves its flag false, so IsSet fails here.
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
		/// Fields are copied directly, so the range checks in SetObjectType and SetSplitKeyMethod
		/// are not repeated; the set flags come from the source, so parts or a threshold that are
		/// unset there stay unset here.
		/// </summary>
		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			if (!((Source is SBKMIPOperations.TElKMIPCreateSplitKeyRequest)))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			FObjectType = (Source as SBKMIPOperations.TElKMIPCreateSplitKeyRequest).ObjectType;
			FUniqueIdentifier = (Source as SBKMIPOperations.TElKMIPCreateSplitKeyRequest).UniqueIdentifier;
			FSplitKeyParts = (Source as SBKMIPOperations.TElKMIPCreateSplitKeyRequest).SplitKeyParts;
			FSplitKeyThreshold = (Source as SBKMIPOperations.TElKMIPCreateSplitKeyRequest).SplitKeyThreshold;
			FSplitKeyMethod = (Source as SBKMIPOperations.TElKMIPCreateSplitKeyRequest).SplitKeyMethod;
			SetPrimeFieldSize((Source as SBKMIPOperations.TElKMIPCreateSplitKeyRequest).PrimeFieldSize);
			FTemplateAttribute.Assign((Source as SBKMIPOperations.TElKMIPCreateSplitKeyRequest).TemplateAttribute);
			FIsSetSplitKeyParts = (Source as SBKMIPOperations.TElKMIPCreateSplitKeyRequest).IsSetSplitKeyParts;
			FIsSetSplitKeyThreshold = (Source as SBKMIPOperations.TElKMIPCreateSplitKeyRequest).IsSetSplitKeyThreshold;
		}
		/// <summary>
		/// The setter checks the range and throws on values outside 1 to 9.
		/// </summary>
		public int ObjectType
		{
			get
			{
				return FObjectType;
			}
			set
			{
				SetObjectType(value);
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
		public int SplitKeyParts
		{
			get
			{
				return FSplitKeyParts;
			}
			set
			{
				SetSplitKeyParts(value);
			}
		}
		public int SplitKeyThreshold
		{
			get
			{
				return FSplitKeyThreshold;
			}
			set
			{
				SetSplitKeyThreshold(value);
			}
		}
		public int SplitKeyMethod
		{
			get
			{
				return FSplitKeyMethod;
			}
			set
			{
				SetSplitKeyMethod(value);
			}
		}
		public byte[] PrimeFieldSize
		{
			get
			{
				return FPrimeFieldSize;
			}
			set
			{
				SetPrimeFieldSize(value);
			}
		}
		public SBKMIPAttributes.TElKMIPTemplateAttribute TemplateAttribute
		{
			get
			{
				return FTemplateAttribute;
			}
		}
		/// <summary>
		/// Read-only; true after SplitKeyParts is assigned, after that tag is loaded or after
		/// Assign from a source where it is true, and false after Clear.
		/// </summary>
		public bool IsSetSplitKeyParts
		{
			get
			{
				return FIsSetSplitKeyParts;
			}
		}
		public bool IsSetSplitKeyThreshold
		{
			get
			{
				return FIsSetSplitKeyThreshold;
			}
		}
	}

}
