/*
 * Seven list classes present an inner non-generic IList of internal objects as a list of the
 * matching public objects. Writes go down through Unwrap, which reduces a public object to its
 * internal form. Reads come back up through Wrap, which builds a new public object around a stored
 * internal one, and null passes both ways unchanged. A readOnly flag fixed at construction gates
 * every mutating member. AddRange and Clone copy elements through their Clone methods instead of
 * sharing them, and the classes differ only in the element types they convert.
 */
using System;
using System.Collections;


namespace nsoftware.SecureBlackbox {
/// <summary>
/// Presents a list of SAMLPOSTBindingInternal items as SAMLPOSTBinding objects. m_List is what
/// every member reads and writes; m_ListObj also holds the typed internal list, but only when the
/// list was built from one.
/// </summary>
public sealed class SAMLPOSTBindingList : ICloneable, IList  {
  private IList m_List;
  /// <summary>
  /// Stays null when the list was created through the IList constructor, as Clone does, so
  /// GetUnderlyingObject then returns null even though m_List holds items.
  /// </summary>
  private SAMLPOSTBindingInternalList m_ListObj;
  /// <summary>
  /// Set only by the constructors; no member changes it afterwards.
  /// </summary>
  private bool readOnly;
  /// <summary>
  /// Starts with an empty, writable typed list, so m_List and m_ListObj refer to the same object.
  /// </summary>
  public SAMLPOSTBindingList() {
    m_ListObj = new SAMLPOSTBindingInternalList();
    m_List = m_ListObj;
    this.readOnly = false;
  }

  /// <summary>
  /// Keeps the given IList itself rather than a copy, so changes made through this wrapper or
  /// through the caller's reference are seen by both.
  /// </summary>
  internal SAMLPOSTBindingList(IList list, bool readOnly) {
    m_ListObj = null;
    m_List = list;
    this.readOnly = readOnly;
  }

  /// <summary>
  /// Like the IList form, but it also stores the typed list in m_ListObj, which makes it reachable
  /// through GetUnderlyingObject.
  /// </summary>
  internal SAMLPOSTBindingList(SAMLPOSTBindingInternalList list, bool readOnly, int dummy) {
    m_ListObj = list;
    m_List = list;
    this.readOnly = readOnly;
  }

  internal object GetUnderlyingObject() {
    return m_ListObj;
  }

  /// <summary>
  /// The value is unwrapped before it reaches the inner list, so the inner list only ever receives
  /// internal objects or null. The returned index is whatever the inner list's Add reports.
  /// </summary>
  public int Add(object value) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    return m_List.Add(UnwrapHelper(value));
  }

  /// <summary>
  /// Matching is done on the unwrapped form, so the inner list's comparison of internal objects
  /// decides the result, not a comparison of public wrappers.
  /// </summary>
  public bool Contains(object value) {
    return m_List.Contains(UnwrapHelper(value));
  }

  public int IndexOf(object value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  /// <summary>
  /// The read-only check runs before the index is used, so a read-only list throws
  /// NotSupportedException even for an out-of-range index.
  /// </summary>
  public void Insert(int index, object value) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    m_List.Insert(index, UnwrapHelper(value));
  }

  /// <summary>
  /// Explicit IList indexer. The getter builds a new public object around the stored item, so two
  /// reads of the same slot can return different wrapper instances.
  /// </summary>
  object IList.this[int index] {
    get {
      return WrapHelper(m_List[index]);
    }
    set {
      if (this.readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List[index] = UnwrapHelper(value);
    }
  }

  /// <summary>
  /// The value is unwrapped first so that it can match the internal object the inner list actually
  /// stores.
  /// </summary>
  public void Remove(object value) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    m_List.Remove(UnwrapHelper(value));
  }

