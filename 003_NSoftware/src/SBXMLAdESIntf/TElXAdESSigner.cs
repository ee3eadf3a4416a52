/*
 * Builds the XAdES qualifying properties for an XML signature and then adds data-object
 * timestamps, counter-signatures, signature timestamps, validation data and archive timestamps to
 * it. Generate creates a new owned QualifyingProperties object from the configured signing time,
 * roles, production places, policy and signing certificates. Until that object has an XML element,
 * the Add*Timestamp and AddCounterSignature calls only queue their TSP client or signer in a list.
 * Once the element exists, those calls act at once. TimestampDataObjects and AddUnsignedObjects
 * drain the queues, and AddUnsignedObjects raises FXAdESForm step by step up to the requested
 * form. The XAdESForm and XAdESVersion setters keep form and version consistent with each other.
 */
using System;
namespace SBXMLAdESIntf
{
  public class TElXAdESSigner : TElXAdESProcessor
  {
    /// <summary>
    /// Signers queued by AddCounterSignature while the qualifying properties have no XML element;
    /// AddUnsignedObjects replays them in insertion order.
    /// </summary>
    protected SBLists.ArrayList FCounterSignatures;
    /// <summary>
    /// Default TSP client. Setting it non-null through SetTSPClient raises the form, and
    /// AddUnsignedObjects uses it for the signature, SigAndRefs, RefsOnly and archive timestamps,
    /// depending on the requested form.
    /// </summary>
    protected SBTSPClient.TElCustomTSPClient FTSPClient;
    /// <summary>
    /// Clients queued by AddAllDataObjectsTimestamp; TimestampDataObjects adds one
    /// AllDataObjectsTimeStamp per client.
    /// </summary>
    protected SBLists.ArrayList FAllDataObjectsTSPClients;
    /// <summary>
    /// Clients queued by AddSignatureTimestamp; AddUnsignedObjects uses them after the default
    /// client, and does so whatever the requested form is.
    /// </summary>
    protected SBLists.ArrayList FSignatureTSPClients;
    /// <summary>
    /// Clients queued by AddRefsOnlyTimestamp; their loop runs even when validation data was
    /// already present.
    /// </summary>
    protected SBLists.ArrayList FRefsOnlyTSPClients;
    /// <summary>
    /// Clients queued by AddSigAndRefsTimestamp; their loop runs even when validation data was
    /// already present.
    /// </summary>
    protected SBLists.ArrayList FSigAndRefsTSPClients;
    /// <summary>
    /// Clients queued by AddArchiveTimestamp; they are used regardless of the requested form,
    /// unlike the default client.
    /// </summary>
    protected SBLists.ArrayList FArchiveTSPClients;
    /// <summary>
    /// When true, a nonzero code from a timestamp step is dropped and processing continues, so the
    /// caller gets 0 even if every timestamp failed.
    /// </summary>
    protected Boolean FIgnoreTimestampFailure;
    protected Int16 FSigningCertificatesDigestMethod;
    protected Int16 FSigPropReferenceDigestMethod;
    protected Int32 FSigPropReferenceIndex;
    protected Int16 FValidationDataRefsDigestMethod;
    /// <summary>
    /// Detail selector for the validation-data references step; 0 disables that step in
    /// AddUnsignedObjects. Defaults to 63.
    /// </summary>
    protected Int16 FValidationDataRefsDetails;
    /// <summary>
    /// Detail selector for the validation-data values step; 0 disables it. Defaults to 63.
    /// </summary>
    protected Int16 FValidationDataValuesDetails;
    /// <summary>
    /// Detail selector for timestamp validation data on version 4; 0 disables it. Defaults to 7.
    /// </summary>
    protected Int16 FTimestampValidationDataDetails;
    /// <summary>
    /// Chooses which reference timestamps the default TSP client makes: 0 makes both, 2 only
    /// SigAndRefs, 1 only RefsOnly. Any other value makes neither.
    /// </summary>
    protected Int16 FReferenceTimestampType;
    /// <summary>
    /// Only matters for version 4 when the requested form is below 5; at form 5 or higher,
    /// timestamp validation data is added regardless.
    /// </summary>
    protected Boolean FIncludeTimestampValidationData;

    /// <summary>
    /// A ref argument must match its parameter type exactly, so the field passes through an Object
    /// temporary. Whatever FreeAndNil leaves in that temporary is written back to the field.
    /// </summary>
    private static void FreeAndNilField<T>(ref T Field) where T : class
    {
      Object Temp = Field;
      SBUtils.__Global.FreeAndNil(ref Temp);
      Field = (T)Temp;
    }

