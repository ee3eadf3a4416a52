/*
 * Declares a type editor hidden from COM that adds nothing to AboutTypeEditorBase.
 */
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AboutMailreaderTypeEditor : AboutTypeEditorBase {
        public AboutMailreaderTypeEditor() {}
    }
}
