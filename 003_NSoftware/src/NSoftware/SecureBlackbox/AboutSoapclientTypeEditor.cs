/*
 * Declares a public editor class, hidden from COM, whose behaviour comes entirely from sbx200a.
 */
namespace nsoftware.SecureBlackbox {
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutSoapclientTypeEditor: sbx200a
	{}
}
