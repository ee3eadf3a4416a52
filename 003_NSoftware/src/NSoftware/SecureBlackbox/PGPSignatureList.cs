/*
 * Presents a list of PGPSignature objects over an inner IList that stores sbx200ii values. Every
 * value going in passes through UnwrapHelper and every value read out passes through WrapHelper,
 * so callers see PGPSignature while storage holds the inner type. Null passes unchanged in both
 * directions. A readOnly flag fixed at construction makes Add, Insert, Remove, RemoveAt, Clear and
 * both indexer setters throw NotSupportedException. Clone deep-copies each element into a new
 * sbx200ho-backed list.
 */
namespace nsoftware.SecureBlackbox;

using System;
using System.Collections;
using System.ComponentModel.Design;

using System.Collections.Generic;

public sealed class PGPSignatureList : ICloneable, IList
{
  private IList m_List;
  /// <summary>
  /// Same object as m_List when the list was built from an sbx200er, and null when it was built
  /// from a plain IList, so GetUnderlyingObject returns null in that case.
  /// </summary>
  private sbx200er m_ListObj;
  private bool readOnly;
  public PGPSignatureList()
  {
    m_ListObj = new sbx200er();
    m_List = m_ListObj;
    readOnly = false;
  }
  internal PGPSignatureList(IList list, bool readOnly)
  {
    m_ListObj = null;
    m_List = list;
    this.readOnly = readOnly;
  }
  internal PGPSignatureList(sbx200er list, bool readOnly, int dummy)
  {
    m_ListObj = list;
    m_List = list;
    this.readOnly = readOnly;
  }
  internal Object GetUnderlyingObject()
  {
    return m_ListObj;
  }
  public int Add(object value)
  {
    if (readOnly)
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    return m_List.Add(UnwrapHelper(value));
  }

  public bool Contains(object value)
  {
    return m_List.Contains(UnwrapHelper(value));
  }

  public int IndexOf(object value)
  {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  public void Insert(int index, object value)
  {
    if (readOnly)
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
  }

  object IList.this[int index]
  {
    get { return WrapHelper(m_List[index]); }
    set {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value);
    }
  }
  public void Remove(object value)
  {
    if (readOnly)
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Remove(UnwrapHelper(value));
  }
  /// <summary>
  /// Stops quietly once the array is full instead of throwing, e.g. 5 elements copied into a 4-slot
  /// array at index 2 fill slots 2 and 3 with the first two elements only.
  /// </summary>
  public void CopyTo(System.Array array, int index)
  {
      IEnumerator e = m_List.GetEnumerator();

      while (e.MoveNext() && index < array.Length)
          array.SetValue(WrapHelper(e.Current), index++);
  }
  /// <summary>
  /// Values that are already PGPSignature pass through. Anything else is cast to sbx200ii and given
  /// a new wrapper, so two reads of one index return distinct objects, and any other type throws
  /// InvalidCastException.
  /// </summary>
  static private Object Wrap(object o)
  {
    if (o is PGPSignature)
      return o;
    return new PGPSignature((sbx200ii)o);
  }
  /// <summary>
  /// Inner sbx200ii values pass through. Otherwise the value is cast to PGPSignature and its Unwrap
  /// result is stored, and any other type throws InvalidCastException.
  /// </summary>
  static private Object Unwrap(object o)
  {
    if (o is sbx200ii)
      return o;
    return ((PGPSignature)o).Unwrap();
  }
  private Object WrapHelper(object o)
  {
    if (o != null)
      return Wrap(o);
    return null;
  }
  private Object UnwrapHelper(object o)
  {
    if (o != null)
      return Unwrap(o);
    return null;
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
  /// Adds a clone of each signature, not the caller's instance, and goes through Add, so a
  /// read-only target throws on the first element.
  /// </summary>
  public void AddRange(PGPSignatureList coll)
  {
      foreach (PGPSignature p in coll)
          this.Add((PGPSignature)p.Clone());
  }
  public void Clear()
  {
    if (readOnly)
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Clear();
  }
  public bool IsFixedSize {
    get { return m_List.IsFixedSize; }
  }
  public bool IsReadOnly {
    get { return readOnly; }
  }
  public void RemoveAt(int index)
  {
    if (readOnly)
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.RemoveAt(index);
  }
  public PGPSignature this[int index]
  {
    get { return (PGPSignature)WrapHelper(m_List[index]); }
    set { if (readOnly)
      throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value); }
  }
  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
  {
    // Hands the inner enumerator and WrapHelper to sbx200hn, the same wrapping the indexers apply.
    return new sbx200hn(m_List.GetEnumerator(), new sbx200hm(WrapHelper));
  }
  /// <summary>
  /// The copy keeps this list's readOnly flag but uses the IList constructor, so its
  /// GetUnderlyingObject returns null.
  /// </summary>
  public Object Clone()
  {
    sbx200ho c = new sbx200ho();
    for (int i = 0; i < this.Count; i++)
      c.Add(UnwrapHelper(this[i].Clone()));

    return new PGPSignatureList((IList)c, readOnly);
  }
}
