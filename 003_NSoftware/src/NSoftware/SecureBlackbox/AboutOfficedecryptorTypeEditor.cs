/*
 * Declares AboutOfficedecryptorTypeEditor, a COM-hidden subclass of sbx200a with no members beyond
 * a parameterless constructor that only calls base.
 */
namespace nsoftware.SecureBlackbox {
  using System.Windows.Forms;
  using System.ComponentModel.Design;
  using System.ComponentModel.Design.Serialization;
  using System.Runtime.InteropServices;

  [ComVisible(false)]
  public class AboutOfficedecryptorTypeEditor : sbx200a {
    public AboutOfficedecryptorTypeEditor() 
      : base()
    {
    }
  }
}
