/*
 * Declares a COM-hidden class whose only member is a public parameterless constructor.
 */
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox {
	[ComVisible(false)]
	public class AboutWebsocketserverTypeEditor : sbx200a {
		public AboutWebsocketserverTypeEditor() {}
	}
}
