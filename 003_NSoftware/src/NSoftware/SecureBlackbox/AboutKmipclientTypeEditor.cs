/*
 * Design-time about-box editor for the KMIP client, hidden from COM.
 */
namespace nsoftware.SecureBlackbox {
	using System.ComponentModel.Design;
	using System.Drawing.Design;
  using System.Runtime.InteropServices;

  [ComVisible(false)]
  public class AboutKmipclientTypeEditor:  SBAboutTypeEditor { }
}
