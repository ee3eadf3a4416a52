/*
 * Presents a list of internal sbx200jb objects as a list of XMLKeyInfoItem wrappers. Writes unwrap
 * an XMLKeyInfoItem to its inner object before storing it, while reads, enumeration and CopyTo
 * wrap each stored object in a new XMLKeyInfoItem; null passes through both ways. A readOnly flag,
 * fixed at construction, makes every mutator throw NotSupportedException. Count, the sync
 * properties and IsFixedSize come from the inner list.
 */
namespace nsoftware.SecureBlackbox {
  using System;
  using System.Collections;
  using System.Runtime.Serialization.Formatters;
  using System.Security.Permissions;

  using nsoftware.SecureBlackbox;

  public sealed class XMLKeyInfoItemList : ICloneable, IList {
    private IList m_List;
    private sbx200hh m_ListObj;
    private bool readOnly;

    public XMLKeyInfoItemList() {
      m_ListObj = new sbx200hh();
      m_List = m_ListObj;
      readOnly = false;
    }


    internal XMLKeyInfoItemList(IList list, bool readOnly) {
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
    }


    /// <summary>
    /// The dummy argument is never read; it only separates this overload from the IList one, so
    /// that the sbx200hh is kept as the underlying object instead of m_ListObj being left null.
    /// </summary>
    internal XMLKeyInfoItemList(sbx200hh list, bool readOnly, int dummy) {
      m_ListObj = list;
      m_List = list;
      this.readOnly = readOnly;
    }


    /// <summary>
    /// Returns null for lists built from a plain IList, including every clone.
    /// </summary>
    internal Object GetUnderlyingObject() {
      return m_ListObj;
    }


    public int Add(Object value) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      return m_List.Add(UnwrapHelper(value));
    }


    /// <summary>
    /// Matching is done on the unwrapped inner objects, not on wrapper instances; IndexOf works the
    /// same way.
    /// </summary>
    public bool Contains(Object value) {
      return m_List.Contains(UnwrapHelper(value));
    }


    public int IndexOf(Object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }


    public void Insert(int index, Object value) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Insert(index, UnwrapHelper(value));
    }


    Object IList.this[int index] {
      get {
        return WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) {
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        }
        m_List[index] = UnwrapHelper(value);
      }
    }


    public void Remove(Object value) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Remove(UnwrapHelper(value));
    }


    /// <summary>
    /// Copying stops silently at the array's end. With five items, an array of length 3 and index
    /// 1, only the first two items are written, to slots 1 and 2.
    /// </summary>
    public void CopyTo(System.Array array, int index) {
      IEnumerator e = m_List.GetEnumerator();
      while (e.MoveNext() && index < array.Length) {
        array.SetValue(WrapHelper(e.Current), index++);
      }
    }


    /// <summary>
    /// A stored value that is neither an XMLKeyInfoItem nor an sbx200jb makes the cast throw
    /// InvalidCastException; Unwrap casts the same way.
    /// </summary>
    private static Object Wrap(Object o) {
      if (o is XMLKeyInfoItem) {
        return o;
      }
      return new XMLKeyInfoItem((sbx200jb) o);
    }


    private static Object Unwrap(Object o) {
      if (o is sbx200jb) {
        return o;
      }
      return ((XMLKeyInfoItem) o).Unwrap();
    }


    private Object WrapHelper(Object o) {
      return (o == null) ? null : Wrap(o);
    }


    private Object UnwrapHelper(Object o) {
      return (o == null) ? null : Unwrap(o);
    }


    public int Count {
      get {
        return m_List.Count;
      }
    }


    public bool IsSynchronized {
      get {
        return m_List.IsSynchronized;
      }
    }


    public Object SyncRoot {
      get {
        return m_List.SyncRoot;
      }
    }


    /// <summary>
    /// Items are cloned before adding, so this list never shares item objects with coll. On a
    /// read-only list the first Add throws.
    /// </summary>
    public void AddRange(XMLKeyInfoItemList coll) {
      foreach (XMLKeyInfoItem o in coll) {
        Add((XMLKeyInfoItem) o.Clone());
      }
    }


    public void Clear() {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Clear();
    }


    public bool IsFixedSize {
      get {
        return m_List.IsFixedSize;
      }
    }


    /// <summary>
    /// Reflects only this wrapper's flag, not the inner list's own read-only state.
    /// </summary>
    public bool IsReadOnly {
      get {
        return readOnly;
      }
    }


    public void RemoveAt(int index) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.RemoveAt(index);
    }


    public XMLKeyInfoItem this[int index] {
      get {
        return (XMLKeyInfoItem) WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) {
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        }
        m_List[index] = UnwrapHelper(value);
      }
    }


    /// <summary>
    /// Enumeration wraps each element lazily through WrapHelper, like the indexers.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator() {
      return new sbx200hn(m_List.GetEnumerator(), new sbx200hm(WrapHelper));
    }


    /// <summary>
    /// Builds a fresh sbx200ho holding unwrapped clones of each item, keeping nulls as null.
    /// </summary>
    public Object Clone() {
      sbx200ho list = new sbx200ho();
      for (int i = 0; i < Count; i++) {
        XMLKeyInfoItem item = this[i];
        list.Add(UnwrapHelper(item == null ? null : item.Clone()));
      }
      // The clone keeps readOnly, but the (IList, bool) constructor leaves it without an
      // underlying sbx200hh.
      return new XMLKeyInfoItemList((IList) list, readOnly);
    }
  }
}
