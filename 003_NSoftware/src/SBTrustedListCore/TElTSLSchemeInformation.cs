/*
 * Holds the scheme-information block: scalar values (version identifier, sequence number, type,
 * status-determination approach, territory, historical period, issue time) plus child nodes that
 * it creates in the constructor and owns. The constructor and Clear set the same defaults, Assign
 * copies scalars directly and children through their own Assign, and Destroy frees the children
 * and releases the strings. LoadFromXML finds each known element by name in the version's
 * namespace and leaves a value unchanged when its element is missing. SaveToXML writes a fixed
 * element order in which some entries are always present and others appear only when non-empty.
 */
using System;

using SBUtils;
using SBStrUtils;
using SBXMLCore;
using SBXMLUtils;
using SBXMLDefs;

namespace SBTrustedListCore
{
  public class TElTSLSchemeInformation : TElTSLNode
  {
    /// <summary>
    /// Defaults to 3 in both the constructor and Clear, and is written as decimal text.
    /// </summary>
    protected internal int FTSLVersionIdentifier;
    /// <summary>
    /// Defaults to 1; read with StrToInt and written with IntToStr.
    /// </summary>
    protected internal int FTSLSequenceNumber;
    protected internal string FTSLType;
    protected internal TElTSLInternationalNames FSchemeOperatorName;
    protected internal TElTSLAddress FSchemeOperatorAddress;
    protected internal TElTSLInternationalNames FSchemeName;
    protected internal TElTSLMultiLangURIList FSchemeInformationURI;
    protected internal string FStatusDeterminationApproach;
    protected internal TElTSLSchemeTypeCommunityRules FSchemeTypeCommunityRules;
    protected internal string FSchemeTerritory;
    protected internal TElTSLPolicyOrLegalNotice FPolicyOrLegalNotice;
    /// <summary>
    /// Defaults to 0 and is always written, including when it is 0.
    /// </summary>
    protected internal int FHistoricalInformationPeriod;
    protected internal TElTSLOtherTSLPointers FPointersToOtherTSL;
    /// <summary>
    /// Starts as EmptyDateTime() and is always written, in the date-time-with-seconds format.
    /// </summary>
    protected internal DateTime FListIssueDateTime;
    protected internal TElTSLNextUpdate FNextUpdate;
    protected internal TElTSLURIList FDistributionPoints;
    protected internal TElTSLExtensionList FSchemeExtensions;
    /// <summary>
    /// The parameterless constructor uses the XML name "SchemeInformation", unlike the address and
    /// names classes, which pass an empty name.
    /// </summary>
    public TElTSLSchemeInformation() : this("SchemeInformation") { }

		public new class MetaClass : TElTSLNode.MetaClass
		{
        public static readonly MetaClass Instance;

			protected MetaClass()
			{ }

       static MetaClass()
       {
				  Instance = new MetaClass();
       }

       public override System.Type ActualType()
       {
           return typeof(TElTSLSchemeInformation);
       }

       public object @new()
       {
           return new TElTSLSchemeInformation();
       }

       public override object @new(string AXMLName)
       {
           return new TElTSLSchemeInformation(AXMLName);
       }

		}

    /// <summary>
    /// These defaults are repeated in Clear, so a change to one has to be matched in the other. The
    /// list-type children get explicit XML names, while the rest use their parameterless
    /// constructors.
    /// </summary>
    public TElTSLSchemeInformation(string AXMLName) : base(AXMLName)
    {
      FTSLVersionIdentifier = 3;
      FTSLSequenceNumber = 1;
      FTSLType = SBStrUtils.__Global.EmptyString;
      FSchemeOperatorName = new TElTSLInternationalNames("SchemeOperatorName");
      FSchemeOperatorAddress = new TElTSLAddress("SchemeOperatorAddress");
      FSchemeName = new TElTSLInternationalNames("SchemeName");
      FSchemeInformationURI = new TElTSLMultiLangURIList("SchemeInformationURI");
      FStatusDeterminationApproach = SBStrUtils.__Global.EmptyString;
      FSchemeTypeCommunityRules = new TElTSLSchemeTypeCommunityRules();
      FSchemeTerritory = SBStrUtils.__Global.EmptyString;
      FPolicyOrLegalNotice = new TElTSLPolicyOrLegalNotice();
      FHistoricalInformationPeriod = 0;
      FPointersToOtherTSL = new TElTSLOtherTSLPointers();
      FListIssueDateTime = SBUtils.__Global.EmptyDateTime();
      FNextUpdate = new TElTSLNextUpdate();
      FDistributionPoints = new TElTSLURIList("DistributionPoints");
      FSchemeExtensions = new TElTSLExtensionList("SchemeExtensions");
    }

