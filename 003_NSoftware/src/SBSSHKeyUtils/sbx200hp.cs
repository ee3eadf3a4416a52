/*
 * Implements the non-generic IList over a private List<Object>, and forwards almost every member
 * to it. Beyond IList it offers capacity control, range extraction, insertion of whole
 * collections, forward and backward searches within ranges, range removal, reversal, sorting and
 * array copies. Comparers passed to the sort overloads are wrapped in a sbx200jw adapter before
 * List.Sort receives them. IsReadOnly and IsFixedSize are always false. IsSynchronized reports a
 * flag that this class never sets, and SyncRoot is a plain settable field.
 */
using System;
using System.Collections.Generic;
using SBConverter;
using SBEWSParser;
using SBLicenseManager;
using SBUtils;
using SBLDAPUtils;

namespace SBSSHKeyUtils { 
    public class sbx200hp : System.Collections.IList {

        /// <summary>
        /// Backing store; every read and write goes through this list.
        /// </summary>
        private System.Collections.Generic.List<Object> items;
        /// <summary>
        /// Read by IsSynchronized; each constructor leaves it false, and nothing in this class sets
        /// it true.
        /// </summary>
        private bool synchronized;
        /// <summary>
        /// Starts as null and changes only through the SyncRoot setter.
        /// </summary>
        private Object syncRoot;

        protected Boolean d() {
            bool result = false;
            return result;
        }
        protected Boolean e() {
            bool result = false;
            return result;
        }
        protected Boolean f() {
            bool result = synchronized;
            return result;
        }
        protected int g() {
            int capacity = items.Capacity;
            return capacity;
        }
        protected void e(int capacity) {
            items.Capacity = capacity;
        }

        public sbx200hp() {
            items = new System.Collections.Generic.List<Object>();
            synchronized = false;
        }

        /// <summary>
        /// Copies the source's element references in enumeration order; ci uses this for copying.
        /// </summary>
        public sbx200hp(System.Collections.ICollection source) {
            items = new System.Collections.Generic.List<Object>();
            synchronized = false;
            foreach (Object item in source) {
                items.Add(item);
            }
        }

        /// <summary>
        /// synchronized keeps its default of false here.
        /// </summary>
        public sbx200hp(int capacity) {
            items = new System.Collections.Generic.List<Object>(capacity);
        }

