/*
 * Presents an inner IList of sbx200ig objects as a list of OfficeSignedPart objects. Incoming
 * values are unwrapped before the inner list sees them. Outgoing values from the indexers, CopyTo
 * and the enumerator are wrapped on each read, so repeated reads of one slot can return different
 * wrapper instances. A read-only flag fixed by the constructor makes each mutating member throw
 * NotSupportedException, while reads and queries go straight to the inner list.
 */
using System;
using System.Collections;

using nsoftware.SecureBlackbox;
namespace nsoftware.SecureBlackbox {
	public sealed class OfficeSignedPartList : IList, ICloneable {

		private IList m_List;
		/// <summary>
		/// Typed reference to the inner list, handed out by GetUnderlyingObject; it is null when
		/// the list was built from a plain IList, which Clone does.
		/// </summary>
		private sbx200dz m_ListObj;
		private bool readOnly;

		public OfficeSignedPartList() {
			m_ListObj = new sbx200dz();
			m_List = m_ListObj;
			readOnly = false;
		}

		internal OfficeSignedPartList(IList list, bool readOnly) {
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		internal OfficeSignedPartList(sbx200dz list, bool readOnly, int dummy) {
			m_ListObj = list;
			m_List = list;
			this.readOnly = readOnly;
		}

		internal object GetUnderlyingObject() {
			return m_ListObj;
		}

		#region IList interface wrappers (unwrap/wrap on set get)

		public int Add(object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			// A null value is stored as null; the returned index comes from the inner list.
			return m_List.Add(this.UnwrapHelper(value));
		}
			
		/// <summary>
		/// Both lookups compare unwrapped inner objects, so a different wrapper around the same
		/// inner part still matches.
		/// </summary>
		public bool Contains(object value) {
			return m_List.Contains(this.UnwrapHelper(value));

		}

		public int IndexOf(object value) {
			return m_List.IndexOf(this.UnwrapHelper(value));

		}

		public void Insert(int index, object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, this.UnwrapHelper(value));			
		}

		object IList.this[int index] {
			get {
				return  this.WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = this.UnwrapHelper(value);
			}		
		}

		public void Remove(object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Remove(this.UnwrapHelper(value));			
		}

		/// <summary>
		/// Copying ends silently when the array is full: 3 items into an array of length 2 from
		/// index 1 copies only item 0, into slot 1.
		/// </summary>
		public void CopyTo( Array array, int index ) {	
			IEnumerator i = m_List.GetEnumerator();
			while ( i.MoveNext() && index < array.Length) {
				array.SetValue(this.WrapHelper(i.Current), index++);
			}
		}

		#endregion

		#region Helper methods to wrap/unwrap incoming/outgoing objects

		/// <summary>
		/// A value of any other type fails the cast here or in Unwrap with InvalidCastException.
		/// </summary>
		static object Wrap(object o) {
			if (o is OfficeSignedPart) {
				return o;
			} else {
				return new OfficeSignedPart((sbx200ig) o);
			}
		}

		static object Unwrap(object o) {
			if (o is sbx200ig) {
				return o;
			} else {
				return ((OfficeSignedPart) o).Unwrap();
			}
		}

		private object WrapHelper(object o) {
			if (o != null) {
				return OfficeSignedPartList.Wrap(o);
			}

			return null;
		}

		private object UnwrapHelper(object o) {
			if (o != null) {
				return OfficeSignedPartList.Unwrap(o);
			}

			return null;
		}

		#endregion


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
		/// Each item is added as a clone; if this list is read-only, the first Add throws and
		/// nothing is added.
		/// </summary>
		public void AddRange(OfficeSignedPartList coll) {
			foreach (OfficeSignedPart o in coll) {
				// force cloning when adding into a new collection
				Add((OfficeSignedPart) o.Clone());
			}
		}

		public void Clear() {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Clear();
		}

		public bool IsFixedSize {
			get  {
				return m_List.IsFixedSize;
			}
		}

		public bool IsReadOnly {
			get  {
				return readOnly;
			}
		}

		public void RemoveAt(int index) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.RemoveAt(index);
		}

		public OfficeSignedPart this[int index] {
			get {
				return (OfficeSignedPart) this.WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = this.UnwrapHelper(value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return new sbx200hn(m_List.GetEnumerator(), new sbx200hm(OfficeSignedPartList.Wrap));
		}

		/// <summary>
		/// Fills a new sbx200ho with clones of the elements and keeps the read-only flag; since the
		/// IList constructor is used, the copy's GetUnderlyingObject returns null.
		/// </summary>
		public object Clone() {
			sbx200ho lst = new sbx200ho();
			for (int i = 0; i < this.Count; i++) {
				lst.Add(UnwrapHelper(this[i].Clone()));		
			}
			return new OfficeSignedPartList((IList)lst, readOnly);
		}

	}
}
