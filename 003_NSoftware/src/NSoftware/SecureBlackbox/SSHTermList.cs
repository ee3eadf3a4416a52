/*
 * Exposes a backing IList of internal terminal records as SSHTerm objects, converting in both
 * directions at the boundary. Unwrap turns an incoming SSHTerm into its internal form, Wrap builds
 * a fresh SSHTerm around each item read, and the helpers let null through untouched. A readOnly
 * flag fixed at construction blocks every change with NotSupportedException but leaves reads open.
 */
using System;
using System.Collections;

namespace nsoftware.SecureBlackbox {
  public sealed class SSHTermList : ICloneable, IList, System.Collections.ICollection, System.Collections.IEnumerable {

    private IList m_List;
    /// <summary>
    /// Same list as m_List when typed. It is null after the IList constructor, which is what
    /// GetUnderlyingObject then hands back.
    /// </summary>
    private SSHTermInternalList m_ListObj;
    private bool readOnly;

    public SSHTermList() {
      m_ListObj = new SSHTermInternalList();
      m_List = m_ListObj;
      readOnly = false;
    }

    internal SSHTermList(IList list, bool readOnly) {
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
    }



    /// <summary>
    /// Unlike the IList overload, this one records the typed list so GetUnderlyingObject can return
    /// it.
    /// </summary>
    internal SSHTermList(SSHTermInternalList list, bool readOnly, int dummy) {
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
    /// Writes wrapped items from index onward while slots remain. With three items, an array of
    /// length 3 and index 1, slots 1 and 2 get the first two items and the third is not copied.
    /// </summary>
    public void CopyTo(Array array, int index) {
      IEnumerator e = m_List.GetEnumerator();
      while(e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }

    private static Object Wrap(Object o) {
      if ( o is SSHTerm )
        return o;
      return new SSHTerm((InternalSSHTerm)o);
    }

    /// <summary>
    /// Internal items pass through unchanged. Anything else is cast to SSHTerm, so a value of
    /// another type throws InvalidCastException.
    /// </summary>
    private static Object Unwrap(Object o) {
      if ( o is InternalSSHTerm )
        return o;
      return ((SSHTerm)o).Unwrap();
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

    public void AddRange(SSHTermList coll) {
      foreach ( SSHTerm o in coll )
        Add((SSHTerm) o.Clone());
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

    /// <summary>
    /// Reports only this wrapper's flag; the backing list's own read-only state is not consulted.
    /// </summary>
    public bool IsReadOnly {
      get { return readOnly; }
    }

    public void RemoveAt(int index) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.RemoveAt(index);
    }

    public SSHTerm this[int index] {
      get { return (SSHTerm) WrapHelper(m_List[index]); }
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
    /// Builds a copy by cloning and unwrapping each item by index into a new ObjectList. The copy
    /// inherits readOnly, so a read-only list clones to a read-only one.
    /// </summary>
    public Object Clone() {
      ObjectList o = new ObjectList();
      for(int i = 0; i < Count; i++)
        o.Add(UnwrapHelper(this[i].Clone()));
      return new SSHTermList((IList) o, readOnly);
    }
  }
}