  /// <summary>
  /// Copying stops at whichever end comes first, the list's or the array's, so a short array takes
  /// only what fits. Example: three items, array length 4, index 2: items 0 and 1 land in slots 2
  /// and 3, and the loop ends before item 2.
  /// </summary>
  public void CopyTo(Array array, int index) {
    IEnumerator e = m_List.GetEnumerator();
    while(e.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(e.Current), index++);
    }
  }

  /// <summary>
  /// An item already of the public type passes through unchanged. Anything else is cast to
  /// SAMLPOSTBindingInternal, so an item of neither type throws InvalidCastException.
  /// </summary>
  static object Wrap(object o) {
    if (o is SAMLPOSTBinding) {
      return o;
    }
    return new SAMLPOSTBinding((SAMLPOSTBindingInternal)o);
  }

  /// <summary>
  /// Mirror of Wrap: internal objects pass through, and any other value must be a SAMLPOSTBinding,
  /// whose Unwrap result is returned. Other types throw InvalidCastException.
  /// </summary>
  static object Unwrap(object o) {
    if (o is SAMLPOSTBindingInternal) {
      return o;
    }
    return ((SAMLPOSTBinding)o).Unwrap();
  }

  /// <summary>
  /// Null guard so that a null slot reads back as null instead of reaching the casts in Wrap.
  /// </summary>
  object WrapHelper(object o) {
    if (o != null) {
      return SAMLPOSTBindingList.Wrap(o);
    }
    return null;
  }

  /// <summary>
  /// Lets null be added, inserted or searched for: the inner list receives it as null.
  /// </summary>
  object UnwrapHelper(object o) {
    if (o != null) {
      return SAMLPOSTBindingList.Unwrap(o);
    }
    return null;
  }

  /// Inherited from ICollection
  public int Count {
    get {
      return m_List.Count;
    }
  }

  /// Inherited from ICollection
  public bool IsSynchronized {
    get {
      return m_List.IsSynchronized;
    }
  }

  /// Inherited from ICollection
  public object SyncRoot {
    get {
      return m_List.SyncRoot;
    }
  }

  /// <summary>
  /// Adds a clone of each item from coll rather than the item itself, so the two lists share no
  /// elements. Each clone goes through Add, so a read-only target throws on the first item, while
  /// an empty coll leaves the target untouched.
  /// </summary>
  public void AddRange(SAMLPOSTBindingList coll) {
    foreach (SAMLPOSTBinding p in coll) {
      this.Add((SAMLPOSTBinding)p.Clone());
    }
  }

  /// <summary>
  /// Guarded like the other writes; a read-only list keeps its items.
  /// </summary>
  public void Clear() {
    if (this.readOnly) {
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
  /// Reports this wrapper's own flag, not the inner list's IsReadOnly.
  /// </summary>
  public bool IsReadOnly {
    get {
      return this.readOnly;
    }
  }

  public void RemoveAt(int index) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    m_List.RemoveAt(index);
  }

  /// <summary>
  /// Typed indexer, the one Clone uses. The getter casts the wrapped item to SAMLPOSTBinding, and
  /// the setter unwraps before storing.
  /// </summary>
  public SAMLPOSTBinding this[int index] {
    get {
      return (SAMLPOSTBinding)WrapHelper(m_List[index]);
    }
    set {
      if (this.readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List[index] = UnwrapHelper(value);
    }
  }

  /// <summary>
  /// Passes the inner enumerator and the static Wrap to WrappingEnumerator, so foreach over this
  /// list, AddRange included, yields SAMLPOSTBinding objects.
  /// </summary>
  IEnumerator IEnumerable.GetEnumerator() {
    return new WrappingEnumerator(m_List.GetEnumerator(), new Wrapper(SAMLPOSTBindingList.Wrap));
  }

  /// <summary>
  /// Makes a deep copy: each item is cloned through its public Clone, unwrapped and stored in a new
  /// InternalObjectList. The result comes from the IList constructor, so it keeps the readOnly flag
  /// but has no typed underlying object.
  /// </summary>
  public object Clone() {
    InternalObjectList _list = new InternalObjectList();
    for (int i = 0; i < this.Count; i++) {
      _list.Add(UnwrapHelper(this[i].Clone()));
    }
    return new SAMLPOSTBindingList((IList)_list, readOnly);
  }
}

/// <summary>
/// Same wrapping scheme as the list above, for SAMLRedirectBindingInternal items shown as
/// SAMLRedirectBinding.
/// </summary>
public sealed class SAMLRedirectBindingList : ICloneable, IList  {
  private IList m_List;
  /// <summary>
  /// Non-null only after the default or typed constructor; the source of GetUnderlyingObject.
  /// </summary>
  private SAMLRedirectBindingInternalList m_ListObj;
  private bool readOnly;
  public SAMLRedirectBindingList() {
    m_ListObj = new SAMLRedirectBindingInternalList();
    m_List = m_ListObj;
    this.readOnly = false;
  }

  /// <summary>
  /// Adopts the given IList as is and leaves m_ListObj null.
  /// </summary>
  internal SAMLRedirectBindingList(IList list, bool readOnly) {
    m_ListObj = null;
    m_List = list;
    this.readOnly = readOnly;
  }

  /// <summary>
  /// Keeps the typed internal list in both fields, so both fields always refer to the same object.
  /// </summary>
  internal SAMLRedirectBindingList(SAMLRedirectBindingInternalList list, bool readOnly, int dummy) {
    m_ListObj = list;
    m_List = list;
    this.readOnly = readOnly;
  }

  internal object GetUnderlyingObject() {
    return m_ListObj;
  }

  /// <summary>
  /// The read-only check comes first, and only then is the value reduced to its internal form for
  /// storage.
  /// </summary>
  public int Add(object value) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    return m_List.Add(UnwrapHelper(value));
  }

  /// <summary>
  /// Searches for the unwrapped value, because the inner list holds internal objects.
  /// </summary>
  public bool Contains(object value) {
    return m_List.Contains(UnwrapHelper(value));
  }

  public int IndexOf(object value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  public void Insert(int index, object value) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    m_List.Insert(index, UnwrapHelper(value));
  }

  /// <summary>
  /// A read through this indexer returns a freshly built SAMLRedirectBinding for an internal item,
  /// or null for a null slot.
  /// </summary>
  object IList.this[int index] {
    get {
      return WrapHelper(m_List[index]);
    }
    set {
      if (this.readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List[index] = UnwrapHelper(value);
    }
  }

  public void Remove(object value) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    m_List.Remove(UnwrapHelper(value));
  }

  /// <summary>
  /// Stops when either the items or the array run out, and never throws for a short array. With two
  /// items, array length 2 and index 1, only item 0 is copied, into slot 1.
  /// </summary>
  public void CopyTo(Array array, int index) {
    IEnumerator e = m_List.GetEnumerator();
    while(e.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(e.Current), index++);
    }
  }

  /// <summary>
  /// An item of neither SAMLRedirectBinding nor SAMLRedirectBindingInternal fails at the cast.
  /// </summary>
  static object Wrap(object o) {
    if (o is SAMLRedirectBinding) {
      return o;
    }
    return new SAMLRedirectBinding((SAMLRedirectBindingInternal)o);
  }

  /// <summary>
  /// Reverse of Wrap; the cast to SAMLRedirectBinding rejects any other type.
  /// </summary>
  static object Unwrap(object o) {
    if (o is SAMLRedirectBindingInternal) {
      return o;
    }
    return ((SAMLRedirectBinding)o).Unwrap();
  }

  object WrapHelper(object o) {
    if (o != null) {
      return SAMLRedirectBindingList.Wrap(o);
    }
    return null;
  }

  object UnwrapHelper(object o) {
    if (o != null) {
      return SAMLRedirectBindingList.Unwrap(o);
    }
    return null;
  }

  /// Inherited from ICollection
  public int Count {
    get {
      return m_List.Count;
    }
  }

  /// Inherited from ICollection
  public bool IsSynchronized {
    get {
      return m_List.IsSynchronized;
    }
  }

  /// Inherited from ICollection
  public object SyncRoot {
    get {
      return m_List.SyncRoot;
    }
  }

  /// <summary>
  /// Stores clones, not the caller's items; a read-only target throws only once coll yields an
  /// item.
  /// </summary>
  public void AddRange(SAMLRedirectBindingList coll) {
    foreach (SAMLRedirectBinding p in coll) {
      this.Add((SAMLRedirectBinding)p.Clone());
    }
  }

  public void Clear() {
    if (this.readOnly) {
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
  /// Answers from this wrapper's flag, which can differ from the inner list's own setting.
  /// </summary>
  public bool IsReadOnly {
    get {
      return this.readOnly;
    }
  }

  public void RemoveAt(int index) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    m_List.RemoveAt(index);
  }

  public SAMLRedirectBinding this[int index] {
    get {
      return (SAMLRedirectBinding)WrapHelper(m_List[index]);
    }
    set {
      if (this.readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List[index] = UnwrapHelper(value);
    }
  }

  /// <summary>
  /// Enumeration converts items through Wrap, so foreach sees SAMLRedirectBinding values.
  /// </summary>
  IEnumerator IEnumerable.GetEnumerator() {
    return new WrappingEnumerator(m_List.GetEnumerator(), new Wrapper(SAMLRedirectBindingList.Wrap));
  }

  /// <summary>
  /// The copy holds fresh clones in an InternalObjectList and carries over readOnly, so cloning a
  /// read-only list yields a read-only copy.
  /// </summary>
  public object Clone() {
    InternalObjectList _list = new InternalObjectList();
    for (int i = 0; i < this.Count; i++) {
      _list.Add(UnwrapHelper(this[i].Clone()));
    }
    return new SAMLRedirectBindingList((IList)_list, readOnly);
  }
}

/// <summary>
/// Wrapper list presenting SAMLResponseInternal items as SAMLResponse objects, with the same
/// read-only gate and conversions.
/// </summary>
public sealed class SAMLResponseList : ICloneable, IList  {
  private IList m_List;
  private SAMLResponseInternalList m_ListObj;
  private bool readOnly;
  /// <summary>
  /// A new list is empty and writable, and its typed list is exposed through GetUnderlyingObject.
  /// </summary>
  public SAMLResponseList() {
    m_ListObj = new SAMLResponseInternalList();
    m_List = m_ListObj;
    this.readOnly = false;
  }

  /// <summary>
  /// Used by Clone; leaves m_ListObj null.
  /// </summary>
  internal SAMLResponseList(IList list, bool readOnly) {
    m_ListObj = null;
    m_List = list;
    this.readOnly = readOnly;
  }

  internal SAMLResponseList(SAMLResponseInternalList list, bool readOnly, int dummy) {
    m_ListObj = list;
    m_List = list;
    this.readOnly = readOnly;
  }

  internal object GetUnderlyingObject() {
    return m_ListObj;
  }

  /// <summary>
  /// Adds the internal form of the value; a null value is stored as null.
  /// </summary>
  public int Add(object value) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    return m_List.Add(UnwrapHelper(value));
  }

  public bool Contains(object value) {
    return m_List.Contains(UnwrapHelper(value));
  }

  public int IndexOf(object value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  /// <summary>
  /// Inserts the unwrapped value at index, with bounds handled by the inner list after the
  /// read-only check.
  /// </summary>
  public void Insert(int index, object value) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    m_List.Insert(index, UnwrapHelper(value));
  }

  object IList.this[int index] {
    get {
      return WrapHelper(m_List[index]);
    }
    set {
      if (this.readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List[index] = UnwrapHelper(value);
    }
  }

  /// <summary>
  /// Removal is by the unwrapped value, so a public wrapper can remove the internal item it wraps
  /// when the inner list matches it.
  /// </summary>
  public void Remove(object value) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    m_List.Remove(UnwrapHelper(value));
  }

  /// <summary>
  /// The bound test on array.Length lets extra items be skipped rather than overflow the array.
  /// </summary>
  public void CopyTo(Array array, int index) {
    IEnumerator e = m_List.GetEnumerator();
    while(e.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(e.Current), index++);
    }
  }

  /// <summary>
  /// A new SAMLResponse is built around each internal item that is read.
  /// </summary>
  static object Wrap(object o) {
    if (o is SAMLResponse) {
      return o;
    }
    return new SAMLResponse((SAMLResponseInternal)o);
  }

  static object Unwrap(object o) {
    if (o is SAMLResponseInternal) {
      return o;
    }
    return ((SAMLResponse)o).Unwrap();
  }

  object WrapHelper(object o) {
    if (o != null) {
      return SAMLResponseList.Wrap(o);
    }
    return null;
  }

  object UnwrapHelper(object o) {
    if (o != null) {
      return SAMLResponseList.Unwrap(o);
    }
    return null;
  }

  /// Inherited from ICollection
  public int Count {
    get {
      return m_List.Count;
    }
  }

  /// Inherited from ICollection
  public bool IsSynchronized {
    get {
      return m_List.IsSynchronized;
    }
  }

  /// Inherited from ICollection
  public object SyncRoot {
    get {
      return m_List.SyncRoot;
    }
  }

  /// <summary>
  /// Each item of coll is cloned before it is added here, so later changes to the source do not
  /// reach this list.
  /// </summary>
  public void AddRange(SAMLResponseList coll) {
    foreach (SAMLResponse p in coll) {
      this.Add((SAMLResponse)p.Clone());
    }
  }

  public void Clear() {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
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
      return this.readOnly;
    }
  }

  public void RemoveAt(int index) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    m_List.RemoveAt(index);
  }

  public SAMLResponse this[int index] {
    get {
      return (SAMLResponse)WrapHelper(m_List[index]);
    }
    set {
      if (this.readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List[index] = UnwrapHelper(value);
    }
  }

  /// <summary>
  /// foreach over this list sees SAMLResponse objects because Wrap is applied to each step.
  /// </summary>
  IEnumerator IEnumerable.GetEnumerator() {
    return new WrappingEnumerator(m_List.GetEnumerator(), new Wrapper(SAMLResponseList.Wrap));
  }

  /// <summary>
  /// Deep copy through element Clone calls; the copy is backed by an InternalObjectList and keeps
  /// readOnly.
  /// </summary>
  public object Clone() {
    InternalObjectList _list = new InternalObjectList();
    for (int i = 0; i < this.Count; i++) {
      _list.Add(UnwrapHelper(this[i].Clone()));
    }
    return new SAMLResponseList((IList)_list, readOnly);
  }
}

