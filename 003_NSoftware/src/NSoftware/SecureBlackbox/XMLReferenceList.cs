// The public list of XML references (glue list sbx200gd of sbx200i7 items): the same wrapper as XMLNamespaceList.cs, with
// XMLReference items.
using System;
using System.Collections;

namespace nsoftware.SecureBlackbox {

    /// <summary>
    /// Public wrapper over a non-generic list that stores sbx200i7 objects internally and hands out
    /// XMLReference objects; every read wraps and every write unwraps.
    /// </summary>
    public sealed class XMLReferenceList : ICloneable, IList {
        private IList m_List;
        private sbx200gd m_ListObj;
        private bool readOnly;

        public XMLReferenceList() {
            m_ListObj = new sbx200gd();
            m_List = (IList) m_ListObj;
            readOnly = false;
        }

        /// <summary>
        /// m_ListObj stays null here, so GetUnderlyingObject returns null for lists built this way,
        /// including clones.
        /// </summary>
        internal XMLReferenceList(IList list, bool readOnly) {
            m_ListObj = null;
            m_List = list;
            this.readOnly = readOnly;
        }

        /// <summary>
        /// The unused int only tells this overload apart from the IList one, since sbx200gd is cast
        /// to IList and would otherwise clash.
        /// </summary>
        internal XMLReferenceList(sbx200gd list, bool readOnly, int dummy) {
            m_ListObj = list;
            m_List = (IList) list;
            this.readOnly = readOnly;
        }

        internal object GetUnderlyingObject()
        {
            return m_ListObj;
        }

        public int Add(Object value) {
            if (readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            // The read-only check comes before unwrapping, so a rejected Add never touches the
            // value.
            return m_List.Add(UnwrapHelper(value));
        }
        public bool Contains(Object value) {
            // Lookups unwrap first because the inner list holds sbx200i7 objects; passing an
            // XMLReference unconverted would never match.
            return m_List.Contains(UnwrapHelper(value));
        }
        public int IndexOf(Object value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }
        public void Insert(int index, Object value) {
            if (readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Insert(index, UnwrapHelper(value));
        }

        Object IList.this[int index] {
            get {
                return WrapHelper(m_List[index]);
            }
            set {
                if (readOnly) {
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                }
                m_List[index] = UnwrapHelper(value);
            }
        }
        public void Remove(Object value) {
            if (readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Remove(UnwrapHelper(value));
        }

        public void CopyTo(Array array, int index) {
            var enumerator = m_List.GetEnumerator();
            // Stops quietly when the array runs out instead of throwing, so a short array receives
            // only the leading items.
            while (enumerator.MoveNext() && index < array.Length) {
                array.SetValue(WrapHelper(enumerator.Current), index++);
            }
        }

        private static object Wrap(object o) {
            if (o is XMLReference) {
                return o;
            }
            // Any item that is neither XMLReference nor sbx200i7 fails this cast with
            // InvalidCastException.
            return new XMLReference((sbx200i7) o);
        }

        private static object Unwrap(object o) {
            if (o is sbx200i7) {
                return o;
            }
            // Anything not sbx200i7 must be an XMLReference, otherwise the cast throws.
            return ((XMLReference) o).Unwrap();
        }

        private object WrapHelper(object o) {
            if (o != null) {
                return Wrap(o);
            }
            return null;
        }

        /// <summary>
        /// Null passes through unchanged, so null entries can be stored and searched for.
        /// </summary>
        private object UnwrapHelper(object o) {
            if (o != null) {
                return Unwrap(o);
            }
            return null;
        }

        public int Count {
            get {
                return m_List.Count;
            }
        }
        public bool IsSynchronized {
            get {
                return m_List.IsSynchronized;
            }
        }
        public object SyncRoot
        {
            get {
                return m_List.SyncRoot;
            }
        }
        public void AddRange(XMLReferenceList coll)
        {
            // Each item is cloned before Add, so the two lists never share XMLReference objects;
            // adding into a read-only list throws on the first item.
            foreach (XMLReference i in (IEnumerable)coll) {
                this.Add((XMLReference) i.Clone());
            }
        }

        public void Clear() {
            if (readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Clear();
        }

        public bool IsFixedSize {
            get {
                return m_List.IsFixedSize;
            }
        }

        public bool IsReadOnly {
            get {
                return readOnly;
            }
        }

        public void RemoveAt(int index) {
            if (readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.RemoveAt(index);
        }

        public XMLReference this[int index] {
            get {
                return (XMLReference) WrapHelper(m_List[index]);
            }
            set {
                if (readOnly) {
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                }
                m_List[index] = UnwrapHelper(value);
            }
        }

        IEnumerator IEnumerable.GetEnumerator() {
            // Enumeration uses WrapHelper, so a null entry comes back as null.
            return new sbx200hn(m_List.GetEnumerator(), new sbx200hm(WrapHelper));
        }

        public Object Clone()
        {
            // Deep copy: every element is cloned, and the copy keeps the source's read-only flag.
            sbx200ho copy = new sbx200ho();
            for (int i = 0; i < Count; i++) {
                copy.Add(UnwrapHelper(this[i].Clone()));
            }
            return new XMLReferenceList((IList) copy, readOnly);
        }
    }
}
