using System;

using SBConstants;
using SBUtils;
using SBKMIPCommon;
using SBKMIPEncodingCommon;
using SBKMIPAttributes;
using SBKMIPConstants;

namespace SBKMIPOperations
{
	/// <summary>
	/// A request to decrypt the data
	/// </summary>
	public class TElKMIPDecryptRequest : TElKMIPRequestBatchItem
	{
		protected internal string FUniqueIdentifier;
		protected internal TElKMIPCryptographicParameters FCryptographicParameters;
		protected internal byte[] FData;
		protected internal byte[] FIVCounterNonce;
		protected internal byte[] FCorrelationValue;
		protected internal bool FInitIndicator;
		protected internal bool FFinalIndicator;

		/// <summary>
		/// Frees any held parameters first, then keeps a private copy made with Assign, so the
		/// caller keeps ownership of Value and later changes to it do not reach this request.
		/// Passing null just clears the parameters.
		/// </summary>
		protected internal void SetCryptographicParameters(TElKMIPCryptographicParameters Value)
		{
			if (FCryptographicParameters != null)
			{
				object o = FCryptographicParameters;
				SBUtils.__Global.FreeAndNil(ref o);
				FCryptographicParameters = (TElKMIPCryptographicParameters)o;
			}
			if (Value != null)
			{
				FCryptographicParameters = new TElKMIPCryptographicParameters();
				FCryptographicParameters.Assign(Value);
			}
		}

