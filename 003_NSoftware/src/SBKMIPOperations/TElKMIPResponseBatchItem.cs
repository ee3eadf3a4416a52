/*
 * Models one batch item of a KMIP response: operation, result status and reason, unique batch item
 * ID, result message, asynchronous correlation value and an optional message extension. SaveToNode
 * writes these as child nodes of a batch-item node. BaseLoadFromNode reads them back, returns the
 * index of the response-payload child, and checks the node against the operation and status the
 * item was constructed with. LoadFromNode first calls Clear and then BaseLoadFromNode, which
 * reports problems through SBKMIPCommon.Unit.ParsingError into FLoadResult and FLoadErrorMessage.
 */
using System;
using SBUtils;
using SBBaseClasses;
using SBKMIPEncodingCommon;
using SBKMIPConstants;
using SBKMIPCommon;
using static SBKMIPEncodingCommon.__Global;

namespace SBKMIPOperations
{
    /// <summary>
    /// The class TElKMIPResponseBatchItem implements KMIP-Response Batch Item structure
    /// </summary>
   
    public class TElKMIPResponseBatchItem : TSBDisposableBase
    {
      /// <summary>
      /// Local KMIP item type codes used when building child nodes.
      /// </summary>
      private const int SB_KMIP_TYPE_STRUCTURE = 1;
      private const int SB_KMIP_TYPE_ENUMERATION = 5;
      private const int SB_KMIP_TYPE_TEXT_STRING = 7;
      private const int SB_KMIP_TYPE_BYTE_STRING = 8;

      /// <summary>
      /// LOAD_RESULT_OK is the value restored by the constructor and Clear; the others are passed
      /// to ParsingError.
      /// </summary>
      private const int SB_KMIP_LOAD_RESULT_OK = 1;
      private const int SB_KMIP_LOAD_RESULT_UNKNOWN_FIELDS_FOUND = 2;
      private const int SB_KMIP_LOAD_RESULT_PARSING_STOPPED = 3;
      private const int SB_KMIP_LOAD_RESULT_UNKNOWN_VALUE = 4;
      private const int SB_KMIP_LOAD_RESULT_INVALID_MESSAGE = 5;

      /// <summary>
      /// Result statuses 0..3 are accepted by SetResultStatus; OPERATION_FAILED changes which
      /// fields are required.
      /// </summary>
      private const int SB_KMIP_OPSTS_SUCCESS = 0;
      private const int SB_KMIP_OPSTS_OPERATION_FAILED = 1;
      private const int SB_KMIP_OPSTS_OPERATION_UNDONE = 3;

      /// <summary>
      /// Operation 0 means none, and the operation check in BaseLoadFromNode is skipped for it;
      /// 1..41 is the range IsSet and SaveToNode accept.
      /// </summary>
      private const int SB_KMIP_OPS_NONE = 0;
      private const int MinOperation = 1;
      private const int MaxOperation = 41;

      /// <summary>
      /// Valid reasons are 1..21 or the separate value ResultReasonGeneralFailure.
      /// </summary>
      private const int MinResultReason = 1;
      private const int MaxResultReason = 21;
      private const int ResultReasonGeneralFailure = 256;

      /// <summary>
      /// Updated by reference from ParsingError during loading and exposed through LoadResult and
      /// LoadErrorMessage.
      /// </summary>
      protected internal int FLoadResult;
      protected internal string FLoadErrorMessage;
      /// <summary>
      /// Operation and status are fixed at construction and are not changed by Clear or loading;
      /// loading only compares against them.
      /// </summary>
      protected internal int FResultStatus;
      protected internal int FOperation;
      protected internal byte[] FUniqueID;
      protected internal int FResultReason;
      protected internal string FResultMessage;
      protected internal byte[] FAsynchronousCorrelationValue;
      /// <summary>
      /// Owned by this item; replaced and freed through SetMessageExtension, Clear and Destroy.
      /// </summary>
      protected internal TElKMIPMessageExtension FMessageExtension;

        /// <summary>
        /// Throws for any value outside 0..3 instead of storing it.
        /// </summary>
        protected internal void SetResultStatus(int Value)
      {
         if ((Value >= SB_KMIP_OPSTS_SUCCESS) && (Value <= SB_KMIP_OPSTS_OPERATION_UNDONE))
		  {
		    FResultStatus = Value;
		  }
		 else
         {
            throw new EElKMIPError("Unknown Result Status");
         }		
	  }
	

