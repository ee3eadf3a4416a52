/*
 * Builds and parses KMIP batch items held as TElKMIPNode trees: one request type that carries an
 * object type, an ordered list of unique identifiers, an optional secret data type and a template
 * attribute, and three response types (Rekey, Rekey Key Pair, Derive Key) that carry identifiers
 * and template attributes. Each type creates its template attribute objects in its constructor,
 * fills them in place in Assign and LoadFromNode, and releases them in Destroy. SaveToNode refuses
 * to write unless IsSet holds, then lets the base write its own fields before appending a payload
 * child. LoadFromNode checks the tag, calls Clear, lets BaseLoadFromNode locate the payload, walks
 * its children by tag, and passes every problem to ParsingError together with LiberalMode and the
 * FLoadResult/FLoadErrorMessage pair. It then runs IsSet once more. The response types write and
 * require a payload only when FResultStatus is not 1.
 */
using System;

namespace SBKMIPOperations
{

    /// <summary>
    /// Request batch item whose base is built with the fixed value 41. IsSet requires a positive
    /// object type and at least one identifier. The secret data type and the template attribute are
    /// optional and are written only when they are set.
    /// </summary>
    public class TElKMIPJoinSplitKeyRequest : TElKMIPRequestBatchItem
    {
        /// <summary>
        /// Zero means unset. It is zero after construction or Clear, and the setter accepts only 1
        /// through 9.
        /// </summary>
        protected internal Int32 FObjectType;

        /// <summary>
        /// Owned list, created in the constructor and freed in Destroy. Entry order is kept and
        /// becomes the order of the identifier nodes written by SaveToNode.
        /// </summary>
        protected internal SBStringList.TElStringList FUniqueIdentifiers;

        /// <summary>
        /// Zero means absent, and SaveToNode then leaves the field out. The setter accepts only 1
        /// or 2.
        /// </summary>
        protected internal Int32 FSecretDataType;

        /// <summary>
        /// Owned instance that is never replaced. Assign, LoadFromNode and callers using the
        /// TemplateAttribute property all change it in place.
        /// </summary>
        protected internal SBKMIPAttributes.TElKMIPTemplateAttribute FTemplateAttribute;

        /// <summary>
        /// Values 1 through 9 are stored. Any other value, including 0 and negatives, throws
        /// EElKMIPError and leaves the previous value unchanged. Through this path the object type
        /// can therefore never go back to 0; only Clear or the constructor sets it to 0.
        /// </summary>
        protected internal void SetObjectType(Int32 Value)
        {
            switch (Value)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                    {
                        FObjectType = Value;
                        break;
                    }

                default:
                    {
                        throw new SBKMIPConstants.EElKMIPError("Unknown Object Type");
                    }

            }
        }

        /// <summary>
        /// Only 1 and 2 are stored. Anything else, 0 included, throws EElKMIPError and keeps the
        /// old value, so an absent secret data type is restored only by Clear.
        /// </summary>
        protected internal void SetSecretDataType(Int32 Value)
        {
            switch (Value)
            {
                case 1:
                case 2:
                    {
                        FSecretDataType = Value;
                        break;
                    }

                default:
                    {
                        throw new SBKMIPConstants.EElKMIPError("Unknown Secret Data Type");
                    }

            }
        }

        /// <summary>
        /// Only the upper bound is tested here. With two identifiers, Index 1 returns the second
        /// entry, while Index 2 throws EElKMIPError with "List index out of bounds" instead of the
        /// list's own error.
        /// </summary>
        protected internal String GetUniqueIdentifiers(Int32 Index)
        {
            string result;
            if (Index < FUniqueIdentifiers.Count)
            {
                result = FUniqueIdentifiers[Index];
            }
            else
            {
                throw new SBKMIPConstants.EElKMIPError("List index out of bounds");
            }

            return result;
        }

        protected internal Int32 GetUniqueIdentifiersCount()
        {
            Int32 result = FUniqueIdentifiers.Count;
            return result;
        }

        /// <summary>
        /// Resets both numeric fields to the zero sentinel and empties the list and the template
        /// attribute in place. LoadFromNode depends on this because AddUniqueIdentifier appends, so
        /// without Clear a second load would add its identifiers to those already held.
        /// </summary>
        protected internal override void Clear()
        {
            base.Clear();
            FObjectType = 0;
            FSecretDataType = 0;
            FUniqueIdentifiers.Clear();
            FTemplateAttribute.Clear();
        }

