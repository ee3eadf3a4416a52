/// <summary>
/// Eight integer constants, Method0 through Method7, each equal to its suffix from 0 to 7, tagged
/// sbx200jk("XMLCanonicalizationMethod").
/// </summary>
[sbx200jk("XMLCanonicalizationMethod")]
public class XmlCanonicalizationMethodValues {
    public const int Method0 = 0;
    public const int Method1 = 1;
    public const int Method2 = 2;
    public const int Method3 = 3;
    public const int Method4 = 4;
    public const int Method5 = 5;
    public const int Method6 = 6;
    public const int Method7 = 7;
    public XmlCanonicalizationMethodValues() {
    }
}
