/*
 * Two KMIP request batch items, one for signing and one for signature verification, hold a request
 * payload and move it to and from a TElKMIPNode tree. Callers fill the properties, and the setters
 * copy the byte arrays and the cryptographic parameters. SaveToNode writes the base item header,
 * then a request payload node holding only fields that are non-empty or true. LoadFromNode runs
 * the reverse path: it checks the batch item tag, clears the object, lets the base class find the
 * payload, and assigns each recognised child. Duplicate and unknown tags are reported through
 * ParsingError. The two classes differ only in the number passed to the base constructor and the
 * verify request's extra signature data field.
 */
using System;

using SBKMIPAttributes;
using SBKMIPCommon;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBKMIPUtils;
using SBUtils;

namespace SBKMIPOperations
{

  /// <summary>
  /// Request item carrying a unique identifier, optional cryptographic parameters, data, a
  /// correlation value and init/final flags; the constructor passes 33 to the base class.
  /// </summary>
  public class TElKMIPSignRequest: TElKMIPRequestBatchItem
  {
    protected internal string FUniqueIdentifier;
    /// <summary>
    /// Owned copy, set only through SetCryptographicParameters or LoadFromNode and released by
    /// Clear, Destroy and the setter; null means the payload omits it.
    /// </summary>
    protected internal TElKMIPCryptographicParameters FCryptographicParameters;
    /// <summary>
    /// Never null after construction or Clear; an empty array means no Data element is written.
    /// </summary>
    protected internal byte[] FData;
    protected internal byte[] FCorrelationValue;
    /// <summary>
    /// Written only when true, so false and absent look the same in the saved payload.
    /// </summary>
    protected internal bool FInitIndicator;
    protected internal bool FFinalIndicator;


    #region Setters
    /// <summary>
    /// Frees any held parameters first, then stores a fresh copy made with Assign rather than
    /// keeping the caller's object; passing null leaves the field null.
    /// </summary>
    protected internal void SetCryptographicParameters(TElKMIPCryptographicParameters Value)
    {
      if (FCryptographicParameters != null)
      {
        {
          // FreeAndNil takes a ref object, so the field goes through a temporary of type object
          // and is cast back, which leaves it null.
          object __tempVar0 = FCryptographicParameters; SBUtils.__Global.FreeAndNil(ref __tempVar0); FCryptographicParameters = (TElKMIPCryptographicParameters)__tempVar0;
        }
      }

      if (Value != null)
      {
        FCryptographicParameters = new TElKMIPCryptographicParameters();
        FCryptographicParameters.Assign(Value);
      }
    }


    protected internal void SetData(byte[] Value)
    {
      // Stores a clone, so later changes to the caller's array do not alter the request.
      FData = SBUtils.__Global.CloneArray(Value);
    }


    protected internal void SetCorrelationValue(byte[] Value)
    {
      FCorrelationValue = SBUtils.__Global.CloneArray(Value);
    }

    #endregion

    /// <summary>
    /// Returns the payload to the constructor defaults after the base state is reset; LoadFromNode
    /// calls it before parsing, so no field from an earlier load survives.
    /// </summary>
    protected internal override void Clear()
    {
      base.Clear();
      FUniqueIdentifier = "";
      FInitIndicator = false;
      FFinalIndicator = false;
      FData = SBUtils.__Global.EmptyArray();
      FCorrelationValue = SBUtils.__Global.EmptyArray();
      if (FCryptographicParameters != null)
        {
          object __tempVar0 = FCryptographicParameters; SBUtils.__Global.FreeAndNil(ref __tempVar0); FCryptographicParameters = (TElKMIPCryptographicParameters)__tempVar0;
        }

    }
    /// <summary>
    /// UniqueID is handed to the base class along with 33; the payload starts with empty arrays and
    /// no cryptographic parameters.
    /// </summary>
    public TElKMIPSignRequest(string UniqueIdentifier = "", byte[] UniqueID = null): base((byte)33, UniqueID)
    {
      FCryptographicParameters = null;
      FInitIndicator = false;
      FFinalIndicator = false;
      FData = SBUtils.__Global.EmptyArray();
      FCorrelationValue = SBUtils.__Global.EmptyArray();
      FUniqueIdentifier = UniqueIdentifier;
    }

