namespace nsoftware.SecureBlackbox {
using System;
using System.Collections;

/// <summary>
/// Wraps a list of internal items and exposes them as SAMLAuthnRequest objects. Mutations throw
/// NotSupportedException while the list is read-only.
/// </summary>
public sealed class SAMLAuthnRequestList : ICloneable, IList
{
	/// <summary>
	/// Returns a SAMLAuthnRequest. 
	/// </summary>
	public SAMLAuthnRequest this[int index]
	{
		get { return (SAMLAuthnRequest)WrapHelper(m_List[index]); }
		set {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List[index] = UnwrapHelper(value);
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		// Each internal item is wrapped lazily during enumeration.
		return new sbx200hn(m_List.GetEnumerator(), new sbx200hm(WrapHelper));
	}

	/// <summary>
	/// Clones an existing SAMLAuthnRequestList.
	/// </summary>
	public object Clone() {
		// This is a deep copy that keeps the read-only flag. The new list carries no typed
		// underlying object, so GetUnderlyingObject returns null on it.
		sbx200ho newList = new sbx200ho();
		int count = this.Count;
		for (int i = 0; i < count; i++) {
			newList.Add(UnwrapHelper(this[i].Clone()));
		}
		return new SAMLAuthnRequestList(newList, readOnly);
	}

	private IList m_List;
	private sbx200ip m_ListObj;
	private bool readOnly;

	/// <summary>
	/// Initializes a new instance of the SAMLAuthnRequestList class.
	/// </summary>
    public SAMLAuthnRequestList() 
	{
		m_ListObj = new sbx200ip();
		m_List = m_ListObj;
		readOnly = false;
	}

	/// <summary>
	/// Initializes a new instance of the SAMLAuthnRequestList class with the specified IList and readOnly parameters.
	/// </summary>
	/// 
	/// <param name="list">The IList to use.</param>
	/// <param name="readOnly">Indicating whether the collection is read-only.</param>
	internal SAMLAuthnRequestList(IList list, bool readOnly)
	{
		// With no typed list supplied, GetUnderlyingObject returns null.
		m_ListObj = null;
		m_List = list;
		this.readOnly = readOnly;
	}

	/// <summary>
	/// Initializes a new instance of the SAMLAuthnRequestList class with the specified sbx200ip and readOnly parameters.
	/// </summary>
	/// 
	/// <param name="list">The sbx200ip to use.</param>
	/// <param name="readOnly">Indicating whether the collection is read-only.</param>
	/// <param name="dummy">Dummy parameter to enable constructor overloading.</param>
	internal SAMLAuthnRequestList(sbx200ip list, bool readOnly, int dummy)
	{
		m_ListObj = list;
		m_List = list;
		this.readOnly = readOnly;
	}

	/// <summary>
	/// Returns the underlying sbx200ip of the SAMLAuthnRequestList.
	/// </summary>
	/// <returns>The underlying sbx200ip of the SAMLAuthnRequestList.</returns>
	internal object GetUnderlyingObject()
	{
		return m_ListObj;
	}
   
	/// <summary>
	/// Adds an object to the SAMLAuthnRequestList.
	/// </summary>
	public int Add(object value)
	{
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		// Null is kept as null; other values must be a SAMLAuthnRequest or an internal item, or
		// the cast throws.
		return m_List.Add(UnwrapHelper(value));
	}

	/// <summary>
	/// Determines whether the SAMLAuthnRequestList contains a specific value.
	/// </summary>
	///
	/// <param name="value">The value to locate in the SAMLAuthnRequestList.</param>
	/// <returns>true if the SAMLAuthnRequestList contains the specified value; otherwise, false.</returns>
	public bool Contains(object value)
	{
		// The search compares unwrapped internal items.
		return m_List.Contains(UnwrapHelper(value));
	}
   
	/// <summary>
	/// Searches for the specified SAMLAuthnRequest and returns the zero-based index of the first occurrence within the SAMLAuthnRequestList.
	/// </summary>
	///
	/// <param name="value">The value to locate in the SAMLAuthnRequestList.</param>
	/// <returns>The zero-based index of the first occurrence of the value if it is found in the SAMLAuthnRequestList; otherwise, -1.</returns>
	public int IndexOf(object value)
	{
		return m_List.IndexOf(UnwrapHelper(value));
	}

	/// <summary>
	/// Inserts an element into the SAMLAuthnRequestList at the specified index.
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
	/// Removes an element from the SAMLAuthnRequestList.
	/// </summary>
	public void Remove(object value)
	{
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.Remove(UnwrapHelper(value));
	}

	/// <summary>
	/// Copies a SAMLAuthnRequestList to a one-dimensional Array instance beginning at the specified Array index.
	/// </summary>
	///
	/// <param name="array">The one-dimensional Array that is the destination of the elements copied from SAMLAuthnRequestList.</param>
	/// <param name="index">The zero-based index in array at which copying begins.</param> 
	public void CopyTo(Array array, int index)
    {
		IEnumerator enumerator = m_List.GetEnumerator();
		// When the array runs out of room, copying stops silently.
		while (enumerator.MoveNext() && index < array.Length)
		{
			array.SetValue(WrapHelper(enumerator.Current), index++);
		}
    }
   
	private static object Wrap(object o)
	{
		// An object that is already wrapped passes through unchanged.
		if (o is SAMLAuthnRequest)
			return o;
		 
		return new SAMLAuthnRequest((sbx200ff)o);
	}
   
	private static object Unwrap(object o)
	{
		if (o is sbx200ff)
			return o;
		 
		return ((SAMLAuthnRequest)o).Unwrap();
    }
      
	private object WrapHelper(object o)
	{
		// Null entries skip conversion in both directions.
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
	/// Gets the number of elements contained in the SAMLAuthnRequestList. 
	/// </summary>
	public int Count { get { return m_List.Count; } }
      
	/// <summary>
	/// Gets a value indicating whether access to the SAMLAuthnRequestList is synchronized (thread-safe).
	/// </summary>
	public bool IsSynchronized { get { return m_List.IsSynchronized; } }
      
	/// <summary>
	/// Gets an object that can be used to synchronize access to the SAMLAuthnRequestList. 
	/// </summary>
	public object SyncRoot { get { return m_List.SyncRoot; } }
   
	/// <summary>
	/// Adds the elements of a SAMLAuthnRequestList to the end of the SAMLAuthnRequestList.
	/// </summary>
	public void AddRange(SAMLAuthnRequestList coll)
	{
		// Elements are cloned before adding, so the two lists stay independent.
		foreach (SAMLAuthnRequest newElement in coll)
		{
			Add((SAMLAuthnRequest)(newElement.Clone()));
		}
	}
   
	/// <summary>
	/// Removes all elements from the SAMLAuthnRequestList.
	/// </summary>
	public void Clear()
	{
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.Clear();
	}
	
	/// <summary>
	/// Gets a value indicating whether the SAMLAuthnRequestList has a fixed size.
	/// </summary>
	public bool IsFixedSize { get { return m_List.IsFixedSize; } }

	/// <summary>
	/// Gets a value indicating whether the SAMLAuthnRequestList is read-only.
	/// </summary>
	public bool IsReadOnly { get { return readOnly; } }

	/// <summary>
	/// Removes the SAMLAuthnRequestList item at the specified index.
	/// </summary>
	public void RemoveAt(int index)
	{
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.RemoveAt(index);
	}
}

}
