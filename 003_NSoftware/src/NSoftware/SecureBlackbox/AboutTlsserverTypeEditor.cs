using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox
{
    /// <summary>Displays the component's design-time About box.</summary>
    [ComVisible(false)]
    public class AboutTlsserverTypeEditor : sbx200a
    {
        /// <exclude />
        public AboutTlsserverTypeEditor()
        {

        }
    }
}
