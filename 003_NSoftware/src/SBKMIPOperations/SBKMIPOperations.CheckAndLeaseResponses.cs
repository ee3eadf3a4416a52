/*
 * Holds the response batch items for five KMIP operations: ReCertify, Check, DeleteAttribute,
 * ObtainLease and GetUsageAllocation. Each one passes its operation code to the
 * TElKMIPResponseBatchItem base, then follows the same shape. IsSet decides whether the item is
 * complete. SaveToNode writes the base fields and, unless the result status is orOperationFailed,
 * a response-payload child. LoadFromNode checks the batch-item tag, clears the item, loads the
 * base fields and walks the payload children, reporting duplicate, unknown and invalid fields
 * through ParsingError. Assign copies from another item of the same type, and Destroy releases the
 * attribute objects an item owns.
 */
using System;

using SBKMIPConstants;
using SBKMIPCommon;
using SBKMIPEncodingCommon;
using SBKMIPAttributes;
using static SBKMIPEncodingCommon.__Global;

namespace SBKMIPOperations
{
  using TSBDateTime = System.DateTime;
  using TSBInteger = System.Int32;

  /// <summary>
  /// Response with ReCertify operation result.
  /// </summary>
  public class TElKMIPReCertifyResponse : TElKMIPResponseBatchItem
  {
    /// <summary>
    /// Identifier of the re-certified object. It must be non-empty for IsSet to pass unless the
    /// result status is orOperationFailed.
    /// </summary>
    protected internal String FUniqueIdentifier;
    /// <summary>
    /// Created once by the constructor and kept for the object's lifetime. Clear, LoadFromNode and
    /// Assign change its contents in place instead of replacing it, and Destroy frees it.
    /// </summary>
    protected internal TElKMIPTemplateAttribute FTemplateAttribute;

    /// <summary>
    /// Empties the template attribute in place rather than freeing it, so the object stays usable
    /// by a later LoadFromNode or Assign.
    /// </summary>
    protected internal override void Clear()
    {
      base.Clear();

      FUniqueIdentifier = "";
      FTemplateAttribute.Clear();
    }

    /// <summary>
    /// The default empty identifier leaves a non-failed response incomplete until UniqueIdentifier
    /// is set, so SaveToNode would throw on it.
    /// </summary>
    public TElKMIPReCertifyResponse(Int32 ResultStatus, String UniqueIdentifier = "", /* NIL */ Byte[] UniqueID = default)
      : base((int)TSBKMIPOperation.oReCertify, ResultStatus, UniqueID)
    {
      FUniqueIdentifier = UniqueIdentifier;
      FTemplateAttribute = new TElKMIPTemplateAttribute();
    }

    /// <summary>
    /// The owned template attribute is freed before the base class cleans up its own state.
    /// </summary>
    public override void Destroy()
    {
      {
        // FreeAndNil takes an Object by ref, and C# only allows an exactly typed variable there,
        // so the field goes through a temporary and the nil result is copied back.
        Object Inst = FTemplateAttribute;
        SBUtils.__Global.FreeAndNil(ref Inst);
        FTemplateAttribute = (TElKMIPTemplateAttribute)Inst;
      }

      base.Destroy();
    }

    public override bool IsSet()
    {
      // Payload fields are only required for a non-failed status. For example, orOperationFailed
      // with an empty identifier passes on the base check alone, while any other status with ""
      // fails.
      bool Result = base.IsSet() && (FResultStatus != (int)TSBKMIPOperationResult.orOperationFailed ? FUniqueIdentifier != "" : true);
      return Result;
    }

