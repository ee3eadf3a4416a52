/*
 * Owns a list of TElWebDAVStorageObject entries, filled through the internal Add and read through
 * the Objects indexer and Count. Clear frees each entry and empties the list. Destroy calls Clear
 * before freeing the ArrayList itself.
 */
using System;
using SBConstants;
using SBBaseClasses;
using SBUtils;
using SBX509;
using SBTypes;
using SBLists;

namespace SBWebDAVClient
    {
	public partial class TElWebDAVObjectList : TSBDisposableBase
	{
        /// <summary>
        /// Every element is freed by Clear, so the objects stored here belong to the list.
        /// </summary>
        protected internal ArrayList FList;

        protected internal void Add(TElWebDAVStorageObject O)
        {
            this.FList.Add(O);
        }

        /// <summary>
        /// The "as" cast yields null for an element of another type, and an out-of-range index
        /// throws from the ArrayList.
        /// </summary>
        protected internal TElWebDAVStorageObject GetObject(int Index)
        {
            TElWebDAVStorageObject Result;
            Result = this.FList[Index] as TElWebDAVStorageObject;
            return Result;
        }

        protected internal int GetCount()
        {
            int Result;
            Result = this.FList.Count;
            return Result;
        }

        public TElWebDAVObjectList()
            : base()
        {
            this.FList = new ArrayList();
        }

        public override void Destroy()
        {
            // Clear runs first, so the stored objects are freed while the ArrayList still exists.
            this.Clear();
            object stmp18 = this.FList;
            SBUtils.__Global.FreeAndNil(ref stmp18);
            this.FList = (ArrayList)stmp18;
            base.Destroy();
        }

        public void Clear()
        {
            int I;
            TElWebDAVStorageObject stmp19;
            int stmp20 = this.FList.Count - 1;
            I = 0;
            if (I <= stmp20)
            {
                var stmp21 = stmp20 + 1;
                do
                {
                    // Each entry goes through an object temporary because FreeAndNil takes a ref
                    // object; an empty list skips the loop.
                    stmp19 = this.FList[I] as TElWebDAVStorageObject;
                    object stmp17 = stmp19;
                    SBUtils.__Global.FreeAndNil(ref stmp17);
                    stmp19 = (TElWebDAVStorageObject)stmp17;
                    I++;
                } while (I != stmp21);
            }

            this.FList.Clear();
        }

        [System.Runtime.CompilerServices.IndexerName("Objects")]
        public TElWebDAVStorageObject this[int Index]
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
