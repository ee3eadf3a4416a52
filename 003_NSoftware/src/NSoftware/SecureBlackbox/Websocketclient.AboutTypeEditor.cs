/*
 * Declares a public, parameterless type editor that inherits all behaviour from sbx200a.
 */
namespace nsoftware.SecureBlackbox {
	using System.Runtime.InteropServices;

/// <summary>
/// Hidden from COM clients despite being public.
/// </summary>
[ComVisible(false)]
public class AboutWebdavserverTypeEditor : sbx200a
{
	public AboutWebdavserverTypeEditor() { }
}
}
