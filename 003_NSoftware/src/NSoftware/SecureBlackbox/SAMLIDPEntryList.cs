namespace nsoftware.SecureBlackbox {
	using System;
	using nsoftware.SecureBlackbox;

	/// <summary>
	/// Stores internal items and hands out SAMLIDPEntry wrappers. Changing members throw
	/// NotSupportedException when read-only; lookups and reads are always allowed.
	/// </summary>
	public sealed class SAMLIDPEntryList  : System.ICloneable, System.Collections.IList
	{
		private System.Collections.IList m_List;
	
		private InternalSAMLIDPEntryList m_ListObj;
	
		private bool readOnly;
	
	
		/// <summary>
		/// Initializes a new SAMLIDPEntryList instance.
		/// </summary>
		public SAMLIDPEntryList() 
		{
			m_ListObj = new InternalSAMLIDPEntryList();
			m_List = (System.Collections.IList) m_ListObj;
			readOnly = false;
		}
	
		/// <summary>
		/// m_ListObj stays null, so GetUnderlyingObject returns null for lists created here, clones
		/// included.
		/// </summary>
		internal SAMLIDPEntryList(System.Collections.IList list, bool readOnly) 
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}
	
		/// <summary>
		/// The unused int only separates this overload from the IList one, which an
		/// InternalSAMLIDPEntryList would also satisfy.
		/// </summary>
		internal SAMLIDPEntryList(InternalSAMLIDPEntryList list, bool readOnly, int dummy) 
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
	    /// Adds the specified item to the SAMLIDPEntryList
		/// </summary>
		public int Add(object value) 
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Values are unwrapped before storing, so the inner list holds internal entries; null
			// is stored as null.
			object o = UnwrapHelper(value);
			return m_List.Add(o);
		}
	
		/// <summary>
	    /// Determines whether the specified item is in a SAMLIDPEntryList.
		/// </summary>
		public bool Contains(object value) 
		{
			// Comparison is on internal entries, so a wrapper is found only if its Unwrap returns
			// the stored object.
			object o = UnwrapHelper(value);
			return m_List.Contains(o);
		}
	
		/// <summary>
	    /// Gets the zero-based index of the specified item in a SAMLIDPEntryList. 
		/// </summary>
		public int IndexOf(object value) 
		{
			object o = UnwrapHelper(value);
			return m_List.IndexOf(o);
		}
	
		/// <summary>
	    /// Inserts an item into a SAMLIDPEntryList at the specified index.
		/// </summary>
		public void Insert(int index, object value) 
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			object o = UnwrapHelper(value);
			m_List.Insert(index, o);
		}
	
		/// <summary>
	    /// Returns or sets the item at the specified index in a SAMLIDPEntryList.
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
	    /// Removes the specified item from a SAMLIDPEntryList.
		/// </summary>
		public void Remove(object value) 
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			object o = UnwrapHelper(value);
			m_List.Remove(o);
		}
	
		/// <summary>
	    /// Copies all of the items in a SAMLIDPEntryList to a one-dimensional array. 
		/// </summary>
		public void CopyTo(System.Array array, int index) 
		{
			System.Collections.IEnumerator e = m_List.GetEnumerator();
			// Copying ends when the array is full, not with an exception. With 4 items, a 3-slot
			// array and index 0, the last item is left out.
			while(e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}
	
		/// <summary>
		/// Already wrapped entries pass through; anything else must be an InternalSAMLIDPEntry or
		/// the cast throws.
		/// </summary>
		private static object Wrap(object o)
		{
			if (o is SAMLIDPEntry)
				return o;
			// A fresh wrapper is made on every read, so repeated reads of one index are different
			// objects.
			SAMLIDPEntry obj = new SAMLIDPEntry((InternalSAMLIDPEntry)o);
			return obj;
		}
	
		private static object Unwrap(object o)
		{
			if (o is InternalSAMLIDPEntry)
				return o;
			SAMLIDPEntry wrapper = (SAMLIDPEntry) o;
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
	    /// Gets the number of items in a SAMLIDPEntryList.
		/// </summary>
		public int Count 
		{
			get { return m_List.Count; }
		}
	
		/// <summary>
	    /// Determines whether the SAMLIDPEntryList is synchronized.
		/// </summary>
		public bool IsSynchronized 
		{
			get { return m_List.IsSynchronized; }
		}
	
		/// <summary>
	    /// Gets an object that can be used to synchronize access to a SAMLIDPEntryList.  
		/// </summary>
		public object SyncRoot 
		{
			get { return m_List.SyncRoot; }
		}

		public void AddRange(SAMLIDPEntryList coll)
		{
			// Entries are cloned so this list and coll stay independent; a read-only target throws
			// on the first Add.
			foreach (SAMLIDPEntry t in coll)
				this.Add(t.Clone());
		}
	
		/// <summary>
	    /// Removes all items from a SAMLIDPEntryList. 
		/// </summary>
		public void Clear() 
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}
	
		/// <summary>
	    /// Determines whether an SAMLIDPEntryList has a fixed size. 
		/// </summary>
		public bool IsFixedSize
		{
			get { return m_List.IsFixedSize; }
		}
	
		/// <summary>
	    /// Determines whether an SAMLIDPEntryList is read-only. 
		/// </summary>
		public bool IsReadOnly 
		{
			get { return readOnly; }
		}
	
		/// <summary>
	    /// Removes the item at the specified index from an SAMLIDPEntryList. 
		/// </summary>
		public void RemoveAt(int index) 
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}
	
		/// <summary>
	    /// Returns or sets the item at the specified index in a SAMLIDPEntryList.
		/// </summary>
		public SAMLIDPEntry this[int index] 
		{
			get 
			{
				return (SAMLIDPEntry) WrapHelper(m_List[index]);
			} 
			set 
			{
				if (readOnly)
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			} 
		}
	
		/// <summary>
		/// Gets an enumerator that iterates through the SAMLIDPEntryList.  
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() 
		{
			// Wrap is used without the null guard, so a stored null reaches it during enumeration.
			return new WrappingEnumerator(m_List.GetEnumerator(), new WrapItemHandler(Wrap));
		}
	

		/// <summary>
		/// Creates a copy of the SAMLIDPEntryList holding clones of its items. 
		/// </summary>
		public object Clone() 
		{
			// The read-only flag carries over, so the clone of a read-only list cannot be changed
			// either.
			ObjectList c = new ObjectList();
			for (int i = 0; i < Count; i++) 
				c.Add(UnwrapHelper(this[i].Clone()));
			// Uses the IList constructor, leaving the clone without an underlying internal list
			// object.
			return new SAMLIDPEntryList((System.Collections.IList) c, this.readOnly);
		}
	
	}
}
