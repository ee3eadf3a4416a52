/*
 * Wraps encapsulated OCSP responses for XAdES. TElXMLEncapsulatedOCSPValue is the element that
 * holds one response's bytes. TElXMLOCSPValues is a list of such elements that also parses them
 * into TElOCSPResponse objects when they are indexed. AddOCSPResponse serializes a response into a
 * new element and appends it. The indexer reads an element's bytes and caches the parsed response
 * at the same position in FOCSPResponses, and Clear and Destroy free those cached responses along
 * with the base list contents.
 */
using System;
using System.Runtime.CompilerServices;

using SBUtils;
using SBTypes_Source;
using SBConstants;
using SBSHA;
using SBHMAC;
using SBCustomCertStorage;
using SBSHA1;
using SBCRL;
using SBDateTime;
using SBOCSPCommon;
using SBX509;
using SBOCSPClient;
using SBPKCS12;
using SBX509Extensions;
using SBXMLDefs;
using SBXMLCore;
using SBXMLAdES;

namespace SBXMLAdES
{
    public class TElXMLEncapsulatedOCSPValue : TElXMLEncapsulatedPKIData
    {
        new public class MetaClass : TElXMLEncapsulatedPKIData.MetaClass
        {

            protected MetaClass() { }
            public static readonly MetaClass Instance = new MetaClass();
            
            public override Type ActualType() { return typeof(TElXMLEncapsulatedOCSPValue); }

            public new object @new(short AVersion) { return new TElXMLEncapsulatedOCSPValue(AVersion); }

            public new object @new(short AVersion, string AName) { return new TElXMLEncapsulatedOCSPValue(AVersion, AName); }

            public override object @new(short AVersion, string AName, bool SupportedV141) { return new TElXMLEncapsulatedOCSPValue(AVersion, AName, SupportedV141); }

        }
        
        /// <summary>
        /// Returns a fresh element of this same type with the given version and the default name,
        /// so base code that creates elements by type gets an OCSP value rather than a plain base
        /// element.
        /// </summary>
        override protected TElXMLAdESElement CreateInstance(short AVersion)
        {
            TElXMLAdESElement _result = new TElXMLEncapsulatedOCSPValue(AVersion);
            return _result;
        }
        
        /// <summary>
        /// The default element name is EncapsulatedOCSPValue and the version 1.4.1 support flag is
        /// off.
        /// </summary>
        public TElXMLEncapsulatedOCSPValue(short AVersion) : this( AVersion, "EncapsulatedOCSPValue", false) {}


        public TElXMLEncapsulatedOCSPValue(short AVersion, string AName) : this( AVersion, AName, false) {}


        public TElXMLEncapsulatedOCSPValue(short AVersion, string AName, bool SupportedV141) : base( AVersion, AName, SupportedV141) {}


        public override TElXMLAdESElement.MetaClass GetMetaClass() {return  TElXMLEncapsulatedOCSPValue.MetaClass.Instance;}
        // TElXMLEncapsulatedOCSPValue

    }

    public class TElXMLOCSPValues : TElXMLEncapsulatedPKIDataList
    {
        [IndexerName("OCSPResponses")]
        public SBOCSPClient.TElOCSPResponse this[int Index] { get { return this.GetOCSPResponse(Index); } }
        /// <summary>
        /// Cache of parsed responses, matched to base list items only by position. Slots hold null
        /// until the indexer parses that item, and the list may be shorter than Count.
        /// </summary>
        protected SBLists.ArrayList FOCSPResponses;

        protected SBOCSPClient.TElOCSPResponse GetOCSPResponse(int Index)
        {

            // Bounds are checked against the base list Count, not the cache. The cache is then
            // padded with nulls until it has Index + 1 slots; for example, Index 2 with an empty
            // cache adds three nulls.
            if ((Index < 0)||(Index >= this.Count))
                throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
            if (Index >= (int)(this.FOCSPResponses.Count))
            {
                while (Index >= this.FOCSPResponses.Count)
                    FOCSPResponses.Add(null);
            }
            var Result = this.FOCSPResponses[Index] as SBOCSPClient.TElOCSPResponse;
            if (Result == null)
            {
                // Parses the stored bytes, passing length 0 when Data is null. On a load error the
                // new response is freed and the exception rethrown, so the slot stays null and the
                // next access tries again.
                var AData = this.GetPKIData(Index);
                SBOCSPClient.TElOCSPResponse FOCSPResponse = new SBOCSPClient.TElOCSPResponse();
                try
                {
                    FOCSPResponse.Load(AData.Data, 0, (AData.Data != null) ? (AData.Data.Length) : (0));
                    FOCSPResponses[Index] = FOCSPResponse;
                    Result = FOCSPResponse;
                }
                catch (System.Exception)
                {
                    { object Obj = FOCSPResponse; SBUtils.__Global.FreeAndNil(ref Obj) ; FOCSPResponse = (SBOCSPClient.TElOCSPResponse)Obj; }
                    throw;
                }

            }

            return Result;
        }



        public TElXMLOCSPValues()
            : base()
        {
            FOCSPResponses = new SBLists.ArrayList();
        }



        /// <summary>
        /// Clear must run before the cache list is freed, because it walks that list.
        /// </summary>
        public override void Destroy()
        {

            this.Clear();
            { object Obj = FOCSPResponses; SBUtils.__Global.FreeAndNil(ref Obj) ; FOCSPResponses = (SBLists.ArrayList)Obj; }
            base.Destroy();
        }

        public int AddOCSPResponse(SBOCSPClient.TElOCSPResponse AOCSPResponse, short AXAdESVersion)
        {
            byte[] Buf = null;
            try
            {
                int I = 0;
                AOCSPResponse.Save(ref Buf, 0, ref I);
                SBUtils.__Global.SetLength(ref Buf, I);
                AOCSPResponse.Save(ref Buf, 0, ref I);
                SBUtils.__Global.SetLength(ref Buf, I);
                var AData = new TElXMLEncapsulatedOCSPValue((short)(AXAdESVersion));
                AData.Data = Buf;
                if (AXAdESVersion != 1)
                    AData.Encoding = TBAXMLEncodingType.etMIME;
                return this.Add(AData);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Buf);
            }

        }


        /// <summary>
        /// Clears the base list first, then frees every cached response that was parsed and empties
        /// the cache. The null check returns early when the cache list does not exist.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            if (this.FOCSPResponses == null)
                return;

            int i;
            int LastIndex = (int)(this.FOCSPResponses.Count - 1);
            i = 0;
            if (i <= LastIndex)
            {
                var Limit = LastIndex + 1;
                do
                {
                    if (this.FOCSPResponses[i] != null)
                    {
                        (this.FOCSPResponses[i] as TElOCSPResponse).Free();
                        this.FOCSPResponses[i] = null;
                    }
                    ++i;
                } while (i != Limit);
            }

            this.FOCSPResponses.Clear();
        }

    }

} // SBXMLAdES
