/*
 * An empty subclass of sbx200a, hidden from COM, that adds no members.
 */
namespace nsoftware.SecureBlackbox {
	using System.Runtime.InteropServices;

	[ComVisible(false)]

	public class AboutPdfsignerTypeEditor : sbx200a  {
		public AboutPdfsignerTypeEditor()
		{
		}
	}

}
