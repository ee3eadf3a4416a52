/*
 * Builds the server's reply entries for KMIP lifecycle operations by appending one batch item per
 * call to the shared FResponseMessage. Each method follows the same path: an optional debug trace
 * through the global dumper, AddBatchItem with the operation code and result status, the common
 * fields, then the operation-specific fields set through a cast to the matching response class. An
 * IsSet check runs last. When it fails, the item just added is removed and an EElKMIPError is
 * thrown, so a rejected call leaves the message as it was on entry. RecoverObject also stores the
 * identifier in FIDPlaceholder when the status is success.
 */
using System;




namespace SBKMIPServer
{
	public abstract partial class TElKMIPBaseServer : SBBaseClasses.TSBComponentBase
	{
		
		/// <summary>
		/// Adds a Delete Attribute reply carrying the object identifier and the attribute object.
		/// For example, DeleteAttribute(status, "key-1", attr) with every optional argument omitted
		/// yields an item whose UniqueID and correlation value are null and whose message extension
		/// is left untouched.
		/// </summary>
		public void DeleteAttribute(int ResultStatus, string UniqueIdentifier, SBKMIPAttributes.TElKMIPAttribute Attribute, 
			Byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null,
			Byte[] AsynchronousCorrelationValue = null)
		{
			// The trace runs only when a global dumper exists and its level differs from the enum
			// default. With tracing off, none of the string building below happens, and the trace
			// has no effect on the response either way.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)))
			{
				// String entries are written at ddlDebug, while the byte arrays further down use
				// ddlDetailedDebug, so raw bytes are asked for at the more verbose level.
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeleteAttribute", "Creating response message with information about deleted attribute of requested object");
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeleteAttribute", Convert.ToString("ResultStatus: ") + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeleteAttribute", Convert.ToString("UniqueIdentifier: ") + UniqueIdentifier);
				// The attribute is an object rather than a scalar, so it is traced through the
				// attributes module's own dump helper instead of being concatenated into a string.
				SBKMIPAttributes.__Global.DumperKMIPAttribute(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeleteAttribute", (SBKMIPAttributes.TElKMIPAttribute)(Attribute));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeleteAttribute", Convert.ToString("UniqueID:"));
				// For a null UniqueID the length argument is 0, so the dumper gets an empty range
				// instead of a Length read on a null array.
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDetailedDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeleteAttribute", (Byte[])(UniqueID), 0, (UniqueID != null) ? ((System.Array)UniqueID).Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeleteAttribute", Convert.ToString("Asynchronous Correlation Value:"));
				// The correlation value uses the same null-to-zero-length guard as UniqueID, so
				// omitting it never makes tracing throw.
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDetailedDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeleteAttribute", (Byte[])(AsynchronousCorrelationValue), 0, (AsynchronousCorrelationValue != null) ? ((System.Array)AsynchronousCorrelationValue).Length : 0);
			}
			// The returned value is the index used by every later access in this method. The casts
			// below assume the item at that index is a TElKMIPDeleteAttributeResponse; an explicit
			// cast to the wrong type throws InvalidCastException, so the operation code and the
			// cast type must stay paired.
			int batchItem = FResponseMessage.AddBatchItem((int)(SBKMIPConstants.TElKMIPOperation.koDeleteAttribute), ResultStatus);
			// UniqueID is assigned even when it is null, which clears it on the item rather than
			// keeping an earlier value.
			FResponseMessage[batchItem].UniqueID = (Byte[])(UniqueID);
			((SBKMIPOperations.TElKMIPDeleteAttributeResponse)(FResponseMessage[batchItem])).UniqueIdentifier = UniqueIdentifier;
			((SBKMIPOperations.TElKMIPDeleteAttributeResponse)(FResponseMessage[batchItem])).Attribute = Attribute;
			// Unlike the other optional arguments, a null extension is skipped, so the item keeps
			// whatever extension it already holds.
			if (MessageExtension != null)
				FResponseMessage[batchItem].MessageExtension = MessageExtension;
			// The correlation value is copied as given, null included.
			FResponseMessage[batchItem].AsynchronousCorrelationValue = (Byte[])(AsynchronousCorrelationValue);
			// The check comes after every assignment so IsSet judges the finished item. Moving it
			// earlier would test fields that this method has not filled yet.
			if (!FResponseMessage[batchItem].IsSet())
			{
				// The item is removed before the throw, so a caller that catches the error can
				// keep adding items to the same message without an incomplete entry left among
				// them.
				FResponseMessage.RemoveBatchItem(batchItem);
				throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
			}
		}

		
		/// <summary>
		/// Adds an Obtain Lease reply with the identifier, LeaseTime and LastChangeDate. The values
		/// are stored as given with no range check in this method, so a negative lease or a default
		/// DateTime reaches the item unchanged.
		/// </summary>
		public void ObtainLease(int ResultStatus, string UniqueIdentifier, int LeaseTime, 
			DateTime LastChangeDate, Byte[] UniqueID = null,
			SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null, Byte[] AsynchronousCorrelationValue = null)
		{
			// This is the same guard as in the other methods: without a dumper, or at the default
			// level, the trace is skipped, including the date formatting below.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ObtainLease", "Creating response message with information about new Lease Time for requested object");
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ObtainLease", Convert.ToString("ResultStatus: ") + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ObtainLease", Convert.ToString("UniqueIdentifier: ") + UniqueIdentifier);
				// LeaseTime is converted with the library's IntToStr only for the trace; the item
				// receives the int itself.
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ObtainLease", Convert.ToString("LeaseTime: ") + SBStrUtils.__Global.IntToStr(LeaseTime));
				// DateTimeToString is used only to produce the trace text; the response item is
				// given the DateTime value, not this string.
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ObtainLease", Convert.ToString("LastChangeDate: ") + SBUtils.__Global.DateTimeToString(LastChangeDate));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ObtainLease", Convert.ToString("UniqueID:"));
				// Binary output uses the same zero-length fallback for a null UniqueID as the
				// other methods.
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDetailedDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ObtainLease", (Byte[])(UniqueID), 0, (UniqueID != null) ? ((System.Array)UniqueID).Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ObtainLease", Convert.ToString("Asynchronous Correlation Value:"));
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDetailedDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ObtainLease", (Byte[])(AsynchronousCorrelationValue), 0, (AsynchronousCorrelationValue != null) ? ((System.Array)AsynchronousCorrelationValue).Length : 0);
			}
			// The cast to TElKMIPObtainLeaseResponse on the next lines relies on the item at this
			// index being of that type. Keep the operation code and the cast in step.
			int batchItem = FResponseMessage.AddBatchItem((int)(SBKMIPConstants.TElKMIPOperation.koObtainLease), ResultStatus);
			// Assigning null here clears UniqueID on the item; there is no skip-on-null for this
			// field.
			FResponseMessage[batchItem].UniqueID = (Byte[])(UniqueID);
			((SBKMIPOperations.TElKMIPObtainLeaseResponse)(FResponseMessage[batchItem])).UniqueIdentifier = UniqueIdentifier;
			((SBKMIPOperations.TElKMIPObtainLeaseResponse)(FResponseMessage[batchItem])).LeaseTime = LeaseTime;
			((SBKMIPOperations.TElKMIPObtainLeaseResponse)(FResponseMessage[batchItem])).LastChangeDate = LastChangeDate;
			// Only the message extension is left alone when the argument is null.
			if (MessageExtension != null)
				FResponseMessage[batchItem].MessageExtension = MessageExtension;
			// Written unconditionally, so an omitted correlation value is stored as null.
			FResponseMessage[batchItem].AsynchronousCorrelationValue = (Byte[])(AsynchronousCorrelationValue);
			// Runs after LeaseTime and LastChangeDate are set, so those fields are part of what
			// IsSet checks.
			if (!FResponseMessage[batchItem].IsSet())
			{
				// The entry added above is taken back out before the exception, leaving
				// FResponseMessage with the batch items it had before this call.
				FResponseMessage.RemoveBatchItem(batchItem);
				throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
			}
		}

		
		/// <summary>
		/// Adds a reply for a usage-allocation request that holds only the identifier plus the
		/// common fields. No allocation amount is placed on the item here.
		/// </summary>
		public void GetUsageAllocation(int ResultStatus, string UniqueIdentifier, 
			Byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null,
			Byte[] AsynchronousCorrelationValue = null)
		{
			// The trace is skipped entirely when no dumper is set or its level is the default.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetUsageAllocation", "Creating response message with result for Usage Allocation request");
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetUsageAllocation", Convert.ToString("ResultStatus: ") + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetUsageAllocation", Convert.ToString("UniqueIdentifier: ") + UniqueIdentifier);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetUsageAllocation", Convert.ToString("UniqueID:"));
				// A null UniqueID is traced as zero bytes rather than being dereferenced.
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDetailedDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetUsageAllocation", (Byte[])(UniqueID), 0, (UniqueID != null) ? ((System.Array)UniqueID).Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetUsageAllocation", Convert.ToString("Asynchronous Correlation Value:"));
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDetailedDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetUsageAllocation", (Byte[])(AsynchronousCorrelationValue), 0, (AsynchronousCorrelationValue != null) ? ((System.Array)AsynchronousCorrelationValue).Length : 0);
			}
			// The index returned here is used for the TElKMIPGetUsageAllocationResponse cast
			// below, which throws InvalidCastException if the item is of another type.
			int batchItem = FResponseMessage.AddBatchItem((int)(SBKMIPConstants.TElKMIPOperation.koGetUsageAllocation), ResultStatus);
			// A null UniqueID is stored as null, replacing any prior value on the item.
			FResponseMessage[batchItem].UniqueID = (Byte[])(UniqueID);
			((SBKMIPOperations.TElKMIPGetUsageAllocationResponse)(FResponseMessage[batchItem])).UniqueIdentifier = UniqueIdentifier;
			// A null extension keeps the item's existing value.
			if (MessageExtension != null)
				FResponseMessage[batchItem].MessageExtension = MessageExtension;
			FResponseMessage[batchItem].AsynchronousCorrelationValue = (Byte[])(AsynchronousCorrelationValue);
			// Validation is left until all fields are set, so an item built from valid arguments
			// is not rejected halfway through.
			if (!FResponseMessage[batchItem].IsSet())
			{
				// Removing before the throw keeps a failed call from adding anything to the
				// response.
				FResponseMessage.RemoveBatchItem(batchItem);
				throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
			}
		}

		
		/// <summary>
		/// Adds an Activate reply carrying only the identifier and the common fields. It uses the
		/// same build, validate and roll-back sequence as the other lifecycle replies.
		/// </summary>
		public void ActivateObject(int ResultStatus, string UniqueIdentifier, 
			Byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null,
			Byte[] AsynchronousCorrelationValue = null)
		{
			// With no dumper, or a default dumper level, nothing below is formatted or written.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ActivateObject", "Creating response message with result for Activate request");
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ActivateObject", Convert.ToString("ResultStatus: ") + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ActivateObject", Convert.ToString("UniqueIdentifier: ") + UniqueIdentifier);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ActivateObject", Convert.ToString("UniqueID:"));
				// The length falls back to 0 for a null UniqueID, so tracing works with the
				// argument omitted.
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDetailedDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ActivateObject", (Byte[])(UniqueID), 0, (UniqueID != null) ? ((System.Array)UniqueID).Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ActivateObject", Convert.ToString("Asynchronous Correlation Value:"));
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDetailedDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ActivateObject", (Byte[])(AsynchronousCorrelationValue), 0, (AsynchronousCorrelationValue != null) ? ((System.Array)AsynchronousCorrelationValue).Length : 0);
			}
			// The TElKMIPActivateResponse cast below only succeeds if the item at the returned
			// index has that type.
			int batchItem = FResponseMessage.AddBatchItem((int)(SBKMIPConstants.TElKMIPOperation.koActivate), ResultStatus);
			// A null argument clears UniqueID on the item.
			FResponseMessage[batchItem].UniqueID = (Byte[])(UniqueID);
			((SBKMIPOperations.TElKMIPActivateResponse)(FResponseMessage[batchItem])).UniqueIdentifier = UniqueIdentifier;
			// A null extension is not written, so the item's own value survives.
			if (MessageExtension != null)
				FResponseMessage[batchItem].MessageExtension = MessageExtension;
			FResponseMessage[batchItem].AsynchronousCorrelationValue = (Byte[])(AsynchronousCorrelationValue);
			// IsSet sees the item only after all assignments above are done.
			if (!FResponseMessage[batchItem].IsSet())
			{
				// The new entry is withdrawn before the error is raised, so the response keeps
				// only the items it held before.
				FResponseMessage.RemoveBatchItem(batchItem);
				throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
			}
		}

		
		/// <summary>
		/// Adds a Revoke reply holding the identifier and the common fields. Any revocation details
		/// are not set by this method.
		/// </summary>
		public void RevokeObject(int ResultStatus, string UniqueIdentifier, 
			Byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null,
			Byte[] AsynchronousCorrelationValue = null)
		{
			// Tracing depends on both a non-null dumper and a non-default level.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RevokeObject", "Creating response message with result for Revoke request");
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RevokeObject", Convert.ToString("ResultStatus: ") + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RevokeObject", Convert.ToString("UniqueIdentifier: ") + UniqueIdentifier);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RevokeObject", Convert.ToString("UniqueID:"));
				// A null UniqueID gives a zero-length binary trace.
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDetailedDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RevokeObject", (Byte[])(UniqueID), 0, (UniqueID != null) ? ((System.Array)UniqueID).Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RevokeObject", Convert.ToString("Asynchronous Correlation Value:"));
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDetailedDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RevokeObject", (Byte[])(AsynchronousCorrelationValue), 0, (AsynchronousCorrelationValue != null) ? ((System.Array)AsynchronousCorrelationValue).Length : 0);
			}
			// The cast to TElKMIPRevokeResponse depends on the item at this index being of that
			// type; a mismatch throws InvalidCastException.
			int batchItem = FResponseMessage.AddBatchItem((int)(SBKMIPConstants.TElKMIPOperation.koRevoke), ResultStatus);
			FResponseMessage[batchItem].UniqueID = (Byte[])(UniqueID);
			((SBKMIPOperations.TElKMIPRevokeResponse)(FResponseMessage[batchItem])).UniqueIdentifier = UniqueIdentifier;
			// A null extension is skipped rather than assigned.
			if (MessageExtension != null)
				FResponseMessage[batchItem].MessageExtension = MessageExtension;
			FResponseMessage[batchItem].AsynchronousCorrelationValue = (Byte[])(AsynchronousCorrelationValue);
			// The check follows every assignment so it tests the completed item.
			if (!FResponseMessage[batchItem].IsSet())
			{
				// Rolling back the added item before the throw means a failed call does not change
				// the batch count.
				FResponseMessage.RemoveBatchItem(batchItem);
				throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
			}
		}

		
		/// <summary>
		/// Adds a Destroy reply that carries only the identifier and the common fields.
		/// </summary>
		public void DestroyObject(int ResultStatus, string UniqueIdentifier, 
			Byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null,
			Byte[] AsynchronousCorrelationValue = null)
		{
			// The same logging guard applies: no dumper or a default level means no trace.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DestroyObject", "Creating response message with result for Destroy request");
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DestroyObject", Convert.ToString("ResultStatus: ") + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DestroyObject", Convert.ToString("UniqueIdentifier: ") + UniqueIdentifier);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DestroyObject", Convert.ToString("UniqueID:"));
				// The zero-length fallback avoids reading Length on a null UniqueID.
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDetailedDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DestroyObject", (Byte[])(UniqueID), 0, (UniqueID != null) ? ((System.Array)UniqueID).Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DestroyObject", Convert.ToString("Asynchronous Correlation Value:"));
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDetailedDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DestroyObject", (Byte[])(AsynchronousCorrelationValue), 0, (AsynchronousCorrelationValue != null) ? ((System.Array)AsynchronousCorrelationValue).Length : 0);
			}
			// The TElKMIPDestroyResponse cast relies on the item at the returned index having that
			// type.
			int batchItem = FResponseMessage.AddBatchItem((int)(SBKMIPConstants.TElKMIPOperation.koDestroy), ResultStatus);
			// Null is stored as is, clearing UniqueID on the item.
			FResponseMessage[batchItem].UniqueID = (Byte[])(UniqueID);
			((SBKMIPOperations.TElKMIPDestroyResponse)(FResponseMessage[batchItem])).UniqueIdentifier = UniqueIdentifier;
			// Only a non-null extension replaces the item's value.
			if (MessageExtension != null)
				FResponseMessage[batchItem].MessageExtension = MessageExtension;
			FResponseMessage[batchItem].AsynchronousCorrelationValue = (Byte[])(AsynchronousCorrelationValue);
			// The check runs last, after the identifier and common fields are all in place.
			if (!FResponseMessage[batchItem].IsSet())
			{
				// The item from this call is removed so the message is left as it was before the
				// failed call.
				FResponseMessage.RemoveBatchItem(batchItem);
				throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
			}
		}

		
		/// <summary>
		/// Adds an Archive reply with the identifier and the common fields, following the same
		/// sequence as the other lifecycle replies.
		/// </summary>
		public void ArchiveObject(int ResultStatus, string UniqueIdentifier, 
			Byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null,
			Byte[] AsynchronousCorrelationValue = null)
		{
			// The trace runs only with a dumper present at a non-default level.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ArchiveObject", "Creating response message with result for Archive request");
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ArchiveObject", Convert.ToString("ResultStatus: ") + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ArchiveObject", Convert.ToString("UniqueIdentifier: ") + UniqueIdentifier);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ArchiveObject", Convert.ToString("UniqueID:"));
				// A null UniqueID is passed with length 0 to the binary dump.
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDetailedDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ArchiveObject", (Byte[])(UniqueID), 0, (UniqueID != null) ? ((System.Array)UniqueID).Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ArchiveObject", Convert.ToString("Asynchronous Correlation Value:"));
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDetailedDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ArchiveObject", (Byte[])(AsynchronousCorrelationValue), 0, (AsynchronousCorrelationValue != null) ? ((System.Array)AsynchronousCorrelationValue).Length : 0);
			}
			// The TElKMIPArchiveResponse cast below must match the type of the item at this index,
			// or it throws InvalidCastException.
			int batchItem = FResponseMessage.AddBatchItem((int)(SBKMIPConstants.TElKMIPOperation.koArchive), ResultStatus);
			// UniqueID is written even when null.
			FResponseMessage[batchItem].UniqueID = (Byte[])(UniqueID);
			((SBKMIPOperations.TElKMIPArchiveResponse)(FResponseMessage[batchItem])).UniqueIdentifier = UniqueIdentifier;
			// A null extension leaves the item's current value unchanged.
			if (MessageExtension != null)
				FResponseMessage[batchItem].MessageExtension = MessageExtension;
			FResponseMessage[batchItem].AsynchronousCorrelationValue = (Byte[])(AsynchronousCorrelationValue);
			// The test comes after all fields are set, so it sees the whole item.
			if (!FResponseMessage[batchItem].IsSet())
			{
				// The new item is removed before the throw, so no half-filled Archive entry stays
				// in the response.
				FResponseMessage.RemoveBatchItem(batchItem);
				throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
			}
		}

		
		/// <summary>
		/// Adds a Recover reply like the other lifecycle methods. On success it also stores the
		/// identifier in FIDPlaceholder.
		/// </summary>
		public void RecoverObject(int ResultStatus, string UniqueIdentifier, 
			Byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null,
			Byte[] AsynchronousCorrelationValue = null)
		{
			// Tracing is skipped unless a dumper exists and its level is not the default.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RecoverObject", "Creating response message with result for Recover request");
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RecoverObject", Convert.ToString("ResultStatus: ") + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RecoverObject", Convert.ToString("UniqueIdentifier: ") + UniqueIdentifier);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RecoverObject", Convert.ToString("UniqueID:"));
				// A null UniqueID is traced as an empty range.
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDetailedDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RecoverObject", (Byte[])(UniqueID), 0, (UniqueID != null) ? ((System.Array)UniqueID).Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RecoverObject", Convert.ToString("Asynchronous Correlation Value:"));
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDetailedDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RecoverObject", (Byte[])(AsynchronousCorrelationValue), 0, (AsynchronousCorrelationValue != null) ? ((System.Array)AsynchronousCorrelationValue).Length : 0);
			}
			// The TElKMIPRecoverResponse cast on the next lines requires the item at this index to
			// be of that type.
			int batchItem = FResponseMessage.AddBatchItem((int)(SBKMIPConstants.TElKMIPOperation.koRecover), ResultStatus);
			// Null clears UniqueID on the item.
			FResponseMessage[batchItem].UniqueID = (Byte[])(UniqueID);
			((SBKMIPOperations.TElKMIPRecoverResponse)(FResponseMessage[batchItem])).UniqueIdentifier = UniqueIdentifier;
			// A null extension is not assigned.
			if (MessageExtension != null)
				FResponseMessage[batchItem].MessageExtension = MessageExtension;
			FResponseMessage[batchItem].AsynchronousCorrelationValue = (Byte[])(AsynchronousCorrelationValue);
			// A rejected item throws before the FIDPlaceholder step below, so a failed call never
			// changes that field.
			if (!FResponseMessage[batchItem].IsSet())
			{
				// The item is removed first so the response holds no incomplete Recover entry when
				// the error propagates.
				FResponseMessage.RemoveBatchItem(batchItem);
				throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
			}
			// The status is compared against orSuccess cast to int. For any other value, such as a
			// failure result, FIDPlaceholder keeps its earlier contents. For example, a success
			// call with "key-9" sets it to "key-9".
			if (ResultStatus == (int)(SBKMIPConstants.TElKMIPOperationResult.orSuccess))
				FIDPlaceholder = UniqueIdentifier;
		}

	}
}