        /// <summary>
        /// Returns the index of the new item, which is always Count-1 after the add.
        /// </summary>
        public virtual int Add(Object Value) {
            items.Add(Value);
            int index = items.Count - 1;
            return index;
        }
        /// <summary>
        /// Appends the whole collection by inserting at position Count through a(int, ICollection).
        /// </summary>
        public virtual void b(System.Collections.ICollection source) {
            a(Count, source);
        }
        public virtual bool Contains(Object value) {
            bool found = items.Contains(value);
            return found;
        }
        public virtual void Clear() {
            items.Clear();
        }
        public virtual Object ci() {
            Object copy = new sbx200hp(this);
            return copy;
        }
        /// <summary>
        /// Returns a new list with up to count elements starting at start, and clips count so the
        /// range ends at the last element. Example: with Count 5, start 3 and count 4, count is
        /// clipped to 2 and elements 3 and 4 are copied. The new list's capacity is the count
        /// requested before clipping.
        /// </summary>
        public virtual sbx200hp a(int start, int count) {
            int offset;
            sbx200hp range = new sbx200hp(count);
            if (start + count > Count) {
                count = Count - start;
            }
            for (offset = 0; offset < count; offset++) {
                range.Add(this[start + offset]);
            }
            return range;
        }
        public virtual int IndexOf(Object value) {
            int index = items.IndexOf(value);
            return index;
        }
        /// <summary>
        /// Searches forward from start; arguments out of range throw from List.IndexOf.
        /// </summary>
        public virtual int c(Object item, int start) {
            int index = items.IndexOf(item, start);
            return index;
        }
        public virtual int a(Object item, int start, int count) {
            int index = items.IndexOf(item, start, count);
            return index;
        }
        public virtual void Insert(int index, Object value) {
            items.Insert(index, value);
        }
        /// <summary>
        /// Inserts the source elements at index, index+1 and so on, so they keep their order, and
        /// appends them once index reaches Count. Example: [a, b] with index 1 and source [x, y]
        /// becomes [a, x, y, b].
        /// </summary>
        public virtual void a(int index, System.Collections.ICollection source) {
            sbx200hp self = this;
            // Capacity minus Count is the number of free slots. When that is short of the incoming
            // count, capacity grows by exactly source.Count before the loop.
            if (self.Capacity - self.Count < source.Count) {
                self.Capacity = self.Capacity + source.Count;
            }
            foreach (Object item in source) {
                if (index >= self.Count) {
                    items.Add(item);
                } else {
                    items.Insert(index, item);
                }
                index += 1;
            }
        }
        public virtual int c(Object item) {
            int index = items.LastIndexOf(item);
            return index;
        }
        /// <summary>
        /// LastIndexOf searches backward from start toward index 0.
        /// </summary>
        public virtual int d(Object item, int start) {
            int index = items.LastIndexOf(item, start);
            return index;
        }
        public virtual int b(Object item, int start, int count) {
            int index = items.LastIndexOf(item, start, count);
            return index;
        }
        public virtual void Remove(Object value) {
            items.Remove(value);
        }
        public virtual void RemoveAt(int index) {
            items.RemoveAt(index);
        }
        /// <summary>
        /// Removes count elements beginning at start; sbx200ho uses this to truncate.
        /// </summary>
        public virtual void b(int start, int count) {
            items.RemoveRange(start, count);
        }
        public virtual void h() {
            items.Reverse();
        }
        public virtual void c(int start, int count) {
            items.Reverse(start, count);
        }
        public virtual void i() {
            items.Sort();
        }
        /// <summary>
        /// A non-null comparer is wrapped in a sbx200jw adapter before sorting; null falls back to
        /// List.Sort's default comparison.
        /// </summary>
        public virtual void a(System.Collections.IComparer comparer) {
            if (comparer != null) {
                sbx200jw adapter = new sbx200jw();
                try {
                    adapter.a(comparer);
                    items.Sort(adapter);
                } finally {adapter = null;}
            } else {
                items.Sort();
            }
        }
        public virtual void a<T>(System.Collections.Generic.IComparer<T> comparer) {
            if (comparer != null) {
                sbx200jw adapter = new sbx200jw();
                try {
                    adapter.a<T>(comparer);
                    items.Sort(adapter);
                } finally {adapter = null;}
            } else {
                items.Sort();
            }
        }
        /// <summary>
        /// The ranged sorts have no null branch: the comparer always goes through the adapter.
        /// </summary>
        public virtual void a(int start, int count, System.Collections.IComparer comparer) {
            sbx200jw adapter = new sbx200jw();
            try {
                adapter.a(comparer);
                items.Sort(start, count, adapter);
            } finally {adapter = null;}
        }
        public virtual void a<T>(int start, int count, System.Collections.Generic.IComparer<T> comparer) {
            sbx200jw adapter = new sbx200jw();
            try {
                adapter.a<T>(comparer);
                items.Sort(start, count, adapter);
            } finally {adapter = null;}
        }
        public virtual System.Collections.IEnumerator GetEnumerator() {
            // Enumerates the backing list itself, so changing the list during enumeration makes
            // the List enumerator throw.
            System.Collections.IEnumerator enumerator = items.GetEnumerator() as System.Collections.IEnumerator;
            return enumerator;
        }
        /// <summary>
        /// The target must be an Object[]; any other array type fails the cast with
        /// InvalidCastException.
        /// </summary>
        public virtual void a(System.Array target) {
            items.CopyTo((Object[])target);
        }
        public virtual void CopyTo(System.Array AnArray, int index) {
            items.CopyTo((Object[])AnArray, index);
        }
        public virtual void a(int index, System.Array target, int targetIndex, int count) {
            items.CopyTo(index, (Object[])target, targetIndex, count);
        }

        /// <summary>
        /// Setting Capacity below Count throws from List.
        /// </summary>
        public int Capacity {
            get {sbx200hp self = this; return self.g();}
            set {sbx200hp self = this; self.e(value);}
        }
        public Object this[int index] {
            get {return items[index];}
            set {items[index] = value;}
        }
        /// <summary>
        /// Always false, since the list accepts changes and can grow.
        /// </summary>
        public Boolean IsReadOnly {
            get {sbx200hp self = this; return self.d();}
        }
        public Boolean IsFixedSize {
            get {sbx200hp self = this; return self.e();}
        }
        public int Count {
            get {return items.Count;}
        }
        public Object SyncRoot {
            get {return syncRoot;}
            set {syncRoot = value;}
        }
        public Boolean IsSynchronized {
            get {sbx200hp self = this; return self.f();}
        }
    }
}
