/*
 * Builds response batch items for the server's object-query and attribute operations. Each item is
 * appended to the shared FResponseMessage, so several results can be gathered into one response.
 * Every method takes the same path: it logs its arguments through the global dumper when logging
 * is on, then adds a batch item with a fixed operation number and the caller's result status. It
 * fills the item's common fields and its operation-specific fields, then asks the item whether it
 * is complete. An incomplete item is taken back out before an EElKMIPError is thrown, so a failed
 * call leaves earlier items as they were, and items appear in the order the methods are called.
 */
using System;
using SBUtils;
using SBKMIPCommon;
using SBConstants;
using SBKMIPConstants;
using SBKMIPMessage;
using SBKMIPAttributes;
using SBKMIPOperations;
using SBStrUtils;
using SBBaseClasses;
using SBDumper;

namespace SBKMIPServer
{
	public abstract partial class TElKMIPBaseServer : TSBComponentBase
	{
		/// <summary>
		/// Adds a batch item carrying a check result for a managed object: its identifier, usage
		/// mask, usage limits count and lease time. Every later access uses the index returned by
		/// AddBatchItem, so the fields set here land on the new item even when the message already
		/// holds earlier ones.
		/// </summary>
		public void Check(int ResultStatus, string UniqueIdentifier, int CryptographicUsageMask, long UsageLimitsCount, int LeaseTime, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			// Logging runs only when a global dumper exists and its level is not ddlNone. Every
			// line is written at ddlDebug, so the dumper decides whether it appears, and nothing
			// in this block changes the response.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Check", "Creating response message with information about check for the use of a Managed Object");
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Check", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Check", "UniqueIdentifier: " + UniqueIdentifier);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Check", "CryptographicUsageMask: " + SBStrUtils.__Global.IntToStr(CryptographicUsageMask));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Check", "UsageLimitsCount: " + SBStrUtils.__Global.IntToStr(UsageLimitsCount));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Check", "LeaseTime: " + SBStrUtils.__Global.IntToStr(LeaseTime));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Check", "UniqueID:");
				// WriteBinary is given a length of 0 for a null array, so an omitted UniqueID is
				// logged as an empty value instead of being dereferenced.
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Check", UniqueID, 0, (UniqueID != null) ? ((Array)UniqueID).Length : 0);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Check", "Asynchronous Correlation Value:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Check", AsynchronousCorrelationValue, 0, (AsynchronousCorrelationValue != null) ? ((Array)AsynchronousCorrelationValue).Length : 0);
			}
			// The number passed here is what makes the new item a TElKMIPCheckResponse, and the
			// `as` casts below depend on it. On a mismatch the cast gives null, and the first
			// field assignment throws NullReferenceException before the IsSet check is reached.
			int BatchIndex = FResponseMessage.AddBatchItem(9, ResultStatus);
			FResponseMessage[BatchIndex].UniqueID = UniqueID;
			// Only a ResultStatus of 1 gets a result reason, and that reason is fixed at 12. Any
			// other status leaves ResultReason as the new item had it.
			if (ResultStatus == 1)
				FResponseMessage[BatchIndex].ResultReason = 12;
			(FResponseMessage[BatchIndex] as TElKMIPCheckResponse).UniqueIdentifier = UniqueIdentifier;
			(FResponseMessage[BatchIndex] as TElKMIPCheckResponse).CryptographicUsageMask = CryptographicUsageMask;
			(FResponseMessage[BatchIndex] as TElKMIPCheckResponse).UsageLimitsCount = UsageLimitsCount;
			(FResponseMessage[BatchIndex] as TElKMIPCheckResponse).LeaseTime = LeaseTime;
			// A null extension leaves the item's own MessageExtension untouched instead of
			// overwriting it with null.
			if (MessageExtension != null)
			{
				FResponseMessage[BatchIndex].MessageExtension = MessageExtension;
			}
			// Unlike the extension, the correlation value is assigned unconditionally, so passing
			// null stores null on the item.
			FResponseMessage[BatchIndex].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			// The item judges its own completeness, so this check must come after every field is
			// set. Removing the item before throwing keeps the half-built entry out of
			// FResponseMessage, and the caller gets the exception while the batch keeps only its
			// earlier items.
			if (!FResponseMessage[BatchIndex].IsSet())
			{
				FResponseMessage.RemoveBatchItem(BatchIndex);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}

		/// <summary>
		/// Shorter form for callers with no usage details. It forwards to the full overload with
		/// CryptographicUsageMask, UsageLimitsCount and LeaseTime all 0, so logging, the status-1
		/// result reason and the IsSet check all apply unchanged.
		/// </summary>
		public void Check(int ResultStatus, string UniqueIdentifier, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			Check(ResultStatus, UniqueIdentifier, 0, 0, 0, UniqueID, MessageExtension, AsynchronousCorrelationValue);
		}

		/// <summary>
		/// Adds a batch item returning a managed object together with its object type and
		/// identifier. ReturnedObject is set on the item through its property, and the method does
		/// not compare it with ObjectType itself.
		/// </summary>
		public void GetObject(int ResultStatus, int ObjectType, string UniqueIdentifier, TElKMIPObject ReturnedObject, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetObject", "Creating response message with information about the returned object");
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetObject", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetObject", "ObjectType: " + SBStrUtils.__Global.IntToStr(ObjectType));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetObject", "UniqueIdentifier: " + UniqueIdentifier);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetObject", "Returned Object:");
				// The object is passed whole to DumperKMIPObject from SBKMIPCommon, unlike the
				// byte arrays, which go to WriteBinary with an explicit range.
				SBKMIPCommon.__Global.DumperKMIPObject(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetObject", ReturnedObject);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetObject", "UniqueID:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetObject", UniqueID, 0, (UniqueID != null) ? ((Array)UniqueID).Length : 0);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetObject", "Asynchronous Correlation Value:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetObject", AsynchronousCorrelationValue, 0, (AsynchronousCorrelationValue != null) ? ((Array)AsynchronousCorrelationValue).Length : 0);
			}
			// As in Check, this number makes the new item a TElKMIPGetResponse, and the casts on
			// the following lines rely on it.
			int BatchIndex = FResponseMessage.AddBatchItem(10, ResultStatus);
			FResponseMessage[BatchIndex].UniqueID = UniqueID;
			(FResponseMessage[BatchIndex] as TElKMIPGetResponse).ObjectType = ObjectType;
			(FResponseMessage[BatchIndex] as TElKMIPGetResponse).UniqueIdentifier = UniqueIdentifier;
			(FResponseMessage[BatchIndex] as TElKMIPGetResponse).ReturnedObject = ReturnedObject;
			// The rule is the same as in the other methods: a null argument keeps the item's
			// existing extension.
			if (MessageExtension != null)
			{
				FResponseMessage[BatchIndex].MessageExtension = MessageExtension;
			}
			FResponseMessage[BatchIndex].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			// This is the final completeness check. The item is removed before throwing, so the
			// response message never carries it half-filled.
			if (!FResponseMessage[BatchIndex].IsSet())
			{
				FResponseMessage.RemoveBatchItem(BatchIndex);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}

		/// <summary>
		/// Adds a batch item listing the attributes of one object. Attributes is optional; when it
		/// is null, the item keeps whatever attribute list it was created with, and IsSet decides
		/// whether that is enough.
		/// </summary>
		public void GetAttributes(int ResultStatus, string UniqueIdentifier, TElKMIPAttributesList Attributes = null, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetAttributes", "Creating response message with information about attributes of requested object");
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetAttributes", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetAttributes", "UniqueIdentifier: " + UniqueIdentifier);
				// The log records only the attribute count, not each attribute. It writes "NULL"
				// when no list is given, so a missing list can be told apart from an empty one,
				// which would log "Attributes Count: 0".
				if (Attributes != null) 
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetAttributes", "Attributes Count: " + SBStrUtils.__Global.IntToStr(Attributes.Count));
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetAttributes", "Attributes: NULL");
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetAttributes", "UniqueID:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetAttributes", UniqueID, 0, (UniqueID != null) ? ((Array)UniqueID).Length : 0);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetAttributes", "Asynchronous Correlation Value:");
                SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetAttributes", AsynchronousCorrelationValue, 0, (AsynchronousCorrelationValue != null) ? ((Array)AsynchronousCorrelationValue).Length : 0);
			}
			// This number yields a TElKMIPGetAttributesResponse, which is the type the casts below
			// expect.
			int BatchIndex = FResponseMessage.AddBatchItem(11, ResultStatus);
			FResponseMessage[BatchIndex].UniqueID = UniqueID;
			(FResponseMessage[BatchIndex] as TElKMIPGetAttributesResponse).UniqueIdentifier = UniqueIdentifier;
			// The caller's list goes through Assign on the item's own Attributes list instead of
			// replacing that reference. Skipping the call for null avoids passing null to Assign.
			if (Attributes != null)
			{
				(FResponseMessage[BatchIndex] as TElKMIPGetAttributesResponse).Attributes.Assign(Attributes);
			}
			if (MessageExtension != null)
			{
				FResponseMessage[BatchIndex].MessageExtension = MessageExtension;
			}
			FResponseMessage[BatchIndex].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			if (!FResponseMessage[BatchIndex].IsSet())
			{
				FResponseMessage.RemoveBatchItem(BatchIndex);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}

		/// <summary>
		/// Adds a batch item naming the attributes an object has. Names are added one at a time
		/// through AddAttributeName, in array order and with duplicates kept, since nothing here
		/// filters them. A null or empty array adds no names and leaves the outcome to IsSet.
		/// </summary>
		public void GetAttributeList(int ResultStatus, string UniqueIdentifier, string[] AttributeNames, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetAttributeList", "Creating response message with attribute names of requested object");
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetAttributeList", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetAttributeList", "UniqueIdentifier: " + UniqueIdentifier);
				// The length is taken as 0 for a null array, so both a null and an empty array
				// take the "empty" branch below.
				if (((AttributeNames != null) ? ((Array)AttributeNames).Length : 0) > 0)
				{
					// Joins the names with ", " between them and nothing after the last one. The
					// loop appends every name except the last, each followed by the separator, and
					// the next statement appends the last name. For ["A", "B", "C"] the loop adds
					// "A, " and "B, ", then "C" gives "Attribute Names: A, B, C"; a single name
					// skips the loop and gives "Attribute Names: A".
					string tmpStr = "Attribute Names: ";
					if (AttributeNames != null) {
						for (int i = 0; i < AttributeNames.Length - 1; i++)
						{
							tmpStr = tmpStr + AttributeNames[i] + ", ";
						}
					}
					tmpStr = tmpStr + AttributeNames[((AttributeNames != null) ? ((Array)AttributeNames).Length : 0) - 1];
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetAttributeList", tmpStr);
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetAttributeList", "Attribute Names: empty");
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetAttributeList", "UniqueID:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetAttributeList", UniqueID, 0, (UniqueID != null) ? ((Array)UniqueID).Length : 0);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetAttributeList", "Asynchronous Correlation Value:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetAttributeList", AsynchronousCorrelationValue, 0, (AsynchronousCorrelationValue != null) ? ((Array)AsynchronousCorrelationValue).Length : 0);
			}
			// This number makes the item a TElKMIPGetAttributeListResponse, the type the cast in
			// the loop below expects.
			int BatchIndex = FResponseMessage.AddBatchItem(12, ResultStatus);
			FResponseMessage[BatchIndex].UniqueID = UniqueID;
			(FResponseMessage[BatchIndex] as TElKMIPGetAttributeListResponse).UniqueIdentifier = UniqueIdentifier;
			if (AttributeNames != null)
			{
				// The bound uses the same null-safe length form as the logging code. Inside the
				// enclosing null check it equals AttributeNames.Length.
				for (int i = 0; i < ((AttributeNames != null) ? ((Array)AttributeNames).Length : 0); i++)
				{
					(FResponseMessage[BatchIndex] as TElKMIPGetAttributeListResponse).AddAttributeName(AttributeNames[i]);
				}
			}
			if (MessageExtension != null)
			{
				FResponseMessage[BatchIndex].MessageExtension = MessageExtension;
			}
			FResponseMessage[BatchIndex].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			if (!FResponseMessage[BatchIndex].IsSet())
			{
				FResponseMessage.RemoveBatchItem(BatchIndex);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}

		/// <summary>
		/// Adds a batch item reporting the attribute that was added to an object, set on the item
		/// through its Attribute property.
		/// </summary>
		public void AddAttribute(int ResultStatus, string UniqueIdentifier, TElKMIPAttribute Attribute, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "AddAttribute", "Creating response message with information about added attribute to requested object");
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "AddAttribute", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "AddAttribute", "UniqueIdentifier: " + UniqueIdentifier);
				// The attribute is passed whole to DumperKMIPAttribute from SBKMIPAttributes, not
				// as a byte range.
				SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "AddAttribute", Attribute);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "AddAttribute", "UniqueID:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "AddAttribute", UniqueID, 0, (UniqueID != null) ? ((Array)UniqueID).Length : 0);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "AddAttribute", "Asynchronous Correlation Value:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "AddAttribute", AsynchronousCorrelationValue, 0, (AsynchronousCorrelationValue != null) ? ((Array)AsynchronousCorrelationValue).Length : 0);
			}
			// This number makes the item a TElKMIPAddAttributeResponse, which the casts on the
			// next two lines expect.
			int BatchIndex = FResponseMessage.AddBatchItem(13, ResultStatus);
			FResponseMessage[BatchIndex].UniqueID = UniqueID;
			(FResponseMessage[BatchIndex] as TElKMIPAddAttributeResponse).UniqueIdentifier = UniqueIdentifier;
			(FResponseMessage[BatchIndex] as TElKMIPAddAttributeResponse).Attribute = Attribute;
			if (MessageExtension != null)
			{
				FResponseMessage[BatchIndex].MessageExtension = MessageExtension;
			}
			FResponseMessage[BatchIndex].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			// This is the same last-step check as the other methods: an incomplete item is removed
			// before the exception, so it never stays in FResponseMessage.
			if (!FResponseMessage[BatchIndex].IsSet())
			{
				FResponseMessage.RemoveBatchItem(BatchIndex);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}

		/// <summary>
		/// Adds a batch item reporting an object's attribute after modification. Its body mirrors
		/// AddAttribute step for step, and only the operation number and the response type differ.
		/// Changes to the shared steps therefore have to be made in both methods.
		/// </summary>
		public void ModifyAttribute(int ResultStatus, string UniqueIdentifier, TElKMIPAttribute Attribute, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ModifyAttribute", "Creating response message with information about modified attribute of requested object");
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ModifyAttribute", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ModifyAttribute", "UniqueIdentifier: " + UniqueIdentifier);
				SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ModifyAttribute", Attribute);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ModifyAttribute", "UniqueID:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ModifyAttribute", UniqueID, 0, (UniqueID != null) ? ((Array)UniqueID).Length : 0);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ModifyAttribute", "Asynchronous Correlation Value:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ModifyAttribute", AsynchronousCorrelationValue, 0, (AsynchronousCorrelationValue != null) ? ((Array)AsynchronousCorrelationValue).Length : 0);
			}
			// This number makes the item a TElKMIPModifyAttributeResponse, and the casts below
			// depend on it.
			int BatchIndex = FResponseMessage.AddBatchItem(14, ResultStatus);
			FResponseMessage[BatchIndex].UniqueID = UniqueID;
			(FResponseMessage[BatchIndex] as TElKMIPModifyAttributeResponse).UniqueIdentifier = UniqueIdentifier;
			(FResponseMessage[BatchIndex] as TElKMIPModifyAttributeResponse).Attribute = Attribute;
			if (MessageExtension != null)
			{
				FResponseMessage[BatchIndex].MessageExtension = MessageExtension;
			}
			FResponseMessage[BatchIndex].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			// Removing the item before throwing keeps FResponseMessage free of the incomplete
			// entry, so the caller sees only the EElKMIPError.
			if (!FResponseMessage[BatchIndex].IsSet())
			{
				FResponseMessage.RemoveBatchItem(BatchIndex);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
	}
}
