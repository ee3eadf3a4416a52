/*
 * Wraps an IList of sbx200bw entries so that callers see FTPListEntry values: UnwrapHelper
 * converts each value on the way in and WrapHelper on the way out, with null passed through
 * unchanged both ways. A readOnly flag set when the list is built blocks Add, Insert, Remove,
 * RemoveAt, Clear and both indexer setters with NotSupportedException.
 */
using System;
using System.Collections;

namespace nsoftware.SecureBlackbox
{
	public sealed class FTPListEntryList : ICloneable, IList
	{
		private IList m_List;
		private sbx200h2 m_ListObj;
		private bool readOnly;
		public FTPListEntryList()
		{
			m_ListObj = new sbx200h2();
			m_List = m_ListObj;
			readOnly = false;
		}

		internal FTPListEntryList(IList list, bool readOnly)
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// The unused int only separates this overload from the IList one; this one also records
		/// the object so GetUnderlyingObject can return it.
		/// </summary>
		internal FTPListEntryList(sbx200h2 list, bool readOnly, int dummy)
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
			if (this.readOnly)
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
			if (this.readOnly)
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
	        m_List.Insert(index, UnwrapHelper(value));
	    }
		/// <summary>
		/// Explicit IList indexer: it gets and sets object values but converts them the same way as
		/// the typed FTPListEntry indexer below, and its setter honours readOnly.
		/// </summary>
		object IList.this[int index]
		{
			get { return WrapHelper(m_List[index]); }
			set
			{
				if (this.readOnly)
				{
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}

	    public void Remove(object value)
		{
			if (this.readOnly)
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
	        m_List.Remove(UnwrapHelper(value));
	    }

	    public void CopyTo(Array array, int index)
	    {
	        IEnumerator iter = m_List.GetEnumerator();
	        while (iter.MoveNext() && index < array.Length)
	            array.SetValue(WrapHelper(iter.Current), index++);
	    }

	    /// <summary>
	    /// An FTPListEntry passes through untouched; otherwise the value must be a sbx200bw, which
	    /// gets a new FTPListEntry on each call.
	    /// </summary>
	    private static object Wrap(object o)
		{
			if (o is FTPListEntry)
			{
				return o;
			}

			return new FTPListEntry((sbx200bw)o);
		}

		/// <summary>
		/// Inverse of Wrap: sbx200bw is returned as is, FTPListEntry gives its Unwrap result, and
		/// anything else throws InvalidCastException.
		/// </summary>
		private static object Unwrap(object o)
		{
			if (o is sbx200bw)
			{
				return o;
			}

			FTPListEntry tmp = (FTPListEntry)o;
			return tmp.Unwrap();
		}

		/// <summary>
		/// Checking null here lets null entries be stored and read back as null instead of failing
		/// the casts in Wrap and Unwrap.
		/// </summary>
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
	        get { return m_List.Count; }
	    }
	    public bool IsSynchronized{
			get { return m_List.IsSynchronized; }
		}
		public object SyncRoot
		{
			get { return m_List.SyncRoot; }
		}

		public void AddRange(FTPListEntryList coll)
		{
			foreach (FTPListEntry rec in coll)
			{
				this.Add((FTPListEntry)rec.Clone());
			}
        
		}

	
		/// <summary>
		/// Throws before touching the inner list, so a read-only list keeps every entry.
		/// </summary>
		public void Clear()
		{
			if (this.readOnly)
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Clear();
		}
		
	    public bool IsFixedSize{
			get { return m_List.IsFixedSize; }
		}
		public bool IsReadOnly	{
			get { return readOnly; }
		}

		public void RemoveAt(int index)
		{
			if (this.readOnly)
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.RemoveAt(index);
		}

		public FTPListEntry this[int index]
		{
			get { return (FTPListEntry)this.WrapHelper(m_List[index]); }
			set
			{
				if (this.readOnly)
				{
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}

		/// <summary>
		/// Enumeration goes through sbx200hn, built from the inner enumerator and a sbx200hm
		/// delegate bound to WrapHelper; foreach, including the one in AddRange, relies on this
		/// path.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return new sbx200hn(m_List.GetEnumerator(), new sbx200hm(WrapHelper));
		}

	    public object Clone()
	    {
	        sbx200ho coll = new sbx200ho();
	        for (int i = 0; i < this.Count; i++)
	        {
	            coll.Add(UnwrapHelper(this[i].Clone()));
	        }

	        return new FTPListEntryList((IList)coll, readOnly);
	    }
	}

}