    /// <summary>
    /// Releases the owned parameters before the base class tears down its own state.
    /// </summary>
    public override void Destroy()
    {
      if (FCryptographicParameters != null)
        {
          object __tempVar0 = FCryptographicParameters; SBUtils.__Global.FreeAndNil(ref __tempVar0); FCryptographicParameters = (TElKMIPCryptographicParameters)__tempVar0;
        }

      base.Destroy();
    }

    /// <summary>
    /// Validity depends only on the base item; no payload field is required, so an empty payload
    /// still counts as set.
    /// </summary>
    public override bool IsSet()
    {
      bool Result = false;
      Result = base.IsSet();
      return Result;
    }

    /// <summary>
    /// Throws EElKMIPError when the item is not set, before anything is written to ANode.
    /// </summary>
    public override void SaveToNode(TElKMIPNode ANode)
    {
      int NewChild = 0;
      if (!IsSet())
        throw new EElKMIPError("Invalid Batch Item");

      // Base fields come first; the payload node is appended after them, and NewChild keeps its
      // index so that each field below goes into it.
      base.SaveToNode(ANode);
      NewChild = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
      if (FUniqueIdentifier != "")
        ANode[NewChild].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_TEXTSTRING, FUniqueIdentifier));

      // AddChildNode(null) returns the index of a new child slot in the payload, and the
      // parameters serialise themselves into that slot.
      if (FCryptographicParameters != null)
        FCryptographicParameters.SaveToNode(ANode[NewChild][ANode[NewChild].AddChildNode(null)], false);

