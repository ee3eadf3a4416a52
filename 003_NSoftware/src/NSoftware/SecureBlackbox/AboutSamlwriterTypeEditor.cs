/*
 * Declares a type editor, hidden from COM, that only reuses AboutTypeEditorBase's parameterless
 * constructor.
 */
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox
{
  [ComVisible(false)] public class AboutSamlwriterTypeEditor : AboutTypeEditorBase
  {
    public AboutSamlwriterTypeEditor() : base()
    {
      
    }
  }
}