      /// <summary>
      /// Sets ResultReason
      /// </summary>
      protected internal void SetResultReason(int Value)
      {
        // Example: 21 and 256 are stored, while 0 or 22 throw "Unknown Result Reason".
        if ((Value == ResultReasonGeneralFailure) || ((Value >= MinResultReason) && (Value <= MaxResultReason)))
		   {
				FResultReason = Value;
		   }
		else
		   {
				throw new EElKMIPError("Unknown Result Reason");
		   }
	  }

      /// <summary>
      /// Sets Unique ID
      /// </summary>
      protected internal void SetUniqueID(byte[] Value)
      {
         // Stored through CloneArray rather than by assigning Value directly.
         FUniqueID = SBUtils.Unit.CloneArray(Value);
      }



      /// <summary>
      /// Sets AsynchronousCorrelationValue
      /// </summary>
      protected internal void SetAsynchronousCorrelationValue(byte[] Value)
      {
          FAsynchronousCorrelationValue = SBUtils.Unit.CloneArray(Value);
	  }



      /// <summary>
      /// Sets MessageExtension
      /// </summary>
      protected internal void SetMessageExtension(TElKMIPMessageExtension Value)
      {
        // The current extension is always released first, so passing null simply removes it.
        if (FMessageExtension != null)
        {
            object tmpObject = FMessageExtension;
            SBUtils.Unit.FreeAndNil(ref tmpObject);
          FMessageExtension = (TElKMIPMessageExtension)tmpObject;
        }
        if (Value != null)
        {
          // The item keeps its own new instance filled by Assign rather than holding the caller's
          // object.
          FMessageExtension = new TElKMIPMessageExtension("");
          FMessageExtension.Assign(Value);
        }
	  }

