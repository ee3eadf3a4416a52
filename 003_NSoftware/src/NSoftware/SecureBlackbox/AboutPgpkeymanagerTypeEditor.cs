/*
 * Declares a COM-invisible subclass of sbx200a that adds only an empty parameterless constructor.
 */
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox {
	[ComVisible(false)]
	public class AboutPgpkeymanagerTypeEditor : sbx200a {
		public AboutPgpkeymanagerTypeEditor() {
		}
	}
}
