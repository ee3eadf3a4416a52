using nsoftware.SecureBlackbox;
using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>Identifies the event attributes delivered by the SupercoreIntercept event of the Pgpkeyring class.</summary>
	public class PgpkeyringSupercoreInterceptEventArgs :EventArgs {
		
	/// <summary>
	/// The SupercoreIntercept handler may overwrite Charset; the other fields are filled only by
	/// the component before the event fires.
	/// </summary>
	internal string _charset;
	public int OpId {
		get {
			return _opId;
		}
	}
	internal int _opId;
	public string Id {
		get {
			return _id;
		}
	}
	internal string _id;
	public object Obj {
		get {
			return _obj;
		}
	}
	internal object _obj;
	public string Charset {
		get {
			return _charset;
		}
		set {
			_charset = value;
		}
	}
	public PgpkeyringSupercoreInterceptEventArgs() {
		
	}
	}
}
