/*
 * Six sealed list classes give the public item types (ExternalCrypto, ProxySettings,
 * SocketSettings, TLSSettings, TimestampInfo, AuthInfo) an IList view over an inner list that
 * stores the matching sbx200 objects. Values passed in are unwrapped to the inner object before
 * they reach the inner list. Values read out, by indexer, CopyTo or enumeration, are wrapped
 * again. Each class has its own read-only flag, and every mutating member checks it before
 * touching the inner list. Clone builds a deep copy in a fresh sbx200ho list, which is not tied to
 * the source's inner object.
 */
using System;
using System.Collections;

namespace nsoftware.SecureBlackbox
{
	#region ExternalCryptoList

	/// <summary>
	/// Holds no items of its own: every call is passed on to m_List, with values converted between
	/// ExternalCrypto and sbx200ab on the way in and out.
	/// </summary>
	public sealed class ExternalCryptoList : ICloneable, IList
	{
		/// <summary>
		/// Target of every list operation; it is the same reference as m_ListObj unless the IList
		/// constructor was used.
		/// </summary>
		IList m_List;
		/// <summary>
		/// Typed handle on the inner list that GetUnderlyingObject returns; it stays null for lists
		/// built from a plain IList, such as clones.
		/// </summary>
		sbx200hr m_ListObj;
		/// <summary>
		/// Set only in the constructors, so a list cannot change between read-only and writable
		/// once built.
		/// </summary>
		bool readOnly;

		/// <summary>
		/// Creates its own empty sbx200hr and stores it in both fields, so GetUnderlyingObject
		/// returns it and it sees every edit.
		/// </summary>
		public ExternalCryptoList()
		{
			m_ListObj = new sbx200hr();
			m_List = m_ListObj;
			readOnly = false;
		}

