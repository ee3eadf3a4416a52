/*
 * Declares a class hidden from COM; its parameterless constructor just calls the base constructor.
 */
using System.ComponentModel.Design;
namespace nsoftware.SecureBlackbox {
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutMessagecompressorTypeEditor : sbx200a
{
    public AboutMessagecompressorTypeEditor()
        : base()
    {
    }
}
}
