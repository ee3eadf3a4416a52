/// <summary>
/// Two constants, Scope0 as 0 and Scope1 as 1, tagged sbx200jk("WebDAVLockScope").
/// </summary>
[sbx200jk("WebDAVLockScope")]
public class WebDavLockScopeValues {
    public const int Scope0 = 0;
    public const int Scope1 = 1;
    public WebDavLockScopeValues() {
    }
}
