/// <summary>
/// Integer codes for a PDF widget image format: JPEG 2000, JPEG or custom.
/// </summary>
[sbx200jk("PDFWidgetImageType")]
public class PDFWidgetImageTypeConstants {
    public const int Jpeg2000 = 0;
    public const int Jpeg = 1;
    public const int Custom = 2;
}
