/*
 * An empty subclass, hidden from COM, that takes all its behaviour from AboutTypeEditorBase.
 */
using System.Drawing.Design;

namespace nsoftware.SecureBlackbox {
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutSoapsignerTypeEditor : AboutTypeEditorBase {
	}
}
