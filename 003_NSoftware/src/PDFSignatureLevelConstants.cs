/// <summary>
/// Integer codes for PDF signature levels, from legacy through BES, EPES, LTV and document
/// timestamp.
/// </summary>
[sbx200jk("PDFSignatureLevel")]
public class PDFSignatureLevelConstants {
    public const int Legacy = 0;
    public const int BES = 1;
    public const int EPES = 2;
    public const int LTV = 3;
    public const int DocumentTimestamp = 4;
}
