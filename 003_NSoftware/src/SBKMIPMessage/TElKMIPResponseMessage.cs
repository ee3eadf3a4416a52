/*
 * Converts a KMIP response message between this object and a tree of TElKMIPNode values, in both
 * directions. SaveToNode builds a response-header child holding the protocol version, timestamp,
 * optional nonce, attestation types and a batch count, then adds one child per batch item that
 * reports itself as set. LoadFromNode walks the header and batch-item children. For each batch
 * item it first reads the Operation and Result Status, so that AddBatchItem can create a matching
 * item through TElKMIPBatchItemFactory before that item parses its own node. Parse problems go
 * through SBKMIPCommon.Unit.ParsingError with LiberalMode and update FLoadResult and
 * FLoadErrorMessage.
 */
using System;
using SBUtils;
using SBKMIPOperations; 
using SBKMIPEncodingCommon;
using SBKMIPConstants;
using SBKMIPCommon;
using SBDumper;
using static SBKMIPEncodingCommon.__Global;
using static SBDumper.__Global;

namespace SBKMIPMessage
{
	/// <summary>
	/// The class implementing KMIP Response Message
	/// </summary>
  public class TElKMIPResponseMessage : TElKMIPMessage
  {
    /// <summary>
    /// Local copies of the KMIP item type codes written into TagType and passed to node
    /// constructors.
    /// </summary>
    private const int SB_KMIP_TYPE_STRUCTURE = 1;
    private const int SB_KMIP_TYPE_INTEGER = 2;
    private const int SB_KMIP_TYPE_ENUMERATION = 5;

    /// <summary>
    /// Load-result codes handed to ParsingError: unknown field, duplicate field, out-of-range
    /// value, and a structurally invalid message.
    /// </summary>
    private const int SB_KMIP_LOAD_RESULT_UNKNOWN_FIELDS_FOUND = 2;
    private const int SB_KMIP_LOAD_RESULT_PARSING_STOPPED = 3;
    private const int SB_KMIP_LOAD_RESULT_UNKNOWN_VALUE = 4;
    private const int SB_KMIP_LOAD_RESULT_INVALID_MESSAGE = 5;

    /// <summary>
    /// Result status codes; values from SUCCESS (0) to OPERATION_UNDONE (3) count as known, and
    /// OPERATION_FAILED gets special treatment during loading.
    /// </summary>
    private const int SB_KMIP_OPSTS_SUCCESS = 0;
    private const int SB_KMIP_OPSTS_OPERATION_FAILED = 1;
    private const int SB_KMIP_OPSTS_OPERATION_UNDONE = 3;

    /// <summary>
    /// Inclusive range of attestation type values accepted without an "Unknown Attestation Type"
    /// report.
    /// </summary>
    private const int MinAttestationType = 1;
    private const int MaxAttestationType = 3;

     /// <summary>
     /// Owned by this message: created in the constructor, cleared by Clear and freed by Destroy.
     /// </summary>
     protected TElKMIPNonce FNonce;

    /// <summary>
    /// Sets Timestamp
    /// </summary>
    protected void  SetTimeStamp(System.DateTime Value)
    {
      // Raising the flag is what lets IsSet succeed; writing FTimeStamp alone does not.
      FIsSetTimeStamp = true;
      FTimeStamp = Value;

    }

    /// <summary>
    /// Gets batch item
    /// </summary>
    protected SBKMIPOperations.TElKMIPResponseBatchItem GetBatchItems(int Index)
    {
        SBKMIPOperations.TElKMIPResponseBatchItem Result = null;
        // An index at or beyond the count returns null instead of throwing; the "as" cast also
        // gives null for an item of another type.
        if (Index < FBatchItems.Count)
        {
            Result = FBatchItems[Index] as SBKMIPOperations.TElKMIPResponseBatchItem;
        }
        else
        {
            Result = null;
        }
        return Result; 

    }

     /// <summary>
     /// Read-only, but it returns the owned instance, so callers fill or change the nonce in place.
     /// </summary>
     public SBKMIPCommon.TElKMIPNonce Nonce 
    { 
    	get
    	{
      	  return FNonce;  
      	}  
    }    

    /// <summary>
    /// Timestamp of the Response
    /// </summary>
     public DateTime TimeStamp 
     { 
     	get
    	{
      	  return FTimeStamp;  
      	}  
      
        // Routed through SetTimeStamp so that assigning a timestamp also marks it as set.
        set 
        {
      	  SetTimeStamp(value);  
      	}
     }

