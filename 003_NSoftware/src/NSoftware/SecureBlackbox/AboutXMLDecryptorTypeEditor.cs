/*
 * Declares a COM-invisible public class that only adds a parameterless constructor to its base
 * sbx200a.
 */
using nsoftware.SecureBlackbox;


using System.Security.Permissions;

namespace nsoftware.SecureBlackbox
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutXmldecryptorTypeEditor :  sbx200a
  {
    public AboutXmldecryptorTypeEditor()
    {}
  }
}
