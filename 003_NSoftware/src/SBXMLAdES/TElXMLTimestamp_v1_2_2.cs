/*
 * Models a generic time-stamp element whose covered data is described by a list of include
 * references. A canonicalization method is also kept, and the element may carry an optional Id
 * attribute. Timestamp hashes every include, canonicalized with that method, into one digest,
 * sends it to a TSP client and stores the returned token. CheckTimestamp repeats the same hashing
 * with the algorithm taken from a token's imprint and compares the two digests. The encapsulated
 * and XML time-stamp children are created lazily, so a null child counts as empty. The nested
 * metaclass builds instances by version and name.
 */
using System;

using SBUtils;
using SBXMLCore;
using SBXMLSec;
using SBXMLUtils;
using SBHashFunction;
using SBCryptoProv;
using SBStrUtils;
using SBXMLDefs;
using SBTSPClient;

namespace SBXMLAdES
{
  public class TElXMLTimestamp_v1_2_2 : TElXMLCustomTimestamp
  {
    /// <summary>
    /// Written as the Id attribute only when non-empty. It is read back from "Id" on load and reset
    /// to the empty XML string by Clear.
    /// </summary>
    protected string FID;
    /// <summary>
    /// Starts as 1 and returns to 1 on Clear, or on load when no CanonicalizationMethod child
    /// exists. A value of 0 keeps the element out of the saved XML.
    /// </summary>
    protected short FCanonicalizationMethod;
    protected TElXMLEncapsulatedPKIData FEncapsulatedTimestamp;
    protected TElXMLAnyType FXMLTimestamp;
    /// <summary>
    /// Owned by this element. Its order sets the order in which the includes feed the digest.
    /// </summary>
    protected TElXMLIncludeList FIncludes;

    protected override TElXMLAdESElement CreateInstance(short AVersion)
    {
    TElXMLAdESElement Result;
        Result = new TElXMLTimestamp_v1_2_2(AVersion);
        return Result;
    }


    protected TElXMLEncapsulatedPKIData GetEncapsulatedTimestamp()
    {
    TElXMLEncapsulatedPKIData Result;
        if (FEncapsulatedTimestamp == null)
        {
            FEncapsulatedTimestamp = new TElXMLEncapsulatedPKIData(FVersion, "EncapsulatedTimeStamp");
        }

        Result = FEncapsulatedTimestamp;
        return Result;
    }


    protected TElXMLAnyType GetXMLTimestamp()
    {
    TElXMLAnyType Result;
        if (FXMLTimestamp == null)
        {
            FXMLTimestamp = new TElXMLAnyType(FVersion, "XMLTimeStamp");
        }

        Result = FXMLTimestamp;
        return Result;
    }

    /// <summary>
    /// The element name defaults to "GenericTimeStamp", and the third argument defaults to false.
    /// </summary>
    public TElXMLTimestamp_v1_2_2(short AVersion) : this(AVersion, "GenericTimeStamp", false)
    {
    }

    public TElXMLTimestamp_v1_2_2(short AVersion, string AName) : this(AVersion, AName, false)
    {
    }

