/*
 * Five KMIP response batch items extend TElKMIPResponseBatchItem, and each converts its own fields
 * to and from a TElKMIPNode tree. SaveToNode first checks IsSet and lets the base class write its
 * fields. When the result status is not 1, it then adds a response payload node holding the item's
 * own children. LoadFromNode accepts only a batch item tag, calls Clear, finds the payload through
 * BaseLoadFromNode, and walks its children, sending duplicate or unknown tags to ParsingError. It
 * then runs IsSet once more. Assign copies base state and then the fields from an item of the same
 * class.
 */
using System;
using SBUtils;
using SBConstants;
using SBKMIPCommon;
using SBASN1;
using SBKMIPAttributes;
using SBKMIPEncodingCommon;
using SBKMIPConstants;
using static SBKMIPCommon.__Global;
using static SBKMIPEncodingCommon.__Global;

namespace SBKMIPOperations
{


/// <summary>
/// Holds an identifier string and an attribute that this item owns. The item is complete when the
/// status is 1, or when the identifier is non-empty and the attribute is non-null and itself set.
/// </summary>
public class TElKMIPAddAttributeResponse : TElKMIPResponseBatchItem
{
    /// <summary>
    /// An empty string means no identifier, because IsSet compares against "".
    /// </summary>
    protected internal string FUniqueIdentifier;
    /// <summary>
    /// Owned by this item: Clear, Destroy and SetAttribute free it before it is replaced or
    /// dropped.
    /// </summary>
    protected internal TElKMIPAttribute FAttribute;

    /// <summary>
    /// Never keeps the caller's object. It builds a new instance of the matching class through the
    /// factory and copies Value into it with Assign, so the caller still owns Value. A null Value
    /// frees the current attribute and leaves the field null.
    /// </summary>
    protected internal void SetAttribute(TElKMIPAttribute Value)
    {
        TElKMIPAttributeFactory AFactory;
        // If Value is the stored instance itself, the free below would destroy the very object
        // about to be copied, so nothing is done.
        if (Value == FAttribute) return;
        if (FAttribute != null) {
            object TempObj = FAttribute;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FAttribute = (TElKMIPAttribute)TempObj;
        }

        if (Value != null) {
            // The factory is only needed for this one call, and the finally block frees it whether
            // or not the copy succeeds.
            AFactory = new TElKMIPAttributeFactory();
            try {
                // FAttribute already points to the new instance when Assign runs, so an exception
                // from Assign leaves that instance stored and is rethrown to the caller.
                FAttribute = AFactory.CreateInstance(Value);
                FAttribute.Assign(Value);
            } catch (Exception E) {
                throw;
            } finally {
                object TempObj = AFactory;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                AFactory = (TElKMIPAttributeFactory)TempObj;
            }
        }
    }

    /// <summary>
    /// LoadFromNode calls this first, so no identifier or attribute from an earlier load survives
    /// into the new one.
    /// </summary>
    protected internal override void Clear()
    {
        base.Clear();
        FUniqueIdentifier = "";
        if (FAttribute != null) {
            object TempObj = FAttribute;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FAttribute = (TElKMIPAttribute)TempObj;
        }
    }

    /// <summary>
    /// Passes the fixed code 13, the status and UniqueID to the base class. The attribute goes
    /// through SetAttribute, so the object passed in is copied, not taken over.
    /// </summary>
    public TElKMIPAddAttributeResponse(int ResultStatus, string UniqueIdentifier = "", TElKMIPAttribute Attribute = null, 
        byte[] UniqueID = null) : 
        base(13, ResultStatus, UniqueID)
    {
        FUniqueIdentifier = UniqueIdentifier;
        SetAttribute(Attribute);
    }

    /// <summary>
    /// Frees the owned attribute before base cleanup runs.
    /// </summary>
    public override void Destroy()
    {
        if (FAttribute != null) {
            object TempObj = FAttribute;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FAttribute = (TElKMIPAttribute)TempObj;
        }

        base.Destroy();
    }

