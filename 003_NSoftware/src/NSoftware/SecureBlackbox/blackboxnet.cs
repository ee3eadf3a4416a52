/*
 * A list of POP3 message info entries that stores core objects underneath and converts them on
 * every access, followed by an exception type and event-argument classes for a public-key crypto
 * component. Writes pass each value through UnwrapHelper, so only core objects or nulls reach the
 * store. Reads, CopyTo and enumeration pass stored values through Wrap, which builds a
 * POP3MessageInfo around a core object. A readOnly flag, fixed at construction, decides whether
 * any mutating call is allowed.
 */
using System;
using System.Collections;

namespace nsoftware.SecureBlackbox {
  public sealed class POP3MessageInfoList : ICloneable, IList {
    /// <summary>
    /// Every operation goes through m_List; m_ListObj holds the same store only when it is a
    /// POP3MessageInfoCoreList, and is null for the plain IList constructor.
    /// </summary>
    IList m_List;
    POP3MessageInfoCoreList m_ListObj;
    /// <summary>
    /// When true, Add, Insert, Remove, RemoveAt, Clear and both indexer setters throw
    /// NotSupportedException, while reads still work.
    /// </summary>
    bool readOnly;

    public POP3MessageInfoList() {
      m_ListObj = new POP3MessageInfoCoreList();
      m_List = m_ListObj;
      readOnly = false;
    }

    /// <summary>
    /// Wraps any IList, such as the ObjectHolderList built by Clone; GetUnderlyingObject then
    /// returns null.
    /// </summary>
    internal POP3MessageInfoList(IList list, bool readOnly) {
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
    }

    /// <summary>
    /// The int argument is not read; it only gives this overload its own signature.
    /// </summary>
    internal POP3MessageInfoList(POP3MessageInfoCoreList list, bool readOnly, int dummy) {
      m_ListObj = list;
      m_List = list;
      this.readOnly = readOnly;
    }

    /// <summary>
    /// Returns null when the list was built from a plain IList, including every list produced by
    /// Clone.
    /// </summary>
    internal object GetUnderlyingObject() {
      return m_ListObj;
    }

    public int Add(Object value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      return m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(Object value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(Object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, Object value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    object IList.this[int index] {
      get {
        return WrapHelper(m_List[index]);
      }

      set {
        if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    public void Remove(Object value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Remove(UnwrapHelper(value));
    }

    /// <summary>
    /// Copying stops quietly at the end of the array instead of throwing: five items copied into a
    /// length-4 array at index 2 fill only slots 2 and 3.
    /// </summary>
    public void CopyTo(System.Array array, int index) {
      System.Collections.IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(enumerator.Current), index++);
    }

    /// <summary>
    /// A stored core object gets a new wrapper on each call, so reading the same slot twice gives
    /// two distinct POP3MessageInfo objects; a value of any other type makes the cast throw
    /// InvalidCastException.
    /// </summary>
    static object Wrap(object o) {
      if (o is POP3MessageInfo) return o;
      return new POP3MessageInfo((POP3MessageInfoCore)o);
    }

    /// <summary>
    /// The reverse of Wrap: core objects pass through, and anything else must be a POP3MessageInfo
    /// or the cast throws.
    /// </summary>
    static object Unwrap(object o) {
      if (o is POP3MessageInfoCore) return (POP3MessageInfoCore)o;
      return ((POP3MessageInfo)o).Unwrap();
    }

    /// <summary>
    /// Null elements are stored and returned as null rather than wrapped.
    /// </summary>
    object WrapHelper(object o) {
      if (o != null) return Wrap(o);
      return null;
    }

    object UnwrapHelper(object o) {
      if (o != null) return Unwrap(o);
      return null;
    }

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
    /// Each item is cloned before adding, so later changes to items in coll do not show up here; on
    /// a read-only list the first Add throws.
    /// </summary>
    public void AddRange(POP3MessageInfoList coll) {
      foreach (POP3MessageInfo p in coll)
        Add((POP3MessageInfo)p.Clone());
    }

    public void Clear() {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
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

    public void RemoveAt(int index) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.RemoveAt(index);
    }

    public POP3MessageInfo this[int index] {
      get {
        return (POP3MessageInfo)WrapHelper(m_List[index]);
      }

      set {
        if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    /// <summary>
    /// Hands each stored element to Wrap through the enumerator, so foreach yields wrapper objects
    /// rather than core ones.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator() {
      return (IEnumerator)new WrappingEnumerator(m_List.GetEnumerator(), new WrapCallback(Wrap));
    }

    /// <summary>
    /// Deep copy: each element is cloned, unwrapped and stored in an ObjectHolderList, and the copy
    /// keeps this list's readOnly flag.
    /// </summary>
    public object Clone() {
      ObjectHolderList objHolder = new ObjectHolderList();
      for (int i = 0; i < Count; i++)
        objHolder.Add(UnwrapHelper(this[i].Clone()));
      return new POP3MessageInfoList((IList)objHolder, readOnly);
    }
  }

  /// <summary>
  /// Hidden from COM clients.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutPop3clientTypeEditor : AboutTypeEditorBase {
  }

  [Serializable]
  public class SecureBlackboxPublickeycryptoException : SecureBlackboxException {
    public SecureBlackboxPublickeycryptoException() : base() {}
    public SecureBlackboxPublickeycryptoException(string msg) : base(msg) {}
    public SecureBlackboxPublickeycryptoException(string msg, Exception e) : base(msg, e) {}
    /// <summary>
    /// Lets library code raise this exception directly from a CoreException.
    /// </summary>
    internal SecureBlackboxPublickeycryptoException(CoreException e) : base(e) {}
  }

  /// <summary>
  /// The fields are internal so library code fills them before raising the event; only Charset can
  /// be changed by handlers.
  /// </summary>
  public class PublickeycryptoSupercoreInterceptEventArgs : EventArgs {
    internal string _charset;
    internal int _opId;
    internal string _id;
    internal object _obj;

    public int OpId {
      get {
        return _opId;
      }
    }

    public string Id {
      get {
        return _id;
      }
    }

    public Object Obj {
      get {
        return _obj;
      }
    }

    public string Charset {
      get {
        return _charset;
      }

      set {
        _charset = value;
      }
    }
    public PublickeycryptoSupercoreInterceptEventArgs() {}
  }

  /// <summary>
  /// Carries the numeric code and text of an error reported by the component.
  /// </summary>
  public class PublickeycryptoErrorEventArgs : EventArgs {
    internal string Charset;
    internal int _ErrorCode;
    internal string _Description;

    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }

    public string Description {
      get {
        return _Description;
      }
    }
    public PublickeycryptoErrorEventArgs() {}
  }

  /// <summary>
  /// Carries an event identifier and its parameter string.
  /// </summary>
  public class PublickeycryptoNotificationEventArgs : EventArgs {
    internal string Charset;
    internal string _EventID;
    internal string _EventParam;

    public string EventID {
      get {
        return _EventID;
      }
    }

    public string EventParam {
      get {
        return _EventParam;
      }
    }
    public PublickeycryptoNotificationEventArgs() {}
  }

  /// <summary>
  /// Reports the error code and description when an asynchronous operation completes.
  /// </summary>
  public class PublickeycryptoAsyncCompletedEventArgs : EventArgs {
    internal int _ErrorCode;
    internal string _Description;

    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }

    public string Description {
      get {
        return _Description;
      }
    }
    public PublickeycryptoAsyncCompletedEventArgs() {}
  }
}
