/*
 * Empty subclass of sbx200a, hidden from COM, that adds nothing beyond a parameterless
 * constructor.
 */
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox {
	[ComVisible(false)]
	public class AboutKmipserverTypeEditor : sbx200a{
	  public AboutKmipserverTypeEditor() : base() {}
	}
}
