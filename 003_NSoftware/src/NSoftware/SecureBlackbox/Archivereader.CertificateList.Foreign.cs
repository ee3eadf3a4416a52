using System;
using System.IO;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Collections;

namespace nsoftware.SecureBlackbox {
// List classes.
  public sealed class CertificateList : ICloneable, IList  {
    /// <summary>
    /// m_List is used for all list operations. m_ListObj is set only when the list is an sbx200u,
    /// and is what GetUnderlyingObject hands to the component.
    /// </summary>
    IList m_List;
    sbx200u m_ListObj;
    bool readOnly;
    
    public CertificateList() {
      m_ListObj = new sbx200u();
      m_List = m_ListObj;
      readOnly = false;
    }
    
    /// <summary>
    /// A list built this way has no underlying object, so GetUnderlyingObject returns null for it.
    /// </summary>
    internal CertificateList(IList list, bool readOnly) {
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
    }
    
    /// <summary>
    /// dummy only tells this overload apart from the IList one; its value is never read.
    /// </summary>
    internal CertificateList(sbx200u list, bool readOnly, int dummy) {
      m_ListObj = list;
      m_List = list;
      this.readOnly = readOnly;
    }
    
    internal Object GetUnderlyingObject() {
      return m_ListObj;
    }
    
    public int Add(object value) {
      // Every mutating member checks readOnly first, so a read-only list throws
      // NotSupportedException before the underlying list is touched.
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      return m_List.Add(UnwrapHelper(value));
    }
    
    public bool Contains(object value) {
      return m_List.Contains(UnwrapHelper(value));
    }
    
    public int IndexOf(object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    
    public void Insert(int index, object value) {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// The explicit IList indexer takes and returns object. The public indexer below does the same
    /// work with the Certificate type.
    /// </summary>
    object System.Collections.IList.this[int index] {
      get { return WrapHelper(m_List[index]); }
      set {
        if (readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }
    
    public void Remove(object value) {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Remove(UnwrapHelper(value));
    }
    
    public void CopyTo(Array array, int index) {
      IEnumerator e = m_List.GetEnumerator();
      // Copying stops at the end of the array, so surplus items are dropped without an exception.
      while (e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }
    
    /// <summary>
    /// An item that is already a Certificate is returned as is. Anything else must be an sbx200w,
    /// or the cast throws InvalidCastException.
    /// </summary>
    private static Object Wrap(Object o) {
      if (o is Certificate)
        return o;
      return new Certificate((sbx200w)o);
    }

    /// <summary>
    /// Accepts either the raw sbx200w or a Certificate. Any other type fails the cast.
    /// </summary>
    private static Object Unwrap(Object o) {
      if (o is sbx200w)
        return o;
      return ((Certificate)o).Unwrap();
    }

    /// <summary>
    /// Null entries pass through as null in both directions.
    /// </summary>
    private Object WrapHelper(Object o) {
      if (o != null)	return Wrap(o);
      return null;
    }

    private object UnwrapHelper(object o) {
      if (o != null) return Unwrap(o);
      return null;
    }

    public int Count { get { return m_List.Count; } }
    
    public bool IsSynchronized { get { return m_List.IsSynchronized; } }
    
    public object SyncRoot { get { return m_List.SyncRoot; } }
    
    /// <summary>
    /// Adds clones, so the two lists never share Certificate instances. Like Add, it throws when
    /// this list is read-only.
    /// </summary>
    public void AddRange(CertificateList coll) {
      // The foreach casts each item to Certificate, which Wrap guarantees.
      foreach(Certificate o in coll)
        Add((Certificate)o.Clone());
    }

    public void Clear() {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }

    public bool IsFixedSize { get { return m_List.IsFixedSize; } }

    /// <summary>
    /// Reflects only the flag given at construction, not whether the underlying list is read-only.
    /// </summary>
    public bool IsReadOnly { get { return readOnly; } }

    public void RemoveAt(int index) {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    public Certificate this[int index] {
      get { return (Certificate) WrapHelper(m_List[index]); }
      set {
        if (readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }
    
    IEnumerator IEnumerable.GetEnumerator() {
      // Items are wrapped one by one as the enumeration advances, not copied up front.
      return new sbx200hn(m_List.GetEnumerator(), new sbx200hm(WrapHelper));
    }
    
    /// <summary>
    /// A deep copy: each certificate is cloned into a new list, and the read-only flag is kept.
    /// </summary>
    public Object Clone()  {
      sbx200ho res = new sbx200ho();
      for (int i = 0; i < Count; i++)
        res.Add(UnwrapHelper(this[i].Clone()));
      return new CertificateList((IList)res, readOnly);
    }
  }
// List classes end here.
}
