/// <summary>
/// Five integer constants, Version0 through Version4, each equal to its suffix, tagged
/// sbx200jk("XAdESVersionEnum").
/// </summary>
[sbx200jk("XAdESVersionEnum")]
public class XadesVersionValues {
    public const int Version0 = 0;
    public const int Version1 = 1;
    public const int Version2 = 2;
    public const int Version3 = 3;
    public const int Version4 = 4;
    public XadesVersionValues() {
    }
}
