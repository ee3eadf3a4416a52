/*
 * Declares a COM-hidden public class whose only member is a constructor that calls its base type
 * sbx200a.
 */
namespace nsoftware.SecureBlackbox;

using System.Runtime.InteropServices;
using System.ComponentModel.Design;


[System.Runtime.InteropServices.ComVisible(false)]
public class AboutPgpreaderTypeEditor : sbx200a
{
  public AboutPgpreaderTypeEditor() : base() { }
}