    public TElXMLTimestamp_v1_2_2(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
    {
        FID = SBXMLDefs.__Global.EmptyXMLString;
        FCanonicalizationMethod = 1;
        FIncludes = new TElXMLIncludeList();
        FEncapsulatedTimestamp = null;
        FXMLTimestamp = null;
    }

    /// <summary>
    /// Frees the optional children and the include list, and releases the Id string, before the
    /// base class cleans up.
    /// </summary>
    public override void Destroy()
    {
        {
            object Obj = FEncapsulatedTimestamp;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FEncapsulatedTimestamp = (TElXMLEncapsulatedPKIData)Obj;
        }

        {
            object Obj = FXMLTimestamp;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FXMLTimestamp = (TElXMLAnyType)Obj;
        }

        {
            object Obj = FIncludes;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FIncludes = (TElXMLIncludeList)Obj;
        }

        SBUtils.__Global.ReleaseString(ref FID);
        base.Destroy();
    }


    public override void Assign(TElXMLAdESElement Source)
    {
        throw new EElXMLAdESError("Not implemented");
    }


    /// <summary>
    /// Restores the constructor defaults: empty Id, method 1, no includes, and both optional
    /// children freed and set to null.
    /// </summary>
    public override void Clear()
    {
        base.Clear();
        FID = SBXMLDefs.__Global.EmptyXMLString;
        FCanonicalizationMethod = 1;
        FIncludes.Clear();
        {
            object Obj = FEncapsulatedTimestamp;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FEncapsulatedTimestamp = (TElXMLEncapsulatedPKIData)Obj;
        }

        {
            object Obj = FXMLTimestamp;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FXMLTimestamp = (TElXMLAnyType)Obj;
        }

    }


    /// <summary>
    /// A non-empty Id alone makes the element non-empty, even when it has no includes and no token.
    /// </summary>
    public override bool IsEmpty()
    {
    bool Result;
        Result = ((FID == null ? 0 : FID.Length) == 0) && (FEncapsulatedTimestamp != null ? FEncapsulatedTimestamp.IsEmpty() : true) && (FXMLTimestamp != null ? FXMLTimestamp.IsEmpty() : true) && FIncludes.Count == 0;
        return Result;
    }


    /// <summary>
    /// Children already loaded are not cleared first, so a repeated load appends more includes.
    /// </summary>
    public override void LoadFromXML(TElXMLDOMElement Element)
    {
        base.LoadFromXML(Element);

        {
            FID = Element["Id"];
            // The canonicalization method is looked up in the signature namespace, unlike the
            // time-stamp children, which use the XAdES namespace URI of this element.
            TElXMLDOMElement Child = SBXMLSec.__Global.FindChildElementSig(Element, "CanonicalizationMethod");
            if (Child != null)
            {
                FCanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(Child["Algorithm"]);
            }
            else
            {
                FCanonicalizationMethod = 1;
            }


            Child = SBXMLSec.__Global.FindChildElementXAdES(Element, "EncapsulatedTimeStamp", FNamespaceURI);
            if (Child != null)
            {
                EncapsulatedTimestamp.LoadFromXML(Child);
            }

            Child = SBXMLSec.__Global.FindChildElementXAdES(Element, "XMLTimeStamp", FNamespaceURI);
            if (Child != null)
            {
                XMLTimestamp.LoadFromXML(Child);
            }

            // Matches include elements by lower-cased local name, with node type 1 marking an
            // element.
            for (TElXMLDOMNode Node = Element.FirstChild; Node != null; Node = Node.NextSibling)
            {
                if (Node.NodeType == 1 && SBStrUtils.__Global.StringToLowerInvariant(Node.LocalName) == "include")
                {
                    var TempInclude = new TElXMLInclude(FVersion);
                    try
                    {
                        TempInclude.LoadFromXML((Node as TElXMLDOMElement));
                        FIncludes.Add(TempInclude);
                        // Once the list owns the include, the local is set to null, so the finally
                        // block frees it only when loading or adding threw.
                        TempInclude = null;
                    }
                    finally
                    {
                        {
                            object Obj = TempInclude;
                            SBUtils.__Global.FreeAndNil(ref Obj);
                            TempInclude = (TElXMLInclude)Obj;
                        }

                    }


                }

            }

        }

    }


    /// <summary>
    /// After the base content come the Id attribute if set, every include, the canonicalization
    /// method if non-zero, then the encapsulated and XML time-stamps when present and non-empty.
    /// </summary>
    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
    {
    TElXMLDOMElement Result;
        TElXMLDOMElement CM;
        int I;
        Result = base.SaveToXML(Document, Formatter);

        {
            if ((FID == null ? 0 : FID.Length) > 0)
            {
                Result["Id"] = FID;
            }

            int Last = FIncludes.Count - 1;
            I = 0;
            if (I <= Last)
            {
                Last++;
                do
                {
                    TElXMLCustomFormatter.AppendElement(Formatter, Result, FIncludes[I], Document);
                    I++;
                }
                while (!(I == Last));
            }


            if (FCanonicalizationMethod != 0)
            {
                // Built straight in the XML Signature namespace with the method's URI as its
                // Algorithm attribute. It passes through the formatter without the document
                // argument used for the other children.
                CM = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "CanonicalizationMethod");
                CM["Algorithm"] = SBXMLUtils.__Global.CanonicalizationMethodToURI(FCanonicalizationMethod);
                TElXMLCustomFormatter.AppendElement(Formatter, Result, CM);
            }

            if (FEncapsulatedTimestamp != null && !FEncapsulatedTimestamp.IsEmpty())
            {
                TElXMLCustomFormatter.AppendElement(Formatter, Result, FEncapsulatedTimestamp, Document);
            }

            if (FXMLTimestamp != null && !FXMLTimestamp.IsEmpty())
            {
                TElXMLCustomFormatter.AppendElement(Formatter, Result, FXMLTimestamp, Document);
            }

        }

        return Result;
    }


