using System;
using System.Collections;

namespace nsoftware.SecureBlackbox {

	using nsoftware.SecureBlackbox;

	/// <summary>
	/// A CRLList object contains zero or more <see cref="CRL">CRL</see> objects.
	/// </summary>
	public sealed class CRLList : IList, ICloneable
	{
		/// <summary>
		/// Every operation goes through this list; m_ListObj is null when the wrapper was built
		/// over a plain IList.
		/// </summary>
		private IList m_List;
		private CRLListImpl m_ListObj;
		private bool readOnly = false;

		public CRLList()
		{
			m_ListObj = new CRLListImpl();
			m_List = m_ListObj;
			readOnly = false;
		}

		// internal constructor for creating wrapper
		internal CRLList(IList list, bool readOnly)
		{
			// With no implementation list, GetUnderlyingObject returns null for this wrapper.
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		// Create read-write CRLList wrapper
		internal CRLList(CRLListImpl list, bool readOnly, int dummy)
		{
			m_ListObj = list;
			m_List = list;
			this.readOnly = readOnly;
		}

		// Encapsulate access to list object.  For 'expert' use only, not stable. 
		internal object GetUnderlyingObject()
		{
			// Returns null for wrappers made with the two-argument constructor, such as clones.
			return m_ListObj;
		}

		// IList interface 

		/// <summary>
		/// Adds an item to the CRLList.
		/// </summary>
		public int Add(object value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			// Items are stored unwrapped, so the inner list only ever holds implementation objects
			// or null.
			return m_List.Add(UnwrapHelper(value));
		}

		/// <summary>
		///  Indicates whether the list contains a specified item.
		/// </summary>
		public bool Contains(object value) { 
			// Matching runs on the unwrapped object, so it depends on how the inner list compares
			// implementation objects.
			return m_List.Contains(UnwrapHelper(value)); 
		}

		/// <summary>
		/// Returns the index of the specified item within the list.
		/// </summary>
		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}
		
		/// <summary>
		/// Inserts an item into the list.
		/// </summary>
		public void Insert(int index, object value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
			
		/// <summary>
		/// The item at the specified index.
		/// </summary>
		object IList.this[int index] {
			get { return WrapHelper(m_List[index]); }
			set {
				if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the list.
		/// </summary>
		public void Remove(object value) {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");					
			m_List.Remove(UnwrapHelper(value));
		}

		/// <summary>
		/// Copies the entire list to a compatible single-dimensional array, starting at the specified index of the target array.
		/// </summary>
		public void CopyTo(Array array, int index) {
			// Stops when the array is full, so extra items are dropped silently instead of raising
			// an error.
			System.Collections.IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
		}

        private static object Wrap(object o) {
            // Every read builds a new wrapper, so two reads of one index may not return the same
            // reference.
            return o is CRL ? o : new CRL((CRLImpl)o);
        }
        private static object Unwrap(object o) {
            // Any other type makes the cast throw InvalidCastException.
            return o is CRLImpl ? o : ((CRL)o).Unwrap();
        }

        private object WrapHelper(object o) {
            // A null item stays null; Wrap itself would throw on it.
            return o != null ? Wrap(o) : null;
        }

        private object UnwrapHelper(object o) {
            return o != null ? Unwrap(o) : null;
        }
		

		/// <summary>
		/// The number of objects contained in the list.
		/// </summary>
		public int Count {
			get { return m_List.Count; }
		}

		/// <summary>
		/// Whether the collection is synchronized.
		/// </summary>
		public bool IsSynchronized {
			get { return m_List.IsSynchronized; }
		}

		/// <summary>
		/// The object that can be used to synchronize access to the collection.
		/// </summary>
		public Object SyncRoot {
			get { return m_List.SyncRoot; }
		}

		// C# native methods

		/// <summary>
		/// Adds all the <see cref="CRL">CRL</see> from the supplied list to the current list.
		/// </summary>
		public void AddRange(CRLList coll)
		{
			// Items are cloned, so later changes to the source list never reach this one.
			foreach(CRL o in coll)
				Add(o.Clone());
		}
	
		/// <summary>
		/// Removes all items from the list.
		/// </summary>
		public void Clear() { 
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear(); 
		}

		/// <summary>
		/// Whether the list has a fixed size.
		/// </summary>
		public bool IsFixedSize {
		  get { return m_List.IsFixedSize; }
		}

		/// <summary>
		/// Whether the list is read-only.
		/// </summary>
		public bool IsReadOnly {
		  get { return readOnly; }
		}

		/// <summary>
		/// Removes the item at the specified index.
		/// </summary>
		public void RemoveAt(int index) { 
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index); 
		}

		/// <summary>
		/// The <see cref="CRL">CRL</see> at the specified index.
		/// </summary>
		public CRL this[int index] {
			get { 
				return (CRL)WrapHelper(m_List[index]); 
			} 
			set { 
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value); 
			}
		}

		/// <summary>
		/// An IEnumerator object that can be used to iterate through the list.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() { 
			return new Helpers.EnumeratorWrapper(m_List.GetEnumerator(), new Helpers.WrapDelegate(Wrap)); 
		}

		/// <summary>
		/// Creates a deep copy of the <see cref="CRL">CRL</see> object collection.
		/// </summary>
		public object Clone() {
			ObjectList r = new ObjectList();
			// Each item is cloned, but the copy keeps the source's read-only flag and has no
			// implementation list.
			for(int i = 0; i <= Count - 1; i++) r.Add(UnwrapHelper(this[i].Clone()));
			return new CRLList((IList)r, readOnly);		
		}
	}
}
