/*
 * Exposes a list of stored sbx200ch items as a non-generic IList of MailMessage. Each write passes
 * the value through UnwrapHelper before it reaches m_List, and each read (indexers, enumerator,
 * CopyTo) wraps the stored item again through WrapHelper, so null passes through unchanged both
 * ways. The readOnly flag is set at construction and makes every mutating member throw
 * NotSupportedException, while lookups still work.
 */
using System;
using System.Collections;

namespace nsoftware.SecureBlackbox
{
	#region MailMessageList

	public sealed class MailMessageList : ICloneable, IList
	{
		IList m_List;
		/// <summary>
		/// Same object as m_List when built by the parameterless or three-argument constructor,
		/// otherwise null; GetUnderlyingObject returns it.
		/// </summary>
		sbx200h9 m_ListObj;
		bool readOnly;

		public MailMessageList() 
		{
			m_ListObj = new sbx200h9();
			m_List = m_ListObj;
			readOnly = false;
		}

		internal MailMessageList(IList list, bool readOnly) 
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// The int is unused; it only sets this overload apart from the IList one, so the typed
		/// reference is kept in m_ListObj.
		/// </summary>
		internal MailMessageList(sbx200h9 list, bool readOnly, int dummy) 
		{
			m_ListObj = list;
			m_List = list;
			this.readOnly = readOnly;
		}

		internal object GetUnderlyingObject() 
		{
			return m_ListObj;
		}

		public int Add(object value) 
		{
			if (readOnly) 
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
            		return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value) 
		{
            		return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(object value) 
		{
            		return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value) 
		{
			if (readOnly) 
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, UnwrapHelper(value));
		}

        	object System.Collections.IList.this[int index]
        	{
            		get
            		{
                		return WrapHelper(m_List[index]);
            		}

			set 
			{
				if (readOnly) 
				{	
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
        	}

		public void Remove(object value) 
		{
			if (readOnly) 
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Remove(UnwrapHelper(value));
		}

		/// <summary>
		/// Copies from position index until either the list or the array runs out, and items that
		/// do not fit are left out without an exception.
		/// </summary>
		public void CopyTo(Array array, int index) 
		{
			IEnumerator iter = m_List.GetEnumerator();
			while (iter.MoveNext() && (index < array.Length))
			{
				array.SetValue(WrapHelper(iter.Current), index++);
			}
		}

		/// <summary>
		/// Each call on a stored item builds a new wrapper, so two reads of one index give distinct
		/// objects; a value of another type throws InvalidCastException.
		/// </summary>
		private static object Wrap(object o) 
		{
			if (o is MailMessage)
				return o;

			return new MailMessage((sbx200ch)o);
		}

		private static object Unwrap(object o) 
		{
			if (o is sbx200ch)
				return o;

			return ((MailMessage)o).Unwrap();
		}

		private object WrapHelper(object o) 
		{
			if (o != null) 
			{
				return Wrap(o);
			}
			return null;
		}
		
		private object UnwrapHelper(object o) 
		{
			if (o != null) 
			{
				return Unwrap(o);
			}
			return null;
		}

		public int Count 
		{
			get {
				return m_List.Count;
			}
		}

		public bool IsSynchronized 
		{
			get {
				return m_List.IsSynchronized;
			}
		}

		public object SyncRoot
		{
			get {
				return m_List.SyncRoot;
			}
		}

		/// <summary>
		/// Each item of coll is cloned and then passed to Add, so the read-only check runs once per
		/// item: an empty coll adds nothing even to a read-only list.
		/// </summary>
		public void AddRange(MailMessageList coll)
		{
			foreach (MailMessage var in coll)
			{
				Add((MailMessage)var.Clone());
			}
		}

		public void Clear() 
		{
			if (readOnly) 
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Clear();
		}

        	public bool IsFixedSize
        	{
            		get {
                		return m_List.IsFixedSize;
            		}
        	}

        	public bool IsReadOnly
        	{
            		get {
                		return readOnly;
            		}
        	}

        	public void RemoveAt(int index)
        	{
			if (readOnly) 
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
            		m_List.RemoveAt(index);
        	}

		public MailMessage this[int index]
		{
			get {
				return (MailMessage)WrapHelper(m_List[index]);
			}

			set {
				if (readOnly) 
				{
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}


	        IEnumerator IEnumerable.GetEnumerator() 
		{
			// The enumerator goes through WrapHelper, like the indexers, so a null entry comes back
			// as null.
			return new sbx200hn(m_List.GetEnumerator(), new sbx200hm(WrapHelper));
        	}

		/// <summary>
		/// Each item is cloned, unwrapped and added to a new sbx200ho, and the copy keeps the
		/// read-only setting; because it comes from the IList constructor, its GetUnderlyingObject
		/// returns null.
		/// </summary>
		public object Clone() 
		{
			sbx200ho list = new sbx200ho();
			for (int i = 0; i < this.Count; i ++)
			{
				list.Add(UnwrapHelper(this[i].Clone()));
			}
			return new MailMessageList(list, readOnly);
		}
	}

	#endregion
}
