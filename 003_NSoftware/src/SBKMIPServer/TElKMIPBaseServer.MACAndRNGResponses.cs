using System;
using SBBaseClasses;

namespace SBKMIPServer
{
	public abstract partial class TElKMIPBaseServer : TSBComponentBase
	{
		/// <summary>
		/// This method creates response with the result of Signature Verify operation. 
		/// </summary>
		/// <remarks>
		/// This method is used to create a response containing result of Signature Verify operation 
		/// that is sent to a key management client.
		/// </remarks>
		/// <param name="ResultStatus">The status of reception of Signature Verify operation request (sym. constants RESULT_STATUS_*)</param>
		/// <param name="UniqueIdentifier">The unique identifier of the key that was used for the verification</param>
		/// <param name="ValidityIndicator">Specifies authenticity of the signature (sym. constants VALIDITY_INDICATOR_*)</param>
		/// <param name="Data">The data that have to be verified</param>
		/// <param name="CorrelationValue">The correlation value attribute/parameter to track operation(s) on the server side if the asynchronous mode is used</param>
		/// <param name="UniqueID">ID of the request that this response relates to</param>
		/// <param name="MessageExtension">This optional parameter contains message extensions for the request message or batch item</param>
		/// <param name="AsynchronousCorrelationValue">Correlation value used for messages flow while working asynchronously. This value is unique for each batch item and is returned in the response if the Asynchronous Indicator is set in the request header.</param>
		public void SignatureVerify(int ResultStatus, string UniqueIdentifier, int ValidityIndicator, byte[] Data = null, byte[] CorrelationValue = null, byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			// The dump runs only when a global dumper exists and its level is not zero. With no
			// dumper, or level 0, nothing is formatted and these values are never converted to
			// text.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", "Creating response message with result of signature verify operation");
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", "UniqueIdentifier: " + UniqueIdentifier);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", "Validity Indicator: " + SBStrUtils.__Global.IntToStr(ValidityIndicator));
				// Data is written at trace level while the other values use debug level, so the
				// payload appears only at the more detailed setting.
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", "Data:");
				// A null array is dumped with length 0, so null arguments do not throw here. Each
				// WriteBinary in these dumps follows the same rule.
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", Data, 0, (Data != null) ? Data.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", "CorrelationValue:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", CorrelationValue, 0, (CorrelationValue != null) ? CorrelationValue.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", "UniqueID:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", UniqueID, 0, (UniqueID != null) ? UniqueID.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", "Asynchronous Correlation Value:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "SignatureVerify", AsynchronousCorrelationValue, 0, (AsynchronousCorrelationValue != null) ? AsynchronousCorrelationValue.Length : 0);
			}
			// The number passed here selects which response type the new batch item is created as.
			// The casts below with "as" expect a TElKMIPSignatureVerifyResponse, so if the number
			// and the cast ever disagree, "as" yields null and the next assignment throws a
			// NullReferenceException. That exception would leave the item inside FResponseMessage,
			// because only the IsSet failure path removes it.
			int itemIndex = FResponseMessage.AddBatchItem(34, ResultStatus);
			// The request ID is stored first, through the base item type, because it applies to
			// every response kind. The fields after it go through the SignatureVerify-specific
			// cast.
			FResponseMessage[itemIndex].UniqueID = UniqueID;
			(FResponseMessage[itemIndex] as SBKMIPOperations.TElKMIPSignatureVerifyResponse).UniqueIdentifier = UniqueIdentifier;
			(FResponseMessage[itemIndex] as SBKMIPOperations.TElKMIPSignatureVerifyResponse).ValidityIndicator = ValidityIndicator;
			(FResponseMessage[itemIndex] as SBKMIPOperations.TElKMIPSignatureVerifyResponse).Data = Data;
			(FResponseMessage[itemIndex] as SBKMIPOperations.TElKMIPSignatureVerifyResponse).CorrelationValue = CorrelationValue;
			// The extension is assigned only when one is given. With null, whatever
			// MessageExtension the new item was created with is left as it is, rather than being
			// overwritten with null.
			if (MessageExtension != null)
			{
				FResponseMessage[itemIndex].MessageExtension = MessageExtension;
			}
			// Unlike the extension, this is assigned even when null, so a null argument clears the
			// item's asynchronous correlation value.
			FResponseMessage[itemIndex].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			// IsSet is checked only after every field has been assigned, so it judges the finished
			// item. Moving this check earlier would reject items whose required values are set
			// further down.
			if (!FResponseMessage[itemIndex].IsSet())
			{
				// The item has already been appended to the shared response message. Removing it
				// before throwing keeps a half-filled item out of the reply, so a caller that
				// catches the error can add a corrected item and still send the message.
				FResponseMessage.RemoveBatchItem(itemIndex);
				// The exception is raised only after the removal, so FResponseMessage is back to
				// its earlier batch contents when the caller sees the error.
				throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
			}
		}

		/// <summary>
		/// This method creates response with the result of Message Authentication Code (MAC) operation. 
		/// </summary>
		/// <remarks>
		/// This method is used to create a response containing result of Message Authentication Code (MAC) operation 
		/// that is sent to a key management client.
		/// </remarks>
		/// <param name="ResultStatus">The status of reception of Message Authentication Code (MAC) operation request (sym. constants RESULT_STATUS_*)</param>
		/// <param name="UniqueIdentifier">The unique identifier of the key that was used for the algorithm</param>
		/// <param name="MACData">MAC of data</param>
		/// <param name="CorrelationValue">The correlation value attribute/parameter to track operation(s) on the server side if the asynchronous mode is used</param>
		/// <param name="UniqueID">ID of the request that this response relates to</param>
		/// <param name="MessageExtension">This optional parameter contains message extensions for the request message or batch item</param>
		/// <param name="AsynchronousCorrelationValue">Correlation value used for messages flow while working asynchronously. This value is unique for each batch item and is returned in the response if the Asynchronous Indicator is set in the request header.</param>
		public void MAC(int ResultStatus, string UniqueIdentifier, byte[] MACData = null, byte[] CorrelationValue = null, byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", "Creating response message with result of perform message authentication (MAC) code operation");
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", "UniqueIdentifier: " + UniqueIdentifier);
				// The MAC value is dumped at trace level, and the correlation values at debug
				// level.
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", "MAC Data:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", MACData, 0, (MACData != null) ? MACData.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", "CorrelationValue:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", CorrelationValue, 0, (CorrelationValue != null) ? CorrelationValue.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", "UniqueID:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", UniqueID, 0, (UniqueID != null) ? UniqueID.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", "Asynchronous Correlation Value:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MAC", AsynchronousCorrelationValue, 0, (AsynchronousCorrelationValue != null) ? AsynchronousCorrelationValue.Length : 0);
			}
			// Number 35 must create a TElKMIPMACResponse for the casts below to work. Any other
			// type makes "as" return null and the assignments throw before IsSet is reached,
			// leaving the item in the message.
			int itemIndex = FResponseMessage.AddBatchItem(35, ResultStatus);
			FResponseMessage[itemIndex].UniqueID = UniqueID;
			(FResponseMessage[itemIndex] as SBKMIPOperations.TElKMIPMACResponse).UniqueIdentifier = UniqueIdentifier;
			(FResponseMessage[itemIndex] as SBKMIPOperations.TElKMIPMACResponse).MACData = MACData;
			(FResponseMessage[itemIndex] as SBKMIPOperations.TElKMIPMACResponse).CorrelationValue = CorrelationValue;
			// A null MessageExtension leaves the item's own value untouched.
			if (MessageExtension != null)
			{
				FResponseMessage[itemIndex].MessageExtension = MessageExtension;
			}
			// Assigned even when null, which clears the field on the item.
			FResponseMessage[itemIndex].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			// IsSet decides whether the required values are present. MACData and CorrelationValue
			// default to null, so an item built from defaults alone may fail here.
			if (!FResponseMessage[itemIndex].IsSet())
			{
				// The item is removed before the exception so the shared response message keeps
				// only complete items.
				FResponseMessage.RemoveBatchItem(itemIndex);
				throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
			}
		}

		/// <summary>
		/// This method creates response with the result of Message Authentication Code (MAC) Verify operation 
		/// </summary>
		/// <remarks>
		/// This method is used to create a response containing result of perform message authentication 
		/// (MAC) verify operation that is sent to a key management client.
		/// </remarks>
		/// <param name="ResultStatus">The status of perform message authentication code (MAC) verify operation request (sym. constants RESULT_STATUS_*)</param>
		/// <param name="UniqueIdentifier">The unique identifier of the key that was used for the algorithm</param>
		/// <param name="ValidityIndicator">Indicator of the whether or not the MAC is valid with respect to the data provided and the key specified</param>
		/// <param name="CorrelationValue">The any correlation value attribute/parameter to be associated with an operation on the server side or existing object</param>
		/// <param name="UniqueID">ID of the request that this response relates to</param>
		/// <param name="MessageExtension">This optional parameter contains message extensions for the request message or batch item</param>
		/// <param name="AsynchronousCorrelationValue">Correlation value used for messages flow while working asynchronously. This value is unique for each batch item and is returned in the response if the Asynchronous Indicator is set in the request header.</param>
		public void MACVerify(int ResultStatus, string UniqueIdentifier, int ValidityIndicator, byte[] CorrelationValue = null, byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MACVerify", "Creating response message with result of perform message authentication code (MAC) verify operation");
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MACVerify", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MACVerify", "UniqueIdentifier: " + UniqueIdentifier);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MACVerify", "Validity Indicator: " + SBStrUtils.__Global.IntToStr(ValidityIndicator));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MACVerify", "CorrelationValue:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MACVerify", CorrelationValue, 0, (CorrelationValue != null) ? CorrelationValue.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MACVerify", "UniqueID:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MACVerify", UniqueID, 0, (UniqueID != null) ? UniqueID.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MACVerify", "Asynchronous Correlation Value:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "MACVerify", AsynchronousCorrelationValue, 0, (AsynchronousCorrelationValue != null) ? AsynchronousCorrelationValue.Length : 0);
			}
			// Number 36 must create a TElKMIPMACVerifyResponse. If the cast type differs, "as"
			// yields null and the next assignment throws, and the item stays in the message.
			int itemIndex = FResponseMessage.AddBatchItem(36, ResultStatus);
			FResponseMessage[itemIndex].UniqueID = UniqueID;
			(FResponseMessage[itemIndex] as SBKMIPOperations.TElKMIPMACVerifyResponse).UniqueIdentifier = UniqueIdentifier;
			(FResponseMessage[itemIndex] as SBKMIPOperations.TElKMIPMACVerifyResponse).ValidityIndicator = ValidityIndicator;
			(FResponseMessage[itemIndex] as SBKMIPOperations.TElKMIPMACVerifyResponse).CorrelationValue = CorrelationValue;
			// The extension is copied only when supplied.
			if (MessageExtension != null)
			{
				FResponseMessage[itemIndex].MessageExtension = MessageExtension;
			}
			FResponseMessage[itemIndex].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			// The check comes after all assignments so it sees the complete item. On failure the
			// item is removed and an error is raised.
			if (!FResponseMessage[itemIndex].IsSet())
			{
				// Removal restores the message to its earlier batch contents before the caller
				// sees the exception.
				FResponseMessage.RemoveBatchItem(itemIndex);
				throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
			}
		}

		/// <summary>
		/// This method creates response with the result of Random Number Generator (RNG) Retrieve operation. 
		/// </summary>
		/// <remarks>
		/// This method is used to create a response containing result of Random Number Generator (RNG) Retrieve operation 
		/// that is sent to a key management client.
		/// </remarks>
		/// <param name="ResultStatus">The status of complete the Random Number Generator (RNG) Retrieve operation (sym. constants RESULT_STATUS_*)</param>
		/// <param name="Data">Output of random number generator</param>
		/// <param name="UniqueID">ID of the request that this response relates to</param>
		/// <param name="MessageExtension">This optional parameter contains message extensions for the request message or batch item</param>
		/// <param name="AsynchronousCorrelationValue">Correlation value used for messages flow while working asynchronously. This value is unique for each batch item and is returned in the response if the Asynchronous Indicator is set in the request header.</param>
		public void RNGRetrieve(int ResultStatus, byte[] Data, byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGRetrieve", "Creating response message with Random Number Generator (RNG) output");
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGRetrieve", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				// The generated random output is dumped only at trace level.
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGRetrieve", "Data:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGRetrieve", Data, 0, (Data != null) ? Data.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGRetrieve", "UniqueID:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGRetrieve", UniqueID, 0, (UniqueID != null) ? UniqueID.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGRetrieve", "Asynchronous Correlation Value:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGRetrieve", AsynchronousCorrelationValue, 0, (AsynchronousCorrelationValue != null) ? AsynchronousCorrelationValue.Length : 0);
			}
			// Number 37 must create a TElKMIPRNGRetrieveResponse, the type cast on the next line.
			// A mismatch gives a null reference there.
			int itemIndex = FResponseMessage.AddBatchItem(37, ResultStatus);
			FResponseMessage[itemIndex].UniqueID = UniqueID;
			(FResponseMessage[itemIndex] as SBKMIPOperations.TElKMIPRNGRetrieveResponse).Data = Data;
			// A null extension leaves the item's default in place.
			if (MessageExtension != null)
			{
				FResponseMessage[itemIndex].MessageExtension = MessageExtension;
			}
			FResponseMessage[itemIndex].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			// Data has no default in this method, but it may still be passed as null. Whether the
			// item counts as complete is decided by IsSet, not here.
			if (!FResponseMessage[itemIndex].IsSet())
			{
				// The incomplete item is taken out again so the reply never carries it.
				FResponseMessage.RemoveBatchItem(itemIndex);
				throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
			}
		}

		/// <summary>
		/// This method creates response with the result of Random Number Generator (RNG) Seed operation. 
		/// </summary>
		/// <remarks>
		/// This method is used to create a response containing result of Random Number Generator (RNG) Seed operation 
		/// that is sent to a key management client.
		/// </remarks>
		/// <param name="ResultStatus">The status of complete the Random Number Generator (RNG) Seed operation (sym. constants RESULT_STATUS_*)</param>
		/// <param name="DataLength">The amount of seed data used</param>
		/// <param name="UniqueID">ID of the request that this response relates to</param>
		/// <param name="MessageExtension">This optional parameter contains message extensions for the request message or batch item</param>
		/// <param name="AsynchronousCorrelationValue">Correlation value used for messages flow while working asynchronously. This value is unique for each batch item and is returned in the response if the Asynchronous Indicator is set in the request header.</param>
		public void RNGSeed(int ResultStatus, int DataLength, byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGSeed", "Creating response message with amount of seed data used");
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGSeed", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				// DataLength is logged as a number. No seed bytes are dumped because this method
				// receives only the count.
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGSeed", "DataLength: " + SBStrUtils.__Global.IntToStr(DataLength));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGSeed", "UniqueID:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGSeed", UniqueID, 0, (UniqueID != null) ? UniqueID.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGSeed", "Asynchronous Correlation Value:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RNGSeed", AsynchronousCorrelationValue, 0, (AsynchronousCorrelationValue != null) ? AsynchronousCorrelationValue.Length : 0);
			}
			// Number 38 must create a TElKMIPRNGSeedResponse. DataLength is stored unchecked, so
			// zero or a negative count reaches the item as given.
			int itemIndex = FResponseMessage.AddBatchItem(38, ResultStatus);
			FResponseMessage[itemIndex].UniqueID = UniqueID;
			(FResponseMessage[itemIndex] as SBKMIPOperations.TElKMIPRNGSeedResponse).DataLength = DataLength;
			if (MessageExtension != null)
			{
				FResponseMessage[itemIndex].MessageExtension = MessageExtension;
			}
			FResponseMessage[itemIndex].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			// Validation happens only here, after DataLength and the optional values are set.
			if (!FResponseMessage[itemIndex].IsSet())
			{
				// The item is removed before throwing so the message does not keep a half-built
				// seed response.
				FResponseMessage.RemoveBatchItem(itemIndex);
				throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
			}
		}

		/// <summary>
		/// This method creates response with the result of Hash operation. 
		/// </summary>
		/// <remarks>
		/// This method is used to create a response containing result of Hash operation 
		/// that is sent to a key management client.
		/// </remarks>
		/// <param name="ResultStatus">The status of complete the Hash operation (sym. constants RESULT_STATUS_*)</param>
		/// <param name="Data">Computed hash value</param>
		/// <param name="CorrelationValue">The correlation value attribute/parameter to track operation(s) on the server side if the asynchronous mode is used</param>
		/// <param name="UniqueID">ID of the request that this response relates to</param>
		/// <param name="MessageExtension">This optional parameter contains message extensions for the request message or batch item</param>
		/// <param name="AsynchronousCorrelationValue">Correlation value used for messages flow while working asynchronously. This value is unique for each batch item and is returned in the response if the Asynchronous Indicator is set in the request header.</param>
		public void Hash(int ResultStatus, byte[] Data = null, byte[] CorrelationValue = null, byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Hash", "Creating response message with result of the hash operation");
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Hash", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				// The hash value is dumped at trace level, the remaining values at debug level.
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Hash", "Data:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Hash", Data, 0, (Data != null) ? Data.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Hash", "CorrelationValue:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Hash", CorrelationValue, 0, (CorrelationValue != null) ? CorrelationValue.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Hash", "UniqueID:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Hash", UniqueID, 0, (UniqueID != null) ? UniqueID.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Hash", "Asynchronous Correlation Value:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Hash", AsynchronousCorrelationValue, 0, (AsynchronousCorrelationValue != null) ? AsynchronousCorrelationValue.Length : 0);
			}
			// Number 39 must create a TElKMIPHashResponse. Data and CorrelationValue both default
			// to null, so a call with no payload still creates the item and relies on IsSet to
			// reject it.
			int itemIndex = FResponseMessage.AddBatchItem(39, ResultStatus);
			FResponseMessage[itemIndex].UniqueID = UniqueID;
			(FResponseMessage[itemIndex] as SBKMIPOperations.TElKMIPHashResponse).Data = Data;
			(FResponseMessage[itemIndex] as SBKMIPOperations.TElKMIPHashResponse).CorrelationValue = CorrelationValue;
			// The extension is assigned only when not null.
			if (MessageExtension != null)
			{
				FResponseMessage[itemIndex].MessageExtension = MessageExtension;
			}
			FResponseMessage[itemIndex].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			// A failed IsSet removes the item and raises EElKMIPError. Every response method in
			// this class follows that pattern.
			if (!FResponseMessage[itemIndex].IsSet())
			{
				// Removal runs before the throw so the shared message is left as it was before
				// this call.
				FResponseMessage.RemoveBatchItem(itemIndex);
				throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
			}
		}
	}
}
