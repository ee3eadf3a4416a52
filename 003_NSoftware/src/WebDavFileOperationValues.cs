/// <summary>
/// Four integer constants, Operation0 to Operation3 as 0 to 3, tagged
/// sbx200jk("WebDAVFileOperation").
/// </summary>
[sbx200jk("WebDAVFileOperation")]
public class WebDavFileOperationValues {
    public const int Operation0 = 0;
    public const int Operation1 = 1;
    public const int Operation2 = 2;
    public const int Operation3 = 3;
    public WebDavFileOperationValues() {
    }
}
