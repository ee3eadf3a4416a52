/*
 * Empty subclass of sbx200a, hidden from COM, adding only a parameterless constructor.
 */
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox {
	[ComVisible(false)]
	public class AboutOauthclientTypeEditor : sbx200a {
		public AboutOauthclientTypeEditor()
		{
		}
	}
}