    /// <summary>
    /// With status 1 only the base check matters. With any other status, for example an identifier
    /// "k1" and no attribute, the result is false.
    /// </summary>
    public override bool IsSet()
    { 
        return base.IsSet() && ((FResultStatus == 1) || 
            ((FUniqueIdentifier != "") && (FAttribute != null) && (FAttribute.IsSet())));
    }

    /// <summary>
    /// Throws EElKMIPError when IsSet fails, which ensures FAttribute is non-null before the
    /// payload is written below.
    /// </summary>
    public override void SaveToNode(TElKMIPNode ANode)
    {
        int PayloadNode;
        if (!IsSet()) {
            throw new EElKMIPError("Invalid Batch Item");
        }
        
        base.SaveToNode(ANode);

        if (FResultStatus != 1) {
            PayloadNode = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RESPONSE_PAYLOAD));
            // The identifier child is added before the attribute child, and this order holds in
            // the output payload.
            ANode[PayloadNode].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, FUniqueIdentifier));
            // AddChildNode(null) adds an empty child and returns its index, and the attribute then
            // writes itself into that child.
            FAttribute.SaveToNode(ANode[PayloadNode][ANode[PayloadNode].AddChildNode(null)], true);
        }
    }

    /// <summary>
    /// A tag other than batch item reports code 5 without clearing earlier state. Every problem
    /// goes to ParsingError along with LiberalMode and the load result fields, so that helper
    /// decides what happens next.
    /// </summary>
    public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
    {
        int i;
        int BaseIndex;
        TElKMIPAttributeFactory AFactory;

        // Each flag records whether its field has been seen yet, so that a second occurrence can
        // be reported as a duplicate.
        bool USatisfied = false;
        bool ASatisfied = false;
        
        if (SBUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM)) {
            Clear();
        
            // A negative index means there is no payload to read. No fields are loaded, and the
            // IsSet check below decides the outcome.
            BaseIndex = BaseLoadFromNode(ANode, true);
            if (BaseIndex > -1) {
                for (i = 0; i <= ANode[BaseIndex].ChildNodesCount - 1; i++) {
                    if (SBUtils.__Global.CompareContent(ANode[BaseIndex][i].TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER)) {
                        if (USatisfied) {
                            ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        } else {
                            USatisfied = true;
                        }

                        // A duplicate identifier is still stored after the error is reported, so
                        // the last one in the node wins.
                        FUniqueIdentifier = ANode[BaseIndex][i].ValueAsString;
                    } else if (SBUtils.__Global.CompareContent(ANode[BaseIndex][i].TagName, SB_KMIP_TAG_ATTRIBUTE)) {
                        if (ASatisfied) {
                            ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        } else {
                            ASatisfied = true;
                        }

                        // A fresh factory is made for each attribute child and freed in the
                        // finally block.
                        AFactory = new TElKMIPAttributeFactory();
                        try {
                            FAttribute = AFactory.CreateInstance(ANode[BaseIndex][i]);
                            FAttribute.LoadFromNode(ANode[BaseIndex][i]);
                        } catch (Exception E) {
                            object TempObj = FAttribute;
                            SBUtils.__Global.FreeAndNil(ref TempObj);
                            FAttribute = (TElKMIPAttribute)TempObj;
                            ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        } finally {
                            object TempObj = AFactory;
                            SBUtils.__Global.FreeAndNil(ref TempObj);
                            AFactory = (TElKMIPAttributeFactory)TempObj;
                        }
                    } else {
                        // Any tag other than identifier or attribute is reported with code 2.
                        ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                    }
                }
            }

            // Runs after all children are read. If the status is not 1, a missing identifier or
            // attribute is reported here even when no single child failed.
            if (!IsSet()) {
                ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
        } else {
            ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
        }
    }

    /// <summary>
    /// The `is` test accepts this class or a subclass, and any other type throws. Base state is
    /// copied first, then the identifier, then a deep copy of the attribute through SetAttribute.
    /// </summary>
    public override void Assign(TElKMIPResponseBatchItem Source)
    {
        if (!(Source is TElKMIPAddAttributeResponse)) {
            throw new EElKMIPError("Invalid type cast");
        }
        
        base.Assign(Source);
        FUniqueIdentifier = ((TElKMIPAddAttributeResponse)Source).UniqueIdentifier;
        SetAttribute(((TElKMIPAddAttributeResponse)Source).Attribute);
    }

    /// <summary>
    /// The setter stores the value without any check, so an empty string makes the item unset
    /// unless the status is 1.
    /// </summary>
    public string UniqueIdentifier {
        get { return FUniqueIdentifier; }
        set { FUniqueIdentifier = value; }
    }

    /// <summary>
    /// The getter returns the owned instance, not a copy, while the setter always stores a copy.
    /// </summary>
    public TElKMIPAttribute Attribute {
        get { return FAttribute; }
        set { SetAttribute(value); }
    }
} // class TElKMIPAddAttributeResponse

