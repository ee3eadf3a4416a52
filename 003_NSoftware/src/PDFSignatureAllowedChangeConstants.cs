/// <summary>
/// Integer codes for changes a PDF signature permits: none, form filling, commenting, all.
/// </summary>
[sbx200jk("PDFSignatureAllowedChange")]
public class PDFSignatureAllowedChangeConstants {
    public const int None = 0;
    public const int FillInForms = 1;
    public const int Comment = 2;
    public const int All = 3;
}
