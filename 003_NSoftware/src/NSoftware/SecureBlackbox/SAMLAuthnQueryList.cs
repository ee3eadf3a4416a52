namespace nsoftware.SecureBlackbox {
using System;
using System.Collections;

/// <summary>
/// Wraps a list of internal items and exposes them as SAMLAuthnQuery objects. Mutations throw
/// NotSupportedException while the list is read-only.
/// </summary>
public sealed class SAMLAuthnQueryList : ICloneable, IList
{
	/// <summary>
	/// Returns a SAMLAuthnQuery. 
	/// </summary>
	public SAMLAuthnQuery this[int index]
	{
		get { return (SAMLAuthnQuery)WrapHelper(m_List[index]); }
		set {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List[index] = UnwrapHelper(value);
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		// Enumeration wraps each internal item as it is reached.
		return new sbx200hn(m_List.GetEnumerator(), new sbx200hm(WrapHelper));
	}

	/// <summary>
	/// Clones an existing SAMLAuthnQueryList.
	/// </summary>
	public object Clone() {
		// Every element is cloned, so the copy is independent of this list but keeps the same
		// read-only state. It has no typed underlying object.
		sbx200ho newList = new sbx200ho();
		int count = this.Count;
		for (int i = 0; i < count; i++) {
			newList.Add(UnwrapHelper(this[i].Clone()));
		}
		return new SAMLAuthnQueryList(newList, readOnly);
	}

	private IList m_List;
	private sbx200io m_ListObj;
	private bool readOnly;

	/// <summary>
	/// Initializes a new instance of the SAMLAuthnQueryList class.
	/// </summary>
    public SAMLAuthnQueryList() 
	{
		m_ListObj = new sbx200io();
		m_List = m_ListObj;
		readOnly = false;
	}

	/// <summary>
	/// Initializes a new instance of the SAMLAuthnQueryList class with the specified IList and readOnly parameters.
	/// </summary>
	/// 
	/// <param name="list">The IList to use.</param>
	/// <param name="readOnly">Indicating whether the collection is read-only.</param>
	internal SAMLAuthnQueryList(IList list, bool readOnly)
	{
		// With no typed list supplied, GetUnderlyingObject returns null.
		m_ListObj = null;
		m_List = list;
		this.readOnly = readOnly;
	}

	/// <summary>
	/// Initializes a new instance of the SAMLAuthnQueryList class with the specified sbx200io and readOnly parameters.
	/// </summary>
	/// 
	/// <param name="list">The sbx200io to use.</param>
	/// <param name="readOnly">Indicating whether the collection is read-only.</param>
	/// <param name="dummy">Dummy parameter to enable constructor overloading.</param>
	internal SAMLAuthnQueryList(sbx200io list, bool readOnly, int dummy)
	{
		m_ListObj = list;
		m_List = list;
		this.readOnly = readOnly;
	}

	/// <summary>
	/// Returns the underlying sbx200io of the SAMLAuthnQueryList.
	/// </summary>
	/// <returns>The underlying sbx200io of the SAMLAuthnQueryList.</returns>
	internal object GetUnderlyingObject()
	{
		return m_ListObj;
	}
   
	/// <summary>
	/// Adds an object to the SAMLAuthnQueryList.
	/// </summary>
	public int Add(object value)
	{
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		// A null value is stored as null; other values must be a SAMLAuthnQuery or an internal
		// item, or the cast throws.
		return m_List.Add(UnwrapHelper(value));
	}

	/// <summary>
	/// Determines whether the SAMLAuthnQueryList contains a specific value.
	/// </summary>
	///
	/// <param name="value">The value to locate in the SAMLAuthnQueryList.</param>
	/// <returns>true if the SAMLAuthnQueryList contains the specified value; otherwise, false.</returns>
	public bool Contains(object value)
	{
		// Matching is done on the internal items after unwrapping.
		return m_List.Contains(UnwrapHelper(value));
	}
   
	/// <summary>
	/// Searches for the specified SAMLAuthnQuery and returns the zero-based index of the first occurrence within the SAMLAuthnQueryList.
	/// </summary>
	///
	/// <param name="value">The value to locate in the SAMLAuthnQueryList.</param>
	/// <returns>The zero-based index of the first occurrence of the value if it is found in the SAMLAuthnQueryList; otherwise, -1.</returns>
	public int IndexOf(object value)
	{
		return m_List.IndexOf(UnwrapHelper(value));
	}

	/// <summary>
	/// Inserts an element into the SAMLAuthnQueryList at the specified index.
	/// </summary>
    public void Insert(int index, object value)
	{
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.Insert(index, UnwrapHelper(value));
	}
   
	object IList.this[int index]
	{
		get { return WrapHelper(m_List[index]); }
		set {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List[index] = UnwrapHelper(value);
		}
	}
   
	/// <summary>
	/// Removes an element from the SAMLAuthnQueryList.
	/// </summary>
	public void Remove(object value)
	{
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.Remove(UnwrapHelper(value));
	}

	/// <summary>
	/// Copies a SAMLAuthnQueryList to a one-dimensional Array instance beginning at the specified Array index.
	/// </summary>
	///
	/// <param name="array">The one-dimensional Array that is the destination of the elements copied from SAMLAuthnQueryList.</param>
	/// <param name="index">The zero-based index in array at which copying begins.</param> 
	public void CopyTo(Array array, int index)
    {
		IEnumerator enumerator = m_List.GetEnumerator();
		// Copying stops at the end of the array, and the remaining items are dropped without an
		// error.
		while (enumerator.MoveNext() && index < array.Length)
		{
			array.SetValue(WrapHelper(enumerator.Current), index++);
		}
    }
   
	private static object Wrap(object o)
	{
		// An object that is already wrapped is returned as is.
		if (o is SAMLAuthnQuery)
			return o;
		 
		return new SAMLAuthnQuery((sbx200fe)o);
	}
   
	private static object Unwrap(object o)
	{
		if (o is sbx200fe)
			return o;
		 
		return ((SAMLAuthnQuery)o).Unwrap();
    }
      
	private object WrapHelper(object o)
	{
		// Null bypasses conversion, so null entries survive reads and writes unchanged.
		if (o != null)
			return Wrap(o);
		 
		return null;
    }
      
	private object UnwrapHelper(object o)
	{
		if (o != null)
			return Unwrap(o);
		 
		return null;
	}
      
	/// <summary>
	/// Gets the number of elements contained in the SAMLAuthnQueryList. 
	/// </summary>
	public int Count { get { return m_List.Count; } }
      
	/// <summary>
	/// Gets a value indicating whether access to the SAMLAuthnQueryList is synchronized (thread-safe).
	/// </summary>
	public bool IsSynchronized { get { return m_List.IsSynchronized; } }
      
	/// <summary>
	/// Gets an object that can be used to synchronize access to the SAMLAuthnQueryList. 
	/// </summary>
	public object SyncRoot { get { return m_List.SyncRoot; } }
   
	/// <summary>
	/// Adds the elements of a SAMLAuthnQueryList to the end of the SAMLAuthnQueryList.
	/// </summary>
	public void AddRange(SAMLAuthnQueryList coll)
	{
		// The added elements are clones, so later changes to the source list do not affect this
		// one.
		foreach (SAMLAuthnQuery newElement in coll)
		{
			Add((SAMLAuthnQuery)(newElement.Clone()));
		}
	}
   
	/// <summary>
	/// Removes all elements from the SAMLAuthnQueryList.
	/// </summary>
	public void Clear()
	{
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.Clear();
	}
	
	/// <summary>
	/// Gets a value indicating whether the SAMLAuthnQueryList has a fixed size.
	/// </summary>
	public bool IsFixedSize { get { return m_List.IsFixedSize; } }

	/// <summary>
	/// Gets a value indicating whether the SAMLAuthnQueryList is read-only.
	/// </summary>
	public bool IsReadOnly { get { return readOnly; } }

	/// <summary>
	/// Removes the SAMLAuthnQueryList item at the specified index.
	/// </summary>
	public void RemoveAt(int index)
	{
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.RemoveAt(index);
	}
}

}
