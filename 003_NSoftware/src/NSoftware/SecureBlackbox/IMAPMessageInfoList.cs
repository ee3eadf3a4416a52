/*
 * Presents a list of IMAPMessageInfo objects over a backing IList that holds them in unwrapped
 * form. Input values go through UnwrapHelper and output values through WrapHelper, so callers deal
 * only with wrappers while m_List keeps unwrapped items. Each mutating member tests readOnly first
 * and throws NotSupportedException, but reads and searches never test it. Clone and AddRange copy
 * elements through IMAPMessageInfo.Clone rather than sharing them.
 */
namespace nsoftware.SecureBlackbox {
	using System;

	public sealed class IMAPMessageInfoList : System.ICloneable, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable {

		/// <summary>
		/// Backing store through which every member works.
		/// </summary>
		private System.Collections.IList m_List;
		/// <summary>
		/// Refers to the same object as m_List when built on an IMAPMessageInfoListCore; null when
		/// built from a plain IList, as Clone does.
		/// </summary>
		private IMAPMessageInfoListCore m_ListObj;
		/// <summary>
		/// Tested by each mutating member, separately from m_List's own IsReadOnly.
		/// </summary>
		private bool readOnly;

		public IMAPMessageInfoList() {
			m_ListObj = new IMAPMessageInfoListCore();
			m_List = m_ListObj;
			readOnly = false;
		}

		/// <summary>
		/// Accepts any IList and sets no core object, so GetUnderlyingObject returns null for such
		/// lists.
		/// </summary>
		internal IMAPMessageInfoList(System.Collections.IList list, bool readOnly) {
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// The dummy parameter is unused and only keeps this signature apart from the IList
		/// overload.
		/// </summary>
		internal IMAPMessageInfoList(IMAPMessageInfoListCore list, bool readOnly, int dummy) {
			m_ListObj = list;
			m_List = list;
			this.readOnly = readOnly;
		}

		internal object GetUnderlyingObject() {
			return m_ListObj;
		}
				
		// IList members
		public int Add(object value) {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			// A wrapper is stored as its core, and null stays null.
			return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value) {
			// Looks for the unwrapped form, since m_List stores that form.
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value) {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, UnwrapHelper(value));
		}

		object System.Collections.IList.this[int index] { 
			get { 
				return WrapHelper(m_List[index]);
			} 
			set {
				if (readOnly) {
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value) {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Remove(UnwrapHelper(value));
		}

		// ICollection members
		public void CopyTo(System.Array array, int index) {
			System.Collections.IEnumerator a = m_List.GetEnumerator();
			// Ends when either the list or the array is exhausted, so a short array receives only
			// the leading items and no exception is raised: copying three items at index 1 into a
			// length-3 array fills slots 1 and 2 only.
			while (a.MoveNext() && index < array.Length) {
				array.SetValue(WrapHelper(a.Current), index++);
			}
		}

		/// <summary>
		/// Creates a fresh IMAPMessageInfo for each stored core, so repeated reads of one index
		/// return different wrapper objects.
		/// </summary>
		private static object Wrap(object o) {
			if (o is IMAPMessageInfo) {
				return o;
			}
			else {
				return new IMAPMessageInfo((IMAPMessageInfoCore)o);
			}
		}

		/// <summary>
		/// Reverses Wrap: cores are returned unchanged, and wrappers give up their core through
		/// Unwrap.
		/// </summary>
		private static object Unwrap(object o) {
			if (o is IMAPMessageInfoCore) {
				return o;
			}
			else {
				return ((IMAPMessageInfo)o).Unwrap();
			}
		}

		/// <summary>
		/// Passes null through unchanged rather than handing it to Wrap or Unwrap.
		/// </summary>
		private object WrapHelper(object o) {
			if (o != null) {
				return Wrap(o);
			}
			return null;
		}

		private object UnwrapHelper(object o) {
			if (o != null) {
				return Unwrap(o);
			}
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
		/// Adds a clone of each item in coll, so no item is shared between the lists; on a
		/// read-only list the first Add of a non-empty coll throws.
		/// </summary>
		public void AddRange(IMAPMessageInfoList coll) {
			foreach (IMAPMessageInfo o in coll)
				Add((IMAPMessageInfo)o.Clone());
		}

		public void Clear() {
			if (readOnly) {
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
				return readOnly;
			}
		}

		public void RemoveAt(int index) {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.RemoveAt(index);
		}

		// IMAPMessageInfoList members
		public IMAPMessageInfo this[int index] { 
			get {
				return (IMAPMessageInfo)WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) {
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}
		// IEnumerable members
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			// Runs Wrap on each stored item, so foreach yields IMAPMessageInfo objects.
			return new WrapperEnumerator(m_List.GetEnumerator(), new WrapperCreateDelegate(Wrap));
		}

		// ICloneable members
		public object Clone() {
			// Deep copy: each element is cloned, then unwrapped into a new InternalArrayList.
			InternalArrayList newlist = new InternalArrayList();
			for (int i = 0; i < Count; i++)
				newlist.Add(UnwrapHelper(this[i].Clone()));
			// The copy inherits the read-only flag but carries no core object.
			return new IMAPMessageInfoList((System.Collections.IList)newlist, readOnly);
		}
	}
}