    /// <summary>
    /// Loads the response batch item from node and returns the index of the payload node
    /// </summary>
    protected internal int BaseLoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
    {
      // -1 is returned when no response-payload child exists or the tag is wrong.
      int Result = -1;
      int I = 0;
      int TempOperation = 0;
      int TempStatus = 0;

      bool OperationFound = false;
      bool StatusFound = false;
      bool ReasonFound = false;
      bool UniqueIDFound = false;
      bool MessageFound = false;
      bool CorrelationFound = false;
      bool ExtensionFound = false;
      bool PayloadFound = false;

      
      if (SBUtils.Unit.CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
      {
        // -1 marks "not present" for the checks after the loop.
        TempOperation = -1;
        TempStatus = -1;
	  	// The -1 reason sentinel lets a failed status without a Result Reason node be detected.
	  	FResultReason = -1;
		// Children are matched by tag; a repeated tag is reported, and if ParsingError returns,
		// the later value overwrites the earlier one.
		for (I = 0; I <= ANode.ChildNodesCount - 1; I++ )
		  if (SBUtils.Unit.CompareContent(ANode[I].TagName, SB_KMIP_TAG_OPERATION))
		  {
			if (OperationFound)
			  SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_PARSING_STOPPED,										  
                "Message contains duplicate fields", LiberalMode, 
                ref FLoadResult, ref FLoadErrorMessage);
		  	else
    		  OperationFound = true;
			// Only compared with FOperation after the loop, never stored.
			TempOperation = ANode[I].ValueAsInteger;
		  }
		  else if (SBUtils.Unit.CompareContent(ANode[I].TagName, SB_KMIP_TAG_RESULT_STATUS))
		  {
			if (StatusFound)
				  SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_PARSING_STOPPED,
					"Message contains duplicate fields", LiberalMode, 
                ref FLoadResult, ref FLoadErrorMessage);
			else
    		  StatusFound = true;
			TempStatus = ANode[I].ValueAsInteger;
		  }
		  else if (SBUtils.Unit.CompareContent(ANode[I].TagName, SB_KMIP_TAG_RESULT_REASON))
		  {
			if (ReasonFound)
				  SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_PARSING_STOPPED,												 
				    "Message contains duplicate fields", LiberalMode, 
                ref FLoadResult, ref FLoadErrorMessage);
			else
    		  ReasonFound = true;
			// Stored even when out of range, so an unknown reason stays in FResultReason after the
			// report.
			FResultReason = ANode[I].ValueAsInteger;
			if (!  ((FResultReason >= MinResultReason) && 
				(FResultReason <= MaxResultReason) || FResultReason == ResultReasonGeneralFailure))
				  SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_UNKNOWN_VALUE,												
			     	"Unknown Result Reason", LiberalMode, 
				ref FLoadResult, ref FLoadErrorMessage);	
		  }
		  else if (SBUtils.Unit.CompareContent(ANode[I].TagName, SB_KMIP_TAG_UNIQUE_BATCH_ITEM_ID))
		  {
			if (UniqueIDFound)
				  SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_PARSING_STOPPED,												 
				    "Message contains duplicate fields", LiberalMode, 
                ref FLoadResult, ref FLoadErrorMessage);
			else
    		  UniqueIDFound = true;
			// Unique ID and correlation value are assigned directly, not through their setters.
			FUniqueID = ANode[I].ValueAsByteArray;
		  }
		  else if (SBUtils.Unit.CompareContent(ANode[I].TagName, SB_KMIP_TAG_RESULT_MESSAGE))
		  {
			if (MessageFound)
				  SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_PARSING_STOPPED,												
				    "Message contains duplicate fields", LiberalMode, 
                ref FLoadResult, ref FLoadErrorMessage);
			else
    		  MessageFound = true;
			FResultMessage = ANode[I].ValueAsString;
		  }
		  else if (SBUtils.Unit.CompareContent(ANode[I].TagName, SB_KMIP_TAG_ASYNCHRONOUS_CORRELATION_VALUE))
		  {
			if (CorrelationFound)
				  SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_PARSING_STOPPED,												
				    "Message contains duplicate fields", LiberalMode, 
                ref FLoadResult, ref FLoadErrorMessage);
			else
    		  CorrelationFound = true;
			FAsynchronousCorrelationValue = ANode[I].ValueAsByteArray;
		  }
		  else if (SBUtils.Unit.CompareContent(ANode[I].TagName, SB_KMIP_TAG_MESSAGE_EXTENSION))
		  {
		   if (ExtensionFound)
			  SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_PARSING_STOPPED,												
			    "Message contains duplicate fields", LiberalMode, 
                ref FLoadResult, ref FLoadErrorMessage);
    		  else
            ExtensionFound = true;
            // A new extension is created here without freeing an earlier one; LoadFromNode calls
            // Clear beforehand, which releases it.
            FMessageExtension = new TElKMIPMessageExtension("");
		    try
		    {
		      FMessageExtension.LoadFromNode(ANode[I]);
		    }
		    catch (Exception)
			{
				 SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_INVALID_MESSAGE,													
				   "Invalid Message Extension", LiberalMode, 
				ref FLoadResult, ref FLoadErrorMessage); 
			}
          }
		  else if (SBUtils.Unit.CompareContent(ANode[I].TagName, SB_KMIP_TAG_RESPONSE_PAYLOAD))
		  { 
			if (PayloadFound)
				  SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_PARSING_STOPPED,												
				    "Message contains duplicate fields", LiberalMode, 
                ref FLoadResult, ref FLoadErrorMessage);
			else
    		  PayloadFound = true;
    		// Keeps the payload's child index so the caller can parse the payload node itself.
    		Result = I;
		  }
		  else 
				SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_UNKNOWN_FIELDS_FOUND,												
			     "Message contains unknown field(s)", LiberalMode, 
				ref FLoadResult, ref FLoadErrorMessage);
	
			 
		// A batch item must carry a Result Status node.
		if (TempStatus == -1)
      		SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_INVALID_MESSAGE,														 
                "Invalid Batch Item", LiberalMode, 
                ref FLoadResult, ref FLoadErrorMessage);

		// The status in the node must equal the one the item was constructed with, for example the
		// one chosen in the message's pre-scan.
		if (TempStatus != FResultStatus)
			SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_INVALID_MESSAGE,														 
                "Wrong Result Status", LiberalMode, 
                ref FLoadResult, ref FLoadErrorMessage);

        // Every status except OPERATION_FAILED needs an Operation node.
        if ((FResultStatus != SB_KMIP_OPSTS_OPERATION_FAILED) && (TempOperation == -1))
			SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_INVALID_MESSAGE,
                "Invalid Batch Item", LiberalMode, 
                ref FLoadResult, ref FLoadErrorMessage);
 
        // Example: an item constructed with status 1 whose node has no Result Reason keeps
        // FResultReason at -1 and is reported here.
        if ((FResultStatus == SB_KMIP_OPSTS_OPERATION_FAILED) && (FResultReason == -1))
			SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_INVALID_MESSAGE,
                "Invalid Batch Item", LiberalMode, 
                ref FLoadResult, ref FLoadErrorMessage);
		
 
        // The check is skipped when the item was built with operation 0 or the node has no
        // Operation.
        if ((FOperation != SB_KMIP_OPS_NONE) && (TempOperation != -1) && (TempOperation != FOperation))
			SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_INVALID_MESSAGE,
                "Wrong Operation", LiberalMode, 
                ref FLoadResult, ref FLoadErrorMessage);
 
        // A payload is mandatory unless the operation failed.
        if ((FResultStatus != SB_KMIP_OPSTS_OPERATION_FAILED) && (Result == -1))
			SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_INVALID_MESSAGE,
                "Invalid Batch Item", LiberalMode, 
                ref FLoadResult, ref FLoadErrorMessage);

      }
      else
        SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_INVALID_MESSAGE,
          "Wrong Tag Name", LiberalMode, 
          ref FLoadResult, ref FLoadErrorMessage);
      // On the wrong-tag path, Result is still -1.
      return Result; 
	}

    /// <summary>
    /// Clears the message 
    /// </summary>
    protected internal virtual void Clear()
    {
	  // Resets only the optional fields and load state; FOperation and FResultStatus are left as
	  // they are.
	  FResultReason = 0;
      FUniqueID = SBUtils.Unit.EmptyArray();
      FAsynchronousCorrelationValue = SBUtils.Unit.EmptyArray();
      FResultMessage = "";
      if (FMessageExtension != null)
      {
        object tmpObject = FMessageExtension;
        SBUtils.Unit.FreeAndNil(ref tmpObject);
        FMessageExtension = (TElKMIPMessageExtension)tmpObject;
      }
      // A fresh load starts from OK so that only new problems show up in LoadResult.
      FLoadResult = SB_KMIP_LOAD_RESULT_OK;
      FLoadErrorMessage = "";
    }
    /// <summary>
    /// Creates a new instance of the class. The mandatory parameters of the response are passed to
    /// constructor
    /// </summary>
     public TElKMIPResponseBatchItem(int Operation, int ResultStatus, byte[] UniqueID = null)
    {
      // Neither value is range-checked here, unlike the ResultStatus setter.
      FOperation = Operation;
      FResultStatus = ResultStatus;
      // The correlation value is not assigned here; SaveToNode treats null as empty.
      FUniqueID = SBUtils.Unit.CloneArray(UniqueID);
      FMessageExtension = null;
      FLoadResult = SB_KMIP_LOAD_RESULT_OK;
      FLoadErrorMessage = "";
      FResultMessage = ""; 
    }


      /// <summary>
      /// Destroys the current instance of the class 
      /// </summary>
      public override void Destroy()
      {
        // Releases the owned extension before base cleanup.
        if (FMessageExtension != null)
        {
          object tmpObject = FMessageExtension;
          SBUtils.Unit.FreeAndNil(ref tmpObject);
          FMessageExtension = (TElKMIPMessageExtension)tmpObject;
        }
        base.Destroy();
      }

      /// <summary>
      /// Checks if a message is set
      /// </summary>
      public virtual bool IsSet()
        {
             bool Result = false;
      // A failed item needs a positive reason; any other item needs an operation in 1..41.
      // Example: status 1 with reason 5 is set whatever the operation, and status 0 with operation
      // 0 is not.
      if ((FResultStatus != SB_KMIP_OPSTS_OPERATION_FAILED) || (FResultReason > 0))
        Result = ((FResultStatus == SB_KMIP_OPSTS_OPERATION_FAILED) || ((FOperation >= MinOperation) && (FOperation <= MaxOperation)));
      else
        Result = false;
      return Result; 
	}


        /// <summary>
	/// Stores the object to the KMIP node
        /// </summary>
     public virtual  void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
     {
	  // Children always come in the order operation, unique ID, status, reason, message,
	  // correlation value, extension; no payload node is written here.
	  ANode.TagName = SB_KMIP_TAG_BATCH_ITEM;
	  ANode.TagType = SB_KMIP_TYPE_STRUCTURE;

      // An operation outside 1..41, such as 0, is left out.
      if (FOperation >= MinOperation && FOperation <= MaxOperation)
        ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_OPERATION,
          SB_KMIP_TYPE_ENUMERATION, FOperation, (byte[])null));

      // A null ID is treated as empty and is not written.
      if ((FUniqueID != null ? 
      (System.Array)FUniqueID : new byte[] {}).Length > 0)
        ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_UNIQUE_BATCH_ITEM_ID,
          SB_KMIP_TYPE_BYTE_STRING, FUniqueID));

      // The status is always written.
      ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RESULT_STATUS,
        SB_KMIP_TYPE_ENUMERATION, FResultStatus, (byte[])null));

      // Reasons of 0 or the -1 load sentinel are omitted.
      if (FResultReason > 0)
        ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RESULT_REASON,
          SB_KMIP_TYPE_ENUMERATION, FResultReason, (byte[])null));

	  // An empty message is omitted.
	  if (FResultMessage != "")
        ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RESULT_MESSAGE,
          SB_KMIP_TYPE_TEXT_STRING, FResultMessage));

      if ((FAsynchronousCorrelationValue != null ? 
      (System.Array)FAsynchronousCorrelationValue : new byte[] {}).Length > 0)
        ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ASYNCHRONOUS_CORRELATION_VALUE,
          SB_KMIP_TYPE_BYTE_STRING, FAsynchronousCorrelationValue));

      // The extension fills a new empty child added through AddChildNode(null).
      if (FMessageExtension != null)
        FMessageExtension.SaveToNode(ANode[ANode.AddChildNode(null)]);
       
    }
    
    
    /// <summary>
	/// Loads a message from an existing KMIP node
	/// </summary>
      public virtual void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
    {	
        // The tag is checked before Clear, so a wrongly tagged node leaves the current fields
        // untouched.
        if (SBUtils.Unit.CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
        {
            // Clear frees any earlier extension and resets the load state before parsing.
            Clear();
            // BaseLoadFromNode always gets true, so the caller's LiberalMode affects only the tag
            // check in this method.
            BaseLoadFromNode(ANode, true);
      	}
      	else
        	SBKMIPCommon.Unit.ParsingError(SB_KMIP_LOAD_RESULT_INVALID_MESSAGE,
          	"Wrong Tag Name", LiberalMode, 
          	ref FLoadResult, ref FLoadErrorMessage);

    }

     /// <summary>
     /// Assigns the source to the message
     /// </summary>
     public virtual void Assign(TElKMIPResponseBatchItem Source)
      {
        // Clear runs first, so fields the source leaves empty do not keep old values.
        Clear();
        // Status, operation and reason are copied into the fields directly, bypassing the setters'
        // range checks, so a -1 reason carries over.
        FResultStatus = Source.ResultStatus;
        FOperation = Source.Operation;
        SetUniqueID(Source.UniqueID);
        FResultReason = Source.ResultReason;
        FResultMessage = Source.ResultMessage;
        SetAsynchronousCorrelationValue(Source.AsynchronousCorrelationValue);
        // The extension goes through SetMessageExtension, giving this item its own instance.
        SetMessageExtension(Source.MessageExtension);
      }
        /// <summary>
        /// The operation
        /// </summary>
        public int Operation 
        {
            // Read-only; the operation can only be set through the constructor or Assign.
            get
            {
                return FOperation;  
            }
        }

        /// <summary>
        /// Sets a Result Status
        /// </summary>
        public int ResultStatus 
        {
            get
            {
                  return FResultStatus;
            }
            
            set
            {
                  // The setter validates the value, unlike the constructor and Assign.
                  SetResultStatus(value);
            }
        }

        /// <summary>
	    /// Sets the unique ID
        /// </summary>
        public byte[] UniqueID 
        {
            get
            {
                // Returns the stored array itself, so changes to it change this item.
                return FUniqueID;  
            }
            
            set
            { 
                SetUniqueID(value);
            }
        }

        /// <summary>
        /// Sets a result reason
        /// </summary>
        public int ResultReason 
        {
            get
            {
                return FResultReason;
            }
            
            set
            {
          	 // Throws for values outside 1..21 other than 256.
          	 SetResultReason(value);
            }
        }

        /// <summary>
        /// Sets a result message
        /// </summary>
        public string ResultMessage 
        {
            get
            {
    		    return FResultMessage;
		    }
            
            set
            {
		    // Stored without checks; SaveToNode omits it when empty.
		    FResultMessage = value;
            }
        }

        /// <summary>
	    /// Sets the AsynchronousCorrelationValue
        /// </summary>
        public byte[] AsynchronousCorrelationValue 
        {
            get
            {
                  // Returns the stored array; the setter goes through CloneArray.
                  return FAsynchronousCorrelationValue;
            }

            set
            {
                  SetAsynchronousCorrelationValue(value);
            }
        }

        /// <summary>
	    /// Sets the MessageExtension
        /// </summary>
        public TElKMIPMessageExtension MessageExtension 
        {
            get
            {
                  // Returns the owned instance, which Clear, Destroy or a later set will free.
                  return FMessageExtension;
            }
            
            set
            {
                  SetMessageExtension(value);
            }
        }

      /// <summary>
      /// Tells the result of load operation
      /// </summary>
      public int LoadResult
      {
          get
          {
              // OK after construction or Clear; otherwise the code set by the last ParsingError
              // call.
              return FLoadResult; 
          }
      }

      /// <summary>
      /// Tells the error message encountered in load operation
      /// </summary>
      public string LoadErrorMessage
      {
          get
          {
              // Empty until a parsing problem is reported.
              return FLoadErrorMessage; 
          }
      }
   }
}
