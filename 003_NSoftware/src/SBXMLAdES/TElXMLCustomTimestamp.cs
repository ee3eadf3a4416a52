/*
 * Defines the shared contract for XAdES time-stamp elements: a subclass reads the time-stamp token
 * info it holds, checks that token against the data it covers, and asks a TSP client for a new
 * token. The short overloads of CheckTimestamp and Timestamp pass null for both the crypto
 * provider manager and the provider, so overrides receive nulls unless a caller supplies them. A
 * singleton metaclass reports the type, and its factory methods throw because the class is
 * abstract.
 */
using System;

using SBUtils;
using SBXMLCore;
using SBTSPClient;
using SBCryptoProv;
using SBXMLDefs;

namespace SBXMLAdES
{
  public abstract class TElXMLCustomTimestamp : TElXMLAdESElement
  {
    public abstract TElClientTSPInfo GetTimestampInfo();

    public bool CheckTimestamp(TElClientTSPInfo Info)
    {
    bool Result;
        Result = CheckTimestamp(Info, null, null);
        return Result;
    }


    /// <summary>
    /// In this document's overrides, a null Info or a zero hash algorithm from the imprint gives
    /// false, and true needs a digest equal to the token's imprint.
    /// </summary>
    public abstract bool CheckTimestamp(TElClientTSPInfo Info, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov);

    public int Timestamp(TElCustomTSPClient TSPClient)
    {
    int Result;
        Result = Timestamp(TSPClient, null, null);
        return Result;
    }


    public abstract int Timestamp(TElCustomTSPClient TSPClient, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov);

    /// <summary>
    /// The abstract class cannot produce a copy of itself, so any request to create an instance
    /// raises an error.
    /// </summary>
    protected override TElXMLAdESElement CreateInstance(short AVersion)
    {
        throw new EElXMLAdESError("Not implemented");
    }

    public override TElXMLAdESElement.MetaClass GetMetaClass()
    {
        return TElXMLCustomTimestamp.MetaClass.Instance;
    }

    protected TElXMLCustomTimestamp(short AVersion) : base(AVersion)
    {
    }

    protected TElXMLCustomTimestamp(short AVersion, string AName) : base(AVersion, AName)
    {
    }

    protected TElXMLCustomTimestamp(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
    {
    }

    public new class MetaClass : TElXMLAdESElement.MetaClass
    {
        public static readonly TElXMLCustomTimestamp.MetaClass Instance;

        protected MetaClass()
        {
        }


        /// <summary>
        /// The static constructor builds the single metaclass instance once, before Instance is
        /// first read.
        /// </summary>
        static MetaClass()
        {
            Instance = new TElXMLCustomTimestamp.MetaClass();
        }

        public override System.Type ActualType()
        {
            return typeof(TElXMLCustomTimestamp);
        }


        public override object @new(short AVersion)
        {
            throw new Exception("abstract method");
        }


        public override object @new(short AVersion, string AName)
        {
            throw new Exception("abstract method");
        }


        public override object @new(short AVersion, string AName, bool SupportedV141)
        {
            throw new Exception("abstract method");
        }
    }
}
}
