/*
 * Declares a class hidden from COM whose constructor only calls its base constructor.
 */
using System.ComponentModel.Design;
namespace nsoftware.SecureBlackbox {
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutMailwriterTypeEditor : sbx200a
{
    public AboutMailwriterTypeEditor()
        : base()
    {
    }

}
}
