/*
 * Declares an empty class, hidden from COM, that inherits all its behaviour from its base.
 */
namespace nsoftware.SecureBlackbox {
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutDtlsclientTypeEditor
	: sbx200a {
	}
}
