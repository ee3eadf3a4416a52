using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using nsoftware.async;
namespace nsoftware.SecureBlackbox {
	#if !NET20 && !NET35
	/// <summary>
    /// The AboutSmtpclientTypeEditor Type.
    /// </summary>
	#endif
    [ComVisible(false)]
    public class AboutSmtpclientTypeEditor : sbx200a {
	}
}
