/// <summary>
/// Two constants, Type0 as 0 and Type1 as 1, tagged sbx200jk("XMLTextType").
/// </summary>
[sbx200jk("XMLTextType")]
public class XmlTextTypeValues {
    public const int Type0 = 0;
    public const int Type1 = 1;
    public XmlTextTypeValues() {
    }
}
