/*
 * Declares an empty attribute subclass that is kept hidden from COM.
 */
using System.Runtime.InteropServices;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
          [ComVisible(false)]
          public class AboutAsicsignerTypeEditor : SnapDotNetAttribute {
          }
}
