using System;
using System.Collections;

namespace nsoftware.SecureBlackbox {
    /// <summary>The MailAddressList class is used throughout the SecureBlackbox .NET assemblies to represent collections of objects of type MailAddress.</summary>
    public sealed class MailAddressList : ICloneable, IList {
        /// <summary>
        /// The list holds internal Core items; public items are wrapped on read and unwrapped on
        /// write, so callers never see a Core object.
        /// </summary>
        IList m_List;
        /// <summary>
        /// Null when built over an arbitrary IList, so GetUnderlyingObject returns null for such
        /// lists, including clones.
        /// </summary>
        MailAddressListCore m_ListObj;
        bool readOnly;

        /// <summary>Creates a new MailAddressList that is initially empty.</summary>
        public MailAddressList() {
            m_ListObj = new MailAddressListCore();
            m_List = m_ListObj;
            readOnly = false;		   
        }

        /// <summary>
        /// Wraps an existing list without copying; changes through either reference are visible to
        /// both.
        /// </summary>
        internal MailAddressList(IList list, bool readOnly) {
            m_ListObj = null;
            m_List = list;
            this.readOnly = readOnly;
        }
	
        /// <summary>
        /// The unused int only tells this overload apart from the IList one, so the Core list is
        /// also kept as the underlying object.
        /// </summary>
        internal MailAddressList(MailAddressListCore list, bool readOnly, int dummy) {
            m_ListObj = list;
            m_List = list;
            this.readOnly = readOnly;
        }

        internal object GetUnderlyingObject() {
            return m_ListObj;
        }

        /// <summary>Adds an object to the collection.</summary>
        /// <param name="value">The value to add.</param>
        public int Add(object value) {
            if (readOnly) {throw new NotSupportedException("Operation prohibited: list is read-only.");}
            // A null value is stored as null rather than unwrapped.
            return m_List.Add(UnwrapHelper(value));
        }

        /// <summary>Determines if an object exists in the collection. </summary>
        /// <param name="value">The value to search for.</param>
        /// <returns>True if the object exists; otherwise false.</returns>
        public bool Contains(object value) {
            // Lookup runs on the unwrapped item, so a wrapper matches the Core object it holds.
            return m_List.Contains(UnwrapHelper(value));
        }