/// <summary>
/// Has the same fields, ownership and validity rules as TElKMIPAddAttributeResponse, but passes a
/// different fixed code to the base class.
/// </summary>
public class TElKMIPModifyAttributeResponse : TElKMIPResponseBatchItem
{
    protected internal string FUniqueIdentifier;
    protected internal TElKMIPAttribute FAttribute;

    /// <summary>
    /// Copies Value into a new factory-made instance. It skips the case where Value is the stored
    /// instance, because freeing it first would destroy the source.
    /// </summary>
    protected internal void SetAttribute(TElKMIPAttribute Value)
    {
        TElKMIPAttributeFactory AFactory;
        if (Value == FAttribute) return;
        if (FAttribute != null) {
            object TempObj = FAttribute;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FAttribute = (TElKMIPAttribute)TempObj;
        }

        if (Value != null) {
            AFactory = new TElKMIPAttributeFactory();
            try {
                FAttribute = AFactory.CreateInstance(Value);
                FAttribute.Assign(Value);
            } catch (Exception E) {
                throw;
            } finally {
                object TempObj = AFactory;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                AFactory = (TElKMIPAttributeFactory)TempObj;
            }
        }
    }

    /// <summary>
    /// Empties the identifier and frees the owned attribute so LoadFromNode starts from a blank
    /// item.
    /// </summary>
    protected internal override void Clear()
    {
        base.Clear();
        FUniqueIdentifier = "";
        if (FAttribute != null) {
            object TempObj = FAttribute;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FAttribute = (TElKMIPAttribute)TempObj;
        }
    }

    /// <summary>
    /// The fixed code 14 goes to the base class. Like the add-attribute constructor, it copies the
    /// attribute instead of keeping the caller's object.
    /// </summary>
    public TElKMIPModifyAttributeResponse(int ResultStatus, string UniqueIdentifier = "", TElKMIPAttribute Attribute = null, 
        byte[] UniqueID = null) : 
        base(14, ResultStatus, UniqueID)
    {
        FUniqueIdentifier = UniqueIdentifier;
        SetAttribute(Attribute);
    }

    public override void Destroy()
    {
        if (FAttribute != null) {
            object TempObj = FAttribute;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FAttribute = (TElKMIPAttribute)TempObj;
        }

        base.Destroy();
    }

    /// <summary>
    /// Unless the status is 1, the item needs a non-empty identifier and a set, non-null attribute.
    /// </summary>
    public override bool IsSet()
    { 
        return base.IsSet() && ((FResultStatus == 1) || 
            ((FUniqueIdentifier != "") && (FAttribute != null) && (FAttribute.IsSet())));
    }

