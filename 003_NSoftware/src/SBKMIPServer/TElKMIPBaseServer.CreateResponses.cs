using System;
using System.Data.Common;
using System.Runtime.InteropServices;

using SBUtils;
using SBConstants;

using SBKMIPClient;
using SBKMIPCommon;
using SBKMIPConstants;
using SBKMIPMessage;
using SBKMIPOperations;
using SBKMIPAttributes;
using SBX509;

using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using SBBaseClasses;
using SBDumper;

namespace SBKMIPServer
{
    #region TElKMIPServer
    public abstract partial class TElKMIPBaseServer : TSBComponentBase
    {
        /// <summary>
        /// Used internally by a server to check validity of a new operation.
        /// </summary>
        /// <param name="RequestOperation">Operation to be checked.</param>
        /// <returns>True if operation is valid, otherwise false.</returns>
        public bool CheckRequestOperation(TElKMIPRequestBatchItem RequestOperation)
        {
            bool result = false;
            // LoadResult holds one status, so only the first matching branch runs; parse errors
            // are reported before duplicate-field errors, and each failure is added to the
            // response here rather than left to the caller.
            if (RequestOperation.LoadResult == (int)TSBKMIPSemanticExtractStatus.ssrUnknownMandatoryField)
            {
                FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.srsInvalidMessage, "Message cannot be parsed", RequestOperation.UniqueID);
            }
            else if (RequestOperation.LoadResult == (int)TSBKMIPSemanticExtractStatus.ssrMultipleOccurences)
            {
                FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.srsInvalidMessage, "The same field is contained in a header/batch item/payload more than once", RequestOperation.UniqueID);
            }
            else if ((RequestOperation.LoadResult == (int)TSBKMIPSemanticExtractStatus.ssrUnknownVersion) &&
                (FRequestProtocolVersion.Minor == FResponseMessage.ProtocolVersion.Minor))
            {
                // This branch passes MessageExtension explicitly as null, and it forwards the
                // parser's own LoadErrorMessage instead of a fixed text.
                FailureResponse(RequestOperation.Operation,
                    (int)TSBKMIPResultReason.srsIncompatibleOperation,
                    RequestOperation.LoadErrorMessage, RequestOperation.UniqueID, null);
            }
            else
                result = true;