    /// <summary>
    /// Each child is freed through an object-typed temporary so that FreeAndNil can take it by
    /// reference; the three strings are released through ReleaseString, and base.Destroy runs last.
    /// </summary>
    public override void Destroy()
    {
			object _tmp0 = FSchemeOperatorName;
      SBUtils.__Global.FreeAndNil(ref _tmp0);
			FSchemeOperatorName = (TElTSLInternationalNames)_tmp0;
			object _tmp1 = FSchemeOperatorAddress;
      SBUtils.__Global.FreeAndNil(ref _tmp1);
			FSchemeOperatorAddress = (TElTSLAddress)_tmp1;
			object _tmp2 = FSchemeName;
      SBUtils.__Global.FreeAndNil(ref _tmp2);
			FSchemeName = (TElTSLInternationalNames)_tmp2;
			object _tmp3 = FSchemeInformationURI;
      SBUtils.__Global.FreeAndNil(ref _tmp3);
			FSchemeInformationURI = (TElTSLMultiLangURIList)_tmp3;
			object _tmp4 = FSchemeTypeCommunityRules;
      SBUtils.__Global.FreeAndNil(ref _tmp4);
			FSchemeTypeCommunityRules = (TElTSLSchemeTypeCommunityRules)_tmp4;
			object _tmp5 = FPolicyOrLegalNotice;
      SBUtils.__Global.FreeAndNil(ref _tmp5);
			FPolicyOrLegalNotice = (TElTSLPolicyOrLegalNotice)_tmp5;
			object _tmp6 = FPointersToOtherTSL;
      SBUtils.__Global.FreeAndNil(ref _tmp6);
			FPointersToOtherTSL = (TElTSLOtherTSLPointers)_tmp6;
			object _tmp7 = FNextUpdate;
      SBUtils.__Global.FreeAndNil(ref _tmp7);
			FNextUpdate = (TElTSLNextUpdate)_tmp7;
			object _tmp8 = FDistributionPoints;
      SBUtils.__Global.FreeAndNil(ref _tmp8);
			FDistributionPoints = (TElTSLURIList)_tmp8;
			object _tmp9 = FSchemeExtensions;
      SBUtils.__Global.FreeAndNil(ref _tmp9);
			FSchemeExtensions = (TElTSLExtensionList)_tmp9;
      SBUtils.__Global.ReleaseString(ref FTSLType);
      SBUtils.__Global.ReleaseString(ref FStatusDeterminationApproach);
      SBUtils.__Global.ReleaseString(ref FSchemeTerritory);
      base.Destroy();
    }

    /// <summary>
    /// Strings, integers and the date are copied directly. Each child is filled through its own
    /// Assign, so the field references never change and no child object is shared with Source.
    /// </summary>
    public override void Assign(TElTSLNode Source)
    {
      if (!(Source is TElTSLSchemeInformation))
      {
        throw new EElTSLError(741381, "Invalid type cast");
      }
      base.Assign(Source);
      {
        TElTSLSchemeInformation withBlock = (TElTSLSchemeInformation)Source;
        FTSLVersionIdentifier = withBlock.FTSLVersionIdentifier;
        FTSLSequenceNumber = withBlock.FTSLSequenceNumber;
        FTSLType = withBlock.FTSLType;
        FSchemeOperatorName.Assign(withBlock.FSchemeOperatorName);
        FSchemeOperatorAddress.Assign(withBlock.FSchemeOperatorAddress);
        FSchemeName.Assign(withBlock.FSchemeName);
        FSchemeInformationURI.Assign(withBlock.FSchemeInformationURI);
        FStatusDeterminationApproach = withBlock.FStatusDeterminationApproach;
        FSchemeTypeCommunityRules.Assign(withBlock.FSchemeTypeCommunityRules);
        FSchemeTerritory = withBlock.FSchemeTerritory;
        FPolicyOrLegalNotice.Assign(withBlock.FPolicyOrLegalNotice);
        FHistoricalInformationPeriod = withBlock.FHistoricalInformationPeriod;
        FPointersToOtherTSL.Assign(withBlock.FPointersToOtherTSL);
        FListIssueDateTime = withBlock.FListIssueDateTime;
        FNextUpdate.Assign(withBlock.FNextUpdate);
        FDistributionPoints.Assign(withBlock.FDistributionPoints);
        FSchemeExtensions.Assign(withBlock.FSchemeExtensions);
      }
    }