    public override void SaveToNode(TElKMIPNode ANode)
    {
        int PayloadNode;
        if (!IsSet()) {
            throw new EElKMIPError("Invalid Batch Item");
        }

        base.SaveToNode(ANode);

        if (FResultStatus != 1) {
            PayloadNode = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RESPONSE_PAYLOAD));
            ANode[PayloadNode].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, FUniqueIdentifier));
            // The attribute writes itself into an empty child that was just added after the
            // identifier.
            FAttribute.SaveToNode(ANode[PayloadNode][ANode[PayloadNode].AddChildNode(null)], true);
        }
    }

    /// <summary>
    /// Reads the identifier and one attribute from the payload. Duplicates, unknown tags, a failed
    /// attribute load, or a final IsSet failure each go to ParsingError.
    /// </summary>
    public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
    {
        int i;
        int BaseIndex;
        TElKMIPAttributeFactory AFactory;

        bool USatisfied = false;
        bool ASatisfied = false;

        if (SBUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM)) {
            Clear();

            BaseIndex = BaseLoadFromNode(ANode, true);
            if (BaseIndex > -1) {
                for (i = 0; i <= ANode[BaseIndex].ChildNodesCount - 1; i++) {
                    if (SBUtils.__Global.CompareContent(ANode[BaseIndex][i].TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER)) {
                        if (USatisfied) {
                            ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        } else {
                            USatisfied = true;
                        }

                        // A repeated identifier is reported and then overwrites the earlier value.
                        FUniqueIdentifier = ANode[BaseIndex][i].ValueAsString;
                    } else if (SBUtils.__Global.CompareContent(ANode[BaseIndex][i].TagName, SB_KMIP_TAG_ATTRIBUTE)) {
                        if (ASatisfied) {
                            ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        } else {
                            ASatisfied = true;
                        }

                        AFactory = new TElKMIPAttributeFactory();
                        try {
                            // The factory picks the attribute class from the node. If creation or
                            // loading throws, the catch frees the attribute and reports code 5.
                            FAttribute = AFactory.CreateInstance(ANode[BaseIndex][i]);
                            FAttribute.LoadFromNode(ANode[BaseIndex][i]);
                        } catch (Exception E) {
                            object TempObj = FAttribute;
                            SBUtils.__Global.FreeAndNil(ref TempObj);
                            FAttribute = (TElKMIPAttribute)TempObj;
                            ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        } finally {
                            object TempObj = AFactory;
                            SBUtils.__Global.FreeAndNil(ref TempObj);
                            AFactory = (TElKMIPAttributeFactory)TempObj;
                        }
                    } else {
                        ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                    }
                }
            }

            // Catches a missing identifier or attribute that no child-level check reported.
            if (!IsSet()) {
                ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
        } else {
            ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
        }
    }

    /// <summary>
    /// Only this class or a subclass is accepted. The attribute is deep-copied through
    /// SetAttribute.
    /// </summary>
    public override void Assign(TElKMIPResponseBatchItem Source)
    {
        if (!(Source is TElKMIPModifyAttributeResponse)) {
            throw new EElKMIPError("Invalid type cast");
        }
        
        base.Assign(Source);
        FUniqueIdentifier = ((TElKMIPModifyAttributeResponse)Source).UniqueIdentifier;
        SetAttribute(((TElKMIPModifyAttributeResponse)Source).Attribute);
    }

    public string UniqueIdentifier {
        get { return FUniqueIdentifier; }
        set { FUniqueIdentifier = value; }
    }

    public TElKMIPAttribute Attribute {
        get { return FAttribute; }
        set { SetAttribute(value); }
    }
} // class TElKMIPModifyAttributeResponse

/// <summary>
/// Carries two optional byte arrays. IsSet depends only on the base class, so an item with both
/// arrays empty is still valid.
/// </summary>
public class TElKMIPHashResponse : TElKMIPResponseBatchItem
{
    protected internal byte[] FData;
    protected internal byte[] FCorrelationValue;

