/*
 * Presents an inner list of native sbx200fm objects as an IList of SAMLAssertionInfo wrappers.
 * Values going in are unwrapped, values coming out are wrapped on each read, and null passes
 * through both ways. Every member that changes the list checks the readOnly flag fixed at
 * construction and throws NotSupportedException when it is set, while lookups, counts and
 * enumeration go straight to the inner list. The public constructor makes a fresh sbx200iw, and
 * the internal ones adopt a list the caller supplies. Clone and AddRange copy items one by one
 * through each item's own Clone.
 */
using System;
using System.Collections;
using SBUtils;

namespace nsoftware.SecureBlackbox {
	public sealed class SAMLAssertionInfoList : ICloneable, IList {
		/// <summary>
		/// Every operation goes through m_List; m_ListObj refers to the same list only when it is
		/// an sbx200iw, and the IList constructor leaves it null.
		/// </summary>
		private IList m_List;
		private sbx200iw m_ListObj;
		private bool readOnly;

		public SAMLAssertionInfoList() {
			m_ListObj = new sbx200iw();
			m_List = m_ListObj;
			readOnly = false;
		}

		internal SAMLAssertionInfoList(IList list, bool readOnly) {
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// The int argument separates this overload from the IList one; here the typed list fills
		/// both fields, so GetUnderlyingObject returns it.
		/// </summary>
		internal SAMLAssertionInfoList(sbx200iw list, bool readOnly, int dummy) {
			m_ListObj = list;
			m_List = list;
			this.readOnly = readOnly;
		}

		internal object GetUnderlyingObject() {
			return m_ListObj;
		}

		public int Add(object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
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
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, UnwrapHelper(value));
		}

		object IList.this[int index] {
			get {
				return WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Remove(UnwrapHelper(value));
		}

		public void CopyTo(Array array, int index) {
			IEnumerator e = m_List.GetEnumerator();
			// Copying stops quietly at the array's end: with 5 items, a 3-slot array and index 1,
			// only the first two items land, in slots 1 and 2.
			while (e.MoveNext() && index < array.Length) {
 				array.SetValue(WrapHelper(e.Current), index++);
			}
		}

		/// <summary>
		/// Wrappers pass through unchanged; anything else must be an sbx200fm or the cast throws
		/// InvalidCastException, and each read of a native item makes a new wrapper.
		/// </summary>
		private static object Wrap(object o) {
			if (o is SAMLAssertionInfo) return o;
			return new SAMLAssertionInfo((sbx200fm)o);
		}

		private static object Unwrap(object o) {
			if (o is sbx200fm) return o;
			return ((SAMLAssertionInfo)o).Unwrap();
		}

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

		public int Count { get { return m_List.Count; } }
		public bool IsSynchronized { get { return m_List.IsSynchronized; } }
		public object SyncRoot { get { return m_List.SyncRoot; } }

		public void AddRange(SAMLAssertionInfoList coll) {
			// Adds a clone of each item rather than the item itself; an empty coll adds nothing,
			// and a read-only target throws at the first Add.
			foreach (SAMLAssertionInfo o in coll) {
				Add((SAMLAssertionInfo)o.Clone());
			}
		}

		public void Clear() {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Clear();
		}

		public bool IsFixedSize { get { return m_List.IsFixedSize; } }

		public bool IsReadOnly { get { return readOnly; } }

		public void RemoveAt(int index) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.RemoveAt(index);
		}

		public SAMLAssertionInfo this[int index] {
			get {
				return (SAMLAssertionInfo)WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			// Items are wrapped one at a time as the enumerator advances, with WrapHelper handed
			// over as an sbx200hm delegate.
			return new sbx200hn(m_List.GetEnumerator(), new sbx200hm(WrapHelper));
		}

		public object Clone() {
			// The copy is built in a new sbx200ho from cloned, unwrapped items and keeps the
			// readOnly flag; because it uses the IList constructor, its GetUnderlyingObject
			// returns null.
			sbx200ho newList = new sbx200ho();
			for (int i = 0; i < Count; i++) {
				newList.Add(UnwrapHelper(this[i].Clone()));
			}
			return new SAMLAssertionInfoList(newList, readOnly);
		}
		
	}
}