/// <summary>
/// Wrapper list exposing SSHInfoInternal items as SSHInfo objects.
/// </summary>
public sealed class SSHInfoList : ICloneable, IList  {
  private IList m_List;
  private SSHInfoInternalList m_ListObj;
  private bool readOnly;
  public SSHInfoList() {
    m_ListObj = new SSHInfoInternalList();
    m_List = m_ListObj;
    this.readOnly = false;
  }

  /// <summary>
  /// Wraps an existing IList without a typed reference, so GetUnderlyingObject returns null for it.
  /// </summary>
  internal SSHInfoList(IList list, bool readOnly) {
    m_ListObj = null;
    m_List = list;
    this.readOnly = readOnly;
  }

  internal SSHInfoList(SSHInfoInternalList list, bool readOnly, int dummy) {
    m_ListObj = list;
    m_List = list;
    this.readOnly = readOnly;
  }

  internal object GetUnderlyingObject() {
    return m_ListObj;
  }

  /// <summary>
  /// Throws NotSupportedException when the list is read-only; otherwise stores the unwrapped value.
  /// </summary>
  public int Add(object value) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    return m_List.Add(UnwrapHelper(value));
  }

  /// <summary>
  /// Whether an SSHInfo is found depends on how the inner list compares its unwrapped internal
  /// object.
  /// </summary>
  public bool Contains(object value) {
    return m_List.Contains(UnwrapHelper(value));
  }

  public int IndexOf(object value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  public void Insert(int index, object value) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    m_List.Insert(index, UnwrapHelper(value));
  }

  object IList.this[int index] {
    get {
      return WrapHelper(m_List[index]);
    }
    set {
      if (this.readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List[index] = UnwrapHelper(value);
    }
  }

  public void Remove(object value) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    m_List.Remove(UnwrapHelper(value));
  }

  /// <summary>
  /// Items are wrapped one by one as they are written to the array, starting at index.
  /// </summary>
  public void CopyTo(Array array, int index) {
    IEnumerator e = m_List.GetEnumerator();
    while(e.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(e.Current), index++);
    }
  }

  /// <summary>
  /// An SSHInfo passes through, and any other value is cast to SSHInfoInternal before wrapping.
  /// </summary>
  static object Wrap(object o) {
    if (o is SSHInfo) {
      return o;
    }
    return new SSHInfo((SSHInfoInternal)o);
  }

  /// <summary>
  /// An SSHInfoInternal passes through, and any other value must be an SSHInfo.
  /// </summary>
  static object Unwrap(object o) {
    if (o is SSHInfoInternal) {
      return o;
    }
    return ((SSHInfo)o).Unwrap();
  }

  object WrapHelper(object o) {
    if (o != null) {
      return SSHInfoList.Wrap(o);
    }
    return null;
  }

  object UnwrapHelper(object o) {
    if (o != null) {
      return SSHInfoList.Unwrap(o);
    }
    return null;
  }

  /// Inherited from ICollection
  public int Count {
    get {
      return m_List.Count;
    }
  }

  /// Inherited from ICollection
  public bool IsSynchronized {
    get {
      return m_List.IsSynchronized;
    }
  }

  /// Inherited from ICollection
  public object SyncRoot {
    get {
      return m_List.SyncRoot;
    }
  }

  /// <summary>
  /// Appends SSHInfo clones through Add, so the read-only rule applies per item.
  /// </summary>
  public void AddRange(SSHInfoList coll) {
    foreach (SSHInfo p in coll) {
      this.Add((SSHInfo)p.Clone());
    }
  }

  public void Clear() {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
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
      return this.readOnly;
    }
  }

  public void RemoveAt(int index) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    m_List.RemoveAt(index);
  }

  /// <summary>
  /// The getter wraps the stored item and the setter unwraps the given SSHInfo; null passes through
  /// both.
  /// </summary>
  public SSHInfo this[int index] {
    get {
      return (SSHInfo)WrapHelper(m_List[index]);
    }
    set {
      if (this.readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List[index] = UnwrapHelper(value);
    }
  }

  IEnumerator IEnumerable.GetEnumerator() {
    return new WrappingEnumerator(m_List.GetEnumerator(), new Wrapper(SSHInfoList.Wrap));
  }

  /// <summary>
  /// Clones element by element into a new InternalObjectList, so the copy shares no SSHInfo objects
  /// with this list.
  /// </summary>
  public object Clone() {
    InternalObjectList _list = new InternalObjectList();
    for (int i = 0; i < this.Count; i++) {
      _list.Add(UnwrapHelper(this[i].Clone()));
    }
    return new SSHInfoList((IList)_list, readOnly);
  }
}

