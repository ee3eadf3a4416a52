/// <summary>
/// Integer codes for PDF protection: none, password-based or certificate-based.
/// </summary>
[sbx200jk("PDFEncryptionType")]
public class PDFEncryptionTypeConstants {
    public const int None = 0;
    public const int Password = 1;
    public const int Certificate = 2;
}