		/// <summary>
		/// The array is cloned, so the caller may reuse or change its buffer after setting Data.
		/// </summary>
		protected internal void SetData(byte[] Value)
		{
			FData = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Cloned like Data, so the stored IV, counter or nonce cannot change behind this request.
		/// </summary>
		protected internal void SetIVCounterNonce(byte[] Value)
		{
			FIVCounterNonce = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Cloned like Data, so the stored correlation value is independent of the caller's array.
		/// </summary>
		protected internal void SetCorrelationValue(byte[] Value)
		{
			FCorrelationValue = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Resets every field to its "absent" form: an empty identifier, empty arrays rather than
		/// null, false flags and no parameters. SaveToNode skips fields in exactly these states.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			// An empty identifier means SaveToNode writes no unique identifier node.
			FUniqueIdentifier = "";
			FInitIndicator = false;
			FFinalIndicator = false;
			FData = SBUtils.__Global.EmptyArray();
			FIVCounterNonce = SBUtils.__Global.EmptyArray();
			FCorrelationValue = SBUtils.__Global.EmptyArray();
			// The parameters are released here rather than just dropped, matching Destroy and
			// SetCryptographicParameters.
			if (FCryptographicParameters != null)
			{
				object o = FCryptographicParameters;
				SBUtils.__Global.FreeAndNil(ref o);
				FCryptographicParameters = (TElKMIPCryptographicParameters)o;
			}
		}

		/// <summary>
		/// Creates the object
		/// </summary>
		/// <param name="UniqueIdentifier">Unique identifier of the object on which the operation will be performed</param>
		/// <param name="UniqueID">Unique identifier of the operation in the request</param>
		public TElKMIPDecryptRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(32, UniqueID)
		{
			// Parameters start as null and are only created when set or loaded, so their absence
			// is signalled by null rather than an empty object.
			FCryptographicParameters = null;
			FInitIndicator = false;
			FFinalIndicator = false;
			FData = SBUtils.__Global.EmptyArray();
			FIVCounterNonce = SBUtils.__Global.EmptyArray();
			FCorrelationValue = SBUtils.__Global.EmptyArray();
			FUniqueIdentifier = UniqueIdentifier;
		}

		/// <summary>
		/// Destroys the object
		/// </summary>
		public override void Destroy()
		{
			// The owned parameters object is released before the base class tears down its own
			// state.
			if (FCryptographicParameters != null)
			{
				object o = FCryptographicParameters;
				SBUtils.__Global.FreeAndNil(ref o);
				FCryptographicParameters = (TElKMIPCryptographicParameters)o;
			}
			base.Destroy();
		}

		/// <summary>
		/// Checks if the message has valid set of fields
		/// </summary>
		/// <returns>true if message is valid, false otherwise</returns>
		public override bool IsSet()
		{
			// Adds no checks of its own, so whether the item may be saved or counts as loaded
			// depends only on the base class.
			bool Result = base.IsSet();
			return Result;
		}

		/// <summary>Saves the contents of this object to KMIP message's node.</summary>
		/// <remarks>
		/// <para>This internal method is used for serializing <see cref="SBKMIPMessage.TElKMIPMessage">TElKMIPMessage</see> objects. It is not supposed to be called directly from your application.</para>
		/// </remarks>
		/// 
		/// <param name="ANode">A node into which the object data will be saved.</param>
		public override void SaveToNode(TElKMIPNode ANode)
		{
			int PayloadId;
			// Refuses to write an item the base class reports as incomplete, so no partial batch
			// item reaches the message.
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Batch Item");
			}
			// The base header goes in first; the request payload node is appended after it as a
			// sibling.
			base.SaveToNode(ANode);
			PayloadId = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			// Each field is written only when it holds a value, so an empty identifier or array,
			// or a false flag, is left out rather than encoded.
			if (FUniqueIdentifier != "")
			{
				ANode[PayloadId].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, SBKMIPCommon.ENodeValueType.vtTextString, FUniqueIdentifier));
			}
			if (FCryptographicParameters != null)
			{
				// AddChildNode(null) returns the index of a new empty child, which the parameters
				// then fill in place under the payload.
				FCryptographicParameters.SaveToNode(ANode[PayloadId][ANode[PayloadId].AddChildNode(null)], false);
			}
			// A zero-length array is treated like null, so empty ciphertext is never sent.
			if ((FData != null ? FData.Length : 0) > 0)
			{
				ANode[PayloadId].AddChildNode(
					new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA, SBKMIPCommon.ENodeValueType.vtByteString, FData));
			}
			if ((FIVCounterNonce != null ? FIVCounterNonce.Length : 0) > 0)
			{
				ANode[PayloadId].AddChildNode(
					new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_IVCOUNTERNONCE, SBKMIPCommon.ENodeValueType.vtByteString, FIVCounterNonce));
			}
			if ((FCorrelationValue != null ? FCorrelationValue.Length : 0) > 0)
			{
				ANode[PayloadId].AddChildNode(
					new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE, SBKMIPCommon.ENodeValueType.vtByteString, FCorrelationValue));
			}
			// The flags are written only when true; a false flag and a missing flag mean the same
			// on the wire.
			if (FInitIndicator)
			{
				ANode[PayloadId].AddChildNode(
					new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INIT_INDICATOR, FInitIndicator));
			}
			if (FFinalIndicator)
			{
				ANode[PayloadId].AddChildNode(
					new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FINAL_INDICATOR, FFinalIndicator));
			}
		}

		/// <summary>Loads the contents of this object from KMIP message's node.</summary>
		/// <remarks>
		/// <para>This internal method is used for deserializing <see cref="SBKMIPMessage.TElKMIPMessage">TElKMIPMessage</see> objects. It is not supposed to be called directly from your application.</para>
		/// </remarks>
		/// 
		/// <param name="ANode">A node containing the serialized object data.</param>
		/// <param name="LiberalMode">Whether to ignore unknown or unexpected fields.</param>
		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			int BatchId;
			int i, cnt;
			bool GotUniqueIdentifier, GotCryptographicParameters, GotData, GotIVCounterNonce, GotCorrelationValue, GotInitIndicator, GotFinalIndicator;
			GotUniqueIdentifier = false; GotCryptographicParameters = false; GotData = false; GotIVCounterNonce = false;
			GotCorrelationValue = false; GotInitIndicator = false; GotFinalIndicator = false;
			// Only a batch item node is accepted; any other tag is reported as a wrong tag name
			// and the fields are left untouched.
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				// Clearing first keeps values from an earlier load from surviving into this one
				// when a field is missing now.
				Clear();
				BatchId = base.BaseLoadFromNode(ANode, true);
				// A negative index means the base class found no payload, so there is nothing to
				// read field by field.
				if (BatchId > -1)
				{
					TElKMIPNode PayloadNode = ANode[BatchId];
					cnt = PayloadNode.ChildNodesCount - 1;
					for (i = 0; i <= cnt; i++)
					{
						// Fields may come in any order. A repeated field is reported as a
						// duplicate, yet the loop goes on and the later value replaces the earlier
						// one.
						if (SBUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							if (GotUniqueIdentifier)
							{
								SBKMIPCommon.__Global.ParsingError(ELoadResult.lrDuplicateElements, "Message contains duplicate fields",
									LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								GotUniqueIdentifier = true;
							}
							FUniqueIdentifier = PayloadNode[i].ValueAsString;
						}
						else if (SBUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS))
						{
							if (GotCryptographicParameters)
							{
								SBKMIPCommon.__Global.ParsingError(ELoadResult.lrDuplicateElements, "Message contains duplicate fields",
									LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								GotCryptographicParameters = true;
							}
							FCryptographicParameters = new TElKMIPCryptographicParameters();
							try
							{
								// The parameters are always read with LiberalMode false, whatever
								// mode this request was loaded in.
								FCryptographicParameters.LoadFromNode(PayloadNode[i], false);
							}
							catch (Exception)
							{
								// On failure the half-read parameters are freed, so
								// CryptographicParameters stays null instead of holding partial
								// content.
								object o = FCryptographicParameters;
								SBUtils.__Global.FreeAndNil(ref o);
								FCryptographicParameters = (TElKMIPCryptographicParameters)o;
								SBKMIPCommon.__Global.ParsingError(ELoadResult.lrInvalidData, "Invalid Cryptographic Parameters",
									LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else if (SBUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA))
						{
							if (GotData)
							{
								SBKMIPCommon.__Global.ParsingError(ELoadResult.lrDuplicateElements, "Message contains duplicate fields",
									LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								GotData = true;
							}
							FData = PayloadNode[i].ValueAsByteArray;
						}
						else if (SBUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_IVCOUNTERNONCE))
						{
							if (GotIVCounterNonce)
							{
								SBKMIPCommon.__Global.ParsingError(ELoadResult.lrDuplicateElements, "Message contains duplicate fields",
									LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								GotIVCounterNonce = true;
							}
							FIVCounterNonce = PayloadNode[i].ValueAsByteArray;
						}
						else if (SBUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE))
						{
							if (GotCorrelationValue)
							{
								SBKMIPCommon.__Global.ParsingError(ELoadResult.lrDuplicateElements, "Message contains duplicate fields",
									LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								GotCorrelationValue = true;
							}
							FCorrelationValue = PayloadNode[i].ValueAsByteArray;
						}
						else if (SBUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INIT_INDICATOR))
						{
							if (GotInitIndicator)
							{
								SBKMIPCommon.__Global.ParsingError(ELoadResult.lrDuplicateElements, "Message contains duplicate fields",
									LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								GotInitIndicator = true;
							}
							FInitIndicator = PayloadNode[i].ValueAsBoolean;
						}
						else if (SBUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FINAL_INDICATOR))
						{
							if (GotFinalIndicator)
							{
								SBKMIPCommon.__Global.ParsingError(ELoadResult.lrDuplicateElements, "Message contains duplicate fields",
									LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								GotFinalIndicator = true;
							}
							FFinalIndicator = PayloadNode[i].ValueAsBoolean;
						}
						else
						{
							// Unknown tags are reported but do not stop the loop, so the remaining
							// known fields are still read.
							SBKMIPCommon.__Global.ParsingError(ELoadResult.lrUnexpectedContent, "Message contains unknown field(s)",
								LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
				}
				else
				{
					SBKMIPCommon.__Global.ParsingError(ELoadResult.lrInvalidData, "Invalid Batch Item",
						LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
				// The completeness check runs even after a payload error, so both problems can be
				// reported.
				if (!IsSet())
				{
					SBKMIPCommon.__Global.ParsingError(ELoadResult.lrInvalidData, "Invalid Batch Item",
						LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(ELoadResult.lrInvalidData, "Wrong Tag Name",
					LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}

		/// <summary>Assigns attributes of another <see cref="SBKMIPMessage.TElKMIPRequestBatchItem">TElKMIPRequestBatchItem</see> object to this object.</summary>
		/// <remarks>
		/// <para>Use this method to assign attributes of another <see cref="SBKMIPMessage.TElKMIPRequestBatchItem">TElKMIPRequestBatchItem</see> object to this object.</para>
		/// </remarks>
		/// 
		/// <param name="Source">Item to be used as source.</param>
		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			// The type is checked before anything is copied, so a mismatched source leaves this
			// object unchanged.
			if (!(Source is TElKMIPDecryptRequest))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			FUniqueIdentifier = (Source as TElKMIPDecryptRequest).UniqueIdentifier;
			// The arrays go through the cloning setters, so the two requests never share buffers.
			SetData((Source as TElKMIPDecryptRequest).Data);
			SetIVCounterNonce((Source as TElKMIPDecryptRequest).IVCounterNonce);
			SetCorrelationValue((Source as TElKMIPDecryptRequest).CorrelationValue);
			FInitIndicator = (Source as TElKMIPDecryptRequest).InitIndicator;
			FFinalIndicator = (Source as TElKMIPDecryptRequest).FinalIndicator;
			// The parameters are copied through Assign, so each request owns its own parameters
			// object.
			SetCryptographicParameters((Source as TElKMIPDecryptRequest).CryptographicParameters);
		}

		/// <summary>
		/// Unique indentifier of the object on which the operation will be performed
		/// </summary>
		public string UniqueIdentifier
		{
			get => FUniqueIdentifier;
			set => FUniqueIdentifier = value;
		}

		/// <summary>
		/// Cryptographic parameters to be used during decryption operation
		/// Format: <see cref="SBKMIPAttributes.TElKMIPCryptographicParameters">TElKMIPCryptographicParameters</see>
		/// </summary>
		public TElKMIPCryptographicParameters CryptographicParameters
		{
			get => FCryptographicParameters;
			set => SetCryptographicParameters(value);
		}

		/// <summary>
		/// Data to be decrypted
		/// </summary>
		public byte[] Data
		{
			get => FData;
			set => SetData(value);
		}

		/// <summary>
		/// Vector initialization, counter or nonce
		/// </summary>
		public byte[] IVCounterNonce
		{
			get => FIVCounterNonce;
			set => SetIVCounterNonce(value);
		}

		/// <summary>
		/// Value to be used as hash to quickly identify stream's key
		/// </summary>
		public byte[] CorrelationValue
		{
			get => FCorrelationValue;
			set => SetCorrelationValue(value);
		}

		/// <summary>
		/// A flag that indicates whether this is the first request in the streaming decryption
		/// </summary>
		public bool InitIndicator
		{
			get => FInitIndicator;
			set => FInitIndicator = value;
		}

		/// <summary>
		/// A flag that indicates whether this is the last request in the streaming operation
		/// </summary>
		public bool FinalIndicator
		{
			get => FFinalIndicator;
			set => FFinalIndicator = value;
		}
	}
}
