/// <summary>
/// Integer codes for Office document formats, from 0 for unknown through binary, OpenXML, OpenXPS
/// and OpenDocument.
/// </summary>
[sbx200jk("OfficeDocumentFormat")]
public class OfficeDocumentFormatConstants {
    public const int Unknown = 0;
    public const int Binary = 1;
    public const int OpenXML = 2;
    public const int OpenXPS = 3;
    public const int OpenDocument = 4;
}
