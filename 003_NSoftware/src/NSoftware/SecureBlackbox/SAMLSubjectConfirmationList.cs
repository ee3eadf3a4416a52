/*
 * Wraps a list holding SAMLSubjectConfirmationImpl objects so that callers see
 * SAMLSubjectConfirmation objects instead. Each value going in through Add, Insert, Remove,
 * Contains, IndexOf or either indexer is reduced to its Impl before reaching m_List. Each value
 * coming out through the indexers, CopyTo or the enumerator is put back in a wrapper. When
 * readOnly is set at construction, all mutating members throw NotSupportedException, while reads
 * are unaffected.
 */
using System;
using System.Collections;

namespace nsoftware.SecureBlackbox {
	public sealed class SAMLSubjectConfirmationList: ICloneable, IList {
		private IList m_List;
		/// <summary>
		/// Only the public constructor and the internal-list overload set this; for lists built
		/// from a plain IList, such as Clone results, GetUnderlyingObject returns null.
		/// </summary>
		private SAMLSubjectConfirmationInternalList m_ListObj;
		private bool readOnly;
		
		public SAMLSubjectConfirmationList() {
			m_ListObj = new SAMLSubjectConfirmationInternalList();
			m_List = m_ListObj;
			readOnly = false;
		}
		
		internal SAMLSubjectConfirmationList(System.Collections.IList list, bool readOnly) {
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}
		
		/// <summary>
		/// The int argument is ignored; it exists so this constructor differs from the IList
		/// overload.
		/// </summary>
		internal SAMLSubjectConfirmationList(SAMLSubjectConfirmationInternalList list, bool readOnly, int dummy) {
			m_ListObj = list;
			m_List = list;
			this.readOnly = readOnly;
		}
		
		internal object GetUnderlyingObject() {
			return m_ListObj;
		}
		
		public int Add(object value) {
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));
		}

		/// <summary>
		/// The lookup runs against stored Impl objects, so a wrapper is matched by the Impl it
		/// unwraps to.
		/// </summary>
		public bool Contains(object value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value) {
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
		
		object IList.this[int index] {
			get {
				return WrapHelper(m_List[index]);
			} set {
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
		/// Copying ends when the array runs out of room instead of throwing; a 2-slot array with
		/// index 0 receives just the first two elements.
		/// </summary>
		public void CopyTo(Array array, int index) {
			System.Collections.IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}
		
		/// <summary>
		/// A new wrapper is created on each read, so reading one index twice yields two distinct
		/// SAMLSubjectConfirmation objects.
		/// </summary>
		private static object Wrap(object o) {
			if (o is SAMLSubjectConfirmation)
				return o;
			return new SAMLSubjectConfirmation((SAMLSubjectConfirmationImpl) o);
		}

		private static object Unwrap(object o) {
			if (o is SAMLSubjectConfirmationImpl)
				return o;
			return (((SAMLSubjectConfirmation) o).Unwrap());
		}

		/// <summary>
		/// Both helpers return null for null, so null entries survive storage and retrieval.
		/// </summary>
		private object WrapHelper(object o) {
			if (o != null)
				return Wrap(o);
			else return null;
		}
		
		private object UnwrapHelper(object o) {
			if (o != null)
				return Unwrap(o);
			else return null;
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
		/// Each item is cloned before it is added; when this list is read-only, the first Add
		/// throws.
		/// </summary>
		public void AddRange(SAMLSubjectConfirmationList coll) {
			foreach (SAMLSubjectConfirmation item in coll)
				Add((SAMLSubjectConfirmation) item.Clone());
		}

		public void Clear() {
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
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
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		public SAMLSubjectConfirmation this[int index] {
			get {
				return (SAMLSubjectConfirmation) WrapHelper(m_List[index]);
			} set {
				if (readOnly)
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
		}
		
		/// <summary>
		/// Unwrapped clones go into a fresh ObjectList, and the copy inherits the readOnly flag of
		/// the source list.
		/// </summary>
		public object Clone() {
			ObjectList list = new ObjectList();
			for (int i = 0; i < Count; i++) {
				list.Add(UnwrapHelper(this[i].Clone()));
			}
			return new SAMLSubjectConfirmationList((IList) list, readOnly);
		}
	}
}