    /// <summary>
    /// Timestamps every reference in FReferences with one TSP client and inserts the result into
    /// SignedDataObjectProperties. It returns 0 without acting when there is no bound element,
    /// otherwise the timestamp call's code. RefURIs only picks the element name, and its contents
    /// are not read. The version selects the element type: 1 uses HashDataInfo with cloned
    /// transforms, 2 uses Include by reference ID, and 3 or 4 use the generic timestamp. Any other
    /// version inserts nothing and returns 0.
    /// </summary>
    protected Int32 AddSignedPropertiesTimestamp(SBTSPClient.TElCustomTSPClient ATSPClient, SBStringList.TElStringList RefURIs, 
      SBXMLCore.TElXMLCustomFormatter Formatter)
    {
      Int32 AddSignedPropertiesTimestampRet = default(Int32);
      TElXAdESSigner SelfRef = this;
      SBXMLAdES.TElXMLTimestamp TimestampProp = default(SBXMLAdES.TElXMLTimestamp);
      SBXMLAdES.TElXMLTimestamp_v1_2_2 TimestampProp_v1_2_2 = default(SBXMLAdES.TElXMLTimestamp_v1_2_2);
      SBXMLAdES.TElXMLGenericTimestamp TimestampProp_v1_3_2 = default(SBXMLAdES.TElXMLGenericTimestamp);
      SBXMLAdES.TElXMLHashDataInfo HashDataInfo = default(SBXMLAdES.TElXMLHashDataInfo);
      SBXMLAdES.TElXMLInclude Include = default(SBXMLAdES.TElXMLInclude);
      SBXMLCore.TElXMLDOMNode Node = null;
      SBXMLCore.TElXMLDOMDocument Doc = null;
      String Name = "";
      Int32 k = 0;
      Int32 j = 0;
      AddSignedPropertiesTimestampRet = 0;
      // Without a bound XML element there is no document to insert into.
      if ((FQualifyingProperties != null ? !(FQualifyingProperties.XMLElement != null) : true))
        return AddSignedPropertiesTimestampRet;
      if ((RefURIs == null))
        Name = "AllDataObjectsTimeStamp";
      else
        Name = "IndividualDataObjectsTimeStamp";
      // Owner document of the qualifying properties, passed to the formatter so that new nodes
      // belong to the same document.
      Doc = FQualifyingProperties.XMLElement.OwnerDocument;
      // The container is created on first use, so the second and later timestamps find it already
      // in place.
      if ((FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement == null))
      {
        SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, FQualifyingProperties.SignedProperties.XMLElement, FQualifyingProperties.SignedProperties.SignedDataObjectProperties, Doc);
        SBXMLCore.TElXMLCustomFormatter.Push(Formatter, FQualifyingProperties.SignedProperties.XMLElement);
      }
      switch (FXAdESVersion)
      {
        case 1:
          TimestampProp = new SBXMLAdES.TElXMLTimestamp(FXAdESVersion, Name);
          // Loop idiom used throughout: k starts as the last index, so an empty list fails j <= k
          // and skips the loop. k++ then turns it into the count. With 3 references, k goes 2→3
          // and j runs 0, 1, 2.
          k = FReferences.Count - 1;
          j = 0;
          if (j <= k)
          {
            k++;
            do
            {
              HashDataInfo = new SBXMLAdES.TElXMLHashDataInfo(FXAdESVersion);
              // The default chain is freed because it is replaced by a clone of the reference's
              // transforms in the XAdES namespace.
              HashDataInfo.TransformChain.Free();
              HashDataInfo.TransformChain = FReferences.get_ReferenceDefault(j).TransformChain.CloneTransforms(SBXMLAdES.__Global.GetXAdESNamespaceURI(FXAdESVersion));
              HashDataInfo.URI = FReferences.get_ReferenceDefault(j).URI;
              HashDataInfo.URIData = FReferences.get_ReferenceDefault(j).URIData;
              HashDataInfo.URINode = FReferences.get_ReferenceDefault(j).URINode;
              TimestampProp.HashDataInfos.Add(HashDataInfo);
              j++;
            } while (!(j == k));
          }
          // On a nonzero code the property is freed before it is inserted, so no timestamp element
          // is added for that client.
          AddSignedPropertiesTimestampRet = TimestampProp.Timestamp(ATSPClient, FCryptoProviderManager, null);
          if (AddSignedPropertiesTimestampRet != 0)
          {
            FreeAndNilField(ref TimestampProp);
            return AddSignedPropertiesTimestampRet;
          }
          // The hook runs before the element is written into the document, so a handler can still
          // change it.
          SelfRef.DoBeforeSaveUnsignedProperty(TimestampProp);
          // If the last child is a text node (type 3), the timestamp goes before it so trailing
          // whitespace stays at the end of the element. An element with no children has no last
          // child, so the timestamp is then appended.
          Node = FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement.LastChild;
          if (Node != null && Node.NodeType == 3)
            SBXMLCore.TElXMLCustomFormatter.InsertBefore(Formatter, FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement, Node, TimestampProp, Doc);
          else
            SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement, TimestampProp, Doc);
          FreeAndNilField(ref TimestampProp);
          break;
        case 2:
          TimestampProp_v1_2_2 = new SBXMLAdES.TElXMLTimestamp_v1_2_2(FXAdESVersion, Name);
          k = FReferences.Count - 1;
          j = 0;
          if (j <= k)
          {
            k++;
            do
            {
              Include = new SBXMLAdES.TElXMLInclude(FXAdESVersion);
              Include.ReferencedData = true;
              // Points at the reference by fragment ID; a reference with ID r1 gives URI #r1.
              // URIReference keeps the reference object itself as well.
              Include.URI = "#" + FReferences.get_ReferenceDefault(j).ID;
              Include.URIReference = FReferences.get_ReferenceDefault(j);
              TimestampProp_v1_2_2.Includes.Add(Include);
              j++;
            } while (!(j == k));
          }
          AddSignedPropertiesTimestampRet = TimestampProp_v1_2_2.Timestamp(ATSPClient, FCryptoProviderManager, null);
          if (AddSignedPropertiesTimestampRet != 0)
          {
            FreeAndNilField(ref TimestampProp_v1_2_2);
            return AddSignedPropertiesTimestampRet;
          }
          SelfRef.DoBeforeSaveUnsignedProperty(TimestampProp_v1_2_2);
          Node = FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement.LastChild;
          if (Node != null && Node.NodeType == 3)
            SBXMLCore.TElXMLCustomFormatter.InsertBefore(Formatter, FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement, Node, TimestampProp_v1_2_2, Doc);
          else
            SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement, TimestampProp_v1_2_2, Doc);
          FreeAndNilField(ref TimestampProp_v1_2_2);
          break;
        case 3:
        case 4:
          // Versions 3 and 4 both construct the generic timestamp with 3.
          TimestampProp_v1_3_2 = new SBXMLAdES.TElXMLGenericTimestamp(3, Name);
          TimestampProp_v1_3_2.CryptoProviderManager = FCryptoProviderManager;
          // Timestamp() below takes no arguments; it works from this TSP list and the provider
          // manager set just above.
          TimestampProp_v1_3_2.TSPClients.Add(ATSPClient);
          k = FReferences.Count - 1;
          j = 0;
          if (j <= k)
          {
            k++;
            do
            {
              TimestampProp_v1_3_2.AddTimestampData(FReferences.get_ReferenceDefault(j));
              j++;
            } while (!(j == k));
          }
          AddSignedPropertiesTimestampRet = TimestampProp_v1_3_2.Timestamp();
          if (AddSignedPropertiesTimestampRet != 0)
          {
            FreeAndNilField(ref TimestampProp_v1_3_2);
            return AddSignedPropertiesTimestampRet;
          }
          SelfRef.DoBeforeSaveUnsignedProperty(TimestampProp_v1_3_2);
          Node = FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement.LastChild;
          if (Node != null && Node.NodeType == 3)
            SBXMLCore.TElXMLCustomFormatter.InsertBefore(Formatter, FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement, Node, TimestampProp_v1_3_2, Doc);
          else
            SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement, TimestampProp_v1_3_2, Doc);
          FreeAndNilField(ref TimestampProp_v1_3_2);
          break;
      }
      // Releases the string after every version branch finishes normally.
      SBUtils.__Global.ReleaseString(ref Name);
      return AddSignedPropertiesTimestampRet;
    }

    /// <summary>
    /// Stores the references in FReferences, where AddSignedPropertiesTimestamp reads them, then
    /// adds one AllDataObjectsTimeStamp per queued client in order. The first failure is returned
    /// unless FIgnoreTimestampFailure is set. An empty queue returns 0.
    /// </summary>
    protected internal Int32 TimestampDataObjects(SBXMLSec.TElXMLReferenceList AReferences, SBXMLCore.TElXMLCustomFormatter Formatter)
    {
      Int32 TimestampDataObjectsRet = default(Int32);
      TElXAdESSigner SelfRef = this;
      Int32 i = 0;
      Int32 j = 0;
      TimestampDataObjectsRet = 0;
      FReferences = AReferences;
      Int32 k = FAllDataObjectsTSPClients.Count - 1;
      i = 0;
      if (i <= k)
      {
        k++;
        do
        {
          j = SelfRef.AddSignedPropertiesTimestamp(FAllDataObjectsTSPClients[i] as SBTSPClient.TElCustomTSPClient, null, Formatter);
          if (j != 0 && !(FIgnoreTimestampFailure))
          {
            TimestampDataObjectsRet = j;
            return TimestampDataObjectsRet;
          }
          i++;
        } while (!(i == k));
      }
      return TimestampDataObjectsRet;
    }

    /// <summary>
    /// Adds the unsigned properties after the signature value exists. The shared fields are set
    /// first so that the processor methods called below see the current signature parts. NeededForm
    /// keeps the requested form, while FXAdESForm restarts at a base form and is raised as each
    /// piece is added. The method returns 0 or the first timestamp failure code. It throws when the
    /// properties element is missing or collected validation data is incomplete, unless chain
    /// errors are ignored.
    /// </summary>
    protected internal Int32 AddUnsignedObjects(SBXMLCore.TElXMLDOMElement SignedInfo, SBXMLCore.TElXMLDOMElement SignatureValue, 
      SBXMLSec.TElXMLKeyInfo KeyInfo, SBXMLSec.TElXMLReferenceList AReferences, Object AObjects, 
      SBXMLCore.TElXMLCustomFormatter Formatter)
    {
      Int32 AddUnsignedObjectsRet = default(Int32);
      TElXAdESSigner SelfRef = this;
      FSignedInfoElement = SignedInfo;
      FSignatureValueElement = SignatureValue;
      FKeyInfo = KeyInfo;
      FReferences = AReferences;
      FObjects = AObjects;
      Int32 i = 0;
      Int32 j = 0;
      TSBXAdESValidity cs = default(TSBXAdESValidity);
      Int16 NeededForm = 0;
      Boolean archiveTimestampPresent = false;
      Boolean gracePeriodSet = false;
      Boolean valMomentSet = false;
      AddUnsignedObjectsRet = 0;
      // Example: requested form 8 on version 3 starts at 3, becomes 4 after validation references
      // and 6 after validation values.
      NeededForm = FXAdESForm;
      if (FXAdESVersion == 1)
        SelfRef.XAdESForm = 1;
      else if (SBXMLAdES.__Global.IsExtendedXAdESForm(NeededForm))
        SelfRef.XAdESForm = 10;
      else
        SelfRef.XAdESForm = 3;
      // Any existing validation refs or values disable the default client's later timestamps and
      // all validation-data steps, so data is not added a second time. The queued-client loops
      // still run.
      archiveTimestampPresent = SelfRef.ValidationDataPresent();
      if ((FQualifyingProperties != null ? !(FQualifyingProperties.XMLElement != null) : true))
        throw new SBXMLDefs.EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
      // The check above guarantees an element exists, so each replayed signer goes through
      // base.AddCounterSignature instead of being queued again.
      Int32 k = FCounterSignatures.Count - 1;
      i = 0;
      if (i <= k)
      {
        k++;
        do
        {
          SelfRef.AddCounterSignature((SBXMLSec.TElXMLProcessor)(FCounterSignatures[i]), Formatter);
          i++;
        } while (!(i == k));
      }
      // For the same reason, AddSignatureTimestamp now timestamps immediately instead of queueing
      // the client.
      if (SelfRef.TSPClient != null)
      {
        j = SelfRef.AddSignatureTimestamp(SelfRef.TSPClient, Formatter);
        if (j != 0 && !(FIgnoreTimestampFailure))
        {
          AddUnsignedObjectsRet = j;
          return AddUnsignedObjectsRet;
        }
      }
      k = FSignatureTSPClients.Count - 1;
      i = 0;
      if (i <= k)
      {
        k++;
        do
        {
          j = SelfRef.AddSignatureTimestamp(FSignatureTSPClients[i] as SBTSPClient.TElCustomTSPClient, Formatter);
          if (j != 0 && !(FIgnoreTimestampFailure))
          {
            AddUnsignedObjectsRet = j;
            return AddUnsignedObjectsRet;
          }
          i++;
        } while (!(i == k));
      }
      // Version 4 only, and at least one signature timestamp must already exist to have validation
      // data collected for it. valMomentSet stops later steps from calling AllowGracePeriod again.
      if (FXAdESVersion == 4 && !archiveTimestampPresent && (!SBXMLAdES.__Global.XAdESFormGreaterOrEqual(NeededForm, 5) ? FIncludeTimestampValidationData : true) && FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SignatureTimestamps.Count > 0 && FTimestampValidationDataDetails != 0)
      {
        SelfRef.AllowGracePeriod();
        valMomentSet = true;
        cs = SelfRef.AddTimestampValidationData(FTimestampValidationDataDetails, Formatter);
        if (cs != TSBXAdESValidity.xvValid && !(FIgnoreChainValidationErrors))
          throw new SBXMLDefs.EElXMLAdESError(726286, "Collected validation information is not complete");
      }
      // The finally block resets a validation moment chosen here back to MinValue, including on an
      // exception or early return.
      try
      {
        if (SBXMLAdES.__Global.XAdESFormGreaterOrEqual(NeededForm, 5) && !archiveTimestampPresent && FValidationDataRefsDetails != 0)
        {
          if (!(valMomentSet))
          {
            SelfRef.AllowGracePeriod();
            valMomentSet = true;
            // A caller-supplied moment is kept; only an unset (MinValue) moment is replaced with
            // the current UTC time, and only then is it reset afterwards.
            if (SBUtils.__Global.DateTimeEquals(FValidationMoment, DateTime.MinValue))
            {
              FValidationMoment = SBUtils.__Global.UTCNow();
              gracePeriodSet = true;
            }
          }
          // After references are added, the form becomes 11 for extended forms and 4 otherwise.
          if (SBXMLAdES.__Global.IsExtendedXAdESForm(NeededForm))
            FXAdESForm = 11;
          else
            FXAdESForm = 4;
          cs = SelfRef.AddValidationDataRefs(null, FValidationDataRefsDetails, FValidationDataRefsDigestMethod, Formatter);
          if (cs != TSBXAdESValidity.xvValid && !(FIgnoreChainValidationErrors))
            throw new SBXMLDefs.EElXMLAdESError(726286, "Collected validation information is not complete");
        }
        // The ternary is true for ReferenceTimestampType 0 or 2, and the requested form must be at
        // least 6.
        if (((FReferenceTimestampType != 2 ? FReferenceTimestampType == 0 : true) && SBXMLAdES.__Global.XAdESFormGreaterOrEqual(NeededForm, 6) && SelfRef.TSPClient != null) && !archiveTimestampPresent)
        {
          j = SelfRef.AddSigAndRefsTimestamp(SelfRef.TSPClient, Formatter);
          if (j != 0 && !(FIgnoreTimestampFailure))
          {
            AddUnsignedObjectsRet = j;
            return AddUnsignedObjectsRet;
          }
        }
        k = FSigAndRefsTSPClients.Count - 1;
        i = 0;
        if (i <= k)
        {
          k++;
          do
          {
            j = SelfRef.AddSigAndRefsTimestamp(FSigAndRefsTSPClients[i] as SBTSPClient.TElCustomTSPClient, Formatter);
            if (j != 0 && !(FIgnoreTimestampFailure))
            {
              AddUnsignedObjectsRet = j;
              return AddUnsignedObjectsRet;
            }
            i++;
          } while (!(i == k));
        }
        // The ternary is true for types 0 or 1. ValidationRefsPresent is also required, because
        // this timestamp covers only the reference elements.
        if (((FReferenceTimestampType != 1 ? FReferenceTimestampType == 0 : true) && SBXMLAdES.__Global.XAdESFormGreaterOrEqual(NeededForm, 6) && SelfRef.TSPClient != null && !archiveTimestampPresent) && SelfRef.ValidationRefsPresent())
        {
          j = SelfRef.AddRefsOnlyTimestamp(SelfRef.TSPClient, Formatter);
          if (j != 0 && !(FIgnoreTimestampFailure))
          {
            AddUnsignedObjectsRet = j;
            return AddUnsignedObjectsRet;
          }
        }
        k = FRefsOnlyTSPClients.Count - 1;
        i = 0;
        if (i <= k)
        {
          k++;
          do
          {
            j = SelfRef.AddRefsOnlyTimestamp(FRefsOnlyTSPClients[i] as SBTSPClient.TElCustomTSPClient, Formatter);
            if (j != 0 && !(FIgnoreTimestampFailure))
            {
              AddUnsignedObjectsRet = j;
              return AddUnsignedObjectsRet;
            }
            i++;
          } while (!(i == k));
        }
        // AllowGracePeriod is called here only if no earlier step already called it. The form then
        // becomes 13 for extended forms and 6 otherwise.
        if (SBXMLAdES.__Global.XAdESFormGreaterOrEqual(NeededForm, 7) && !archiveTimestampPresent && FValidationDataValuesDetails != 0)
        {
          if (!(valMomentSet))
            SelfRef.AllowGracePeriod();
          if (SBXMLAdES.__Global.IsExtendedXAdESForm(NeededForm))
            FXAdESForm = 13;
          else
            FXAdESForm = 6;
          cs = SelfRef.AddValidationDataValues(null, FValidationDataValuesDetails, Formatter);
          if (cs != TSBXAdESValidity.xvValid && !(FIgnoreChainValidationErrors))
            throw new SBXMLDefs.EElXMLAdESError(726286, "Collected validation information is not complete");
        }
        // The default client adds an archive timestamp only when the requested form is exactly 8
        // or 16.
        if (((NeededForm == 8 || NeededForm == 16) && SelfRef.TSPClient != null) && !archiveTimestampPresent)
        {
          j = SelfRef.AddArchiveTimestamp(SelfRef.TSPClient, Formatter);
          if (j != 0 && !(FIgnoreTimestampFailure))
          {
            AddUnsignedObjectsRet = j;
            return AddUnsignedObjectsRet;
          }
        }
        k = FArchiveTSPClients.Count - 1;
        i = 0;
        if (i <= k)
        {
          k++;
          do
          {
            j = SelfRef.AddArchiveTimestamp(FArchiveTSPClients[i] as SBTSPClient.TElCustomTSPClient, Formatter);
            if (j != 0 && !(FIgnoreTimestampFailure))
            {
              AddUnsignedObjectsRet = j;
              return AddUnsignedObjectsRet;
            }
            i++;
          } while (!(i == k));
        }
      }
      finally
      {
        // Only a moment this call set itself is cleared; a caller's moment survives.
        if (gracePeriodSet)
          FValidationMoment = DateTime.MinValue;
      }
      return AddUnsignedObjectsRet;
    }

    /// <summary>
    /// Assigning the same storage is a no-op, so an owned storage is not freed while it is still in
    /// use. A previously owned storage is freed, and the new one always starts as not owned.
    /// </summary>
    protected internal void SetSigningCertificates(SBCustomCertStorage.TElCustomCertStorage Value)
    {
      TElXAdESSigner SelfRef = this;
      if ((FSigningCertificates != Value))
      {
        if (FOwnSigningCertificates)
          FreeAndNilField(ref FSigningCertificates);
        FOwnSigningCertificates = false;
        FSigningCertificates = Value;
      }
    }

    /// <summary>
    /// Setting a non-null client raises forms 1–3 to 4 and forms 9–10 to 11. Setting null leaves
    /// the form unchanged.
    /// </summary>
    protected internal void SetTSPClient(SBTSPClient.TElCustomTSPClient Value)
    {
      TElXAdESSigner SelfRef = this;
      if ((FTSPClient != Value))
      {
        FTSPClient = Value;
        if ((FTSPClient != null && (FXAdESForm == 1 || FXAdESForm == 2 || FXAdESForm == 3)))
          FXAdESForm = 4;
        if ((FTSPClient != null && (FXAdESForm == 9 || FXAdESForm == 10)))
          FXAdESForm = 11;
      }
    }

    /// <summary>
    /// Form 1 is allowed only on version 1, and forms 2 and 3 only on other versions. Extended
    /// forms are rejected on versions 1 and 2. A value that passes is stored unchanged.
    /// </summary>
    protected internal void SetXAdESForm(Int16 Value)
    {
      TElXAdESSigner SelfRef = this;
      if ((Value == 1 && FXAdESVersion != 1) || ((Value == 2 || Value == 3) && FXAdESVersion == 1))
        throw new SBXMLDefs.EElXMLAdESError(726280, "XAdES form not supported by this XAdES version.");
      if (((FXAdESVersion == 1 || FXAdESVersion == 2) && SBXMLAdES.__Global.IsExtendedXAdESForm(Value)))
        throw new SBXMLDefs.EElXMLAdESError(726280, "XAdES form not supported by this XAdES version.");
      FXAdESForm = Value;
    }

    /// <summary>
    /// Never throws; it adapts the current form to the new version instead. Example: form 1 with
    /// version 3 becomes form 3. Versions 1 and 2 map the form to its standard counterpart, and
    /// version 1 then turns forms 2 and 3 into 1.
    /// </summary>
    protected internal void SetXAdESVersion(Int16 Value)
    {
      TElXAdESSigner SelfRef = this;
      FXAdESVersion = Value;
      if ((FXAdESForm == 1 && FXAdESVersion != 1))
        FXAdESForm = 3;
      if (FXAdESVersion == 1 || FXAdESVersion == 2)
        FXAdESForm = SBXMLAdES.__Global.XAdESFormToStandardForm(FXAdESForm);
      if (((FXAdESForm == 2 || FXAdESForm == 3) && FXAdESVersion == 1))
        FXAdESForm = 1;
    }

    /// <summary>
    /// Same ownership rule as SetSigningCertificates: an owned old object is freed, and the new one
    /// is never owned.
    /// </summary>
    protected internal void SetQualifyingProperties(SBXMLAdES.TElXMLQualifyingProperties Value)
    {
      TElXAdESSigner SelfRef = this;
      if ((Value == FQualifyingProperties))
        return;
      if (FOwnQualifyingProperties)
        FreeAndNilField(ref FQualifyingProperties);
      FOwnQualifyingProperties = false;
      FQualifyingProperties = Value;
    }

    public TElXAdESSigner()
      : this(null)
    {
    }

    /// <summary>
    /// The V1 property objects are built with version 1 and the V2 ones with 3. Version and form
    /// both start at 1. Clear restores the same defaults for the settings it resets.
    /// </summary>
    public TElXAdESSigner(SBBaseClasses.Component AOwner)
    {
      FPolicyId = new SBXMLAdES.TElXMLSignaturePolicyId(1);
      FProductionPlace = new SBXMLAdES.TElXMLSignatureProductionPlace(1);
      FProductionPlaceV2 = new SBXMLAdES.TElXMLSignatureProductionPlaceV2(3);
      FSignerRole = new SBXMLAdES.TElXMLSignerRole(1);
      FSignerRoleV2 = new SBXMLAdES.TElXMLSignerRoleV2(3);
      FQualifyingPropertiesReferences = new SBXMLAdES.TElXMLQualifyingPropertiesReferenceList();
      FXAdESVersion = 1;
      FXAdESForm = 1;
      FCounterSignatures = new SBLists.ArrayList();
      FAllDataObjectsTSPClients = new SBLists.ArrayList();
      FSignatureTSPClients = new SBLists.ArrayList();
      FRefsOnlyTSPClients = new SBLists.ArrayList();
      FSigAndRefsTSPClients = new SBLists.ArrayList();
      FArchiveTSPClients = new SBLists.ArrayList();
      FSigningCertificates = null;
      FOwnSigningCertificates = false;
      FSigningCertificatesDigestMethod = 1;
      FSigPropReferenceDigestMethod = 1;
      FValidationDataRefsDigestMethod = 1;
      FValidationDataRefsDetails = 63;
      FValidationDataValuesDetails = 63;
      FTimestampValidationDataDetails = 7;
      FIncludeTimestampValidationData = false;
      FReferenceTimestampType = 0;
      FSigPropReferenceIndex = -1;
    }

    /// <summary>
    /// Frees the lists and the property objects held in the fields. That includes a PolicyId,
    /// ProductionPlace or SignerRole object the caller assigned through a property.
    /// </summary>
    public override void Destroy()
    {
      FreeAndNilField(ref FCounterSignatures);
      FreeAndNilField(ref FAllDataObjectsTSPClients);
      FreeAndNilField(ref FSignatureTSPClients);
      FreeAndNilField(ref FRefsOnlyTSPClients);
      FreeAndNilField(ref FSigAndRefsTSPClients);
      FreeAndNilField(ref FArchiveTSPClients);
      FreeAndNilField(ref FPolicyId);
      FreeAndNilField(ref FProductionPlace);
      FreeAndNilField(ref FProductionPlaceV2);
      FreeAndNilField(ref FSignerRole);
      FreeAndNilField(ref FSignerRoleV2);
      FreeAndNilField(ref FQualifyingPropertiesReferences);
      base.Destroy();
    }

    /// <summary>
    /// Resets the signed-property settings and detail defaults. Version, form, TSP clients, queued
    /// lists and FIgnoreTimestampFailure keep their values. Owned properties and certificates are
    /// freed, while borrowed ones are only dropped.
    /// </summary>
    public void Clear()
    {
      FIncluded = 0;
      FXAdESOptions = 0;
      FSigningTime = DateTime.MinValue;
      FPolicyId.Clear();
      FProductionPlace.Clear();
      FProductionPlaceV2.Clear();
      FSignerRole.Clear();
      FSignerRoleV2.Clear();
      if (FOwnQualifyingProperties)
        FreeAndNilField(ref FQualifyingProperties);
      else
        FQualifyingProperties = null;
      FOwnQualifyingProperties = false;
      FQualifyingPropertiesReferences.Clear();
      if (FOwnSigningCertificates)
        FreeAndNilField(ref FSigningCertificates);
      else
        FSigningCertificates = null;
      FOwnSigningCertificates = false;
      FSigningCertificatesDigestMethod = 1;
      FSigPropReferenceDigestMethod = 1;
      FValidationDataRefsDigestMethod = 1;
      FValidationDataRefsDetails = 63;
      FValidationDataValuesDetails = 63;
      FTimestampValidationDataDetails = 7;
      FIncludeTimestampValidationData = false;
      FReferenceTimestampType = 0;
      FSigPropReferenceIndex = -1;
    }

    /// <summary>
    /// Discards the previous properties and references and builds a new owned QualifyingProperties
    /// for the current version. The current form is copied into the unsigned signature properties.
    /// </summary>
    public void Generate()
    {
      FQualifyingPropertiesReferences.Clear();
      SBXMLAdES.TElXMLSignedSignatureProperties SignedSigProps = default(SBXMLAdES.TElXMLSignedSignatureProperties);
      Int32 i = 0;
      if (FOwnQualifyingProperties)
        FreeAndNilField(ref FQualifyingProperties);
      else
        FQualifyingProperties = null;
      FQualifyingProperties = new SBXMLAdES.TElXMLQualifyingProperties(FXAdESVersion);
      FOwnQualifyingProperties = true;
      FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XAdESForm = FXAdESForm;
      SignedSigProps = FQualifyingProperties.SignedProperties.SignedSignatureProperties;
      // An explicit signing time is used as given. Without one, only version 1 gets the current
      // UTC time, and other versions leave it unset.
      if (!(SBUtils.__Global.DateTimeEquals(FSigningTime, DateTime.MinValue)))
        SignedSigProps.SignedTimeUTC = FSigningTime;
      else if (FXAdESVersion == 1)
        SignedSigProps.SignedTimeUTC = SBUtils.__Global.UTCNow();
      // FIncluded bits select what is copied: 1 SignerRole, 2 ProductionPlace, 4 SignerRoleV2, 8
      // ProductionPlaceV2. For example, FIncluded = 3 copies role and place and clears both V2
      // items.
      if ((2 & FIncluded) > 0)
        SignedSigProps.SignatureProductionPlace.Assign(FProductionPlace);
      else
        SignedSigProps.SignatureProductionPlace.Clear();
      if ((8 & FIncluded) > 0)
        SignedSigProps.SignatureProductionPlaceV2.Assign(FProductionPlaceV2);
      else
        SignedSigProps.SignatureProductionPlaceV2.Clear();
      if ((1 & FIncluded) > 0)
        SignedSigProps.SignerRole.Assign(FSignerRole);
      else
        SignedSigProps.SignerRole.Clear();
      if ((4 & FIncluded) > 0)
        SignedSigProps.SignerRoleV2.Assign(FSignerRoleV2);
      else
        SignedSigProps.SignerRoleV2.Clear();
      // With no policy, an implied policy is marked only for version 1 or forms 3 and 10;
      // otherwise no policy identifier is set.
      if (FPolicyId.IsEmpty())
      {
        if (FXAdESVersion == 1 || FXAdESForm == 3 || FXAdESForm == 10)
          SignedSigProps.SignaturePolicyIdentifier.SignaturePolicyImplied = true;
      }
      else
      {
        SignedSigProps.SignaturePolicyIdentifier.SignaturePolicyImplied = false;
        SignedSigProps.SignaturePolicyIdentifier.SignaturePolicyId.Assign(FPolicyId);
      }
      // Extended forms list the certificates in SigningCertificateV2 and other forms in
      // SigningCertificate. Bit 1 of FXAdESOptions is passed as a flag to the V1 entries.
      SignedSigProps.SigningCertificate.Clear();
      if ((FSigningCertificates != null))
      {
        if (SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm))
        {
          Int32 ss = FSigningCertificates.Count - 1;
          i = 0;
          if (i <= ss)
          {
            ss++;
            do
            {
              SignedSigProps.SigningCertificateV2.AddCertificate(FSigningCertificates[i], FSigningCertificatesDigestMethod, FXAdESVersion);
              i++;
            } while (!(i == ss));
          }
        }
        else
        {
          Int32 ss2 = FSigningCertificates.Count - 1;
          i = 0;
          if (i <= ss2)
          {
            ss2++;
            do
            {
              SignedSigProps.SigningCertificate.AddCertificate(FSigningCertificates[i], FSigningCertificatesDigestMethod, (1 & FXAdESOptions) == 1, FXAdESVersion);
              i++;
            } while (!(i == ss2));
          }
        }
      }
    }

    /// <summary>
    /// Writes the field directly, bypassing the version checks in SetXAdESForm.
    /// </summary>
    public void Generate(Int16 AXAdESForm)
    {
      TElXAdESSigner SelfRef = this;
      FXAdESForm = AXAdESForm;
      SelfRef.Generate();
    }

    /// <summary>
    /// Only a TElXMLSigner is accepted. It is queued while no element exists and counter-signs
    /// immediately afterwards.
    /// </summary>
    public override void AddCounterSignature(SBXMLSec.TElXMLProcessor Signer, SBXMLCore.TElXMLCustomFormatter Formatter)
    {
      if (!(Signer is SBXMLSig.TElXMLSigner))
        throw new SBXMLDefs.EElXMLAdESError(726287, "Signer processor expected");
      if ((FQualifyingProperties != null ? !(FQualifyingProperties.XMLElement != null) : true))
        FCounterSignatures.Add(Signer);
      else
        base.AddCounterSignature(Signer, Formatter);
    }

    /// <summary>
    /// Allowed only before the properties element exists; after that the call throws instead of
    /// queueing.
    /// </summary>
    public void AddAllDataObjectsTimestamp(SBTSPClient.TElCustomTSPClient ATSPClient)
    {
      if ((FQualifyingProperties != null ? !(FQualifyingProperties.XMLElement != null) : true))
        FAllDataObjectsTSPClients.Add(ATSPClient);
      else
        throw new SBXMLDefs.EElXMLAdESError(726293, "Cannot add AllDataObjectsTimeStamp to the signed xml document");
    }

    /// <summary>
    /// Returns 0 while the client is only queued. Once the element exists, it adds a timestamp of
    /// kind 1 at once.
    /// </summary>
    public override Int32 AddSignatureTimestamp(SBTSPClient.TElCustomTSPClient ATSPClient, SBXMLCore.TElXMLCustomFormatter Formatter)
    {
      Int32 AddSignatureTimestampRet = default(Int32);
      TElXAdESSigner SelfRef = this;
      AddSignatureTimestampRet = 0;
      if ((FQualifyingProperties != null ? !(FQualifyingProperties.XMLElement != null) : true))
        FSignatureTSPClients.Add(ATSPClient);
      else
        AddSignatureTimestampRet = SelfRef.AddUnsignedPropertiesTimestamp(ATSPClient, 1, Formatter);
      return AddSignatureTimestampRet;
    }

    /// <summary>
    /// Same queue-or-apply pattern, with kind 2.
    /// </summary>
    public override Int32 AddRefsOnlyTimestamp(SBTSPClient.TElCustomTSPClient ATSPClient, SBXMLCore.TElXMLCustomFormatter Formatter)
    {
      Int32 AddRefsOnlyTimestampRet = default(Int32);
      TElXAdESSigner SelfRef = this;
      AddRefsOnlyTimestampRet = 0;
      if ((FQualifyingProperties != null ? !(FQualifyingProperties.XMLElement != null) : true))
        FRefsOnlyTSPClients.Add(ATSPClient);
      else
        AddRefsOnlyTimestampRet = SelfRef.AddUnsignedPropertiesTimestamp(ATSPClient, 2, Formatter);
      return AddRefsOnlyTimestampRet;
    }

    /// <summary>
    /// Same queue-or-apply pattern, with kind 3.
    /// </summary>
    public override Int32 AddSigAndRefsTimestamp(SBTSPClient.TElCustomTSPClient ATSPClient, SBXMLCore.TElXMLCustomFormatter Formatter)
    {
      Int32 AddSigAndRefsTimestampRet = default(Int32);
      TElXAdESSigner SelfRef = this;
      AddSigAndRefsTimestampRet = 0;
      if ((FQualifyingProperties != null ? !(FQualifyingProperties.XMLElement != null) : true))
        FSigAndRefsTSPClients.Add(ATSPClient);
      else
        AddSigAndRefsTimestampRet = SelfRef.AddUnsignedPropertiesTimestamp(ATSPClient, 3, Formatter);
      return AddSigAndRefsTimestampRet;
    }

    /// <summary>
    /// Same queue-or-apply pattern, with kind 7.
    /// </summary>
    public override Int32 AddArchiveTimestamp(SBTSPClient.TElCustomTSPClient ATSPClient, SBXMLCore.TElXMLCustomFormatter Formatter)
    {
      Int32 AddArchiveTimestampRet = default(Int32);
      TElXAdESSigner SelfRef = this;
      AddArchiveTimestampRet = 0;
      if ((FQualifyingProperties != null ? !(FQualifyingProperties.XMLElement != null) : true))
        FArchiveTSPClients.Add(ATSPClient);
      else
        AddArchiveTimestampRet = SelfRef.AddUnsignedPropertiesTimestamp(ATSPClient, 7, Formatter);
      return AddArchiveTimestampRet;
    }

    public SBXMLAdES.TElXMLSignaturePolicyId PolicyId
    {
      get
      {
        return FPolicyId;
      }

      // Replaces the object without freeing the old one; Destroy later frees whichever object is
      // in the field.
      set
      {
        FPolicyId = value;
      }
    }

    public SBXMLAdES.TElXMLSignatureProductionPlace ProductionPlace
    {
      get
      {
        return FProductionPlace;
      }

      set
      {
        FProductionPlace = value;
      }
    }

    public SBXMLAdES.TElXMLSignatureProductionPlaceV2 ProductionPlaceV2
    {
      get
      {
        return FProductionPlaceV2;
      }

      set
      {
        FProductionPlaceV2 = value;
      }
    }

    public SBXMLAdES.TElXMLSignerRole SignerRole
    {
      get
      {
        return FSignerRole;
      }

      set
      {
        FSignerRole = value;
      }
    }

    public SBXMLAdES.TElXMLSignerRoleV2 SignerRoleV2
    {
      get
      {
        return FSignerRoleV2;
      }

      set
      {
        FSignerRoleV2 = value;
      }
    }

    public SBXMLAdES.TElXMLQualifyingProperties QualifyingProperties
    {
      get
      {
        return FQualifyingProperties;
      }

      // Uses SetQualifyingProperties, so an owned object is freed and the new one is not owned.
      set
      {
        TElXAdESSigner SelfRef = this;
        SelfRef.SetQualifyingProperties(value);
      }
    }

    public SBXMLAdES.TElXMLQualifyingPropertiesReferenceList QualifyingPropertiesReferences
    {
      get
      {
        return FQualifyingPropertiesReferences;
      }
    }

    public Boolean OwnSigningCertificates
    {
      get
      {
        return FOwnSigningCertificates;
      }

      // When true, replacing the storage or calling Clear frees it.
      set
      {
        FOwnSigningCertificates = value;
      }
    }

    public Int16 ReferenceTimestampType
    {
      get
      {
        return FReferenceTimestampType;
      }

      set
      {
        FReferenceTimestampType = value;
      }
    }

    public Int16 ValidationDataRefsDigestMethod
    {
      get
      {
        return FValidationDataRefsDigestMethod;
      }

      set
      {
        FValidationDataRefsDigestMethod = value;
      }
    }

    public Int16 ValidationDataRefsDetails
    {
      get
      {
        return FValidationDataRefsDetails;
      }

      set
      {
        FValidationDataRefsDetails = value;
      }
    }

    public Int16 ValidationDataValuesDetails
    {
      get
      {
        return FValidationDataValuesDetails;
      }

      set
      {
        FValidationDataValuesDetails = value;
      }
    }

    public Int16 TimestampValidationDataDetails
    {
      get
      {
        return FTimestampValidationDataDetails;
      }

      set
      {
        FTimestampValidationDataDetails = value;
      }
    }

    public Boolean IncludeTimestampValidationData
    {
      get
      {
        return FIncludeTimestampValidationData;
      }

      set
      {
        FIncludeTimestampValidationData = value;
      }
    }

    public SBCustomCertStorage.TElCustomCertStorage SigningCertificates
    {
      get
      {
        return FSigningCertificates;
      }

      // Uses SetSigningCertificates, so an owned storage is freed and the new one is not owned.
      set
      {
        TElXAdESSigner SelfRef = this;
        SelfRef.SetSigningCertificates(value);
      }
    }

    public DateTime SigningTime
    {
      get
      {
        return FSigningTime;
      }

      set
      {
        FSigningTime = value;
      }
    }

    public Int16 SigningCertificatesDigestMethod
    {
      get
      {
        return FSigningCertificatesDigestMethod;
      }

      set
      {
        FSigningCertificatesDigestMethod = value;
      }
    }

    public Int16 SignedPropertiesReferenceDigestMethod
    {
      get
      {
        return FSigPropReferenceDigestMethod;
      }

      set
      {
        FSigPropReferenceDigestMethod = value;
      }
    }

    public Int32 SignedPropertiesReferenceIndex
    {
      get
      {
        return FSigPropReferenceIndex;
      }

      set
      {
        FSigPropReferenceIndex = value;
      }
    }

    public Int32 Included
    {
      get
      {
        return FIncluded;
      }

      set
      {
        FIncluded = value;
      }
    }

    public SBTSPClient.TElCustomTSPClient TSPClient
    {
      get
      {
        return FTSPClient;
      }

      // Uses SetTSPClient, so assigning a client may raise XAdESForm.
      set
      {
        TElXAdESSigner SelfRef = this;
        SelfRef.SetTSPClient(value);
      }
    }

    public Boolean IgnoreTimestampFailure
    {
      get
      {
        return FIgnoreTimestampFailure;
      }

      set
      {
        FIgnoreTimestampFailure = value;
      }
    }

    public Int16 XAdESForm
    {
      get
      {
        return FXAdESForm;
      }

      // Validated against the current version; an unsupported combination throws.
      set
      {
        TElXAdESSigner SelfRef = this;
        SelfRef.SetXAdESForm(value);
      }
    }

    public Int16 XAdESVersion
    {
      get
      {
        return FXAdESVersion;
      }

      // Uses SetXAdESVersion, which may change XAdESForm.
      set
      {
        TElXAdESSigner SelfRef = this;
        SelfRef.SetXAdESVersion(value);
      }
    }

    /// <summary>
    /// True when any validation reference or value property is non-empty. Attribute refs count only
    /// for versions other than 1, and attribute values only for version 3 or higher.
    /// FQualifyingProperties must be set.
    /// </summary>
    public Boolean ValidationDataPresent()
    {
      SBXMLAdES.TElXMLUnsignedSignatureProperties p = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties;
      Boolean ValidationDataPresentRet = !p.CompleteCertificateRefs.IsEmpty() || !p.CompleteRevocationRefs.IsEmpty()
        || (FXAdESVersion != 1 && !p.AttributeCertificateRefs.IsEmpty())
        || (FXAdESVersion != 1 && !p.AttributeRevocationRefs.IsEmpty())
        || !p.CertificateValues.IsEmpty()
        || !p.RevocationValues.IsEmpty()
        || (FXAdESVersion >= 3 && !p.AttrAuthoritiesCertValues.IsEmpty())
        || (FXAdESVersion >= 3 && !p.AttributeRevocationValues.IsEmpty());
      return ValidationDataPresentRet;
    }

    /// <summary>
    /// Checks whether the elements exist rather than whether they are empty. The V2 reference
    /// elements count on every version.
    /// </summary>
    public Boolean ValidationRefsPresent()
    {
      SBXMLAdES.TElXMLUnsignedSignatureProperties p = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties;
      Boolean ValidationRefsPresentRet = p.CompleteCertificateRefs.XMLElement != null || p.CompleteRevocationRefs.XMLElement != null
        || (FXAdESVersion != 1 && (p.AttributeCertificateRefs.XMLElement != null || p.AttributeRevocationRefs.XMLElement != null))
        || p.CompleteCertificateRefsV2.XMLElement != null
        || p.AttributeCertificateRefsV2.XMLElement != null;
      return ValidationRefsPresentRet;
    }
  }
}
