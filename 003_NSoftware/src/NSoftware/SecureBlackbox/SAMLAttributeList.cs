namespace nsoftware.SecureBlackbox {
	using System;
	using nsoftware.SecureBlackbox;

	/// <summary>
	/// Stores internal items and hands out SAMLAttribute wrappers. Add, Insert, Remove, Clear,
	/// RemoveAt and both indexer setters throw NotSupportedException when read-only; Contains,
	/// IndexOf and the getters still work.
	/// </summary>
	public sealed class SAMLAttributeList  : System.ICloneable, System.Collections.IList
	{
		private System.Collections.IList m_List;
	
		private InternalSAMLAttributeList m_ListObj;
	
		private bool readOnly;
	
	
		/// <summary>
		/// Initializes a new SAMLAttributeList instance.
		/// </summary>
		public SAMLAttributeList() 
		{
			m_ListObj = new InternalSAMLAttributeList();
			m_List = (System.Collections.IList) m_ListObj;
			readOnly = false;
		}
	
		/// <summary>
		/// m_ListObj stays null here, so GetUnderlyingObject returns null for lists built this way,
		/// including every clone.
		/// </summary>
		internal SAMLAttributeList(System.Collections.IList list, bool readOnly) 
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}
	
		/// <summary>
		/// The unused int parameter only tells this overload apart from the IList one, which would
		/// also accept an InternalSAMLAttributeList.
		/// </summary>
		internal SAMLAttributeList(InternalSAMLAttributeList list, bool readOnly, int dummy) 
		{
			m_ListObj = list;
			m_List = (System.Collections.IList) list;
			this.readOnly = readOnly;
		}
	
		internal object GetUnderlyingObject()
		{
			return m_ListObj;
		}
	
	
		/// <summary>
	    /// Adds the specified item to the SAMLAttributeList
		/// </summary>
		public int Add(object value) 
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Wrappers are unwrapped before storing, so the inner list holds internal items; null
			// passes through and is stored as null.
			object o = UnwrapHelper(value);
			return m_List.Add(o);
		}
	
		/// <summary>
	    /// Determines whether the specified item is in a SAMLAttributeList.
		/// </summary>
		public bool Contains(object value) 
		{
			// Lookup compares internal items, so a wrapper matches only through the internal
			// object its Unwrap returns.
			object o = UnwrapHelper(value);
			return m_List.Contains(o);
		}
	
		/// <summary>
	    /// Gets the zero-based index of the specified item in a SAMLAttributeList. 
		/// </summary>
		public int IndexOf(object value) 
		{
			object o = UnwrapHelper(value);
			return m_List.IndexOf(o);
		}
	
		/// <summary>
	    /// Inserts an item into a SAMLAttributeList at the specified index.
		/// </summary>
		public void Insert(int index, object value) 
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			object o = UnwrapHelper(value);
			m_List.Insert(index, o);
		}
	
		/// <summary>
	    /// Returns or sets the item at the specified index in a SAMLAttributeList.
		/// </summary>
		object System.Collections.IList.this[int index] 
		{
			get 
			{
				object o = m_List[index];
				o = WrapHelper(o);
				return o;
			} 
			set 
			{
				if (readOnly)
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				object o = UnwrapHelper(value);
				m_List[index] = o;
			} 
		}
	
		/// <summary>
	    /// Removes the specified item from a SAMLAttributeList.
		/// </summary>
		public void Remove(object value) 
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			object o = UnwrapHelper(value);
			m_List.Remove(o);
		}
	
		/// <summary>
	    /// Copies all of the items in a SAMLAttributeList to a one-dimensional array. 
		/// </summary>
		public void CopyTo(System.Array array, int index) 
		{
			System.Collections.IEnumerator e = m_List.GetEnumerator();
			// Copying stops when the array is full instead of throwing, so a short array gets only
			// a prefix. With 5 items, a 4-slot array and index 2, slots 2 and 3 are filled.
			while(e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}
	
		/// <summary>
		/// Items already wrapped are returned as is; anything else must be an InternalSAMLAttribute
		/// or the cast throws.
		/// </summary>
		private static object Wrap(object o)
		{
			if (o is SAMLAttribute)
				return o;
			// A new wrapper is built on each read, so two reads of one slot give distinct objects
			// around the same internal item.
			SAMLAttribute obj = new SAMLAttribute((InternalSAMLAttribute)o);
			return obj;
		}
	
		private static object Unwrap(object o)
		{
			if (o is InternalSAMLAttribute)
				return o;
			SAMLAttribute wrapper = (SAMLAttribute) o;
			return wrapper.Unwrap();
		}
	
		private object WrapHelper(object o)
		{
			return (o == null) ? null : Wrap(o);
		}
	
		private object UnwrapHelper(object o)
		{
			return (o == null) ? null : Unwrap(o);
		}

		/// <summary>
	    /// Gets the number of items in a SAMLAttributeList.
		/// </summary>
		public int Count 
		{
			get { return m_List.Count; }
		}
	
		/// <summary>
	    /// Determines whether the SAMLAttributeList is synchronized.
		/// </summary>
		public bool IsSynchronized 
		{
			get { return m_List.IsSynchronized; }
		}
	
		/// <summary>
	    /// Gets an object that can be used to synchronize access to a SAMLAttributeList.  
		/// </summary>
		public object SyncRoot 
		{
			get { return m_List.SyncRoot; }
		}

		public void AddRange(SAMLAttributeList coll)
		{
			// Items are cloned, so this list never shares entries with coll; a read-only target
			// throws on the first Add.
			foreach (SAMLAttribute t in coll)
				this.Add(t.Clone());
		}
	
		/// <summary>
	    /// Removes all items from a SAMLAttributeList. 
		/// </summary>
		public void Clear() 
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}
	
		/// <summary>
	    /// Determines whether an SAMLAttributeList has a fixed size. 
		/// </summary>
		public bool IsFixedSize
		{
			get { return m_List.IsFixedSize; }
		}
	
		/// <summary>
	    /// Determines whether an SAMLAttributeList is read-only. 
		/// </summary>
		public bool IsReadOnly 
		{
			get { return readOnly; }
		}
	
		/// <summary>
	    /// Removes the item at the specified index from an SAMLAttributeList. 
		/// </summary>
		public void RemoveAt(int index) 
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}
	
		/// <summary>
	    /// Returns or sets the item at the specified index in a SAMLAttributeList.
		/// </summary>
		public SAMLAttribute this[int index] 
		{
			get 
			{
				return (SAMLAttribute) WrapHelper(m_List[index]);
			} 
			set 
			{
				if (readOnly)
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			} 
		}
	
		/// <summary>
		/// Gets an enumerator that iterates through the SAMLAttributeList.  
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() 
		{
			// Wrap is passed without the null check, so a null stored item goes straight to Wrap
			// while enumerating.
			return new WrappingEnumerator(m_List.GetEnumerator(), new WrapItemHandler(Wrap));
		}
	

		/// <summary>
		/// Creates a copy of the SAMLAttributeList holding clones of its items. 
		/// </summary>
		public object Clone() 
		{
			// The copy keeps the source's read-only flag, so cloning a read-only list gives a
			// read-only list.
			ObjectList c = new ObjectList();
			for (int i = 0; i < Count; i++) 
				c.Add(UnwrapHelper(this[i].Clone()));
			// Uses the IList constructor, so the clone has no underlying internal list object.
			return new SAMLAttributeList((System.Collections.IList) c, this.readOnly);
		}
	
	}
}
