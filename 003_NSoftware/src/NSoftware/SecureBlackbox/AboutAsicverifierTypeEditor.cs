/*
 * Adds no members of its own; its behavior comes from AboutTypeEditorBase, and the attribute hides
 * it from COM.
 */
namespace nsoftware.SecureBlackbox
{
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public class AboutAsicverifierTypeEditor : AboutTypeEditorBase
	{
	}
}