/// <summary>
/// Wrapper list exposing SFTPListEntryInternal items as SFTPListEntry objects.
/// </summary>
public sealed class SFTPListEntryList : ICloneable, IList  {
  private IList m_List;
  private SFTPListEntryInternalList m_ListObj;
  private bool readOnly;
  public SFTPListEntryList() {
    m_ListObj = new SFTPListEntryInternalList();
    m_List = m_ListObj;
    this.readOnly = false;
  }

  internal SFTPListEntryList(IList list, bool readOnly) {
    m_ListObj = null;
    m_List = list;
    this.readOnly = readOnly;
  }

  /// <summary>
  /// The typed list becomes both the working list and the object returned by GetUnderlyingObject.
  /// </summary>
  internal SFTPListEntryList(SFTPListEntryInternalList list, bool readOnly, int dummy) {
    m_ListObj = list;
    m_List = list;
    this.readOnly = readOnly;
  }

  internal object GetUnderlyingObject() {
    return m_ListObj;
  }

  public int Add(object value) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    return m_List.Add(UnwrapHelper(value));
  }

  public bool Contains(object value) {
    return m_List.Contains(UnwrapHelper(value));
  }

  public int IndexOf(object value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  /// <summary>
  /// The index goes to the inner list unchanged, so its range rules apply.
  /// </summary>
  public void Insert(int index, object value) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    m_List.Insert(index, UnwrapHelper(value));
  }

  object IList.this[int index] {
    get {
      return WrapHelper(m_List[index]);
    }
    set {
      if (this.readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List[index] = UnwrapHelper(value);
    }
  }

  public void Remove(object value) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    m_List.Remove(UnwrapHelper(value));
  }

  /// <summary>
  /// Example: four entries, array length 3, index 0: entries 0 to 2 are copied and entry 3 is left
  /// out.
  /// </summary>
  public void CopyTo(Array array, int index) {
    IEnumerator e = m_List.GetEnumerator();
    while(e.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(e.Current), index++);
    }
  }

  /// <summary>
  /// A new SFTPListEntry is created on each read of an internal item, not cached.
  /// </summary>
  static object Wrap(object o) {
    if (o is SFTPListEntry) {
      return o;
    }
    return new SFTPListEntry((SFTPListEntryInternal)o);
  }

  static object Unwrap(object o) {
    if (o is SFTPListEntryInternal) {
      return o;
    }
    return ((SFTPListEntry)o).Unwrap();
  }

  object WrapHelper(object o) {
    if (o != null) {
      return SFTPListEntryList.Wrap(o);
    }
    return null;
  }

  object UnwrapHelper(object o) {
    if (o != null) {
      return SFTPListEntryList.Unwrap(o);
    }
    return null;
  }

  /// Inherited from ICollection
  public int Count {
    get {
      return m_List.Count;
    }
  }

  /// Inherited from ICollection
  public bool IsSynchronized {
    get {
      return m_List.IsSynchronized;
    }
  }

  /// Inherited from ICollection
  public object SyncRoot {
    get {
      return m_List.SyncRoot;
    }
  }

  /// <summary>
  /// Adds clones of coll's entries, so this list and coll can be changed independently afterwards.
  /// </summary>
  public void AddRange(SFTPListEntryList coll) {
    foreach (SFTPListEntry p in coll) {
      this.Add((SFTPListEntry)p.Clone());
    }
  }

  public void Clear() {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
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
      return this.readOnly;
    }
  }

  /// <summary>
  /// Guarded like every other write before delegating to the inner list.
  /// </summary>
  public void RemoveAt(int index) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    m_List.RemoveAt(index);
  }

  public SFTPListEntry this[int index] {
    get {
      return (SFTPListEntry)WrapHelper(m_List[index]);
    }
    set {
      if (this.readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List[index] = UnwrapHelper(value);
    }
  }

  IEnumerator IEnumerable.GetEnumerator() {
    return new WrappingEnumerator(m_List.GetEnumerator(), new Wrapper(SFTPListEntryList.Wrap));
  }

  /// <summary>
  /// The copy keeps readOnly and is backed by InternalObjectList rather than a typed SFTPListEntry
  /// list.
  /// </summary>
  public object Clone() {
    InternalObjectList _list = new InternalObjectList();
    for (int i = 0; i < this.Count; i++) {
      _list.Add(UnwrapHelper(this[i].Clone()));
    }
    return new SFTPListEntryList((IList)_list, readOnly);
  }
}

