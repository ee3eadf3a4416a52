namespace nsoftware.SecureBlackbox {
using System.Runtime.InteropServices;

	/// <summary>
	/// Used by VS.NET to display the About box.
	/// </summary>
	[ComVisible(false)]
	public class AboutPgpkeyringTypeEditor : nsoftware.SecureBlackbox.sbx200a { 
		/// <summary>
		/// Base sbx200a supplies the behaviour.
		/// </summary>
		public AboutPgpkeyringTypeEditor() {}
	}
}
