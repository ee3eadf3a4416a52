/*
 * Builds and parses the request payloads of seven KMIP batch-item operations, each a subclass of
 * TElKMIPRequestBatchItem that passes its own numeric operation code (16 to 22) to the base
 * constructor. Writing goes through SaveToNode: it refuses an incomplete item, lets the base class
 * write its part, then appends one request-payload child holding the operation's fields.
 * LoadFromNode does the reverse: it checks the batch-item tag, clears the item, asks
 * BaseLoadFromNode for the payload's position, and walks the payload children by tag. Duplicate,
 * unknown or missing fields are reported through ParsingError into the shared FLoadResult and
 * FLoadErrorMessage fields, with LiberalMode passed along. Assign copies only between items of the
 * same class.
 */
using System;

namespace SBKMIPOperations {
/// <summary>
/// Request item that carries only an optional object identifier; the other single-identifier
/// classes below follow the same pattern.
/// </summary>
public class TElKMIPObtainLeaseRequest : TElKMIPRequestBatchItem {
	/// <summary>
	/// Empty string means no identifier, and SaveToNode then leaves the tag out of the payload.
	/// </summary>
	protected internal string FUniqueIdentifier;

	/// <summary>
	/// Resets the inherited state first, then the identifier, so a reload starts from an empty
	/// item.
	/// </summary>
	protected internal override void Clear() {
		base.Clear();
		FUniqueIdentifier = "";
	}
	/// <summary>
	/// Passes operation code 16 and the optional UniqueID bytes to the base; the identifier string
	/// is stored as given.
	/// </summary>
	public TElKMIPObtainLeaseRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(16, UniqueID) {
		FUniqueIdentifier = UniqueIdentifier;
	}
	/// <summary>
	/// Adds no condition of its own, so the item is complete whenever the base part is.
	/// </summary>
	public override bool IsSet() {
		bool Result = base.IsSet();
		return Result;
	}
	/// <summary>
	/// The base part must be written before the payload, because the payload is appended as a later
	/// child of the same node.
	/// </summary>
	public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode) {
		if (!IsSet()) throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
		base.SaveToNode(ANode);
		int I = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
		// AddChildNode returns the new child's index, which is used to reach the payload; the
		// identifier is written only when it is a non-empty string.
		if (FUniqueIdentifier != "") ANode[I].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7/* TYPE_STRING */, FUniqueIdentifier));
	}
	/// <summary>
	/// Reads a batch-item node written by SaveToNode; problems are not thrown here but passed to
	/// ParsingError together with LiberalMode.
	/// </summary>
	public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true) {
		int I, Pos;
		bool FUniqueIdentifierFound = false;
		// If the tag does not match, the item is left as it was: Clear is never reached and only
		// the error is reported.
		if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM)) {
			// Clearing first means a field that is missing from the input ends up empty rather
			// than keeping a value from an earlier load.
			Clear();
			// A negative Pos means the base gave no payload index, so no payload fields are read.
			Pos = this.BaseLoadFromNode(ANode, true);
			if (Pos > -1) {
				SBKMIPEncodingCommon.TElKMIPNode FTempNode = ANode[Pos];
				int stop = FTempNode.ChildNodesCount - 1;
				I = 0;
				if (I <= stop) {
					stop++;
					do {
						if (SBUtils.__Global.CompareContent(FTempNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER)) {
							// The flag is local to this call, so duplicates are detected per load
							// only.
							if (FUniqueIdentifierFound) {
								SBKMIPCommon.__Global.ParsingError(3, @"Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							} else FUniqueIdentifierFound = true;
							// The value is assigned even after a duplicate has been reported, so
							// if ParsingError returns, the last occurrence wins.
							FUniqueIdentifier = FTempNode[I].ValueAsString;
						} else {
							// Any tag other than the unique identifier counts as an unknown field.
							SBKMIPCommon.__Global.ParsingError(2, @"Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
						I++;
					} while (I != stop);
				}
			} else {
				SBKMIPCommon.__Global.ParsingError(5, @"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			// The completeness check runs even after a missing payload, so in that case the error
			// may be reported twice.
			if (!IsSet()) {
				SBKMIPCommon.__Global.ParsingError(5, @"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		} else {
			// Reported with the same code as an invalid item, but with a different message.
			SBKMIPCommon.__Global.ParsingError(5, @"Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
	}
	/// <summary>
	/// Copies the base part and then the identifier from another item of exactly this class.
	/// </summary>
	public override void Assign(TElKMIPRequestBatchItem Source) {
		// A null Source also fails this check, so it raises the same exception.
		if (!(Source is TElKMIPObtainLeaseRequest)) {
			throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
		}
		base.Assign(Source);
		FUniqueIdentifier = (Source as TElKMIPObtainLeaseRequest).UniqueIdentifier;
	}
	#region Properties Accessor
	public string UniqueIdentifier { get { return FUniqueIdentifier; } set { FUniqueIdentifier = value; } }
	#endregion
}

/// <summary>
/// Request item with an optional identifier and a required usage-limits count that must be
/// positive.
/// </summary>
public class TElKMIPGetUsageAllocationRequest : TElKMIPRequestBatchItem {
	protected internal string FUniqueIdentifier;
	/// <summary>
	/// Zero after Clear, which IsSet treats as not set.
	/// </summary>
	protected internal long FUsageLimitsCount;

	protected internal override void Clear() {
		base.Clear();
		FUniqueIdentifier = "";
		FUsageLimitsCount = 0;
	}
	/// <summary>
	/// The count comes first in the parameter list. With the default of 0 the new item is
	/// incomplete until UsageLimitsCount is assigned.
	/// </summary>
	public TElKMIPGetUsageAllocationRequest(long UsageLimitsCount = 0, string UniqueIdentifier = "", byte[] UniqueID = null) : base(17, UniqueID) {
		FUniqueIdentifier = UniqueIdentifier;
		FUsageLimitsCount = UsageLimitsCount;
	}
	public override bool IsSet() {
		// The count must be strictly positive: 5 passes, while 0 or -1 makes both SaveToNode and
		// the end of LoadFromNode report an invalid item.
		bool Result = base.IsSet() && FUsageLimitsCount > 0;
		return Result;
	}
	public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode) {
		if (!IsSet()) throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
		base.SaveToNode(ANode);
		int I = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
		if (FUniqueIdentifier != "") ANode[I].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7/* TYPE_STRING */, FUniqueIdentifier));
		// Always written, unlike the identifier, as a long-integer node.
		ANode[I].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_USAGE_LIMITS_COUNT, 3/* TYPE_LONGINT */, FUsageLimitsCount));
	}
	public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true) {
		int I, Pos;
		bool FUniqueIdentifierFound = false;
		bool FUsageLimitsCountFound = false;
		if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM)) {
			Clear();
			Pos = this.BaseLoadFromNode(ANode, true);
			if (Pos > -1) {
				SBKMIPEncodingCommon.TElKMIPNode FTempNode = ANode[Pos];
				int stop = FTempNode.ChildNodesCount - 1;
				I = 0;
				if (I <= stop) {
					stop++;
					do {
						// Two recognised tags share one loop, and each has its own duplicate flag.
						if (SBUtils.__Global.CompareContent(FTempNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER)) {
							if (FUniqueIdentifierFound) {
								SBKMIPCommon.__Global.ParsingError(3, @"Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							} else FUniqueIdentifierFound = true;
							FUniqueIdentifier = FTempNode[I].ValueAsString;
						} else if (SBUtils.__Global.CompareContent(FTempNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_USAGE_LIMITS_COUNT)) {
							if (FUsageLimitsCountFound) {
								SBKMIPCommon.__Global.ParsingError(3, @"Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							} else FUsageLimitsCountFound = true;
							// Read as a 64-bit value, matching the long field.
							FUsageLimitsCount = FTempNode[I].ValueAsInt64;
						} else {
							SBKMIPCommon.__Global.ParsingError(2, @"Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
						I++;
					} while (I != stop);
				}
			} else {
				SBKMIPCommon.__Global.ParsingError(5, @"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			// A payload with no usage-limits count leaves the field at 0 from Clear, so this check
			// reports it.
			if (!IsSet()) {
				SBKMIPCommon.__Global.ParsingError(5, @"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		} else {
			SBKMIPCommon.__Global.ParsingError(5, @"Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
	}
	/// <summary>
	/// Both fields are read through the source's public properties after the base part is copied.
	/// </summary>
	public override void Assign(TElKMIPRequestBatchItem Source) {
		if (!(Source is TElKMIPGetUsageAllocationRequest)) {
			throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
		}
		base.Assign(Source);
		FUniqueIdentifier = (Source as TElKMIPGetUsageAllocationRequest).UniqueIdentifier;
		FUsageLimitsCount = (Source as TElKMIPGetUsageAllocationRequest).UsageLimitsCount;
	}
	#region Properties Accessor
	public string UniqueIdentifier { get { return FUniqueIdentifier; } set { FUniqueIdentifier = value; } }
	public long UsageLimitsCount { get { return FUsageLimitsCount; } set { FUsageLimitsCount = value; } }
	#endregion
}

/// <summary>
/// Identifier-only request item using operation code 18, handled the same way as the first class.
/// </summary>
public class TElKMIPActivateRequest : TElKMIPRequestBatchItem {
	protected internal string FUniqueIdentifier;

	protected internal override void Clear() {
		base.Clear();
		FUniqueIdentifier = "";
	}
	/// <summary>
	/// The identifier may be left empty. The item stays complete, and SaveToNode then writes an
	/// empty payload.
	/// </summary>
	public TElKMIPActivateRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(18, UniqueID) {
		FUniqueIdentifier = UniqueIdentifier;
	}
	public override bool IsSet() {
		bool Result = base.IsSet();
		return Result;
	}
	/// <summary>
	/// The payload node is added even when the identifier is empty, so the output always has a
	/// payload child.
	/// </summary>
	public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode) {
		if (!IsSet()) throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
		base.SaveToNode(ANode);
		int I = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
		if (FUniqueIdentifier != "") ANode[I].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7/* TYPE_STRING */, FUniqueIdentifier));
	}
	/// <summary>
	/// Same parsing steps as the other identifier-only items: tag check, Clear, payload lookup,
	/// per-tag loop, final IsSet.
	/// </summary>
	public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true) {
		int I, Pos;
		bool FUniqueIdentifierFound = false;
		if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM)) {
			Clear();
			Pos = this.BaseLoadFromNode(ANode, true);
			if (Pos > -1) {
				SBKMIPEncodingCommon.TElKMIPNode FTempNode = ANode[Pos];
				int stop = FTempNode.ChildNodesCount - 1;
				I = 0;
				if (I <= stop) {
					stop++;
					do {
						if (SBUtils.__Global.CompareContent(FTempNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER)) {
							if (FUniqueIdentifierFound) {
								SBKMIPCommon.__Global.ParsingError(3, @"Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							} else FUniqueIdentifierFound = true;
							FUniqueIdentifier = FTempNode[I].ValueAsString;
						} else {
							SBKMIPCommon.__Global.ParsingError(2, @"Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
						I++;
					} while (I != stop);
				}
			} else {
				SBKMIPCommon.__Global.ParsingError(5, @"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			// IsSet depends only on the base here, so a payload without an identifier does not
			// trigger this error.
			if (!IsSet()) {
				SBKMIPCommon.__Global.ParsingError(5, @"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		} else {
			SBKMIPCommon.__Global.ParsingError(5, @"Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
	}
	public override void Assign(TElKMIPRequestBatchItem Source) {
		if (!(Source is TElKMIPActivateRequest)) {
			throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
		}
		base.Assign(Source);
		FUniqueIdentifier = (Source as TElKMIPActivateRequest).UniqueIdentifier;
	}
	#region Properties Accessor
	public string UniqueIdentifier { get { return FUniqueIdentifier; } set { FUniqueIdentifier = value; } }
	#endregion
}

/// <summary>
/// Request item with an optional identifier, a revocation reason object owned by this item, and an
/// optional compromise date whose presence is tracked by a separate flag.
/// </summary>
public class TElKMIPRevokeRequest : TElKMIPRequestBatchItem {
	protected internal string FUniqueIdentifier;
	protected internal SBKMIPAttributes.TElKMIPRevocationReason FRevocationReason;
	/// <summary>
	/// Only meaningful while FIsSetCompromiseOccurrenceDate is true; DateTime has no empty value of
	/// its own.
	/// </summary>
	protected internal DateTime FCompromiseOccurrenceDate;
	/// <summary>
	/// Set only by SetCompromiseOccurrenceDate or Assign. Clear resets it, and the public API has
	/// no way to unset it.
	/// </summary>
	protected internal bool FIsSetCompromiseOccurrenceDate;
		/// <summary>
		/// Single entry point for giving the date a value, so the flag and the value never disagree
		/// after a set.
		/// </summary>
		protected internal void SetCompromiseOccurrenceDate(DateTime Value) {
		FIsSetCompromiseOccurrenceDate = true;
		FCompromiseOccurrenceDate = Value;
	}

	protected internal override void Clear() {
		base.Clear();
		FUniqueIdentifier = "";
		// Only the flag is reset; the old date stays in the field but is ignored while the flag is
		// false.
		FIsSetCompromiseOccurrenceDate = false;
		// Clears the owned reason object in place instead of replacing it, so references handed
		// out by the RevocationReason property stay valid.
		FRevocationReason.Clear();
	}
	/// <summary>
	/// Creates the owned reason object. Every other member uses FRevocationReason without a null
	/// check, so it depends on this.
	/// </summary>
	public TElKMIPRevokeRequest(byte[] UniqueID = null) : base(19, UniqueID) {
		FRevocationReason = new SBKMIPAttributes.TElKMIPRevocationReason();
		FUniqueIdentifier = "";
		FIsSetCompromiseOccurrenceDate = false;
	}
	/// <summary>
	/// Runs the constructor above first, so the reason object exists before its code and message
	/// are set.
	/// </summary>
	public TElKMIPRevokeRequest(int RevocationReasonCode, string RevocationMessage = "", string UniqueIdentifier = "", byte[] UniqueID = null) : this(UniqueID) {
		FRevocationReason.ReasonCode = RevocationReasonCode;
		FRevocationReason.Message = RevocationMessage;
		FUniqueIdentifier = UniqueIdentifier;
	}
	/// <summary>
	/// Frees the owned reason object before the base part is destroyed.
	/// </summary>
	public override void Destroy() {
		// FreeAndNil takes an object by ref, so the field goes through a temporary variable, and
		// the nil result is written back to the field.
		object tmpFieldCopy = FRevocationReason;
		SBUtils.__Global.FreeAndNil(ref tmpFieldCopy);
		FRevocationReason = (SBKMIPAttributes.TElKMIPRevocationReason)tmpFieldCopy;
		base.Destroy();
	}
	public override bool IsSet() {
		// Needs a complete base part and a complete revocation reason.
		bool Result = base.IsSet() && FRevocationReason.IsSet();
		if (Result) {
			// For reason codes 2 and 3 the result is replaced by the date flag. Code 2 without a
			// date is incomplete, while any other complete code passes with or without one.
			switch (FRevocationReason.ReasonCode) {
				case 2:
				case 3:
				Result = FIsSetCompromiseOccurrenceDate;
				break;
			}
		}
		return Result;
	}
	public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode) {
		if (!IsSet()) throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
		base.SaveToNode(ANode);
		int I = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
		if (FUniqueIdentifier != "") ANode[I].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7/* TYPE_STRING */, FUniqueIdentifier));
		// An empty node is appended to the payload, and the reason object writes itself into it,
		// passing false as its second argument.
		FRevocationReason.SaveToNode(ANode[I][ANode[I].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode())], false);
		// The date is written only when flagged, and after the reason, which gives the child order
		// identifier, reason, date.
		if (FIsSetCompromiseOccurrenceDate) ANode[I].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_COMPROMISE_OCCURRENCE_DATE, FCompromiseOccurrenceDate));
	}
	public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true) {
		int I, Pos;
		bool FUniqueIdentifierFound = false;
		bool FRevocationReasonFound = false;
		bool FCompromiseOccurrenceDateFound = false;
		if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM)) {
			Clear();
			Pos = this.BaseLoadFromNode(ANode, true);
			if (Pos > -1) {
				SBKMIPEncodingCommon.TElKMIPNode FTempNode = ANode[Pos];
				int stop = FTempNode.ChildNodesCount - 1;
				I = 0;
				if (I <= stop) {
					stop++;
					do {
						if (SBUtils.__Global.CompareContent(FTempNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER)) {
							if (FUniqueIdentifierFound) {
								SBKMIPCommon.__Global.ParsingError(3, @"Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							} else FUniqueIdentifierFound = true;
							FUniqueIdentifier = FTempNode[I].ValueAsString;
						} else if (SBUtils.__Global.CompareContent(FTempNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REVOCATION_REASON)) {
							if (FRevocationReasonFound) {
								SBKMIPCommon.__Global.ParsingError(3, @"Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							} else FRevocationReasonFound = true;
							// Any exception from the reason's own parser becomes a parse error
							// with code 5 here, so one bad reason does not escape LoadFromNode.
							try {
								// Loads into the existing reason object, which Clear has already
								// reset.
								FRevocationReason.LoadFromNode(FTempNode[I], false);
							} catch (Exception) {
								SBKMIPCommon.__Global.ParsingError(5, @"Invalid Revocation Reason", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						} else if (SBUtils.__Global.CompareContent(FTempNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_COMPROMISE_OCCURRENCE_DATE)) {
							if (FCompromiseOccurrenceDateFound) {
								SBKMIPCommon.__Global.ParsingError(3, @"Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							} else FCompromiseOccurrenceDateFound = true;
							{
								// Goes through the setter so that a loaded date also sets the flag
								// that IsSet and SaveToNode check.
								var stmp = this;
								stmp.SetCompromiseOccurrenceDate(FTempNode[I].ValueAsDateTime);
							}
						} else {
							SBKMIPCommon.__Global.ParsingError(2, @"Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
						I++;
					} while (I != stop);
				}
			} else {
				SBKMIPCommon.__Global.ParsingError(5, @"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			// At this point a missing reason, or reason code 2 or 3 without a date, is reported as
			// an invalid item.
			if (!IsSet()) {
				SBKMIPCommon.__Global.ParsingError(5, @"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		} else {
			SBKMIPCommon.__Global.ParsingError(5, @"Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
	}
	/// <summary>
	/// Requires another revoke item, since its reason and date flag are copied.
	/// </summary>
	public override void Assign(TElKMIPRequestBatchItem Source) {
		if (!(Source is TElKMIPRevokeRequest)) {
			throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
		}
		base.Assign(Source);
		FUniqueIdentifier = (Source as TElKMIPRevokeRequest).UniqueIdentifier;
		// The reason is copied into this item's own object rather than sharing the source's
		// instance.
		FRevocationReason.Assign((Source as TElKMIPRevokeRequest).RevocationReason);
		FCompromiseOccurrenceDate = (Source as TElKMIPRevokeRequest).CompromiseOccurrenceDate;
		// Copying the flag together with the date keeps an unset date on the source unset on the
		// copy.
		FIsSetCompromiseOccurrenceDate = (Source as TElKMIPRevokeRequest).IsSetCompromiseOccurrenceDate;
	}
	#region Properties Accessor
	public string UniqueIdentifier { get { return FUniqueIdentifier; } set { FUniqueIdentifier = value; } }
	/// <summary>
	/// Read-only reference to the owned object: callers change the reason by editing it, not by
	/// replacing it.
	/// </summary>
	public SBKMIPAttributes.TElKMIPRevocationReason RevocationReason { get { return FRevocationReason; } }
	/// <summary>
	/// Assigning a date also marks it as present.
	/// </summary>
	public DateTime CompromiseOccurrenceDate { get { return FCompromiseOccurrenceDate; } set { TElKMIPRevokeRequest stmp = this; stmp.SetCompromiseOccurrenceDate(value); } }
	public bool IsSetCompromiseOccurrenceDate { get { return FIsSetCompromiseOccurrenceDate; } }
	#endregion
}

/// <summary>
/// Identifier-only request item using operation code 20; only the code differs from the other
/// identifier-only items.
/// </summary>
public class TElKMIPDestroyRequest : TElKMIPRequestBatchItem {
	protected internal string FUniqueIdentifier;

	protected internal override void Clear() {
		base.Clear();
		FUniqueIdentifier = "";
	}
	public TElKMIPDestroyRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(20, UniqueID) {
		FUniqueIdentifier = UniqueIdentifier;
	}
	public override bool IsSet() {
		bool Result = base.IsSet();
		return Result;
	}
	/// <summary>
	/// Throws before writing anything if the base part is incomplete, so the node is left
	/// unchanged.
	/// </summary>
	public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode) {
		if (!IsSet()) throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
		base.SaveToNode(ANode);
		int I = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
		if (FUniqueIdentifier != "") ANode[I].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7/* TYPE_STRING */, FUniqueIdentifier));
	}
	/// <summary>
	/// An unknown payload tag is reported, and the loop still continues through the remaining
	/// children.
	/// </summary>
	public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true) {
		int I, Pos;
		bool FUniqueIdentifierFound = false;
		if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM)) {
			Clear();
			Pos = this.BaseLoadFromNode(ANode, true);
			if (Pos > -1) {
				SBKMIPEncodingCommon.TElKMIPNode FTempNode = ANode[Pos];
				int stop = FTempNode.ChildNodesCount - 1;
				I = 0;
				if (I <= stop) {
					stop++;
					do {
						if (SBUtils.__Global.CompareContent(FTempNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER)) {
							if (FUniqueIdentifierFound) {
								SBKMIPCommon.__Global.ParsingError(3, @"Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							} else FUniqueIdentifierFound = true;
							FUniqueIdentifier = FTempNode[I].ValueAsString;
						} else {
							SBKMIPCommon.__Global.ParsingError(2, @"Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
						I++;
					} while (I != stop);
				}
			} else {
				SBKMIPCommon.__Global.ParsingError(5, @"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			if (!IsSet()) {
				SBKMIPCommon.__Global.ParsingError(5, @"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		} else {
			SBKMIPCommon.__Global.ParsingError(5, @"Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
	}
	/// <summary>
	/// A failed type check throws before base.Assign, so this item is not modified.
	/// </summary>
	public override void Assign(TElKMIPRequestBatchItem Source) {
		if (!(Source is TElKMIPDestroyRequest)) {
			throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
		}
		base.Assign(Source);
		FUniqueIdentifier = (Source as TElKMIPDestroyRequest).UniqueIdentifier;
	}
	#region Properties Accessor
	public string UniqueIdentifier { get { return FUniqueIdentifier; } set { FUniqueIdentifier = value; } }
	#endregion
}

/// <summary>
/// Identifier-only request item using operation code 21.
/// </summary>
public class TElKMIPArchiveRequest : TElKMIPRequestBatchItem {
	protected internal string FUniqueIdentifier;

	protected internal override void Clear() {
		base.Clear();
		FUniqueIdentifier = "";
	}
	public TElKMIPArchiveRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(21, UniqueID) {
		FUniqueIdentifier = UniqueIdentifier;
	}
	public override bool IsSet() {
		bool Result = base.IsSet();
		return Result;
	}
	/// <summary>
	/// The output is the base part followed by one payload that holds at most an identifier.
	/// </summary>
	public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode) {
		if (!IsSet()) throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
		base.SaveToNode(ANode);
		int I = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
		if (FUniqueIdentifier != "") ANode[I].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7/* TYPE_STRING */, FUniqueIdentifier));
	}
	/// <summary>
	/// Wrong-tag input does not clear the item, so earlier values remain after that error.
	/// </summary>
	public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true) {
		int I, Pos;
		bool FUniqueIdentifierFound = false;
		if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM)) {
			Clear();
			Pos = this.BaseLoadFromNode(ANode, true);
			if (Pos > -1) {
				SBKMIPEncodingCommon.TElKMIPNode FTempNode = ANode[Pos];
				int stop = FTempNode.ChildNodesCount - 1;
				I = 0;
				if (I <= stop) {
					stop++;
					do {
						if (SBUtils.__Global.CompareContent(FTempNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER)) {
							if (FUniqueIdentifierFound) {
								SBKMIPCommon.__Global.ParsingError(3, @"Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							} else FUniqueIdentifierFound = true;
							FUniqueIdentifier = FTempNode[I].ValueAsString;
						} else {
							SBKMIPCommon.__Global.ParsingError(2, @"Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
						I++;
					} while (I != stop);
				}
			} else {
				SBKMIPCommon.__Global.ParsingError(5, @"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			if (!IsSet()) {
				SBKMIPCommon.__Global.ParsingError(5, @"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		} else {
			SBKMIPCommon.__Global.ParsingError(5, @"Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
	}
	/// <summary>
	/// Only the identifier string reference is copied, together with the base part.
	/// </summary>
	public override void Assign(TElKMIPRequestBatchItem Source) {
		if (!(Source is TElKMIPArchiveRequest)) {
			throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
		}
		base.Assign(Source);
		FUniqueIdentifier = (Source as TElKMIPArchiveRequest).UniqueIdentifier;
	}
	#region Properties Accessor
	public string UniqueIdentifier { get { return FUniqueIdentifier; } set { FUniqueIdentifier = value; } }
	#endregion
}

/// <summary>
/// Identifier-only request item using operation code 22.
/// </summary>
public class TElKMIPRecoverRequest : TElKMIPRequestBatchItem {
	protected internal string FUniqueIdentifier;

	protected internal override void Clear() {
		base.Clear();
		FUniqueIdentifier = "";
	}
	public TElKMIPRecoverRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(22, UniqueID) {
		FUniqueIdentifier = UniqueIdentifier;
	}
	public override bool IsSet() {
		bool Result = base.IsSet();
		return Result;
	}
	/// <summary>
	/// Rejects an incomplete base part with EElKMIPError before any node is added.
	/// </summary>
	public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode) {
		if (!IsSet()) throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
		base.SaveToNode(ANode);
		int I = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
		if (FUniqueIdentifier != "") ANode[I].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7/* TYPE_STRING */, FUniqueIdentifier));
	}
	/// <summary>
	/// Duplicate identifiers are reported, and the last value read is the one kept.
	/// </summary>
	public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true) {
		int I, Pos;
		bool FUniqueIdentifierFound = false;
		if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM)) {
			Clear();
			Pos = this.BaseLoadFromNode(ANode, true);
			if (Pos > -1) {
				SBKMIPEncodingCommon.TElKMIPNode FTempNode = ANode[Pos];
				int stop = FTempNode.ChildNodesCount - 1;
				I = 0;
				if (I <= stop) {
					stop++;
					do {
						if (SBUtils.__Global.CompareContent(FTempNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER)) {
							if (FUniqueIdentifierFound) {
								SBKMIPCommon.__Global.ParsingError(3, @"Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							} else FUniqueIdentifierFound = true;
							FUniqueIdentifier = FTempNode[I].ValueAsString;
						} else {
							SBKMIPCommon.__Global.ParsingError(2, @"Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
						I++;
					} while (I != stop);
				}
			} else {
				SBKMIPCommon.__Global.ParsingError(5, @"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			// Since IsSet only consults the base, this reports base-level problems only.
			if (!IsSet()) {
				SBKMIPCommon.__Global.ParsingError(5, @"Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		} else {
			SBKMIPCommon.__Global.ParsingError(5, @"Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
	}
	/// <summary>
	/// Same-class check, then base copy, then identifier copy.
	/// </summary>
	public override void Assign(TElKMIPRequestBatchItem Source) {
		if (!(Source is TElKMIPRecoverRequest)) {
			throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
		}
		base.Assign(Source);
		FUniqueIdentifier = (Source as TElKMIPRecoverRequest).UniqueIdentifier;
	}
	#region Properties Accessor
	public string UniqueIdentifier { get { return FUniqueIdentifier; } set { FUniqueIdentifier = value; } }
	#endregion
}

}
