/*
 * Keeps an ordered list of time stamp validation data elements that it owns. Delete and Clear free
 * the elements they remove, and Destroy clears the list before freeing it. Add ignores null and
 * returns -1 for it, otherwise the new index. The indexer and Delete reject indexes outside 0 to
 * Count - 1 with error code 724995.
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
    public class TElXMLTimeStampValidationDataList : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Owned elements; each entry is freed when it is deleted or when the list is cleared.
        /// </summary>
        protected SBLists.ArrayList FTSPValidationDataList;

        protected int GetCount()
        {
            int Result = this.FTSPValidationDataList.Count;
            return Result;
        }
        protected SBXMLAdES.TElXMLTimeStampValidationData GetTimeStampValidationData(int Index)
        {
            SBXMLAdES.TElXMLTimeStampValidationData Result;
            if ((Index >= 0)&&(Index < this.Count))
                Result = this.FTSPValidationDataList[Index] as SBXMLAdES.TElXMLTimeStampValidationData;
            else
                throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
            return Result;
        }
        public TElXMLTimeStampValidationDataList()
            : base()
        {
            FTSPValidationDataList = new SBLists.ArrayList();
        }



        public override void Destroy()
        {
            this.Clear();
            { object Obj = FTSPValidationDataList; SBUtils.__Global.FreeAndNil(ref Obj) ; FTSPValidationDataList = (SBLists.ArrayList)Obj; }
            base.Destroy();
        }

        public int Add(SBXMLAdES.TElXMLTimeStampValidationData ATSPValidationData)
        {
            int Result;
            if (ATSPValidationData != null)
                Result = this.FTSPValidationDataList.Add(ATSPValidationData);
            else
                Result = -1;
            return Result;
        }



        /// <summary>
        /// Passes the index and element straight to the list, without the null check that Add makes
        /// or this class's bounds error.
        /// </summary>
        public void Insert(int Index, SBXMLAdES.TElXMLTimeStampValidationData ATSPValidationData)
        {
            this.FTSPValidationDataList.Insert(Index, ATSPValidationData);
        }

        /// <summary>
        /// Frees the element before removing its slot, so a caller holding a reference to it must
        /// not use it afterwards.
        /// </summary>
        public void Delete(int Index)
        {
            if ((Index >= 0)&&(Index < this.Count))
            {
                (this.FTSPValidationDataList[Index] as SBXMLAdES.TElXMLTimeStampValidationData).Free();
                this.FTSPValidationDataList.RemoveAt(Index);
            }
            else
                throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
        }

        /// <summary>
        /// Frees every element, nulls each slot, then empties the list; with no elements the loop
        /// is skipped.
        /// </summary>
        public void Clear()
        {
            int i;
            int LastIndex = (int)(this.FTSPValidationDataList.Count - 1);
            i = 0;
            if (i <= LastIndex)
            {
                var Limit = LastIndex + 1;
                do
                {
                    (this.FTSPValidationDataList[i] as SBXMLAdES.TElXMLTimeStampValidationData).Free();
                    this.FTSPValidationDataList[i] = null;
                    ++i;
                } while (i != Limit);
            }

            this.FTSPValidationDataList.Clear();
        }



        public int Count { get { return this.GetCount(); } }

        [IndexerName("TimeStampValidationData")]
        public TElXMLTimeStampValidationData this[int Index] { get { return this.GetTimeStampValidationData(Index); } }

    }
} // SBXMLAdES
