/*
 * Subclass of About, hidden from COM, with only an empty public constructor.
 */
using System.Runtime.InteropServices;
namespace nsoftware.SecureBlackbox {
	[ComVisible(false)]
	public class AboutSftpclientTypeEditor : About {
		public AboutSftpclientTypeEditor() { }
	}
}
