/*
 * Models a time-stamp element that covers a list of hash data items. Every hash data item's bytes,
 * taken in list order, are hashed together. Timestamp sends that digest to a TSP client and stores
 * the returned token in the encapsulated time-stamp. CheckTimestamp recomputes the digest with the
 * algorithm named in a token's message imprint and compares the two. The encapsulated and XML
 * time-stamp children are created only when first read, so load, save, clear and emptiness checks
 * treat a null child as an empty one. The nested metaclass builds instances of this class by
 * version and name.
 */
using System;

using SBUtils;
using SBXMLCore;
using SBTSPClient;
using SBCryptoProv;
using SBHashFunction;
using SBStrUtils;
using SBXMLDefs;
using SBXMLSec;

namespace SBXMLAdES
{
  public class TElXMLTimestamp : TElXMLCustomTimestamp
  {
    /// <summary>
    /// Owned by this element: created in the constructor, emptied by Clear and freed in Destroy.
    /// Its order sets the order in which bytes enter the digest.
    /// </summary>
    protected TElXMLHashDataInfoList FHashDataInfos;
    /// <summary>
    /// Stays null until the getter, LoadFromXML, a setter or Timestamp assigns it, and is freed
    /// again by Clear and Destroy.
    /// </summary>
    protected TElXMLEncapsulatedPKIData FEncapsulatedTimestamp;
    protected TElXMLAnyType FXMLTimestamp;

    protected override TElXMLAdESElement CreateInstance(short AVersion)
    {
    TElXMLAdESElement Result;
        Result = new TElXMLTimestamp(AVersion);
        return Result;
    }


    /// <summary>
    /// Reading the EncapsulatedTimestamp property goes through here, so a read alone attaches an
    /// empty child; SaveToXML still skips it while it is empty.
    /// </summary>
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
    /// The element name defaults to "TimeStamp", and the third argument defaults to false.
    /// </summary>
    public TElXMLTimestamp(short AVersion) : this(AVersion, "TimeStamp", false)
    {
    }

    public TElXMLTimestamp(short AVersion, string AName) : this(AVersion, AName, false)
    {
    }

    public TElXMLTimestamp(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
    {
        FHashDataInfos = new TElXMLHashDataInfoList();
        FEncapsulatedTimestamp = null;
        FXMLTimestamp = null;
    }

    /// <summary>
    /// Frees the two optional children and the hash data list, then lets the base class release its
    /// own state.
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
            object Obj = FHashDataInfos;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FHashDataInfos = (TElXMLHashDataInfoList)Obj;
        }

        base.Destroy();
    }


    public override void Assign(TElXMLAdESElement Source)
    {
        throw new EElXMLAdESError("Not implemented");
    }


