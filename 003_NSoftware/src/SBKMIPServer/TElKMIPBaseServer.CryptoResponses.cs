/*
 * Turns server-side results for Discover Versions, Cancel, Encrypt, Decrypt and Sign requests into
 * batch items on the shared FResponseMessage. Every method follows the same path. When a Dumper is
 * attached with a nonzero level, it first logs its arguments. It then calls AddBatchItem with a
 * fixed numeric code and the result status, and uses the returned index to reach the new item. It
 * casts that item to the matching response type to fill in the operation-specific fields, then
 * sets the common fields. Last, it asks the item whether it is complete; an incomplete item is
 * removed again and an EElKMIPError is thrown.
 */
using SBKMIPCommon;
using SBKMIPConstants;
using SBKMIPMessage;
using SBKMIPOperations;
using SBBaseClasses;
using SBDumper;
using static SBDumper.__Global;

namespace SBKMIPServer
{
	public abstract partial class TElKMIPBaseServer : TSBComponentBase
	{
		/// <summary>
		/// Adds one response item carrying the list of supported protocol versions. Every argument
		/// except ResultStatus is optional, and whether the defaults are acceptable is decided only
		/// by the IsSet check at the end.
		/// </summary>
		public void DiscoverVersions(int ResultStatus, TElKMIPProtocolVersionList ProtocolVersions = null, byte[] UniqueID = null,
			TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			// Logging happens only when a Dumper exists and its level is nonzero, so a server
			// without a Dumper skips every string and binary dump below.
			if ((Dumper != null) && (Dumper.Level != 0))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DiscoverVersions", "Creating response message with result for Discover Versions request");

				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DiscoverVersions", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				// A null list and an empty list both produce the same "NULL" line, so the log
				// cannot tell the two apart.
				if ((ProtocolVersions != null) && (ProtocolVersions.Count > 0))
				{
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DiscoverVersions", "Protocol Versions:");
					// Each entry is written as two separate lines, Major and then Minor. For
					// example, a list holding 1.4 and 2.0 logs Major 1, Minor 4, Major 2, Minor 0.
					for (int i = 0; i < ProtocolVersions.Count; i++)
					{
						Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DiscoverVersions", "Major: " + SBStrUtils.__Global.IntToStr(ProtocolVersions[i].Major));
						Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DiscoverVersions", "Minor: " + SBStrUtils.__Global.IntToStr(ProtocolVersions[i].Minor));
					}
				}
				else
				{
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DiscoverVersions", "Protocol Versions: NULL");
				}

				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DiscoverVersions", "UniqueID:");
				// The length argument falls back to 0 for a null array, so the dump call gets a
				// zero count instead of the code dereferencing null.
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DiscoverVersions", UniqueID, 0, UniqueID != null ? UniqueID.Length : 0);

				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DiscoverVersions", "Asynchronous Correlation Value:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DiscoverVersions", AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue != null ? AsynchronousCorrelationValue.Length : 0);
			}

			// The returned index is the only handle to the new item; all the assignments below and
			// the removal on failure go through FResponseMessage[index].
			var index = FResponseMessage.AddBatchItem(30, ResultStatus);
			// UniqueID is stored even when null. The version list that follows is filled through
			// Assign on the item's own list rather than replaced by reference. If the item were
			// not a TElKMIPDiscoverVersionsResponse, the as cast would give null and that call
			// would throw NullReferenceException.
			FResponseMessage[index].UniqueID = UniqueID;
			((FResponseMessage[index] as TElKMIPDiscoverVersionsResponse).ProtocolVersions).Assign(ProtocolVersions);
			// A null MessageExtension leaves whatever the new item already holds; only a non-null
			// value replaces it.
			if (MessageExtension != null)
			{
				FResponseMessage[index].MessageExtension = MessageExtension;
			}
			// Unlike MessageExtension, this is assigned unconditionally, so a null argument is
			// written to the item as null.
			FResponseMessage[index].AsynchronousCorrelationValue = AsynchronousCorrelationValue;

