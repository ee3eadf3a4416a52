/*
 * Holds three KMIP response batch items, each of which keeps its payload fields, checks them with
 * IsSet, writes them into a KMIP node tree with SaveToNode and reads them back with LoadFromNode.
 * Saving refuses an item that IsSet rejects, lets the base class write its part first, and adds a
 * response payload child only when FResultStatus is not 1. Loading clears the item, lets
 * BaseLoadFromNode locate the payload child, walks that child's children by tag and routes every
 * problem through ParsingError along with LiberalMode and the FLoadResult and FLoadErrorMessage
 * fields. Assign copies the fields of another item of the same class after the base fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SBUtils;

namespace SBKMIPOperations
{
    /// <summary>
    /// Payload of a MAC verify response: an identifier string, a validity indicator kept in the
    /// range 1 to 3 once set, and an optional correlation byte array.
    /// </summary>
    public class TElKMIPMACVerifyResponse : TElKMIPResponseBatchItem
    {
        protected internal string FUniqueIdentifier;
        /// <summary>
        /// Stays 0 until a value is set or loaded; IsSet reads 0 as missing, so only 1, 2 or 3
        /// count as present.
        /// </summary>
        protected internal int FValidityIndicator;
        /// <summary>
        /// Not null after construction or Clear; SaveToNode writes it only when it holds at least
        /// one byte.
        /// </summary>
        protected internal byte[] FCorrelationValue;

        /// <summary>
        /// Gate for indicator writes through the second constructor and the property: 1, 2 and 3
        /// are stored, while 0 or 4 throws EElKMIPError and leaves the old value in place.
        /// </summary>
        protected internal void SetValidityIndicator(int Value)
        {
            if ((Value >= 1) && (Value <= 3))
            {
                FValidityIndicator = Value;
            }
            else
            {
                throw new SBKMIPConstants.EElKMIPError("Unknown Validity Indicator");
            }
        } // SetValidityIndicator

        /// <summary>
        /// Used by both the property setter and Assign, so the stored array is always whatever
        /// CloneArray returns for the given one.
        /// </summary>
        protected internal void SetCorrelationValue(byte[] Value)
        {
            FCorrelationValue = SBUtils.__Global.CloneArray(Value);
        } // SetCorrelationValue

        /// <summary>
        /// Resets every payload field to its empty state after the base fields; LoadFromNode calls
        /// it first so values from an earlier load cannot carry over into the new one.
        /// </summary>
        protected internal override void Clear()
        {
            base.Clear();

            FUniqueIdentifier = "";
            FValidityIndicator = 0;
            FCorrelationValue = SBUtils.__Global.EmptyArray();
        } // Clear

        /// <summary>
        /// Leaves the payload empty, so with FResultStatus 1 IsSet depends only on the base check,
        /// and otherwise it stays false until identifier and indicator are filled.
        /// </summary>
        public TElKMIPMACVerifyResponse(int ResultStatus, byte[] UniqueID = null) :
            base(36, ResultStatus, UniqueID)
        {
            FUniqueIdentifier = "";
            FValidityIndicator = 0;
            FCorrelationValue = SBUtils.__Global.EmptyArray();
        } // TElKMIPMACVerifyResponse.Create

        /// <summary>
        /// Runs the first constructor, then stores the identifier and routes the indicator through
        /// SetValidityIndicator, so an indicator of 0 here throws instead of building an item that
        /// IsSet would reject.
        /// </summary>
        public TElKMIPMACVerifyResponse(int ResultStatus, string UniqueIdentifier, int ValidityIndicator, byte[] UniqueID = null) :
             this(ResultStatus, UniqueID)
        {
            FUniqueIdentifier = UniqueIdentifier;
            SetValidityIndicator(ValidityIndicator);
        } // TElKMIPMACVerifyResponse.Create

        /// <summary>
        /// Combines the base check with a payload check that applies only when FResultStatus is not
        /// 1. Example: status 0, identifier "abc", indicator 2 gives true if the base agrees; the
        /// same with indicator 0 gives false; status 1 ignores both fields. The correlation value
        /// never affects the result.
        /// </summary>
        public override bool IsSet()
        {
            bool result = base.IsSet() && (FResultStatus != 1 ? FUniqueIdentifier != "" && FValidityIndicator > 0 : true);

            return result;
        } // TElKMIPMACVerifyResponse.IsSet

        public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
        {
            int postIndex;
            // Checked before anything is written, so a rejected item leaves ANode untouched.
            if (!IsSet())
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
            }

            // Base fields go in before the payload, so the payload child follows them in ANode.
            base.SaveToNode(ANode);

            if (FResultStatus != 1)
            {
                // postIndex is the position AddChildNode reports for the new payload node; it is
                // used below to reach that node and append the fields in the order identifier,
                // indicator, correlation value.
                postIndex = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
                ANode[postIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER,
                    7, FUniqueIdentifier));
                ANode[postIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDITY_INDICATOR,
                    5, FValidityIndicator));                
                // A null or empty correlation value is left out rather than written as an empty
                // field.
                if ((FCorrelationValue != null) && (FCorrelationValue.Length > 0))
                {
                    ANode[postIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE,
                        8, FCorrelationValue));
                }
            }
        } // SaveToNode

        /// <summary>
        /// Reads a batch item node into this object. LiberalMode and the load result fields are
        /// handed to ParsingError for each problem found, so whether loading goes on after a report
        /// depends on that helper.
        /// </summary>
        public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
        {
            int I, startIndex = -1;
            // Check tags
            bool fSetUniqueIdentifier, fSetValidityIndicator, fSetCorrelationValue;

            fSetUniqueIdentifier = false;
            fSetValidityIndicator = false;
            fSetCorrelationValue = false;

            // Only a batch item tag is accepted; any other node is reported once as a wrong tag
            // and none of its content is read.
            if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
            {
                Clear();

                // A result above -1 is taken as the index of the payload child; otherwise no
                // payload field is read and only the IsSet check below runs.
                startIndex = BaseLoadFromNode(ANode, true);
                if (startIndex > -1)
                {
                    SBKMIPEncodingCommon.TElKMIPNode rIntNode = ANode[startIndex];
                    for (I = 0; I < rIntNode.ChildNodesCount; I++)
                    {
                        if (SBUtils.__Global.CompareContent(rIntNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
                        {
                            // The flags only detect a repeated tag; if ParsingError returns, the
                            // value from the later tag overwrites the earlier one.
                            if (fSetUniqueIdentifier)
                            {
                                SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                fSetUniqueIdentifier = true;
                            }
                            FUniqueIdentifier = rIntNode[I].ValueAsString;
                        }
                        else if (SBUtils.__Global.CompareContent(rIntNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDITY_INDICATOR))
                        {
                            if (fSetValidityIndicator)
                            {
                                SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                fSetValidityIndicator = true;
                            }
                            // The raw integer is stored before its range check, so an out-of-range
                            // value stays in the field when ParsingError returns, whereas
                            // SetValidityIndicator throws instead.
                            FValidityIndicator = rIntNode[I].ValueAsInteger;
                            if ((FValidityIndicator < 1) || (FValidityIndicator > 3))
                            {
                                SBKMIPCommon.__Global.ParsingError(4,
                                    "Unknown Validity Indicator", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                        }
                        else if (SBUtils.__Global.CompareContent(rIntNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE))
                        {
                            if (fSetCorrelationValue)
                            {
                                SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                fSetCorrelationValue = true;
                            }
                            // Taken straight from the node, not through SetCorrelationValue.
                            FCorrelationValue = rIntNode[I].ValueAsByteArray;
                        }
                        else
                        {
                            // Any tag other than the three above is reported, and the loop
                            // continues with the next child.
                            SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        }
                    }
                }

                // Runs even when no payload child was found, so a missing identifier or indicator
                // with FResultStatus other than 1 is reported here.
                if (!IsSet())
                {
                    SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
            }
            else
            {
                SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
        } // LoadFromNode

        public override void Assign(TElKMIPResponseBatchItem Source)
        {
            // The type test comes first so the as casts below cannot yield null for a different
            // response class.
            if (!(Source is TElKMIPMACVerifyResponse))
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
            }

            base.Assign(Source);

            FUniqueIdentifier = (Source as TElKMIPMACVerifyResponse).UniqueIdentifier;
            // The correlation value goes through SetCorrelationValue, the same path the property
            // setter uses.
            SetCorrelationValue((Source as TElKMIPMACVerifyResponse).CorrelationValue);
            // The indicator is written into the field directly, so no range check runs here.
            FValidityIndicator = (Source as TElKMIPMACVerifyResponse).ValidityIndicator;
        } // Assign

        public string UniqueIdentifier {
            get { return FUniqueIdentifier; }
            set { FUniqueIdentifier = value; }
        } // UniqueIdentifier

        /// <summary>
        /// Reads return the field as is, including 0 before anything is set; writes go through the
        /// 1 to 3 check.
        /// </summary>
        public int ValidityIndicator {
            get { return FValidityIndicator; }
            set { SetValidityIndicator(value); }
        } // ValidityIndicator

        /// <summary>
        /// The getter returns the stored array reference, so changes made to it by a caller affect
        /// what SaveToNode writes.
        /// </summary>
        public byte[] CorrelationValue {
            get { return FCorrelationValue; }
            set { SetCorrelationValue(value); }
        } // CorrelationValue
    }


    /// <summary>
    /// Payload of a split-key creation response: a list of identifiers, at least one of which is
    /// required when FResultStatus is not 1, and an optional template attribute. Both members are
    /// created in the constructor, owned by the item and released in Destroy.
    /// </summary>
    public class TElKMIPCreateSplitKeyResponse : TElKMIPResponseBatchItem
    {
        protected internal SBKMIPAttributes.TElKMIPTemplateAttribute FTemplateAttribute;
        protected internal SBStringList.TElStringList FUniqueIdentifiers;

        /// <summary>
        /// Backs the UniqueIdentifiers indexer; an Index equal to or above the count throws
        /// EElKMIPError. Example: with two identifiers, Index 1 returns the second and Index 2
        /// throws.
        /// </summary>
        protected internal string GetUniqueIdentifiers(int Index)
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
        } // GetUniqueIdentifiers

        protected internal int GetUniqueIdentifiersCount()
        {
            int result = FUniqueIdentifiers.Count;

            return result;
        } // GetUniqueIdentifiersCount  

        /// <summary>
        /// Empties the list and the template attribute in place instead of replacing them, so a
        /// reference obtained from TemplateAttribute still points at this item's template.
        /// </summary>
        protected internal override void Clear()
        {
            base.Clear();

            FUniqueIdentifiers.Clear();
            FTemplateAttribute.Clear();
        } // Clear

        public TElKMIPCreateSplitKeyResponse(int ResultStatus, byte[] UniqueID = null) : base(40,
            ResultStatus, UniqueID)
        {
            FUniqueIdentifiers = new SBStringList.TElStringList();
            FTemplateAttribute = new SBKMIPAttributes.TElKMIPTemplateAttribute();
        } // TElKMIPCreateSplitKeyResponse.Create

        /// <summary>
        /// FreeAndNil takes its argument as an object by ref, so each field passes through
        /// tmpObject and is cast back to receive what FreeAndNil leaves there. The template
        /// attribute is released before the list, and both before the base.
        /// </summary>
        public override void Destroy()
        {
            object tmpObject = FTemplateAttribute;
            SBUtils.__Global.FreeAndNil(ref tmpObject);
            FTemplateAttribute = (SBKMIPAttributes.TElKMIPTemplateAttribute)tmpObject;
            tmpObject = FUniqueIdentifiers;
            SBUtils.__Global.FreeAndNil(ref tmpObject);
            FUniqueIdentifiers = (SBStringList.TElStringList)tmpObject;

            base.Destroy();
        } // TElKMIPCreateSplitKeyResponse.Destroy

        /// <summary>
        /// Example: status 0 with an empty list gives false; after one AddUniqueIdentifier call it
        /// gives whatever base.IsSet returns. The template attribute plays no part.
        /// </summary>
        public override bool IsSet()
        {
            bool result = base.IsSet() && (FResultStatus != 1 ? (FUniqueIdentifiers.Count > 0) : true);

            return result;
        } // TElKMIPCreateSplitKeyResponse.IsSet

        public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
        {
            int I, postIndex;

            if (!IsSet())
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
            }

            base.SaveToNode(ANode);

            if (FResultStatus != 1)
            {
                postIndex = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
                // One identifier child per list entry, in list order, so LoadFromNode rebuilds the
                // list in the same order.
                for (I = 0; I < FUniqueIdentifiers.Count; I++)
                {
                    ANode[postIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER,
                        7, FUniqueIdentifiers[I]));
                }

                // An unset template attribute is left out entirely.
                if (FTemplateAttribute.IsSet())
                {
                    // A new child slot is added to the payload, and the index AddChildNode returns
                    // selects it as the target for the template attribute's own SaveToNode.
                    FTemplateAttribute.SaveToNode(ANode[postIndex][ANode[postIndex].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatDefault);
                }
            }
        } // SaveToNode

        /// <summary>
        /// Same load pattern as the MAC verify response, but identifier tags may appear any number
        /// of times and only the template attribute is checked for repeats.
        /// </summary>
        public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
        {
            int I, startIndex = -1;
            bool fSetTemplateAttribute;

            fSetTemplateAttribute = false;

            if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
            {
                Clear();

                startIndex = BaseLoadFromNode(ANode, true);
                if (startIndex > -1)
                {
                    SBKMIPEncodingCommon.TElKMIPNode rIntNode = ANode[startIndex];
                    for (I = 0; I < rIntNode.ChildNodesCount; I++)
                    {
                        if (SBUtils.__Global.CompareContent(rIntNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
                        {
                            // No duplicate flag here: each identifier tag is appended in document
                            // order through AddUniqueIdentifier.
                            AddUniqueIdentifier(rIntNode[I].ValueAsString);
                        }
                        else if (SBUtils.__Global.CompareContent(rIntNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
                        {
                            if (fSetTemplateAttribute)
                            {
                                SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                fSetTemplateAttribute = true;
                            }

                            // Any exception from the nested load becomes a ParsingError report, so
                            // one bad template does not end the loop over the remaining children.
                            try
                            {
                                FTemplateAttribute.LoadFromNode(rIntNode[I]);
                            }
                            catch (Exception)
                            {
                                SBKMIPCommon.__Global.ParsingError(5,
                                    "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                        }
                        else
                        {
                            SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        }
                    }
                }

                // Here an empty identifier list with FResultStatus other than 1 is reported.
                if (!IsSet())
                {
                    SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
            }
            else
            {
                SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
        } // LoadFromNode

        public override void Assign(TElKMIPResponseBatchItem Source)
        {
            if (!(Source is TElKMIPCreateSplitKeyResponse))
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
            }

            base.Assign(Source);

            // The list and the template are filled through their own Assign calls, so this item
            // keeps its own instances rather than taking the source's.
            FUniqueIdentifiers.Assign((Source as TElKMIPCreateSplitKeyResponse).FUniqueIdentifiers);
            FTemplateAttribute.Assign((Source as TElKMIPCreateSplitKeyResponse).TemplateAttribute);
        } // Assign

        public void RemoveUniqueIdentifier(int Index)
        {
            FUniqueIdentifiers.RemoveAt(Index);
        } // RemoveUniqueIdentifier

        /// <summary>
        /// Returns the position the list reports for the new entry; LoadFromNode uses this method
        /// too, so loaded and hand-added identifiers share one list.
        /// </summary>
        public int AddUniqueIdentifier(string UniqueIdentifier)
        {
            int result = FUniqueIdentifiers.Add(UniqueIdentifier);

            return result;
        } // AddUniqueIdentifier

        public void ClearUniqueIdentifiers()
        {
            FUniqueIdentifiers.Clear();
        } // ClearUniqueIdentifiers

        /// <summary>
        /// IndexerName makes the indexer appear as UniqueIdentifiers to other .NET languages; in C#
        /// it is used as item[Index].
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("UniqueIdentifiers")]
        public string this[int Index] {
            get { return GetUniqueIdentifiers(Index); }
        } // UniqueIdentifiers

        public int UniqueIdentifiersCount {
            get { return GetUniqueIdentifiersCount(); }
        } // UniqueIdentifiersCount

        /// <summary>
        /// Get-only: callers edit the owned template in place, and SaveToNode writes it if it is
        /// set.
        /// </summary>
        public SBKMIPAttributes.TElKMIPTemplateAttribute TemplateAttribute {
            get { return FTemplateAttribute; }
        } // TemplateAttribute
    }


    /// <summary>
    /// Payload of a split-key join response: a single identifier, required when FResultStatus is
    /// not 1, plus an optional template attribute owned by the item.
    /// </summary>
    public class TElKMIPJoinSplitKeyResponse : TElKMIPResponseBatchItem
    {
        protected internal string FUniqueIdentifier;
        protected internal SBKMIPAttributes.TElKMIPTemplateAttribute FTemplateAttribute;

        protected internal override void Clear()
        {
            base.Clear();

            FUniqueIdentifier = "";
            FTemplateAttribute.Clear();
        } // Clear

        /// <summary>
        /// UniqueIdentifier defaults to an empty string, which IsSet counts as missing unless
        /// FResultStatus is 1.
        /// </summary>
        public TElKMIPJoinSplitKeyResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base(41,
            ResultStatus, UniqueID)
        {
            FUniqueIdentifier = UniqueIdentifier;
            FTemplateAttribute = new SBKMIPAttributes.TElKMIPTemplateAttribute();
        } // TElKMIPJoinSplitKeyResponse.Create

        /// <summary>
        /// Only the template attribute is owned here; it goes through tmpObject because FreeAndNil
        /// takes an object by ref.
        /// </summary>
        public override void Destroy()
        {
            object tmpObject = FTemplateAttribute;
            SBUtils.__Global.FreeAndNil(ref tmpObject);
            FTemplateAttribute = (SBKMIPAttributes.TElKMIPTemplateAttribute)tmpObject;

            base.Destroy();
        } // TElKMIPJoinSplitKeyResponse.Destroy

        public override bool IsSet()
        {
            // Example: status 0 with identifier "abc" passes when the base check does; status 0
            // with "" fails; status 1 ignores the identifier.
            bool result = base.IsSet() && (FResultStatus != 1 ? FUniqueIdentifier != "" : true);

            return result;
        } // TElKMIPJoinSplitKeyResponse.IsSet

        public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
        {
            int postIndex;
            if (!IsSet())
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
            }

            base.SaveToNode(ANode);

            if (FResultStatus != 1)
            {
                postIndex = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
                // Unlike the split-key creation response, exactly one identifier child is written.
                ANode[postIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER,
                    7, FUniqueIdentifier));

                if (FTemplateAttribute.IsSet())
                {
                    // Same slot mechanism as in TElKMIPCreateSplitKeyResponse: the added child's
                    // index picks the node the template attribute writes into.
                    FTemplateAttribute.SaveToNode(ANode[postIndex][ANode[postIndex].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatDefault);
                }
            }
        } // SaveToNode

        public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
        {
            int I, startIndex = -1;
            bool fSetUniqueIdentifier, fSetTemplateAttribute;

            fSetUniqueIdentifier = false;
            fSetTemplateAttribute = false;

            if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
            {
                Clear();

                startIndex = BaseLoadFromNode(ANode, true);
                if (startIndex > -1)
                {
                    SBKMIPEncodingCommon.TElKMIPNode rIntNode = ANode[startIndex];
                    for (I = 0; I < rIntNode.ChildNodesCount; I++)
                    {
                        if (SBUtils.__Global.CompareContent(rIntNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
                        {
                            if (fSetUniqueIdentifier)
                            {
                                SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                fSetUniqueIdentifier = true;
                            }
                            // If ParsingError returns on a repeat, the last identifier tag wins.
                            FUniqueIdentifier = rIntNode[I].ValueAsString;
                        }
                        else if (SBUtils.__Global.CompareContent(rIntNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
                        {
                            if (fSetTemplateAttribute)
                            {
                                SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            else
                            {
                                fSetTemplateAttribute = true;
                            }

                            try
                            {
                                // Exceptions from the nested load become a ParsingError report,
                                // and the loop goes on with the next child.
                                FTemplateAttribute.LoadFromNode(rIntNode[I]);
                            }
                            catch (Exception)
                            {
                                SBKMIPCommon.__Global.ParsingError(5,
                                    "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                        }
                        else
                        {
                            SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        }
                    }
                }

                // An empty identifier with FResultStatus other than 1 is reported here, including
                // when no payload child was found.
                if (!IsSet())
                {
                    SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
            }
            else
            {
                SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
        } // LoadFromNode

        public override void Assign(TElKMIPResponseBatchItem Source)
        {
            if (!(Source is TElKMIPJoinSplitKeyResponse))
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
            }

            base.Assign(Source);

            // The type test above guards the as casts; the identifier string is read through the
            // source property, while the template is filled through its own Assign.
            FUniqueIdentifier = (Source as TElKMIPJoinSplitKeyResponse).UniqueIdentifier;
            FTemplateAttribute.Assign((Source as TElKMIPJoinSplitKeyResponse).TemplateAttribute);
        } // Assign

        /// <summary>
        /// The setter stores any string as given; only IsSet and SaveToNode later judge whether it
        /// is empty.
        /// </summary>
        public string UniqueIdentifier {
            get { return FUniqueIdentifier; }
            set { FUniqueIdentifier = value; }
        } // UniqueIdentifier

        public SBKMIPAttributes.TElKMIPTemplateAttribute TemplateAttribute {
            get { return FTemplateAttribute; }
        } // TemplateAttribute

    }
} // SBKMIPOperations
