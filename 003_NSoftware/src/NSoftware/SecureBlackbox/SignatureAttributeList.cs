using System;
using System.Collections;
namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Encapsulates a collection of SignatureAttribute objects.
	/// </summary>
	public sealed class SignatureAttributeList :IList,ICloneable
	{
		/// <summary>
		/// Every operation goes through this reference, whether it holds an sbx200az or a list
		/// passed in from outside.
		/// </summary>
		private IList m_List;   /* all member methods use this reference  */

		/* reference to the "real" list if we're  storing one */
		private sbx200az m_ListObj;

		/// <summary>
		/// The flag is checked only by mutating members, and Contains, IndexOf and the getters
		/// still work when it is set.
		/// </summary>
		private bool readOnly;

		/// <summary>
		/// Initializes a new SignatureAttributeList instance.
		/// </summary>
		public SignatureAttributeList()
		{
			m_ListObj = new sbx200az();
			m_List = m_ListObj;
			this.readOnly = false;
		}

		/// <summary>
		/// Only lists built by this constructor leave GetUnderlyingObject returning null.
		/// </summary>
		internal SignatureAttributeList(IList list, bool readOnly)
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// The unused int only makes this signature differ from the IList constructor, so an
		/// sbx200az is also kept in m_ListObj.
		/// </summary>
		internal SignatureAttributeList(sbx200az list, bool readOnly, int dummy)
		{
			m_ListObj = list;
			m_List = list;
			this.readOnly = readOnly;
		}

		internal object GetUnderlyingObject()
		{
			return m_ListObj;
		}

		/// <summary>
		/// <p> Adds the specified SignatureAttribute to the end of the collection. </p>
		/// </summary>
		/// <param name="value">The SignatureAttribute value to append.</param>
		/// <returns>The index of the newly added value.</returns>
		public int Add(object value)
		{
			if(readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			} else {
				return m_List.Add(UnwrapHelper(value));
			}
		}

		/// <summary>
		/// <p> Determines whether the collection contains the specified SignatureAttribute. </p>
		/// </summary>
		/// <param name="value">The SignatureAttribute to locate.</param>
		/// <returns>Whether the collection contains the SignatureAttribute.</returns>
		public bool Contains(object value)
		{
			return m_List.Contains(UnwrapHelper(value));
		}

		/// <summary>
		/// <p> Returns the zero-based index of the first occurrence of the SignatureAttribute. </p>
		/// </summary>
		/// <param name="value">The SignatureAttribute to locate.</param>
		/// <returns>The zero-based index of the the first occurrence.</returns>
		public int IndexOf(object value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}

		/// <summary>
		/// <p> Inserts a SignatureAttribute into the collection at the specified index. </p>
		/// </summary>
		/// <remarks>
		/// <i>index</i> must be non-negative and less than or equal to <see cref="SignatureAttributeList.Count">Count</see>.
		/// In the first case, the value is inserted at the beginning of the collection; in the second, at the end.
		/// </remarks>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="value">The SignatureAttribute to insert.</param>
		public void Insert(int index, object value)
		{
			if(readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			} else {
				m_List.Insert(index, UnwrapHelper(value));
			}
		}

		/// <summary>
		/// <p> Removes the first occurrence of the specified SignatureAttribute. </p>
		/// </summary>
		/// <param name="value">The SignatureAttribute to remove.</param>
		public void Remove(object value)
		{
			if(readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			} else {
				m_List.Remove(UnwrapHelper(value));
			}
		}

		/// <summary>
		/// [please use the strongly-typed member for better performance]
		/// <p> Gets or sets the item at the specified index. </p>
		/// </summary>
		object IList.this[int index]
		{
			get
			{
				return WrapHelper(m_List[index]);
			}
			set
			{
				if(readOnly) {
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				}
				else {
					this.m_List[index] = UnwrapHelper(value);
				}
			}
		}

		/// <summary>
		/// Copies the collection to an Array.
		/// </summary>
		/// <param name="array">The Array to copy to.</param>
		/// <param name="index">The starting index.</param>
		public void CopyTo(Array array, int index) {
			IEnumerator i = m_List.GetEnumerator();
			// Copying stops silently when the array is full instead of throwing, so a short array
			// gets only the first elements that fit.
			while(i.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(i.Current), index++);
		}

		/// <summary>
		/// Items read from the inner list become SignatureAttribute again; any element that is
		/// neither type throws InvalidCastException here.
		/// </summary>
		private static object Wrap(object o) {
			if (o is SignatureAttribute) {
				return o;
			} else {
				return new SignatureAttribute( (sbx200hy) o);
			}
		}

		/// <summary>
		/// Callers may pass either the public SignatureAttribute wrapper or the inner sbx200hy
		/// object, and the inner list only ever stores the inner type.
		/// </summary>
		private static object Unwrap(object o) {
			if(o is sbx200hy) {
				return o;
			} else {
				return ((SignatureAttribute) o).Unwrap();
			}
		}

		/// <summary>
		/// A null element stays null, so null can be stored and read back without calling Wrap or
		/// Unwrap.
		/// </summary>
		private object WrapHelper(object o) {
			if(o != null) {
				return Wrap(o);
			} else {
				return null;
			}
		}

		private object UnwrapHelper(object o) {
			if(o != null) {
				return Unwrap(o);
			} else {
				return null;
			}
		}

		/// <summary>
		/// Object count.
		/// </summary>
		public int Count
		{
			get { return m_List.Count; }
		}

		/// <summary>
		/// Collection synchronization state.
		/// </summary>
		public bool IsSynchronized
		{
			get { return m_List.IsSynchronized; }
		}

		/// <summary>
		/// Collection thread synchronization object.
		/// </summary>
		public object SyncRoot
		{
			get { return m_List.SyncRoot; }
		}

		/// <summary>
		/// Adds the elements of the specified collection to the end of this collection.
		/// <p> Adds a copy of each element of the given collection as if <c>Add</c> were called repeatedly.</p>
		/// </summary>
		/// <param name="coll">The collection whose elements are added.</param>
		public void AddRange(SignatureAttributeList coll)
		{
			// Each element is cloned, so the two lists never share attribute objects, and the
			// read-only check in Add still applies.
			foreach(SignatureAttribute e1 in coll) {
				this.Add((SignatureAttribute)e1.Clone());
			}
		}

		/// <summary>
		/// Removes all elements from the collection.
		/// </summary>
		public void Clear()
		{
			if(readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			} else {
				m_List.Clear();
			}
		}

		/// <summary>
		/// Fixed size collection state.
		/// </summary>
		public bool IsFixedSize
		{
			get { return m_List.IsFixedSize; }
		}

		/// <summary>
		/// Collection read-only state.
		/// </summary>
		public bool IsReadOnly
		{
			get { return readOnly; }
		}

		/// <summary>
		/// Removes the SignatureAttribute at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		public void RemoveAt(int index)
		{
			if(readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			} else {
				m_List.RemoveAt(index);
			}
		}

		/// <summary>
		/// Gets or sets the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to get or set.</param>
		public SignatureAttribute this[int index] {
			get { return (SignatureAttribute) WrapHelper(m_List[index]); }
			set {
				if(readOnly) {
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				}
				this.m_List[index] = UnwrapHelper(value);
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// The enumerator wraps each item as it is read, so a foreach loop sees
			// SignatureAttribute objects rather than inner ones.
			return new sbx200hn(m_List.GetEnumerator(), new sbx200hm(WrapHelper));
		}

		/// <summary>
		/// this[i] returns null for a null element, so a list that holds a null will throw here.
		/// </summary>
		public object Clone() {
			// A clone is a deep copy made of cloned elements in a new sbx200ho list, and it keeps
			// this list's read-only setting.
			sbx200ho l = new sbx200ho();
			for(int i = 0; i < this.Count; ++i) {
				l.Add(UnwrapHelper(this[i].Clone()));
			}
			return new SignatureAttributeList(l, this.readOnly);
		}
	}
}
