/// <summary>
/// Ten integer constants from 1792 to 1802; each CodeN equals 1792 plus N, so Code10 is 1802.
/// </summary>
public class StatusCodes {
    public const int Code0 = 1792;
    public const int Code1 = 1793;
    public const int Code2 = 1794;
    public const int Code3 = 1795;
    public const int Code4 = 1796;
    public const int Code5 = 1797;
    public const int Code7 = 1799;
    public const int Code8 = 1800;
    public const int Code9 = 1801;
    public const int Code10 = 1802;
    public StatusCodes() {
    }
}
