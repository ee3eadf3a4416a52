using System;

namespace SBLists {
    using System.Collections;

    public partial class TSBDisposableObjectList: ArrayList, IDisposable {
        protected internal bool FOwnsObjects;
        /// <summary>
        /// Read on every removal, not when an item is added, so changing it later affects items
        /// already in the list. Defaults to true in every constructor.
        /// </summary>
        public bool OwnsObjects {
            get {
                return FOwnsObjects;
            }
            set {
                FOwnsObjects = value;
            }
        }
        
        /// <summary>
        /// When owning, disposes each IDisposable item before emptying the list; items of other
        /// types are simply dropped. An empty list skips the loop, since stop is -1.
        /// </summary>
        public override void Clear() {
            {
                TSBDisposableObjectList list = this;
                if (list.OwnsObjects) {
                    int i = 0;
                    int stop = list.Count - 1;
                    if (i <= stop) {
                        do {
                            object obj = (object) list[i];
                            if (obj is IDisposable) ((IDisposable)obj).Dispose();
                            
                            i++;
                        } while (i != stop + 1);
                    }
                }
            }
            // Runs after disposal so the items are still reachable through the indexer.
            base.Clear();
        }
        
        /// <summary>
        /// Removes the first occurrence of Item without disposing it, handing ownership back to the
        /// caller. Returns null when Item is not found, so a null result cannot tell "absent" from
        /// a stored null.
        /// </summary>
        public object Extract(object Item) {
            object Result = null;
            
            int Index = this.IndexOf(Item);
            
            if (Index >= 0) {
                Result = Item;
                // Calls base.RemoveAt so the override that disposes owned items is skipped.
                base.RemoveAt(Index);
            }
            
            return Result;
        }
        
        /// <summary>
        /// When owning, the item is disposed before it leaves the list; an out-of-range Index
        /// throws from the indexer before anything is disposed or removed.
        /// </summary>
        public override void RemoveAt(int Index) {
            {
                TSBDisposableObjectList list = this;
                if (list.OwnsObjects) {
                    object obj = (object) list[Index];
                    if (obj is IDisposable) ((IDisposable)obj).Dispose();
                    
                }
            }
            
            base.RemoveAt(Index);
        }
        
        /// <summary>
        /// When owning, disposes every item in [Index, Index + aCount) before removal; an aCount of
        /// zero disposes nothing. Bounds are not checked first, so an out-of-range span can dispose
        /// some items before the indexer throws, leaving them disposed but still in the list.
        /// </summary>
        public override void RemoveRange(int Index, int aCount) {
            {
                TSBDisposableObjectList list = this;
                if (list.OwnsObjects) {
                    int i = Index;
                    int stop = Index + aCount - 1;
                    if (i <= stop) {
                        do {
                            object obj = (object) list[i];
                            if (obj is IDisposable) ((IDisposable)obj).Dispose();
                            
                            i++;
                        } while (i != stop + 1);
                    }
                }
            }
            base.RemoveRange(Index, aCount);
        }
        
        /// <summary>
        /// All constructors start in owning mode, so an instance built from Source will dispose the
        /// caller's objects on removal unless OwnsObjects is cleared.
        /// </summary>
        public TSBDisposableObjectList(): base() {
            FOwnsObjects = true;
        }
        
        public TSBDisposableObjectList(ICollection Source): base(Source) {
            FOwnsObjects = true;
        }
        
        public TSBDisposableObjectList(int Capacity): base(Capacity) {
            FOwnsObjects = true;
        }
    }
    
}
