/*
 * Declares a public class hidden from COM whose members all come from sbx200a.
 */
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox {
  [ComVisible(false)]
  public class AboutAuthenticodeverifierTypeEditor : sbx200a {}

}
