/// <summary>
/// Eleven single-bit flags, Bit0 to Bit10 as 1 through 1024, so they combine distinctly; Bit0 |
/// Bit3 gives 9.
/// </summary>
[sbx200jk("SSLOption")]
public class SslOptionValues {
    public const int Bit0 = 1;
    public const int Bit1 = 2;
    public const int Bit2 = 4;
    public const int Bit3 = 8;
    public const int Bit4 = 16;
    public const int Bit5 = 32;
    public const int Bit6 = 64;
    public const int Bit7 = 128;
    public const int Bit8 = 256;
    public const int Bit9 = 512;
    public const int Bit10 = 1024;
    public SslOptionValues() {
    }
}
