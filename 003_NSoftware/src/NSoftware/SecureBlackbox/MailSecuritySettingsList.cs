/*
 * Exposes MailSecuritySettings objects through IList while the items themselves live in an inner
 * list as sbx200cx values. Every member that takes a value (Add, Insert, Remove, Contains, IndexOf
 * and both indexer setters) turns a MailSecuritySettings into its sbx200cx before passing it on.
 * The indexer getters and CopyTo build a wrapper around each stored item, and the enumerator is
 * given WrapHelper to do the same. Nulls are passed along untouched. The readOnly flag is set only
 * by the constructors and blocks Add, Insert, Remove, RemoveAt, Clear and the setters with
 * NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace nsoftware.SecureBlackbox {
	public sealed class MailSecuritySettingsList : System.ICloneable, IList {

        // Wrapped class object
        private IList m_List;
        /// <summary>
        /// Non-null only when this list created the sbx200if or was given one; a list wrapping a
        /// plain IList, such as a clone, leaves it null.
        /// </summary>
        private sbx200if m_ListObj;
        private bool readOnly;

        #region Constructors
        public MailSecuritySettingsList() {
            m_ListObj = new sbx200if();
            m_List = m_ListObj;
            readOnly = false;
        }

        /// <summary>
        /// Shares the given IList instead of copying it, so edits through this list and through the
        /// original reference affect the same items.
        /// </summary>
        internal MailSecuritySettingsList(IList list, bool readOnly) {
            m_ListObj = null;
            m_List = list;
            this.readOnly = readOnly;
        }

        /// <summary>
        /// The int argument plays no part in the body; what sets this overload apart is that
        /// m_ListObj keeps the sbx200if for GetUnderlyingObject.
        /// </summary>
        internal MailSecuritySettingsList(sbx200if list, bool readOnly, int dummy) {
            m_ListObj = list;
            m_List = list;
            this.readOnly = readOnly;
        }

        internal Object GetUnderlyingObject() {
            return m_ListObj;
        }
        #endregion

        #region IList Wrappers
        public int Add(Object value) {
            if (readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            return m_List.Add(UnwrapHelper(value));
        }
        public bool Contains(Object value) {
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
                m_List[index] = UnwrapHelper((Object)value);
            }
        }
        public void Remove(Object value) {
            if (readOnly) {
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Remove(UnwrapHelper(value));
        }
        /// <summary>
        /// Copying ends at whichever runs out first, the stored items or the array, with no
        /// exception: two items copied into a five-slot array from index 4 fill only slot 4.
        /// </summary>
        public void CopyTo(System.Array array, int index) {
            IEnumerator e = m_List.GetEnumerator();
            while (e.MoveNext() && index < array.Length) {
                array.SetValue(WrapHelper(e.Current), index++);
            }
        }

        /// <summary>
        /// Each call allocates a fresh MailSecuritySettings around the stored sbx200cx, so repeated
        /// reads of one index give distinct wrapper objects; a stored wrapper is passed back as it
        /// is.
        /// </summary>
        private static Object Wrap(Object o) {
            if (o is MailSecuritySettings) {
                return o;
            }
            return new MailSecuritySettings((sbx200cx) o);
        }

        /// <summary>
        /// A stored-form sbx200cx is accepted as it is; any other non-null value must be a
        /// MailSecuritySettings, or the cast throws InvalidCastException.
        /// </summary>
        private static Object Unwrap(Object o) {
            if (o is sbx200cx) {
                return o;
            }
            return ((MailSecuritySettings) o).Unwrap();
        }

        private Object WrapHelper(Object o) {
            if (o != null) {
                return Wrap(o);
            }
            return null;
        }

        private Object UnwrapHelper(Object o) {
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
        public Object SyncRoot {
            get {
                return m_List.SyncRoot;
            }
        }
        /// <summary>
        /// Clones every element of the source before adding it, so neither list can change the
        /// other's items; if this list is read-only, the first Add throws.
        /// </summary>
        public void AddRange(MailSecuritySettingsList coll) {
            IEnumerator e = ((IEnumerable) coll).GetEnumerator();
            while (e.MoveNext()) {
                Add(((MailSecuritySettings) e.Current).Clone());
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

        public MailSecuritySettings this[int index] {
            get {
                return (MailSecuritySettings) WrapHelper(m_List[index]);
            }
            set {
                if (readOnly) {
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                }
                m_List[index] = UnwrapHelper((Object)value);
            }
        }
        IEnumerator IEnumerable.GetEnumerator() {
            return new sbx200hn(m_List.GetEnumerator(), new sbx200hm(WrapHelper));
        }

        /// <summary>
        /// Builds a deep copy by cloning each element and storing its unwrapped form in a new
        /// sbx200ho; the copy is read-only exactly when this list is, and GetUnderlyingObject on it
        /// returns null.
        /// </summary>
        public Object Clone() {
            sbx200ho items = new sbx200ho();
            for (int i = 0; i < Count; ++i) {
                items.Add(UnwrapHelper(this[i].Clone()));
            }
            return new MailSecuritySettingsList((IList) items, readOnly);
        }

        #endregion
    }
	  
	
	
}
