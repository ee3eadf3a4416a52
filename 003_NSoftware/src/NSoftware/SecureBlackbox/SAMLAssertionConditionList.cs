namespace nsoftware.SecureBlackbox {
	using System;
	using nsoftware.SecureBlackbox;

	/// <summary>
	/// Stores internal items and hands out SAMLAssertionCondition wrappers. All changing members
	/// throw NotSupportedException when the list is read-only; reads and lookups still work.
	/// </summary>
	public sealed class SAMLAssertionConditionList  : System.ICloneable, System.Collections.IList
	{
		private System.Collections.IList m_List;
	
		private InternalSAMLAssertionConditionList m_ListObj;
	
		private bool readOnly;
	
	
		/// <summary>
		/// Initializes a new SAMLAssertionConditionList instance.
		/// </summary>
		public SAMLAssertionConditionList() 
		{
			m_ListObj = new InternalSAMLAssertionConditionList();
			m_List = (System.Collections.IList) m_ListObj;
			readOnly = false;
		}
	
		/// <summary>
		/// m_ListObj is left null, so GetUnderlyingObject returns null for any list made here,
		/// clones included.
		/// </summary>
		internal SAMLAssertionConditionList(System.Collections.IList list, bool readOnly) 
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}
	
		/// <summary>
		/// The int parameter is ignored; it only keeps this overload apart from the IList
		/// constructor, which an InternalSAMLAssertionConditionList would also match.
		/// </summary>
		internal SAMLAssertionConditionList(InternalSAMLAssertionConditionList list, bool readOnly, int dummy) 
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
	    /// Adds the specified item to the SAMLAssertionConditionList
		/// </summary>
		public int Add(object value) 
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Stored items are always in internal form; a null value is kept as null rather than
			// rejected.
			object o = UnwrapHelper(value);
			return m_List.Add(o);
		}
	
		/// <summary>
	    /// Determines whether the specified item is in a SAMLAssertionConditionList.
		/// </summary>
		public bool Contains(object value) 
		{
			// Matching works on internal objects, so a separately built wrapper with equal content
			// may not be found.
			object o = UnwrapHelper(value);
			return m_List.Contains(o);
		}
	
		/// <summary>
	    /// Gets the zero-based index of the specified item in a SAMLAssertionConditionList. 
		/// </summary>
		public int IndexOf(object value) 
		{
			object o = UnwrapHelper(value);
			return m_List.IndexOf(o);
		}
	
		/// <summary>
	    /// Inserts an item into a SAMLAssertionConditionList at the specified index.
		/// </summary>
		public void Insert(int index, object value) 
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			object o = UnwrapHelper(value);
			m_List.Insert(index, o);
		}
	
		/// <summary>
	    /// Returns or sets the item at the specified index in a SAMLAssertionConditionList.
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
	    /// Removes the specified item from a SAMLAssertionConditionList.
		/// </summary>
		public void Remove(object value) 
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			object o = UnwrapHelper(value);
			m_List.Remove(o);
		}
	
		/// <summary>
	    /// Copies all of the items in a SAMLAssertionConditionList to a one-dimensional array. 
		/// </summary>
		public void CopyTo(System.Array array, int index) 
		{
			System.Collections.IEnumerator e = m_List.GetEnumerator();
			// Stops at the end of the array without throwing. For 3 items, a 3-slot array and
			// index 1, only the first two items are copied, into slots 1 and 2.
			while(e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}
	
		/// <summary>
		/// Already wrapped items come back unchanged; any other non-null item must be an
		/// InternalSAMLAssertionCondition or the cast throws.
		/// </summary>
		private static object Wrap(object o)
		{
			if (o is SAMLAssertionCondition)
				return o;
			// Each read builds a fresh wrapper, so reference equality between two reads of one
			// slot does not hold.
			SAMLAssertionCondition obj = new SAMLAssertionCondition((InternalSAMLAssertionCondition)o);
			return obj;
		}
	
		private static object Unwrap(object o)
		{
			if (o is InternalSAMLAssertionCondition)
				return o;
			SAMLAssertionCondition wrapper = (SAMLAssertionCondition) o;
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
	    /// Gets the number of items in a SAMLAssertionConditionList.
		/// </summary>
		public int Count 
		{
			get { return m_List.Count; }
		}
	
		/// <summary>
	    /// Determines whether the SAMLAssertionConditionList is synchronized.
		/// </summary>
		public bool IsSynchronized 
		{
			get { return m_List.IsSynchronized; }
		}
	
		/// <summary>
	    /// Gets an object that can be used to synchronize access to a SAMLAssertionConditionList.  
		/// </summary>
		public object SyncRoot 
		{
			get { return m_List.SyncRoot; }
		}

		public void AddRange(SAMLAssertionConditionList coll)
		{
			// Every item is cloned before adding, so the two lists share no entries; if this list
			// is read-only the first Add throws.
			foreach (SAMLAssertionCondition t in coll)
				this.Add(t.Clone());
		}
	
		/// <summary>
	    /// Removes all items from a SAMLAssertionConditionList. 
		/// </summary>
		public void Clear() 
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}
	
		/// <summary>
	    /// Determines whether an SAMLAssertionConditionList has a fixed size. 
		/// </summary>
		public bool IsFixedSize
		{
			get { return m_List.IsFixedSize; }
		}
	
		/// <summary>
	    /// Determines whether an SAMLAssertionConditionList is read-only. 
		/// </summary>
		public bool IsReadOnly 
		{
			get { return readOnly; }
		}
	
		/// <summary>
	    /// Removes the item at the specified index from an SAMLAssertionConditionList. 
		/// </summary>
		public void RemoveAt(int index) 
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}
	
		/// <summary>
	    /// Returns or sets the item at the specified index in a SAMLAssertionConditionList.
		/// </summary>
		public SAMLAssertionCondition this[int index] 
		{
			get 
			{
				return (SAMLAssertionCondition) WrapHelper(m_List[index]);
			} 
			set 
			{
				if (readOnly)
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			} 
		}
	
		/// <summary>
		/// Gets an enumerator that iterates through the SAMLAssertionConditionList.  
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() 
		{
			// The enumerator calls Wrap directly with no null check, unlike the indexers and
			// CopyTo, which go through WrapHelper.
			return new WrappingEnumerator(m_List.GetEnumerator(), new WrapItemHandler(Wrap));
		}
	

		/// <summary>
		/// Creates a copy of the SAMLAssertionConditionList holding clones of its items. 
		/// </summary>
		public object Clone() 
		{
			// The clone takes over the read-only flag, so a read-only source gives a read-only
			// copy.
			ObjectList c = new ObjectList();
			for (int i = 0; i < Count; i++) 
				c.Add(UnwrapHelper(this[i].Clone()));
			// Built through the IList constructor, so the copy's GetUnderlyingObject returns null.
			return new SAMLAssertionConditionList((System.Collections.IList) c, this.readOnly);
		}
	
	}
}
