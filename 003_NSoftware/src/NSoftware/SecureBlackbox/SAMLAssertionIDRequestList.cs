namespace nsoftware.SecureBlackbox {
using System;
using System.Collections;

/// <summary>
/// Wraps a list of internal items and exposes them as SAMLAssertionIDRequest objects, converting on
/// every access. All mutating calls throw NotSupportedException when the list is read-only.
/// </summary>
public sealed class SAMLAssertionIDRequestList : ICloneable, IList
{
	/// <summary>
	/// Returns a SAMLAssertionIDRequest. 
	/// </summary>
	public SAMLAssertionIDRequest this[int index]
	{
		get { return (SAMLAssertionIDRequest)WrapHelper(m_List[index]); }
		set {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List[index] = UnwrapHelper(value);
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		// Items are wrapped lazily during enumeration, so callers never see the internal type.
		return new sbx200hn(m_List.GetEnumerator(), new sbx200hm(WrapHelper));
	}

	/// <summary>
	/// Clones an existing SAMLAssertionIDRequestList.
	/// </summary>
	public object Clone() {
		// This is a deep copy: every element is cloned and the read-only flag is carried over. The
		// new list has no typed underlying object.
		sbx200ho newList = new sbx200ho();
		int count = this.Count;
		for (int i = 0; i < count; i++) {
			newList.Add(UnwrapHelper(this[i].Clone()));
		}
		return new SAMLAssertionIDRequestList(newList, readOnly);
	}

	private IList m_List;
	private sbx200im m_ListObj;
	private bool readOnly;

	/// <summary>
	/// Initializes a new instance of the SAMLAssertionIDRequestList class.
	/// </summary>
    public SAMLAssertionIDRequestList() 
	{
		m_ListObj = new sbx200im();
		m_List = m_ListObj;
		readOnly = false;
	}

	/// <summary>
	/// Initializes a new instance of the SAMLAssertionIDRequestList class with the specified IList and readOnly parameters.
	/// </summary>
	/// 
	/// <param name="list">The IList to use.</param>
	/// <param name="readOnly">Indicating whether the collection is read-only.</param>
	internal SAMLAssertionIDRequestList(IList list, bool readOnly)
	{
		// Built from a plain IList, the list has no typed underlying object, so
		// GetUnderlyingObject returns null.
		m_ListObj = null;
		m_List = list;
		this.readOnly = readOnly;
	}

	/// <summary>
	/// Initializes a new instance of the SAMLAssertionIDRequestList class with the specified sbx200im and readOnly parameters.
	/// </summary>
	/// 
	/// <param name="list">The sbx200im to use.</param>
	/// <param name="readOnly">Indicating whether the collection is read-only.</param>
	/// <param name="dummy">Dummy parameter to enable constructor overloading.</param>
	internal SAMLAssertionIDRequestList(sbx200im list, bool readOnly, int dummy)
	{
		m_ListObj = list;
		m_List = list;
		this.readOnly = readOnly;
	}

	/// <summary>
	/// Returns the underlying sbx200im of the SAMLAssertionIDRequestList.
	/// </summary>
	/// <returns>The underlying sbx200im of the SAMLAssertionIDRequestList.</returns>
	internal object GetUnderlyingObject()
	{
		return m_ListObj;
	}
   
	/// <summary>
	/// Adds an object to the SAMLAssertionIDRequestList.
	/// </summary>
	public int Add(object value)
	{
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		// Null is stored as is; any other value must be a SAMLAssertionIDRequest or an internal
		// item, or the cast throws.
		return m_List.Add(UnwrapHelper(value));
	}

	/// <summary>
	/// Determines whether the SAMLAssertionIDRequestList contains a specific value.
	/// </summary>
	///
	/// <param name="value">The value to locate in the SAMLAssertionIDRequestList.</param>
	/// <returns>true if the SAMLAssertionIDRequestList contains the specified value; otherwise, false.</returns>
	public bool Contains(object value)
	{
		// Comparison is done on the unwrapped internal items, not on the wrapper instances.
		return m_List.Contains(UnwrapHelper(value));
	}
   
	/// <summary>
	/// Searches for the specified SAMLAssertionIDRequest and returns the zero-based index of the first occurrence within the SAMLAssertionIDRequestList.
	/// </summary>
	///
	/// <param name="value">The value to locate in the SAMLAssertionIDRequestList.</param>
	/// <returns>The zero-based index of the first occurrence of the value if it is found in the SAMLAssertionIDRequestList; otherwise, -1.</returns>
	public int IndexOf(object value)
	{
		return m_List.IndexOf(UnwrapHelper(value));
	}

	/// <summary>
	/// Inserts an element into the SAMLAssertionIDRequestList at the specified index.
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
	/// Removes an element from the SAMLAssertionIDRequestList.
	/// </summary>
	public void Remove(object value)
	{
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.Remove(UnwrapHelper(value));
	}

	/// <summary>
	/// Copies a SAMLAssertionIDRequestList to a one-dimensional Array instance beginning at the specified Array index.
	/// </summary>
	///
	/// <param name="array">The one-dimensional Array that is the destination of the elements copied from SAMLAssertionIDRequestList.</param>
	/// <param name="index">The zero-based index in array at which copying begins.</param> 
	public void CopyTo(Array array, int index)
    {
		IEnumerator enumerator = m_List.GetEnumerator();
		// Items that do not fit in the destination array are skipped without an error.
		while (enumerator.MoveNext() && index < array.Length)
		{
			array.SetValue(WrapHelper(enumerator.Current), index++);
		}
    }
   
	private static object Wrap(object o)
	{
		// Values that are already wrapped are returned unchanged, so wrapping twice is harmless.
		if (o is SAMLAssertionIDRequest)
			return o;
		 
		return new SAMLAssertionIDRequest((sbx200fc)o);
	}
   
	private static object Unwrap(object o)
	{
		if (o is sbx200fc)
			return o;
		 
		return ((SAMLAssertionIDRequest)o).Unwrap();
    }
      
	private object WrapHelper(object o)
	{
		// Null passes through without conversion in both directions.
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
	/// Gets the number of elements contained in the SAMLAssertionIDRequestList. 
	/// </summary>
	public int Count { get { return m_List.Count; } }
      
	/// <summary>
	/// Gets a value indicating whether access to the SAMLAssertionIDRequestList is synchronized (thread-safe).
	/// </summary>
	public bool IsSynchronized { get { return m_List.IsSynchronized; } }
      
	/// <summary>
	/// Gets an object that can be used to synchronize access to the SAMLAssertionIDRequestList. 
	/// </summary>
	public object SyncRoot { get { return m_List.SyncRoot; } }
   
	/// <summary>
	/// Adds the elements of a SAMLAssertionIDRequestList to the end of the SAMLAssertionIDRequestList.
	/// </summary>
	public void AddRange(SAMLAssertionIDRequestList coll)
	{
		// Elements are cloned before adding, so the source and target lists never share items.
		foreach (SAMLAssertionIDRequest newElement in coll)
		{
			Add((SAMLAssertionIDRequest)(newElement.Clone()));
		}
	}
   
	/// <summary>
	/// Removes all elements from the SAMLAssertionIDRequestList.
	/// </summary>
	public void Clear()
	{
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.Clear();
	}
	
	/// <summary>
	/// Gets a value indicating whether the SAMLAssertionIDRequestList has a fixed size.
	/// </summary>
	public bool IsFixedSize { get { return m_List.IsFixedSize; } }

	/// <summary>
	/// Gets a value indicating whether the SAMLAssertionIDRequestList is read-only.
	/// </summary>
	public bool IsReadOnly { get { return readOnly; } }

	/// <summary>
	/// Removes the SAMLAssertionIDRequestList item at the specified index.
	/// </summary>
	public void RemoveAt(int index)
	{
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.RemoveAt(index);
	}
}

}
