/*
 * Keeps an owned collection of TElWebDAVLock objects and renders it as an If header value. Locks
 * enter through Add, or through Merge, which appends clones of another list's locks. Clone builds
 * an independent list of cloned locks. Destroy frees every lock still held and then the ArrayList.
 * GetIfHeader, exposed as ToIfHeader, joins the ToIfHeader text of each lock in list order.
 */
using System;
using System.Collections.Generic;
using SBWebDAV;
using SBWebDAVCommon;
using SBConstants;
using SBBaseClasses;
using SBUtils;
using SBX509;
using SBTypes;
using SBLists;

namespace SBWebDAVClient
    {
	public partial class TElWebDAVLockList : TSBDisposableBase
	{
        /// <summary>
        /// This list owns its elements: Destroy frees each one, so a lock added here is released
        /// together with the list.
        /// </summary>
        protected internal ArrayList FList;

        protected internal int GetLockCount()
        {
            int Result;
            Result = this.FList.Count;
            return Result;
        }

        protected internal TElWebDAVLock GetLockByIndex(int Idx)
        {
            TElWebDAVLock Result;
            Result = this.FList[Idx] as TElWebDAVLock;
            return Result;
        }

        /// <summary>
        /// Concatenates the parts with no separator. For two locks that render as X and Y the
        /// result is XY, and an empty list yields an empty string.
        /// </summary>
        protected internal string GetIfHeader()
        {
            string Result;
            int I;
            Result = "";
            int stmp1 = this.Count - 1;
            I = 0;
            if (I <= stmp1)
            {
                var stmp2 = stmp1 + 1;
                do
                {
                    Result = Result + this[I].ToIfHeader;
                    I++;
                } while (I != stmp2);
            }

            return Result;
        }

        public TElWebDAVLockList()
            : base()
        {
            this.FList = new ArrayList();
        }

        public override void Destroy()
        {
            TElWebDAVLock Lock;
            int I;
            // Loop bound is Count-1; the guard below skips the body for an empty list. Each lock
            // goes through an object temporary because FreeAndNil takes a ref object.
            int stmp3 = this.FList.Count - 1;
            I = 0;
            if (I <= stmp3)
            {
                var stmp4 = stmp3 + 1;
                do
                {
                    Lock = this.FList[I] as TElWebDAVLock;
                    object stmp0 = Lock;
                    SBUtils.__Global.FreeAndNil(ref stmp0);
                    Lock = (TElWebDAVLock)stmp0;
                    I++;
                } while (I != stmp4);
            }

            object stmp5 = this.FList;
            SBUtils.__Global.FreeAndNil(ref stmp5);
            this.FList = (ArrayList)stmp5;
            base.Destroy();
        }

        /// <summary>
        /// Appends a clone of each lock from List, so the two lists hold separate objects and
        /// either one can be destroyed on its own. List itself is left unchanged.
        /// </summary>
        public void Merge(TElWebDAVLockList List)
        {
            int I;
            int stmp6 = List.Count - 1;
            I = 0;
            if (I <= stmp6)
            {
                var stmp7 = stmp6 + 1;
                do
                {
                    this.Add(List[I].Clone() as TElWebDAVLock);
                    I++;
                } while (I != stmp7);
            }

        }

        /// <summary>
        /// The new list holds clones, not the same lock objects, so freeing it does not affect this
        /// list.
        /// </summary>
        public TElWebDAVLockList Clone()
        {
            TElWebDAVLockList Result;
            int I;
            Result = new TElWebDAVLockList();
            int stmp8 = this.Count - 1;
            I = 0;
            if (I <= stmp8)
            {
                var stmp9 = stmp8 + 1;
                do
                {
                    Result.Add(this[I].Clone() as TElWebDAVLock);
                    I++;
                } while (I != stmp9);
            }

            return Result;
        }

        public void Add(TElWebDAVLock Lock)
        {
            // There is no duplicate check, so the same lock object can be added more than once.
            this.FList.Add(Lock);
        }

        /// <summary>
        /// Detaches only the first matching lock and does not free it, and Destroy no longer frees
        /// a lock once it has been removed.
        /// </summary>
        public void Remove(TElWebDAVLock Lock)
        {
            this.FList.Remove(Lock);
        }

        [System.Runtime.CompilerServices.IndexerName("Locks")]
        public TElWebDAVLock this[int Index]
        {
            get
            {
                return this.GetLockByIndex(Index);
            }
        }

        public int Count
        {
            get
            {
                return this.GetLockCount();
            }
        }

        public string ToIfHeader
        {
            get
            {
                return this.GetIfHeader();
            }
        }
    }
}
