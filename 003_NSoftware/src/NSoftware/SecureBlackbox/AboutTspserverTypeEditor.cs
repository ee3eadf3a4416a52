/*
 * Declares a type hidden from COM that derives from sbx200a and adds only a parameterless
 * constructor.
 */
using System.Runtime.InteropServices;
using sbw200;

namespace nsoftware.SecureBlackbox {
	[ComVisible(false)]
	public class AboutTspserverTypeEditor : sbx200a {
	        public AboutTspserverTypeEditor() {
			}
	}

}
