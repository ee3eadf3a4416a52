/*
 * Exposes a COM-hidden subclass of sbx200a that adds only a parameterless constructor.
 */
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox {
	[ComVisible(false)]
	public class AboutOfficesignerTypeEditor : sbx200a
	{
		public AboutOfficesignerTypeEditor() : base() { }
	}
}
