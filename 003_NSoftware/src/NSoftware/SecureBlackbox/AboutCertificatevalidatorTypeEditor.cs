/*
 * Declares a COM-hidden editor class that only forwards construction to its base, sbx200a.
 */
namespace nsoftware.SecureBlackbox
{
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
[ComVisibleAttribute(false)]
public class AboutCertificatevalidatorTypeEditor: sbx200a{
    public AboutCertificatevalidatorTypeEditor(): base()
	{
	}
}
}