    /// <summary>
    /// Batch items
    /// </summary>
     [System.Runtime.CompilerServices.IndexerName("BatchItems")]
     public SBKMIPOperations.TElKMIPResponseBatchItem this[int Index]  
     { 
     	// Exposed to other .NET languages under the name BatchItems because of the IndexerName
     	// attribute.
     	get
    	{
      	  return GetBatchItems(Index); 
  	}
     }

            /// <summary>
	/// Creates a new instance of the response message 
        /// </summary>
     public TElKMIPResponseMessage()
    {
      // An empty nonce; it is only written out once its own IsSet returns true.
      FNonce = new SBKMIPCommon.TElKMIPNonce(null, null);
      // Gives a default value but leaves FIsSetTimeStamp false, so IsSet stays false until a
      // timestamp is assigned or loaded.
      FTimeStamp = SBUtils.Unit.DateTimeNow();
    }

            /// <summary>
	/// Creates a new instance of the response message  
        /// </summary>
    public TElKMIPResponseMessage(int ProtocolVersionMajor, int ProtocolVersionMinor, System.DateTime TimeStamp) : this()
    {
      // Runs after the parameterless constructor, so the nonce and default timestamp already
      // exist.
      FProtocolVersion.Major = ProtocolVersionMajor;
      FProtocolVersion.Minor = ProtocolVersionMinor;
      // This goes through SetTimeStamp, so FIsSetTimeStamp is set for the given timestamp.
      SetTimeStamp(TimeStamp);
    }

    public override void Destroy()
    {
        object tmpObject = null;
      // FreeAndNil takes an object by ref, so the nonce passes through a temporary and the nulled
      // result is copied back.
      tmpObject = FNonce;
      SBUtils.Unit.FreeAndNil(ref tmpObject);
      FNonce = (SBKMIPCommon.TElKMIPNonce)tmpObject;
      base.Destroy();
    }

    /// <summary>
    /// Clears the message
    /// </summary>
    public override void Clear()
   {
     // The base is cleared before the nonce is reset.
     base.Clear();
     FNonce.Clear();
    }

    /// <summary>
    /// Checks the Message is set
    /// </summary>
    public override bool IsSet()
    {
        // A message also needs an explicitly set timestamp, besides whatever the base requires.
        bool Result = base.IsSet() && FIsSetTimeStamp; 
        return Result; 
    }

    /// <summary>
    /// Stores a message to node
    /// </summary>
    public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
    {
      int BatchItemsCount = 0;
      int I = 0;
      int HeaderIndex = 0;

      // Refuses to serialise an incomplete message, for example one built with the parameterless
      // constructor whose timestamp was never assigned.
      if (!IsSet())
        throw new EElKMIPError("Invalid Message");

      ANode.TagName = SB_KMIP_TAG_RESPONSE_MESSAGE;
      ANode.TagType = SB_KMIP_TYPE_STRUCTURE;

      // The header is added first and its index is kept, because the protocol version, timestamp,
      // nonce, attestation types and batch count all go inside it.
      HeaderIndex = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RESPONSE_HEADER));


      // AddChildNode(null) appends an empty child and returns its index; the protocol version then
      // fills that child.
      FProtocolVersion.SaveToNode(ANode[HeaderIndex][ANode[HeaderIndex].AddChildNode(null)]);

