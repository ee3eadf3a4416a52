/*
 * Presents a list of core signature objects as a list of ASiCSignature wrappers. Values going in
 * are unwrapped to the core form before they reach the inner list, and values coming out are
 * wrapped on each read. A readOnly flag is fixed at construction. When it is set, every mutating
 * call throws NotSupportedException, while lookups, counts and enumeration still pass through.
 */
namespace nsoftware.SecureBlackbox
{

	using System;

	public sealed class ASiCSignatureList : System.Collections.IList, ICloneable
	{


            /// <summary>
            /// Inner list that every call delegates to; it is the same object as m_ListObj unless
            /// the list was built from a plain IList.
            /// </summary>
            private System.Collections.IList m_List;
            /// <summary>
            /// Core list returned by GetUnderlyingObject; it is null when the list was built from a
            /// plain IList, as Clone does.
            /// </summary>
            private CoreASiCSignatureList m_ListObj;
            private bool readOnly;

            public ASiCSignatureList()
            {
                m_ListObj = new CoreASiCSignatureList();
                m_List = m_ListObj;
                readOnly = false;
            }

            internal ASiCSignatureList(System.Collections.IList list, bool readOnly)
            {
                m_ListObj = null;
                m_List = list;
                this.readOnly = readOnly;
            }

            /// <summary>
            /// The int is ignored; it only selects this overload, which keeps the core list so that
            /// GetUnderlyingObject can return it.
            /// </summary>
            internal ASiCSignatureList(CoreASiCSignatureList list, bool readOnly, int dummy)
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
                if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");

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
                if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");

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
                    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");

                    m_List[index] = UnwrapHelper(value);
                }
            }

            public void Remove(object value)
            {
                if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");

                m_List.Remove(UnwrapHelper(value));
            }

            /// <summary>
            /// Copies wrapped items from index onward and stops at whichever runs out first, the
            /// list or the array. For example, five items copied into a four-slot array at index 2
            /// fill slots 2 and 3 only, with no exception.
            /// </summary>
            public void CopyTo(System.Array array, int index)
            {
                System.Collections.IEnumerator enumerator = this.m_List.GetEnumerator();
                while (enumerator.MoveNext() && index < array.Length)
                    array.SetValue(WrapHelper(enumerator.Current), index++);
            }

            /// <summary>
            /// Already-wrapped values pass through; anything else must be a CoreASiCSignature or
            /// the cast throws InvalidCastException. Each call builds a new wrapper, so two reads
            /// of the same index return different objects.
            /// </summary>
            private static object Wrap(object o)
            {
                if (o is ASiCSignature) return o;
                return new ASiCSignature((CoreASiCSignature)o);
            }

            /// <summary>
            /// Mirrors Wrap: core values pass through, wrappers are converted through their Unwrap
            /// method, and other types fail the cast.
            /// </summary>
            private static object Unwrap(object o)
            {
                if (o is CoreASiCSignature) return o;
                return ((ASiCSignature)o).Unwrap();
            }

            /// <summary>
            /// Lets null elements round-trip as null instead of reaching the casts in Wrap and
            /// Unwrap.
            /// </summary>
            private object WrapHelper(object o)
            {
                if (o != null) return Wrap(o);
                else return null;
            }

            private object UnwrapHelper(object o)
            {
                if (o != null) return Unwrap(o);
                else return null;
            }

            public int Count
            {
                get
                {
                    return m_List.Count;
                }
            }

            public bool IsSynchronized
            {
                get
                {
                    return m_List.IsSynchronized;
                }
            }

            public object SyncRoot
            {
                get
                {
                    return m_List.SyncRoot;
                }
            }

            /// <summary>
            /// Adds a clone of each item rather than the item itself, so the two lists share no
            /// wrappers; on a read-only list, Add throws on the first item.
            /// </summary>
            public void AddRange(ASiCSignatureList coll)
            {
                foreach (ASiCSignature o in coll) Add((ASiCSignature) o.Clone()); 
            }

            public void Clear()
            {
                if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");

                m_List.Clear();
            }

            public bool IsFixedSize
            {
                get
                {
                    return m_List.IsFixedSize;
                }
            }

            /// <summary>
            /// Reports this wrapper's own flag, not the inner list's.
            /// </summary>
            public bool IsReadOnly
            {
                get
                {
                    return readOnly;
                }
            }

            public void RemoveAt(int index)
            {
                if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");

                m_List.RemoveAt(index);
            }

            public ASiCSignature this[int index]
            {
                get
                {
                    return (ASiCSignature) WrapHelper(m_List[index]);
                }
                set
                {
                    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");

                    m_List[index] = UnwrapHelper(value);
                }
            }

            /// <summary>
            /// Passes Wrap directly rather than WrapHelper, so nulls are not special-cased during
            /// enumeration.
            /// </summary>
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
            }

            /// <summary>
            /// Clones each item into a new ObjectList and keeps the read-only flag; because the
            /// plain-IList constructor is used, GetUnderlyingObject on the copy returns null.
            /// </summary>
            public object Clone()
            {
                ObjectList l = new ObjectList();
		for (int i = 0; i < Count; i++)
			l.Add(UnwrapHelper(this[i].Clone()));
		return new ASiCSignatureList((System.Collections.IList)l, readOnly);
            }
	}

}