    /// <summary>
    /// CloneArray stores a copy, so later changes to the caller's array do not reach this item.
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
        // Resets both arrays to empty arrays rather than null.
        FData = SBUtils.__Global.EmptyArray();
        FCorrelationValue = SBUtils.__Global.EmptyArray();
    }

    /// <summary>
    /// Passes the fixed code 39 to the base class. No data is taken here, so both arrays start
    /// empty and are filled through the properties.
    /// </summary>
    public TElKMIPHashResponse(int ResultStatus, byte[] UniqueID = null) : 
        base(39, ResultStatus, UniqueID)
    {
        FData = SBUtils.__Global.EmptyArray();
        FCorrelationValue = SBUtils.__Global.EmptyArray();
    }

    /// <summary>
    /// No payload field is required, so this returns the base result unchanged.
    /// </summary>
    public override bool IsSet()
    { 
        bool Result = base.IsSet();
        return Result;
    }

    public override void SaveToNode(TElKMIPNode ANode)
    { 
        int PayloadNode;
        if (!IsSet()) {
            throw new EElKMIPError("Invalid Batch Item");
        }

        base.SaveToNode(ANode);

        // When the status is not 1 the payload node is always added, even if both arrays below are
        // skipped and it stays empty.
        if (FResultStatus != 1) {
            PayloadNode = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RESPONSE_PAYLOAD));

            // Writes an array only if it is non-null and has at least one byte. A null or
            // zero-length array adds no child.
            if (((FData != null ? FData.Length : 0) > 0)) {
                ANode[PayloadNode].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_DATA, 8, FData));
            }
            
            if (((FCorrelationValue != null ? FCorrelationValue.Length : 0) > 0)) {
                ANode[PayloadNode].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CORRELATION_VALUE, 8, FCorrelationValue));
            }
        }
    }

    public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
    { 
        int i;
        int BaseIndex;

        bool DSatisfied = false;
        bool CVSatisfied = false;
        
        if (SBUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM)) {
            Clear();
        
            BaseIndex = BaseLoadFromNode(ANode, true);
            if (BaseIndex > -1) {
                for (i = 0; i <= ANode[BaseIndex].ChildNodesCount - 1; i++) {
                    if (SBUtils.__Global.CompareContent(ANode[BaseIndex][i].TagName, SB_KMIP_TAG_DATA)) {
                        if (DSatisfied) {
                            ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        } else {
                            DSatisfied = true;
                        }

                        // Stores the array returned by ValueAsByteArray directly, without the
                        // CloneArray used by the setters.
                        FData = ANode[BaseIndex][i].ValueAsByteArray;
                    } else if (SBUtils.__Global.CompareContent(ANode[BaseIndex][i].TagName, SB_KMIP_TAG_CORRELATION_VALUE)) {
                        if (CVSatisfied) {
                            ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        } else {
                            CVSatisfied = true;
                        }

                        FCorrelationValue = ANode[BaseIndex][i].ValueAsByteArray;
                    } else {
                        ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                    }
                }
            }

            // IsSet ignores the payload fields, so this reports an error only when the base state
            // is not set.
            if (!IsSet()) {
                ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
        } else {
            ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
        }
    }

    /// <summary>
    /// Both arrays go through the setters, so the copy does not share arrays with Source.
    /// </summary>
    public override void Assign(TElKMIPResponseBatchItem Source)
    {
        if (!(Source is TElKMIPHashResponse)) {
            throw new EElKMIPError("Invalid type cast");
        }
        
        base.Assign(Source);
        SetData(((TElKMIPHashResponse)Source).Data);
        SetCorrelationValue(((TElKMIPHashResponse)Source).CorrelationValue);
    }

    /// <summary>
    /// The getter returns the stored array itself, so changing it in place changes this item.
    /// </summary>
    public byte[] Data {
        get { return FData; }
        set { SetData(value); }
    }

    public byte[] CorrelationValue {
        get { return FCorrelationValue; }
        set { SetCorrelationValue(value); }
    }

} // class TElKMIPHashResponse


/// <summary>
/// The identifier is required when the status is not 1. MAC data and the correlation value are
/// optional.
/// </summary>
public class TElKMIPMACResponse : TElKMIPResponseBatchItem
{
    
    protected internal string FUniqueIdentifier;
    protected internal byte[] FMACData;
    protected internal byte[] FCorrelationValue;

