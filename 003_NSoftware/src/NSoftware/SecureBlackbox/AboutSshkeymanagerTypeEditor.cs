/*
 * Declares a subclass of sbx200a that is hidden from COM and adds only a public parameterless
 * constructor.
 */
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using nsoftware.SecureBlackbox;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;


namespace nsoftware.SecureBlackbox { 
	[ComVisible(false)]
	public class AboutSshkeymanagerTypeEditor : sbx200a {
		public AboutSshkeymanagerTypeEditor() { }
	}
}