      // Null and zero-length data are both skipped, so a loaded object cannot tell them apart;
      // Clear turns either into an empty array.
      if (((FData != null) && ((uint)(((System.Array)FData).Length) > 0)))
        ANode[NewChild].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA, SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_BYTESTRING, FData));

      if (((FCorrelationValue != null) && ((uint)(((System.Array)FCorrelationValue).Length) > 0)))
        ANode[NewChild].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE, SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_BYTESTRING, FCorrelationValue));

      // Indicators are written only when true; for example, Init true and Final false yield a
      // single Init Indicator element.
      if (FInitIndicator)
        ANode[NewChild].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INIT_INDICATOR, FInitIndicator));

      if (FFinalIndicator)
        ANode[NewChild].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FINAL_INDICATOR, FFinalIndicator));

    }




    /// <summary>
    /// Errors go to ParsingError together with LiberalMode, FLoadResult and FLoadErrorMessage, so
    /// whether a bad field stops the load is decided there; the flags below record which tags have
    /// been seen.
    /// </summary>
    public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
    {
      int Idx = 0;
      int pos = 0;
      bool UniqueIdentifierFound = false;
      bool CryptographicParametersFound = false;
      bool DataFound = false;
      bool CorrelationValueFound = false;
      bool InitIndicatorFound = false;
      bool FinalIndicatorFound = false;
      // Anything other than a batch item node is reported as a wrong tag and leaves the object
      // untouched, since Clear has not yet run.
      if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
      {
        Clear();
        // BaseLoadFromNode reads the base fields and returns the index of the payload child, or -1
        // when none is found.
        pos = BaseLoadFromNode(ANode, true);
        if (pos > -1)
        {
          TElKMIPNode local = ANode[pos];
          // stop starts at the last index and is raised to the count, so the do-while visits 0 to
          // count-1; with 3 children, stop becomes 3 and Idx takes 0, 1 and 2, while an empty
          // payload skips the loop.
          int stop = local.ChildNodesCount - 1;
          Idx = 0;
          if (Idx <= stop)
          {
            stop++;
            do
            {
              if (SBUtils.__Global.CompareContent(local[Idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
              {
                // A duplicate is reported, but the assignment below still runs, so the last
                // occurrence wins.
                if (UniqueIdentifierFound)
                  SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                else
                  UniqueIdentifierFound = true;

                FUniqueIdentifier = local[Idx].ValueAsString;
              }
              else if (SBUtils.__Global.CompareContent(local[Idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS))
              {
                if (CryptographicParametersFound)
                  SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                else
                  CryptographicParametersFound = true;

                // A new object replaces the field on every occurrence, duplicates included.
                FCryptographicParameters = new TElKMIPCryptographicParameters();
                try
                {
                  FCryptographicParameters.LoadFromNode(local[Idx], false);
                }
                catch (Exception E)
                {
                  {
                    // When parsing fails, the partial parameters are freed, leaving the field
                    // null, and an error is reported instead of letting the exception propagate
                    // from here.
                    object __tempVar1 = FCryptographicParameters; SBUtils.__Global.FreeAndNil(ref __tempVar1); FCryptographicParameters = (TElKMIPCryptographicParameters)__tempVar1;
                  } SBKMIPCommon.__Global.ParsingError(5, "Invalid Cryptographic Parameters", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
              }
              else if (SBUtils.__Global.CompareContent(local[Idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA))
              {
                if (DataFound)
                  SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                else
                  DataFound = true;

                // The node's byte array is stored as returned, without the clone that SetData
                // makes.
                FData = local[Idx].ValueAsByteArray;
              }
              else if (SBUtils.__Global.CompareContent(local[Idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE))
              {
                if (CorrelationValueFound)
                  SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                else
                  CorrelationValueFound = true;

                FCorrelationValue = local[Idx].ValueAsByteArray;
              }
              else if (SBUtils.__Global.CompareContent(local[Idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INIT_INDICATOR))
              {
                if (InitIndicatorFound)
                  SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                else
                  InitIndicatorFound = true;

                // Booleans are read as sent, so an explicit false element is accepted and stored.
                FInitIndicator = local[Idx].ValueAsBoolean;
              }
              else if (SBUtils.__Global.CompareContent(local[Idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FINAL_INDICATOR))
              {
                if (FinalIndicatorFound)
                  SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                else
                  FinalIndicatorFound = true;

                FFinalIndicator = local[Idx].ValueAsBoolean;
              }
              else
                SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);


              // Unknown tags reach the final else, are reported with code 2 and are otherwise
              // ignored; the index advances for every child either way.
              Idx++;
            } while (Idx != stop);
          }
        }
        else
          SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);

        // Because IsSet checks only the base item, this reports base-level failures, not missing
        // payload fields.
        if (!IsSet())
          SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);

      }
      else
        SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);

    }



    /// <summary>
    /// Deep copy from another sign request; any other item type throws EElKMIPError before any
    /// field changes.
    /// </summary>
    public override void Assign(TElKMIPRequestBatchItem Source)
    {
      if (!(Source is TElKMIPSignRequest))
        throw new EElKMIPError("Invalid type cast");

      base.Assign(Source);
      FUniqueIdentifier = (Source as TElKMIPSignRequest).UniqueIdentifier;
      // Arrays and parameters go through the setters, so this object gets its own copies; the
      // identifier and flags are plain assignments.
      SetData((Source as TElKMIPSignRequest).Data);
      SetCorrelationValue((Source as TElKMIPSignRequest).CorrelationValue);
      FInitIndicator = (Source as TElKMIPSignRequest).InitIndicator;
      FFinalIndicator = (Source as TElKMIPSignRequest).FinalIndicator;
      SetCryptographicParameters((Source as TElKMIPSignRequest).CryptographicParameters);
    }

    /// <summary>
    /// String property with no copying or validation; an empty string means no Unique Identifier
    /// element is saved.
    /// </summary>
    public string UniqueIdentifier { get { return FUniqueIdentifier; } set { FUniqueIdentifier = value; } }
    public TElKMIPCryptographicParameters CryptographicParameters { get { return FCryptographicParameters; } set { SetCryptographicParameters(value); } }
    /// <summary>
    /// The getter returns the stored array itself, so edits through it change the request; the
    /// setter clones.
    /// </summary>
    public byte[] Data { get { return FData; } set { SetData(value); } }
    public byte[] CorrelationValue { get { return FCorrelationValue; } set { SetCorrelationValue(value); } }
    public bool InitIndicator { get { return FInitIndicator; } set { FInitIndicator = value; } }
    public bool FinalIndicator { get { return FFinalIndicator; } set { FFinalIndicator = value; } }

  }


  /// <summary>
  /// Verification counterpart of the sign request, with the same payload plus SignatureData and 34
  /// passed to the base class; ownership, save and load follow the same rules.
  /// </summary>
  public class TElKMIPSignatureVerifyRequest : TElKMIPRequestBatchItem
  {
    protected internal string FUniqueIdentifier;
    protected internal TElKMIPCryptographicParameters FCryptographicParameters;
    protected internal byte[] FData;
    /// <summary>
    /// Same empty-array default and omission rule as FData, written under the signature data tag.
    /// </summary>
    protected internal byte[] FSignatureData;
    protected internal byte[] FCorrelationValue;
    protected internal bool FInitIndicator;
    protected internal bool FFinalIndicator;


    #region Setters
    /// <summary>
    /// Same free-then-copy rule as the sign request setter, so the item always owns its parameters.
    /// </summary>
    protected internal void SetCryptographicParameters(TElKMIPCryptographicParameters Value)
    {
      if (FCryptographicParameters != null)
      {
        {
          object __tempVar0 = FCryptographicParameters; SBUtils.__Global.FreeAndNil(ref __tempVar0); FCryptographicParameters = (TElKMIPCryptographicParameters)__tempVar0;
        }
      }

      if (Value != null)
      {
        FCryptographicParameters = new TElKMIPCryptographicParameters();
        FCryptographicParameters.Assign(Value);
      }
    }


    protected internal void SetData(byte[] Value)
    {
      FData = SBUtils.__Global.CloneArray(Value);
    }


    /// <summary>
    /// Clones the signature bytes; a null or empty signature is omitted by SaveToNode either way.
    /// </summary>
    protected internal void SetSignatureData(byte[] Value)
    {
      FSignatureData = SBUtils.__Global.CloneArray(Value);
    }


    protected internal void SetCorrelationValue(byte[] Value)
    {
      FCorrelationValue = SBUtils.__Global.CloneArray(Value);
    }

    #endregion

    /// <summary>
    /// Also resets SignatureData, so a reused object cannot keep a signature from a previous load.
    /// </summary>
    protected internal override void Clear()
    {
      base.Clear();
      FUniqueIdentifier = "";
      FInitIndicator = false;
      FFinalIndicator = false;
      FData = SBUtils.__Global.EmptyArray();
      FSignatureData = SBUtils.__Global.EmptyArray();
      FCorrelationValue = SBUtils.__Global.EmptyArray();
      if (FCryptographicParameters != null)
        {
          object __tempVar0 = FCryptographicParameters; SBUtils.__Global.FreeAndNil(ref __tempVar0); FCryptographicParameters = (TElKMIPCryptographicParameters)__tempVar0;
        }

    }
    /// <summary>
    /// Passes 34 and UniqueID to the base; every array starts empty rather than null.
    /// </summary>
    public TElKMIPSignatureVerifyRequest(string UniqueIdentifier = "", byte[] UniqueID = null): base((byte)34, UniqueID)
    {
      FCryptographicParameters = null;
      FInitIndicator = false;
      FFinalIndicator = false;
      FData = SBUtils.__Global.EmptyArray();
      FSignatureData = SBUtils.__Global.EmptyArray();
      FCorrelationValue = SBUtils.__Global.EmptyArray();
      FUniqueIdentifier = UniqueIdentifier;
    }

    /// <summary>
    /// Frees the parameters and then calls base.Destroy, in the same order as the sign request.
    /// </summary>
    public override void Destroy()
    {
      if (FCryptographicParameters != null)
        {
          object __tempVar0 = FCryptographicParameters; SBUtils.__Global.FreeAndNil(ref __tempVar0); FCryptographicParameters = (TElKMIPCryptographicParameters)__tempVar0;
        }

      base.Destroy();
    }

    /// <summary>
    /// Only the base item decides validity; missing data or signature does not make the item unset.
    /// </summary>
    public override bool IsSet()
    {
      bool Result = false;
      Result = base.IsSet();
      return Result;
    }

    /// <summary>
    /// Element order in the payload is identifier, parameters, data, signature data, correlation
    /// value, then the init and final indicators.
    /// </summary>
    public override void SaveToNode(TElKMIPNode ANode)
    {
      int NewChild = 0;
      if (!IsSet())
        throw new EElKMIPError("Invalid Batch Item");

      base.SaveToNode(ANode);
      NewChild = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
      if (FUniqueIdentifier != "")
        ANode[NewChild].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_TEXTSTRING, FUniqueIdentifier));

      if (FCryptographicParameters != null)
        FCryptographicParameters.SaveToNode(ANode[NewChild][ANode[NewChild].AddChildNode(null)], false);

      if (((FData != null) && ((uint)(((System.Array)FData).Length) > 0)))
        ANode[NewChild].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA, SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_BYTESTRING, FData));

      // Signature data follows Data; an empty signature is omitted just like empty data.
      if (((FSignatureData != null) && ((uint)(((System.Array)FSignatureData).Length) > 0)))
        ANode[NewChild].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SIGNATURE_DATA, SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_BYTESTRING, FSignatureData));

      if (((FCorrelationValue != null) && ((uint)(((System.Array)FCorrelationValue).Length) > 0)))
        ANode[NewChild].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE, SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_BYTESTRING, FCorrelationValue));

      if (FInitIndicator)
        ANode[NewChild].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INIT_INDICATOR, FInitIndicator));

      if (FFinalIndicator)
        ANode[NewChild].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FINAL_INDICATOR, FFinalIndicator));

    }




    /// <summary>
    /// Mirrors the sign request parser with one extra branch for signature data; each tag has its
    /// own flag, so duplicates are detected per tag.
    /// </summary>
    public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
    {
      int Idx = 0;
      int pos = 0;
      bool UniqueIdentifierFound = false;
      bool CryptographicParametersFound = false;
      bool DataFound = false;
      bool SignatureDataFound = false;
      bool CorrelationValueFound = false;
      bool InitIndicatorFound = false;
      bool FinalIndicatorFound = false;
      if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
      {
        Clear();
        // Clear runs before the base read, so the payload fields start from defaults even when the
        // base finds no payload.
        pos = BaseLoadFromNode(ANode, true);
        if (pos > -1)
        {
          TElKMIPNode local = ANode[pos];
          // Uses the same count-based bounds as the sign request loop; zero children skip the
          // body.
          int stop = local.ChildNodesCount - 1;
          Idx = 0;
          if (Idx <= stop)
          {
            stop++;
            do
            {
              if (SBUtils.__Global.CompareContent(local[Idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
              {
                if (UniqueIdentifierFound)
                  SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                else
                  UniqueIdentifierFound = true;

                FUniqueIdentifier = local[Idx].ValueAsString;
              }
              else if (SBUtils.__Global.CompareContent(local[Idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS))
              {
                if (CryptographicParametersFound)
                  SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                else
                  CryptographicParametersFound = true;

                // As in the sign request, each occurrence creates a new parameters object, and a
                // parse failure leaves the field null.
                FCryptographicParameters = new TElKMIPCryptographicParameters();
                try
                {
                  FCryptographicParameters.LoadFromNode(local[Idx], false);
                }
                catch (Exception E)
                {
                  {
                    object __tempVar1 = FCryptographicParameters; SBUtils.__Global.FreeAndNil(ref __tempVar1); FCryptographicParameters = (TElKMIPCryptographicParameters)__tempVar1;
                  } SBKMIPCommon.__Global.ParsingError(5, "Invalid Cryptographic Parameters", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
              }
              else if (SBUtils.__Global.CompareContent(local[Idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA))
              {
                if (DataFound)
                  SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                else
                  DataFound = true;

                FData = local[Idx].ValueAsByteArray;
              }
              else if (SBUtils.__Global.CompareContent(local[Idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SIGNATURE_DATA))
              {
                if (SignatureDataFound)
                  SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                else
                  SignatureDataFound = true;

                // Stored without cloning; a duplicate signature data element overwrites the first.
                FSignatureData = local[Idx].ValueAsByteArray;
              }
              else if (SBUtils.__Global.CompareContent(local[Idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE))
              {
                if (CorrelationValueFound)
                  SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                else
                  CorrelationValueFound = true;

                FCorrelationValue = local[Idx].ValueAsByteArray;
              }
              else if (SBUtils.__Global.CompareContent(local[Idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INIT_INDICATOR))
              {
                if (InitIndicatorFound)
                  SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                else
                  InitIndicatorFound = true;

                FInitIndicator = local[Idx].ValueAsBoolean;
              }
              else if (SBUtils.__Global.CompareContent(local[Idx].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FINAL_INDICATOR))
              {
                if (FinalIndicatorFound)
                  SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                else
                  FinalIndicatorFound = true;

                FFinalIndicator = local[Idx].ValueAsBoolean;
              }
              else
                SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);


              Idx++;
            } while (Idx != stop);
          }
        }
        else
          SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);

        // Final check on the base item after all children are read, reported with code 5 like a
        // missing payload.
        if (!IsSet())
          SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);

      }
      else
        SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);

    }



    /// <summary>
    /// Requires a TElKMIPSignatureVerifyRequest source and otherwise throws before copying
    /// anything.
    /// </summary>
    public override void Assign(TElKMIPRequestBatchItem Source)
    {
      if (!(Source is TElKMIPSignatureVerifyRequest))
        throw new EElKMIPError("Invalid type cast");

      base.Assign(Source);
      FUniqueIdentifier = (Source as TElKMIPSignatureVerifyRequest).UniqueIdentifier;
      SetData((Source as TElKMIPSignatureVerifyRequest).Data);
      // Signature bytes are cloned through the setter, like the data and correlation value.
      SetSignatureData((Source as TElKMIPSignatureVerifyRequest).SignatureData);
      SetCorrelationValue((Source as TElKMIPSignatureVerifyRequest).CorrelationValue);
      FInitIndicator = (Source as TElKMIPSignatureVerifyRequest).InitIndicator;
      FFinalIndicator = (Source as TElKMIPSignatureVerifyRequest).FinalIndicator;
      // Parameters are copied last; a source without them leaves this item's parameters freed and
      // null.
      SetCryptographicParameters((Source as TElKMIPSignatureVerifyRequest).CryptographicParameters);
    }

    public string UniqueIdentifier { get { return FUniqueIdentifier; } set { FUniqueIdentifier = value; } }
    public TElKMIPCryptographicParameters CryptographicParameters { get { return FCryptographicParameters; } set { SetCryptographicParameters(value); } }
    public byte[] Data { get { return FData; } set { SetData(value); } }
    /// <summary>
    /// The getter exposes the internal array; the setter stores a clone.
    /// </summary>
    public byte[] SignatureData { get { return FSignatureData; } set { SetSignatureData(value); } }
    public byte[] CorrelationValue { get { return FCorrelationValue; } set { SetCorrelationValue(value); } }
    public bool InitIndicator { get { return FInitIndicator; } set { FInitIndicator = value; } }
    /// <summary>
    /// Flags are plain fields; only true values reach the SaveToNode output.
    /// </summary>
    public bool FinalIndicator { get { return FFinalIndicator; } set { FFinalIndicator = value; } }

  }
}