    /// <summary>
    /// Gives null when no encapsulated time-stamp exists; otherwise the stored token bytes are
    /// parsed.
    /// </summary>
    public override TElClientTSPInfo GetTimestampInfo()
    {
    TElClientTSPInfo Result;
        Result = null;
        if (FEncapsulatedTimestamp == null)
        {
            return Result;
        }

        Result = __Global.ParseTimestampInfo(FEncapsulatedTimestamp.Data);
        return Result;
    }


    /// <summary>
    /// Recomputes the digest over the includes with the current canonicalization method, so
    /// changing that method after time-stamping makes the check fail.
    /// </summary>
    public override bool CheckTimestamp(TElClientTSPInfo Info, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
    {
    bool Result;
        TElHashFunction Hash;
        byte[] MImp = null;
        byte[] Data = null;
        int HAlg, I;
        Result = false;
        if (Info == null)
        {
            return Result;
        }

        // Zero from the imprint parser ends the check with false before any hash object is made.
        HAlg = __Global.ParseTimestampMessageImprint(Info, ref MImp);
        if (HAlg == 0)
        {
            return Result;
        }

        Hash = new TElHashFunction(HAlg, (SBCryptoProv.TElCPParameters)null, Manager, Prov);
        try
        {
            int Last = FIncludes.Count - 1;
            I = 0;
            if (I <= Last)
            {
                Last++;
                do
                {
                    // Each include writes its data into the one shared hash, canonicalized with
                    // the element's method, in list order.
                    FIncludes[I].ProcessIncludeData(FCanonicalizationMethod, Hash);
                    I++;
                }
                while (!(I == Last));
            }

            Data = Hash.Finish();
            // The check succeeds only when the imprint and the digest have the same length and the
            // same bytes.
            Result = (MImp == null ? 0 : MImp.Length) == (Data == null ? 0 : Data.Length) && SBUtils.__Global.CompareContent(MImp, Data);
        }
        finally
        {
            {
                object Obj = Hash;
                SBUtils.__Global.FreeAndNil(ref Obj);
                Hash = (TElHashFunction)Obj;
            }

            SBUtils.__Global.ReleaseArray(ref MImp);
            SBUtils.__Global.ReleaseArray(ref Data);
        }

        return Result;
    }


    /// <summary>
    /// Returns the TSP client's result code; the token is stored only when the code is 0.
    /// </summary>
    public override int Timestamp(TElCustomTSPClient TSPClient, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
    {
    int Result;
        TElHashFunction Hash;
        byte[] Data = null;
        byte[] Output = null;
        int LogId = 0, SerialNumber = 0;
        int I;
        Result = 0;
        if (FEncapsulatedTimestamp == null)
        {
            FEncapsulatedTimestamp = new TElXMLEncapsulatedPKIData(FVersion, "EncapsulatedTimeStamp");
        }

        // Any previous token is cleared first. With a null client the method then returns 0,
        // leaving the encapsulated data empty.
        SBUtils.__Global.SetLength(ref FEncapsulatedTimestamp.FData, 0);
        SBUtils.__Global.SetLength(ref Data, 0);
        if (TSPClient == null)
        {
            return Result;
        }

        try
        {
            // The client's hash algorithm is what CheckTimestamp later reads back from the token's
            // imprint. The two methods stay in step only while they hash the includes the same
            // way.
            Hash = new TElHashFunction(TSPClient.HashAlgorithm, (SBCryptoProv.TElCPParameters)null, Manager, Prov);
            try
            {
                int Last = FIncludes.Count - 1;
                I = 0;
                if (I <= Last)
                {
                    Last++;
                    do
                    {
                        FIncludes[I].ProcessIncludeData(FCanonicalizationMethod, Hash);
                        I++;
                    }
                    while (!(I == Last));
                }

                Data = Hash.Finish();
            }
            finally
            {
                {
                    object Obj = Hash;
                    SBUtils.__Global.FreeAndNil(ref Obj);
                    Hash = (TElHashFunction)Obj;
                }

            }


            // The output buffer is handed to the encapsulated time-stamp on success, before the
            // finally block runs.
            Result = TSPClient.Timestamp(Data, ref LogId, ref SerialNumber, ref Output);
            if (Result == 0)
            {
                FEncapsulatedTimestamp.FData = Output;
            }

        }
        finally
        {
            SBUtils.__Global.ReleaseArray(ref Data);
            SBUtils.__Global.ReleaseArray(ref Output);
        }

        return Result;
    }


    public string ID
    {
        get { return FID; }
        set { FID = value; }
    }


    /// <summary>
    /// Read by both Timestamp and CheckTimestamp. Setting it to 0 drops the CanonicalizationMethod
    /// element from the saved XML.
    /// </summary>
    public short CanonicalizationMethod
    {
        get { return FCanonicalizationMethod; }
        set { FCanonicalizationMethod = value; }
    }

    /// <summary>
    /// The getter creates the child on demand; the setter replaces the field without freeing the
    /// old object.
    /// </summary>
    public TElXMLEncapsulatedPKIData EncapsulatedTimestamp
    {
      get { return GetEncapsulatedTimestamp(); }
      set { FEncapsulatedTimestamp = value; }
    }


    public TElXMLAnyType XMLTimestamp
    {
      get { return GetXMLTimestamp(); }
      set { FXMLTimestamp = value; }
    }


    public TElXMLIncludeList Includes
    {
      get { return FIncludes; }
    }

    public override TElXMLAdESElement.MetaClass GetMetaClass()
    {
        return TElXMLTimestamp_v1_2_2.MetaClass.Instance;
    }

    public new class MetaClass : TElXMLCustomTimestamp.MetaClass
    {
        public static readonly TElXMLTimestamp_v1_2_2.MetaClass Instance;

        protected MetaClass()
        {
        }


        static MetaClass()
        {
            Instance = new TElXMLTimestamp_v1_2_2.MetaClass();
        }

        public override System.Type ActualType()
        {
            return typeof(TElXMLTimestamp_v1_2_2);
        }


        public object @new(short AVersion)
        {
            return new TElXMLTimestamp_v1_2_2(AVersion);
        }


        public object @new(short AVersion, string AName)
        {
            return new TElXMLTimestamp_v1_2_2(AVersion, AName);
        }


        public override object @new(short AVersion, string AName, bool SupportedV141)
        {
            return new TElXMLTimestamp_v1_2_2(AVersion, AName, SupportedV141);
        }
    }
}
}
