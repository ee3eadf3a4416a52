/*
 * ArchivedFileList is a non-generic IList of ArchivedFile objects over a backing list that holds
 * ArchivedFileCore objects. Values are unwrapped on the way in and wrapped into ArchivedFile
 * objects on the way out, through the indexers, CopyTo and enumeration. A readOnly flag makes each
 * mutating call throw NotSupportedException. The remaining types are an archive writer exception,
 * a type editor deriving from AboutTypeEditorBase, and EventArgs classes whose fields are internal
 * so code in the assembly fills them before raising events, while a few properties have setters a
 * handler can use.
 */
using System;
using System.Collections;
using System.IO;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	/// <summary>A list of ArchivedFile objects.</summary>
	public sealed class ArchivedFileList : System.ICloneable, System.Collections.IList
	{
			/// <summary>
			/// All list operations go through m_List. m_ListObj is what GetUnderlyingObject
			/// returns, and it is null when the list was built from a plain IList, as Clone does.
			/// </summary>
			private IList m_List;
			private ArchivedFileListCore m_ListObj;
			private Boolean readOnly;
	
			public ArchivedFileList()
			{
				m_ListObj = new ArchivedFileListCore();
				m_List = m_ListObj;	
				readOnly = false;
			}
	
			internal ArchivedFileList(IList list, Boolean readOnly) 
			{
				m_ListObj = null;
				m_List = list;
				this.readOnly = readOnly;
			}
	
			/// <summary>
			/// dummy is never read. The core list is stored both as the backing IList and as the
			/// object GetUnderlyingObject exposes.
			/// </summary>
			internal ArchivedFileList(ArchivedFileListCore list, Boolean readOnly, int dummy) 
			{
				m_ListObj = list;
				m_List = (IList) list;
				this.readOnly = readOnly;
			}
	
			internal Object GetUnderlyingObject() 
			{
				return m_ListObj; 
			}
		  
			public int Add(Object value)
			{
				if (readOnly)
				{
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				}
				// The backing list stores the unwrapped core object, not the ArchivedFile passed
				// in, so reading that index later returns a wrapper made by Wrap.
				return m_List.Add(UnwrapHelper(value));
			}
	
			public Boolean Contains(Object value)
			{
				// Contains and IndexOf compare unwrapped core objects, so a match depends on the
				// backing list's equality test on those objects, not on the wrapper instance.
				return m_List.Contains(UnwrapHelper(value));
			}
		
			public int IndexOf(Object value)
			{
				return m_List.IndexOf(UnwrapHelper(value));
			}
	
			public void Insert(int index, Object value)
			{
				if (readOnly)
				{
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List.Insert(index, UnwrapHelper(value));
			}
				
			Object System.Collections.IList.this[int index]
			{ 
				get 
				{ 
					return WrapHelper(m_List[index]);
				} 
				set 
				{
					if (readOnly) 
					{
						throw new System.NotSupportedException("Operation prohibited: list is read-only.");
					}
					m_List[index] = UnwrapHelper(value);
				} 
			}  
	
			public void Remove(Object value)
			{
				if (readOnly) 
				{
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				}
	
				m_List.Remove(UnwrapHelper(value));
			}
				  
			public void CopyTo(System.Array array, int index)
			{
				System.Collections.IEnumerator e = m_List.GetEnumerator();
				// Copying stops when either the source or the target array runs out, and extra
				// items are dropped without an error. For example, 5 items copied into a 4-slot
				// array at index 2 fill only slots 2 and 3.
				while (e.MoveNext() && (index < array.Length))
				{
					array.SetValue(WrapHelper(e.Current), index++);  
				}
			}
	
			// internal helpers
		
			private static object Wrap(object o)
			{
				// An ArchivedFile passes through unchanged. Any other value is cast to
				// ArchivedFileCore and wrapped, so a value of another type throws
				// InvalidCastException.
				return o is ArchivedFile ? o : new ArchivedFile((ArchivedFileCore) o);
			}
	
			private static object Unwrap(object o)
			{
				// Inverse of Wrap: core objects pass through, and an ArchivedFile yields its
				// Unwrap() result. Other types fail the cast.
				return o is ArchivedFileCore ? o : (object) ((ArchivedFile) o).Unwrap();
			}
	
			private object WrapHelper(object o)
			{
				// Null is checked here because Wrap would otherwise build an ArchivedFile around a
				// null core. With this check, null entries round-trip as null.
				return o != null ? Wrap(o) : null;
			}
		
			/// <summary>
			/// Keeps null out of Unwrap, where the ArchivedFile cast followed by the Unwrap() call
			/// would fail on null.
			/// </summary>
			private object UnwrapHelper(object o)
			{
				return o != null ? Unwrap(o) : null;
			}
			
			public int Count
			{
				get
				{
					return m_List.Count;
				}
			}
		
			public Boolean IsSynchronized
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
		
			public void AddRange(ArchivedFileList coll) 
			{ 
				// Each item is cloned before it is added, so the two lists do not share entries.
				// Because the items go through Add, a read-only target throws on the first one.
				foreach (ArchivedFile i in coll) Add((ArchivedFile) i.Clone());
			}   
			
			public void Clear() 
			{ 
				if (readOnly) 
				{
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				}
	
				m_List.Clear();
			}
		
			public Boolean IsFixedSize
			{
				get
				{
					return m_List.IsFixedSize;
				}
			}
		
			public Boolean IsReadOnly
			{
				get
				{
					// Reports only this wrapper's own flag, not the backing list's IsReadOnly.
					return readOnly;
				}
			}    
			
			public void RemoveAt(int index)
			{
				if (readOnly)
				{
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				}
	
				// Like the other mutators, this checks readOnly before touching m_List. The bounds
				// checks come from the backing list.
				this.m_List.RemoveAt(index);
			}
			
			public ArchivedFile this[int index]
			{ 
				get 
				{ 
					return (ArchivedFile) WrapHelper(m_List[index]);
				} 
				set 
				{ 
					if (readOnly) 
					{
						throw new System.NotSupportedException("Operation prohibited: list is read-only.");
					}
	
					m_List[index] = UnwrapHelper(value);
				} 
			}  
		
			
			IEnumerator IEnumerable.GetEnumerator()
			{
				// Enumeration yields ArchivedFile wrappers by handing Wrap to WrappingEnumerator
				// as its callback over the backing enumerator.
				return new WrappingEnumerator(m_List.GetEnumerator(), new WrapCallback(ArchivedFileList.Wrap));
			}
	
			public Object Clone()
			{
				CoreObjectList r = new CoreObjectList();
				// The copy holds a clone of each item in a new CoreObjectList and keeps the
				// readOnly flag. Because it is built through the IList constructor, its
				// GetUnderlyingObject returns null.
				for (int it2 = 0; it2 < this.Count; it2++) r.Add(this[it2].Clone());
				return new ArchivedFileList((IList) r, this.readOnly);
			}

	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutArchivereaderTypeEditor : AboutTypeEditorBase
	{
		public AboutArchivereaderTypeEditor() : base()
		{
		}
	}
	[System.SerializableAttribute()]
	public class SecureBlackboxArchivewriterException : SecureBlackboxException
	{
		public SecureBlackboxArchivewriterException() : base()
		{
		}

		public SecureBlackboxArchivewriterException(string msg) : base(msg)
		{
		}

		public SecureBlackboxArchivewriterException(string msg, Exception e) : base(msg, e)
		{
		}

		/// <summary>
		/// Builds the public exception from an internal CoreException.
		/// </summary>
		internal SecureBlackboxArchivewriterException(CoreException e) : base(e)
		{
		}
	}
	
	public class ArchivewriterSupercoreInterceptEventArgs : System.EventArgs
	{
		/// <summary>
		/// Only Charset has a setter, so a handler can change the charset but cannot change OpId,
		/// Id or Obj.
		/// </summary>
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;

		public int OpId
		{
			get { return _opId; }
		}

		public string Id
		{
			get { return _id; }
		}

		public object Obj
		{
			get { return _obj; }
		}

		public string Charset
		{
			get { return _charset; }
			set { _charset = value; }
		}

		public ArchivewriterSupercoreInterceptEventArgs()
		{
		}
	}

	public class ArchivewriterAfterCompressFileEventArgs : System.EventArgs
	{
		internal string Charset;
		internal string _Path;
		internal long _FileSize;
		internal int _DataSource;

		public string Path
		{
			get { return _Path; }
		}

		public long FileSize
		{
			get { return _FileSize; }
		}

		public int DataSource
		{
			get { return _DataSource; }
		}

		public ArchivewriterAfterCompressFileEventArgs()
		{
		}
	}
	
	public class ArchivewriterBeforeCompressFileEventArgs : System.EventArgs
	{
		internal string Charset;
		internal string _Path;
		internal long _FileSize;
		internal int _DataSource;

		public string Path
		{
			get { return _Path; }
		}

		public long FileSize
		{
			get { return _FileSize; }
		}

		public int DataSource
		{
			get { return _DataSource; }
		}

		public ArchivewriterBeforeCompressFileEventArgs()
		{
		}
	}
	
	public class ArchivewriterDecryptionPasswordNeededEventArgs : System.EventArgs
	{
		internal string Charset;
		internal string _PasswordTarget;
		/// <summary>
		/// Cancel is the only value a handler can write back here. PasswordTarget is read-only.
		/// </summary>
		internal bool _Cancel;

		public string PasswordTarget
		{
			get { return _PasswordTarget; }
		}

		public bool Cancel
		{
			get { return _Cancel; }
			set { _Cancel = value; }
		}

		public ArchivewriterDecryptionPasswordNeededEventArgs()
		{
		}
	}
	
	public class ArchivewriterErrorEventArgs : System.EventArgs
	{
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode
		{
			get { return _ErrorCode; }
		}

		public string Description
		{
			get { return _Description; }
		}

		public ArchivewriterErrorEventArgs()
		{
		}
	}
	
	public class ArchivewriterNotificationEventArgs : System.EventArgs
	{
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;

		public string EventID
		{
			get { return _EventID; }
		}

		public string EventParam
		{
			get { return _EventParam; }
		}

		public ArchivewriterNotificationEventArgs()
		{
		}
	}
	
	public class ArchivewriterPrepareFileEventArgs : System.EventArgs
	{
		internal string Charset;
		/// <summary>
		/// Unlike the other file events, this one lets a handler set DataSource, LocalPath and
		/// Action. Path and FileSize stay read-only.
		/// </summary>
		internal string _Path;
		internal long _FileSize;
		internal int _DataSource;
		internal string _LocalPath;
		internal int _Action;

		public string Path
		{
			get { return _Path; }
		}

		public long FileSize
		{
			get { return _FileSize; }
		}

		public int DataSource
		{
			get { return _DataSource; }
			set { _DataSource = value; }
		}

		public string LocalPath
		{
			get { return _LocalPath; }
			set { _LocalPath = value; }
		}

		public int Action
		{
			get { return _Action; }
			set { _Action = value; }
		}

		public ArchivewriterPrepareFileEventArgs()
		{
		}
	}
	
	public class ArchivewriterProgressEventArgs : System.EventArgs
	{
		internal string Charset;
		/// <summary>
		/// Processed and Total are separate from OverallProcessed and OverallTotal. Cancel is the
		/// only member a handler can write.
		/// </summary>
		internal long _Processed;
		internal long _Total;
		internal long _OverallProcessed;
		internal long _OverallTotal;
		internal bool _Cancel;

		public long Processed
		{
			get { return _Processed; }
		}

		public long Total
		{
			get { return _Total; }
		}

		public long OverallProcessed
		{
			get { return _OverallProcessed; }
		}

		public long OverallTotal
		{
			get { return _OverallTotal; }
		}

		public bool Cancel
		{
			get { return _Cancel; }
			set { _Cancel = value; }
		}

		public ArchivewriterProgressEventArgs()
		{
		}
	}
	
	public class ArchivewriterRecipientFoundEventArgs : System.EventArgs
	{
		internal string Charset;
		/// <summary>
		/// The getter returns the stored array itself, so a handler that changes its bytes changes
		/// this object's data.
		/// </summary>
		internal byte[] _PublicKeyHash;
		internal bool _CertFound;

		public byte[] PublicKeyHash
		{
			get { return _PublicKeyHash; }
		}

		public bool CertFound
		{
			get { return _CertFound; }
		}

		public ArchivewriterRecipientFoundEventArgs()
		{
		}
	}
	
	public class ArchivewriterAsyncCompletedEventArgs : System.EventArgs
	{
		/// <summary>
		/// Unlike the other event args, this class has no Charset field and carries only an error
		/// code and description.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode
		{
			get { return _ErrorCode; }
		}

		public string Description
		{
			get { return _Description; }
		}

		public ArchivewriterAsyncCompletedEventArgs()
		{
		}
	}
	
}
