/// <summary>
/// Three integer constants, 0 to 2, on a class tagged sbx200jk("OTPAlgorithm").
/// </summary>
[sbx200jk("OTPAlgorithm")]
public class OtpAlgorithmValues {
    public const int Algorithm0 = 0;
    public const int Algorithm1 = 1;
    public const int Algorithm2 = 2;
    public OtpAlgorithmValues() {
    }
}
