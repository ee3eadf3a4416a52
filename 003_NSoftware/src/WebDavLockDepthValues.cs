/// <summary>
/// Three constants, Depth0 to Depth2 as 0 to 2, tagged sbx200jk("WebDAVLockDepth").
/// </summary>
[sbx200jk("WebDAVLockDepth")]
public class WebDavLockDepthValues {
    public const int Depth0 = 0;
    public const int Depth1 = 1;
    public const int Depth2 = 2;
    public WebDavLockDepthValues() {
    }
}
