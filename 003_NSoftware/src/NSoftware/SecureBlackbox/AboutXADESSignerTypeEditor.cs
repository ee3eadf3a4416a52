/*
 * Derives from sbx200a with an empty constructor, adds no members, and is hidden from COM.
 */
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox {
  [ComVisible(false)]
  public class AboutXadessignerTypeEditor: sbx200a  {
    public AboutXadessignerTypeEditor() {
      }
  }
}