        /// <summary>Determines the index of an object. </summary>
        /// <param name="value">The value for which to get the index.</param>
        /// <returns>The index of the specified object.</returns>
        public int IndexOf(object value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        /// <summary>Inserts an object into the collection at a specified index</summary>
        /// <param name="index">The index at which the object should be inserted.</param>
        /// <param name="value">The object to insert.</param>
        public void Insert(int index, object value) {
            if (readOnly) {throw new NotSupportedException("Operation prohibited: list is read-only.");}
            m_List.Insert(index, UnwrapHelper(value));
        }

        object IList.  this [int index] {
            get {return WrapHelper(m_List[index]);}
            set {
                if (readOnly) {throw new NotSupportedException("Operation prohibited: list is read-only.");}
                m_List[index] = UnwrapHelper(value);
            }
        }

        /// <summary>Removes an object from the collection. </summary>
        /// <param name="value">The object to remove.</param>
        public void Remove(object value) {
            if (readOnly) {throw new NotSupportedException("Operation prohibited: list is read-only.");}
            m_List.Remove(UnwrapHelper(value));
        }

        /// <summary>Copies the entire collection starting at a specified index of the target array.</summary>
        /// <param name="array">The target array.</param>
        /// <param name="index">The index at which to start copying.</param>
        public void CopyTo(System.Array array, int index) {
            // Copying stops silently at the end of the array instead of throwing, so items beyond
            // the array length are dropped.
            IEnumerator iter = m_List.GetEnumerator();
            while (iter.MoveNext() && index < array.Length) {
                array.SetValue(WrapHelper(iter.Current), index++);
            }
        }

        /// <summary>
        /// Items already public pass through; anything else must be a Core item or the cast throws
        /// InvalidCastException. The list keeps the Core item, so disposing the wrapper leaves it.
        /// </summary>
        private static object Wrap(object o) {
            if (o is MailAddress) {return o;}
            return new MailAddress((MailAddressCore)o, false);
        }
        /// <summary>
        /// Values that are neither Core items nor public items make the cast throw
        /// InvalidCastException.
        /// </summary>
        private static object Unwrap(object o) {
            if (o is MailAddressCore) {return o;}
            return ((MailAddress)o).Unwrap();
        }
        private object WrapHelper(object o) {
            return o != null ? Wrap(o) : null;
        }
        private object UnwrapHelper(object o) {
            return o != null ? Unwrap(o) : null;
        }

        /// <summary>Gets the number of objects in the collection. </summary>
        /// <returns>The number of objects in the collection.</returns>
        public int Count {
            get {return m_List.Count;}
        }

        /// <summary>Gets a value indicating whether access to the collection is synchronized (thread-safe).</summary>
        /// <returns>True if access to the collection is synchronized; otherwise false.</returns>
        public bool IsSynchronized {
            get {return m_List.IsSynchronized;}
        }

        /// <summary>Gets an object that can be used to synchronize the collection.</summary>
        /// <returns>An object that can be used to synchronize the collection.</returns>
        public object SyncRoot {
            get {return m_List.SyncRoot;}
        }

        /// <summary>Copies elements from another collection to the current collection.</summary>
        /// <param name="coll">The MailAddressList to copy elements from.</param>
        public void AddRange(MailAddressList coll) {
            // Each item is cloned before adding, so the two lists share no items; a read-only
            // target throws on the first Add.
            foreach (MailAddress o in coll) {
                Add((MailAddress)o.Clone());
            }
        }

        /// <summary>Removes all objects from the collection. </summary>
        public void Clear() {
            if (readOnly) {throw new NotSupportedException("Operation prohibited: list is read-only.");}
            m_List.Clear();
        }

        /// <summary>Gets a value indicating whether the collection has a fixed size.</summary>
        /// <returns>true if the collection has a fixed size; otherwise, false.</returns>
        public bool IsFixedSize {
            get {return m_List.IsFixedSize;}
        }

        /// <summary>Gets a value indicating whether the collection is read-only.</summary>
        /// <returns>true if the collection is read-only; otherwise, false.</returns>
        public bool IsReadOnly {
            get {return readOnly;}
        }

        /// <summary>Removes the object at the specified index.</summary>
        /// <param name="index">The index of the object to remove.</param>
        public void RemoveAt(int index) {
            if (readOnly) {throw new NotSupportedException("Operation prohibited: list is read-only.");}
            m_List.RemoveAt(index);
        }

        /// <summary>Gets or sets the value of the object at a given index in the collection. </summary>
        /// <param name="index">The index.</param>
        /// <returns>The value of the MailAddress at the specified index.</returns>
        public MailAddress this[int index] {
            get {return (MailAddress)WrapHelper(m_List[index]);}
            set {
                if (readOnly) {throw new NotSupportedException("Operation prohibited: list is read-only.");}
                m_List[index] = UnwrapHelper(value);
            }
        }

        IEnumerator IEnumerable.GetEnumerator() {
            // Enumeration yields wrapped items; a null entry reaches Wrap directly and throws,
            // unlike the indexer.
            return new WrappingEnumerator(m_List.GetEnumerator(), new WrapMethod(Wrap));
        }

        /// <summary>Creates a clone of the MailAddressList.</summary>
        /// <returns>An object containing a clone of the MailAddressList structure.</returns>
        public object Clone() {
            // The clone is a deep copy into a plain list that keeps this list's read-only flag.
            ObjectList newList = new ObjectList();
            for (int i = 0; i < Count; i++) {
                // A null entry makes this call throw NullReferenceException.
                newList.Add(UnwrapHelper(this[i].Clone()));
            }
            return new MailAddressList((IList)newList, readOnly);
        }
    }
}
