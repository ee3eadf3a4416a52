namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// About Dialog
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutPdfdecryptorTypeEditor : sbx200a 
	{
		public AboutPdfdecryptorTypeEditor() : base() {
		}
	}

}
