namespace nsoftware.SecureBlackbox {
	using System.ComponentModel.Design;

	[System.Runtime.InteropServices.ComVisible(false)]
	public class
	AboutCadessignerTypeEditor : sbx200a {
		public AboutCadessignerTypeEditor() {
		}
	}
}
