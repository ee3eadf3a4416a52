/*
 * Exposes a list of AuthenticodeSignature objects over an inner IList whose stored elements are of
 * another type. Every value passed in goes through UnwrapHelper before reaching the inner list,
 * and every value read out goes through WrapHelper, so callers only see AuthenticodeSignature.
 * Null passes through both directions unchanged. A readOnly flag fixed at construction makes each
 * mutating member throw NotSupportedException, while lookups, reads, copying and enumeration still
 * work.
 */
using System;
using System.Collections;
namespace nsoftware.SecureBlackbox {

  public sealed class AuthenticodeSignatureList : ICloneable, IList, ICollection, IEnumerable {
    private IList m_List;
    private sbx200av m_ListObj;
    private bool readOnly;
    /// <summary>
    /// Only this constructor and the sbx200av one keep a reference that GetUnderlyingObject can
    /// return.
    /// </summary>
    public AuthenticodeSignatureList() { m_ListObj = new sbx200av(); m_List = (IList) m_ListObj; readOnly = false; }
    /// <summary>
    /// Lists built this way, including every result of Clone, return null from GetUnderlyingObject.
    /// </summary>
    internal AuthenticodeSignatureList(IList list, bool readOnly) { m_ListObj = null; m_List = list; this.readOnly = readOnly; }
    internal AuthenticodeSignatureList(sbx200av list, bool readOnly, int dummy) { m_ListObj = list; m_List = (IList) list; this.readOnly = readOnly; }
    internal object GetUnderlyingObject() { return m_ListObj; }

    public int Add(object value) { if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only."); return m_List.Add(UnwrapHelper(value));  }
    public bool Contains(object value) { return m_List.Contains(UnwrapHelper(value)); }
    public int IndexOf(object value) { return m_List.IndexOf(UnwrapHelper(value)); }
    public void Insert(int index,object value) { if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only."); m_List.Insert(index, UnwrapHelper(value)); }
    /// <summary>
    /// The explicit IList indexer applies the same conversions and read-only check as the typed
    /// indexer.
    /// </summary>
    object IList.this[int index] { get { return WrapHelper(m_List[index]); } set { if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only."); m_List[index] = UnwrapHelper(value); } }
    public void Remove(object value) { if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only."); m_List.Remove(UnwrapHelper(value)); }

    /// <summary>
    /// Copying stops once index reaches array.Length, so surplus elements are skipped rather than
    /// raising an error.
    /// </summary>
    public void CopyTo(Array array, int index) {
      IEnumerator it = m_List.GetEnumerator();
      while (it.MoveNext() && index < array.Length) array.SetValue(WrapHelper(it.Current), index++);
    }

    /// <summary>
    /// Elements that are not already wrappers get a new AuthenticodeSignature on each read, so two
    /// reads of one index can yield objects that are not reference-equal.
    /// </summary>
    static object Wrap(object o) { if (o is AuthenticodeSignature) return o; return new AuthenticodeSignature((sbx200au)o); }
    /// <summary>
    /// Anything that is neither sbx200au nor AuthenticodeSignature fails the cast with
    /// InvalidCastException.
    /// </summary>
    static object Unwrap(object o) { if (o is sbx200au) return o; return ((AuthenticodeSignature)o).Unwrap(); }
    object WrapHelper(object o) { return (o == null ? null : Wrap(o)); }
    object UnwrapHelper(object o) { return (o == null ? null : Unwrap(o)); }
    public int Count { get { return m_List.Count; } }
    public bool IsSynchronized { get { return m_List.IsSynchronized; } }
    public object SyncRoot { get { return m_List.SyncRoot; } }
    public void AddRange(AuthenticodeSignatureList coll) {
      // Each element is cloned before adding, and Add checks readOnly per element, so a read-only
      // target throws on the first element and an empty source adds nothing.
      foreach (AuthenticodeSignature elem in coll) this.Add(elem.Clone());
    }
    public void Clear() { if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only."); m_List.Clear(); }
    public bool IsFixedSize { get { return m_List.IsFixedSize; } }
    /// <summary>
    /// Reports this wrapper's flag, not the inner list's own setting.
    /// </summary>
    public bool IsReadOnly { get { return readOnly; } }
    public void RemoveAt(int index) { if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only."); m_List.RemoveAt(index); }
    public AuthenticodeSignature this[int index] { get { return (AuthenticodeSignature)WrapHelper(m_List[index]); } set { if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only."); m_List[index] = UnwrapHelper(value); } }
    /// <summary>
    /// Enumeration wraps each stored element through WrapHelper on the fly.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator() { return new sbx200hn(m_List.GetEnumerator(), new sbx200hm(WrapHelper)); }

    /// <summary>
    /// Builds a fresh sbx200ho of cloned elements and carries over the readOnly flag.
    /// </summary>
    public object Clone() { sbx200ho res = new sbx200ho(); for (int i = 0; i < this.Count; i++) res.Add(UnwrapHelper(this[i].Clone())); return new AuthenticodeSignatureList((IList)res, readOnly); }
  }

}
