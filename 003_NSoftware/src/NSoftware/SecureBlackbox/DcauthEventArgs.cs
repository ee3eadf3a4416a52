/*
 * Event-argument classes for the Dcauth events. Each class carries only string, byte-array, bool,
 * int or object data in internal fields. Read-only properties report whatever the raiser stored.
 * Only SignedData, KeySecret, Password, Cancel, Allow, the SupercoreIntercept Charset and the five
 * SelectCert fields have setters, so those are the only values a handler can write. Byte-array
 * payloads are kept raw and exposed twice: once as the array itself, and once as a string that
 * sbx200e.a builds from the array and the internal Charset on every read.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;

    /// <summary>
    /// Same shape as the Cryptokeystorage version: OpId, Id and the untyped Obj are read-only, and
    /// Charset has a public getter and setter.
    /// </summary>
    public class DcauthSupercoreInterceptEventArgs : EventArgs {
		
		internal String _charset;
		internal int _opId;
		internal String _id;
		internal Object _obj;

		public int OpId {
			get { return _opId; }
		}

		public String Id {
			get { return _id; }
		}

		public Object Obj {
			get { return _obj; }
		}

		public String Charset {
			get { return _charset; }
			set { _charset = value; }
		}
	}

    /// <summary>
    /// Carries one read-only Value string. Its Charset field has no public accessor.
    /// </summary>
    public class DcauthCustomParametersReceivedEventArgs : EventArgs {
    	
    	internal String Charset;
    	internal String _Value;
    	
    	public String Value {
    		get { return _Value; }
    	}
    }

    public class DcauthErrorEventArgs : EventArgs {
    	
    	internal String Charset;
    	internal int _ErrorCode;
    	internal String _Description;
    	
    	public int ErrorCode {
    		get { return _ErrorCode; }
    	}
    	
    	public String Description {
    		get { return _Description; }
    	}
    }

    /// <summary>
    /// OperationId, HashAlgorithm, Pars and Data are read-only inputs. SignedData is the only
    /// writable member, and it stays null unless _SignedData is set.
    /// </summary>
    public class DcauthExternalSignEventArgs : EventArgs {
    	
    	internal String Charset;
    	internal String _OperationId;
    	internal String _HashAlgorithm;
    	internal String _Pars;
    	internal String _Data;
    	internal String _SignedData;
    	
    	public String OperationId {
    		get { return _OperationId; }
    	}
    	
    	public String HashAlgorithm {
    		get { return _HashAlgorithm; }
    	}
    	
    	public String Pars {
    		get { return _Pars; }
    	}
    	
    	public String Data {
    		get { return _Data; }
    	}
    	
    	public String SignedData {
    		get { return _SignedData; }
    		set { _SignedData = value; }
    	}
    }

    /// <summary>
    /// KeyId is read-only and KeySecret is writable. KeySecret starts as whatever the raiser stored
    /// in _KeySecret.
    /// </summary>
    public class DcauthKeySecretNeededEventArgs : EventArgs {
    	
    	internal String Charset;
    	internal String _KeyId;
    	internal String _KeySecret;
    	
    	public String KeyId {
    		get { return _KeyId; }
    	}
    	
    	public String KeySecret {
    		get { return _KeySecret; }
    		set { _KeySecret = value; }
    	}
    }

    public class DcauthNotificationEventArgs : EventArgs {
    	
    	internal String Charset;
    	internal String _EventID;
    	internal String _EventParam;
    	
    	public String EventID {
    		get { return _EventID; }
    	}
    	
    	public String EventParam {
    		get { return _EventParam; }
    	}
    }

    public class DcauthParameterReceivedEventArgs : EventArgs {
    	
    	internal String Charset;
    	internal String _Name;
    	internal String _Value;
    	
    	public String Name {
    		get { return _Name; }
    	}
    	
    	public String Value {
    		get { return _Value; }
    	}
    }

    /// <summary>
    /// Unlike the Cryptokeystorage PasswordNeeded args, this class also carries a read-only Id next
    /// to NeededFor.
    /// </summary>
    public class DcauthPasswordNeededEventArgs : EventArgs {
    	
    	internal String Charset;
    	internal String _NeededFor;
    	internal String _Id;
    	internal String _Password;
    	internal bool _Cancel;
    	
    	public String NeededFor {
    		get { return _NeededFor; }
    	}
    	
    	public String Id {
    		get { return _Id; }
    	}
    	
    	public String Password {
    		get { return _Password; }
    		set { _Password = value; }
    	}
    	
    	public bool Cancel {
    		get { return _Cancel; }
    		set { _Cancel = value; }
    	}
    }

    /// <summary>
    /// Every property has a setter, so a handler may overwrite any of the five strings. Nothing
    /// here validates or links them, for example Fingerprint against KeyID.
    /// </summary>
    public class DcauthSelectCertEventArgs : EventArgs {
    	
    	internal String Charset;
    	internal String _CommonName;
    	internal String _KeyID;
    	internal String _KeyUsage;
    	internal String _Fingerprint;
    	internal String _StoreType;
    	
    	public String CommonName {
    		get { return _CommonName; }
    		set { _CommonName = value; }
    	}
    	
    	public String KeyID {
    		get { return _KeyID; }
    		set { _KeyID = value; }
    	}
    	
    	public String KeyUsage {
    		get { return _KeyUsage; }
    		set { _KeyUsage = value; }
    	}
    	
    	public String Fingerprint {
    		get { return _Fingerprint; }
    		set { _Fingerprint = value; }
    	}
    	
    	public String StoreType {
    		get { return _StoreType; }
    		set { _StoreType = value; }
    	}
    }

    public class DcauthSignRequestEventArgs : EventArgs {
    	
    	internal String Charset;
    	internal byte[] _HashB;
    	internal String _Username;
    	internal bool _Allow;
    	
    	/// <summary>
    	/// Returns the stored array itself, not a copy, so a handler that changes its bytes changes
    	/// _HashB.
    	/// </summary>
    	public byte[] HashB {
    		get { return _HashB; }
    	}
    	
    	/// <summary>
    	/// Computed on each read by sbx200e.a from _HashB and the internal Charset, which has no
    	/// public accessor here. The result is not cached.
    	/// </summary>
    	public String Hash {
    		get { return sbx200e.a(_HashB, Charset); }
    	}
    	
    	public String Username {
    		get { return _Username; }
    	}
    	
    	public bool Allow {
    		get { return _Allow; }
    		set { _Allow = value; }
    	}
    }

    /// <summary>
    /// All members are read-only. Hash and Signature are derived from their byte arrays through
    /// sbx200e.a and Charset in the same way as in DcauthSignRequestEventArgs.
    /// </summary>
    public class DcauthSignRequestCompletedEventArgs : EventArgs {
    	
    	internal String Charset;
    	internal byte[] _HashB;
    	internal String _Username;
    	internal byte[] _SignatureB;
    	
    	public byte[] HashB {
    		get { return _HashB; }
    	}
    	
    	public String Hash {
    		get { return sbx200e.a(_HashB, Charset); }
    	}
    	
    	public String Username {
    		get { return _Username; }
    	}
    	
    	public byte[] SignatureB {
    		get { return _SignatureB; }
    	}
    	
    	public String Signature {
    		get { return sbx200e.a(_SignatureB, Charset); }
    	}
    }

    /// <summary>
    /// Holds no Charset. On success ErrorCode keeps its default 0 unless the raiser sets it.
    /// </summary>
    public class DcauthAsyncCompletedEventArgs : EventArgs {
    	
    	internal int _ErrorCode;
    	internal String _Description;
    	
    	public int ErrorCode {
    		get { return _ErrorCode; }
    	}
    	
    	public String Description {
    		get { return _Description; }
    	}
    }
}
