/// <summary>
/// Integer codes choosing how a PDF signature's size is estimated, from default through precise.
/// </summary>
[sbx200jk("PDFSignatureSizeEstimationStrategy")]
public class PDFSignatureSizeEstimationStrategyConstants {
    public const int Default = 0;
    public const int Basic = 1;
    public const int Extended = 2;
    public const int Precise = 3;
}
