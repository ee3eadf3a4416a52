/*
 * Declares an empty, COM-hidden editor inheriting everything from AboutTypeEditorBase.
 */
namespace nsoftware.SecureBlackbox
{
	using System.ComponentModel.Design;

	using System.Runtime.InteropServices;



	[ComVisible(false)]
	public class AboutHttpserverTypeEditor : AboutTypeEditorBase {}
}