		/// <summary>
		/// Wraps any IList without keeping a typed handle, so GetUnderlyingObject returns null for
		/// lists made this way.
		/// </summary>
		internal ExternalCryptoList(IList list, bool readOnly)
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// Keeps the passed sbx200hr in both fields, so edits through this wrapper are made on that
		/// same object and GetUnderlyingObject hands it back.
		/// </summary>
		internal ExternalCryptoList(sbx200hr list, bool readOnly, int dummy)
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
		/// The index returned is the inner list's. On a read-only list the exception is thrown
		/// before anything is unwrapped or added.
		/// </summary>
		public int Add(object value)
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));
		}

		/// <summary>
		/// Compares by the unwrapped inner object, so a wrapper read from the indexer matches the
		/// item it came from even though it is a new instance. Works on read-only lists too.
		/// </summary>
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
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		/// <summary>
		/// Explicit IList indexer, used when the list is handled as a plain IList; it applies the
		/// same wrap, unwrap and read-only rules as the typed indexer.
		/// </summary>
		object IList.this[int index] {
			get { return WrapHelper(m_List[index]); }
			set {
				if (readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value)
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

		/// <summary>
		/// Copies wrapped items from the start of the list into array from index onward and stops
		/// when index reaches array.Length. With four items, a three-slot array and index 1, items
		/// 0 and 1 land in slots 1 and 2, and items 2 and 3 are not copied.
		/// </summary>
		public void CopyTo(System.Array array, int index)
		{
			IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}

		/// <summary>
		/// An ExternalCrypto passes through unchanged. Any other value is cast to sbx200ab, which
		/// throws InvalidCastException for other types, and gets a new wrapper each call.
		/// </summary>
		private static object Wrap(object o)
		{
			if (o is ExternalCrypto)
				return o;
			return new ExternalCrypto((sbx200ab)o);
		}

		/// <summary>
		/// Reverse of Wrap: inner objects pass through and an ExternalCrypto yields its inner
		/// object. Any other type throws InvalidCastException, so Add or Contains given a foreign
		/// object fail that way.
		/// </summary>
		private static object Unwrap(object o)
		{
			if (o is sbx200ab)
				return o;
			return ((ExternalCrypto)o).Unwrap();
		}

		/// <summary>
		/// Lets null be stored and read back as null instead of reaching the casts in Wrap.
		/// </summary>
		private object WrapHelper(object o)
		{
			if (o != null)
				return Wrap(o);
			return null;
		}

		private object UnwrapHelper(object o)
		{
			if (o != null)
				return Unwrap(o);
			return null;
		}

		public int Count { get { return m_List.Count; } }

		public bool IsSynchronized { get { return m_List.IsSynchronized; } }

		public object SyncRoot { get { return m_List.SyncRoot; } }

		/// <summary>
		/// Each item of coll is read through its enumerator, cloned and then added, so the two
		/// lists share no item objects. On a read-only target the first Add throws.
		/// </summary>
		public void AddRange(ExternalCryptoList coll)
		{
			foreach (ExternalCrypto item in coll)
				Add((ExternalCrypto)item.Clone());
		}

		public void Clear()
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		public bool IsFixedSize { get { return m_List.IsFixedSize; } }

		/// <summary>
		/// Reports this wrapper's own flag, not the inner list's IsReadOnly.
		/// </summary>
		public bool IsReadOnly { get { return readOnly; } }

		public void RemoveAt(int index)
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		/// <summary>
		/// Each get builds a new ExternalCrypto around the stored sbx200ab, so two reads of one
		/// index give different instances over the same inner object. Compare them with Contains or
		/// IndexOf, not by reference.
		/// </summary>
		public ExternalCrypto this[int index] {
			get { return (ExternalCrypto) WrapHelper(m_List[index]); }
			set {
				if (readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		/// <summary>
		/// Gives sbx200hn the inner enumerator together with Wrap, so foreach over the list yields
		/// ExternalCrypto values, as AddRange needs.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			sbx200hn items = new sbx200hn(m_List.GetEnumerator(), new sbx200hm(ExternalCryptoList.Wrap));
			return items;
		}

		/// <summary>
		/// This is a deep copy: each item is cloned and the read-only flag is kept. The new list
		/// holds the inner items in a plain list, so its GetUnderlyingObject returns null, and edits to it
		/// never reach this list's inner object.
		/// </summary>
		public object Clone()
		{
			sbx200ho list =  new sbx200ho();
			for (int i = 0; i < Count; i++)
				list.Add(UnwrapHelper(this[i].Clone()));

			return new ExternalCryptoList((IList)list, readOnly);
		}
	}
	#endregion

	#region ProxySettingsList

	/// <summary>
	/// Same pattern as ExternalCryptoList: ProxySettings outside, sbx200ae inside, with one
	/// read-only flag checked by each mutating member.
	/// </summary>
	public sealed class ProxySettingsList : ICloneable, IList
	{
		IList m_List;
		sbx200hs m_ListObj;
		bool readOnly;

		public ProxySettingsList()
		{
			m_ListObj = new sbx200hs();
			m_List = m_ListObj;
			readOnly = false;
		}

		internal ProxySettingsList(IList list, bool readOnly)
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// Keeps the given sbx200hs in both fields, so GetUnderlyingObject returns it and every
		/// edit here lands on it.
		/// </summary>
		internal ProxySettingsList(sbx200hs list, bool readOnly, int dummy)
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
				throw new NotSupportedException("Operation prohibited: list is read-only.");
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
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		object IList.this[int index] {
			get { return WrapHelper(m_List[index]); }
			set {
				if (readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value)
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

		/// <summary>
		/// Stops at the end of array rather than throwing, so a destination that is too short gets
		/// only as many items as fit.
		/// </summary>
		public void CopyTo(System.Array array, int index)
		{
			IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}

		/// <summary>
		/// Any stored value that is not a ProxySettings is cast to sbx200ae and wrapped afresh on
		/// each read.
		/// </summary>
		private static object Wrap(object o)
		{
			if (o is ProxySettings)
				return o;
			return new ProxySettings((sbx200ae)o);
		}

		private static object Unwrap(object o)
		{
			if (o is sbx200ae)
				return o;
			return ((ProxySettings)o).Unwrap();
		}

		private object WrapHelper(object o)
		{
			if (o != null)
				return Wrap(o);
			return null;
		}

		private object UnwrapHelper(object o)
		{
			if (o != null)
				return Unwrap(o);
			return null;
		}

		public int Count { get { return m_List.Count; } }

		public bool IsSynchronized { get { return m_List.IsSynchronized; } }

		public object SyncRoot { get { return m_List.SyncRoot; } }

		/// <summary>
		/// The cloned items are added, so editing a ProxySettings in the source list afterwards
		/// does not change this one.
		/// </summary>
		public void AddRange(ProxySettingsList coll)
		{
			foreach (ProxySettings item in coll)
				Add((ProxySettings)item.Clone());
		}

		public void Clear()
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		public bool IsFixedSize { get { return m_List.IsFixedSize; } }

		public bool IsReadOnly { get { return readOnly; } }

		public void RemoveAt(int index)
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		public ProxySettings this[int index] {
			get { return (ProxySettings) WrapHelper(m_List[index]); }
			set {
				if (readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			sbx200hn items = new sbx200hn(m_List.GetEnumerator(), new sbx200hm(ProxySettingsList.Wrap));
			return items;
		}

		/// <summary>
		/// Goes through the typed indexer, so each stored item is wrapped, cloned and unwrapped
		/// before it enters the new sbx200ho. A null item would throw at Clone here.
		/// </summary>
		public object Clone()
		{
			sbx200ho list =  new sbx200ho();
			for (int i = 0; i < Count; i++)
				list.Add(UnwrapHelper(this[i].Clone()));

			return new ProxySettingsList((IList)list, readOnly);
		}
	}
	#endregion

	#region SocketSettingsList

	/// <summary>
	/// Same pattern as the other lists: SocketSettings outside, sbx200af inside.
	/// </summary>
	public sealed class SocketSettingsList : ICloneable, IList
	{
		IList m_List;
		sbx200ht m_ListObj;
		bool readOnly;

		public SocketSettingsList()
		{
			m_ListObj = new sbx200ht();
			m_List = m_ListObj;
			readOnly = false;
		}

		/// <summary>
		/// The result is not tied to an sbx200ht, so GetUnderlyingObject returns null for it.
		/// </summary>
		internal SocketSettingsList(IList list, bool readOnly)
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		internal SocketSettingsList(sbx200ht list, bool readOnly, int dummy)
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
				throw new NotSupportedException("Operation prohibited: list is read-only.");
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
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		object IList.this[int index] {
			get { return WrapHelper(m_List[index]); }
			set {
				if (readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		/// <summary>
		/// Matches by the unwrapped sbx200af, so a wrapper read from this list removes the item it
		/// came from.
		/// </summary>
		public void Remove(object value)
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

		public void CopyTo(System.Array array, int index)
		{
			IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}

		private static object Wrap(object o)
		{
			if (o is SocketSettings)
				return o;
			return new SocketSettings((sbx200af)o);
		}

		/// <summary>
		/// Accepts an inner sbx200af or a SocketSettings; any other type throws
		/// InvalidCastException.
		/// </summary>
		private static object Unwrap(object o)
		{
			if (o is sbx200af)
				return o;
			return ((SocketSettings)o).Unwrap();
		}

		private object WrapHelper(object o)
		{
			if (o != null)
				return Wrap(o);
			return null;
		}

		private object UnwrapHelper(object o)
		{
			if (o != null)
				return Unwrap(o);
			return null;
		}

		public int Count { get { return m_List.Count; } }

		public bool IsSynchronized { get { return m_List.IsSynchronized; } }

		public object SyncRoot { get { return m_List.SyncRoot; } }

		public void AddRange(SocketSettingsList coll)
		{
			foreach (SocketSettings item in coll)
				Add((SocketSettings)item.Clone());
		}

		public void Clear()
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		public bool IsFixedSize { get { return m_List.IsFixedSize; } }

		public bool IsReadOnly { get { return readOnly; } }

		public void RemoveAt(int index)
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		/// <summary>
		/// Each read returns a new SocketSettings over the same sbx200af, so changes made through
		/// it reach the stored object.
		/// </summary>
		public SocketSettings this[int index] {
			get { return (SocketSettings) WrapHelper(m_List[index]); }
			set {
				if (readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			sbx200hn items = new sbx200hn(m_List.GetEnumerator(), new sbx200hm(SocketSettingsList.Wrap));
			return items;
		}

		/// <summary>
		/// The copy is made with the source's read-only flag and on a fresh sbx200ho, so it does
		/// not share items with this list.
		/// </summary>
		public object Clone()
		{
			sbx200ho list =  new sbx200ho();
			for (int i = 0; i < Count; i++)
				list.Add(UnwrapHelper(this[i].Clone()));

			return new SocketSettingsList((IList)list, readOnly);
		}
	}
	#endregion

	#region TLSSettingsList

	/// <summary>
	/// Same pattern as the other lists: TLSSettings outside, sbx200ag inside.
	/// </summary>
	public sealed class TLSSettingsList : ICloneable, IList
	{
		IList m_List;
		sbx200hu m_ListObj;
		bool readOnly;

		public TLSSettingsList()
		{
			// This list makes and owns its sbx200hu, which GetUnderlyingObject hands out.
			m_ListObj = new sbx200hu();
			m_List = m_ListObj;
			readOnly = false;
		}

		internal TLSSettingsList(IList list, bool readOnly)
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		internal TLSSettingsList(sbx200hu list, bool readOnly, int dummy)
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
				throw new NotSupportedException("Operation prohibited: list is read-only.");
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

		/// <summary>
		/// Index rules come from the inner list, and so does the exception for an out-of-range
		/// index. The read-only check comes first.
		/// </summary>
		public void Insert(int index, object value)
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		object IList.this[int index] {
			get { return WrapHelper(m_List[index]); }
			set {
				if (readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value)
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

		public void CopyTo(System.Array array, int index)
		{
			IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}

		/// <summary>
		/// A TLSSettings already stored in the inner list is returned as is; only sbx200ag values
		/// get a new wrapper.
		/// </summary>
		private static object Wrap(object o)
		{
			if (o is TLSSettings)
				return o;
			return new TLSSettings((sbx200ag)o);
		}

		private static object Unwrap(object o)
		{
			if (o is sbx200ag)
				return o;
			return ((TLSSettings)o).Unwrap();
		}

		private object WrapHelper(object o)
		{
			if (o != null)
				return Wrap(o);
			return null;
		}

		private object UnwrapHelper(object o)
		{
			if (o != null)
				return Unwrap(o);
			return null;
		}

		public int Count { get { return m_List.Count; } }

		public bool IsSynchronized { get { return m_List.IsSynchronized; } }

		public object SyncRoot { get { return m_List.SyncRoot; } }

		public void AddRange(TLSSettingsList coll)
		{
			foreach (TLSSettings item in coll)
				Add((TLSSettings)item.Clone());
		}

		public void Clear()
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		/// <summary>
		/// Reported by the inner list, apart from the read-only flag, which only governs this
		/// wrapper.
		/// </summary>
		public bool IsFixedSize { get { return m_List.IsFixedSize; } }

		public bool IsReadOnly { get { return readOnly; } }

		public void RemoveAt(int index)
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		public TLSSettings this[int index] {
			get { return (TLSSettings) WrapHelper(m_List[index]); }
			set {
				if (readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		/// <summary>
		/// Items are wrapped lazily by Wrap as sbx200hn walks the inner enumerator.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			sbx200hn items = new sbx200hn(m_List.GetEnumerator(), new sbx200hm(TLSSettingsList.Wrap));
			return items;
		}

		public object Clone()
		{
			sbx200ho list =  new sbx200ho();
			for (int i = 0; i < Count; i++)
				list.Add(UnwrapHelper(this[i].Clone()));

			return new TLSSettingsList((IList)list, readOnly);
		}
	}
	#endregion

	#region TimestampInfoList

	/// <summary>
	/// Same pattern as the other lists: TimestampInfo outside, sbx200al inside.
	/// </summary>
	public sealed class TimestampInfoList : ICloneable, IList
	{
		IList m_List;
		sbx200hv m_ListObj;
		bool readOnly;

		public TimestampInfoList()
		{
			m_ListObj = new sbx200hv();
			m_List = m_ListObj;
			readOnly = false;
		}

		internal TimestampInfoList(IList list, bool readOnly)
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// Edits made through this wrapper change the given sbx200hv directly.
		/// </summary>
		internal TimestampInfoList(sbx200hv list, bool readOnly, int dummy)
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
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value)
		{
			return m_List.Contains(UnwrapHelper(value));
		}

		/// <summary>
		/// Finds the position by the unwrapped sbx200al, so it works with a wrapper freshly read
		/// from the indexer.
		/// </summary>
		public int IndexOf(object value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value)
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		object IList.this[int index] {
			get { return WrapHelper(m_List[index]); }
			set {
				if (readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value)
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

		public void CopyTo(System.Array array, int index)
		{
			IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}

		/// <summary>
		/// Casts to sbx200al, so a stored value of any other type makes reads throw
		/// InvalidCastException.
		/// </summary>
		private static object Wrap(object o)
		{
			if (o is TimestampInfo)
				return o;
			return new TimestampInfo((sbx200al)o);
		}

		private static object Unwrap(object o)
		{
			if (o is sbx200al)
				return o;
			return ((TimestampInfo)o).Unwrap();
		}

		private object WrapHelper(object o)
		{
			if (o != null)
				return Wrap(o);
			return null;
		}

		private object UnwrapHelper(object o)
		{
			if (o != null)
				return Unwrap(o);
			return null;
		}

		public int Count { get { return m_List.Count; } }

		public bool IsSynchronized { get { return m_List.IsSynchronized; } }

		public object SyncRoot { get { return m_List.SyncRoot; } }

		/// <summary>
		/// Reading coll through foreach wraps each item first, so Clone is called on the
		/// TimestampInfo wrapper.
		/// </summary>
		public void AddRange(TimestampInfoList coll)
		{
			foreach (TimestampInfo item in coll)
				Add((TimestampInfo)item.Clone());
		}

		public void Clear()
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		public bool IsFixedSize { get { return m_List.IsFixedSize; } }

		public bool IsReadOnly { get { return readOnly; } }

		public void RemoveAt(int index)
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		public TimestampInfo this[int index] {
			get { return (TimestampInfo) WrapHelper(m_List[index]); }
			set {
				if (readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			sbx200hn items = new sbx200hn(m_List.GetEnumerator(), new sbx200hm(TimestampInfoList.Wrap));
			return items;
		}

		/// <summary>
		/// Builds a deep copy on a new sbx200ho list. A read-only source gives a read-only copy.
		/// </summary>
		public object Clone()
		{
			sbx200ho list =  new sbx200ho();
			for (int i = 0; i < Count; i++)
				list.Add(UnwrapHelper(this[i].Clone()));

			return new TimestampInfoList((IList)list, readOnly);
		}
	}
	#endregion

	#region AuthInfoList

	/// <summary>
	/// Same pattern as the other lists: AuthInfo outside, sbx200ao inside.
	/// </summary>
	public sealed class AuthInfoList : ICloneable, IList
	{
		IList m_List;
		sbx200hw m_ListObj;
		bool readOnly;

		public AuthInfoList()
		{
			m_ListObj = new sbx200hw();
			m_List = m_ListObj;
			readOnly = false;
		}

		/// <summary>
		/// Only the flag passed here controls writes; whether the given list is itself read-only is
		/// not checked.
		/// </summary>
		internal AuthInfoList(IList list, bool readOnly)
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		internal AuthInfoList(sbx200hw list, bool readOnly, int dummy)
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
				throw new NotSupportedException("Operation prohibited: list is read-only.");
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
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		object IList.this[int index] {
			get { return WrapHelper(m_List[index]); }
			set {
				if (readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		/// <summary>
		/// Matches by the unwrapped sbx200ao; a value not found leaves the list unchanged.
		/// </summary>
		public void Remove(object value)
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

		public void CopyTo(System.Array array, int index)
		{
			IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}

		private static object Wrap(object o)
		{
			if (o is AuthInfo)
				return o;
			return new AuthInfo((sbx200ao)o);
		}

		/// <summary>
		/// Inner sbx200ao objects pass through; an AuthInfo gives up its wrapped object.
		/// </summary>
		private static object Unwrap(object o)
		{
			if (o is sbx200ao)
				return o;
			return ((AuthInfo)o).Unwrap();
		}

		private object WrapHelper(object o)
		{
			if (o != null)
				return Wrap(o);
			return null;
		}

		private object UnwrapHelper(object o)
		{
			if (o != null)
				return Unwrap(o);
			return null;
		}

		public int Count { get { return m_List.Count; } }

		public bool IsSynchronized { get { return m_List.IsSynchronized; } }

		public object SyncRoot { get { return m_List.SyncRoot; } }

		public void AddRange(AuthInfoList coll)
		{
			foreach (AuthInfo item in coll)
				Add((AuthInfo)item.Clone());
		}

		public void Clear()
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		public bool IsFixedSize { get { return m_List.IsFixedSize; } }

		public bool IsReadOnly { get { return readOnly; } }

		public void RemoveAt(int index)
		{
			if (readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		/// <summary>
		/// The setter stores the unwrapped sbx200ao, or null for a null value, after the read-only
		/// check.
		/// </summary>
		public AuthInfo this[int index] {
			get { return (AuthInfo) WrapHelper(m_List[index]); }
			set {
				if (readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			sbx200hn items = new sbx200hn(m_List.GetEnumerator(), new sbx200hm(AuthInfoList.Wrap));
			return items;
		}

		/// <summary>
		/// Each item is cloned before it goes into the new sbx200ho, so the copy shares no items
		/// with this list.
		/// </summary>
		public object Clone()
		{
			sbx200ho list =  new sbx200ho();
			for (int i = 0; i < Count; i++)
				list.Add(UnwrapHelper(this[i].Clone()));

			return new AuthInfoList((IList)list, readOnly);
		}
	}
	#endregion


}