        /// <summary>
        /// Starts with ObjectType 0 and an empty list, so IsSet is false and SaveToNode throws
        /// until an object type and at least one identifier are supplied.
        /// </summary>
        public TElKMIPJoinSplitKeyRequest(byte[] UniqueID = null) : base(41, UniqueID)
        {
            FUniqueIdentifiers = new SBStringList.TElStringList();
            FTemplateAttribute = new SBKMIPAttributes.TElKMIPTemplateAttribute();
            FObjectType = 0;
            FSecretDataType = 0;
        }

        /// <summary>
        /// Chains to the other constructor first, so the list and template attribute exist before
        /// SetObjectType runs; that call throws for values outside 1 through 9.
        /// </summary>
        public TElKMIPJoinSplitKeyRequest(Int32 ObjectType, byte[] UniqueID = null) : this(UniqueID)
        {
            SetObjectType(ObjectType);
        }

        /// <summary>
        /// FreeAndNil takes its argument as a ref object, so each field is copied to a temporary,
        /// passed by reference, and then written back with a cast. The owned members are released
        /// before base.Destroy runs.
        /// </summary>
        public override void Destroy()
        {
            object tempObj = FTemplateAttribute;
            SBUtils.__Global.FreeAndNil(ref tempObj);
            FTemplateAttribute = ((SBKMIPAttributes.TElKMIPTemplateAttribute)(tempObj));
            tempObj = FUniqueIdentifiers;
            SBUtils.__Global.FreeAndNil(ref tempObj);
            FUniqueIdentifiers = ((SBStringList.TElStringList)(tempObj));
            base.Destroy();
        }

        /// <summary>
        /// Neither the secret data type nor the template attribute counts. For example, ObjectType
        /// 3 with one identifier is set whenever base.IsSet is true, while ObjectType 3 with an
        /// empty list is not.
        /// </summary>
        public override bool IsSet()
        {
            bool result = base.IsSet() && FObjectType > 0 && FUniqueIdentifiers.Count > 0;
            return result;
        }

        public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
        {
            // The check comes before any write, so an incomplete item throws without adding
            // anything to ANode.
            if (!IsSet())
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
            }