            // True means no failure item was added for this request, so the caller may go on to
            // process the operation.
            return result;
        }

        /// <summary>
        /// Adds an attestation type to a response/
        /// </summary>
        /// <param name="AttestationType">An attestation type to add to the response.</param>
        public void AddAttestationType(int AttestationType)
        {
            // The attestation type goes onto the response message being built, not onto a single
            // batch item.
            FResponseMessage.AddAttestationType(AttestationType);
        }
    
        /// <summary>
        /// Clears the list of attestation types to be sent in response.
        /// </summary>
        public void ClearAttestationTypes()
        {
            // This clears only the attestation types on the response; batch items already added
            // stay in place.
            FResponseMessage.ClearAttestationTypes();
        }

        /// <summary>
        /// Sets server response to a certain message into the ReceivedMessage queue.
        /// Use in case of operation failure.
        /// </summary>
        /// <param name="Operation">Operation type to respond with.</param>
        /// <param name="ResultReason">Failure result reason.</param>
        /// <param name="ResultMessage">Human-readable failure description.</param>
        /// <param name="UniqueID">Unique identifier of a batch of items the response message is being sent to. Set to null to send one item per batch.</param>
        /// <param name="MessageExtension">Optional message extension to be sent.</param>
        public void FailureResponse(int Operation, int ResultReason, string ResultMessage = "", byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null)
        {
            // These constants identify the source of each log line written below.
            const string UNIT_ID = "KMIPServer";
            const string UnitName = "SBKMIPServer";
            const string ownerClassName = "TElKMIPBaseServer";
            const string methodName = "FailureResponse";
            // Logging runs only when a dumper exists and its level is non-zero. It does not change
            // the response and happens before any validation, so even calls that later throw are
            // logged.
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "Creating response message with error information");
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "Operation: " + SBStrUtils.__Global.IntToStr(Operation));
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "ResultMessage: " + ResultMessage);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "UniqueID:");
                // A null UniqueID is logged with length 0 instead of dereferencing the array.
                SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, UniqueID, 0, UniqueID == null ? 0 : UniqueID.Length);
            };
            // The item is created with status OperationFailed; the reason and message below
            // describe why.
            int batchIndex = FResponseMessage.AddBatchItem(Operation, (int)TSBKMIPResultStatus.srsOperationFailed);
            FResponseMessage[batchIndex].ResultReason = ResultReason;
            FResponseMessage[batchIndex].ResultMessage = ResultMessage;
            // A null UniqueID is stored as is. The parameter documentation says null sends one
            // item per batch.
            FResponseMessage[batchIndex].UniqueID = UniqueID;
            // The extension is assigned only when one is given, so a null argument leaves the
            // item's existing extension unchanged.
            if (MessageExtension != null)
                FResponseMessage[batchIndex].MessageExtension = MessageExtension;
            // IsSet is checked only after every field has been assigned, so all supplied values
            // count toward the required set. On failure the half-built item is removed before
            // throwing, so the response never keeps an incomplete failure entry.
            if (!FResponseMessage[batchIndex].IsSet())
            {
                FResponseMessage.RemoveBatchItem(batchIndex);
                throw new EElKMIPError("Required parameters are not specified");
            }
        }

        /// <summary>
        /// Sets server response with information about a newly created object to a message into the ReceivedMessage queue.
        /// </summary>
        /// <param name="ResultStatus">Result status of a new object creation.</param>
        /// <param name="ObjectType">Type of the object created.</param>
        /// <param name="UniqueIdentifier">Newly created object's unique identifier assigned by an underlying storage.</param>
        /// <param name="TemplateAttribute">Optional information about attribute values that were actually used to create the object.</param>
        /// <param name="UniqueID">Unique identifier of a batch of items the response message is being sent to. Set to null to send one item per batch.</param>
        /// <param name="MessageExtension">Optional message extension to be sent.</param>
        /// <param name="AsynchronousCorrelationValue">Optional correlation value to be sent</param>
        public void CreateObject(int ResultStatus, int ObjectType, string UniqueIdentifier,
            TElKMIPTemplateAttribute TemplateAttribute = null, byte[] UniqueID = null,
            TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
        {
            const string UNIT_ID = "KMIPServer";
            const string UnitName = "SBKMIPServer";
            const string ownerClassName = "TElKMIPBaseServer";
            const string methodName = "CreateObject";
            TElKMIPCreateResponse response;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "Creating response message with information about the new object");
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "ObjectType: " + SBStrUtils.__Global.IntToStr(ObjectType));
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "UniqueIdentifier: " + UniqueIdentifier);
                // The attribute header and list are logged only when there is at least one
                // attribute, so an empty template adds nothing to the log.
                if ((TemplateAttribute != null) && (TemplateAttribute.Count > 0))
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "Template Attributes:");
                    for (int index = 0; index < TemplateAttribute.Count; index++)
                    {
                        // Each entry is cast to TElKMIPAttribute for the attribute dumper.
                        SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, TemplateAttribute[index] as TElKMIPAttribute);
                    };
                };
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "UniqueID:");
                // A null UniqueID or correlation value is logged as zero bytes.
                SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, UniqueID, 0, UniqueID == null ? 0 : UniqueID.Length);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "Asynchronous Correlation Value:");
                SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue == null ? 0 : AsynchronousCorrelationValue.Length);
            };
            // The operation code is fixed to Create. ResultStatus is taken from the caller, so
            // this method also reports non-success results for a create.
            int batchIndex = FResponseMessage.AddBatchItem((int)TSBKMIPOperation.soCreate, ResultStatus);
            FResponseMessage[batchIndex].UniqueID = UniqueID;
            // The item that AddBatchItem creates for soCreate is used as a create response. If it
            // were another type, the cast would give null and the next line would throw
            // NullReferenceException before the item is checked or removed.
            response = FResponseMessage[batchIndex] as TElKMIPCreateResponse;
            response.ObjectType = ObjectType;
            response.UniqueIdentifier = UniqueIdentifier;
            // Assign copies the given attributes into the response's own TemplateAttribute. A null
            // argument leaves that collection as AddBatchItem created it.
            if (TemplateAttribute != null)
                response.TemplateAttribute.Assign(TemplateAttribute);
            if (MessageExtension != null)
                FResponseMessage[batchIndex].MessageExtension = MessageExtension;
            // Unlike the extension, the correlation value is always assigned, so null clears it on
            // the item.
            FResponseMessage[batchIndex].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
            // Validation happens after all assignments. On failure the item is removed so the
            // response holds no half-filled create entry, and no identifier is kept.
            if (!FResponseMessage[batchIndex].IsSet())
            {
                FResponseMessage.RemoveBatchItem(batchIndex);
                throw new EElKMIPError("Required parameters are not specified");
            }
            else
            {
                // The identifier is kept only when the item passed IsSet and the status is
                // success. A failed or pending result leaves the value from an earlier operation
                // in place.
                if (ResultStatus == (int)TSBKMIPResultStatus.srsSuccess)
                    FIDPlaceholder = UniqueIdentifier;
            }
        }

        /// <summary>
        /// Sets server response with information about a newly created key pair to a message into the ReceivedMessage queue.
        /// </summary>
        /// <param name="ResultStatus">Result status of the key pair creation.</param>
        /// <param name="PrivateKeyUniqueIdentifier">Unique identifier assigned to the private key created.</param>
        /// <param name="PublicKeyUniqueIdentifier">Unique identifier assigned to the public key created.</param>
        /// <param name="PrivateKeyTemplateAttribute">Optional information about attribute values that were actually used to create the private key.</param>
        /// <param name="PublicKeyTemplateAttribute">Optional information about attribute values that were actually used to create the public key.</param>
        /// <param name="UniqueID">Unique identifier of a batch of items the response message is being sent to. Set to null to send one item per batch.</param>
        /// <param name="MessageExtension">Optional message extension to be sent.</param>
        /// <param name="AsynchronousCorrelationValue">Optional correlation value to be sent</param>
        public void CreateKeyPair(int ResultStatus, string PrivateKeyUniqueIdentifier, string PublicKeyUniqueIdentifier,
            TElKMIPTemplateAttribute PrivateKeyTemplateAttribute = null, TElKMIPTemplateAttribute PublicKeyTemplateAttribute = null,
            byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
        {
            const string UNIT_ID = "KMIPServer";
            const string UnitName = "SBKMIPServer";
            const string ownerClassName = "TElKMIPBaseServer";
            const string methodName = "CreateKeyPair";
            TElKMIPCreateKeyPairResponse response;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "Creating response message with information about the new key pair");
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "PrivateKeyUniqueIdentifier: " + PrivateKeyUniqueIdentifier);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "PublicKeyUniqueIdentifier: " + PublicKeyUniqueIdentifier);
                if ((PrivateKeyTemplateAttribute != null) && (PrivateKeyTemplateAttribute.Count > 0))
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "PrivateKey Template Attributes:");
                    for (int index = 0; index < PrivateKeyTemplateAttribute.Count; index++)
                    {
                        SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, PrivateKeyTemplateAttribute[index] as TElKMIPAttribute);
                    };
                };
                if ((PublicKeyTemplateAttribute != null) && (PublicKeyTemplateAttribute.Count > 0))
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "PublicKey Template Attributes:");
                    for (int index = 0; index < PublicKeyTemplateAttribute.Count; index++)
                    {
                        SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, PublicKeyTemplateAttribute[index] as TElKMIPAttribute);
                    };
                };
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "UniqueID:");
                SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, UniqueID, 0, UniqueID == null ? 0 : UniqueID.Length);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "Asynchronous Correlation Value:");
                SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue == null ? 0 : AsynchronousCorrelationValue.Length);
            };
            // The operation code is fixed to CreateKeyPair. Both identifiers and both optional
            // templates are set on the same batch item.
            int batchIndex = FResponseMessage.AddBatchItem((int)TSBKMIPOperation.soCreateKeyPair, ResultStatus);
            FResponseMessage[batchIndex].UniqueID = UniqueID;
            // The soCreateKeyPair item is used as a key-pair response. A different item type would
            // make the cast return null, and the following assignment would throw.
            response = FResponseMessage[batchIndex] as TElKMIPCreateKeyPairResponse;
            response.PrivateKeyUniqueIdentifier = PrivateKeyUniqueIdentifier;
            response.PublicKeyUniqueIdentifier = PublicKeyUniqueIdentifier;
            // Each template is copied only when supplied, so the private and public key templates
            // can be given independently.
            if (PrivateKeyTemplateAttribute != null)
                response.PrivateKeyTemplateAttribute.Assign(PrivateKeyTemplateAttribute);
            if (PublicKeyTemplateAttribute != null)
                response.PublicKeyTemplateAttribute.Assign(PublicKeyTemplateAttribute);
            if (MessageExtension != null)
                FResponseMessage[batchIndex].MessageExtension = MessageExtension;
            FResponseMessage[batchIndex].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
            // On failure the key-pair item is removed before throwing, and the kept identifier is
            // left unchanged.
            if (!FResponseMessage[batchIndex].IsSet())
            {
                FResponseMessage.RemoveBatchItem(batchIndex);
                throw new EElKMIPError("Required parameters are not specified");
            }
            else
            {
                // For a key pair, only the private key's identifier is kept for later operations
                // in the batch; the public key's identifier is not stored.
                if (ResultStatus == (int)TSBKMIPResultStatus.srsSuccess)
                    FIDPlaceholder = PrivateKeyUniqueIdentifier;
            }
        }

        /// <summary>
        /// Sets server response with registered object's unique identifier to a message into the ReceivedMessage queue.
        /// </summary>
        /// <param name="ResultStatus">Result status of the object registration operation.</param>
        /// <param name="UniqueIdentifier">Newly assigned unique indentifier of the object registered.</param>
        /// <param name="TemplateAttribute">Optional information about attribute values that were actually used for the object registration.</param>
        /// <param name="UniqueID">Unique identifier of a batch of items the response message is being sent to. Set to null to send one item per batch.</param>
        /// <param name="MessageExtension">Optional message extension to be sent.</param>
        /// <param name="AsynchronousCorrelationValue">Optional correlation value to be sent</param>
        public void RegisterObject(int ResultStatus, string UniqueIdentifier,
            TElKMIPTemplateAttribute TemplateAttribute = null, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null,
            byte[] AsynchronousCorrelationValue = null)
        {
            const string UNIT_ID = "KMIPServer";
            const string UnitName = "SBKMIPServer";
            const string ownerClassName = "TElKMIPBaseServer";
            const string methodName = "RegisterObject";
            TElKMIPRegisterResponse response;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "Creating response message with information about the registered object");
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "UniqueIdentifier: " + UniqueIdentifier);
                if ((TemplateAttribute != null) && (TemplateAttribute.Count > 0))
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "Template Attributes:");
                    for (int index = 0; index < TemplateAttribute.Count; index++)
                    {
                        SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, TemplateAttribute[index] as TElKMIPAttribute);
                    };
                };
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "UniqueID:");
                SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, UniqueID, 0, UniqueID == null ? 0 : UniqueID.Length);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "Asynchronous Correlation Value:");
                SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue == null ? 0 : AsynchronousCorrelationValue.Length);
            };
            // The operation code is fixed to Register. The remaining steps follow the same order
            // as CreateObject: fill the fields, validate, then keep the identifier.
            int batchIndex = FResponseMessage.AddBatchItem((int)TSBKMIPOperation.soRegister, ResultStatus);
            FResponseMessage[batchIndex].UniqueID = UniqueID;
            // The soRegister item is used as a register response. A null result from the cast
            // would throw on the next line, and the batch item would stay in the message.
            response = FResponseMessage[batchIndex] as TElKMIPRegisterResponse;
            response.UniqueIdentifier = UniqueIdentifier;
            if (TemplateAttribute != null)
                response.TemplateAttribute.Assign(TemplateAttribute);
            if (MessageExtension != null)
                FResponseMessage[batchIndex].MessageExtension = MessageExtension;
            FResponseMessage[batchIndex].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
            // On failure the register item is removed before throwing, so a failed call adds
            // nothing to the response.
            if (!FResponseMessage[batchIndex].IsSet())
            {
                FResponseMessage.RemoveBatchItem(batchIndex);
                throw new EElKMIPError("Required parameters are not specified");
            }
            else
            {
                // The registered object's identifier is kept only on success, for later operations
                // that refer to it.
                if (ResultStatus == (int)TSBKMIPResultStatus.srsSuccess)
                    FIDPlaceholder = UniqueIdentifier;
            }
        }

        /// <summary>
        /// Sets server response with replacement key's unique identifier to a message into the ReceivedMessage queue.
        /// </summary>
        /// <param name="ResultStatus">Result status of the key creation operation.</param>
        /// <param name="UniqueIdentifier">Newly created object's unique identifier assigned by an underlying storage.</param>
        /// <param name="TemplateAttribute">Optional information about attribute values that were actually used to create the key.</param>
        /// <param name="UniqueID">Unique identifier of a batch of items the response message is being sent to. Set to null to send one item per batch.</param>
        /// <param name="MessageExtension">Optional message extension to be sent.</param>
        /// <param name="AsynchronousCorrelationValue">Optional correlation value to be sent</param>
        public void Rekey(int ResultStatus, string UniqueIdentifier, TElKMIPTemplateAttribute TemplateAttribute = null,
            byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null,
            byte[] AsynchronousCorrelationValue = null)
        {
            const string UNIT_ID = "KMIPServer";
            const string UnitName = "SBKMIPServer";
            const string ownerClassName = "TElKMIPBaseServer";
            const string methodName = "Rekey";
            TElKMIPRekeyResponse response;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "Creating response message with information about replacement key for an existing symmetric key");
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "UniqueIdentifier: " + UniqueIdentifier);
                if ((TemplateAttribute != null) && (TemplateAttribute.Count > 0))
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "Template Attributes:");
                    for (int index = 0; index < TemplateAttribute.Count; index++)
                    {
                        SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, TemplateAttribute[index] as TElKMIPAttribute);
                    };
                };
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "UniqueID:");
                SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, UniqueID, 0, UniqueID == null ? 0 : UniqueID.Length);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, "Asynchronous Correlation Value:");
                SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, UNIT_ID, UnitName, ownerClassName, methodName, AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue == null ? 0 : AsynchronousCorrelationValue.Length);
            };
            // The operation code is fixed to Rekey. The identifier given is that of the
            // replacement key.
            int batchIndex = FResponseMessage.AddBatchItem((int)TSBKMIPOperation.soRekey, ResultStatus);
            FResponseMessage[batchIndex].UniqueID = UniqueID;
            // The soRekey item is used as a rekey response. A null result from the cast would
            // throw on the next line, and the item would stay in the message.
            response = FResponseMessage[batchIndex] as TElKMIPRekeyResponse;
            response.UniqueIdentifier = UniqueIdentifier;
            if (TemplateAttribute != null)
                response.TemplateAttribute.Assign(TemplateAttribute);
            if (MessageExtension != null)
                FResponseMessage[batchIndex].MessageExtension = MessageExtension;
            FResponseMessage[batchIndex].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
            // On failure the rekey item is removed before throwing, so a failed call adds nothing
            // to the response.
            if (!FResponseMessage[batchIndex].IsSet())
            {
                FResponseMessage.RemoveBatchItem(batchIndex);
                throw new EElKMIPError("Required parameters are not specified");
            }
            else
            {
                // On success the replacement key's identifier replaces the kept identifier, so
                // later operations refer to the new key.
                if (ResultStatus == (int)TSBKMIPResultStatus.srsSuccess)
                    FIDPlaceholder = UniqueIdentifier;
            }
        }
    }
    #endregion //TElKMIPServer
}
