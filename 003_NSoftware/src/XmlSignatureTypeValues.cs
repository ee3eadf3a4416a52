/// <summary>
/// Single-bit values 1, 2 and 4, so Type1 | Type4 gives 5.
/// </summary>
[sbx200jk("XMLSignatureType")]
public class XmlSignatureTypeValues {
    public const int Type1 = 1;
    public const int Type2 = 2;
    public const int Type4 = 4;
    public XmlSignatureTypeValues() {
    }
}