      ANode[HeaderIndex].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_TIME_STAMP, FTimeStamp));

      
      // The nonce appears in the header only when it is set.
      if (FNonce.IsSet())
        FNonce.SaveToNode(ANode[HeaderIndex][ANode[HeaderIndex].AddChildNode(null)]);


      // Each attestation type becomes an enumeration node with no byte payload.
      for (I = 0; I <= FAttestationTypes.Count - 1; I++ )
        ANode[HeaderIndex].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTESTATION_TYPE, SB_KMIP_TYPE_ENUMERATION,
          GetAttestationTypes(I), (byte[])null));

      // Counts only the items actually written, so the header count matches the batch-item nodes
      // that follow.
      BatchItemsCount = 0;
      // Batch items are children of the message node, not of the header; items whose IsSet is
      // false are skipped silently.
      for (I = 0; I <= FBatchItems.Count - 1; I++ )
        if (GetBatchItems(I).IsSet())
        {
          BatchItemsCount = BatchItemsCount + 1;
          GetBatchItems(I).SaveToNode(ANode[ANode.AddChildNode(null)]);
        }

      // The batch count is appended to the header last, because it is only known after the loop.
      // Example: 3 items with one unset give a count of 2.
      ANode[HeaderIndex].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_BATCH_COUNT, SB_KMIP_TYPE_INTEGER,
        (Int32)BatchItemsCount, (byte[])null));
    }

    /// <summary>
    /// Loads a message from the node
    /// </summary>
    public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
    {
      int BatchItemsRead = 0;
      int BatchItemsCount = 0;

      int I = 0;
      int Attestation = 0;
      int Index = 0;
      bool ResponseHeaderFound = false;
      bool ProtocolVerionFound = false;
      bool TimeStampFound = false;
      bool NonceFound = false;
      bool BatchCountFound = false;


      int J = 0;
      TElKMIPNode RespHeaderNode = null;


      // Every other step is skipped when the root tag is not a response message; only "Wrong Tag
      // Name" is reported.
      if (SBUtils.Unit.CompareContent(ANode.TagName, SB_KMIP_TAG_RESPONSE_MESSAGE))
      {
        BatchItemsCount = 0;
        BatchItemsRead = 0;
        // Children are handled in document order; only header and batch-item tags are expected at
        // this level.
        for (I = 0; I <= ANode.ChildNodesCount - 1; I++ )
          if (SBUtils.Unit.CompareContent(ANode[I].TagName, SB_KMIP_TAG_RESPONSE_HEADER))
          {
            // A repeated header is reported, and if ParsingError returns, the later header is
            // still parsed and its values overwrite the earlier ones.
            if (ResponseHeaderFound)
              SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_PARSING_STOPPED,
                "Message contains duplicate fields", LiberalMode, 
                ref FLoadResult, ref FLoadErrorMessage);
            else
              ResponseHeaderFound = true;
            // Header children are matched by tag. Duplicates follow the same report-then-overwrite
            // pattern, and unknown tags are reported as unknown fields.
            RespHeaderNode = ANode[I];
            for (J = 0; J <= RespHeaderNode.ChildNodesCount - 1; J++ )
              if (SBUtils.Unit.CompareContent(RespHeaderNode[J].TagName, SB_KMIP_TAG_PROTOCOL_VERSION))
              {
                if (ProtocolVerionFound)
                  SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_PARSING_STOPPED,
                    "Message contains duplicate fields", LiberalMode, 
                    ref FLoadResult, ref FLoadErrorMessage);
                else
                  ProtocolVerionFound = true;
                // A malformed protocol version is caught so it can be logged and reported through
                // ParsingError rather than escaping directly.
                try
                {
                  FProtocolVersion.LoadFromNode(RespHeaderNode[J]);
                }
                catch (Exception E)
                {                    
                  // Diagnostics are written only when a dumper exists and its level is not
                  // ddlNone: the exception text and then the offending node.
                  if ((Dumper != null) && (Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                  {
                    Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, RespHeaderNode.InternalObjectID,
                          "KMIPCommon", "SBKMIPMessage", "TElKMIPResponseMessage", "LoadFromNode", "Error on load ProtocolVersion: " + E.Message);
                    Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, RespHeaderNode.InternalObjectID,
                          "KMIPCommon", "SBKMIPMessage", "TElKMIPResponseMessage", "LoadFromNode", "Node with an error:");
                    SBKMIPEncodingCommon.Unit.DumperKMIPNode(SBDumper.TSBDumperDetailLevel.ddlError, RespHeaderNode.InternalObjectID,
                              "KMIPCommon", "SBKMIPMessage", "TElKMIPResponseMessage", "LoadFromNode",
                              RespHeaderNode[J]);
                  }                    
                  // Reported as an invalid message; in liberal mode parsing can go on with the
                  // remaining header fields.
                  SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_INVALID_MESSAGE,
                    "Invalid Protocol Version", LiberalMode, 
                    ref FLoadResult, ref	FLoadErrorMessage);
                }
              }
              else if (SBUtils.Unit.CompareContent(RespHeaderNode[J].TagName, SB_KMIP_TAG_TIME_STAMP))
              {
                if (TimeStampFound)
                  SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_PARSING_STOPPED,
                    "Message contains duplicate fields", LiberalMode, 
                    ref FLoadResult, ref FLoadErrorMessage);
                else
                  TimeStampFound = true;
                // Uses SetTimeStamp so the loaded value satisfies the IsSet check made after the
                // loop.
                SetTimeStamp(RespHeaderNode[J].ValueAsDateTime);
              }
              else if (SBUtils.Unit.CompareContent(RespHeaderNode[J].TagName, SB_KMIP_TAG_NONCE))
              {
                if (NonceFound)
                  SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_PARSING_STOPPED,
                    "Message contains duplicate fields", LiberalMode, 
                    ref FLoadResult, ref FLoadErrorMessage);
                else
                  NonceFound = true;
                try
                {
                  FNonce.LoadFromNode(RespHeaderNode[J]);
                }
                catch (Exception E)
                {
                  if ((Dumper != null) && (Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                  {
                    Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, RespHeaderNode.InternalObjectID,
                          "KMIPCommon", "SBKMIPMessage", "TElKMIPResponseMessage", "LoadFromNode", "Error on load Nonce: " + E.Message);
                    Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, RespHeaderNode.InternalObjectID,
                          "KMIPCommon", "SBKMIPMessage", "TElKMIPResponseMessage", "LoadFromNode", "Node with an error:");
                    SBKMIPEncodingCommon.Unit.DumperKMIPNode(SBDumper.TSBDumperDetailLevel.ddlError, RespHeaderNode.InternalObjectID,
                              "KMIPCommon", "SBKMIPMessage", "TElKMIPResponseMessage", "LoadFromNode",
                              RespHeaderNode[J]);
                  }                    
                  SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_INVALID_MESSAGE,
                    "Invalid Nonce", LiberalMode, 
                    ref FLoadResult, ref	FLoadErrorMessage);
                }
              }
              else if (SBUtils.Unit.CompareContent(RespHeaderNode[J].TagName,
                SB_KMIP_TAG_ATTESTATION_TYPE))
              {
                // The value is added before the range check, so an unknown type stays in the list
                // even though it is reported.
                Attestation = RespHeaderNode[J].ValueAsInteger;
                AddAttestationType(Attestation);
                if (!((Attestation >= MinAttestationType) && (Attestation <= MaxAttestationType)))
                  SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_UNKNOWN_VALUE,												
                    "Unknown Attestation Type", LiberalMode, 
                    ref FLoadResult,	ref FLoadErrorMessage);
              }
              else if (SBUtils.Unit.CompareContent(RespHeaderNode[J].TagName, SB_KMIP_TAG_BATCH_COUNT))
              {
                if (BatchCountFound)
                  SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_PARSING_STOPPED,												
                  "Message contains duplicate fields", LiberalMode, 
                    ref FLoadResult, ref FLoadErrorMessage);
                else
                  BatchCountFound = true;
                // Kept for the final comparison with the number of batch-item nodes actually seen.
                BatchItemsCount = RespHeaderNode[J].ValueAsInteger;
              }
              else
                SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_UNKNOWN_FIELDS_FOUND,
                  "Message contains unknown field(s)", LiberalMode, 
                  ref FLoadResult, ref FLoadErrorMessage);              
          }
          else if (SBUtils.Unit.CompareContent(ANode[I].TagName, SB_KMIP_TAG_BATCH_ITEM))
          {
            // Counts every batch-item node, including ones that are not loaded later.
            BatchItemsRead = BatchItemsRead + 1;


            // Both values start at -1 so their absence can be told apart from real codes.
            bool OperationFound = false;
            bool StatusFound = false;
            int TempOperation = -1;
            int TempStatus = -1;

            // A pre-scan of the item's children for the two values needed to choose the item
            // class; it stops as soon as both are found.
            for (J = 0; J <= ANode[I].ChildNodesCount - 1; J++ )
            {
              if (SBUtils.Unit.CompareContent(ANode[I][J].TagName, SB_KMIP_TAG_OPERATION))
              {
                TempOperation = ANode[I][J].ValueAsInteger;
                OperationFound = true;
              }
              if (SBUtils.Unit.CompareContent(ANode[I][J].TagName, SB_KMIP_TAG_RESULT_STATUS))
              {
                TempStatus = ANode[I][J].ValueAsInteger;
                // In strict mode, a status outside 0..3 aborts loading immediately.
                if (!((TempStatus >= SB_KMIP_OPSTS_SUCCESS) && (TempStatus <= SB_KMIP_OPSTS_OPERATION_UNDONE)) && !LiberalMode)
                  throw new EElKMIPError("Unknown Result Status");
                StatusFound = true;
              }
              if (OperationFound && StatusFound)
                break;
            }


            // Strict mode requires a status, plus an operation unless the status is
            // OPERATION_FAILED. Example: status 1 with no Operation passes, while status 0 with no
            // Operation throws "Invalid Message".
            if (LiberalMode || (StatusFound && (OperationFound || (TempStatus == SB_KMIP_OPSTS_OPERATION_FAILED))))
            {
              // Missing values reach the factory as -1.
              Index = AddBatchItem(TempOperation, TempStatus);
              
              // An item whose status is unknown is added but not parsed, so it keeps only what the
              // factory gave it.
              if ((TempStatus >= SB_KMIP_OPSTS_SUCCESS) && (TempStatus <= SB_KMIP_OPSTS_OPERATION_UNDONE))
                GetBatchItems(Index).LoadFromNode(ANode[I], LiberalMode);
            }
            else
              throw new EElKMIPError("Invalid Message");

          }
          else
            SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_UNKNOWN_FIELDS_FOUND,												
            "Message contains unknown field(s)", LiberalMode, 
              ref FLoadResult, ref FLoadErrorMessage);

        // The message is rejected when it is incomplete, when it has no items, or when the header
        // count disagrees. Example: count 2 with 3 batch-item nodes fails.
        if (!IsSet() || (BatchItemsRead != BatchItemsCount) || (BatchItemsCount == 0))
          SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_INVALID_MESSAGE,									 
          "Invalid Message", LiberalMode, 
            ref FLoadResult, ref FLoadErrorMessage);
      }
      else
        SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_INVALID_MESSAGE,												
        "Wrong Tag Name", LiberalMode, 
          ref FLoadResult, ref FLoadErrorMessage);
    }
     /// <summary>
    /// Assigns the source to the message
    /// </summary>
    public void Assign(TElKMIPResponseMessage Source)
    {
      // The copy is built from Clear's reset state; timestamp and flag are copied directly, so an
      // unset source timestamp stays unset.
      Clear();
      FProtocolVersion.Assign(Source.ProtocolVersion);
      FTimeStamp = Source.TimeStamp;
      FIsSetTimeStamp = Source.IsSetTimeStamp;
      int I = 0;
      // Attestation types are appended in the source's order.
      for (I = 0; I <= Source.AttestationTypeCount - 1; I++ )
      {
        AddAttestationType(Source.GetAttestationTypes(I));
      }
      object tmp = null;
      tmp = new TElKMIPBatchItemFactory();
      try
      {

        int TempIndex;
        // Each copy gets a new item created for the source item's operation and status, which then
        // copies the rest of the fields through Assign.
        for (I = 0; I <= Source.BatchCount - 1; I++ )
        {
           TempIndex = AddBatchItem(Source[I].Operation, Source[I].ResultStatus); 
           GetBatchItems(TempIndex).Assign(Source[I]);                
        }
      }
      finally
      {
        SBUtils.Unit.FreeAndNil(ref tmp);
      }
      // The nonce is copied into the existing owned instance, not replaced.
      FNonce.Assign(Source.Nonce);
    }

    /// <summary>
    /// Adds a batch item with the given operation and result status
    /// </summary>
    public int AddBatchItem(int Operation, int ResultStatus)
    {
      SBKMIPOperations.TElKMIPBatchItemFactory Factory;
      int Result = -1;
      // A new factory is made for each call and always freed in the finally block, even when
      // creation fails.
      Factory = new SBKMIPOperations.TElKMIPBatchItemFactory();
      try
      {
        try
        {
          // The returned index is the item's position in FBatchItems, which GetBatchItems and the
          // indexer use.
          Result = FBatchItems.Add(Factory.CreateResponseInstance(Operation, ResultStatus, true));
        }
        catch (Exception)
        {
          throw;
        }
      }
      finally
      {
        // FreeAndNil needs an object reference, hence the round trip through tmpObject.
        object tmpObject = Factory;
        SBUtils.Unit.FreeAndNil(ref tmpObject);
        Factory = (SBKMIPOperations.TElKMIPBatchItemFactory)tmpObject;
      }
      return Result;
    }

    /// <summary>
    /// Removes a batch item
    /// </summary>
    public void RemoveBatchItem(int Index)
    {
      (FBatchItems[Index] as SBKMIPOperations.TElKMIPResponseBatchItem).Free();
      // Freeing before removal means Index still refers to the same item for both steps.
      FBatchItems.RemoveAt(Index);
    }

  }


}
