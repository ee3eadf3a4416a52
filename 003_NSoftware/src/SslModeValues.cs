/// <summary>
/// Four integer constants, Mode0 to Mode3 as 0 to 3, tagged sbx200jk("SSLMode").
/// </summary>
[sbx200jk("SSLMode")]
public class SslModeValues {
    public const int Mode0 = 0;
    public const int Mode1 = 1;
    public const int Mode2 = 2;
    public const int Mode3 = 3;
    public SslModeValues() {
    }
}
