/*
 * Declares a parameterless, COM-hidden subclass of sbx200a whose behavior all comes from that
 * base.
 */
using System.Runtime.InteropServices;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  [ComVisible(false)]
  public class AboutOfficeencryptorTypeEditor : sbx200a {
    public AboutOfficeencryptorTypeEditor() : base() {}
  }
}
