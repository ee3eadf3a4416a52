/*
 * Empty public subclass of sbx200a, marked as not visible to COM.
 */
namespace nsoftware.SecureBlackbox {
	using System.Runtime.InteropServices;

	[ComVisible(false)]
	public class AboutCryptokeystorageTypeEditor : sbx200a {
	}
}
