namespace nsoftware.SecureBlackbox {
using System;
using System.Collections;

/* Represents a list of CryptoKey objects. */
public sealed class CryptoKeyList : ICloneable, IList {
	/// <summary>
	/// Holds the raw inner key objects; public members wrap them into CryptoKey on read and unwrap
	/// on write.
	/// </summary>
	private IList m_List;
	/* A structured counterpart to m_List that can be utilized to access
		 an SBB object */
	private sbx200bi m_ListObj;
	/* Indicates whether the list is read-only */
	private bool readOnly; 

	/* Default constructor */
    public CryptoKeyList() {
		m_ListObj = new sbx200bi();
		m_List = m_ListObj;
		readOnly = false;
    }

    /* A constructor that must be used for internal purposes only */
    internal CryptoKeyList(IList list, bool readOnly) {
		// Lists built this way have no structured counterpart, so GetUnderlyingObject returns null
		// for them.
		m_ListObj = null;
		m_List = list;
		this.readOnly = readOnly;
    }

    /* A constructor that must be used for internal purposes only */
    internal CryptoKeyList(sbx200bi list, bool readOnly, int dummy) {
		m_ListObj = list;
		m_List = list;
		this.readOnly = readOnly;
    }

    /* Returns a wrapped object of the parameter type */
    internal Object GetUnderlyingObject() { return m_ListObj; }

    /* Adds the value to the end of the collection, and returns the number of the added item */
    public int Add(Object value) {
		if(readOnly) {
	    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
		}
		return m_List.Add(UnwrapHelper(value));
    }

    /* Determines whether the collection contains a specific value; returns true if the collection contains it, and false otherwise */
    public bool Contains(Object value) {
		return m_List.Contains(UnwrapHelper(value));
    }

    /* Returns the zero-based index of the specified element */
    public int IndexOf(Object value) {
		return m_List.IndexOf(UnwrapHelper(value));
    }

    /* Inserts an element into the list at the specified index */
    public void Insert(int index, Object value) {
		if(readOnly) {
	    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
		}
		m_List.Insert(index, UnwrapHelper(value));
    }

	/* Accesses an item in the collection using an array index */
    Object System.Collections.IList.this[int index] {
		get { return WrapHelper(m_List[index]); }
		set {
			if(readOnly) {
		    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List[index] = UnwrapHelper(value);
	}
    }

    /* Removes element with specific value from the collection */
    public void Remove(Object value) {
		if(readOnly) {
	    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
		}
		m_List.Remove(UnwrapHelper(value));
    }

    /* Copies the elements of this collection to an Array, starting at a particular Array index */
	public void CopyTo(System.Array array, int index) {
		IEnumerator e = m_List.GetEnumerator();
		// Stops silently when the target array runs out of room instead of throwing; items past
		// the end are skipped.
		while (e.MoveNext() && index < array.Length)
	    array.SetValue(WrapHelper(e.Current), index++);
    }

	/// <summary>
	/// Accepts an object already wrapped; anything else must be the inner key type or the cast
	/// throws.
	/// </summary>
	private static Object Wrap(Object o) {
		if (o is CryptoKey) 
			return o;
	
		// Creates a new wrapper on every read, so two reads of one index return distinct CryptoKey
		// instances.
		return new CryptoKey((sbx200bf) o);
	}

	private static Object Unwrap(Object o) {
		if (o is sbx200bf) 
			return (Object) o;

		return (Object) ((CryptoKey) o).Unwrap();
	}

	private Object WrapHelper(Object o) {
		if (o != null) 
	    return Wrap(o);
		else 
	    return null;
    }

    private Object UnwrapHelper(Object o) {
		if (o != null) 
	    return Unwrap(o);
		else 
	    return null;
    }

    /* Returns the number of elements in this collection */
    public int Count { get { return m_List.Count; } }

    /* Indication as to whether access to this collection is synchronized */
    public bool IsSynchronized { get { return m_List.IsSynchronized; } }

    /* An object that can be used to synchronize access to this collection */
    public Object SyncRoot { get { return m_List.SyncRoot; } }

    /* Adds copies of the CryptoKey objects of another list to the end of the collection */
    public void AddRange(CryptoKeyList coll) {
		// Adds clones, not the originals, so the two lists never share CryptoKey instances; fails
		// on a read-only target.
		for (IEnumerator e = ((IEnumerable) coll).GetEnumerator(); e.MoveNext();)
	    Add(((CryptoKey) e.Current).Clone());
    }

    /* Removes all elements from the list */
    public void Clear() {
		if(readOnly) {
	    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
		}
		m_List.Clear();
    }

    /* Indicates whether the list has a fixed size */
    public bool IsFixedSize { get { return m_List.IsFixedSize; } }

    /* Indicates whether the collection is read-only */
    public bool IsReadOnly { get { return readOnly; } }

    /* Removes the element at the specified index of the list */
    public void RemoveAt(int index) {
		if(readOnly) {
	    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
		}
		m_List.RemoveAt(index);
    }

	/* Accesses an item in the list using an array index */
    public CryptoKey this[int index] {
	get {
	    return (CryptoKey) WrapHelper(m_List[index]);
	}

	set {
	    if(readOnly) {
		throw new System.NotSupportedException("Operation prohibited: list is read-only.");
	    }
	    m_List[index] = UnwrapHelper(value);
	}
    }

    /* Returns an enumerator that can iterate through the collection */
    IEnumerator IEnumerable.GetEnumerator() {
		// The enumerator wraps each element lazily with WrapHelper, so null elements come back as
		// null.
		return new sbx200hn(m_List.GetEnumerator(), new sbx200hm(WrapHelper));
    }

    /* Clones the list and its contents */
    public Object Clone() {
		// Deep copy: every key is cloned and the new list keeps the read-only setting but has no
		// structured counterpart.
		sbx200ho nl = new sbx200ho();

		for(int i = 0; i < Count; i++)
			nl.Add(UnwrapHelper(this[i].Clone()));

		return new CryptoKeyList((IList) nl, readOnly);
    }
}
}