            base.SaveToNode(ANode);
            Int32 C;
            Int32 V;
            // The payload node is appended after the fields the base wrote. V is its index within
            // ANode, and every later child goes under ANode[V].
            V = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
            // The object type always comes first in the payload. IsSet has already ensured that it
            // is positive.
            ANode[V].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OBJECT_TYPE, 5, FObjectType, (byte[])null));
            // C is the last index. The loop writes one identifier node per entry in list order:
            // two entries give indexes 0 and 1. IsSet guarantees at least one entry.
            C = FUniqueIdentifiers.Count - 1;
            for (int i = 0; i <= C; i++)
            {
                ANode[V].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, FUniqueIdentifiers[i]));
            }

            // The zero sentinel keeps an unset secret data type out of the payload entirely.
            if (FSecretDataType > 0)
            {
                ANode[V].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SECRET_DATA_TYPE, 5, FSecretDataType, (byte[])null));
            }

            // The template attribute is written only when it holds something. AddChildNode(null)
            // returns the index of the new child, and that child is handed to the attribute's
            // SaveToNode in default mode.
            if (FTemplateAttribute.IsSet())
            {
                FTemplateAttribute.SaveToNode(ANode[V][ANode[V].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatDefault);
            }
        }

        /// <summary>
        /// Rebuilds the item from a batch item node. Repeated single-valued fields, unknown values,
        /// unknown tags and bad template attributes are all passed to ParsingError with a numeric
        /// code, so how loading continues depends on that routine and on LiberalMode.
        /// </summary>
        public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
        {
            Int32 C;
            Int32 I;
            Int32 i;
            bool WasOT;
            bool WasSDT;
            bool WasTAtt;
            // On a tag mismatch Clear is never called, so the fields keep their previous values
            // and only "Wrong Tag Name" is reported.
            if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
            {
                // Must run before reading, because identifiers are appended and earlier values
                // would otherwise survive into the loaded item.
                Clear();
                // A result above -1 is used as the index of the payload child within ANode; -1
                // leads to the "Invalid Batch Item" branch.
                i = BaseLoadFromNode(ANode, true);
                if (i > -1)
                {
                    SBKMIPEncodingCommon.TElKMIPNode V;
                    V = ANode[i];
                    // These flags mark the first sight of each single-valued field. Identifiers
                    // have no flag because repeated identifier nodes are how the list is encoded.
                    WasOT = false;
                    WasSDT = false;
                    WasTAtt = false;
                    C = V.ChildNodesCount - 1;
                    for (int i_ = 0; i_ <= C; i_++)
                    {
                        I = i_;
                        if (SBUtils.__Global.CompareContent(V[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OBJECT_TYPE))
                        {
                            // Object Type
                            if (WasOT)
                            {
                                SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                WasOT = true;
                            }

                            // The value is stored before it is checked. If ParsingError returns,
                            // an out-of-range value such as 12 stays in FObjectType, and the final
                            // IsSet still sees it as positive. If ParsingError returns after a
                            // duplicate, the later node's value replaces the earlier one.
                            FObjectType = V[I].ValueAsInteger;
                            switch (FObjectType)
                            {
                                case 1:
                                case 2:
                                case 3:
                                case 4:
                                case 5:
                                case 6:
                                case 7:
                                case 8:
                                case 9:
                                    {
                                        break;
                                    }

                                default:
                                    {
                                        SBKMIPCommon.__Global.ParsingError(4, "Unknown Object Type", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                                        break;
                                    }

                            }
                        }
                        else if (SBUtils.__Global.CompareContent(V[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
                        {
                            // Each identifier node is appended in document order, with no test for
                            // duplicates or empty strings.
                            AddUniqueIdentifier(V[I].ValueAsString);
                        }
                        else if (SBUtils.__Global.CompareContent(V[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SECRET_DATA_TYPE))
                        {
                            // Secret Data Type
                            if (WasSDT)
                            {
                                SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                WasSDT = true;
                            }

                            // As with the object type, the value is stored first and checked
                            // afterwards, and a later duplicate overwrites an earlier one.
                            FSecretDataType = V[I].ValueAsInteger;
                            switch (FSecretDataType)
                            {
                                case 1:
                                case 2:
                                    {
                                        break;
                                    }

                                default:
                                    {
                                        SBKMIPCommon.__Global.ParsingError(4, "Unknown Secret Data Type", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                                        break;
                                    }

                            }
                        }
                        else if (SBUtils.__Global.CompareContent(V[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
                        {
                            // Template Attribute
                            if (WasTAtt)
                            {
                                SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                WasTAtt = true;
                            }

                            // Any exception from the template attribute's own loader is caught and
                            // turned into a ParsingError with code 5, not passed up to the caller.
                            try
                            {
                                FTemplateAttribute.LoadFromNode(V[I]);
                            }
                            catch (Exception )
                            {
                                SBKMIPCommon.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                        }
                        else
                        {
                            // Unknown
                            SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        }
                    }
                }
                else
                {
                    // With no payload the list stays empty, so the IsSet check that follows
                    // reports "Invalid Batch Item" a second time.
                    SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }

                // Final completeness check after all children. For example, a payload that holds
                // identifiers but no object type node leaves FObjectType at 0 and fails here.
                if (!IsSet())
                {
                    SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
            }
            else
            {
                SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
        }

        /// <summary>
        /// The type test comes before base.Assign, so a source of the wrong type throws without
        /// changing any field.
        /// </summary>
        public override void Assign(TElKMIPRequestBatchItem Source)
        {
            if (!(Source is TElKMIPJoinSplitKeyRequest))
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
            }

            base.Assign(Source);
            // The object type, secret data type, unique identifier list and template attribute are
            // copied here.
            FObjectType = ((TElKMIPJoinSplitKeyRequest)(Source)).ObjectType;
            // The list is emptied and then refilled through the source's public indexer and count,
            // so the entries are copied one by one in order and the two lists stay separate
            // objects.
            FUniqueIdentifiers.Clear();
            for (int i = 0; i < ((TElKMIPJoinSplitKeyRequest)(Source)).UniqueIdentifiersCount; i++)
            {
                FUniqueIdentifiers.Add(((TElKMIPJoinSplitKeyRequest)(Source))[i]);
            }

            // Direct field writes skip the validating setters, so a zero or unvalidated value in
            // the source is copied as it is.
            FSecretDataType = ((TElKMIPJoinSplitKeyRequest)(Source)).SecretDataType;
            // Copies into this item's own template attribute instead of sharing the source's
            // instance.
            FTemplateAttribute.Assign(((TElKMIPJoinSplitKeyRequest)(Source)).TemplateAttribute);
        }

        /// <summary>
        /// The index goes straight to the list's RemoveAt with no bounds check here. Removing the
        /// last identifier makes IsSet false.
        /// </summary>
        public void RemoveUniqueIdentifier(Int32 Index)
        {
            FUniqueIdentifiers.RemoveAt(Index);
        }

        /// <summary>
        /// Appends without validation, so duplicates and empty strings are accepted. The return
        /// value is whatever the list's Add returns.
        /// </summary>
        public Int32 AddUniqueIdentifier(String UniqueIdentifier)
        {
            Int32 result = FUniqueIdentifiers.Add(UniqueIdentifier);
            return result;
        }

        /// <summary>
        /// Leaves the request incomplete until at least one identifier is added again.
        /// </summary>
        public void ClearUniqueIdentifiers()
        {
            FUniqueIdentifiers.Clear();
        }

        /// <summary>
        /// Reads return the stored value, including the 0 sentinel. Writes go through SetObjectType
        /// and throw outside 1 through 9.
        /// </summary>
        public Int32 ObjectType
        {
            get
            {
                return FObjectType;
            }

            set
            {
                SetObjectType(value);
            }

        }
        /// <summary>
        /// IndexerName gives the compiled indexer property the name "UniqueIdentifiers" instead of
        /// the default "Item". The indexer is read-only and goes through GetUniqueIdentifiers.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("UniqueIdentifiers")]
        public String this[Int32 Index]
        {
            get
            {
                return GetUniqueIdentifiers(Index);
            }
        }

        public Int32 UniqueIdentifiersCount
        {
            get
            {
                return GetUniqueIdentifiersCount();
            }
        }

        /// <summary>
        /// Writes go through SetSecretDataType, so only 1 or 2 are accepted. Returning to 0
        /// requires Clear.
        /// </summary>
        public Int32 SecretDataType
        {
            get
            {
                return FSecretDataType;
            }

            set
            {
                SetSecretDataType(value);
            }

        }
        /// <summary>
        /// Returns the owned instance itself. Callers change it directly, and SaveToNode writes it
        /// only when its IsSet is true.
        /// </summary>
        public SBKMIPAttributes.TElKMIPTemplateAttribute TemplateAttribute
        {
            get
            {
                return FTemplateAttribute;
            }
        }
    }

    /// <summary>
    /// Response batch item whose base is built with the fixed value 4, carrying one identifier and
    /// an optional template attribute. Both are required or written only when FResultStatus is not
    /// 1.
    /// </summary>
    public class TElKMIPRekeyResponse : TElKMIPResponseBatchItem
    {
        /// <summary>
        /// An empty string means unset. It is the value after Clear and the constructor's default.
        /// </summary>
        protected internal String FUniqueIdentifier;

        protected internal SBKMIPAttributes.TElKMIPTemplateAttribute FTemplateAttribute;

        /// <summary>
        /// Empties the identifier and the template attribute in place. LoadFromNode runs this
        /// first, so fields absent from the parsed node do not keep older values.
        /// </summary>
        protected internal override void Clear()
        {
            base.Clear();
            FUniqueIdentifier = "";
            FTemplateAttribute.Clear();
        }

        /// <summary>
        /// The identifier is stored without checks. The template attribute is always created here,
        /// because Clear, Assign and Destroy all use it without testing for null.
        /// </summary>
        public TElKMIPRekeyResponse(Int32 ResultStatus, String UniqueIdentifier = "", byte[] UniqueID = null) : base(4, ResultStatus, UniqueID)
        {
            FUniqueIdentifier = UniqueIdentifier;
            FTemplateAttribute = new SBKMIPAttributes.TElKMIPTemplateAttribute();
        }

        /// <summary>
        /// The owned template attribute goes through a temporary because FreeAndNil takes a ref
        /// object; it is released before base.Destroy runs.
        /// </summary>
        public override void Destroy()
        {
            object tempObj = FTemplateAttribute;
            SBUtils.__Global.FreeAndNil(ref tempObj);
            FTemplateAttribute = ((SBKMIPAttributes.TElKMIPTemplateAttribute)(tempObj));
            base.Destroy();
        }

        /// <summary>
        /// A result status of 1 needs nothing beyond the base. For any other status the identifier
        /// must be non-empty: status 1 with "" passes, another status with "" fails.
        /// </summary>
        public override bool IsSet()
        {
            bool result = base.IsSet() && ((FResultStatus != 1) ? FUniqueIdentifier != "" : true);
            return result;
        }

        public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
        {
            // Checked first, so SaveToNode throws before writing anything to ANode.
            if (!IsSet())
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
            }

            base.SaveToNode(ANode);
            // With status 1 no payload node is written at all, even when an identifier or template
            // attribute is present.
            if (FResultStatus != 1)
            {
                Int32 V = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
                ANode[V].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, FUniqueIdentifier));
                // The template attribute is optional. It fills the child created by
                // AddChildNode(null), using default mode.
                if (FTemplateAttribute.IsSet())
                {
                    FTemplateAttribute.SaveToNode(ANode[V][ANode[V].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatDefault);
                }
            }
        }

        /// <summary>
        /// Same reading pattern as the request. A repeated identifier or template attribute is
        /// reported, and if ParsingError returns, the later node wins.
        /// </summary>
        public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
        {
            Int32 C;
            Int32 I;
            Int32 i;
            bool WasUID;
            bool WasTAtt;
            if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
            {
                Clear();
                i = BaseLoadFromNode(ANode, true);
                // There is no else branch, so a missing payload is not reported here. Only the
                // IsSet check below can flag it, and only when the status is not 1.
                if (i > -1)
                {
                    SBKMIPEncodingCommon.TElKMIPNode V;
                    V = ANode[i];
                    WasUID = false;
                    WasTAtt = false;
                    C = V.ChildNodesCount - 1;
                    for (int i_ = 0; i_ <= C; i_++)
                    {
                        I = i_;
                        if (SBUtils.__Global.CompareContent(V[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
                        {
                            // Unique Identifier
                            if (WasUID)
                            {
                                SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                WasUID = true;
                            }

                            // Overwrites any earlier identifier, so after a reported duplicate the
                            // last value read remains.
                            FUniqueIdentifier = V[I].ValueAsString;
                        }
                        else if (SBUtils.__Global.CompareContent(V[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
                        {
                            // Template Attribute
                            if (WasTAtt)
                            {
                                SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                WasTAtt = true;
                            }

                            // Loader exceptions are converted into a code 5 ParsingError instead
                            // of ending the load.
                            try
                            {
                                FTemplateAttribute.LoadFromNode(V[I]);
                            }
                            catch (Exception )
                            {
                                SBKMIPCommon.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                        }
                        else
                        {
                            // Unknown
                            SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        }
                    }
                }

                // For example, a status other than 1 with no identifier node leaves
                // FUniqueIdentifier as "" and fails here. A status 1 item without a payload
                // passes.
                if (!IsSet())
                {
                    SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
            }
            else
            {
                SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
        }

        /// <summary>
        /// Throws for a source of the wrong type before base.Assign, leaving this item unchanged.
        /// The template attribute is copied into this item's own instance.
        /// </summary>
        public override void Assign(TElKMIPResponseBatchItem Source)
        {
            if (!(Source is TElKMIPRekeyResponse))
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
            }

            base.Assign(Source);
            FUniqueIdentifier = ((TElKMIPRekeyResponse)(Source)).UniqueIdentifier;
            FTemplateAttribute.Assign(((TElKMIPRekeyResponse)(Source)).TemplateAttribute);
        }

        /// <summary>
        /// The setter does no checks. Setting "" makes IsSet false whenever FResultStatus is not 1,
        /// and SaveToNode then throws.
        /// </summary>
        public String UniqueIdentifier
        {
            get
            {
                return FUniqueIdentifier;
            }

            set
            {
                FUniqueIdentifier = value;
            }

        }
        /// <summary>
        /// Exposes the owned instance for in-place changes. It is written only when its IsSet is
        /// true.
        /// </summary>
        public SBKMIPAttributes.TElKMIPTemplateAttribute TemplateAttribute
        {
            get
            {
                return FTemplateAttribute;
            }
        }
    }

    /// <summary>
    /// Response batch item whose base is built with the fixed value 29, carrying separate
    /// identifiers and template attributes for a private and a public key. Both identifiers are
    /// mandatory unless FResultStatus is 1.
    /// </summary>
    public class TElKMIPRekeyKeyPairResponse : TElKMIPResponseBatchItem
    {
        protected internal String FPrivateKeyUniqueIdentifier;

        protected internal String FPublicKeyUniqueIdentifier;

        /// <summary>
        /// Owned, written in private mode. Both template attributes are created in the constructor
        /// and freed in Destroy.
        /// </summary>
        protected internal SBKMIPAttributes.TElKMIPTemplateAttribute FPrivateKeyTemplateAttribute;

        protected internal SBKMIPAttributes.TElKMIPTemplateAttribute FPublicKeyTemplateAttribute;

        /// <summary>
        /// Resets both identifiers to "" and empties both template attributes in place before a
        /// load.
        /// </summary>
        protected internal override void Clear()
        {
            base.Clear();
            FPrivateKeyUniqueIdentifier = "";
            FPublicKeyUniqueIdentifier = "";
            FPrivateKeyTemplateAttribute.Clear();
            FPublicKeyTemplateAttribute.Clear();
        }

        /// <summary>
        /// Both identifiers default to "" and are stored unchecked, so IsSet fails for any status
        /// other than 1 until both are filled.
        /// </summary>
        public TElKMIPRekeyKeyPairResponse(Int32 ResultStatus, String PrivateKeyUniqueIdentifier = "", String PublicKeyUniqueIdentifier = "", byte[] UniqueID = null) : base(29, ResultStatus, UniqueID)
        {
            FPrivateKeyUniqueIdentifier = PrivateKeyUniqueIdentifier;
            FPublicKeyUniqueIdentifier = PublicKeyUniqueIdentifier;
            FPrivateKeyTemplateAttribute = new SBKMIPAttributes.TElKMIPTemplateAttribute();
            FPublicKeyTemplateAttribute = new SBKMIPAttributes.TElKMIPTemplateAttribute();
        }

        /// <summary>
        /// Releases the private and then the public template attribute through a temporary each,
        /// before base.Destroy.
        /// </summary>
        public override void Destroy()
        {
            object tempObj = FPrivateKeyTemplateAttribute;
            SBUtils.__Global.FreeAndNil(ref tempObj);
            FPrivateKeyTemplateAttribute = ((SBKMIPAttributes.TElKMIPTemplateAttribute)(tempObj));
            tempObj = FPublicKeyTemplateAttribute;
            SBUtils.__Global.FreeAndNil(ref tempObj);
            FPublicKeyTemplateAttribute = ((SBKMIPAttributes.TElKMIPTemplateAttribute)(tempObj));
            base.Destroy();
        }

        /// <summary>
        /// For a status other than 1 both identifiers must be non-empty. For example, a private
        /// identifier with a public identifier of "" fails; with status 1 both may be empty.
        /// </summary>
        public override bool IsSet()
        {
            bool result = base.IsSet() && ((FResultStatus != 1) ? (FPrivateKeyUniqueIdentifier != "" && FPublicKeyUniqueIdentifier != "") : true);
            return result;
        }

        public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
        {
            if (!IsSet())
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
            }

            base.SaveToNode(ANode);
            // The payload order is fixed: private identifier, public identifier, then the private
            // template attribute in private mode and the public one in public mode. Each template
            // attribute is added only when its IsSet is true.
            if (FResultStatus != 1)
            {
                Int32 V = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
                ANode[V].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY_UNIQUE_IDENTIFIER, 7, FPrivateKeyUniqueIdentifier));
                ANode[V].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_KEY_UNIQUE_IDENTIFIER, 7, FPublicKeyUniqueIdentifier));
                if (FPrivateKeyTemplateAttribute.IsSet())
                {
                    FPrivateKeyTemplateAttribute.SaveToNode(ANode[V][ANode[V].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatPrivate);
                }

                if (FPublicKeyTemplateAttribute.IsSet())
                {
                    FPublicKeyTemplateAttribute.SaveToNode(ANode[V][ANode[V].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatPublic);
                }
            }
        }

        /// <summary>
        /// Tracks four single-valued fields with separate flags. Private and public nodes are told
        /// apart only by tag, so their order in the payload does not matter.
        /// </summary>
        public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
        {
            Int32 C;
            Int32 I;
            Int32 i;
            bool WasPrUID;
            bool WasPbUID;
            bool WasPrTAtt;
            bool WasPbTAtt;
            if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
            {
                Clear();
                i = BaseLoadFromNode(ANode, true);
                if (i > -1)
                {
                    SBKMIPEncodingCommon.TElKMIPNode V;
                    V = ANode[i];
                    WasPrUID = false;
                    WasPbUID = false;
                    WasPrTAtt = false;
                    WasPbTAtt = false;
                    C = V.ChildNodesCount - 1;
                    for (int i_ = 0; i_ <= C; i_++)
                    {
                        I = i_;
                        if (SBUtils.__Global.CompareContent(V[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY_UNIQUE_IDENTIFIER))
                        {
                            // Private Key Unique Identifier
                            if (WasPrUID)
                            {
                                SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                WasPrUID = true;
                            }

                            // After a reported duplicate, the last private identifier read is
                            // kept.
                            FPrivateKeyUniqueIdentifier = V[I].ValueAsString;
                        }
                        else if (SBUtils.__Global.CompareContent(V[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_KEY_UNIQUE_IDENTIFIER))
                        {
                            // Public Key Unique Identifier
                            if (WasPbUID)
                            {
                                SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                WasPbUID = true;
                            }

                            FPublicKeyUniqueIdentifier = V[I].ValueAsString;
                        }
                        else if (SBUtils.__Global.CompareContent(V[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY_TEMPLATE_ATTRIBUTE))
                        {
                            // Private Key Template Attribute
                            if (WasPrTAtt)
                            {
                                SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                WasPrTAtt = true;
                            }

                            try
                            {
                                // A failure in either template loader becomes a code 5
                                // ParsingError, and the other fields go on loading.
                                FPrivateKeyTemplateAttribute.LoadFromNode(V[I]);
                            }
                            catch (Exception )
                            {
                                SBKMIPCommon.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                        }
                        else if (SBUtils.__Global.CompareContent(V[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_KEY_TEMPLATE_ATTRIBUTE))
                        {
                            // Public Key Template Attribute
                            if (WasPbTAtt)
                            {
                                SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                WasPbTAtt = true;
                            }

                            try
                            {
                                FPublicKeyTemplateAttribute.LoadFromNode(V[I]);
                            }
                            catch (Exception )
                            {
                                SBKMIPCommon.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                        }
                        else
                        {
                            // Unknown
                            SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        }
                    }
                }

                // A missing payload or a missing identifier surfaces only here, and only when the
                // status is not 1.
                if (!IsSet())
                {
                    SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
            }
            else
            {
                SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
        }

        /// <summary>
        /// Checks the type before base.Assign. Both template attributes are copied into this item's
        /// own instances, never shared with the source.
        /// </summary>
        public override void Assign(TElKMIPResponseBatchItem Source)
        {
            if (!(Source is TElKMIPRekeyKeyPairResponse))
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
            }

            base.Assign(Source);
            FPrivateKeyUniqueIdentifier = ((TElKMIPRekeyKeyPairResponse)(Source)).PrivateKeyUniqueIdentifier;
            FPublicKeyUniqueIdentifier = ((TElKMIPRekeyKeyPairResponse)(Source)).PublicKeyUniqueIdentifier;
            FPrivateKeyTemplateAttribute.Assign(((TElKMIPRekeyKeyPairResponse)(Source)).PrivateKeyTemplateAttribute);
            FPublicKeyTemplateAttribute.Assign(((TElKMIPRekeyKeyPairResponse)(Source)).PublicKeyTemplateAttribute);
        }

        /// <summary>
        /// Unvalidated setter. An empty value makes IsSet false for any status other than 1.
        /// </summary>
        public String PrivateKeyUniqueIdentifier
        {
            get
            {
                return FPrivateKeyUniqueIdentifier;
            }

            set
            {
                FPrivateKeyUniqueIdentifier = value;
            }

        }
        public String PublicKeyUniqueIdentifier
        {
            get
            {
                return FPublicKeyUniqueIdentifier;
            }

            set
            {
                FPublicKeyUniqueIdentifier = value;
            }

        }
        /// <summary>
        /// Owned instance, written in private mode. It is changed in place, never replaced.
        /// </summary>
        public SBKMIPAttributes.TElKMIPTemplateAttribute PrivateKeyTemplateAttribute
        {
            get
            {
                return FPrivateKeyTemplateAttribute;
            }
        }

        public SBKMIPAttributes.TElKMIPTemplateAttribute PublicKeyTemplateAttribute
        {
            get
            {
                return FPublicKeyTemplateAttribute;
            }
        }
    }

    /// <summary>
    /// Response batch item built like the Rekey response, with the fixed base value 5: one
    /// identifier that is required unless FResultStatus is 1, plus an optional template attribute.
    /// </summary>
    public class TElKMIPDeriveKeyResponse : TElKMIPResponseBatchItem
    {
        protected internal String FUniqueIdentifier;

        protected internal SBKMIPAttributes.TElKMIPTemplateAttribute FTemplateAttribute;

        protected internal override void Clear()
        {
            base.Clear();
            FUniqueIdentifier = "";
            FTemplateAttribute.Clear();
        }

        /// <summary>
        /// The identifier defaults to "" and is not checked. The template attribute is always
        /// created because the other members use it without null tests.
        /// </summary>
        public TElKMIPDeriveKeyResponse(Int32 ResultStatus, String UniqueIdentifier = "", byte[] UniqueID = null) : base(5, ResultStatus, UniqueID)
        {
            FUniqueIdentifier = UniqueIdentifier;
            FTemplateAttribute = new SBKMIPAttributes.TElKMIPTemplateAttribute();
        }

        /// <summary>
        /// The template attribute goes through a temporary for FreeAndNil and is released before
        /// base.Destroy.
        /// </summary>
        public override void Destroy()
        {
            object tempObj = FTemplateAttribute;
            SBUtils.__Global.FreeAndNil(ref tempObj);
            FTemplateAttribute = ((SBKMIPAttributes.TElKMIPTemplateAttribute)(tempObj));
            base.Destroy();
        }

        /// <summary>
        /// For example, a status other than 1 needs a non-empty identifier, while status 1 accepts
        /// "".
        /// </summary>
        public override bool IsSet()
        {
            bool result = base.IsSet() && ((FResultStatus != 1) ? FUniqueIdentifier != "" : true);
            return result;
        }

        public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
        {
            if (!IsSet())
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
            }

            base.SaveToNode(ANode);
            // When the status is 1, nothing is written beyond the base fields.
            if (FResultStatus != 1)
            {
                Int32 V = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
                ANode[V].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, FUniqueIdentifier));
                if (FTemplateAttribute.IsSet())
                {
                    FTemplateAttribute.SaveToNode(ANode[V][ANode[V].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatDefault);
                }
            }
        }

        public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
        {
            Int32 C;
            Int32 I;
            Int32 i;
            bool WasUID;
            bool WasTAtt;
            if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
            {
                // Cleared first, so an identifier or template attribute missing from the node does
                // not survive from an earlier state.
                Clear();
                i = BaseLoadFromNode(ANode, true);
                // A missing payload is not reported in this branch and is caught only by the IsSet
                // check below.
                if (i > -1)
                {
                    SBKMIPEncodingCommon.TElKMIPNode V;
                    V = ANode[i];
                    WasUID = false;
                    WasTAtt = false;
                    C = V.ChildNodesCount - 1;
                    for (int i_ = 0; i_ <= C; i_++)
                    {
                        I = i_;
                        if (SBUtils.__Global.CompareContent(V[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
                        {
                            // Unique Identifier
                            if (WasUID)
                            {
                                SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                WasUID = true;
                            }

                            // The last identifier read wins if ParsingError returns after a
                            // duplicate.
                            FUniqueIdentifier = V[I].ValueAsString;
                        }
                        else if (SBUtils.__Global.CompareContent(V[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
                        {
                            // Template Attribute
                            if (WasTAtt)
                            {
                                SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                WasTAtt = true;
                            }

                            try
                            {
                                FTemplateAttribute.LoadFromNode(V[I]);
                            }
                            catch (Exception )
                            {
                                SBKMIPCommon.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                        }
                        else
                        {
                            // Unknown
                            SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        }
                    }
                }

                // Rejects a status other than 1 that arrived without an identifier.
                if (!IsSet())
                {
                    SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
            }
            else
            {
                SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
        }

        /// <summary>
        /// Throws on a wrong source type before changing anything, then copies the identifier and
        /// fills the template attribute in place.
        /// </summary>
        public override void Assign(TElKMIPResponseBatchItem Source)
        {
            if (!(Source is TElKMIPDeriveKeyResponse))
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
            }

            base.Assign(Source);
            FUniqueIdentifier = ((TElKMIPDeriveKeyResponse)(Source)).UniqueIdentifier;
            FTemplateAttribute.Assign(((TElKMIPDeriveKeyResponse)(Source)).TemplateAttribute);
        }

        public String UniqueIdentifier
        {
            get
            {
                return FUniqueIdentifier;
            }

            set
            {
                FUniqueIdentifier = value;
            }

        }
        /// <summary>
        /// Returns the owned instance. Changes made through it appear in the next SaveToNode when
        /// its IsSet is true.
        /// </summary>
        public SBKMIPAttributes.TElKMIPTemplateAttribute TemplateAttribute
        {
            get
            {
                return FTemplateAttribute;
            }
        }
    }
}
