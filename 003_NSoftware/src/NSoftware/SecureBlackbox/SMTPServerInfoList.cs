/*
 * Presents a backing IList of internal records as SMTPServerInfo objects. Values going in are
 * unwrapped to their internal form before they reach the list. Values coming out are wrapped in a
 * new SMTPServerInfo unless they already are one, and nulls pass through unchanged. Each mutating
 * member checks the readOnly flag first and throws NotSupportedException, while lookups, counts
 * and enumeration still work on a read-only list.
 */
using System;
using System.Collections;

namespace nsoftware.SecureBlackbox {
  public sealed class SMTPServerInfoList : ICloneable, IList, System.Collections.ICollection, System.Collections.IEnumerable {

    private IList m_List;
    /// <summary>
    /// Typed view of the backing list, set only by the public and three-argument constructors. It
    /// stays null for lists built from a plain IList, such as Clone results, so GetUnderlyingObject
    /// then returns null.
    /// </summary>
    private SMTPServerInfoInternalList m_ListObj;
    private bool readOnly;

    public SMTPServerInfoList() {
      m_ListObj = new SMTPServerInfoInternalList();
      m_List = m_ListObj;
      readOnly = false;
    }

    internal SMTPServerInfoList(IList list, bool readOnly) {
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
    }



    internal SMTPServerInfoList(SMTPServerInfoInternalList list, bool readOnly, int dummy) {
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
    /// Stops without error when the array is full instead of throwing. For example, copying five
    /// items into an array of length 4 at index 2 fills slots 2 and 3 with the first two items.
    /// </summary>
    public void CopyTo(Array array, int index) {
      IEnumerator e = m_List.GetEnumerator();
      while(e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }

    /// <summary>
    /// Each call makes a new wrapper around an internal item, so two reads of one slot give
    /// distinct objects. An item of neither type fails the cast.
    /// </summary>
    private static Object Wrap(Object o) {
      if ( o is SMTPServerInfo )
        return o;
      return new SMTPServerInfo((InternalSMTPServerInfo)o);
    }

    private static Object Unwrap(Object o) {
      if ( o is InternalSMTPServerInfo )
        return o;
      return ((SMTPServerInfo)o).Unwrap();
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
    /// Items are cloned first, so the same SMTPServerInfo instances are not added to both lists. On
    /// a read-only list, Add throws at the first item, before anything is added.
    /// </summary>
    public void AddRange(SMTPServerInfoList coll) {
      foreach ( SMTPServerInfo o in coll )
        Add((SMTPServerInfo) o.Clone());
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

    public SMTPServerInfo this[int index] {
      get { return (SMTPServerInfo) WrapHelper(m_List[index]); }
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
    /// The copy holds unwrapped clones of every item in a new ObjectList and keeps this list's
    /// read-only setting.
    /// </summary>
    public Object Clone() {
      ObjectList o = new ObjectList();
      for(int i = 0; i < Count; i++)
        o.Add(UnwrapHelper(this[i].Clone()));
      return new SMTPServerInfoList((IList) o, readOnly);
    }
  }
}
