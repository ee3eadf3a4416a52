/*
 * Keeps a list of items in the akn store, exposed through IList, and wraps each operation in a
 * pair of empty virtual hooks called before and after the work so subclasses can check or react.
 * Add, Insert, the indexer setter and list copying store the result of each item's ex() call
 * rather than the item passed in. The indexer setter, RemoveAt, Clear and a shrinking Count
 * dispose the outgoing items through f7. Cloning goes through k(), which gets an empty list from
 * the subclass factory a() and fills it with c(this).
 */
using System;
using System.Collections;

public class sbx200jp : sbx200s, System.Collections.IList {
	protected internal sbx200ho akn;
	protected internal object ako;
	
	/// <summary>
	/// Disposes each sbx200hl entry and nulls its slot. The inner finally nulls the slot even when
	/// disposal throws. The outer finally empties the store whether or not the loop finished, so
	/// the store ends up empty even when an exception propagates.
	/// </summary>
	protected internal void g() {
		try {
			int last = akn.Count - 1;
			for (int index = 0; index <= last; index++) {
				if (akn[index] is sbx200hl) {
					try {
						sbx200hl item = akn[index] as sbx200hl;
						item.f7();
					} finally {
						akn[index] = null;
					}
				}
			}
		} finally {
			akn.Clear();
		}
	}
	
	/// <summary>
	/// The empty hooks below are called in before/after pairs by the public members. For example,
	/// RemoveAt calls h(int) and then g(int), Clear calls d() and then l(), and Add calls e(object)
	/// and then f(int, object).
	/// </summary>
	protected internal virtual void a(sbx200jp A_0) {
	}
	
	protected internal virtual void k(sbx200jp A_0) {
	}
	
	protected internal virtual void d() {
	}
	
	protected internal virtual void l() {
	}
	
	protected internal virtual void h() {
	}
	
	protected internal virtual void c(int A_0) {
	}
	
	protected internal virtual void d(int A_0) {
	}
	
	protected internal virtual void e(int A_0) {
	}
	
	protected internal virtual void f(int A_0) {
	}
	
	protected internal virtual void a(int A_0, object A_1) {
	}
	
	protected internal virtual void b(int A_0, object A_1) {
	}
	
	protected internal virtual void c(int A_0, object A_1) {
	}
	
	protected internal virtual void e(object A_0) {
	}
	
	protected internal virtual void f(int A_0, object A_1) {
	}
	
	protected internal virtual void a(object A_0) {
	}
	
	protected internal virtual void a(object A_0, bool A_1) {
	}
	
	protected internal virtual void b(object A_0) {
	}
	
	protected internal virtual void a(object A_0, int A_1) {
	}
	
	protected internal virtual void m(int A_0, object A_1) {
	}
	
	protected internal virtual void n(int A_0, object A_1) {
	}
	
	protected internal virtual void g(object A_0) {
	}
	
	protected internal virtual void j() {
	}
	
	protected internal virtual void h(int A_0) {
	}
	
	protected internal virtual void g(int A_0) {
	}
	
	/// <summary>
	/// Factory for an empty list of the same kind, used by k(). Here it calls sbx200jo.a() and
	/// returns null. The subclasses shown override it to return a new instance of themselves.
	/// </summary>
	public virtual sbx200jp a() {
		sbx200jp list = null;
		sbx200jo.a();
		return list;
	}
	
	/// <summary>
	/// The fresh list from a() is filled by c(this), so it holds ex() results of this list's
	/// entries.
	/// </summary>
	public virtual sbx200jp k() {
		sbx200jp list = a();
		list.c(this);
		return list;
	}
	
	/// <summary>
	/// Default item used when raising Count. It is null here, and the subclasses return a new item.
	/// </summary>
	public virtual sbx200hl b() {
		sbx200hl item = null;
		return item;
	}
	
	public int m() {
		h();
		int count = akn.Count;
		c(count);
		return count;
	}
	
	/// <summary>
	/// Resizes the list to A_0. Zero clears it, and a smaller value removes from the end through
	/// RemoveAt, disposing each dropped item. A larger value appends Add(b()). E.g. with 5 items,
	/// A_0 = 3 removes index 4 and then index 3, and A_0 = 7 appends two items. m() is re-read on
	/// each pass, so its hooks fire every time.
	/// </summary>
	public void i(int A_0) {
		sbx200jp list = this;
		d(A_0);
		if (A_0 == 0) {
			list.Clear();
		} else {
			while (A_0 < list.m()) {
				list.RemoveAt(list.m() - 1);
			}
			while (A_0 > list.m()) {
				list.Add(b());
			}
		}
		e(A_0);
	}
	
	public object j(int A_0) {
		f(A_0);
		object item = akn[A_0];
		a(A_0, item);
		return item;
	}
	
	/// <summary>
	/// The old entry is disposed and its slot nulled before the new value's ex() result is stored.
	/// A null value leaves the slot null.
	/// </summary>
	public void d(int A_0, object A_1) {
		b(A_0, A_1);
		if (akn[A_0] != null) {
			try {
				(akn[A_0] as sbx200hl).f7();
			} finally {
				akn[A_0] = null;
			}
		}
		if (A_1 != null) {
			akn[A_0] = (A_1 as sbx200hl).ex();
		}
		c(A_0, akn[A_0]);
	}
	
