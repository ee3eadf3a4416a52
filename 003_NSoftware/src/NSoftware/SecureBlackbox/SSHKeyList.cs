/*
 * Presents an untyped IList as a list of SSHKey objects by converting values at its boundary.
 * Values passed in are turned into their stored form through SSHKey.Unwrap. Values read back
 * through the indexers, CopyTo and enumeration are rewrapped as new SSHKey instances, unless the
 * stored item already is an SSHKey. Nulls pass through unchanged in both directions. A read-only
 * flag fixed at construction makes Add, Insert, Remove, RemoveAt, Clear and both indexer setters
 * throw NotSupportedException. Contains and IndexOf still work on a read-only list because they
 * only unwrap their argument before the lookup.
 */
using System;
using System.Collections;

namespace nsoftware.SecureBlackbox {
public sealed class SSHKeyList : ICloneable, IList {
  private IList m_List;
  /// <summary>
  /// Set only when the backing list is an sbx200f5; the IList-only constructor leaves it null, so
  /// GetUnderlyingObject then returns null.
  /// </summary>
  private sbx200f5 m_ListObj;
  private bool readOnly;

  public SSHKeyList()
  {
    m_ListObj = new sbx200f5();
    m_List = m_ListObj;
    readOnly = false;
  }

  internal SSHKeyList(IList list, bool readOnly)
  {
    m_ListObj = null;
    m_List = list;
    this.readOnly = readOnly;
  }

  /// <summary>
  /// The int argument is not read; it only tells this overload apart from the IList one.
  /// </summary>
  internal SSHKeyList(sbx200f5 list, bool readOnly, int dummy)
  {
    m_ListObj = list;
    m_List = list;
    this.readOnly = readOnly;
  }

  internal Object GetUnderlyingObject()
  {
    return m_ListObj;
  }

  public int Add(Object value) {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    return m_List.Add(UnwrapHelper(value));
  }

  public bool Contains(Object value) {
    return m_List.Contains(UnwrapHelper(value));
  }

  public int IndexOf(Object value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  public void Insert(int index, Object value) {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Insert(index, UnwrapHelper(value));
  }

  Object IList.this[int index] {
    get {
      return(WrapHelper(m_List[index]));
    } set {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List[index] = UnwrapHelper(value);
    }
  }

  public void Remove(Object value) {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Remove(UnwrapHelper(value));
  }

  /// <summary>
  /// Copies in enumeration order and stops silently when the array is full, so five items copied to
  /// index 2 of a length-4 array fill only slots 2 and 3.
  /// </summary>
  public void CopyTo(Array array, int index)
  {
      IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length) {
          array.SetValue(WrapHelper(enumerator.Current), index++);
      }
  }

  /// <summary>
  /// Any stored value that is not an SSHKey is cast to sbx200f0, so a value of another type throws
  /// InvalidCastException.
  /// </summary>
  private static Object Wrap(Object o) 
  {
    if (o is SSHKey) return o;
    return new SSHKey((sbx200f0)(o));
  }

  private static Object Unwrap(Object o)
  {
    // A value that is already an sbx200f0 passes through; anything else must be an SSHKey or the
    // cast throws.
    if (o is sbx200f0) return o;
    return ((SSHKey)(o)).Unwrap();
  }


  private Object WrapHelper(Object o) {
    if (o != null) {
        return Wrap(o);
    }
    return null;
  }

  private Object UnwrapHelper(Object o) {
    if (o != null) {
       return Unwrap(o);
    }
    return null;
  }

  // ICollection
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

  public object SyncRoot {
    get {
      return m_List.SyncRoot;
    }
  }

  /// <summary>
  /// Each item is cloned before Add, so the caller's SSHKey objects are not stored here; on a
  /// read-only list the first Add throws.
  /// </summary>
  public void AddRange(SSHKeyList coll)
  {
    foreach (SSHKey item in coll) {
      Add((SSHKey) item.Clone());
    }
  }

  public void Clear()
  {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.Clear();
  }

  public bool IsFixedSize {
    get { 
      return m_List.IsFixedSize;
    }
  }

  public bool IsReadOnly {
    get {
      return readOnly;
    }
  }

  public void RemoveAt(int index)
  {
    if (readOnly) {
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    }
    m_List.RemoveAt(index);
  }

  public SSHKey this[int index] {
    get {
      return (SSHKey) WrapHelper(m_List[index]);
    } set {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List[index] = UnwrapHelper(value);
    }
  }



  // IEnumerable

  // This is sufficient for IEnumerable objects.
  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    // Hands WrapHelper to sbx200hn together with the backing enumerator, matching the wrapping
    // done by the indexers and CopyTo.
    return new sbx200hn(m_List.GetEnumerator(), new sbx200hm(WrapHelper));
  }

  // ICloneable
  public Object Clone()
  {
    // Each item is cloned through the typed indexer, unwrapped and stored in a new sbx200ho, and
    // the copy keeps the read-only flag; it is built with the IList constructor, so its
    // GetUnderlyingObject returns null.
    sbx200ho listCopy = new sbx200ho();
    for (int i = 0; i < Count; i++) {
      listCopy.Add(UnwrapHelper(this[i].Clone()));
    }
    return new SSHKeyList((IList)listCopy, readOnly);
  }
}

}