    /// <summary>
    /// Restores the constructor's defaults: identifier 3, sequence number 1, period 0, empty
    /// strings, EmptyDateTime, and cleared children.
    /// </summary>
    public override void Clear()
    {
      base.Clear();
      FTSLVersionIdentifier = 3;
      FTSLSequenceNumber = 1;
      FTSLType = SBStrUtils.__Global.EmptyString;
      FSchemeOperatorName.Clear();
      FSchemeOperatorAddress.Clear();
      FSchemeName.Clear();
      FSchemeInformationURI.Clear();
      FStatusDeterminationApproach = SBStrUtils.__Global.EmptyString;
      FSchemeTypeCommunityRules.Clear();
      FSchemeTerritory = SBStrUtils.__Global.EmptyString;
      FPolicyOrLegalNotice.Clear();
      FHistoricalInformationPeriod = 0;
      FPointersToOtherTSL.Clear();
      FListIssueDateTime = SBUtils.__Global.EmptyDateTime();
      FNextUpdate.Clear();
      FDistributionPoints.Clear();
      FSchemeExtensions.Clear();
    }

    /// <summary>
    /// The three integer fields and the issue date are not checked, so a new or cleared instance
    /// reports empty even though its identifier is 3. A null string and a zero-length string both
    /// count as empty.
    /// </summary>
    public override bool IsEmpty()
    {
      bool Result;
      Result = (FTSLType == null || FTSLType.Length == 0) && (FSchemeTerritory == null || FSchemeTerritory.Length == 0) && (FStatusDeterminationApproach == null || FStatusDeterminationApproach.Length == 0) && FSchemeOperatorName.IsEmpty() && FSchemeOperatorAddress.IsEmpty() && FSchemeName.IsEmpty() && FSchemeInformationURI.IsEmpty() && FSchemeTypeCommunityRules.IsEmpty() && FPolicyOrLegalNotice.IsEmpty() && FPointersToOtherTSL.IsEmpty() && FNextUpdate.IsEmpty() && FDistributionPoints.IsEmpty() && FSchemeExtensions.IsEmpty();
      return Result;
    }