	public bool n() {
		return false;
	}
	
	public bool o() {
		return false;
	}
	
	public object p() {
		return ako;
	}
	
	public bool r() {
		return false;
	}
	
	/// <summary>
	/// Null is stored as is. Any other value is cast to sbx200hl, which throws for other types, and
	/// its ex() result is stored. The returned index therefore refers to that object, not to Value.
	/// </summary>
	public int Add(object Value) {
		sbx200hl item;
		int index;
		
		e(Value);
		if (Value == null) {
			index = akn.Add(Value);
		} else {
			item = ((sbx200hl) Value).ex() as sbx200hl;
			index = akn.Add(item);
		}
		f(index, akn[index]);
		return index;
	}
	
	public void Remove(object value) {
		g(value);
		akn.Remove(value);
		j();
	}
	
	public int c(object A_0) {
		return Add(A_0);
	}
	
	/// <summary>
	/// Same hooks as Add, but stores A_0 itself instead of its ex() result.
	/// </summary>
	public int d(object A_0) {
		int index;
		
		e(A_0);
		index = akn.Add(A_0);
		f(index, akn[index]);
		return index;
	}
	
	public bool Contains(object value) {
		bool found;
		
		a(value);
		found = akn.IndexOf(value) >= 0;
		a(value, found);
		return found;
	}
	
	public int IndexOf(object value) {
		int index;
		
		b(value);
		index = akn.IndexOf(value);
		a(value, index);
		return index;
	}
	
	public void Insert(int Idx, object value) {
		sbx200hl item;
		
		m(Idx, value);
		if (value == null) {
			akn.Insert(Idx, value);
		} else {
			item = (value as sbx200hl).ex() as sbx200hl;
			akn.Insert(Idx, item);
		}
		n(Idx, akn[Idx]);
	}
	
	/// <summary>
	/// The slot is nulled in finally, so no reference to the item remains even if its disposal
	/// throws.
	/// </summary>
	public void RemoveAt(int idx) {
		h(idx);
		if (akn[idx] != null) {
			try {
				(akn[idx] as sbx200hl).f7();
			} finally {
				akn[idx] = null;
			}
		}
		akn.RemoveAt(idx);
		g(idx);
	}
	
	public System.Collections.IEnumerator GetEnumerator() {
		System.Collections.IEnumerator enumerator;
		
		enumerator = akn.GetEnumerator();
		return enumerator;
	}
	
	public void CopyTo(System.Array Arr, int Idx) {
		int last;
		int index;
		last = Count - 1;
		for (index = 0; index <= last; index++) {
			Arr.SetValue(akn[index], Idx + index);
		}
	}
	
	public object this[int Index] {
		get {
			sbx200jp list = this;
			return list.j(Index);
		}
		set {
			sbx200jp list = this;
			list.d(Index, value);
		}
	}
	
	public bool IsReadOnly {
		get {
			sbx200jp list = this;
			return list.n();
		}
	}
	
	public bool IsFixedSize {
		get {
			sbx200jp list = this;
			return list.o();
		}
	}
	
	public object SyncRoot {
		get {
			sbx200jp list = this;
			return list.p();
		}
	}
	
	public bool IsSynchronized {
		get {
			sbx200jp list = this;
			return list.r();
		}
	}
	
	public int Count {
		get {
			sbx200jp list = this;
			return list.m();
		}
		set {
			sbx200jp list = this;
			list.i(value);
		}
	}
	
	public sbx200jp() {
		akn = new sbx200ho();
		ako = new object();
	}
	
	/// <summary>
	/// Runs on Dispose. Clear disposes the items first, then both fields pass through sbx200jo.a by
	/// reference and the results are written back before the base cleanup.
	/// </summary>
	public override void cj() {
		object field;
		
		Clear();
		field = akn;
		sbx200jo.a(ref field);
		akn = (sbx200ho) field;
		field = ako;
		sbx200jo.a(ref field);
		ako = (object) field;
		base.cj();
	}
	
	public void Clear() {
		sbx200jp list = this;
		d();
		list.g();
		l();
	}
	
	/// <summary>
	/// Replaces this list's contents with the ex() results of A_0's entries. Self-assignment
	/// returns early because g() would otherwise empty the source before it is read. An entry that
	/// is not an sbx200hl leads to a call to sbx200jo.b() first.
	/// </summary>
	public virtual void c(sbx200jp A_0) {
		int last;
		int index;
		sbx200hl item;
		sbx200jp list = this;
		if (A_0 == this) {
			return;
		}
		a(A_0);
		list.g();
		last = A_0.akn.Count - 1;
		for (index = 0; index <= last; index++) {
			if (!(A_0.akn[index] is sbx200hl)) {
				sbx200jo.b();
			}
			item = (A_0.akn[index] as sbx200hl).ex() as sbx200hl;
			akn.Add(item);
		}
		k(A_0);
	}
	
	public object s() {
		object copy = k();
		return copy;
	}
}
