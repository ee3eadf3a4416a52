/*
 * Declares a class hidden from COM that derives from sbx200a and adds nothing.
 */
namespace nsoftware.SecureBlackbox  {
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutArchivewriterTypeEditor : sbx200a
	{
		public AboutArchivewriterTypeEditor()
		{
		}
	}
}
