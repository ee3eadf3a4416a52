/*
 * Declares an empty, non-COM-visible class that adds nothing to its base sbx200a.
 */
namespace nsoftware.SecureBlackbox {
    	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutAuthenticodesignerTypeEditor : sbx200a
	{
	}
}
