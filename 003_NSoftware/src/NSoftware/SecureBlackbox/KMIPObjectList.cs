/*
 * Presents a list of core KMIP objects as a list of KMIPObject wrappers. Writes unwrap each
 * KMIPObject to its core object before storing it, and reads wrap the stored core object in a new
 * KMIPObject. The read-only flag is fixed at construction and checked by every mutating member
 * before it touches the inner list.
 */
namespace nsoftware.SecureBlackbox {
  using System;
  using System.ComponentModel.Design;
  using System.Collections;

  public sealed class KMIPObjectList: ICloneable, IList { 
    /// <summary>
    /// Inner list that receives the unwrapped items; every member forwards to it.
    /// </summary>
    private IList m_List;
    /// <summary>
    /// Same list as m_List when it is a core list, otherwise null.
    /// </summary>
    private CoreKMIPObjectList m_ListObj;
    private bool readOnly;

		
    public KMIPObjectList() {
      m_ListObj = new CoreKMIPObjectList();
      m_List = m_ListObj;
      readOnly = false;
    }

    internal KMIPObjectList(IList list, bool readOnly) {	
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
    }

        /// <summary>
        /// The int parameter only selects this overload over the IList one; its value is ignored.
        /// </summary>
        internal KMIPObjectList(CoreKMIPObjectList list, bool readOnly, int dummy) {	
            m_ListObj = list;
            m_List = list;
            this.readOnly = readOnly;
        }

        /// <summary>
        /// Returns null for lists built over a plain IList, including every clone.
        /// </summary>
        internal object GetUnderlyingObject() {
      return m_ListObj;
    }
        
    public int Add(object value) {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      return m_List.Add(UnwrapHelper(value));
    }

    /// <summary>
    /// The argument is unwrapped first, so the search compares core objects, not wrappers.
    /// </summary>
    public bool Contains(object value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert (int index, object value) {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    object IList.this[int index] {
      get {
        return WrapHelper(m_List[index]);
      }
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


    /// <summary>
    /// Copies wrapped items starting at index and stops silently when the array is full, e.g. five
    /// items into an array of length 4 at index 2 copies only two.
    /// </summary>
    public void CopyTo(Array array, int index) {
      IEnumerator e = m_List.GetEnumerator();			
      while( e.MoveNext() && index < array.Length )
        array.SetValue(WrapHelper(e.Current), index++);
    }

    /// <summary>
    /// Items already wrapped pass through; anything else must be a CoreKMIPObject or the cast
    /// throws.
    /// </summary>
    private static object Wrap(object o) {
      if (o is KMIPObject) 
        return o;
      return new KMIPObject((CoreKMIPObject)o); 
    }

    private static object Unwrap(object o) {
      if (o is CoreKMIPObject)	
        return o;
      return ((KMIPObject)o).Unwrap();				
    }

    /// <summary>
    /// Null stays null in both directions instead of being wrapped or unwrapped.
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

    public int Count { 
      get { return m_List.Count; }
    }

    public bool IsSynchronized { 
      get { return m_List.IsSynchronized; }
    }

    public Object SyncRoot { 
      get { return m_List.SyncRoot; }
    }

    /// <summary>
    /// Adds clones, so the two lists share no items; on a read-only target the first Add throws.
    /// </summary>
    public void AddRange(KMIPObjectList coll) {
      foreach( KMIPObject obj in coll )
        this.Add( (KMIPObject)obj.Clone() );	
    }

    public void Clear() {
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

    public void RemoveAt(int index) {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }		

      
    /// <summary>
    /// Each get builds a new wrapper, so two reads of one index return different KMIPObject
    /// instances.
    /// </summary>
    public KMIPObject this[int index] {
			get {
        return ((KMIPObject)WrapHelper(m_List[index]));
			}
			set {
        if (readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");
	      m_List[index] = UnwrapHelper(value);
			}
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return new WrappedEnumerator(m_List.GetEnumerator(), new del(Wrap));
    }

    /// <summary>
    /// Each item is cloned and unwrapped into a new ArrayList, and the copy keeps this list's
    /// read-only setting.
    /// </summary>
    public object Clone() { 
      IList clone_list = new ArrayList();
      for (int i = 0; i < this.Count; i++) 
        clone_list.Add(UnwrapHelper(this[i].Clone()));  
      return new KMIPObjectList(clone_list, readOnly);
    }

  }
}
