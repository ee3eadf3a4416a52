/*
 * Holds the encapsulated CRLs of a XAdES document as a list of encapsulated PKI data elements, and
 * parses each entry into a CRL object the first time it is indexed. The parsed objects live in
 * FCRLs at the same positions as the base items. AddCRL serializes a CRL into a new
 * TElXMLEncapsulatedCRLValue element and appends it, while Clear and Destroy free the parsed
 * objects.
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
    public class TElXMLCRLValues : TElXMLEncapsulatedPKIDataList
    {
        [IndexerName("CRLs")]
        public SBCRL.TElAbstractCRL this[int Index] { get { return this.GetCRL(Index); } }
        /// <summary>
        /// Parsed CRL cache, padded with nulls on access; a null slot means that item has not been
        /// parsed yet.
        /// </summary>
        protected SBLists.ArrayList FCRLs;
        protected SBCRL.TElAbstractCRL GetCRL(int Index)
        {

            // Index is checked against the base Count, then the cache grows with nulls to Index +
            // 1 slots. For example, a first access of index 4 on an empty cache adds five entries.
            if ((Index < 0)||(Index >= this.Count))
                throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
            if (Index >= (int)(this.FCRLs.Count))
            {
                while (Index >= this.FCRLs.Count)
                    FCRLs.Add(null);
            }
            var Result = this.FCRLs[Index] as SBCRL.TElAbstractCRL;
            if (Result == null)
            {
                var AData = this.GetPKIData(Index);
                // The CRL object comes from the shared factory's default kind and is loaded from
                // the item's raw bytes. On failure it is freed and the error rethrown, leaving the
                // slot null so a later access retries.
                SBCRL.TElAbstractCRL FCRL = SBCRL.__Global.CRLObjectFactory().CreateDefaultCRLObject();
                try
                {
                    FCRL.LoadFromBuffer(AData.Data);
                    FCRLs[Index] = FCRL;
                    Result = FCRL;
                }
                catch (System.Exception)
                {
                    { object Obj = FCRL; SBUtils.__Global.FreeAndNil(ref Obj) ; FCRL = (SBCRL.TElAbstractCRL)Obj; }
                    throw;
                }
            }
            return Result;
        }



        public TElXMLCRLValues()
            : base()
        {
            FCRLs = new SBLists.ArrayList();
        }



        public override void Destroy()
        {
            this.Clear();
            { object Obj = FCRLs; SBUtils.__Global.FreeAndNil(ref Obj) ; FCRLs = (SBLists.ArrayList)Obj; }
            base.Destroy();
        }

        /// <summary>
        /// Uses the same two-pass save as for OCSP responses: the first SaveToBuffer with no buffer
        /// yields the size in I, Buf is allocated to that size and filled, then trimmed. Only
        /// version 1 leaves the default encoding; all other versions use MIME.
        /// </summary>
        public int AddCRL(SBCRL.TElAbstractCRL ACRL, short AXAdESVersion)
        {
            byte[] Buf = null;
            try
            {
                int I = 0;
                ACRL.SaveToBuffer(ref Buf, ref I);
                SBUtils.__Global.SetLength(ref Buf, I);
                ACRL.SaveToBuffer(ref Buf, ref I);
                SBUtils.__Global.SetLength(ref Buf, I);
                var AData = new TElXMLEncapsulatedCRLValue((short)(AXAdESVersion));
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
        /// Base items are cleared before the parsed CRLs are freed and the cache emptied.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            if (this.FCRLs == null)
                return;
            int i;
            int LastIndex = (int)(this.FCRLs.Count - 1);
            i = 0;
            if (i <= LastIndex)
            {
                var Limit = LastIndex + 1;
                do
                {
                    if (this.FCRLs[i] != null)
                    {
                        (this.FCRLs[i] as TElAbstractCRL).Free();
                        this.FCRLs[i] = null;
                    }
                    ++i;
                } while (i != Limit);
            }

            this.FCRLs.Clear();
        }

    }

} // SBXMLAdES
