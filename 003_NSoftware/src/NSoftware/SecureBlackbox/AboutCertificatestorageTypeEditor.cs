/*
 * Declares an About-box type editor that adds only a parameterless constructor to its base.
 */
using System.Drawing.Design;
using System.Runtime.InteropServices;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox
{
	[ComVisible(false)]
	public class AboutCertificatestorageTypeEditor : AboutTypeEditorBase  
	{

		public AboutCertificatestorageTypeEditor() : base() { }
	}
}
