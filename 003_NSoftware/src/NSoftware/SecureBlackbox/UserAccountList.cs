using System;
using System.Collections;

namespace nsoftware.SecureBlackbox {

/// <summary>List containing elements of type UserAccount.</summary>
/// <remarks>A collection of UserAccount objects.</remarks>
public sealed class UserAccountList : ICloneable, IList {
  /// <summary>
  /// All access goes through this list; it holds either sbx200ap objects or, after Clone, an
  /// sbx200ho, and any such list is wrapped as is.
  /// </summary>
  private IList m_List;
  /// <summary>
  /// Set only when the list is built from an sbx200ap; it stays null for the IList constructor, so
  /// GetUnderlyingObject then returns null.
  /// </summary>
  private sbx200ap m_ListObj;
  /// <summary>
  /// Checked only by the mutating members; reads, Contains, IndexOf, CopyTo and enumeration work on
  /// a read-only list.
  /// </summary>
  private bool readOnly;

  /// <summary>Initializes a new instance of the UserAccountList class.</summary>
  public UserAccountList() {
    m_ListObj = new sbx200ap();
    m_List = m_ListObj;
    readOnly = false;
  }

  // Internal ctor - wraps an IList
  internal UserAccountList(IList list, bool readOnly) {
    m_ListObj = null;
    m_List = list;
    this.readOnly = readOnly;
	}

  // Internal ctor - wraps an sbx200ap
  internal UserAccountList(sbx200ap list, bool readOnly, int dummy) {
    m_ListObj = list;
    m_List = list;
    this.readOnly = readOnly;
	}

  internal object GetUnderlyingObject() { return m_ListObj; }

  ///<summary>Adds item to UserAccountList.</summary>
  /// <param name="value">Item to be added to UserAccountList.</param>
  /// <returns>Position in which item was added to UserAccountList.</returns>
  public int Add(object value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
   // Items are stored unwrapped, so the index returned is the position in the underlying list.
   return m_List.Add(UnwrapHelper(value)); }

  ///<summary>Check if UserAccountList contains item.</summary>
  /// <param name="value">Item to be checked.</param>
  /// <returns>True if item is in the UserAccountList.</returns>
  public bool Contains(object value) { return m_List.Contains(UnwrapHelper(value)); }

  ///<summary>Get position of item in UserAccountList.</summary>
  /// <param name="value">Item to be found.</param>
  /// <returns>Position of item in UserAccountList.</returns>
  public int IndexOf(object value) { return m_List.IndexOf(UnwrapHelper(value)); }

  ///<summary>Insert item into UserAccountList at a given position.</summary>
  /// <param name="index">Position in which to insert item.</param>
  /// <param name="value">Item to be inserted into UserAccountList.</param>
  public void Insert(int index, object value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
  }
  /// <summary>
  /// The explicit IList indexer wraps and unwraps like the typed indexer, so untyped callers see
  /// UserAccount values too.
  /// </summary>
  object IList.this[int index] {
    get { return WrapHelper(m_List[index]); }
    set {
     if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
     m_List[index] = UnwrapHelper(value);
   } }

  ///<summary>Remove item from UserAccountList.</summary>
  /// <param name="value">Item to be removed from UserAccountList.</param>
  public void Remove(object value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Remove(UnwrapHelper(value));
  }

  ///<summary>Copy content of list to given array starting at specified position in array.</summary>
  /// <param name="array">Destination array.</param>
  /// <param name="index">Position in array to copy into.</param>
  public void CopyTo(System.Array array, int index) {
    // Copying stops at the end of the array without throwing, so a short array gets only the first
    // items that fit.
    IEnumerator enm = m_List.GetEnumerator();
    while (enm.MoveNext() && index < array.Length)
			array.SetValue(WrapHelper(enm.Current), index++);
  }

  /// <summary>
  /// A value that is neither UserAccount nor sbx200hx fails the cast with InvalidCastException.
  /// </summary>
  private static object Wrap(object o) {
    // Items already wrapped pass through, so a list of UserAccount objects can also be wrapped.
    if (o is UserAccount) return o;
    // A new wrapper is built on every read, so two reads of one index may give different
    // UserAccount objects.
    return new UserAccount((sbx200hx)o);
  }

  private static object Unwrap(object o) {
    // Raw sbx200hx values are stored as they are, so callers may pass either form.
    if (o is sbx200hx) return o;
    return ((UserAccount)o).Unwrap();
  }

  /// <summary>
  /// Null items stay null both ways; Wrap and Unwrap alone would throw on null.
  /// </summary>
  private object WrapHelper(object o) {
    if (o != null)
      return Wrap(o);
    return null;
  }

  private object UnwrapHelper(object o) {
    if (o != null)
      return Unwrap(o);
    return null;
	}

  ///<summary>Read amount of items in UserAccountList.</summary>
  public int Count { get { return m_List.Count; } }

  ///<summary>Read whether UserAccountList is synchronized.</summary>
  public bool IsSynchronized { get { return m_List.IsSynchronized; } }

  ///<summary>Read synchronization root of UserAccountList.</summary>
  public object SyncRoot { get { return m_List.SyncRoot; } }

  ///<summary>Append items in given UserAccountList to current UserAccountList.</summary>
  /// <param name="coll">The UserAccountList to append to current list.</param>
  public void AddRange(UserAccountList coll) {
    // Each appended item is a clone, so the two lists share no elements afterwards. On a read-only
    // target Add throws part way, leaving the items already added.
    foreach(UserAccount item in coll)
      Add ((UserAccount)item.Clone());
  }

  ///<summary>Empty the UserAccountList.</summary>
  public void Clear() {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Clear();
  }

  ///<summary>Read whether UserAccountList has a Fixed Size.</summary>
  public bool IsFixedSize { get { return m_List.IsFixedSize; } }

  ///<summary>Read whether UserAccountList is Read-only.</summary>
  public bool IsReadOnly { get { return readOnly; } }

  ///<summary>Remove item from UserAccountList at the given position.</summary>
  /// <param name="index">Position on which item is to be removed.</param>
  public void RemoveAt(int index) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.RemoveAt(index);
  }

  ///<summary>Access to item at given position in UserAccountList.</summary>
  /// <param name="index">Position in UserAccountList of item to get/set.</param>
  /// <returns>Item at given position in UserAccountList.</returns>
  public UserAccount this[int index] { get {
    return (UserAccount)WrapHelper(m_List[index]);
    }
    set {
     if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
     m_List[index] = UnwrapHelper(value);
  } }

  IEnumerator IEnumerable.GetEnumerator() {
	  // Enumeration wraps items with WrapHelper, so a null entry comes back as null.
	  return new sbx200hn(m_List.GetEnumerator(), new sbx200hm(WrapHelper));
  }

  ///<summary>Clone the UserAccountList and contained objects.</summary>
  public object Clone() {
    // Deep copy: each item is cloned into a fresh sbx200ho, and the copy keeps this list's
    // read-only flag.
    sbx200ho v = new sbx200ho();
    for (int i = 0; i < Count; i++)
      v.Add(UnwrapHelper(this[i].Clone()));
    return new UserAccountList(v, readOnly);
  }
}

}
