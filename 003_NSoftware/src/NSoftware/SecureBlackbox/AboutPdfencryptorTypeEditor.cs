/*
 * Declares a public subclass of sbx200a that adds no behavior of its own.
 */
namespace nsoftware.SecureBlackbox {
using System.Runtime.InteropServices;

/// <summary>
/// Hides this type from COM clients.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutPdfencryptorTypeEditor : sbx200a
{
	public AboutPdfencryptorTypeEditor() {}
}

}