    public override void SaveToNode(TElKMIPNode ANode)
    {
      // Throws rather than emitting a batch item that LoadFromNode would later report as "Invalid
      // Batch Item".
      if (!IsSet())
        throw new EElKMIPError("Invalid Batch Item");

      base.SaveToNode(ANode);

      // A failed response carries only the base fields, with no payload node at all.
      if (FResultStatus != (int)TSBKMIPOperationResult.orOperationFailed)
      {
        // AddChildNode returns the index of the new child, and that index is the only handle used
        // to reach the payload afterwards.
        Int32 Payload = ANode.AddChildNode( new TElKMIPNode(SB_KMIP_TAG_RESPONSE_PAYLOAD) );

        ANode[Payload].AddChildNode( new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, (int)TSBKMIPValueType.vtTextString, FUniqueIdentifier) );

        // The template attribute is optional. It is written only when it reports IsSet, into the
        // child at the index AddChildNode returns for a null argument.
        if (FTemplateAttribute.IsSet())
          FTemplateAttribute.SaveToNode(ANode[Payload][ANode[Payload].AddChildNode(/* NIL */ default(TElKMIPNode))], TSBKMIPTemplateAttributeType.tatDefault);
      }
    }

    public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
    {
      Int32 Index = default;
      Int32 Payload = default;
      bool Wrong_Handle = false;
      bool Wrong_Attribute = false;


      // A node with any other tag is reported as "Wrong Tag Name" without clearing the current
      // contents.
      if (SBUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
      {
        // Clearing first stops an identifier or template values from an earlier load from
        // surviving into this one.
        Clear();
        // BaseLoadFromNode loads the common batch-item fields and returns the payload's child
        // index, or a negative value when there is none. Without a payload, only the final IsSet
        // check runs.
        Payload = BaseLoadFromNode(ANode, true);
        if (Payload > -1)
        {
          for (Index = (Int32)0; Index <= ANode[Payload].ChildNodesCount - 1; Index++)
          {
            if (SBUtils.__Global.CompareContent(ANode[Payload][Index].TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
            {
              // Wrong_Handle records that a UniqueIdentifier was already seen, so a second one is
              // reported as a duplicate. If ParsingError returns, the later value replaces the
              // earlier one.
              if (Wrong_Handle)
                SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
              else
                Wrong_Handle = true;

              FUniqueIdentifier = ANode[Payload][Index].ValueAsString;
            }
            else if (SBUtils.__Global.CompareContent(ANode[Payload][Index].TagName, SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
            {
              if (Wrong_Attribute)
                SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
              else
                Wrong_Attribute = true;

              // A template attribute that fails to load becomes an "Invalid Attribute" report
              // instead of an exception. IsSet does not look at the template attribute, so the
              // item can still be judged complete.
              try
              {
                FTemplateAttribute.LoadFromNode(ANode[Payload][Index]);
              }
              catch (Exception E)
              {
                SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidValue, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
              }
            }
            else
              SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peNotSupported, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
          }
        }

        // The final check catches a non-failed response whose payload lacked a UniqueIdentifier,
        // or that had no payload at all.
        if (!IsSet())
          SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidValue, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
      }
      else
        SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidValue, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
    }

    public override void Assign(TElKMIPResponseBatchItem Source)
    {
      // Only another ReCertify response (or a subclass of it) is accepted. Any other batch item
      // raises EElKMIPError before anything is copied.
      if (!(Source is TElKMIPReCertifyResponse))
        throw new EElKMIPError("Invalid type cast");

      base.Assign(Source);

      // The identifier is copied as a reference to the source string, but the template attribute
      // is copied into this item's own object via Assign, so the two items never share it.
      FUniqueIdentifier = (Source as TElKMIPReCertifyResponse).UniqueIdentifier;
      FTemplateAttribute.Assign((Source as TElKMIPReCertifyResponse).TemplateAttribute);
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
    /// The property has no setter. Callers change the template attribute by editing the returned
    /// object, which this item still owns.
    /// </summary>
    public TElKMIPTemplateAttribute TemplateAttribute
    {
      get
      {
        return FTemplateAttribute;
      }
    }
  }


  /// <summary>
  /// Response with Check operation result.
  /// </summary>
  public class TElKMIPCheckResponse : TElKMIPResponseBatchItem
  {
    /// <summary>
    /// Zero in any of the three numeric fields means "not present". SaveToNode writes a numeric
    /// field only when it is positive, and Clear resets them all to 0.
    /// </summary>
    protected internal String FUniqueIdentifier;
    protected internal Int64 FUsageLimitsCount;
    protected internal Int32 FCryptographicUsageMask;
    protected internal Int32 FLeaseTime;

    protected internal override void Clear()
    {
      base.Clear();

      FUniqueIdentifier = "";
      FUsageLimitsCount = 0L;
      FCryptographicUsageMask = 0;
      FLeaseTime = 0;
    }

    public TElKMIPCheckResponse(Int32 ResultStatus, String UniqueIdentifier = "", /* NIL */ Byte[] UniqueID = default)
      : base((int)TSBKMIPOperation.oCheck, ResultStatus, UniqueID)
    {
      // Clear resets every field through the virtual override before the identifier argument is
      // applied.
      Clear();

      FUsageLimitsCount = 0L;
      FCryptographicUsageMask = 0;
      FLeaseTime = 0;

      FUniqueIdentifier = UniqueIdentifier;
    }

    public override bool IsSet()
    {
      // Only the identifier is required. The usage limits count, usage mask and lease time are all
      // optional.
      bool Result = base.IsSet() && (FResultStatus != (int)TSBKMIPOperationResult.orOperationFailed ? FUniqueIdentifier != "" : true);
      return Result;
    }

    public override void SaveToNode(TElKMIPNode ANode)
    {
      if (!IsSet())
        throw new EElKMIPError("Invalid Batch Item");

      base.SaveToNode(ANode);

      if (FResultStatus != (int)TSBKMIPOperationResult.orOperationFailed)
      {
        Int32 Payload = ANode.AddChildNode( new TElKMIPNode(SB_KMIP_TAG_RESPONSE_PAYLOAD) );

        ANode[Payload].AddChildNode( new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, (int)TSBKMIPValueType.vtTextString, FUniqueIdentifier) );

        // The three optional fields are emitted only when greater than zero. For example,
        // LeaseTime 0 or -5 produces no lease-time node, and loading such a message back yields 0
        // from Clear.
        if (FUsageLimitsCount > 0)
          ANode[Payload].AddChildNode( new TElKMIPNode(SB_KMIP_TAG_USAGE_LIMITS_COUNT, (int)TSBKMIPValueType.vtLongInteger, FUsageLimitsCount) );

        // The usage mask is written as a plain integer node. The null byte array selects the
        // integer-valued TElKMIPNode constructor overload.
        if (FCryptographicUsageMask > 0)
          ANode[Payload].AddChildNode( new TElKMIPNode(SB_KMIP_TAG_CRYPTOGRAPHIC_USAGE_MASK, (int)TSBKMIPValueType.vtInteger, FCryptographicUsageMask, /* NIL */ default(Byte[])) );

        // The lease time goes out as a time-interval node holding the same Int32 value, with no
        // unit conversion applied here.
        if (FLeaseTime > 0)
          ANode[Payload].AddChildNode( new TElKMIPNode(SB_KMIP_TAG_LEASE_TIME, (int)TSBKMIPValueType.vtTimeInterval, FLeaseTime, /* NIL */ default(Byte[])) );
      }
    }

    public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
    {
      Int32 Index = default;
      Int32 Payload = default;
      bool Wrong_Handle = false;
      bool Wrong_Limits = false;
      bool Wrong_CryptoUsage = false;
      bool Wrong_LeaseTime = false;


      if (SBUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
      {
        // Because Clear zeroes the numeric fields, any optional tag absent from the payload reads
        // back as 0.
        Clear();
        Payload = BaseLoadFromNode(ANode, true);
        if (Payload > -1)
        {
          for (Index = (Int32)0; Index <= ANode[Payload].ChildNodesCount - 1; Index++)
          {
            if (SBUtils.__Global.CompareContent(ANode[Payload][Index].TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
            {
              if (Wrong_Handle)
                SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
              else
                Wrong_Handle = true;

              FUniqueIdentifier = ANode[Payload][Index].ValueAsString;
            }
            else if (SBUtils.__Global.CompareContent(ANode[Payload][Index].TagName, SB_KMIP_TAG_USAGE_LIMITS_COUNT))
            {
              // Each optional field has its own seen-flag, so only a repeat of that same tag is
              // reported as a duplicate. Tags in any order are accepted.
              if (Wrong_Limits)
                SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
              else
                Wrong_Limits = true;

              // The usage limits count is read as Int64, matching the long-integer type SaveToNode
              // writes. The mask and lease time are read as Int32.
              FUsageLimitsCount = ANode[Payload][Index].ValueAsInt64;
            }
            else if (SBUtils.__Global.CompareContent(ANode[Payload][Index].TagName, SB_KMIP_TAG_CRYPTOGRAPHIC_USAGE_MASK))
            {
              if (Wrong_CryptoUsage)
                SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
              else
                Wrong_CryptoUsage = true;

              FCryptographicUsageMask = ANode[Payload][Index].ValueAsInteger;
            }
            else if (SBUtils.__Global.CompareContent(ANode[Payload][Index].TagName, SB_KMIP_TAG_LEASE_TIME))
            {
              if (Wrong_LeaseTime)
                SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
              else
                Wrong_LeaseTime = true;

              FLeaseTime = ANode[Payload][Index].ValueAsInteger;
            }
            else
              SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peNotSupported, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
          }
        }

        if (!IsSet())
          SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidValue, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
      }
      else
        SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidValue, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
    }

    /// <summary>
    /// Copies all four payload fields through the source's properties after the type check and the
    /// base copy.
    /// </summary>
    public override void Assign(TElKMIPResponseBatchItem Source)
    {
      if (!(Source is TElKMIPCheckResponse))
        throw new EElKMIPError("Invalid type cast");

      base.Assign(Source);

      FUniqueIdentifier = (Source as TElKMIPCheckResponse).UniqueIdentifier;
      FUsageLimitsCount = (Source as TElKMIPCheckResponse).UsageLimitsCount;
      FCryptographicUsageMask = (Source as TElKMIPCheckResponse).CryptographicUsageMask;
      FLeaseTime = (Source as TElKMIPCheckResponse).LeaseTime;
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

    public Int64 UsageLimitsCount
    {
      get
      {
        return FUsageLimitsCount;
      }

      set
      {
        FUsageLimitsCount = value;
      }
    }

    public Int32 CryptographicUsageMask
    {
      get
      {
        return FCryptographicUsageMask;
      }

      set
      {
        FCryptographicUsageMask = value;
      }
    }

    public Int32 LeaseTime
    {
      get
      {
        return FLeaseTime;
      }

      set
      {
        FLeaseTime = value;
      }
    }
  }


  /// <summary>
  /// Response with DeleteAttribute operation result.
  /// </summary>
  public class TElKMIPDeleteAttributeResponse : TElKMIPResponseBatchItem
  {
    /// <summary>
    /// Identifier of the object whose attribute was deleted. It is required for a non-failed
    /// status.
    /// </summary>
    protected internal String FUniqueIdentifier;
    /// <summary>
    /// The item owns its own copy of the attribute, or null. It is replaced only through
    /// SetAttribute or LoadFromNode, and freed by Clear and Destroy.
    /// </summary>
    protected internal TElKMIPAttribute FAttribute;

    /// <summary>
    /// Makes this item own a private copy of Value. The factory creates an instance of the matching
    /// attribute class, and Assign copies the contents, so the caller's object is never stored or
    /// freed here.
    /// </summary>
    protected internal void SetAttribute(TElKMIPAttribute Value)
    {
      TElKMIPAttributeFactory Factory = default;
      Object tmpObj = default;

      // Passing the already-held instance returns early. Without this check, the free below would
      // destroy Value before it could be copied.
      if (Value == FAttribute) return;
      if (FAttribute != null)
      {
        tmpObj = FAttribute;
        SBUtils.__Global.FreeAndNil(ref tmpObj);
        FAttribute = (TElKMIPAttribute)tmpObj;
      }
      if (Value != null)
      {
        // A factory is created per call and freed in the finally block, so it is released whether
        // the copy succeeds or the exception is rethrown.
        Factory = new TElKMIPAttributeFactory();
        try
        {
          FAttribute = Factory.CreateInstance(Value);
          FAttribute.Assign(Value);
        }
        catch (Exception E)
        {
          throw;
        }
        finally
        {
          tmpObj = Factory;
          SBUtils.__Global.FreeAndNil(ref tmpObj);
          Factory = (TElKMIPAttributeFactory)tmpObj;
        }
      }
    }

    /// <summary>
    /// Unlike the ReCertify item, this one frees the attribute and leaves it null, so IsSet fails
    /// for a non-failed status until a new attribute arrives.
    /// </summary>
    protected internal override void Clear()
    {
      base.Clear();

      FUniqueIdentifier = "";
      if (FAttribute != null)
      {
        Object Inst = FAttribute;
        SBUtils.__Global.FreeAndNil(ref Inst);
        FAttribute = (TElKMIPAttribute)Inst;
      }
    }

    /// <summary>
    /// A non-null Attribute argument is copied through SetAttribute. The caller keeps ownership of
    /// the object it passed.
    /// </summary>
    public TElKMIPDeleteAttributeResponse(Int32 ResultStatus, String UniqueIdentifier = "", /* NIL */ TElKMIPAttribute Attribute = null, /* NIL */ Byte[] UniqueID = default)
      : base((int)TSBKMIPOperation.oDeleteAttribute, ResultStatus, UniqueID)
    {
      FUniqueIdentifier = UniqueIdentifier;
      SetAttribute(Attribute);
    }

    public override void Destroy()
    {
      if (FAttribute != null)
      {
        Object Inst = FAttribute;
        SBUtils.__Global.FreeAndNil(ref Inst);
        FAttribute = (TElKMIPAttribute)Inst;
      }

      base.Destroy();
    }

    public override bool IsSet()
    {
      // A non-failed response needs a non-empty identifier and a non-null attribute that itself
      // reports IsSet.
      bool Result = base.IsSet() && (FResultStatus != (int)TSBKMIPOperationResult.orOperationFailed ? FUniqueIdentifier != "" && FAttribute != null && FAttribute.IsSet() : true);
      return Result;
    }

    public override void SaveToNode(TElKMIPNode ANode)
    {
      if (!IsSet())
        throw new EElKMIPError("Invalid Batch Item");

      base.SaveToNode(ANode);

      if (FResultStatus != (int)TSBKMIPOperationResult.orOperationFailed)
      {
        Int32 Payload = ANode.AddChildNode( new TElKMIPNode(SB_KMIP_TAG_RESPONSE_PAYLOAD) );

        ANode[Payload].AddChildNode( new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, (int)TSBKMIPValueType.vtTextString, FUniqueIdentifier) );
        // Unlike ReCertify, the attribute is always written here, since IsSet has already
        // guaranteed it exists and is complete.
        FAttribute.SaveToNode(ANode[Payload][ANode[Payload].AddChildNode(/* NIL */ default(TElKMIPNode))], true);
      }
    }

    public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
    {
      Int32 Index = default;
      Int32 Payload = default;
      TElKMIPAttributeFactory Factory = default;
      Object tmpObj = default;
      bool Wrong_Handle = false;
      bool Wrong_Attribute = false;


      if (SBUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
      {
        Clear();
        Payload = BaseLoadFromNode(ANode, true);
        if (Payload > -1)
        {
          for (Index = (Int32)0; Index <= ANode[Payload].ChildNodesCount - 1; Index++)
          {
            if (SBUtils.__Global.CompareContent(ANode[Payload][Index].TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
            {
              if (Wrong_Handle)
                SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
              else
                Wrong_Handle = true;

              FUniqueIdentifier = ANode[Payload][Index].ValueAsString;
            }
            else if (SBUtils.__Global.CompareContent(ANode[Payload][Index].TagName, SB_KMIP_TAG_ATTRIBUTE))
            {
              if (Wrong_Attribute)
                SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
              else
                Wrong_Attribute = true;

              // The factory inspects the attribute node to choose the concrete attribute class,
              // then the new instance loads its own contents from that node.
              Factory = new TElKMIPAttributeFactory();
              try
              {
                FAttribute = Factory.CreateInstance(ANode[Payload][Index]);
                FAttribute.LoadFromNode(ANode[Payload][Index]);
              }
              catch (Exception E)
              {
                // On failure, the partly built attribute is freed and left null. For a non-failed
                // status, the "Invalid Attribute" report is then followed by "Invalid Batch Item"
                // from the IsSet check below.
                tmpObj = FAttribute;
                SBUtils.__Global.FreeAndNil(ref tmpObj);
                FAttribute = (TElKMIPAttribute)tmpObj;
                SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidValue, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
              }
              finally
              {
                tmpObj = Factory;
                SBUtils.__Global.FreeAndNil(ref tmpObj);
                Factory = (TElKMIPAttributeFactory)tmpObj;
              }
            }
            else
              SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peNotSupported, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
          }
        }

        if (!IsSet())
          SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidValue, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
      }
      else
        SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidValue, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
    }

    public override void Assign(TElKMIPResponseBatchItem Source)
    {
      if (!(Source is TElKMIPDeleteAttributeResponse))
        throw new EElKMIPError("Invalid type cast");

      base.Assign(Source);

      FUniqueIdentifier = (Source as TElKMIPDeleteAttributeResponse).UniqueIdentifier;
      // SetAttribute copies the source's attribute (or clears to null when the source has none)
      // instead of sharing the source's instance.
      SetAttribute((Source as TElKMIPDeleteAttributeResponse).Attribute);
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
    /// The getter returns the owned instance, while the setter stores a copy of the value rather
    /// than the value itself.
    /// </summary>
    public TElKMIPAttribute Attribute
    {
      get
      {
        return FAttribute;
      }

      set
      {
        SetAttribute(value);
      }
    }
  }


  /// <summary>
  /// Response with ObtainLease operation results.
  /// </summary>
  public class TElKMIPObtainLeaseResponse : TElKMIPResponseBatchItem
  {
    /// <summary>
    /// For a non-failed status, all three payload fields are required. The two flags below track
    /// whether the lease time and last change date were ever supplied, since any value, including
    /// zero, is valid for them.
    /// </summary>
    protected internal String FUniqueIdentifier;
    protected internal Int32 FLeaseTime;
    protected internal TSBDateTime FLastChangeDate;
    protected internal bool FIsSetLeaseTime;
    protected internal bool FIsSetLastChangeDate;

    /// <summary>
    /// Every write to the lease time goes through here, so the flag is raised even for 0. This
    /// differs from the Check item, where 0 means absent.
    /// </summary>
    protected internal void SetLeaseTime(Int32 Value)
    {
      FIsSetLeaseTime = true;
      FLeaseTime = Value;
    }

    /// <summary>
    /// Sets the last-change flag along with the value, so IsSet can tell an assigned date from the
    /// default DateTime.
    /// </summary>
    protected internal void SetLastChangeDate(TSBDateTime Value)
    {
      FIsSetLastChangeDate = true;
      FLastChangeDate = Value;
    }

    /// <summary>
    /// Only the flags are reset. The old lease time and date stay in their fields but count as
    /// unset until written again.
    /// </summary>
    protected internal override void Clear()
    {
      base.Clear();

      FUniqueIdentifier = "";
      FIsSetLeaseTime = false;
      FIsSetLastChangeDate = false;
    }

    /// <summary>
    /// Builds an incomplete response. A non-failed status needs the identifier, lease time and last
    /// change date set before SaveToNode will accept it.
    /// </summary>
    public TElKMIPObtainLeaseResponse(Int32 ResultStatus, /* NIL */ Byte[] UniqueID = default)
      : base((int)TSBKMIPOperation.oObtainLease, ResultStatus, UniqueID)
    {
      FUniqueIdentifier = "";
      FIsSetLeaseTime = false;
      FIsSetLastChangeDate = false;
    }

    /// <summary>
    /// Chains to the short constructor for the not-set state, then supplies all three payload
    /// fields, which makes a non-failed response complete as long as the identifier is non-empty.
    /// </summary>
    public TElKMIPObtainLeaseResponse(Int32 ResultStatus, String UniqueIdentifier, Int32 LeaseTime, TSBDateTime LastChangeDate, /* NIL */ Byte[] UniqueID = default)
      : this(ResultStatus, UniqueID)
    {
      FUniqueIdentifier = UniqueIdentifier;
      SetLeaseTime(LeaseTime);
      SetLastChangeDate(LastChangeDate);
    }

    public override bool IsSet()
    {
      // For example, a successful response with an identifier and a lease time but no last change
      // date fails, because FIsSetLastChangeDate is still false.
      bool Result = base.IsSet() && (FResultStatus != (int)TSBKMIPOperationResult.orOperationFailed ? FUniqueIdentifier != "" && FIsSetLeaseTime && FIsSetLastChangeDate : true);
      return Result;
    }

    public override void SaveToNode(TElKMIPNode ANode)
    {
      if (!IsSet())
        throw new EElKMIPError("Invalid Batch Item");

      base.SaveToNode(ANode);

      if (FResultStatus != (int)TSBKMIPOperationResult.orOperationFailed)
      {
        Int32 Payload = ANode.AddChildNode( new TElKMIPNode(SB_KMIP_TAG_RESPONSE_PAYLOAD) );

        ANode[Payload].AddChildNode( new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, (int)TSBKMIPValueType.vtTextString, FUniqueIdentifier) );
        // Both the lease time and the last change date are always written, since IsSet has
        // confirmed that both flags are set.
        ANode[Payload].AddChildNode( new TElKMIPNode(SB_KMIP_TAG_LEASE_TIME, (int)TSBKMIPValueType.vtTimeInterval, FLeaseTime, /* NIL */ default(Byte[])) );
        ANode[Payload].AddChildNode( new TElKMIPNode(SB_KMIP_TAG_LAST_CHANGE_DATE, FLastChangeDate) );
      }
    }

    public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
    {
      Int32 Index = default;
      Int32 Payload = default;
      bool Wrong_Handle = false;
      bool Wrong_LeaseTime = false;
      bool Wrong_LastChange = false;


      if (SBUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
      {
        // Clearing the flags means each load must supply both the lease time and the last change
        // date again. Values left over from an earlier load do not count.
        Clear();
        Payload = BaseLoadFromNode(ANode, true);
        if (Payload > -1)
        {
          for (Index = (Int32)0; Index <= ANode[Payload].ChildNodesCount - 1; Index++)
          {
            if (SBUtils.__Global.CompareContent(ANode[Payload][Index].TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
            {
              if (Wrong_Handle)
                SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
              else
                Wrong_Handle = true;

              FUniqueIdentifier = ANode[Payload][Index].ValueAsString;
            }
            else if (SBUtils.__Global.CompareContent(ANode[Payload][Index].TagName, SB_KMIP_TAG_LEASE_TIME))
            {
              if (Wrong_LeaseTime)
                SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
              else
                Wrong_LeaseTime = true;

              // Loading through SetLeaseTime raises the flag, so a lease time of 0 in the message
              // still satisfies IsSet.
              SetLeaseTime(ANode[Payload][Index].ValueAsInteger);
            }
            else if (SBUtils.__Global.CompareContent(ANode[Payload][Index].TagName, SB_KMIP_TAG_LAST_CHANGE_DATE))
            {
              if (Wrong_LastChange)
                SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
              else
                Wrong_LastChange = true;

              // The date is read as a DateTime value and stored through SetLastChangeDate, which
              // also raises its flag.
              SetLastChangeDate(ANode[Payload][Index].ValueAsDateTime);
            }
            else
              SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peNotSupported, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
          }
        }

        if (!IsSet())
          SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidValue, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
      }
      else
        SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidValue, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
    }

    public override void Assign(TElKMIPResponseBatchItem Source)
    {
      if (!(Source is TElKMIPObtainLeaseResponse))
        throw new EElKMIPError("Invalid type cast");

      base.Assign(Source);

      // The fields and flags are copied directly, bypassing the setters. A source that never had a
      // lease time therefore gives a copy that also reports it unset.
      FUniqueIdentifier = (Source as TElKMIPObtainLeaseResponse).UniqueIdentifier;
      FLeaseTime = (Source as TElKMIPObtainLeaseResponse).LeaseTime;
      FLastChangeDate = (Source as TElKMIPObtainLeaseResponse).LastChangeDate;
      FIsSetLeaseTime = (Source as TElKMIPObtainLeaseResponse).IsSetLeaseTime;
      FIsSetLastChangeDate = (Source as TElKMIPObtainLeaseResponse).IsSetLastChangeDate;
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

    public Int32 LeaseTime
    {
      get
      {
        return FLeaseTime;
      }

      set
      {
        SetLeaseTime(value);
      }
    }

    public TSBDateTime LastChangeDate
    {
      get
      {
        return FLastChangeDate;
      }

      set
      {
        SetLastChangeDate(value);
      }
    }

    /// <summary>
    /// This flag and IsSetLastChangeDate are read-only. They become true through the setters or a
    /// load, and false again only through Clear or Assign.
    /// </summary>
    public bool IsSetLeaseTime
    {
      get
      {
        return FIsSetLeaseTime;
      }
    }

    public bool IsSetLastChangeDate
    {
      get
      {
        return FIsSetLastChangeDate;
      }
    }
  }


  /// <summary>
  /// Response with GetUsageAllocation operation result.
  /// </summary>
  public class TElKMIPGetUsageAllocationResponse : TElKMIPResponseBatchItem
  {
    /// <summary>
    /// Only the identifier travels in this response's payload.
    /// </summary>
    protected internal String FUniqueIdentifier;

    protected internal override void Clear()
    {
      base.Clear();

      FUniqueIdentifier = "";
    }

    /// <summary>
    /// An empty identifier leaves a non-failed response incomplete, so SaveToNode would throw until
    /// UniqueIdentifier is set.
    /// </summary>
    public TElKMIPGetUsageAllocationResponse(Int32 ResultStatus, String UniqueIdentifier = "", /* NIL */ Byte[] UniqueID = default)
      : base((int)TSBKMIPOperation.oGetUsageAllocation, ResultStatus, UniqueID)
    {
      FUniqueIdentifier = UniqueIdentifier;
    }

    public override bool IsSet()
    {
      // A failed status passes on the base check alone. Any other status needs a non-empty
      // identifier.
      bool Result = base.IsSet() && (FResultStatus != (int)TSBKMIPOperationResult.orOperationFailed ? FUniqueIdentifier != "" : true);
      return Result;
    }

    public override void SaveToNode(TElKMIPNode ANode)
    {
      if (!IsSet())
        throw new EElKMIPError("Invalid Batch Item");

      base.SaveToNode(ANode);

      // A successful response writes a payload holding just the identifier node.
      if (FResultStatus != (int)TSBKMIPOperationResult.orOperationFailed)
      {
        Int32 Payload = ANode.AddChildNode( new TElKMIPNode(SB_KMIP_TAG_RESPONSE_PAYLOAD) );

        ANode[Payload].AddChildNode( new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, (int)TSBKMIPValueType.vtTextString, FUniqueIdentifier) );
      }
    }

    public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
    {
      Int32 Index = default;
      Int32 Payload = default;
      bool Wrong_Handle = false;

      if (SBUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
      {
        Clear();
        Payload = BaseLoadFromNode(ANode, true);
        if (Payload > -1)
        {
          // Any payload child other than UniqueIdentifier is reported as an unknown field, and a
          // repeated identifier as a duplicate, with the later value kept if ParsingError returns.
          for (Index = (Int32)0; Index <= ANode[Payload].ChildNodesCount - 1; Index++)
          {
            if (SBUtils.__Global.CompareContent(ANode[Payload][Index].TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
            {
              if (Wrong_Handle)
                SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidField, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
              else
                Wrong_Handle = true;

              FUniqueIdentifier = ANode[Payload][Index].ValueAsString;
            }
            else
              SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peNotSupported, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
          }
        }

        if (!IsSet())
          SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidValue, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
      }
      else
        SBKMIPCommon.__Global.ParsingError(TSBKMIPParsingError.peInvalidValue, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
    }

    /// <summary>
    /// Accepts only a GetUsageAllocation response and copies its identifier after the base fields.
    /// </summary>
    public override void Assign(TElKMIPResponseBatchItem Source)
    {
      if (!(Source is TElKMIPGetUsageAllocationResponse))
        throw new EElKMIPError("Invalid type cast");

      base.Assign(Source);

      FUniqueIdentifier = (Source as TElKMIPGetUsageAllocationResponse).UniqueIdentifier;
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
  }

}
