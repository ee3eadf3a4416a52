/// <summary>
/// Four consecutive integer codes from 51380225 to 51380228; PropertyEntry.LoadFromTag passes
/// Code2's value, 51380226.
/// </summary>
public class DocumentErrorCodes {
    public const int Code1 = 51380225;
    public const int Code2 = 51380226;
    public const int Code3 = 51380227;
    public const int Code4 = 51380228;
    public DocumentErrorCodes() {
    }
}
