namespace nsoftware.SecureBlackbox {
using System;
using System.Collections;

/// <summary>
/// Wraps a list of internal items and exposes them as SAMLAuthzDecisionQuery objects. Every
/// mutation throws NotSupportedException while the list is read-only.
/// </summary>
public sealed class SAMLAuthzDecisionQueryList : ICloneable, IList
{
	/// <summary>
	/// Returns a SAMLAuthzDecisionQuery. 
	/// </summary>
	public SAMLAuthzDecisionQuery this[int index]
	{
		get { return (SAMLAuthzDecisionQuery)WrapHelper(m_List[index]); }
		set {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List[index] = UnwrapHelper(value);
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		// Items are wrapped one at a time as the enumerator reaches them.
		return new sbx200hn(m_List.GetEnumerator(), new sbx200hm(WrapHelper));
	}

	/// <summary>
	/// Clones an existing SAMLAuthzDecisionQueryList.
	/// </summary>
	public object Clone() {
		// Each element is cloned, so the copy shares nothing with this list and inherits its
		// read-only flag. The copy has no typed underlying object.
		sbx200ho newList = new sbx200ho();
		int count = this.Count;
		for (int i = 0; i < count; i++) {
			newList.Add(UnwrapHelper(this[i].Clone()));
		}
		return new SAMLAuthzDecisionQueryList(newList, readOnly);
	}

	private IList m_List;
	private sbx200is m_ListObj;
	private bool readOnly;

	/// <summary>
	/// Initializes a new instance of the SAMLAuthzDecisionQueryList class.
	/// </summary>
    public SAMLAuthzDecisionQueryList() 
	{
		m_ListObj = new sbx200is();
		m_List = m_ListObj;
		readOnly = false;
	}

	/// <summary>
	/// Initializes a new instance of the SAMLAuthzDecisionQueryList class with the specified IList and readOnly parameters.
	/// </summary>
	/// 
	/// <param name="list">The IList to use.</param>
	/// <param name="readOnly">Indicating whether the collection is read-only.</param>
	internal SAMLAuthzDecisionQueryList(IList list, bool readOnly)
	{
		// A list built from a plain IList has no typed underlying object, so GetUnderlyingObject
		// returns null.
		m_ListObj = null;
		m_List = list;
		this.readOnly = readOnly;
	}

	/// <summary>
	/// Initializes a new instance of the SAMLAuthzDecisionQueryList class with the specified sbx200is and readOnly parameters.
	/// </summary>
	/// 
	/// <param name="list">The sbx200is to use.</param>
	/// <param name="readOnly">Indicating whether the collection is read-only.</param>
	/// <param name="dummy">Dummy parameter to enable constructor overloading.</param>
	internal SAMLAuthzDecisionQueryList(sbx200is list, bool readOnly, int dummy)
	{
		m_ListObj = list;
		m_List = list;
		this.readOnly = readOnly;
	}

	/// <summary>
	/// Returns the underlying sbx200is of the SAMLAuthzDecisionQueryList.
	/// </summary>
	/// <returns>The underlying sbx200is of the SAMLAuthzDecisionQueryList.</returns>
	internal object GetUnderlyingObject()
	{
		return m_ListObj;
	}
   
	/// <summary>
	/// Adds an object to the SAMLAuthzDecisionQueryList.
	/// </summary>
	public int Add(object value)
	{
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		// Null is stored as is; any other value must be a SAMLAuthzDecisionQuery or an internal
		// item, or the cast throws.
		return m_List.Add(UnwrapHelper(value));
	}

	/// <summary>
	/// Determines whether the SAMLAuthzDecisionQueryList contains a specific value.
	/// </summary>
	///
	/// <param name="value">The value to locate in the SAMLAuthzDecisionQueryList.</param>
	/// <returns>true if the SAMLAuthzDecisionQueryList contains the specified value; otherwise, false.</returns>
	public bool Contains(object value)
	{
		// Lookup compares internal items after unwrapping, not the wrappers.
		return m_List.Contains(UnwrapHelper(value));
	}
   
	/// <summary>
	/// Searches for the specified SAMLAuthzDecisionQuery and returns the zero-based index of the first occurrence within the SAMLAuthzDecisionQueryList.
	/// </summary>
	///
	/// <param name="value">The value to locate in the SAMLAuthzDecisionQueryList.</param>
	/// <returns>The zero-based index of the first occurrence of the value if it is found in the SAMLAuthzDecisionQueryList; otherwise, -1.</returns>
	public int IndexOf(object value)
	{
		return m_List.IndexOf(UnwrapHelper(value));
	}

	/// <summary>
	/// Inserts an element into the SAMLAuthzDecisionQueryList at the specified index.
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
	/// Removes an element from the SAMLAuthzDecisionQueryList.
	/// </summary>
	public void Remove(object value)
	{
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.Remove(UnwrapHelper(value));
	}

	/// <summary>
	/// Copies a SAMLAuthzDecisionQueryList to a one-dimensional Array instance beginning at the specified Array index.
	/// </summary>
	///
	/// <param name="array">The one-dimensional Array that is the destination of the elements copied from SAMLAuthzDecisionQueryList.</param>
	/// <param name="index">The zero-based index in array at which copying begins.</param> 
	public void CopyTo(Array array, int index)
    {
		IEnumerator enumerator = m_List.GetEnumerator();
		// Items beyond the end of the array are not copied, and no exception is raised.
		while (enumerator.MoveNext() && index < array.Length)
		{
			array.SetValue(WrapHelper(enumerator.Current), index++);
		}
    }
   
	private static object Wrap(object o)
	{
		// An object that is already wrapped is not wrapped again.
		if (o is SAMLAuthzDecisionQuery)
			return o;
		 
		return new SAMLAuthzDecisionQuery((sbx200fi)o);
	}
   
	private static object Unwrap(object o)
	{
		if (o is sbx200fi)
			return o;
		 
		return ((SAMLAuthzDecisionQuery)o).Unwrap();
    }
      
	private object WrapHelper(object o)
	{
		// Null is returned as null without any cast.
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
	/// Gets the number of elements contained in the SAMLAuthzDecisionQueryList. 
	/// </summary>
	public int Count { get { return m_List.Count; } }
      
	/// <summary>
	/// Gets a value indicating whether access to the SAMLAuthzDecisionQueryList is synchronized (thread-safe).
	/// </summary>
	public bool IsSynchronized { get { return m_List.IsSynchronized; } }
      
	/// <summary>
	/// Gets an object that can be used to synchronize access to the SAMLAuthzDecisionQueryList. 
	/// </summary>
	public object SyncRoot { get { return m_List.SyncRoot; } }
   
	/// <summary>
	/// Adds the elements of a SAMLAuthzDecisionQueryList to the end of the SAMLAuthzDecisionQueryList.
	/// </summary>
	public void AddRange(SAMLAuthzDecisionQueryList coll)
	{
		// Adding clones keeps the source list's items from being shared with this list.
		foreach (SAMLAuthzDecisionQuery newElement in coll)
		{
			Add((SAMLAuthzDecisionQuery)(newElement.Clone()));
		}
	}
   
	/// <summary>
	/// Removes all elements from the SAMLAuthzDecisionQueryList.
	/// </summary>
	public void Clear()
	{
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.Clear();
	}
	
	/// <summary>
	/// Gets a value indicating whether the SAMLAuthzDecisionQueryList has a fixed size.
	/// </summary>
	public bool IsFixedSize { get { return m_List.IsFixedSize; } }

	/// <summary>
	/// Gets a value indicating whether the SAMLAuthzDecisionQueryList is read-only.
	/// </summary>
	public bool IsReadOnly { get { return readOnly; } }

	/// <summary>
	/// Removes the SAMLAuthzDecisionQueryList item at the specified index.
	/// </summary>
	public void RemoveAt(int index)
	{
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.RemoveAt(index);
	}
}

}
