/*
 * Response batch items for several KMIP lifecycle operations, each converting between its own
 * fields and a TElKMIPNode tree. Every class follows one pattern: the constructor hands a fixed
 * value, ResultStatus and UniqueID to TElKMIPResponseBatchItem; IsSet decides whether the fields
 * are complete; SaveToNode writes the common part through the base and then, unless ResultStatus
 * is 1, one response-payload child. LoadFromNode clears the object, lets BaseLoadFromNode find the
 * payload, walks its children and reports unknown, duplicate or out-of-range fields through
 * ParsingError. Four classes carry a single unique-identifier string, one a validity indicator
 * limited to 1..3, one a list of protocol versions, and one an asynchronous correlation value with
 * a cancellation result limited to 1..5. Assign copies from another item of the same class and
 * throws for any other class.
 */
using System;
using SBUtils;
using SBConstants;
using SBKMIPEncodingCommon;
using SBKMIPCommon;
using SBKMIPConstants;

namespace SBKMIPOperations
{
	#region TElKMIPActivateResponse
	/// <summary>
	/// Response item whose payload holds one unique identifier; the base constructor receives the
	/// fixed value 18 together with ResultStatus and UniqueID.
	/// </summary>
	public class TElKMIPActivateResponse : TElKMIPResponseBatchItem
	{
		/// <summary>
		/// An empty string marks the identifier as absent, and IsSet treats it that way whenever
		/// ResultStatus is not 1.
		/// </summary>
		protected internal string FUniqueIdentifier;
		/// <summary>
		/// LoadFromNode calls this before parsing, so an identifier left over from an earlier load
		/// or from the constructor cannot survive into the new result.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			this.FUniqueIdentifier = "";
		}
		/// <summary>
		/// UniqueIdentifier defaults to empty, so an item built with only a ResultStatus other than
		/// 1 fails IsSet, and therefore SaveToNode, until the property is assigned.
		/// </summary>
		public TElKMIPActivateResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : 
			base(18, ResultStatus, UniqueID) {
			this.FUniqueIdentifier = UniqueIdentifier;
		}
		/// <summary>
		/// Worked cases, assuming the base is set: ResultStatus 1 with an empty identifier gives
		/// true; ResultStatus 0 with an empty identifier gives false; ResultStatus 0 with
		/// identifier "abc" gives true.
		/// </summary>
		public override bool IsSet()
		{
			bool ret = base.IsSet() && (this.FResultStatus != 1 ? this.FUniqueIdentifier != "" : true);
			return ret;
		}
		/// <summary>
		/// Incomplete items throw before anything is added, so this method never leaves ANode
		/// half-written. The base writes the common fields first; the payload follows only when
		/// ResultStatus is not 1, matching the condition IsSet uses.
		/// </summary>
		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!this.IsSet())
			{
				throw new EElKMIPError("Invalid Batch Item");
			}
			base.SaveToNode(ANode);
			if (this.FResultStatus != 1)
			{
				// AddChildNode returns the index of the new payload node, which is then used to
				// nest the identifier under it; 7 is the type argument passed with the string
				// value.
				int I_response_payload = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
				ANode[I_response_payload].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 
					7, this.FUniqueIdentifier));
			}
		}
		/// <summary>
		/// Reads a batch-item node back into this object. A node with any other tag is only
		/// reported, and the fields are not cleared in that case.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				// Clearing first means a field missing from the input ends up empty, which the
				// IsSet check after the loop then reports.
				this.Clear();
				// The returned index picks out the payload child; a negative result means there is
				// none, and only the final IsSet check runs.
				int I_res = this.BaseLoadFromNode(ANode, true);
				if (I_res > -1)
				{
					TElKMIPNode I_response_payload = ANode[I_res];
					int I_unique_identifier_count = 0;
					int I = 0;
					int stop = I_response_payload.ChildNodesCount - 1;
					if (I <= stop)
					{
						stop++;
						do
						{
							if (SBUtils.__Global.CompareContent(I_response_payload[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
							{
								// A second identifier is reported as a duplicate but is still read
								// below, so the last occurrence wins.
								if (I_unique_identifier_count > 0)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref this.FLoadResult, 
										ref this.FLoadErrorMessage);
								}
								else
								{
									I_unique_identifier_count++;
								}
								this.FUniqueIdentifier = I_response_payload[I].ValueAsString;
							}
							else
							{
								// An unrecognised child is reported and the walk continues with
								// the remaining children.
								SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref this.FLoadResult, ref 
									this.FLoadErrorMessage);
							}
							I++;
						} while (I != stop);
					}
				}
				// With ResultStatus other than 1, a payload that never supplied an identifier is
				// reported here rather than inside the loop.
				if (!this.IsSet())
				{
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
			}
		}
		/// <summary>
		/// The type check comes before base.Assign, so a source of another class throws without
		/// changing this object.
		/// </summary>
		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			if (!(Source is TElKMIPActivateResponse))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			this.FUniqueIdentifier = (Source as TElKMIPActivateResponse).UniqueIdentifier;
		}
		public string UniqueIdentifier
		{
			get { return this.FUniqueIdentifier; }
			set { this.FUniqueIdentifier = value; }
		}
	}
	#endregion
	#region TElKMIPRevokeResponse
	/// <summary>
	/// Same structure and rules as the Activate response, with 19 passed to the base constructor.
	/// </summary>
	public class TElKMIPRevokeResponse : TElKMIPResponseBatchItem
	{
		protected internal string FUniqueIdentifier;
		protected internal override void Clear()
		{
			base.Clear();
			this.FUniqueIdentifier = "";
		}
		public TElKMIPRevokeResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : 
			base(19, ResultStatus, UniqueID) {
			this.FUniqueIdentifier = UniqueIdentifier;
		}
		/// <summary>
		/// Worked case: ResultStatus 1 with an empty identifier is complete if the base is set; any
		/// other status needs a non-empty identifier.
		/// </summary>
		public override bool IsSet()
		{
			bool ret = base.IsSet() && (this.FResultStatus != 1 ? this.FUniqueIdentifier != "" : true);
			return ret;
		}
		/// <summary>
		/// The payload test below must stay in step with the IsSet condition, otherwise an item
		/// could be saved without a required identifier.
		/// </summary>
		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!this.IsSet())
			{
				throw new EElKMIPError("Invalid Batch Item");
			}
			base.SaveToNode(ANode);
			if (this.FResultStatus != 1)
			{
				int I_response_payload = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
				ANode[I_response_payload].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 
					7, this.FUniqueIdentifier));
			}
		}
		/// <summary>
		/// Parsing steps are clear, base load, payload walk, then a completeness check; reordering
		/// Clear after the walk would erase what was read.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				this.Clear();
				int I_res = this.BaseLoadFromNode(ANode, true);
				if (I_res > -1)
				{
					TElKMIPNode I_response_payload = ANode[I_res];
					int I_unique_identifier_count = 0;
					int I = 0;
					int stop = I_response_payload.ChildNodesCount - 1;
					if (I <= stop)
					{
						stop++;
						do
						{
							if (SBUtils.__Global.CompareContent(I_response_payload[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
							{
								if (I_unique_identifier_count > 0)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref this.FLoadResult, 
										ref this.FLoadErrorMessage);
								}
								else
								{
									I_unique_identifier_count++;
								}
								// Assigned on every matching child, so with two identifiers the
								// later one is kept after the duplicate report.
								this.FUniqueIdentifier = I_response_payload[I].ValueAsString;
							}
							else
							{
								SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref this.FLoadResult, ref 
									this.FLoadErrorMessage);
							}
							I++;
						} while (I != stop);
					}
				}
				// Reached even when BaseLoadFromNode found no payload, so a missing payload is
				// reported through this check.
				if (!this.IsSet())
				{
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
			}
		}
		/// <summary>
		/// Copies through the source's public property after the base state.
		/// </summary>
		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			if (!(Source is TElKMIPRevokeResponse))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			this.FUniqueIdentifier = (Source as TElKMIPRevokeResponse).UniqueIdentifier;
		}
		public string UniqueIdentifier
		{
			get { return this.FUniqueIdentifier; }
			set { this.FUniqueIdentifier = value; }
		}
	}
	#endregion
	#region TElKMIPArchiveResponse
	/// <summary>
	/// Same structure and rules as the Activate response, with 21 passed to the base constructor.
	/// </summary>
	public class TElKMIPArchiveResponse : TElKMIPResponseBatchItem
	{
		protected internal string FUniqueIdentifier;
		protected internal override void Clear()
		{
			base.Clear();
			this.FUniqueIdentifier = "";
		}
		public TElKMIPArchiveResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : 
			base(21, ResultStatus, UniqueID) {
			this.FUniqueIdentifier = UniqueIdentifier;
		}
		/// <summary>
		/// The identifier only matters when ResultStatus is not 1; otherwise completeness rests on
		/// the base alone.
		/// </summary>
		public override bool IsSet()
		{
			bool ret = base.IsSet() && (this.FResultStatus != 1 ? this.FUniqueIdentifier != "" : true);
			return ret;
		}
		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!this.IsSet())
			{
				throw new EElKMIPError("Invalid Batch Item");
			}
			base.SaveToNode(ANode);
			if (this.FResultStatus != 1)
			{
				int I_response_payload = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
				ANode[I_response_payload].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 
					7, this.FUniqueIdentifier));
			}
		}
		/// <summary>
		/// Wrong tag, duplicate, unknown-field and incomplete-item cases are all passed to
		/// ParsingError along with LiberalMode and the load-result fields.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				this.Clear();
				int I_res = this.BaseLoadFromNode(ANode, true);
				if (I_res > -1)
				{
					TElKMIPNode I_response_payload = ANode[I_res];
					int I_unique_identifier_count = 0;
					int I = 0;
					int stop = I_response_payload.ChildNodesCount - 1;
					if (I <= stop)
					{
						// stop is raised by one so that the do-while, which tests I != stop, also
						// processes the last child index.
						stop++;
						do
						{
							if (SBUtils.__Global.CompareContent(I_response_payload[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
							{
								if (I_unique_identifier_count > 0)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref this.FLoadResult, 
										ref this.FLoadErrorMessage);
								}
								else
								{
									I_unique_identifier_count++;
								}
								this.FUniqueIdentifier = I_response_payload[I].ValueAsString;
							}
							else
							{
								SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref this.FLoadResult, ref 
									this.FLoadErrorMessage);
							}
							I++;
						} while (I != stop);
					}
				}
				if (!this.IsSet())
				{
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
			}
		}
		/// <summary>
		/// The source's identifier string reference is stored directly after the base state has
		/// been copied.
		/// </summary>
		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			if (!(Source is TElKMIPArchiveResponse))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			this.FUniqueIdentifier = (Source as TElKMIPArchiveResponse).UniqueIdentifier;
		}
		public string UniqueIdentifier
		{
			get { return this.FUniqueIdentifier; }
			set { this.FUniqueIdentifier = value; }
		}
	}
	#endregion
	#region TElKMIPRecoverResponse
	/// <summary>
	/// Same structure and rules as the Activate response, with 22 passed to the base constructor.
	/// </summary>
	public class TElKMIPRecoverResponse : TElKMIPResponseBatchItem
	{
		protected internal string FUniqueIdentifier;
		protected internal override void Clear()
		{
			base.Clear();
			this.FUniqueIdentifier = "";
		}
		public TElKMIPRecoverResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : 
			base(22, ResultStatus, UniqueID) {
			this.FUniqueIdentifier = UniqueIdentifier;
		}
		/// <summary>
		/// Completeness: base set, plus a non-empty identifier when ResultStatus is not 1.
		/// </summary>
		public override bool IsSet()
		{
			bool ret = base.IsSet() && (this.FResultStatus != 1 ? this.FUniqueIdentifier != "" : true);
			return ret;
		}
		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!this.IsSet())
			{
				throw new EElKMIPError("Invalid Batch Item");
			}
			base.SaveToNode(ANode);
			if (this.FResultStatus != 1)
			{
				int I_response_payload = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
				ANode[I_response_payload].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 
					7, this.FUniqueIdentifier));
			}
		}
		/// <summary>
		/// Expects a batch-item node; the payload is reached through the index that
		/// BaseLoadFromNode returns.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				this.Clear();
				int I_res = this.BaseLoadFromNode(ANode, true);
				if (I_res > -1)
				{
					TElKMIPNode I_response_payload = ANode[I_res];
					int I_unique_identifier_count = 0;
					int I = 0;
					int stop = I_response_payload.ChildNodesCount - 1;
					if (I <= stop)
					{
						stop++;
						do
						{
							if (SBUtils.__Global.CompareContent(I_response_payload[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
							{
								if (I_unique_identifier_count > 0)
								{
									// The duplicate report does not skip the assignment below.
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref this.FLoadResult, 
										ref this.FLoadErrorMessage);
								}
								else
								{
									I_unique_identifier_count++;
								}
								this.FUniqueIdentifier = I_response_payload[I].ValueAsString;
							}
							else
							{
								SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref this.FLoadResult, ref 
									this.FLoadErrorMessage);
							}
							I++;
						} while (I != stop);
					}
				}
				if (!this.IsSet())
				{
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
			}
		}
		/// <summary>
		/// A source of another class throws before base.Assign runs.
		/// </summary>
		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			if (!(Source is TElKMIPRecoverResponse))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			this.FUniqueIdentifier = (Source as TElKMIPRecoverResponse).UniqueIdentifier;
		}
		public string UniqueIdentifier
		{
			get { return this.FUniqueIdentifier; }
			set { this.FUniqueIdentifier = value; }
		}
	}
	#endregion
	#region TElKMIPValidateResponse
	/// <summary>
	/// Response item carrying a validity indicator instead of an identifier; 23 is passed to the
	/// base constructor.
	/// </summary>
	public class TElKMIPValidateResponse : TElKMIPResponseBatchItem
	{
		/// <summary>
		/// 0 means unset; setters accept only 1 to 3.
		/// </summary>
		protected internal int FValidityIndicator;
		/// <summary>
		/// Used by the two-argument constructor and the property. Example: 2 is stored, while 0 or
		/// 4 throws and leaves the previous value in place.
		/// </summary>
		protected internal void SetValidityIndicator(int Value)
		{
			int A = Value;
			if (1 <= A && 3 >= A)
			{
				this.FValidityIndicator = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown Validity Indicator");
			}
		}
		/// <summary>
		/// Resets the indicator to 0, the unset value IsSet rejects when ResultStatus is not 1.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			this.FValidityIndicator = 0;
		}
		/// <summary>
		/// Leaves the indicator at 0, so with ResultStatus other than 1 the item fails IsSet until
		/// ValidityIndicator is assigned.
		/// </summary>
		public TElKMIPValidateResponse(int ResultStatus, byte[] UniqueID = null) : base(23, ResultStatus, UniqueID) {
			this.FValidityIndicator = 0;
		}
		/// <summary>
		/// Chains to the first constructor, then applies the range check; an out-of-range value
		/// makes construction throw.
		/// </summary>
		public TElKMIPValidateResponse(int ResultStatus, int ValidityIndicator, byte[] UniqueID = null) : this(ResultStatus, 
			UniqueID) {
			this.SetValidityIndicator(ValidityIndicator);
		}
		public override bool IsSet()
		{
			// Only positivity is tested; a value above 3 can reach the field through LoadFromNode
			// or Assign and still passes.
			bool ret = base.IsSet() && (this.FResultStatus != 1 ? this.FValidityIndicator > 0 : true);
			return ret;
		}
		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!this.IsSet())
			{
				throw new EElKMIPError("Invalid Batch Item");
			}
			base.SaveToNode(ANode);
			if (this.FResultStatus != 1)
			{
				int I_response_payload = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
				// The indicator is written as a child of the payload with 5 as the type argument.
				ANode[I_response_payload].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDITY_INDICATOR, 
					5, this.FValidityIndicator, (byte[]) null));
			}
		}
		/// <summary>
		/// Same walk as the identifier responses, with one added range report for each indicator
		/// read.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				this.Clear();
				int I_res = this.BaseLoadFromNode(ANode, true);
				if (I_res > -1)
				{
					TElKMIPNode I_response_payload = ANode[I_res];
					int I_validity_indicator_count = 0;
					int I = 0;
					int stop = I_response_payload.ChildNodesCount - 1;
					if (I <= stop)
					{
						stop++;
						do
						{
							if (SBUtils.__Global.CompareContent(I_response_payload[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDITY_INDICATOR))
							{
								if (I_validity_indicator_count > 0)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref this.FLoadResult, 
										ref this.FLoadErrorMessage);
								}
								else
								{
									I_validity_indicator_count++;
								}
								// The value is stored before the range check, so an out-of-range
								// indicator stays in the field after being reported; for example 7
								// is kept and IsSet still passes because it is positive.
								this.FValidityIndicator = I_response_payload[I].ValueAsInteger;
								int A = this.FValidityIndicator;
								if (!(1 <= A && 3 >= A))
								{
									SBKMIPCommon.__Global.ParsingError(4, "Unknown Validity Indicator", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
								}
							}
							else
							{
								SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref this.FLoadResult, ref 
									this.FLoadErrorMessage);
							}
							I++;
						} while (I != stop);
					}
				}
				if (!this.IsSet())
				{
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
			}
		}
		/// <summary>
		/// The indicator is copied into the field directly, bypassing SetValidityIndicator and its
		/// range check.
		/// </summary>
		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			if (!(Source is TElKMIPValidateResponse))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			this.FValidityIndicator = (Source as TElKMIPValidateResponse).ValidityIndicator;
		}
		/// <summary>
		/// Reads return the raw field, which may be 0 after Clear; writes go through the range
		/// check.
		/// </summary>
		public int ValidityIndicator
		{
			get { return this.FValidityIndicator; }
			set { this.SetValidityIndicator(value); }
		}
	}
	#endregion
	#region TElKMIPDiscoverVersionsResponse
	/// <summary>
	/// Response item whose payload is a list of protocol versions, possibly empty; 30 is passed to
	/// the base constructor.
	/// </summary>
	public class TElKMIPDiscoverVersionsResponse : TElKMIPResponseBatchItem
	{
		/// <summary>
		/// Owned by this object: created in the constructor, emptied by Clear, filled in place by
		/// Assign and LoadFromNode, and released in Destroy.
		/// </summary>
		protected internal TElKMIPProtocolVersionList FProtocolVersions;
		protected internal override void Clear()
		{
			base.Clear();
			this.FProtocolVersions.Clear();
		}
		public TElKMIPDiscoverVersionsResponse(int ResultStatus, byte[] UniqueID = null) : base(30, ResultStatus, UniqueID) {
			this.FProtocolVersions = new TElKMIPProtocolVersionList();
		}
		/// <summary>
		/// The field goes through an object local because the ref parameter needs a variable of
		/// that type; the result is written back to the field before base.Destroy runs.
		/// </summary>
		public override void Destroy()
		{
			object versions = this.FProtocolVersions;
			SBUtils.__Global.FreeAndNil(ref versions);
			this.FProtocolVersions = (TElKMIPProtocolVersionList) versions;
			base.Destroy();
		}
		/// <summary>
		/// Only base state is checked, so a response with no protocol versions counts as complete.
		/// </summary>
		public override bool IsSet()
		{
			bool ret = base.IsSet();
			return ret;
		}
		/// <summary>
		/// The payload node is added when ResultStatus is not 1 even if the list is empty, giving
		/// an empty payload in that case.
		/// </summary>
		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!this.IsSet())
			{
				throw new EElKMIPError("Invalid Batch Item");
			}
			base.SaveToNode(ANode);
			if (this.FResultStatus != 1)
			{
				int I_response_payload = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
				int I = 0;
				int stop = this.FProtocolVersions.Count - 1;
				if (I <= stop)
				{
					stop++;
					do
					{
						// Each version gets a new child of the payload: AddChildNode(null) returns
						// the index of the added slot, and the version saves itself into the node
						// at that index.
						this.FProtocolVersions[I].SaveToNode(ANode[I_response_payload][ANode[I_response_payload].AddChildNode((TElKMIPNode) null)]);
						I++;
					} while (I != stop);
				}
			}
		}
		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				this.Clear();
				int I_res = this.BaseLoadFromNode(ANode, true);
				if (I_res > -1)
				{
					TElKMIPNode I_response_payload = ANode[I_res];
					int I = 0;
					int stop = I_response_payload.ChildNodesCount - 1;
					if (I <= stop)
					{
						stop++;
						do
						{
							// Only protocol-version children are collected; there is no duplicate
							// counting, because repeated versions are expected here.
							if (SBUtils.__Global.CompareContent(I_response_payload[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PROTOCOL_VERSION))
							{
								try
								{
									// Add appends the entry before it loads, so a version whose
									// load throws stays in the list, and the exception is turned
									// into a report instead of propagating.
									this.FProtocolVersions[this.FProtocolVersions.Add()].LoadFromNode(I_response_payload[I]);
								}
								catch (Exception)
								{
									SBKMIPCommon.__Global.ParsingError(5, "Invalid Protocol Version", LiberalMode, ref this.FLoadResult, ref 
										this.FLoadErrorMessage);
								}
							}
							else
							{
								SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref this.FLoadResult, ref 
									this.FLoadErrorMessage);
							}
							I++;
						} while (I != stop);
					}
				}
				if (!this.IsSet())
				{
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
			}
		}
		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			if (!(Source is TElKMIPDiscoverVersionsResponse))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			// The list's own Assign fills the existing list, so the reference this object holds
			// stays the same.
			this.FProtocolVersions.Assign((Source as TElKMIPDiscoverVersionsResponse).ProtocolVersions);
		}
		/// <summary>
		/// Read-only reference; callers change the list's contents rather than replacing the list.
		/// </summary>
		public TElKMIPProtocolVersionList ProtocolVersions { get { return this.FProtocolVersions; } }
	}
	#endregion
	#region TElKMIPCancelResponse
	public partial class TElKMIPCancelResponse : TElKMIPResponseBatchItem
	{
		/// <summary>
		/// An empty array means unset; IsSet treats null the same as empty.
		/// </summary>
		protected internal byte[] FAsyncCorrelationValue;
		/// <summary>
		/// 0 means unset; setters accept only 1 to 5.
		/// </summary>
		protected internal int FCancellationResult;
		/// <summary>
		/// Used by the AsyncCorrelationValue setter; it stores CloneArray's result with no length
		/// check.
		/// </summary>
		protected internal void SetAsyncCorrelationValue(byte[] Value)
		{
			this.FAsyncCorrelationValue = SBUtils.__Global.CloneArray((byte[]) Value);
		}
		/// <summary>
		/// Example: 3 is stored, while 0 or 6 throws and leaves the previous value.
		/// </summary>
		protected internal void SetCancellationResult(int Value)
		{
			int A = Value;
			if (1 <= A && 5 >= A)
			{
				this.FCancellationResult = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown Cancellation Result");
			}
		}
		/// <summary>
		/// Both fields go back to their unset values, so a later load that lacks either one fails
		/// the final IsSet check.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			this.FAsyncCorrelationValue = SBUtils.__Global.EmptyArray();
			this.FCancellationResult = 0;
		}
		/// <summary>
		/// Starts with an empty correlation value and result 0, which are incomplete whenever
		/// ResultStatus is not 1.
		/// </summary>
		public TElKMIPCancelResponse(int ResultStatus, byte[] UniqueID = null) : base(25, ResultStatus, UniqueID) {
			this.FAsyncCorrelationValue = SBUtils.__Global.EmptyArray();
			this.FCancellationResult = 0;
		}
		/// <summary>
		/// The correlation value is stored without a check, then an out-of-range CancellationResult
		/// throws after the chained constructor has already run.
		/// </summary>
		public TElKMIPCancelResponse(int ResultStatus, byte[] AsynchronousCorrelationValue, int CancellationResult, byte[] UniqueID = null) : 
			this(ResultStatus, UniqueID) {
			this.FAsyncCorrelationValue = SBUtils.__Global.CloneArray((byte[]) AsynchronousCorrelationValue);
			this.SetCancellationResult(CancellationResult);
		}
		public override bool IsSet()
		{
			// With ResultStatus other than 1 both fields are required: result 2 with a 4-byte
			// value passes, while result 2 with a null or empty value fails, and so does result 0
			// with any value.
			bool ret = base.IsSet() && (this.FResultStatus != 1 ? this.FCancellationResult > 0 && ((this.FAsyncCorrelationValue != 
				null ? this.FAsyncCorrelationValue.Length : 0) > 0) : true);
			return ret;
		}
		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!this.IsSet())
			{
				throw new EElKMIPError("Invalid Batch Item");
			}
			base.SaveToNode(ANode);
			if (this.FResultStatus != 1)
			{
				int I_response_payload = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
				// The correlation value is written before the cancellation result, both under the
				// same payload node, with 8 and 5 as their type arguments.
				ANode[I_response_payload].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ASYNCHRONOUS_CORRELATION_VALUE, 
					8, this.FAsyncCorrelationValue));
				ANode[I_response_payload].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CANCELLATION_RESULT, 
					5, this.FCancellationResult, (byte[]) null));
			}
		}
		/// <summary>
		/// Walks the payload for two known fields; any other child is reported as unknown.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				this.Clear();
				int I_res = this.BaseLoadFromNode(ANode, true);
				if (I_res > -1)
				{
					TElKMIPNode I_response_payload = ANode[I_res];
					// Separate counters let each field be checked for duplicates on its own, so
					// one of each is not a duplicate.
					int I_acv_count = 0;
					int I_cr_count = 0;
					int I = 0;
					int stop = I_response_payload.ChildNodesCount - 1;
					if (I <= stop)
					{
						stop++;
						do
						{
							if (SBUtils.__Global.CompareContent(I_response_payload[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ASYNCHRONOUS_CORRELATION_VALUE))
							{
								if (I_acv_count > 0)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref this.FLoadResult, 
										ref this.FLoadErrorMessage);
								}
								else
								{
									I_acv_count++;
								}
								// The array is stored as the node returns it; a repeated field
								// replaces the earlier value after the duplicate report.
								this.FAsyncCorrelationValue = I_response_payload[I].ValueAsByteArray;
							}
							else
							{
								if (SBUtils.__Global.CompareContent(I_response_payload[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CANCELLATION_RESULT))
								{
									if (I_cr_count > 0)
									{
										SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref this.FLoadResult, 
											ref this.FLoadErrorMessage);
									}
									else
									{
										I_cr_count++;
									}
									// Stored before the range check, so an out-of-range result
									// such as 9 remains after the report and still satisfies the
									// positivity test in IsSet.
									this.FCancellationResult = I_response_payload[I].ValueAsInteger;
									int A = this.FCancellationResult;
									if (!(1 <= A && 5 >= A))
                    {
                        SBKMIPCommon.__Global.ParsingError(4, "Unknown Cancellation Result", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
                    }
                }
                else
                {
                    SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref this.FLoadResult, ref
                        this.FLoadErrorMessage);
                }
            }
            I++;
        } while (I != stop);
                    }
                }
                // Catches a payload missing either field, or a missing payload, when ResultStatus
                // is not 1.
                if (!this.IsSet())
        {
            SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
        }
    }
    else
    {
        SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
    }
}
/// <summary>
/// The type check runs before anything is copied; the cancellation result is then copied into the
/// field without its range check.
/// </summary>
public override void Assign(TElKMIPResponseBatchItem Source)
{
    if (!(Source is TElKMIPCancelResponse))
    {
        throw new EElKMIPError("Invalid type cast");
    }
    base.Assign(Source);
    this.SetAsynchronousCorrelationValue((Source as TElKMIPCancelResponse).AsynchronousCorrelationValue);
    this.FCancellationResult = (Source as TElKMIPCancelResponse).CancellationResult;
}
/// <summary>
/// Reads return the stored array itself; writes go through SetAsyncCorrelationValue.
/// </summary>
public byte[] AsyncCorrelationValue
{
    get { return this.FAsyncCorrelationValue; }
    set { this.SetAsyncCorrelationValue(value); }
}
/// <summary>
/// Writes go through SetCancellationResult, so values outside 1 to 5 throw.
/// </summary>
public int CancellationResult
{
    get { return this.FCancellationResult; }
    set { this.SetCancellationResult(value); }
}
}
#endregion
}
