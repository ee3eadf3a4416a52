/*
 * Declares a type editor class hidden from COM whose constructor only calls its base.
 */
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
namespace nsoftware.SecureBlackbox
{
	[ComVisible(false)]
	public class AboutWebdavclientTypeEditor : sbx200a {    
    public AboutWebdavclientTypeEditor() : base() { ;}
  }

}