    protected internal void SetMACData(byte[] Value)
    {
        FMACData = SBUtils.__Global.CloneArray(Value);
    }

    protected internal void SetCorrelationValue(byte[] Value)
    {
        FCorrelationValue = SBUtils.__Global.CloneArray(Value);
    }

    protected internal override void Clear()
    { 
        base.Clear();
        FUniqueIdentifier = "";
        FMACData = SBUtils.__Global.EmptyArray();
        FCorrelationValue = SBUtils.__Global.EmptyArray();
    }

    /// <summary>
    /// Only the identifier is set here. The two arrays stay null until Clear or the setters run,
    /// and SaveToNode's null checks cover that.
    /// </summary>
    public TElKMIPMACResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : 
        base(35, ResultStatus, UniqueID)
    {
        FUniqueIdentifier = UniqueIdentifier;
    }

    /// <summary>
    /// For example, a status other than 1 with identifier "m" and no MAC data is still set.
    /// </summary>
    public override bool IsSet()
    { 
        bool Result = base.IsSet() && ((FResultStatus == 1) || 
            (FUniqueIdentifier != ""));
        return Result;
    }

    public override void SaveToNode(TElKMIPNode ANode)
    { 
        int PayloadNode;
        if (!IsSet()) {
            throw new EElKMIPError("Invalid Batch Item");
        }

        base.SaveToNode(ANode);

        if (FResultStatus != 1) {
            PayloadNode = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RESPONSE_PAYLOAD));

            // The identifier is always written whenever a payload is written. The arrays that
            // follow are added only when they hold bytes.
            ANode[PayloadNode].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, FUniqueIdentifier));
            
            if (((FMACData != null ? FMACData.Length : 0) > 0)) {
                ANode[PayloadNode].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_MAC_DATA, 8, FMACData));
            }
            
            if (((FCorrelationValue != null ? FCorrelationValue.Length : 0) > 0)) {
                ANode[PayloadNode].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CORRELATION_VALUE, 8, FCorrelationValue));
            }
        }
    }

    public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
    { 
        int i;
        int BaseIndex;

        bool USatisfied = false;
        bool MDSatisfied = false;
        bool CVSatisfied = false;
        
        if (SBUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM)) {
            Clear();
        
            BaseIndex = BaseLoadFromNode(ANode, true);
            if (BaseIndex > -1) {
                for (i = 0; i <= ANode[BaseIndex].ChildNodesCount - 1; i++) {
                    if (SBUtils.__Global.CompareContent(ANode[BaseIndex][i].TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER)) {
                        if (USatisfied) {
                            ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        } else {
                            USatisfied = true;
                        }

                        FUniqueIdentifier = ANode[BaseIndex][i].ValueAsString;
                    } else if (SBUtils.__Global.CompareContent(ANode[BaseIndex][i].TagName, SB_KMIP_TAG_MAC_DATA)) {
                        if (MDSatisfied) {
                            ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        } else {
                            MDSatisfied = true;
                        }

                        // As with the other fields, a repeated MAC data child is reported and then
                        // replaces the earlier value.
                        FMACData = ANode[BaseIndex][i].ValueAsByteArray;
                    } else if (SBUtils.__Global.CompareContent(ANode[BaseIndex][i].TagName, SB_KMIP_TAG_CORRELATION_VALUE)) {
                        if (CVSatisfied) {
                            ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        } else {
                            CVSatisfied = true;
                        }

                        FCorrelationValue = ANode[BaseIndex][i].ValueAsByteArray;
                    } else {
                        ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                    }
                }
            }

            // With a status other than 1, a payload that has no identifier child ends here with
            // code 5.
            if (!IsSet()) {
                ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
        } else {
            ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
        }
    }

    /// <summary>
    /// The `is` test accepts this class or a subclass. The identifier is assigned directly, and
    /// both arrays are copied through their setters.
    /// </summary>
    public override void Assign(TElKMIPResponseBatchItem Source)
    {
        if (!(Source is TElKMIPMACResponse)) {
            throw new EElKMIPError("Invalid type cast");
        }
        
        base.Assign(Source);
        FUniqueIdentifier = ((TElKMIPMACResponse)Source).UniqueIdentifier;
        SetMACData(((TElKMIPMACResponse)Source).MACData);
        SetCorrelationValue(((TElKMIPMACResponse)Source).CorrelationValue);
    }

    public string UniqueIdentifier {
        get { return FUniqueIdentifier; }
        set { FUniqueIdentifier = value; }
    }

    public byte[] MACData {
        get { return FMACData; }
        set { SetMACData(value); }
    }

    public byte[] CorrelationValue {
        get { return FCorrelationValue; }
        set { SetCorrelationValue(value); }
    }

} // class TElKMIPMACResponse


