/*
 * Holds the TElWebDAVErrorResponse objects taken from a WebDAV reply and owns them. Entries come
 * in through the internal Add and are read through the Objects indexer and Count. Clear frees
 * every entry and leaves the list empty for reuse. Destroy frees the entries, then the ArrayList
 * itself, and then runs the base teardown.
 */
using System;
using SBConstants;
using SBBaseClasses;
using SBUtils;
using SBX509;
using SBTypes;
using SBXMLDefs;
using SBXMLCore;
using SBLists;

namespace SBWebDAVClient
    {
	public partial class TElWebDAVErrorList : TSBDisposableBase
	{
        /// <summary>
        /// Backing store whose elements this list frees in Clear and Destroy, so an object added
        /// here belongs to the list from then on.
        /// </summary>
        protected internal ArrayList FList;

        protected internal void Add(TElWebDAVErrorResponse O)
        {
            this.FList.Add(O);
        }

        /// <summary>
        /// The "as" cast returns null for an element of another type, and an index outside
        /// 0..Count-1 makes the ArrayList throw.
        /// </summary>
        protected internal TElWebDAVErrorResponse GetObject(int Index)
        {
            TElWebDAVErrorResponse Result;
            Result = this.FList[Index] as TElWebDAVErrorResponse;
            return Result;
        }

        protected internal int GetCount()
        {
            int Result;
            Result = this.FList.Count;
            return Result;
        }

        public TElWebDAVErrorList()
            : base()
        {
            this.FList = new ArrayList();
        }

        public override void Destroy()
        {
            int I;
            TElWebDAVErrorResponse stmp11;
            int stmp12 = this.FList.Count - 1;
            I = 0;
            // The do-while covers indexes 0 to Count-1, and this guard skips it entirely for an
            // empty list.
            if (I <= stmp12)
            {
                var stmp13 = stmp12 + 1;
                do
                {
                    stmp11 = this.FList[I] as TElWebDAVErrorResponse;
                    object stmp10 = stmp11;
                    // FreeAndNil takes a ref object, so each element passes through an object
                    // temporary and is cast back afterwards.
                    SBUtils.__Global.FreeAndNil(ref stmp10);
                    stmp11 = (TElWebDAVErrorResponse)stmp10;
                    I++;
                } while (I != stmp13);
            }

            object stmp14 = this.FList;
            SBUtils.__Global.FreeAndNil(ref stmp14);
            this.FList = (ArrayList)stmp14;
            base.Destroy();
        }

        public void Clear()
        {
            int I;
            TElWebDAVErrorResponse stmp15;
            int stmp16 = this.FList.Count - 1;
            I = 0;
            if (I <= stmp16)
            {
                var stmp17 = stmp16 + 1;
                do
                {
                    stmp15 = this.FList[I] as TElWebDAVErrorResponse;
                    object stmp14 = stmp15;
                    SBUtils.__Global.FreeAndNil(ref stmp14);
                    stmp15 = (TElWebDAVErrorResponse)stmp14;
                    I++;
                } while (I != stmp17);
            }

            // The references to the freed objects are dropped only after every element has been
            // freed, which leaves Count at zero.
            this.FList.Clear();
        }

        [System.Runtime.CompilerServices.IndexerName("Objects")]
        public TElWebDAVErrorResponse this[int Index]
        {
            get
            {
                return this.GetObject(Index);
            }
        }

        public int Count
        {
            get
            {
                return this.GetCount();
            }
        }
    }
}
