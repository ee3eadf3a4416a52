/*
 * Declares a COM-invisible class deriving from sbx200a with no members.
 */
using nsoftware.SecureBlackbox;
namespace nsoftware.SecureBlackbox {
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutOtpclientTypeEditor : sbx200a{

	}
}
