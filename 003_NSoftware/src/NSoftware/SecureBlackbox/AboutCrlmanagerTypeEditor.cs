/*
 * Declares an empty public class that adds no members to sbx200a.
 */
namespace nsoftware.SecureBlackbox {
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutCrlmanagerTypeEditor : sbx200a
{
}
}
