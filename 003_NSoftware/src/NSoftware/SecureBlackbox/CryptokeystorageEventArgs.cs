/*
 * Event-argument classes that the Cryptokeystorage component fills in and passes to its handlers.
 * The data fields are internal, so only code in this assembly sets them, and handlers see
 * read-only properties. The settable properties are the ones a handler can answer through. For
 * PasswordNeeded, the component copies Password and Cancel back into its one-element arrays after
 * the handler runs.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;

    /// <summary>
    /// Charset is the only field here with a public setter. FireSupercoreIntercept sets it from
    /// obj.ar() before the handler runs.
    /// </summary>
    public class CryptokeystorageSupercoreInterceptEventArgs : EventArgs {
		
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

    public class CryptokeystorageErrorEventArgs : EventArgs {
    	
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

    public class CryptokeystorageNotificationEventArgs : EventArgs {
    	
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

    public class CryptokeystoragePasswordNeededEventArgs : EventArgs {
    	
    	internal String Charset;
    	internal String _NeededFor;
    	internal String _Password;
    	internal bool _Cancel;
    	
    	public String NeededFor {
    		get { return _NeededFor; }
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
    /// Nothing is assigned on success, so ErrorCode stays 0 and Description stays null. A caught
    /// sbx200n fills both from its a() and b().
    /// </summary>
    public class CryptokeystorageAsyncCompletedEventArgs : EventArgs {
    	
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
