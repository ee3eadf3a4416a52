/*
 * Declares a COM-hidden editor type that inherits all its behavior from AboutTypeEditorBase
 * unchanged.
 */
using System.ComponentModel.Design;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox
{
		[ComVisibleAttribute(false)]
				public class AboutRestserverTypeEditor : AboutTypeEditorBase {

			public AboutRestserverTypeEditor() { 
			}
		}
}
