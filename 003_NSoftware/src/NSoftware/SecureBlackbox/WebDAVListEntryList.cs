/*
 * Adapts a backing IList of internal WebDAV listing entries so callers see and pass
 * WebDAVListEntry objects. Reads go through Wrap, which creates a new wrapper for each internal
 * item. Writes and searches go through Unwrap, which reduces a wrapper to its internal form, and
 * null values skip both conversions. Add, Insert, Remove, Clear, RemoveAt and both setters throw
 * NotSupportedException when the list was created read-only.
 */
using System;
using System.Collections;

namespace nsoftware.SecureBlackbox {
  public sealed class WebDAVListEntryList : ICloneable, IList, System.Collections.ICollection, System.Collections.IEnumerable {

    private IList m_List;
    private WebDAVListEntryInternalList m_ListObj;
    private bool readOnly;

    public WebDAVListEntryList() {
      m_ListObj = new WebDAVListEntryInternalList();
      m_List = m_ListObj;
      readOnly = false;
    }

    /// <summary>
    /// Keeps no typed list, so GetUnderlyingObject returns null for a list built this way, as Clone
    /// results are.
    /// </summary>
    internal WebDAVListEntryList(IList list, bool readOnly) {
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
    }



    internal WebDAVListEntryList(WebDAVListEntryInternalList list, bool readOnly, int dummy) {
      m_ListObj = list;
      m_List = list;
      this.readOnly = readOnly;
    }


    internal object GetUnderlyingObject() {
      return m_ListObj;
    }

    public int Add(Object value) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      return m_List.Add(UnwrapHelper(value));
    }

    /// <summary>
    /// The argument is unwrapped first, so matching happens against the stored internal items under
    /// the backing list's own equality. A null argument is looked up as null.
    /// </summary>
    public bool Contains(Object value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(Object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, object value) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Insert(index, UnwrapHelper(value));
    }

    object System.Collections.IList.this[int index] {
      get { return WrapHelper(m_List[index]); }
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
    /// The loop condition checks array.Length, so copying stops quietly at the end of the array.
    /// Items beyond it are not copied and no exception is raised.
    /// </summary>
    public void CopyTo(Array array, int index) {
      IEnumerator e = m_List.GetEnumerator();
      while(e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }

    private static Object Wrap(Object o) {
      if ( o is WebDAVListEntry )
        return o;
      return new WebDAVListEntry((InternalWebDAVListEntry)o);
    }

    private static Object Unwrap(Object o) {
      if ( o is InternalWebDAVListEntry )
        return o;
      return ((WebDAVListEntry)o).Unwrap();
    }

    private object WrapHelper(object o) {
      return (null != o) ? Wrap(o) : null;
    }

    private object UnwrapHelper(object o) {
      return (null != o) ? Unwrap(o) : null;
    }

    public int Count {
      get { return m_List.Count; }
    }

    public bool IsSynchronized {
      get { return m_List.IsSynchronized; }
    }

    public object SyncRoot {
      get { return m_List.SyncRoot; }
    }

    /// <summary>
    /// Adds a clone of each entry rather than the entry itself. Each clone goes through Add, so a
    /// read-only target throws before anything is added.
    /// </summary>
    public void AddRange(WebDAVListEntryList coll) {
      foreach ( WebDAVListEntry o in coll )
        Add((WebDAVListEntry) o.Clone());
    }

    public void Clear() {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Clear();
    }

    public bool IsFixedSize {
      get { return m_List.IsFixedSize; }
    }

    public bool IsReadOnly {
      get { return readOnly; }
    }

    public void RemoveAt(int index) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.RemoveAt(index);
    }

    public WebDAVListEntry this[int index] {
      get { return (WebDAVListEntry) WrapHelper(m_List[index]); }
      set {
        if (readOnly) {
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        }
        m_List[index] = UnwrapHelper(value);
      }
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
    }

    /// <summary>
    /// Null slots stay null in the copy. Every other entry is cloned and unwrapped into a new
    /// ObjectList, and the copy keeps this list's readOnly setting.
    /// </summary>
    public Object Clone() {
      ObjectList o = new ObjectList();
      for(int i = 0; i < Count; i++)
        o.Add(UnwrapHelper(null != this[i] ? this[i].Clone() : null));
      return new WebDAVListEntryList((IList) o, readOnly);
    }
  }
}