/// <summary>
/// Wrapper list exposing SSHSettingsInternal items as SSHSettings objects.
/// </summary>
public sealed class SSHSettingsList : ICloneable, IList  {
  private IList m_List;
  private SSHSettingsInternalList m_ListObj;
  private bool readOnly;
  public SSHSettingsList() {
    m_ListObj = new SSHSettingsInternalList();
    m_List = m_ListObj;
    this.readOnly = false;
  }

  /// <summary>
  /// The caller's IList is shared, not copied, and m_ListObj stays null.
  /// </summary>
  internal SSHSettingsList(IList list, bool readOnly) {
    m_ListObj = null;
    m_List = list;
    this.readOnly = readOnly;
  }

  internal SSHSettingsList(SSHSettingsInternalList list, bool readOnly, int dummy) {
    m_ListObj = list;
    m_List = list;
    this.readOnly = readOnly;
  }

  internal object GetUnderlyingObject() {
    return m_ListObj;
  }

  /// <summary>
  /// Stores the internal form returned by Unwrap, after the read-only check.
  /// </summary>
  public int Add(object value) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    return m_List.Add(UnwrapHelper(value));
  }

  public bool Contains(object value) {
    return m_List.Contains(UnwrapHelper(value));
  }

  public int IndexOf(object value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  public void Insert(int index, object value) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    m_List.Insert(index, UnwrapHelper(value));
  }

  object IList.this[int index] {
    get {
      return WrapHelper(m_List[index]);
    }
    set {
      if (this.readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List[index] = UnwrapHelper(value);
    }
  }

  public void Remove(object value) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    m_List.Remove(UnwrapHelper(value));
  }

  /// <summary>
  /// Copies at most array.Length minus index items, wrapping each one as it goes.
  /// </summary>
  public void CopyTo(Array array, int index) {
    IEnumerator e = m_List.GetEnumerator();
    while(e.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(e.Current), index++);
    }
  }

  /// <summary>
  /// Returns SSHSettings values unchanged and wraps SSHSettingsInternal values.
  /// </summary>
  static object Wrap(object o) {
    if (o is SSHSettings) {
      return o;
    }
    return new SSHSettings((SSHSettingsInternal)o);
  }

  static object Unwrap(object o) {
    if (o is SSHSettingsInternal) {
      return o;
    }
    return ((SSHSettings)o).Unwrap();
  }

  object WrapHelper(object o) {
    if (o != null) {
      return SSHSettingsList.Wrap(o);
    }
    return null;
  }

  object UnwrapHelper(object o) {
    if (o != null) {
      return SSHSettingsList.Unwrap(o);
    }
    return null;
  }

  /// Inherited from ICollection
  public int Count {
    get {
      return m_List.Count;
    }
  }

  /// Inherited from ICollection
  public bool IsSynchronized {
    get {
      return m_List.IsSynchronized;
    }
  }

  /// Inherited from ICollection
  public object SyncRoot {
    get {
      return m_List.SyncRoot;
    }
  }

  /// <summary>
  /// Copies clones of coll's settings objects into this list through Add.
  /// </summary>
  public void AddRange(SSHSettingsList coll) {
    foreach (SSHSettings p in coll) {
      this.Add((SSHSettings)p.Clone());
    }
  }

  public void Clear() {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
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
      return this.readOnly;
    }
  }

  public void RemoveAt(int index) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    m_List.RemoveAt(index);
  }

  /// <summary>
  /// The typed indexer returns a new SSHSettings wrapper on each read of an internal item.
  /// </summary>
  public SSHSettings this[int index] {
    get {
      return (SSHSettings)WrapHelper(m_List[index]);
    }
    set {
      if (this.readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List[index] = UnwrapHelper(value);
    }
  }

  IEnumerator IEnumerable.GetEnumerator() {
    return new WrappingEnumerator(m_List.GetEnumerator(), new Wrapper(SSHSettingsList.Wrap));
  }

  /// <summary>
  /// Clones each settings object, so edits made to the copy do not reach this list's items.
  /// </summary>
  public object Clone() {
    InternalObjectList _list = new InternalObjectList();
    for (int i = 0; i < this.Count; i++) {
      _list.Add(UnwrapHelper(this[i].Clone()));
    }
    return new SSHSettingsList((IList)_list, readOnly);
  }
}

