/// <summary>
/// Two constants, Method0 as 0 and Method1 as 1, tagged sbx200jk("XMLSignatureMethodType").
/// </summary>
[sbx200jk("XMLSignatureMethodType")]
public class XmlSignatureMethodTypeValues {
    public const int Method0 = 0;
    public const int Method1 = 1;
    public XmlSignatureMethodTypeValues() {
    }
}
