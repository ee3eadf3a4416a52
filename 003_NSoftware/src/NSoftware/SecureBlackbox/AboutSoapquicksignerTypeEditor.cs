/*
 * Declares a class hidden from COM that adds nothing to its base sbx200a.
 */
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox {
	[ComVisible(false)]
	public class AboutSoapquicksignerTypeEditor : sbx200a {
	}
}
