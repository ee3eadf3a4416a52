/*
 * Type editor class that adds nothing to AboutTypeEditorBase and is hidden from COM.
 */
namespace nsoftware.SecureBlackbox {
	[System.Runtime.InteropServices.ComVisible(false)]

	public class AboutImapclientTypeEditor: AboutTypeEditorBase {
		public AboutImapclientTypeEditor() : base() {}
	}
}
