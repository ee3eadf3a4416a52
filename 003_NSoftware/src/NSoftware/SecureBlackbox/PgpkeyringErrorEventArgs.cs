using nsoftware.SecureBlackbox;
using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>Identifies the event attributes delivered by the Error event of the Pgpkeyring class.</summary>
	public class PgpkeyringErrorEventArgs :EventArgs {
		
	/// <summary>
	/// Set by the component before the event fires; not exposed to handlers.
	/// </summary>
	internal string Charset;
	public int ErrorCode {
		get {
			return _ErrorCode;
		}
	}
	internal int _ErrorCode;
	public string Description {
		get {
			return _Description;
		}
	}
	internal string _Description;
	public PgpkeyringErrorEventArgs() {
		
	}
	}
}
