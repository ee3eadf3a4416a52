using System;

using SBDumper;

using SBUtils;
using SBKMIPTypes;
using SBKMIPMessage;
using SBKMIPConstants;
using SBKMIPAttributes;
using SBKMIPOperations;
using SBBaseClasses;
using SBStrUtils;
using SBMathUtils;
using static SBDumper.__Global;
using static SBStrUtils.__Global;
using static SBKMIPAttributes.__Global;

namespace SBKMIPServer
{
    using TSBFileString = String;

    public abstract partial class TElKMIPBaseServer : TSBComponentBase
    {
        /// <summary>
        /// Creates new response message with <i>Split Key</i> information.
        /// </summary>
        /// <param name="ResultStatus">
        /// The value indicates the general outcome for the Operation.
        /// </param>
        /// <param name="UniqueIdentifiers">
        /// Array of unique identifiers of the Split Keys.
        /// </param>
        /// <param name="TemplateAttribute">
        /// The set of attributes to be associated with the Managed Object 
        /// formed with split key parts.
        /// </param>
        /// <param name="UniqueID">
        /// It allows the server to specify which batch item in the response 
        /// corresponds to which batch item in the request.
        /// </param>
        /// <param name="MessageExtension">
        /// Optional extension information.
        /// </param>
        /// <param name="AsynchronousCorrelationValue">
        /// Correlation string to be used in a Response when the response is 
        /// sent back asynchronously.
        /// </param>
        public void CreateSplitKey(int ResultStatus, String[] UniqueIdentifiers, TElKMIPTemplateAttribute TemplateAttribute = null, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
        {
            int I;
            int Idx;
             
            // All tracing runs only when a dumper is attached and its level is not ddlNone; the
            // response is built the same way either way.
            if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
            {
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "CreateSplitKey", "Creating response message with information about the new split key");
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "CreateSplitKey", "ResultStatus: " + IntToStr(ResultStatus));

                // Only a non-empty array reaches the join below, so indexing Length - 1 cannot go
                // out of range; an empty or null array logs "empty" instead.
                if (UniqueIdentifiers != null && UniqueIdentifiers.Length > 0)
                {
                    String sTemp = "UniqueIdentifiers: ";
                    if (UniqueIdentifiers != null)
                    {
						// Every identifier except the last gets a trailing separator, and the last
						// is appended alone, so three identifiers A, B, C log as "A, B, C" with no
						// trailing comma.
						for (Idx = 0; Idx < UniqueIdentifiers.Length - 1; Idx++)
							sTemp = sTemp + UniqueIdentifiers[Idx] + ", ";
                    }
                    sTemp = sTemp + UniqueIdentifiers[(UniqueIdentifiers != null ? UniqueIdentifiers.Length : 0) - 1];
                    Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "CreateSplitKey", sTemp);
                }
                else
                    Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "CreateSplitKey", "UniqueIdentifiers: empty");

                if (TemplateAttribute != null && TemplateAttribute.Count > 0)
                {
                    Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "CreateSplitKey", "Template Attributes:");

