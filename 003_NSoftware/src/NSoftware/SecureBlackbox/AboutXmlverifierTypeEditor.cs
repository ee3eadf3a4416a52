using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	using AboutTypeEditorBase=nsoftware.SecureBlackbox.sbx200a;

	/// <summary>
	///   Type Editor for the About property.
	/// </summary>

	[System.Runtime.InteropServices.ComVisible(false)]	
	public class AboutXmlverifierTypeEditor : AboutTypeEditorBase {
		/// <summary>
		/// Adds nothing to its base. It only gives this component its own editor type.
		/// </summary>
		public AboutXmlverifierTypeEditor() : base() {}
	}
}