    /// <summary>
    /// The two optional children are freed and set to null, not just emptied, so the next property
    /// read builds fresh ones.
    /// </summary>
    public override void Clear()
    {
        base.Clear();
        FHashDataInfos.Clear();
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
    /// Empty only when the list has no items and each optional child is either absent or empty
    /// itself.
    /// </summary>
    public override bool IsEmpty()
    {
    bool Result;
        Result = FHashDataInfos.Count == 0 && (FXMLTimestamp != null ? FXMLTimestamp.IsEmpty() : true) && (FEncapsulatedTimestamp != null ? FEncapsulatedTimestamp.IsEmpty() : true);
        return Result;
    }


    /// <summary>
    /// Children already loaded are not cleared first, so loading twice appends hash data items to
    /// the same list.
    /// </summary>
    public override void LoadFromXML(TElXMLDOMElement Element)
    {
        base.LoadFromXML(Element);

        {

            // Going through the property getters creates each optional child only when its XML
            // element is present.
            TElXMLDOMElement Child = SBXMLSec.__Global.FindChildElementXAdES(Element, "EncapsulatedTimeStamp", FNamespaceURI);
            if (Child != null)
            {
                EncapsulatedTimestamp.LoadFromXML(Child);
            }

            Child = SBXMLSec.__Global.FindChildElementXAdES(Element, "XMLTimeStamp", FNamespaceURI);
            if (Child != null)
            {
                XMLTimestamp.LoadFromXML(Child);
            }

            // Every direct child is scanned. Node type 1 marks an element, and local names are
            // compared in lower case, so "HashDataInfo" and "hashdatainfo" match alike, whatever
            // the namespace.
            for (TElXMLDOMNode Node = Element.FirstChild; Node != null; Node = Node.NextSibling)
            {
                if (Node.NodeType == 1 && SBStrUtils.__Global.StringToLowerInvariant(Node.LocalName) == "hashdatainfo")
                {
                    var TempHashDataInfo = new TElXMLHashDataInfo(FVersion);
                    try
                    {
                        TempHashDataInfo.LoadFromXML((Node as TElXMLDOMElement));
                        FHashDataInfos.Add(TempHashDataInfo);
                        // Once the list holds the item, the local is set to null, so the finally
                        // block frees the item only if loading or adding threw.
                        TempHashDataInfo = null;
                    }
                    finally
                    {
                        {
                            object Obj = TempHashDataInfo;
                            SBUtils.__Global.FreeAndNil(ref Obj);
                            TempHashDataInfo = (TElXMLHashDataInfo)Obj;
                        }

                    }


                }
                else if (Node.NodeType == 1 && SBStrUtils.__Global.StringToLowerInvariant(Node.LocalName) == "include")
                {
                    // An include element yields a hash data item that has only its URI attribute
                    // set; nothing else of the element is read.
                    var TempHashDataInfo = new TElXMLHashDataInfo(FVersion);
                    TempHashDataInfo.URI = (Node as TElXMLDOMElement)["URI"];
                    FHashDataInfos.Add(TempHashDataInfo);
                    TempHashDataInfo = null;
                }

            }

        }

    }


    /// <summary>
    /// Children are appended after the base element's content in this order: every hash data item,
    /// then the encapsulated time-stamp, then the XML time-stamp. A child that is absent or empty
    /// is left out.
    /// </summary>
    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
    {
    TElXMLDOMElement Result;
        int I;
        Result = base.SaveToXML(Document, Formatter);
        int Last = FHashDataInfos.Count - 1;
        I = 0;
        if (I <= Last)
        {
            Last++;
            do
            {
                TElXMLCustomFormatter.AppendElement(Formatter, Result, FHashDataInfos[I], Document);
                I++;
            }
            while (!(I == Last));
        }

        if (FEncapsulatedTimestamp != null && !FEncapsulatedTimestamp.IsEmpty())
        {
            TElXMLCustomFormatter.AppendElement(Formatter, Result, FEncapsulatedTimestamp, Document);
        }

        if (FXMLTimestamp != null && !FXMLTimestamp.IsEmpty())
        {
            TElXMLCustomFormatter.AppendElement(Formatter, Result, FXMLTimestamp, Document);
        }

        return Result;
    }


    /// <summary>
    /// Gives null when no encapsulated time-stamp was ever created; otherwise the stored token
    /// bytes are parsed.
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
    /// The digest is rebuilt from the current hash data items, so changes made to them after
    /// time-stamping make the check fail.
    /// </summary>
    public override bool CheckTimestamp(TElClientTSPInfo Info, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
    {
    bool Result;
        byte[] Data = null;

        byte[] MsgImprint = null;
        byte[] Digest = null;
        int H;
        TElHashFunction Hash;
        int I;

        Result = false;
        if (Info == null)
        {
            return Result;
        }

        // The return value is the hash algorithm taken from the token's imprint. Zero makes the
        // check fail before any hashing.
        H = __Global.ParseTimestampMessageImprint(Info, ref MsgImprint);
        if (H == 0)
        {
            return Result;
        }

        Hash = new TElHashFunction(H, (SBCryptoProv.TElCPParameters)null, Manager, Prov);
        try
        {
            int Last = FHashDataInfos.Count - 1;
            I = 0;
            if (I <= Last)
            {
                Last++;
                do
                {
                    // Items whose hash data is empty are skipped, so they add nothing to the
                    // digest.
                    Data = FHashDataInfos[I].GetHashData();
                    if ((Data == null ? 0 : Data.Length) > 0)
                    {
                        Hash.Update(Data, 0, Data == null ? 0 : Data.Length);
                    }

                    I++;
                }
                while (!(I == Last));
            }

            Digest = Hash.Finish();
            // The lengths are compared before the contents; an imprint of 32 bytes against a
            // 20-byte digest fails without a byte compare.
            Result = (MsgImprint == null ? 0 : MsgImprint.Length) == (Digest == null ? 0 : Digest.Length) && SBUtils.__Global.CompareContent(MsgImprint, Digest);
        }
        finally
        {
            {
                object Obj = Hash;
                SBUtils.__Global.FreeAndNil(ref Obj);
                Hash = (TElHashFunction)Obj;
            }

            SBUtils.__Global.ReleaseArray(ref Data);
            SBUtils.__Global.ReleaseArray(ref MsgImprint);
            SBUtils.__Global.ReleaseArray(ref Digest);
        }

        return Result;
    }


    /// <summary>
    /// Returns the TSP client's result code, where 0 means the returned token was stored in the
    /// encapsulated time-stamp.
    /// </summary>
    public override int Timestamp(TElCustomTSPClient TSPClient, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
    {
    int Result;
        byte[] Data = null;

        byte[] Output = null;
        int LogId = 0, SerialNumber = 0;
        TElHashFunction Hash;
        int I;
        Result = 0;
        if (FEncapsulatedTimestamp == null)
        {
            FEncapsulatedTimestamp = new TElXMLEncapsulatedPKIData(FVersion, "EncapsulatedTimeStamp");
        }

        // Any earlier token is cleared before the client is checked. A null client therefore
        // leaves an empty encapsulated time-stamp, and the method returns 0.
        SBUtils.__Global.SetLength(ref FEncapsulatedTimestamp.FData, 0);
        SBUtils.__Global.SetLength(ref Data, 0);
        if (TSPClient == null)
        {
            return Result;
        }

        try
        {
            // The digest uses the client's hash algorithm, so a later CheckTimestamp can read that
            // same algorithm back from the token's imprint.
            Hash = new TElHashFunction(TSPClient.HashAlgorithm, (SBCryptoProv.TElCPParameters)null, Manager, Prov);
            try
            {
                int Last = FHashDataInfos.Count - 1;
                I = 0;
                if (I <= Last)
                {
                    Last++;
                    do
                    {
                        Data = FHashDataInfos[I].GetHashData();
                        if ((Data == null ? 0 : Data.Length) > 0)
                        {
                            Hash.Update(Data, 0, Data == null ? 0 : Data.Length);
                        }

                        I++;
                    }
                    while (!(I == Last));
                }

                // All non-empty hash data, in list order, goes into one digest, and that digest is
                // the only data sent to the client.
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


            Result = TSPClient.Timestamp(Data, ref LogId, ref SerialNumber, ref Output);
            if (Result == 0)
            {
                // The token is stored only on result 0. On any other code the encapsulated data
                // stays empty, as cleared above.
                FEncapsulatedTimestamp.FData = Output;
            }

        }
        finally
        {
          SBUtils.__Global.ReleaseArray(ref Data);
        }

        return Result;
    }


    public TElXMLHashDataInfoList HashDataInfos
    {
      get { return FHashDataInfos; }
    }


    /// <summary>
    /// The getter creates the child on demand; the setter puts the given object in place without
    /// freeing the one it replaces.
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

    public override TElXMLAdESElement.MetaClass GetMetaClass()
    {
        return TElXMLTimestamp.MetaClass.Instance;
    }

    public new class MetaClass : TElXMLCustomTimestamp.MetaClass
    {
        public static readonly TElXMLTimestamp.MetaClass Instance;

        protected MetaClass()
        {
        }


        static MetaClass()
        {
            Instance = new TElXMLTimestamp.MetaClass();
        }

        public override System.Type ActualType()
        {
            return typeof(TElXMLTimestamp);
        }


        public object @new(short AVersion)
        {
            return new TElXMLTimestamp(AVersion);
        }


        public object @new(short AVersion, string AName)
        {
            return new TElXMLTimestamp(AVersion, AName);
        }


        public override object @new(short AVersion, string AName, bool SupportedV141)
        {
            return new TElXMLTimestamp(AVersion, AName, SupportedV141);
        }
    }
}
}
