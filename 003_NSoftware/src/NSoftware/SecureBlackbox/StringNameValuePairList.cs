/*
 * Exposes StringNameValuePair objects over an IList that stores core name/value items. Every write
 * path (Add, Insert, Remove, both indexer setters) unwraps the incoming pair to its core object
 * before storing it. Every read path (both indexer getters, CopyTo, enumeration) wraps each stored
 * item back into a StringNameValuePair. A readOnly flag, fixed in the constructor, makes every
 * mutator throw NotSupportedException, while Contains, IndexOf and reads keep working. Clone
 * copies the elements into a new ObjectList, so the copy does not share storage with this list.
 */
#region

using System;
using System.Collections; // For the StringNameValuePairList

#endregion

namespace nsoftware.SecureBlackbox
{
    #region StringNameValuePairList Helper Class

    ///<summary>
    /// Represents a list of String/String objects.
    ///</summary>
    public sealed class StringNameValuePairList : ICloneable, IList
    {
        /// <summary>
        /// Every operation goes through m_List. m_ListObj is set only when the storage is a
        /// NameValuePairCoreList, and it is what GetUnderlyingObject returns.
        /// </summary>
        private IList m_List;
        private NameValuePairCoreList m_ListObj = null;
        private bool readOnly; 

        public StringNameValuePairList()
        {
            m_ListObj = new NameValuePairCoreList();
            m_List = m_ListObj;
            readOnly = false;
        }

        /// <summary>
        /// m_ListObj stays null here, so GetUnderlyingObject returns null for lists built this way,
        /// including every list produced by Clone.
        /// </summary>
        internal StringNameValuePairList(IList list, bool readOnly)
        {
            m_ListObj = null;
            m_List = list;
            this.readOnly = readOnly;
        }

        /// <summary>
        /// The unused int only separates this overload from the IList one, so that a
        /// NameValuePairCoreList is also recorded in m_ListObj.
        /// </summary>
        internal StringNameValuePairList(NameValuePairCoreList list, bool readOnly, int dummy)
        {
            m_ListObj = list;
            m_List = list;
            this.readOnly = readOnly;
        }

        internal object GetUnderlyingObject()
        {
            return m_ListObj;
        }

        #region IList Members

        public int Add(object value)
        {
            if (readOnly)
            {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            // The core object is stored, not the wrapper passed in, and the returned index comes
            // from the underlying list.
            return m_List.Add(UnwrapHelper(value));
        }

        public bool Contains(object value)
        {
            // Matching compares core objects, so the result depends on how the underlying list
            // compares those items.
            return m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(object value)
        {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, object value)
        {
            if (readOnly)
            {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Insert(index, UnwrapHelper(value));
        }

        object IList.this[int index]
        {
            get
            {
                return WrapHelper(m_List[index]);
            }
            set
            {
                if (readOnly)
                {
                    throw new NotSupportedException("Operation prohibited: list is read-only.");
                }
                m_List[index] = UnwrapHelper(value);
            }
        }

        public void Remove(object value)
        {
            if (readOnly)
            {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Remove(UnwrapHelper(value));
        }


        #endregion

        #region ICollection Members

        public void CopyTo(Array array, int index)
        {
            IEnumerator enumerator = m_List.GetEnumerator();
            // Copying stops at whichever runs out first, the source or the array. For example,
            // with 5 items, an array of length 4 and index 2, only the first two items land, in
            // slots 2 and 3, and no exception is raised.
            while (enumerator.MoveNext() && index < array.Length)
            {
                array.SetValue(WrapHelper(enumerator.Current), index++);
            }
        }

        // Helper Wrap/Unwrap functions that can be used to wrap/unwrap individual objects
        private static object Wrap(object o)
        {
            // A stored item that is already a StringNameValuePair is returned as is, which lets
            // lists built over arbitrary ILists read back correctly. Any other type must be a core
            // pair or the cast throws.
            if (o is StringNameValuePair)
            {
                return (StringNameValuePair)o;
            }
            return new StringNameValuePair((NameValuePairCore)o);
        }

        private static object Unwrap(object o)
        {
            if (o is NameValuePairCore)
            {
                return (NameValuePairCore)o;
            }
            return ((StringNameValuePair)o).Unwrap();
        }

        private object WrapHelper(object o)
        {
            if (o == null)
            {
                return null;
            }
            return Wrap(o);
        }

        private object UnwrapHelper(object o)
        {
            if (o == null)
            {
                return null;
            }
            return Unwrap(o);
        }

        public int Count
        {
            get
            {
                return m_List.Count;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return m_List.IsSynchronized;
            }
        }

        public object SyncRoot
        {
            get
            {
                return m_List.SyncRoot;
            }
        }

        #endregion

        public void AddRange(StringNameValuePairList coll)
        {
            // Each item is cloned before it is added, so the two lists do not share pair objects.
            // On a read-only target, the first Add throws.
            foreach (StringNameValuePair item in coll)
            {
                Add((StringNameValuePair)item.Clone());
            }
        }

        #region IList Members


        public void Clear()
        {
            if (readOnly)
            {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.Clear();
        }

        public bool IsFixedSize
        {
            get
            {
                return m_List.IsFixedSize;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return readOnly;
            }
        }

        public void RemoveAt(int index)
        {
            if (readOnly)
            {
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            }
            m_List.RemoveAt(index);
        }

        #endregion

       
        public StringNameValuePair this[int index]
        {
            get
            {
                return (StringNameValuePair)WrapHelper(m_List[index]);
            }
            set
            {
                if (readOnly)
                {
                    throw new NotSupportedException("Operation prohibited: list is read-only.");
                }
                m_List[index] = UnwrapHelper(value);
            }
        }

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Items are wrapped one by one as the enumerator advances. This goes through Wrap
            // rather than WrapHelper, so the null pass-through used elsewhere does not apply here.
            return new WrappingEnumerator(m_List.GetEnumerator(), new WrapFunction(Wrap));
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // Each element is cloned through the wrapping indexer and then unwrapped, so the copy
            // holds independent core items. The read-only setting carries over to the new list.
            ObjectList local_list = new ObjectList();

            for (int i = 0; i < Count; i++)
            {
                local_list.Add(UnwrapHelper(this[i].Clone()));
            }

            return new StringNameValuePairList((IList)local_list, readOnly);
        }


        #endregion

    }

    #endregion
}