                    for (I = 0; I <= TemplateAttribute.Count - 1; I++)
                        DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "CreateSplitKey", TemplateAttribute[I]);
                }
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "CreateSplitKey", "UniqueID:");
                // A null UniqueID is passed with length 0, so an absent value is traced as empty.
                Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "CreateSplitKey" /* routine */, UniqueID, 0, (UniqueID != null) ? UniqueID.Length : 0);
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "CreateSplitKey", "Asynchronous Correlation Value:");
                Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "CreateSplitKey" /* routine */, AsynchronousCorrelationValue, 0, (AsynchronousCorrelationValue != null) ? AsynchronousCorrelationValue.Length : 0);
            }
            // The batch item is appended before any field is set; if a later step throws, the item
            // stays in the response, since only the IsSet failure below removes it.
            Idx = FResponseMessage.AddBatchItem(OT__Enum__Operation.Create_Split_Key, ResultStatus);
            FResponseMessage[Idx].UniqueID = UniqueID;
            // Identifiers are added in array order; a null array adds none, and whether that
            // leaves the item incomplete is up to IsSet below.
            if (UniqueIdentifiers != null)
                for (I = 0; I < UniqueIdentifiers.Length; I++)
                    (FResponseMessage[Idx] as TElKMIPCreateSplitKeyResponse).AddUniqueIdentifier(UniqueIdentifiers[I]);
            // The template is copied into the response's own attribute set with Assign rather than
            // stored by reference.
            if (TemplateAttribute != null)
				(FResponseMessage[Idx] as TElKMIPCreateSplitKeyResponse).TemplateAttribute.Assign(TemplateAttribute);
            // The extension is stored only when given, so a null argument leaves whatever the new
            // item already holds.
            if (MessageExtension != null)
                FResponseMessage[Idx].MessageExtension = MessageExtension;
			// Assigned even when null, unlike the extension above.
			FResponseMessage[Idx].AsynchronousCorrelationValue = AsynchronousCorrelationValue;

			// IsSet decides whether the item carries its required fields; on failure the item is
			// removed first so the response is left as it was before the call, then the error is
			// raised.
			if (!(FResponseMessage[Idx].IsSet()))
            {
                FResponseMessage.RemoveBatchItem(Idx);
                throw new EElKMIPError("Required parameters are not specified");
            }
        }

        /// <summary>
        /// Creates new response message with <i>Join Split Key</i> information.
        /// </summary>
        /// <param name="ResultStatus">
        /// The value indicates the general outcome for the Operation.
        /// </param>
        /// <param name="UniqueIdentifier">
        /// The unique identifier of the new created Managed Cryptographic 
        /// Object.
        /// </param>
        /// <param name="TemplateAttribute">
        /// The set of attributes to be associated with the Managed Object 
        /// formed with split key parts.
        /// </param>
        /// <param name="UniqueID">
        /// It allows the server to specify which batch item in the response 
        /// corresponds to which batch item in the request.
        /// </param>
        /// <param name="MessageExtension">
        /// Optional extension information.
        /// </param>
        /// <param name="AsynchronousCorrelationValue">
        /// Correlation string to be used in a Response when the response is 
        /// sent back asynchronously.
        /// </param>
		public void JoinSplitKey(int ResultStatus, String UniqueIdentifier, TElKMIPTemplateAttribute TemplateAttribute = null, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
        {
            // Same sequence as CreateSplitKey: trace, append the batch item, fill it, then remove
            // it and throw if IsSet reports it incomplete.
            int I, Idx;

			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
            {
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "JoinSplitKey", "Creating response message with result of combine a list of Split Keys into a single Managed Cryptographic Object");
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "JoinSplitKey", "ResultStatus: " + IntToStr(ResultStatus));
                // A null identifier is concatenated as an empty string here, so tracing does not
                // fail on it.
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "JoinSplitKey", "UniqueIdentifier: " + UniqueIdentifier);
                if (TemplateAttribute != null && TemplateAttribute.Count > 0)
                {
                    Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "JoinSplitKey", "Template Attributes:");

                    for (I = 0; I <= TemplateAttribute.Count - 1; I++)
                        DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "JoinSplitKey", TemplateAttribute[I]);
                }
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "JoinSplitKey", "UniqueID:");
                Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "JoinSplitKey" /* routine */, UniqueID, 0, (UniqueID != null) ? UniqueID.Length : 0);
                Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "JoinSplitKey", "Asynchronous Correlation Value:");
                Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "JoinSplitKey" /* routine */, AsynchronousCorrelationValue, 0, (AsynchronousCorrelationValue != null) ? AsynchronousCorrelationValue.Length : 0);
            }
            Idx = FResponseMessage.AddBatchItem(OT__Enum__Operation.Join_Split_Key, ResultStatus);
            FResponseMessage[Idx].UniqueID = UniqueID;
			(FResponseMessage[Idx] as TElKMIPJoinSplitKeyResponse).UniqueIdentifier = UniqueIdentifier;
		    if (TemplateAttribute != null)
				(FResponseMessage[Idx] as TElKMIPJoinSplitKeyResponse).TemplateAttribute.Assign(TemplateAttribute);
            if (MessageExtension != null)
                FResponseMessage[Idx].MessageExtension = MessageExtension;
            FResponseMessage[Idx].AsynchronousCorrelationValue = AsynchronousCorrelationValue;

            // The item is removed before throwing so a failed call adds nothing to the response.
            if (!(FResponseMessage[Idx].IsSet()))
            {
                FResponseMessage.RemoveBatchItem(Idx);
                throw new EElKMIPError("Required parameters are not specified");
            }
        }

        /// <summary>
        /// Exposes the response message that the Create and Join methods append batch items to.
        /// </summary>
        public TElKMIPResponseMessage ResponseMessage
        {
            get
            {
                return FResponseMessage;
            }
        }


        /// <summary>
        /// Exposed under the indexer name "Requests"; each access is delegated to GetRequests with
        /// the same index.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Requests")]
        public TElKMIPRequestBatchItem this[int Index]
        {
            get
            {
                return GetRequests(Index);
            }
        }
    }
}