    /// <summary>
    /// Each lookup is by element name, so the lookup order does not depend on the document's order.
    /// Because a missing element keeps the current value, a load that should not keep old data
    /// needs Clear first.
    /// </summary>
    public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
    {
      base.LoadFromXML(Element, ATSLVersion);
      {
        TElXMLDOMElement TempElement;
        string NS;
        NS = __Global.GetTSLNamespaceURI(ATSLVersion);
        TempElement = SBXMLUtils.__Global.FindChildElement(Element, "TSLVersionIdentifier", NS);
        if (TempElement != null)
        {
          // Reads the element's text, converts it from XML form and parses it as an integer; for
          // example, a text of "5" gives 5. Text that does not parse is handled by StrToInt.
          FTSLVersionIdentifier = SBStrUtils.__Global.StrToInt(SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(TempElement)));
        }
        TempElement = SBXMLUtils.__Global.FindChildElement(Element, "TSLSequenceNumber", NS);
        if (TempElement != null)
        {
          FTSLSequenceNumber = SBStrUtils.__Global.StrToInt(SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(TempElement)));
        }
        TempElement = SBXMLUtils.__Global.FindChildElement(Element, "TSLType", NS);
        if (TempElement != null)
        {
          FTSLType = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(TempElement));
        }
        TempElement = SBXMLUtils.__Global.FindChildElement(Element, "SchemeOperatorName", NS);
        if (TempElement != null)
        {
          FSchemeOperatorName.LoadFromXML(TempElement, ATSLVersion);
        }
        TempElement = SBXMLUtils.__Global.FindChildElement(Element, "SchemeOperatorAddress", NS);
        if (TempElement != null)
        {
          FSchemeOperatorAddress.LoadFromXML(TempElement, ATSLVersion);
        }
        TempElement = SBXMLUtils.__Global.FindChildElement(Element, "SchemeName", NS);
        if (TempElement != null)
        {
          FSchemeName.LoadFromXML(TempElement, ATSLVersion);
        }
        TempElement = SBXMLUtils.__Global.FindChildElement(Element, "SchemeInformationURI", NS);
        if (TempElement != null)
        {
          FSchemeInformationURI.LoadFromXML(TempElement, ATSLVersion);
        }
        TempElement = SBXMLUtils.__Global.FindChildElement(Element, "StatusDeterminationApproach", NS);
        if (TempElement != null)
        {
          FStatusDeterminationApproach = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(TempElement));
        }
        TempElement = SBXMLUtils.__Global.FindChildElement(Element, "SchemeTypeCommunityRules", NS);
        if (TempElement != null)
        {
          FSchemeTypeCommunityRules.LoadFromXML(TempElement, ATSLVersion);
        }
        TempElement = SBXMLUtils.__Global.FindChildElement(Element, "SchemeTerritory", NS);
        if (TempElement != null)
        {
          FSchemeTerritory = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(TempElement));
        }
        TempElement = SBXMLUtils.__Global.FindChildElement(Element, "PolicyOrLegalNotice", NS);
        if (TempElement != null)
        {
          FPolicyOrLegalNotice.LoadFromXML(TempElement, ATSLVersion);
        }
        TempElement = SBXMLUtils.__Global.FindChildElement(Element, "HistoricalInformationPeriod", NS);
        if (TempElement != null)
        {
          FHistoricalInformationPeriod = SBStrUtils.__Global.StrToInt(SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(TempElement)));
        }
        TempElement = SBXMLUtils.__Global.FindChildElement(Element, "PointersToOtherTSL", NS);
        if (TempElement != null)
        {
          FPointersToOtherTSL.LoadFromXML(TempElement, ATSLVersion);
        }
        TempElement = SBXMLUtils.__Global.FindChildElement(Element, "ListIssueDateTime", NS);
        if (TempElement != null)
        {
          // The text is parsed by XMLStringToDateTime without XMLStringToString, unlike the string
          // and integer fields.
          FListIssueDateTime = SBXMLUtils.__Global.XMLStringToDateTime(SBXMLUtils.__Global.GetStrictTextFromXMLElement(TempElement));
        }
        TempElement = SBXMLUtils.__Global.FindChildElement(Element, "NextUpdate", NS);
        if (TempElement != null)
        {
          FNextUpdate.LoadFromXML(TempElement, ATSLVersion);
        }
        TempElement = SBXMLUtils.__Global.FindChildElement(Element, "DistributionPoints", NS);
        if (TempElement != null)
        {
          FDistributionPoints.LoadFromXML(TempElement, ATSLVersion);
        }
        TempElement = SBXMLUtils.__Global.FindChildElement(Element, "SchemeExtensions", NS);
        if (TempElement != null)
        {
          FSchemeExtensions.LoadFromXML(TempElement, ATSLVersion);
        }
      }
    }

    /// <summary>
    /// Elements are written in this order: TSLVersionIdentifier, TSLSequenceNumber, TSLType,
    /// SchemeOperatorName, SchemeOperatorAddress, SchemeName, SchemeInformationURI,
    /// StatusDeterminationApproach, SchemeTypeCommunityRules, SchemeTerritory, PolicyOrLegalNotice,
    /// HistoricalInformationPeriod, PointersToOtherTSL, ListIssueDateTime, NextUpdate,
    /// DistributionPoints, SchemeExtensions. Community rules, territory, policy notice, pointers,
    /// distribution points and extensions are left out when empty; all the others are always
    /// written.
    /// </summary>
    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
    {
      TElXMLDOMElement TempElement;
      string TempNS;
      string TempStr;
      var Result = base.SaveToXML(Document, Formatter);
      // The namespace comes from the node's FTSLVersion, not from FTSLVersionIdentifier; these two
      // fields are independent, and neither one updates the other.
      TempNS = __Global.GetTSLNamespaceURI(FTSLVersion);
      TempElement = Document.CreateElementNS(TempNS, "TSLVersionIdentifier");
      TempStr = SBXMLUtils.__Global.StringToXMLString(SBStrUtils.__Global.IntToStr(FTSLVersionIdentifier));
      // The identifier is written as plain decimal text, so the default value 3 becomes "3".
      TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, TempElement, TempStr, 0);

      {

        TempElement = Document.CreateElementNS(TempNS, "TSLSequenceNumber");
        TempStr = SBXMLUtils.__Global.StringToXMLString(SBStrUtils.__Global.IntToStr(FTSLSequenceNumber));
        TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, TempElement, TempStr, 0);
        // TSLType is written even when it is empty, so a cleared instance still produces an empty
        // TSLType element.
        TempElement = Document.CreateElementNS(TempNS, "TSLType");
        TempStr = SBXMLUtils.__Global.StringToXMLString(FTSLType);
        TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, TempElement, TempStr, 0);
        // Each child receives this node's FTSLVersion before it is appended, so it writes itself
        // in the same namespace as its parent.
        FSchemeOperatorName.FTSLVersion = FTSLVersion;
        TElXMLCustomFormatter.AppendElement(Formatter, Result, (TElXMLCustomElement)FSchemeOperatorName, Document);
        FSchemeOperatorAddress.FTSLVersion = FTSLVersion;
        TElXMLCustomFormatter.AppendElement(Formatter, Result, (TElXMLCustomElement)FSchemeOperatorAddress, Document);
        FSchemeName.FTSLVersion = FTSLVersion;
        TElXMLCustomFormatter.AppendElement(Formatter, Result, (TElXMLCustomElement)FSchemeName, Document);
        FSchemeInformationURI.FTSLVersion = FTSLVersion;
        TElXMLCustomFormatter.AppendElement(Formatter, Result, (TElXMLCustomElement)FSchemeInformationURI, Document);
        TempElement = Document.CreateElementNS(TempNS, "StatusDeterminationApproach");
        TempStr = SBXMLUtils.__Global.StringToXMLString(FStatusDeterminationApproach);
        TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, TempElement, TempStr, 0);
        // The emptiness check comes before the version stamp, so a skipped child keeps whatever
        // version it had before.
        if (!FSchemeTypeCommunityRules.IsEmpty())
        {
          FSchemeTypeCommunityRules.FTSLVersion = FTSLVersion;
          TElXMLCustomFormatter.AppendElement(Formatter, Result, (TElXMLCustomElement)FSchemeTypeCommunityRules, Document);
        }
        // A null or zero-length territory produces no SchemeTerritory element, whereas
        // StatusDeterminationApproach just above is always written.
        if (FSchemeTerritory != null && FSchemeTerritory.Length > 0)
        {
          TempElement = Document.CreateElementNS(TempNS, "SchemeTerritory");
          TempStr = SBXMLUtils.__Global.StringToXMLString(FSchemeTerritory);
          TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, TempElement, TempStr, 0);
        }
        if (!FPolicyOrLegalNotice.IsEmpty())
        {
          FPolicyOrLegalNotice.FTSLVersion = FTSLVersion;
          TElXMLCustomFormatter.AppendElement(Formatter, Result, (TElXMLCustomElement)FPolicyOrLegalNotice, Document);
        }
        TempElement = Document.CreateElementNS(TempNS, "HistoricalInformationPeriod");
        TempStr = SBXMLUtils.__Global.StringToXMLString(SBStrUtils.__Global.IntToStr(FHistoricalInformationPeriod));
        TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, TempElement, TempStr, 0);
        if (!FPointersToOtherTSL.IsEmpty())
        {
          FPointersToOtherTSL.FTSLVersion = FTSLVersion;
          TElXMLCustomFormatter.AppendElement(Formatter, Result, (TElXMLCustomElement)FPointersToOtherTSL, Document);
        }
        {
          TempElement = Document.CreateElementNS(TempNS, "ListIssueDateTime");
          // The date is always formatted with seconds, including the EmptyDateTime default.
          TempStr = SBXMLUtils.__Global.DateTimeToXMLString(FListIssueDateTime, TSBXMLDateTimeFormat.xdfDateTimeWithSeconds);
          TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, TempElement, TempStr, 0);
          // NextUpdate is appended without any emptiness check, unlike the two lists that follow
          // it.
          FNextUpdate.FTSLVersion = FTSLVersion;
          TElXMLCustomFormatter.AppendElement(Formatter, Result, (TElXMLCustomElement)FNextUpdate, Document);
          if (!FDistributionPoints.IsEmpty())
          {
            FDistributionPoints.FTSLVersion = FTSLVersion;
            TElXMLCustomFormatter.AppendElement(Formatter, Result, (TElXMLCustomElement)FDistributionPoints, Document);
          }
          if (!FSchemeExtensions.IsEmpty())
          {
            FSchemeExtensions.FTSLVersion = FTSLVersion;
            TElXMLCustomFormatter.AppendElement(Formatter, Result, (TElXMLCustomElement)FSchemeExtensions, Document);
          }
        }

      }
      return Result;
    }

    /// <summary>
    /// The setters store values as given, with no range or format check.
    /// </summary>
    public int TSLVersionIdentifier
    {
      get { return FTSLVersionIdentifier; }
      set { FTSLVersionIdentifier = value; }
    }

    public int TSLSequenceNumber
    {
      get { return FTSLSequenceNumber; }
      set { FTSLSequenceNumber = value; }
    }

    public string TSLType
    {
      get { return FTSLType; }
      set { FTSLType = value; }
    }

    /// <summary>
    /// The child getters have no setters; callers change the owned objects in place, and Assign and
    /// Clear keep those same instances.
    /// </summary>
    public TElTSLInternationalNames SchemeOperatorName
    {
      get { return FSchemeOperatorName; }
    }

    public TElTSLAddress SchemeOperatorAddress
    {
      get { return FSchemeOperatorAddress; }
    }

    public TElTSLInternationalNames SchemeName
    {
      get { return FSchemeName; }
    }

    public TElTSLMultiLangURIList SchemeInformationURI
    {
      get { return FSchemeInformationURI; }
    }

    public string StatusDeterminationApproach
    {
      get { return FStatusDeterminationApproach; }
      set { FStatusDeterminationApproach = value; }
    }

    public TElTSLSchemeTypeCommunityRules SchemeTypeCommunityRules
    {
      get { return FSchemeTypeCommunityRules; }
    }

    public string SchemeTerritory
    {
      get { return FSchemeTerritory; }
      set { FSchemeTerritory = value; }
    }

    public TElTSLPolicyOrLegalNotice PolicyOrLegalNotice
    {
      get { return FPolicyOrLegalNotice; }
    }

    public int HistoricalInformationPeriod
    {
      get { return FHistoricalInformationPeriod; }
      set { FHistoricalInformationPeriod = value; }
    }

    public TElTSLOtherTSLPointers PointersToOtherTSL
    {
      get { return FPointersToOtherTSL; }
    }

    public DateTime ListIssueDateTime
    {
      get { return FListIssueDateTime; }
      set { FListIssueDateTime = value; }
    }

    public TElTSLNextUpdate NextUpdate
    {
      get { return FNextUpdate; }
    }

    public TElTSLURIList DistributionPoints
    {
      get { return FDistributionPoints; }
    }

    public TElTSLExtensionList SchemeExtensions
    {
      get { return FSchemeExtensions; }
    }

    /// <summary>
    /// Returns the shared MetaClass singleton, which reports this concrete type and creates new
    /// instances.
    /// </summary>
    public override TElTSLNode.MetaClass GetMetaClass()
    {
        return TElTSLSchemeInformation.MetaClass.Instance;
    }
  }
}
