/*
 * Four KMIP response batch items are defined here, for the Encrypt, Decrypt, Sign and Signature
 * Verify operations, and each one turns its result payload into a TElKMIPNode tree and reads it
 * back. Each class passes its operation code up to TElKMIPResponseBatchItem, which handles the
 * shared header through base.SaveToNode, BaseLoadFromNode, IsSet and Assign, while the subclass
 * handles only the Response Payload children. Saving calls IsSet first and throws when it fails.
 * Loading calls Clear, asks the base for the payload index, walks its children and reports every
 * problem through ParsingError into FLoadResult and FLoadErrorMessage. Byte-array setters store a
 * clone made by CloneArray, so a caller's array is not shared with the object.
 */
using SBKMIPConstants;
using SBKMIPTypes;
using SBKMIPCommon;
using SBKMIPEncodingCommon;
using SBUtils;

namespace SBKMIPOperations
{
	/// <summary>
	/// Response to an Encrypt request. With any result status other than 1 it carries a payload
	/// made of a required unique identifier and optional Data, IV/Counter/Nonce and Correlation
	/// Value byte strings. With status 1 only the base header is written.
	/// </summary>
	public class TElKMIPEncryptResponse : TElKMIPResponseBatchItem
	{
		/// <summary>
		/// An empty string counts as unset: IsSet treats "" as missing, and Clear resets the field
		/// to "".
		/// </summary>
		protected internal string FUniqueIdentifier;
		protected internal byte[] FData;
		protected internal byte[] FIVCounterNonce;
		protected internal byte[] FCorrelationValue;
		/// <summary>
		/// Stores a clone of Value, so later changes to the caller's array don't reach this item.
		/// The Data property setter and Assign both go through here.
		/// </summary>
		protected internal void SetData(byte[] Value)
		{
			FData = SBUtils.__Global.CloneArray(Value);
		}

		protected internal void SetIVCounterNonce(byte[] Value)
		{
			FIVCounterNonce = SBUtils.__Global.CloneArray(Value);
		}

