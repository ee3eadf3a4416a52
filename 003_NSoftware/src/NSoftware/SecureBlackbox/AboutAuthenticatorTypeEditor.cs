/*
 * Declares an empty public class, hidden from COM, that inherits all behavior from sbx200a.
 */
using System.ComponentModel.Design;
namespace nsoftware.SecureBlackbox{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutAuthenticatorTypeEditor : sbx200a {
	}
}
