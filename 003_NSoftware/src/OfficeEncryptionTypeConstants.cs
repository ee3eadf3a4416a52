/// <summary>
/// Integer codes for Office encryption schemes, with 0 as default, then binary RC4 variants,
/// OpenXML standard and agile, and OpenDocument.
/// </summary>
[sbx200jk("OfficeEncryptionType")]
public class OfficeEncryptionTypeConstants {
    public const int Default = 0;
    public const int BinaryRC4 = 1;
    public const int BinaryRC4CryptoAPI = 2;
    public const int OpenXMLStandard = 3;
    public const int OpenXMLAgile = 4;
    public const int OpenDocument = 5;
}
