/*
 * Builds server responses for the rekey-key-pair, derive-key, certify, re-certify and locate
 * operations, each call appending one batch item to the shared FResponseMessage. Each method first
 * logs its arguments to Dumper at debug detail, but only when a dumper is attached and its level
 * is not ddlCritical. It then adds a batch item for its operation, fills the common and the
 * operation-specific fields, and checks the item with IsSet. An incomplete item is removed before
 * EElKMIPError is thrown, and on a zero ResultStatus an identifier from the call is stored in
 * FIDPlaceholder.
 */
using SBUtils;
using SBStrUtils;
using SBBitConverter;
using SBDateTime;
using SBConstants;
using SBTypes;
using SBEncoding;
using SBConvert;
using SBArrayUtils;
using SBUnicode;
using SBLog;
using SBCustomCertStorage;
using SBInteger;
using SBDataBufferingUtils;
using SBBase64;
using SBLogger;
using SBMemoryUtil;
using SBStreams;
using System.Runtime.CompilerServices;
using SBClient;



using SBDumper;
using SBSocketCommon;
using SBKMIPConstants;
using SBBaseClasses;
using SBKMIPMessage;
using SBKMIPAttributes;
using SBKMIPOperations;
using static SBDumper.__Global;
using static SBStrUtils.__Global;
namespace SBKMIPServer
{
	public abstract partial class TElKMIPBaseServer : TSBComponentBase
	{
		/// <summary>
		/// Appends a rekey-key-pair response item; only the two identifiers are required
		/// positionally, and every other part falls back to null when omitted. On success the
		/// private key identifier, not the public one, becomes the value kept in FIDPlaceholder.
		/// </summary>
		public void RekeyKeyPair(int ResultStatus, string PrivateKeyUniqueIdentifier, string PublicKeyUniqueIdentifier, TElKMIPTemplateAttribute PrivateKeyTemplateAttribute = default(TElKMIPTemplateAttribute), TElKMIPTemplateAttribute PublicKeyTemplateAttribute = default(TElKMIPTemplateAttribute), byte[] UniqueID = default(byte[]), TElKMIPMessageExtension MessageExtension = default(TElKMIPMessageExtension), byte[] AsynchronousCorrelationValue = default(byte[]))
		{
			// Logging is skipped entirely when no dumper is attached or its level is ddlCritical;
			// every message below is written at ddlDebug, so the dumper itself decides whether it
			// is kept.
			if (((Dumper != null) && (Dumper.Level != TSBDumperDetailLevel.ddlCritical)))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RekeyKeyPair", "Creating response message with information about replacement key pair for an existing public/private key pair");
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RekeyKeyPair", "ResultStatus: " + IntToStr(ResultStatus));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RekeyKeyPair", "PrivateKeyUniqueIdentifier: " + PrivateKeyUniqueIdentifier);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RekeyKeyPair", "PublicKeyUniqueIdentifier: " + PublicKeyUniqueIdentifier);
				// A null or empty template produces no heading at all, so an absent template and
				// an empty one look the same in the log.
				if (((PrivateKeyTemplateAttribute != null) && (PrivateKeyTemplateAttribute.Count > 0)))
				{
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RekeyKeyPair", "PrivateKey Template Attributes:");
					{
						for (int i = 0, loopTo = (PrivateKeyTemplateAttribute.Count - 1); i <= loopTo; i++)
							SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RekeyKeyPair", PrivateKeyTemplateAttribute[i]);
					}
				}
				if (((PublicKeyTemplateAttribute != null) && (PublicKeyTemplateAttribute.Count > 0)))
				{
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RekeyKeyPair", "PublicKey Template Attributes:");
					{
						for (int i = 0, loopTo1 = (PublicKeyTemplateAttribute.Count - 1); i <= loopTo1; i++)
							SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RekeyKeyPair", PublicKeyTemplateAttribute[i]);
					}
				}
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RekeyKeyPair", "UniqueID:");
				// The length is computed as zero for a null array, so WriteBinary always receives
				// a consistent offset and count even when the caller passed no UniqueID.
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RekeyKeyPair", UniqueID, 0, ((UniqueID != null) ? (UniqueID.Length) : (0)));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RekeyKeyPair", "Asynchronous Correlation Value:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "RekeyKeyPair", AsynchronousCorrelationValue, 0, ((AsynchronousCorrelationValue != null) ? (AsynchronousCorrelationValue.Length) : (0)));
			}
			// The item is added before any field is set, and BatchItemID is its index for all
			// later lookups; the casts below rely on AddBatchItem creating a
			// TElKMIPRekeyKeyPairResponse for koRekeyKeyPair, because otherwise "as" yields null
			// and the assignment throws.
			int BatchItemID = FResponseMessage.AddBatchItem(TSBKMIPOperation.koRekeyKeyPair, ResultStatus);
			// UniqueID and AsynchronousCorrelationValue are assigned even when null, while the
			// templates and MessageExtension are only touched when an argument was given.
			FResponseMessage[BatchItemID].UniqueID = UniqueID;
			(FResponseMessage[BatchItemID] as TElKMIPRekeyKeyPairResponse).PrivateKeyUniqueIdentifier = PrivateKeyUniqueIdentifier;
			(FResponseMessage[BatchItemID] as TElKMIPRekeyKeyPairResponse).PublicKeyUniqueIdentifier = PublicKeyUniqueIdentifier;
			// Assign fills the item's existing template object rather than replacing it, so a null
			// argument simply leaves that template as the item was created.
			if (PrivateKeyTemplateAttribute != null)
				(FResponseMessage[BatchItemID] as TElKMIPRekeyKeyPairResponse).PrivateKeyTemplateAttribute.Assign(PrivateKeyTemplateAttribute);
			if (PublicKeyTemplateAttribute != null)
				(FResponseMessage[BatchItemID] as TElKMIPRekeyKeyPairResponse).PublicKeyTemplateAttribute.Assign(PublicKeyTemplateAttribute);
			// A null MessageExtension leaves whatever extension the new item already carries
			// instead of overwriting it with null.
			if (MessageExtension != null)
				FResponseMessage[BatchItemID].MessageExtension = MessageExtension;
			FResponseMessage[BatchItemID].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			// Validation happens only after all fields are filled, because IsSet judges the
			// finished item; removing it before throwing keeps the shared response message free of
			// a half-built entry.
			if ((!FResponseMessage[BatchItemID].IsSet()))
			{
				FResponseMessage.RemoveBatchItem(BatchItemID);
				throw new EElKMIPError("Required parameters are not specified");
			}
			// This assignment comes after the IsSet check, so a call that throws leaves
			// FIDPlaceholder unchanged; a nonzero status also leaves it as it was.
			if ((ResultStatus == 0))
				FIDPlaceholder = PrivateKeyUniqueIdentifier;
		}
		
		/// <summary>
		/// Appends a derive-key response item for the object identified by UniqueIdentifier, with
		/// the same logging, fill, validate and rollback sequence as the other response builders.
		/// </summary>
		public void DeriveKey(int ResultStatus, string UniqueIdentifier, TElKMIPTemplateAttribute TemplateAttribute = default(TElKMIPTemplateAttribute), byte[] UniqueID = default(byte[]), TElKMIPMessageExtension MessageExtension = default(TElKMIPMessageExtension), byte[] AsynchronousCorrelationValue = default(byte[]))
		{
			if (((Dumper != null) && (Dumper.Level != TSBDumperDetailLevel.ddlCritical)))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeriveKey", "Creating response message with information about derive a Symmetric Key or Secret Data object from keys or Secret Data objects");
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeriveKey", "ResultStatus: " + IntToStr(ResultStatus));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeriveKey", "UniqueIdentifier: " + UniqueIdentifier);
				if (((TemplateAttribute != null) && (TemplateAttribute.Count > 0)))
				{
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeriveKey", "Template Attributes:");
					{
						for (int i = 0, loopTo = (TemplateAttribute.Count - 1); i <= loopTo; i++)
							SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeriveKey", TemplateAttribute[i]);
					}
				}
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeriveKey", "UniqueID:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeriveKey", UniqueID, 0, ((UniqueID != null) ? (UniqueID.Length) : (0)));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeriveKey", "Asynchronous Correlation Value:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeriveKey", AsynchronousCorrelationValue, 0, ((AsynchronousCorrelationValue != null) ? (AsynchronousCorrelationValue.Length) : (0)));
			}
			// The cast to TElKMIPDeriveKeyResponse depends on AddBatchItem returning an item of
			// that type for koDeriveKey.
			int BatchItemID = FResponseMessage.AddBatchItem(TSBKMIPOperation.koDeriveKey, ResultStatus);
			FResponseMessage[BatchItemID].UniqueID = UniqueID;
			(FResponseMessage[BatchItemID] as TElKMIPDeriveKeyResponse).UniqueIdentifier = UniqueIdentifier;
			if (TemplateAttribute != null)
				(FResponseMessage[BatchItemID] as TElKMIPDeriveKeyResponse).TemplateAttribute.Assign(TemplateAttribute);
			if (MessageExtension != null)
				FResponseMessage[BatchItemID].MessageExtension = MessageExtension;
			FResponseMessage[BatchItemID].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			// On failure the item is taken out again before the exception, so a retry with
			// corrected arguments does not leave a duplicate item behind.
			if ((!FResponseMessage[BatchItemID].IsSet()))
			{
				FResponseMessage.RemoveBatchItem(BatchItemID);
				throw new EElKMIPError("Required parameters are not specified");
			}
			// Only a zero status records the derived object's identifier; any other status keeps
			// the previous FIDPlaceholder value.
			if ((ResultStatus == 0))
				FIDPlaceholder = UniqueIdentifier;
		}
		
		/// <summary>
		/// Appends a certify response item naming the produced object by UniqueIdentifier; the
		/// template is copied in through Assign only when one is passed.
		/// </summary>
		public void Certify(int ResultStatus, string UniqueIdentifier, TElKMIPTemplateAttribute TemplateAttribute = default(TElKMIPTemplateAttribute), byte[] UniqueID = default(byte[]), TElKMIPMessageExtension MessageExtension = default(TElKMIPMessageExtension), byte[] AsynchronousCorrelationValue = default(byte[]))
		{
			if (((Dumper != null) && (Dumper.Level != TSBDumperDetailLevel.ddlCritical)))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Certify", "Creating response message with information about generate a Certificate object for a public key");
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Certify", "ResultStatus: " + IntToStr(ResultStatus));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Certify", "UniqueIdentifier: " + UniqueIdentifier);
				if (((TemplateAttribute != null) && (TemplateAttribute.Count > 0)))
				{
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Certify", "Template Attributes:");
					{
						for (int i = 0, loopTo = (TemplateAttribute.Count - 1); i <= loopTo; i++)
							SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Certify", TemplateAttribute[i]);
					}
				}
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Certify", "UniqueID:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Certify", UniqueID, 0, ((UniqueID != null) ? (UniqueID.Length) : (0)));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Certify", "Asynchronous Correlation Value:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Certify", AsynchronousCorrelationValue, 0, ((AsynchronousCorrelationValue != null) ? (AsynchronousCorrelationValue.Length) : (0)));
			}
			// The item type for koCertify must be TElKMIPCertifyResponse for the following casts
			// to succeed.
			int BatchItemID = FResponseMessage.AddBatchItem(TSBKMIPOperation.koCertify, ResultStatus);
			FResponseMessage[BatchItemID].UniqueID = UniqueID;
			(FResponseMessage[BatchItemID] as TElKMIPCertifyResponse).UniqueIdentifier = UniqueIdentifier;
			if (TemplateAttribute != null)
				(FResponseMessage[BatchItemID] as TElKMIPCertifyResponse).TemplateAttribute.Assign(TemplateAttribute);
			if (MessageExtension != null)
				FResponseMessage[BatchItemID].MessageExtension = MessageExtension;
			FResponseMessage[BatchItemID].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			// If IsSet reports the item incomplete, the exception propagates to the caller and
			// FIDPlaceholder below is not reached.
			if ((!FResponseMessage[BatchItemID].IsSet()))
			{
				FResponseMessage.RemoveBatchItem(BatchItemID);
				throw new EElKMIPError("Required parameters are not specified");
			}
			if ((ResultStatus == 0))
				FIDPlaceholder = UniqueIdentifier;
		}
		
		/// <summary>
		/// Appends a re-certify response item, built exactly like the certify item but under
		/// koReCertify and cast to TElKMIPReCertifyResponse.
		/// </summary>
		public void ReCertify(int ResultStatus, string UniqueIdentifier, TElKMIPTemplateAttribute TemplateAttribute = default(TElKMIPTemplateAttribute), byte[] UniqueID = default(byte[]), TElKMIPMessageExtension MessageExtension = default(TElKMIPMessageExtension), byte[] AsynchronousCorrelationValue = default(byte[]))
		{
			if (((Dumper != null) && (Dumper.Level != TSBDumperDetailLevel.ddlCritical)))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ReCertify", "Creating response message with information about renew an existing certificate for the same key pair");
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ReCertify", "ResultStatus: " + IntToStr(ResultStatus));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ReCertify", "UniqueIdentifier: " + UniqueIdentifier);
				if (((TemplateAttribute != null) && (TemplateAttribute.Count > 0)))
				{
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ReCertify", "Template Attributes:");
					{
						for (int i = 0, loopTo = (TemplateAttribute.Count - 1); i <= loopTo; i++)
							SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ReCertify", TemplateAttribute[i]);
					}
				}
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ReCertify", "UniqueID:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ReCertify", UniqueID, 0, ((UniqueID != null) ? (UniqueID.Length) : (0)));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ReCertify", "Asynchronous Correlation Value:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ReCertify", AsynchronousCorrelationValue, 0, ((AsynchronousCorrelationValue != null) ? (AsynchronousCorrelationValue.Length) : (0)));
			}
			int BatchItemID = FResponseMessage.AddBatchItem(TSBKMIPOperation.koReCertify, ResultStatus);
			FResponseMessage[BatchItemID].UniqueID = UniqueID;
			(FResponseMessage[BatchItemID] as TElKMIPReCertifyResponse).UniqueIdentifier = UniqueIdentifier;
			if (TemplateAttribute != null)
				(FResponseMessage[BatchItemID] as TElKMIPReCertifyResponse).TemplateAttribute.Assign(TemplateAttribute);
			if (MessageExtension != null)
				FResponseMessage[BatchItemID].MessageExtension = MessageExtension;
			FResponseMessage[BatchItemID].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			// The rollback keeps the batch count unchanged when required data is missing, so
			// indexes of earlier items stay valid.
			if ((!FResponseMessage[BatchItemID].IsSet()))
			{
				FResponseMessage.RemoveBatchItem(BatchItemID);
				throw new EElKMIPError("Required parameters are not specified");
			}
			if ((ResultStatus == 0))
				FIDPlaceholder = UniqueIdentifier;
		}
		
		/// <summary>
		/// Appends a locate response item carrying a located-items count and a list of identifiers.
		/// Unlike the other builders, it resets FIDPlaceholder on every call that passes
		/// validation, not just on success.
		/// </summary>
		public void Locate(int ResultStatus, int LocatedItems = 0, string[] UniqueIdentifiers = default(string[]), byte[] UniqueID = default(byte[]), TElKMIPMessageExtension MessageExtension = default(TElKMIPMessageExtension), byte[] AsynchronousCorrelationValue = default(byte[]))
		{
			if (((Dumper != null) && (Dumper.Level != TSBDumperDetailLevel.ddlCritical)))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Locate", "Creating response message with information about found objects");
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Locate", "ResultStatus: " + IntToStr(ResultStatus));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Locate", "LocatedItems: " + IntToStr(LocatedItems));
				// Identifiers are joined into one log line; a null or empty array logs
				// "UniqueIdentifiers: empty" instead.
				if (((UniqueIdentifiers != null ? UniqueIdentifiers.Length : 0) > 0))
				{
					string UIDs = "UniqueIdentifiers: ";
					{
						var _j = UniqueIdentifiers;
						if (_j != null)
						{
							// The loop stops one before the last element so that the separator is
							// written only between entries; for ["a", "b", "c"] it adds "a, " and
							// "b, ", and the line below adds "c", giving "UniqueIdentifiers: a, b,
							// c".
							for (int i = 0, loopTo = _j.Length - 2; i <= loopTo; i++)
								UIDs = UIDs + UniqueIdentifiers[i] + ", ";
						}
					}
					// With a single identifier the loop above runs zero times (its bound is -1),
					// and this line alone appends element 0; the outer length check guarantees the
					// index is at least zero here.
					UIDs = UIDs + UniqueIdentifiers[(UniqueIdentifiers != null ? UniqueIdentifiers.Length : 0) - 1];
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Locate", UIDs);
				}
				else
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Locate", "UniqueIdentifiers: empty");
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Locate", "UniqueID:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Locate", UniqueID, 0, ((UniqueID != null) ? (UniqueID.Length) : (0)));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Locate", "Asynchronous Correlation Value:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Locate", AsynchronousCorrelationValue, 0, ((AsynchronousCorrelationValue != null) ? (AsynchronousCorrelationValue.Length) : (0)));
			}
			int BatchItemID = FResponseMessage.AddBatchItem(TSBKMIPOperation.koLocate, ResultStatus);
			FResponseMessage[BatchItemID].UniqueID = UniqueID;
			(FResponseMessage[BatchItemID] as TElKMIPLocateResponse).LocatedItems = LocatedItems;
			// Identifiers are added one at a time in array order; a null array adds none, and
			// duplicates are passed on as they are.
			if (UniqueIdentifiers != null)
			{
				{
					var _j = UniqueIdentifiers.Length;
					for (int i = 0; i < _j; i++)
						(FResponseMessage[BatchItemID] as TElKMIPLocateResponse).AddUniqueIdentifier(UniqueIdentifiers[i]);
				}
			}
			if (MessageExtension != null)
				FResponseMessage[BatchItemID].MessageExtension = MessageExtension;
			FResponseMessage[BatchItemID].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			// As in the other builders, a failed IsSet check removes the item and throws before
			// FIDPlaceholder is changed.
			if ((!FResponseMessage[BatchItemID].IsSet()))
			{
				FResponseMessage.RemoveBatchItem(BatchItemID);
				throw new EElKMIPError("Required parameters are not specified");
			}
			// The identifier is kept only when the status is zero and exactly one identifier was
			// given; with no match, several matches or a nonzero status, the value is cleared to
			// an empty string instead of being left as before. For example, a successful locate
			// that found ["k1", "k2"] clears it, while one that found ["k1"] stores "k1".
			if (((ResultStatus == 0) && ((UniqueIdentifiers != null ? UniqueIdentifiers.Length : 0) == 1)))
				FIDPlaceholder = UniqueIdentifiers[0];
			else
				FIDPlaceholder = "";
		}
		
	}
	
}
