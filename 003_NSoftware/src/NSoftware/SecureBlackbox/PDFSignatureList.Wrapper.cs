/*
 * Presents an inner non-generic list as a list of PDFSignature objects. Reads pass each stored
 * item through Wrap, which builds a PDFSignature around an sbx200ef. Writes and lookups pass
 * values through Unwrap before they reach the inner list. A readOnly flag, fixed at construction,
 * makes every mutating member throw NotSupportedException, while reads, Contains and IndexOf still
 * work; null items pass through both directions unchanged.
 */
using System;

namespace nsoftware.SecureBlackbox {
  /////////////////////////////////////////////////////////////////////////////
  public sealed class PDFSignatureList:ICloneable, System.Collections.IList {
    private readonly System.Collections.IList m_List;
    /// <summary>
    /// Only the public and the three-argument constructors set this; the IList constructor leaves
    /// it null, so GetUnderlyingObject returns null for such lists, including every clone.
    /// </summary>
    private readonly sbx200ei m_ListObj;
    private readonly bool readOnly;

    public PDFSignatureList() {
      m_ListObj = new sbx200ei();
      m_List = m_ListObj;
      readOnly = false;
    }
    internal PDFSignatureList(System.Collections.IList list, bool readOnly) {
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
    }
    /// <summary>
    /// The int argument is never read; it only gives this overload a signature of its own.
    /// </summary>
    internal PDFSignatureList(sbx200ei list, bool readOnly, int dummy) {
      m_ListObj = list;
      m_List = list;
      this.readOnly = readOnly;
    }
    internal object GetUnderlyingObject() { return m_ListObj; }
    public int Add(object value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      return m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(object value) {
      return m_List.Contains(UnwrapHelper(value));
    }
    public int IndexOf(object value) {
      // Lookups compare unwrapped values, so a match depends on the inner sbx200ef object, not on
      // the PDFSignature wrapper passed in.
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, object value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    object System.Collections.IList.this[int index] {
      get { return WrapHelper(m_List[index]); }
      set {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }
    public void Remove(object value) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Remove(UnwrapHelper(value));
    }
    /// <summary>
    /// Copying stops without an error when either the list or the array runs out: a five-item list
    /// copied into a length-3 array at index 1 fills slots 1 and 2 only.
    /// </summary>
    public void CopyTo(Array array, int index) {
      System.Collections.IEnumerator iter = m_List.GetEnumerator();
      while (iter.MoveNext() && index < array.Length) {
        array.SetValue(WrapHelper(iter.Current), index++);
      }
    }
    /// <summary>
    /// Items that are already PDFSignature are returned as they are; anything else is cast to
    /// sbx200ef and given a new wrapper, so two reads of the same slot return different objects.
    /// </summary>
    private static object Wrap(object o) {
      if (o is PDFSignature)
        return o;
      else
        return new PDFSignature((sbx200ef)o);
    }    
    /// <summary>
    /// Any value that is neither sbx200ef nor PDFSignature fails the cast with
    /// InvalidCastException.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is sbx200ef)
        return o;
      else
        return ((PDFSignature)o).Unwrap();
    }    
    private object WrapHelper(object o) { return (o != null)?Wrap(o):null; }
    private object UnwrapHelper(object o) { return (o != null)?Unwrap(o):null; }
    public int Count { get { return m_List.Count; } }
    public bool IsSynchronized { get { return m_List.IsSynchronized; } }
    public object SyncRoot { get { return m_List.SyncRoot; } }
    public void AddRange(PDFSignatureList coll) {
      // Each item is cloned before it is added, so the two lists never share PDFSignature objects;
      // a read-only target throws on the first item.
      foreach(PDFSignature arg in coll) {
        Add((PDFSignature)arg.Clone());
      }
    }
    public void Clear() {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }
    public bool IsFixedSize { get { return m_List.IsFixedSize; } }
    public bool IsReadOnly { get { return this.readOnly; } }
    public void RemoveAt(int index) {
      if (readOnly)
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }
    public PDFSignature this[int index] {
      get { return (PDFSignature)WrapHelper(m_List[index]); }
      set {
        if (readOnly)
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      sbx200hn arg = new sbx200hn(this.m_List.GetEnumerator(), Wrap);
      return arg;
    }

    /* ICloneable implementation */
    public object Clone() {
      // The copy is built from cloned items in a new sbx200ho and keeps this list's read-only
      // flag.
      sbx200ho coll = new sbx200ho();
      for (int i = 0; i < this.Count; i++) {
        coll.Add(UnwrapHelper(this[i].Clone()));
      }
      return new PDFSignatureList(coll, this.readOnly);
    }
  }
}
