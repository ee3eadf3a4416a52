/*
 * Declares a COM-hidden class that adds nothing to its base class.
 */
namespace nsoftware.SecureBlackbox {
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AboutSftpserverTypeEditor : sbx200a
    {
        public AboutSftpserverTypeEditor() 
            : base()
        {
        }
    }
}