/// <summary>
/// Wrapper list exposing SSHClientEntryInternal items as SSHClientEntry objects.
/// </summary>
public sealed class SSHClientEntryList : ICloneable, IList  {
  private IList m_List;
  private SSHClientEntryInternalList m_ListObj;
  private bool readOnly;
  public SSHClientEntryList() {
    m_ListObj = new SSHClientEntryInternalList();
    m_List = m_ListObj;
    this.readOnly = false;
  }

  /// <summary>
  /// Adopts the given list directly; GetUnderlyingObject will return null.
  /// </summary>
  internal SSHClientEntryList(IList list, bool readOnly) {
    m_ListObj = null;
    m_List = list;
    this.readOnly = readOnly;
  }

  internal SSHClientEntryList(SSHClientEntryInternalList list, bool readOnly, int dummy) {
    m_ListObj = list;
    m_List = list;
    this.readOnly = readOnly;
  }

  internal object GetUnderlyingObject() {
    return m_ListObj;
  }

  /// <summary>
  /// Rejects the call on a read-only list, then adds the entry's internal form.
  /// </summary>
  public int Add(object value) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    return m_List.Add(UnwrapHelper(value));
  }

  public bool Contains(object value) {
    return m_List.Contains(UnwrapHelper(value));
  }

  public int IndexOf(object value) {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  public void Insert(int index, object value) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    m_List.Insert(index, UnwrapHelper(value));
  }

  object IList.this[int index] {
    get {
      return WrapHelper(m_List[index]);
    }
    set {
      if (this.readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List[index] = UnwrapHelper(value);
    }
  }

  public void Remove(object value) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    m_List.Remove(UnwrapHelper(value));
  }

  /// <summary>
  /// Stops at the end of either the list or the array, with no exception for a short array.
  /// </summary>
  public void CopyTo(Array array, int index) {
    IEnumerator e = m_List.GetEnumerator();
    while(e.MoveNext() && index < array.Length) {
      array.SetValue(WrapHelper(e.Current), index++);
    }
  }

  /// <summary>
  /// Builds a new SSHClientEntry around the internal item unless the item is already an
  /// SSHClientEntry.
  /// </summary>
  static object Wrap(object o) {
    if (o is SSHClientEntry) {
      return o;
    }
    return new SSHClientEntry((SSHClientEntryInternal)o);
  }

  static object Unwrap(object o) {
    if (o is SSHClientEntryInternal) {
      return o;
    }
    return ((SSHClientEntry)o).Unwrap();
  }

  object WrapHelper(object o) {
    if (o != null) {
      return SSHClientEntryList.Wrap(o);
    }
    return null;
  }

  object UnwrapHelper(object o) {
    if (o != null) {
      return SSHClientEntryList.Unwrap(o);
    }
    return null;
  }

  /// Inherited from ICollection
  public int Count {
    get {
      return m_List.Count;
    }
  }

  /// Inherited from ICollection
  public bool IsSynchronized {
    get {
      return m_List.IsSynchronized;
    }
  }

  /// Inherited from ICollection
  public object SyncRoot {
    get {
      return m_List.SyncRoot;
    }
  }

  /// <summary>
  /// Entries are cloned before they are added, so coll keeps sole ownership of its originals.
  /// </summary>
  public void AddRange(SSHClientEntryList coll) {
    foreach (SSHClientEntry p in coll) {
      this.Add((SSHClientEntry)p.Clone());
    }
  }

  public void Clear() {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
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
      return this.readOnly;
    }
  }

  public void RemoveAt(int index) {
    if (this.readOnly) {
      throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    }

    m_List.RemoveAt(index);
  }

  public SSHClientEntry this[int index] {
    get {
      return (SSHClientEntry)WrapHelper(m_List[index]);
    }
    set {
      if (this.readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List[index] = UnwrapHelper(value);
    }
  }

  /// <summary>
  /// Enumeration goes through Wrap, so foreach and AddRange see SSHClientEntry values.
  /// </summary>
  IEnumerator IEnumerable.GetEnumerator() {
    return new WrappingEnumerator(m_List.GetEnumerator(), new Wrapper(SSHClientEntryList.Wrap));
  }

  /// <summary>
  /// Deep copy into InternalObjectList that keeps the readOnly flag but no typed underlying list.
  /// </summary>
  public object Clone() {
    InternalObjectList _list = new InternalObjectList();
    for (int i = 0; i < this.Count; i++) {
      _list.Add(UnwrapHelper(this[i].Clone()));
    }
    return new SSHClientEntryList((IList)_list, readOnly);
  }
}


}
