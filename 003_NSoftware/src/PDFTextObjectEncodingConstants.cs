/// <summary>
/// Integer codes for PDF text object encoding: ANSI, Unicode or custom.
/// </summary>
[sbx200jk("PDFTextObjectEncoding")]
public class PDFTextObjectEncodingConstants {
    public const int Ansi = 0;
    public const int Unicode = 1;
    public const int Custom = 2;
}