		protected internal void SetCorrelationValue(byte[] Value)
		{
			FCorrelationValue = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Resets the payload fields to "" and empty arrays after the base reset. LoadFromNode
		/// calls this before parsing so that no field from an earlier load survives into the new
		/// result.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			FUniqueIdentifier = "";
			FData = SBUtils.__Global.EmptyArray();
			FIVCounterNonce = SBUtils.__Global.EmptyArray();
			FCorrelationValue = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// The operation code is fixed to Encrypt, and ResultStatus and UniqueID go to the base.
		/// The default empty UniqueIdentifier leaves the item failing IsSet for any status other
		/// than 1 until an identifier is assigned.
		/// </summary>
		public TElKMIPEncryptResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base((int)(SBKMIPEncodingCommon.__Global.SB_KMIP_OP_ENCRYPT), ResultStatus, UniqueID)
		{
			FUniqueIdentifier = UniqueIdentifier;
		}

		public override bool IsSet()
		{
			// The identifier is required only when the status is not 1. For example, status 1 with
			// "" passes when the base check passes, but status 0 with "" fails.
			bool result = base.IsSet() && ((FResultStatus != 1) ? (FUniqueIdentifier != "") : true);
			return result;
		}

		/// <summary>
		/// Throws EElKMIPError when IsSet fails, so nothing is written for an incomplete item.
		/// Otherwise it writes the base header fields into ANode and then appends the payload node
		/// after them.
		/// </summary>
		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			// A status of 1 gets no Response Payload node at all, which matches IsSet not
			// requiring the identifier in that case.
			if (FResultStatus != 1)
			{
				// AddChildNode returns the index of the new payload node, and that index is used
				// to reach the node when adding its children.
				int rpNode = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
				// The identifier is always the first payload child. The optional byte strings
				// follow in a fixed order: Data, IV/Counter/Nonce, Correlation Value.
				ANode[rpNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, SBKMIPEncodingCommon.__Global.SB_KMIP_ITEM_TEXTSTRING, FUniqueIdentifier));
				// The length test, which guards against null, leaves out both null and empty
				// arrays, so an empty field is never written as a zero-length byte string.
				if ((FData != null ? FData.Length : 0) > 0)
					ANode[rpNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA, SBKMIPEncodingCommon.__Global.SB_KMIP_ITEM_BYTESTRING, FData));
				if ((FIVCounterNonce != null ? FIVCounterNonce.Length : 0) > 0)
					ANode[rpNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_IVCOUNTERNONCE, SBKMIPEncodingCommon.__Global.SB_KMIP_ITEM_BYTESTRING, FIVCounterNonce));
				if ((FCorrelationValue != null ? FCorrelationValue.Length : 0) > 0)
					ANode[rpNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE, SBKMIPEncodingCommon.__Global.SB_KMIP_ITEM_BYTESTRING, FCorrelationValue));
			}
		}

		/// <summary>
		/// Parses a Batch Item node. ANode must carry the Batch Item tag, or "Wrong Tag Name" is
		/// reported. LiberalMode is passed to every ParsingError call together with the load result
		/// fields.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			int rpNodeInd, i;
			// One flag per known payload field records whether it has been seen already, so that a
			// second occurrence is reported as a duplicate.
			bool uidF, dsF, ivcnF, cvF;
			uidF = false;
			dsF = false;
			ivcnF = false;
			cvF = false;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				// The base reads the header and returns the index of the payload child. The check
				// below treats any negative value as "no payload", and in that case only the final
				// IsSet check runs.
				rpNodeInd = BaseLoadFromNode(ANode, true);
				if (rpNodeInd > -1)
				{
					TElKMIPNode rpNode = ANode[rpNodeInd];
					for (i = 0; i <= rpNode.ChildNodesCount - 1; i++)
					{
						if (SBUtils.__Global.CompareContent(rpNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							// A duplicate is reported but not skipped. When ParsingError returns,
							// the assignment below still runs, so the last occurrence wins.
							if (uidF)
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								uidF = true;
							// ValueAsString is stored as it comes. An empty string here leaves the
							// item unset for a status other than 1.
							FUniqueIdentifier = rpNode[i].ValueAsString;
						}
						else if (SBUtils.__Global.CompareContent(rpNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA))
						{
							if (dsF)
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								dsF = true;
							// Unlike the Data setter, the node's array is assigned directly
							// without a CloneArray call.
							FData = rpNode[i].ValueAsByteArray;
						}
						else if (SBUtils.__Global.CompareContent(rpNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_IVCOUNTERNONCE))
						{
							if (ivcnF)
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								ivcnF = true;
							FIVCounterNonce = rpNode[i].ValueAsByteArray;
						}
						else if (SBUtils.__Global.CompareContent(rpNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE))
						{
							if (cvF)
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								cvF = true;
							FCorrelationValue = rpNode[i].ValueAsByteArray;
						}
						else
							SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
				}
				// Runs after the children are parsed. A status other than 1 with no identifier
				// child, or with no payload at all, ends here as "Invalid Batch Item".
				if (!IsSet())
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			else
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

		/// <summary>
		/// Copies the base fields and then the payload from another encrypt response. Byte arrays
		/// go through the setters, so the copy does not share arrays with Source.
		/// </summary>
		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			// Source must be a TElKMIPEncryptResponse, and any other batch item type throws before
			// any field is changed.
			if (!(Source is TElKMIPEncryptResponse))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			FUniqueIdentifier = ((TElKMIPEncryptResponse)(Source)).UniqueIdentifier;
			SetData(((TElKMIPEncryptResponse)(Source)).Data);
			SetIVCounterNonce(((TElKMIPEncryptResponse)(Source)).IVCounterNonce);
			SetCorrelationValue(((TElKMIPEncryptResponse)(Source)).CorrelationValue);
		}

		public string UniqueIdentifier
		{
			get { return FUniqueIdentifier; }
			set { FUniqueIdentifier = value; }
		}

		/// <summary>
		/// The getter returns the stored array itself, so changing the returned array changes this
		/// item; only the setter clones.
		/// </summary>
		public byte[] Data
		{
			get { return FData; }
			set { SetData(value); }
		}

		public byte[] IVCounterNonce
		{
			get { return FIVCounterNonce; }
			set { SetIVCounterNonce(value); }
		}

		public byte[] CorrelationValue
		{
			get { return FCorrelationValue; }
			set { SetCorrelationValue(value); }
		}
	}

	/// <summary>
	/// Decrypt counterpart of the encrypt response: the same identifier rule and status-1 handling,
	/// with only Data and Correlation Value as optional payload byte strings.
	/// </summary>
	public class TElKMIPDecryptResponse : TElKMIPResponseBatchItem
	{
		protected internal string FUniqueIdentifier;
		protected internal byte[] FData;
		protected internal byte[] FCorrelationValue;
		/// <summary>
		/// Clones Value, as the encrypt response's SetData does, so the stored Data is separate
		/// from the caller's array.
		/// </summary>
		protected internal void SetData(byte[] Value)
		{
			FData = SBUtils.__Global.CloneArray(Value);
		}

		protected internal void SetCorrelationValue(byte[] Value)
		{
			FCorrelationValue = SBUtils.__Global.CloneArray(Value);
		}

		protected internal override void Clear()
		{
			base.Clear();
			FUniqueIdentifier = "";
			FData = SBUtils.__Global.EmptyArray();
			FCorrelationValue = SBUtils.__Global.EmptyArray();
		}

		public TElKMIPDecryptResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base((int)(SBKMIPEncodingCommon.__Global.SB_KMIP_OP_DECRYPT), ResultStatus, UniqueID)
		{
			FUniqueIdentifier = UniqueIdentifier;
		}

		/// <summary>
		/// As in the encrypt response, a non-empty identifier is required only when the result
		/// status is not 1.
		/// </summary>
		public override bool IsSet()
		{
			bool result = base.IsSet() && ((FResultStatus != 1) ? (FUniqueIdentifier != "") : true);
			return result;
		}

		/// <summary>
		/// Writes the header, then, for a status other than 1, a payload with the identifier first
		/// and the non-empty Data and Correlation Value after it.
		/// </summary>
		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			if (FResultStatus != 1)
			{
				int rpNode = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
				ANode[rpNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, SBKMIPEncodingCommon.__Global.SB_KMIP_ITEM_TEXTSTRING, FUniqueIdentifier));
				if ((FData != null ? FData.Length : 0) > 0)
					ANode[rpNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA, SBKMIPEncodingCommon.__Global.SB_KMIP_ITEM_BYTESTRING, FData));
				if ((FCorrelationValue != null ? FCorrelationValue.Length : 0) > 0)
					ANode[rpNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE, SBKMIPEncodingCommon.__Global.SB_KMIP_ITEM_BYTESTRING, FCorrelationValue));
			}
		}

		/// <summary>
		/// Follows the same parse order as the encrypt response. An IV/Counter/Nonce child falls
		/// through to the unknown-field branch here, because this class has no field for it.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			int rpNodeInd, i;
			bool uidF, dsF, cvF;
			uidF = false;
			dsF = false;
			cvF = false;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				rpNodeInd = BaseLoadFromNode(ANode, true);
				if (rpNodeInd > -1)
				{
					TElKMIPNode rpNode = ANode[rpNodeInd];
					for (i = 0; i <= rpNode.ChildNodesCount - 1; i++)
					{
						if (SBUtils.__Global.CompareContent(rpNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							if (uidF)
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								uidF = true;
							FUniqueIdentifier = rpNode[i].ValueAsString;
						}
						else if (SBUtils.__Global.CompareContent(rpNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA))
						{
							if (dsF)
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								dsF = true;
							// Each duplicate Data child overwrites the previous value once its
							// error has been reported.
							FData = rpNode[i].ValueAsByteArray;
						}
						else if (SBUtils.__Global.CompareContent(rpNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE))
						{
							if (cvF)
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								cvF = true;
							FCorrelationValue = rpNode[i].ValueAsByteArray;
						}
						else
							SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
				}
				if (!IsSet())
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			else
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

		/// <summary>
		/// Only another TElKMIPDecryptResponse is accepted as Source, and the byte arrays are
		/// cloned through the setters.
		/// </summary>
		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			if (!(Source is TElKMIPDecryptResponse))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			FUniqueIdentifier = ((TElKMIPDecryptResponse)(Source)).UniqueIdentifier;
			SetData(((TElKMIPDecryptResponse)(Source)).Data);
			SetCorrelationValue(((TElKMIPDecryptResponse)(Source)).CorrelationValue);
		}

		public string UniqueIdentifier
		{
			get { return FUniqueIdentifier; }
			set { FUniqueIdentifier = value; }
		}

		public byte[] Data
		{
			get { return FData; }
			set { SetData(value); }
		}

		public byte[] CorrelationValue
		{
			get { return FCorrelationValue; }
			set { SetCorrelationValue(value); }
		}
	}

	/// <summary>
	/// Response to a Sign request. Its payload holds the unique identifier, optional Signature Data
	/// and an optional Correlation Value, and it follows the same save and load rules as the other
	/// items.
	/// </summary>
	public class TElKMIPSignResponse : TElKMIPResponseBatchItem
	{
		protected internal string FUniqueIdentifier;
		protected internal byte[] FSignatureData;
		protected internal byte[] FCorrelationValue;
		/// <summary>
		/// Clones the signature bytes, so that the caller keeps sole ownership of the array it
		/// passed in.
		/// </summary>
		protected internal void SetSignatureData(byte[] Value)
		{
			FSignatureData = SBUtils.__Global.CloneArray(Value);
		}

		protected internal void SetCorrelationValue(byte[] Value)
		{
			FCorrelationValue = SBUtils.__Global.CloneArray(Value);
		}

		protected internal override void Clear()
		{
			base.Clear();
			FUniqueIdentifier = "";
			FSignatureData = SBUtils.__Global.EmptyArray();
			FCorrelationValue = SBUtils.__Global.EmptyArray();
		}

		public TElKMIPSignResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base((int)(SBKMIPEncodingCommon.__Global.SB_KMIP_OP_SIGN), ResultStatus, UniqueID)
		{
			FUniqueIdentifier = UniqueIdentifier;
		}

		public override bool IsSet()
		{
			bool result = base.IsSet() && ((FResultStatus != 1) ? (FUniqueIdentifier != "") : true);
			return result;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			if (FResultStatus != 1)
			{
				int rpNode = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
				ANode[rpNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, SBKMIPEncodingCommon.__Global.SB_KMIP_ITEM_TEXTSTRING, FUniqueIdentifier));
				// Signature Data is written only when it has at least one byte, like the other
				// optional byte strings.
				if ((FSignatureData != null ? FSignatureData.Length : 0) > 0)
					ANode[rpNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SIGNATURE_DATA, SBKMIPEncodingCommon.__Global.SB_KMIP_ITEM_BYTESTRING, FSignatureData));
				if ((FCorrelationValue != null ? FCorrelationValue.Length : 0) > 0)
					ANode[rpNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE, SBKMIPEncodingCommon.__Global.SB_KMIP_ITEM_BYTESTRING, FCorrelationValue));
			}
		}

		/// <summary>
		/// The flag named dsF tracks the Signature Data tag here. A plain Data child is not
		/// recognized and is reported as an unknown field.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			int rpNodeInd, i;
			bool uidF, dsF, cvF;
			uidF = false;
			dsF = false;
			cvF = false;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				rpNodeInd = BaseLoadFromNode(ANode, true);
				if (rpNodeInd > -1)
				{
					TElKMIPNode rpNode = ANode[rpNodeInd];
					for (i = 0; i <= rpNode.ChildNodesCount - 1; i++)
					{
						if (SBUtils.__Global.CompareContent(rpNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							if (uidF)
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								uidF = true;
							FUniqueIdentifier = rpNode[i].ValueAsString;
						}
						else if (SBUtils.__Global.CompareContent(rpNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SIGNATURE_DATA))
						{
							if (dsF)
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								dsF = true;
							// The last Signature Data child wins when duplicates are tolerated.
							FSignatureData = rpNode[i].ValueAsByteArray;
						}
						else if (SBUtils.__Global.CompareContent(rpNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE))
						{
							if (cvF)
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								cvF = true;
							FCorrelationValue = rpNode[i].ValueAsByteArray;
						}
						else
							SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
				}
				if (!IsSet())
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			else
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

		/// <summary>
		/// Clones Signature Data and Correlation Value from Source through their setters after the
		/// base fields are copied.
		/// </summary>
		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			if (!(Source is TElKMIPSignResponse))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			FUniqueIdentifier = ((TElKMIPSignResponse)(Source)).UniqueIdentifier;
			SetSignatureData(((TElKMIPSignResponse)(Source)).SignatureData);
			SetCorrelationValue(((TElKMIPSignResponse)(Source)).CorrelationValue);
		}

		public string UniqueIdentifier
		{
			get { return FUniqueIdentifier; }
			set { FUniqueIdentifier = value; }
		}

		public byte[] SignatureData
		{
			get { return FSignatureData; }
			set { SetSignatureData(value); }
		}

		public byte[] CorrelationValue
		{
			get { return FCorrelationValue; }
			set { SetCorrelationValue(value); }
		}
	}

	/// <summary>
	/// Response to a Signature Verify request. For a status other than 1 it needs both a unique
	/// identifier and a validity indicator, and it may also carry Data and a Correlation Value.
	/// </summary>
	public class TElKMIPSignatureVerifyResponse : TElKMIPResponseBatchItem
	{
		protected internal string FUniqueIdentifier;
		/// <summary>
		/// Zero means "not set". Only 1, 2 and 3 are accepted by the setter, and IsSet treats 0 as
		/// missing.
		/// </summary>
		protected internal int FValidityIndicator;
		protected internal byte[] FData;
		protected internal byte[] FCorrelationValue;
		/// <summary>
		/// Rejects anything outside 1..3 with an exception, so the property setter and the full
		/// constructor can never store 0 or any other value.
		/// </summary>
		protected internal void SetValidityIndicator(int Value)
		{
			switch (Value)
			{
				case 1: case 2: case 3:
					FValidityIndicator = Value;
					break;
				default:
					throw new EElKMIPError("Unknown Validity Indicator");
			}
		}

		protected internal void SetData(byte[] Value)
		{
			FData = SBUtils.__Global.CloneArray(Value);
		}

		protected internal void SetCorrelationValue(byte[] Value)
		{
			FCorrelationValue = SBUtils.__Global.CloneArray(Value);
		}

		protected internal override void Clear()
		{
			base.Clear();
			FUniqueIdentifier = "";
			FValidityIndicator = 0;
			FData = SBUtils.__Global.EmptyArray();
			FCorrelationValue = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Starts with an empty identifier, indicator 0 and empty arrays. For a status other than 1
		/// the item fails IsSet until UniqueIdentifier and ValidityIndicator are both set.
		/// </summary>
		public TElKMIPSignatureVerifyResponse(int ResultStatus, byte[] UniqueID = null) : base((int)(SBKMIPEncodingCommon.__Global.SB_KMIP_OP_SIGNATURE_VERIFY), ResultStatus, UniqueID)
		{
			FUniqueIdentifier = "";
			FValidityIndicator = 0;
			FData = SBUtils.__Global.EmptyArray();
			FCorrelationValue = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Chains to the short constructor and then validates the indicator. For example, passing 4
		/// throws after the base has already been built.
		/// </summary>
		public TElKMIPSignatureVerifyResponse(int ResultStatus, string UniqueIdentifier, int ValidityIndicator, byte[] UniqueID = null) : this(ResultStatus, UniqueID)
		{
			FUniqueIdentifier = UniqueIdentifier;
			SetValidityIndicator(ValidityIndicator);
		}

		public override bool IsSet()
		{
			// Status other than 1 needs a non-empty identifier and an indicator above zero. For
			// example, status 0 with "" fails, and status 0 with a non-empty identifier and
			// indicator 2 passes when the base check passes.
			bool result = base.IsSet() && ((FResultStatus != 1) ? ((FUniqueIdentifier != "") && (FValidityIndicator > 0)) : true);
			return result;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			if (FResultStatus != 1)
			{
				int rpNode = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
				ANode[rpNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, SBKMIPEncodingCommon.__Global.SB_KMIP_ITEM_TEXTSTRING, FUniqueIdentifier));
				// The indicator is written as an enumeration right after the identifier, before
				// any optional byte strings.
				ANode[rpNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDITY_INDICATOR, SBKMIPEncodingCommon.__Global.SB_KMIP_ITEM_ENUMERATION, FValidityIndicator));
				if ((FData != null ? FData.Length : 0) > 0)
					ANode[rpNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA, SBKMIPEncodingCommon.__Global.SB_KMIP_ITEM_BYTESTRING, FData));
				if ((FCorrelationValue != null ? FCorrelationValue.Length : 0) > 0)
					ANode[rpNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE, SBKMIPEncodingCommon.__Global.SB_KMIP_ITEM_BYTESTRING, FCorrelationValue));
			}
		}

		/// <summary>
		/// Parses the four known payload tags. The validity indicator gets an additional range
		/// check on top of the duplicate check.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			int rpNodeInd, i;
			bool uidF, viF, dsF, cvF;
			uidF = false;
			viF = false;
			dsF = false;
			cvF = false;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				rpNodeInd = BaseLoadFromNode(ANode, true);
				if (rpNodeInd > -1)
				{
					TElKMIPNode rpNode = ANode[rpNodeInd];
					for (i = 0; i <= rpNode.ChildNodesCount - 1; i++)
					{
						if (SBUtils.__Global.CompareContent(rpNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							if (uidF)
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								uidF = true;
							FUniqueIdentifier = rpNode[i].ValueAsString;
						}
						else if (SBUtils.__Global.CompareContent(rpNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDITY_INDICATOR))
						{
							if (viF)
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								viF = true;
							// The value is stored before it is checked, so when ParsingError
							// returns for a value outside 1..3, that value stays in the field.
							FValidityIndicator = rpNode[i].ValueAsInteger;
							// This switch repeats the 1..3 range test of SetValidityIndicator, but
							// it reports through ParsingError instead of throwing.
							switch (FValidityIndicator)
							{
								case 1: case 2: case 3:
									break;
								default:
									SBKMIPCommon.__Global.ParsingError(4, "Unknown Validity Indicator", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
									break;
							}
						}
						else if (SBUtils.__Global.CompareContent(rpNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA))
						{
							if (dsF)
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								dsF = true;
							FData = rpNode[i].ValueAsByteArray;
						}
						else if (SBUtils.__Global.CompareContent(rpNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE))
						{
							if (cvF)
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							else
								cvF = true;
							FCorrelationValue = rpNode[i].ValueAsByteArray;
						}
						else
							SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
				}
				// A missing indicator child leaves the field at the 0 set by Clear, so IsSet fails
				// and this error is reported for a status other than 1.
				if (!IsSet())
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			else
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

		/// <summary>
		/// The indicator is copied straight into the field, skipping SetValidityIndicator, so a
		/// source still holding 0 is copied without an exception.
		/// </summary>
		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			if (!(Source is TElKMIPSignatureVerifyResponse))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			FUniqueIdentifier = ((TElKMIPSignatureVerifyResponse)(Source)).UniqueIdentifier;
			SetData(((TElKMIPSignatureVerifyResponse)(Source)).Data);
			SetCorrelationValue(((TElKMIPSignatureVerifyResponse)(Source)).CorrelationValue);
			FValidityIndicator = ((TElKMIPSignatureVerifyResponse)(Source)).ValidityIndicator;
		}

		public string UniqueIdentifier
		{
			get { return FUniqueIdentifier; }
			set { FUniqueIdentifier = value; }
		}

		/// <summary>
		/// Reading returns the raw field, which may be 0. Writing goes through SetValidityIndicator
		/// and its 1..3 check.
		/// </summary>
		public int ValidityIndicator
		{
			get { return FValidityIndicator; }
			set { SetValidityIndicator(value); }
		}

		public byte[] Data
		{
			get { return FData; }
			set { SetData(value); }
		}

		public byte[] CorrelationValue
		{
			get { return FCorrelationValue; }
			set { SetCorrelationValue(value); }
		}
	}

}
