/// <summary>
/// Six consecutive integer constants, Code0 through Code5, running from 2048 to 2053.
/// </summary>
public class ExtendedCodes {
    public const int Code0 = 2048;
    public const int Code1 = 2049;
    public const int Code2 = 2050;
    public const int Code3 = 2051;
    public const int Code4 = 2052;
    public const int Code5 = 2053;
    public ExtendedCodes() {
    }
}
