namespace nsoftware.SecureBlackbox {
using System;
using System.Collections;

/// <summary>
/// Wraps a list of internal items and exposes them as SAMLArtifact objects. Items are converted on
/// every read and write, so the wrapper never holds its own copies, and every mutating call throws
/// NotSupportedException when the list is read-only.
/// </summary>
public sealed class SAMLArtifactList : ICloneable, IList
{
	/// <summary>
	/// Returns a SAMLArtifact. 
	/// </summary>
	public SAMLArtifact this[int index]
	{
		get { return (SAMLArtifact)WrapHelper(m_List[index]); }
		set {
			if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List[index] = UnwrapHelper(value);
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		// Enumeration converts each stored item with WrapHelper as it goes, so callers see only
		// SAMLArtifact objects.
		return new sbx200hn(m_List.GetEnumerator(), new sbx200hm(WrapHelper));
	}

	/// <summary>
	/// Clones an existing SAMLArtifactList.
	/// </summary>
	public object Clone() {
		// Each element is cloned into a fresh list, so the copy shares no items with this list and
		// keeps the same read-only flag.
		sbx200ho newList = new sbx200ho();
		int count = this.Count;
		for (int i = 0; i < count; i++) {
			newList.Add(UnwrapHelper(this[i].Clone()));
		}
		// This constructor leaves the underlying-object reference null, so GetUnderlyingObject on
		// a clone returns null.
		return new SAMLArtifactList(newList, readOnly);
	}

	private IList m_List;
	private sbx200il m_ListObj;
	private bool readOnly;

	/// <summary>
	/// Initializes a new instance of the SAMLArtifactList class.
	/// </summary>
    public SAMLArtifactList() 
	{
		m_ListObj = new sbx200il();
		m_List = m_ListObj;
		readOnly = false;
	}

	/// <summary>
	/// Initializes a new instance of the SAMLArtifactList class with the specified IList and readOnly parameters.
	/// </summary>
	/// 
	/// <param name="list">The IList to use.</param>
	/// <param name="readOnly">Indicating whether the collection is read-only.</param>
	internal SAMLArtifactList(IList list, bool readOnly)
	{
		// A list passed in as a plain IList has no typed underlying object, so GetUnderlyingObject
		// returns null for lists built this way.
		m_ListObj = null;
		m_List = list;
		this.readOnly = readOnly;
	}

	/// <summary>
	/// Initializes a new instance of the SAMLArtifactList class with the specified sbx200il and readOnly parameters.
	/// </summary>
	/// 
	/// <param name="list">The sbx200il to use.</param>
	/// <param name="readOnly">Indicating whether the collection is read-only.</param>
	/// <param name="dummy">Dummy parameter to enable constructor overloading.</param>
	internal SAMLArtifactList(sbx200il list, bool readOnly, int dummy)
	{
		m_ListObj = list;
		m_List = list;
		this.readOnly = readOnly;
	}

	/// <summary>
	/// Returns the underlying sbx200il of the SAMLArtifactList.
	/// </summary>
	/// <returns>The underlying sbx200il of the SAMLArtifactList.</returns>
	internal object GetUnderlyingObject()
	{
		// This is null unless the list came from the default constructor or the typed constructor.
		return m_ListObj;
	}
   
	/// <summary>
	/// Adds an object to the SAMLArtifactList.
	/// </summary>
	public int Add(object value)
	{
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		// Null is stored as null; any other value must be a SAMLArtifact or an internal item, or
		// the cast in Unwrap throws.
		return m_List.Add(UnwrapHelper(value));
	}

	/// <summary>
	/// Determines whether the SAMLArtifactList contains a specific value.
	/// </summary>
	///
	/// <param name="value">The value to locate in the SAMLArtifactList.</param>
	/// <returns>true if the SAMLArtifactList contains the specified value; otherwise, false.</returns>
	public bool Contains(object value)
	{
		// The search runs on unwrapped items, so matching depends on how the internal items
		// compare, not on the wrapper objects.
		return m_List.Contains(UnwrapHelper(value));
	}
   
	/// <summary>
	/// Searches for the specified SAMLArtifact and returns the zero-based index of the first occurrence within the SAMLArtifactList.
	/// </summary>
	///
	/// <param name="value">The value to locate in the SAMLArtifactList.</param>
	/// <returns>The zero-based index of the first occurrence of the value if it is found in the SAMLArtifactList; otherwise, -1.</returns>
	public int IndexOf(object value)
	{
		return m_List.IndexOf(UnwrapHelper(value));
	}

	/// <summary>
	/// Inserts an element into the SAMLArtifactList at the specified index.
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
	/// Removes an element from the SAMLArtifactList.
	/// </summary>
	public void Remove(object value)
	{
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.Remove(UnwrapHelper(value));
	}

	/// <summary>
	/// Copies a SAMLArtifactList to a one-dimensional Array instance beginning at the specified Array index.
	/// </summary>
	///
	/// <param name="array">The one-dimensional Array that is the destination of the elements copied from SAMLArtifactList.</param>
	/// <param name="index">The zero-based index in array at which copying begins.</param> 
	public void CopyTo(Array array, int index)
    {
		IEnumerator enumerator = m_List.GetEnumerator();
		// Copying stops quietly once the destination array is full, with no exception, so extra
		// items are dropped.
		while (enumerator.MoveNext() && index < array.Length)
		{
			array.SetValue(WrapHelper(enumerator.Current), index++);
		}
    }
   
	private static object Wrap(object o)
	{
		// Values that are already wrapped pass through unchanged, so converting twice does no
		// harm.
		if (o is SAMLArtifact)
			return o;
		 
		return new SAMLArtifact((sbx200fb)o);
	}
   
	private static object Unwrap(object o)
	{
		if (o is sbx200fb)
			return o;
		 
		return ((SAMLArtifact)o).Unwrap();
    }
      
	private object WrapHelper(object o)
	{
		// Null entries are kept as null both ways and never reach the casts in Wrap and Unwrap.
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
	/// Gets the number of elements contained in the SAMLArtifactList. 
	/// </summary>
	public int Count { get { return m_List.Count; } }
      
	/// <summary>
	/// Gets a value indicating whether access to the SAMLArtifactList is synchronized (thread-safe).
	/// </summary>
	public bool IsSynchronized { get { return m_List.IsSynchronized; } }
      
	/// <summary>
	/// Gets an object that can be used to synchronize access to the SAMLArtifactList. 
	/// </summary>
	public object SyncRoot { get { return m_List.SyncRoot; } }
   
	/// <summary>
	/// Adds the elements of a SAMLArtifactList to the end of the SAMLArtifactList.
	/// </summary>
	public void AddRange(SAMLArtifactList coll)
	{
		// Each element is cloned before it is added, so the two lists share no items. Adding to a
		// read-only list throws on the first element.
		foreach (SAMLArtifact newElement in coll)
		{
			Add((SAMLArtifact)(newElement.Clone()));
		}
	}
   
	/// <summary>
	/// Removes all elements from the SAMLArtifactList.
	/// </summary>
	public void Clear()
	{
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.Clear();
	}
	
	/// <summary>
	/// Gets a value indicating whether the SAMLArtifactList has a fixed size.
	/// </summary>
	public bool IsFixedSize { get { return m_List.IsFixedSize; } }

	/// <summary>
	/// Gets a value indicating whether the SAMLArtifactList is read-only.
	/// </summary>
	public bool IsReadOnly { get { return readOnly; } }

	/// <summary>
	/// Removes the SAMLArtifactList item at the specified index.
	/// </summary>
	public void RemoveAt(int index)
	{
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.RemoveAt(index);
	}
}

}
