using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
#if !MONOTOUCH && !__IOS__ && !__MACCATALYST__ && !__ANDROID__
    [System.Runtime.InteropServices.ComVisible(false)]
#endif
    public class AboutCadesverifierTypeEditor : sbx200a {
        public AboutCadesverifierTypeEditor() {
        }
    }
}