			// The completeness check runs only after every field is assigned, so a required value
			// passed in any argument counts toward it.
			if (!FResponseMessage[index].IsSet())
			{
				// The half-built item is taken out by its index before throwing, so a failed call
				// does not leave its item in the shared response batch.
				FResponseMessage.RemoveBatchItem(index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}

		/// <summary>
		/// AsynchronousCorrelationValue and CancellationResult have no defaults here, unlike in the
		/// other methods. The correlation value is both a Cancel-specific field and the common item
		/// field.
		/// </summary>
		public void Cancel(int ResultStatus, byte[] AsynchronousCorrelationValue, int CancellationResult, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null)
		{
			if ((Dumper != null) && (Dumper.Level != 0))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Cancel", "Creating response message with result for Cancel request");

				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Cancel", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				// CancellationResult is logged as a plain integer, with no translation into a
				// name.
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Cancel", "Cancellation Result: " + SBStrUtils.__Global.IntToStr(CancellationResult));

				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Cancel", "UniqueID:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Cancel", UniqueID, 0, UniqueID != null ? UniqueID.Length : 0);

				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Cancel", "Asynchronous Correlation Value:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Cancel", AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue != null ? AsynchronousCorrelationValue.Length : 0);
			}

			// The two lines after this one write through TElKMIPCancelResponse casts. A mismatched
			// item type would make the cast null and the first assignment would throw
			// NullReferenceException before IsSet is reached.
			var index = FResponseMessage.AddBatchItem(25, ResultStatus);
			FResponseMessage[index].UniqueID = UniqueID;
			(FResponseMessage[index] as TElKMIPCancelResponse).AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			(FResponseMessage[index] as TElKMIPCancelResponse).CancellationResult = CancellationResult;
			if (MessageExtension != null)
			{
				FResponseMessage[index].MessageExtension = MessageExtension;
			}
			// The same correlation value is written again, this time through the base item
			// reference, after the typed assignment above.
			FResponseMessage[index].AsynchronousCorrelationValue = AsynchronousCorrelationValue;

			// A failed check removes the item and throws the same EElKMIPError as the other
			// methods, so callers cannot tell from the exception which field was missing.
			if (!FResponseMessage[index].IsSet())
			{
				FResponseMessage.RemoveBatchItem(index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Records the outcome of an encryption. UniqueIdentifier is a string naming the object
		/// used, while UniqueID is a byte array stored on the common item. Data, IV/counter/nonce
		/// and correlation value are optional and are stored as given, including null.
		/// </summary>
		public void Encrypt(int ResultStatus, string UniqueIdentifier, byte[] Data = null, byte[] IVCounterNonce = null, 
			byte[] CorrelationValue = null, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			if ((Dumper != null) && (Dumper.Level != 0))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", "Creating response message with result of encryption operation");

				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", "UniqueIdentifier: " + UniqueIdentifier);

				// The encrypted payload is dumped at the ddlTrace level, while the surrounding
				// fields use ddlDebug, so a debug-level dump shows the metadata without the data
				// bytes.
				Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", "Data:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", Data, 0, Data != null ? Data.Length : 0);

				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", "IV/Counter/Nonce:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", IVCounterNonce, 0, IVCounterNonce != null ? IVCounterNonce.Length : 0);

				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", "CorrelationValue:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", CorrelationValue, 0, CorrelationValue != null ? CorrelationValue.Length : 0);

				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", "UniqueID:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", UniqueID, 0, UniqueID != null ? UniqueID.Length : 0);

				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", "Asynchronous Correlation Value:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue != null ? AsynchronousCorrelationValue.Length : 0);
			}

			// The four typed assignments that follow all re-index and re-cast the same item; each
			// cast would yield null for a non-encrypt item.
			var index = FResponseMessage.AddBatchItem(31, ResultStatus);
			FResponseMessage[index].UniqueID = UniqueID;
			(FResponseMessage[index] as TElKMIPEncryptResponse).UniqueIdentifier = UniqueIdentifier;
			(FResponseMessage[index] as TElKMIPEncryptResponse).Data = Data;
			(FResponseMessage[index] as TElKMIPEncryptResponse).IVCounterNonce = IVCounterNonce;
			(FResponseMessage[index] as TElKMIPEncryptResponse).CorrelationValue = CorrelationValue;
			// Same conditional rule as in the other methods: only a supplied extension overwrites
			// the item's value.
			if (MessageExtension != null)
			{
				FResponseMessage[index].MessageExtension = MessageExtension;
			}
			FResponseMessage[index].AsynchronousCorrelationValue = AsynchronousCorrelationValue;

			// IsSet decides whether null defaults such as a missing Data array are acceptable for
			// this item; this method itself enforces nothing.
			if (!FResponseMessage[index].IsSet())
			{
				FResponseMessage.RemoveBatchItem(index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}

		/// <summary>
		/// Records the outcome of a decryption, with the same shape as Encrypt minus the
		/// IV/counter/nonce field.
		/// </summary>
		public void Decrypt(int ResultStatus, string UniqueIdentifier, byte[] Data = null, byte[] CorrelationValue = null, 
			byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			if ((Dumper != null) && (Dumper.Level != 0))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", "Creating response message with result of decryption operation");

				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", "UniqueIdentifier: " + UniqueIdentifier);

				// Decrypted bytes are logged only at the ddlTrace level, matching how Encrypt
				// treats its Data.
				Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", "Data:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", Data, 0, Data != null ? Data.Length : 0);

				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", "CorrelationValue:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", CorrelationValue, 0, CorrelationValue != null ? CorrelationValue.Length : 0);

				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", "UniqueID:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", UniqueID, 0, UniqueID != null ? UniqueID.Length : 0);

				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", "Asynchronous Correlation Value:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue != null ? AsynchronousCorrelationValue.Length : 0);
			}

			// UniqueID goes on the common item; the typed assignments below set the identifier,
			// the data and the correlation value on the decrypt-specific item.
			var index = FResponseMessage.AddBatchItem(32, ResultStatus);
			FResponseMessage[index].UniqueID = UniqueID;
			(FResponseMessage[index] as TElKMIPDecryptResponse).UniqueIdentifier = UniqueIdentifier;
			(FResponseMessage[index] as TElKMIPDecryptResponse).Data = Data;
			(FResponseMessage[index] as TElKMIPDecryptResponse).CorrelationValue = CorrelationValue;
			if (MessageExtension != null)
			{
				FResponseMessage[index].MessageExtension = MessageExtension;
			}
			FResponseMessage[index].AsynchronousCorrelationValue = AsynchronousCorrelationValue;

			// An incomplete item is dropped from FResponseMessage before the exception leaves,
			// keeping the batch count unchanged by the failed call.
			if (!FResponseMessage[index].IsSet())
			{
				FResponseMessage.RemoveBatchItem(index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
		
		/// <summary>
		/// Records the outcome of a signing operation. SignatureData takes the place of Data, and
		/// there is no IV/counter/nonce field.
		/// </summary>
		public void Sign(int ResultStatus, string UniqueIdentifier, byte[] SignatureData = null, 
			byte[] CorrelationValue = null, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			if ((Dumper != null) && (Dumper.Level != 0))
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", "Creating response message with result of signing operation");

				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", "UniqueIdentifier: " + UniqueIdentifier);

				// Signature bytes are logged at the ddlTrace level, the same as the payloads of
				// Encrypt and Decrypt.
				Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", "Signature Data:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", SignatureData, 0, SignatureData != null ? SignatureData.Length : 0);

				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", "CorrelationValue:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", CorrelationValue, 0, CorrelationValue != null ? CorrelationValue.Length : 0);

				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", "UniqueID:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", UniqueID, 0, UniqueID != null ? UniqueID.Length : 0);

				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", "Asynchronous Correlation Value:");
				Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue != null ? AsynchronousCorrelationValue.Length : 0);
			}

			// The three lines after this one fill the sign-specific fields through as casts to
			// TElKMIPSignResponse; the common fields are set afterwards through the base
			// reference.
			var index = FResponseMessage.AddBatchItem(33, ResultStatus);
			FResponseMessage[index].UniqueID = UniqueID;
			(FResponseMessage[index] as TElKMIPSignResponse).UniqueIdentifier = UniqueIdentifier;
			(FResponseMessage[index] as TElKMIPSignResponse).SignatureData = SignatureData;
			(FResponseMessage[index] as TElKMIPSignResponse).CorrelationValue = CorrelationValue;

			// A null MessageExtension keeps the item's existing value instead of clearing it.
			if (MessageExtension != null)
			{
				FResponseMessage[index].MessageExtension = MessageExtension;
			}
			FResponseMessage[index].AsynchronousCorrelationValue = AsynchronousCorrelationValue;

			// The check covers both the sign-specific fields and the common fields assigned above,
			// since it runs after all of them.
			if (!FResponseMessage[index].IsSet())
			{
				// Removal comes before the throw; reversing the two would leave the incomplete
				// item in the response batch.
				FResponseMessage.RemoveBatchItem(index);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
	}
}
