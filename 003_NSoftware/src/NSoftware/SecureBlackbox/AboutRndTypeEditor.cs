/*
 * Declares a COM-hidden editor that inherits everything from AboutTypeEditorBase unchanged.
 */
using System.ComponentModel.Design;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox
{
		[ComVisibleAttribute(false)]
				public class AboutRndTypeEditor : AboutTypeEditorBase {

			public AboutRndTypeEditor() { 
			}
		}
}
