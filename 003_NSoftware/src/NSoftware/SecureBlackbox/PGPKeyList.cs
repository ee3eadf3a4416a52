namespace nsoftware.SecureBlackbox {
using System;
using System.Collections;

	/// <summary>
	/// A collection of PGPKey objects.
	/// </summary>
	/// <remarks><p>
	/// PGPKeyList implements IList and ICloneable. 
	/// It is enumerable and is indexable by integer indexes. 
	/// </p><p>If the collection is read-only, calling any of its 
	/// methods that modify it will result in a NotSupportedException.</p></remarks>
	public sealed class PGPKeyList : ICloneable, IList {
		/// <summary>
		/// Backing list; holds unwrapped elements, so every entry point converts with Wrap or
		/// Unwrap.
		/// </summary>
		private IList m_List;
		/// <summary>
		/// Set only when the backing list is an sbx200eo, so GetUnderlyingObject returns null for a
		/// list passed to the IList constructor.
		/// </summary>
		private sbx200eo m_ListObj;
		private bool readOnly;

		public PGPKeyList() {
			m_ListObj = new sbx200eo();
			m_List = m_ListObj;
			readOnly = false;
		}
		internal PGPKeyList(IList list, bool readOnly){
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}
		/// <summary>
		/// The unused int only tells this overload apart from the IList one, so an sbx200eo
		/// argument keeps its typed reference.
		/// </summary>
		internal PGPKeyList(sbx200eo list, bool readOnly, int dummy){
			m_ListObj = list;
			m_List = list;
			this.readOnly = readOnly; 
		}

		internal object GetUnderlyingObject() {
			return m_ListObj;
		}

		#region IList Members

		public int Add(object value) {
			if(readOnly){
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			// Null is stored as null; any other value must be a PGPKey or sbx200el or the cast in
			// Unwrap throws InvalidCastException.
			return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value) {
			if(readOnly){
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, UnwrapHelper(value));
		}

		object IList.this[int index] {
			get {
				return WrapHelper(m_List[index]);
			}
			set {
				if(readOnly){
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value) {
			if(readOnly){
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Remove(UnwrapHelper(value));
		}

		public void CopyTo(Array array, int index) {
			// Stops at the end of the array instead of throwing, so extra elements are silently
			// not copied.
			for(IEnumerator ie = m_List.GetEnumerator() ; ie.MoveNext() && index < array.Length ; ) {
				array.SetValue(WrapHelper(ie.Current), index++);
			}

		}

		/// <summary>
		/// Accepts either form, so elements already held as PGPKey are returned as is and not
		/// wrapped twice.
		/// </summary>
		private static object Wrap(object o) {
			if(o is PGPKey){
				return o;
			}
			else{
				// Each read builds a new PGPKey around the stored element, so two reads of one
				// index need not give the same instance.
				return new PGPKey(((sbx200el)o));
			}
		}

		private static object Unwrap(object o) {
			if(o is sbx200el){
				return o;
			}
			else{
				return ((PGPKey)o).Unwrap();
			}
		}

		private object WrapHelper(object o) {
			if(o != null){
				return Wrap(o);
			}
			else{
				return null;
			}
		}

		private object UnwrapHelper(object o) {
			if(o != null){
				return Unwrap(o);
			}
			else {
				return null;
			}
		}

		#endregion

		#region ICollection Members

		public int Count {
			get { return m_List.Count; }
		}

		public bool IsSynchronized {
			get { return m_List.IsSynchronized; }
		}

		public object SyncRoot {
			get { return m_List.SyncRoot; }
		}

		#endregion

		/// <summary>
		/// Appends clones of all the keys of the specified collection to the end of 
		/// the collection.
		/// </summary>
		/// <param name="coll">Collection of keys to be added to this collection</param>
		public void AddRange(PGPKeyList coll) {
			// Adds clones, not the caller's keys, so later changes to the source keys do not reach
			// this list; throws on a read-only list through Add.
			foreach(PGPKey pgpKey in coll) {
				Add((PGPKey)pgpKey.Clone());
			}
		}

		/// <summary>
		/// Removes all the keys from the collection.
		/// </summary>
		public void Clear() {
			if(readOnly){
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Clear();
		}

		/// <summary>
		/// Returns a value indicating whether the collection is fixed-size.
		/// </summary>
		/// <returns>True if the collection is fixed-size; false otherwise.</returns>
		public bool IsFixedSize {
			get {
				return m_List.IsFixedSize;
			}
		}

		/// <summary>
		/// Returns a value indicating whether the collection is read-only.
		/// </summary>
		/// <returns>True if the collection is read-only; false otherwise.</returns>
		/// <remarks>Attempts to modify a read-only collection will throw an exception.</remarks>
		public bool IsReadOnly {
			get {
				return readOnly;
			}
		}

		/// <summary>
		/// Removes the PGPKey object at the specified index.
		/// </summary>
		/// <param name="index">Zero-based numeric index of the element to remove.</param>
		public void RemoveAt(int index) {
			if(readOnly){
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.RemoveAt(index);
		}

		/// <summary>
		/// Provides direct access to the PGPKey objects in the collection.
		/// </summary>
		/// <param name="index">Zero-based numeric index of the element to access.</param>
		/// <returns>The key at the specified position.</returns>
		public PGPKey this[int index] {
			get {
				return ((PGPKey)(WrapHelper(m_List[index])));
			}
			set {
				if(readOnly){
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator() {
			// Enumeration yields PGPKey wrappers, matching the indexer; elements are wrapped
			// through Wrap directly, with no null check.
			return new sbx200hn(m_List.GetEnumerator(), new sbx200hm(PGPKeyList.Wrap));
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Creates a copy of the PGPKeyList.
		/// </summary>
		/// <returns>A new collection holding clones of the keys, with the same read-only setting.</returns>
		public object Clone() {
			// The copy lands in an sbx200ho, not an sbx200eo, so the clone's GetUnderlyingObject
			// returns null.
			sbx200ho clone = new sbx200ho();
			for (int i=0; i<Count; i++) {
				// Clones each key so the copy shares no key objects with this list.
				clone.Add(UnwrapHelper(this[i].Clone()));
			}
			return new PGPKeyList((IList)clone, readOnly);
		}

		#endregion
	}
}
