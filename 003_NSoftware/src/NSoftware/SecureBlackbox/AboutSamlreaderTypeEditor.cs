/*
 * A COM-hidden class that adds nothing beyond sbx200a's constructor.
 */
namespace nsoftware.SecureBlackbox {
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AboutSamlreaderTypeEditor : sbx200a
    {
        public AboutSamlreaderTypeEditor() : base()
        {
        }
    }
}
