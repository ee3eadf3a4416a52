/*
 * Declares a parameterless subclass of sbx200a that is hidden from COM.
 */
namespace nsoftware.SecureBlackbox {
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutPdfverifierTypeEditor:sbx200a {
    public AboutPdfverifierTypeEditor() : base() { }
  }
}