/// <summary>
/// Carries a single integer. The item is set when the status is 1 or DataLength is greater than 0,
/// so zero or a negative value fails otherwise.
/// </summary>
public class TElKMIPRNGSeedResponse : TElKMIPResponseBatchItem
{
    protected internal int FDataLength;

    protected internal override void Clear()
    { 
        base.Clear();
        FDataLength = 0;
    }

    /// <summary>
    /// Passes the fixed code 38 to the base class. The default DataLength of 0 makes the item unset
    /// unless the status is 1.
    /// </summary>
    public TElKMIPRNGSeedResponse(int ResultStatus, int DataLength = 0, byte[] UniqueID = null) :
        base(38, ResultStatus, UniqueID)
    {
        FDataLength = DataLength;
    }

    public override bool IsSet()
    { 
        bool Result = base.IsSet() && ((FResultStatus == 1) || 
            (FDataLength > 0));
        return Result;
    }

    public override void SaveToNode(TElKMIPNode ANode)
    {
        int PayloadNode;
        if (!IsSet()) {
            throw new EElKMIPError("Invalid Batch Item");
        }
        
        base.SaveToNode(ANode);

        if (FResultStatus != 1) {
            PayloadNode = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RESPONSE_PAYLOAD));
            // Casting null to byte[] picks one TElKMIPNode constructor overload among several that
            // could otherwise match.
            ANode[PayloadNode].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_DATA_LENGTH, 2, FDataLength, (byte[])null));
        }
    }

    public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
    { 
        int i;
        int BaseIndex;

        bool DLSatisfied = false;

        if (SBUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM)) {
            Clear();

            BaseIndex = BaseLoadFromNode(ANode, true);
            if (BaseIndex > -1) {
                for (i = 0; i <= ANode[BaseIndex].ChildNodesCount - 1; i++) {
                    if (SBUtils.__Global.CompareContent(ANode[BaseIndex][i].TagName, SB_KMIP_TAG_DATA_LENGTH)) {
                        if (DLSatisfied) {
                            ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                        } else {
                            DLSatisfied = true;
                        }

                        // ValueAsInteger is stored without any range check. The range is enforced
                        // only by the IsSet check after the loop.
                        FDataLength = ANode[BaseIndex][i].ValueAsInteger;
                    } else {
                        ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                    }
                }
            }

            // For example, a status other than 1 with a DataLength child of 0, or with no
            // DataLength child at all, reports code 5 here.
            if (!IsSet()) {
                ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
        } else {
            ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
        }
    }

    public override void Assign(TElKMIPResponseBatchItem Source)
    {
        if (!(Source is TElKMIPRNGSeedResponse)) {
            throw new EElKMIPError("Invalid type cast");
        }
        
        base.Assign(Source);
        // Copies only the integer after the base state, and throws for any other batch item type.
        FDataLength = ((TElKMIPRNGSeedResponse)Source).DataLength;
    }

    /// <summary>
    /// The setter accepts any value, but a value of 0 or less makes SaveToNode throw unless the
    /// status is 1.
    /// </summary>
    public int DataLength {
        get { return FDataLength; }
        set { FDataLength = value; }
    }

} // class TElKMIPRNGSeedResponse
}
