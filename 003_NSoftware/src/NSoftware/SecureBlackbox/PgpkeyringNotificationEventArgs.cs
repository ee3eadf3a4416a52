using nsoftware.SecureBlackbox;
using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>Identifies the event attributes delivered by the Notification event of the Pgpkeyring class.</summary>
	public class PgpkeyringNotificationEventArgs :EventArgs {
		
	/// <summary>
	/// Set by the component before the event fires; not exposed to handlers.
	/// </summary>
	internal string Charset;
	public string EventID {
		get {
			return _EventID;
		}
	}
	internal string _EventID;
	public string EventParam {
		get {
			return _EventParam;
		}
	}
	internal string _EventParam;
	public PgpkeyringNotificationEventArgs() {
		
	}
	}
}
