/// <summary>
/// Three constants, Type0 to Type2 as 0 to 2, tagged sbx200jk("XMLEncryptedDataType").
/// </summary>
[sbx200jk("XMLEncryptedDataType")]
public class XmlEncryptedDataTypeValues {
    public const int Type0 = 0;
    public const int Type1 = 1;
    public const int Type2 = 2;
    public XmlEncryptedDataTypeValues() {
    }
}
