/*
 * Exposes a list of CRLEntryInfo objects over an inner IList that stores sbx200bc values,
 * converting elements on the way in through Unwrap and on the way out through Wrap. A readOnly
 * flag, fixed at construction, gates every mutating member. The remaining types are an exception
 * class, a type-editor class, and event-argument classes for OCSP server events. These hold
 * internal fields that code in the same assembly can fill, with public getters for the values and
 * public setters where a handler may change one.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
namespace nsoftware.SecureBlackbox {

    public sealed class CRLEntryInfoList : ICloneable, System.Collections.IList, System.Collections.ICollection {

        /// <summary>
        /// The list every operation goes through. m_ListObj refers to the same object only when the
        /// list was built from an sbx200di; otherwise it is null.
        /// </summary>
        System.Collections.IList m_List;
        sbx200di m_ListObj;
        /// <summary>
        /// Fixed once the constructor runs; each mutating member checks it before touching m_List
        /// and throws NotSupportedException when it is true.
        /// </summary>
        bool readOnly;
        /// <summary>
        /// A new list owns a fresh sbx200di, which both fields refer to, and starts writable.
        /// </summary>
        public CRLEntryInfoList() {
            this.m_ListObj = new sbx200di();
            this.m_List = m_ListObj;
            readOnly = false;
        }

        /// <summary>
        /// Wraps any IList, such as the copy built by Clone. m_ListObj stays null, so
        /// GetUnderlyingObject returns null for lists made this way.
        /// </summary>
        internal CRLEntryInfoList(System.Collections.IList list, bool readOnly) {
          	m_ListObj = null;
            m_List = list;
            this.readOnly = readOnly;
        }
        /// <summary>
        /// dummy is never read. This overload keeps the sbx200di reference in both fields, so
        /// GetUnderlyingObject can hand it back.
        /// </summary>
        internal CRLEntryInfoList(sbx200di list, bool readOnly, int dummy) {
          	m_ListObj = list;
            m_List = list;
            this.readOnly = readOnly;
        }

        /// <summary>
        /// Returns null unless the instance came from the default constructor or the sbx200di
        /// overload.
        /// </summary>
        internal object GetUnderlyingObject() {
            return this.m_ListObj;
        }

        /// <summary>
        /// The value is unwrapped before storage. Null is stored as null, and an object that is
        /// neither CRLEntryInfo nor sbx200bc fails the cast in Unwrap with InvalidCastException.
        /// </summary>
        public int Add(object value) {
      	  	if (readOnly) {
        			throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        		}
            return this.m_List.Add(UnwrapHelper(value));
        }

        /// <summary>
        /// Matching is done by the inner list on the unwrapped raw values, not on the wrapper
        /// objects passed in.
        /// </summary>
        public bool Contains(object value) {
            return this.m_List.Contains(UnwrapHelper(value));
        }

        public int IndexOf(object value) {
            return this.m_List.IndexOf(UnwrapHelper(value));
        }

        public void Insert(int index, object value) {
      	  	if (readOnly) {
        			throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        		}
            this.m_List.Insert(index, UnwrapHelper(value));
        }

        /// <summary>
        /// Each read wraps the raw element anew, so reading the same index twice can return two
        /// distinct CRLEntryInfo instances over one stored value.
        /// </summary>
        object System.Collections.IList.this[int index] {
            get {
                return WrapHelper(m_List[index]);
            }
            set {
          	  	if (readOnly) {
              	throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            	}
                this.m_List[index] = UnwrapHelper(value);
            }
        }

        public void Remove(object value) {
      	  	if (readOnly) {
        			throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        		}
            this.m_List.Remove(UnwrapHelper(value));
        }

        /// <summary>
        /// Copying stops when either the source runs out or the array is full, without throwing.
        /// For example, 5 elements, an array of length 4 and index 2 copy only the first 2
        /// elements, and the other 3 are dropped.
        /// </summary>
        public void CopyTo(System.Array array, int index) {
            System.Collections.IEnumerator Enumerator1 = this.m_List.GetEnumerator();
            while ((Enumerator1.MoveNext()) && (index < array.Length)) {
                array.SetValue(WrapHelper(Enumerator1.Current), index++);
            }
        }

		    /// <summary>
		    /// Passes a CRLEntryInfo through unchanged. Any other object is cast to sbx200bc, and
		    /// the cast throws InvalidCastException for other types.
		    /// </summary>
		    private static object Wrap(object o) {
            if (o is CRLEntryInfo) {
                return o;
            }
            return new CRLEntryInfo((sbx200bc)o);
        }

    /// <summary>
    /// Mirror of Wrap: raw sbx200bc values pass through, and anything else must be a CRLEntryInfo
    /// whose Unwrap result is returned.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is sbx200bc) {
        return o;
      }
      return ((CRLEntryInfo)o).Unwrap();
    }

        /// <summary>
        /// Null guard that lets null elements round-trip as null instead of reaching the casts in
        /// Wrap and Unwrap.
        /// </summary>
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

        public int Count {
            get { return this.m_List.Count; }
        }

        public bool IsSynchronized {
            get { return this.m_List.IsSynchronized; }
        }

        public object SyncRoot {
            get { return this.m_List.SyncRoot; }
        }

      	/// <summary>
      	/// Each element is cloned before being added, so the two lists do not share wrapper
      	/// objects. Because it goes through Add, it throws on a read-only list, and a null coll
      	/// makes the foreach throw NullReferenceException.
      	/// </summary>
      	public void AddRange(CRLEntryInfoList coll) {
      	  	foreach(CRLEntryInfo x in coll) {
        	  	this.Add(((CRLEntryInfo)x.Clone()));
          	}
      	}

      	public void Clear() {
        	if (readOnly) {
        		throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        	}
        	this.m_List.Clear();
      	}

      	public bool IsFixedSize {
      		get {
        		return this.m_List.IsFixedSize;
      		}
      	}

      	public bool IsReadOnly {
      		get {
      	    return this.readOnly;
  	  	  }
      	}

      	/// <summary>
      	/// The index is passed straight to the inner list, so its range checks apply.
      	/// </summary>
      	public void RemoveAt(int index)  {
      		if (readOnly) {
      			throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      		}
  	  	  this.m_List.RemoveAt(index);
  	  	}

      	/// <summary>
      	/// Typed counterpart of the IList indexer. Wrap returns either a CRLEntryInfo or a new one
      	/// built from the raw value, so the cast succeeds for non-null elements.
      	/// </summary>
      	public CRLEntryInfo this[int index] {
        	get{ return (CRLEntryInfo) WrapHelper(this.m_List[index]);}
        	set {
          	  	if (readOnly) {
              	throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            	}
            	this.m_List[index] = UnwrapHelper(value);
          	}
      	}

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            // The enumerator wraps each raw element on the fly through WrapHelper, so foreach yields
            // CRLEntryInfo objects even though the inner list stores sbx200bc values.
            return new sbx200hn(this.m_List.GetEnumerator(), new sbx200hm(WrapHelper));
        }

      	/// <summary>
      	/// Deep copy: every element is cloned, unwrapped and added to a new sbx200ho. The result is
      	/// built with the IList constructor, so it keeps readOnly but its GetUnderlyingObject
      	/// returns null.
      	/// </summary>
      	public object Clone() {
            sbx200ho coll = new sbx200ho();
      	    for (int i=0; i < this.Count; i++) {
      		    coll.Add(UnwrapHelper(this[i].Clone()));
      	    }
      		  return new CRLEntryInfoList(coll, this.readOnly);
        }
    }

	/// <summary>
	/// Hidden from COM. The empty constructor adds nothing, so all behavior comes from sbx200a.
	/// </summary>
	[ComVisible(false)]
	public class AboutOcspmanagerTypeEditor : sbx200a
	{
		public AboutOcspmanagerTypeEditor()
		{
		}
	}

  /// <summary>
  /// Marked Serializable. The public constructors forward message and inner exception to
  /// SecureBlackboxException, and the internal one builds from an sbx200n.
  /// </summary>
  [Serializable()]
  public class SecureBlackboxOcspserverException : SecureBlackboxException {
    public SecureBlackboxOcspserverException() : base() {}
    public SecureBlackboxOcspserverException(string msg) : base(msg) {}
    public SecureBlackboxOcspserverException(string msg, System.Exception e) : base(msg, e) {}
    internal SecureBlackboxOcspserverException(sbx200n e) : base(e) {}
  }
  
  #region OcspserverSupercoreInterceptEventArgs Class
  /// <summary>
  /// OpId, Id and Obj are read-only to handlers. Unlike the other event-argument classes, Charset
  /// here is a public read-write property rather than an internal field.
  /// </summary>
  public class OcspserverSupercoreInterceptEventArgs : EventArgs {
    internal string _charset;
    internal int _opId;
    internal string _id;
    internal Object _obj;
  
      public int OpId
      {
        get { return _opId; }
      }
      public string Id
      {
        get { return _id; }
      }
      public Object Obj
      {
        get { return _obj; }
      }
      public string Charset
      {
        get { return _charset; }
        set { _charset = value; }
      }
  }
  #endregion
  
  #region OcspserverAcceptEventArgs Class
  /// <summary>
  /// Accept is the only member a handler can change. The remote address and port are read-only.
  /// </summary>
  public class OcspserverAcceptEventArgs : EventArgs {
    /// <summary>
    /// Charset in this and the following classes is an internal field with no public accessor, so
    /// handlers cannot see it.
    /// </summary>
    internal string Charset;
    internal string _RemoteAddress;
    internal int _RemotePort;
    internal bool _Accept;
  
      public string RemoteAddress
      {
        get { return _RemoteAddress; }
      }
      public int RemotePort
      {
        get { return _RemotePort; }
      }
      public bool Accept
      {
        get { return _Accept; }
        set { _Accept = value; }
      }
  }
  #endregion
  
  #region OcspserverAuthAttemptEventArgs Class
  /// <summary>
  /// Username and Password are read-only. Allow is the one settable member.
  /// </summary>
  public class OcspserverAuthAttemptEventArgs : EventArgs {
    internal string Charset;
    internal long _ConnectionID;
    internal string _Username;
    internal string _Password;
    internal bool _Allow;
  
      public long ConnectionID
      {
        get { return _ConnectionID; }
      }
      public string Username
      {
        get { return _Username; }
      }
      public string Password
      {
        get { return _Password; }
      }
      public bool Allow
      {
        get { return _Allow; }
        set { _Allow = value; }
      }
  }
  #endregion
  
  #region OcspserverCertificateValidateEventArgs Class
  /// <summary>
  /// Accept is the only settable member, next to the read-only ConnectionID.
  /// </summary>
  public class OcspserverCertificateValidateEventArgs : EventArgs {
    internal string Charset;
    internal long _ConnectionID;
    internal bool _Accept;
  
      public long ConnectionID
      {
        get { return _ConnectionID; }
      }
      public bool Accept
      {
        get { return _Accept; }
        set { _Accept = value; }
      }
  }
  #endregion
  
  #region OcspserverConnectEventArgs Class
  public class OcspserverConnectEventArgs : EventArgs {
    internal string Charset;
    internal long _ConnectionID;
    internal string _RemoteAddress;
    internal int _RemotePort;
  
      public long ConnectionID
      {
        get { return _ConnectionID; }
      }
      public string RemoteAddress
      {
        get { return _RemoteAddress; }
      }
      public int RemotePort
      {
        get { return _RemotePort; }
      }
  }
  #endregion
  
  #region OcspserverDisconnectEventArgs Class
  public class OcspserverDisconnectEventArgs : EventArgs {
    internal string Charset;
    internal long _ConnectionID;
  
      public long ConnectionID
      {
        get { return _ConnectionID; }
      }
  }
  #endregion
  
  #region OcspserverErrorEventArgs Class
  public class OcspserverErrorEventArgs : EventArgs {
    internal string Charset;
    internal long _ConnectionId;
    internal int _ErrorCode;
    internal string _Description;
  
      public long ConnectionId
      {
        get { return _ConnectionId; }
      }
      public int ErrorCode
      {
        get { return _ErrorCode; }
      }
      public string Description
      {
        get { return _Description; }
      }
  }
  #endregion
  
  #region OcspserverExternalSignEventArgs Class
  /// <summary>
  /// The inputs are read-only, and SignedData is the only member a handler can set.
  /// </summary>
  public class OcspserverExternalSignEventArgs : EventArgs {
    internal string Charset;
    internal long _ConnectionID;
    internal string _OperationId;
    internal string _HashAlgorithm;
    internal string _Pars;
    internal string _Data;
    internal string _SignedData;
  
      public long ConnectionID
      {
        get { return _ConnectionID; }
      }
      public string OperationId
      {
        get { return _OperationId; }
      }
      public string HashAlgorithm
      {
        get { return _HashAlgorithm; }
      }
      public string Pars
      {
        get { return _Pars; }
      }
      public string Data
      {
        get { return _Data; }
      }
      public string SignedData
      {
        get { return _SignedData; }
        set { _SignedData = value; }
      }
  }
  #endregion
  
  #region OcspserverNotificationEventArgs Class
  public class OcspserverNotificationEventArgs : EventArgs {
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
  }
  #endregion
  
  #region OcspserverStatusRequestEventArgs Class
  /// <summary>
  /// The three byte-array getters return the stored arrays themselves, so changing their contents
  /// changes the stored data. CertStatus, Reason, RevocationTime, ThisUpdate and NextUpdate are
  /// settable.
  /// </summary>
  public class OcspserverStatusRequestEventArgs : EventArgs {
    internal string Charset;
    internal long _ConnectionId;
    internal string _HashAlgorithm;
    internal Byte[] _IssuerNameHash;
    internal Byte[] _IssuerKeyHash;
    internal Byte[] _CertificateSerial;
    internal int _CertStatus;
    internal int _Reason;
    internal string _RevocationTime;
    internal string _ThisUpdate;
    internal string _NextUpdate;
  
      public long ConnectionId
      {
        get { return _ConnectionId; }
      }
      public string HashAlgorithm
      {
        get { return _HashAlgorithm; }
      }
      public Byte[] IssuerNameHash
      {
        get { return _IssuerNameHash; }
      }
      public Byte[] IssuerKeyHash
      {
        get { return _IssuerKeyHash; }
      }
      public Byte[] CertificateSerial
      {
        get { return _CertificateSerial; }
      }
      public int CertStatus
      {
        get { return _CertStatus; }
        set { _CertStatus = value; }
      }
      public int Reason
      {
        get { return _Reason; }
        set { _Reason = value; }
      }
      public string RevocationTime
      {
        get { return _RevocationTime; }
        set { _RevocationTime = value; }
      }
      public string ThisUpdate
      {
        get { return _ThisUpdate; }
        set { _ThisUpdate = value; }
      }
      public string NextUpdate
      {
        get { return _NextUpdate; }
        set { _NextUpdate = value; }
      }
  }
  #endregion
  
  #region OcspserverTLSEstablishedEventArgs Class
  public class OcspserverTLSEstablishedEventArgs : EventArgs {
    internal string Charset;
    internal long _ConnectionID;
  
      public long ConnectionID
      {
        get { return _ConnectionID; }
      }
  }
  #endregion
  
  #region OcspserverTLSPSKEventArgs Class
  /// <summary>
  /// Identity is read-only. PSK and Ciphersuite are settable.
  /// </summary>
  public class OcspserverTLSPSKEventArgs : EventArgs {
    internal string Charset;
    internal long _ConnectionID;
    internal string _Identity;
    internal string _PSK;
    internal string _Ciphersuite;
  
      public long ConnectionID
      {
        get { return _ConnectionID; }
      }
      public string Identity
      {
        get { return _Identity; }
      }
      public string PSK
      {
        get { return _PSK; }
        set { _PSK = value; }
      }
      public string Ciphersuite
      {
        get { return _Ciphersuite; }
        set { _Ciphersuite = value; }
      }
  }
  #endregion
  
  #region OcspserverTLSShutdownEventArgs Class
  public class OcspserverTLSShutdownEventArgs : EventArgs {
    internal string Charset;
    internal long _ConnectionID;
  
      public long ConnectionID
      {
        get { return _ConnectionID; }
      }
  }
  #endregion
  
  #region OcspserverAsyncCompletedEventArgs Class
  /// <summary>
  /// Unlike the other event-argument classes, this one has no Charset field and holds only
  /// ErrorCode and Description.
  /// </summary>
  public class OcspserverAsyncCompletedEventArgs : EventArgs {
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
  }
  #endregion
}
