/*
 * Declares only a parameterless constructor, inheriting all behaviour from AboutTypeEditorBase,
 * and is hidden from COM.
 */
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;


namespace nsoftware.SecureBlackbox
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutMessageencryptorTypeEditor : AboutTypeEditorBase
  {
    public AboutMessageencryptorTypeEditor() { }   
  }
}
