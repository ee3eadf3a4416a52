/// <summary>
/// Integer codes for Office signature kinds, with 0 as default, then binary CryptoAPI, binary XML,
/// OpenXML, OpenXPS and OpenDocument.
/// </summary>
[sbx200jk("OfficeSignatureType")]
public class OfficeSignatureTypeConstants {
    public const int Default = 0;
    public const int BinaryCryptoAPI = 1;
    public const int BinaryXML = 2;
    public const int OpenXML = 3;
    public const int OpenXPS = 4;
    public const int OpenDocument = 5;
}
