#if !MONODROID && !XAMARINIOS
#endif

namespace nsoftware.SecureBlackbox {
  using AboutEditorBase = sbx200a;
#if !MONODROID && !XAMARINIOS && !WINDOWS_UWP
  [System.Runtime.InteropServices.ComVisible(false)]
#endif
  public class AboutMessagedecompressorTypeEditor : AboutEditorBase {
    public AboutMessagedecompressorTypeEditor() {
    }
  }
}
